/*
 * Builds the ActivitySets XPDL element with one ActivitySet child per BPMN sub-process, matched by
 * external id. Update looks up each child by that id, appends a new one when none is found, and
 * passes the sub-process to it. GetActivitiySets returns the children currently present.
 */
using System.Collections;
using System.Xml;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
    public class XPDLActivitySets : XPDLElement
    {
        public XPDLActivitySets(XPDLDocument document, bool isLoading)
            : base("ActivitySets", document, isLoading)
        {
        }

        public void Update(ICollection bpmnSubProcesses)
        {
            // The foreach cast means every item must be a BPMNSubProcess, or an
            // InvalidCastException is thrown.
            foreach (BPMNSubProcess bpmnSubProcess in bpmnSubProcesses)
            {
                XPDLActivitySet xpdlActivitySet = MakeOrGetChildActivitySet(bpmnSubProcess.GetExternalId());
                xpdlActivitySet.Update(bpmnSubProcess);
            }
        }

        private XPDLActivitySet MakeOrGetChildActivitySet(string id)
        {
            var xpdlActivitySet = (XPDLActivitySet) GetChildElementById("ActivitySet", id);
            if (xpdlActivitySet == null)
            {
                // A new child is appended with isLoading false, since it is being built rather
                // than read.
                xpdlActivitySet = (XPDLActivitySet) AppendChild(new XPDLActivitySet(XpdlDocument, false));
            }
            return xpdlActivitySet;
        }

        public XmlNodeList GetActivitiySets()
        {
            return GetChildElements("ActivitySet");
        }
    }
}
