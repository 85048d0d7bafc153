/*
 * Keeps the XPDL Applications element in line with the graphical elements of every pool's process.
 * Each element is matched to an Application child by its external id. A missing child is created,
 * and an existing one is updated. The walk goes into nested collections recursively.
 */
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
	public class XPDLApplications : XPDLElement
	{
		// constructor ===========================================
		
		public XPDLApplications(XPDLDocument document, bool isLoading) : base("Applications", document, isLoading) {}
		
		// services ==============================================
		
		public void Update(ICollection bpmnPools)
		{
			foreach (BPMNPool bpmnPool in bpmnPools)
			{
				Update(bpmnPool.GetProcess());
			}
		}
		
		/// <summary>
		/// Every graphical element gets an Application child, not only activities. An element that
		/// is itself a collection is handled first and then searched for its own children.
		/// </summary>
		private void Update(IBPMNGraphicalElementsCollection bpmnGraphicalElementsCollection)
		{
			foreach (BPMNElement bpmnElement in bpmnGraphicalElementsCollection.GetGraphicalElements())
			{
				XPDLApplication xpdlApplication = (XPDLApplication)
					GetChildElementById("Application", bpmnElement.GetExternalId());
				if (xpdlApplication == null)
				{
					XPDLApplication newApplication = 
						XPDLApplication.MakeApplication(bpmnElement, this.XpdlDocument);
					AppendChild(newApplication);
				}
				else
				{
					xpdlApplication.Update(bpmnElement);
				}
				if (bpmnElement is IBPMNGraphicalElementsCollection)
				{
					Update((IBPMNGraphicalElementsCollection) bpmnElement);
				}
			}
		}
		
		public void RemoveApplication(BPMNFlowObject bpmnFlowObject)
		{
			// Removes the matching child by the flow object's external id, the same key that
			// Update uses to find it.
			RemoveChildElementById("Application", bpmnFlowObject.GetExternalId());
		}		
	}
}
