using System;
using System.Diagnostics;

namespace PelvoLin.ProcessModeler.Core.Simulation.Util
{
	/// <summary>
	/// A simulation clock that also measures how long the run took in real time (seconds while
	/// running; pauses do not count).
	/// </summary>
	public class RealTimeClock : SimulationClock
	{
		private Stopwatch stopwatch = new Stopwatch();

		public double RealTimeSeconds
		{
			get { return stopwatch.Elapsed.TotalSeconds; }
		}

		public override void Reset(DateTime start, DateTime end)
		{
			base.Reset(start, end);
			if (stopwatch != null)
			{
				stopwatch.Reset();
			}
		}

		public void StartMeasuring()
		{
			stopwatch.Start();
		}

		public void StopMeasuring()
		{
			stopwatch.Stop();
		}
	}
}
