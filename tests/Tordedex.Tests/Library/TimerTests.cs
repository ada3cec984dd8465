/*
 * Tests Timer against a shared TimerClock: repetitions with a single Elapsed, a start delay, Stop,
 * and Pause with Resume. Each test's constructor re-initializes the clock and the process-wide
 * Timer. Events are counted only after WaitForAnotherTimer has let more clock ticks pass, so late
 * extra events would show up.
 */
using System.Diagnostics;
using System.Threading;
using Tordedex.Library.Utils;
using Xunit;
using Timer = Tordedex.Library.Utils.Timer;

namespace Tordedex.Tests.Library
{
	/// <summary>
	/// The Timer is one per process: every test here shares the instance initialized on one clock.
	/// </summary>
	public class TimerTests
	{
		private static readonly TimerClock Clock = new TimerClock();
		/// <summary>
		/// An upper bound for each wait, not an expected time.
		/// </summary>
		private const int WaitMilliseconds = 20000;

		public TimerTests()
		{
			Clock.Initialize();
			Timer.GetInstance().Initialize(Clock, Clock.Time);
		}

		/// <summary>
		/// Creates a timer that runs out after a few ticks, and waits for it: clock ticks have passed
		/// meanwhile.
		/// </summary>
		private static void WaitForAnotherTimer()
		{
			var elapsed = new ManualResetEventSlim();
			Timer.Create(20, 5, null, timer => elapsed.Set());
			Assert.True(elapsed.Wait(WaitMilliseconds));
		}

		[Fact]
		public void CreatedTimerTicksItsRepetitionsThenElapsesOnce()
		{
			var ticks = 0;
			var elapsedCount = 0;
			var elapsed = new ManualResetEventSlim();

			// The Elapsed handler outlasts many clock ticks, and still runs once.
			Timer.Create(10, 3, timer => Interlocked.Increment(ref ticks), timer => { Interlocked.Increment(ref elapsedCount); Thread.Sleep(50); elapsed.Set(); });

			Assert.True(elapsed.Wait(WaitMilliseconds));
			WaitForAnotherTimer();
			Assert.Equal(3, ticks);
			Assert.Equal(1, elapsedCount);
		}

		[Fact]
		public void DelayHoldsTheFirstTickAndRemainingTimeCountsDownFromTheDuration()
		{
			WaitForAnotherTimer();
			var ticked = new ManualResetEventSlim();
			var watch = Stopwatch.StartNew();
			var delayed = Timer.Create(10, 1, 300, false);
			delayed.Ticked += timer => { watch.Stop(); ticked.Set(); };
			delayed.Start();

			// Right after Start nothing has counted down yet, so RemainingTime equals Duration to
			// three decimal places.
			Assert.Equal(delayed.Duration, delayed.RemainingTime, 3);
			Assert.True(ticked.Wait(WaitMilliseconds));
			// The check uses 250 ms, 50 below the 300 delay.
			Assert.True(watch.ElapsedMilliseconds >= 250, "ticked after " + watch.ElapsedMilliseconds + " ms");
		}

		[Fact]
		public void StopEndsATimerEarly()
		{
			var ticks = 0;
			var elapsedCount = 0;
			var stopped = new ManualResetEventSlim();

			Timer.Create(10, 1000, timer =>
			{
				// Stops on the second tick. The later asserts show that no third tick comes and
				// that Stop raises no Elapsed.
				if (Interlocked.Increment(ref ticks) != 2) return;
				timer.Stop();
				stopped.Set();
			}, timer => Interlocked.Increment(ref elapsedCount));

			Assert.True(stopped.Wait(WaitMilliseconds));
			WaitForAnotherTimer();
			Assert.Equal(2, ticks);
			Assert.Equal(0, elapsedCount);
		}

		[Fact]
		public void PauseHoldsATimerAndResumeReleasesIt()
		{
			var ticks = 0;
			var elapsed = new ManualResetEventSlim();
			var paused = Timer.Create(10, 2, 0, false);
			paused.Ticked += timer => Interlocked.Increment(ref ticks);
			paused.Elapsed += timer => elapsed.Set();
			// Paused before Start: after another timer has run, no tick has come. Resume then lets
			// both repetitions tick, followed by Elapsed.
			paused.Pause();
			paused.Start();

			WaitForAnotherTimer();
			Assert.Equal(0, ticks);

			paused.Resume();
			Assert.True(elapsed.Wait(WaitMilliseconds));
			Assert.Equal(2, ticks);
		}
	}
}
