namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	/// <summary>
	/// Wraps an XML element of the type xpdl:XPDLMessageOut.
	/// </summary>
	public class XPDLMessageOut : XPDLMessageType
	{
		/// <summary>
		/// Constructor.
		/// </summary>
        public XPDLMessageOut(XPDLDocument document, bool isLoading)
			: base("MessageOut", document, isLoading)
		{
		}
	}
}
