namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	/// <summary>
	/// Wraps an XML element of the type xpdl:XPDLMessage.
	/// </summary>
	public class XPDLMessage : XPDLMessageType
	{
		/// <summary>
		/// Constructor.
		/// </summary>
        public XPDLMessage(XPDLDocument document, bool isLoading)
			: base("Message", document, isLoading)
		{
		}
	}
}
