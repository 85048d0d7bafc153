using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.Simulation.Output;

namespace PelvoLin.ProcessModeler.Addin.Simulation.Output
{
	/// <summary>
	/// Compare two FlowObjectDatas by total cost.  This is used by the Flow Object grid
	/// to sort the list by total cost.
	/// </summary>
	public class CompareCost : IComparer
	{
		/// <summary>
		/// Compare two flow object data objects by total cost
		/// </summary>
		/// <param name="x">Object 1</param>
		/// <param name="y">Object 2</param>
		/// <returns>Whether object 1 is greater than, equal to or less than object 2</returns>
		public int Compare(object x, object y)
		{
			// Both arguments must be FlowObjectData; any other type throws InvalidCastException
			// here, and a null argument throws when TotalCost is read.
			FlowObjectData objectX = (FlowObjectData)x;
			FlowObjectData objectY = (FlowObjectData)y;
			if(objectX.TotalCost > objectY.TotalCost)
			{
				// Returning 1 when x is larger gives ascending order by total cost.
				return 1;
			}
			else if(objectX.TotalCost < objectY.TotalCost)
			{
				return -1;
			}
			// Equal costs compare as 0, so their relative order depends on the sort used.
			return 0;
		}
	}
}
