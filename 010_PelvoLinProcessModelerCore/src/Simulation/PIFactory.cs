using System;

namespace PelvoLin.ProcessModeler.Core.Simulation
{
	/// <summary>
	/// Creates the process instances of a run, numbered from 1, and counts them.
	/// </summary>
	public class PIFactory
	{
		private int numberOfStartedPIs = 0;
		private int numberOfFinishedPIs = 0;

		public int NumberOfStartedPIs
		{
			get { return numberOfStartedPIs; }
		}

		/// <summary>
		/// Instances that ended (finished or terminated), not aborted ones.
		/// </summary>
		public int NumberOfFinishedPIs
		{
			get { return numberOfFinishedPIs; }
		}

		internal void Reset()
		{
			numberOfStartedPIs = 0;
			numberOfFinishedPIs = 0;
		}

		internal SimulationPI CreatePI(DateTime startTime)
		{
			numberOfStartedPIs++;
			return new SimulationPI(numberOfStartedPIs, startTime);
		}

		internal void PIFinished()
		{
			numberOfFinishedPIs++;
		}
	}
}
