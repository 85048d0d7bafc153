using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Validation.Violations;

namespace PelvoLin.ProcessModeler.Core.Validation
{
	/// <summary>
	/// The BPMN rules on how an element is connected with others.
	/// </summary>
	public class BPMNInterValidator : EmptyValidator
	{
		public override void Validate(BPMNStartEvent startEvent)
		{
			if (startEvent.CountIncomingSequenceFlows() > 0)
			{
				startEvent.AddViolation(TViolationCode.BPMN_START_EVENT_INCOMING_FLOW);
			}
		}

		public override void Validate(BPMNEndEvent endEvent)
		{
			if (endEvent.CountOutgoingSequenceFlows() > 0)
			{
				endEvent.AddViolation(TViolationCode.BPMN_END_EVENT_OUTGOING_FLOW);
			}
		}

		/// <summary>
		/// Where a process (or sub-process) has a start event, every flow object is reached by a
		/// sequence flow; where it has an end event, every flow object leads on. Intermediate
		/// events need no incoming flow (they wait for their trigger), link events no outgoing
		/// flow, and events on the boundary of an activity are left out.
		/// </summary>
		public override void Validate(BPMNFlowObject flowObject)
		{
			if (flowObject is BPMNIntermediateEvent && ((BPMNIntermediateEvent)flowObject).HasTarget())
			{
				return;
			}
			IBPMNGraphicalElementsCollection container = GetContainer(flowObject);
			if (container == null)
			{
				return;
			}
			if (!(flowObject is BPMNStartEvent) && !(flowObject is BPMNIntermediateEvent)
				&& flowObject.CountIncomingSequenceFlows() == 0 && Contains(container, typeof(BPMNStartEvent)))
			{
				flowObject.AddViolation(TViolationCode.BPMN_FLOW_OBJECT_NO_INCOMING_FLOW);
			}
			if (!(flowObject is BPMNEndEvent) && !(flowObject is BPMNEvent && ((BPMNEvent)flowObject).IsEventTypeLink)
				&& flowObject.CountOutgoingSequenceFlows() == 0 && Contains(container, typeof(BPMNEndEvent)))
			{
				flowObject.AddViolation(TViolationCode.BPMN_FLOW_OBJECT_NO_OUTGOING_FLOW);
			}
		}

		/// <summary>
		/// A gateway splits (several outgoing sequence flows) or merges (several incoming ones).
		/// </summary>
		public override void Validate(BPMNGateway gateway)
		{
			if (gateway.CountIncomingSequenceFlows() <= 1 && gateway.CountOutgoingSequenceFlows() <= 1)
			{
				gateway.AddViolation(TViolationCode.BPMN_GATEWAY_NO_SPLIT_OR_MERGE);
			}
		}

		public override void Validate(BPMNSequenceFlow sequenceFlow)
		{
			BPMNPool sourcePool = GetPool(sequenceFlow.GetSource());
			BPMNPool targetPool = GetPool(sequenceFlow.GetTarget());
			if (sourcePool != null && targetPool != null && sourcePool != targetPool)
			{
				sequenceFlow.AddViolation(TViolationCode.BPMN_SEQUENCE_FLOW_CROSSES_POOL);
			}
		}

		public override void Validate(BPMNMessageFlow messageFlow)
		{
			BPMNPool sourcePool = GetPool(messageFlow.GetSource());
			if (sourcePool != null && sourcePool == GetPool(messageFlow.GetTarget()))
			{
				messageFlow.AddViolation(TViolationCode.BPMN_MESSAGE_FLOW_IN_SAME_POOL);
			}
		}

		private static BPMNPool GetPool(BPMNElement element)
		{
			if (element is BPMNPool)
			{
				return (BPMNPool)element;
			}
			return element is BPMNFlowObject ? ((BPMNFlowObject)element).GetPool() : null;
		}

		/// <summary>
		/// The sub-process the flow object lies in, or else the process of its pool.
		/// </summary>
		internal static IBPMNGraphicalElementsCollection GetContainer(BPMNFlowObject flowObject)
		{
			if (flowObject.GetContainingSubProcess() != null)
			{
				return flowObject.GetContainingSubProcess();
			}
			return flowObject.GetPool() == null ? null : flowObject.GetPool().GetProcess();
		}

		private static bool Contains(IBPMNGraphicalElementsCollection container, System.Type type)
		{
			foreach (object element in container.GetGraphicalElements())
			{
				if (type.IsInstanceOfType(element))
				{
					return true;
				}
			}
			return false;
		}
	}
}
