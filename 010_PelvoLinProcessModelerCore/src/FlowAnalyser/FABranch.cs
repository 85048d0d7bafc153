using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Core.FlowAnalyser
{
	/// <summary>
	/// A split, its branches and the merge where the branches meet again. Branches that end the
	/// flow need not reach the merge; when no branch reaches a merge the branch ends at the end
	/// of the flow.
	/// </summary>
	public class FABranch : FAStructure
	{
		private readonly FASplit split;
		private readonly FAObject end;

		internal FABranch(FASplit split, FAObject end)
		{
			this.split = split;
			this.end = end;
		}

		public FASplit GetSplit()
		{
			return split;
		}

		/// <summary>
		/// The split where the branches begin.
		/// </summary>
		public FAObject Start
		{
			get { return split; }
		}

		/// <summary>
		/// The merge of the branches (an FAMerge), or the FAEnd when every branch ends the flow.
		/// A branch that leads straight to the merge holds this object as its child.
		/// </summary>
		public FAObject End
		{
			get { return end; }
		}

		/// <summary>
		/// The first object of each normal branch, in the order of the split's outgoing sequence
		/// flows (a copy of the split's NextFlow).
		/// </summary>
		public ArrayList GetChildren()
		{
			return new ArrayList(split.NextFlow);
		}

		public BPMNFlowObject GetStartSplitBPMNFlowObject()
		{
			return split.GetBPMNFlowObject();
		}

		public BPMNFlowObject GetEndMergeBPMNFlowObject()
		{
			return end is FAMerge ? ((FAMerge)end).GetBPMNFlowObject() : null;
		}

		public override FAObject GetStartObject()
		{
			return split;
		}

		public override FAObject GetEndObject()
		{
			return end;
		}

		/// <summary>
		/// The name of the splitting gateway; empty when an activity or the start splits.
		/// </summary>
		public override string ExportName(bool unique)
		{
			return split.GetBPMNFlowObject() is BPMNGateway ? split.ExportName(unique) : string.Empty;
		}

		internal override BPMNFlowObject LastFlowObject
		{
			get { return GetEndMergeBPMNFlowObject(); }
		}
	}
}
