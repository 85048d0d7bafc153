using System;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.Simulation.Scenario;

namespace PelvoLin.ProcessModeler.Core.Simulation
{
	/// <summary>
	/// A footprint: one stay of a token at a flow object, with its times (waiting for the
	/// performer, working, waiting after the work) and costs (the flow object's KPI cost and the
	/// performer's cost per use and per hour).
	/// </summary>
	public class SimulationTokenData
	{
		private SimulationToken token;
		private BPMNFlowObject flowObject;
		private FAFlowObject faObject;
		private Performer performer;
		private DateTime startTime;
		private DateTime endTime = DateTime.MaxValue;
		private TimeSpan kpiActiveTime = TimeSpan.Zero;
		private TimeSpan kpiWaitTime = TimeSpan.Zero;
		private TimeSpan resourceWaitTime = TimeSpan.Zero;
		private double kpiCost = 0;
		private double useBasedCost = 0;
		private double timeBasedCost = 0;
		private SimulationToken.State tokenState = SimulationToken.State.Active;

		internal SimulationTokenData(SimulationToken token, BPMNFlowObject flowObject, FAFlowObject faObject, DateTime startTime)
		{
			this.token = token;
			this.flowObject = flowObject;
			this.faObject = faObject;
			this.startTime = startTime;
		}

		public SimulationToken Token
		{
			get { return token; }
		}

		public BPMNFlowObject FlowObject
		{
			get { return flowObject; }
		}

		/// <summary>
		/// The flow-analysis object of the flow object.
		/// </summary>
		public FAFlowObject FAObject
		{
			get { return faObject; }
		}

		/// <summary>
		/// The performer that did the work; null when none was used.
		/// </summary>
		public Performer Performer
		{
			get { return performer; }
			internal set { performer = value; }
		}

		public DateTime StartTime
		{
			get { return startTime; }
		}

		/// <summary>
		/// When the token left; DateTime.MaxValue while it has not.
		/// </summary>
		public DateTime EndTime
		{
			get { return endTime; }
			internal set { endTime = value; }
		}

		public TimeSpan KPIActiveTime
		{
			get { return kpiActiveTime; }
			internal set { kpiActiveTime = value; }
		}

		public TimeSpan KPIWaitTime
		{
			get { return kpiWaitTime; }
			internal set { kpiWaitTime = value; }
		}

		/// <summary>
		/// Time spent waiting for the performer (also outside its shifts while working).
		/// </summary>
		public TimeSpan ResourceWaitTime
		{
			get { return resourceWaitTime; }
			internal set { resourceWaitTime = value; }
		}

		/// <summary>
		/// Active, wait and resource wait time together.
		/// </summary>
		public TimeSpan TotalTime
		{
			get { return kpiActiveTime + kpiWaitTime + resourceWaitTime; }
		}

		public double KPICost
		{
			get { return kpiCost; }
			internal set { kpiCost = value; }
		}

		public double UseBasedCost
		{
			get { return useBasedCost; }
			internal set { useBasedCost = value; }
		}

		public double TimeBasedCost
		{
			get { return timeBasedCost; }
			internal set { timeBasedCost = value; }
		}

		public double ResourceCost
		{
			get { return useBasedCost + timeBasedCost; }
		}

		public double TotalCost
		{
			get { return kpiCost + ResourceCost; }
		}

		public SimulationToken.State TokenState
		{
			get { return tokenState; }
			internal set { tokenState = value; }
		}

		public bool IsFinished
		{
			get { return tokenState == SimulationToken.State.Finished || tokenState == SimulationToken.State.Terminated || tokenState == SimulationToken.State.Exception; }
		}
	}
}
