/*
 * Maps a BPMN send task onto an XPDL TaskSend element. Update writes the implementation and a
 * Message child, and ImportTo marks the BPMN task as Send and reads both back.
 */
namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Task
{
    using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

    public class XPDLTaskSend : XPDLElement
    {
        public XPDLTaskSend(XPDLDocument /*!*/ document, bool isLoading)
            : base("TaskSend", document, isLoading)
        {
        }

        #region Overrides

        protected override string[] /*!*/ ChildNameOrder
        {
            get
            {
                return TaskSendChildNameOrder;
            }
        }

        #endregion Overrides

        public void Update(BPMNTask bpmnTask)
        {
            XPDLUtil.Instance.UpdateImplementation(bpmnTask.GetAttributeByNameIfConditionsFulfilled("Implementation"), this);
            // The message id is built from the task id with index 0 by MakeIndexedId.
            this.MakeOrGetMessage().Update(bpmnTask.GetAttributeByNameIfConditionsFulfilled("MessageRef"), XmlElementWrapper.MakeIndexedId(bpmnTask.GetId(), 0));
        }

        public XPDLMessage MakeOrGetMessage()
        {
            return (XPDLMessage)this.MakeOrGet("Message");
        }

        public bool ImportTo(BPMNTask bpmnTask)
        {
            bool imported = true;
            bpmnTask.GetAttributeByName("TaskType").SetStringAttributeValue("Send");
            XPDLUtil.Instance.ImportImplementation(this, bpmnTask.GetAttributeByNameIfConditionsFulfilled("Implementation"));
            // Only the message import can make the result false; the implementation import does
            // not affect it.
            imported &= this.MakeOrGetMessage().ImportTo(bpmnTask.GetAttributeByNameIfConditionsFulfilled("MessageRef"));
            return imported;
        }

        /// <summary>
        /// This order is used when children are inserted, with Message first.
        /// </summary>
        private static string[] TaskSendChildNameOrder = new string[] { "Message", "WebServiceOperation", "WebServiceFaultCatch" };
    }
}
