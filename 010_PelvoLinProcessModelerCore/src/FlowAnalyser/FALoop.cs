using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Core.FlowAnalyser
{
	/// <summary>
	/// A loop: the flow enters at a merge (Start), runs to a split (End) whose branch LoopIndex
	/// leads back to the merge, and leaves through the split's other branch (Next). The body may
	/// lie between merge and split (Start.Next), on the way back (End.NextFlow[LoopIndex]), or
	/// both. A loop without a split has no way out: End is null and Next the FAEnd.
	/// </summary>
	public class FALoop : FAStructure
	{
		private readonly FAMerge start;
		private readonly FASplit end;
		private readonly int loopIndex;
		private readonly BPMNSequenceFlow loopSequenceFlow;

		internal FALoop(FAMerge start, FASplit end, int loopIndex, BPMNSequenceFlow loopSequenceFlow)
		{
			this.start = start;
			this.end = end;
			this.loopIndex = loopIndex;
			this.loopSequenceFlow = loopSequenceFlow;
		}

		public FAObject Start
		{
			get { return start; }
		}

		public FAObject End
		{
			get { return end; }
		}

		/// <summary>
		/// The index in End.NextFlow (and in the split's outgoing sequence flows) of the branch
		/// that leads back; -1 without a split.
		/// </summary>
		public int LoopIndex
		{
			get { return loopIndex; }
		}

		/// <summary>
		/// The sequence flow by which the loop returns to its start.
		/// </summary>
		public BPMNSequenceFlow GetLoopSequenceFlow()
		{
			return loopSequenceFlow;
		}

		public override FAObject GetStartObject()
		{
			return start;
		}

		public override FAObject GetEndObject()
		{
			return end != null ? (FAObject)end : start;
		}

		/// <summary>
		/// The name of the gateway that decides the loop, or else of the merging gateway.
		/// </summary>
		public override string ExportName(bool unique)
		{
			if (end != null && end.GetBPMNFlowObject() is BPMNGateway)
			{
				return end.ExportName(unique);
			}
			if (start.GetBPMNFlowObject() is BPMNGateway)
			{
				return start.ExportName(unique);
			}
			return string.Empty;
		}

		internal override BPMNFlowObject LastFlowObject
		{
			get { return end != null ? end.GetBPMNFlowObject() : null; }
		}
	}
}
