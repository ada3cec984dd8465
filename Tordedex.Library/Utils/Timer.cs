using System;
using System.Collections.Generic;
using System.Threading;

namespace Tordedex.Library.Utils
{
	#region // Timer typedefs:

	/// <summary>
	/// Handles repetative ticks.
	/// </summary>
	/// <param name="timer"></param>
	public delegate void TimerTickEventHandler (Timer.TimerObject timer);
	
	#endregion
	#region // Timer.
	
	/// <summary>
	/// Timer class.
	/// </summary>
	public class Timer
	{
		#region // Timer.TimerObject.
		
		/// <summary>
		/// Timer Object.
		/// </summary>
		public class TimerObject
		{
			#region // Timer.TimerObject events.
			public event TimerTickEventHandler Ticked;
			public event TimerTickEventHandler Elapsed;
			#endregion

			#region // Timer.TimerObject properties.

			private readonly float  _delay;
			private readonly int    _repetitions;
			private float           _lastTickTime;
			private float           _lastTickDelta;
			
			private bool _started;
			public bool Ignore { get; set; }

			public float StartTime { get; private set; }
			public float EndTime   { get; private set; }
			public float ElapsedTime { get; private set; }
			public float RemainingTime { 
				get { return Duration - ElapsedTime; }
			}

			public int Ticks { get; private set; }
			
			public float Duration {
				get { return EndTime - StartTime; }
			}
			public float Interval { get; private set; }

			public float TickDelta { get; private set; }
			private float _lastTick = 0f;

			public float Time {
				// The shared clock time of the last fully processed tick.
				get { return Timer.GetInstance()._tickTime; }
			}

			public float _latency = 0f;

			#endregion
			#region // Timer.TimerObject logic.

			/// <summary>
			/// Basic Constructor.
			/// </summary>
			/// <param name="interval">Tick interval.</param>
			/// <param name="repetitions">Repetitions.</param>
			/// <param name="delay">Delay before the first tick.</param>
			internal TimerObject(int interval, int repetitions, int delay)
			{
				// Milliseconds become seconds with a floor of 0.01 s. For example, 250 gives 0.25
				// and 5 gives 0.01.
				Interval       = Math.Max(interval / 1000f, 0.01f);
				TickDelta      = 0f;
				// At least one repetition: zero or a negative count becomes 1.
				_repetitions   = Math.Max(repetitions, 1);
				
				// Milliseconds become seconds, and a negative delay becomes 0.
				_delay         = Math.Max(delay / 1000f, 0f);
			}
			/// <summary>
			/// Timer Start function.
			/// </summary>
			public void Start()
			{
				if (_started) return;
				_started = true;

				Ticks = 0;
				ElapsedTime = 0f;
				
				_lastTickDelta = 0f;
				TickDelta = 0f;

				_lastTick = Timer.GetInstance()._tickTime;
				_lastTickTime  = Timer.GetInstance()._tickTime;
				StartTime      = Timer.GetInstance()._tickTime;
				// Example: a delay of 0.5 s, an interval of 0.25 s and 4 repetitions give EndTime
				// = StartTime + 1.5.
				EndTime        = StartTime + _delay + Interval*_repetitions;
			}

			/// <summary>
			/// Stop the current timer.
			/// </summary>
			public void Stop()
			{
				_started = false;
				Ignore = true;
				Timer.GetInstance().Remove (this);
			}

			public void Pause()
			{
				Ignore = true;
			}

			public void Resume()
			{
				Ignore = false;
			}

			/// <summary>
			/// Is the timer elapsed?
			/// </summary>
			/// <param name="lastTickUpdate"></param>
			/// <returns></returns>
			internal bool IsElapsed(float lastTickUpdate) 
			{
				// Decided by the tick count alone: the timer is elapsed once Ticks reaches the
				// repetition count.
				return Ticks >= _repetitions;
			}
			
			/// <summary>
			/// Is the Timer executable?
			/// </summary>
			/// <param name="time"></param>
			/// <returns></returns>
			internal bool IsNext(float time)
			{
				// While ignored, _lastTick does not advance, so the first TickDelta after Resume
				// spans the whole pause. The first tick also waits for the delay.
				if (Ignore) return false;

				TickDelta   = time - _lastTick;
				_lastTick   = time;
				bool result = _lastTickDelta - TickDelta >= Interval + (Ticks == 0 ? _delay : 0f); 

				// ElapsedTime grows only when a tick fires.
				ElapsedTime += result ? _lastTickDelta : 0f;
				_lastTickDelta = result ? 0f : time - _lastTickTime - TickDelta;

				_latency += TickDelta;

				return result;
			}
			
			/// <summary>
			/// On tick event handler.
			/// </summary>
			/// <param name="time"></param>
			internal void OnTicked(float time)
			{
				// A created but unstarted timer stays in the list without counting ticks, so it
				// never elapses until Start.
				if (!_started) return;

				_lastTickTime = time;
				Ticks++;

				// The handler is copied to a local so that a subscriber removed between the null
				// check and the call cannot cause a null call.
				TimerTickEventHandler handler = Ticked;
				if (handler != null) handler (this);
			}

			/// <summary>
			/// On elapsed event handler.
			/// </summary>
			internal void OnElapsed()
			{
				if (!_started) return;

				TimerTickEventHandler handler = Elapsed;
				if (handler != null) handler(this);
			}
			
			#endregion
		}
		
		#endregion
		#region // Timer fields (singleton).
		
		private static Timer _instance;
		private IClock _clock;
		
		#endregion
		#region // Timer static methods.
		
		/// <summary>
		/// Access singleton instance.
		/// </summary>
		/// <returns></returns>
		public static Timer GetInstance()
		{
			// Created lazily on first use.
			return _instance ?? (_instance = new Timer());
		}
		
		/// <summary>
		/// Auto-start alternative.
		/// </summary>
		/// <param name="interval"></param>
		/// <param name="repetitions"></param>
		/// <param name="tickHandler"></param>
		/// <param name="elapsedHandler"></param>
		/// <returns></returns>
		public static TimerObject Create(int interval, int repetitions = 1, TimerTickEventHandler tickHandler = null, TimerTickEventHandler elapsedHandler = null)
		{
			// Handlers are attached before Start.
			TimerObject result = Timer.Create(interval, repetitions, 0, false);

			if (tickHandler != null) result.Ticked   += tickHandler;
			if (elapsedHandler != null) result.Elapsed += elapsedHandler;

			result.Start ();
			
			return result;
		}
		
		/// <summary>
		/// Timer factory method.
		/// </summary>
		/// <param name="interval"></param>
		/// <param name="repetitions"></param>
		/// <param name="delay"></param>
		/// <param name="autoStart"></param>
		/// <returns></returns>
		public static TimerObject Create(int interval, int repetitions = 1, int delay = 0, bool autoStart = false)
		{
			// Initialize must have been called with a clock first.
			if (!GetInstance().IsInitialized) throw new InvalidOperationException("The Timer must be initialized to create TimerObject.");
			TimerObject result = new TimerObject(interval, repetitions, delay);
			
			GetInstance().Add(result);
			if (autoStart) result.Start();
			
			return result;
		}
		
		#endregion
		#region // Timer properties.
		
		public bool IsInitialized { get; protected set; }

		private List<TimerObject> _timers = new List<TimerObject>();
		private float _tickTime = 0f;
		private bool _pause = false;
		private int _ticking = 0;
		
		#endregion
		#region // Timer logic.
		
		private Timer()
		{
			_timers = new List<TimerObject>();
		}
		
		/// <summary>
		/// Only the first call takes effect, and later clocks are ignored. Subscribing to a
		/// TimerClock starts its thread timer.
		/// </summary>
		public void Initialize(IClock clock, float time)
		{
			if (IsInitialized) return;
			
			IsInitialized = true;
			_tickTime = time;
			_clock = clock;
			_clock.Tick += ClockTickHandle;
		}

		/// <summary>
		/// Requires Initialize. status sets the flag directly, while the clock's Pause toggles on
		/// every call. Calls should alternate true and false to keep the two in step.
		/// </summary>
		public void PauseAllTimers(bool status)
		{
			_pause = status;
			_clock.Pause ();
		}
		
		private void Add(TimerObject timer)
		{
			lock (_timers)
			{
				_timers.Add(timer);
			}
		}
		
		public void Remove(TimerObject timerObject)
		{
			// Set before taking the lock, so a tick already iterating a snapshot skips this timer.
			timerObject.Ignore = true;

			lock (_timers)
			{
				_timers.Remove(timerObject);
			}
		}
		
		/// <summary>
		/// Runs on the clock's thread. It iterates a snapshot so that Stop or Remove from a handler
		/// does not modify the list during enumeration. A clock tick that comes while the previous
		/// one is still being processed is skipped, so no timer is processed twice at once.
		/// </summary>
		private void ClockTickHandle(float time)
		{
			if (_pause || Interlocked.Exchange(ref _ticking, 1) == 1) return;
			TimerObject[] snapshot;

			lock(_timers)
			{
				snapshot = _timers.ToArray();
			}

			foreach(var timer in snapshot)
			{
				if (timer.Ignore)
				{
					continue;
				}

				if (timer.IsElapsed(time))
				{
					// Elapsed fires on the clock tick after the last Ticked, then the timer is
					// removed.
					timer.OnElapsed();
					Remove(timer);
				}
				else if (timer.IsNext(time)) timer.OnTicked(time);
			}
			
			// Updated after processing, so TimerObject.Time and Start inside handlers see the
			// previous tick's time.
			_tickTime = time;
			_ticking = 0;
		}
		#endregion
	}
	
	#endregion
}
