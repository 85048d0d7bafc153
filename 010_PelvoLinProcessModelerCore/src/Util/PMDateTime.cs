using System;
using System.Globalization;

namespace PelvoLin.ProcessModeler.Core.Util
{
	/// <summary>
	/// A date and time as the process modeler stores it in attributes: written in the fixed,
	/// culture-independent PM format (PM_FORMAT), shown in the user's culture.
	/// </summary>
	[Serializable]
	public class PMDateTime
	{
		public const string PM_FORMAT = "yyyy-MM-dd'T'HH:mm:ss";

		private readonly DateTime dateTime;

		public PMDateTime(DateTime dateTime)
		{
			this.dateTime = dateTime;
		}

		public DateTime DateTime
		{
			get { return dateTime; }
		}

		/// <summary>
		/// The date in the PM format, as it is stored.
		/// </summary>
		public string PmDateTimeString
		{
			get { return dateTime.ToString(PM_FORMAT, CultureInfo.InvariantCulture); }
		}

		/// <summary>
		/// Reads a date in the PM format (a date without time is accepted); null when the text is
		/// not in that format.
		/// </summary>
		public static PMDateTime MakeFromPMDateTimeString(string text)
		{
			DateTime value;
			if (text != null && DateTime.TryParseExact(text.Trim(), new string[] { PM_FORMAT, "yyyy-MM-dd" },
				CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
			{
				return new PMDateTime(value);
			}
			return null;
		}

		/// <summary>
		/// Reads a date as the user types it in the current culture; null when it is not a date.
		/// </summary>
		public static PMDateTime MakeFromLocalizedString(string text)
		{
			DateTime value;
			if (text != null && DateTime.TryParse(text.Trim(), CultureInfo.CurrentCulture, DateTimeStyles.None, out value))
			{
				return new PMDateTime(value);
			}
			return null;
		}

		/// <summary>
		/// The date in the current culture.
		/// </summary>
		public override string ToString()
		{
			return dateTime.ToString(CultureInfo.CurrentCulture);
		}
	}
}
