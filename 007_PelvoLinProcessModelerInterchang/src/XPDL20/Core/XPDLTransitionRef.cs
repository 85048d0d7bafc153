/*
 * Builds XPDL TransitionRef elements; when one is created from an id, that id is stored as an
 * NMTOKEN-encoded Id attribute.
 */
namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	public class XPDLTransitionRef : XPDLElement
	{
		public XPDLTransitionRef(XPDLDocument document, bool isLoading) : base("TransitionRef", document, isLoading) 
		{ }

		public XPDLTransitionRef(string id, XPDLDocument document) : base("TransitionRef", document, false) 
		{ 
			SetAttribute("Id", XmlNameUtil.Instance.EncodeNmToken(id)); 
		}
	}
}
