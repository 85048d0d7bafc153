using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Core.Simulation.Replay
{
	/// <summary>
	/// A token entering (Enter) or leaving a flow object at a simulated time; OriginalElement is
	/// the drawing's element the simulated flow object stands for.
	/// </summary>
	public class ReplayStep
	{
		private DateTime time;
		private SimulationToken token;
		private BPMNFlowObject flowObject;
		private bool enter;
		private BPMNElement originalElement;

		public ReplayStep(DateTime time, SimulationToken token, BPMNFlowObject flowObject, bool enter)
			: this(time, token, flowObject, enter, null)
		{
		}

		public ReplayStep(DateTime time, SimulationToken token, BPMNFlowObject flowObject, bool enter, BPMNElement originalElement)
		{
			this.time = time;
			this.token = token;
			this.flowObject = flowObject;
			this.enter = enter;
			this.originalElement = originalElement;
		}

		public DateTime Time
		{
			get { return time; }
		}

		public SimulationToken Token
		{
			get { return token; }
		}

		public BPMNFlowObject FlowObject
		{
			get { return flowObject; }
		}

		public bool Enter
		{
			get { return enter; }
		}

		public BPMNElement OriginalElement
		{
			get { return originalElement; }
		}
	}
}
