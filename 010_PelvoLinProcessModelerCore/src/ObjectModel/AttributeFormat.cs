using System;
using System.Globalization;
using System.Xml;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>
	/// How the value of a system- or user-defined attribute is shown and computed: its kind
	/// (currency, duration, percent, ...), decimal places, a custom format (the currency symbol,
	/// a date pattern or a numbering style), whether it is a KPI with a critical value and a
	/// standard deviation, and a formula that computes it.
	/// </summary>
	public class AttributeFormat
	{
		public enum FormatType
		{
			None = 0,
			NONE = 0,
			Currency = 1,
			CURRENCY = 1,
			Duration = 2,
			DURATION = 2,
			Percent = 3,
			PERCENT = 3,
			Percentage = 3,
			Interval = 4,
			Other = 5
		}

		private const string ELEMENT_FORMAT = "format";

		private object owner;
		private FormatType type;
		private int decimalPlaces = 2;
		private string customFormat;
		private AttributeFormula formula;
		private bool isKPI;
		private double criticalValue;
		private double standardDeviationInPercent;

		public AttributeFormat(object owner, FormatType type)
		{
			this.owner = owner;
			this.type = type;
		}

		/// <summary>The user- or system-defined attribute the format belongs to.</summary>
		internal object Owner
		{
			get { return owner; }
			set { owner = value; }
		}

		public FormatType Type
		{
			get { return type; }
			set { type = value; }
		}

		public int DecimalPlaces
		{
			get { return decimalPlaces; }
			set { decimalPlaces = value; }
		}

		/// <summary>The currency symbol, date pattern or numbering style ("1", "a", "A", "i", "I"); null for none.</summary>
		public string CustomFormat
		{
			get { return customFormat; }
			set { customFormat = value; }
		}

		/// <summary>The formula that computes the value from other attributes; null for none.</summary>
		public AttributeFormula Formula
		{
			get { return formula; }
			set
			{
				formula = value;
				if (formula != null)
					formula.Format = this;
			}
		}

		/// <summary>Whether the value is a key performance indicator (monitored, e.g. as a BAM checkpoint).</summary>
		public bool IsKPI
		{
			get { return isKPI; }
			set { isKPI = value; }
		}

		/// <summary>The value of the KPI from which on it is critical.</summary>
		public double CriticalValue
		{
			get { return criticalValue; }
			set { criticalValue = value; }
		}

		public string CriticalValueAsString
		{
			get { return ValueToString(criticalValue); }
		}

		/// <summary>The standard deviation of the value as a fraction of it (0.1 = 10 %); 0 for none.</summary>
		public double StandardDeviationInPercent
		{
			get { return standardDeviationInPercent; }
			set { standardDeviationInPercent = value; }
		}

		/// <summary>
		/// The number format of currencies: that of the currency of the attribute's diagram (the
		/// current culture's when it is in none), with the custom format as the currency symbol.
		/// </summary>
		public NumberFormatInfo GetCurrencyFormatProvider()
		{
			BPMNObject holder = owner is UserDefinedAttribute ? ((UserDefinedAttribute)owner).AttributeHolder
				: owner is SystemDefinedAttribute ? ((SystemDefinedAttribute)owner).AttributeHolder : null;
			BPMNDiagram diagram = holder != null && holder.ElementModel != null ? holder.ElementModel.Diagram : null;
			SystemDefinedAttribute currency = diagram != null ? diagram.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Currency) : null;
			CultureInfo culture = currency != null && currency.Value is SystemDefinedAttribute.Currency
				? ((SystemDefinedAttribute.Currency)currency.Value).CultureInfo : CultureInfo.CurrentCulture;
			NumberFormatInfo info = (NumberFormatInfo)culture.NumberFormat.Clone();
			if (type == FormatType.Currency && customFormat != null && customFormat.Length > 0)
				info.CurrencySymbol = customFormat;
			return info;
		}

		/// <summary>
		/// The seconds of a duration written "h:mm:ss", "m:ss" or as a number of seconds (a
		/// leading minus and fractions of seconds allowed); -1 when the text is no duration.
		/// </summary>
		public static double ConvertDurationToDouble(string text)
		{
			if (text == null || text.Trim().Length == 0)
				return -1;
			string duration = text.Trim();
			bool negative = duration.StartsWith("-");
			if (negative)
				duration = duration.Substring(1).Trim();
			string[] parts = duration.Split(':');
			if (parts.Length > 3)
				return -1;
			double seconds = 0;
			for (int i = 0; i < parts.Length; i++)
			{
				double part;
				bool last = i == parts.Length - 1;
				NumberStyles style = last ? NumberStyles.Float : NumberStyles.None;
				if (!double.TryParse(parts[i].Trim(), style, CultureInfo.CurrentCulture, out part)
					&& !double.TryParse(parts[i].Trim(), style, CultureInfo.InvariantCulture, out part))
					return -1;
				if (part < 0 || (i > 0 && part >= 60))
					return -1;
				seconds = seconds * 60 + part;
			}
			return negative ? -seconds : seconds;
		}

		/// <summary>
		/// A value as the format shows it: currencies with their symbol, durations as "h:mm:ss",
		/// percents with " %", other numbers with the decimal places, dates in the custom pattern.
		/// </summary>
		public string ValueToString(object value)
		{
			if (value == null)
				return string.Empty;
			if (value is DateTime)
			{
				DateTime dateTime = (DateTime)value;
				return customFormat != null && customFormat.Length > 0 ? dateTime.ToString(customFormat, CultureInfo.CurrentCulture) : dateTime.ToString(CultureInfo.CurrentCulture);
			}
			if (!(value is double || value is int || value is float || value is decimal || value is long))
				return Convert.ToString(value, CultureInfo.CurrentCulture);
			double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
			switch (type)
			{
				case FormatType.Currency:
					return number.ToString("C", GetCurrencyFormatProvider());
				case FormatType.Duration:
					return DateTimeUtil.SecondsToString(number);
				case FormatType.Percent:
					return number.ToString("N" + Math.Max(0, decimalPlaces), CultureInfo.CurrentCulture) + " %";
				default:
					if (value is int || value is long)
						return Convert.ToString(value, CultureInfo.CurrentCulture);
					return number.ToString("N" + Math.Max(0, decimalPlaces), CultureInfo.CurrentCulture);
			}
		}

		/// <summary>A copy (with a copy of the formula) that belongs to the same attribute until another takes it.</summary>
		public AttributeFormat Clone()
		{
			AttributeFormat clone = (AttributeFormat)MemberwiseClone();
			clone.formula = null;
			if (formula != null)
				clone.Formula = new AttributeFormula(formula.ToString());
			return clone;
		}

		/// <summary>The custom format (date pattern, numbering style, currency symbol), else the name of the kind.</summary>
		public override string ToString()
		{
			return customFormat != null && customFormat.Length > 0 ? customFormat : type.ToString();
		}

		/// <summary>
		/// With complete the whole format as a text that converts back into the same format (an
		/// XML element), else as ToString().
		/// </summary>
		public string ToString(bool complete)
		{
			if (!complete)
				return ToString();
			XmlDocument document = new XmlDocument();
			XmlElement element = document.CreateElement(ELEMENT_FORMAT);
			element.SetAttribute("type", type.ToString());
			element.SetAttribute("decimal-places", decimalPlaces.ToString(CultureInfo.InvariantCulture));
			if (customFormat != null)
				element.SetAttribute("custom-format", customFormat);
			if (isKPI)
				element.SetAttribute("kpi", "True");
			if (criticalValue != 0)
				element.SetAttribute("critical-value", criticalValue.ToString("R", CultureInfo.InvariantCulture));
			if (standardDeviationInPercent != 0)
				element.SetAttribute("standard-deviation", standardDeviationInPercent.ToString("R", CultureInfo.InvariantCulture));
			if (formula != null)
				element.SetAttribute("formula", formula.ToString());
			return element.OuterXml;
		}

		/// <summary>
		/// The format a text stands for: the complete form of ToString(true), the name of a kind
		/// ("Currency"), or else a custom format (a date pattern or a numbering style such as "a")
		/// of the kind Other. Null stays null.
		/// </summary>
		public static implicit operator AttributeFormat(string text)
		{
			if (text == null)
				return null;
			string trimmed = text.Trim();
			if (trimmed.StartsWith("<"))
			{
				XmlDocument document = new XmlDocument();
				document.LoadXml(trimmed);
				XmlElement element = document.DocumentElement;
				AttributeFormat format = new AttributeFormat(null, (FormatType)Enum.Parse(typeof(FormatType), element.GetAttribute("type"), true));
				int places;
				if (int.TryParse(element.GetAttribute("decimal-places"), NumberStyles.Integer, CultureInfo.InvariantCulture, out places))
					format.decimalPlaces = places;
				if (element.HasAttribute("custom-format"))
					format.customFormat = element.GetAttribute("custom-format");
				format.isKPI = element.GetAttribute("kpi") == "True";
				double number;
				if (double.TryParse(element.GetAttribute("critical-value"), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
					format.criticalValue = number;
				if (double.TryParse(element.GetAttribute("standard-deviation"), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
					format.standardDeviationInPercent = number;
				if (element.HasAttribute("formula"))
					format.Formula = new AttributeFormula(element.GetAttribute("formula"));
				return format;
			}
			foreach (string name in Enum.GetNames(typeof(FormatType)))
				if (string.Equals(name, trimmed, StringComparison.OrdinalIgnoreCase))
					return new AttributeFormat(null, (FormatType)Enum.Parse(typeof(FormatType), name));
			AttributeFormat custom = new AttributeFormat(null, FormatType.Other);
			custom.customFormat = text;
			return custom;
		}
	}
}
