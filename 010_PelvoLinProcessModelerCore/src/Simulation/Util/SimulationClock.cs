using System;

namespace PelvoLin.ProcessModeler.Core.Simulation.Util
{
	/// <summary>
	/// The simulated time of a run: when it started, where it is now and when it is to end
	/// (DateTime.MaxValue when no end time is set).
	/// </summary>
	public class SimulationClock
	{
		private DateTime startDateTime;
		private DateTime actualDateTime;
		private DateTime calculatedEndDateTime = DateTime.MaxValue;

		public SimulationClock()
		{
			Reset(DateTime.Now, DateTime.MaxValue);
		}

		public DateTime StartDateTime
		{
			get { return startDateTime; }
		}

		public DateTime ActualDateTime
		{
			get { return actualDateTime; }
		}

		public DateTime CalculatedEndDateTime
		{
			get { return calculatedEndDateTime; }
		}

		/// <summary>
		/// Sets the clock to the start of a run.
		/// </summary>
		public virtual void Reset(DateTime start, DateTime end)
		{
			startDateTime = start;
			actualDateTime = start;
			calculatedEndDateTime = end;
		}

		/// <summary>
		/// Moves the simulated time on; it never goes back.
		/// </summary>
		public void AdvanceTo(DateTime dateTime)
		{
			if (dateTime > actualDateTime)
			{
				actualDateTime = dateTime;
			}
		}
	}
}
