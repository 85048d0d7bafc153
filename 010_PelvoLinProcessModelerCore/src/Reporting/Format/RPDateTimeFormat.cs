/*
 * Formats DateTime cell values with the joined date and time patterns in the current culture.
 * Other values are first parsed as dates, current culture before invariant, and values that do not
 * parse keep the base text. Empty patterns are stored as null, both through the properties and in
 * the XML round trip.
 */
using System;
using System.Globalization;
using System.Xml;

namespace PelvoLin.ProcessModeler.Core.Reporting.Format
{
	/// <summary>
	/// Formats dates and times with a date pattern and a time pattern of the current culture; a
	/// null pattern leaves that part out.
	/// </summary>
	public class RPDateTimeFormat : RPValueFormat
	{
		private string datePattern;
		private string timePattern;

		public RPDateTimeFormat()
		{
			// The defaults are copied from the culture current at construction. A later culture
			// change alters the format info used in ValueText but not these patterns.
			datePattern = DateTimeFormatInfo.ShortDatePattern;
			timePattern = DateTimeFormatInfo.ShortTimePattern;
		}

		public DateTimeFormatInfo DateTimeFormatInfo
		{
			get { return CultureInfo.CurrentCulture.DateTimeFormat; }
		}

		public string DatePattern
		{
			get { return datePattern; }
			set { datePattern = string.IsNullOrEmpty(value) ? null : value; }
		}

		public string TimePattern
		{
			get { return timePattern; }
			set { timePattern = string.IsNullOrEmpty(value) ? null : value; }
		}

		public bool HasDatePattern()
		{
			return datePattern != null;
		}

		public bool HasTimePattern()
		{
			return timePattern != null;
		}

		/// <summary>
		/// Date and time pattern joined by a blank; the culture's general pattern when both are
		/// left out.
		/// </summary>
		public string DateTimePattern
		{
			get
			{
				if (HasDatePattern() && HasTimePattern())
				{
					return datePattern + " " + timePattern;
				}
				if (HasDatePattern())
				{
					return datePattern;
				}
				if (HasTimePattern())
				{
					return timePattern;
				}
				// When both parts are left out, the text still carries a date and a time: the
				// short date plus the long time.
				return DateTimeFormatInfo.ShortDatePattern + " " + DateTimeFormatInfo.LongTimePattern;
			}
		}

		protected override string ValueText(object value)
		{
			DateTime dateTime;
			if (value is DateTime)
			{
				dateTime = (DateTime) value;
			}
			else if (!DateTime.TryParse(Convert.ToString(value, CultureInfo.CurrentCulture), CultureInfo.CurrentCulture, DateTimeStyles.None, out dateTime)
				&& !DateTime.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
			{
				return base.ValueText(value);
			}
			return dateTime.ToString(DateTimePattern, DateTimeFormatInfo);
		}

		protected override string TypeName
		{
			get { return "datetime"; }
		}

		protected override void WriteXml(XmlElement element)
		{
			// A left-out part is written as an empty attribute. ReadXml passes it through the
			// setters, which turn empty back into null.
			element.SetAttribute("date", datePattern == null ? string.Empty : datePattern);
			element.SetAttribute("time", timePattern == null ? string.Empty : timePattern);
		}

		protected override void ReadXml(XmlElement element)
		{
			DatePattern = element.GetAttribute("date");
			TimePattern = element.GetAttribute("time");
		}
	}
}
