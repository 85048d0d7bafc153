using System.Linq;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
    /// <summary>
    /// This class represents all elements from XPDL that may contain 
    /// workflow elements, namely the WorkflowProcess and the ActivitySet.
    /// </summary>
    public class XPDLWorkflowElement : XPDLBPMNObject
    {
        #region Private fields

        /// <summary>
        /// Stores the underlying BPMN graphical elements collection
        /// </summary>
        private IBPMNGraphicalElementsCollection bpmnGraphicalElementsCollection;

        #endregion // Private fields

        #region Construtors

        /// <summary>
        /// Creates an instance of XPDLWorkflowElement
        /// ready to be updated from a BPMNProcess.
        /// </summary>
        /// <param name="xpdlElementName">The name of the XPDL class description</param>
        /// <param name="document">The XPDL document</param>
        /// <param name="isLoading">True, if the element is loaded from a file, false fopr new elements</param>
        public XPDLWorkflowElement(string xpdlElementName, XPDLDocument document, bool isLoading)
            : base(xpdlElementName, document, isLoading)
        {
        }

        #endregion // Construtors

        #region Public methods

        /// <summary>
        /// Updates the XPDLWorkflowElement from the BPMNProcess.
        /// </summary>
        /// <param name="bpmnProcess">The BPMN process</param>
        public void UpdateWorkflow(BPMNProcess bpmnProcess)
        {
            // Common id, name and attributes are written first; the workflow content follows and
            // may depend on them.
            UpdateBPMNObject(bpmnProcess);
            // The process's external id is the base that the ids of the generated start elements
            // are built from.
            UpdateWorkflow(bpmnProcess, bpmnProcess.GetExternalId());
        }

        /// <summary>
        /// Updates the XPDLWorkflowElement from the BPMNSubProcess.
        /// </summary>
        /// <param name="bpmnSubProcess">The BPMN sub process</param>
        public void UpdateWorkflow(BPMNSubProcess bpmnSubProcess)
        {
            // Same order as for a process: common object data first, then the contained flow.
            UpdateBPMNObject(bpmnSubProcess);
            UpdateWorkflow(bpmnSubProcess, bpmnSubProcess.GetExternalId());
        }

        #region Private methods

        /// <summary>
        /// Updates the XPDLWorkflowElement from the BPMNGraphicalElementsCollection.
        /// </summary>
        /// <param name="bpmnGraphicalElementsCollection">The BPMN graphical elements collection</param>
        /// <param name="multipleStartElementBaseId">The base string for extended multiple start events</param>
        private void UpdateWorkflow(IBPMNGraphicalElementsCollection bpmnGraphicalElementsCollection, string multipleStartElementBaseId)
        {
            // Kept so BpmnGraphicalElementsCollection can reach the source elements for as long as
            // this element lives.
            this.bpmnGraphicalElementsCollection = bpmnGraphicalElementsCollection;
            // A clone is handed to the child collections as their parent context, instead of this
            // instance itself.
            XPDLWorkflowElement This = (XPDLWorkflowElement)Clone();

            // Transitions are created before activities because the activity update receives the
            // transitions collection.
            MakeOrGetTransitions().Update(bpmnGraphicalElementsCollection, This);
            MakeOrGetActivities().Update(bpmnGraphicalElementsCollection, This, MakeOrGetTransitions());

            // The flow analysis works only on the model, so it runs after the XML children exist
            // and then only adjusts the start wiring.
            FlowAnalyser analyser = new FlowAnalyser();
            FAStart faStart = analyser.CreateFAFlow(bpmnGraphicalElementsCollection);

            // A null result means no flow could be built, and DefaultStartActivityId is then left
            // as it was.
            if (faStart != null)
            {
                // Several start elements are merged behind one generated start whose id is the
                // base id with index 0, and that id becomes the default start.
                if (faStart.HasMultipleStartElements)
                {
                    SetAttribute(XPDLConstants.ATTRIBUTE_DEFAULT_START_ACTIVITY_ID,
                        XmlElementWrapper.MakeIndexedId(multipleStartElementBaseId, 0));

                    // Activities and transitions get extra entries for the generated start; both
                    // use the same base id so the new transitions point at the new activity.
                    Activities.UpdateForMultipleStartElement(faStart, multipleStartElementBaseId, This);
                    Transitions.UpdateForMultipleStartElement(faStart, multipleStartElementBaseId, This);
                }
                else
                {
                    // With exactly one start element, that element is the default start; with
                    // none, the attribute is removed so an old value does not remain.
                    if (faStart.BpmnStartElements.Count == 1)
                    {
                        SetAttribute(XPDLConstants.ATTRIBUTE_DEFAULT_START_ACTIVITY_ID,
                            faStart.BpmnStartElements[0].GetExternalId());
                    }
                    else
                    {
                        RemoveAttribute(XPDLConstants.ATTRIBUTE_DEFAULT_START_ACTIVITY_ID);
                    }
                }
            }
        }

        #endregion // Private methods

        #region External access

        /// <summary>
        /// External access property to activities collection
        /// </summary>
        public XPDLActivities Activities
        {
            // The cast fails if the child element under this name is of another type; this returns
            // whatever GetChildElement gives when the child is absent.
            get { return (XPDLActivities)GetChildElement(XPDLConstants.ELEMENT_ACTIVITIES); }
        }

        /// <summary>
        /// External access property to transitions collection
        /// </summary>
        public XPDLTransitions Transitions
        {
            get { return (XPDLTransitions)GetChildElement(XPDLConstants.ELEMENT_TRANSITIONS); }
        }

        /// <summary>
        /// Access to the underlying BPMN FlowObjects collection
        /// </summary>
        public IBPMNGraphicalElementsCollection BpmnGraphicalElementsCollection
        {
            // Null until one of the UpdateWorkflow overloads has run, for example on elements that
            // were only loaded.
            get { return bpmnGraphicalElementsCollection; }
        }

        #endregion // External access

        /// <summary>
        /// Makes, if not exists, or returns the activities collection.
        /// </summary>
        /// <returns>The activities collection</returns>
        public XPDLActivities MakeOrGetActivities()
        {
            // Creates the collection on first use, inserting it at the position ChildNameOrder
            // gives it, so repeated calls return the same element.
            if (HasChildElement(XPDLConstants.ELEMENT_ACTIVITIES))
                return (XPDLActivities)GetChildElement(XPDLConstants.ELEMENT_ACTIVITIES);
            else
                return (XPDLActivities) InsertChildOrdered(new XPDLActivities(XpdlDocument, false));
        }

        /// <summary>
        /// Makes, if not exists, or returns the transitions collection.
        /// </summary>
        /// <returns>The transitions collection</returns>
        public XPDLTransitions MakeOrGetTransitions()
        {
            if (HasChildElement(XPDLConstants.ELEMENT_TRANSITIONS))
                return (XPDLTransitions)GetChildElement(XPDLConstants.ELEMENT_TRANSITIONS);
            else
                return (XPDLTransitions) InsertChildOrdered(new XPDLTransitions(XpdlDocument, false));
        }

        /// <summary>
        /// Converts the XPDL workflow element into one of BPMN 
        /// which is contained in either BPMNPool or BPMNSubProcess.
        /// </summary>
        /// <param name="containingPool">The BPMN pool</param>
        /// <param name="containingSubProcess">The BPMN subprocess</param>
        /// <param name="processConvertInfo">The process conversion information</param>
        public void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, 
            XPDLProcessConvertInfo processConvertInfo)
        {
            // Activities are converted before transitions so the transitions can connect
            // activities that already exist in the model.
            MakeOrGetActivities().ConvertInto(containingPool, containingSubProcess,
                MakeOrGetTransitions(), processConvertInfo);

            MakeOrGetTransitions().ConvertInto(containingPool, containingSubProcess, processConvertInfo);
        }

        #endregion // Public methods
    }
}
