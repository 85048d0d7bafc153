/*
 * Wraps a BlockActivity XPDL element; on update it stores the given sub-process's external id in
 * its ActivitySetId attribute, pointing the block at that activity set.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	public class XPDLBlockActivity : XPDLElement
	{
		public XPDLBlockActivity(XPDLDocument document, bool isLoading) :
			base("BlockActivity", document, isLoading)
		{
		}

		public void Update(BPMNSubProcess bpmnSubProcess)
		{
			SetAttribute("ActivitySetId", bpmnSubProcess.GetExternalId());
		}

		public bool ImportTo(BPMNSubProcess bpmnSubProcess)
		{
			return true;
		}
	}
}
