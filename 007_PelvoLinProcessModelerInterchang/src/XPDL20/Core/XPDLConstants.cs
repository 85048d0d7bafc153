/*
 * Collects, in one sealed class, the fixed text that the XPDL 2.0 interchange code writes and
 * looks up: element and attribute names, attribute values, namespace declarations, tool
 * identifiers and extension keys. It holds no state and needs no call order. Other classes just
 * pass the constants: XPDLDataObject uses ELEMENT_DATA_OBJECT and ATTRIBUTE_STATE, and
 * XPDLActivitySet orders its children as Activities, Transitions, Object. Every member is const,
 * so C# compiles each value into each caller, and a changed value reaches another assembly only
 * after that assembly is rebuilt.
 */
using System;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
    /// <summary>
    /// This class holds all necessary constants for import and export to XPDL 2.0 / WPDL 1.3.
    /// </summary>
    public sealed class XPDLConstants
    {
        #region XPDL Versions

        /// <summary>
        /// XPDL 2.0 / WPDL 1.3
        /// </summary>
        public const string XPDL_VERSION_2_0 = "2.0";

        #endregion // XPDL Versions

        #region Tool Constants

        /// <summary>
        /// The name of the vendor (tool creator)
        /// </summary>
        public const string VENDOR_NAME = "modeler-vendor.example";

        /// <summary>
        /// The name of the product (tool)
        /// </summary>
        public const string PRODUCT_NAME = "Process Modeler";

        /// <summary>
        /// The name of the tool
        /// </summary>
        public const string PM_TOOL_ID = "www.modeler-vendor.example";

        #endregion // Tool Constants

        #region Fujitsu Tool Constants

        /// <summary>
        /// Specifies the Fujitsu tool ID
        /// </summary>
        public const string FUJITSU_TOOL_ID = "Interstage Business Process Manager";

        /// <summary>
        /// The default page to which all XPDL elements shall be assigned
        /// </summary>
        public const string FUJITSU_DEFAULT_PAGE = "1";

        /// <summary>
        /// The default role
        /// </summary>
        public const string FUJITSU_DEFAULT_ROLE = "Role";

        #endregion // Fujitsu Tool Constants

        #region Vanilla Tool Constants

        public const string VANILLA_TOOL_ID = "";
        /// <summary>
        /// This holds the same page text as the default page in the group above, but it is a
        /// separate constant, so changing one leaves the other unchanged.
        /// </summary>
        public const string VANILLA_DEFAULT_PAGE = "1";

        #endregion // Vanilla Tool Constants

        #region XML Constants

        /// <summary>
        /// This namespace is also the first token of SCHEMA_LOCATION below. If it changes, that
        /// value must change with it, or the schema location will name a namespace the document
        /// does not use.
        /// </summary>
        public const string NAMESPACE_XPDL_2_0 = "http://www.wfmc.org/2004/XPDL2.0alpha";
        /// <summary>
        /// The standard XML Schema instance namespace. ATTRIBUTE_XMLNS_XSI binds it to the xsi
        /// prefix, so the schemaLocation attribute can be qualified with it.
        /// </summary>
        public const string NAMESPACE_XML_SCHEMA_INSTANCE = "http://www.w3.org/2001/XMLSchema-instance";
        /// <summary>
        /// Under XML Schema instance rules, this value is a whitespace-separated pair: a namespace
        /// URI followed by the location of the schema document for that namespace.
        /// </summary>
        public const string SCHEMA_LOCATION = "http://www.wfmc.org/2004/XPDL2.0alpha http://www.wfmc.org/standards/docs/TC-1025_bpmnxpdl_24.xsd";

        /// <summary>
        /// Plain xmlns declares the default namespace for unprefixed element names. The two
        /// prefixed forms below bind the xpdl and xsi prefixes.
        /// </summary>
        public const string ATTRIBUTE_XMLNS = "xmlns";
        public const string ATTRIBUTE_XMLNS_XPDL = "xmlns:xpdl";
        public const string ATTRIBUTE_XMLNS_XSI = "xmlns:xsi";
        /// <summary>
        /// Local name only. It has its schema meaning only when written in the namespace bound
        /// through ATTRIBUTE_XMLNS_XSI.
        /// </summary>
        public const string ATTRIBUTE_SCHEMA_LOCATION = "schemaLocation";

        /// <summary>
        /// This must equal the text after the colon in ATTRIBUTE_XMLNS_XPDL, or names written with
        /// this prefix will not resolve to the declared namespace.
        /// </summary>
        public const string PREFIX_XPDL = "xpdl";

        /// <summary>
        /// XML element names are case-sensitive, so each value must keep its exact spelling.
        /// XPDLWorkflowElement finds its Activities child through HasChildElement and
        /// GetChildElement with this text, and a changed spelling would make MakeOrGetActivities
        /// insert a second collection.
        /// </summary>
        public const string ELEMENT_ACTIVITIES = "Activities";
        public const string ELEMENT_ACTIVITY = "Activity";
        /// <summary>
        /// XPDLActivitySet passes this name to its base constructor. The element therefore appears
        /// under this name, while ELEMENT_ACTIVITY_SETS gives the name of the containing list.
        /// </summary>
        public const string ELEMENT_ACTIVITY_SET = "ActivitySet";
        public const string ELEMENT_ACTIVITY_SETS = "ActivitySets";
        public const string ELEMENT_ACTUAL = "Actual";
        public const string ELEMENT_ACTUAL_PARAMETER = "ActualParameter";
        public const string ELEMENT_APPLICATION = "Application";
        public const string ELEMENT_APPLICATIONS = "Applications";
        public const string ELEMENT_ARTIFACT = "Artifact";
        public const string ELEMENT_ARTIFACTS = "Artifacts";
        public const string ELEMENT_ASSIGNMENTS = "Assignments";
        public const string ELEMENT_ASSOCIATION = "Association";
        public const string ELEMENT_ASSOCIATIONS = "Associations";
        public const string ELEMENT_AUTHOR = "Author";
        public const string ELEMENT_BLOCK_ACTIVITY = "BlockActivity";
        public const string ELEMENT_BASIC_TYPE = "BasicType";
        public const string ELEMENT_CATEGORIES = "Categories";
        public const string ELEMENT_CATEGORY = "Category";
        public const string ELEMENT_CODEPAGE = "Codepage";
        public const string ELEMENT_CONDITION = "Condition";
        public const string ELEMENT_CONFORMANCE_CLASS = "ConformanceClass";
        public const string ELEMENT_CONNECTOR_GRAPHICS_INFO = "ConnectorGraphicsInfo";
        public const string ELEMENT_CONNECTOR_GRAPHICS_INFOS = "ConnectorGraphicsInfos";
        public const string ELEMENT_CONST_UNIT = "CostUnit";
        public const string ELEMENT_COORDINATES = "Coordinates";
        public const string ELEMENT_COUNTRYKEY = "Countrykey";
        public const string ELEMENT_CREATED = "Created";
        public const string ELEMENT_DATA_FIELD = "DataField";
        public const string ELEMENT_DATA_FIELDS = "DataFields";
        /// <summary>
        /// XPDLDataObject passes this as its element name. Its Update writes State,
        /// RequiredForStart and ProducedAtCompletion onto the element created under this name.
        /// </summary>
        public const string ELEMENT_DATA_OBJECT = "DataObject";
        public const string ELEMENT_DATA_TYPE = "DataType";
        public const string ELEMENT_DATA_TYPES = "DataTypes";
        public const string ELEMENT_DEADLINE = "Deadline";
        public const string ELEMENT_DEADLINE_DURATION = "DeadlineDuration";
        public const string ELEMENT_DECLARED_TYPE = "DeclaredType";
        public const string ELEMENT_DESCRIPTION = "Description";
        public const string ELEMENT_DOCUMENTATION = "Documentation";
        public const string ELEMENT_END_EVENT = "EndEvent";
        public const string ELEMENT_EVENT = "Event";
        public const string ELEMENT_EXCEPTION_NAME = "ExceptionName";
        public const string ELEMENT_EXPRESSION = "Expression";
        public const string ELEMENT_EXTENDED_ATTRIBUTE = "ExtendedAttribute";
        public const string ELEMENT_EXTENDED_ATTRIBUTES = "ExtendedAttributes";
        public const string ELEMENT_EXTERNAL_PACKAGES = "ExternalPackages";
        public const string ELEMENT_EXTERNAL_REFERENCE = "ExternalReference";
        public const string ELEMENT_FORMAL_PARAMETERS = "FormalParameters";
        public const string ELEMENT_IMPLEMENTATION = "Implementation";
        public const string ELEMENT_INTERMEDIATE_EVENT = "IntermediateEvent";
        public const string ELEMENT_ICON = "Icon";
        public const string ELEMENT_INITIAL_VALUE = "InitialValue";
        public const string ELEMENT_INPUT_SETS = "InputSets";
        public const string ELEMENT_IO_RULES = "IORules";
        public const string ELEMENT_JOIN = "Join";
        public const string ELEMENT_LANE = "Lane";
        public const string ELEMENT_LANES = "Lanes";
        public const string ELEMENT_LENGTH = "Length";
        public const string ELEMENT_LIMIT = "Limit";
        public const string ELEMENT_LOOP = "Loop";
        public const string ELEMENT_LOOP_STANDARD = "LoopStandard";
        public const string ELEMENT_LOOP_MULTI_INSTANCE = "LoopMultiInstance";
        public const string ELEMENT_MESSAGE = "Message";
        public const string ELEMENT_MESSAGE_IN = "MessageIn";
        public const string ELEMENT_MESSAGE_OUT = "MessageOut";
        public const string ELEMENT_MESSAGE_FLOW = "MessageFlow";
        public const string ELEMENT_MESSAGE_FLOWS = "MessageFlows";
        public const string ELEMENT_NO = "No";
        public const string ELEMENT_NODE_GRAPHICS_INFO = "NodeGraphicsInfo";
        public const string ELEMENT_NODE_GRAPHICS_INFOS = "NodeGraphicsInfos";
        /// <summary>
        /// Third entry in XPDLActivitySet's child name order, after Activities and Transitions.
        /// InsertChildOrdered in the workflow element places new Activities and Transitions
        /// children relative to this order.
        /// </summary>
        public const string ELEMENT_OBJECT = "Object";
        public const string ELEMENT_OUTPUT_SETS = "OutputSets";
        public const string ELEMENT_PACKAGE = "Package";
        public const string ELEMENT_PACKAGE_HEADER = "PackageHeader";
        public const string ELEMENT_PARTICIPANT = "Participant";
        public const string ELEMENT_PARTICIPANTS = "Participants";
        public const string ELEMENT_PARTICIPANT_TYPE = "ParticipantType";
        public const string ELEMENT_PARTNER_LINK = "PartnerLink";
        public const string ELEMENT_PARTNER_LINKS = "PartnerLinks";
        public const string ELEMENT_PARTNER_LINK_TYPE = "PartnerLinkType";
        public const string ELEMENT_PARTNER_LINK_TYPES = "PartnerLinkTypes";
        public const string ELEMENT_POOL = "Pool";
        public const string ELEMENT_POOLS = "Pools";
        public const string ELEMENT_PRIORITY = "Priority";
        public const string ELEMENT_PRIORITY_UNIT = "PriorityUnit";
        public const string ELEMENT_PROCESS_HEADER = "ProcessHeader";
        public const string ELEMENT_PERFORMER = "Performer";
        public const string ELEMENT_PERFORMERS = "Performers";
        public const string ELEMENT_REDEFINABLE_HEADER = "RedefinableHeader";
        public const string ELEMENT_REFERENCE = "Reference";
        public const string ELEMENT_RESPONSIBLES = "Responsibles";
        public const string ELEMENT_RESULT_COMPENSATION = "ResultCompensation";
        public const string ELEMENT_RESULT_ERROR = "ResultError";
        public const string ELEMENT_RESULT_MULTIPLE = "ResultMultiple";
        public const string ELEMENT_ROUTE = "Route";
        public const string ELEMENT_SCRIPT = "Script";
        public const string ELEMENT_SIMULATION_INFORMATION = "SimulationInformation";
        public const string ELEMENT_SPLIT = "Split";
        public const string ELEMENT_START_EVENT = "StartEvent";
        public const string ELEMENT_SUB_FLOW = "SubFlow";
        public const string ELEMENT_TARGET = "Target";
        public const string ELEMENT_TASK = "Task";
        public const string ELEMENT_TASK_APPLICATION = "TaskApplication";
        public const string ELEMENT_TASK_MANUAL = "TaskManual";
        public const string ELEMENT_TASK_RECEIVE = "TaskReceive";
        public const string ELEMENT_TASK_REFERENCE = "TaskReference";
        public const string ELEMENT_TASK_SEND = "TaskSend";
        public const string ELEMENT_TASK_SERVICE = "TaskService";
        public const string ELEMENT_TASK_SCRIPT = "TaskScript";
        public const string ELEMENT_TASK_USER = "TaskUser";
        public const string ELEMENT_TIME_ESTIMATION = "TimeEstimation";
        public const string ELEMENT_TRANSACTION = "Transaction";
        public const string ELEMENT_TRANSITION = "Transition";
        /// <summary>
        /// XPDLWorkflowElement.Transitions casts the child found under this name to
        /// XPDLTransitions. The workflow update fills this collection before the activities,
        /// because the activities update receives it as an argument.
        /// </summary>
        public const string ELEMENT_TRANSITIONS = "Transitions";
        public const string ELEMENT_TRANSITION_REF = "TransitionRef";
        public const string ELEMENT_TRANSITION_REFS = "TransitionRefs";
        public const string ELEMENT_TRANSITION_RESTRICTION = "TransitionRestriction";
        public const string ELEMENT_TRANSITION_RESTRICTIONS = "TransitionRestrictions";
        public const string ELEMENT_TRIGGER_INTERMEDIATE_MULTIPLE = "TriggerIntermediateMultiple";
        public const string ELEMENT_TRIGGER_MULTIPLE = "TriggerMultiple";
        public const string ELEMENT_TRIGGER_RESULT_LINK = "TriggerResultLink";
        public const string ELEMENT_TRIGGER_RESULT_MESSAGE = "TriggerResultMessage";
        public const string ELEMENT_TRIGGER_RULE = "TriggerRule";
        public const string ELEMENT_TRIGGER_TIMER = "TriggerTimer";
        public const string ELEMENT_TYPE_DECLARATION = "TypeDeclaration";
        public const string ELEMENT_TYPE_DECLARATIONS = "TypeDeclarations";
        /// <summary>
        /// This pair follows the same plural/singular pattern as Activities and Activity: the
        /// plural name is the list element and the singular name is each entry.
        /// </summary>
        public const string ELEMENT_WORKFLOW_PROCESS = "WorkflowProcess";
        public const string ELEMENT_WORKFLOW_PROCESSES = "WorkflowProcesses";
        public const string ELEMENT_VALID_FROM = "ValidFrom";
        public const string ELEMENT_VALID_TO = "ValidTo";
        public const string ELEMENT_VENDOR = "Vendor";
        public const string ELEMENT_VERSION = "Version";
        public const string ELEMENT_WEB_SERVICE_OPERATION = "WebServiceOperation";
        public const string ELEMENT_WEB_SERVICE_FAULT_CATCH = "WebServiceFaultCatch";
        public const string ELEMENT_XPDL_VERSION = "XPDLVersion";

        #region Attribute constants

        /// <summary>
        /// Attribute names are case-sensitive in XML, like element names. Reading back a document
        /// requires the same spelling that was written.
        /// </summary>
        public const string ATTRIBUTE_ACTIVITY_ID = "ActivityId";
        public const string ATTRIBUTE_ACTIVITY_SET_ID = "ActivitySetId";
        public const string ATTRIBUTE_AD_HOC = "AdHoc";
        public const string ATTRIBUTE_AD_HOC_ORDERING = "AdHocOrdering";
        public const string ATTRIBUTE_AD_HOC_COMPLETION_CONDITION = "AdHocCompletionCondition";
        public const string ATTRIBUTE_ARTIFACT_TYPE = "ArtifactType";
        public const string ATTRIBUTE_ASSOCIATION_DIRECTION = "AssociationDirection";
        public const string ATTRIBUTE_BOUNDARY_VISIBLE = "BoundaryVisible";
        public const string ATTRIBUTE_BORDER_COLOR = "BorderColor";
        public const string ATTRIBUTE_COMPLEX_MI_FLOW_CONDITION = "ComplexMI_FlowCondition";
        /// <summary>
        /// XPDLWorkflowElement sets this attribute in one of three ways. With multiple start
        /// elements, it gets the indexed id built from the base id with index 0. With exactly one
        /// start element, it gets that element's external id, so a single start with id S1 yields
        /// S1. With no start element, the attribute is removed.
        /// </summary>
        public const string ATTRIBUTE_DEFAULT_START_ACTIVITY_ID = "DefaultStartActivityId";
        public const string ATTRIBUTE_ERROR_CODE = "ErrorCode";
        public const string ATTRIBUTE_EXECUTION = "Execution";
        public const string ATTRIBUTE_FILL_COLOR = "FillColor";
        public const string ATTRIBUTE_FINISH_MODE = "FinishMode";
        public const string ATTRIBUTE_FROM = "From";
        public const string ATTRIBUTE_GATEWAY_TYPE = "GatewayType";
        /// <summary>
        /// These gateway type values match the split/join values below for AND, OR and XOR. Complex
        /// is spelled in mixed case here but in upper case there, so the two sets cannot be
        /// swapped.
        /// </summary>
        public const string ATTRIBUTE_GATEWAY_TYPE_AND = "AND";
        public const string ATTRIBUTE_GATEWAY_TYPE_COMPLEX = "Complex";
        public const string ATTRIBUTE_GATEWAY_TYPE_OR = "OR";
        public const string ATTRIBUTE_GATEWAY_TYPE_XOR = "XOR";
        public const string ATTRIBUTE_GROUP = "Group";
        public const string ATTRIBUTE_HEIGHT = "Height";
        public const string ATTRIBUTE_ID = "Id";
        public const string ATTRIBUTE_INCOMING_CONDITION = "IncomingCondtion";
        public const string ATTRIBUTE_INSTANTIATE = "Instantiate";
        public const string ATTRIBUTE_IMPLEMENTATION = "Implementation";
        public const string ATTRIBUTE_IMPLEMENTATION_OTHER = "Other";
        public const string ATTRIBUTE_IMPLEMENTATION_UNSPECIFIED = "Unspecified";
        public const string ATTRIBUTE_IMPLEMENTATION_WEB_SERVICE = "WebService";
        public const string ATTRIBUTE_LANE_ID = "LaneId";
        public const string ATTRIBUTE_LINK_ID = "LinkId";
        public const string ATTRIBUTE_LOOP_TYPE = "LoopType";
        public const string ATTRIBUTE_LOOP_CONDITION = "LoopCondition";
        public const string ATTRIBUTE_LOOP_COUNTER = "LoopCounter";
        public const string ATTRIBUTE_LOOP_MAXIMUM = "LoopMaximum";
        public const string ATTRIBUTE_MARKER_VISIBLE = "MarkerVisible";
        public const string ATTRIBUTE_MI_CONDITION = "MI_Condition";
        public const string ATTRIBUTE_MI_FLOW_CONDITION = "MI_FlowCondition";
        public const string ATTRIBUTE_MI_ORDERING = "MI_Ordering";
        public const string ATTRIBUTE_NAME = "Name";
        public const string ATTRIBUTE_ORIENTATION = "Orientation";
        public const string ATTRIBUTE_OUTGOING_CONDITION = "OutgoingCondition";
        public const string ATTRIBUTE_PAGE = "Page";
        public const string ATTRIBUTE_PARENT_LANE = "ParentLane";
        public const string ATTRIBUTE_PARENT_POOL = "ParentPool";
        public const string ATTRIBUTE_PARTICIPANT = "Participant";
        public const string ATTRIBUTE_PARTNER_LINK_TYPE_ID = "PartnerLinkTypeId";
        public const string ATTRIBUTE_PROCESS = "Process";
        public const string ATTRIBUTE_PROCESS_REF = "ProcessRef";
        public const string ATTRIBUTE_PROCESS_TYPE = "ProcessType";
        /// <summary>
        /// XPDLDataObject.Update always writes this attribute and RequiredForStart as true.
        /// ImportTo reads back only State, so neither value reaches the BPMN data object on import.
        /// </summary>
        public const string ATTRIBUTE_PRODUCED_AT_COMPLETION = "ProducedAtCompletion";
        public const string ATTRIBUTE_REQUIRED_FOR_START = "RequiredForStart";
        public const string ATTRIBUTE_RESULT = "Result";
        public const string ATTRIBUTE_RULE_NAME = "RuleName";
        public const string ATTRIBUTE_SHAPE = "Shape";
        public const string ATTRIBUTE_SOURCE = "Source";
        public const string ATTRIBUTE_START_MODE = "StartMode";
        /// <summary>
        /// State is copied in both directions. On export it comes from the BPMN attribute named
        /// State, and ImportTo writes the XPDL value back into that same BPMN attribute.
        /// </summary>
        public const string ATTRIBUTE_STATE = "State";
        public const string ATTRIBUTE_STATUS = "Status";
        public const string ATTRIBUTE_STYLE = "Style";
        public const string ATTRIBUTE_TARGET = "Target";
        public const string ATTRIBUTE_TASK_REF = "TaskRef";
        public const string ATTRIBUTE_TEST_TIME = "TestTime";
        public const string ATTRIBUTE_TEXT_ANNOTATION = "TextAnnotation";
        public const string ATTRIBUTE_TIME_CYCLE = "TimeCycle";
        public const string ATTRIBUTE_TIME_DATE = "TimeDate";
        public const string ATTRIBUTE_TO = "To";
        public const string ATTRIBUTE_TOOL_ID = "ToolId";
        public const string ATTRIBUTE_TRANSACTION_ID = "TransactionId";
        public const string ATTRIBUTE_TRANSACTION_METHOD = "TransactionMethod";
        public const string ATTRIBUTE_TRANSACTION_PROTOCOL = "TransactionProtocol";
        public const string ATTRIBUTE_TRIGGER = "Trigger";
        /// <summary>
        /// Trigger values name event kinds and share a mixed-case style. Message and Link have the
        /// same text as some element and attribute names, but these constants are meant as
        /// attribute values.
        /// </summary>
        public const string ATTRIBUTE_TRIGGER_CANCEL = "Cancel";
        public const string ATTRIBUTE_TRIGGER_COMPENSATION = "Compensation";
        public const string ATTRIBUTE_TRIGGER_ERROR = "Error";
        public const string ATTRIBUTE_TRIGGER_LINK = "Link";
        public const string ATTRIBUTE_TRIGGER_NONE = "None";
        public const string ATTRIBUTE_TRIGGER_MESSAGE = "Message";
        public const string ATTRIBUTE_TRIGGER_MULTIPLE = "Multiple";
        public const string ATTRIBUTE_TRIGGER_RULE = "Rule";
        public const string ATTRIBUTE_TRIGGER_TIMER = "Timer";
        public const string ATTRIBUTE_TRIGGER_TERMINATE = "Terminate";
        public const string ATTRIBUTE_TYPE = "Type";
        public const string ATTRIBUTE_VALUE = "Value";
        public const string ATTRIBUTE_WIDTH = "Width";
        public const string ATTRIBUTE_X_COORDINATE = "XCoordinate";
        public const string ATTRIBUTE_Y_COORDINATE = "YCoordinate";

        #endregion // Attribute constants

        #region Attribute value constants

        /// <summary>
        /// These are lower-case boolean texts. They differ from EXPRESSION_TRUE and
        /// EXPRESSION_FALSE further down, which are upper case, so the two pairs are not
        /// interchangeable.
        /// </summary>
        public const string TRUE = "true";
        public const string FALSE = "false";

        #region ConditionType constants

        /// <summary>
        /// Condition type values are all upper case, unlike the trigger and direction values, which
        /// are mixed case.
        /// </summary>
        public const string CONDITION_TYPE_CONDITION = "CONDITION";
        public const string CONDITION_TYPE_OTHERWISE = "OTHERWISE";
        public const string CONDITION_TYPE_EXCEPTION = "EXCEPTION";
        public const string CONDITION_TYPE_DEFAULTEXCEPTION = "DEFAULTEXCEPTION";

        #endregion // ConditionType constants

        #region SplitJoinType constants

        public const string SPLIT_JOIN_TYPE_AND = "AND";
        public const string SPLIT_JOIN_TYPE_OR = "OR";
        public const string SPLIT_JOIN_TYPE_XOR = "XOR";
        /// <summary>
        /// An extra split/join value beside AND, OR, XOR and COMPLEX. It has no counterpart among
        /// the gateway type constants above.
        /// </summary>
        public const string SPLIT_JOIN_TYPE_XOR_EVENT = "XOREVENT";
        public const string SPLIT_JOIN_TYPE_COMPLEX = "COMPLEX";

        #endregion // SplitJoinType constants

        #region ParticipantType constants

        /// <summary>
        /// Participant type values are upper case, with underscores between words, as in
        /// ORGANIZATIONAL_UNIT.
        /// </summary>
        public const string PARTICIPANT_TYPE_RESOURCE_SET = "RESOURCE_SET";
        public const string PARTICIPANT_TYPE_RESOURCE = "RESOURCE";
        public const string PARTICIPANT_TYPE_ROLE = "ROLE";
        public const string PARTICIPANT_TYPE_ORGANIZATIONAL_UNIT = "ORGANIZATIONAL_UNIT";
        public const string PARTICIPANT_TYPE_HUMAN = "HUMAN";
        public const string PARTICIPANT_TYPE_SYSTEM = "SYSTEM";

        #endregion // ParticipantType constants

        #region Expression constants

        /// <summary>
        /// Upper-case expression texts. A comparison against the lower-case TRUE constant above
        /// would fail on case alone.
        /// </summary>
        public const string EXPRESSION_TRUE = "TRUE";
        public const string EXPRESSION_FALSE = "FALSE";

        #endregion // Expression constants

        #region BasicType constants

        /// <summary>
        /// Basic type names are compared and written exactly as stored, all in upper case.
        /// </summary>
        public const string BASIC_TYPE_STRING = "STRING";
        public const string BASIC_TYPE_FLOAT = "FLOAT";
        /// <summary>
        /// The stored text is "INTEGER", and data types are written and matched with exactly this
        /// spelling.
        /// </summary>
        public const string BASIC_TYPE_INTEGER = "INTEGER";
        public const string BASIC_TYPE_REFERENCE = "REFERENCE";
        public const string BASIC_TYPE_DATETIME = "DATETIME";
        public const string BASIC_TYPE_BOOLEAN = "BOOLEAN";
        public const string BASIC_TYPE_PERFORMER = "PERFORMER";

        #endregion // BasicType constants

        #region Orientation constants

        /// <summary>
        /// These two values are the complete set of orientation constants defined here.
        /// </summary>
        public const string ORIENTATION_HORIZONTAL = "HORIZONTAL";
        public const string ORIENTATION_VERTICAL = "VERTICAL";

        #endregion // Orientation constants

        #region Association constants

        /// <summary>
        /// TO and FROM have the same text as ATTRIBUTE_TO and ATTRIBUTE_FROM. Here they are values
        /// of AssociationDirection, not attribute names.
        /// </summary>
        public const string DIRECTION_NONE = "None";
        public const string DIRECTION_TO = "To";
        public const string DIRECTION_FROM = "From";
        public const string DIRECTION_BOTH = "Both";

        #endregion // Association constants

        #endregion // Attribute value constants

        #endregion // XML constants

        #region Other constants

        /// <summary>
        /// Stored as a char, so it can go straight to string.Split(char) or IndexOf(char). The
        /// extension keys below also use dots, so splitting pm.xpdl.activity.no on this separator
        /// gives four parts.
        /// </summary>
        public const char FullQualifiedNameSeparator = '.';

        #endregion // Other constants

        #region Process Modeler API extensions keys

        /// <summary>
        /// Unlike the keys below, this key has only the pm prefix and one further segment.
        /// </summary>
        public const string PM_IMPLEMENTATION_ID = "pm.implementationId";

        /// <summary>
        /// Each of these keys adds a last segment after pm.xpdl.activity, and that segment echoes
        /// an activity element above (No, Task, Event, Reference, SubFlow, BlockActivity, Route).
        /// Keys must stay distinct to be told apart.
        /// </summary>
        public const string KEYS_PM_XPDL20_ACTIVITY_NO = "pm.xpdl.activity.no";
        public const string KEYS_PM_XPDL20_ACTIVITY_TASK = "pm.xpdl.activity.task";
        public const string KEYS_PM_XPDL20_ACTIVITY_EVENT = "pm.xpdl.activity.event";
        public const string KEYS_PM_XPDL20_ACTIVITY_REFERENCE = "pm.xpdl.activity.reference";
        public const string KEYS_PM_XPDL20_ACTIVITY_SUBFLOW = "pm.xpdl.activity.subflow";
        public const string KEYS_PM_XPDL20_ACTIVITY_BLOCK = "pm.xpdl.activity.block";
        public const string KEYS_PM_XPDL20_ACTIVITY_ROUTE = "pm.xpdl.activity.route";
        /// <summary>
        /// This key has no activity segment, so splitting it on the separator gives three parts
        /// rather than four.
        /// </summary>
        public const string KEYS_PM_XPDL20_MULTIPLE = "pm.xpdl.multiple";
        #endregion // Process Modeler API extensions keys
    }
}
