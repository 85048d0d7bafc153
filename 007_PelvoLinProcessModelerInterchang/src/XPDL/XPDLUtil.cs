/*
 * Converts XPDL elements into objects of a BPMN element model and answers questions about the
 * sequence flows around a flow object. A single lazily created instance is reached through
 * Instance. Conversion calls chain downward: the sequence-flow method calls the pool/subprocess
 * overload, which calls the model overload, which ends in UpdateConvertedBpmnObject. That last
 * method copies the id and name and registers the object in the model. Each higher level adds one
 * step: placement in a container, the pool link on flow objects, or wiring of source and target.
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Interchange.XPDL.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL
{
    /// <summary>Provides methods to access a BPMN model in XPDL with a BPMN elements model.</summary>
    public sealed class XPDLUtil
    {
        #region Initialization

        /// <summary>
        /// Created on the first read of Instance and returned by every later read.
        /// </summary>
        private static XPDLUtil instance;

        /// <summary>
        /// Private so that instances are obtained only through Instance.
        /// </summary>
        private XPDLUtil()
        {
        }

        #endregion

        #region Instance Methods

        #region XPDL Stuffs

        public bool HasMessageIntermediateEventTarget(BPMNFlowObject bpmnFlowObject)
        {
            return (GetMessageIntermediateEventTarget(bpmnFlowObject) != null);
        }

        /// <summary>
        /// Returns the target of the first outgoing sequence flow that is a message-type
        /// intermediate event, or null if there is none. HasMessageIntermediateEventTarget only
        /// tests this result for null.
        /// </summary>
        public BPMNIntermediateEvent GetMessageIntermediateEventTarget(BPMNFlowObject bpmnFlowObject)
        {
            foreach (BPMNSequenceFlow bpmnSequenceFlow in bpmnFlowObject.GetOutgoingSequenceFlows())
            {
                if (bpmnSequenceFlow.GetTarget() is BPMNIntermediateEvent
                    && ((BPMNIntermediateEvent) bpmnSequenceFlow.GetTarget()).IsEventTypeMessage)
                    return (BPMNIntermediateEvent) bpmnSequenceFlow.GetTarget();
            }

            return null;
        }

        /// <summary>
        /// Returns true at the first incoming flow whose source is a gateway that reports
        /// IsXOREventGateway. Returns false when there are no incoming flows.
        /// </summary>
        public bool HasXOREventGatewaySource(BPMNFlowObject bpmnFlowObject)
        {
            foreach (BPMNSequenceFlow bpmnSequenceFlow in bpmnFlowObject.GetIncomingSequenceFlows())
            {
                if (bpmnSequenceFlow.GetSource() is BPMNGateway
                    && ((BPMNGateway) bpmnSequenceFlow.GetSource()).IsXOREventGateway())
                    return true;
            }

            return false;
        }

        #endregion

        #region Conversion

        /// <summary>
        /// First tries to parse the XPDL id as a GUID and takes it as the Id attribute only if no
        /// model element already has that id. A parse failure is swallowed, so an id such as "abc"
        /// leaves Id unchanged. The raw XPDL id is then stored as the external id, but only when no
        /// element already holds it.
        /// </summary>
        private void UpdateId(BPMNElementModel bpmnElementModel, BPMNObject bpmnObject, XPDLElement xpdlElement)
        {
            // doubles not allowed!

            try
            {
                // external ID could be a valid GUID
                Guid newGuid = new Guid(xpdlElement.Id);
                // The lookup uses Guid.ToString(), so an id written in braces or upper case is
                // compared in its normalised form.
                if (bpmnElementModel.GetElementById(newGuid.ToString()) == null)
                {
                    bpmnObject.GetAttributeByName("Id").
                        SetStringAttributeValue(newGuid.ToString());
                }
            }
            catch
            {
            }


            if (bpmnElementModel.GetElementByExternalId(xpdlElement.Id) == null)
            {
                bpmnObject.SetExternalId(xpdlElement.Id);
            }
        }

        /// <summary>
        /// A null xpdlElement skips the id and name updates. Any BPMNElement is still added to the
        /// model.
        /// </summary>
        public void UpdateConvertedBpmnObject(
            BPMNElementModel bpmnElementModel, BPMNObject bpmnObject, XPDLElement xpdlElement)
        {
            if (xpdlElement != null)
            {
                UpdateId(bpmnElementModel, bpmnObject, xpdlElement);
                bpmnObject.GetAttributeByName("Name").SetStringAttributeValue(xpdlElement.NameAttr);
            }

            if (bpmnObject is BPMNElement)
                bpmnElementModel.AddElement((BPMNElement) bpmnObject);
        }

        public void UpdateConvertedBpmnElement(
            BPMNElementModel bpmnElementModel, BPMNElement bpmnElement, XPDLElement xpdlElement)
        {
            UpdateConvertedBpmnObject(bpmnElementModel, bpmnElement, xpdlElement);
        }

        /// <summary>
        /// The element goes into the pool's element model. It is then attached to the subprocess
        /// when one is given, or else to the pool's process.
        /// </summary>
        public void UpdateConvertedBpmnElement(
            BPMNPool bpmnPool, BPMNSubProcess bpmnSubProcess, BPMNElement bpmnElement, XPDLElement xpdlElement)
        {
            UpdateConvertedBpmnElement(bpmnPool.ElementModel, bpmnElement, xpdlElement);

            if (bpmnSubProcess != null)
            {
                bpmnSubProcess.AddGraphicalElement(bpmnElement);
            }
            else
            {
                bpmnPool.GetProcess().AddGraphicalElement(bpmnElement);
            }

            if (bpmnElement is BPMNFlowObject)
                ((BPMNFlowObject) bpmnElement).SetPool(bpmnPool);
        }

        /// <summary>
        /// A null source or target removes the flow's current end instead of leaving it as it was.
        /// </summary>
        public void UpdateConvertedBpmnSequenceFlow(
            BPMNPool containingPool, BPMNSubProcess containingSubProcess, BPMNSequenceFlow bpmnSequenceFlow,
            BPMNElement bpmnSource, BPMNElement bpmnTarget, XPDLTransition xpdlTransition)
        {
            UpdateConvertedBpmnElement(
                containingPool, containingSubProcess, bpmnSequenceFlow, xpdlTransition);

            if (bpmnSource == null)
            {
                bpmnSequenceFlow.RemoveSource();
            }
            else
            {
                bpmnSequenceFlow.SetSource(bpmnSource);
            }

            if (bpmnTarget == null)
            {
                bpmnSequenceFlow.RemoveTarget();
            }
            else
            {
                bpmnSequenceFlow.SetTarget(bpmnTarget);
            }
        }

        #endregion

        #endregion

        #region Properties

        public static XPDLUtil Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new XPDLUtil();
                }
                return instance;
            }
        }

        #endregion
    }
}
