/*
 * Fills an XLANGS compensate element from a BPMN compensation event and converts it back. The
 * update overloads, for intermediate and end events, run the base update and then point the
 * Invokee property at a transaction name built from the event's activity. ConvertInto makes a
 * compensation event of the matching kind and returns it with its outgoing sequence flow.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Elements;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.General
{
    public class CompensateUpdater : ElementUpdater
    {
        #region Methods

        public CompensateUpdater(XLANGSElement xlangsElement) : base(xlangsElement)
        {
        }


        public XLANGSElement UpdateElement(BPMNIntermediateEvent bpmnIntermediateEvent)
        {
            base.UpdateElement(bpmnIntermediateEvent);
            // Invokee is "Transaction_" followed by XLANGSUtil.IdAsName of the event's activity;
            // the base update has already run when this property is set.
            XlangsElement.SetProperty("Invokee", "Transaction_" + XLANGSUtil.Instance.IdAsName(bpmnIntermediateEvent.GetActivity()));
            return XlangsElement;
        }


        public XLANGSElement UpdateElement(BPMNEndEvent bpmnEndEvent)
        {
            base.UpdateElement(bpmnEndEvent);
            XlangsElement.SetProperty("Invokee", "Transaction_" + XLANGSUtil.Instance.IdAsName(bpmnEndEvent.GetActivity()));
            return XlangsElement;
        }


        public void ConvertInto(BPMNPool containingPool, 
                                BPMNSubProcess containingSubProcess,
                                out BPMNFlowObject startFlowObject, 
                                out BPMNSequenceFlow outgoingSequenceFlow)
        {
            BPMNFlowObject bpmnFlowObject;
            // An element that ends its flow becomes a compensation end event, any other a
            // compensation intermediate event.
            if(XlangsElement.IsEndActivity())
            {
                bpmnFlowObject = BPMNElementFactory.GetInstance().CreateEndEvent();
                ((BPMNEndEvent)bpmnFlowObject).SetEventTypeCompensation();
            }
            else
            {
                bpmnFlowObject = BPMNElementFactory.GetInstance().CreateIntermediateEvent();
                ((BPMNIntermediateEvent)bpmnFlowObject).SetEventTypeCompensation();
            }

            XLANGSUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, bpmnFlowObject, XlangsElement);

            startFlowObject = bpmnFlowObject;
            // The one event serves as both the start and the exit of this element's converted
            // flow.
            outgoingSequenceFlow = XlangsElement.AddOutgoingSequenceFlow(bpmnFlowObject);
        }

        #endregion Methods
    }
}
