/*
 * Builds and reads the BPEL faultHandlers element. On export, AddChatch adds a catch when a fault
 * name or fault variable is given and a catchAll otherwise, and inserts it in the
 * catch-then-catchAll order from ChildNameOrder. On import, ConvertInto walks the catch and
 * catchAll children and turns each one into an error-type intermediate event bound to the target
 * subprocess. It converts the handler's activity, links the event to that activity's first flow
 * object with a new sequence flow, and collects the activity's trailing sequence flows so the
 * caller can connect them.
 */
using System.Collections;
using System.Xml;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core
{
    /// <summary>
    /// Summary description for BPELFaultHandlers.
    /// </summary>
    public class BPELFaultHandlers : BPELElement
    {
        /// <summary>
        /// InsertChildOrdered uses this order, so catch elements always come before catchAll
        /// elements.
        /// </summary>
        private static string[] FaultHandlersChildNameOrder = new string[] { "catch", "catchAll" };
        protected override string[] ChildNameOrder { get { return BPELFaultHandlers.FaultHandlersChildNameOrder; } }

        public BPELFaultHandlers(BPELDocument document, bool isLoading)
            : base("faultHandlers", document, isLoading)
        {
        }

        /// <summary>
        /// Empty strings count as absent. For example, faultName "" with a null faultVariable gives
        /// a catchAll, while faultVariable "v" on its own still gives a catch that has no faultName
        /// attribute.
        /// </summary>
        public void AddChatch(BPMNIntermediateEvent bpmnIntermediateEvent, string faultName, string faultVariable, BPELActivity activity)
        {
            if ((faultName != null && faultName.Length > 0) || (faultVariable != null && faultVariable.Length > 0))
            {
                this.InsertChildOrdered(new BPELCatch(bpmnIntermediateEvent, faultName, faultVariable, activity, this.BpelDocument));
            }
            else
            {
                AddChatchAll(bpmnIntermediateEvent, activity);
            }
        }

        private void AddChatchAll(BPMNIntermediateEvent bpmnIntermediateEvent, BPELActivity activity)
        {
            this.InsertChildOrdered(new BPELCatchAll(bpmnIntermediateEvent, activity, this.BpelDocument));
        }

        /// <summary>
        /// Returns one entry for each catch whose activity produced both a start flow object and an
        /// outgoing sequence flow. Catches without an activity add nothing, and child nodes of
        /// other types are skipped.
        /// </summary>
        public ArrayList ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, BPMNSubProcess target)
        {
            ArrayList outgoingSequenceFlows = new ArrayList();

            foreach (XmlNode xmlNode in this.ChildNodes)
            {
                if (xmlNode is BPELCatch || xmlNode is BPELCatchAll)
                    ConvertCatchInto((BPELElement)xmlNode, containingPool, containingSubProcess, ref outgoingSequenceFlows, target);
            }

            return outgoingSequenceFlows;
        }

        /// <summary>
        /// outgoingSequenceFlows is passed by ref, but it is only added to and never reassigned.
        /// </summary>
        private static void ConvertCatchInto(BPELElement bpelCatch, BPMNPool containingPool, BPMNSubProcess containingSubProcess, ref ArrayList outgoingSequenceFlows, BPMNSubProcess target)
        {
            BPMNIntermediateEvent intermediateEvent = BPMNElementFactory.GetInstance().CreateIntermediateEvent();
            intermediateEvent.SetEventTypeError();
            BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, intermediateEvent, bpelCatch);
            intermediateEvent.SetTarget(target);

            // A catchAll has no faultName, so its event keeps whatever ErrorCode the new event
            // starts with.
            if (bpelCatch.HasAttribute("faultName"))
                intermediateEvent.GetEventDetail().GetAttributeByName("ErrorCode").SetStringAttributeValue(bpelCatch.GetAttribute("faultName"));

            BPELActivity bpelActivity = bpelCatch.GetActivity();

            if (bpelActivity != null)
            {
                BPMNFlowObject branchStartFlowObject;
                BPMNSequenceFlow branchOutgoingSequenceFlow;

                bpelActivity.ConvertInto(containingPool, containingSubProcess, out branchStartFlowObject, out branchOutgoingSequenceFlow);

                // If the activity produced no start flow object, the event is left unconnected and
                // this catch contributes nothing to the returned list.
                if (branchStartFlowObject != null)
                {
                    BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, BPMNElementFactory.GetInstance().CreateSequenceFlow(), intermediateEvent, branchStartFlowObject);

                    if (branchOutgoingSequenceFlow != null)
                        outgoingSequenceFlows.Add(branchOutgoingSequenceFlow);
                }
            }
        }

        public class BPELCatch : BPELElement
        {
            public BPELCatch(BPELDocument document, bool isLoading)
                : base("catch", document, isLoading)
            {
            }

            public BPELCatch(BPMNIntermediateEvent bpmnIntermediateEvent, string faultName, string faultVariable, BPELActivity activity, BPELDocument document)
                : base("catch", document, false)
            {
                this.SetId(bpmnIntermediateEvent);

                // The fault name is turned into a valid QName before it is written, while the
                // fault variable is written as given.
                if (faultName != null && faultName != "")
                    this.SetAttribute("faultName", XmlNameUtil.Instance.MakeValidQName(faultName));

                if (faultVariable != null && faultVariable != "")
                    this.SetAttribute("faultVariable", faultVariable);

                this.AppendChild(activity);
            }
        }

        public class BPELCatchAll : BPELElement
        {
            public BPELCatchAll(BPELDocument document, bool isLoading)
                : base("catchAll", document, isLoading)
            {
            }

            public BPELCatchAll(BPMNIntermediateEvent bpmnIntermediateEvent, BPELActivity activity, BPELDocument document)
                : base("catchAll", document, false)
            {
                this.SetId(bpmnIntermediateEvent);
                this.AppendChild(activity);
            }
        }
    }
}
