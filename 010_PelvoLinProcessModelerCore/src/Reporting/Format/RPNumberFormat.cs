using System;
using System.Globalization;
using System.Xml;

namespace PelvoLin.ProcessModeler.Core.Reporting.Format
{
	/// <summary>
	/// Formats numbers with a number of decimal digits and optional digit grouping, in the number
	/// format of the current culture. While FormatNumbers is off (an output that formats numbers
	/// itself, such as a spreadsheet), the cell keeps the number as a number.
	/// </summary>
	public abstract class RPNumberFormat : RPValueFormat
	{
		public const bool DefaultFormatNumbers = true;

		private static bool formatNumbers = DefaultFormatNumbers;

		private int numberDecimalDigits;
		private bool numberGrouping = false;

		protected RPNumberFormat(int numberDecimalDigits)
		{
			this.numberDecimalDigits = numberDecimalDigits;
		}

		/// <summary>
		/// Whether numbers are turned into text; set by the report creator for the output in use.
		/// </summary>
		public static bool FormatNumbers
		{
			get { return formatNumbers; }
			set { formatNumbers = value; }
		}

		public int NumberDecimalDigits
		{
			get { return numberDecimalDigits; }
			set { numberDecimalDigits = Math.Max(0, value); }
		}

		public bool NumberGrouping
		{
			get { return numberGrouping; }
			set { numberGrouping = value; }
		}

		public NumberFormatInfo NumberFormatInfo
		{
			get { return CultureInfo.CurrentCulture.NumberFormat; }
		}

		public override object Format(object value)
		{
			if (value == null)
			{
				return null;
			}
			double number;
			if (!ToDouble(value, out number))
			{
				return base.Format(value);
			}
			if (!formatNumbers)
			{
				return NumberValue(number);
			}
			string pattern = (numberGrouping ? "N" : "F") + numberDecimalDigits.ToString(CultureInfo.InvariantCulture);
			return Prefix + number.ToString(pattern, NumberFormatInfo) + Postfix;
		}

		/// <summary>
		/// The number as the cell keeps it when numbers are not formatted.
		/// </summary>
		protected abstract object NumberValue(double number);

		private static bool ToDouble(object value, out double number)
		{
			if (value is IConvertible && !(value is string) && !(value is bool) && !(value is DateTime))
			{
				number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
				return true;
			}
			string text = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
			return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
				|| double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out number);
		}

		protected override void WriteXml(XmlElement element)
		{
			element.SetAttribute("digits", numberDecimalDigits.ToString(CultureInfo.InvariantCulture));
			element.SetAttribute("grouping", numberGrouping.ToString());
		}

		protected override void ReadXml(XmlElement element)
		{
			int digits;
			if (int.TryParse(element.GetAttribute("digits"), NumberStyles.Integer, CultureInfo.InvariantCulture, out digits))
			{
				NumberDecimalDigits = digits;
			}
			numberGrouping = element.GetAttribute("grouping") == Boolean.TrueString;
		}
	}

	/// <summary>
	/// Whole numbers: no decimal digits.
	/// </summary>
	public class RPIntegerFormat : RPNumberFormat
	{
		public RPIntegerFormat() : base(0)
		{
		}

		protected override object NumberValue(double number)
		{
			return (int) Math.Round(number);
		}

		protected override string TypeName
		{
			get { return "integer"; }
		}
	}

	/// <summary>
	/// Floating point numbers, two decimal digits unless set otherwise.
	/// </summary>
	public class RPDoubleFormat : RPNumberFormat
	{
		public RPDoubleFormat() : base(2)
		{
		}

		protected override object NumberValue(double number)
		{
			return number;
		}

		protected override string TypeName
		{
			get { return "double"; }
		}
	}
}
