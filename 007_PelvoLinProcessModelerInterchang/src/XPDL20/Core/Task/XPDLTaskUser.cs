using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Task
{
    public class XPDLTaskUser : XPDLElement
    {
        /// <summary>
        /// Child elements are written in this order: performers, message in, message out, web
        /// service operation.
        /// </summary>
        private static string[] TaskUserChildNameOrder = new string[] {Constants.Performers, Constants.MessageIn,
                                                                       Constants.MessageOut, Constants.WebServiceOperation };

        public XPDLTaskUser(XPDLDocument document, bool isLoading) : base(Constants.TaskUser, document, isLoading)
        {
        }

        protected override string[] ChildNameOrder
        {
            get { return TaskUserChildNameOrder; }
        }

        public void Update(BPMNTask bpmnTask)
        {
            XPDLUtil.Instance.UpdateImplementation(bpmnTask.GetAttributeByNameIfConditionsFulfilled(Constants.Implementation), this);

            MakeOrGetPerformers().Update(bpmnTask.GetAttributeByNameIfConditionsFulfilled(Constants.Performers));
            // Index 0 gives the inbound message its own id and index 1 the outbound one, so the
            // two never collide when built from one task id.
            MakeOrGetMessageIn().Update(bpmnTask.GetAttributeByNameIfConditionsFulfilled(Constants.InMessageRef),
                XmlElementWrapper.MakeIndexedId(bpmnTask.GetId(), 0));
            MakeOrGetMessageOut().Update(bpmnTask.GetAttributeByNameIfConditionsFulfilled(Constants.OutMessageRef),
                XmlElementWrapper.MakeIndexedId(bpmnTask.GetId(), 1));            
        }

        public XPDLPerformers MakeOrGetPerformers()
        {
            return (XPDLPerformers) MakeOrGet(Constants.Performers);
        }

        public XPDLMessageIn MakeOrGetMessageIn()
        {
            return (XPDLMessageIn) MakeOrGet(Constants.MessageIn);
        }

        public XPDLMessageOut MakeOrGetMessageOut()
        {
            return (XPDLMessageOut) MakeOrGet(Constants.MessageOut);
        }       

        /// <summary>
        /// Returns false if any of performers, message in or message out fails to import. All three
        /// are still attempted, because &amp;= does not short-circuit.
        /// </summary>
        public bool ImportTo(BPMNTask bpmnTask)
        {
            bool importAvailable = true;
            // The task type is set to user before the implementation is imported.
            bpmnTask.GetAttributeByName(Constants.TaskType).SetStringAttributeValue(Constants.User);
            XPDLUtil.Instance.ImportImplementation(this, bpmnTask.GetAttributeByNameIfConditionsFulfilled(Constants.Implementation));
            importAvailable &= MakeOrGetPerformers().Import(bpmnTask.GetAttributeByNameIfConditionsFulfilled(Constants.Performers));
            importAvailable &= MakeOrGetMessageIn().ImportTo(bpmnTask.GetAttributeByNameIfConditionsFulfilled(Constants.InMessageRef));
            importAvailable &= MakeOrGetMessageOut().ImportTo(bpmnTask.GetAttributeByNameIfConditionsFulfilled(Constants.OutMessageRef));
            return importAvailable;
        }
    }
}
