using System;
using System.Collections;
using System.Globalization;
using System.Xml;

namespace PelvoLin.ProcessModeler.Core.Simulation.Scenario
{
	/// <summary>
	/// A group of single performers of the same scenario: a team that needs all its members
	/// together (UseAllResources), each with a number of units, or a pool from which any one
	/// member does the work (UseOneResource). The group works when its members work: all of them
	/// for a team, any of them for a pool.
	/// </summary>
	public class GroupPerformer : Performer
	{
		private ArrayList performers = new ArrayList();
		private Hashtable capacities = new Hashtable();
		private bool useAllResources = true;

		public GroupPerformer(string name) : base(name)
		{
		}

		/// <summary>
		/// The members, in the order they were added.
		/// </summary>
		public ArrayList Performers
		{
			get { return performers; }
		}

		public bool UseAllResources
		{
			get { return useAllResources; }
			set { useAllResources = value; }
		}

		public bool UseOneResource
		{
			get { return !useAllResources; }
			set { useAllResources = !value; }
		}

		/// <summary>
		/// Adds a member with one unit; a member is in the group at most once.
		/// </summary>
		public void AddPerformer(Performer performer)
		{
			AddPerformer(performer, 1d);
		}

		public void AddPerformer(Performer performer, double capacity)
		{
			if (performer == null || performer == this || ContainsPerformer(performer))
			{
				return;
			}
			performers.Add(performer);
			capacities[performer] = capacity;
		}

		public void RemovePerformer(Performer performer)
		{
			int index = performers.IndexOf(performer);
			if (index >= 0)
			{
				performers.RemoveAt(index);
				capacities.Remove(performer);
			}
		}

		public bool ContainsPerformer(Performer performer)
		{
			return performers.Contains(performer);
		}

		/// <summary>
		/// The units of the member the group takes; 0 for a non-member.
		/// </summary>
		public double GetCapacity(Performer performer)
		{
			return capacities.Contains(performer) ? (double) capacities[performer] : 0d;
		}

		public string GetCapacityAsString(Performer performer)
		{
			return GetCapacity(performer).ToString(CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Sets the units of a member from the user's text; text that is no number, or a negative
		/// number, leaves the units as they were. Units are whole numbers.
		/// </summary>
		public void UpdateCapacity(Performer performer, string text)
		{
			if (!ContainsPerformer(performer))
			{
				return;
			}
			double value;
			if (text != null && double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out value) && value >= 0)
			{
				capacities[performer] = Math.Round(value);
			}
		}

		/// <summary>
		/// Worked out from the members' shifts: the hours all members work for a team, the hours
		/// any member works for a pool; the default shifts for a group without members.
		/// </summary>
		public override ArrayList ShiftsOrDefaultShifts
		{
			get
			{
				if (performers.Count == 0)
				{
					return base.ShiftsOrDefaultShifts;
				}
				bool[,] table = null;
				foreach (Performer member in performers)
				{
					bool[,] memberTable = Shift.GetShiftBoolArrayByArrayList(member.ShiftsOrDefaultShifts);
					if (table == null)
					{
						table = memberTable;
						continue;
					}
					for (int day = 0; day < 7; day++)
					{
						for (int hour = 0; hour < 24; hour++)
						{
							table[day, hour] = useAllResources ? table[day, hour] && memberTable[day, hour] : table[day, hour] || memberTable[day, hour];
						}
					}
				}
				return Shift.GetShiftArrayListByBoolArray(table);
			}
		}

		protected override void CopyParts(Performer original)
		{
			base.CopyParts(original);
			GroupPerformer group = (GroupPerformer) original;
			performers = new ArrayList(group.performers);
			capacities = (Hashtable) group.capacities.Clone();
		}

		internal override XmlElement ToXml(XmlDocument document)
		{
			XmlElement element = base.ToXml(document);
			element.SetAttribute("type", "group");
			element.SetAttribute("useAll", useAllResources.ToString());
			foreach (Performer member in performers)
			{
				XmlElement memberElement = document.CreateElement("member");
				memberElement.SetAttribute("id", member.Id);
				memberElement.SetAttribute("capacity", GetCapacity(member).ToString(CultureInfo.InvariantCulture));
				element.AppendChild(memberElement);
			}
			return element;
		}

		/// <summary>
		/// Adds the members an element written by ToXml names, from the scenario's performers.
		/// </summary>
		internal void ReadMembers(XmlElement element, SimulationScenario scenario)
		{
			useAllResources = element.GetAttribute("useAll") != Boolean.FalseString;
			foreach (XmlNode node in element.ChildNodes)
			{
				if (node is XmlElement && node.Name == "member")
				{
					Performer member = scenario.GetPerformerById(((XmlElement) node).GetAttribute("id"));
					if (member != null)
					{
						AddPerformer(member, ReadDouble((XmlElement) node, "capacity"));
					}
				}
			}
		}
	}
}
