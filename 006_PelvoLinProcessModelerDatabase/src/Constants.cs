/*
 * Holds compile-time constants for the database layer. These include the registry value names for
 * repository preferences and path fragments for per-connection settings. There are also server
 * type names, audit column names, access-right codes, and defaults and bounds for numeric
 * preferences. The rest are resource keys for localized text and numeric document type codes.
 * Configuration reads the "Repository\..." names and the default values. Because these are const,
 * any assembly that references them compiles the values in, so changing one means rebuilding its
 * users.
 */
using System;

namespace PelvoLin.ProcessModeler.Database
{
	/// <summary>
	/// Summary description for Constants.
	/// </summary>
	public sealed class Constants
	{      		  
  	/// <summary>
  	/// These are the value names the Configuration properties read and write. Renaming one makes
  	/// any already-stored setting invisible, so its getter falls back to the default.
  	/// </summary>
  	public const string REGISTRY_PREFERENCE_REPOSITORY_USE_SERVER = @"Repository\UseServer";
    public const string REGISTRY_PREFERENCE_REPOSITORY_OPEN_FOR_UPDATE = @"Repository\OpenForUpdate";
    public const string REGISTRY_PREFERENCE_REPOSITORY_ALWAYS_CREATE_NEW_REVISION = @"Repository\AlwaysCreateNewRevision";
    public const string REGISTRY_PREFERENCE_REPOSITORY_ALWAYS_CREATE_NEW_DOCUMENT = @"Repository\AlwaysCreateNewDocument";
    public const string REGISTRY_PREFERENCE_REPOSITORY_SEARCH_RESULTS = @"Repository\SearchResults";
    public const string REGISTRY_PREFERENCE_REPOSITORY_DATABASE_COMMAND_TIMEOUT = @"Repository\DatabaseCommandTimeout";
    public const string REGISTRY_PREFERENCE_REPOSITORY_EXPLORER_REFRESH_INTERVAL = @"Repository\ExplorerRefreshInterval";
    public const string REGISTRY_PREFERENCE_REPOSITORY_RA_LOG_FILE_PATH = @"Repository\LogFilePath";
    public const string REGISTRY_PREFERENCE_REPOSITORY_RA_LOG_FILE_LEVEL = @"Repository\LogLevel";
    public const string REGISTRY_PREFERENCE_REPOSITORY_HIBERNATE_LEVEL = @"Repository\HibernateLevel";
    public const string Registry_PREFERENCE_REPOSITORY_USE_EXCLUSIVE_LOCK = @"Repository\UseExclusiveLock";

    /// <summary>
    /// The trailing backslash lets a following name be joined without adding a separator. The
    /// fragments below start with a backslash so they can be joined the same way, for example
    /// "Repository\Client\Connections\" + name + "\Type".
    /// </summary>
    public const string REGISTRY_PREFERENCE_REPOSITORY_CLIENT_CONNECTIONS = @"Repository\Client\Connections\";
    public const string REGISTRY_PREFERENCE_REPOSITORY_ADMIN_CONNECTIONS = @"Repository\Admin\Connections\";
    public const string REGISTRY_PREFERENCE_TYPE = @"\Type";
    public const string REGISTRY_PREFERENCE_NAME = @"\Name";
    public const string REGISTRY_PREFERENCE_VERSION = @"\Version";
    public const string REGISTRY_PREFERENCE_PMUSER_PASSWORD = @"\PmUserPassword";
    public const string REGISTRY_PREFERENCE_PROMPT_FOR_PMUSER_PASSWORD = @"\PromptForPmUserPassword";
    public const string REGISTRY_PREFERENCE_DEFAULT = @"\Default";
    public const string REGISTRY_PREFERENCE_LOCATION = @"\Location";
    public const string REGISTRY_PREFERENCE_AUTHENTICATION = @"\Authentication";
    // MS SQL Server Preferences
    public const string REGISTRY_MSSQL_LOCATION_SERVER = @"\Server";
    /// <summary>
    /// Together with the MySQL and Oracle fragments below, these hold the location and login
    /// details of one connection, each appended to a connection path.
    /// </summary>
    public const string REGISTRY_MSSQL_LOCATION_DATABASE = @"\Database";
    public const string REGISTRY_MSSQL_AUTHENTICATION_LOGIN = @"\Login";
    public const string REGISTRY_MSSQL_AUTHENTICATION_PASSWORD = @"\Password";
    // MySQL Preferences
    public const string REGISTRY_MYSQL_LOCATION_SERVER = @"\Server";
    /// <summary>
    /// The MySQL fragments reuse the same strings as MS SQL ("\Server", "\Database", "\Login",
    /// "\Password"), so both server types store these under identical value names. Port exists only
    /// here and for Oracle.
    /// </summary>
    public const string REGISTRY_MYSQL_LOCATION_DATABASE = @"\Database";
    public const string REGISTRY_MYSQL_LOCATION_PORT = @"\Port";
    public const string REGISTRY_MYSQL_AUTHENTICATION_LOGIN = @"\Login";
    public const string REGISTRY_MYSQL_AUTHENTICATION_PASSWORD = @"\Password";
    // Oracle Preferences
    public const string REGISTRY_ORACLE_LOCATION_NETSERVICE = @"\NetService";
    /// <summary>
    /// Oracle can be located either by net service or by host, port and SID. UseAdo picks the
    /// driver, and the login value name is "\User" rather than "\Login".
    /// </summary>
    public const string REGISTRY_ORACLE_LOCATION_HOST = @"\Host";
    public const string REGISTRY_ORACLE_LOCATION_PORT = @"\Port";
    public const string REGISTRY_ORACLE_LOCATION_SID = @"\SID";
    public const string REGISTRY_ORACLE_DRIVER_USE_ADO = @"\UseAdo";
    public const string REGISTRY_ORACLE_AUTHENTICATION_USER = @"\User";
    public const string REGISTRY_ORACLE_AUTHENTICATION_PASSWORD = @"\Password";

    // Schema
    public const string REPOSITORY_DEFAULT_SCHEMA = "pmrep";
    /// <summary>
    /// The Transport TableName properties put the active connection's SchemaName and a dot in front
    /// of each table name. With schema "pmrep" the icon table becomes "pmrep.icon".
    /// </summary>
    public const string REGISTRY_GENERAL_SCHEMA = @"\Schema";
    // MS SQL
    public const string REPOSITORY_SERVER_TYPE_MSSQL = "MSSQL";
    // Oracle
    public const string REPOSITORY_SERVER_TYPE_ORACLE = "Oracle";
    // MYsQL
    public const string REPOSITORY_SERVER_TYPE_MYSQL = "MySQL";
    // empty
    public const string REPOSITORY_SERVER_TYPE_EMPTY = "-";

    /// <summary>
    /// Attribute name "Id" used when reading or writing XML elements.
    /// </summary>
    public const string XML_ATTRIBUTE_ID = "Id";

    /// <summary>
    /// Command timeout that Configuration.DatabaseCommandTimeout returns when nothing is stored.
    /// </summary>
    public const int REPOSITORY_DATABASE_COMMAND_TIMEOUT = 120;

    /// <summary>
    /// Audit column names for who created a row and when.
    /// </summary>
    public const string REPOSITORY_SERVER_CREATE_USER = "created_by";
    public const string REPOSITORY_SERVER_CREATE_DATE = "created_on";

    /// <summary>
    /// Audit column names for who last changed a row and when.
    /// </summary>
    public const string REPOSITORY_SERVER_MODIFIED_USER = "modified_by";
    public const string REPOSITORY_SERVER_MODIFIED_DATE = "modified_on";

    /// <summary>
    /// The uppercase and lowercase sets are separate constants with different string values. The
    /// "-" for no access is the same text as REPOSITORY_SERVER_TYPE_EMPTY but is a separate
    /// constant.
    /// </summary>
    public const string REPOSITORY_SERVER_ACCESS_NONE = "-";
    public const string REPOSITORY_SERVER_ACCESS_R = "R";
    public const string REPOSITORY_SERVER_ACCESS_RW = "RW";
    public const string REPOSITORY_SERVER_ACCESS_RWD = "RWD";
    public const string REPOSITORY_SERVER_ACCESS_r = "r";
    public const string REPOSITORY_SERVER_ACCESS_rw = "rw";
    public const string REPOSITORY_SERVER_ACCESS_rwd = "rwd";
    
    /// <summary>
    /// The log file and level defaults are strings; Configuration converts the level defaults with
    /// Convert.ToInt32.
    /// </summary>
    public const string REGISTRY_PREFERENCE_REPOSITORY_RA_LOG_FILE_PATH_DEFAULT = "ralog.txt";
    public const string REGISTRY_PREFERENCE_REPOSITORY_RA_LOG_FILE_LEVEL_DEFAULT = "1";
    public const string REGISTRY_PREFERENCE_REPOSITORY_HIBERNATE_LEVEL_DEFAULT = "0";

    /// <summary>
    /// Default, bounds and step for the maximum number of search results. Configuration's getter
    /// uses only the default, 300.
    /// </summary>
    public const int REPOSITORY_MAXIMUM_SEARCH_RESULTS_DEFAULT = 300;
    public const int REPOSITORY_MAXIMUM_SEARCH_RESULTS_MIN = 0;
    public const int REPOSITORY_MAXIMUM_SEARCH_RESULTS_MAX = 9999;
    public const int REPOSITORY_MAXIMUM_SEARCH_RESULTS_INCREMENT = 50;

    /// <summary>
    /// Default, bounds and step for the explorer refresh interval. Configuration's getter uses only
    /// the default, 10.
    /// </summary>
    public const int REPOSITORY_EXPLORER_REFRESH_INTERVAL_DEFAULT = 10;
    public const int REPOSITORY_EXPLORER_REFRESH_INTERVAL_MIN = 1;
    public const int REPOSITORY_EXPLORER_REFRESH_INTERVAL_MAX = 9999;
    public const int REPOSITORY_EXPLORER_REFRESH_INTERVAL_INCREMENT = 1;

    /// <summary>
    /// Names of the three element search modes.
    /// </summary>
    public const string REPOSITORY_ELEMENT_SEARCH_CURRENT = "Current";
    public const string REPOSITORY_ELEMENT_SEARCH_RESTORE = "Restore";
    public const string REPOSITORY_ELEMENT_SEARCH_HISTORY = "History";
    
    /// <summary>
    /// Resource keys looked up to get localized messages and log text.
    /// </summary>
    public const string KEYS_PMR_VERSION_UNKNOWN_SHORT = "pmr.version.unknown.short";
    public const string REPOSITORY_ERROR_LICENSE_MAX_DOCS          = "repository.error.license.max.docs";
    public const string KEYS_PMR_ERROR_NO_TABLE_DATA = "pmr.error.no.table.data";
    public const string GLOBAL_OPERATION_FAILED = "pm.database.global.error";
    public const string KEYS_PMR_FILENAME_INFORMATION_OPENREV = "pmr.filename.information.open";
    public const string KEYS_PMR_FILENAME_INFORMATION_CLOSEDREV = "pmr.filename.information.closed";
    public const string KEYS_PM_SIMULATION_LOG_INPUT_MAPPING = "pm.simulation.log.input.mapping";
    public const string KEYS_PM_SIMULATION_LOG_INPUT_ATTRIBUTE = "pm.simulation.log.input.attribute";
    public const string KEYS_PM_SIMULATION_LOG_INPUT_ELEMENT = "pm.simulation.log.input.element";
    public const string KEYS_PM_SIMULATION_LOG_INPUT_CONVERT_CURRENCY = "pm.simulation.log.input.convert.currency";
    public const string KEYS_PM_SIMULATION_LOG_INPUT_CONVERT_DURATION = "pm.simulation.log.input.convert.duration";
    public const string KEYS_PM_SIMULATION_LOG_INPORTED_ELEMENTS = "pm.simulation.log.input.imported.elements";
    	  
// increment if a new document type is added  
public const int DOCUMENT_TYPE_BPD = 1000;
/// <summary>
/// Each document kind has a base code ending in 0 and a template code one higher, with kinds spaced
/// ten apart: 1000/1001, 1020/1021, 1030/1031 and so on.
/// </summary>
public const int DOCUMENT_TYPE_BPD_TEMPLATE = 1001;

  public const int DOCUMENT_TYPE_VISIO = 1020;
  public const int DOCUMENT_TYPE_VISIO_TEMPLATE = 1021;

  public const int DOCUMENT_TYPE_WORD = 1030;
  public const int DOCUMENT_TYPE_WORD_TEMPLATE = 1031;

  public const int DOCUMENT_TYPE_EXCEL = 1040;
  public const int DOCUMENT_TYPE_EXCEL_TEMPLATE = 1041;

  public const int DOCUMENT_TYPE_POWERPOINT = 1050;
  public const int DOCUMENT_TYPE_POWERPOINT_TEMPLATE = 1051;

	public const int DOCUMENT_TYPE_BINARY_ANY = 1999;
	
	public const int DOCUMENT_TYPE_PACKAGE = 2000; 

	/// <summary>
	/// The binary range runs from 1000 to 1999 inclusive. A range test therefore counts BPD (1000),
	/// the Office types and BINARY_ANY (1999) as binary, but not PACKAGE (2000).
	/// </summary>
	public const int DOCUMENT_TYPE_BINARY_MIN = 1000; 
	public const int DOCUMENT_TYPE_BINARY_MAX = 1999;

  /// <summary>
  /// BPD documents are labelled with the "bpmn" resource keys. FILE, FOLDER and TRASH have keys but
  /// no numeric type code above.
  /// </summary>
  public const string KEYS_PMR_DOCUMENT_TYPE_BPMN = "pmr.document.type.bpmn";
  public const string KEYS_PMR_DOCUMENT_TYPE_BPMN_TEMPLATE = "pmr.document.type.bpmn.template";
  public const string KEYS_PMR_DOCUMENT_TYPE_VISIO = "pmr.document.type.visio";
  public const string KEYS_PMR_DOCUMENT_TYPE_VISIO_TEMPLATE = "pmr.document.type.visio.template";
  public const string KEYS_PMR_DOCUMENT_TYPE_WORD = "pmr.document.type.word";
  public const string KEYS_PMR_DOCUMENT_TYPE_WORD_TEMPLATE = "pmr.document.type.word.template";
  public const string KEYS_PMR_DOCUMENT_TYPE_EXCEL = "pmr.document.type.excel";
  public const string KEYS_PMR_DOCUMENT_TYPE_EXCEL_TEMPLATE = "pmr.document.type.excel.template";
  public const string KEYS_PMR_DOCUMENT_TYPE_POWERPOINT = "pmr.document.type.powerpoint";
  public const string KEYS_PMR_DOCUMENT_TYPE_POWERPOINT_TEMPLATE = "pmr.document.type.powerpoint.template";
  public const string KEYS_PMR_DOCUMENT_TYPE_PACKAGE = "pmr.document.type.package";  
  public const string KEYS_PMR_DOCUMENT_TYPE_FILE = "pmr.document.type.file";
  public const string KEYS_PMR_FOLDER = "pmr.folder";
  public const string KEYS_PMR_TRASH = "pmr.trash";

  /// <summary>
  /// Text used in place of a user name when a lock belongs to a background transaction.
  /// </summary>
  public const string REPOSITORY_LOCKED_BY_BACKGROUND_TRANSACTION = "(background)";			
	}
}
