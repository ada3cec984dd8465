/*
 * Supplies a clock that calls Tick subscribers with elapsed seconds from a thread-pool timer
 * firing every millisecond. The timer starts as soon as there is a subscriber, either on
 * subscribing or in Initialize. Pause toggles both the callbacks and the time count.
 */
using System;
using System.Threading;

namespace Tordedex.Library.Utils
{
	public delegate void ClockTickEventHandler (float time);
	
	public interface IClock
	{
		event ClockTickEventHandler Tick;

		void Stop ();

		void Pause ();
	}
	
	public class TimerClock : IClock
	{
		public event ClockTickEventHandler Tick {
			add {
				_tick += value;
				StartTimer();
			}
			remove {
				_tick -= value;
			}
		}
		private event ClockTickEventHandler _tick;
		
		private bool IsInitialized { get; set; }

		public float Time { 
			// Seconds since Initialize less paused time; for example, 6 s after Initialize with 1
			// s paused gives 5.
			get { return (float)(DateTimeOffset.Now - _startTime - _pauseDuration).TotalMilliseconds/1000f; }
		}

		private DateTimeOffset _startTime;
		private DateTimeOffset _pauseTime;
		private System.Threading.Timer _timer;
		private bool _pause;
		private TimeSpan _pauseDuration;

		public void Initialize()
		{
			if (IsInitialized) return;
			
			IsInitialized = true;
			_startTime    = DateTimeOffset.Now;
			
			StartTimer();
		}

		public void Stop()
		{
			if (_timer == null) return;
			_timer.Dispose ();
		}

		public void Pause()
		{
			// Each call flips the state; on resume, the paused span is added to _pauseDuration so
			// Time does not jump.
			_pause = !_pause;

			if (_pause) _pauseTime = DateTimeOffset.Now;
			else _pauseDuration += DateTimeOffset.Now - _pauseTime;
		}

		private void StartTimer ()
		{
			if (_tick == null) return;
			if (_timer != null) return;
			
			_timer = new System.Threading.Timer (state =>
			{
				if (!_pause) _tick(Time);
			}, this, 0, 1);
		}
	}
}
