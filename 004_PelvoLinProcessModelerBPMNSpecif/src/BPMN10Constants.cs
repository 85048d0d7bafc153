/*
 * Gathers the element names, attribute keys and allowed attribute values of a BPMN 1.0 process
 * model as compile-time string constants, so code that reads or writes model elements refers to
 * each text by one name. The constants are grouped by element: first the element's own name, then
 * its attribute keys, then the allowed values of each enumerated attribute. A name's suffix
 * repeats the value under which a key applies; for example, TIMEDATE_TIMER sits under the Timer
 * trigger. Many constants share the same text, such as "Name", "Id", "Gates" or "Message", so a
 * string read from a model cannot show which constant it matched, only which text. There is no
 * state, no behaviour and no call order to respect.
 */
namespace PelvoLin.ProcessModeler.BPMNSpecification
{
    /// <summary>
    /// Holds only public const fields, so members are reached through the type name and no instance
    /// is ever needed. C# copies const values into each referencing assembly at compile time, so
    /// changing a text here reaches other assemblies only after they are rebuilt.
    /// </summary>
    public sealed class BPMN10Constants
    {
        /// <summary>
        /// Holds the plain text "1.0", apart from the Diagram "Version" key below, which names an
        /// attribute rather than holding a value.
        /// </summary>
        public const string BPMN_VERSION = "1.0";

        /// <summary>
        /// Generic keys used by most elements. Element-specific keys further down, such as
        /// BPMN_DIAGRAM_ID, BPMN_OBJECT_ID or BPMN_PROCESS_DOCUMENTATION, carry the same texts
        /// "Id", "Name" and "Documentation", so either constant matches the same attribute text.
        /// </summary>
        public const string BPMN_ID = "Id";
        public const string BPMN_NAME = "Name";
        public const string BPMN_DOCUMENTATION = "Documentation";

        /// <summary>
        /// Gateway keys declared ahead of BPMN_GATEWAY itself. The texts "Gates" and "DefaultGate"
        /// are declared again for each gateway type further down, all equal to these.
        /// </summary>
        public const string BPMN_GATEWAY_GATES = "Gates";
        public const string BPMN_GATEWAY_DEFAULTGATE = "DefaultGate";

        /// <summary>
        /// The Implementation key and its "Other" value. The event, trigger, result and task groups
        /// repeat both texts, together with the values "Web Service" and "Unspecified".
        /// </summary>
        public const string BPMN_IMPLEMENTATION = "Implementation";
        public const string BPMN_IMPLEMENTATION_OTHER = "Other";

        /// <summary>
        /// The Diagram element name followed by its attribute keys. CreationDate and
        /// ModificationDate are only key names here; nothing in this class fixes the format of the
        /// values stored under them.
        /// </summary>
        public const string BPMN_DIAGRAM = "Diagram";
        public const string BPMN_DIAGRAM_ID = "Id";
        public const string BPMN_DIAGRAM_NAME = "Name";
        public const string BPMN_DIAGRAM_VERSION = "Version";
        public const string BPMN_DIAGRAM_AUTHOR = "Author";
        public const string BPMN_DIAGRAM_LANGUAGE = "Language";
        public const string BPMN_DIAGRAM_EXPRESSIONLANGUAGE = "ExpressionLanguage";
        public const string BPMN_DIAGRAM_QUERYLANGUAGE = "QueryLanguage";
        public const string BPMN_DIAGRAM_CREATIONDATE = "CreationDate";
        public const string BPMN_DIAGRAM_MODIFICATIONDATE = "ModificationDate";
        public const string BPMN_DIAGRAM_POOLS = "Pools";
        public const string BPMN_DIAGRAM_DOCUMENTATION = "Documentation";

        /// <summary>
        /// Process keys. Id and Name repeat the generic texts at BPMN_ID and BPMN_NAME.
        /// </summary>
        public const string BPMN_PROCESS = "Process";
        public const string BPMN_PROCESS_ID = "Id";
        public const string BPMN_PROCESS_NAME = "Name";

        /// <summary>
        /// The ProcessType key and its four allowed values. "None" here is the same text as the
        /// None values of status, triggers, results, loop type, condition type, direction and task
        /// type, so a bare "None" does not show which attribute it came from.
        /// </summary>
        public const string BPMN_PROCESS_PROCESSTYPE = "ProcessType";
        public const string BPMN_PROCESS_PROCESSTYPE_NONE = "None";
        public const string BPMN_PROCESS_PROCESSTYPE_PRIVATE = "Private";
        public const string BPMN_PROCESS_PROCESSTYPE_ABSTRACT = "Abstract";
        public const string BPMN_PROCESS_PROCESSTYPE_COLLABORATION = "Collaboration";

        /// <summary>
        /// Eight status values that match, text for text, the activity status list at
        /// BPMN_ACTIVITY_STATUS_*. A comparison against either list therefore gives the same
        /// result.
        /// </summary>
        public const string BPMN_PROCESS_STATUS = "Status";
        public const string BPMN_PROCESS_STATUS_NONE = "None";
        public const string BPMN_PROCESS_STATUS_READY = "Ready";
        public const string BPMN_PROCESS_STATUS_ACTIVE = "Active";
        public const string BPMN_PROCESS_STATUS_CANCELLED = "Cancelled";
        public const string BPMN_PROCESS_STATUS_ABORTING = "Aborting";
        public const string BPMN_PROCESS_STATUS_ABORTED = "Aborted";
        public const string BPMN_PROCESS_STATUS_COMPLETING = "Completing";
        public const string BPMN_PROCESS_STATUS_COMPLETED = "Completed";

        public const string BPMN_PROCESS_GRAPHICALELEMENTS = "GraphicalElements";
        public const string BPMN_PROCESS_ASSIGNMENTS = "Assignments";
        public const string BPMN_PROCESS_PROPERTIES = "Properties";

        /// <summary>
        /// The AdHoc key. The two keys that follow have a TRUE suffix in their names, which places
        /// them under AdHoc being true. Their values are the plain key texts "AdHocOrdering" and
        /// "AdHocCompletionCondition", not booleans.
        /// </summary>
        public const string BPMN_PROCESS_ADHOC = "AdHoc";

        public const string BPMN_PROCESS_ADHOCORDERING_TRUE = "AdHocOrdering";
        /// <summary>
        /// The ordering values "Sequential" and "Parallel" are the same texts as the embedded
        /// sub-process ordering and the multi-instance MI_Ordering values.
        /// </summary>
        public const string BPMN_PROCESS_ADHOCORDERING_TRUE_SEQUENTIAL = "Sequential";
        public const string BPMN_PROCESS_ADHOCORDERING_TRUE_PARALLEL = "Parallel";

        public const string BPMN_PROCESS_ADHOCCOMPLETIONCONDITION_TRUE = "AdHocCompletionCondition";
        /// <summary>
        /// Keys only. No constant here limits the values stored under SuppressJoinFailure or
        /// EnableInstanceCompensation.
        /// </summary>
        public const string BPMN_PROCESS_SUPPRESSJOINFAILURE = "SuppressJoinFailure";
        public const string BPMN_PROCESS_ENABLEINSTANCECOMPENSATION = "EnableInstanceCompensation";

        public const string BPMN_PROCESS_CATEGORIES = "Categories";
        public const string BPMN_PROCESS_DOCUMENTATION = "Documentation";

        /// <summary>
        /// Keys shared by graphical objects. Categories and Documentation repeat the process-level
        /// texts.
        /// </summary>
        public const string BPMN_GRAPHICALOBJECT = "GraphicalObject";
        public const string BPMN_GRAPHICALOBJECT_ID = "Id";
        public const string BPMN_GRAPHICALOBJECT_CATEGORIES = "Categories";
        public const string BPMN_GRAPHICALOBJECT_DOCUMENTATION = "Documentation";

        /// <summary>
        /// FlowObject keys. Pool and Lanes have the same texts as BPMN_ARTIFACT_POOL,
        /// BPMN_ARTIFACT_LANES and BPMN_POOL_LANES, and "Pool" also equals BPMN_POOL.
        /// </summary>
        public const string BPMN_FLOWOBJECT = "FlowObject";
        public const string BPMN_FLOWOBJECT_NAME = "Name";
        public const string BPMN_FLOWOBJECT_ASSIGNMENTS = "Assignments";

        public const string BPMN_FLOWOBJECT_POOL = "Pool";
        public const string BPMN_FLOWOBJECT_LANES = "Lanes";

        /// <summary>
        /// The EventType values are "Start", "End" and "Intermediate", while the element names
        /// below are "StartEvent", "EndEvent" and "IntermediateEvent". The two sets differ in text
        /// and cannot be swapped for each other.
        /// </summary>
        public const string BPMN_EVENT = "Event";

        public const string BPMN_EVENT_EVENTTYPE = "EventType";
        public const string BPMN_EVENT_EVENTTYPE_START = "Start";
        public const string BPMN_EVENT_EVENTTYPE_END = "End";
        public const string BPMN_EVENT_EVENTTYPE_INTERMEDIATE = "Intermediate";

        /// <summary>
        /// The start event Trigger key and its six values. The groups after it hold the keys that
        /// apply under one trigger value, each named with that value as its suffix; for example,
        /// TimeDate and TimeCycle sit under Timer.
        /// </summary>
        public const string BPMN_STARTEVENT = "StartEvent";
        public const string BPMN_STARTEVENT_TRIGGER = "Trigger";

        public const string BPMN_STARTEVENT_TRIGGER_NONE = "None";
        public const string BPMN_STARTEVENT_TRIGGER_MESSAGE = "Message";
        public const string BPMN_STARTEVENT_TRIGGER_TIMER = "Timer";
        public const string BPMN_STARTEVENT_TRIGGER_RULE = "Rule";
        public const string BPMN_STARTEVENT_TRIGGER_LINK = "Link";
        public const string BPMN_STARTEVENT_TRIGGER_MULTIPLE = "Multiple";

        /// <summary>
        /// There are two spellings here. The Implementation value is "Web Service" with a space,
        /// while the web service key is "WebService" without one, so an ordinal comparison between
        /// the two texts never succeeds.
        /// </summary>
        public const string BPMN_STARTEVENT_MESSAGE_MESSAGE = "Message";
        public const string BPMN_STARTEVENT_IMPLEMENTATION_MESSAGE = "Implementation";
        public const string BPMN_STARTEVENT_IMPLEMENTATION_MESSAGE_WEBSERVICE = "Web Service";
        public const string BPMN_STARTEVENT_IMPLEMENTATION_MESSAGE_OTHER = "Other";
        public const string BPMN_STARTEVENT_IMPLEMENTATION_MESSAGE_UNSPECIFIED = "Unspecified";
        public const string BPMN_STARTEVENT_WEBSERVICE_MESSAGE = "WebService";
        
        public const string BPMN_STARTEVENT_TIMEDATE_TIMER = "TimeDate";
        public const string BPMN_STARTEVENT_TIMECYCLE_TIMER = "TimeCycle";

        /// <summary>
        /// The Rule trigger has the single key "RuleName", and the intermediate event and start
        /// trigger groups repeat it.
        /// </summary>
        public const string BPMN_STARTEVENT_RULENAME_RULE = "RuleName";
        
        /// <summary>
        /// The Link trigger carries two keys, LinkId and ProcessRef. The same pair recurs for end
        /// events, intermediate events, start triggers, end results and intermediate triggers.
        /// </summary>
        public const string BPMN_STARTEVENT_LINKID_LINK = "LinkId";
        public const string BPMN_STARTEVENT_PROCESSREF_LINK = "ProcessRef";

        /// <summary>
        /// The Triggers key pairs with the Multiple value. The StartTrigger group below has no
        /// Multiple or None value and no Triggers key.
        /// </summary>
        public const string BPMN_STARTEVENT_TRIGGERS_MULTIPLE = "Triggers";

        /// <summary>
        /// The end event Result key has eight values. The two it has beyond the EndResult list are
        /// None and Multiple.
        /// </summary>
        public const string BPMN_ENDEVENT = "EndEvent";
        public const string BPMN_ENDEVENT_RESULT = "Result";
        
        public const string BPMN_ENDEVENT_RESULT_NONE = "None";
        public const string BPMN_ENDEVENT_RESULT_MESSAGE = "Message";
        public const string BPMN_ENDEVENT_RESULT_ERROR = "Error";
        public const string BPMN_ENDEVENT_RESULT_CANCEL = "Cancel";
        public const string BPMN_ENDEVENT_RESULT_COMPENSATION = "Compensation";
        public const string BPMN_ENDEVENT_RESULT_LINK = "Link";
        public const string BPMN_ENDEVENT_RESULT_TERMINATE = "Terminate";
        public const string BPMN_ENDEVENT_RESULT_MULTIPLE = "Multiple";

        public const string BPMN_ENDEVENT_MESSAGE_MESSAGE = "Message";
        public const string BPMN_ENDEVENT_IMPLEMENTATION_MESSAGE = "Implementation";
        public const string BPMN_ENDEVENT_IMPLEMENTATION_MESSAGE_WEBSERVICE = "Web Service";
        public const string BPMN_ENDEVENT_IMPLEMENTATION_MESSAGE_OTHER = "Other";
        public const string BPMN_ENDEVENT_IMPLEMENTATION_MESSAGE_UNSPECIFIED = "Unspecified";
        public const string BPMN_ENDEVENT_WEBSERVICE_MESSAGE = "WebService";
        
        /// <summary>
        /// The Error result carries ErrorCode. The Compensation result carries the key "Activity",
        /// which is the same text as the element name BPMN_ACTIVITY.
        /// </summary>
        public const string BPMN_ENDEVENT_ERRORCODE_ERROR = "ErrorCode";
        
        public const string BPMN_ENDEVENT_ACTIVITY_COMPENSATION = "Activity";
        
        public const string BPMN_ENDEVENT_LINKID_LINK = "LinkId";
        public const string BPMN_ENDEVENT_PROCESSREF_LINK = "ProcessRef";

        /// <summary>
        /// The Results key pairs with the Multiple result. BPMN_ENDRESULT has no such key.
        /// </summary>
        public const string BPMN_ENDEVENT_RESULTS_MULTIPLE = "Results";
        
        /// <summary>
        /// The intermediate event Trigger key has nine values. These include all six start event
        /// triggers and add Error, Cancel and Compensation.
        /// </summary>
        public const string BPMN_INTERMEDIATEEVENT = "IntermediateEvent";
        public const string BPMN_INTERMEDIATEEVENT_TRIGGER = "Trigger";

        public const string BPMN_INTERMEDIATEEVENT_TRIGGER_NONE = "None";
        public const string BPMN_INTERMEDIATEEVENT_TRIGGER_MESSAGE = "Message";
        public const string BPMN_INTERMEDIATEEVENT_TRIGGER_TIMER = "Timer";
        public const string BPMN_INTERMEDIATEEVENT_TRIGGER_ERROR = "Error";
        public const string BPMN_INTERMEDIATEEVENT_TRIGGER_CANCEL = "Cancel";
        public const string BPMN_INTERMEDIATEEVENT_TRIGGER_LINK = "Link";
        public const string BPMN_INTERMEDIATEEVENT_TRIGGER_COMPENSATION = "Compensation";
        public const string BPMN_INTERMEDIATEEVENT_TRIGGER_RULE = "Rule";
        public const string BPMN_INTERMEDIATEEVENT_TRIGGER_MULTIPLE = "Multiple";

		/// <summary>
		/// The Target key for intermediate events. The same "Target" text appears as
		/// BPMN_CONNECTINGOBJECT_TARGET and BPMN_INTERMEDIATETRIGGER_TARGET.
		/// </summary>
		public const string BPMN_INTERMEDIATEEVENT_TARGET = "Target";
		
		public const string BPMN_INTERMEDIATEEVENT_MESSAGE_MESSAGE = "Message";
        public const string BPMN_INTERMEDIATEEVENT_IMPLEMENTATION_MESSAGE = "Implementation";
        public const string BPMN_INTERMEDIATEEVENT_IMPLEMENTATION_MESSAGE_WEBSERVICE = "Web Service";
        public const string BPMN_INTERMEDIATEEVENT_IMPLEMENTATION_MESSAGE_OTHER = "Other";
        public const string BPMN_INTERMEDIATEEVENT_IMPLEMENTATION_MESSAGE_UNSPECIFIED = "Unspecified";
        public const string BPMN_INTERMEDIATEEVENT_WEBSERVICE_MESSAGE = "WebService";
        
        /// <summary>
        /// Per-trigger keys for intermediate events. Each has the same text as its start event or
        /// end event counterpart, so only the surrounding element tells them apart.
        /// </summary>
        public const string BPMN_INTERMEDIATEEVENT_TIMEDATE_TIMER = "TimeDate";
        public const string BPMN_INTERMEDIATEEVENT_TIMECYCLE_TIMER = "TimeCycle";
        
        public const string BPMN_INTERMEDIATEEVENT_ERRORCODE_ERROR = "ErrorCode";
        
        public const string BPMN_INTERMEDIATEEVENT_ACTIVITY_COMPENSATION = "Activity";
        
        public const string BPMN_INTERMEDIATEEVENT_RULENAME_RULE = "RuleName";
        
        public const string BPMN_INTERMEDIATEEVENT_LINKID_LINK = "LinkId";
        public const string BPMN_INTERMEDIATEEVENT_PROCESSREF_LINK = "ProcessRef";

        /// <summary>
        /// The Triggers key for the Multiple trigger, with the same text as
        /// BPMN_STARTEVENT_TRIGGERS_MULTIPLE.
        /// </summary>
        public const string BPMN_INTERMEDIATEEVENT_TRIGGERS_MULTIPLE = "Triggers";
        
        /// <summary>
        /// Activity keys. The ActivityType values are "Task" and "Sub-Process"; the second is
        /// hyphenated like BPMN_SUBPROCESS but unlike the key "SubProcessType".
        /// </summary>
        public const string BPMN_ACTIVITY = "Activity";
        public const string BPMN_ACTIVITY_ACTIVITYTYPE = "ActivityType";

        public const string BPMN_ACTIVITY_ACTIVITYTYPE_TASK = "Task";
        public const string BPMN_ACTIVITY_ACTIVITYTYPE_SUBPROCESS = "Sub-Process";

        public const string BPMN_ACTIVITY_STATUS = "Status";

        public const string BPMN_ACTIVITY_STATUS_NONE = "None";
        public const string BPMN_ACTIVITY_STATUS_READY = "Ready";
        public const string BPMN_ACTIVITY_STATUS_ACTIVE = "Active";
        public const string BPMN_ACTIVITY_STATUS_CANCELLED = "Cancelled";
        public const string BPMN_ACTIVITY_STATUS_ABORTING = "Aborting";
        public const string BPMN_ACTIVITY_STATUS_ABORTED = "Aborted";
        public const string BPMN_ACTIVITY_STATUS_COMPLETING = "Completing";
        public const string BPMN_ACTIVITY_STATUS_COMPLETED = "Completed";

        public const string BPMN_ACTIVITY_PROPERTIES = "Properties";

        /// <summary>
        /// InputSets, OutputSets and IORules are key names only; no constant describes the
        /// structure stored under them.
        /// </summary>
        public const string BPMN_ACTIVITY_INPUTSETS = "InputSets";
        public const string BPMN_ACTIVITY_OUTPUTSETS = "OutputSets";
        public const string BPMN_ACTIVITY_IORULES = "IORules";

        /// <summary>
        /// The StartQuantity key has the single value "1-n", which is the same text as
        /// BPMN_SEQUENCEFLOW_QUANTITY_1N. It is stored as text, not as a number.
        /// </summary>
        public const string BPMN_ACTIVITY_STARTQUANTITY = "StartQuantity";
        public const string BPMN_ACTIVITY_STARTQUANTITY_1N = "1-n";

        /// <summary>
        /// LoopType has three values. The keys that follow carry, as their suffix, the loop type
        /// they belong to.
        /// </summary>
        public const string BPMN_ACTIVITY_LOOPTYPE = "LoopType";
        public const string BPMN_ACTIVITY_LOOPTYPE_NONE = "None";
        public const string BPMN_ACTIVITY_LOOPTYPE_STANDARD = "Standard";
        public const string BPMN_ACTIVITY_LOOPTYPE_MULTIINSTANCE = "MultiInstance";

        /// <summary>
        /// Standard loops use LoopCondition, LoopCounter, LoopMaximum and TestTime. TestTime takes
        /// one of two values, "Before" or "After".
        /// </summary>
        public const string BPMN_ACTIVITY_LOOPCONDITION_STANDARD = "LoopCondition";

        public const string BPMN_ACTIVITY_LOOPCOUNTER_STANDARD = "LoopCounter";

        public const string BPMN_ACTIVITY_LOOPMAXIMUM_STANDARD = "LoopMaximum";

        public const string BPMN_ACTIVITY_TESTTIME_STANDARD = "TestTime";

        public const string BPMN_ACTIVITY_TESTTIME_STANDARD_BEFORE = "Before";
        public const string BPMN_ACTIVITY_TESTTIME_STANDARD_AFTER = "After";

        /// <summary>
        /// Multi-instance keys. MI_Ordering values "Sequential" and "Parallel" match the ad hoc
        /// ordering texts.
        /// </summary>
        public const string BPMN_ACTIVITY_MI_CONDITION_MULTIINSTANCE = "MI_Condition";

        /// <summary>
        /// The same "LoopCounter" text as BPMN_ACTIVITY_LOOPCOUNTER_STANDARD, so the key alone does
        /// not show the loop type.
        /// </summary>
        public const string BPMN_ACTIVITY_LOOPCOUNTER_MULTIINSTANCE = "LoopCounter";

        public const string BPMN_ACTIVITY_MI_ORDERING_MULTIINSTANCE = "MI_Ordering";
        public const string BPMN_ACTIVITY_MI_ORDERING_MULTIINSTANCE_SEQUENTIAL = "Sequential";
        public const string BPMN_ACTIVITY_MI_ORDERING_MULTIINSTANCE_PARALLEL = "Parallel";
        
        /// <summary>
        /// MI_FlowCondition has four values. ComplexMI_FlowCondition below is the key named for the
        /// Complex value.
        /// </summary>
        public const string BPMN_ACTIVITY_MI_FLOWCONDITION_MULTIINSTANCE = "MI_FlowCondition";
        public const string BPMN_ACTIVITY_MI_FLOWCONDITION_MULTIINSTANCE_NONE = "None";
        public const string BPMN_ACTIVITY_MI_FLOWCONDITION_MULTIINSTANCE_ONE = "One";
        public const string BPMN_ACTIVITY_MI_FLOWCONDITION_MULTIINSTANCE_ALL = "All";
        public const string BPMN_ACTIVITY_MI_FLOWCONDITION_MULTIINSTANCE_COMPLEX = "Complex";

        public const string BPMN_ACTIVITY_COMPLEXMI_FLOWCONDITION_MULTIINSTANCE = "ComplexMI_FlowCondition";
        
        /// <summary>
        /// Same text "Sub-Process" as BPMN_ACTIVITY_ACTIVITYTYPE_SUBPROCESS, so the element name
        /// and the activity type value compare equal.
        /// </summary>
        public const string BPMN_SUBPROCESS = "Sub-Process";

        /// <summary>
        /// Three sub-process types. Later keys suffixed EMBEDDED, INDEPENDENT or REFERENCE are
        /// named for the type they belong to.
        /// </summary>
        public const string BPMN_SUBPROCESS_SUBPROCESSTYPE = "SubProcessType";
        public const string BPMN_SUBPROCESS_SUBPROCESSTYPE_EMBEDDED = "Embedded";
        public const string BPMN_SUBPROCESS_SUBPROCESSTYPE_INDEPENDENT = "Independent";
		public const string BPMN_SUBPROCESS_SUBPROCESSTYPE_REFERENCE = "Reference";

        /// <summary>
        /// The IsATransaction key. BPMN_SUBPROCESS_TRANSACTION_TRUE, named with a TRUE suffix,
        /// holds "Transaction", the same text as BPMN_TRANSACTION.
        /// </summary>
        public const string BPMN_SUBPROCESS_ISATRANSACTION = "IsATransaction";
        public const string BPMN_SUBPROCESS_TRANSACTION_TRUE = "Transaction";

		/// <summary>
		/// Embedded sub-processes repeat the process-level texts GraphicalElements, AdHoc,
		/// AdHocOrdering and AdHocCompletionCondition, with the same two ordering values.
		/// </summary>
		public const string BPMN_SUBPROCESS_GRAPHICALELEMENTS_EMBEDDED = "GraphicalElements";

		public const string BPMN_SUBPROCESS_ADHOC_EMBEDDED = "AdHoc";
		
		public const string BPMN_SUBPROCESS_ADHOCORDERING_EMBEDDED = "AdHocOrdering";
		public const string BPMN_SUBPROCESS_ADHOCORDERING_EMBEDDED_SEQUENTIAL = "Sequential";
        public const string BPMN_SUBPROCESS_ADHOCORDERING_EMBEDDED_PARALLEL = "Parallel";
		
		public const string BPMN_SUBPROCESS_ADHOCCOMPLETIONCONDITION_EMBEDDED = "AdHocCompletionCondition";

        /// <summary>
        /// Independent sub-process keys. ProcessRef is the same text as the Link ProcessRef keys in
        /// the event groups.
        /// </summary>
        public const string BPMN_SUBPROCESS_DIAGRAMREF_INDEPENDENT = "DiagramRef";
        public const string BPMN_SUBPROCESS_PROCESSREF_INDEPENDENT = "ProcessRef";
        public const string BPMN_SUBPROCESS_INPUTPROPERTYMAPS_INDEPENDENT = "InputPropertyMaps";
        public const string BPMN_SUBPROCESS_OUTPUTPROPERTYMAPS_INDEPENDENT = "OutputPropertyMaps";

		/// <summary>
		/// The Reference sub-process type has the single key SubProcessRef.
		/// </summary>
		public const string BPMN_SUBPROCESS_SUBPROCESSREF_REFERENCE = "SubProcessRef";
		
		/// <summary>
		/// The TaskType key and its nine values. "Reference" and "None" also appear as values in
		/// other groups.
		/// </summary>
		public const string BPMN_TASK = "Task";
        public const string BPMN_TASK_TASKTYPE = "TaskType";
        public const string BPMN_TASK_TASKTYPE_SERVICE = "Service";
		public const string BPMN_TASK_TASKTYPE_RECEIVE = "Receive";
		public const string BPMN_TASK_TASKTYPE_SEND = "Send";
		public const string BPMN_TASK_TASKTYPE_USER = "User";
		public const string BPMN_TASK_TASKTYPE_SCRIPT = "Script";
		public const string BPMN_TASK_TASKTYPE_ABSTRACT = "Abstract";
		public const string BPMN_TASK_TASKTYPE_MANUAL = "Manual";
		public const string BPMN_TASK_TASKTYPE_REFERENCE = "Reference";
		public const string BPMN_TASK_TASKTYPE_NONE = "None";

        /// <summary>
        /// Service task keys. InMessage, OutMessage and Implementation recur for user tasks, and
        /// each task type with an Implementation key repeats the three implementation values and
        /// the "WebService" key.
        /// </summary>
        public const string BPMN_TASK_INMESSAGE_SERVICE = "InMessage";
		public const string BPMN_TASK_OUTMESSAGE_SERVICE = "OutMessage";
		public const string BPMN_TASK_IMPLEMENTATION_SERVICE = "Implementation";
		public const string BPMN_TASK_IMPLEMENTATION_SERVICE_WEBSERVICE = "Web Service";
		public const string BPMN_TASK_IMPLEMENTATION_SERVICE_OTHER = "Other";
		public const string BPMN_TASK_IMPLEMENTATION_SERVICE_UNSPECIFIED = "Unspecified";
		public const string BPMN_TASK_WEBSERVICE_SERVICE = "WebService";
		
		/// <summary>
		/// Receive task keys. Instantiate has the same text as BPMN_GATEWAY_INSTANTIATE_EVENT.
		/// </summary>
		public const string BPMN_TASK_MESSAGE_RECEIVE = "Message";
		public const string BPMN_TASK_INSTANTIATE_RECEIVE = "Instantiate";
		public const string BPMN_TASK_IMPLEMENTATION_RECEIVE = "Implementation";
		public const string BPMN_TASK_IMPLEMENTATION_RECEIVE_WEBSERVICE = "Web Service";
		public const string BPMN_TASK_IMPLEMENTATION_RECEIVE_OTHER = "Other";
		public const string BPMN_TASK_IMPLEMENTATION_RECEIVE_UNSPECIFIED = "Unspecified";
		public const string BPMN_TASK_WEBSERVICE_RECEIVE = "WebService";
		
		public const string BPMN_TASK_MESSAGE_SEND = "Message";		
		public const string BPMN_TASK_IMPLEMENTATION_SEND = "Implementation";
		public const string BPMN_TASK_IMPLEMENTATION_SEND_WEBSERVICE = "Web Service";
		public const string BPMN_TASK_IMPLEMENTATION_SEND_OTHER = "Other";
		public const string BPMN_TASK_IMPLEMENTATION_SEND_UNSPECIFIED = "Unspecified";
		public const string BPMN_TASK_WEBSERVICE_SEND = "WebService";
		
		/// <summary>
		/// Performers is declared for both user and manual tasks with the same text.
		/// </summary>
		public const string BPMN_TASK_PERFORMERS_USER = "Performers";
		public const string BPMN_TASK_INMESSAGE_USER = "InMessage";
		public const string BPMN_TASK_OUTMESSAGE_USER = "OutMessage";
		public const string BPMN_TASK_IMPLEMENTATION_USER = "Implementation";
		public const string BPMN_TASK_IMPLEMENTATION_USER_WEBSERVICE = "Web Service";
		public const string BPMN_TASK_IMPLEMENTATION_USER_OTHER = "Other";
		public const string BPMN_TASK_IMPLEMENTATION_USER_UNSPECIFIED = "Unspecified";
		public const string BPMN_TASK_WEBSERVICE_USER = "WebService";
		
		/// <summary>
		/// The script task key "Script" is the same text as its TaskType value
		/// BPMN_TASK_TASKTYPE_SCRIPT.
		/// </summary>
		public const string BPMN_TASK_SCRIPT_SCRIPT = "Script";
		
		public const string BPMN_TASK_PERFORMERS_MANUAL = "Performers";
		
		/// <summary>
		/// The Reference task type has the single key TaskRef.
		/// </summary>
		public const string BPMN_TASK_TASKREF_REFERENCE = "TaskRef";
		
		/// <summary>
		/// Four gateway types. "XOR", "OR" and "AND" are upper case while "Complex" is mixed case,
		/// so a case-sensitive comparison needs the exact form.
		/// </summary>
		public const string BPMN_GATEWAY = "Gateway";
		public const string BPMN_GATEWAY_GATEWAYTYPE = "GatewayType";

		public const string BPMN_GATEWAY_GATEWAYTYPE_XOR = "XOR";
		public const string BPMN_GATEWAY_GATEWAYTYPE_OR = "OR";
		public const string BPMN_GATEWAY_GATEWAYTYPE_COMPLEX = "Complex";
		public const string BPMN_GATEWAY_GATEWAYTYPE_AND = "AND";

		/// <summary>
		/// XOR gateways split into Data and Event. "Event" is the same text as the element name
		/// BPMN_EVENT.
		/// </summary>
		public const string BPMN_GATEWAY_XORTYPE_XOR = "XORType";
		public const string BPMN_GATEWAY_XORTYPE_XOR_DATA = "Data";
		public const string BPMN_GATEWAY_XORTYPE_XOR_EVENT = "Event";
		
		/// <summary>
		/// Data-based XOR keys: MarkerVisible, Gates and DefaultGate.
		/// </summary>
		public const string BPMN_GATEWAY_MARKERVISIBLE_DATA = "MarkerVisible";
		public const string BPMN_GATEWAY_GATES_DATA = "Gates";
        public const string BPMN_GATEWAY_DEFAULTGATE_DATA = "DefaultGate";
		
		/// <summary>
		/// The event-based XOR gateway has Instantiate and Gates but no DefaultGate constant.
		/// </summary>
		public const string BPMN_GATEWAY_INSTANTIATE_EVENT = "Instantiate";
		public const string BPMN_GATEWAY_GATES_EVENT = "Gates";
				
		/// <summary>
		/// The OR gateway has Gates and DefaultGate. The complex gateway below adds
		/// IncomingCondition and OutgoingCondition, and the AND gateway has only Gates.
		/// </summary>
		public const string BPMN_GATEWAY_GATES_OR = "Gates";
		public const string BPMN_GATEWAY_DEFAULTGATE_OR = "DefaultGate";
		
		public const string BPMN_GATEWAY_GATES_COMPLEX = "Gates";
		public const string BPMN_GATEWAY_INCOMINGCONDITION_COMPLEX = "IncomingCondition";
		public const string BPMN_GATEWAY_OUTGOINGCONDITION_COMPLEX = "OutgoingCondition";
		
		public const string BPMN_GATEWAY_GATES_AND = "Gates";
		
		/// <summary>
		/// The SwimlaneType values "Pool" and "Lane" are the same texts as the element names
		/// BPMN_POOL and BPMN_LANE.
		/// </summary>
		public const string BPMN_SWIMLANE = "Swimlane";
		public const string BPMN_SWIMLANE_NAME = "Name";
		public const string BPMN_SWIMLANE_SWIMLANETYPE = "SwimlaneType";
		public const string BPMN_SWIMLANE_SWIMLANETYPE_POOL = "Pool";
		public const string BPMN_SWIMLANE_SWIMLANETYPE_LANE = "Lane";
		
		/// <summary>
		/// Pool keys. Process and Participant have the same texts as the element names BPMN_PROCESS
		/// and BPMN_PARTICIPANT.
		/// </summary>
		public const string BPMN_POOL = "Pool";
		public const string BPMN_POOL_PROCESS = "Process";
		public const string BPMN_POOL_PARTICIPANT = "Participant";
		public const string BPMN_POOL_LANES = "Lanes";		
		public const string BPMN_POOL_BOUNDARYVISIBLE = "BoundaryVisible";
		
		/// <summary>
		/// A lane carries both a ParentPool key and a ParentLane key.
		/// </summary>
		public const string BPMN_LANE = "Lane";
		public const string BPMN_LANE_PARENTPOOL = "ParentPool";
		public const string BPMN_LANE_PARENTLANE = "ParentLane";
		
		/// <summary>
		/// Three artifact types. The value "Annotation" differs from the element name
		/// BPMN_TEXTANNOTATION, which is "TextAnnotation".
		/// </summary>
		public const string BPMN_ARTIFACT = "Artifact";
		public const string BPMN_ARTIFACT_ARTIFACTTYPE = "ArtifactType";
		public const string BPMN_ARTIFACT_ARTIFACTTYPE_DATAOBJECT = "DataObject";
		public const string BPMN_ARTIFACT_ARTIFACTTYPE_GROUP = "Group";
		public const string BPMN_ARTIFACT_ARTIFACTTYPE_ANNOTATION = "Annotation";

		public const string BPMN_ARTIFACT_POOL = "Pool";
		public const string BPMN_ARTIFACT_LANES = "Lanes";

		/// <summary>
		/// DataObject keys. RequiredForStart and ProducedAtCompletion are key names; no values are
		/// defined for them.
		/// </summary>
		public const string BPMN_DATAOBJECT = "DataObject";
		public const string BPMN_DATAOBJECT_NAME = "Name";
		public const string BPMN_DATAOBJECT_STATE = "State";
		public const string BPMN_DATAOBJECT_PROPERTIES = "Properties";

		public const string BPMN_DATAOBJECT_REQUIREDFORSTART = "RequiredForStart";
		public const string BPMN_DATAOBJECT_PRODUCEDATCOMPLETION = "ProducedAtCompletion";
		
		public const string BPMN_TEXTANNOTATION = "TextAnnotation";
		public const string BPMN_TEXTANNOTATION_TEXT = "Text";
		
		public const string BPMN_GROUP = "Group";
		public const string BPMN_GROUP_NAME = "Name";
		
		/// <summary>
		/// ConnectingObject keys Source and Target, shared in text with the intermediate Target
		/// keys.
		/// </summary>
		public const string BPMN_CONNECTINGOBJECT = "ConnectingObject";
		public const string BPMN_CONNECTINGOBJECT_NAME = "Name";
		public const string BPMN_CONNECTINGOBJECT_SOURCE = "Source";
		public const string BPMN_CONNECTINGOBJECT_TARGET = "Target";
		
		/// <summary>
		/// ConditionType takes None, Expression or Default. ConditionExpression is suffixed for
		/// Expression, and Quantity reuses the "1-n" text.
		/// </summary>
		public const string BPMN_SEQUENCEFLOW = "SequenceFlow";
		public const string BPMN_SEQUENCEFLOW_CONDITIONTYPE = "ConditionType";
		public const string BPMN_SEQUENCEFLOW_CONDITIONTYPE_NONE = "None";
		public const string BPMN_SEQUENCEFLOW_CONDITIONTYPE_EXPRESSION = "Expression";
		public const string BPMN_SEQUENCEFLOW_CONDITIONTYPE_DEFAULT = "Default";
		public const string BPMN_SEQUENCEFLOW_CONDITIONEXPRESSION_EXPRESSION = "ConditionExpression";
		public const string BPMN_SEQUENCEFLOW_QUANTITY = "Quantity";
		public const string BPMN_SEQUENCEFLOW_QUANTITY_1N = "1-n";
		
		/// <summary>
		/// The MessageFlow key "Message" has the same text as the element name BPMN_MESSAGE.
		/// </summary>
		public const string BPMN_MESSAGEFLOW = "MessageFlow";
		public const string BPMN_MESSAGEFLOW_MESSAGE = "Message";
		
		/// <summary>
		/// Association direction takes four values: None, To, From and Both.
		/// </summary>
		public const string BPMN_ASSOCIATION = "Association";
		public const string BPMN_ASSOCIATION_DIRECTION = "Direction";
		public const string BPMN_ASSOCIATION_DIRECTION_NONE = "None";
		public const string BPMN_ASSOCIATION_DIRECTION_TO = "To";
		public const string BPMN_ASSOCIATION_DIRECTION_FROM = "From";
		public const string BPMN_ASSOCIATION_DIRECTION_BOTH = "Both";

		/// <summary>
		/// TargetType and SourceType each select Property/Expression or Variable, but the key stays
		/// "To" or "From" either way. AssignTime values "Start" and "End" equal the EventType
		/// texts.
		/// </summary>
		public const string BPMN_ASSIGNMENT = "Assignment";
		public const string BPMN_ASSIGNMENT_TARGETTYPE = "TargetType";
		public const string BPMN_ASSIGNMENT_TARGETTYPE_PROPERTY = "Property";
		public const string BPMN_ASSIGNMENT_TARGETTYPE_VARIABLE = "Variable";
		public const string BPMN_ASSIGNMENT_TO_PROPERTY = "To";
		public const string BPMN_ASSIGNMENT_TO_VARIABLE = "To";
		public const string BPMN_ASSIGNMENT_SOURCETYPE = "SourceType";
		public const string BPMN_ASSIGNMENT_SOURCETYPE_EXPRESSION = "Expression";
		public const string BPMN_ASSIGNMENT_SOURCETYPE_VARIABLE = "Variable";
		public const string BPMN_ASSIGNMENT_FROM_EXPRESSION = "From";
		public const string BPMN_ASSIGNMENT_FROM_VARIABLE = "From";
		public const string BPMN_ASSIGNMENT_ASSIGNTIME = "AssignTime";
		public const string BPMN_ASSIGNMENT_ASSIGNTIME_START = "Start";
		public const string BPMN_ASSIGNMENT_ASSIGNTIME_END = "End";

		/// <summary>
		/// Entity and Expression element names. BPMN_EXPRESSION and its key
		/// BPMN_EXPRESSION_EXPRESSION are both "Expression".
		/// </summary>
		public const string BPMN_ENTITY = "Entity";
		public const string BPMN_ENTITY_NAME = "Name";

		public const string BPMN_EXPRESSION = "Expression";
		public const string BPMN_EXPRESSION_EXPRESSION = "Expression";

		/// <summary>
		/// Message keys From and To have the same texts as the assignment keys.
		/// </summary>
		public const string BPMN_MESSAGE = "Message";
		public const string BPMN_MESSAGE_NAME = "Name";
		public const string BPMN_MESSAGE_PROPERTIES = "Properties";
		public const string BPMN_MESSAGE_FROM = "From";
		public const string BPMN_MESSAGE_TO = "To";

		public const string BPMN_OBJECT = "Object";
		public const string BPMN_OBJECT_ID = "Id";
								
		/// <summary>
		/// ParticipantType is Role or Entity. The key for each is the same text as its type value,
		/// so "Role" may be a type value or a key.
		/// </summary>
		public const string BPMN_PARTICIPANT = "Participant";
        public const string BPMN_PARTICIPANT_PARTICIPANTTYPE = "ParticipantType";
        public const string BPMN_PARTICIPANT_PARTICIPANTTYPE_ROLE = "Role";
        public const string BPMN_PARTICIPANT_PARTICIPANTTYPE_ENTITY = "Entity";
        public const string BPMN_PARTICIPANT_ROLE_ROLE = "Role";
        public const string BPMN_PARTICIPANT_ENTITY_ENTITY = "Entity";

        /// <summary>
        /// Property keys. BPMN_PROPERTY_CORRELATION_SET holds "Correlation", not "CorrelationSet".
        /// </summary>
        public const string BPMN_PROPERTY = "Property";
        public const string BPMN_PROPERTY_NAME = "Name";
        public const string BPMN_PROPERTY_TYPE = "Type";
        public const string BPMN_PROPERTY_CORRELATION_SET = "Correlation";

        public const string BPMN_ROLE = "Role";
        public const string BPMN_ROLE_NAME = "Name";
        
		/// <summary>
		/// Rule keys. RuleExpression is a key name here; no expression syntax is fixed by this
		/// class.
		/// </summary>
		public const string BPMN_RULE = "Rule";
		public const string BPMN_RULE_NAME = "Name";
		public const string BPMN_RULE_RULEEXPRESSION = "RuleExpression";
		
		/// <summary>
		/// Transaction keys and three TransactionMethod values: Compensate, Store and Image.
		/// </summary>
		public const string BPMN_TRANSACTION = "Transaction";
		public const string BPMN_TRANSACTION_TRANSACTIONID = "TransactionId";
		public const string BPMN_TRANSACTION_TRANSACTIONPROTOCOL = "TransactionProtocol";
		public const string BPMN_TRANSACTION_TRANSACTIONMETHOD = "TransactionMethod";
		public const string BPMN_TRANSACTION_TRANSACTIONMETHOD_COMPENSATE = "Compensate";
		public const string BPMN_TRANSACTION_TRANSACTIONMETHOD_STORE = "Store";
		public const string BPMN_TRANSACTION_TRANSACTIONMETHOD_IMAGE = "Image";

		/// <summary>
		/// The element name "WebService" is the same text as each *_WEBSERVICE_* key, not the "Web
		/// Service" implementation value.
		/// </summary>
		public const string BPMN_WEBSERVICE = "WebService";
		public const string BPMN_WEBSERVICE_PARTICIPANT = "Participant";
		public const string BPMN_WEBSERVICE_INTERFACE = "Interface";
		public const string BPMN_WEBSERVICE_OPERATION = "Operation";

		/// <summary>
		/// Singular element names Input and Output sit beside the plural keys Inputs and Outputs.
		/// </summary>
		public const string BPMN_INPUT = "Input";
		public const string BPMN_INPUT_INPUTS = "Inputs";
		public const string BPMN_OUTPUT = "Output";
		public const string BPMN_OUTPUT_OUTPUTS = "Outputs";

		/// <summary>
		/// Gate keys GateId, OutgoingSequenceFlow and Assignments.
		/// </summary>
		public const string BPMN_GATE = "Gate";
		public const string BPMN_GATE_GATEID = "GateId";
        public const string BPMN_GATE_OUTGOINGSEQUENCEFLOW = "OutgoingSequenceFlow";
        public const string BPMN_GATE_ASSIGNMENTS = "Assignments";

        /// <summary>
        /// StartTrigger has four trigger values, without None or Multiple. Its remaining keys
        /// repeat the start event texts.
        /// </summary>
        public const string BPMN_STARTTRIGGER = "StartTrigger";

        public const string BPMN_STARTTRIGGER_TRIGGER = "Trigger";
        public const string BPMN_STARTTRIGGER_TRIGGER_MESSAGE = "Message";
        public const string BPMN_STARTTRIGGER_TRIGGER_TIMER = "Timer";
        public const string BPMN_STARTTRIGGER_TRIGGER_RULE = "Rule";
        public const string BPMN_STARTTRIGGER_TRIGGER_LINK = "Link";
		
        public const string BPMN_STARTTRIGGER_MESSAGE_MESSAGE = "Message";
        public const string BPMN_STARTTRIGGER_IMPLEMENTATION_MESSAGE = "Implementation";
        public const string BPMN_STARTTRIGGER_IMPLEMENTATION_MESSAGE_WEBSERVICE = "Web Service";
        public const string BPMN_STARTTRIGGER_IMPLEMENTATION_MESSAGE_OTHER = "Other";
        public const string BPMN_STARTTRIGGER_IMPLEMENTATION_MESSAGE_UNSPECIFIED = "Unspecified";
        public const string BPMN_STARTTRIGGER_WEBSERVICE_MESSAGE = "WebService";
         
		public const string BPMN_STARTTRIGGER_TIMEDATE_TIMER = "TimeDate";
        public const string BPMN_STARTTRIGGER_TIMECYCLE_TIMER = "TimeCycle";
         
		public const string BPMN_STARTTRIGGER_RULENAME_RULE = "RuleName";
         
		public const string BPMN_STARTTRIGGER_LINKID_LINK = "LinkId";
        public const string BPMN_STARTTRIGGER_PROCESSREF_LINK = "ProcessRef";
         
		/// <summary>
		/// EndResult has six values, without None or Multiple, and the same per-result keys as the
		/// end event.
		/// </summary>
		public const string BPMN_ENDRESULT = "EndResult";
        public const string BPMN_ENDRESULT_RESULT = "Result";
        
		public const string BPMN_ENDRESULT_RESULT_MESSAGE = "Message";
        public const string BPMN_ENDRESULT_RESULT_ERROR = "Error";
        public const string BPMN_ENDRESULT_RESULT_CANCEL = "Cancel";
        public const string BPMN_ENDRESULT_RESULT_COMPENSATION = "Compensation";
        public const string BPMN_ENDRESULT_RESULT_LINK = "Link";
        public const string BPMN_ENDRESULT_RESULT_TERMINATE = "Terminate";

        public const string BPMN_ENDRESULT_MESSAGE_MESSAGE = "Message";
        public const string BPMN_ENDRESULT_IMPLEMENTATION_MESSAGE = "Implementation";
        public const string BPMN_ENDRESULT_IMPLEMENTATION_MESSAGE_WEBSERVICE = "Web Service";
        public const string BPMN_ENDRESULT_IMPLEMENTATION_MESSAGE_OTHER = "Other";
        public const string BPMN_ENDRESULT_IMPLEMENTATION_MESSAGE_UNSPECIFIED = "Unspecified";
        public const string BPMN_ENDRESULT_WEBSERVICE_MESSAGE = "WebService";
        
		public const string BPMN_ENDRESULT_ERRORCODE_ERROR = "ErrorCode";
        
		public const string BPMN_ENDRESULT_ACTIVITY_COMPENSATION = "Activity";
         
		public const string BPMN_ENDRESULT_LINKID_LINK = "LinkId";
		public const string BPMN_ENDRESULT_PROCESSREF_LINK = "ProcessRef";

        /// <summary>
        /// IntermediateTrigger has seven values, without None or Multiple, and keeps the Target key
        /// of the intermediate event.
        /// </summary>
        public const string BPMN_INTERMEDIATETRIGGER = "IntermediateTrigger";
        public const string BPMN_INTERMEDIATETRIGGER_TRIGGER = "Trigger";

        public const string BPMN_INTERMEDIATETRIGGER_TRIGGER_MESSAGE = "Message";
        public const string BPMN_INTERMEDIATETRIGGER_TRIGGER_TIMER = "Timer";
        public const string BPMN_INTERMEDIATETRIGGER_TRIGGER_ERROR = "Error";
        public const string BPMN_INTERMEDIATETRIGGER_TRIGGER_CANCEL = "Cancel";
        public const string BPMN_INTERMEDIATETRIGGER_TRIGGER_LINK = "Link";
        public const string BPMN_INTERMEDIATETRIGGER_TRIGGER_COMPENSATION = "Compensation";
        public const string BPMN_INTERMEDIATETRIGGER_TRIGGER_RULE = "Rule";
		
        public const string BPMN_INTERMEDIATETRIGGER_TARGET = "Target";
		
		public const string BPMN_INTERMEDIATETRIGGER_MESSAGE_MESSAGE = "Message";
        public const string BPMN_INTERMEDIATETRIGGER_IMPLEMENTATION_MESSAGE = "Implementation";
        public const string BPMN_INTERMEDIATETRIGGER_IMPLEMENTATION_MESSAGE_WEBSERVICE = "Web Service";
        public const string BPMN_INTERMEDIATETRIGGER_IMPLEMENTATION_MESSAGE_OTHER = "Other";
        public const string BPMN_INTERMEDIATETRIGGER_IMPLEMENTATION_MESSAGE_UNSPECIFIED = "Unspecified";
        public const string BPMN_INTERMEDIATETRIGGER_WEBSERVICE_MESSAGE = "WebService";		
        
        public const string BPMN_INTERMEDIATETRIGGER_TIMEDATE_TIMER = "TimeDate";
        public const string BPMN_INTERMEDIATETRIGGER_TIMECYCLE_TIMER = "TimeCycle";
        
        public const string BPMN_INTERMEDIATETRIGGER_ERRORCODE_ERROR = "ErrorCode";
        
        public const string BPMN_INTERMEDIATETRIGGER_ACTIVITY_COMPENSATION = "Activity";
        
        public const string BPMN_INTERMEDIATETRIGGER_RULENAME_RULE = "RuleName";
        
        public const string BPMN_INTERMEDIATETRIGGER_LINKID_LINK = "LinkId";
        public const string BPMN_INTERMEDIATETRIGGER_PROCESSREF_LINK = "ProcessRef";

		/// <summary>
		/// Variable keys Name, Part and Query.
		/// </summary>
		public const string BPMN_VARIABLE = "Variable";
		public const string BPMN_VARIABLE_NAME = "Name";
		public const string BPMN_VARIABLE_PART = "Part";
		public const string BPMN_VARIABLE_QUERY = "Query";

        public const string BPMN_REPOSITORY = "Repository";
        
		/// <summary>
		/// Six data type names held as plain text. No constant here links them to
		/// BPMN_PROPERTY_TYPE.
		/// </summary>
		public const string BPMN_STRING = "String";
		public const string BPMN_INTEGER = "Integer";
        public const string BPMN_DATE = "Date";
		public const string BPMN_BOOLEAN = "Boolean";
		public const string BPMN_NUMBER = "Number";
		public const string BPMN_STRINGENUM = "StringEnum";
	}
}
