/*
 * Maps an XLANGS receive element to and from BPMN. UpdateElement decides the element's Activate
 * property before running the shared base update. ConvertInto later reads that property back to
 * choose which BPMN flow object to create, places it in the containing pool or subprocess, and
 * adds its outgoing sequence flow.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Elements;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Basic
{
	public class ReceiveUpdater : BasicUpdater
	{
		public ReceiveUpdater(XLANGSElement xlangsElement) : base(xlangsElement)
		{
		}

        public void Update()
        {
            UpdateParentLink();
        }

        public override void UpdateElement(BPMNElement bpmnElement)
        {
            // Activate is set for any start event. It is also set for a Receive task whose
            // Instantiate attribute is true, or which follows an instantiating event XOR. Every
            // other element clears it.
            if (bpmnElement is BPMNStartEvent ||
                (bpmnElement is BPMNTask && ((BPMNTask)bpmnElement).GetTaskType().Equals("Receive") &&
                (((BPMNObject)bpmnElement).GetAttributeByName("Instantiate").GetBoolAttributeValue() ||
                XLANGSUtil.Instance.FollowsInstantiateEventXOR(bpmnElement))))
            {
                ActivateProperty = true;
            }
            else
            {
                ActivateProperty = false;
            }
            base.UpdateElement(bpmnElement);
        }

        public bool ActivateProperty
        {
            get
            {
                XLANGSProperty property = XlangsElement.GetProperty("Activate");
                // A missing Activate property reads as false.
                return property != null && property.BoolValueAttr;
            }
            set
            {
                XlangsElement.SetProperty("Activate", value);
            }
        }

        public void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject,
            out BPMNSequenceFlow outgoingSequenceFlow)
        {
            BPMNFlowObject startElement;
            // An activating receive becomes a message start event; otherwise it becomes a plain
            // task with TaskType Receive.
            if (ActivateProperty)
            {
                startElement = BPMNElementFactory.GetInstance().CreateStartEvent();
                ((BPMNStartEvent)startElement).SetEventTypeMessage();
            }
            else
            {
                startElement = BPMNElementFactory.GetInstance().CreateTask();
                startElement.GetAttributeByName("TaskType").SetStringAttributeValue("Receive");
            }

            XLANGSUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, startElement, XlangsElement);
            startFlowObject = startElement;
            outgoingSequenceFlow = XlangsElement.AddOutgoingSequenceFlow(startElement);
        }
	}
}
