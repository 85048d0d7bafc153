using System;
using System.Globalization;

namespace PelvoLin.ProcessModeler.Core.Util
{
	/// <summary>
	/// Durations as the simulation shows them: hours (any number), minutes and seconds, "h:mm:ss".
	/// </summary>
	public sealed class DateTimeUtil
	{
		private DateTimeUtil()
		{
		}

		/// <summary>
		/// The whole seconds as "h:mm:ss", e.g. 90061.7 = "25:01:01"; negative durations get a
		/// leading minus.
		/// </summary>
		public static string SecondsToString(double seconds)
		{
			long total = (long)Math.Floor(Math.Abs(seconds));
			string sign = seconds <= -1 ? "-" : string.Empty;
			return sign + (total / 3600).ToString(CultureInfo.InvariantCulture)
				+ ":" + (total / 60 % 60).ToString("00", CultureInfo.InvariantCulture)
				+ ":" + (total % 60).ToString("00", CultureInfo.InvariantCulture);
		}

		public static string TimeSpanToString(TimeSpan timeSpan)
		{
			return SecondsToString(timeSpan.TotalSeconds);
		}
	}
}
