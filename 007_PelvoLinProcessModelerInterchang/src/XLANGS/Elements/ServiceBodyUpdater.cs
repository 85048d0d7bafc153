/*
 * Handles the service body element that holds the whole process. Update links it to its parent
 * and, when the flow analysis has a process at its root, builds its contents from that root's
 * child. ConvertInto converts the body's contents as a sequence into the diagram's invisible pool.
 */
namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Elements
{
	using PelvoLin.ProcessModeler.Core.FlowAnalyser;
	using PelvoLin.ProcessModeler.Core.ObjectModel;
	using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
	using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
	using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
	using PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Structure;	

	public class ServiceBodyUpdater : ElementUpdater
	{
		public ServiceBodyUpdater( XLANGSElement xlangsElement ) : base( xlangsElement )
		{
		}

		public void Update()
		{
			UpdateParentLink();

			// When the analysed root is not a process, the body keeps only its parent link and
			// gets no children.
			if ( XlangsDocument.FaProcess.IsProcess() )
			{
				XlangsElement.CreateChild( XlangsDocument.FaProcess.GetChild() );
			}
		}

		/// <summary>
		/// No containing subprocess is passed, and the resulting start object and trailing flow are
		/// discarded.
		/// </summary>
		public void ConvertInto( BPMNDiagram bpmnDiagram )
		{
			BPMNFlowObject bpmnFlowObject;
			BPMNSequenceFlow bpmnSequenceFlow;
			( new SequenceUpdater( XlangsElement ) ).ConvertInto( bpmnDiagram.GetInvisiblePool(), null, out bpmnFlowObject, out bpmnSequenceFlow );
		}
	}
}
