/*
 * Maps a BPMN user task to an XPDL TaskUser element in both directions. Update writes the
 * implementation, performers and in and out messages into child elements obtained through the
 * MakeOrGet helpers. ImportTo reads the same children back into the task's attributes and reports
 * whether all three child imports succeeded. The element gives TaskUserChildNameOrder to its base
 * class as its child name order.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Task
{
    public class XPDLTaskUser : XPDLElement
    {
        private static string[] TaskUserChildNameOrder = new string[] {"Performers", "MessageIn",
                                                                       "MessageOut", "WebServiceOperation" };

        public XPDLTaskUser(XPDLDocument document, bool isLoading) : base("TaskUser", document, isLoading)
        {
        }

        protected override string[] ChildNameOrder
        {
            get { return TaskUserChildNameOrder; }
        }

        public void Update(BPMNTask bpmnTask)
        {
            XPDLUtil.Instance.UpdateImplementation(bpmnTask.GetAttributeByNameIfConditionsFulfilled("Implementation"), this);

            MakeOrGetPerformers().Update(bpmnTask.GetAttributeByNameIfConditionsFulfilled("Performers"));
            // Message ids are built from the task id, with index 0 for the incoming message and 1
            // for the outgoing one.
            MakeOrGetMessageIn().Update(bpmnTask.GetAttributeByNameIfConditionsFulfilled("InMessageRef"),
                XmlElementWrapper.MakeIndexedId(bpmnTask.GetId(), 0));
            MakeOrGetMessageOut().Update(bpmnTask.GetAttributeByNameIfConditionsFulfilled("OutMessageRef"),
                XmlElementWrapper.MakeIndexedId(bpmnTask.GetId(), 1));            
        }

        public XPDLPerformers MakeOrGetPerformers()
        {
            // The cast needs MakeOrGet to return an XPDLPerformers for this name; any other type
            // throws InvalidCastException.
            return (XPDLPerformers) MakeOrGet("Performers");
        }

        public XPDLMessageIn MakeOrGetMessageIn()
        {
            return (XPDLMessageIn) MakeOrGet("MessageIn");
        }

        public XPDLMessageOut MakeOrGetMessageOut()
        {
            return (XPDLMessageOut) MakeOrGet("MessageOut");
        }       

        public bool ImportTo(BPMNTask bpmnTask)
        {
            // The flag starts true and is ANDed with the performers and both message imports.
            // Because &= does not short-circuit, all three imports run even after one fails. The
            // implementation import has no effect on the result.
            bool importAvailable = true;
            // TaskType is set to User first, whatever the imports later report.
            bpmnTask.GetAttributeByName("TaskType").SetStringAttributeValue("User");
            XPDLUtil.Instance.ImportImplementation(this, bpmnTask.GetAttributeByNameIfConditionsFulfilled("Implementation"));
            importAvailable &= MakeOrGetPerformers().Import(bpmnTask.GetAttributeByNameIfConditionsFulfilled("Performers"));
            importAvailable &= MakeOrGetMessageIn().ImportTo(bpmnTask.GetAttributeByNameIfConditionsFulfilled("InMessageRef"));
            importAvailable &= MakeOrGetMessageOut().ImportTo(bpmnTask.GetAttributeByNameIfConditionsFulfilled("OutMessageRef"));
            return importAvailable;
        }
    }
}
