/*
 * Maps a BPMN service task to its XPDL TaskService element and back. Update writes the
 * implementation and the in and out message references, using the MessageIn and MessageOut
 * children for the messages. ImportTo marks the task as a service task, reads the same three
 * values back and reports whether both message imports succeeded.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawingCreator;

using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Task
{
    /// <summary>
    /// this class represents an TaskService Element (for XPDLTask)
    /// </summary>
    public class XPDLTaskService : XPDLElement
    {
        public XPDLTaskService(XPDLDocument document, bool isLoading)
            : base(XPDLConstants.ELEMENT_TASK_SERVICE, document, isLoading)
        {

        }

        /// <summary>
        /// Returned by ChildNameOrder as the fixed order of this element's children: MessageIn,
        /// MessageOut, web service operation, then web service fault catch.
        /// </summary>
        private static string[] TaskServiceChildNameOrder =
            new string[] { XPDLConstants.ELEMENT_MESSAGE_IN, XPDLConstants.ELEMENT_MESSAGE_OUT, XPDLConstants.ELEMENT_WEB_SERVICE_OPERATION, XPDLConstants.ELEMENT_WEB_SERVICE_FAULT_CATCH };

        /// <summary>
        /// specifies the necessary order of the child elements
        /// </summary>
        protected override string[] ChildNameOrder
        {
            get { return TaskServiceChildNameOrder; }
        }

        #region BPMNTask

        /// <summary>
        /// updates this XPDLTaskService to represent the given bpmnTask
        /// </summary>
        /// <param name="bpmnTask"></param>
        public void Update(BPMNTask bpmnTask)
        {
            XPDLUtil.Instance.UpdateImplementation(bpmnTask.GetAttributeByNameIfConditionsFulfilled("Implementation"), this);
            // Indexes 0 and 1 give the two messages distinct ids derived from the same task id.
            MakeOrGetMessageIn().Update(bpmnTask.GetAttributeByNameIfConditionsFulfilled("InMessageRef"), XmlElementWrapper.MakeIndexedId(bpmnTask.GetId(), 0));
            MakeOrGetMessageOut().Update(bpmnTask.GetAttributeByNameIfConditionsFulfilled("OutMessageRef"), XmlElementWrapper.MakeIndexedId(bpmnTask.GetId(), 1));
        }

        public XPDLMessageIn MakeOrGetMessageIn()
        {
            return (XPDLMessageIn)MakeOrGet(XPDLConstants.ELEMENT_MESSAGE_IN);
        }

        public XPDLMessageOut MakeOrGetMessageOut()
        {
            return (XPDLMessageOut)MakeOrGet(XPDLConstants.ELEMENT_MESSAGE_OUT);
        }

        /// <summary>
        /// imports this XPDLTaskService to the given bpmnTask
        /// </summary>
        public bool ImportTo(BPMNTask bpmnTask)
        {
            bool retValue = true;

            bpmnTask.GetAttributeByName("TaskType").SetStringAttributeValue(
                "Service");

            XPDLUtil.Instance.ImportImplementation(this, bpmnTask.GetAttributeByNameIfConditionsFulfilled("Implementation"));
            
            // The &= operator does not short-circuit, so the out message is imported even when the
            // in message import returned false. The result is true only if both imports return
            // true.
            retValue &= MakeOrGetMessageIn().ImportTo(bpmnTask.GetAttributeByNameIfConditionsFulfilled("InMessageRef"));
            retValue &= MakeOrGetMessageOut().ImportTo(bpmnTask.GetAttributeByNameIfConditionsFulfilled("OutMessageRef"));

            return retValue;
        }

        #endregion

    }

}
