using System;
using System.Globalization;

using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Core.License
{
	/// <summary>
	/// How many times each function may still be used after the evaluation period is over.
	/// </summary>
	public class FunctionGraceCounters
	{
		/// <summary>
		/// The functions that count grace uses.
		/// </summary>
		public enum Function
		{
			OpenDocument,
			Import
		}

		internal const string REGISTRY_GRACE_BASE = @"License\Grace\";

		/// <summary>
		/// The grace uses of a function that has not been used after the evaluation.
		/// </summary>
		public static int GetMaximum(Function function)
		{
			switch (function)
			{
				case Function.OpenDocument:
					return 10;
				case Function.Import:
					return 3;
			}
			return 0;
		}

		/// <summary>
		/// The grace uses left for the function (never more than its maximum).
		/// </summary>
		public int GetRemaining(Function function)
		{
			int maximum = GetMaximum(function);
			object data = RegistryHelper.GetValueData(REGISTRY_GRACE_BASE + function);
			int remaining;
			if (data == null || !int.TryParse(data.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out remaining))
			{
				return maximum;
			}
			return Math.Max(0, Math.Min(remaining, maximum));
		}

		/// <summary>
		/// Counts one use of the function.
		/// </summary>
		public void Decrement(Function function)
		{
			int remaining = Math.Max(0, GetRemaining(function) - 1);
			RegistryHelper.SetValue(REGISTRY_GRACE_BASE + function, remaining);
		}

		/// <summary>
		/// Whether any function has grace uses left.
		/// </summary>
		public bool HasAnyLeft()
		{
			foreach (Function function in Enum.GetValues(typeof(Function)))
			{
				if (GetRemaining(function) > 0)
				{
					return true;
				}
			}
			return false;
		}
	}
}
