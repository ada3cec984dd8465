/*
 * Checks that Info and Error lines carry a padded level prefix and Verbose lines carry none, both
 * on the console and for listeners. It also checks that a listener receives the level name
 * together with the written line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Tordedex.Library.Log;
using Xunit;

namespace Tordedex.Tests.Library
{
	public class LoggerTests
	{
		[Fact]
		public void LevelsWritePrefixedLinesToConsoleAndListenersAndVerboseWritesNoPrefix()
		{
			var heard = new List<string>();
			// The lock and the use of Contains rather than Equal are needed because Logger is
			// static and other tests may log at the same time.
			Logger.AddListener((level, message) => { lock (heard) heard.Add(level + "|" + message); });
			var console = new StringWriter();
			var previousOut = Console.Out;
			Console.SetOut(console);
			try
			{
				Logger.Info("logger-info");
				Logger.Verbose("logger-verbose");
				Logger.Error("logger-error");
			}
			finally
			{
				Console.SetOut(previousOut);
			}

			var lines = console.ToString().Split(Environment.NewLine);
			Assert.Contains("[INFO]      logger-info", lines);
			Assert.Contains("logger-verbose", lines);
			Assert.Contains("[ERROR]     logger-error", lines);
			lock (heard)
			{
				Assert.Contains("INFO|[INFO]      logger-info", heard);
				Assert.Contains("VERBOSE|logger-verbose", heard);
				// The prefix is back on after Verbose.
				Assert.Contains("ERROR|[ERROR]     logger-error", heard);
			}
		}
	}
}
