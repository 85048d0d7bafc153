using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Core.Simulation.Replay
{
	/// <summary>
	/// What a finished analysis is replayed from: its start and end, and each step (a token of
	/// an instance entering or leaving a flow object of the drawing) in the order it happened.
	/// </summary>
	public class ReplayData
	{
		private DateTime startDateTime;
		private DateTime endDateTime;
		private int numberOfPIs;
		private ArrayList steps = new ArrayList();

		public ReplayData(Simulator simulator)
		{
			startDateTime = simulator.Clock.StartDateTime;
			endDateTime = simulator.Clock.ActualDateTime;
			numberOfPIs = simulator.PIFactory.NumberOfStartedPIs;
			foreach (ReplayStep step in simulator.ReplaySteps)
			{
				BPMNElement original = simulator.SimulationProcess == null ? null : simulator.SimulationProcess.GetOriginalElementOfClone(step.FlowObject);
				steps.Add(new ReplayStep(step.Time, step.Token, step.FlowObject, step.Enter, original));
			}
		}

		public DateTime StartDateTime
		{
			get { return startDateTime; }
		}

		public DateTime EndDateTime
		{
			get { return endDateTime; }
		}

		public int NumberOfPIs
		{
			get { return numberOfPIs; }
		}

		/// <summary>
		/// The steps (ReplayStep) in the order they happened.
		/// </summary>
		public ArrayList Steps
		{
			get { return steps; }
		}
	}
}
