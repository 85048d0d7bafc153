using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using log4net;
using log4net.Appender;
using log4net.Config;

namespace PelvoLin.ProcessModeler.Common.Logger
{
	/// <summary>
	/// The process-wide logger of the Process Modeler. It writes through the log4net logger named
	/// after this type, which LogConfiguration sets up with the file and levels the preferences
	/// hold; the file is held only while an entry is written (see Apply).
	/// </summary>
	public sealed class PMLogger
	{
		/// <summary>
		/// The levels the preferences store (0 to 3). Each level also writes what the levels below
		/// it write.
		/// </summary>
		public enum LogLevels
		{
			Off = 0,
			Error = 1,
			Normal = 2,
			Debug = 3
		}

		/// <summary>
		/// Entries older than this many days are removed by CleanUpLogFile.
		/// </summary>
		public const int MAX_ENTRY_AGE_DAYS = 30;

		/// <summary>
		/// The date at the start of each entry, as LogConfiguration's pattern writes it.
		/// </summary>
		private const string ENTRY_DATE_FORMAT = "dd MMM yyyy HH:mm:ss,fff";

		private static PMLogger instance;
		private static readonly object instanceLock = new object();

		private readonly ILog log;
		private LogConfiguration configuration;

		private PMLogger()
		{
			log = LogManager.GetLogger(typeof(PMLogger));
		}

		public static PMLogger Instance
		{
			get
			{
				lock (instanceLock)
				{
					if (instance == null)
					{
						instance = new PMLogger();
					}
					return instance;
				}
			}
		}

		#region Configuration

		/// <summary>
		/// Maps a level of the preferences onto the level name that the log4net configuration takes.
		/// </summary>
		private static string ToLevelName(int level)
		{
			if (level <= (int)LogLevels.Off)
			{
				return LogLevel.NONE;
			}
			if (level == (int)LogLevels.Error)
			{
				return LogLevel.ERROR;
			}
			if (level == (int)LogLevels.Normal)
			{
				return LogLevel.INFO;
			}
			return LogLevel.DEBUG;
		}

		/// <summary>
		/// (Re)configures logging: the application's level, the database layer's level (both 0 to
		/// 3, see LogLevels), the log file and whether the file is locked exclusively. The appenders
		/// of an earlier configuration are closed first, so their file is released.
		/// </summary>
		public void SetLogConfiguration(int logLevel, int hibernateLevel, string logFilePath, bool useExclusiveLock)
		{
			LogConfiguration newConfiguration = new LogConfiguration();
			newConfiguration.PM_LOG_LEVEL = ToLevelName(logLevel);
			newConfiguration.HIBERNATE_LOG_LEVEL = ToLevelName(hibernateLevel);
			newConfiguration.LOG_FILE_PATH = logFilePath;
			newConfiguration.USE_EXCLUSIVE_LOCK = useExclusiveLock;
			Apply(newConfiguration);
		}

		private void Apply(LogConfiguration newConfiguration)
		{
			LogManager.ResetConfiguration();
			// The log options create, replace and empty the log file while logging runs, so the
			// appender holds the file only while it writes an entry (exclusively for that write).
			XmlElement element = (XmlElement)newConfiguration.GetConfigurationElement().CloneNode(true);
			foreach (XmlElement lockingModel in element.GetElementsByTagName("lockingModel"))
			{
				lockingModel.SetAttribute("type", typeof(FileAppender.MinimalLock).FullName);
			}
			XmlConfigurator.Configure(element);
			configuration = newConfiguration;
		}

		/// <summary>
		/// Closes the appenders, so the log file is free, while the action runs; the configuration
		/// is applied again afterwards.
		/// </summary>
		private void WithLogFileReleased(string filePath, Action action)
		{
			LogConfiguration current = configuration;
			bool isCurrentFile = current != null
				&& string.Equals(Path.GetFullPath(current.LOG_FILE_PATH), Path.GetFullPath(filePath), StringComparison.OrdinalIgnoreCase);
			if (isCurrentFile)
			{
				LogManager.ResetConfiguration();
			}
			try
			{
				action();
			}
			finally
			{
				if (isCurrentFile)
				{
					Apply(current);
				}
			}
		}

		/// <summary>
		/// Removes the entries older than MAX_ENTRY_AGE_DAYS from the log file. An entry starts with
		/// its date; the lines that follow it without a date (stack traces) belong to it. Lines
		/// before the first dated entry are kept.
		/// </summary>
		public void CleanUpLogFile(string logFilePath)
		{
			WithLogFileReleased(logFilePath, delegate
			{
				DateTime oldest = DateTime.Now.AddDays(-MAX_ENTRY_AGE_DAYS);
				string[] lines = File.ReadAllLines(logFilePath, Encoding.UTF8);
				ArrayList kept = new ArrayList();
				bool keepEntry = true;
				foreach (string line in lines)
				{
					DateTime entryDate;
					if (TryGetEntryDate(line, out entryDate))
					{
						keepEntry = entryDate >= oldest;
					}
					if (keepEntry)
					{
						kept.Add(line);
					}
				}
				if (kept.Count != lines.Length)
				{
					File.WriteAllLines(logFilePath, (string[])kept.ToArray(typeof(string)), new UTF8Encoding(false));
				}
			});
		}

		private static bool TryGetEntryDate(string line, out DateTime entryDate)
		{
			entryDate = DateTime.MinValue;
			if (line.Length < ENTRY_DATE_FORMAT.Length)
			{
				return false;
			}
			return DateTime.TryParseExact(line.Substring(0, ENTRY_DATE_FORMAT.Length), ENTRY_DATE_FORMAT,
				CultureInfo.InvariantCulture, DateTimeStyles.None, out entryDate);
		}

		/// <summary>
		/// Empties the log file.
		/// </summary>
		public void DeleteLogContent(FileInfo logFile)
		{
			WithLogFileReleased(logFile.FullName, delegate
			{
				using (FileStream stream = new FileStream(logFile.FullName, FileMode.Truncate, FileAccess.Write))
				{
				}
			});
		}

		#endregion

		#region Logging

		private static string Message(Type type, string message)
		{
			return type == null ? message : type.FullName + ": " + message;
		}

		/// <summary>
		/// Logs an exception as an error, with its stack trace.
		/// </summary>
		public void Log(Exception exception)
		{
			log.Error(exception == null ? null : exception.Message, exception);
		}

		public void Log(Type type, Exception exception)
		{
			log.Error(Message(type, exception == null ? null : exception.Message), exception);
		}

		/// <summary>
		/// Logs a message at the normal level.
		/// </summary>
		public void Log(string message)
		{
			log.Info(message);
		}

		public void Log(Type type, string message)
		{
			log.Info(Message(type, message));
		}

		public void ErrorLog(string message)
		{
			log.Error(message);
		}

		public void ErrorLog(Type type, string message)
		{
			log.Error(Message(type, message));
		}

		public void ErrorLog(Exception exception)
		{
			Log(exception);
		}

		public void ErrorLog(Type type, Exception exception)
		{
			Log(type, exception);
		}

		public void InfoLog(string message)
		{
			log.Info(message);
		}

		public void InfoLog(Type type, string message)
		{
			log.Info(Message(type, message));
		}

		public void DebugLog(string message)
		{
			log.Debug(message);
		}

		public void DebugLog(Type type, string message)
		{
			log.Debug(Message(type, message));
		}

		/// <summary>
		/// Logs an exception with its stack trace at the debug level.
		/// </summary>
		public void DebugLog(Exception exception)
		{
			log.Debug(exception == null ? null : exception.Message, exception);
		}

		/// <summary>
		/// Traces for developers: written at the debug level.
		/// </summary>
		public void DevelopLog(string message)
		{
			log.Debug(message);
		}

		public void DevelopLog(Type type, string message)
		{
			log.Debug(Message(type, message));
		}

		public void DevelopLog(Exception exception)
		{
			DebugLog(exception);
		}

		#endregion
	}
}
