/*
 * String and integer constants used to read and write an XPDL extension vocabulary: its namespace
 * and prefix, element and attribute names, enumerated attribute values, default ids and symbol
 * sizes, engine attribute keys, and text fragments for condition expressions. Every member is a
 * const, so the compiler copies each value into the code that uses it. Changing a value therefore
 * takes effect in another assembly only after that assembly is recompiled. Because the strings are
 * written to and matched against XML, which is case-sensitive, a change in spelling or case also
 * stops documents written with the old text from matching.
 */
using System;


namespace PelvoLin.ProcessModeler.Interchange.XPDL.Carnot
{

	public sealed class CarnotConstants
	{
		// *** EXCEPTION
		public const string TYPE_EXCEPTION = "exception";


		/// <summary>
		/// The first id that may be handed out.
		/// </summary>
		public const int FIRST_OID = 0;
		/// <summary>
		/// The value -1 is below FIRST_OID, so it cannot equal any id at or above 0 and can mark
		/// the absence of an id.
		/// </summary>
		public const int NO_OID = -1;   // Negative

		/// <summary>
		/// These three belong together: the namespace URI is declared with the attribute name
		/// "xmlns:" plus the prefix, and elements then carry PREFIX_CARNOT. A change to one of them
		/// has to be matched in the others.
		/// </summary>
		public const string NAMESPACE_XPDL_CARNOT = "http://www.carnot.ag/xpdl/3.1";
		public const string ATTRIBUTE_XMLNS_CARNOT = "xmlns:carnot";
		public const string PREFIX_CARNOT = "carnot";

		// **********************
		// *** XML Element Tags
		// **********
		public const string ELEMENT_APPLICATION = "Application";
		public const string ELEMENT_ACTIVITY = "Activity";
		public const string ELEMENT_APPLICATION_CONTEXT_TYPE = "ApplicationContextType";
		public const string ELEMENT_APPLICATION_CONTEXT_TYPES = "ApplicationContextTypes";
		public const string ELEMENT_APPLICATION_TYPE = "ApplicationType";
		public const string ELEMENT_APPLICATION_TYPES = "ApplicationTypes";
		public const string ELEMENT_ATTRIBUTE = "Attribute";
		public const string ELEMENT_ATTRIBUTES = "Attributes";
        public const string ELEMENT_CONDITIONAL_PERFORMER = "ConditionalPerformer";
		public const string ELEMENT_CONNECTION = "Connection";
		public const string ELEMENT_CONNECTIONS = "Connections";
		public const string ELEMENT_DATA_FLOW = "DataFlow";
		public const string ELEMENT_DATA_PATH = "DataPath";
		public const string ELEMENT_DATA_PATHS = "DataPaths";
		public const string ELEMENT_DATA_REF = "DataRef";
		public const string ELEMENT_DATA_TYPE = "DataType";
		public const string ELEMENT_DATA_TYPES = "DataTypes";
		public const string ELEMENT_DIAGRAM = "Diagram";
		public const string ELEMENT_DIAGRAMS = "Diagrams";
        public const string ELEMENT_EVENT_ACTION = "EventAction";
		public const string ELEMENT_EVENT_ACTIONS = "EventActions";
		public const string ELEMENT_EVENT_ACTION_TYPE = "EventActionType";
		public const string ELEMENT_EVENT_ACTION_TYPES = "EventActionTypes";
        public const string ELEMENT_EVENT_CONDITION_TYPE = "EventConditionType";
		public const string ELEMENT_EVENT_CONDITION_TYPES = "EventConditionTypes";
		public const string ELEMENT_EVENT_HANDLER = "EventHandler";
		public const string ELEMENT_EVENT_HANDLERS = "EventHandlers";
        public const string ELEMENT_IMPLEMENTATION = "Implementation";
		public const string ELEMENT_LINK_TYPE = "LinkType";
		public const string ELEMENT_LINK_TYPES = "LinkTypes";
		public const string ELEMENT_MEMBER = "Member";
		public const string ELEMENT_META_TYPES = "MetaTypes";
		public const string ELEMENT_PACKAGE = "Package";
		public const string ELEMENT_POINTS = "Points";
		public const string ELEMENT_ROLE = "Role";
		public const string ELEMENT_SYMBOL = "Symbol";
		public const string ELEMENT_SYMBOLS = "Symbols";
		public const string ELEMENT_TRANSITION = "Transition";
		public const string ELEMENT_TRIGGER = "Trigger";
		public const string ELEMENT_TRIGGERS = "Triggers";
		public const string ELEMENT_TRIGGER_TYPE = "TriggerType";
		public const string ELEMENT_TRIGGER_TYPES = "TriggerTypes";
		public const string ELEMENT_WORKFLOW_PROCESS = "WorkflowProcess";


		// **********************
		// *** XML Attribute Tags
		// **********
        public const string ATTRIBUTE_CARNOT_VERSION = "CarnotVersion";
		public const string ATTRIBUTE_DATA_ID = "DataId";
		public const string ATTRIBUTE_FLOW_KIND = "FlowKind";
		public const string ATTRIBUTE_HEIGHT = "Height";
		public const string ATTRIBUTE_ID = "Id";
		/// <summary>
		/// Has the same text as ELEMENT_IMPLEMENTATION; only the node type (attribute or element)
		/// tells the two apart.
		/// </summary>
		public const string ATTRIBUTE_IMPLEMENTATION = "Implementation";
		public const string ATTRIBUTE_IS_AUTOMATICALLY_BOUND = "IsAutomaticallyBound";
        /// <summary>
        /// Only the string value reaches the document; the identifier of the constant plays no part
        /// in the output.
        /// </summary>
        public const string ATTRIBUTE_IS_HYBERNATED_ON_CREATION = "IsHibernatedOnCreation";
		public const string ATTRIBUTE_IS_INTERACTIVE = "IsInteractive";
		public const string ATTRIBUTE_KIND = "Kind";
		public const string ATTRIBUTE_LOOP_CONDITION = "LoopCondition";
		public const string ATTRIBUTE_LOOP_TYPE = "LoopType";
		public const string ATTRIBUTE_MODEL_ELEMENT = "ModelElement";
		public const string ATTRIBUTE_MODEL_OID = "ModelOid";
		public const string ATTRIBUTE_NAME = "Name";
		public const string ATTRIBUTE_OID = "Oid";
		public const string ATTRIBUTE_SOURCE_ANCHOR = "SourceAnchor";
		public const string ATTRIBUTE_SOURCE_SYMBOL = "SourceSymbol";
		public const string ATTRIBUTE_TARGET_ANCHOR = "TargetAnchor";
		public const string ATTRIBUTE_TARGET_SYMBOL = "TargetSymbol";
		public const string ATTRIBUTE_TYPE = "Type";
		public const string ATTRIBUTE_VALUE = "Value";
		public const string ATTRIBUTE_WIDTH = "Width";
		public const string ATTRIBUTE_X = "X";
		public const string ATTRIBUTE_Y = "Y";

		public const string CARNOT_EXT = "CarnotExt";

        public const string CARNOT_VERSION = "4.2.0";

		/// <summary>
		/// Holds the same digit as FIRST_OID, but as a string so it can be set directly as an
		/// attribute value; changing one does not change the other.
		/// </summary>
		public const string DEFAULT_MODEL_OID = "0";
		/// <summary>
		/// The pool id and its display name are separate values; lookups by id do not depend on the
		/// name.
		/// </summary>
		public const string DEFAULT_POOL_ID = "_default_pool__1";
		public const string DEFAULT_POOL_NAME = "Default Pool";
        public const string ADMINISTRATOR = "Administrator";

        public const int DEFAULT_GATEWAY_SYMBOL_SIZE = 25;
		public const int DEFAULT_GATEWAY_SYMBOL_OFFSET = 15;
		public const int DEFAULT_ADITIONAL_ELEMENT_SYMBOL_SIZE = 20;


		// *** Activity
		public const string IMPLEMENTATION_MANUAL = "Manual";
		/// <summary>
		/// Has the same text as ELEMENT_APPLICATION, which is harmless because one is an attribute
		/// value and the other an element name.
		/// </summary>
		public const string IMPLEMENTATION_APPLICATION = "Application";
		public const string IMPLEMENTATION_SUBPROCESS = "SubProcess";
		public const string IMPLEMENTATION_ROUTE = "Route";

		/// <summary>
		/// Contains a space, so a comparison has to include it exactly.
		/// </summary>
		public const string LOOP_TYPE_NO_LOOP = "No Loop";
		public const string LOOP_TYPE_WHILE = "While";
		public const string LOOP_TYPE_REPEAT = "Repeat";

		// *** Event
		public const string TYPE_TIMER = "timer";
		public const string TYPE_MANUAL = "manual";
		public const string TYPE_STATE_CHANGE = "statechange";
		public const string TYPE_JMS = "jms";

        public const string TYPE_COMPLETE_ACTIVITY = "completeActivity";
        public const string TYPE_SET_DATA = "setData";

		public const string TYPE_PERIOD = "Period";
		public const string TYPE_BOOLEAN = "boolean";
		public const string TYPE_LONG = "long";

        /// <summary>
        /// Lowercase on purpose: bool.ToString() in .NET yields "True" and "False", which would not
        /// equal these values.
        /// </summary>
        public const string VALUE_TRUE = "true";
		public const string VALUE_FALSE = "false";
		/// <summary>
		/// Literal text including the parentheses; it is written as a value and is not called.
		/// </summary>
		public const string VALUE_TO_STRING = "toString()";
		public const string VALUE_MAP = "Map";
		public const string VALUE_TEXT = "Text";
		/// <summary>
		/// Direction values: in, out and both together as inout.
		/// </summary>
		public const string VALUE_IN = "in";
		public const string VALUE_OUT = "out";
		public const string VALUE_INOUT = "inout";

		// *** Gateway
		public const string KIND_EVENT = "EVENT";
		public const string KIND_ACTIVITY = "ACTIVITY";
		public const string KIND_GATEWAY = "GATEWAY";
		public const string KIND_POOL = "POOL";
		public const string KIND_TRANSITION = "TRANSITION";

		/// <summary>
		/// Values for ATTRIBUTE_FLOW_KIND.
		/// </summary>
		public const string FLOW_KIND_SPLIT = "split";
		public const string FLOW_KIND_JOIN = "join";

		/// <summary>
		/// Anchor names for ATTRIBUTE_SOURCE_ANCHOR and ATTRIBUTE_TARGET_ANCHOR.
		/// </summary>
		public const string ANCHOR_CENTER = "center";
		public const string ANCHOR_TOP = "top";
		public const string ANCHOR_LEFT = "left";
		public const string ANCHOR_BOTTOM = "bottom";
		public const string ANCHOR_RIGHT = "right";

		// *** Attributes and Data
		public const string CARNOT_ENGINE_ATTRIBUTE_NAME = "carnot:engine:attributeName";
		public const string CARNOT_ENGINE_ATTRIBUTE_PATH = "carnot:engine:attributePath";
        public const string CARNOT_ENGINE_DATA = "carnot:engine:data";
        public const string CARNOT_ENGINE_DATA_ID = "carnot:engine:dataId";
        public const string CARNOT_ENGINE_EXCEPTION = "carnot:engine:exception";
        public const string CARNOT_ENGINE_EXCLUDED_PERFORMER_DATA = "carnot:engine:excludedPerformerData";
        public const string CARNOT_ENGINE_MAIL_BODY_DATA = "carnot:engine:mailBodyData";
        public const string CARNOT_ENGINE_MESSAGE_ACCEPTOR = "carnot:engine:messageAcceptor";
        public const string CARNOT_ENGINE_MESSAGE_PROVIDER = "carnot:engine:messageProvider";
        public const string CARNOT_ENGINE_PARTICIPANT = "carnot:engine:participant";
        /// <summary>
        /// The last segment contains a dot, so splitting this key on dots or colons gives more
        /// parts than the other keys.
        /// </summary>
        public const string CARNOT_ENGINE_QUEUE_JNDI_NAME = "carnot:engine:queue.jndiName";
        public const string CARNOT_ENGINE_QUEUE_CONNECTION_FACTORY_JNDI_NAME = "carnot:engine:queueConnectionFactory.jndiName";
        public const string CARNOT_ENGINE_RECEIVER = "carnot:engine:receiver";
        public const string CARNOT_ENGINE_REQUEST_MESSAGE_TYPE = "carnot:engine:requestMessageType";
        public const string CARNOT_ENGINE_RESPONSE_MESSAGE_TYPE = "carnot:engine:responseMessageType";
        public const string CARNOT_ENGINE_TARGET = "carnot:engine:target";
        public const string CARNOT_ENGINE_TARGET_STATE = "carnot:engine:targetState";
        public const string CARNOT_ENGINE_TARGET_TIME = "carnot:engine:targetTime";
        public const string CARNOT_ENGINE_TYPE = "carnot:engine:type";

		// *** JMS
		public const string CARNOT_APPLICATIONS_JMS_MESSAGE_TYPE = "ag.carnot.workflow.spi.providers.applications.jms.MessageType";
        public const string CARNOT_APPLICATIONS_JMS_DEFAULT_MESSAGE_ACCEPTOR = "ag.carnot.workflow.spi.providers.applications.jms.DefaultMessageAcceptor";
        public const string CARNOT_APPLICATIONS_JMS_DEFAULT_MESSAGE_PROVIDER = "ag.carnot.workflow.spi.providers.applications.jms.DefaultMessageProvider";
		public const string CARNOT_APPLICATIONS_JMS_JMS_DIRECTION = "ag.carnot.workflow.spi.providers.applications.jms.JMSDirection";

		// *** STATE Change
		public const string CARNOT_RUNTIME_ACTIVITY_INSTANCE_STATE = "ag.carnot.workflow.runtime.ActivityInstanceState";

        /// <summary>
        /// Default names that are written as values.
        /// </summary>
        public const string CARNOT_DEFAULT_JNDI_FACTORY_NAME = "JNDIFactoryName";
        public const string CARNOT_DEFAULT_JNDI_QUEUE_NAME = "JNDIQueueName";


		// *** Code Fragments
        public const string CARNOT_DEFAULT_DIAGRAM_NAME = "Default";
		/// <summary>
		/// "&gt;=" and "&lt;=" begin with "&gt;" and "&lt;". A parser that matches by prefix has to
		/// test the two-character operators first, or "&gt;=" would be read as "&gt;" followed by
		/// "=".
		/// </summary>
		public const string REL_OPERATOR_EQ = "=";
		public const string REL_OPERATOR_NEQ = "!=";
		public const string REL_OPERATOR_GT = ">";
		public const string REL_OPERATOR_LT = "<";
		public const string REL_OPERATOR_GTE = ">=";
		public const string REL_OPERATOR_LTE = "<=";

		public const string LOG_OPERATOR_AND = "AND";
		public const string LOG_OPERATOR_OR = "OR";
		/// <summary>
		/// "!" is also the first character of "!=", so the same ordering rule applies when both are
		/// scanned for.
		/// </summary>
		public const string LOG_OPERATOR_NOT = "!";

		/// <summary>
		/// Two double-quote characters, not an empty C# string, so an empty string literal appears
		/// in the expression text.
		/// </summary>
		public const string CARNOT_CONSTANT_EMPTY_STRING = "\"\"";
		/// <summary>
		/// The word null as expression text.
		/// </summary>
		public const string CARNOT_CONSTANT_NULL = "null";

		/// <summary>
		/// Ends in an underscore so that a suffix can be appended directly; the three names below
		/// contain spaces and are display text.
		/// </summary>
		public const string FLOW_CONTROL_PREFIX = "FlowControl_";
		public const string NAME_INIT_FLOW_CONTROL = "Init FlowControl";
		public const string NAME_SET_FLOW_CONTROL = "Set FlowControl";
		public const string NAME_COMPLETE_ACTIVITY = "Complete Activity";
	}


}
