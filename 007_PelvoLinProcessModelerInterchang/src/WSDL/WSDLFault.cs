namespace PelvoLin.ProcessModeler.Interchange.WSDL
{
	/// <summary>
	/// this class represents a wsdl:fault Element of a WSDLOperation:
	/// the named fault and the message that it carries.
	/// </summary>
	public class WSDLFault : WSDLElement
	{
		public WSDLFault(WSDLDocument wsdlDocument) : base(wsdlDocument,
			"wsdl", "fault", WSDLConstants.NAMESPACE_WSDL)
		{
		}

		/// <summary>
		/// The message attribute as written, usually a qualified name ("tns:FaultMessage");
		/// empty when it is absent.
		/// </summary>
		public string GetAttrMessage()
		{
			return GetAttribute(WSDLConstants.WSDL_ATTRIBUTE_MESSAGE);
		}

		/// <summary>
		/// The local name of the message prefixed with the document's bpel prefix, e.g. "wsdl0:FaultMessage".
		/// </summary>
		public string GetAttrMessageWithBpelPrefix()
		{
			return WsdlDocument.PrefixForBpel + ':' + XmlNameUtil.Instance.LocalName(GetAttrMessage());
		}
	}
}
