/*
 * Adds validation checks that need more than one element at a time. The subprocess and process
 * checks count the start events among a container's graphical elements. The gateway check sorts
 * the targets of an event-based XOR gateway's outgoing flows by event type. The process check also
 * runs a flow structure analysis and passes its registry to the synchronized join and merge
 * gateway checks. Every check except that analysis and the join and merge checks runs only when
 * the inherited CarnotSupport flag is set.
 */
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.Validation;
using PelvoLin.ProcessModeler.Core.Validation.Violations;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

using PelvoLin.ProcessModeler.Interchange.XPDL.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Validation
{
    public class DeepValidator : XPDLValidator
    {
        public DeepValidator() { }


        /*
        * BPMNSubProcess
        */
        public override void Validate(BPMNSubProcess subProcess)
        {
            if(base.CarnotSupport && StartEventCount(subProcess) > 1)
            {
                subProcess.AddViolation(TViolationCode.EX_SP_101);
            }
        }

        /*
        * BPMNGateway
        */
        public override void Validate(BPMNGateway gateway)
        {
            if(base.CarnotSupport && gateway.IsXOREventGateway())
            {
                // Targets that are not intermediate events, and intermediate events of any other
                // type, are counted in neither tally.
                int messageEventCount = 0;
                int otherEventCount = 0;

                foreach(BPMNSequenceFlow outgoing in gateway.GetOutgoingSequenceFlows())
                {
                    BPMNElement target = outgoing.GetTarget();

                    if(target is BPMNIntermediateEvent)
                    {
                        if(((BPMNIntermediateEvent)target).IsEventTypeMessage)
                        {
                            messageEventCount++;
                        }
                        else if(((BPMNIntermediateEvent)target).IsEventTypeConditional || ((BPMNIntermediateEvent)target).IsEventTypeLink)
                        {
                            otherEventCount++;
                        }
                    }
                }

                // Example: outgoing flows to two message events and one link event give counts of
                // 2 and 1, so both EX_EG_201 and EX_EG_202 are added.
                if(messageEventCount > 1)
                {
                    gateway.AddViolation(TViolationCode.EX_EG_201);
                }
                if(otherEventCount > 0)
                {
                    gateway.AddViolation(TViolationCode.EX_EG_202);
                }
            }
        }

        /*
        * BPMNProcess
        */
        public override void Validate(BPMNProcess process)
        {
            if(base.CarnotSupport && StartEventCount(process) > 1)
            {
                process.AddViolation(TViolationCode.EX_PR_101);
            }
            // A new analyser is created for each process. The join and merge checks below read its
            // Registry, so the structure analysis must run before them.
            FlowAnalyser flowAnalyser = new FlowAnalyser();
            flowAnalyser.StructureAnalysisForValidation(process);

            ValidationUtil.ValidateSynchronizedJoinGateways(process, flowAnalyser.Registry, TViolationCode.W_GW_201, TViolationCode.W_GW_203, false);
            ValidationUtil.ValidateSynchronizedMergeGateways(process, flowAnalyser.Registry, TViolationCode.W_GW_202, TViolationCode.W_GW_204);
        }

        /// <summary>
        /// Counts only the start events among the container's graphical elements and returns 0 for
        /// an empty collection.
        /// </summary>
        private int StartEventCount(IBPMNGraphicalElementsCollection graphicalElements)
        {
            int startEventCount = 0;
            foreach(BPMNElement element in graphicalElements.GetGraphicalElements())
            {
                if(element is BPMNStartEvent)
                {
                    startEventCount++;
                }
            }

            return startEventCount;
        }
    }
}
