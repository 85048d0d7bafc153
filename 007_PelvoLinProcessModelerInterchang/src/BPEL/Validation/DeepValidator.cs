using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.Validation.Violations;
using PelvoLin.ProcessModeler.Core.Validation;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Interchange.WSDL;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Validation
{
    /// <summary>
    /// This class encapsulates the validation rules for a BPEL export according to the BPEL4WS specification
    /// and the corresponding WS-BPEL specification.
    /// </summary>
    public class DeepValidator : BPELValidator
    {
        #region Constructors
        public DeepValidator(WSDLSuite wsdlSuite) : base(wsdlSuite)
        {
        }
        #endregion Constructors

        /// <summary>
        /// Validates a diagram on specified structural and semantic rules
        /// </summary>
        /// <param name="diagram">The diagram to validate</param>
        public override void Validate(BPMNDiagram diagram)
        {
            // Only processes that contain at least one graphical element take part in the
            // name-uniqueness check, so empty processes never get a duplicate-name violation.
            ArrayList processes = new ArrayList();
            foreach (BPMNElement element in diagram.ElementModel.Elements)
            {
                if (element is BPMNProcess && ((BPMNProcess)element).GraphicalElementsCount > 0)
                    processes.Add(element);
            }

            Hashtable duplicates = ValidationUtil.GetDuplicateNamesOfElements(processes, 
                false);

            // Each value is a list of processes sharing one name; every member of a group with two
            // or more entries is flagged, not just the later ones.
            foreach (ArrayList duplicate in duplicates.Values)
            {
                if (duplicate.Count > 1)
                {
                    foreach (BPMNElement process in duplicate)
                        process.AddViolation(TViolationCode.PROCESS_SEMANTIC_UNIQUE_NAMES_VIOLATION);
                }
            }
        }

        /// <summary>
        /// Validates a end event on specified structural and semantic rules
        /// </summary>
        /// <remarks>
        /// <p>1. Event of type Compensation can not have an incoming compensation sequence flow.</p>
        /// </remarks>
        /// <param name="endEvent">The event to validate</param>
        public override void Validate(BPMNEndEvent endEvent)
        {
            // The check only applies when the compensation end event has exactly one incoming
            // flow; with zero or several incoming flows nothing is reported here.
            if (endEvent.IsEventTypeCompensation && endEvent.CountIncomingSequenceFlows() == 1)
            {
                foreach (BPMNSequenceFlow flow in endEvent.GetIncomingSequenceFlows())
                {
                    BPMNElement start = flow.GetSource();
                    // A source that is an intermediate event with a target is skipped; any other
                    // source is flagged only if it has incoming sequence flows itself.
                    if (!(start is BPMNIntermediateEvent && ((BPMNIntermediateEvent)start).HasTarget()))
                    {
                        if(start.CountIncomingSequenceFlows() != 0)
                        {
                            endEvent.AddViolation(TViolationCode.PROCESS_END_EVENT_INCOMING_COMPENSATION_SEQUENCE_FLOW_VIOLATION);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validates a intermediate event on specified structural and semantic rules
        /// </summary>
        /// <param name="intermediateEvent">The event to validate</param>
        public override void Validate(BPMNIntermediateEvent intermediateEvent)
        {
        }

        /// <summary>
        /// Checks whether an element is a valid start element in a BPEL document or not
        /// </summary>
        /// <param name="element">The element to check</param>
        /// <returns>True, if the element is valid start element, otherwise False</returns>
        private bool IsValidStartElement(BPMNElement element)
        {
            // Order of the type tests matters: each element type is tested once and falls through
            // to false when its own condition fails.
            if (element is BPMNStartEvent)
            {
                if (((BPMNStartEvent)element).IsEventTypeMessage)
                {
                    return true;
                }
            }
            else if (element is BPMNTask)
            {
                // The task type is compared by exact string; a task of type "Receive" counts only
                // if its "Instantiate" attribute is true.
                if (((BPMNTask)element).GetTaskType().Equals("Receive") &&
                    element.GetAttributeByName("Instantiate").GetBoolAttributeValue())
                {
                    return true;
                }
            }
            else if (element is BPMNGateway)
            {
                // An event-based XOR gateway also needs "Instantiate" set to true to start the
                // process.
                if (((BPMNGateway)element).IsXOREventGateway() &&
                    element.GetAttributeByName("Instantiate").GetBoolAttributeValue())
                {
                    return true;
                }
            }
            else if (element is BPMNIntermediateEvent && element.CountIncomingSequenceFlows() == 0)
            {
                if (((BPMNIntermediateEvent)element).IsEventTypeMessage
                    || ((BPMNIntermediateEvent)element).IsEventTypeTimer)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Validates a process on specified structural and sematical rules
        /// </summary>
        /// <param name="process">The process to validate</param>
        public override void Validate(BPMNProcess process)
        {
            // Processes with no graphical elements are skipped entirely, matching the filter used
            // in the diagram-level check.
            if (process.GraphicalElementsCount > 0)
            {
                FlowAnalyser analyser = new FlowAnalyser();
                ArrayList labels = analyser.StructureAnalysisForValidation(process);
                foreach (BPMNElement element in labels)
                {
                    element.AddViolation(TViolationCode.PROCESS_SEMANTIC_STRUCTURE_OF_NODES_VIOLATION);
                }

                // A start event of type None is not itself checked; instead each element it leads
                // to must be a valid start element. Any other start element is checked directly.
                foreach (BPMNElement start in analyser.GetStartElements(process))
                {
                    if (start is BPMNStartEvent && ((BPMNStartEvent)start).IsEventTypeNone)
                    {
                        foreach (BPMNSequenceFlow flow in start.GetOutgoingSequenceFlows())
                        {
                            BPMNElement target = flow.GetTarget();
                            // Flows without a target are ignored rather than flagged.
                            if (target != null && !IsValidStartElement(target))
                            {
                                target.AddViolation(TViolationCode.PROCESS_SEMANTIC_START_NODES_VIOLATION);
                            }
                        }
                    }
                    else if (!IsValidStartElement(start))
                    {
                        start.AddViolation(TViolationCode.PROCESS_SEMANTIC_START_NODES_VIOLATION);
                    }
                }

                // Join/fork block checks reuse the registry built by
                // StructureAnalysisForValidation above, so this call must stay after that
                // analysis.
                ValidationUtil.ValidateSynchronizedJoinGateways(process, analyser.Registry,
                    TViolationCode.PROCESS_BLOCK_STRUCTURE_VIOLATION_JOIN,
                    TViolationCode.PROCESS_BLOCK_STRUCTURE_VIOLATION_FORK, true);
            }
        }

        /// <summary>
        /// Validates a sub process on specified structural and sematical rules
        /// </summary>
        /// <param name="subProcess">The sub process to validate</param>
        public override void Validate(BPMNSubProcess subProcess)
        {
        }

        /// <summary>
        /// Validates a gateway on specified structural and semantic rules
        /// </summary>
        /// <param name="gateway">The gateway to validate</param>
        public override void Validate(BPMNGateway gateway)
        {
            if (gateway.IsXOREventGateway())
            {
                bool hasMultipleOutgoingActivities = false;
                // One task reachable from a gate that also has another incoming flow is enough to
                // flag the gateway once, no matter how many gates lead to such tasks.
                foreach (BPMNGate gate in gateway.GetGates())
                {
                    if (gate.HasOutgoingSequenceFlow() && gate.GetOutgoingSequenceFlow().HasTarget())
                    {
                        BPMNElement target = gate.GetOutgoingSequenceFlow().GetTarget();
                        if (target is BPMNTask && target.CountIncomingSequenceFlows() > 1)
                        {
                            hasMultipleOutgoingActivities = true;
                        }
                    }
                }

                if (hasMultipleOutgoingActivities)
                {
                    gateway.AddViolation(TViolationCode.PROCESS_SEMANTIC_EVENT_BASED_GATEWAY_VIOLATION);
                }
            }
        }

        /// <summary>
        /// Validates a <see cref="BPMNMessageFlow"/> On BPMN4WS Export Rules.
        /// </summary>
        /// <param name="messageFlow"></param>
        public override void Validate(BPMNMessageFlow messageFlow)
        {
            // nothing todo!
        }
    }
}
