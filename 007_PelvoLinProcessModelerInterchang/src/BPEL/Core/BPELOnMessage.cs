/*
 * Turns a message intermediate event that follows a pick into a BPEL onMessage element, and turns
 * it back. The constructors pass the BPMN web-service attribute to HandleBPMNWebService before
 * attaching one child activity. The overrides set the variable handling: the element takes an
 * input variable, stored as "variable", never an output variable, and reports IsMyRole as true.
 * ConvertInto creates a message intermediate event and links it to the converted child in the same
 * way as the timer case.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.BasicActivity;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core
{
    /// <summary>
    /// For receiving event only (after Pick)
    /// * can receive by a defined inline Service
    /// * or by the defined WebService specified in BPMN element
    /// </summary>
    public class BPELOnMessage : BPELBasicActivity
    {
        public BPELOnMessage(BPELDocument document, bool isLoading)
            : base("onMessage", document, isLoading)
        {
        }

        // called when converting from bpmn to bpel
        public BPELOnMessage(BPMNFlowObject bpmnFlowObject, FAObject faObject, BPMNAttribute webService, BPELDocument document)
            : base("onMessage", bpmnFlowObject.GetExternalId(), document)
        {
            HandleBPMNWebService(webService);
            BPELActivity.CreateChildActivityOrEmpty(this, faObject);
        }

        // called when converting from bpmn to bpel
        public BPELOnMessage(BPMNFlowObject bpmnFlowObject, BPELActivity activity, BPMNAttribute webService, BPELDocument document)
            : base("onMessage", bpmnFlowObject.GetExternalId(), document)
        {
            HandleBPMNWebService(webService);
            AppendChild(activity);
        }

        public BPELOnMessage(string pmId, BPELActivity activity, BPMNAttribute webService, BPELDocument document)
            : base("onMessage", pmId, document)
        {
            HandleBPMNWebService(webService);
            AppendChild(activity);
        }

        protected override bool NeedInputVariable
        {
            // Together with NeedOutputVariable returning false, this gives onMessage exactly one
            // message variable.
            get { return true; }
        }

        protected override bool NeedOutputVariable
        {
            get { return false; }
        }

        protected override void SetInputVariable(string inputVariable)
        {
            // onMessage uses the attribute name "variable", unlike invoke, which uses
            // "inputVariable".
            SetAttribute("variable", inputVariable);
        }

        /// <summary>
        /// The empty body drops any output variable passed in, which matches NeedOutputVariable
        /// being false.
        /// </summary>
        protected override void SetOutputVariable(string outputVariable)
        {
        }

        protected override bool IsMyRole
        {
            get { return true; }
        }

        public override bool ImportTo(BPMNAttribute webServiceAttr)
        {
            // Returns true without reading or changing the attribute, so nothing from this element
            // is written back to the web-service attribute.
            return true;
        }

        public void UpdateBPMNElement(BPMNIntermediateEvent bpmnIntermediateEvent)
        {
            // Only the event type is set; no web-service details are copied back to the event
            // here.
            bpmnIntermediateEvent.SetEventTypeMessage();
        }

        public override void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject, out BPMNSequenceFlow outgoingSequenceFlow)
        {
            // each "onMessage" will be changed to an Intermediate Event "Message"
            startFlowObject = BPMNElementFactory.GetInstance().CreateIntermediateEvent();
            BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, startFlowObject, this);
            UpdateBPMNElement((BPMNIntermediateEvent)startFlowObject);

            outgoingSequenceFlow = null;
            BPMNFlowObject endFlowObject = null;

            BPELActivity activity = GetActivity();
            if (null != activity)
            {
                // The child's first flow object arrives in endFlowObject and its trailing flow in
                // outgoingSequenceFlow, which is passed on to the caller when the child produced
                // an object.
                activity.ConvertInto(containingPool, containingSubProcess, out endFlowObject, out outgoingSequenceFlow);
            }

            if (null != endFlowObject)
            {
                // Example: an onMessage wrapping an assign gives message event → the assign's
                // object, and the caller continues from the assign's flow.
                AddOutgoingSequenceFlow(startFlowObject).SetTarget(endFlowObject);
            }
            else
            {
                // With no child flow object, the event's fresh flow is returned untargeted for the
                // caller to connect.
                outgoingSequenceFlow = AddOutgoingSequenceFlow(startFlowObject);
            }
        }
    }
}
