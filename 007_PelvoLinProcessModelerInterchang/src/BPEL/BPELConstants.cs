/*
 * Gathers the fixed strings used to read and write BPEL 1.1 process documents: element and
 * attribute names, namespace URIs and prefixes, expression fragments, suffixes and prefixes for
 * generated names, and dotted keys. Every member is a public const string, so its value is
 * compiled into each caller, and changing one means rebuilding every assembly that uses it. Some
 * values are also written as literals elsewhere. For example, BPELThrow writes "throw",
 * "faultName", "target" and "source" directly, and XmlBPELProcess writes ".bpel" directly, so
 * changing a value here does not reach those places.
 */
namespace PelvoLin.ProcessModeler.Interchange.BPEL
{
	/// <summary>
	/// Sealed and holding only constants; it still has the implicit public constructor, so
	/// instances can be created although they carry no data.
	/// </summary>
	public sealed class BPELConstants
	{
		/// <summary>
		/// Appended to a process name to name the internal WSDL file; XmlBPELProcess builds its
		/// wsdlLocation with it, so a process named "Order" gets "Order_types.wsdl".
		/// </summary>
		public const string INTERNAL_WSDL_FILE_POSTFIX				= "_types.wsdl";

		public const string BPEL_FILE_POSTFIX						= ".bpel";

		/// <summary>
		/// Version string of the BPEL 1.1 specification that NAMESPACE_BUSINESS_PROCESS belongs to.
		/// </summary>
		public const string BPEL_VERSION_1_1						= "1.1";
		
		/// <summary>
		/// The BPEL4WS 1.1 business-process namespace; the trailing slash is part of it, since XML
		/// namespace matching is an exact string comparison.
		/// </summary>
		public const string NAMESPACE_BUSINESS_PROCESS              = "http://schemas.xmlsoap.org/ws/2003/03/business-process/";
		/// <summary>
		/// Prefixes bound by the xmlns attribute names below; each "xmlns:..." value must equal
		/// "xmlns:" followed by the matching prefix here, so rename both together.
		/// </summary>
		public const string BPEL_BUSINESS_PROCESS_NAMESPACE_PREFIX	= "bpws";
		public const string BPEL_PARTNER_LINK_NAMESPACE_PREFIX		= "plnk";
		public const string BPEL_XML_SCHEMA_NAMESPACE_PREFIX		= "xsd";
		public const string BPEL_TARGET_NAMESPACE_PREFIX			= "tns";

		public const string BPEL_ATTRIBUTE_XMLNS					= "xmlns";
		public const string BPEL_ATTRIBUTE_XMLNS_BPWS				= "xmlns:bpws";
		public const string BPEL_ATTRIBUTE_XMLNS_XSD				= "xmlns:xsd";
		public const string BPEL_ATTRIBUTE_XMLNS_TNS				= "xmlns:tns";

		/// <summary>
		/// These qualified type names only resolve where the "xsd" prefix is bound to XML Schema in
		/// the same document.
		/// </summary>
		public const string BPEL_XSD_BOOLEAN						= "xsd:boolean";
		public const string BPEL_XSD_INTEGER						= "xsd:integer";

		/// <summary>
		/// The BPEL 1.1 XPath extension function for reading variable data, written with the "bpws"
		/// prefix, so that prefix must be declared wherever this text ends up in an expression.
		/// </summary>
		public const string BPEL_BPWS_GET_VARIABLE_DATA				="bpws:getVariableData";

		public const string  BPEL_PROCESS							= "process";

		/// <summary>
		/// Local names of BPEL 1.1 activity elements, without prefix; sequence, switch, while,
		/// pick, flow and scope are the structured ones, the others are basic activities.
		/// </summary>
		public const string BPEL_ACTIVITY_RECEIVE                   = "receive";  
		public const string BPEL_ACTIVITY_REPLY                     = "reply";
		public const string BPEL_ACTIVITY_INVOKE                    = "invoke";
		public const string BPEL_ACTIVITY_ASSIGN                    = "assign";  
		public const string BPEL_ACTIVITY_THROW                     = "throw";
		public const string BPEL_ACTIVITY_TERMINATE                 = "terminate";
		public const string BPEL_ACTIVITY_WAIT                      = "wait";
		public const string BPEL_ACTIVITY_EMPTY                     = "empty";
		public const string BPEL_ACTIVITY_SEQUENCE                  = "sequence";
		public const string BPEL_ACTIVITY_SWITCH                    = "switch";
		public const string BPEL_ACTIVITY_WHILE                     = "while";
		public const string BPEL_ACTIVITY_PICK                      = "pick";
		public const string BPEL_ACTIVITY_FLOW                      = "flow";
		public const string BPEL_ACTIVITY_SCOPE                     = "scope";
		public const string BPEL_ACTIVITY_COMPENSATE                = "compensate";

		/// <summary>
		/// Link endpoint children an activity may carry; BPELThrow's child order lists exactly
		/// these two.
		/// </summary>
		public const string BPEL_TARGET								= "target";
		public const string BPEL_SOURCE								= "source";

		public const string BPEL_CASE								= "case";
		public const string BPEL_OTHERWISE							= "otherwise";

		/// <summary>
		/// Names of the branch elements inside a pick activity.
		/// </summary>
		public const string BPEL_ON_MESSAGE							= "onMessage";
		public const string BPEL_ON_ALARM							= "onAlarm";

		public const string BPEL_PARTNER_LINKS						= "partnerLinks";
		public const string BPEL_PARTNER_LINK						= "partnerLink";

		public const string BPEL_VARIABLES							= "variables";
		public const string BPEL_VARIABLE							= "variable";

		public const string BPEL_COPY								= "copy";
		public const string BPEL_FROM								= "from";
		public const string BPEL_TO									= "to";

		public const string BPEL_FAULT_HANDLERS						= "faultHandlers";
		public const string BPEL_CATCH								= "catch";
		public const string BPEL_CATCH_ALL							= "catchAll";

		public const string BPEL_EVENT_HANDLERS						= "eventHandlers";
		public const string BPEL_COMPENSATION_HANDLER				= "compensationHandler";

		public const string BPEL_CORRELATIONS						= "correlations";
		public const string BPEL_CORRELATION_SETS					= "correlationSets";
		public const string BPEL_CORRELATION_SET					= "correlationSet";

		public const string BPEL_LINKS								= "links";

		public const string BPEL_PARTNERS							= "partners";
		public const string BPEL_PARTNER							= "partner";


		/// <summary>
		/// Attribute local names; several share their text with element names (variable,
		/// partnerLink, scope), and only the context tells the two uses apart.
		/// </summary>
		public const string BPEL_ATTRIBUTE_NAME						= "name";
		public const string BPEL_ATTRIBUTE_CONDITION				= "condition";
		public const string BPEL_ATTRIBUTE_MESSAGE_TYPE				= "messageType";
		public const string BPEL_ATTRIBUTE_TYPE						= "type";
		public const string BPEL_ATTRIBUTE_ELEMENT					= "element";
		public const string BPEL_ATTRIBUTE_EXPRESSION				= "expression";
		public const string BPEL_ATTRIBUTE_VARIABLE					= "variable";
		public const string BPEL_ATTRIBUTE_PART						= "part";
		public const string BPEL_ATTRIBUTE_QUERY					= "query";
		public const string BPEL_ATTRIBUTE_PARTNER_LINK				= "partnerLink";
		public const string BPEL_ATTRIBUTE_PORT_TYPE				= "portType";
		public const string BPEL_ATTRIBUTE_OPERATION				= "operation";
		public const string BPEL_ATTRIBUTE_INPUT_VARIABLE			= "inputVariable";
		public const string BPEL_ATTRIBUTE_OUTPUT_VARIABLE			= "outputVariable";
		public const string BPEL_ATTRIBUTE_CREATE_INSTANCE			= "createInstance";
		public const string BPEL_ATTRIBUTE_PARTNER_LINK_TYPE		= "partnerLinkType";
		public const string BPEL_ATTRIBUTE_MY_ROLE					= "myRole";
		public const string BPEL_ATTRIBUTE_PARTNER_ROLE				= "partnerRole";
		public const string BPEL_ATTRIBUTE_MESSAGE					= "message";
		public const string BPEL_ATTRIBUTE_UNTIL					= "until";
		public const string BPEL_ATTRIBUTE_FOR						= "for";
		public const string BPEL_ATTRIBUTE_FAULT_NAME				= "faultName";
		public const string BPEL_ATTRIBUTE_FAULT_VARIABLE			= "faultVariable";
		public const string BPEL_ATTRIBUTE_SCOPE					= "scope";
		public const string BPEL_ATTRIBUTE_QUERY_LANGUAGE			= "queryLanguage";

		public const string BPEL_ATTRIBUTE_ABSTRACT_PROCESS			= "abstractProcess";

		public const string BPEL_ATTRIBUTE_TARGET_NAMESPACE			= "targetNamespace";

		/// <summary>
		/// BPEL 1.1 writes flags such as createInstance and abstractProcess as "yes" and "no", not
		/// as "true" or "false".
		/// </summary>
		public const string BPEL_YES								= "yes";
		public const string BPEL_NO									= "no";

		/// <summary>
		/// XPath function calls with their parentheses included, so they can stand directly as a
		/// whole condition.
		/// </summary>
		public const string BPEL_TRUE								= "true()";
		public const string BPEL_FALSE								= "false()";

		/// <summary>
		/// XPath operators without surrounding spaces; joining conditions needs explicit blanks,
		/// e.g. "a" + " " + BPEL_OR + " " + "b" gives "a or b".
		/// </summary>
		public const string BPEL_OR									= "or";
		public const string BPEL_AND								= "and";

		public const string BPEL_NOT								= "not";

		public const string BPEL_ELEMENT_IMPORT						= "import";
		public const string BPEL_ATTRIBUTE_LOCATION					= "location";
		public const string BPEL_ATTRIBUTE_NAMESPACE				= "namespace";

		public const string BPEL_MESSAGE_DADA						= "_MessageData";
		public const string BPEL_PROCESS_DADA						= "_ProcessData";
		public const string BPEL_ACTIVITY_DADA						= "_ActivityData";   //append with Activity name

		public const string BPEL_MESSAGE_POSTFIX					= "Message";

		/// <summary>
		/// Prefixes for generated helper variable names, each completed by an identifier; for
		/// example, LOOP_COUNTER_VARIABLE_PREFIX followed by "A1" reads "LoopCounter_A1".
		/// </summary>
		public const string NORMAL_COMPLETION_VARIABLE_PREFIX		= "NormalCompletion_";
		public const string LOOP_COUNTER_VARIABLE_PREFIX			= "LoopCounter_";
		public const string LOOP_FIRST_CYCLE_VARIABLE_PREFIX		= "LoopFirstCycle_";
		public const string LOOP_FOR_EACH_COUNT_VARIABLE_PREFIX		= "LoopForEachCount_";
		public const string DEFAULT_REQUIRED_VARIABLE_PREFIX		= "DefaultRequired_";

		/// <summary>
		/// Fixed names for a default message, port types, operations and roles.
		/// </summary>
		public const string DEFAULT_MESSAGE							= "DefaultMessage"; 
		public const string DEFAULT_REQUEST_RESPONSE_PORT			= "DefaultRequestResponsePort";
		public const string DEFAULT_ONE_WAY_PORT					= "DefaultOneWayPort";
		public const string DEFAULT_REQUEST_RESPONSE				= "DefaultRequestResponse";
		public const string DEFAULT_ONE_WAY							= "DefaultOneWay";
		public const string DEFAULT_MY_ROLE							= "DefaultMyRole";
		public const string DEFAULT_PARTNER_ROLE					= "DefaultPartnerRole";

		/// <summary>
		/// Suffixes for generated partner link, partner link type and fault names, e.g. "Order" +
		/// BPEL_PARTNER_LINK_POSTFIX gives "Order_PL".
		/// </summary>
		public const string BPEL_PARTNER_LINK_POSTFIX				= "_PL";
		public const string BPEL_PARTNER_LINK_TYPE_POSTFIX			= "_LT";
		public const string BPEL_FAULT_NAME_POSTFIX					= "_Exit";

		/// <summary>
		/// Dotted keys, one per activity kind plus the catch, catchAll and pick branch forms; their
		/// values differ from the plain element names above and must not be used as BPEL markup.
		/// </summary>
		public const string KEYS_PM_BPEL_ASSIGN								= "pm.bpel.assign";
		public const string KEYS_PM_BPEL_CATCH								= "pm.bpel.catch";
		public const string KEYS_PM_BPEL_CATCHALL							= "pm.bpel.catchall";
		public const string KEYS_PM_BPEL_COMPENSTATE						= "pm.bpel.compensate";
		public const string KEYS_PM_BPEL_EMPTY								= "pm.bpel.empty";
		public const string KEYS_PM_BPEL_FLOW								= "pm.bpel.flow";
		public const string KEYS_PM_BPEL_INVOKE								= "pm.bpel.invoke";
		public const string KEYS_PM_BPEL_ON_ALARM							= "pm.bpel.on.alarm";
		public const string KEYS_PM_BPEL_ON_MESSAGE							= "pm.bpel.on.message";
		public const string KEYS_PM_BPEL_PICK								= "pm.bpel.pick";
		public const string KEYS_PM_BPEL_RECIEVE							= "pm.bpel.receive";
		public const string KEYS_PM_BPEL_REPLY								= "pm.bpel.reply";
		public const string KEYS_PM_BPEL_SCOPE								= "pm.bpel.scope";
		public const string KEYS_PM_BPEL_SEQUENCE							= "pm.bpel.sequence";
		public const string KEYS_PM_BPEL_SWITCH								= "pm.bpel.switch";
		public const string KEYS_PM_BPEL_TERMINATE							= "pm.bpel.terminate";
		public const string KEYS_PM_BPEL_THROW								= "pm.bpel.throw";
		public const string KEYS_PM_BPEL_WAIT								= "pm.bpel.wait";
		public const string KEYS_PM_BPEL_WHILE								= "pm.bpel.while";
		
		public const string KEYS_PM_BPEL_JDEVELOPER_DEFAULT_PROJECT_NAME	= "pm.bpel.jdeveloper.default.project.name";

		/// <summary>
		/// Namespace, prefix and xmlns attribute for the modeler's own extension attributes, such
		/// as "id" written as pm:id beside standard BPEL markup.
		/// </summary>
		public const string NAMESPACE_PROCESS_MODELER						= "http://www.modeler-vendor.example/schemas/bpel/pm/";
		public const string PROCESS_MODELER_PREFIX							= "pm";
		public const string ATTRIBUTE_XMLNS_PM								= "xmlns:pm";
		public const string PM_ATTRIBUTE_ID									= "id";
	}
}
