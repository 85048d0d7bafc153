/*
 * Models a BPEL scope that holds one child activity plus optional variables, fault, compensation
 * and event handler elements, and translates it to and from BPMN. A scope is built from a BPMN
 * sub-process, a plain identifier, or by wrapping an existing activity; in each case
 * Update(BPELActivity) swaps in the single child. When a BPMN sub-process is the source, the scope
 * registers itself with the process and builds its child from the analysed sub-process, or uses an
 * empty activity if none is found. ConvertInto goes the other way: it creates a BPMN sub-process,
 * attaches the handlers to it, converts the child inside it, and merges the resulting outgoing
 * flows.
 */
using System;
using System.Collections.Generic;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using System.Collections;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core.GeneralActivity
{
    public class BPELScope : BPELActivity
    {
        /// <summary>
        /// Order for the scope's own child elements; ChildNameOrder appends ActivityNames after
        /// these, so the wrapped activity is ordered after all handlers.
        /// </summary>
        private static String[] ScopeChildNameOrder = new String[] { "target", "source", "variables", "correlationSets", "faultHandlers", "compensationHandler", "eventHandlers" };

        public BPELScope(BPELDocument document, Boolean isLoading)
            : base("scope", document, isLoading)
        {
        }

        /// <summary>
        /// Builds a new combined array on every access: the seven scope child names followed by
        /// every name in ActivityNames.
        /// </summary>
        protected override String[] ChildNameOrder
        {
            get
            {
                ArrayList childNameOrderList = new ArrayList();
                childNameOrderList.AddRange(ScopeChildNameOrder);
                childNameOrderList.AddRange(ActivityNames);
                return (String[])childNameOrderList.ToArray(typeof(String));
            }
        }

        public BPELScope(BPMNSubProcess bpmnSubProcess, BPELDocument document)
            : base("scope", bpmnSubProcess, document)
        {
            // Registering links the BPMN sub-process to this scope in the process so it can be
            // found later; Update(BPMNSubProcess) repeats this registration.
            document.BpelProcess.RegisterScope(bpmnSubProcess, this);
        }

        public BPELScope(String pmId, BPELDocument document)
            : base("scope", pmId, document)
        {
        }

        /// <summary>
        /// Wraps an existing activity in a scope whose PmId is derived from the BPMN activity
        /// through GetDerivedGuid. A compensation handler is only requested when
        /// compensationActivity is non-null.
        /// </summary>
        public BPELScope(BPMNActivity bpmnActivity, BPELActivity activity, BPELActivity compensationActivity, BPELDocument document)
            : base("scope", bpmnActivity, document)
        {
            this.PmId = document.GetDerivedGuid((BPMNObject)bpmnActivity);
            if (compensationActivity != null)
            {
                this.MakeOrGetCompensationHandler().SetCompensationActivity(compensationActivity);
            }
            this.Update(activity);
        }

        public void Update(BPMNSubProcess bpmnSubProcess)
        {
            // Resolves which analysed sub-process supplies the child. If the BPMN sub-process
            // references another sub-process, it is looked up by the referenced id. If it
            // references a BPMNProcess, nothing is resolved. Without a reference, it is looked up
            // by its own id.
            this.SetNameAndId(bpmnSubProcess);

            // get referenced subprocess or process
            FAProcess subProcess = null;
            this.BpelDocument.BpelProcess.RegisterScope(bpmnSubProcess, this);
            if (bpmnSubProcess.HasSubProcessRef())
            {
                if (bpmnSubProcess.GetSubProcessRef() is BPMNSubProcess)
                {
                    subProcess = this.BpelDocument.GetSubProcess((bpmnSubProcess.GetSubProcessRef()).GetId());
                }
                else if (bpmnSubProcess.GetSubProcessRef() is BPMNProcess)
                {
                }
            }
            else
            {
                subProcess = this.BpelDocument.GetSubProcess(bpmnSubProcess.GetId());
            }
            
            if (subProcess != null)
            {
                // The factory builds the BPEL activity from the analysed sub-process's child, with
                // this scope as its parent.
                this.Update(ActivityFactory.Instance.Make(this, subProcess.GetChild(), this.BpelDocument));
            }
            else
            {
                // If no sub-process was resolved, for example when the reference is a BPMNProcess,
                // the scope gets an empty activity whose id is derived from the BPMN sub-process.
                this.Update(new BPELEmpty(BpelDocument.GetDerivedGuid(bpmnSubProcess), BpelDocument));
            }
        }

        public void Update(BPELActivity activity)
        {
            // Scope andles only one child. Therefor remvoe all children.
            BPELActivity childActivity = GetActivity();
            if (childActivity != null)
            {
                RemoveChild(childActivity);
            }
            AppendChild(activity);
        }

        /// <summary>
        /// Each MakeOrGet accessor casts the element for the given child name to its handler type.
        /// ChildNameOrder supplies the ordering used for these children.
        /// </summary>
        public BPELVariables MakeOrGetVariables()
        {
            return (BPELVariables)MakeOrGet("variables");
        }

        public BPELFaultHandlers MakeOrGetFaultHandlers()
        {
            return (BPELFaultHandlers)MakeOrGet("faultHandlers");
        }

        public BPELCompensationHandler MakeOrGetCompensationHandler()
        {
            return (BPELCompensationHandler)MakeOrGet("compensationHandler");
        }

        public BPELEventHandlers MakeOrGetEventHandlers()
        {
            return (BPELEventHandlers)MakeOrGet("eventHandlers");
        }

        public override void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject, out BPMNSequenceFlow outgoingSequenceFlow)
        {
            // Collects every sequence flow that leaves the converted scope: the sub-process's own
            // outgoing flow, plus any flows returned by the fault and event handlers. The
            // compensation handler contributes none.
            ArrayList outgoingSequenceFlows = new ArrayList();
            BPMNSubProcess converterdSubProceess = BPMNElementFactory.GetInstance().CreateSubProcess();
            BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, converterdSubProceess, this);
            BPMNSequenceFlow sequenceFlow = AddOutgoingSequenceFlow(converterdSubProceess);
            if (sequenceFlow != null)
            {
                outgoingSequenceFlows.Add(sequenceFlow);
            }

            // The new sub-process is the entry point callers link their incoming flow to.
            startFlowObject = converterdSubProceess;
            if (this.HasChildElement("faultHandlers"))
            {
                outgoingSequenceFlows.AddRange(this.MakeOrGetFaultHandlers().ConvertInto(containingPool, containingSubProcess, converterdSubProceess));
            }
            if (this.HasChildElement("compensationHandler"))
            {
                this.MakeOrGetCompensationHandler().ConvertInto(containingPool, containingSubProcess, converterdSubProceess);
            }
            if (this.HasChildElement("eventHandlers"))
            {
                outgoingSequenceFlows.AddRange(this.MakeOrGetEventHandlers().ConvertInto(containingPool, containingSubProcess, converterdSubProceess));
            }

            BPELActivity childAvtivity = this.GetActivity();
            BPMNFlowObject mergingGateway;
            BPMNSequenceFlow childOutgoingSequenceFlow;
            if (childAvtivity != null)
            {
                // The child is converted with the new sub-process as its container, so its flow
                // objects are placed inside it and not in containingSubProcess.
                childAvtivity.ConvertInto(containingPool, converterdSubProceess, out mergingGateway, out childOutgoingSequenceFlow);
            }

            // set the returned sequence flow depending on the number of sequence flow remaining in this function
            if (outgoingSequenceFlows.Count == 0)
            {
                // No outgoing flows: the caller gets null and has nothing to connect.
                outgoingSequenceFlow = null;
            }
            else if (outgoingSequenceFlows.Count == 1)
            {
                // Exactly one flow is returned as it is.
                outgoingSequenceFlow = (BPMNSequenceFlow)outgoingSequenceFlows[0];
            }
            else
            {
                // With several flows, for example the sub-process's own flow plus two
                // fault-handler flows, all three are retargeted to a new exclusive gateway. The
                // gateway's single outgoing flow is what the caller receives.
                BPMNGateway mergingGateway_ = BPMNElementFactory.GetInstance().CreateGateway();
                BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, mergingGateway_);
                mergingGateway_.GetAttributeByName("GatewayType").SetStringAttributeValue("Exclusive");
                foreach (BPMNSequenceFlow bpmnSequenceFlow in outgoingSequenceFlows)
                {
                    bpmnSequenceFlow.SetTarget(mergingGateway_);
                }
                outgoingSequenceFlow = AddOutgoingSequenceFlow(mergingGateway_);
            }
        }
    }
}
