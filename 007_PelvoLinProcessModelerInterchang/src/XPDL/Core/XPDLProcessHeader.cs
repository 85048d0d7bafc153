/*
 * Represents an XPDL ProcessHeader. The only content it sets from the model is the description,
 * taken from either a process or a sub-process, and it supplies the order of its seven possible
 * children.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
	public class XPDLProcessHeader : XPDLElement
	{
		public XPDLProcessHeader(XPDLDocument document, bool isLoading) : base("ProcessHeader", document, isLoading) { }

		protected override string[] ChildNameOrder
		{
			get { return XPDLProcessHeader.ProcessHeaderChildNameOrder; }
		}

		public void Update(BPMNProcess bpmnProcess)
		{
			SetDescription(bpmnProcess);
		}

		/// <summary>
		/// Same as the process overload.
		/// </summary>
		public void Update(BPMNSubProcess bpmnSubProcess)
		{
			SetDescription(bpmnSubProcess);
		}

		private static string[] ProcessHeaderChildNameOrder = {"Created", "Description", "Priority", "Limit",
															   "ValidFrom", "ValidTo", "TimeEstimation"};
	}
}
