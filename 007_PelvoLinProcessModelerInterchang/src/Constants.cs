/*
 * Holds the shared constants of the interchange code: the header comment written into saved XML,
 * namespace URIs, resource keys for import-rule messages, version markers, and the element,
 * attribute and value names of the XML form of implementations. XML_COMMENT is a static field, not
 * a const, because it is built at run time from BuildInfo.ProductName. WSDLDocument.Save compares
 * a document's existing comment against it to avoid inserting it twice.
 */
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Interchange
{
	/// <summary>
	/// Konstanten für die Interchange-Teile der SP. Die Konstantennamen werden zwar nach Package geordnet,
	/// das heißt aber nicht, dass alle alle Konstanten eines Pakets in der jeweiligen Datei stehen!
	/// </summary>
	public sealed class Constants
	{
		//
		// XMLSchema
		//
		public static string XML_COMMENT = "Created by " + BuildInfo.ProductName + " for Visio (http://www.modeler-vendor.example)";
		/// <summary>
		/// Standard XML Schema namespace URI.
		/// </summary>
		public const string NAMESPACE_XML_SCHEMA = "http://www.w3.org/2001/XMLSchema";
		/// <summary>
		/// Target namespace used by default when none is given.
		/// </summary>
		public const string DEFAULT_TARGET_NAMESPACE = @"http://www.modeler-vendor.example/sample/";
		public const string NAMESPACE_INTERNAL_WSDL = @"http://www.modeler-vendor.example/default/";

		// Properties Importierungsregel


		public const string KEY_IMPORT_RULE_WRONG_TASK_TYPE_ACTIVITY = "pm.import.rule.wrong.task.type.activity";
		/// <summary>
		/// Resource key for an import-rule message; the string itself is the lookup key, so its
		/// spelling must stay as it is.
		/// </summary>
		public const string KEY_IMPORT_RULE_UNASSIGNABLE_ELEMENT = "pm.import.rule.unassignalble.element";


		//
		// Versioning
		//
		public const string CURRENT_IMPLEMENTATIONS_VERSION = "2.2.740";
		/// <summary>
		/// Holds the same version as CURRENT_IMPLEMENTATIONS_VERSION, split into parts: "2.2.740"
		/// gives "2.2" here and 740 below. The three literals are independent, so a version change
		/// must update all of them.
		/// </summary>
		public const string CURRENT_IMPLEMENTATIONS_VERSION_PMVERSION = "2.2";
		public const int CURRENT_IMPLEMENTATIONS_VERSION_BUILD = 740;

		//
		// XmlRepresentation
		//
		public const string ELEMENT_IMPLEMENTATIONS = "Implementations";
		
		/// <summary>
		/// Element and attribute names of the Implementations XML representation, down to
		/// ATTRIBUTE_GUID.
		/// </summary>
		public const string ELEMENT_IMPLEMENTATION = "Implementation";

		public const string ELEMENT_GUID_REGISTRY = "GuidRegistry";

		public const string ELEMENT_BASE_GUID = "BaseGuid";

		public const string ELEMENT_DERIVED_GUID = "DerivedGuid";

		public const string ATTRIBUTE_VERSION = "version";
		
		public const string ATTRIBUTE_TECHNOLOGIE = "technologie";

		public const string ATTRIBUTE_STATUS = "status";
		
		public const string ATTRIBUTE_MODIFIED_ON = "modifiedOn";
		
		public const string ATTRIBUTE_MODIFIED_BY = "modifiedBy";
		
		public const string ATTRIBUTE_PROCESS_ID = "processId";
		
		public const string ATTRIBUTE_PROCESS_REVISION = "processRevision";

		public const string ATTRIBUTE_PRE_XML_DATA = "preXmlData";
		
		public const string ATTRIBUTE_POST_XML_DATA = "postXmlData";
		
		public const string ATTRIBUTE_GUID = "GUID";

		/// <summary>
		/// Values for the technologie attribute, one per interchange format.
		/// </summary>
		public const string IMPLEMENTATION_TECHNOLOGIE_BPEL = "BPEL";

		public const string IMPLEMENTATION_TECHNOLOGIE_XPDL = "XPDL";

		public const string IMPLEMENTATION_TECHNOLOGIE_XPDL20 = "XPDL20";

		public const string IMPLEMENTATION_TECHNOLOGIE_XLANGS = "XLANGS";
		
		/// <summary>
		/// Implementation state values: export, import or none.
		/// </summary>
		public const string IMPLEMENTATION_STATE_EXPORT = "Export";
		
		public const string IMPLEMENTATION_STATE_IMPORT = "Import";

		public const string IMPLEMENTATION_STATE_NONE = "None";
	}
}
