namespace PelvoLin.ProcessModeler.BPMNSpecification {
	/// <summary>
	/// Every member is a const string, so its value is compiled into each caller; after changing a
	/// value, rebuild every assembly that uses it, or the old text stays in their binaries. Many
	/// values repeat across constants, such as "None", "Id", "Name", "Sequential" and "Web
	/// Service". Two constants with equal values can't both be case labels in one switch, and a
	/// comparison by value can't tell which constant a string came from.
	/// </summary>
	public sealed class Constants {
		///Version of the BPMN Specification
		public const string BPMN_VERSION = "1.1";

		///Id (of BPMN Primitive Elements, e.g. Pools and Lanes)
		public const string BPMN_ID = "Id";

		///Name (of BPMN Primitive Elements, e.g. Pools and Lanes)
		public const string BPMN_NAME = "Name";

		///Documentation (of BPMN Primitive Elements, e.g. Pools and Lanes)
		public const string BPMN_DOCUMENTATION = "Documentation";

        ///DefaultGate (of Gates)
		public const string BPMN_GATEWAY_DEFAULTGATE = "DefaultGate";


		///Implementation (of BPMN Primitive Elements, e.g. Class Diagram)
		public const string BPMN_IMPLEMENTATION = "Implementation";

		///Implementation (of BPMN Primitive Elements, e.g. Class Diagram)
		public const string BPMN_IMPLEMENTATION_WEBSERVICE = "Web Service";

		/// <summary>
		/// Allowed value of the Implementation attribute. It shares its text with the per-task and
		/// message event detail "Other" values, so all of them match the same stored string.
		/// </summary>
		public const string BPMN_IMPLEMENTATION_OTHER = "Other";
		
		/// <summary>
		/// An EventDetailType value kept apart from the others listed under
		/// BPMN_EVENTDETAIL_EVENTDETAILTYPE. A reader that checks a value against that group must
		/// also include this one and Multiple.
		/// </summary>
		public const string BPMN_EVENTDETAIL_EVENTDETAILTYPE_NONE = "None";
	
		/// <summary>
		/// An EventDetailType value kept apart from the others listed under
		/// BPMN_EVENTDETAIL_EVENTDETAILTYPE, like None above. The same text is never used elsewhere
		/// in this class.
		/// </summary>
		public const string BPMN_EVENTDETAIL_EVENTDETAILTYPE_MULTIPLE = "Multiple";
		
		/// <summary>
		/// Allowed value of the Implementation attribute. The task and message event detail
		/// Unspecified values hold the same text.
		/// </summary>
		public const string BPMN_IMPLEMENTATION_UNSPECIFIED = "Unspecified";
		///Element Name for Diagrams
		public const string BPMN_DIAGRAM = "Diagram";

		///Id (of Diagram)
		public const string BPMN_DIAGRAM_ID = "Id";

		///Name (of Diagrams)
		public const string BPMN_DIAGRAM_NAME = "Name";

		///Version (of Diagram)
		public const string BPMN_DIAGRAM_VERSION = "Version";

		///Author (of Diagram)
		public const string BPMN_DIAGRAM_AUTHOR = "Author";

		///Language (of Diagram)
		public const string BPMN_DIAGRAM_LANGUAGE = "Language";

		///Query Language (of Diagram)
		public const string BPMN_DIAGRAM_QUERYLANGUAGE = "QueryLanguage";

		///CreationDate (of Diagram)
		public const string BPMN_DIAGRAM_CREATIONDATE = "CreationDate";

		///ModificationDate (of Diagram)
		public const string BPMN_DIAGRAM_MODIFICATIONDATE = "ModificationDate";

		///Pools (of Diagram)
		public const string BPMN_DIAGRAM_POOLS = "Pools";

		///Documentation (of Diagram)
		public const string BPMN_DIAGRAM_DOCUMENTATION = "Documentation";

		///Element Name for BPMN Elements
		public const string BPMN_BPMNELEMENT = "BPMNElement";

		/// <summary>
		/// Attribute of BPMNElement. It holds the same text as BPMN_ID, BPMN_DIAGRAM_ID and
		/// BPMN_OBJECT_ID, so lookups by name can't tell them apart.
		/// </summary>
		public const string BPMN_BPMNELEMENT_ID = "Id";

		/// <summary>
		/// Categories attribute of BPMNElement.
		/// </summary>
		public const string BPMN_BPMNELEMENT_CATEGORIES = "Categories";

		/// <summary>
		/// Documentation attribute of BPMNElement. It has the same text as BPMN_DOCUMENTATION and
		/// BPMN_DIAGRAM_DOCUMENTATION.
		/// </summary>
		public const string BPMN_BPMNELEMENT_DOCUMENTATION = "Documentation";

		///Element Name for Graphical Elements
		public const string BPMN_GRAPHICALELEMENT = "GraphicalElement";

		///Element Name for Supporting Elements
		public const string BPMN_SUPPORTINGELEMENT = "SupportingElement";

		///Element Name for Processes
		public const string BPMN_PROCESS = "Process";

		//Name for the Process Element
		public const string BPMN_PROCESS_NAME = "Name";

		//ProcessType for the Process Element
		public const string BPMN_PROCESS_PROCESSTYPE = "ProcessType";

		/// <summary>
		/// ProcessType value. "None" is also a value of Status, LoopType, TaskType,
		/// MI_FlowCondition, ConditionType, Direction and EventDetailType, so the value alone
		/// doesn't show which attribute it belongs to.
		/// </summary>
		public const string BPMN_PROCESS_PROCESSTYPE_NONE = "None";

		/// <summary>
		/// ProcessType value.
		/// </summary>
		public const string BPMN_PROCESS_PROCESSTYPE_PRIVATE = "Private";

		/// <summary>
		/// ProcessType value. It has the same text as BPMN_TASK_TASKTYPE_ABSTRACT.
		/// </summary>
		public const string BPMN_PROCESS_PROCESSTYPE_ABSTRACT = "Abstract";

		/// <summary>
		/// ProcessType value.
		/// </summary>
		public const string BPMN_PROCESS_PROCESSTYPE_COLLABORATION = "Collaboration";

		//Status for the Process Element
		public const string BPMN_PROCESS_STATUS = "Status";

		/// <summary>
		/// Status value of a Process. The Activity status values at BPMN_ACTIVITY_STATUS_* use the
		/// same eight strings, so both sets match the same text.
		/// </summary>
		public const string BPMN_PROCESS_STATUS_NONE = "None";

		/// <summary>
		/// Process Status value.
		/// </summary>
		public const string BPMN_PROCESS_STATUS_READY = "Ready";

		/// <summary>
		/// Process Status value.
		/// </summary>
		public const string BPMN_PROCESS_STATUS_ACTIVE = "Active";

		/// <summary>
		/// Process Status value.
		/// </summary>
		public const string BPMN_PROCESS_STATUS_CANCELLED = "Cancelled";

		/// <summary>
		/// Process Status value.
		/// </summary>
		public const string BPMN_PROCESS_STATUS_ABORTING = "Aborting";

		/// <summary>
		/// Process Status value.
		/// </summary>
		public const string BPMN_PROCESS_STATUS_ABORTED = "Aborted";

		/// <summary>
		/// Process Status value.
		/// </summary>
		public const string BPMN_PROCESS_STATUS_COMPLETING = "Completing";

		/// <summary>
		/// Process Status value.
		/// </summary>
		public const string BPMN_PROCESS_STATUS_COMPLETED = "Completed";

		//GraphicalElements for the Process Element
		public const string BPMN_PROCESS_GRAPHICALELEMENTS = "GraphicalElements";

		//Performers for the Process Element
		public const string BPMN_PROCESS_PERFORMERS = "Performers";

		//Assignments for the Process Element
		public const string BPMN_PROCESS_ASSIGNMENTS = "Assignments";

		//Properties for the Process Element
		public const string BPMN_PROCESS_PROPERTIES = "Properties";

		//InputSets for the Process Element
		public const string BPMN_PROCESS_INPUTSETS = "InputSets";

		//OutputSets for the Process Element
		public const string BPMN_PROCESS_OUTPUTSETS = "OutputSets";

		//AdHoc for the Process Element
		public const string BPMN_PROCESS_ADHOC = "AdHoc";

		//AdHocOrdering for the Process Element
		public const string BPMN_PROCESS_ADHOCORDERING_TRUE = "AdHocOrdering";

		/// <summary>
		/// AdHocOrdering value. It has the same text as the embedded sub-process and MI_Ordering
		/// "Sequential" values.
		/// </summary>
		public const string BPMN_PROCESS_ADHOCORDERING_TRUE_SEQUENTIAL = "Sequential";

		/// <summary>
		/// AdHocOrdering value. It has the same text as the Parallel gateway type and the other
		/// "Parallel" ordering values.
		/// </summary>
		public const string BPMN_PROCESS_ADHOCORDERING_TRUE_PARALLEL = "Parallel";

		//AdhocCompletionCondition for the Process Element
		public const string BPMN_PROCESS_ADHOCCOMPLETIONCONDITION_TRUE = "AdHocCompletionCondition";

		///Element Name for FlowObjects
		public const string BPMN_FLOWOBJECT = "FlowObject";

		//Name for the FlowObject Element
		public const string BPMN_FLOWOBJECT_NAME = "Name";

		//Assignments for the FlowObject Element
		public const string BPMN_FLOWOBJECT_ASSIGNMENTS = "Assignments";

		//Pool for the FlowObject Element
		public const string BPMN_FLOWOBJECT_POOL = "Pool";

		//Lanes for the FlowObject Element
		public const string BPMN_FLOWOBJECT_LANES = "Lanes";

		///Element Name for Events
		public const string BPMN_EVENT = "Event";

		//EventType for the Event Element
		public const string BPMN_EVENT_EVENTTYPE = "EventType";

		/// <summary>
		/// EventType value. It has the same text as BPMN_ASSIGNMENT_ASSIGNTIME_START.
		/// </summary>
		public const string BPMN_EVENT_EVENTTYPE_START = "Start";

		/// <summary>
		/// EventType value. It has the same text as BPMN_ASSIGNMENT_ASSIGNTIME_END.
		/// </summary>
		public const string BPMN_EVENT_EVENTTYPE_END = "End";

		/// <summary>
		/// EventType value.
		/// </summary>
		public const string BPMN_EVENT_EVENTTYPE_INTERMEDIATE = "Intermediate";

		///Element Name for Start Events
		public const string BPMN_STARTEVENT = "StartEvent";

		//Trigger for the StartEvent Element
		public const string BPMN_STARTEVENT_TRIGGER = "Trigger";

		///Element Name for End Events
		public const string BPMN_ENDEVENT = "EndEvent";

		//Result for the EndEvent Element
		public const string BPMN_ENDEVENT_RESULT = "Result";

		///Element Name for Intermediate Events
		public const string BPMN_INTERMEDIATEEVENT = "IntermediateEvent";

		//Trigger for the IntermediateEvent Element
		public const string BPMN_INTERMEDIATEEVENT_TRIGGER = "Trigger";

		//Target for the IntermediateEvent Element
		public const string BPMN_INTERMEDIATEEVENT_TARGET = "Target";

		//CatchThrowType for the IntermediateEvent Element
		public const string BPMN_INTERMEDIATEEVENT_CATCHTHROWTYPE = "CatchThrowType";

		/// <summary>
		/// CatchThrowType value.
		/// </summary>
		public const string BPMN_INTERMEDIATEEVENT_CATCHTHROWTYPE_CATCHING = "Catching";

		/// <summary>
		/// CatchThrowType value.
		/// </summary>
		public const string BPMN_INTERMEDIATEEVENT_CATCHTHROWTYPE_THROWING = "Throwing";

		///Element Name for Activities
		public const string BPMN_ACTIVITY = "Activity";

		//ActivityType for the Activity Element
		public const string BPMN_ACTIVITY_ACTIVITYTYPE = "ActivityType";

		/// <summary>
		/// ActivityType value. It has the same text as the element name BPMN_TASK.
		/// </summary>
		public const string BPMN_ACTIVITY_ACTIVITYTYPE_TASK = "Task";

		/// <summary>
		/// ActivityType value, with a hyphen. It has the same text as the element name
		/// BPMN_SUBPROCESS, so a string written from one matches the other.
		/// </summary>
		public const string BPMN_ACTIVITY_ACTIVITYTYPE_SUBPROCESS = "Sub-Process";

		//Status for the Activity Element
		public const string BPMN_ACTIVITY_STATUS = "Status";

		/// <summary>
		/// Activity Status value. The eight Activity status strings equal the Process status
		/// strings.
		/// </summary>
		public const string BPMN_ACTIVITY_STATUS_NONE = "None";

		/// <summary>
		/// Activity Status value.
		/// </summary>
		public const string BPMN_ACTIVITY_STATUS_READY = "Ready";

		/// <summary>
		/// Activity Status value.
		/// </summary>
		public const string BPMN_ACTIVITY_STATUS_ACTIVE = "Active";

		/// <summary>
		/// Activity Status value.
		/// </summary>
		public const string BPMN_ACTIVITY_STATUS_CANCELLED = "Cancelled";

		/// <summary>
		/// Activity Status value.
		/// </summary>
		public const string BPMN_ACTIVITY_STATUS_ABORTING = "Aborting";

		/// <summary>
		/// Activity Status value.
		/// </summary>
		public const string BPMN_ACTIVITY_STATUS_ABORTED = "Aborted";

		/// <summary>
		/// Activity Status value.
		/// </summary>
		public const string BPMN_ACTIVITY_STATUS_COMPLETING = "Completing";

		/// <summary>
		/// Activity Status value.
		/// </summary>
		public const string BPMN_ACTIVITY_STATUS_COMPLETED = "Completed";

		//Performers for the Activity Element
		public const string BPMN_ACTIVITY_PERFORMERS = "Performers";

		//Properties for the Activity Element
		public const string BPMN_ACTIVITY_PROPERTIES = "Properties";

		//InputSets for the Activity Element
		public const string BPMN_ACTIVITY_INPUTSETS = "InputSets";

		//OutputSets for the Activity Element
		public const string BPMN_ACTIVITY_OUTPUTSETS = "OutputSets";

		//IORules for them Activity Element
		public const string BPMN_ACTIVITY_IORULES = "IORules";

		//Starting Quantity for the Activity Element
		public const string BPMN_ACTIVITY_STARTQUANTITY = "StartQuantity";

		/// <summary>
		/// The StartQuantity value is the text "1-n" and not a number, so code that reads it as an
		/// integer fails on this value.
		/// </summary>
		public const string BPMN_ACTIVITY_STARTQUANTITY_1N = "1-n";

		//Complteting Quantity for the Activity Element
		public const string BPMN_ACTIVITY_COMPLETIONQUANTITY = "CompletionQuantity";

		/// <summary>
		/// The CompletionQuantity value is the text "1-n" and not a number, the same as
		/// StartQuantity.
		/// </summary>
		public const string BPMN_ACTIVITY_COMPLETIONQUANTITY_1N = "1-n";

		//Loop Type for the Activity Element
		public const string BPMN_ACTIVITY_LOOPTYPE = "LoopType";

		/// <summary>
		/// LoopType value.
		/// </summary>
		public const string BPMN_ACTIVITY_LOOPTYPE_NONE = "None";

		/// <summary>
		/// LoopType value. The attributes named *_STANDARD below apply under it.
		/// </summary>
		public const string BPMN_ACTIVITY_LOOPTYPE_STANDARD = "Standard";

		/// <summary>
		/// LoopType value. The attributes named *_MULTIINSTANCE below apply under it.
		/// </summary>
		public const string BPMN_ACTIVITY_LOOPTYPE_MULTIINSTANCE = "MultiInstance";

		//LoopCondition for the Activity Element
		public const string BPMN_ACTIVITY_LOOPCONDITION_STANDARD = "LoopCondition";

		//LoopCounter for the Activity Element
		public const string BPMN_ACTIVITY_LOOPCOUNTER_STANDARD = "LoopCounter";

		//LoopMaximum for the Activity Element
		public const string BPMN_ACTIVITY_LOOPMAXIMUM_STANDARD = "LoopMaximum";

		//TestTime for the Activity Element
		public const string BPMN_ACTIVITY_TESTTIME_STANDARD = "TestTime";

		/// <summary>
		/// TestTime value.
		/// </summary>
		public const string BPMN_ACTIVITY_TESTTIME_STANDARD_BEFORE = "Before";

		/// <summary>
		/// TestTime value.
		/// </summary>
		public const string BPMN_ACTIVITY_TESTTIME_STANDARD_AFTER = "After";

		//MI_Condition for the Activity Element
		public const string BPMN_ACTIVITY_MI_CONDITION_MULTIINSTANCE = "MI_Condition";

		//LoopCounter for the Activity Element
		public const string BPMN_ACTIVITY_LOOPCOUNTER_MULTIINSTANCE = "LoopCounter";

		//MI_Ordering for the Activity Element
		public const string BPMN_ACTIVITY_MI_ORDERING_MULTIINSTANCE = "MI_Ordering";

		/// <summary>
		/// MI_Ordering value.
		/// </summary>
		public const string BPMN_ACTIVITY_MI_ORDERING_MULTIINSTANCE_SEQUENTIAL = "Sequential";

		/// <summary>
		/// MI_Ordering value.
		/// </summary>
		public const string BPMN_ACTIVITY_MI_ORDERING_MULTIINSTANCE_PARALLEL = "Parallel";

		//MI_FlowCondition for the Activity Element
		public const string BPMN_ACTIVITY_MI_FLOWCONDITION_MULTIINSTANCE = "MI_FlowCondition";
		
		/// <summary>
		/// MI_FlowCondition value.
		/// </summary>
		public const string BPMN_ACTIVITY_MI_FLOWCONDITION_MULTIINSTANCE_NONE = "None";
		
		/// <summary>
		/// MI_FlowCondition value. It has the same text as BPMN_ASSOCIATION_DIRECTION_ONE.
		/// </summary>
		public const string BPMN_ACTIVITY_MI_FLOWCONDITION_MULTIINSTANCE_ONE = "One";
		
		/// <summary>
		/// MI_FlowCondition value.
		/// </summary>
		public const string BPMN_ACTIVITY_MI_FLOWCONDITION_MULTIINSTANCE_ALL = "All";
		
		/// <summary>
		/// MI_FlowCondition value. ComplexMI_FlowCondition goes with it, and it has the same text
		/// as the Complex gateway type.
		/// </summary>
		public const string BPMN_ACTIVITY_MI_FLOWCONDITION_MULTIINSTANCE_COMPLEX = "Complex";
		
		//ComplexMI_FlowCondition for the Activity Element
		public const string BPMN_ACTIVITY_COMPLEXMI_FLOWCONDITION_MULTIINSTANCE = "ComplexMI_FlowCondition";

		///Element Name for SubProcesses
		public const string BPMN_SUBPROCESS = "Sub-Process";

		/// <summary>
		/// Attribute of Sub-Process. Its values follow, and the attributes named *_EMBEDDED,
		/// *_REUSABLE and *_REFERENCE go with them.
		/// </summary>
		public const string BPMN_SUBPROCESS_SUBPROCESSTYPE = "SubProcessType";

		/// <summary>
		/// SubProcessType value.
		/// </summary>
		public const string BPMN_SUBPROCESS_SUBPROCESSTYPE_EMBEDDED = "Embedded";

		/// <summary>
		/// SubProcessType value.
		/// </summary>
		public const string BPMN_SUBPROCESS_SUBPROCESSTYPE_REUSABLE = "Reusable";

		/// <summary>
		/// SubProcessType value. It has the same text as BPMN_TASK_TASKTYPE_REFERENCE.
		/// </summary>
		public const string BPMN_SUBPROCESS_SUBPROCESSTYPE_REFERENCE = "Reference";

		/// <summary>
		/// Attribute of Sub-Process.
		/// </summary>
		public const string BPMN_SUBPROCESS_ISATRANSACTION = "IsATransaction";

		/// <summary>
		/// The _TRUE suffix ties this attribute to IsATransaction being true.
		/// </summary>
		public const string BPMN_SUBPROCESS_TRANSACTIONREF_TRUE = "TransactionRef";

		//GraphicalElements for an embedded SubProcess
		public const string BPMN_SUBPROCESS_GRAPHICALELEMENTS_EMBEDDED = "GraphicalElements";

		//AdHoc for an embedded SubProcess
		public const string BPMN_SUBPROCESS_ADHOC_EMBEDDED = "AdHoc";

		//AdHocOrdering for an embedded SubProcess
		public const string BPMN_SUBPROCESS_ADHOCORDERING_EMBEDDED = "AdHocOrdering";

		/// <summary>
		/// AdHocOrdering value for an embedded Sub-Process.
		/// </summary>
		public const string BPMN_SUBPROCESS_ADHOCORDERING_EMBEDDED_SEQUENTIAL = "Sequential";

		/// <summary>
		/// AdHocOrdering value for an embedded Sub-Process.
		/// </summary>
		public const string BPMN_SUBPROCESS_ADHOCORDERING_EMBEDDED_PARALLEL = "Parallel";

		///AdhocCompletionCondition for an embedded SubProcess
		public const string BPMN_SUBPROCESS_ADHOCCOMPLETIONCONDITION_EMBEDDED = "AdHocCompletionCondition";

		//DiagramRef for a reusable SubProcess
		public const string BPMN_SUBPROCESS_DIAGRAMREF_REUSABLE = "DiagramRef";

		//ProcessRef for a reusable SubProcess
		public const string BPMN_SUBPROCESS_PROCESSREF_REUSABLE = "ProcessRef";

		//InputMaps for a reusable SubProcess
		public const string BPMN_SUBPROCESS_INPUTMAPS_REUSABLE = "InputMaps";

		//OutputMaps for a reusable SubProcess
		public const string BPMN_SUBPROCESS_OUTPUTMAPS_REUSABLE = "OutputMaps";

		//SubProcessRef
		public const string BPMN_SUBPROCESS_SUBPROCESSREF_REFERENCE = "SubProcessRef";

		///Element Name for Tasks
		public const string BPMN_TASK = "Task";

		//TaskType for the Task Element
		public const string BPMN_TASK_TASKTYPE = "TaskType";

		/// <summary>
		/// TaskType value. The attributes named *_SERVICE go with it.
		/// </summary>
		public const string BPMN_TASK_TASKTYPE_SERVICE = "Service";

		/// <summary>
		/// TaskType value. The attributes named *_RECEIVE go with it.
		/// </summary>
		public const string BPMN_TASK_TASKTYPE_RECEIVE = "Receive";

		/// <summary>
		/// TaskType value. The attributes named *_SEND go with it.
		/// </summary>
		public const string BPMN_TASK_TASKTYPE_SEND = "Send";

		/// <summary>
		/// TaskType value. The attributes named *_USER go with it.
		/// </summary>
		public const string BPMN_TASK_TASKTYPE_USER = "User";

		/// <summary>
		/// TaskType value. It has the same text as the BPMN_TASK_SCRIPT_SCRIPT attribute name.
		/// </summary>
		public const string BPMN_TASK_TASKTYPE_SCRIPT = "Script";

		/// <summary>
		/// TaskType value.
		/// </summary>
		public const string BPMN_TASK_TASKTYPE_ABSTRACT = "Abstract";

		/// <summary>
		/// TaskType value.
		/// </summary>
		public const string BPMN_TASK_TASKTYPE_MANUAL = "Manual";

		/// <summary>
		/// TaskType value. TaskRef goes with it.
		/// </summary>
		public const string BPMN_TASK_TASKTYPE_REFERENCE = "Reference";

		/// <summary>
		/// TaskType value.
		/// </summary>
		public const string BPMN_TASK_TASKTYPE_NONE = "None";

		//InMessageRef for a service Task
		public const string BPMN_TASK_INMESSAGEREF_SERVICE = "InMessageRef";

		//OutMessageRef for a service Task
		public const string BPMN_TASK_OUTMESSAGEREF_SERVICE = "OutMessageRef";

		//Service Task Implementation
		public const string BPMN_TASK_IMPLEMENTATION_SERVICE = "Implementation";

		/// <summary>
		/// An Implementation value with a space. The WebService attribute name has no space, so the
		/// two strings never match each other.
		/// </summary>
		public const string BPMN_TASK_IMPLEMENTATION_SERVICE_WEBSERVICE = "Web Service";

		/// <summary>
		/// Service task Implementation value.
		/// </summary>
		public const string BPMN_TASK_IMPLEMENTATION_SERVICE_OTHER = "Other";

		/// <summary>
		/// Service task Implementation value.
		/// </summary>
		public const string BPMN_TASK_IMPLEMENTATION_SERVICE_UNSPECIFIED = "Unspecified";

		//WebService for a service Task
		public const string BPMN_TASK_WEBSERVICE_SERVICE = "WebService";

		//MessageRef for a receive Task
		public const string BPMN_TASK_MESSAGEREF_RECEIVE = "MessageRef";

		//Instantiate for a receive Task
		public const string BPMN_TASK_INSTANTIATE_RECEIVE = "Instantiate";

		//Receive Task Implementation
		public const string BPMN_TASK_IMPLEMENTATION_RECEIVE = "Implementation";

		/// <summary>
		/// Receive task Implementation value, with a space.
		/// </summary>
		public const string BPMN_TASK_IMPLEMENTATION_RECEIVE_WEBSERVICE = "Web Service";

		/// <summary>
		/// Receive task Implementation value.
		/// </summary>
		public const string BPMN_TASK_IMPLEMENTATION_RECEIVE_OTHER = "Other";

		/// <summary>
		/// Receive task Implementation value.
		/// </summary>
		public const string BPMN_TASK_IMPLEMENTATION_RECEIVE_UNSPECIFIED = "Unspecified";

		//WebService for a receive Task
		public const string BPMN_TASK_WEBSERVICE_RECEIVE = "WebService";

		//MessageRef for a send Task
		public const string BPMN_TASK_MESSAGEREF_SEND = "MessageRef";

		//Send Task Implementation
		public const string BPMN_TASK_IMPLEMENTATION_SEND = "Implementation";

		/// <summary>
		/// Send task Implementation value, with a space.
		/// </summary>
		public const string BPMN_TASK_IMPLEMENTATION_SEND_WEBSERVICE = "Web Service";

		/// <summary>
		/// Send task Implementation value.
		/// </summary>
		public const string BPMN_TASK_IMPLEMENTATION_SEND_OTHER = "Other";

		/// <summary>
		/// Send task Implementation value.
		/// </summary>
		public const string BPMN_TASK_IMPLEMENTATION_SEND_UNSPECIFIED = "Unspecified";

		//WebService for a send Task
		public const string BPMN_TASK_WEBSERVICE_SEND = "WebService";

		//InMessageRef for a user Task
		public const string BPMN_TASK_INMESSAGEREF_USER = "InMessageRef";

		//OutMessageRef for a user Task
		public const string BPMN_TASK_OUTMESSAGEREF_USER = "OutMessageRef";

		//User Task Implementation
		public const string BPMN_TASK_IMPLEMENTATION_USER = "Implementation";

		/// <summary>
		/// User task Implementation value, with a space.
		/// </summary>
		public const string BPMN_TASK_IMPLEMENTATION_USER_WEBSERVICE = "Web Service";

		/// <summary>
		/// User task Implementation value.
		/// </summary>
		public const string BPMN_TASK_IMPLEMENTATION_USER_OTHER = "Other";

		/// <summary>
		/// User task Implementation value.
		/// </summary>
		public const string BPMN_TASK_IMPLEMENTATION_USER_UNSPECIFIED = "Unspecified";

		//WebService for a user Task
		public const string BPMN_TASK_WEBSERVICE_USER = "WebService";

		//Scrit for a script Task
		public const string BPMN_TASK_SCRIPT_SCRIPT = "Script";

		//TaskRef
		public const string BPMN_TASK_TASKREF_REFERENCE = "TaskRef";

		///Element Name for Gateways
		public const string BPMN_GATEWAY = "Gateway";

		/// <summary>
		/// Attribute of Gateway. Its values follow.
		/// </summary>
		public const string BPMN_GATEWAY_GATEWAYTYPE = "GatewayType";

		/// <summary>
		/// GatewayType value. ExclusiveType applies to it.
		/// </summary>
		public const string BPMN_GATEWAY_GATEWAYTYPE_EXCLUSIVE = "Exclusive";

		/// <summary>
		/// GatewayType value.
		/// </summary>
		public const string BPMN_GATEWAY_GATEWAYTYPE_INCLUSIVE = "Inclusive";

		/// <summary>
		/// GatewayType value.
		/// </summary>
		public const string BPMN_GATEWAY_GATEWAYTYPE_COMPLEX = "Complex";

		/// <summary>
		/// GatewayType value.
		/// </summary>
		public const string BPMN_GATEWAY_GATEWAYTYPE_PARALLEL = "Parallel";

		/// <summary>
		/// Attribute of Gateway that holds its Gate elements.
		/// </summary>
		public const string BPMN_GATEWAY_GATES = "Gates";

		//Exclusive-Type for a data-exclusive Gateway
		public const string BPMN_GATEWAY_EXCLUSIVETYPE_EXCLUSIVE = "ExclusiveType";

		/// <summary>
		/// ExclusiveType value. MarkerVisible and DefaultGate _DATA go with it.
		/// </summary>
		public const string BPMN_GATEWAY_EXCLUSIVETYPE_EXCLUSIVE_DATA = "Data";

		/// <summary>
		/// ExclusiveType value. It has the same text as the element name BPMN_EVENT.
		/// </summary>
		public const string BPMN_GATEWAY_EXCLUSIVETYPE_EXCLUSIVE_EVENT = "Event";

		//MarkerVisible for a data-exclusive Gateway
		public const string BPMN_GATEWAY_MARKERVISIBLE_DATA = "MarkerVisible";

		//DefaultGate for a data-exclusive Gateway
		public const string BPMN_GATEWAY_DEFAULTGATE_DATA = "DefaultGate";

		//Instantiate for event-exclusive Gateway
		public const string BPMN_GATEWAY_INSTANTIATE_EVENT = "Instantiate";

		//DefaultGate for inclusive Gateway
		public const string BPMN_GATEWAY_DEFAULTGATE_INCLUSIVE = "DefaultGate";

		//IncomingCondition for complex Gateway
		public const string BPMN_GATEWAY_INCOMINGCONDITION_COMPLEX = "IncomingCondition";

		//OutgoingCondition for complex Gateway
		public const string BPMN_GATEWAY_OUTGOINGCONDITION_COMPLEX = "OutgoingCondition";

		///Element Name for Swimlanes
		public const string BPMN_SWIMLANE = "Swimlane";

		//Name for the Swimlane Element
		public const string BPMN_SWIMLANE_NAME = "Name";

		//SwimlaneType for the Swimlane Element
		public const string BPMN_SWIMLANE_SWIMLANETYPE = "SwimlaneType";

		/// <summary>
		/// SwimlaneType value. It has the same text as the element name BPMN_POOL and the Pool
		/// attributes.
		/// </summary>
		public const string BPMN_SWIMLANE_SWIMLANETYPE_POOL = "Pool";

		/// <summary>
		/// SwimlaneType value. It has the same text as the element name BPMN_LANE.
		/// </summary>
		public const string BPMN_SWIMLANE_SWIMLANETYPE_LANE = "Lane";

		///Element Name for Pools
		public const string BPMN_POOL = "Pool";

		//ProcessRef for the Pool Element
		public const string BPMN_POOL_PROCESSREF = "ProcessRef";

		//ParticipantRef for the Pool Element
		public const string BPMN_POOL_PARTICIPANTREF = "ParticipantRef";

		//Lanes for the Pool Element
		public const string BPMN_POOL_LANES = "Lanes";

		//BoundaryVisible for the Pool Element
		public const string BPMN_POOL_BOUNDARYVISIBLE = "BoundaryVisible";

        //MainPool for the Pool Element
        public const string BPMN_POOL_MAINPOOL = "MainPool";

		///Element Name for Lanes
		public const string BPMN_LANE = "Lane";

		//Lanes (recursive containment) for the Lane Element
		public const string BPMN_LANE_LANES = "Lanes";

		//ParentPool for the Lane Element
		public const string BPMN_LANE_PARENTPOOL = "ParentPool";

		//ParentLane for the Lane Element
		public const string BPMN_LANE_PARENTLANE = "ParentLane";

		//Element Name for Artifacts
		public const string BPMN_ARTIFACT = "Artifact";

		//ArtifactType for the Artifact Element
		public const string BPMN_ARTIFACT_ARTIFACTTYPE = "ArtifactType";

		/// <summary>
		/// ArtifactType value. It has the same text as the element name BPMN_DATAOBJECT.
		/// </summary>
		public const string BPMN_ARTIFACT_ARTIFACTTYPE_DATAOBJECT = "DataObject";

		/// <summary>
		/// ArtifactType value. It has the same text as the element name BPMN_GROUP.
		/// </summary>
		public const string BPMN_ARTIFACT_ARTIFACTTYPE_GROUP = "Group";

		/// <summary>
		/// ArtifactType value. It is shorter than the element name BPMN_TEXTANNOTATION, so the two
		/// never match.
		/// </summary>
		public const string BPMN_ARTIFACT_ARTIFACTTYPE_ANNOTATION = "Annotation";
		
		//Pool for the Artifact Element
		public const string BPMN_ARTIFACT_POOL = "Pool";
		
		//Lanes for the Artifact Element
		public const string BPMN_ARTIFACT_LANES = "Lanes";

		//Element Name for DataObjects
		public const string BPMN_DATAOBJECT = "DataObject";

		//Name for the DataObject Element
		public const string BPMN_DATAOBJECT_NAME = "Name";

		//State for the DataObject Element
		public const string BPMN_DATAOBJECT_STATE = "State";

		//Properties for the DataObject Element
		public const string BPMN_DATAOBJECT_PROPERTIES = "Properties";

		///Element Name for TextAnnotations
		public const string BPMN_TEXTANNOTATION = "TextAnnotation";

		//Text for the TextAnnotation Element
		public const string BPMN_TEXTANNOTATION_TEXT = "Text";

		///Element Name for Groups
		public const string BPMN_GROUP = "Group";

		//CategoryRef for the Group Element
		public const string BPMN_GROUP_CATEGORYREF = "CategoryRef";

		//GraphicalElements for the Group Element
		public const string BPMN_GROUP_GRAPHICALELEMENTS = "GraphicalElements";

		//Element Name for ConnectingObjects 
		public const string BPMN_CONNECTINGOBJECT = "ConnectingObject";

		//Name for the ConnectingObject Element
		public const string BPMN_CONNECTINGOBJECT_NAME = "Name";

		//SourceRef for the ConnectingObject Element
		public const string BPMN_CONNECTINGOBJECT_SOURCEREF = "SourceRef";

		//TargetRef for the ConnectingObject Element
		public const string BPMN_CONNECTINGOBJECT_TARGETREF = "TargetRef";

		//Element Name for SequenceFlows
		public const string BPMN_SEQUENCEFLOW = "SequenceFlow";

		//ConditionType for the SequenceFlow Element
		public const string BPMN_SEQUENCEFLOW_CONDITIONTYPE = "ConditionType";

		/// <summary>
		/// ConditionType value.
		/// </summary>
		public const string BPMN_SEQUENCEFLOW_CONDITIONTYPE_NONE = "None";

		/// <summary>
		/// ConditionType value. ConditionExpression goes with it.
		/// </summary>
		public const string BPMN_SEQUENCEFLOW_CONDITIONTYPE_EXPRESSION = "Expression";

		/// <summary>
		/// ConditionType value.
		/// </summary>
		public const string BPMN_SEQUENCEFLOW_CONDITIONTYPE_DEFAULT = "Default";

		//ConditionExpression for the SequenceFlow Element
		public const string BPMN_SEQUENCEFLOW_CONDITIONEXPRESSION_EXPRESSION = "ConditionExpression";

		//Element Name for MessageFlows
		public const string BPMN_MESSAGEFLOW = "MessageFlow";

		//MessageRef for the MessageFlow Element
		public const string BPMN_MESSAGEFLOW_MESSAGEREF = "MessageRef";

		//Element Name for Associations
		public const string BPMN_ASSOCIATION = "Association";

		//Direction for the Association Element
		public const string BPMN_ASSOCIATION_DIRECTION = "Direction";

		/// <summary>
		/// Direction value.
		/// </summary>
		public const string BPMN_ASSOCIATION_DIRECTION_NONE = "None";

		/// <summary>
		/// Direction value.
		/// </summary>
		public const string BPMN_ASSOCIATION_DIRECTION_ONE = "One";

		/// <summary>
		/// Direction value.
		/// </summary>
		public const string BPMN_ASSOCIATION_DIRECTION_BOTH = "Both";

		///Element Name for ArtifactInputs
		public const string BPMN_ARTIFACTINPUT = "ArtifactInput";

		//ArtifactRef for the ArtifactInput Element
		public const string BPMN_ARTIFACTINPUT_ARTIFACTREF = "ArtifactRef";

		//RequiredForStart for the ArtifactInput Element
		public const string BPMN_ARTIFACTINPUT_REQUIREDFORSTART = "RequiredForStart";

		//Element Name for ArtifactOutputs
		public const string BPMN_ARTIFACTOUTPUT = "ArtifactOutput";

		//ArtifactRef for the ArtifactOutput Element
		public const string BPMN_ARTIFACTOUTPUT_ARTIFACTREF = "ArtifactRef";

		//ProduceAtCompletion for the ArtifactOutput Element
		public const string BPMN_ARTIFACTOUTPUT_PRODUCEATCOMPLETION = "ProduceAtCompletion";

		//Element Name for Assignments
		public const string BPMN_ASSIGNMENT = "Assignment";

		//TargetType for the Assignment Element
		public const string BPMN_ASSIGNMENT_TARGETTYPE = "TargetType";

		/// <summary>
		/// TargetType value. It has the same text as the element name BPMN_PROPERTY.
		/// </summary>
		public const string BPMN_ASSIGNMENT_TARGETTYPE_PROPERTY = "Property";

		/// <summary>
		/// TargetType value. It has the same text as the element name BPMN_VARIABLE.
		/// </summary>
		public const string BPMN_ASSIGNMENT_TARGETTYPE_VARIABLE = "Variable";

		//To - Property for the Assignment Element
		public const string BPMN_ASSIGNMENT_TO_PROPERTY = "To";

		//To - Variable for the Assignment Element
		public const string BPMN_ASSIGNMENT_TO_VARIABLE = "To";

		//SourceType for the Assignment Element
		public const string BPMN_ASSIGNMENT_SOURCETYPE = "SourceType";

		/// <summary>
		/// SourceType value. It has the same text as the element name BPMN_EXPRESSION.
		/// </summary>
		public const string BPMN_ASSIGNMENT_SOURCETYPE_EXPRESSION = "Expression";

		/// <summary>
		/// SourceType value.
		/// </summary>
		public const string BPMN_ASSIGNMENT_SOURCETYPE_VARIABLE = "Variable";

		//From - Expression for the Assignment Element
		public const string BPMN_ASSIGNMENT_FROM_EXPRESSION = "From";

		//From - Variable for the Assignment Element
		public const string BPMN_ASSIGNMENT_FROM_VARIABLE = "From";

		//AssignTime for the Assignment Element
		public const string BPMN_ASSIGNMENT_ASSIGNTIME = "AssignTime";

		/// <summary>
		/// AssignTime value.
		/// </summary>
		public const string BPMN_ASSIGNMENT_ASSIGNTIME_START = "Start";

		/// <summary>
		/// AssignTime value.
		/// </summary>
		public const string BPMN_ASSIGNMENT_ASSIGNTIME_END = "End";

		///Element Name for Category
		public const string BPMN_CATEGORY = "Category";

		//Name for the Category element
		public const string BPMN_CATEGORY_NAME = "Name";

		///Element Name for Condition
		public const string BPMN_CONDITION = "Condition";

		//Name for the Condition element
		public const string BPMN_CONDITION_NAME = "Name";

		//ConditionExpression for the Condition element
		public const string BPMN_CONDITION_CONDITIONEXPRESSION = "ConditionExpression";

		///Element Name for Entity
		public const string BPMN_ENTITY = "Entity";

		//Name for the Entity element
		public const string BPMN_ENTITY_NAME = "Name";

		//Element Name for EventDetail
		public const string BPMN_EVENTDETAIL = "EventDetail";

		//Event type for the EventDetail element
		public const string BPMN_EVENTDETAIL_EVENTDETAILTYPE = "EventDetailType";

		/// <summary>
		/// EventDetailType value. None and Multiple sit higher up in this class.
		/// </summary>
		public const string BPMN_EVENTDETAIL_EVENTDETAILTYPE_MESSAGE = "Message";

		/// <summary>
		/// EventDetailType value. TimeDate and TimeCycle go with it.
		/// </summary>
		public const string BPMN_EVENTDETAIL_EVENTDETAILTYPE_TIMER = "Timer";

		/// <summary>
		/// EventDetailType value. ErrorCode goes with it.
		/// </summary>
		public const string BPMN_EVENTDETAIL_EVENTDETAILTYPE_ERROR = "Error";

		/// <summary>
		/// EventDetailType value. ConditionRef goes with it.
		/// </summary>
		public const string BPMN_EVENTDETAIL_EVENTDETAILTYPE_CONDITIONAL = "Conditional";

		/// <summary>
		/// EventDetailType value.
		/// </summary>
		public const string BPMN_EVENTDETAIL_EVENTDETAILTYPE_LINK = "Link";

		/// <summary>
		/// EventDetailType value. It has the same text as the element name BPMN_SIGNAL.
		/// </summary>
		public const string BPMN_EVENTDETAIL_EVENTDETAILTYPE_SIGNAL = "Signal";

		/// <summary>
		/// EventDetailType value. ActivityRef goes with it.
		/// </summary>
		public const string BPMN_EVENTDETAIL_EVENTDETAILTYPE_COMPENSATION = "Compensation";

		/// <summary>
		/// EventDetailType value.
		/// </summary>
		public const string BPMN_EVENTDETAIL_EVENTDETAILTYPE_CANCEL = "Cancel";

		/// <summary>
		/// EventDetailType value.
		/// </summary>
		public const string BPMN_EVENTDETAIL_EVENTDETAILTYPE_TERMINATE = "Terminate";

		//ConditionRef for the EventDetail element
		public const string BPMN_EVENTDETAIL_CONDITIONREF_CONDITIONAL = "ConditionRef";

		//ActivityRef for the EventDetail element
		public const string BPMN_EVENTDETAIL_ACTIVITYREF_COMPENSATION = "ActivityRef";

		//ErrorCode for the EventDetail element
		public const string BPMN_EVENTDETAIL_ERRORCODE_ERROR = "ErrorCode";

		//Name for the EventDetail element
		public const string BPMN_EVENTDETAIL_NAME_LINK = "Name";

		//MessageRef for the EventDetail element
		public const string BPMN_EVENTDETAIL_MESSAGEREF_MESSAGE = "MessageRef";

		//Implementation for the EventDetail element
		public const string BPMN_EVENTDETAIL_IMPLEMENTATION_MESSAGE = "Implementation";

		/// <summary>
		/// Message event detail Implementation value, with a space.
		/// </summary>
		public const string BPMN_EVENTDETAIL_IMPLEMENTATION_MESSAGE_WEBSERVICE = "Web Service";

		/// <summary>
		/// Message event detail Implementation value.
		/// </summary>
		public const string BPMN_EVENTDETAIL_IMPLEMENTATION_MESSAGE_OTHER = "Other";

		/// <summary>
		/// Message event detail Implementation value.
		/// </summary>
		public const string BPMN_EVENTDETAIL_IMPLEMENTATION_MESSAGE_UNSPECIFIED = "Unspecified";

		//SignalRef for the EventDetail element
		public const string BPMN_EVENTDETAIL_SIGNALREF_SIGNAL = "SignalRef";

		//TimeDate for the EventDetail element
		public const string BPMN_EVENTDETAIL_TIMEDATE_TIMER = "TimeDate";

		//TimeCycle for the EventDetail element
		public const string BPMN_EVENTDETAIL_TIMECYCLE_TIMER = "TimeCycle";

		//WebService for the EventDetail element
		public const string BPMN_EVENTDETAIL_WEBSERVICE_MESSAGE = "WebService";

		//Element Name for Expressions
		public const string BPMN_EXPRESSION = "Expression";

		//ExpressionBody for the Expression Element
		public const string BPMN_EXPRESSION_EXPRESSIONBODY = "ExpressionBody";

		//ExpressionLanguage for the Expression Element
		public const string BPMN_EXPRESSION_EXPRESSIONLANGUAGE = "ExpressionLanguage";

		//Element Name for Gates
		public const string BPMN_GATE = "Gate";

		//GateId for the Gate Element
		public const string BPMN_GATE_GATEID = "GateId";

		//OutgoingSequenceFlowRef for the Gate Element
		public const string BPMN_GATE_OUTGOINGSEQUENCEFLOWREF = "OutgoingSequenceFlowRef";

		//Assignments for the Gate Element
		public const string BPMN_GATE_ASSIGNMENTS = "Assignments";

		//Element Name for InputSets
		public const string BPMN_INPUTSET = "InputSet";

		//ArtifactInputs for the InputSet Element
		public const string BPMN_INPUTSET_ARTIFACTINPUTS = "ArtifactInputs";

		//PropertyInputs for the InputSet Element
		public const string BPMN_INPUTSET_PROPERTYINPUTS = "PropertyInputs";

		//Element Name for Message
		public const string BPMN_MESSAGE = "Message";

		//Name for the Message element
		public const string BPMN_MESSAGE_NAME = "Name";

		//Properties for the Message element
		public const string BPMN_MESSAGE_PROPERTIES = "Properties";

		//FromRef for the Message element
		public const string BPMN_MESSAGE_FROMREF = "FromRef";

		//ToRef for the Message element
		public const string BPMN_MESSAGE_TOREF = "ToRef";

		//Element Name for Object
		public const string BPMN_OBJECT = "Object";

		//Id for the Object Element
		public const string BPMN_OBJECT_ID = "Id";

		//Element Name for OutputSets
		public const string BPMN_OUTPUTSET = "OutputSet";

		//ArtifactOutputs for the OutputSet Element
		public const string BPMN_OUTPUTSET_ARTIFACTOUTPUTS = "ArtifactOutputs";

		//PropertyOutputs for the OutputSet Element
		public const string BPMN_OUTPUTSET_PROPERTYOUTPUTS = "PropertyOutputs";

		//Element Name for Participant
		public const string BPMN_PARTICIPANT = "Participant";

		//ParticipantType for the Participant element
		public const string BPMN_PARTICIPANT_PARTICIPANTTYPE = "ParticipantType";

		/// <summary>
		/// ParticipantType value. RoleRef goes with it, and it has the same text as the element
		/// name BPMN_ROLE.
		/// </summary>
		public const string BPMN_PARTICIPANT_PARTICIPANTTYPE_ROLE = "Role";

		/// <summary>
		/// ParticipantType value. EntityRef goes with it, and it has the same text as the element
		/// name BPMN_ENTITY.
		/// </summary>
		public const string BPMN_PARTICIPANT_PARTICIPANTTYPE_ENTITY = "Entity";

		//RoleRef for the Partipant element
		public const string BPMN_PARTICIPANT_ROLEREF_ROLE = "RoleRef";

		//EntityRef for the Partipant element
		public const string BPMN_PARTICIPANT_ENTITYREF_ENTITY = "EntityRef";

		//Element Name for Property
		public const string BPMN_PROPERTY = "Property";

		//Name for the Property element
		public const string BPMN_PROPERTY_NAME = "Name";

		//Type for the Property element
		public const string BPMN_PROPERTY_TYPE = "Type";

		//Value for the Property element
		public const string BPMN_PROPERTY_VALUE = "Value";

		//Correlation for the Property element
		public const string BPMN_PROPERTY_CORRELATION = "Correlation";

		//Element Name for Role
		public const string BPMN_ROLE = "Role";

		//Name for the Role element
		public const string BPMN_ROLE_NAME = "Name";

		///Element Name for Signal
		public const string BPMN_SIGNAL = "Signal";

		//Name for the Signal element
		public const string BPMN_SIGNAL_NAME = "Name";

		//Properties for the Signal element
		public const string BPMN_SIGNAL_PROPERTIES = "Properties";

		//Element Name for TimeDateExpressions
		public const string BPMN_TIMEDATEEXPRESSION = "TimeDateExpression";

		//ExpressionBody for the TimeDateExpression Element
		public const string BPMN_TIMEDATEEXPRESSION_EXPRESSIONBODY = "ExpressionBody";

		//ExpressionLanguage for the TimeDateExpression Element
		public const string BPMN_TIMEDATEEXPRESSION_EXPRESSIONLANGUAGE = "ExpressionLanguage";

		//Element Name for Transactions
		public const string BPMN_TRANSACTION = "Transaction";

		//TransactionId for the Transaction Element
		public const string BPMN_TRANSACTION_TRANSACTIONID = "TransactionId";

		//TransactionProtocol for the Transaction Element
		public const string BPMN_TRANSACTION_TRANSACTIONPROTOCOL = "TransactionProtocol";

		//TransactionMethod for the Transaction Element
		public const string BPMN_TRANSACTION_TRANSACTIONMETHOD = "TransactionMethod";

		/// <summary>
		/// TransactionMethod value.
		/// </summary>
		public const string BPMN_TRANSACTION_TRANSACTIONMETHOD_COMPENSATE = "Compensate";

		/// <summary>
		/// TransactionMethod value.
		/// </summary>
		public const string BPMN_TRANSACTION_TRANSACTIONMETHOD_STORE = "Store";

		/// <summary>
		/// TransactionMethod value.
		/// </summary>
		public const string BPMN_TRANSACTION_TRANSACTIONMETHOD_IMAGE = "Image";

		//Element Name for WebService
		public const string BPMN_WEBSERVICE = "WebService";

		//ParticipantRef for the WebSevice Element
		public const string BPMN_WEBSERVICE_PARTICIPANTREF = "ParticipantRef";

		//Interface for the WebService element
		public const string BPMN_WEBSERVICE_INTERFACE = "Interface";

		//Operation for the WebService element
		public const string BPMN_WEBSERVICE_OPERATION = "Operation";

		//Element Name for Variables
		public const string BPMN_VARIABLE = "Variable";

		//Name for the Variable Element
		public const string BPMN_VARIABLE_NAME = "Name";

		//Part for the Variable Element
		public const string BPMN_VARIABLE_PART = "Part";

		//Query for the Variable Element
		public const string BPMN_VARIABLE_QUERY = "Query";


		//Text-Format
		public const string BPMN_STRING = "String";

		//Number-Format
		public const string BPMN_INTEGER = "Integer";

		//Date-Format
		public const string BPMN_DATE = "Date";

		//Boolean Format
		public const string BPMN_BOOLEAN = "Boolean";

		//Repository Format
		public const string BPMN_REPOSITORY = "Repository";

		//Number Format
		public const string BPMN_NUMBER = "Number";

		//String enumeration Format
		public const string BPMN_STRINGENUM = "StringEnum";
	}
}
