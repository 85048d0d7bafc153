/*
 * Converts between a BPMN receive task and an XPDL TaskReceive element. Update copies the
 * Instantiate flag, the Implementation attribute and the referenced message. ImportTo sets the
 * task type to Receive, reads the same three values back, and returns false only if the message
 * import fails.
 */
using System;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Task
{
    public class XPDLTaskReceive : XPDLElement
    {
        /// <summary>
        /// Child order for TaskReceive: Message comes before WebServiceOperation.
        /// </summary>
        private static String[] TaskReceiveChildNameOrder = new String[] { "Message", "WebServiceOperation" };

        public XPDLTaskReceive(XPDLDocument document, Boolean isLoading)
            : base("TaskReceive", document, isLoading)
        {
        }

        protected override String[] ChildNameOrder
        {
            get { return TaskReceiveChildNameOrder; }
        }

        public void Update(BPMNTask bpmnTask)
        {
            this.SetBoolAttribute("Instantiate", bpmnTask.GetAttributeByName("Instantiate").GetBoolAttributeValue());
            XPDLUtil.Instance.UpdateImplementation(bpmnTask.GetAttributeByNameIfConditionsFulfilled("Implementation"), this);
            // The message element's id is built from the task id with index 0 by
            // XmlElementWrapper.MakeIndexedId.
            this.MakeOrGetMessage().Update(bpmnTask.GetAttributeByNameIfConditionsFulfilled("MessageRef"), XmlElementWrapper.MakeIndexedId(bpmnTask.GetId(), 0));
        }

        public XPDLMessage MakeOrGetMessage()
        {
            return (XPDLMessage)this.MakeOrGet("Message");
        }

        public Boolean ImportTo(BPMNTask bpmnTask)
        {
            Boolean ok = true;
            bpmnTask.GetAttributeByName("TaskType").SetStringAttributeValue("Receive");
            bpmnTask.GetAttributeByName("Instantiate").SetBasicTypeAttributeValue(this.GetBoolAttribute("Instantiate"));
            XPDLUtil.Instance.ImportImplementation(this, bpmnTask.GetAttributeByNameIfConditionsFulfilled("Implementation"));
            // Only the message import can make the result false; the task type, Instantiate and
            // Implementation steps do not affect it.
            ok &= this.MakeOrGetMessage().ImportTo(bpmnTask.GetAttributeByNameIfConditionsFulfilled("MessageRef"));
            return ok;
        }
    }


}
