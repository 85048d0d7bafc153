using System;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>How many values a BPMN attribute takes (Max is int.MaxValue for unbounded).</summary>
	public class AttributeCardinality
	{
		private int min;
		private int max;

		public AttributeCardinality(int min, int max)
		{
			this.min = min;
			this.max = max;
		}

		public int Min
		{
			get { return min; }
		}

		public int Max
		{
			get { return max; }
		}
	}
}
