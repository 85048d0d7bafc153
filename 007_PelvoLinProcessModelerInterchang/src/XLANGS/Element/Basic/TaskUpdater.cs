using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Basic
{
    /// <summary>
    /// Updater of the basic Task element
    /// </summary>
    public class TaskUpdater : BasicUpdater
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="xlangsElement">The xlangs element</param>
        public TaskUpdater(XLANGSElement xlangsElement) : base(xlangsElement) { }
        
        /// <summary>
        /// Converts this element into a BPMN service task
        /// </summary>
        /// <param name="containingPool">The pool containing this task</param>
        /// <param name="containingSubProcess">The subprocess containing this task</param>
        /// <param name="startFlowObject">The created task</param>
        /// <param name="outgoingSequenceFlow">The outgoing sequence flow of the task</param>
        public void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject,
                out BPMNSequenceFlow outgoingSequenceFlow)
        {
            BPMNTask task = BPMNElementFactory.GetInstance().CreateTask();
            // Every task converted from this element becomes a Service task.
            task.GetAttributeByName("TaskType").SetStringAttributeValue(
                "Service");

            // Adding the task to the pool or subprocess and linking it to its source element is
            // handled by the shared utility.
            XLANGSUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, 
                task, this.XlangsElement);

            // A task is both the start and the end of its own fragment, so the caller continues
            // the flow from the outgoing sequence flow returned here.
            startFlowObject = task;
            outgoingSequenceFlow = this.XlangsElement.AddOutgoingSequenceFlow(task);
        }
    }
}
