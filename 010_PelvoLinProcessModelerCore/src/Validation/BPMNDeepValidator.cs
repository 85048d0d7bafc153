using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.Validation.Violations;

namespace PelvoLin.ProcessModeler.Core.Validation
{
	/// <summary>
	/// The BPMN rules on the flow of a whole process or sub-process.
	/// </summary>
	public class BPMNDeepValidator : EmptyValidator
	{
		public override void Validate(BPMNProcess process)
		{
			ValidateReachability(process);
		}

		public override void Validate(BPMNSubProcess subProcess)
		{
			ValidateReachability(subProcess);
		}

		/// <summary>
		/// Every flow object is reached by the flow from a start element (a flow object without
		/// incoming sequence flows); the events on the boundary of an activity are reached with
		/// it. What only a cycle leads to is never reached.
		/// </summary>
		private static void ValidateReachability(IBPMNGraphicalElementsCollection collection)
		{
			ArrayList reached = new ArrayList();
			Queue queue = new Queue(new FlowAnalyser.FlowAnalyser().GetStartElements(collection));
			while (queue.Count > 0)
			{
				BPMNFlowObject flowObject = (BPMNFlowObject)queue.Dequeue();
				if (reached.Contains(flowObject))
				{
					continue;
				}
				reached.Add(flowObject);
				foreach (BPMNSequenceFlow sequenceFlow in flowObject.GetOutgoingSequenceFlows())
				{
					if (sequenceFlow.GetTarget() is BPMNFlowObject)
					{
						queue.Enqueue(sequenceFlow.GetTarget());
					}
				}
				if (flowObject is BPMNActivity)
				{
					foreach (BPMNIntermediateEvent boundaryEvent in ((BPMNActivity)flowObject).GetBorderIntermediateEvents(false))
					{
						queue.Enqueue(boundaryEvent);
					}
				}
			}
			foreach (object element in collection.GetGraphicalElements())
			{
				if (element is BPMNFlowObject && !reached.Contains(element))
				{
					((BPMNFlowObject)element).AddViolation(TViolationCode.BPMN_FLOW_OBJECT_UNREACHABLE);
				}
			}
		}
	}
}
