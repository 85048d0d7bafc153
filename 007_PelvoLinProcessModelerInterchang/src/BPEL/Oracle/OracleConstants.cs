/*
 * Holds the fixed names used to read and write an Oracle BPEL suitcase: the descriptor file name,
 * its element, attribute and property names, and the JDeveloper project file suffix, folder and
 * default file name.
 */
namespace PelvoLin.ProcessModeler.Interchange.BPEL.Oracle
{
	public sealed class OracleConstants
	{
        public const string SUITECASE_FILE_NAME = "bpel.xml";
        public const string ELEMENT_BPEL_SUITCASE = "BPELSuitcase";
        public const string ELEMENT_BPEL_PROCESS = "BPELProcess";
        public const string ELEMENT_PARTNERLINK_BINDINGS = "partnerLinkBindings";
        public const string ELEMENT_PARTNERLINK_BINDING = "partnerLinkBinding";
        public const string ELEMENT_PROPERTY = "property";
        public const string ATTRIBUTE_NAME = "name";
        public const string ATTRIBUTE_ID = "id";
        public const string ATTRIBUTE_SRC = "src";
        public const string PROPERTY_WSDL_LOCATION = "wsdlLocation";
        /// <summary>
        /// Includes the leading dot, so it can be joined straight onto a file name.
        /// </summary>
        public const string JDEVELOPER_PROJECT_FILE_POSTFIX = ".jpr";
        public const string JDEVELOPER_BPEL_PATH = "bpel";
        public const string JDEVELOPER_PROJECT_DEFAULT_FILENAME = "bpel.jpr";
	}
}
