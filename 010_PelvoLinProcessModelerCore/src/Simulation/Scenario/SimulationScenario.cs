using System;
using System.Collections;
using System.Globalization;
using System.Xml;

namespace PelvoLin.ProcessModeler.Core.Simulation.Scenario
{
	/// <summary>
	/// A set of performers with their numbers of units (capacity), under which a process is
	/// simulated. One human and one non-human performer are the defaults for activities without
	/// an assignment. Two scenarios with the same id are equal.
	/// </summary>
	public class SimulationScenario
	{
		/// <summary>
		/// Originals (scenarios and performers) mapped to the list of their copies made since the
		/// map was last reset, so that assignments can be carried over to the copies.
		/// </summary>
		private static Hashtable cloneMap = new Hashtable();

		private string id = Guid.NewGuid().ToString();
		private string name;
		private bool isDefaultScenario = false;
		private ArrayList performers = new ArrayList();
		private Hashtable capacities = new Hashtable();

		public SimulationScenario(string name)
		{
			this.name = name == null ? string.Empty : name;
		}

		public static Hashtable CloneMap
		{
			get { return cloneMap; }
			set { cloneMap = value == null ? new Hashtable() : value; }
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

		public bool IsDefaultScenario
		{
			get { return isDefaultScenario; }
			set { isDefaultScenario = value; }
		}

		/// <summary>
		/// All performers, single and groups, in the order they were added.
		/// </summary>
		public ArrayList Performers
		{
			get { return performers; }
		}

		/// <summary>
		/// Each performer mapped to its number of units.
		/// </summary>
		public Hashtable PerformersWithCapacity
		{
			get { return capacities; }
		}

		public ArrayList HumanPerformers
		{
			get { return Select(true); }
		}

		public ArrayList NonHumanPerformers
		{
			get { return Select(false); }
		}

		/// <summary>
		/// The single performers (no groups), in the order they were added.
		/// </summary>
		public ArrayList SinglePerformers
		{
			get { return SelectOfType(typeof(SinglePerformer)); }
		}

		/// <summary>
		/// The group performers, in the order they were added.
		/// </summary>
		public ArrayList GroupPerformers
		{
			get { return SelectOfType(typeof(GroupPerformer)); }
		}

		private ArrayList SelectOfType(Type type)
		{
			ArrayList result = new ArrayList();
			foreach (Performer performer in performers)
			{
				if (type.IsInstanceOfType(performer))
				{
					result.Add(performer);
				}
			}
			return result;
		}

		private ArrayList Select(bool human)
		{
			ArrayList result = new ArrayList();
			foreach (Performer performer in performers)
			{
				if (performer.IsHuman == human)
				{
					result.Add(performer);
				}
			}
			return result;
		}

		public bool HasHumanPerformers()
		{
			return HumanPerformers.Count > 0;
		}

		public bool HasNonHumanPerformers()
		{
			return NonHumanPerformers.Count > 0;
		}

		public bool HasDefaultHumanPerformer()
		{
			return DefaultHumanPerformer != null;
		}

		public bool HasDefaultNonHumanPerformer()
		{
			return DefaultNonHumanPerformer != null;
		}

		/// <summary>
		/// The human performer marked as default, null if there is none.
		/// </summary>
		public Performer DefaultHumanPerformer
		{
			get { return FindDefault(true); }
		}

		public Performer DefaultNonHumanPerformer
		{
			get { return FindDefault(false); }
		}

		private Performer FindDefault(bool human)
		{
			foreach (Performer performer in performers)
			{
				if (performer.IsHuman == human && performer.IsDefaultPerformer)
				{
					return performer;
				}
			}
			return null;
		}

		/// <summary>
		/// Makes the performer the default human performer; the other human performers are no
		/// longer default.
		/// </summary>
		public void SetDefaultHumanPerformer(Performer performer)
		{
			SetDefault(performer, true);
		}

		public void SetDefaultNonHumanPerformer(Performer performer)
		{
			SetDefault(performer, false);
		}

		private void SetDefault(Performer defaultPerformer, bool human)
		{
			foreach (Performer performer in performers)
			{
				if (performer.IsHuman == human)
				{
					performer.IsDefaultPerformer = performer.Equals(defaultPerformer);
				}
			}
		}

		/// <summary>
		/// Adds the performer with the given number of units and makes it belong to this scenario;
		/// a performer already in the scenario only gets the new number.
		/// </summary>
		public void AddPerformer(Performer performer, double capacity)
		{
			if (!performers.Contains(performer))
			{
				performers.Add(performer);
			}
			capacities[performer] = capacity;
			performer.Scenario = this;
		}

		/// <summary>
		/// Removes the performer, also from the groups that have it as a member.
		/// </summary>
		public void RemovePerformer(Performer performer)
		{
			performers.Remove(performer);
			capacities.Remove(performer);
			foreach (Performer other in performers)
			{
				if (other is GroupPerformer)
				{
					((GroupPerformer) other).RemovePerformer(performer);
				}
			}
		}

		public void UpdateCapacity(Performer performer, double capacity)
		{
			if (performers.Contains(performer))
			{
				capacities[performer] = Math.Max(0, capacity);
			}
		}

		/// <summary>
		/// The performer's own number of units in the scenario.
		/// </summary>
		public double GetCapacityAsDouble(Performer performer)
		{
			return capacities.Contains(performer) ? (double) capacities[performer] : 0d;
		}

		/// <summary>
		/// All units of the performer: its own units plus, for each group with it as a member,
		/// the group's units times the member's units in the group. A group's total is its own
		/// number.
		/// </summary>
		public double GetTotalCapacityAsDouble(Performer performer)
		{
			double total = GetCapacityAsDouble(performer);
			if (performer is GroupPerformer)
			{
				return total;
			}
			foreach (Performer other in performers)
			{
				if (other is GroupPerformer && ((GroupPerformer) other).ContainsPerformer(performer))
				{
					total += GetCapacityAsDouble(other) * ((GroupPerformer) other).GetCapacity(performer);
				}
			}
			return total;
		}

		public Performer GetPerformerById(string performerId)
		{
			foreach (Performer performer in performers)
			{
				if (performer.Id == performerId)
				{
					return performer;
				}
			}
			return null;
		}

		/// <summary>
		/// The first name made from the pattern (a format with {0} for a number, counted from 1)
		/// that no performer of the scenario has, ignoring case.
		/// </summary>
		public string GetAvailabePerformerName(string pattern)
		{
			if (pattern == null || pattern.IndexOf("{0}") < 0)
			{
				pattern = (pattern == null ? string.Empty : pattern) + " {0}";
			}
			for (int number = 1; ; number++)
			{
				string candidate = string.Format(pattern, number);
				bool used = false;
				foreach (Performer performer in performers)
				{
					if (String.Compare(performer.Name, candidate, StringComparison.CurrentCultureIgnoreCase) == 0)
					{
						used = true;
						break;
					}
				}
				if (!used)
				{
					return candidate;
				}
			}
		}

		/// <summary>
		/// A copy with new ids for itself and its performers, registered in the clone map.
		/// </summary>
		public SimulationScenario Clone()
		{
			return Clone(false, true);
		}

		/// <summary>
		/// A copy of the scenario with copies of its performers (the groups' members are the
		/// copies too). keepIds keeps the ids of the scenario and performers (a working copy that
		/// stands for the original); registerClones adds the copies to the clone map.
		/// </summary>
		public SimulationScenario Clone(bool keepIds, bool registerClones)
		{
			SimulationScenario clone = new SimulationScenario(name);
			if (keepIds)
			{
				clone.id = id;
			}
			clone.isDefaultScenario = isDefaultScenario;
			foreach (Performer performer in performers)
			{
				Performer performerClone = keepIds ? performer.CloneWithId() : performer.Clone();
				clone.AddPerformer(performerClone, GetCapacityAsDouble(performer));
				if (registerClones)
				{
					Register(performer, performerClone);
				}
			}
			// Members: the copies of the original members, found by position.
			for (int i = 0; i < performers.Count; i++)
			{
				if (performers[i] is GroupPerformer)
				{
					GroupPerformer original = (GroupPerformer) performers[i];
					GroupPerformer copy = (GroupPerformer) clone.performers[i];
					foreach (Performer member in original.Performers)
					{
						copy.RemovePerformer(member);
						int index = performers.IndexOf(member);
						if (index >= 0)
						{
							copy.AddPerformer((Performer) clone.performers[index], original.GetCapacity(member));
						}
					}
				}
			}
			if (registerClones)
			{
				Register(this, clone);
			}
			return clone;
		}

		private static void Register(object original, object clone)
		{
			ArrayList clones = (ArrayList) cloneMap[original];
			if (clones == null)
			{
				clones = new ArrayList();
				cloneMap[original] = clones;
			}
			clones.Add(clone);
		}

		/// <summary>
		/// Forgets the results of an earlier simulation run of all performers.
		/// </summary>
		public void ResetStatistics()
		{
			foreach (Performer performer in performers)
			{
				performer.ResetStatistics();
			}
		}

		public override bool Equals(object obj)
		{
			return obj is SimulationScenario && ((SimulationScenario) obj).id == id;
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
		/// The scenario as one "scenario" element with its performers.
		/// </summary>
		public XmlElement ToXml(XmlDocument document)
		{
			XmlElement element = document.CreateElement("scenario");
			element.SetAttribute("id", id);
			element.SetAttribute("name", name);
			element.SetAttribute("isDefault", isDefaultScenario.ToString());
			foreach (Performer performer in performers)
			{
				XmlElement performerElement = performer.ToXml(document);
				performerElement.SetAttribute("capacity", GetCapacityAsDouble(performer).ToString(CultureInfo.InvariantCulture));
				element.AppendChild(performerElement);
			}
			return element;
		}

		/// <summary>
		/// Reads a scenario written by ToXml; null for any other node.
		/// </summary>
		public static SimulationScenario FromXml(XmlNode node)
		{
			XmlElement element = node as XmlElement;
			if (element == null || element.Name != "scenario")
			{
				return null;
			}
			SimulationScenario scenario = new SimulationScenario(element.GetAttribute("name"));
			if (element.HasAttribute("id"))
			{
				scenario.id = element.GetAttribute("id");
			}
			scenario.isDefaultScenario = element.GetAttribute("isDefault") == Boolean.TrueString;
			ArrayList groupElements = new ArrayList();
			foreach (XmlNode child in element.ChildNodes)
			{
				XmlElement performerElement = child as XmlElement;
				if (performerElement == null || performerElement.Name != "performer")
				{
					continue;
				}
				Performer performer;
				if (performerElement.GetAttribute("type") == "group")
				{
					performer = new GroupPerformer(null);
					groupElements.Add(performerElement);
				}
				else
				{
					performer = new SinglePerformer(null);
				}
				performer.ReadXml(performerElement);
				scenario.AddPerformer(performer, Performer.ReadDouble(performerElement, "capacity"));
			}
			foreach (XmlElement groupElement in groupElements)
			{
				((GroupPerformer) scenario.GetPerformerById(groupElement.GetAttribute("id"))).ReadMembers(groupElement, scenario);
			}
			return scenario;
		}
	}
}
