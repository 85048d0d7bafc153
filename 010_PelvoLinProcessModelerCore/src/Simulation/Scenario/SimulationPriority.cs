/*
 * Five ready-made levels numbered 1 to 5 share one class with any priority built from a number;
 * equality and hashing go by the number alone, and the text shown for a level is looked up from
 * resources for 1 to 5 only.
 */
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Core.Simulation.Scenario
{
	/// <summary>
	/// The priority with which an activity gets its performer: waiting activities of higher
	/// priority are served first. Two priorities with the same number are equal.
	/// </summary>
	public class SimulationPriority
	{
		public static readonly SimulationPriority Lowest = new SimulationPriority(1);
		public static readonly SimulationPriority Low = new SimulationPriority(2);
		public static readonly SimulationPriority Normal = new SimulationPriority(3);
		public static readonly SimulationPriority High = new SimulationPriority(4);
		public static readonly SimulationPriority Highest = new SimulationPriority(5);

		/// <summary>
		/// Higher number means higher priority: Lowest is 1 and Highest is 5.
		/// </summary>
		private int priorityNumber;

		/// <summary>
		/// Any int is accepted, not only 1 to 5.
		/// </summary>
		public SimulationPriority(int priorityNumber)
		{
			this.priorityNumber = priorityNumber;
		}

		public int PriorityNumber
		{
			get { return priorityNumber; }
		}

		public override bool Equals(object obj)
		{
			// Compares numbers only, so new SimulationPriority(3) equals Normal.
			return obj is SimulationPriority && ((SimulationPriority) obj).priorityNumber == priorityNumber;
		}

		public override int GetHashCode()
		{
			// Returning the number keeps hashing consistent with Equals.
			return priorityNumber;
		}

		public override string ToString()
		{
			switch (priorityNumber)
			{
				case 1:
					return CoreResourceHelper.Instance.GetStringValue("pm.simulation.priority.lowest");
				case 2:
					return CoreResourceHelper.Instance.GetStringValue("pm.simulation.priority.low");
				case 3:
					return CoreResourceHelper.Instance.GetStringValue("pm.simulation.priority.normal");
				case 4:
					return CoreResourceHelper.Instance.GetStringValue("pm.simulation.priority.high");
				case 5:
					return CoreResourceHelper.Instance.GetStringValue("pm.simulation.priority.highest");
			}
			// Numbers outside 1 to 5 show as plain digits, for example 7 gives "7".
			return priorityNumber.ToString();
		}
	}
}
