using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.Simulation.Output;

namespace PelvoLin.ProcessModeler.Addin.Simulation.Output
{
	/// <summary>
	/// Compare two FlowObjectDatas by total time.  This is used by the Flow Object grid
	/// to sort the list by total time.
	/// </summary>
	public class CompareDuration : IComparer
	{
		/// <summary>
		/// Compare two flow object data objects by total time
		/// </summary>
		/// <param name="x">Object 1</param>
		/// <param name="y">Object 2</param>
		/// <returns>Whether object 1 is greater than, equal to or less than object 2</returns>
		public int Compare(object x, object y)
		{
			// Both arguments must be FlowObjectData; any other type throws InvalidCastException
			// here, and a null argument throws when TotalTime is read.
			FlowObjectData objectX = (FlowObjectData)x;
			FlowObjectData objectY = (FlowObjectData)y;
			if(objectX.TotalTime > objectY.TotalTime)
			{
				// Returning 1 when x is larger gives ascending order by total time.
				return 1;
			}
			else if(objectX.TotalTime < objectY.TotalTime)
			{
				return -1;
			}
			// Equal times compare as 0, so their relative order depends on the sort used.
			return 0;
		}
	}
}
