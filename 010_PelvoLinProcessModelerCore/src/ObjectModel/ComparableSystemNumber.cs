using System;
using System.Globalization;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>
	/// The number that element numbering gave an element ("1.2.10", "a", "iv"), compared part by
	/// part by the numbers the parts stand for: "1.2" before "1.10", "b" before "aa", "iv" before
	/// "x". A number comes after the numbers it begins with; an element without number comes first.
	/// </summary>
	public class ComparableSystemNumber : IComparable
	{
		private string[] parts;
		private string style;

		/// <summary>The number of the (NUMBER) attribute as it is now; the attribute's format names the numbering style of letters ("a", "A", "i", "I").</summary>
		public ComparableSystemNumber(SystemDefinedAttribute sda)
		{
			string number = sda != null && sda.Value != null ? sda.ValueAsString.Trim() : string.Empty;
			parts = number.Length > 0 ? number.Split('.') : new string[0];
			style = sda != null && sda.Format != null ? sda.Format.CustomFormat : null;
		}

		/// <summary>The number a part stands for; -1 when it stands for none.</summary>
		private int ValueOf(string part)
		{
			string text = part.Trim();
			int number;
			if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
				return number;
			if (style == "i" || style == "I")
			{
				number = NumberConverter.ConvertFromRomanToDecimal(text);
				if (number > 0)
					return number;
			}
			number = NumberConverter.ConvertFromAlphabeticalToDecimal(text);
			return number > 0 ? number : -1;
		}

		public int CompareTo(object obj)
		{
			ComparableSystemNumber other = obj as ComparableSystemNumber;
			if (other == null)
				return 1;
			for (int i = 0; i < parts.Length && i < other.parts.Length; i++)
			{
				int value = ValueOf(parts[i]);
				int otherValue = other.ValueOf(other.parts[i]);
				int result = value >= 0 && otherValue >= 0
					? value.CompareTo(otherValue)
					: string.Compare(parts[i], other.parts[i], StringComparison.CurrentCulture);
				if (result != 0)
					return result;
			}
			return parts.Length.CompareTo(other.parts.Length);
		}

		public override string ToString()
		{
			return string.Join(".", parts);
		}
	}
}
