/*
 * Sets the Id attribute of an XPDL SubFlow element from a BPMN sub-process. An embedded
 * sub-process gives its own external id, while a reference or reusable one gives the external id
 * of the process it points to.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
    public class XPDLSubFlow : XPDLElement
    {
        public XPDLSubFlow(XPDLDocument document, bool isLoading)
            : base("SubFlow", document, isLoading)
        {
        }

        public void Update(BPMNSubProcess bpmnSubProcess)
        {
            if (bpmnSubProcess.IsEmbedded())
            {
                SetAttribute("Id", bpmnSubProcess.GetExternalId());
            }
            else if (bpmnSubProcess.IsReference()
                     || bpmnSubProcess.IsReusable())
            {
                // Without a sub-process reference, Id is left as it was rather than cleared.
                if (bpmnSubProcess.HasSubProcessRef())
                {
                    SetAttribute("Id", bpmnSubProcess.GetSubProcessRef().GetExternalId());
                }
            }
        }
    }
}
