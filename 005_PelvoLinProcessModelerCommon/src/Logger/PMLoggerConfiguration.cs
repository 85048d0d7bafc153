using System;
using System.Xml;
using System.Text;
using log4net;

namespace PelvoLin.ProcessModeler.Common.Logger
{
	/// <summary>
	/// This class allows basic configuration of the logging system.
	/// It allows you to set the logging level of “PMLogger” and “NHibernate”.
	/// It also allows you to set the path of the log’s output file and whether file lock is exclusive to the Process Modeler application or not.
	/// </summary>
	public class LogConfiguration
	{
		#region XML_CONTENT
		/// <summary>
		/// These tokens must appear verbatim in XML_CONTENT, because SetConfiguration swaps them
		/// for the current values with plain string replacement.
		/// </summary>
		private const string PM_LEVEL_STRING = "%PMLOGLEVEL%";
		private const string HBR_LEVEL_STRING = "%HBRLOGLEVEL%";
		private const string FILE_PATH_STRING = "%FILEPATH%";
		private const string EXCLUSIVE_LOCK = "%EXCLUSIVELOCK%";

		/// <summary>
		/// The template is rebuilt on every read, so appender name, pattern and encoding are taken
		/// from the fields at that moment.
		/// </summary>
		private string XML_CONTENT
		{
			get
			{
				return 
					"<?xml version=\"1.0\" encoding=\"utf-8\" ?>" +
					"<configuration>" +
						"<configSections>" +
							"<section name=\"log4net\" type=\"log4net.Config.Log4NetConfigurationSectionHandler, log4net\" />" +
						"</configSections>" +
						"<log4net>" +

							"\t<appender name=\"" + APPENDER_NAME + "\" type=\"" + FILE_APPENDER + "\">" +
								"\t\t<lockingModel type=\"log4net.Appender.FileAppender" + EXCLUSIVE_LOCK + "\" />" +
								"\t\t<param name=\"File\" value=\"" + FILE_PATH_STRING + "\" />" +
								"\t\t<param name=\"AppendToFile\" value=\"true\" />" +
								"\t\t<param name=\"Encoding\" value=\"" + ENCODING + "\" />" +
								"\t\t<layout type=\"log4net.Layout.PatternLayout\">" +
									"\t\t\t<param name=\"ConversionPattern\" value=\"" + OUTPUT_PATTERN + "\" />" +
								"\t\t</layout>" +
							"\t</appender>" +

							"<logger name=\"" + typeof(PMLogger) + "\">" +
							"\t<level value=\"" + PM_LEVEL_STRING + "\" />" +
							"\t<appender-ref ref=\"" + APPENDER_NAME + "\" />" +
							"</logger>" +

							"<logger name=\"NHibernate\">" +
							"\t<level value=\"" + HBR_LEVEL_STRING + "\" />" +
							"\t<appender-ref ref=\"" + APPENDER_NAME + "\" />" +
							"</logger>" +

						"</log4net>" +
					"</configuration>";	
			}
		}
		#endregion // XML_CONTENT

		/// <summary>
		/// These values go unescaped into XML attribute values. A quote or angle bracket makes
		/// LoadXml throw.
		/// </summary>
		private string FILE_APPENDER = "log4net.Appender.FileAppender";
		/// <summary>
		/// The level is padded to five characters, so "INFO " lines up with "DEBUG".
		/// </summary>
		private string OUTPUT_PATTERN = "%-4%date{dd MMM yyyy HH:mm:ss,fff} %-5level - %message%newline";
		private string APPENDER_NAME = "ProcessModelerAppender";
		private string ENCODING = Encoding.UTF8.BodyName;

		private string logFilePath = string.Empty;
		/// <summary>
		/// Defaults: the application logs at DEBUG, the database layer is OFF, and the file is
		/// locked exclusively.
		/// </summary>
		private string logLevel = LogLevel.DEBUG;
		private string logLevelHibernate = LogLevel.NONE;
		private bool useExclusiveLock = true;

		private string CURRENT_XML = string.Empty;
		private XmlElement element;

		#region Constructors
		public LogConfiguration()
		{
			SetConfiguration();
		}
		#endregion // Constructors

		#region Private Methods
		private void SetConfiguration()
		{
			SetConfiguration(logFilePath, logLevel, logLevelHibernate, useExclusiveLock);
		}

		/// <summary>
		/// The XML is always regenerated from the template, not from the previous result, so each
		/// call reflects all current values. On failure the exception only goes to the console and
		/// element keeps its last good value, or null if no call has succeeded.
		/// </summary>
		private void SetConfiguration(string filePath, string pmLevel, string hibernateLevel, bool useExclusiveLock)
		{
			try
			{
				CURRENT_XML = XML_CONTENT.Replace(FILE_PATH_STRING, filePath);
				CURRENT_XML = CURRENT_XML.Replace(PM_LEVEL_STRING, pmLevel);
				CURRENT_XML = CURRENT_XML.Replace(HBR_LEVEL_STRING, hibernateLevel);
				// This forms the nested type name, for example
				// "log4net.Appender.FileAppender+MinimalLock", in CLR nested-type notation.
				CURRENT_XML = CURRENT_XML.Replace(EXCLUSIVE_LOCK, useExclusiveLock ? "+ExclusiveLock" : "+MinimalLock");

				XmlDocument doc = new XmlDocument();
				doc.LoadXml(CURRENT_XML);
				// The template holds exactly one log4net element, so index 0 is the one to hand to
				// Configure.
				XmlNodeList nodelist = doc.GetElementsByTagName("log4net");

				element = (XmlElement)nodelist[0];
			}
			catch (Exception ex)
			{
				System.Console.Write(ex);
			}
		}
		#endregion // Private Methods

		#region Public Methods
		/// <summary>
		/// This property sets/gets the log level of PMLogger logger;
		/// default value is DEBUG
		/// </summary>
		public string PM_LOG_LEVEL
		{
			get 
			{
				// An empty level falls back to DEBUG.
				if (logLevel.Equals(string.Empty))
					logLevel = LogLevel.DEBUG;

				return logLevel; 
			}
			set 
			{
				// The value is upper-cased so lower-case input matches the LogLevel names. A null
				// value throws here.
				logLevel = value.ToUpper();
				SetConfiguration();
			}
		}

		/// <summary>
		/// This property sets/gets the log level of Hibernate logger;
		/// default value is OFF
		/// </summary>
		public string HIBERNATE_LOG_LEVEL
		{
			get 
			{
				// An empty level falls back to DEBUG.
				if (logLevelHibernate.Equals(string.Empty))
					logLevelHibernate = LogLevel.DEBUG;

				return logLevelHibernate; 
			}
			set 
			{
				logLevelHibernate = value.ToUpper();
				SetConfiguration();
			}
		}

		/// <summary>
		/// This property sets/gets the output file;
		/// default value is ""
		/// </summary>
		public string LOG_FILE_PATH
		{
			get { return logFilePath; }
			set 
			{ 
				logFilePath = value;
				SetConfiguration();
			}
		}

		/// <summary>
		/// This property sets whether the output file is locked exclusively or not;
		/// default value is true
		/// </summary>
		public bool USE_EXCLUSIVE_LOCK
		{
			get { return useExclusiveLock; }
			set 
			{
				useExclusiveLock = value;
				SetConfiguration();
			}
		}

		/// <summary>
		/// This method gets up-to-date log configuration xml element
		/// (use when assigning to an external logger Configure method) 
		/// </summary>
		/// <returns>XmlElement</returns>
		public XmlElement GetConfigurationElement()
		{
			// The XML is rebuilt before returning, so the element matches the current property
			// values.
			SetConfiguration();

			return element;
		}
		#endregion // Public Methods
	}

	/// <summary>
	/// Possible log levels.
	/// </summary>
	public class LogLevel
	{
		/// <summary>
		/// These strings go straight into the level value attribute. NONE is written as "OFF".
		/// </summary>
		public const string DEBUG = "DEBUG";
		public const string INFO = "INFO";
		public const string ERROR = "ERROR";
		public const string NONE = "OFF";

		private LogLevel(){}
	}
}
