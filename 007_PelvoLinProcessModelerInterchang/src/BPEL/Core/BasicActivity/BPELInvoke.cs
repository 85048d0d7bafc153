/*
 * Represents a BPEL invoke, an outbound call to a partner web service, and converts between it and
 * BPMN. Make first tries to reuse an invoke already held as an implementation element for the flow
 * object. When ImportImplementationPartnerLink accepts that invoke, the variables named by its
 * inputVariable and outputVariable attributes are imported into the process, and the node itself
 * is imported; otherwise Make builds a new invoke from the web-service attribute. A per-instance
 * flag chosen by the caller decides whether an output variable is written. ConvertInto maps the
 * invoke to a message end event when it ends the flow, and to a service task otherwise.
 */
using System;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core.BasicActivity
{
    /// <summary>
    /// invoke with element as &lt;invoke&gt; in BPEL
    /// </summary>
    public class BPELInvoke : BPELBasicActivity
    {
        protected override string[] ChildNameOrder
        {
            // Child elements follow the static list at the end of the class.
            get { return InvokeChildNameOrder; }
        }

        public BPELInvoke(BPELDocument document, bool isLoading)
            : base("invoke", document, isLoading)
        {
        }

        private BPELInvoke(BPMNFlowObject flowObject, BPMNAttribute webService, bool needOutputVariable, BPELDocument document)
            : base("invoke", flowObject, document)
        {
            // The flag is assigned before HandleBPMNWebService runs, so any read of
            // NeedOutputVariable or call to SetOutputVariable during that call sees the caller's
            // choice.
            this.needOutputVariable = needOutputVariable;
            HandleBPMNWebService(webService);
        }

        public static BPELInvoke Make(BPMNFlowObject flowObject, BPMNAttribute webService, bool needOutputVariable, BPELDocument document)
        {
            BPELInvoke invoke = (BPELInvoke)document.GetImplementationElement("invoke", flowObject);
            if (ImportImplementationPartnerLink(invoke, document))
            {
                // Both variables are looked up by the names stored on the reused invoke and
                // imported into the process variables.
                document.BpelProcess.MakeOrGetVariables().
                    ImportVariable((BPELVariable)document.GetImplementationElement("variable", invoke.GetAttribute("inputVariable")));
                document.BpelProcess.MakeOrGetVariables().
                    ImportVariable((BPELVariable)document.GetImplementationElement("variable", invoke.GetAttribute("outputVariable")));
                // The imported node is returned in place of the element that was looked up.
                return (BPELInvoke)document.ImportNode(invoke, false);
            }
            else
            {
                // needOutputVariable only takes effect on this path; a reused invoke keeps the
                // attributes it already had.
                return new BPELInvoke(flowObject, webService, needOutputVariable, document);
            }
        }

        protected override bool NeedInputVariable
        {
            get { return true; }
        }

        protected override bool NeedOutputVariable
        {
            get { return needOutputVariable; }
        }

        /// <summary>
        /// The loading constructor leaves this false, so SetOutputVariable never writes
        /// outputVariable for loaded invokes.
        /// </summary>
        private bool needOutputVariable;

        protected override void SetInputVariable(string inputVariable)
        {
            SetAttribute("inputVariable", inputVariable);
        }

        protected override void SetOutputVariable(string outputVariable)
        {
            // Example: Make(..., needOutputVariable: false, ...) gives an invoke with
            // inputVariable only.
            if (needOutputVariable)
            {
                SetAttribute("outputVariable", outputVariable);
            }
        }

        protected override bool IsMyRole
        {
            get { return false; }
        }

        public override bool ImportTo(BPMNAttribute webServiceAttr)
        {
            return UpdateBPMNWebServiceAttribute(webServiceAttr);
        }

        /// <summary>
        /// converted from a BPELActivity that will be either 
        /// a Flow Object
        /// </summary>
        public override void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject, out BPMNSequenceFlow outgoingSequenceFlow)
        {
            BPMNFlowObject bpmnFlowObject;
            if (IsEndActivity())
            {
                bpmnFlowObject = BPMNElementFactory.GetInstance().CreateEndEvent();
                ((BPMNEndEvent)bpmnFlowObject).SetEventTypeMessage();
            }
            else // this assumes that "invoke" does not start a flow
            {
                bpmnFlowObject = BPMNElementFactory.GetInstance().CreateTask();
                bpmnFlowObject.GetAttributeByName("TaskType").SetStringAttributeValue("Service");
            }
            BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, bpmnFlowObject, this);
            startFlowObject = bpmnFlowObject;
            // Both branches return an untargeted flow leaving the new object for the caller to
            // connect; an end event gets one too.
            outgoingSequenceFlow = AddOutgoingSequenceFlow(bpmnFlowObject);
        }

        static string[] InvokeChildNameOrder = { "target", "source", "correlations", "catch", "catchAll", "compensationHandler" };
    }
}
