using System;
using System.Globalization;

namespace PelvoLin.ProcessModeler.Core.Reporting.Filter
{
	/// <summary>
	/// A filter value of date and/or time, each kept as the text of the current culture's short
	/// (or long) pattern. A part left empty is not compared.
	/// </summary>
	public class RPDateTime
	{
		private string date = string.Empty;
		private string time = string.Empty;

		public string Date
		{
			get { return date; }
			set { date = value == null ? string.Empty : value; }
		}

		public string Time
		{
			get { return time; }
			set { time = value == null ? string.Empty : value; }
		}

		public bool HasDate
		{
			get { return ParsedDate.HasValue; }
		}

		public bool HasTime
		{
			get { return ParsedTime.HasValue; }
		}

		private DateTime? ParsedDate
		{
			get
			{
				DateTime d;
				if (date.Length > 0 && System.DateTime.TryParse(date, CultureInfo.CurrentCulture, DateTimeStyles.None, out d))
				{
					return d.Date;
				}
				return null;
			}
		}

		private TimeSpan? ParsedTime
		{
			get
			{
				DateTime t;
				if (time.Length > 0 && System.DateTime.TryParse(time, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out t))
				{
					return t.TimeOfDay;
				}
				return null;
			}
		}

		/// <summary>
		/// Whether the date (to the day) and the time (to the minute, or second if given) of the
		/// value are those of this filter value.
		/// </summary>
		public bool Matches(DateTime value)
		{
			DateTime? d = ParsedDate;
			TimeSpan? t = ParsedTime;
			if (d.HasValue && value.Date != d.Value)
			{
				return false;
			}
			if (t.HasValue)
			{
				TimeSpan of = value.TimeOfDay;
				if (of.Hours != t.Value.Hours || of.Minutes != t.Value.Minutes)
				{
					return false;
				}
				if (t.Value.Seconds != 0 && of.Seconds != t.Value.Seconds)
				{
					return false;
				}
			}
			return d.HasValue || t.HasValue;
		}

		/// <summary>
		/// The point in time to compare the value with: the missing part is taken from the value.
		/// </summary>
		public DateTime ToDateTime(DateTime value)
		{
			DateTime? d = ParsedDate;
			TimeSpan? t = ParsedTime;
			DateTime day = d.HasValue ? d.Value : value.Date;
			if (t.HasValue)
			{
				return day + t.Value;
			}
			return d.HasValue ? day : value;
		}

		public override string ToString()
		{
			return (date + " " + time).Trim();
		}
	}
}
