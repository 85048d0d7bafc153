using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Core.FlowAnalyser
{
	/// <summary>
	/// Where several ways of the flow meet in front of a flow object (one for each incoming
	/// sequence flow).
	/// </summary>
	public class FAMerge : FAFlowObject, IFASingleOutput
	{
		private readonly ArrayList prev = new ArrayList();
		private FAObject next;

		public FAMerge(BPMNFlowObject bpmnFlowObject) : base(bpmnFlowObject)
		{
		}

		/// <summary>
		/// The last object of each way that meets here.
		/// </summary>
		public ArrayList Prev
		{
			get { return prev; }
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
			get { return prev; }
		}

		internal override void ReplaceSuccessor(FAObject oldObject, FAObject newObject)
		{
			if (next == oldObject) next = newObject;
		}

		internal override void ReplacePredecessor(FAObject oldObject, FAObject newObject)
		{
			Replace(prev, oldObject, newObject);
		}
	}
}
