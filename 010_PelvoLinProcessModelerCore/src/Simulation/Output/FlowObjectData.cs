/*
 * Results for one flow object are built from the footprints FootPrintTable holds for it. The
 * constructor takes a snapshot of them once and picks the performer from it. Every count, sum,
 * mean and maximum is then computed from that snapshot each time a property is read. A later run
 * therefore does not change an existing instance. The time and cost figures share one private Sum,
 * Mean and Max helper each, and a delegate picks the field each property reads from a footprint.
 */
using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.Simulation.Scenario;

namespace PelvoLin.ProcessModeler.Core.Simulation.Output
{
	/// <summary>
	/// The results of the last run at one flow object: how often tokens stayed there
	/// (footprints), how many of those stays ended, and the sums, means (per footprint) and
	/// maxima of their times and costs.
	/// </summary>
	public class FlowObjectData
	{
		private BPMNFlowObject flowObject;
		private ArrayList footPrints;
		private Performer performer;

		public FlowObjectData(BPMNFlowObject flowObject)
		{
			this.flowObject = flowObject;
			// FootPrintTable.Get returns a new list, empty when the flow object is null or has no
			// entry, so the calculations below never see a null list and never see entries added
			// after this point.
			footPrints = FootPrintTable.Get(flowObject);
			performer = MostFrequentPerformer(footPrints);
		}

		private static Performer MostFrequentPerformer(ArrayList footPrints)
		{
			Hashtable counts = new Hashtable();
			Performer best = null;
			int bestCount = 0;
			foreach (SimulationTokenData footPrint in footPrints)
			{
				if (footPrint.Performer == null)
				{
					continue;
				}
				// The Hashtable counts by performer; a performer not seen yet starts at 0, so its
				// first footprint gives 1.
				int count = (counts.Contains(footPrint.Performer) ? (int) counts[footPrint.Performer] : 0) + 1;
				counts[footPrint.Performer] = count;
				// The comparison is strict, so on a tie the performer that reached the count first
				// stays chosen: for A, B, B, A the count of B reaches 2 first and A's later 2 does
				// not replace it, giving B.
				if (count > bestCount)
				{
					best = footPrint.Performer;
					bestCount = count;
				}
			}
			return best;
		}

		public BPMNFlowObject FlowObject
		{
			get { return flowObject; }
		}

		public string ActivityId
		{
			get { return flowObject.GetId(); }
		}

		public string Name
		{
			get { return flowObject.DisplayText; }
		}

		/// <summary>
		/// The name after the element's number, or after its id when it has no number.
		/// </summary>
		public string NameWithNumberOrId
		{
			get
			{
				SystemDefinedAttribute number = flowObject.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Number);
				// An empty or null number falls back to the id, so a number "3.1" gives "3.1
				// Name", while no number gives "<id> Name".
				string prefix = number != null && number.ValueAsString != null && number.ValueAsString.Length > 0 ? number.ValueAsString : ActivityId;
				return prefix + " " + Name;
			}
		}

		/// <summary>
		/// The localized type of the flow object.
		/// </summary>
		public string ActivityType
		{
			get { return flowObject.LocalizedName; }
		}

		/// <summary>
		/// The performer that worked most often on the flow object; null if none did.
		/// </summary>
		public Performer Performer
		{
			get { return performer; }
		}

		public int NumberOfFootPrints
		{
			get { return footPrints.Count; }
		}

		public int NumberOfFinishedFootPrints
		{
			get
			{
				int count = 0;
				foreach (SimulationTokenData footPrint in footPrints)
				{
					if (footPrint.IsFinished)
					{
						count++;
					}
				}
				return count;
			}
		}

		public int NumberOfNotFinishedFootPrints
		{
			// This is derived from two walks over the footprints rather than stored, so it always
			// matches the snapshot taken in the constructor.
			get { return NumberOfFootPrints - NumberOfFinishedFootPrints; }
		}

		private delegate TimeSpan TimeOf(SimulationTokenData footPrint);
		private delegate double CostOf(SimulationTokenData footPrint);

		private TimeSpan Sum(TimeOf time)
		{
			TimeSpan sum = TimeSpan.Zero;
			foreach (SimulationTokenData footPrint in footPrints)
			{
				sum += time(footPrint);
			}
			return sum;
		}

		private TimeSpan Max(TimeOf time)
		{
			// The maximum starts at zero, so with no footprints, or only negative times, the
			// result is zero.
			TimeSpan max = TimeSpan.Zero;
			foreach (SimulationTokenData footPrint in footPrints)
			{
				if (time(footPrint) > max)
				{
					max = time(footPrint);
				}
			}
			return max;
		}

		private TimeSpan Mean(TimeOf time)
		{
			// Ticks are divided as integers, so the mean is truncated: a sum of 10 ticks over 3
			// footprints gives 3 ticks. Unfinished footprints count in the divisor too.
			return footPrints.Count == 0 ? TimeSpan.Zero : TimeSpan.FromTicks(Sum(time).Ticks / footPrints.Count);
		}

		private double Sum(CostOf cost)
		{
			double sum = 0;
			foreach (SimulationTokenData footPrint in footPrints)
			{
				sum += cost(footPrint);
			}
			return sum;
		}

		private double Max(CostOf cost)
		{
			// As with times, the maximum starts at zero, so no footprints or only negative costs
			// give 0.
			double max = 0;
			foreach (SimulationTokenData footPrint in footPrints)
			{
				max = Math.Max(max, cost(footPrint));
			}
			return max;
		}

		private double Mean(CostOf cost)
		{
			// The mean is taken per footprint, finished or not, and is 0 when there are none,
			// which avoids dividing by zero.
			return footPrints.Count == 0 ? 0 : Sum(cost) / footPrints.Count;
		}

		/// <summary>
		/// Each of these properties walks all footprints again on every read, so reading many of
		/// them costs one pass each.
		/// </summary>
		public TimeSpan TotalTime { get { return Sum(delegate(SimulationTokenData f) { return f.TotalTime; }); } }
		public TimeSpan KPIActiveTime { get { return Sum(delegate(SimulationTokenData f) { return f.KPIActiveTime; }); } }
		public TimeSpan KPIWaitTime { get { return Sum(delegate(SimulationTokenData f) { return f.KPIWaitTime; }); } }
		public TimeSpan ResourceWaitTime { get { return Sum(delegate(SimulationTokenData f) { return f.ResourceWaitTime; }); } }
		public double TotalCost { get { return Sum(delegate(SimulationTokenData f) { return f.TotalCost; }); } }
		public double KPICost { get { return Sum(delegate(SimulationTokenData f) { return f.KPICost; }); } }
		public double ResourceCost { get { return Sum(delegate(SimulationTokenData f) { return f.ResourceCost; }); } }

		public TimeSpan MeanTotalTime { get { return Mean(delegate(SimulationTokenData f) { return f.TotalTime; }); } }
		public TimeSpan MeanKPIActiveTime { get { return Mean(delegate(SimulationTokenData f) { return f.KPIActiveTime; }); } }
		public TimeSpan MeanKPIWaitTime { get { return Mean(delegate(SimulationTokenData f) { return f.KPIWaitTime; }); } }
		public TimeSpan MeanResourceWaitTime { get { return Mean(delegate(SimulationTokenData f) { return f.ResourceWaitTime; }); } }
		public double MeanTotalCost { get { return Mean(delegate(SimulationTokenData f) { return f.TotalCost; }); } }
		public double MeanKPICost { get { return Mean(delegate(SimulationTokenData f) { return f.KPICost; }); } }
		public double MeanResourceCost { get { return Mean(delegate(SimulationTokenData f) { return f.ResourceCost; }); } }

		public TimeSpan MaxTotalTime { get { return Max(delegate(SimulationTokenData f) { return f.TotalTime; }); } }
		public TimeSpan MaxKPIActiveTime { get { return Max(delegate(SimulationTokenData f) { return f.KPIActiveTime; }); } }
		public TimeSpan MaxKPIWaitTime { get { return Max(delegate(SimulationTokenData f) { return f.KPIWaitTime; }); } }
		public TimeSpan MaxResourceWaitTime { get { return Max(delegate(SimulationTokenData f) { return f.ResourceWaitTime; }); } }
		public double MaxTotalCost { get { return Max(delegate(SimulationTokenData f) { return f.TotalCost; }); } }
		public double MaxKPICost { get { return Max(delegate(SimulationTokenData f) { return f.KPICost; }); } }
		public double MaxResourceCost { get { return Max(delegate(SimulationTokenData f) { return f.ResourceCost; }); } }
	}
}
