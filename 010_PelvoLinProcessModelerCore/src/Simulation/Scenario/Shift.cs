using System;
using System.Collections;
using System.Globalization;
using System.Xml;

namespace PelvoLin.ProcessModeler.Core.Simulation.Scenario
{
	/// <summary>
	/// A period of a weekday in which a performer works, with its availability (1 = fully
	/// available, 0 = absent). A week of shifts is also kept as a 7 x 24 table of hours, Monday
	/// first.
	/// </summary>
	public class Shift
	{
		private DayOfWeek dayOfWeek;
		private Time from;
		private Time to;
		private double availability;

		public Shift(DayOfWeek dayOfWeek, Time from, Time to, double availability)
		{
			this.dayOfWeek = dayOfWeek;
			this.from = from;
			this.to = to;
			this.availability = availability;
		}

		public DayOfWeek DayOfWeek
		{
			get { return dayOfWeek; }
		}

		public Time From
		{
			get { return from; }
		}

		public Time To
		{
			get { return to; }
		}

		public double Availability
		{
			get { return availability; }
		}

		/// <summary>
		/// Working hours of the shift: its length times its availability.
		/// </summary>
		public double WorkingHours
		{
			get { return Math.Max(0, to.TotalMinutes - from.TotalMinutes) / 60.0 * availability; }
		}

		/// <summary>
		/// "Monday 08:00 - 09:00 (100 %)" in the current culture's day names.
		/// </summary>
		public override string ToString()
		{
			return GetLocalizedDayOfWeek(dayOfWeek) + " " + from + " - " + to + " ("
				+ (availability * 100).ToString("0", CultureInfo.CurrentCulture) + " %)";
		}

		public static string GetLocalizedDayOfWeek(DayOfWeek dayOfWeek)
		{
			return CultureInfo.CurrentUICulture.DateTimeFormat.GetDayName(dayOfWeek);
		}

		/// <summary>
		/// The weekday of a row of the hour table: 0 is Monday, 6 is Sunday.
		/// </summary>
		public static DayOfWeek GetDayOfWeekByDayNumber(int dayNumber)
		{
			return (DayOfWeek) ((dayNumber + 1) % 7);
		}

		/// <summary>
		/// The row of the hour table of a weekday: Monday 0 ... Sunday 6.
		/// </summary>
		public static int GetDayNumberByDayOfWeek(DayOfWeek dayOfWeek)
		{
			return ((int) dayOfWeek + 6) % 7;
		}

		/// <summary>
		/// The hour table of shifts: an hour is set when a shift with some availability covers it.
		/// </summary>
		public static bool[,] GetShiftBoolArrayByArrayList(ArrayList shifts)
		{
			bool[,] table = new bool[7, 24];
			if (shifts == null)
			{
				return table;
			}
			foreach (Shift shift in shifts)
			{
				if (shift.availability <= 0)
				{
					continue;
				}
				int day = GetDayNumberByDayOfWeek(shift.dayOfWeek);
				for (int hour = shift.from.Hour; hour < 24 && hour * 60 < shift.to.TotalMinutes; hour++)
				{
					table[day, hour] = true;
				}
			}
			return table;
		}

		/// <summary>
		/// The shifts of an hour table: one fully available shift for each run of set hours.
		/// </summary>
		public static ArrayList GetShiftArrayListByBoolArray(bool[,] table)
		{
			ArrayList shifts = new ArrayList();
			for (int day = 0; day < 7; day++)
			{
				int hour = 0;
				while (hour < 24)
				{
					if (!table[day, hour])
					{
						hour++;
						continue;
					}
					int start = hour;
					while (hour < 24 && table[day, hour])
					{
						hour++;
					}
					shifts.Add(new Shift(GetDayOfWeekByDayNumber(day), new Time(start), new Time(hour), 1d));
				}
			}
			return shifts;
		}

		public XmlElement ToXml(XmlDocument document)
		{
			XmlElement element = document.CreateElement("shift");
			element.SetAttribute("day", dayOfWeek.ToString());
			element.SetAttribute("from", from.ToString());
			element.SetAttribute("to", to.ToString());
			element.SetAttribute("availability", availability.ToString(CultureInfo.InvariantCulture));
			return element;
		}

		public static Shift FromXml(XmlElement element)
		{
			DayOfWeek day = (DayOfWeek) Enum.Parse(typeof(DayOfWeek), element.GetAttribute("day"));
			double availability = 1d;
			if (element.HasAttribute("availability"))
			{
				availability = double.Parse(element.GetAttribute("availability"), CultureInfo.InvariantCulture);
			}
			return new Shift(day, Time.Parse(element.GetAttribute("from")), Time.Parse(element.GetAttribute("to")), availability);
		}
	}
}
