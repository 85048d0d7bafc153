/*
 * Holds the fixed strings for WSDL 1.1 documents, the partner link type extension, and the
 * modeler's WSDL suite file: namespaces, prefixes, element and attribute names, suite version data
 * and dotted keys. As const fields, their values are compiled into callers, so any change needs
 * every dependent assembly rebuilt.
 */
namespace PelvoLin.ProcessModeler.Interchange.WSDL
{
	public sealed class WSDLConstants
	{
        /// <summary>
        /// The WSDL 1.1 namespace; the trailing slash counts, since namespace matching compares
        /// strings exactly.
        /// </summary>
        public const string NAMESPACE_WSDL                  = "http://schemas.xmlsoap.org/wsdl/";

        /// <summary>
        /// The BPEL 1.1 partner link type namespace, normally bound to the prefix in
        /// PREFIX_PARTNER_LINK.
        /// </summary>
        public const string NAMESPACE_PARTNER_LINK = "http://schemas.xmlsoap.org/ws/2003/05/partner-link/";

        public const string BPEL_ATTRIBUTE_XMLNS            = "xmlns";
        /// <summary>
        /// Each value is "xmlns:" plus a prefix; the wsdl and plnk ones must match PREFIX_WSDL and
        /// PREFIX_PARTNER_LINK below.
        /// </summary>
        public const string BPEL_ATTRIBUTE_XMLNS_WSDL       = "xmlns:wsdl";
        public const string BPEL_ATTRIBUTE_XMLNS_BPWS       = "xmlns:bpws";
        public const string BPEL_ATTRIBUTE_XMLNS_PLNK       = "xmlns:plnk";
        public const string BPEL_ATTRIBUTE_XMLNS_XSD        = "xmlns:xsd";
        public const string BPEL_ATTRIBUTE_XMLNS_TNS        = "xmlns:tns";
        
		public const string PREFIX_TARGET_NAMESPACE			= "tns";
        public const string PREFIX_WSDL                     = "wsdl";
        public const string PREFIX_PARTNER_LINK = "plnk";

        /// <summary>
        /// Elements in the plnk namespace; WSDL_PLNK_PORT_TYPE and WSDL_PORT_TYPE share the text
        /// "portType", and only the namespace tells them apart.
        /// </summary>
        public const string WSDL_PLNK_PARTNER_LINK_TYPE = "partnerLinkType";
        public const string WSDL_PLNK_ROLE = "role";
        public const string WSDL_PLNK_PORT_TYPE = "portType";

        public const string WSDL_PORT_TYPE                  = "portType";
        public const string WSDL_OPERATION                  = "operation";
        public const string WSDL_INPUT                      = "input";
        public const string WSDL_OUTPUT                     = "output";
        public const string WSDL_FAULT                      = "fault";

        public const string WSDL_DEFINITIONS                = "definitions";
        public const string WSDL_MESSAGE                    = "message";

        public const string WSDL_PART                       = "part";
        public const string WSDL_IMPORT						= "import";
        public const string WSDL_TYPES                      = "types";
        public const string WSDL_BINDINGS                   = "bindings";
        public const string WSDL_SERVICE                    = "service";

        public const string WSDL_ATTRIBUTE_NAME             = "name";
        public const string WSDL_ATTRIBUTE_TYPE             = "type";

		public const string WSDL_ATTRIBUTE_ELEMENT          = "element";
		public const string WSDL_ATTRIBUTE_MESSAGE			= "message";
        public const string WSDL_ATTRIBUTE_PARAMETER_ORDER   = "parameterOrder";
        public const string WSDL_ATTRIBUTE_TARGET_NAMESPACE = "targetNamespace";

		/// <summary>
		/// The three version constants must agree: PMVERSION "2.0", a dot and BUILD 354 together
		/// give "2.0.354".
		/// </summary>
		public const string CURRENT_WSDL_SUITE_VERSION = "2.0.354";
		public const string CURRENT_WSDL_SUITE_VERSION_PMVERSION = "2.0";
		public const int CURRENT_WSDL_SUITE_VERSION_BUILD = 354;

		/// <summary>
		/// Element and attribute names of the suite file, which lists WSDL documents with their
		/// location, BPEL prefix and display name.
		/// </summary>
		public const string ELEMENT_WSDL_SUITE			= "WSDLSuite";
		public const string ELEMENT_WSDL_DOCUMENT		= "WSDLDocument";

		public const string ATTRIBUTE_WSDL_VERSION		= "version";
		public const string ATTRIBUTE_WSDL_LOCATION		= "location";
		public const string ATTRIBUTE_WSDL_PREFIX_BPEL	= "prefixBPEL";
		public const string ATTRIBUTE_WSDL_DISPLAY_NAME = "displayName";

		/// <summary>
		/// Dotted keys for the caption and text of a load failure.
		/// </summary>
		public const string KEYS_PM_WEBSERVICE_ERROR_LOAD_FAILED_CAPTION	= "pm.webservice.error.load.failed.caption";
		public const string KEYS_PM_WEBSERVICE_ERROR_LOAD_FAILED_TEXT		= "pm.webservice.error.load.failed.text";
	}
}
