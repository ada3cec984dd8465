/*
 * Sends log messages to debug output, the console and registered listeners through one shared
 * instance. Each static level method hands its message to Log, which adds a fixed-width level tag
 * when UsePrefix is set. Log then passes the resulting string, not the original object, to every
 * listener in the order they were added. Each level method is kept only in builds that define its
 * matching symbol.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Tordedex.Library.Log
{
	public enum LogLevel
	{
		VERBOSE,
		DEBUG,
		INFO,
		WARN,
		ERROR,
		FATAL
	}

	public class Logger 
	{
		// Create singleton instance from Log:
		private static Logger _instance;

		public bool UsePrefix { get; set; }
        /// <summary>
        /// Every tag is padded to twelve characters so that the messages after it line up.
        /// </summary>
        protected internal static Dictionary<LogLevel, string> LogLevelPrefix = new Dictionary<LogLevel, string>() {
            {LogLevel.VERBOSE, "[VERBOSE]   "},	
            {LogLevel.DEBUG, "[DEBUG]     "},
            {LogLevel.INFO,  "[INFO]      "},	
            {LogLevel.WARN,  "[WARNING]   "},
            {LogLevel.ERROR, "[ERROR]     "},	
            {LogLevel.FATAL, "[FATAL]     "}
        };

		protected List<Action<LogLevel, object>> LogListener;
		
		protected Logger() 
		{ 
			UsePrefix = true;
			LogListener = new List<Action<LogLevel, object>>();
		}

		[Conditional("OASE_LOG_VERBOSE")]
		public static void Verbose(object Message)  
		{ 	
            // Turns the tag off only for this call and then restores the earlier setting, so
            // verbose lines print without a tag.
            bool prevPrefixState = GetInstance().UsePrefix;
            GetInstance().UsePrefix = false;
			GetInstance().Log(LogLevel.VERBOSE, Message);
			GetInstance().UsePrefix = prevPrefixState;
		}
		
		[Conditional("OASE_LOG_DEBUG")]
		public static void Debug(object Message) { GetInstance().Log(LogLevel.DEBUG, Message); }

        [Conditional("OASE_LOG_INFO")]
        public static void Info(object Message) { GetInstance().Log(LogLevel.INFO, Message); }
		
		[Conditional("OASE_LOG_WARNING")]
        public static void Warning(object Message) { GetInstance().Log(LogLevel.WARN, Message); }

        [Conditional("OASE_LOG_ERROR")]
        public static void Error(object Message) { GetInstance().Log(LogLevel.ERROR, Message); }

        [Conditional("OASE_LOG_FATAL")]
        public static void Fatal(object Message) { GetInstance().Log(LogLevel.FATAL, Message); }

        public static void AddListener(Action<LogLevel, object> listener) {
			GetInstance().LogListener.Add (listener);
		}
		
		[Conditional("OASE_LOG_DEBUG")]
		[Conditional("OASE_LOG_INFO")]
		[Conditional("OASE_LOG_WARNING")]
		[Conditional("OASE_LOG_ERROR")]
		[Conditional("OASE_LOG_FATAL")]
		protected internal void Log(LogLevel level, object message) {
            // With the tag, a null message becomes just the tag, since string concatenation treats
            // null as empty; without it, a null message throws NullReferenceException.
            string str = UsePrefix ? LogLevelPrefix[level] + message : message.ToString();

			System.Diagnostics.Debug.WriteLine(str);
			Console.WriteLine(str);

			foreach (var listener in LogListener)
				listener (level, str);

		}

		protected static Logger GetInstance() {
			// Made on first use by any static method, so AddListener works before or after the
			// first log call.
			return _instance ?? (_instance = new Logger());
		}


	}
}
