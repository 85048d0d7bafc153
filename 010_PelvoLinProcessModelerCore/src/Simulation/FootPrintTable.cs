using System.Collections;
using System.Runtime.CompilerServices;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Core.Simulation
{
	/// <summary>
	/// The footprints of the last run at each flow object of the simulated copy, for the
	/// results per flow object. The entries go with the copy.
	/// </summary>
	internal static class FootPrintTable
	{
		private static ConditionalWeakTable<BPMNFlowObject, ArrayList> table = new ConditionalWeakTable<BPMNFlowObject, ArrayList>();

		public static void Add(SimulationTokenData footPrint)
		{
			lock (table)
			{
				table.GetOrCreateValue(footPrint.FlowObject).Add(footPrint);
			}
		}

		public static void Clear(ICollection flowObjects)
		{
			lock (table)
			{
				foreach (object flowObject in flowObjects)
				{
					if (flowObject is BPMNFlowObject)
					{
						table.Remove((BPMNFlowObject) flowObject);
					}
				}
			}
		}

		/// <summary>
		/// A copy of the footprints at the flow object.
		/// </summary>
		public static ArrayList Get(BPMNFlowObject flowObject)
		{
			lock (table)
			{
				ArrayList footPrints;
				if (flowObject != null && table.TryGetValue(flowObject, out footPrints))
				{
					return new ArrayList(footPrints);
				}
				return new ArrayList();
			}
		}
	}
}
