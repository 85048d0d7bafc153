using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Core.Simulation
{
	/// <summary>
	/// A token of a process instance on its way through the process: the flow object it is on
	/// (of the simulated copy of the process) and the flow-analysis object that stands for it.
	/// A token made at a split (one per further branch) is a splitted token.
	/// </summary>
	public class SimulationToken
	{
		/// <summary>
		/// How a token (or one stay of a token at a flow object) ended.
		/// </summary>
		public enum State
		{
			Active = 0,
			Finished = 1,
			Terminated = 2,
			Aborted = 3,
			Exception = 4
		}

		private SimulationPI pi;
		private string label;
		private bool isSplittedToken;
		private BPMNFlowObject flowObject;
		private FAObject currentObject;
		private State tokenState = State.Active;
		// The sub-process stay this token runs inside (null on the process level).
		private SubProcessRun subProcessRun;

		internal SimulationToken(SimulationPI pi, string label, bool isSplittedToken, SubProcessRun subProcessRun)
		{
			this.pi = pi;
			this.label = label;
			this.isSplittedToken = isSplittedToken;
			this.subProcessRun = subProcessRun;
		}

		public SimulationPI PI
		{
			get { return pi; }
		}

		/// <summary>
		/// The text the token shows: the instance number, with a suffix per split.
		/// </summary>
		public string Label
		{
			get { return label; }
		}

		public bool IsSplittedToken
		{
			get { return isSplittedToken; }
		}

		/// <summary>
		/// The flow object the token is on, in the simulated copy of the process.
		/// </summary>
		public BPMNFlowObject FlowObject
		{
			get { return flowObject; }
		}

		/// <summary>
		/// The flow-analysis object of the flow object the token is on; null when the flow
		/// analysis has none for it.
		/// </summary>
		public FAObject CurrentObject
		{
			get { return currentObject; }
		}

		public State TokenState
		{
			get { return tokenState; }
			internal set { tokenState = value; }
		}

		internal SubProcessRun SubProcessRun
		{
			get { return subProcessRun; }
		}

		internal void MoveTo(BPMNFlowObject flowObject, FAObject currentObject)
		{
			this.flowObject = flowObject;
			this.currentObject = currentObject;
		}

		public override string ToString()
		{
			return label;
		}
	}
}
