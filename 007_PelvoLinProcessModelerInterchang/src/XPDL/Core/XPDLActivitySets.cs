/*
 * Keeps an ActivitySets element with one ActivitySet child per BPMN sub-process, found by the
 * sub-process's external id.
 */
namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
    using System.Collections;
    using System.Xml;

    using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

    public class XPDLActivitySets : XPDLElement
    {
        public XPDLActivitySets(XPDLDocument document, bool isLoading)
            : base("ActivitySets", document, isLoading)
        {
        }

        // ids required because of possible later inserts
        public void Update(ICollection /*!*/ bpmnSubProcesses)
        {
            // Only adds or refreshes sets; sets for sub-processes missing from the collection are
            // not removed.
            foreach (BPMNSubProcess bpmnSubProcess in bpmnSubProcesses)
            {
                this.MakeOrGetChildActivitySet(bpmnSubProcess.GetExternalId()).Update(bpmnSubProcess);
            }
        }

        private XPDLActivitySet MakeOrGetChildActivitySet(string /*!*/ id)
        {
            // When no ActivitySet child has this id, a new empty set is appended and returned for
            // the caller's Update.
            XPDLActivitySet activitySet = (XPDLActivitySet)this.GetChildElementById("ActivitySet", id);
            if (activitySet == null)
            {
                activitySet = (XPDLActivitySet)this.AppendChild(new XPDLActivitySet(this.XpdlDocument, false));
            }
            return activitySet;
        }

        public XmlNodeList GetActivitiySets()
        {
            return this.GetChildElements("ActivitySet");
        }
    }
}
