using System.Collections;
using System.Collections.Generic;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Core.FlowAnalyser
{
	/// <summary>
	/// Where the flow of a process or sub-process begins. With several start elements it leads
	/// to a split without flow object whose branches begin at the start elements.
	/// </summary>
	public class FAStart : FAObject, IFASingleOutput
	{
		private FAObject next;
		private readonly List<BPMNFlowObject> bpmnStartElements;
		private FAEnd end;

		internal FAStart(List<BPMNFlowObject> bpmnStartElements)
		{
			this.bpmnStartElements = bpmnStartElements;
		}

		public FAObject Next
		{
			get { return next; }
			internal set { next = value; }
		}

		/// <summary>
		/// The flow objects where the flow begins: those without incoming sequence flows.
		/// </summary>
		public List<BPMNFlowObject> BpmnStartElements
		{
			get { return bpmnStartElements; }
		}

		/// <summary>
		/// The end of the same flow.
		/// </summary>
		internal FAEnd End
		{
			get { return end; }
			set { end = value; }
		}

		public bool HasMultipleStartElements
		{
			get { return bpmnStartElements.Count > 1; }
		}

		internal override ICollection Successors
		{
			get { return next == null ? new FAObject[0] : new FAObject[] { next }; }
		}

		internal override ICollection Predecessors
		{
			get { return new FAObject[0]; }
		}

		internal override void ReplaceSuccessor(FAObject oldObject, FAObject newObject)
		{
			if (next == oldObject) next = newObject;
		}

		internal override void ReplacePredecessor(FAObject oldObject, FAObject newObject)
		{
		}
	}
}
