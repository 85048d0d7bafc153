using System;
using System.Collections;

namespace PelvoLin.ProcessModeler.Core.Simulation
{
	/// <summary>
	/// A process instance of a simulation run: its footprints, start and end, and the times and
	/// costs summed over its footprints. The cycle time runs from start to end (to the simulated
	/// now while it has not ended).
	/// </summary>
	public class SimulationPI
	{
		public enum State
		{
			Running = 0,
			Finished = 1,
			Terminated = 2,
			Aborted = 3
		}

		private int id;
		private DateTime startTime;
		private DateTime endTime = DateTime.MaxValue;
		private State piState = State.Running;
		private ArrayList allFootPrints = new ArrayList();
		private ArrayList liveTokens = new ArrayList();
		private int splitCounter = 0;

		internal SimulationPI(int id, DateTime startTime)
		{
			this.id = id;
			this.startTime = startTime;
		}

		/// <summary>
		/// The number of the instance, counted from 1 in the order of creation.
		/// </summary>
		public int Id
		{
			get { return id; }
		}

		public DateTime StartTime
		{
			get { return startTime; }
		}

		/// <summary>
		/// When the instance ended; DateTime.MaxValue while it has not.
		/// </summary>
		public DateTime EndTime
		{
			get { return endTime; }
		}

		public State PIState
		{
			get { return piState; }
		}

		/// <summary>
		/// The footprints that have a flow-analysis object, in the order the tokens entered.
		/// </summary>
		public ArrayList FootPrints
		{
			get
			{
				ArrayList result = new ArrayList();
				foreach (SimulationTokenData footPrint in allFootPrints)
				{
					if (footPrint.FAObject != null)
					{
						result.Add(footPrint);
					}
				}
				return result;
			}
		}

		/// <summary>
		/// From start to end; zero until the instance has ended.
		/// </summary>
		public TimeSpan CycleTime
		{
			get { return endTime == DateTime.MaxValue ? TimeSpan.Zero : endTime - startTime; }
		}

		public TimeSpan TotalTime
		{
			get
			{
				TimeSpan sum = TimeSpan.Zero;
				foreach (SimulationTokenData footPrint in allFootPrints)
				{
					sum += footPrint.TotalTime;
				}
				return sum;
			}
		}

		public TimeSpan KPIActiveTime
		{
			get
			{
				TimeSpan sum = TimeSpan.Zero;
				foreach (SimulationTokenData footPrint in allFootPrints)
				{
					sum += footPrint.KPIActiveTime;
				}
				return sum;
			}
		}

		public TimeSpan KPIWaitTime
		{
			get
			{
				TimeSpan sum = TimeSpan.Zero;
				foreach (SimulationTokenData footPrint in allFootPrints)
				{
					sum += footPrint.KPIWaitTime;
				}
				return sum;
			}
		}

		public TimeSpan ResourceWaitTime
		{
			get
			{
				TimeSpan sum = TimeSpan.Zero;
				foreach (SimulationTokenData footPrint in allFootPrints)
				{
					sum += footPrint.ResourceWaitTime;
				}
				return sum;
			}
		}

		public double KPICost
		{
			get
			{
				double sum = 0;
				foreach (SimulationTokenData footPrint in allFootPrints)
				{
					sum += footPrint.KPICost;
				}
				return sum;
			}
		}

		public double ResourceCost
		{
			get
			{
				double sum = 0;
				foreach (SimulationTokenData footPrint in allFootPrints)
				{
					sum += footPrint.ResourceCost;
				}
				return sum;
			}
		}

		public double TotalCost
		{
			get { return KPICost + ResourceCost; }
		}

		internal ArrayList AllFootPrints
		{
			get { return allFootPrints; }
		}

		internal ArrayList LiveTokens
		{
			get { return liveTokens; }
		}

		internal int NextSplitNumber()
		{
			return ++splitCounter;
		}

		internal void End(DateTime time, State state)
		{
			endTime = time;
			piState = state;
		}
	}
}
