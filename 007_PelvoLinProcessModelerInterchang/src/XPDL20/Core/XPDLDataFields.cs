/*
 * Declares the XPDL DataFields element, whose constructor only hands the element name, owning
 * document and loading flag to the XPDLElement base.
 */
using PelvoLin.ProcessModeler.Core ;
using PelvoLin.ProcessModeler.Core.ObjectModel ;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject ;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane ;




namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	public class XPDLDataFields : XPDLElement
	{
		public XPDLDataFields(XPDLDocument document, bool isLoading)
			: base("DataFields", document, isLoading)
		{
		}
	}
}
