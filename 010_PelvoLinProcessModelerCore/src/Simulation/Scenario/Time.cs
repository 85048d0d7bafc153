using System;
using System.Globalization;

namespace PelvoLin.ProcessModeler.Core.Simulation.Scenario
{
	/// <summary>
	/// A time of day in whole minutes, from 00:00 to 24:00 (the end of a day).
	/// </summary>
	public class Time : IComparable
	{
		private int minutes;

		public Time(int hour) : this(hour, 0)
		{
		}

		public Time(int hour, int minute)
		{
			minutes = Math.Max(0, Math.Min(24 * 60, hour * 60 + minute));
		}

		public int Hour
		{
			get { return minutes / 60; }
		}

		public int Minute
		{
			get { return minutes % 60; }
		}

		/// <summary>
		/// Minutes since midnight.
		/// </summary>
		public int TotalMinutes
		{
			get { return minutes; }
		}

		public TimeSpan TimeOfDay
		{
			get { return TimeSpan.FromMinutes(minutes); }
		}

		public int CompareTo(object obj)
		{
			return minutes.CompareTo(((Time) obj).minutes);
		}

		public override bool Equals(object obj)
		{
			return obj is Time && ((Time) obj).minutes == minutes;
		}

		public override int GetHashCode()
		{
			return minutes;
		}

		/// <summary>
		/// "HH:mm", for example 08:00 or 24:00.
		/// </summary>
		public override string ToString()
		{
			return Hour.ToString("00", CultureInfo.InvariantCulture) + ":" + Minute.ToString("00", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Reads the "HH:mm" form of ToString.
		/// </summary>
		public static Time Parse(string text)
		{
			string[] parts = text.Split(':');
			int hour = int.Parse(parts[0], CultureInfo.InvariantCulture);
			int minute = parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 0;
			return new Time(hour, minute);
		}
	}
}
