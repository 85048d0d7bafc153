using System;

namespace PelvoLin.ProcessModeler.BPMNSpecification
{
    
	/// <summary>
	/// A cardinality of an Attribute
	/// </summary>
	public class SpecCardinality : SchemaString
	{
        public SpecCardinality(System.String newValue)
            : base(newValue)
		{
		}
		
		/// <summary>
		/// Initializes the cardinality to be the shortest string
		/// representation possible.
		/// </summary>
		public void  Validate()
		{
			System.String shortMin;
            // Normalizes to "min-max": "*" becomes "0-n", "?" becomes "0-1", "+" becomes "1-n",
            // and "3" becomes "3-3". Int32.MaxValue stands for unbounded and prints as "n".
            int min = getMin();
            shortMin = min.ToString();
			System.String shortMax = getMax().ToString();
			if (getMax() == System.Int32.MaxValue)
			{
				shortMax = "n";
			}
			
			Value = shortMin + "-" + shortMax;
		}
		
		/// <summary>
		/// Get the minimum cardinality value.
		/// </summary>
		/// <returns>The minimum cardinal value.</returns>
		public int getMin()
		{
			if (Value.Equals("?"))
				return 0;
			if (Value.Equals("*"))
				return 0;
			if (Value.Equals("+"))
				return 1;
			if (Value.Equals("n"))
				return System.Int32.MaxValue;
		    // A position above zero means a hyphen inside the text, as in "1-n". The bare symbols
		    // are handled above, and text that is not numeric makes Convert throw.
		    if (Value.IndexOf("-", 0) > 0)
			{
				System.String minMax = Value.Trim();
				System.String[] stringValues = minMax.Split('-');
				return System.Convert.ToInt32(stringValues[0]);
			}
			else if (Value.IndexOf("+", 0) > 0)
			{
				return System.Convert.ToInt32(Value.Substring(0, (Value.IndexOf("+")) - (0)));
			}
			else
			{
				return System.Convert.ToInt32(Value);
			}
		}
		
		/// <summary>
		/// Get the maximum cardinality value.
		/// </summary>
		/// <returns>The maximum cardinal value.</returns>
		public int getMax()
		{
			if (Value.Equals("?"))
				return 1;
			if (Value.Equals("*"))
				return System.Int32.MaxValue;
			if (Value.Equals("+"))
				return System.Int32.MaxValue;
			if (Value.Equals("n"))
				return System.Int32.MaxValue;
			if (Value.IndexOf("-", 0) > 0)
			{
				System.String minMax = Value.Trim();
				System.String[] stringValues = minMax.Split('-');
				if (stringValues[1].Trim().Equals("n"))
					return System.Int32.MaxValue;
				return System.Convert.ToInt32(stringValues[1]);
			}
			else if (Value.IndexOf("+", 0) > 0)
			{
				// A trailing plus, as in "2+", means at least that many with no upper bound.
				return System.Int32.MaxValue;
			}
			else
			{
				return System.Convert.ToInt32(Value);
			}
		}
	}
}
