/*
 * Collects the add-in's fixed values in one sealed class that holds no logic. It covers relative
 * paths to templates, images, stencils and log files, numeric type ids for shapes, masters and
 * markers, and small integer codes for event triggers, gateway and sequence-flow markers. It also
 * holds names of shape data and user cells, resource keys for localized texts, command ids grouped
 * into disjoint ranges per menu, help context ids and a highlight color. Other classes read these
 * members by name. The const members are copied into each calling assembly at compile time, so a
 * changed value needs every caller rebuilt; the static fields at the end are read at run time and
 * can be reassigned.
 */
using System;
using System.Drawing;

namespace PelvoLin.ProcessModeler.Addin
{
	/// <summary>	
	/// Part of the Process Modeler gobals class which defines constants which are valid for the whole application
	/// </summary>
	public sealed class Constants
	{
		// Namespace
		public const string PM_ADDIN_NAMESPACE = "PelvoLin.ProcessModeler.Addin";
        
		// General
		public const string PM_APPDATA_RELATIVE_PATH = @"itp commerce\Process Modeler\";
		/// <summary>
		/// Holds the leading dot, so it can be compared directly with an extension taken from a
		/// file name, or appended to a base name. Without the dot, a base name plus this value
		/// would run together, giving 'diagramvst' instead of 'diagram.vst'.
		/// </summary>
		public const string PM_TEMPLATE_EXTENSION = ".vst";
		/// <summary>
		/// A bare file name with no folder; it is usable only after the caller joins it with the
		/// folder it lives in. The PM_ and RA_ names here select two separate help files, so
		/// changing one leaves the other alone.
		/// </summary>
		public const string PM_HELPFILE_NAME = @"PM.chm";
        public const string RA_HELPFILE_NAME = @"RA.chm";
        /// <summary>
        /// Image and template paths are relative and use backslashes. The @ verbatim prefix keeps
        /// each backslash literal; without it a sequence such as \s or \T would be read as an
        /// escape and the line would not compile.
        /// </summary>
        public const string PM_SMALL_LOGO_NAME = @"Images\small_logo.emf";
		/// <summary>
		/// Relative to the same base folder as the other Templates\ paths and one level below it.
		/// The base must end with a separator or be joined by a method that inserts one, or the
		/// folder and file names run together.
		/// </summary>
		public const string PM_USER_TEMPLATE_NAME = @"Templates\normal.atx";

		// Reporting
		public const string PM_REPORTS_NAME = @"Templates\Reports\normal.rdx";
		/// <summary>
		/// Sits in the same Templates\Reports folder as the report definition above, so moving that
		/// folder means changing both constants together. The .xlt extension marks a spreadsheet
		/// template rather than a finished workbook.
		/// </summary>
		public const string PM_EXCEL_TEMPLATE_NAME = @"Templates\Reports\default.xlt";

		// ProcessDoc
		public const string PM_PROCESSDOC_FILENAME = @"Templates\Process Documentation\default.pdx";
		/// <summary>
		/// Lies one folder deeper than the default process-documentation file but has the same .pdx
		/// extension that PROCESSDOC_PDX_EXTENSION holds further down. A search by that extension
		/// in the parent folder alone does not reach it unless it descends into subfolders.
		/// </summary>
		public const string PM_PROCESSDOC_ITIL_FILENAME = @"Templates\Process Documentation\ITIL\ITIL_SM_PDOC.pdx";

		// Html Export
		public const string PM_HTML_EXPORT_TEMPLATE_NAME = @"Templates\Html\template.html";
		/// <summary>
		/// The HTML template and its style sheet share one folder, so relocating the HTML templates
		/// means changing both constants.
		/// </summary>
		public const string PM_HTML_EXPORT_CSS_NAME = @"Templates\Html\pmdefault.css";
		
		// Simulation
		public const string PM_SIMULATION_XLS_NAME = @"Templates\Simulation\simulation.xlt";

		// Logging
		public const string PM_PMLOG_FILE_NAME = @"pmlog.txt";
		/// <summary>
		/// Two bare log file names, one per prefix; as with the help files, the folder comes from
		/// whoever opens them. The two names must stay different, or both logs would write into the
		/// same file.
		/// </summary>
		public const string PM_RALOG_FILE_NAME = @"ralog.txt";

		// Mapping (Saktis)
		public const string PM_MAPPINGS_NAME = @"Templates\Mappings\default.mdx";

        // Risk Control
        public const string PM_RISKCONTROL_TEMPLATE_RISK_NAME = @"Templates\RiskControl\RiskAttribute.xlt";
        /// <summary>
        /// The three .xlt entries are spreadsheet templates for risk, control and the RCM sheet.
        /// The two .xls entries after them are ready-made workbooks of default attributes. Their
        /// names contain spaces and must match the files on disk exactly, because they are paths
        /// and not resource keys.
        /// </summary>
        public const string PM_RISKCONTROL_TEMPLATE_CONTROL_NAME = @"Templates\RiskControl\ControlAttribute.xlt";
        public const string PM_RISKCONTROL_TEMPLATE_RCM_NAME = @"Templates\RiskControl\RCM.xlt";
        public const string PM_RISKCONTROL_DEFAULT_RISK_IMPORT = @"Templates\RiskControl\Default Risk Attributes.xls";
        public const string PM_RISKCONTROL_DEFAULT_CONTROL_IMPORT = @"Templates\RiskControl\Default Control Attributes.xls";
        /// <summary>
        /// The .dot extension marks a word-processor template; it shares the RiskControl folder
        /// with the spreadsheet files above, so moving that folder affects all six risk/control
        /// paths.
        /// </summary>
        public const string PM_RISKCONTROL_TEMPLATE_WORKDESC_NAME = @"Templates\RiskControl\WorkDescription.dot";

		// Risk/Control Template Doclet
        public const string PM_RISKCONTROL_DOCLET_TASK = @"Templates\RiskControl\Doclets\task.rtf";
        /// <summary>
        /// Doclets are RTF fragments, one for a task and one for a process, in a Doclets subfolder.
        /// That is the same folder word that PROCESSDOC_DOCLETS_DIR_NAME holds near the end of the
        /// class.
        /// </summary>
        public const string PM_RISKCONTROL_DOCLET_PROCESS = @"Templates\RiskControl\Doclets\process.rtf";

		// Stencils
		public const string PM_STENCIL_ELEMENTSET_EN_FILENAME = @"BPMN Element Set.vsx";
		/// <summary>
		/// Stencil names come in EN and JA pairs, one pair for the element set and one for risk
		/// control, and a caller picks one name of a pair by language. Unlike most paths in this
		/// class they have no folder part.
		/// </summary>
		public const string PM_STENCIL_RISKCONTROL_EN_FILENAME = @"Risk Control.vsx";
		/// <summary>
		/// The Japanese names are literal file names that must match the installed stencil files
		/// character for character. The source must stay in an encoding that keeps these
		/// characters, or the compiled string no longer matches the file on disk.
		/// </summary>
		public const string PM_STENCIL_ELEMENTSET_JA_FILENAME = @"BPMNの全要素.vsx";
		public const string PM_STENCIL_RISKCONTROL_JA_FILENAME = @"リスク コントロール.vsx";

		// TaskTypeIcons in BPMNMarkers
		public const string PM_TASKTYPE_ICON_PATHNAME = @"Images\TaskType\";
		/// <summary>
		/// Each icon name is appended to PM_TASKTYPE_ICON_PATHNAME, whose trailing backslash makes
		/// plain concatenation work. Images\TaskType\ plus tasktype_user.png gives
		/// Images\TaskType\tasktype_user.png; without that backslash the result would be
		/// Images\TaskTypetasktype_user.png.
		/// </summary>
		public const string PM_TASKTYPE_ICON_SERVICE_NAME = @"tasktype_service.png";
		public const string PM_TASKTYPE_ICON_RECEIVE_NAME = @"tasktype_receive.png";
		public const string PM_TASKTYPE_ICON_SEND_NAME = @"tasktype_send.png";
		public const string PM_TASKTYPE_ICON_USER_NAME = @"tasktype_user.png";
		public const string PM_TASKTYPE_ICON_SCRIPT_NAME = @"tasktype_script.png";
		public const string PM_TASKTYPE_ICON_MANUAL_NAME = @"tasktype_manual.png";
		public const string PM_TASKTYPE_ICON_REFERENCE_NAME = @"tasktype_reference.png";
		public const string PM_TASKTYPE_ICON_NONE_NAME = @"tasktype_none.png"; // no tasktype set, not a BPMN Symbol

		// BPMNMarkers
		public const string PM_BPMN_MARKER_PATHNAME = @"Images\BPMN\";		
		
		// Activities	
		public const string PM_BPMN_MARKER_ACTIVITY_ADHOC = @"activity_adhoc.emf";
		/// <summary>
		/// Activity marker names already end in .emf, unlike the event names below, so they are
		/// used as they stand after PM_BPMN_MARKER_PATHNAME, as in Images\BPMN\activity_loop.emf.
		/// </summary>
		public const string PM_BPMN_MARKER_ACTIVITY_COMPENSATION = @"activity_compensation.emf";
		public const string PM_BPMN_MARKER_ACTIVITY_LOOP = @"activity_loop.emf";
		public const string PM_BPMN_MARKER_ACTIVITY_MULTIPLE_INSTANCE = @"activity_multiple_instance.emf";
		public const string PM_BPMN_MARKER_ACTIVITY_COLLAPSED = @"activity_collapsed.emf";
		
		// Events
		public const string PM_BPMN_MARKER_EVENT_CANCEL = @"event_cancel"; // .emf
		public const string PM_BPMN_MARKER_EVENT_COMPENSATION = @"event_compensation"; // .emf
		public const string PM_BPMN_MARKER_EVENT_ERROR = @"event_error"; // .emf
		public const string PM_BPMN_MARKER_EVENT_LINK = @"event_link"; // .emf
		public const string PM_BPMN_MARKER_EVENT_MESSAGE = @"event_message"; // .emf
		public const string PM_BPMN_MARKER_EVENT_MULTIPLE = @"event_multiple"; // .emf
		public const string PM_BPMN_MARKER_EVENT_CONDITIONAL = @"event_conditional"; // .emf
		public const string PM_BPMN_MARKER_EVENT_TERMINATE = @"event_terminate"; // .emf
		public const string PM_BPMN_MARKER_EVENT_TIMER = @"event_timer"; // .emf
		public const string PM_BPMN_MARKER_EVENT_SIGNAL = @"event_signal"; // .emf
		/// <summary>
		/// Each suffix starts with an underscore and ends with .emf, so base plus suffix forms the
		/// whole file name. event_timer plus _catching.emf gives event_timer_catching.emf, and
		/// event_message plus _throwing.emf gives event_message_throwing.emf; both then sit under
		/// Images\BPMN\.
		/// </summary>
		public const string PM_BPMN_MARKER_EVENT_SUFFIX_CATCHING = @"_catching.emf";
		public const string PM_BPMN_MARKER_EVENT_SUFFIX_THROWING = @"_throwing.emf";

		// Gateways
		public const string PM_BPMN_MARKER_GATEWAY_EXCLUSIVE_DATA = @"gateway_exclusive_data.emf";
		/// <summary>
		/// Five gateway marker files, the same count as the five non-zero GATEWAYMARKER codes
		/// further down; no file here stands for GATEWAYMARKER_NONE.
		/// </summary>
		public const string PM_BPMN_MARKER_GATEWAY_EXCLUSIVE_EVENT = @"gateway_exclusive_event.emf";
		public const string PM_BPMN_MARKER_GATEWAY_INCLUSIVE = @"gateway_inclusive.emf";
		public const string PM_BPMN_MARKER_GATEWAY_PARALLEL = @"gateway_parallel.emf";
		public const string PM_BPMN_MARKER_GATEWAY_COMPLEX = @"gateway_complex.emf";

		// Violations
		public const string PM_VALIDATION_PATHNAME = @"Images\Violation\";
		/// <summary>
		/// Three icons, one per validation severity, appended to PM_VALIDATION_PATHNAME in the same
		/// way as the marker names, as in Images\Violation\warning.png.
		/// </summary>
		public const string PM_VALIDATION_ICON_ERROR = @"error.png";
		public const string PM_VALIDATION_ICON_WARNING = @"warning.png";
		public const string PM_VALIDATION_ICON_INFO = @"info.png";

		// Default Versiosn
		public const string DIAGRAM_VERSION_DEFAULT = @"1.0";
		/// <summary>
		/// The three defaults share the text 1.0 but are separate constants, so raising one leaves
		/// the other two unchanged. They are strings, so a text comparison would treat 1.0 and 1.00
		/// as different values.
		/// </summary>
		public const string PACKAGE_VERSION_DEFAULT = @"1.0";
		public const string BINARY_VERSION_DEFAULT  = @"1.0";

		// Visio constants
		public const int VISIO_RULER_WIDTH = 16; // Approximately.
		/// <summary>
		/// Version numbers are doubles in ascending order, so a version read as a number can be
		/// placed by comparison. For example, 11.0 passes a test of being at least the middle
		/// constant but fails one against the last.
		/// </summary>
		public const double VISIO_VERSION_2002 = 10.0;
		public const double VISIO_VERSION_2003 = 11.0;
		public const double VISIO_VERSION_2007 = 12.0;

		/// <summary>
		/// Unlike the Prop. names further down, this cell name starts with User., the prefix of
		/// user-defined cells rather than shape data rows, and its DOC_ name marks it as a
		/// document-level cell.
		/// </summary>
		public const string DOC_USER_ITP_VISIO_VERSION = @"User.itpVisioVersion";

		// Shapes IDs
		public const int SHAPE_FIRST_ELEMENT = 1; // For helper functions validButton()
		/// <summary>
		/// Ids 1 to 15 have the same numbers as the MASTER ids of the same names further down, so a
		/// shape id in that range equals its master id. Changing one list without the other would
		/// break that match.
		/// </summary>
		public const int SHAPE_START = 1;
		public const int SHAPE_INTERMEDIDATE = 2;
		public const int SHAPE_END = 3;
		public const int SHAPE_TASK = 4;
		public const int SHAPE_COLL_SUBPROCESS = 5;
		public const int SHAPE_EXP_SUBPROCESS = 6;
		public const int SHAPE_GATEWAY = 7;
		public const int SHAPE_SEQUENCEFLOW = 8;
		public const int SHAPE_MESSAGEFLOW = 9;
		public const int SHAPE_ANNOTATION = 10; //Text Annotation
		public const int SHAPE_ASSOCIATION = 11;
		public const int SHAPE_DATAOBJECT = 12;
		public const int SHAPE_GROUP = 13;
		public const int SHAPE_POOL = 14;
		public const int SHAPE_LANE = 15;
		/// <summary>
		/// Risk and control skip 16 to 19 but stay inside the 1 to 99 element range, so a range
		/// test treats them as elements. They have no MASTER counterpart in this class.
		/// </summary>
		public const int SHAPE_RISK = 20;
		public const int SHAPE_CONTROL = 21;
		public const int SHAPE_LAST_ELEMENT = 99; // For helper functions validButton()
		/// <summary>
		/// Page ids start at 100, just past SHAPE_LAST_ELEMENT, so they never fall inside the
		/// element range.
		/// </summary>
		public const int SHAPE_MAIN_PAGE = 100;
		public const int SHAPE_OTHER_PAGE = 101;
		/// <summary>
		/// Title, simple title block and number shapes use 201 to 203, outside both the element
		/// range and the marker range.
		/// </summary>
		public const int SHAPE_TITLE = 201;
		public const int SHAPE_SIMPLE_TITLEBLOCK = 202;
		public const int SHAPE_NUMBER = 203;
        /// <summary>
        /// The marker range starts at SHAPE_LOOP_MARKER's own value, 300, so the first marker lies
        /// inside it. SHAPE_MARKER_LAST_ID (400) leaves 309 to 400 unassigned, so a new marker id
        /// placed there stays inside the range without changing either bound.
        /// </summary>
        public const int SHAPE_MARKER_FIRST_ID = 300;
		public const int SHAPE_LOOP_MARKER = 300;
		public const int SHAPE_MI_MARKER= 301;
		public const int SHAPE_COMPENSATION_MARKER = 302;
		public const int SHAPE_ADHOC_MARKER = 303;
		public const int SHAPE_SUBPROCESS_COLLAPSED_MARKER = 304;
		/// <summary>
		/// Three trigger markers: the plain one at 305 and the catching and throwing variants at
		/// 307 and 308, matching the two event suffixes above. The 306 between them belongs to the
		/// gateway marker.
		/// </summary>
		public const int SHAPE_TRIGGER_MARKER = 305;
		public const int SHAPE_GATEWAY_MARKER = 306;
		public const int SHAPE_TRIGGER_CATCHING_MARKER = 307;
		public const int SHAPE_TRIGGER_THROWING_MARKER = 308;
		public const int SHAPE_MARKER_LAST_ID = 400;

		// Masters IDs
		public const int MASTER_START = 1;
		public const int MASTER_INTERMEDIDATE = 2;
		public const int MASTER_END = 3;
		public const int MASTER_TASK = 4;
		public const int MASTER_COLL_SUBPROCESS = 5;
		public const int MASTER_EXP_SUBPROCESS = 6;
		public const int MASTER_GATEWAY = 7;
		public const int MASTER_SEQUENCEFLOW = 8;
		public const int MASTER_MESSAGEFLOW = 9;
		public const int MASTER_ANNOTATION = 10; // Text Annotation
		public const int MASTER_ASSOCIATION = 11;
		public const int MASTER_DATAOBJECT = 12;
		public const int MASTER_GROUP = 13;
		public const int MASTER_POOL = 14;
		public const int MASTER_LANE = 15;
		/// <summary>
		/// A base id kept as text in braces. A comparison with a base id read from a master matches
		/// only if that text has the same form and letter case, unless the comparison ignores case.
		/// </summary>
		public const string MASTER_BASEID_SEQUENCEFLOW = @"{056689B7-6AD6-444A-AA10-B24DE509B0F6}"; // Master_Base_ID


		// Some attribute map masks
		public const int EVENTTRIGGER_NONE = 0x00000000;
		public const int EVENTTRIGGER_MESSAGE = 0x00000001;
		public const int EVENTTRIGGER_TIMER = 0x00000002;
		public const int EVENTTRIGGER_ERROR = 0x00000003;
		public const int EVENTTRIGGER_CANCEL = 0x00000004;
		public const int EVENTTRIGGER_COMPENSATION = 0x00000005;
		public const int EVENTTRIGGER_CONDITIONAL = 0x00000006;
		public const int EVENTTRIGGER_LINK = 0x00000007;
		public const int EVENTTRIGGER_MULTIPLE = 0x00000008;
		public const int EVENTTRIGGER_TERMINATE = 0x00000009;
		public const int EVENTTRIGGER_SIGNAL = 0x0000000A;

		/// <summary>
		/// Gateway codes 0 to 5, again consecutive rather than bit flags. The value 0 means NONE in
		/// all three code lists, so zero reads as 'no marker' whichever list it is checked against.
		/// </summary>
		public const int GATEWAYMARKER_NONE = 0x00000000;
		public const int GATEWAYMARKER_XORDATA = 0x00000001;
		public const int GATEWAYMARKER_XOREVENT = 0x00000002;
		public const int GATEWAYMARKER_OR = 0x00000003;
		public const int GATEWAYMARKER_COMPLEX = 0x00000004;
		public const int GATEWAYMARKER_AND = 0x00000005;

		/// <summary>
		/// Sequence-flow codes 0 to 2. They are stored under the same cell name as the gateway code
		/// (see SHAPE_PROP_SEQUENCEFLOWMARKER), so the shape's type decides which list a stored
		/// number belongs to.
		/// </summary>
		public const int SEQUENCEFLOWMARKER_NONE = 0x00000000;
		public const int SEQUENCEFLOWMARKER_EXPRESSION = 0x00000001;
		public const int SEQUENCEFLOWMARKER_DEFAULT = 0x00000002;

		// Shape attributes
		public const string SHAPE_PROP_PMVERSION = @"Prop.pmVersion";
		public const string SHAPE_PROP_TEMPLATEVERSION = @"Prop.templateVersion";
		public const string SHAPE_PROP_SHAPEVERSION = @"Prop.shapeVersion";
		public const string SHAPE_PROP_ID = @"Prop.id";
		public const string SHAPE_PROP_DATA = @"Prop.data";
		public const string SHAPE_PROP_PMDETAILVERSION = @"Prop.pmDetailVersion";
		public const string SHAPE_PROP_WSDL = @"Prop.wsdl";
		public const string SHAPE_PROP_REPORTS = @"Prop.reports";
		public const string SHAPE_PROP_NUMBERSHAPEID = @"Prop.numberShapeId";
		public const string SHAPE_PROP_ELEMENTSHAPEID = @"Prop.elementShapeId";
		/// <summary>
		/// X and Y sit in separate rows; their names say relative, in contrast with the
		/// pagePositionX and pagePositionY rows further down.
		/// </summary>
		public const string SHAPE_PROP_RELATIVE_X = @"Prop.relativeX";
		public const string SHAPE_PROP_RELATIVE_Y = @"Prop.relativeY";
		public const string SHAPE_PROP_XPDL = @"Prop.xpdl";
		public const string SHAPE_PROP_IMPLEMENTATION = @"Prop.implementation";
		public const string SHAPE_PROP_SIMULATION_SETTINGS = @"Prop.simulationSettings";
		public const string SHAPE_PROP_SIMULATION_SCENARIOS = @"Prop.simulationScenarios";
		public const string SHAPE_PROP_PAGEINDEX = @"Prop.pageIndex";
		public const string SHAPE_PROP_TRIGGER = @"Prop.trigger";
		public const string SHAPE_PROP_RESULT = @"Prop.result";
		/// <summary>
		/// Four show-marker flags, one per activity marker kind (multi-instance, loop,
		/// compensation, ad hoc), matched by the four position rows of the same kinds further down.
		/// </summary>
		public const string SHAPE_PROP_SHOWMIMARKER = @"Prop.showMIMarker";
		public const string SHAPE_PROP_SHOWLOOPMARKER = @"Prop.showLoopMarker";
		public const string SHAPE_PROP_SHOWCOMPENSATIONMARKER = @"Prop.showCompensationMarker";
		public const string SHAPE_PROP_SHOWADHOCMARKER = @"Prop.showAdHocMarker";
		public const string SHAPE_PROP_ISATRANSACTION = @"Prop.isATransaction";
		/// <summary>
		/// This and SHAPE_PROP_SEQUENCEFLOWMARKER name the same row, Prop.marker, so the number in
		/// it must be read against the code list for the shape's type. A stored 2 means
		/// GATEWAYMARKER_XOREVENT on a gateway but SEQUENCEFLOWMARKER_DEFAULT on a sequence flow.
		/// </summary>
		public const string SHAPE_PROP_GATEWAYMARKER = @"Prop.marker";
		public const string SHAPE_PROP_SEQUENCEFLOWMARKER = @"Prop.marker";
		public const string SHAPE_PROP_ASSOCIATIONDIRECTION = @"Prop.direction";
		public const string SHAPE_PROP_HORIZONTALDESCRIPTION = @"Prop.horizontalDescription";
        public const string SHAPE_PROP_LOGICALID = @"Prop.logicalId";
        public const string SHAPE_PROP_PHYSICALID = @"Prop.physicalId";
        /// <summary>
        /// Page positions are kept as two rows, X and Y, apart from the relative X and Y rows
        /// above.
        /// </summary>
        public const string SHAPE_PROP_PAGEPOSITION_X = @"Prop.pagePositionX";
        public const string SHAPE_PROP_PAGEPOSITION_Y = @"Prop.pagePositionY";
		/// <summary>
		/// Position rows for the four activity markers, the collapsed marker and the transaction.
		/// SHAPE_PROP_NUMBEROFMARKERS after them is a count kept in a row of its own.
		/// </summary>
		public const string SHAPE_PROP_POSITIONMIMARKER = @"Prop.positionMIMarker";
		public const string SHAPE_PROP_POSITIONLOOPMARKER = @"Prop.positionLoopMarker";
		public const string SHAPE_PROP_POSITIONCOMPENSATIONMARKER = @"Prop.positionCompensationMarker";
		public const string SHAPE_PROP_POSITIONADHOCMARMER = @"Prop.positionAdHocMarker";
		public const string SHAPE_PROP_POSITIONCOLLAPSEDMARKER = @"Prop.positionCollapsedMarker";
		public const string SHAPE_PROP_POSITIONTRANSACTION = @"Prop.positionTransaction";
		public const string SHAPE_PROP_NUMBEROFMARKERS = @"Prop.numberOfMarkers";
        /// <summary>
        /// The singular riskId against the plural controlIds means one risk id per row but a list
        /// of control ids in one row; the separator used inside that row is not set in this class.
        /// </summary>
        public const string SHAPE_PROP_RISKID = @"Prop.riskId";
        public const string SHAPE_PROP_CONTROLIDS = @"Prop.controlIds";
        
		// User Cells
		// Shape attributes
		public const string SHAPE_PROP_NUMBERINGSTYLE = @"Prop.numberingStyle";
		public const string SHAPE_USER_HAS_THEMEGUARD_ADDED = @"User.hasThemeGuardAdded";  

		// *************************************************
		// * Keys for messages in the ResourceManagement   *
		// *************************************************


		// START -> USED BY BATCH FILE -> DO NOT CHANGE
		public const string KEYS_PM_INSTALL_VISIONOTINSTALLED = "pm.install.visionotinstalled";
		public const string KEYS_PM_INSTALL_VISIOOLD = "pm.install.visioold";
		public const string KEYS_PM_INSTALL_VISIOOLD_TITLE = "pm.install.visioold.title";
		public const string KEYS_PM_INSTALL_VISIOPATHS_UPDATED = "pm.install.visiopaths.updated";
		public const string KEYS_PM_INSTALL_WORDNOTINSTALLED = "pm.install.wordnotinstalled";
		public const string KEYS_PM_INSTALL_EXCELNOTINSTALLED = "pm.install.excelnotinstalled";
		public const string KEYS_PM_INSTALL_POWERPOINTNOTINSTALLED = "pm.install.powerpointnotinstalled";
		public const string KEYS_PM_INSTALL_PROJECTNOTINSTALLED = "pm.install.projectnotinstalled";
		// <- END -> USED BY BATCH FILE

		public const string KEYS_PM_INSTALL_DOTNETVERSION_NOTSUPPORTED_TEXT = "pm.install.dotnetversion.notsupported.text";
		public const string KEYS_PM_INSTALL_DOTNETVERSION_NOTSUPPORTED_EXCEPTION = "pm.install.dotnetversion.notsupported.exception";

		/// <summary>
		/// License keys come in message and _TITLE pairs for dialogs, plus two keys without titles
		/// for an outdated license and outdated software.
		/// </summary>
		public const string KEYS_PM_LICENSE_EXCEPTION_EXPIRED_TITLE = "pm.license.exception.expired.title";
		public const string KEYS_PM_LICENSE_EXCEPTION_EXPIRED = "pm.license.exception.expired";
		public const string KEYS_PM_LICENSE_LICENSE_OUTDATED = "pm.license.license.outdated";
		public const string KEYS_PM_LICENSE_SOFTWARE_OUTDATED = "pm.license.software.outdated";
		public const string KEYS_PM_LICENSE_INVALID_DIAGRAM_EDITION_TITLE = "pm.license.invalid.diagram.edition.title";
		public const string KEYS_PM_LICENSE_INVALID_DIAGRAM_EDITION = "pm.license.invalid.diagram.edition";
		public const string KEYS_PM_LICENSE_EXCEPTION_LICENSE_INVALID_TITLE = "pm.license.exception.license.invalid.title";
		public const string KEYS_PM_LICENSE_EXCEPTION_LICENSE_INVALID = "pm.license.exception.license.invalid";

		/// <summary>
		/// Key of the display text used for an element without a name.
		/// </summary>
		public const string KEYS_PM_ELEMENT_DISPLAYTEXT_UNNAMED = "pm.element.displaytext.unnamed";

		/// <summary>
		/// These values are resource keys, not links or mail data. The order link, evaluation link
		/// and the activation request's address, subject and body are looked up by these keys at
		/// run time, so changing them only needs the resource files.
		/// </summary>
		public const string KEYS_PM_WEBSITE_ORDERLINK = "pm.website.orderlink";
		public const string KEYS_PM_WEBSITE_GETEVALLINK = "pm.website.getevallink";
		public const string KEYS_PM_EMAIL_ACTIVATIONKEY_REQUEST_ADDRESS = "pm.email.activationkey.request.address";
		public const string KEYS_PM_EMAIL_ACTIVATIONKEY_REQUEST_SUBJECT = "pm.email.activationkey.request.subject";
		public const string KEYS_PM_EMAIL_ACTIVATIONKEY_REQUEST_BODY = "pm.email.activationkey.request.body";

		/// <summary>
		/// Setup texts, one for a folder and one for the new-diagram entry.
		/// </summary>
		public const string KEYS_PM_SETUP_VISIO_NEWDIAGRAM_FOLDER = "pm.setup.visio.newdiagram.folder";
		public const string KEYS_PM_SETUP_VISIO_NEWDIAGRAM = "pm.setup.visio.newdiagram";

		/// <summary>
		/// Display titles of the two stencils. These are keys, while the stencils' file names are
		/// fixed per language in the PM_STENCIL constants above.
		/// </summary>
		public const string KEYS_STENCIL_ELEMENTSET_TITLE = "stencil.elementset.title";
		public const string KEYS_STENCIL_RISKCONTROL_TITLE = "stencil.riskcontrol.title";
		
		/// <summary>
		/// Shape display names are grouped as flow events, flow activities, connecting objects,
		/// artifacts and swimlanes; the dotted key text mirrors that grouping, which helps find the
		/// entries in a resource file.
		/// </summary>
		public const string KEYS_SHAPE_FLOW_EVENT_START = "shape.flow.event.start";
		public const string KEYS_SHAPE_FLOW_EVENT_INTERMEDIATE = "shape.flow.event.intermediate";
		public const string KEYS_SHAPE_FLOW_EVENT_END = "shape.flow.event.end";

		public const string KEYS_SHAPE_FLOW_ACTIVITY_TASK = "shape.flow.activity.task";
		public const string KEYS_SHAPE_FLOW_ACTIVITY_SUBPROCESS = "shape.flow.activity.subprocess";
		public const string KEYS_SHAPE_FLOW_ACTIVITY_SUBPROCESS_COLLAPSED = "shape.flow.activity.subprocess.collapsed";
		public const string KEYS_SHAPE_FLOW_ACTIVITY_SUBPROCESS_EXPANDED = "shape.flow.activity.subprocess.expanded";
		public const string KEYS_SHAPE_FLOW_ACTIVITY_GATEWAY = "shape.flow.activity.gateway";

		public const string KEYS_SHAPE_CONNECTING_SEQUENCE = "shape.connecting.sequence";
		public const string KEYS_SHAPE_CONNECTING_MESSAGE = "shape.connecting.message";
		public const string KEYS_SHAPE_CONNECTING_ASSOCIATION = "shape.artifact.association";

		public const string KEYS_SHAPE_ARTIFACT_ANNOTATION = "shape.artifact.annotation";
		public const string KEYS_SHAPE_ARTIFACT_DATAOBJECT = "shape.artifact.dataobject";
		public const string KEYS_SHAPE_ARTIFACT_GROUP = "shape.artifact.group";

		public const string KEYS_SHAPE_SWIMLANE_POOL = "shape.swimlane.pool";
		public const string KEYS_SHAPE_SWIMLANE_LANE = "shape.swimlane.lane";

		// MENU

		/* Menu Titles */
        public const string KEYS_PM_MENUS_PROCESSMODELER = "pm.menus.processmodeler";
		public const string KEYS_PM_TOOLBAR_PROCESSMODELER = "pm.toolbar.processmodeler";
		public const string KEYS_PM_TOOLBAR_REPOSITORY = "pm.toolbar.repository";
		public const string KEYS_PM_MENUPOPUP_VIEW = "pm.menupopup.view";
		public const string KEYS_PM_MENUPOPUP_DIAGRAM = "pm.menupopup.diagram";
		public const string KEYS_PM_MENUPOPUP_GO = "pm.menupopup.go";
		public const string KEYS_PM_MENUPOPUP_INFO = "pm.menupopup.info";
		public const string KEYS_PM_MENUPOPUP_SHEET = "pm.menupopup.sheet";
		public const string KEYS_PM_MENUPOPUP_GROUP = "pm.menupopup.group";
		public const string KEYS_PM_MENUPOPUP_ELEMENT = "pm.menupopup.element";
		public const string KEYS_PM_MENUPOPUP_IMPLEMENTATION = "pm.menupopup.implementation";

		/* Menu Entries */
		public const string KEYS_PM_MENUENTRY_PROCESSMODELER				= "pm.menuentry.processmodeler";
		public const string KEYS_PM_MENUENTRY_VIEW_ATTRIBUTE_EXPLORER		= "pm.menuentry.view.attribute.explorer"; 
		public const string KEYS_PM_MENUENTRY_VIEW_PROCESS_EXPLORER			= "pm.menuentry.view.process.explorer";
		public const string KEYS_PM_MENUENTRY_VIEW_TRANSACTION_PROGRESS     = "pm.menuentry.view.transaction.progress";
		public const string KEYS_PM_MENUENTRY_VIEW_TODO_LIST				= "pm.menuentry.view.todo.list";
		public const string KEYS_PM_MENUENTRY_VIEW_NUMBERS					= "pm.menuentry.view.numbers";
		public const string KEYS_PM_MENUENTRY_VIEW_VIOLATIONICONS           = "pm.menuentry.view.violationicons";
		public const string KEYS_PM_MENUENTRY_VIEW_ELEMENT_FINDER			= "pm.menuentry.view.element.finder";
		public const string KEYS_PM_MENUENTRY_VIEW_SIMULATION				= "pm.menuentry.view.simulation";
		public const string KEYS_PM_MENUENTRY_VIEW_LOG				        = "pm.menuentry.view.log";
		public const string KEYS_PM_MENUENTRY_VALIDATION					= "pm.menuentry.validation";
		public const string KEYS_PM_MENUENTRY_NUMBERING						= "pm.menuentry.numbering";
		public const string KEYS_PM_MENUENTRY_PROCESSDOC					= "pm.menuentry.processdoc";
		public const string KEYS_PM_MENUENTRY_REPORTING						= "pm.menuentry.reporting";
		public const string KEYS_PM_MENUENTRY_UPDATE						= "pm.menuentry.update";
		public const string KEYS_PM_MENUENTRY_PROPAGATE						= "pm.menuentry.propagate";
		public const string KEYS_PM_MENUENTRY_LAYOUT						= "pm.menuentry.layout";
		public const string KEYS_PM_MENUENTRY_BPEL							= "pm.menuentry.bpel";
		public const string KEYS_PM_MENUENTRY_IMPORT						= "pm.menuentry.import";
		public const string KEYS_PM_MENUENTRY_EXPORT						= "pm.menuentry.export";
		public const string KEYS_PM_MENUENTRY_CREATE_UNIQUECOPY				= "pm.menuentry.createuniquecopy";
		public const string KEYS_PM_MENUENTRY_HELP							= "pm.menuentry.help";
		public const string KEYS_PM_MENUENTRY_ATTRIBUTES					= "pm.menuentry.attributes";
		public const string KEYS_PM_MENUENTRY_DOCUMENTATION					= "pm.menuentry.documentation";
		public const string KEYS_PM_MENUENTRY_TITLEBLOCK					= "pm.menuentry.titleblock";
		public const string KEYS_PM_MENUENTRY_HYPERLINKS					= "pm.menuentry.hyperlinks";
		public const string KEYS_PM_MENUENTRY_XPDL							= "pm.menuentry.xpdl";
		public const string KEYS_PM_MENUENTRY_XLANGS						= "pm.menuentry.xlangs";
		public const string KEYS_PM_MENUENTRY_PLANNING						= "pm.menuentry.planning";
		public const string KEYS_PM_MENUENTRY_ICON							= "pm.menuentry.icon";
        public const string KEYS_PM_MENUENTRY_RESOURCES                     = "pm.menuentry.resources";
		public const string KEYS_PM_MENUENTRY_SIMULATIONSETTINGS            = "pm.menuentry.simulationsettings";
		/// <summary>
		/// Navigation keys for back, forward and the various go-to targets; the _REPOSITORY
		/// variants are separate keys from their plain counterparts and need their own resource
		/// entries.
		/// </summary>
		public const string KEYS_PM_MENUENTRY_GO_BACK						= "pm.menuentry.go.back";
		public const string KEYS_PM_MENUENTRY_GO_FORWARD					= "pm.menuentry.go.forward";
		public const string KEYS_PM_MENUENTRY_GO_TO_PARTNER					= "pm.menuentry.go.to.partner";
		public const string KEYS_PM_MENUENTRY_GO_TO_REFERED					= "pm.menuentry.go.to.refered";
		public const string KEYS_PM_MENUENTRY_GO_TO_REFERED_REPOSITORY		= "pm.menuentry.go.to.refered.repository";
		public const string KEYS_PM_MENUENTRY_GO_TO_EXPANDED				= "pm.menuentry.go.to.expanded";
		public const string KEYS_PM_MENUENTRY_GO_TO_COLLAPSED				= "pm.menuentry.go.to.collapsed";
		public const string KEYS_PM_MENUENTRY_GO_TO_NEW_SHEET				= "pm.menuentry.go.to.new.sheet";
		public const string KEYS_PM_MENUENTRY_GO_TO_IDENTICAL				= "pm.menuentry.go.to.identical";
		public const string KEYS_PM_MENUENTRY_GO_TO_IDENTICAL_REPOSITORY	= "pm.menuentry.go.to.identical.repository";
		public const string KEYS_PM_MENUENTRY_SHOW_REFERENCING_ELEMENTS		= "pm.menuentry.show.referencing.elements";
		public const string KEYS_PM_MENUENTRY_EXPAND_REFERED				= "pm.menuentry.expand.refered";
		public const string KEYS_PM_MENUENTRY_OPTIONS						= "pm.menuentry.options";
		/// <summary>
		/// The three info entries match the license, help and about items; the popup holding them
		/// has its own key, KEYS_PM_MENUPOPUP_INFO.
		/// </summary>
		public const string KEYS_PM_MENUENTRY_INFO_LICENSE					= "pm.menuentry.info.license";
		public const string KEYS_PM_MENUENTRY_INFO_HELP						= "pm.menuentry.info.help";
		public const string KEYS_PM_MENUENTRY_INFO_ABOUT					= "pm.menuentry.info.about";
		public const string KEYS_PM_MENUENTRY_ADD_LOGICALSHEET				= "pm.menuentry.add.logicalsheet";
		public const string KEYS_PM_MENUENTRY_ADD_SHEET						= "pm.menuentry.add.sheet";
		public const string KEYS_PM_MENUENTRY_IS_IDENTICAL_WITH				= "pm.menuentry.is.identical.with";
		public const string KEYS_PM_MENUENTRY_DETACH_IDENTITY				= "pm.menuentry.detach.identity";
		public const string KEYS_PM_MENUENTRY_PARTNER_ATTACH				= "pm.menuentry.partner.attach";
		public const string KEYS_PM_MENUENTRY_PARTNER_DETACH				= "pm.menuentry.partner.detach";
		public const string KEYS_PM_MENUENTRY_ORIENTATION_VERTICAL			= "pm.menuentry.orientation.vertical";
		public const string KEYS_PM_MENUENTRY_ORIENTATION_HORIZONTAL		= "pm.menuentry.orientation.horizontal";
		public const string KEYS_PM_MENUENTRY_SHEET_ATTACH					= "pm.menuentry.sheet.attach";
		public const string KEYS_PM_MENUENTRY_SHEET_DETACH					= "pm.menuentry.sheet.detach";
		/// <summary>
		/// Refer and unrefer come in pairs for task and subprocess, in step by name with the
		/// SHAPEMENU_REFER_ and UNREFER_ ids 18 to 21.
		/// </summary>
		public const string KEYS_PM_MENUENTRY_TASK_REFER					= "pm.menuentry.task.refer";
		public const string KEYS_PM_MENUENTRY_TASK_UNREFER					= "pm.menuentry.task.unrefer";
		public const string KEYS_PM_MENUENTRY_SUBPROCESS_REFER				= "pm.menuentry.subprocess.refer";
		public const string KEYS_PM_MENUENTRY_SUBPROCESS_UNREFER			= "pm.menuentry.subprocess.unrefer";
		public const string KEYS_PM_MENUENTRY_EVENT_ATTACH_ACTIVITY			= "pm.menuentry.event.attach.activity";
		public const string KEYS_PM_MENUENTRY_EVENT_DETACH_ACTIVITY			= "pm.menuentry.event.detach.activity";
		public const string KEYS_PM_MENUENTRY_GATEWAY_CONDITIONS			= "pm.menuentry.gateway.conditions";
		public const string KEYS_PM_MENUENTRY_CONNECTION_FLIPDIRECTION		= "pm.menuentry.connection.flipdirection";
		public const string KEYS_PM_MENUENTRY_CONNECTION_SIMULATION			= "pm.menuentry.connection.simulation";
		public const string KEYS_PM_MENUENTRY_MOVECONTAINERWITHCHILDS       = "pm.menuentry.movecontainerwithchilds";	
		public const string KEYS_PM_MENUENTRY_RESOURCE                      = "pm.menuentry.resource";
		public const string KEYS_PM_MENUENTRY_SIMULATION                    = "pm.menuentry.simulation";
		public const string KEYS_PM_MENUENTRY_RISK_EDIT						= "pm.menuentry.risk.edit";
		public const string KEYS_PM_MENUENTRY_CONTROL_EDIT				    = "pm.menuentry.control.edit";
		/// <summary>
		/// Convert keys. The eight targets after this parent key match the SHAPEMENU_CONVERT_TO_
		/// ids 500 to 507 by name; the parent entry has no id of its own in that block.
		/// </summary>
		public const string KEYS_PM_MENUENTRY_CONVERT						= "pm.menuentry.convert";
		public const string KEYS_PM_MENUENTRY_CONVERT_TO_TASK				= "pm.menuentry.convert.to.task";
		public const string KEYS_PM_MENUENTRY_CONVERT_TO_EXPANDED_SUBPROCESS= "pm.menuentry.convert.to.expanded.subprocess";
		public const string KEYS_PM_MENUENTRY_CONVERT_TO_COLLAPSED_SUBPROCESS= "pm.menuentry.convert.to.collapsed.subprocess";
		public const string KEYS_PM_MENUENTRY_CONVERT_TO_POOL				= "pm.menuentry.convert.to.pool";
		public const string KEYS_PM_MENUENTRY_CONVERT_TO_LANE				= "pm.menuentry.convert.to.lane";
		public const string KEYS_PM_MENUENTRY_CONVERT_TO_START				= "pm.menuentry.convert.to.start";
		public const string KEYS_PM_MENUENTRY_CONVERT_TO_INTERMEDIATE		= "pm.menuentry.convert.to.intermediate";
		public const string KEYS_PM_MENUENTRY_CONVERT_TO_END				= "pm.menuentry.convert.to.end";
		public const string KEYS_PM_MENUENTRY_HYPERLINKS_PARTNER			= "pm.menuentry.hyperlinks.partner";
		/// <summary>
		/// Breakpoint add and remove keys, paired by name with SHAPEMENU_ADD_BREAKPOINT (39) and
		/// SHAPEMENU_REMOVE_BREAKPOINT (40).
		/// </summary>
		public const string KEYS_PM_MENUENTRY_ADD_BREAKPOINT				= "pm.menuentry.add.breakpoint";
		public const string KEYS_PM_MENUENTRY_REMOVE_BREAKPOINT				= "pm.menuentry.remove.breakpoint";
		/// <summary>
		/// Predefined labels have one entry key and one for defining them; the labels themselves
		/// take ids from the thirty-slot range 640 to 669.
		/// </summary>
		public const string KEYS_PM_MENUENTRY_PREDEFINED_LABELS				= "pm.menuentry.predefinedlabels";
		public const string KEYS_PM_MENUENTRY_PREDEFINED_LABELS_DEFINE		= "pm.menuentry.predefinedlabels.define";
        /// <summary>
        /// Parent and entries of the BPMN menu; convert and import line up by name with
        /// BPMNMENU_CONVERT (4001) and BPMNMENU_IMPORT (4002).
        /// </summary>
        public const string KEYS_PM_MENUENTRY_BPMN                          = "pm.menuentry.bpmn";
        public const string KEYS_PM_MENUENTRY_BPMN_CONVERT                  = "pm.menuentry.bpmn.convert";
        public const string KEYS_PM_MENUENTRY_BPMN_IMPORT                   = "pm.menuentry.bpmn.import";
		/// <summary>
		/// SOX keys: one parent, then import and export, each with risk and control children; the
		/// names parallel the SOXMENU ids 3501 to 3513.
		/// </summary>
		public const string KEYS_PM_MENUENTRY_SOX                           = "pm.menuentry.sox";
		public const string KEYS_PM_MENUENTRY_SOX_IMPORT                    = "pm.menuentry.sox.import";
		public const string KEYS_PM_MENUENTRY_SOX_IMPORT_RISK               = "pm.menuentry.sox.import.risk";
		public const string KEYS_PM_MENUENTRY_SOX_IMPORT_CONTROL            = "pm.menuentry.sox.import.control";
		public const string KEYS_PM_MENUENTRY_SOX_EXPORT                    = "pm.menuentry.sox.export";
		public const string KEYS_PM_MENUENTRY_SOX_EXPORT_RISK               = "pm.menuentry.sox.export.risk";
		public const string KEYS_PM_MENUENTRY_SOX_EXPORT_CONTROL            = "pm.menuentry.sox.export.control";
		/// <summary>
		/// Task type entries under one parent key; unlike the task-type icon list above, this list
		/// also has an abstract entry.
		/// </summary>
		public const string KEYS_PM_MENUENTRY_TASK_TASKTYPE					= "pm.menuentry.task.tasktype";
		public const string KEYS_PM_MENUENTRY_TASK_TASKTYPE_SERVICE			= "pm.menuentry.task.tasktype.service";
		public const string KEYS_PM_MENUENTRY_TASK_TASKTYPE_RECEIVE			= "pm.menuentry.task.tasktype.receive";
		public const string KEYS_PM_MENUENTRY_TASK_TASKTYPE_SEMD			= "pm.menuentry.task.tasktype.send";
		public const string KEYS_PM_MENUENTRY_TASK_TASKTYPE_USER			= "pm.menuentry.task.tasktype.user";
		public const string KEYS_PM_MENUENTRY_TASK_TASKTYPE_SCRIPT			= "pm.menuentry.task.tasktype.script";
		public const string KEYS_PM_MENUENTRY_TASK_TASKTYPE_ABSTRACT		= "pm.menuentry.task.tasktype.abstract";
		public const string KEYS_PM_MENUENTRY_TASK_TASKTYPE_MANUAL			= "pm.menuentry.task.tasktype.manual";
		public const string KEYS_PM_MENUENTRY_TASK_TASKTYPE_REFERENCE		= "pm.menuentry.task.tasktype.reference";
		public const string KEYS_PM_MENUENTRY_TASK_TASKTYPE_NONE			= "pm.menuentry.task.tasktype.none";
		/// <summary>
		/// Eleven trigger entries, the same count as the EVENTTRIGGER codes 0 to 10, but in a
		/// different order. A code therefore cannot be taken from a key's position in this list:
		/// the second key here is multiple, while code 1 is MESSAGE.
		/// </summary>
		public const string KEYS_PM_MENUENTRY_EVENT_TRIGGER_NONE			= "pm.menuentry.event.trigger.none";
		public const string KEYS_PM_MENUENTRY_EVENT_TRIGGER_MULTIPLE		= "pm.menuentry.event.trigger.multiple";
		public const string KEYS_PM_MENUENTRY_EVENT_TRIGGER_MESSAGE			= "pm.menuentry.event.trigger.message";
		public const string KEYS_PM_MENUENTRY_EVENT_TRIGGER_TIMER			= "pm.menuentry.event.trigger.timer";
		public const string KEYS_PM_MENUENTRY_EVENT_TRIGGER_ERROR			= "pm.menuentry.event.trigger.error";
		public const string KEYS_PM_MENUENTRY_EVENT_TRIGGER_CONDITIONAL		= "pm.menuentry.event.trigger.conditional";
		public const string KEYS_PM_MENUENTRY_EVENT_TRIGGER_LINK			= "pm.menuentry.event.trigger.link";
		public const string KEYS_PM_MENUENTRY_EVENT_TRIGGER_SIGNAL			= "pm.menuentry.event.trigger.signal";
		public const string KEYS_PM_MENUENTRY_EVENT_TRIGGER_COMPENSATION	= "pm.menuentry.event.trigger.compensation";
		public const string KEYS_PM_MENUENTRY_EVENT_TRIGGER_CANCEL			= "pm.menuentry.event.trigger.cancel";
		public const string KEYS_PM_MENUENTRY_EVENT_TRIGGER_TERMINATE		= "pm.menuentry.event.trigger.terminate";
		/// <summary>
		/// Loop type entries pair by name with the SHAPEMENU_ACTIVITY_LOOPTYPE_ ids 670 to 672.
		/// </summary>
		public const string KEYS_PM_MENUENTRY_ACTIVITY_LOOPTYPE				= "pm.menuentry.activity.looptype";
		public const string KEYS_PM_MENUENTRY_ACTIVITY_LOOPTYPE_NONE		= "pm.menuentry.activity.looptype.none";
		public const string KEYS_PM_MENUENTRY_ACTIVITY_LOOPTYPE_STANDARD	= "pm.menuentry.activity.looptype.standard";
		public const string KEYS_PM_MENUENTRY_ACTIVITY_LOOPTYPE_MULTIINSTANCE= "pm.menuentry.activity.looptype.multiinstance";
		/// <summary>
		/// Five gateway types, matching the five non-zero GATEWAYMARKER codes in count.
		/// </summary>
		public const string KEYS_PM_MENUENTRY_GATEWAY_GATEWAYTYPE			= "pm.menuentry.gateway.gatewaytype";
		public const string KEYS_PM_MENUENTRY_GATEWAY_GATEWAYTYPE_EXCLUSIVE	= "pm.menuentry.gateway.gatewaytype.exclusive";
		public const string KEYS_PM_MENUENTRY_GATEWAY_GATEWAYTYPE_EVENTBASED= "pm.menuentry.gateway.gatewaytype.eventbased";
        public const string KEYS_PM_MENUENTRY_GATEWAY_GATEWAYTYPE_INCLUSIVE = "pm.menuentry.gateway.gatewaytype.inclusive";
		public const string KEYS_PM_MENUENTRY_GATEWAY_GATEWAYTYPE_COMPLEX	= "pm.menuentry.gateway.gatewaytype.complex";
		public const string KEYS_PM_MENUENTRY_GATEWAY_GATEWAYTYPE_PARALLEL	= "pm.menuentry.gateway.gatewaytype.parallel";
		/// <summary>
		/// Association directions none, one and both; a range of ten ids, 620 to 629, is reserved
		/// under a matching name.
		/// </summary>
		public const string KEYS_PM_MENUENTRY_ASSOCIATION_DIRECTION					= "pm.menuentry.association.direction";
		public const string KEYS_PM_MENUENTRY_ASSOCIATION_DIRECTION_NONE			= "pm.menuentry.association.direction.none";
		public const string KEYS_PM_MENUENTRY_ASSOCIATION_DIRECTION_ONE				= "pm.menuentry.association.direction.one";
		public const string KEYS_PM_MENUENTRY_ASSOCIATION_DIRECTION_BOTH			= "pm.menuentry.association.direction.both";
		/// <summary>
		/// Condition types none, expression, default, in the same order as the SEQUENCEFLOWMARKER
		/// codes 0, 1, 2. The SHAPEMENU ids 675 to 677 list default before expression.
		/// </summary>
		public const string KEYS_PM_MENUENTRY_SEQUENCEFLOW_CONDITIONTYPE				= "pm.menuentry.sequenceflow.conditiontype";
		public const string KEYS_PM_MENUENTRY_SEQUENCEFLOW_CONDITIONTYPE_NONE		= "pm.menuentry.sequenceflow.conditiontype.none";
		public const string KEYS_PM_MENUENTRY_SEQUENCEFLOW_CONDITIONTYPE_EXPRESSION	= "pm.menuentry.sequenceflow.conditiontype.expression";
		public const string KEYS_PM_MENUENTRY_SEQUENCEFLOW_CONDITIONTYPE_DEFAULT	= "pm.menuentry.sequenceflow.conditiontype.default";
		/// <summary>
		/// The key text spells 'intermediatevent', so the value, not the constant name, is what
		/// must appear in the resource file.
		/// </summary>
		public const string KEYS_PM_MENUENTRY_INTERMEDIATEEVENT_CATCHTHROWTYPE		= "pm.menuentry.intermediatevent.catchthrowtype";
		public const string KEYS_PM_MENUENTRY_INTERMEDIATEEVENT_CATCHTHROWTYPE_CATCHING= "pm.menuentry.intermediatevent.catchthrowtype.catching";
		public const string KEYS_PM_MENUENTRY_INTERMEDIATEEVENT_CATCHTHROWTYPE_THROWING= "pm.menuentry.intermediatevent.catchthrowtype.throwing";
		/// <summary>
		/// Transaction and ad hoc subprocess entries, paired by name with SHAPEMENU ids 673 and
		/// 674.
		/// </summary>
		public const string KEYS_PM_MENUENTRY_SUBPROCESS_ISATRANSACTION				= "pm.menuentry.subprocess.isatransaction";
		public const string KEYS_PM_MENUENTRY_SUBPROCESS_ADHOC						= "pm.menuentry.subprocess.adhoc";
		public const string KEYS_PM_MENUENTRY_DATAOBJECT_STATE						= "pm.menuentry.dataobject.state";

		// File Dialog Filter
		public const string KEYS_PM_FILEDIALOG_FILTER_SIMPLEXML         = "pm.filedialog.filter.simplexml";
		public const string KEYS_PM_FILEDIALOG_FILTER_TEMPLATEXML       = "pm.filedialog.filter.templatexml";
		public const string KEYS_PM_FILEDIALOG_FILTER_TEXT              = "pm.filedialog.filter.text";
		public const string KEYS_PM_FILEDIALOG_FILTER_ALL               = "pm.filedialog.filter.all";
		public const string KEYS_PM_FILEDIALOG_FILTER_REGISTRY          = "pm.filedialog.filter.registry";
		public const string KEYS_PM_FILEDIALOG_FILTER_BPEL              = "pm.filedialog.filter.bpel";
		public const string KEYS_PM_FILEDIALOG_FILTER_WSDL              = "pm.filedialog.filter.wsdl";
		public const string KEYS_PM_FILEDIALOG_FILTER_XPDL              = "pm.filedialog.filter.xpdl";
		public const string KEYS_PM_FILEDIALOG_FILTER_DOC               = "pm.filedialog.filter.doc";
		public const string KEYS_PM_FILEDIALOG_FILTER_DOCX              = "pm.filedialog.filter.docx";
		public const string KEYS_PM_FILEDIALOG_FILTER_DOT               = "pm.filedialog.filter.dot";
		public const string KEYS_PM_FILEDIALOG_FILTER_DOTX              = "pm.filedialog.filter.dotx";
		/// <summary>
		/// Combined keys such as doc.dot cover two extensions in one filter entry, alongside the
		/// single-extension keys above.
		/// </summary>
		public const string KEYS_PM_FILEDIALOG_FILTER_DOC_DOT           = "pm.filedialog.filter.doc.dot";
		public const string KEYS_PM_FILEDIALOG_FILTER_DOCX_DOTX         = "pm.filedialog.filter.docx.dotx";
		public const string KEYS_PM_FILEDIALOG_FILTER_DOT_DOTX          = "pm.filedialog.filter.dot.dotx";
		public const string KEYS_PM_FILEDIALOG_FILTER_DOC_DOCX          = "pm.filedialog.filter.doc.docx";
		public const string KEYS_PM_FILEDIALOG_FILTER_XLS               = "pm.filedialog.filter.xls";
		public const string KEYS_PM_FILEDIALOG_FILTER_XLSX              = "pm.filedialog.filter.xlsx";
		public const string KEYS_PM_FILEDIALOG_FILTER_XLT               = "pm.filedialog.filter.xlt";
		public const string KEYS_PM_FILEDIALOG_FILTER_XLTX              = "pm.filedialog.filter.xltx";
		public const string KEYS_PM_FILEDIALOG_FILTER_XLT_XLTX          = "pm.filedialog.filter.xlt.xltx";
		public const string KEYS_PM_FILEDIALOG_FILTER_XLS_XLSX          = "pm.filedialog.filter.xls.xlsx";
		public const string KEYS_PM_FILEDIALOG_FILTER_PPT				= "pm.filedialog.filter.ppt";
		public const string KEYS_PM_FILEDIALOG_FILTER_PPTX				= "pm.filedialog.filter.pptx";
		public const string KEYS_PM_FILEDIALOG_FILTER_PPS				= "pm.filedialog.filter.pps";
		public const string KEYS_PM_FILEDIALOG_FILTER_PPSX				= "pm.filedialog.filter.ppsx";
		public const string KEYS_PM_FILEDIALOG_FILTER_POT               = "pm.filedialog.filter.pot";
		public const string KEYS_PM_FILEDIALOG_FILTER_POTX              = "pm.filedialog.filter.potx";
		public const string KEYS_PM_FILEDIALOG_FILTER_POT_POTX          = "pm.filedialog.filter.pot.potx";
		public const string KEYS_PM_FILEDIALOG_FILTER_PPT_PPS_PPTX_PPSX = "pm.filedialog.filter.ppt.pps.pptx.ppsx";
		public const string KEYS_PM_FILEDIALOG_FILTER_CSV               = "pm.filedialog.filter.csv";
		/// <summary>
		/// The reports and process-documentation filters use rdx and pdx in their values, the
		/// extensions of PM_REPORTS_NAME and PM_PROCESSDOC_FILENAME; the mdx filter below matches
		/// the mapping file PM_MAPPINGS_NAME.
		/// </summary>
		public const string KEYS_PM_FILEDIALOG_FILTER_REPORTSXML        = "pm.filedialog.filter.rdx";
		public const string KEYS_PM_FILEDIALOG_FILTER_PROCESSDOCXML     = "pm.filedialog.filter.pdx";
		public const string KEYS_PM_FILEDIALOG_FILTER_RTF               = "pm.filedialog.filter.rtf";
		public const string KEYS_PM_FILEDIALOG_FILTER_IMAGES            = "pm.filedialog.filter.images";
		public const string KEYS_PM_FILEDIALOG_FILTER_HTML				= "pm.filedialog.filter.html";
		public const string KEYS_PM_FILEDIALOG_FILTER_CSS				= "pm.filedialog.filter.css";
		public const string KEYS_PM_FILEDIALOG_FILTER_ODX				= "pm.filedialog.filter.odx";
		public const string KEYS_PM_FILEDIALOG_FILTER_MDB				= "pm.filedialog.filter.mdb";
		public const string KEYS_PM_FILEDIALOG_FILTER_ACCDB				= "pm.filedialog.filter.accdb";
		public const string KEYS_PM_FILEDIALOG_FILTER_MDB_ACCDB			= "pm.filedialog.filter.mdb.accdb";
		public const string KEYS_PM_FILEDIALOG_FILTER_MPP				= "pm.filedialog.filter.mpp";
		public const string KEYS_PM_FILEDIALOG_FILTER_VSDVDX			= "pm.filedialog.filter.vsdvdx";
		public const string KEYS_PM_FILEDIALOG_FILTER_MDX				= "pm.filedialog.filter.mdx";
        /// <summary>
        /// Filters for risk and control import or export files, separate from the plain spreadsheet
        /// filters above.
        /// </summary>
        public const string KEYS_PM_FILEDIALOG_FILTER_RISK              = "pm.filedialog.filter.risk";
        public const string KEYS_PM_FILEDIALOG_FILTER_CONTROL           = "pm.filedialog.filter.control";

		// TitleBlock
		public const string PM_KEYS_TITLEBLOCK_SIMPLE_LAYER			    = "pm.titleblock.simple.layer";
		public const string PM_KEYS_TITLEBLOCK_SIMPLE_AUTHOR				= "pm.titleblock.simple.author";
		public const string PM_KEYS_TITLEBLOCK_SIMPLE_VERSION			= "pm.titleblock.simple.version";
		public const string PM_KEYS_TITLEBLOCK_SIMPLE_STATUS			= "pm.titleblock.simple.status";
		public const string PM_KEYS_TITLEBLOCK_SIMPLE_STATUS_CREATED	= "pm.titleblock.simple.status.created";

		public const string PM_KEYS_TITLEBLOCK_SIMPLE_CREATED			= "pm.titleblock.simple.created";
		public const string PM_KEYS_TITLEBLOCK_SIMPLE_MODIFIED			= "pm.titleblock.simple.modified";
		public const string PM_KEYS_TITLEBLOCK_SIMPLE_REVISION			= "pm.titleblock.simple.revision";
		
		// Header
		public const string KEYS_PM_ATTRIBUTEEXPLORER = "pm.attributeexplorer";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_BPMNATTRIBUTES = "pm.attributeexplorer.bpmnattributes";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_USERDEFINEDATTRIBUTES = "pm.attributeexplorer.userdefinedattributes";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_SYSTEMDEFINEDATTRIBUTES = "pm.attributeexplorer.systemdefinedattributes";
		
		// Layers
		public const string KEYS_PM_ATTRIBUTEEXPLORER_ELEMENT  = "pm.attributeexplorer.element";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_DIAGRAM  = "pm.attributeexplorer.diagram";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_PROCESS  = "pm.attributeexplorer.process";

		// Context menu
		public const string KEYS_PM_ATTRIBUTEEXPLORER_CONTEXTMENU_ADD = "pm.attributeexplorer.contextmenu.add";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_CONTEXTMENU_REMOVE = "pm.attributeexplorer.contextmenu.remove";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_CONTEXTMENU_RENAME = "pm.attributeexplorer.contextmenu.rename";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_CONTEXTMENU_GOTO = "pm.attributeexplorer.contextmenu.goto";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_CONTEXTMENU_EDIT = "pm.attributeexplorer.contextmenu.edit";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_CONTEXTMENU_TYPE = "pm.attributeexplorer.contextmenu.type";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_CONTEXTMENU_ALWAYS_SHOW = "pm.attributeexplorer.contextmenu.always.show";

		public const string KEYS_PM_ATTRIBUTEEXPLORER_CONTEXTMENU_CUT = "pm.attributeexplorer.contextmenu.cut";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_CONTEXTMENU_COPY = "pm.attributeexplorer.contextmenu.copy";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_CONTEXTMENU_PASTE = "pm.attributeexplorer.contextmenu.paste";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_CONTEXTMENU_HYPERLINKS = "pm.attributeexplorer.contextmenu.hyperlinks";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_CONTEXTMENU_HYPERLINKS_MANIPULATE = "pm.attributeexplorer.contextmenu.hyperlinks.manipulate";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_CONTEXTMENU_UP = "pm.attributeexplorer.contextmenu.up";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_CONTEXTMENU_DOWN = "pm.attributeexplorer.contextmenu.down";

		// Title strings
		public const string KEYS_PM_ATTRIBUTEEXPLORER_ERROR_DUPLICATEATTRIBUTE = "pm.attributeexplorer.error.duplicateattribute";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_ERROR_DUPLICATEATTRIBUTE_TITLE = "pm.attributeexplorer.error.duplicateattribute.title";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_QUESTION_REMOVE = "pm.attributeexplorer.question.remove";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_QUESTION_REMOVE_TITLE = "pm.attributeexplorer.question.remove.title";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_QUESTION_REMOVEALL = "pm.attributeexplorer.question.removeall";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_QUESTION_REMOVEALL_TITLE = "pm.attributeexplorer.question.removeall.title";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_RTFDOCUMENT = "pm.attributeexplorer.rtfdocument";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_RELATEDDOCUMENT = "pm.attributeexplorer.relateddocument";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_ERROR_RELATEDDOCUMENT_CREATEDIR = "pm.attributeexplorer.error.relateddocument.createdir";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_ERROR_RELATEDDOCUMENT_CREATEDIR_TITLE = "pm.attributeexplorer.error.relateddocument.createdir.title";
		/// <summary>
		/// Three write-error keys for a related document: a general one, one for a locked file and
		/// a shared title, so the locked case can name its own cause.
		/// </summary>
		public const string KEYS_PM_ATTRIBUTEEXPLORER_ERROR_RELATEDDOCUMENT_WRITEFILE		  = "pm.attributeexplorer.error.relateddocument.writefile";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_ERROR_RELATEDDOCUMENT_WRITEFILE_LOCKED  = "pm.attributeexplorer.error.relateddocument.writefile.locked";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_ERROR_RELATEDDOCUMENT_WRITEFILE_TITLE	  = "pm.attributeexplorer.error.relateddocument.writefile.title";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_QUESTION_RELATEDDOCUMENT_WRITEFILE		= "pm.attributeexplorer.question.relateddocument.writefile";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_QUESTION_RELATEDDOCUMENT_WRITEFILE_TITLE = "pm.attributeexplorer.question.relateddocument.writefile.title";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_ERROR_RELATEDDOCUMENT_READDIR = "pm.attributeexplorer.error.relateddocument.readdir";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_ERROR_RELATEDDOCUMENT_READDIR_TITLE = "pm.attributeexplorer.error.relateddocument.readdir.title";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_ERROR_RELATEDDOCUMENT_READFILE = "pm.attributeexplorer.error.relateddocument.readfile";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_ERROR_RELATEDDOCUMENT_READFILE_TITLE = "pm.attributeexplorer.error.relateddocument.readfile.title";
		/// <summary>
		/// A confirmation with its title, asked before a currency change takes effect.
		/// </summary>
		public const string KEYS_PM_ATTRIBUTEEXPLORER_CONFIRM_CURRENCY_CHANGE = "pm.attributeexplorer.confirm.currency.change";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_CONFIRM_CURRENCY_CHANGE_TITLE = "pm.attributeexplorer.confirm.currency.change.title";
		/// <summary>
		/// Texts for the explorer when the selection is not a BPMN element or holds more than one
		/// shape.
		/// </summary>
		public const string KEYS_PM_ATTRIBUTEEXPLORER_NO_BPMN_ELEMENT = "pm.attributeexplorer.no.bpmn.element";
		public const string KEYS_PM_ATTRIBUTEEXPLORER_MULTIPLE_SELECTION = "pm.attributeexplorer.multiple.selection";
		
		// Preference strings
		public const string KEYS_PM_ATTRIBUTE_TYPE = "pm.attribute.type";
		public const string KEYS_PM_ATTRIBUTE_TYPE_STRING = "pm.attribute.type.string";
		public const string KEYS_PM_ATTRIBUTE_TYPE_INTEGER = "pm.attribute.type.integer";
		public const string KEYS_PM_ATTRIBUTE_TYPE_FLOAT = "pm.attribute.type.float";
		public const string KEYS_PM_ATTRIBUTE_TYPE_FIXEDLIST = "pm.attribute.type.fixedlist";
		public const string KEYS_PM_ATTRIBUTE_TYPE_BOOLEAN = "pm.attribute.type.boolean";
		public const string KEYS_PM_ATTRIBUTE_TYPE_CURRENCY = "pm.attribute.type.currency";
		public const string KEYS_PM_ATTRIBUTE_TYPE_DATETIME = "pm.attribute.type.datetime";
		public const string KEYS_PM_ATTRIBUTE_TYPE_DATE = "pm.attribute.type.date";
		public const string KEYS_PM_ATTRIBUTE_TYPE_TIME = "pm.attribute.type.time";
		public const string KEYS_PM_ATTRIBUTE_TYPE_NUMBER = "pm.attribute.type.number";

		/// <summary>
		/// Errors for an attribute name that already exists, is empty or is invalid, each with a
		/// _TITLE partner.
		/// </summary>
		public const string KEYS_PM_ATTRIBUTE_EXCEPTION_NAME_EXIST = "pm.attribute.exception.name.exist";
		public const string KEYS_PM_ATTRIBUTE_EXCEPTION_NAME_EXIST_TITLE = "pm.attribute.exception.name.exist.title";
		public const string KEYS_PM_ATTRIBUTE_EXCEPTION_NAME_NULL = "pm.attribute.exception.name.null";
		public const string KEYS_PM_ATTRIBUTE_EXCEPTION_NAME_NULL_TITLE = "pm.attribute.exception.name.null.title";
		public const string KEYS_PM_ATTRIBUTE_EXCEPTION_NAME_INVALID = "pm.attribute.exception.name.invalid";
		public const string KEYS_PM_ATTRIBUTE_EXCEPTION_NAME_INVALID_TITLE = "pm.attribute.exception.name.invalid.title";

		// Interactions
		public const string KEYS_PM_INTERACTION_DIAGRAMNAME = "pm.interaction.diagramname";
		public const string KEYS_PM_INTERACTION_DIAGRAMNAME_TITLE = "pm.interaction.diagramname.title";
		public const string KEYS_PM_INTERACTION_DIAGRAMNAME_DEFAULT = "pm.interaction.diagramname.default";

		public const string KEYS_PM_INTERACTION_NEWSUBPROCESSSHEETNAME = "pm.interaction.newsubprocesssheetname";
		public const string KEYS_PM_INTERACTION_NEWSUBPROCESSSHEETNAME_TITLE = "pm.interaction.newsubprocesssheetname.title";
		public const string KEYS_PM_INTERACTION_NEWSUBPROCESSSHEETNAME_DEFAULT = "pm.interaction.newsubprocesssheetname.default";
		
		/// <summary>
		/// Prompts for new logical and physical sheets and for attribute names, including a
		/// separate already-exists message.
		/// </summary>
		public const string KEYS_PM_INTERACTION_NEWLOGICALSHEET = "pm.interaction.newlogicalsheet";
		public const string KEYS_PM_INTERACTION_NEWLOGICALSHEET_TITLE = "pm.interaction.newlogicalsheet.title";
		public const string KEYS_PM_INTERACTION_ATTRIBUTENAME = "pm.interaction.attributename";
		public const string KEYS_PM_INTERACTION_ATTRIBUTENAME_ALREADYEXIST = "pm.interaction.attributename.alreadyexist";
		public const string KEYS_PM_INTERACTION_ATTRIBUTENAME_TITLE = "pm.interaction.attributename.title";
		public const string KEYS_PM_INTERACTION_ATTRIBUTENAME_DEFAULT = "pm.interaction.attributename.default";
		public const string KEYS_PM_INTERACTION_NEWPHYSICALSHEET = "pm.interaction.newphysicalsheet";
		public const string KEYS_PM_INTERACTION_NEWPHYSICALSHEET_TITLE = "pm.interaction.newphysicalsheet.title";

		/// <summary>
		/// Save prompts, one for a normal save and one for a unique copy, each with a title.
		/// </summary>
		public const string KEYS_PM_INTERACTION_SAVEDIAGRAM = "pm.interaction.savediagram";
		public const string KEYS_PM_INTERACTION_SAVEDIAGRAM_TITLE = "pm.interaction.savediagram.title";
		
		public const string KEYS_PM_INTERACTION_SAVEDIAGRAMASUNIQUECOPY = "pm.interaction.savediagramasuniquecopy";
		public const string KEYS_PM_INTERACTION_SAVEDIAGRAMASUNIQUECOPY_TITLE = "pm.interaction.savediagramasuniquecopy.title";

		// Exception
		public const string KEYS_PM_EXCEPTION_LOADINGDOCUMENT_CANCELED        = "pm.exception.loadingdocument.canceled";
		public const string KEYS_PM_EXCEPTION_RISKCONTROLIMPORT_CANCELED      = "pm.exception.riskcontrolimport.canceled";
		public const string KEYS_PM_EXCEPTION_LOADINGDOCUMENT_CANCELED_TITLE  = "pm.exception.loadingdocument.canceled.title";
		public const string KEYS_PM_EXCEPTION_RISKCONTROLIMPORT_CANCELED_TITLE = "pm.exception.riskcontrolimport.canceled.title";
		public const string KEYS_PM_EXCEPTION_CANNOTADD_PROCESSMENU          = "pm.exception.cannotadd.processmenu";

		// Forms
		public const string KEYS_PM_AVAILABILITY_FORM_CAPTION					= "pm.availability.form.caption";
		public const string KEYS_PM_AVAILABILITY_FORM_TIP						= "pm.availability.form.tip";
		public const string KEYS_PM_AVAILABILITY_FORM_TEXT_NOT					= "pm.availability.form.text.not";
		public const string KEYS_PM_AVAILABILITY_FORM_TEXT_STARTING				= "pm.availability.form.text.starting";
		public const string KEYS_PM_AVAILABILITY_FORM_BUTTON_OK					= "pm.availability.form.button.ok";
		public const string KEYS_PM_AVAILABILITY_FORM_BUTTON_OK_TIP				= "pm.availability.form.button.ok.tip";

		public const string KEYS_PM_EDITTEXT_FORM_ERROR_FILENOTFOUND_TITLE			= "pm.edittext.form.error.filenotfound.title";
		public const string KEYS_PM_EDITTEXT_FORM_ERROR_FILENOTFOUND				= "pm.edittext.form.error.filenotfound";
		
		/// <summary>
		/// Preference form keys follow a pattern where each control key has a _TIP partner for its
		/// tooltip, so a new button needs two entries.
		/// </summary>
		public const string KEYS_PM_PREFERENCES_FORM_CAPTION					= "pm.preferences.form.caption";
		public const string KEYS_PM_PREFERENCES_FORM_TIP						= "pm.preferences.form.tip";
		public const string KEYS_PM_PREFERENCES_FORM_BUTTON_RESET				= "pm.preferences.form.button.reset";
		public const string KEYS_PM_PREFERENCES_FORM_BUTTON_RESET_TIP			= "pm.preferences.form.button.reset.tip";
		public const string KEYS_PM_PREFERENCES_FORM_BUTTON_CANCEL				= "pm.preferences.form.button.cancel";
		public const string KEYS_PM_PREFERENCES_FORM_BUTTON_CANCEL_TIP			= "pm.preferences.form.button.cancel.tip";
		public const string KEYS_PM_PREFERENCES_FORM_BUTTON_OK					= "pm.preferences.form.button.ok";
		public const string KEYS_PM_PREFERENCES_FORM_BUTTON_OK_TIP				= "pm.preferences.form.button.ok.tip";
		public const string KEYS_PM_PREFERENCES_FORM_BUTTON_HELP                = "pm.preferences.form.button.help";
		public const string KEYS_PM_PREFERENCES_FORM_BUTTON_HELP_TIP            = "pm.preferences.form.button.help.tip";

		/// <summary>
		/// Each preferences tab has a tab key, a tip, an intro text and checkbox keys, each
		/// checkbox with its own _TIP.
		/// </summary>
		public const string KEYS_PM_PREFERENCES_TAB_INTEGRITY					= "pm.preferences.tab.integrity";
		public const string KEYS_PM_PREFERENCES_TAB_INTEGRITY_TIP				= "pm.preferences.tab.integrity.tip";
		public const string KEYS_PM_PREFERENCES_TAB_INTEGRITY_TEXT				= "pm.preferences.tab.integrity.text";
		public const string KEYS_PM_PREFERENCES_TAB_INTEGRITY_CHECK_FULL		= "pm.preferences.tab.integrity.check.full";
		public const string KEYS_PM_PREFERENCES_TAB_INTEGRITY_CHECK_FULL_TIP	= "pm.preferences.tab.integrity.check.full.tip";
		public const string KEYS_PM_PREFERENCES_TAB_INTEGRITY_CHECK_CONNECTIONS		= "pm.preferences.tab.integrity.check.connections";
		public const string KEYS_PM_PREFERENCES_TAB_INTEGRITY_CHECK_CONNECTIONS_TIP	= "pm.preferences.tab.integrity.check.connections.tip";

		public const string KEYS_PM_PREFERENCES_TAB_VALIDATION					= "pm.preferences.tab.validation";
		public const string KEYS_PM_PREFERENCES_TAB_VALIDATION_TIP				= "pm.preferences.tab.validation.tip";
		public const string KEYS_PM_PREFERENCES_TAB_VALIDATION_TEXT				= "pm.preferences.tab.validation.text";
		public const string KEYS_PM_PREFERENCES_TAB_VALIDATION_CHECK_SHALLOW	= "pm.preferences.tab.validation.check.shallow";
		public const string KEYS_PM_PREFERENCES_TAB_VALIDATION_CHECK_SHALLOW_TIP= "pm.preferences.tab.validation.check.shallow.tip";
		public const string KEYS_PM_PREFERENCES_TAB_VALIDATION_CHECK_SHOW		= "pm.preferences.tab.validation.check.show";
		public const string KEYS_PM_PREFERENCES_TAB_VALIDATION_CHECK_SHOW_TIP	= "pm.preferences.tab.validation.check.show.tip";
		public const string KEYS_PM_PREFERENCES_TAB_VALIDATION_CHECK_TRAVERSE	= "pm.preferences.tab.validation.check.traverse";
		public const string KEYS_PM_PREFERENCES_TAB_VALIDATION_CHECK_TRAVERSE_TIP= "pm.preferences.tab.validation.check.traverse.tip";

		public const string KEYS_PM_PREFERENCES_TAB_EXPLORER					= "pm.preferences.tab.explorer";
		public const string KEYS_PM_PREFERENCES_TAB_EXPLORER_TIP				= "pm.preferences.tab.explorer.tip";
		public const string KEYS_PM_PREFERENCES_TAB_EXPLORER_TEXT				= "pm.preferences.tab.explorer.text";
		public const string KEYS_PM_PREFERENCES_TAB_EXPLORER_CHECK_SHOW_ONSTARTUP		= "pm.preferences.tab.explorer.check.show.onstartup";
		public const string KEYS_PM_PREFERENCES_TAB_EXPLORER_CHECK_SHOW_ONSTARTUP_TIP	= "pm.preferences.tab.explorer.check.show.onstartup.tip";
		public const string KEYS_PM_PREFERENCES_TAB_EXPLORER_CHECK_MODE_EXPERT_ONSTARTUP	= "pm.preferences.tab.explorer.check.mode.expert.onstartup";
		public const string KEYS_PM_PREFERENCES_TAB_EXPLORER_CHECK_MODE_EXPERT_ONSTARTUP_TIP= "pm.preferences.tab.explorer.check.mode.expert.onstartup.tip";

		/// <summary>
		/// Confirmation caption and text for resetting all preferences, and a separate pair for
		/// resetting one item.
		/// </summary>
		public const string KEYS_PM_PREFERENCES_QUESTION_RESETALL_CAPTION					= "pm.preferences.question.resetall.caption";
		public const string KEYS_PM_PREFERENCES_QUESTION_RESETALL_TEXT						= "pm.preferences.question.resetall.text";
		public const string KEYS_PM_PREFERENCES_QUESTION_RESET_CAPTION							= "pm.preferences.question.reset.caption";
		public const string KEYS_PM_PREFERENCES_QUESTION_RESET_TEXT						= "pm.preferences.question.reset.text";

		public const string KEYS_PM_PREFERENCES_FORM_DOCLETDEFS_ELEMENTTYPE	= "pm.preferences.form.docletdefs.elementtype";
		public const string KEYS_PM_PREFERENCES_FORM_DOCLETDEFS_DOCLET		= "pm.preferences.form.docletdefs.doclet";

		/// <summary>
		/// Errors for an image that cannot be loaded and for exceeding the maximum RTF size, each
		/// with a title.
		/// </summary>
		public const string KEYS_PM_PREFERENCES_ERROR_IMAGENOTLOADABLE_TITLE= "pm.preferences.error.imagenotloadable.title";
		public const string KEYS_PM_PREFERENCES_ERROR_IMAGENOTLOADABLE		= "pm.preferences.error.imagenotloadable";
		public const string KEYS_PM_PREFERENCES_ERROR_MAXRTFSIZE			= "pm.preferences.error.maxrtfsize";
		public const string KEYS_PM_PREFERENCES_ERROR_MAXRTFSIZE_TITLE		= "pm.preferences.error.maxrtfsize.title";

		/// <summary>
		/// License form buttons, then message box title and text pairs for already activated,
		/// invalid activation, license exception and successful activation.
		/// </summary>
		public const string KEYS_PM_LICENSE_FORM_BUTTON_BUYNOW					= "pm.license.form.button.buynow";
		public const string KEYS_PM_LICENSE_FORM_BUTTON_GETEVAL                = "pm.license.form.button.geteval";
		public const string KEYS_PM_LICENSE_FORM_BUTTON_ACTIVATE				= "pm.license.form.button.activate";
		public const string KEYS_PM_LICENSE_FORM_BUTTON_ACTIVATELATER			= "pm.license.form.button.activatelater";
		public const string KEYS_PM_LICENSE_FORM_BUTTON_CONTINUE                = "pm.license.form.button.continue";
		public const string KEYS_PM_LICENSE_FORM_BUTTON_CANCEL					= "pm.license.form.button.cancel";
		public const string KEYS_PM_LICENSE_FORM_MESSAGEBOX_ALREADYACTIVATED_TITLE	= "pm.license.form.messagebox.alreadyactivated.title";
		public const string KEYS_PM_LICENSE_FORM_MESSAGEBOX_ALREADYACTIVATED_TEXT	= "pm.license.form.messagebox.alreadyactivated.text";
		public const string KEYS_PM_LICENSE_FORM_MESSAGEBOX_ACTIVATIONNOTVALID_TITLE= "pm.license.form.messagebox.activationnotvalid.title";
		public const string KEYS_PM_LICENSE_FORM_MESSAGEBOX_ACTIVATIONNOTVALID_TEXT	= "pm.license.form.messagebox.activationnotvalid.text";
		public const string KEYS_PM_LICENSE_FORM_MESSAGEBOX_LICENSEEXCEPTION_TITLE	= "pm.license.form.messagebox.licenseexception.title";
		public const string KEYS_PM_LICENSE_FORM_MESSAGEBOX_LICENSEACTIVATED_TITLE  = "pm.license.form.messagebox.licenseactivated.title";
		public const string KEYS_PM_LICENSE_FORM_MESSAGEBOX_LICENSEACTIVATED_TEXT  = "pm.license.form.messagebox.licenseactivated.text";

		/// <summary>
		/// About form keys, including the expiry text.
		/// </summary>
		public const string KEYS_PM_ABOUT_FORM_CAPTION							= "pm.about.form.caption";
		public const string KEYS_PM_ABOUT_FORM_TIP								= "pm.about.form.tip";
		public const string KEYS_PM_ABOUT_FORM_PICTURE_TIP						= "pm.about.form.picture.tip";
		public const string KEYS_PM_ABOUT_FORM_EXPIRES_TEXT						= "pm.about.form.expires.text";
		
		/// <summary>
		/// Column headers of the attach-sheet, attach-partner, go-to-partner, super-twin and
		/// compensation forms; each form has its own keys even where the column words repeat.
		/// </summary>
		public const string KEYS_PM_ATTACHSHEET_FORM_ERROR_SELECTROOTNODE = "pm.attachsheet.form.error.selectrootnode";
		public const string KEYS_PM_ATTACHSHEET_FORM_ERROR_SELECTROOTNODE_TITLE = "pm.attachsheet.form.error.selectrootnode.title";
		public const string KEYS_PM_ATTACHPARTNER_FORM_COLUMN_TYPE = "pm.attachpartner.form.column.type";
		public const string KEYS_PM_ATTACHPARTNER_FORM_COLUMN_ELEMENT = "pm.attachpartner.form.column.element";
		public const string KEYS_PM_ATTACHPARTNER_FORM_COLUMN_SHEET = "pm.attachpartner.form.column.sheet";
		
		public const string KEYS_PM_GOTOPARTNER_FORM_COLUMN_TYPE = "pm.gotopartner.form.column.type";
		public const string KEYS_PM_GOTOPARTNER_FORM_COLUMN_ELEMENT = "pm.gotopartner.form.column.element";
		public const string KEYS_PM_GOTOPARTNER_FORM_COLUMN_SHEET = "pm.gotopartner.form.column.sheet";

		public const string KEYS_PM_GOTOSUPERTWIN_FORM_COLUMN_SHAPE = "pm.gotosupertwin.form.column.shape";

		public const string KEYS_PM_ATTACHSUPERTWIN_FORM_COLUMN_SHAPE		= "pm.attachsupertwin.form.column.shape";
		public const string KEYS_PM_ATTACHSUPERTWIN_FORM_COLUMN_PROCESSLEVEL = "pm.attachsupertwin.form.column.processlevel";
		public const string KEYS_PM_ATTACHSUPERTWIN_FORM_COLUMN_SHEET		= "pm.attachsupertwin.form.column.sheet";
		
		public const string KEYS_PM_ATTACHACTIVITYTOCOMPENSATE_FORM_COLUMN_ELEMENT      = "pm.attachactivitytocompensate.form.column.element";
		public const string KEYS_PM_ATTACHACTIVITYTOCOMPENSATE_FORM_COLUMN_PROCESSLEVEL = "pm.attachactivitytocompensate.form.column.processlevel";
		public const string KEYS_PM_ATTACHACTIVITYTOCOMPENSATE_FORM_COLUMN_SHEET        = "pm.attachactivitytocompensate.form.column.sheet";
		
		public const string KEYS_PM_SIMULATION_OUTPUT_PROGRESS_FORM_CAPTION  = "pm.simulation.output.progress.form.caption";

		/// <summary>
		/// Each progress group from here on has four keys: caption, current-job label and two
		/// statistic labels. Each current-job key ends in 'currentjob' although its constant ends
		/// in CURRENTJOBS, and a new progress form follows the same four-key pattern.
		/// </summary>
		public const string KEYS_PM_VALIDATION_PROGRESS_FORM_CAPTION							= "pm.validation.progress.form.caption";
		public const string KEYS_PM_VALIDATION_PROGRESS_FORM_LABEL_CURRENTJOBS					= "pm.validation.progress.form.label.currentjob";
		public const string KEYS_PM_VALIDATION_PROGRESS_FORM_LABEL_STATISTIC1					= "pm.validation.progress.form.label.statistic1";
		public const string KEYS_PM_VALIDATION_PROGRESS_FORM_LABEL_STATISTIC2					= "pm.validation.progress.form.label.statistic2";

		public const string KEYS_PM_UPDATEATTRIBUTES_PROGRESS_FORM_CAPTION							= "pm.updateattributes.progress.form.caption";
		public const string KEYS_PM_UPDATEATTRIBUTES_PROGRESS_FORM_LABEL_CURRENTJOBS					= "pm.updateattributes.progress.form.label.currentjob";
		public const string KEYS_PM_UPDATEATTRIBUTES_PROGRESS_FORM_LABEL_STATISTIC1					= "pm.updateattributes.progress.form.label.statistic1";
		public const string KEYS_PM_UPDATEATTRIBUTES_PROGRESS_FORM_LABEL_STATISTIC2					= "pm.updateattributes.progress.form.label.statistic2";

		public const string KEYS_PM_PROPAGATEATTRIBUTES_PROGRESS_FORM_CAPTION							= "pm.propagateattributes.progress.form.caption";
		public const string KEYS_PM_PROPAGATEATTRIBUTES_PROGRESS_FORM_LABEL_CURRENTJOBS					= "pm.propagateattributes.progress.form.label.currentjob";
		public const string KEYS_PM_PROPAGATEATTRIBUTES_PROGRESS_FORM_LABEL_STATISTIC1					= "pm.propagateattributes.progress.form.label.statistic1";
		public const string KEYS_PM_PROPAGATEATTRIBUTES_PROGRESS_FORM_LABEL_STATISTIC2					= "pm.propagateattributes.progress.form.label.statistic2";

		public const string KEYS_PM_MIGRATION_PROGRESS_FORM_CAPTION							= "pm.migration.progress.form.caption";
		public const string KEYS_PM_MIGRATION_PROGRESS_FORM_LABEL_CURRENTJOBS				= "pm.migration.progress.form.label.currentjob";
		public const string KEYS_PM_MIGRATION_PROGRESS_FORM_LABEL_STATISTIC1				= "pm.migration.progress.form.label.statistic1";
		public const string KEYS_PM_MIGRATION_PROGRESS_FORM_LABEL_STATISTIC2				= "pm.migration.progress.form.label.statistic2";

		public const string KEYS_PM_UPDATECONNECT_PROGRESS_FORM_CAPTION							= "pm.updateconnect.progress.form.caption";
		public const string KEYS_PM_UPDATECONNECT_PROGRESS_FORM_LABEL_CURRENTJOBS				= "pm.updateconnect.progress.form.label.currentjob";
		public const string KEYS_PM_UPDATECONNECT_PROGRESS_FORM_LABEL_STATISTIC1				= "pm.updateconnect.progress.form.label.statistic1";
		public const string KEYS_PM_UPDATECONNECT_PROGRESS_FORM_LABEL_STATISTIC2				= "pm.updateconnect.progress.form.label.statistic2";

		public const string KEYS_PM_DOCUMENTLOAD_PROGRESS_FORM_CAPTION							= "pm.documentload.progress.form.caption";
		public const string KEYS_PM_DOCUMENTLOAD_PROGRESS_FORM_LABEL_CURRENTJOBS				= "pm.documentload.progress.form.label.currentjob";
		public const string KEYS_PM_DOCUMENTLOAD_PROGRESS_FORM_LABEL_STATISTIC1				= "pm.documentload.progress.form.label.statistic1";
		public const string KEYS_PM_DOCUMENTLOAD_PROGRESS_FORM_LABEL_STATISTIC2				= "pm.documentload.progress.form.label.statistic2";

		public const string KEYS_PM_COLORUPDATE_PROGRESS_FORM_CAPTION							= "pm.coloupdate.progress.form.caption";
		public const string KEYS_PM_COLORUPDATE_PROGRESS_FORM_LABEL_CURRENTJOBS					= "pm.coloupdate.progress.form.label.currentjob";
		public const string KEYS_PM_COLORUPDATE_PROGRESS_FORM_LABEL_STATISTIC1					= "pm.coloupdate.progress.form.label.statistic1";
		public const string KEYS_PM_COLORUPDATE_PROGRESS_FORM_LABEL_STATISTIC2					= "pm.coloupdate.progress.form.label.statistic2";

		public const string KEYS_PM_ELEMENTNUMBERING_PROGRESS_FORM_CAPTION							= "pm.elementnumbering.progress.form.caption";
		public const string KEYS_PM_ELEMENTNUMBERING_PROGRESS_FORM_LABEL_CURRENTJOBS				    = "pm.elementnumbering.progress.form.label.currentjob";
		public const string KEYS_PM_ELEMENTNUMBERING_PROGRESS_FORM_LABEL_STATISTIC1					= "pm.elementnumbering.progress.form.label.statistic1";
		public const string KEYS_PM_ELEMENTNUMBERING_PROGRESS_FORM_LABEL_STATISTIC2					= "pm.elementnumbering.progress.form.label.statistic2";

		public const string KEYS_PM_PROCESSDOC_PROGRESS_FORM_CAPTION							= "pm.processdoc.progress.form.caption";
		public const string KEYS_PM_PROCESSDOC_PROGRESS_FORM_LABEL_CURRENTJOBS					= "pm.processdoc.progress.form.label.currentjob";
		public const string KEYS_PM_PROCESSDOC_PROGRESS_FORM_LABEL_STATISTIC1					= "pm.processdoc.progress.form.label.statistic1";
		public const string KEYS_PM_PROCESSDOC_PROGRESS_FORM_LABEL_STATISTIC2					= "pm.processdoc.progress.form.label.statistic2";

		public const string KEYS_PM_REPORTING_PROGRESS_FORM_CAPTION								= "pm.reporting.progress.form.caption";
		public const string KEYS_PM_REPORTING_PROGRESS_FORM_LABEL_CURRENTJOBS					= "pm.reporting.progress.form.label.currentjob";
		public const string KEYS_PM_REPORTING_PROGRESS_FORM_LABEL_STATISTIC1					= "pm.reporting.progress.form.label.statistic1";
		public const string KEYS_PM_REPORTING_PROGRESS_FORM_LABEL_STATISTIC2					= "pm.reporting.progress.form.label.statistic2";

		public const string KEYS_PM_HISTOGRAM_PROGRESS_FORM_CAPTION						        = "pm.histogram.progress.form.caption";
		public const string KEYS_PM_HISTOGRAM_PROGRESS_FORM_LABEL_CURRENTJOBS		            = "pm.histogram.progress.form.label.currentjob";
		public const string KEYS_PM_HISTOGRAM_PROGRESS_FORM_LABEL_STATISTIC1		                = "pm.histogram.progress.form.label.statistic1";
		public const string KEYS_PM_HISTOGRAM_PROGRESS_FORM_LABEL_STATISTIC2		                = "pm.histogram.progress.form.label.statistic2";

		public const string KEYS_PM_DIAGRAMCONVERSION_PROGRESS_FORM_CAPTION						= "pm.diagramconversion.progress.form.caption";
		public const string KEYS_PM_DIAGRAMCONVERSION_PROGRESS_FORM_LABEL_CURRENTJOBS		        = "pm.diagramconversion.progress.form.label.currentjob";
		public const string KEYS_PM_DIAGRAMCONVERSION_PROGRESS_FORM_LABEL_STATISTIC1		        = "pm.diagramconversion.progress.form.label.statistic1";
		public const string KEYS_PM_DIAGRAMCONVERSION_PROGRESS_FORM_LABEL_STATISTIC2		        = "pm.diagramconversion.progress.form.label.statistic2";

		public const string KEYS_PM_DOCUMENTRTFCOMPRESS_PROGRESS_FORM_CAPTION					 = "pm.documentrtfcompress.progress.form.caption";
		public const string KEYS_PM_DOCUMENTRTFCOMPRESS_PROGRESS_FORM_LABEL_CURRENTJOBS		     = "pm.documentrtfcompress.progress.form.label.currentjob";
		public const string KEYS_PM_DOCUMENTRTFCOMPRESS_PROGRESS_FORM_LABEL_STATISTIC1		     = "pm.documentrtfcompress.progress.form.label.statistic1";
		public const string KEYS_PM_DOCUMENTRTFCOMPRESS_PROGRESS_FORM_LABEL_STATISTIC2		     = "pm.documentrtfcompress.progress.form.label.statistic2";
		/// <summary>
		/// Two extra labels for remaining and elapsed time, present only in the RTF compression
		/// group.
		/// </summary>
		public const string KEYS_PM_DOCUMENTRTFCOMPRESS_ESTIMATED_TIME_LEFT					     = "pm.documentrtfcompress.estimated.time.left";
		public const string KEYS_PM_DOCUMENTRTFCOMPRESS_TIME_ELAPSED							     = "pm.documentrtfcompress.time.elapsed";

		public const string KEYS_PM_PLANNINGCSVOUTPUT_PROGRESS_FORM_CAPTION					 = "pm.planningcsvoutput.progress.form.caption";
		public const string KEYS_PM_PLANNINGCSVOUTPUT_PROGRESS_FORM_LABEL_CURRENTJOBS		     = "pm.planningcsvoutput.progress.form.label.currentjob";
		public const string KEYS_PM_PLANNINGCSVOUTPUT_PROGRESS_FORM_LABEL_STATISTIC1		     = "pm.planningcsvoutput.progress.form.label.statistic1";
		public const string KEYS_PM_PLANNINGCSVOUTPUT_PROGRESS_FORM_LABEL_STATISTIC2		     = "pm.planningcsvoutput.progress.form.label.statistic2";

		public const string KEYS_PM_PLANNINGTASKUPDATE_PROGRESS_FORM_CAPTION					 = "pm.planningtaskupdate.progress.form.caption";
		public const string KEYS_PM_PLANNINGTASKUPDATE_PROGRESS_FORM_LABEL_CURRENTJOBS		     = "pm.planningtaskupdate.progress.form.label.currentjob";
		public const string KEYS_PM_PLANNINGTASKUPDATE_PROGRESS_FORM_LABEL_STATISTIC1		     = "pm.planningtaskupdate.progress.form.label.statistic1";
		public const string KEYS_PM_PLANNINGTASKUPDATE_PROGRESS_FORM_LABEL_STATISTIC2		     = "pm.planningtaskupdate.progress.form.label.statistic2";

		/// <summary>
		/// A single planning key outside the four-key progress pattern.
		/// </summary>
		public const string KEYS_PM_PLANNING_RESPONSIBILITY										 = "pm.planning.responsibility";

		public const string KEYS_PM_SHAPEICON_PROGRESS_FORM_CAPTION								 = "pm.shapeicon.progress.form.caption";
		public const string KEYS_PM_SHAPEICON_PROGRESS_FORM_LABEL_CURRENTJOBS					 = "pm.shapeicon.progress.form.label.currentjob";
		public const string KEYS_PM_SHAPEICON_PROGRESS_FORM_LABEL_STATISTIC1					 = "pm.shapeicon.progress.form.label.statistic1";
		public const string KEYS_PM_SHAPEICON_PROGRESS_FORM_LABEL_STATISTIC2					 = "pm.shapeicon.progress.form.label.statistic2";

		public const string KEYS_PM_IMPORT_PAGE_PROGRESS_FORM_CAPTION					         = "pm.import.page.progress.form.caption";
		public const string KEYS_PM_IMPORT_PAGE_PROGRESS_FORM_LABEL_CURRENTJOBS			         = "pm.import.page.progress.form.label.currentjob";
		public const string KEYS_PM_IMPORT_PAGE_PROGRESS_FORM_LABEL_STATISTIC1			         = "pm.import.page.progress.form.label.statistic1";
		public const string KEYS_PM_IMPORT_PAGE_PROGRESS_FORM_LABEL_STATISTIC2			         = "pm.import.page.progress.form.label.statistic2";

		public const string KEYS_PM_IMPORT_PAGESHAPE_PROGRESS_FORM_CAPTION					 = "pm.import.pageshape.progress.form.caption";
		public const string KEYS_PM_IMPORT_PAGESHAPE_PROGRESS_FORM_LABEL_CURRENTJOBS		     = "pm.import.pageshape.progress.form.label.currentjob";
		public const string KEYS_PM_IMPORT_PAGESHAPE_PROGRESS_FORM_LABEL_STATISTIC1		     = "pm.import.pageshape.progress.form.label.statistic1";
		public const string KEYS_PM_IMPORT_PAGESHAPE_PROGRESS_FORM_LABEL_STATISTIC2		     = "pm.import.pageshape.progress.form.label.statistic2";

		public const string KEYS_PM_IMPORT_UDPATE_ELEMENT_PROGRESS_FORM_CAPTION					 = "pm.import.update.element.progress.form.caption";
		public const string KEYS_PM_IMPORT_UDPATE_ELEMENT_PROGRESS_FORM_LABEL_CURRENTJOBS		     = "pm.import.update.element.progress.form.label.currentjob";
		public const string KEYS_PM_IMPORT_UDPATE_ELEMENT_PROGRESS_FORM_LABEL_STATISTIC1		     = "pm.import.update.element.progress.form.label.statistic1";
		public const string KEYS_PM_IMPORT_UDPATE_ELEMENT_PROGRESS_FORM_LABEL_STATISTIC2		     = "pm.import.update.element.progress.form.label.statistic2";

		public const string KEYS_PM_UPDATELAYOUT_PROGRESS_FORM_CAPTION					         = "pm.updatelayout.progress.form.caption";
		public const string KEYS_PM_UPDATELAYOUT_PROGRESS_FORM_LABEL_CURRENTJOBS			         = "pm.updatelayout.progress.form.label.currentjob";
		public const string KEYS_PM_UPDATELAYOUT_PROGRESS_FORM_LABEL_STATISTIC1			         = "pm.updatelayout.progress.form.label.statistic1";
		public const string KEYS_PM_UPDATELAYOUT_PROGRESS_FORM_LABEL_STATISTIC2			         = "pm.updatelayout.progress.form.label.statistic2";

        public const string KEYS_PM_RCMEXPORT_PROGRESS_FORM_CAPTION					             = "pm.rcmexport.progress.form.caption";
        public const string KEYS_PM_RCMEXPORT_PROGRESS_FORM_LABEL_CURRENTJOBS		             = "pm.rcmexport.progress.form.label.currentjob";
        public const string KEYS_PM_RCMEXPORT_PROGRESS_FORM_LABEL_STATISTIC1		             = "pm.rcmexport.progress.form.label.statistic1";
        public const string KEYS_PM_RCMEXPORT_PROGRESS_FORM_LABEL_STATISTIC2		             = "pm.rcmexport.progress.form.label.statistic2";

		public const string KEYS_PM_VIOLATIONICONUPDATE_PROGRESS_FORM_CAPTION					 = "pm.violationiconupdate.progress.form.caption";
		public const string KEYS_PM_VIOLATIONICONUPDATE_PROGRESS_FORM_LABEL_CURRENTJOBS		     = "pm.violationiconupdate.progress.form.label.currentjob";
		public const string KEYS_PM_VIOLATIONICONUPDATE_PROGRESS_FORM_LABEL_STATISTIC1		     = "pm.violationiconupdate.progress.form.label.statistic1";
		public const string KEYS_PM_VIOLATIONICONUPDATE_PROGRESS_FORM_LABEL_STATISTIC2		     = "pm.violationiconupdate.progress.form.label.statistic2";
		
		public const string KEYS_PM_RISKCONTROL_IMPORT_PROGRESS_FORM_CAPTION		             = "pm.riskcontrol.import.progress.form.caption";
		public const string KEYS_PM_RISKCONTROL_IMPORT_PROGRESS_FORM_LABEL_CURRENTJOBS		     = "pm.riskcontrol.import.progress.form.label.currentjob";
		public const string KEYS_PM_RISKCONTROL_IMPORT_PROGRESS_FORM_LABEL_STATISTIC1		     = "pm.riskcontrol.import.progress.form.label.statistic1";
		public const string KEYS_PM_RISKCONTROL_IMPORT_PROGRESS_FORM_LABEL_STATISTIC2		     = "pm.riskcontrol.import.progress.form.label.statistic2";

		public const string KEYS_PM_RISKCONTROL_EXPORT_PROGRESS_FORM_CAPTION		             = "pm.riskcontrol.export.progress.form.caption";
		public const string KEYS_PM_RISKCONTROL_EXPORT_PROGRESS_FORM_LABEL_CURRENTJOBS		     = "pm.riskcontrol.export.progress.form.label.currentjob";
		public const string KEYS_PM_RISKCONTROL_EXPORT_PROGRESS_FORM_LABEL_STATISTIC1		     = "pm.riskcontrol.export.progress.form.label.statistic1";
		public const string KEYS_PM_RISKCONTROL_EXPORT_PROGRESS_FORM_LABEL_STATISTIC2		     = "pm.riskcontrol.export.progress.form.label.statistic2";

		/// <summary>
		/// Wait form texts, a title and a description for the start and for the end of process
		/// documentation.
		/// </summary>
		public const string KEYS_PM_PROCESSDOC_INIT_WAIT_FORM_TITLE						= "pm.processdoc.init.wait.form.title";
		public const string KEYS_PM_PROCESSDOC_INIT_WAIT_FORM_DESC						= "pm.processdoc.init.wait.form.desc";
		public const string KEYS_PM_PROCESSDOC_FINALIZE_WAIT_FORM_TITLE					= "pm.processdoc.finalize.wait.form.title";
		public const string KEYS_PM_PROCESSDOC_FINALIZE_WAIT_FORM_DESC					= "pm.processdoc.finalize.wait.form.desc";

		// Input Errors
		public const string KEYS_PM_SIMPLEXML_INPUT_ERROR_TITLE                         = "pm.simplexml.input.error.title";
		public const string KEYS_PM_SIMPLEXML_INPUT_ERROR_CREATENEW_TITLE               = "pm.simplexml.input.error.createnew.title";
		public const string KEYS_PM_SIMPLEXML_INPUT_VERSION_UNKNOWN                     = "pm.simplexml.input.version.unknown";
		public const string KEYS_PM_SIMPLEXML_INPUT_VERSION_NEWER						= "pm.simplexml.input.version.newer";
		public const string KEYS_PM_SIMPLEXML_INPUT_ASKFORMIGRATION						= "pm.simplexml.input.askformigration";
		public const string KEYS_PM_SIMPLEXML_INPUT_ASKFORMIGRATION_TITLE				= "pm.simplexml.input.askformigration.title";
		public const string KEYS_PM_WSDL_SUITE_INPUT_ERROR_TITLE                     = "pm.wsdlsuite.input.error.title";
		/// <summary>
		/// The constant name says import documents but the key text starts with pm.back.sync, so a
		/// search of the resource file must use the value.
		/// </summary>
		public const string KEYS_PM_IMPORT_DOCUMENTS_INPUT_ERROR_TITLE               = "pm.back.sync.documents.input.error.title";
		public const string KEYS_PM_SIMULATION_SETTINGS_INPUT_ERROR_TITLE				= "pm.simulation.settings.input.error.title";

		// XPDL
		public const string KEYS_PM_XPDL_WORKFLOW_PROCESS								= "pm.xpdl.workflow.process";
		public const string KEYS_PM_XPDL_APPLICATION									= "pm.xpdl.application";
		public const string KEYS_PM_XPDL_ACTIVITY										= "pm.xpdl.activity";

		// Web Services
		public const string KEYS_PM_WEBSERVICE_FORM_NODE_MESSAGES = "pm.webservice.form.node.messages";
		public const string KEYS_PM_WEBSERVICE_FORM_NODE_PORTTYPES = "pm.webservice.form.node.porttypes";
		public const string KEYS_PM_WEBSERVICE_FORM_NODE_PARTNERLINKTYPES = "pm.webservice.form.node.partnerlinktypes";

		// Export
		public const string KEYS_PM_EXPORT												= "pm.export";
		public const string KEYS_PM_EXPORT_COMPLETE										= "pm.export.complete";
		public const string KEYS_PM_EXPORT_EMPTY										= "pm.export.empty";

		// Import
		public const string KEYS_PM_IMPORT												= "pm.import";
		public const string KEYS_PM_IMPORT_COMPLETE										= "pm.import.complete";
		public const string KEYS_PM_IMPORT_EMPTY										= "pm.import.empty";
		public const string KEYS_PM_IMPORT_NO_GRAPHICS									= "pm.import.no.graphics";

		// PM 1.1 Migration
		public const string KEYS_PM_MIGRATION_PM11_MIGRATE								= "pm.migration.pm11.migrate";
		public const string KEYS_PM_MIGRATION_PM11_MIGRATE_TITLE						= "pm.migration.pm11.migrate.title";
		public const string KEYS_PM_MIGRATION_PM11_SUCCESSFUL							= "pm.migration.pm11.successful";
		public const string KEYS_PM_MIGRATION_PM11_SUCCESSFUL_TITLE						= "pm.migration.pm11.successful.title";
		public const string KEYS_PM_MIGRATION_PM11_CANCELED								= "pm.migration.pm11.canceled";
		public const string KEYS_PM_MIGRATION_PM11_CANCELED_TITLE						= "pm.migration.pm11.canceled.title";

		// User Template Messages
		public const string KEYS_PM_USERTEMPLATE_SAVE_USERVIEW                          = "pm.usertemplate.save.userview";
		public const string KEYS_PM_USERTEMPLATE_SAVE_USERVIEW_TITLE                    = "pm.usertemplate.save.userview.title";
		public const string KEYS_PM_USERTEMPLATE_REPLACE_TEMPLATE                       = "pm.usertemplate.replace.template";
		public const string KEYS_PM_USERTEMPLATE_REPLACE_TEMPLATE_TITLE                 = "pm.usertemplate.replace.template.title";
		public const string KEYS_PM_USERTEMPLATE_OPEN_TEMPLATE_NOTFOUND					= "pm.usertemplate.open.template.notfound";
		public const string KEYS_PM_USERTEMPLATE_OPEN_TEMPLATE_NOTFOUND_TITLE			= "pm.usertemplate.open.template.notfound.title";
		public const string KEYS_PM_USERTEMPLATE_OPEN_TEMPLATE_NOTFOUND2			    = "pm.usertemplate.open.template.notfound2";
		public const string KEYS_PM_USERTEMPLATE_OPEN_TEMPLATE_NOTFOUND2_TITLE			= "pm.usertemplate.open.template.notfound2.title";
		public const string KEYS_PM_USERTEMPLATE_OPEN_TEMPLATE_ERROR                    = "pm.usertemplate.open.template.error";
		public const string KEYS_PM_USERTEMPLATE_OPEN_TEMPLATE_ERROR_TITLE              = "pm.usertemplate.open.template.error.title";
		public const string KEYS_PM_USERTEMPLATE_OPEN_TEMPLATE_NEWERVERSION				= "pm.usertemplate.open.template.newerversion";
		public const string KEYS_PM_USERTEMPLATE_OPEN_TEMPLATE_NEWERVERSION_TITLE		= "pm.usertemplate.open.template.newerversion.title";

		/// <summary>
		/// Notice, with title, that the user view of the template has changed.
		/// </summary>
		public const string KEYS_PM_USERTEMPLATE_CHANGED_USERVIEW   = "pm.usertemplate.changed.userview";
		public const string KEYS_PM_USERTEMPLATE_CHANGED_USERVIEW_TITLE = "pm.usertemplate.changed.userview.title";

		// Numbering
		public const string KEYS_PM_ELEMENTNUMBERING_DIAGRAM = "pm.elementnumbering.diagram";
		public const string KEYS_PM_ELEMENTNUMBERING_PROCESSLEVEL = "pm.elementnumbering.processlevel";
		public const string KEYS_PM_ELEMENTNUMBERING_PROCESS = "pm.elementnumbering.process";
		public const string KEYS_PM_ELEMENTNUMBERING_SELECTION = "pm.elementnumbering.selection";
		/// <summary>
		/// Removing numbers has its own title and three scope keys, one fewer than numbering
		/// itself, which also has a process scope.
		/// </summary>
		public const string KEYS_PM_ELEMENTNUMBERING_REMOVENUMBERS_TITLE = "pm.elementnumbering.removenumbers.title";
		public const string KEYS_PM_ELEMENTNUMBERING_REMOVENUMBERS_DIAGRAM = "pm.elementnumbering.removenumbers.diagram";
		public const string KEYS_PM_ELEMENTNUMBERING_REMOVENUMBERS_PROCESSLEVEL = "pm.elementnumbering.removenumbers.processlevel";
		public const string KEYS_PM_ELEMENTNUMBERING_REMOVENUMBERS_SELECTION = "pm.elementnumbering.removenumbers.selection";
		/// <summary>
		/// Error, with title, for a value that is not a number.
		/// </summary>
		public const string KEYS_PM_ELEMENTNUMBERING_ERROR_NOTANUMBER = "pm.elementnumbering.error.notanumber";
		public const string KEYS_PM_ELEMENTNUMBERING_ERROR_NOTANUMBER_TITLE = "pm.elementnumbering.error.notanumber.title";

		// ProcessDoc
		public const string KEYS_PM_PROCESSDOC_WORDNOTINSTALLED = "pm.processdoc.wordnotinstalled";
		/// <summary>
		/// Pattern keys, one per pattern kind named here: generic, activity, lane, pool, process,
		/// pool incoming and outgoing messages, and graphics.
		/// </summary>
		public const string KEYS_PM_PROCESSDOC_PATTERN_GENERIC = "pm.processdoc.pattern.generic";
		public const string KEYS_PM_PROCESSDOC_PATTERN_ACTIVITY = "pm.processdoc.pattern.activity";
		public const string KEYS_PM_PROCESSDOC_PATTERN_LANE = "pm.processdoc.pattern.lane";
		public const string KEYS_PM_PROCESSDOC_PATTERN_POOL = "pm.processdoc.pattern.pool";
		public const string KEYS_PM_PROCESSDOC_PATTERN_PROCESS = "pm.processdoc.pattern.process";
		public const string KEYS_PM_PROCESSDOC_PATTERN_POOL_INCOMINGMESSAGES = "pm.processdoc.pattern.pool.incomingmessages";
		public const string KEYS_PM_PROCESSDOC_PATTERN_POOL_OUTGOINGMESSAGES = "pm.processdoc.pattern.pool.outgoingmessages";
		public const string KEYS_PM_PROCESSDOC_PATTERN_GRAPHICS = "pm.processdoc.pattern.graphics";
		/// <summary>
		/// File-open messages for not found, error and newer version, each with a title.
		/// </summary>
		public const string KEYS_PM_PROCESSDOC_OPEN_FILE_NOTFOUND					= "pm.processdoc.open.file.notfound";
		public const string KEYS_PM_PROCESSDOC_OPEN_FILE_NOTFOUND_TITLE				= "pm.processdoc.open.file.notfound.title";
		public const string KEYS_PM_PROCESSDOC_OPEN_FILE_ERROR                      = "pm.processdoc.open.file.error";
		public const string KEYS_PM_PROCESSDOC_OPEN_FILE_ERROR_TITLE                = "pm.processdoc.open.file.error.title";
		public const string KEYS_PM_PROCESSDOC_OPEN_FILES_NOT_FOUND					= "pm.processdoc.open.files.not.found.title";
		public const string KEYS_PM_PROCESSDOC_OPEN_FILE_NEWERVERSION				= "pm.processdoc.open.file.newerversion";
		public const string KEYS_PM_PROCESSDOC_OPEN_FILE_NEWERVERSION_TITLE			= "pm.processdoc.open.file.newerversion.title";
		public const string KEYS_PM_PROCESSDOC_ELEMENT_DEFAULT						= "pm.processdoc.element.default";
		/// <summary>
		/// Save questions for overwriting a file and for the current settings, each with a title.
		/// </summary>
		public const string KEYS_PM_PROCESSDOC_SAVE_FILE_OVERWRITE					= "pm.processdoc.save.file.overwrite";
		public const string KEYS_PM_PROCESSDOC_SAVE_FILE_OVERWRITE_TITLE			= "pm.processdoc.save.file.overwrite.title";
		public const string KEYS_PM_PROCESSDOC_SAVE_FILE_ACTUALSETTINGS				= "pm.processdoc.save.file.actualsettings";
		public const string KEYS_PM_PROCESSDOC_SAVE_FILE_ACTUALSETTINGS_TITLE		= "pm.processdoc.save.file.actualsettings.title";
		/// <summary>
		/// Create scopes diagram, process level and selection, the same three scopes as the report
		/// form titles further down.
		/// </summary>
		public const string KEYS_PM_PROCESSDOC_CREATE_DIAGRAM = "pm.processdoc.create.diagram";
		public const string KEYS_PM_PROCESSDOC_CREATE_PROCESSLEVEL = "pm.processdoc.create.processlevel";
		public const string KEYS_PM_PROCESSDOC_CREATE_SELECTION = "pm.processdoc.create.selection";
		public const string KEYS_PM_PROCESSDOC_CONTEXTMENU_OPEN      = "pm.processdoc.contextmenu.open";
		public const string KEYS_PM_PROCESSDOC_CONTEXTMENU_ADD       = "pm.processdoc.contextmenu.add";
		public const string KEYS_PM_PROCESSDOC_CONTEXTMENU_REMOVE    = "pm.processdoc.contextmenu.remove";
		public const string KEYS_PM_PROCESSDOC_CONVERT               = "pm.processdoc.convert";
		public const string KEYS_PM_PROCESSDOC_OVERWRITE				= "pm.processdoc.overwrite";
		public const string KEYS_PM_PROCESSDOC_PROCESSDOC			= "pm.processdoc.processdoc";
		/// <summary>
		/// The constant says custom templates while the key text is pm.processdoc.custom.folder;
		/// the resource file lists it under that value.
		/// </summary>
		public const string KEYS_PM_PROCESSDOC_CUSTOMTEMPLATES       = "pm.processdoc.custom.folder";

		// Reporting
		public const string KEYS_PM_REPORTING_GROUP_NOLANE                          = "pm.reporting.group.nolane";
		public const string KEYS_PM_REPORTING_REPORTLIST_COLUMN_REPORTDEFINITION    = "pm.reporting.reportlist.column.reportdefinition";
		public const string KEYS_PM_REPORTING_REPORTLIST_COLUMN_LOCATION            = "pm.reporting.reportlist.column.location";
		public const string KEYS_PM_REPORTING_REPORTLIST_LOCATION_INTARNAL          = "pm.reporting.reportlist.location.internal";
		/// <summary>
		/// Attribute view filters for BPMN, system, user and all attributes.
		/// </summary>
		public const string KEYS_PM_REPORTING_VIEW_ATTRIBUTES_BPMN                  = "pm.reporting.view.attributes.bpmn";
		public const string KEYS_PM_REPORTING_VIEW_ATTRIBUTES_SYSTEM                = "pm.reporting.view.attributes.system";
		public const string KEYS_PM_REPORTING_VIEW_ATTRIBUTES_USER                  = "pm.reporting.view.attributes.user";
		public const string KEYS_PM_REPORTING_VIEW_ATTRIBUTES_ALL                   = "pm.reporting.view.attributes.all";
		public const string KEYS_PM_REPORTING_OBJECT_COMMONE                        = "pm.reporting.node.object.common";
		public const string KEYS_PM_REPORTING_NONE                                  = "pm.reporting.none";
		public const string KEYS_PM_REPORTING_DEFAULT_REPORT_NAME                   = "pm.reporting.default.report.name";
		public const string KEYS_PM_REPORTING_INPUT_ERROR_TITLE                     = "pm.reporting.input.error.title";
		public const string KEYS_PM_REPORTING_OUTPUT_ERROR_TITLE                    = "pm.reporting.output.error.title";
		/// <summary>
		/// Reporting messages for losing changes and for overwriting a report.
		/// </summary>
		public const string KEYS_PM_REPORTING_MESSAGE_LOOSE_CHANGES                 = "pm.reporting.message.loose.changes";
		public const string KEYS_PM_REPORTING_MESSAGE_OVERWRITE_REPORT              = "pm.reporting.message.overwrite.report";
		/// <summary>
		/// Open-reports errors for not found and general failure, each with a title.
		/// </summary>
		public const string KEYS_PM_REPORTING_OPEN_REPORTS_NOTFOUND					= "pm.reporting.open.reports.notfound";
		public const string KEYS_PM_REPORTING_OPEN_REPORTS_NOTFOUND_TITLE			= "pm.reporting.open.reports.notfound.title";
		public const string KEYS_PM_REPORTING_OPEN_REPORTS_ERROR                    = "pm.reporting.open.reports.error";
		public const string KEYS_PM_REPORTING_OPEN_REPORTS_ERROR_TITLE              = "pm.reporting.open.reports.error.title";
		/// <summary>
		/// Output format labels for spreadsheet and CSV.
		/// </summary>
		public const string KEYS_PM_REPORTING_CREATE_FORM_FORMAT_EXCEL              = "pm.reporting.create.form.format.excel";
		public const string KEYS_PM_REPORTING_CREATE_FORM_FORMAT_CSV                = "pm.reporting.create.form.format.csv";
		public const string KEYS_PM_REPORTING_REPORT_FORM_TITLE_DIAGRAM             = "pm.reporting.report.form.title.diagram";
		public const string KEYS_PM_REPORTING_REPORT_FORM_TITLE_PROCESSLEVEL        = "pm.reporting.report.form.title.processlevel";
		public const string KEYS_PM_REPORTING_REPORT_FORM_TITLE_SELECTEDELEMENTS    = "pm.reporting.report.form.title.selectedelements";
		
		// Simulation
		public const string KEYS_PM_SIMULATION_DEFAULT_SIMULATION_NAME              = "pm.simulation.default.simulation.name";

		// Planning
		public const string KEYS_PM_PLANNING_ERROR_TITLE                    = "pm.planning.error.title";
		public const string KEYS_PM_PLANNING_ERROR_CREATE                    = "pm.planning.error.create";
		public const string KEYS_PM_PLANNING_ERROR_OPEN                    = "pm.planning.error.open";

		// Objects
		public const string KEYS_PM_OBJECT_FRIENDLYNAME_DIAGRAM = "pm.object.friendlyname.diagram";
		public const string KEYS_PM_OBJECT_FRIENDLYNAME_PROCESS = "pm.object.friendlyname.process";
		public const string KEYS_PM_OBJECT_FRIENDLYNAME_STARTEVENT = "pm.object.friendlyname.startevent";
		public const string KEYS_PM_OBJECT_FRIENDLYNAME_INTERMEDIATEEVENT = "pm.object.friendlyname.intermediateevent";
		public const string KEYS_PM_OBJECT_FRIENDLYNAME_ENDEVENT = "pm.object.friendlyname.endevent";
		public const string KEYS_PM_OBJECT_FRIENDLYNAME_TASK = "pm.object.friendlyname.task";
		public const string KEYS_PM_OBJECT_FRIENDLYNAME_SUBPROCESS = "pm.object.friendlyname.subprocess";
		public const string KEYS_PM_OBJECT_FRIENDLYNAME_SUBPROCESS_COLLAPSED = "pm.object.friendlyname.subprocess.collapsed";
		public const string KEYS_PM_OBJECT_FRIENDLYNAME_SUBPROCESS_EXPANDED = "pm.object.friendlyname.subprocess.expanded";
		public const string KEYS_PM_OBJECT_FRIENDLYNAME_SEQUENCEFLOW = "pm.object.friendlyname.sequenceflow";
		public const string KEYS_PM_OBJECT_FRIENDLYNAME_MESSAGEFLOW = "pm.object.friendlyname.messageflow";
		public const string KEYS_PM_OBJECT_FRIENDLYNAME_ASSOCIATION = "pm.object.friendlyname.association";
		public const string KEYS_PM_OBJECT_FRIENDLYNAME_TEXTANNOTATION = "pm.object.friendlyname.textannotation";
		public const string KEYS_PM_OBJECT_FRIENDLYNAME_DATAOBJECT = "pm.object.friendlyname.dataobject";
		public const string KEYS_PM_OBJECT_FRIENDLYNAME_GROUP = "pm.object.friendlyname.group";
		public const string KEYS_PM_OBJECT_FRIENDLYNAME_POOL = "pm.object.friendlyname.pool";
		public const string KEYS_PM_OBJECT_FRIENDLYNAME_LANE = "pm.object.friendlyname.lane";
		
		// Conversion
		public const string KEYS_PM_CONVERT_MESSAGE_CAPTION							= "pm.convert.message.caption";
		public const string KEYS_PM_CONVERT_MESSAGE_LOOSE_DATA						= "pm.convert.message.loose.data";
		public const string KEYS_PM_CONVERT_MESSAGE_CONTAINED_ELEMENTS				= "pm.convert.message.contained.elements";
		/// <summary>
		/// Rule property labels for line pattern, weight, color, begin and end, fill color and
		/// pattern, and width and height.
		/// </summary>
		public const string KEYS_PM_CONVERT_RULE_PROPERTY_LINE_PATTERN				= "pm.convert.rule.property.line.pattern";
		public const string KEYS_PM_CONVERT_RULE_PROPERTY_LINE_WEIGHT				= "pm.convert.rule.property.line.weight";
		public const string KEYS_PM_CONVERT_RULE_PROPERTY_LINE_COLOR				= "pm.convert.rule.property.line.color";
		public const string KEYS_PM_CONVERT_RULE_PROPERTY_FILL_COLOR				= "pm.convert.rule.property.fill.color";
		public const string KEYS_PM_CONVERT_RULE_PROPERTY_FILL_PATTERN				= "pm.convert.rule.property.fill.pattern";
		public const string KEYS_PM_CONVERT_RULE_PROPERTY_SIZE_WIDTH				= "pm.convert.rule.property.size.width";
		public const string KEYS_PM_CONVERT_RULE_PROPERTY_SIZE_HEIGHT				= "pm.convert.rule.property.size.height";
		public const string KEYS_PM_CONVERT_RULE_PROPERTY_LINE_BEGIN				= "pm.convert.rule.property.line.begin";
		public const string KEYS_PM_CONVERT_RULE_PROPERTY_LINE_END					= "pm.convert.rule.property.line.end";
		/// <summary>
		/// Unit and value labels for shapes, points and RGB, then the none and solid pattern names
		/// and the none line end.
		/// </summary>
		public const string KEYS_PM_CONVERT_SHAPES									= "pm.convert.shapes";
		public const string KEYS_PM_CONVERT_POINTS									= "pm.convert.points";
		public const string KEYS_PM_CONVERT_RGB										= "pm.convert.rgb";
		public const string KEYS_PM_CONVERT_PATTERN_NONE							= "pm.convert.pattern.none";
		public const string KEYS_PM_CONVERT_PATTERN_SOLID							= "pm.convert.pattern.solid";
		public const string KEYS_PM_CONVERT_LINEEND_NONE							= "pm.convert.lineend.none";
		
		// PreviewControl
		public const string KEYS_PM_NO_PREVIEW_AVAILABLE							= "pm.no.preview.available";

		// Import
		public const string KEYS_PM_IMPORT_RULE_VIOLATION_CAPTION					= "pm.import.rule.violations.caption";
		public const string KEYS_PM_IMPORT_RULE_VIOLATION_INTRO						= "pm.import.rule.violations.intro";

		// International keys (Simulation Output)
		public const string SHEET_NAME_SUMMARY							= @"pm.simulationoutput.summarysheetname.text";
		public const string SHEET_NAME_SIMULATION_PROCESS				= @"pm.simulationoutput.simulationsheetname.text";
		public const string SHEET_NAME_ACTIVITY							= @"pm.simulationoutput.activitysheetname.text";
		public const string SHEET_NAME_ACTIVITY_INSTANCE_TRACE			= @"pm.simulationoutput.activitytracesheetname.text";
		public const string SHEET_NAME_INSTANCE_TRACE					= @"pm.simulationoutput.processinstancetracesheetname.text";
		public const string SHEET_NAME_RESOURCE							= @"pm.simulationoutput.resourcesheetname.text";
		public const string SHEET_NAME_STATISTIC						= @"pm.simulationoutput.statisticssheetname.text";
		/// <summary>
		/// Summary labels for average, total, lowest and highest cost and duration, and traversed
		/// activities.
		/// </summary>
		public const string AVERAGE_COST								= @"pm.simulationoutput.averagecost.text";
		public const string AVERAGE_DURATION							= @"pm.simulationoutput.averageduration.text";
		public const string TOTAL_PROCESS_COST							= @"pm.simulationoutput.totalprocesscost.text";
		public const string TOTAL_PROCESS_DURATION						= @"pm.simulationoutput.totalprocessduration.text";
		public const string LOWEST_COST_PROCESSES						= @"pm.simulationoutput.lowestcostprocesses.text";
		public const string LOWEST_DURATION_PROCESSES					= @"pm.simulationoutput.lowestdurationprocesses.text";
		public const string HIGHEST_COST_PROCESSES						= @"pm.simulationoutput.highestcostprocesses.text";
		public const string HIGHEST_DURATION_PROCESSES					= @"pm.simulationoutput.highestdurationprocesses.text";
		public const string TRAVERSED_ACTIVITIES						= @"pm.simulationoutput.traversedactivities.text";
		/// <summary>
		/// Header labels of the output: name, creation, start and end times, length, CPU time and
		/// started and finished instance counts.
		/// </summary>
		public const string OUTPUT_NAME									= @"pm.simulationoutput.name.text";
		public const string OUTPUT_CREATION_DATE						= @"pm.simulationoutput.creationdatetime.text";
		public const string OUTPUT_START_DATETIME						= @"pm.simulationoutput.startdatetime.text";
		public const string OUTPUT_END_DATETIME							= @"pm.simulationoutput.enddatetime.text";
		public const string OUTPUT_TIME_LENGTH							= @"pm.simulationoutput.timelength.text";
		public const string OUTPUT_ELAPSED_CPU_TIME						= @"pm.simulationoutput.elapsedcputime.text";
		public const string OUTPUT_PI_STARTED							= @"pm.simulationoutput.pistarted.text";
		public const string OUTPUT_PI_FINISHED							= @"pm.simulationoutput.pifinished.text";
		/// <summary>
		/// Progress texts shown while output is collected, written to CSV and placed into the
		/// spreadsheet.
		/// </summary>
		public const string OUTPUT_COLLECTING_DATA						= @"pm.simulationoutput.colectingdata.text";
		public const string OUTPUT_CREATING_CSV_FILES					= @"pm.simulationoutput.creatingcsvfiles.text";
		public const string OUTPUT_CREATING_OUTPUT						= @"pm.simulationoutput.creatingoutput.text";
		public const string OUTPUT_POST_ACTIONS							= @"pm.simulationoutput.postactions.text";
		public const string OUTPUT_FINISHED								= @"pm.simulationoutput.outputfinished.text";
		public const string OUTPUT_STARTING_EXCEL						= @"pm.simulationoutput.startingexcel.text";
		public const string OUTPUT_LOADING_EXCEL_TEMPLATE				= @"pm.simulationoutput.loadingexceltemplate.text";
		public const string OUTPUT_INSERTING_SHEETS						= @"pm.simulationoutput.insertingsheets.text";
		public const string OUTPUT_MODIFYING_DATA_AND_FORMATS			= @"pm.simulationoutput.modifyingdatanadformats.text";
		public const string OUTPUT_IMPORT_DATA_FOR						= @"pm.simulationoutput.importdatafor.text";
		public const string OUTPUT_EXPORT_NO_EXCEL_INSTANCE				= @"pm.simulationoutput.novisioinstance.text";
		public const string OUTPUT_MOVING_CSV							= @"pm.simulationoutput.movingcsv.text";
		/// <summary>
		/// Message for exceeding the maximum data per sheet.
		/// </summary>
		public const string OUTPUT_MAX_SHEET_DATA_EXCEEDED				= @"pm.simulationoutput.maxsheetdataexceeded.text";
		/// <summary>
		/// Prepare texts for each output part, then the skip texts for the two traces.
		/// </summary>
		public const string OUTPUT_PREPARE_SIMULATION					= @"pm.simulationoutput.preparesimulation.text";
		public const string OUTPUT_PREPARE_INSTANCE_TRACE				= @"pm.simulationoutput.preprareinstancetrace.text";
		public const string OUTPUT_PREPARE_ACTIVITY_TRACE				= @"pm.simulationoutput.prepareactivitytrace.text";
		public const string OUTPUT_PREPARE_ACTIVITY						= @"pm.simulationoutput.preprareactivity.text";
		public const string OUTPUT_PREPARE_RESOURCE						= @"pm.simulationoutput.prepareresource.text";
		public const string OUTPUT_PREPARE_STATISTIC					= @"pm.simulationoutput.preparestatistic.text";
		public const string OUTPUT_SKIPPING_INSTANCE_TRACE				= @"pm.simulationoutput.skippinginstancetrace.text";
		public const string OUTPUT_SKIPPING_ACTIVITY_TRACE				= @"pm.simulationoutput.skippingactivitytrace.text";
		public const string OUTPUT_IMPORT_STATISTIC_FOR					= @"pm.simulationoutput.importstatisticfor.text";
		public const string OUTPUT_WRITING_CSV_FOR						= @"pm.simulationoutput.writingcsvfor.text";
		public const string OUTPUT_ERROR_ON_FILLING						= @"pm.simulationoutput.erroronfilling.text";
		/// <summary>
		/// A state label key plus four end states: aborted, finished, terminated and exception.
		/// </summary>
		public const string OUTPUT_STATE								= @"pm.simulationoutput.state";
		public const string OUTPUT_STATE_ABORTED						= @"pm.simulationoutput.state.aborted";
		public const string OUTPUT_STATE_FINISHED						= @"pm.simulationoutput.state.finished";
		public const string OUTPUT_STATE_TERMINATED						= @"pm.simulationoutput.state.terminated";
		public const string OUTPUT_STATE_EXCEPTION						= @"pm.simulationoutput.state.exception";
		/// <summary>
		/// This key starts with pm.simulation. rather than pm.simulationoutput., unlike its
		/// neighbors, so a search by prefix misses it.
		/// </summary>
		public const string OUTPUT_TOTAL								= @"pm.simulation.total.text";
		public const string OUTPUT_RESOURCE_NONE						= @"pm.simulationoutput.resource.none";
		/// <summary>
		/// Column headers of the process instance trace: number, activities, start and end.
		/// </summary>
		public const string OUTPUT_PI_TRACE_NR							= @"pm.simulationoutput.pitrace.nr";
		public const string OUTPUT_PI_TRACE_ACTIVITIES					= @"pm.simulationoutput.pitrace.activities";
		public const string OUTPUT_PI_TRACE_START						= @"pm.simulationoutput.pitrace.start";
		public const string OUTPUT_PI_TRACE_END							= @"pm.simulationoutput.pitrace.end";
		/// <summary>
		/// Column headers for activities: id, name, type, resource, count, finished and unfinished
		/// counts, and processing start and end.
		/// </summary>
		public const string OUTPUT_ACTIVITY_ID							= @"pm.simulationoutput.id";
		public const string OUTPUT_ACTIVITY_NAME						= @"pm.simulationoutput.name";
		public const string OUTPUT_ACTIVITY_TYPE						= @"pm.simulationoutput.type";
		public const string OUTPUT_ACTIVITY_RESOURCE					= @"pm.simulationoutput.resource";
		public const string OUTPUT_ACTIVITY_COUNT						= @"pm.simulationoutput.count";
		public const string OUTPUT_ACTIVITY_FINISHED					= @"pm.simulationoutput.finished";
		public const string OUTPUT_ACTIVITY_NOTFINISHED					= @"pm.simulationoutput.notfinished";
		public const string OUTPUT_ACTIVITY_PROCESSING_START			= @"pm.simulationoutput.processingstart";
		public const string OUTPUT_ACTIVITY_PROCESSING_END				= @"pm.simulationoutput.processingend";
		/// <summary>
		/// Time columns: cycle, total and resource wait time.
		/// </summary>
		public const string OUTPUT_CYCLE_TIME							= @"pm.simulationoutput.cycletime";
		public const string OUTPUT_TOTAL_TIME							= @"pm.simulationoutput.totaltime";
		public const string OUTPUT_RESOURCE_WAIT_TIME					= @"pm.simulationoutput.resourcewaittime";
		/// <summary>
		/// Cost columns: total, resource cost and two more resource cost variants, then mean and
		/// max.
		/// </summary>
		public const string OUTPUT_TOTALCOST							= @"pm.simulationoutput.totalcost";
		public const string OUTPUT_RESOURCECOST							= @"pm.simulationoutput.resourcecost";
		public const string OUTPUT_RESOURCECOST1						= @"pm.simulationoutput.resourcecost1";
		public const string OUTPUT_RESOURCECOST2						= @"pm.simulationoutput.resourcecost2";
		public const string OUTPUT_MEAN									= @"pm.simulationoutput.mean";
		public const string OUTPUT_MAX									= @"pm.simulationoutput.max";
		/// <summary>
		/// Resource columns from id and name through working hours, utilization and cost breakdowns
		/// per hour, per use and per instance.
		/// </summary>
		public const string OUTPUT_RESOURCE_ID							= @"pm.simulationoutput.resource.id";
		public const string OUTPUT_RESOURCE_NAME						= @"pm.simulationoutput.resource.name";
		public const string OUTPUT_RESOURCE_DESC						= @"pm.simulationoutput.resource.desc";
		public const string OUTPUT_RESOURCE_ISHUMAN						= @"pm.simulationoutput.resource.ishuman";
		public const string OUTPUT_RESOURCE_NUMBEROFRESOURCES			= @"pm.simulationoutput.resource.resourcenumbers";
		public const string OUTPUT_RESOURCE_NUMBEROFACTIVITIES			= @"pm.simulationoutput.resource.activitynumbers";
		public const string OUTPUT_RESOURCE_WORKINGHOURS_WEEK			= @"pm.simulationoutput.resource.workinghours.week";
		public const string OUTPUT_RESOURCE_WORKINGDURATION_THEORETIC	= @"pm.simulationoutput.resource.workingduration.theoretic";
		public const string OUTPUT_RESOURCE_WORKINGDURATION_ACTUAL		= @"pm.simulationoutput.resource.workingduration.actual";
		public const string OUTPUT_RESOURCE_UTILRATIO					= @"pm.simulationoutput.resource.utilratio";
		public const string OUTPUT_RESOURCE_COSTPERHOUR					= @"pm.simulationoutput.resource.costperhour";
		public const string OUTPUT_RESOURCE_COSTPERUSE					= @"pm.simulationoutput.resource.costperuse";
		public const string OUTPUT_RESOURCE_TOTALCOST					= @"pm.simulationoutput.resource.totalcost";
		public const string OUTPUT_RESOURCE_TIMEBASEDCOST				= @"pm.simulationoutput.resource.timebasedcost";
		public const string OUTPUT_RESOURCE_USEBASEDCOST				= @"pm.simulationoutput.resource.usebasedcost";
		public const string OUTPUT_RESOURCE_TIMEBASEDCOST_PERINSTANCE	= @"pm.simulationoutput.resource.timebasedcost.perinstance";
		public const string OUTPUT_RESOURCE_TOTAL_WAGE_PERINSTANCE		= @"pm.simulationoutput.resource.totalwage.perinstance";

		/// <summary>
		/// The two values differ, so a cell holding one of them tells a handler which way a menu
		/// was opened; they are plain cell texts, not resource keys.
		/// </summary>
		public const string CALLED_FROM_MAIN_MENU              = "CalledFromMainMenu"; // This custom shape cell holds information whether the windows user menu from the main menu or in the drawing page.
		public const string CALLED_FROM_SHAPE                  = "CalledFromShape"; // This custom shape cell holds information whether the windows user menu from the main menu or in the drawing page.
        
		// TitleBlock
		public const string SIMPLETITLEBLOCK_TITLE = "Title";
		public const string SIMPLETITLEBLOCK_SHEETNAME = "SheetName";
		public const string SIMPLETITLEBLOCK_SHORTDESC = "ShortDescription";
		public const string SIMPLETITLEBLOCK_AUTHOR_LABEL = "AuthorLabel";
		public const string SIMPLETITLEBLOCK_AUTHOR = "Author";
		public const string SIMPLETITLEBLOCK_VERSION_LABEL = "VersionLabel";
		public const string SIMPLETITLEBLOCK_VERSION = "Version";
		public const string SIMPLETITLEBLOCK_STATUS_LABEL = "StatusLabel";
		public const string SIMPLETITLEBLOCK_STATUS = "Status";
		public const string SIMPLETITLEBLOCK_FILENAME = "Filename";
		public const string SIMPLETITLEBLOCK_CREATED_LABEL = "CreatedLabel";
		public const string SIMPLETITLEBLOCK_CREATED = "Created";
		public const string SIMPLETITLEBLOCK_MODIFIED_LABEL = "ModifiedLabel";
		public const string SIMPLETITLEBLOCK_MODIFIED = "Modified";
		public const string SIMPLETITLEBLOCK_REVISION_LABEL = "RevisionLabel";
		public const string SIMPLETITLEBLOCK_REVISION = "Revision";
		/// <summary>
		/// Name of the logo field, alongside the text fields.
		/// </summary>
		public const string SIMPLETITLEBLOCK_LOGO = "Logo";
        /// <summary>
        /// Fallback text for a missing status or description. Both are the literal Unknown and,
        /// unlike the KEYS_ values, are not looked up, so they read the same in every language.
        /// </summary>
        public const string SIMPLETITLEBLOCK_STATUS_NOT_FOUND = "Unknown";
        public const string SIMPLETITLEBLOCK_DESCRIPTION_NOT_FOUND = "Unknown";

		// Progress Messages 
		public const string KEYS_PMR_EXPORT = "pmr.export";
		public const string KEYS_PMR_EXPORTING = "pmr.exporting";
		public const string KEYS_PMR_EXPORT_PREPARE = "pmr.export.prepare";
		public const string KEYS_PMR_EXPORT_UPDATE_STATUS = "pmr.export.update.status";
		public const string EVENT_DBL_CLICK = "EventDblClick"; // Use to call the OnDblClick method from the JScript function
		/// <summary>
		/// Holds a whole call expression with its parentheses, so it can be placed into a script as
		/// is; the bare name alone would not call the function.
		/// </summary>
		public const string OPEN_TEXT_WIN = "OPENTEXTWIN()"; // JScript function
		
		// ProcessDoc
		public const string PROCESSDOC_BOOKMARK_PREFIX               = "pm20_";
		public const string PROCESSDOC_BOOKMARK_DIAGRAM_PREFIX = "pm20_diagram_";
		/// <summary>
		/// Pattern tags open with %%PATTERN and close with %%. The separators after this pair split
		/// a tag's contents: ';' between parameters, '=' between a name and its value, ',' between
		/// several values, and a double quote around text. For example, sort joined to [asc] by '='
		/// gives sort=[asc].
		/// </summary>
		public const string PROCESSDOC_DOCPATTERN_PREFIX             = "%%PATTERN";
		public const string PROCESSDOC_DOCPATTERN_SUFFIX             = "%%";
		public const string PROCESSDOC_PARAM_SEPARATOR               = ";";
		public const string PROCESSDOC_PARAM_ASSIGN                  = "=";
		public const string PROCESSDOC_PARAMVALUE_SEPARATOR          = ",";
		public const string PROCESSDOC_PARAM_STRING_DELIMITER		 = "\"";
		/// <summary>
		/// Parameter names are lowercase text that template authors write into documents, so
		/// renaming one here makes templates that use the old name stop matching it.
		/// </summary>
		public const string PROCESSDOC_PARAM_NAME                    = "name";
		public const string PROCESSDOC_PARAM_SORT                    = "sort";
		/// <summary>
		/// Sort directions include their brackets, so the whole token, [asc] or [desc], is the
		/// value to compare.
		/// </summary>
		public const string PROCESSDOC_PARAM_SORT_ASC                = "[asc]";
		public const string PROCESSDOC_PARAM_SORT_DESC               = "[desc]";
		public const string PROCESSDOC_PARAM_OUTLINELEVEL            = "outlinelevel";
		public const string PROCESSDOC_PARAM_ELEMENTFILTER           = "elementfilter";
		public const string PROCESSDOC_PARAM_ONLYNUMBERED            = "onlynumbered";
		public const string PROCESSDOC_PARAM_ONLYVISIBLE			 = "onlyvisible";
		public const string PROCESSDOC_PARAM_RECURSIVE               = "recursive";
		public const string PROCESSDOC_PARAM_TYPE                    = "type";
		public const string PROCESSDOC_PARAM_HIERARCHICAL            = "hierarchical";
		public const string PROCESSDOC_PARAM_MESSAGES                = "messages";
		public const string PROCESSDOC_PARAM_SHEETS                  = "sheets";
		public const string PROCESSDOC_PARAM_IGNORETITLEBLOCK        = "ignoretitleblock";
		public const string PROCESSDOC_PARAM_SHOWBORDER = "showborder";
		public const string PROCESSDOC_PARAM_DESCRIPTION			= "description";
		public const string PROCESSDOC_PARAM_HYPERLINKS			  = "hyperlinks";
		public const string PROCESSDOC_PARAM_IGNORETEXT			  = "ignoretext";
		public const string PROCESSDOC_PARAM_IGNOREOUTERTEXT		= "ignoreoutertext";
		public const string PROCESSDOC_PARAM_EXPAND					= "expand";
		public const string PROCESSDOC_PARAM_TABLEAUTOFIT			= "tableautofit";
		public const string PROCESSDOC_PARAM_TABLEAUTOFITCONTENT	= "tableautofitcontent";
		public const string PROCESSDOC_PARAM_DEFAULT					= "default";
		public const string PROCESSDOC_PARAM_IGNORENUMBER			= "ignorenumber";
		/// <summary>
		/// Attribute tags use %% on both sides, the same text that closes a pattern tag; the word
		/// PATTERN right after the opening %% is what marks a pattern tag.
		/// </summary>
		public const string PROCESSDOC_ATTRIBUTE_PREFIX				= "%%";
		public const string PROCESSDOC_ATTRIBUTE_SUFFIX				= "%%";
		/// <summary>
		/// The dot splits the two name parts inside an attribute tag.
		/// </summary>
		public const string PROCESSDOC_ATTRIBUTE_SEPARATOR			= ".";
		/// <summary>
		/// Default doclets in a simple and an extended form, both RTF files in the process
		/// documentation folder.
		/// </summary>
		public const string PROCESSDOC_DEFAULT_DOCLET_SIMPLE		= @"Templates\Process Documentation\simple_default.rtf";
		public const string PROCESSDOC_DEFAULT_DOCLET_EXTENDED		= @"Templates\Process Documentation\extended_default.rtf";
		/// <summary>
		/// PROCESSDOC_DEFAULT_DOT_DIR has no trailing backslash, unlike the *_PATHNAME values, so a
		/// file name cannot simply be appended to it; a separator must be inserted, which
		/// Path.Combine does.
		/// </summary>
		public const string PROCESSDOC_DEFAULT_DOT					= @"Templates\Process Documentation\default.dot";
		public const string PROCESSDOC_DEFAULT_DOT_DIR              = @"Templates\Process Documentation";
		/// <summary>
		/// Carries the leading dot, the same form as PM_TEMPLATE_EXTENSION, and matches both .pdx
		/// files named near the top.
		/// </summary>
		public const string PROCESSDOC_PDX_EXTENSION                 = ".pdx";
		/// <summary>
		/// A bare folder name, the same word as the Doclets folder in the risk/control doclet
		/// paths.
		/// </summary>
		public const string PROCESSDOC_DOCLETS_DIR_NAME             = "Doclets";
		
		/// <summary>
		/// Key of the message written when the logger starts.
		/// </summary>
		public const string LOGGER_INITIALIZE_MESSAGE           = "pm.logger.initmessage";

		/// <summary>
		/// Key of the out-of-memory text of the shape updater.
		/// </summary>
		public const string SHAPEUPDATER_OUT_OF_MEMORY = "pm.shapeupdater.outofmemory.text";
		
		// Error handling
		public const string REFERENCED_RTF_REFERENCE_ERROR = "pm.referenced.rtf.reference.error.text";
		public const string REFERENCED_RTF_ERROR_CAPTION = "pm.referenced.rtf.error.caption.text";

		// Diagram Conversion
		public const string KEYS_PM_DIAGRAMCONVERSION_LOAD_ERROR_TITLE                          = "pm.diagramconversion.load.error.title";
		public const string KEYS_PM_DIAGRAMCONVERSION_LOAD_ERROR_NOTFOUND                       = "pm.diagramconversion.load.error.notfound";
		public const string KEYS_PM_DIAGRAMCONVERSION_LOAD_ERROR_UNKNOWN                        = "pm.diagramconversion.load.error.unknown";
		public const string KEYS_PM_DIAGRAMCONVERSION_LOAD_ERROR_VERSION_OLDER                  = "pm.diagramconversion.load.error.version.older";
		public const string KEYS_PM_DIAGRAMCONVERSION_LOAD_ERROR_VERSION_NEWER                  = "pm.diagramconversion.load.error.version.newer";

        // Risk and Control
        public const string KEYS_PM_RISKCONTROL_RISK_ID                             = "pm.riskcontrol.risk.id";
        public const string KEYS_PM_RISKCONTROL_CONTROL_ID                          = "pm.riskcontrol.control.id";
        public const string KEYS_PM_RISKCONTROL_RISK                                = "pm.riskcontrol.risk";
        public const string KEYS_PM_RISKCONTROL_CONTROL                             = "pm.riskcontrol.control";
        public const string KEYS_PM_RISKCONTROL_RISKS                               = "pm.riskcontrol.risks";
        public const string KEYS_PM_RISKCONTROL_CONTROLS                            = "pm.riskcontrol.controls";
        public const string KEYS_PM_RISKCONTROL_ERROR_TITLE                         = "pm.riskcontrol.error.title";
        /// <summary>
        /// Errors for dropping a risk or control and for missing permission, sharing one title key.
        /// </summary>
        public const string KEYS_PM_RISKCONTROL_ERROR_DROP_RISK                     = "pm.riskcontrol.error.drop.risk";
        public const string KEYS_PM_RISKCONTROL_ERROR_DROP_CONTROL                  = "pm.riskcontrol.error.drop.control";
        public const string KEYS_PM_RISKCONTROL_ERROR_NOPERMISSION                  = "pm.riskcontrol.error.nopermission";
        /// <summary>
        /// Import texts for the backup step and the caption.
        /// </summary>
        public const string KEYS_PM_RISKCONTROL_IMPORT_BACKUP                       = "pm.riskcontrol.import.backup";
        public const string KEYS_PM_RISKCONTROL_IMPORT_CAPTION                      = "pm.riskcontrol.import.caption";

		// Themes
		public const string KEYS_PM_THEMES_COLOR_NONE                               = "pm.themes.color.none";
		public const string KEYS_PM_THEMES_COLOR_ORANGE                             = "pm.themes.color.orange";
		public const string KEYS_PM_THEMES_COLOR_BLACKWHITE                         = "pm.themes.color.blackwhite";
		public const string KEYS_PM_THEMES_COLOR_GREEN                              = "pm.themes.color.green";
		public const string KEYS_PM_THEMES_COLOR_BLUE                               = "pm.themes.color.blue";
		public const string KEYS_PM_THEMES_EFFECT_NONE                              = "pm.themes.effect.none";
		public const string KEYS_PM_THEMES_EFFECT_FACELIFT                          = "pm.themes.effect.facelift";
        
        // NumberingStyles
        public const string KEYS_PM_NUMBERING_STYLE_PM4                            = "pm.numbering.style.pm4";
        public const string KEYS_PM_NUMBERING_STYLE_NOTES                          = "pm.numbering.style.notes";
        public const string KEYS_PM_NUMBERING_STYLE_BRACKETS                       = "pm.numbering.style.brackets";
        public const string KEYS_PM_NUMBERING_STYLE_ALTERNATE                      = "pm.numbering.style.alternate";

    // MENU
    public const int SHAPEMENU_START_ID                                     = 0;
    public const int SHAPEMENU_EXPORT                                       = 1;

    public const int SHAPEMENU_VALIDATION                                   = 2;
    public const int SHAPEMENU_HELP                                         = 3;
    public const int SHAPEMENU_EXPLORER_ATTRIBUTES                          = 4;
    
    public const int SHAPEMENU_ORIENTATION_VERTICAL                         = 5;
    public const int SHAPEMENU_ORIENTATION_HORIZONTAL                       = 6;
    
    /// <summary>
    /// The value 7 is not assigned in the shape menu; numbering resumes at 8.
    /// </summary>
    public const int SHAPEMENU_PROPAGATE_ATTRIBUTES                         = 8;
    public const int SHAPEMENU_EXPAND                                       = 9;

    public const int SHAPEMENU_DOUBLECLICK                                  = 10;
    public const int SHAPEMENU_EXPANDTONEWSHEET                             = 11;

    public const int SHAPEMENU_ATTACH_SHEET                                 = 12;
    public const int SHAPEMENU_DETACH_SHEET                                 = 13;

    public const int SHAPEMENU_GOTO_PARTNER                                 = 14;
    public const int SHAPEMENU_ATTACH_PARTNER                               = 15;
    public const int SHAPEMENU_DETACH_PARTNER                               = 16;
    public const int SHAPEMENU_IS_IDENTICAL_WITH                            = 17;
    public const int SHAPEMENU_REFER_SUBPROCESS                             = 18;
    public const int SHAPEMENU_UNREFER_SUBPROCESS                           = 19;
    public const int SHAPEMENU_REFER_TASK                                   = 20;
    public const int SHAPEMENU_UNREFER_TASK                                 = 21;

    public const int SHAPEMENU_GOTO_SUPERTWIN                               = 22;

    public const int SHAPEMENU_BPEL                                         = 23;

    public const int SHAPEMENU_ATTACH_ACTIVITY_TO_COMPENSATE                = 24;
    public const int SHAPEMENU_DETACH_ACTIVITY_TO_COMPENSATE                = 25;

    public const int SHAPEMENU_NUMBERING                                    = 26;
    public const int SHAPEMENU_PROCESSDOC                                   = 27;
    public const int SHAPEMENU_REPORTING                                    = 28;

    public const int SHAPEMENU_DETACH_IDENTITY                              = 29;

    public const int SHAPEMENU_GATEWAY_CONDITIONS                           = 30;

    public const int SHAPEMENU_GOTO_REFERED_TASK                            = 31;
    public const int SHAPEMENU_GOTO_REFERED_SUBPROCESS                      = 32;

    public const int SHAPEMENU_TITLEBLOCK                                   = 33;

    public const int SHAPEMENU_HYPERLINKS                                   = 34;

    public const int SHAPEMENU_FLIPDIRECTION                                = 35;

    public const int SHAPEMENU_XPDL                                         = 36;
    public const int SHAPEMENU_XLANGS                                       = 37;

    public const int SHAPEMENU_SHOW_REFERENCING_ELEMENTS                    = 38;

    public const int SHAPEMENU_ADD_BREAKPOINT                               = 39;
    public const int SHAPEMENU_REMOVE_BREAKPOINT                            = 40;

    public const int SHAPEMENU_SIMULATION_PROBABILITY                       = 41;

	public const int SHAPEMENU_PLANNING										= 42;

	public const int SHAPEMENU_EXPAND_REFERED_SUBPROCESS					= 43;

	public const int SHAPEMENU_ICON											= 44;

    public const int SHAPEMENU_RESOURCE                                     = 45;
    public const int SHAPEMENU_SIMULATION                                   = 46;

	public const int SHAPEMENU_RISK_EDIT									= 47;
	public const int SHAPEMENU_CONTROL_EDIT									= 48;

    /// <summary>
    /// Convert targets take the block 500 to 507, apart from the low ids, and the two catch/throw
    /// ids follow at 508 and 509.
    /// </summary>
    public const int SHAPEMENU_CONVERT_TO_TASK                              = 500;
    public const int SHAPEMENU_CONVERT_TO_EXPANDED_SUBPROCESS               = 501;
    public const int SHAPEMENU_CONVERT_TO_COLLAPSED_SUBPROCESS              = 502;
    public const int SHAPEMENU_CONVERT_TO_LANE                              = 503;
    public const int SHAPEMENU_CONVERT_TO_POOL                              = 504;
    public const int SHAPEMENU_CONVERT_TO_START                             = 505;
    public const int SHAPEMENU_CONVERT_TO_INTERMEDIATE                      = 506;
    public const int SHAPEMENU_CONVERT_TO_END                               = 507;

    public const int SHAPEMENU_INTERMEDIATEEVENT_CATCHTHROWTYPE_CATCHING    = 508;
    public const int SHAPEMENU_INTERMEDIATEEVENT_CATCHTHROWTYPE_THROWING    = 509;

    // Ranges are used
    public const int SHAPEMENU_EVENT_TRIGGER_OR_RESULT_START_ID             = 600;
    public const int SHAPEMENU_EVENT_TRIGGER_OR_RESULT_END_ID               = 609;

    public const int SHAPEMENU_GATEWAY_TYPE_START_ID                        = 610;
    public const int SHAPEMENU_GATEWAY_TYPE_END_ID                          = 619;

    public const int SHAPEMENU_ASSOCIATION_DIRECTION_START_ID               = 620;
    public const int SHAPEMENU_ASSOCIATION_DIRECTION_END_ID                 = 629;

    public const int SHAPEMENU_TASK_TASKTYPE_START_ID                       = 630;
    public const int SHAPEMENU_TASK_TASKTYPE_END_ID                         = 639;

    public const int SHAPEMENU_PREDEFINED_LABELS_START_ID                   = 640;
    public const int SHAPEMENU_PREDEFINED_LABELS_END_ID                     = 669;

    /// <summary>
    /// Loop types begin at 670, directly after the label range ends at 669, so the two never
    /// overlap.
    /// </summary>
    public const int SHAPEMENU_ACTIVITY_LOOPTYPE_NONE                       = 670;
    public const int SHAPEMENU_ACTIVITY_LOOPTYPE_STANDARD                   = 671;
    public const int SHAPEMENU_ACTIVITY_LOOPTYPE_PARALLEL                   = 672;

    public const int SHAPEMENU_SUBPROCESS_ISATRANSACTION                    = 673;
    public const int SHAPEMENU_SUBPROCESS_ADHOC                             = 674;

    /// <summary>
    /// The id order here is none, default, expression, while the SEQUENCEFLOWMARKER codes are none
    /// 0, expression 1, default 2. Subtracting 675 does not give the code: 676 minus 675 is 1,
    /// which is EXPRESSION, not DEFAULT.
    /// </summary>
    public const int SHAPEMENU_SEQUENCEFLOW_CONDITIONTYPE_NONE              = 675;
    public const int SHAPEMENU_SEQUENCEFLOW_CONDITIONTYPE_DEFAULT           = 676;
    public const int SHAPEMENU_SEQUENCEFLOW_CONDITIONTYPE_EXPRESSION        = 677;

    /// <summary>
    /// Data object state and documentation close the shape block at 679, far below its end at 999.
    /// </summary>
    public const int SHAPEMENU_DATAOBJECT_STATE                             = 678;
    public const int SHAPEMENU_DOCUMENTATION                                = 679;

    /// <summary>
    /// The menu blocks are disjoint: shape 0 to 999, page 1000 to 1999, process 2000 to 2999,
    /// repository 3000 to 3999 and BPMN 4000 to 4999. An id can therefore be classified by which
    /// START/END pair brackets it.
    /// </summary>
    public const int SHAPEMENU_END_ID                                       = 999;
    public const int PAGEMENU_START_ID                                       = 1000;
    /// <summary>
    /// Page commands start at 1001; 1002 and 1003 are not assigned here.
    /// </summary>
    public const int PAGEMENU_NEWSHEET                                       = 1001;

    public const int PAGEMENU_EXPORT                                     = 1004;

    public const int PAGEMENU_UPDATE_ATTRIBUTES                             = 1005;
    public const int PAGEMENU_PROPAGATE_ATTRIBUTES                       = 1006;

    public const int PAGEMENU_VALIDATION                                 = 1007;
    public const int PAGEMENU_GOTO                                       = 1008;
    public const int PAGEMENU_HELP                                       = 1009;
    public const int PAGEMENU_COLLAPSE                                   = 1010;

    public const int PAGEMENU_NUMBERING                                     = 1011;
    public const int PAGEMENU_PROCESSDOC                                    = 1012;
    public const int PAGEMENU_REPORTING                                     = 1013;

    public const int PAGEMENU_TITLEBLOCK                                    = 1014;

	public const int PAGEMENU_PLANNING									    = 1015;

    public const int PAGEMENU_RESOURCE                                      = 1016;

    /// <summary>
    /// Process-level page commands form a sub-group from 1200, still below PAGEMENU_END_ID.
    /// </summary>
    public const int PAGEMENU_PROCESS_ATTRIBUTES                            = 1200;
    public const int PAGEMENU_PROCESS_VALIDATION                            = 1201;
    
    public const int PAGEMENU_PROCESS_SHOW_REFERENCING_ELEMENTS                = 1202;
    public const int PAGEMENU_END_ID                                            = 1999;
    /// <summary>
    /// Process menu ids start at 2000; 2014 and 2016 are not assigned among them.
    /// </summary>
    public const int PROCESSMENU_START_ID                                    = 2000;

    public const int PROCESSMENU_NEWSHEET                                    = 2001;
    public const int PROCESSMENU_ABOUT                                         = 2002;
    public const int PROCESSMENU_IMPORT                                         = 2003;
    public const int PROCESSMENU_EXPORT                                         = 2004;
    public const int PROCESSMENU_EXPLORER_ATTRIBUTES                              = 2005;
    public const int PROCESSMENU_EXPLORER_PROCESS                                     = 2006;
    public const int PROCESSMENU_TODO_LIST                                     = 2007;
    public const int PROCESSMENU_VALIDATION                                 = 2008;
    public const int PROCESSMENU_FORWARD                               = 2009;
    public const int PROCESSMENU_BACK                               = 2010;
    public const int PROCESSMENU_PREFERENCES = 2011;
    public const int PROCESSMENU_LICENSE                          = 2012;
    public const int PROCESSMENU_HELP                                       = 2013;

    public const int PROCESSMENU_PROPAGATE_ATTRIBUTES                       = 2015;

		public const int PROCESSMENU_BPEL											= 2017;

    public const int PROCESSMENU_NUMBERING                                  = 2018;
    public const int PROCESSMENU_SHOWHIDE_NUMBERS                           = 2019;
	public const int PROCESSMENU_PROCESSDOC                                 = 2020;
	public const int PROCESSMENU_REPORTING                                  = 2021;
	public const int PROCESSMENU_ELEMENT_FINDER                             = 2022;

	public const int PROCESSMENU_TITLEBLOCK                                 = 2023;

	public const int PROCESSMENU_HYPERLINKS                                 = 2024;

	public const int PROCESSMENU_XPDL                                       = 2025;

	public const int PROCESSMENU_XLANGS                                     = 2026;

	public const int PROCESSMENU_SIMULATION                                 = 2027;

	public const int PROCESSMENU_DIAGRAMCONVERSION                          = 2028;

	public const int PROCESSMENU_PLANNING									= 2029;

	public const int PROCESSMENU_LOG									    = 2030;

	public const int PROCESSMENU_CREATE_UNIQUECOPY							= 2031;

    public const int PROCESSMENU_RESOURCES                                  = 2032;

    /// <summary>
    /// A test command id within the process block, between resources and layout.
    /// </summary>
    public const int PROCESSMENU_TEST = 2033;

	public const int PROCESSMENU_LAYOUT = 2034;

	public const int PROCESSMENU_SHOWHIDE_VIOLATIONICONS                    = 2035;

	public const int PROCESSMENU_SIMULATIONSETTINGS						 = 2036;

	public const int PROCESSMENU_ATTRIBUTES			= 2037;
	
	public const int PROCESSMENU_TRANSACTION_PROGRESS			= 2038;

	// Menu Popup
	public const int PROCESSMENU_VIEW						    = 2050;
	public const int PROCESSMENU_DIAGRAM			 = 2051;
	public const int PROCESSMENU_IMPLEMENTATION        = 2052;
	
	public const int PROCESSMENU_GO				    = 2053;
	public const int PROCESSMENU_INFO						    = 2054;
  // TOOLBAR MENU
    public const int TOOLBARMENU_NEWSHEET                                       = 2100;
    public const int TOOLBARMENU_EXPLORER_ATTRIBUTES                            = 2101;
	public const int TOOLBARMENU_ELEMENT_FINDER                                 = 2102;
    public const int TOOLBARMENU_EXPLORER_PROCESS                               = 2103;
    public const int TOOLBARMENU_TODO_LIST                                      = 2104;
    public const int TOOLBARMENU_VALIDATION                                     = 2106;
    public const int TOOLBARMENU_BACK                                           = 2107;
    public const int TOOLBARMENU_FORWARD                                     = 2108;
    public const int TOOLBARMENU_HELP                                        = 2109;
    public const int TOOLBARMENU_MOVECONTAINERWITHCHILDS                        = 2110;
	public const int TOOLBARMENU_SIMULATION                                     = 2111;
	public const int TOOLBARMENU_TRANSACTION_PROGRESS                      = 2112;


    public const int PROCESSMENU_END_ID                                         = 2999;
    /// <summary>
    /// Repository ids start at 3000; the file sub-group begins at 3100 and delete sits at 3201.
    /// </summary>
    public const int REPOSITORYMENU_START_ID                                    = 3000;

    public const int REPOSITORYMENU_OPTIONS                                     = 3001;
    public const int REPOSITORYMENU_EXPLORER                                    = 3003;
    public const int REPOSITORYMENU_NEW_EXPLORER                                = 3004;
    public const int REPOSITORYMENU_HELP                                        = 3005;

    public const int REPOSITORYMENU_FILE                                        = 3100;
    public const int REPOSITORYMENU_OPEN                                        = 3101;
    public const int REPOSITORYMENU_SAVE                                        = 3102;
    public const int REPOSITORYMENU_INFO                                        = 3103;
    public const int REPOSITORYMENU_REFERENCES                                  = 3104;
    public const int REPOSITORYMENU_REVERT                                      = 3105;

    public const int REPOSITORYMENU_DELETE                                      = 3201;

    // REPOSITORY TOOLBAR MENU
    public const int REPOSITORYTOOLBAR_EXPLORER                                 = 3210;
    public const int REPOSITORYTOOLBAR_OPEN                                     = 3211;
    public const int REPOSITORYTOOLBAR_SAVE                                     = 3212;
	public const int REPOSITORYTOOLBAR_TRANSACTION_PROGRESS						= 3213;

	// SOX MENU
	public const int SOXMENU_IMPORT											    = 3501;
	public const int SOXMENU_IMPORT_RISK										= 3502;
	public const int SOXMENU_IMPORT_CONTROL										= 3503;
	public const int SOXMENU_EXPORT											    = 3511;
	public const int SOXMENU_EXPORT_RISK										= 3512;
	public const int SOXMENU_EXPORT_CONTROL										= 3513;

    public const int REPOSITORYMENU_END_ID                                      = 3999;
    /// <summary>
    /// The BPMN block holds two commands, 4001 and 4002.
    /// </summary>
    public const int BPMNMENU_START_ID                                          = 4000;

    public const int BPMNMENU_CONVERT                                           = 4001;
    public const int BPMNMENU_IMPORT                                            = 4002;

    public const int BPMNMENU_END_ID                                            = 4999;
    /// <summary>
    /// 99999 lies outside every START/END pair, so no range test claims it.
    /// </summary>
    public const int BPMN_MENU_CUSTOM                                           = 99999;

    // Idhelp system
    // Note that not all pages have to exist. idhelp are useful for avoiding links linking to a non-existing page.
    public const int IDH_00100 = 100; // Module 1: Processes.htm
    public const int IDH_11500 = 11500; // Page menu
    public const int IDH_13000 = 13000; // Repository Menu
    public const int IDH_20200 = 20200; // Shape Menu
    public const int IDH_20300 = 20200; // Implementation
    public const int IDH_20400 = 20400; // Process Attributes (PAge menu)
    public const int IDH_20500 = 20500; // Element Attributes (shape menu)
    public const int IDH_20600 = 20600; // Process Validation (page menu)
    public const int IDH_20610 = 20610; // Shape Validation (shape menu)
    public const int IDH_20700 = 20700; // Process documentation
    public const int IDH_20800 = 20800; // ToDo List
    public const int IDH_20900 = 20900; // Process Explorer
    public const int IDH_21000 = 21000; // Reporting
    public const int IDH_21100 = 21100; // Import
    public const int IDH_21200 = 21200; // Export
    /// <summary>
    /// A block of numbered ids from 21300 to 21313, mostly under the same label.
    /// </summary>
    public const int IDH_21300 = 21300; // Task Types OR Import
    public const int IDH_21301 = 21301; // Task Types: Service
    public const int IDH_21302 = 21302; // Task Types: Service
    public const int IDH_21303 = 21303; // Task Types: Service
    public const int IDH_21304 = 21304; // Task Types: Service
    public const int IDH_21305 = 21305; // Task Types OR Import
    public const int IDH_21306 = 21306; // Task Types: Service
    public const int IDH_21307 = 21307; // Task Types: Service
    public const int IDH_21308 = 21308; // Task Types: Service
    public const int IDH_21309 = 21309; // Task Types: Service
    public const int IDH_21310 = 21310; // Task Types: Service
    public const int IDH_21311 = 21311; // Task Types: Service
    public const int IDH_21312 = 21312; // Task Types: Service
    public const int IDH_21313 = 21313; // Task Types: Service
    public const int IDH_21400 = 21400; // Event Type OR Reporting
    public const int IDH_21500 = 21500; // Generalization
    public const int IDH_21600 = 21600; // Attribute Explorer OR Propagate Attributes
    public const int IDH_21700 = 21700; // Gateway
    public const int IDH_21800 = 21800; // BPMN: In- and Outgoing Connectors
    public const int IDH_22000 = 22000; // Datastore
    public const int IDH_22100 = 22100; // Logical and physical shapes, cloning shapes, stencils
    public const int IDH_22200 = 22200; // Spell checking
    public const int IDH_22300 = 22300; // Resource Attributes
    public const int IDH_22350 = 22350; // Resources
    public const int IDH_22400 = 22400; // Segmentation Algorithm
    public const int IDH_22500 = 22500; // Cloning shapes
    public const int IDH_22600 = 22600; // Window Manager and Shape Menu
    public const int IDH_22700 = 22700; // Global identities
    public const int IDH_22800 = 22800; // Auto-Hide
    public const int IDH_23000 = 23000; // Organize Logical and Physical Sheets
    public const int IDH_23100 = 23100; // Working with multiple sheets
    public const int IDH_23200 = 23200; // Automatic Resizing and Repositioning of Attributes
    public const int IDH_23300 = 23300; // Validation
    public const int IDH_23400 = 23400; // Validation messages and Violation icons
    public const int IDH_23500 = 23500; // Correctness of BPMN Diagrams
    public const int IDH_23600 = 23600; // Mapping in the Context of Back Syncronization
    public const int IDH_23700 = 23700; // Validation Settings and Rules
    public const int IDH_23800 = 23800; // Generic ProcessDoc Framework
    public const int IDH_23900 = 23900; // Tags
    public const int IDH_24000 = 24000; // Repeating group tags
    public const int IDH_24100 = 24100; // Element enumeration tags
    public const int IDH_24200 = 24200; // Diagram tags
    public const int IDH_24300 = 24300; // Conditional writing of paragraphs
    public const int IDH_24400 = 24400; // Writing hyperlinks
    public const int IDH_24500 = 24500; // Table drawing
    public const int IDH_24700 = 24700; // Markup tags
    public const int IDH_24800 = 24800; // Shting
    public const int IDH_24900 = 24900; // Tag flags
    public const int IDH_25000 = 25000; // Custom templates
    public const int IDH_25100 = 25100; // Writing Left/right hyperlinks
    public const int IDH_25150 = 25150; // Setup of custom ProcessDoc templates
    public const int IDH_25200 = 25200; // Generating ProcessDoc
    public const int IDH_25300 = 25300; // Scenario 2 generation
    public const int IDH_25400 = 25400; // Report Specification Framework
    public const int IDH_25500 = 25500; // Column markup tags
    public const int IDH_25600 = 25600; // Sorting
    public const int IDH_25700 = 25700; // Filling reports
    public const int IDH_25800 = 25800; // Documents OR Report formats
    public const int IDH_25810 = 25810; // Audit Report
    public const int IDH_25900 = 25900; // Browsing Internet Explorer
    public const int IDH_25910 = 25910; // Browsing Internet Explorer
    public const int IDH_25920 = 25920; // Browsing Internet Explorer
    public const int IDH_26000 = 26000; // Planning Assistant
    public const int IDH_26100 = 26100; // Definitions
    public const int IDH_26200 = 26200; // Resource profile
    public const int IDH_26300 = 26300; // Workload profile
    public const int IDH_26350 = 26350; // Workload profile
    public const int IDH_26400 = 26400; // Planning Scenario
    public const int IDH_26410 = 26410; // Planning Scenario
    public const int IDH_26500 = 26500; // Optimization
    public const int IDH_26600 = 26600; // Optimization Strategy
    public const int IDH_26700 = 26700; // Routing rules
    public const int IDH_26800 = 26800; // Optimization Simulation
    public const int IDH_26900 = 26900; // Analysis Diagrams
    public const int IDH_26901 = 26901; // Analysis Diagrams
    public const int IDH_26902 = 26902; // Analysis Diagrams
    public const int IDH_26903 = 26903; // Analysis Diagrams
    public const int IDH_26904 = 26904; // Analysis Diagrams
    public const int IDH_26905 = 26905; // Analysis Diagrams
    public const int IDH_27000 = 27000; // Resource workload over time
    public const int IDH_27100 = 27100; // Resource availability
    public const int IDH_27200 = 27200; // Process attribute over time
    public const int IDH_27300 = 27300; // Activity attribute over time
    public const int IDH_27400 = 27400; // File Formats
    public const int IDH_27450 = 27450; // File Formats
    public const int IDH_27500 = 27500; // Deliverables
    public const int IDH_27550 = 27550; // Deliverables
    public const int IDH_30000 = 30000; // Module 3: Simulation
    public const int IDH_30100 = 30100; // Termination of a Process Instance
    public const int IDH_30200 = 30200; // Behaviour of the Start Event
    public const int IDH_30300 = 30300; // Behaviour of the End Event
    public const int IDH_30400 = 30400; // Behaviour of Intermediate Events
    public const int IDH_30500 = 30500; // Behaviour of Sub-Processes
    public const int IDH_30600 = 30600; // Behaviour of Tasks
    public const int IDH_30700 = 30700; // Behaviour of Gateways
    public const int IDH_30800 = 30800; // Process Instance: Data, Lifecycle, Runtime Status and Trace
    public const int IDH_30900 = 30900; // Lifecycle State and Progress Status of Activities
    public const int IDH_31000 = 31000; // Transaction in Simulation
    public const int IDH_31100 = 31100;
    public const int IDH_31200 = 31200;
    public const int IDH_31300 = 31300;
    public const int IDH_31400 = 31400;
    public const int IDH_31500 = 31500;
    /// <summary>
    /// The last three ids sit far above the others, at 70000, 72500 and 73000.
    /// </summary>
    public const int IDH_70000 = 70000; // open textdatei and preview
    public const int IDH_72500 = 72500; // Tools Avalibility
    public const int IDH_73000 = 73000; // Preferences

		// Colors
		public static Color ItpColor = Color.FromArgb(245, 160, 35);
		/// <summary>
		/// The same red, green and blue as ItpColor, written as an RGB() text; if one of the two
		/// changes, the other must change to match.
		/// </summary>
		public static string ITP_COLOR = "RGB(245,160,35)";

		// Html Export
		public static string HTML_EXPORT_TITLE = "html.export.title";
		public static string HTML_EXPORT_TEXT = "html.export.text";
    }
}
