/*
 * Maps between a BPMN timer intermediate event and a BPEL wait. The constructor copies the event's
 * TimeCycle into "for" and its TimeDate into "until". ConvertInto does the reverse: it creates a
 * new timer event, fills its TimeCycle and TimeDate from those attributes, and returns the event
 * as the entry flow object and as the source of the new outgoing sequence flow.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

using PelvoLin.ProcessModeler.Interchange.BPEL.Core.BasicActivity;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core.GeneralActivity
{
	/// <summary>
	/// Description of Wait.
	/// </summary>
	public class BPELWait : BPELActivity
	{
		/// <summary>
		/// Shared by all instances; children are kept in target-then-source order.
		/// </summary>
		private static string[] WaitChildNameOrder = new string[] { "target", "source" };

		protected override string[] ChildNameOrder
		{
			get
			{
				return WaitChildNameOrder;
			}
		}

		public BPELWait(BPELDocument document, bool isLoading) :
			base("wait", document, isLoading)
		{
		}

		/// <summary>
		/// A null or empty detail value leaves its attribute absent; when both are set, the wait
		/// carries both "for" and "until".
		/// </summary>
		public BPELWait(BPMNIntermediateEvent bpmnIntermediateEvent,
			BPELDocument document) :
			base("wait", bpmnIntermediateEvent, document)
		{
			string cycle = bpmnIntermediateEvent.GetEventDetail().GetAttributeByName(
				"TimeCycle").GetStringAttributeValue();
			string timeDate = bpmnIntermediateEvent.GetEventDetail().GetAttributeByName(
				"TimeDate").GetStringAttributeValue();
			if ((cycle != null) && (cycle.Length > 0))
				base.SetAttribute("for", cycle);
			if ((timeDate != null) && (timeDate.Length > 0))
				base.SetAttribute("until", timeDate);
		}

		#region Public methods

		public override void ConvertInto(BPMNPool containingPool,
			BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject,
			out BPMNSequenceFlow outgoingSequenceFlow)
		{
			BPMNIntermediateEvent newIntermediateEvent =
				BPMNElementFactory.GetInstance().
					CreateIntermediateEvent();
			BPELUtil.Instance.UpdateConvertedBpmnElement(
				containingPool, containingSubProcess, newIntermediateEvent, this);

			newIntermediateEvent.SetEventTypeTimer();
			if (this.HasAttribute("for"))
				newIntermediateEvent.GetEventDetail().GetAttributeByName("TimeCycle").
					SetStringAttributeValue(this.GetAttribute("for"));
			if (this.HasAttribute("until"))
				newIntermediateEvent.GetEventDetail().GetAttributeByName("TimeDate").
					SetStringAttributeValue(this.GetAttribute("until"));

			// The same event is the branch entry and the source of the outgoing flow, because the
			// wait converts into a single node.
			startFlowObject = newIntermediateEvent;
			outgoingSequenceFlow = AddOutgoingSequenceFlow(newIntermediateEvent);
		}

		#endregion
	}
}
