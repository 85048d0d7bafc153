/*
 * Tests that a logger configured at the Normal level writes info and error entries and leaves out
 * debug ones. It also tests that cleaning up a log file drops old entries together with their
 * stack-trace lines, and keeps the header line and recent entries. The test seeds a temporary
 * file, cleans it, points the logger at it, logs, cleans again and logs once more. It then reads
 * the file back while the logger may still hold it open. The finally block resets log4net and
 * deletes the file even when an assertion fails.
 */
using System;
using System.IO;
using System.Linq;
using log4net;
using PelvoLin.ProcessModeler.Common.Logger;
using Xunit;

namespace ProcessModeler.Tests.Common
{
	public class PMLoggerTests
	{
		/// <summary>
		/// FileShare.ReadWrite lets the read go ahead while the log4net appender still has the file
		/// open for writing.
		/// </summary>
		private static string ReadShared(string path)
		{
			using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (StreamReader reader = new StreamReader(stream))
			{
				return reader.ReadToEnd();
			}
		}

		[Fact]
		public void ConfiguredLoggerWritesItsLevelAndCleanUpDropsOnlyOldEntries()
		{
			string path = Path.Combine(Path.GetTempPath(), "pmlog-" + Guid.NewGuid().ToString("N") + ".txt");
			// One day old, in the same dd MMM yyyy layout as the seeded 2001 entry; invariant
			// culture keeps English month names on any machine.
			string recent = DateTime.Now.AddDays(-1).ToString("dd MMM yyyy HH:mm:ss,fff", System.Globalization.CultureInfo.InvariantCulture);
			File.WriteAllLines(path, new[]
			{
				"Log file created: " + path,
				"01 Jan 2001 10:00:00,000 ERROR - old entry",
				"   at Old.StackFrame()",
				recent + " INFO  - recent entry",
			});
			try
			{
				// This first clean-up runs before the logger is configured: it removes the 2001
				// entry and the stack-frame line under it.
				PMLogger.Instance.CleanUpLogFile(path);
				// Normal level: the assertions below show it keeps info and error entries but
				// drops debug ones.
				PMLogger.Instance.SetLogConfiguration((int)PMLogger.LogLevels.Normal, 0, path, false);
				PMLogger.Instance.InfoLog("info written");
				PMLogger.Instance.DebugLog("debug left out");
				// Cleaning up the file the logger writes keeps what it wrote today.
				PMLogger.Instance.CleanUpLogFile(path);
				PMLogger.Instance.ErrorLog(typeof(PMLoggerTests), "error after clean-up");

				string log = ReadShared(path);
				Assert.DoesNotContain("old entry", log);
				Assert.DoesNotContain("Old.StackFrame", log);
				Assert.Contains("Log file created", log);
				Assert.Contains("recent entry", log);
				Assert.Contains("info written", log);
				Assert.DoesNotContain("debug left out", log);
				Assert.Contains("ProcessModeler.Tests.Common.PMLoggerTests: error after clean-up", log);
			}
			finally
			{
				// Resetting closes the configured appenders, so File.Delete can remove the file
				// and the next test starts from an unconfigured logger.
				LogManager.ResetConfiguration();
				File.Delete(path);
			}
		}
	}
}
