using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Core.FlowAnalyser
{
	/// <summary>
	/// Where the flow splits behind a flow object: one branch for each outgoing sequence flow
	/// (NextFlow, in the order of the flow object's outgoing sequence flows) and one for each
	/// intermediate event on the boundary of an activity that has outgoing sequence flows
	/// (NextError). The split of several start elements has no flow object.
	/// </summary>
	public class FASplit : FAFlowObject, IFASingleInput
	{
		private FAObject prev;
		private readonly ArrayList nextFlow = new ArrayList();
		private readonly ArrayList nextError = new ArrayList();

		public FASplit(BPMNFlowObject bpmnFlowObject) : base(bpmnFlowObject)
		{
		}

		public FAObject Prev
		{
			get { return prev; }
			internal set { prev = value; }
		}

		/// <summary>
		/// The first object of each normal branch.
		/// </summary>
		public ArrayList NextFlow
		{
			get { return nextFlow; }
		}

		/// <summary>
		/// The first object of each error branch.
		/// </summary>
		public ArrayList NextError
		{
			get { return nextError; }
		}

		/// <summary>
		/// All branches: the normal ones, then the error ones.
		/// </summary>
		public ArrayList Next
		{
			get
			{
				ArrayList next = new ArrayList(nextFlow);
				next.AddRange(nextError);
				return next;
			}
		}

		internal override ICollection Successors
		{
			get { return Next; }
		}

		internal override ICollection Predecessors
		{
			get { return prev == null ? new FAObject[0] : new FAObject[] { prev }; }
		}

		internal override void ReplaceSuccessor(FAObject oldObject, FAObject newObject)
		{
			Replace(nextFlow, oldObject, newObject);
			Replace(nextError, oldObject, newObject);
		}

		internal override void ReplacePredecessor(FAObject oldObject, FAObject newObject)
		{
			if (prev == oldObject) prev = newObject;
		}
	}
}
