using System;
using System.Collections;
using System.Globalization;
using System.Xml;

namespace PelvoLin.ProcessModeler.Core.Simulation.Scenario
{
	/// <summary>
	/// A resource of a scenario that carries out activities: a single resource or a group of
	/// them. It has costs per hour and per use, works in its shifts (Monday to Friday 8 to 16
	/// unless set), and collects during a simulation the footprints of the activities it worked
	/// on. Two performers with the same id are equal.
	/// </summary>
	public abstract class Performer
	{
		private static ArrayList organizationUnits = new ArrayList();

		private string id = Guid.NewGuid().ToString();
		private string name;
		private string description = string.Empty;
		private string organizationUnit = string.Empty;
		private double costPerHour = 0;
		private double costPerUse = 0;
		private bool isHuman = false;
		private bool isDefaultPerformer = false;
		private ArrayList shifts;
		private SimulationScenario scenario;

		// Results of the last simulation run.
		private ArrayList footPrints = new ArrayList();
		private double effectiveSeconds = 0;
		private double memberSeconds = 0;

		protected Performer(string name)
		{
			this.name = name == null ? string.Empty : name;
		}

		public string Id
		{
			get { return id; }
		}

		public string Name
		{
			get { return name; }
			set { name = value == null ? string.Empty : value; }
		}

		public string Description
		{
			get { return description; }
			set { description = value == null ? string.Empty : value; }
		}

		/// <summary>
		/// The organisation unit; each unit given to a performer is added to OrganizationUnits.
		/// </summary>
		public string OrganizationUnit
		{
			get { return organizationUnit; }
			set
			{
				organizationUnit = value == null ? string.Empty : value.Trim();
				if (organizationUnit.Length > 0 && !organizationUnits.Contains(organizationUnit))
				{
					organizationUnits.Add(organizationUnit);
					organizationUnits.Sort();
				}
			}
		}

		/// <summary>
		/// The organisation units known so far, sorted, for choosing one.
		/// </summary>
		public static ICollection OrganizationUnits
		{
			get { return ArrayList.ReadOnly(organizationUnits); }
		}

		public double CostPerHour
		{
			get { return costPerHour; }
			set { costPerHour = value; }
		}

		public double CostPerUse
		{
			get { return costPerUse; }
			set { costPerUse = value; }
		}

		public virtual bool IsHuman
		{
			get { return isHuman; }
			set { isHuman = value; }
		}

		public bool IsDefaultPerformer
		{
			get { return isDefaultPerformer; }
			set { isDefaultPerformer = value; }
		}

		/// <summary>
		/// The scenario the performer belongs to; set when it is added to one.
		/// </summary>
		public SimulationScenario Scenario
		{
			get { return scenario; }
			set { scenario = value; }
		}

		/// <summary>
		/// The shifts set for the performer; null when none are set (the default shifts apply).
		/// </summary>
		public virtual ArrayList Shifts
		{
			get { return shifts; }
			set { shifts = value; }
		}

		public void ClearShifts()
		{
			shifts = null;
		}

		/// <summary>
		/// Monday to Friday from 8 to 16.
		/// </summary>
		public ArrayList DefaultShifts
		{
			get
			{
				ArrayList defaultShifts = new ArrayList();
				for (int day = 0; day < 5; day++)
				{
					defaultShifts.Add(new Shift(Shift.GetDayOfWeekByDayNumber(day), new Time(8), new Time(16), 1d));
				}
				return defaultShifts;
			}
		}

		public virtual ArrayList ShiftsOrDefaultShifts
		{
			get { return (shifts != null && shifts.Count > 0) ? shifts : DefaultShifts; }
		}

		/// <summary>
		/// Working hours of a week of the given shifts.
		/// </summary>
		public double GetWorkingHours(ArrayList shifts)
		{
			double hours = 0;
			if (shifts != null)
			{
				foreach (Shift shift in shifts)
				{
					hours += shift.WorkingHours;
				}
			}
			return hours;
		}

		/// <summary>
		/// The hours the performer could have worked between start and end, by its shifts.
		/// </summary>
		public double GetTheoreticWorkingDuration(DateTime start, DateTime end)
		{
			double hours = 0;
			if (end <= start)
			{
				return 0;
			}
			ArrayList weekShifts = ShiftsOrDefaultShifts;
			for (DateTime day = start.Date; day < end; day = day.AddDays(1))
			{
				foreach (Shift shift in weekShifts)
				{
					if (shift.DayOfWeek != day.DayOfWeek)
					{
						continue;
					}
					DateTime from = day + shift.From.TimeOfDay;
					DateTime to = day + shift.To.TimeOfDay;
					if (from < start)
					{
						from = start;
					}
					if (to > end)
					{
						to = end;
					}
					if (to > from)
					{
						hours += (to - from).TotalHours * shift.Availability;
					}
				}
			}
			return hours;
		}

		/// <summary>
		/// When work of the given length that starts at start ends, working only in the shifts.
		/// Without any working hour in its shifts, the performer works around the clock.
		/// </summary>
		public DateTime GetEndOfWork(DateTime start, TimeSpan work)
		{
			ArrayList weekShifts = ShiftsOrDefaultShifts;
			if (GetWorkingHours(weekShifts) <= 0)
			{
				return start + work;
			}
			double remaining = work.TotalSeconds;
			DateTime now = start;
			if (remaining <= 0)
			{
				return now;
			}
			// At most one period per shift and day; a week without working hours was excluded.
			for (int i = 0; i < 100000; i++)
			{
				DateTime periodStart, periodEnd;
				double availability;
				if (!NextPeriod(weekShifts, now, out periodStart, out periodEnd, out availability))
				{
					return now + TimeSpan.FromSeconds(remaining);
				}
				double capacity = (periodEnd - periodStart).TotalSeconds * availability;
				if (capacity >= remaining)
				{
					return periodStart + TimeSpan.FromSeconds(remaining / availability);
				}
				remaining -= capacity;
				now = periodEnd;
			}
			return now + TimeSpan.FromSeconds(remaining);
		}

		/// <summary>
		/// The earliest moment from now on at which the performer works.
		/// </summary>
		public DateTime GetNextWorkingTime(DateTime now)
		{
			ArrayList weekShifts = ShiftsOrDefaultShifts;
			DateTime periodStart, periodEnd;
			double availability;
			if (GetWorkingHours(weekShifts) <= 0 || !NextPeriod(weekShifts, now, out periodStart, out periodEnd, out availability))
			{
				return now;
			}
			return periodStart;
		}

		// The next working period (with some availability) that ends after now, cut to begin at now.
		private static bool NextPeriod(ArrayList weekShifts, DateTime now, out DateTime periodStart, out DateTime periodEnd, out double availability)
		{
			periodStart = DateTime.MaxValue;
			periodEnd = DateTime.MaxValue;
			availability = 0;
			for (int d = 0; d <= 7; d++)
			{
				DateTime day = now.Date.AddDays(d);
				foreach (Shift shift in weekShifts)
				{
					if (shift.DayOfWeek != day.DayOfWeek || shift.Availability <= 0)
					{
						continue;
					}
					DateTime from = day + shift.From.TimeOfDay;
					DateTime to = day + shift.To.TimeOfDay;
					if (to <= now || to <= from)
					{
						continue;
					}
					if (from < now)
					{
						from = now;
					}
					if (from < periodStart)
					{
						periodStart = from;
						periodEnd = to;
						availability = shift.Availability;
					}
				}
				if (periodStart != DateTime.MaxValue)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The footprints (activity executions) the performer worked on in the last run.
		/// </summary>
		public ArrayList FootPrints
		{
			get { return footPrints; }
		}

		/// <summary>
		/// The hours the performer worked in the last run, on its own and as a member of groups.
		/// </summary>
		public double GetEffectiveWorkingDuration()
		{
			return (effectiveSeconds + memberSeconds) / 3600.0;
		}

		/// <summary>
		/// Cost of the hours worked on its own (work in a group is paid at the group's rates).
		/// </summary>
		public double TimeBasedCost
		{
			get { return costPerHour * effectiveSeconds / 3600.0; }
		}

		/// <summary>
		/// Cost of the uses: one use per footprint.
		/// </summary>
		public double UseBasedCost
		{
			get { return costPerUse * footPrints.Count; }
		}

		public double TotalCost
		{
			get { return TimeBasedCost + UseBasedCost; }
		}

		/// <summary>
		/// Records that the performer carried out an activity execution for the given working time.
		/// </summary>
		internal void AddUse(object footPrint, TimeSpan workingTime)
		{
			footPrints.Add(footPrint);
			effectiveSeconds += workingTime.TotalSeconds;
		}

		/// <summary>
		/// Records working time the performer spent as a member of a group.
		/// </summary>
		internal void AddMemberWork(TimeSpan workingTime)
		{
			memberSeconds += workingTime.TotalSeconds;
		}

		/// <summary>
		/// Forgets the results of an earlier run.
		/// </summary>
		public void ResetStatistics()
		{
			footPrints.Clear();
			effectiveSeconds = 0;
			memberSeconds = 0;
		}

		/// <summary>
		/// Reads a cost or number as the user typed it (current culture, else invariant); 0 when
		/// it is no number.
		/// </summary>
		public static double ConvertToDouble(string text)
		{
			double value;
			if (text == null)
			{
				return 0;
			}
			if (double.TryParse(text.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out value)
				|| double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				return value;
			}
			return 0;
		}

		/// <summary>
		/// A copy with a new id and without results; it belongs to no scenario until added to one.
		/// </summary>
		public Performer Clone()
		{
			Performer clone = (Performer) MemberwiseClone();
			clone.id = Guid.NewGuid().ToString();
			clone.scenario = null;
			clone.CopyParts(this);
			return clone;
		}

		/// <summary>
		/// A copy that keeps the id.
		/// </summary>
		internal Performer CloneWithId()
		{
			Performer clone = Clone();
			clone.id = id;
			return clone;
		}

		protected virtual void CopyParts(Performer original)
		{
			shifts = original.shifts == null ? null : new ArrayList(original.shifts);
			footPrints = new ArrayList();
			effectiveSeconds = 0;
			memberSeconds = 0;
		}

		public override bool Equals(object obj)
		{
			return obj is Performer && ((Performer) obj).id == id;
		}

		public override int GetHashCode()
		{
			return id.GetHashCode();
		}

		public override string ToString()
		{
			return name;
		}

		/// <summary>
		/// The name, with the organisation unit in brackets when withOrganizationUnit is set and
		/// the performer has one.
		/// </summary>
		public string ToString(bool withOrganizationUnit)
		{
			if (withOrganizationUnit && organizationUnit.Length > 0)
			{
				return name + " (" + organizationUnit + ")";
			}
			return name;
		}

		internal virtual XmlElement ToXml(XmlDocument document)
		{
			XmlElement element = document.CreateElement("performer");
			element.SetAttribute("type", "single");
			element.SetAttribute("id", id);
			element.SetAttribute("name", name);
			element.SetAttribute("description", description);
			element.SetAttribute("organizationUnit", organizationUnit);
			element.SetAttribute("costPerHour", costPerHour.ToString(CultureInfo.InvariantCulture));
			element.SetAttribute("costPerUse", costPerUse.ToString(CultureInfo.InvariantCulture));
			element.SetAttribute("isHuman", isHuman.ToString());
			element.SetAttribute("isDefault", isDefaultPerformer.ToString());
			if (shifts != null)
			{
				XmlElement shiftsElement = document.CreateElement("shifts");
				foreach (Shift shift in shifts)
				{
					shiftsElement.AppendChild(shift.ToXml(document));
				}
				element.AppendChild(shiftsElement);
			}
			return element;
		}

		internal void ReadXml(XmlElement element)
		{
			if (element.HasAttribute("id"))
			{
				id = element.GetAttribute("id");
			}
			Name = element.GetAttribute("name");
			Description = element.GetAttribute("description");
			OrganizationUnit = element.GetAttribute("organizationUnit");
			costPerHour = ReadDouble(element, "costPerHour");
			costPerUse = ReadDouble(element, "costPerUse");
			isHuman = element.GetAttribute("isHuman") == Boolean.TrueString;
			isDefaultPerformer = element.GetAttribute("isDefault") == Boolean.TrueString;
			XmlElement shiftsElement = element["shifts"];
			if (shiftsElement != null)
			{
				shifts = new ArrayList();
				foreach (XmlNode node in shiftsElement.ChildNodes)
				{
					if (node is XmlElement && node.Name == "shift")
					{
						shifts.Add(Shift.FromXml((XmlElement) node));
					}
				}
			}
		}

		internal static double ReadDouble(XmlElement element, string name)
		{
			double value;
			if (double.TryParse(element.GetAttribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				return value;
			}
			return 0;
		}
	}

	/// <summary>
	/// A single resource, for example a clerk or a machine.
	/// </summary>
	public class SinglePerformer : Performer
	{
		public SinglePerformer(string name) : base(name)
		{
		}
	}
}
