using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Core.FlowAnalyser
{
	/// <summary>
	/// A flow object on the way of the flow: an activity or event, or a gateway that neither
	/// splits nor merges.
	/// </summary>
	public class FASimple : FAFlowObject, IFASingleInput, IFASingleOutput
	{
		private FAObject prev;
		private FAObject next;

		public FASimple(BPMNFlowObject bpmnFlowObject) : base(bpmnFlowObject)
		{
		}

		public FAObject Prev
		{
			get { return prev; }
			internal set { prev = value; }
		}

		public FAObject Next
		{
			get { return next; }
			internal set { next = value; }
		}

		internal override ICollection Successors
		{
			get { return next == null ? new FAObject[0] : new FAObject[] { next }; }
		}

		internal override ICollection Predecessors
		{
			get { return prev == null ? new FAObject[0] : new FAObject[] { prev }; }
		}

		internal override void ReplaceSuccessor(FAObject oldObject, FAObject newObject)
		{
			if (next == oldObject) next = newObject;
		}

		internal override void ReplacePredecessor(FAObject oldObject, FAObject newObject)
		{
			if (prev == oldObject) prev = newObject;
		}
	}
}
