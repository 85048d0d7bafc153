/*
 * Turns a cell value into boolean text, either True/False or 1/0, when the value is a bool or text
 * that parses as one. Any other value keeps the base format's plain text.
 */
using System;
using System.Xml;

namespace PelvoLin.ProcessModeler.Core.Reporting.Format
{
	/// <summary>
	/// Writes a boolean as "True"/"False", or as 1/0 when UseNumbers is set.
	/// </summary>
	public class RPBoolFormat : RPValueFormat
	{
		private bool useNumbers = false;

		public bool UseNumbers
		{
			get { return useNumbers; }
			set { useNumbers = value; }
		}

		protected override string ValueText(object value)
		{
			bool b;
			if (value is bool)
			{
				b = (bool) value;
			}
			else if (!bool.TryParse(Convert.ToString(value).Trim(), out b))
			{
				return base.ValueText(value);
			}
			if (useNumbers)
			{
				return b ? "1" : "0";
			}
			return b ? Boolean.TrueString : Boolean.FalseString;
		}

		protected override string TypeName
		{
			get { return "bool"; }
		}

		protected override void WriteXml(XmlElement element)
		{
			element.SetAttribute("numbers", useNumbers.ToString());
		}

		protected override void ReadXml(XmlElement element)
		{
			// Only the exact text "True", which ToString writes, turns numbers on. A missing
			// attribute reads as off.
			useNumbers = element.GetAttribute("numbers") == Boolean.TrueString;
		}
	}
}
