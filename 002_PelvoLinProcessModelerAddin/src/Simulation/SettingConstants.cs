/*
 * Holds the fixed strings and numbers for a settings layout: two format version triples, element
 * names, attribute names and the text values that some settings take. Every member is a public
 * const, so C# copies each value into any code that reads it at compile time, and a change here
 * reaches that code only after it is rebuilt. The class has no methods or state, and callers use
 * it only by member name.
 */
#region Using Directives

using System;

#endregion

namespace PelvoLin.ProcessModeler.Addin.Simulation
{
		public sealed class SettingConstants
		{
				/// <summary>
				/// The older version string is its major.minor part, a dot, then the build number:
				/// "2.2" plus "." plus 788 gives "2.2.788", so these three constants must be
				/// changed together.
				/// </summary>
				public const string OLDER_SIMULATION_SETTINGS_VERSION = "2.2.788";
				public const string OLDER_SIMULATION_SETTINGS_VERSION_PMVERSION = "2.2";
				public const int OLDER_SIMULATION_SETTINGS_VERSION_BUILD = 788;

				/// <summary>
				/// Uses the same layout as the older triple: "4.0" joined with build 1005 gives
				/// "4.0.1005". Because 1005 is greater than 788, comparing the two BUILD integers
				/// orders the versions without parsing any string.
				/// </summary>
				public const string CURRENT_SIMULATION_SETTINGS_VERSION = "4.0.1005";
				public const string CURRENT_SIMULATION_SETTINGS_VERSION_PMVERSION = "4.0";
				public const int CURRENT_SIMULATION_SETTINGS_VERSION_BUILD = 1005;

				/// <summary>
				/// Several element names share their text with format values further down. For
				/// example, ELEMENT_EXCEL and OUTPUT_FORMAT_EXCEL are both "Excel", so a string on
				/// its own cannot show which constant produced it.
				/// </summary>
				public const string ELEMENT_SIMULATION_SETTINGS = "SimulationSettings";
				public const string ELEMENT_SETTING = "Setting";
				public const string ELEMENT_ANALYSIS = "Analysis";
				public const string ELEMENT_PROCESSINSTANCE = "ProcessInstance";
				public const string ELEMENT_DURATION = "Duration";
				public const string ELEMENT_END_PERIOD = "EndPeriod";
				public const string ELEMENT_INPUT = "Input";
				public const string ELEMENT_OUTPUT = "Output";
				public const string ELEMENT_TRACE = "Trace";
				public const string ELEMENT_BREAKPOINTS = "Breakpoints";
				public const string ELEMENT_BREAKPOINT = "Breakpoint";
				public const string ELEMENT_EXCEL = "Excel";
				public const string ELEMENT_CSV = "Csv";
				public const string ELEMENT_CONNECTION = "Connection";

				/// <summary>
				/// Callers compare against each constant's text, not its identifier. Changing a
				/// string value here changes what every rebuilt caller matches, while renaming an
				/// identifier leaves the text unchanged.
				/// </summary>
				public const string ATTRIBUTE_VERSION = "Version";
				public const string ATTRIBUTE_NAME = "Name";
				public const string ATTRIBUTE_DEFAULT_ID = "DefaultId";
				public const string ATTRIBUTE_PROCESS_ID = "ProcessId";
				public const string ATTRIBUTE_SCENARIO_ID = "ScenarioId";
				public const string ATTRIBUTE_SIMULATE_SUB_PROCESSES = "SimulateSubProcesses";
				public const string ATTRIBUTE_EXTERNAL_DATA = "ExternalData";
				public const string ATTRIBUTE_DISPLAY_HISTOGRAM = "DisplayHistogram";
				public const string ATTRIBUTE_CREATE_OUTPUT = "CreateOutput";
				public const string ATTRIBUTE_USE_RESOURCES = "UseResources";
				public const string ATTRIBUTE_DISPLAY_DATA = "DisplayData";
				public const string ATTRIBUTE_FORMAT = "Format";
				public const string ATTRIBUTE_OPEN = "Open";
				public const string ATTRIBUTE_DISPLAY_TIME = "DisplayTime";
				public const string ATTRIBUTE_SINGLE_STEP = "SingleStep";
				public const string ATTRIBUTE_SHOW_CONTROLLER = "ShowController";
				public const string ATTRIBUTE_DISPLAY_BREAKPOINTS = "DisplayBreakpoints";
				public const string ATTRIBUTE_DISPLAY_TOKENS = "DisplayTokens";
				public const string ATTRIBUTE_DISPLAY_PATH = "DisplayPath";
				public const string ATTRIBUTE_ID = "Id";
				public const string ATTRIBUTE_SUPRESS_ACTIVITY_TRACING = "SupressActivityTracing";
				public const string ATTRIBUTE_SUPRESS_INSTANCE_TRACING = "SupressInstanceTracing";
				public const string ATTRIBUTE_USE_FULLQUALIFIED_NAMES = "UseFullQualifiedNames";
				public const string ATTRIBUTE_OPEN_IN_EXCEL = "OpenInExcel";
				public const string ATTRIBUTE_DEFAULT_EXCEL_TEMPLATE = "DefaultExcelTemplate";
				public const string ATTRIBUTE_DEFINED_EXCEL_FILE_NAME = "DefinedExcelFileName";
				public const string ATTRIBUTE_DEFINED_EXCEL_REPOSIOTRY_GUID = "DefinedExcelRepositoryGuid";
				public const string ATTRIBUTE_DEFINED_EXCEL_REPOSIOTRY_REVISION = "DefinedExcelRepositoryRevision";
				public const string ATTRIBUTE_DEFINED_CSV_PATH = "DefinedCsvPath";
				public const string ATTRIBUTE_IS_REPOSITORY_TEMPLATE = "IsRepositoryTemplate";
				public const string ATTRIBUTE_EXCEL_FILE = "ExcelFile";
				public const string ATTRIBUTE_EXCEL_TABLE = "ExcelTable";
				public const string ATTRIBUTE_ACCESS_FILE = "AccessFile";
				public const string ATTRIBUTE_ACCESS_TABLE = "AccessTable";
				public const string ATTRIBUTE_DB_IS_SQL = "DbIsSql";
				public const string ATTRIBUTE_DB_COMMAND = "DbCommand";

				/// <summary>
				/// Two of the periodic settings come in value and deviation pairs: PeriodicArrival
				/// with PeriodicArrivalDeviation, and PeriodicQuantity with
				/// PeriodicQuantityDeviation. PeriodicPeriod has no deviation partner.
				/// </summary>
				public const string ATTRIBUTE_PI_CREATIONMODE = "CreationMode";
				public const string ATTRIBUTE_PI_PROCESSINGMODE = "ProcessingMode";
				public const string ATTRIBUTE_PI_PERIODIC_ARRIVAL = "PeriodicArrival";
				public const string ATTRIBUTE_PI_PERIODIC_ARRIVAL_DEVIATION = "PeriodicArrivalDeviation";
				public const string ATTRIBUTE_PI_PERIODIC_PERIOD = "PeriodicPeriod";
				public const string ATTRIBUTE_PI_PERIODIC_QUANTITY = "PeriodicQuantity";
				public const string ATTRIBUTE_PI_PERIODIC_QUANTITY_DEVIATION = "PeriodicQuantityDeviation";

				public const string ATTRIBUTE_DURATION_START_NOW = "StartNow";
				public const string ATTRIBUTE_DURATION_START_DATETIME = "StartDateTime";
				/// <summary>
				/// Each EndCheck name is followed by its matching End name, for iterations and for
				/// a date and time. EndCheckPeriod has no matching End name in this group.
				/// </summary>
				public const string ATTRIBUTE_DURATION_END_CHECK_ITERATIONS = "EndCheckIterations";
				public const string ATTRIBUTE_DURATION_END_ITERATIONS = "EndIterations";
				public const string ATTRIBUTE_DURATION_END_CHECK_DATETIME = "EndCheckDateTime";
				public const string ATTRIBUTE_DURATION_END_DATETIME = "EndDateTime";
				public const string ATTRIBUTE_DURATION_END_CHECK_PERIOD = "EndCheckPeriod";
				public const string ATTRIBUTE_DURATION_TIMESCALE_AUTOMATIC = "TimeScaleAutomatic";
				public const string ATTRIBUTE_DURATION_TIMESCALE_FACTOR = "TimeScaleFactor";

				/// <summary>
				/// Six unit names run from Years down to Seconds, in the same largest-to-smallest
				/// order as the singular PERIOD_ values.
				/// </summary>
				public const string ATTRIBUTE_DURATION_YEARS = "Years";
				public const string ATTRIBUTE_DURATION_MONTHS = "Months";
				public const string ATTRIBUTE_DURATION_DAYS = "Days";
				public const string ATTRIBUTE_DURATION_HOURS = "Hours";
				public const string ATTRIBUTE_DURATION_MINUTES = "Minutes";
				public const string ATTRIBUTE_DURATION_SECONDS = "Seconds";

				/// <summary>
				/// Both format sets include "Excel", so OUTPUT_FORMAT_EXCEL and INPUT_FORMAT_EXCEL
				/// are equal strings. Among these values, Csv appears only as an output format, and
				/// Access and Database appear only as input formats.
				/// </summary>
				public const string OUTPUT_FORMAT_EXCEL = "Excel";
				public const string OUTPUT_FORMAT_CSV = "Csv";

				public const string INPUT_FORMAT_EXCEL = "Excel";
				public const string INPUT_FORMAT_ACCESS = "Access";
				public const string INPUT_FORMAT_DATABASE = "Database";

				/// <summary>
				/// There are three creation-mode values here and two processing-mode values below.
				/// Matching is by exact string, so a caller must use these constants rather than
				/// retyping the text.
				/// </summary>
				public const string PI_CREATION_MODE_PERIODIC = "Periodic";
				public const string PI_CREATION_MODE_CONTINOUS = "Continous";
				public const string PI_CREATION_MODE_ROUNDTRIP = "Roundtrip";

				public const string PI_PROCESSING_MODE_FIFO = "FIFO";
				public const string PI_PROCESSING_MODE_PROCESS_COMPLETION = "ProcessCompletion";

				public const string PERIOD_YEAR = "Year";
				public const string PERIOD_MONTH = "Month";
				public const string PERIOD_DAY = "Day";
				public const string PERIOD_HOUR = "Hour";
				public const string PERIOD_MINUTE = "Minute";
				public const string PERIOD_SECOND = "Second";

				/// <summary>
				/// These start values are separate from the StartNow and StartDateTime attribute
				/// names above, and their text differs from those names.
				/// </summary>
				public const string DURATION_START_NOW = "Now";
				public const string DURATION_START_DATETIME = "DateTim";

				/// <summary>
				/// Only two time scale values are defined, so any other text falls outside this
				/// set.
				/// </summary>
				public const string TIMESCALE_AUTOMATIC = "Automatic";
				public const string TIMESCALE_MANUAL = "Manual";

		}
}
