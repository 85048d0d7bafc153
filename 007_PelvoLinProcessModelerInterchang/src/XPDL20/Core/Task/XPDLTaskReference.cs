using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawingCreator;

using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Task
{
    /// <summary>
    /// this class represents an TaskReference Element (for XPDLTask)
    /// </summary>
    public class XPDLTaskReference : XPDLElement, IRelationUpdatable
    {
        public XPDLTaskReference(XPDLDocument document, bool isLoading)
            : base(XPDLConstants.ELEMENT_TASK_REFERENCE, document,isLoading)
        {
        }

        #region BPMNTask

        /// <summary>
        /// updates this XPDLTaskReference to represent the given bpmnTask
        /// </summary>
        /// <param name="bpmnTask"></param>
        public void Update(BPMNTask bpmnTask)
        {
            // A task with no referenced task writes an empty TaskRef.
            SetAttribute(XPDLConstants.ATTRIBUTE_TASK_REF, (bpmnTask.GetTaskRef() != null) ? bpmnTask.GetTaskRef().GetExternalId() : string.Empty);
        }

        // necessary for multi-page processes / ODs
        /// <summary>
        /// imports this XPDLTaskReference to the given bpmnTask
        /// </summary>
        public bool ImportTo(BPMNTask bpmnTask, XPDLRelationUpdater xpdlRelationUpdater)
        {
            // The referenced task may sit on a page that is not loaded yet, so the link is set
            // later in UpdateRelations.
            xpdlRelationUpdater.RegisterForRelationUpdate(this, bpmnTask);

            bpmnTask.GetAttributeByName("TaskType").SetStringAttributeValue(
                "Reference");
            // This always returns true; a reference that cannot be resolved is handled in
            // UpdateRelations.
            return true;
        }

        // necessary for multi-page processes
        /// <summary>
        /// updates the related objects of the given bpmnAttrValue.
        /// </summary>
        /// <param name="bpmnAttrValue"></param>
        /// <param name="bpmnElementModel"></param>
        public void UpdateRelations(IBPMNAttributeValue bpmnAttrValue, BPMNElementModel bpmnElementModel)
        {
            if (bpmnAttrValue is BPMNTask)
            {
                BPMNTask bpmnTask = (BPMNTask)bpmnAttrValue;

                // Only BPMNTask elements are matched, and the first one with a matching external
                // id is taken.
                string taskRefId = GetAttribute(XPDLConstants.ATTRIBUTE_TASK_REF);
                foreach (BPMNElement bpmnElement in bpmnElementModel.Elements)
                {
                    // if bpmnelement is not a BPMNTask, go on
                    if (!(bpmnElement is BPMNTask)) continue;

                    // if bpmnElement is a BPMNTask, check if the id is equal
                    if (bpmnElement.GetExternalId() == taskRefId)
                    {
                        bpmnTask.SetTaskRef((BPMNTask)bpmnElement);
                        return;
                    }
                }
                // if we cannot find the bpmnTask we are referenced to in the bpmnElementModel
                // we remove the taskRef
                bpmnTask.RemoveTaskRef();

            }
        }

        #endregion

    }
}
