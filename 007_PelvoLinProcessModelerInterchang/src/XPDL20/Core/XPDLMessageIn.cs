namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	/// <summary>
	/// Wraps an XML element of the type xpdl:XPDLMessageIn.
	/// </summary>
	public class XPDLMessageIn : XPDLMessageType
	{
		/// <summary>
		/// Constructor.
		/// </summary>
        public XPDLMessageIn(XPDLDocument document, bool isLoading)
			: base("MessageIn", document, isLoading)
		{
		}
	}
}
