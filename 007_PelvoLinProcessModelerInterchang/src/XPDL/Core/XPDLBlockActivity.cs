/*
 * Wraps an XPDL BlockActivity element and sets BlockId from a BPMN sub-process: an embedded one
 * gives its own external id, and a resolved reference gives its referenced process's id. Otherwise
 * BlockId is left unchanged.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core {
	public class XPDLBlockActivity : XPDLElement {
		
		public XPDLBlockActivity(XPDLDocument document, bool isLoading) : 
				base("BlockActivity", document, isLoading) {
		}
		
		public void Update(BPMNSubProcess bpmnSubProcess) {
			if (bpmnSubProcess.IsEmbedded()) {
				SetAttribute("BlockId", bpmnSubProcess.GetExternalId());
			}
			else if ((bpmnSubProcess.IsReference() && bpmnSubProcess.HasProcessRef())) {
				SetAttribute("BlockId", bpmnSubProcess.GetSubProcessRef().GetExternalId());
			}
		}
	}
}
