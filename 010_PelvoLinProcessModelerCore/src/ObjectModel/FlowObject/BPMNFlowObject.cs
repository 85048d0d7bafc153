using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Xml;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Simulation.Scenario;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject
{
	/// <summary>A flow object (activity, event, gateway): the pool it is in and the lanes that hold its shape.</summary>
	public abstract class BPMNFlowObject : BPMNElement
	{
		private BPMNPool pool;
		private BPMNPool exportPool;
		private ArrayList performerAssignments = new ArrayList();

		protected BPMNFlowObject(string typeName) : base(typeName)
		{
		}

		public BPMNPool GetPool()
		{
			return pool;
		}

		public bool HasPool()
		{
			return pool != null;
		}

		public void SetPool(BPMNPool pool)
		{
			this.pool = pool;
		}

		/// <summary>The pool an export puts the flow object in (when it differs from its own).</summary>
		public BPMNPool GetExportPool()
		{
			return exportPool ?? pool;
		}

		public void SetExportPool(BPMNPool pool)
		{
			exportPool = pool;
		}

		/// <summary>The lanes of the model whose shape holds a shape of the flow object, innermost last.</summary>
		public BPMNLane[] GetLanes()
		{
			ArrayList lanes = new ArrayList();
			if (ElementModel == null)
				return new BPMNLane[0];
			foreach (BPMNElement element in ElementModel.Elements)
			{
				BPMNLane lane = element as BPMNLane;
				if (lane == null)
					continue;
				bool inside = false;
				foreach (PMShape laneShape in lane.PMShapes)
					foreach (PMShape shape in PMShapes)
						if (shape.IsContainedIn(laneShape))
							inside = true;
				if (inside)
					lanes.Add(lane);
			}
			return (BPMNLane[])lanes.ToArray(typeof(BPMNLane));
		}

		/// <summary>The display text with the number the numbering gave the flow object in front.</summary>
		public string DisplayTextWithNumber
		{
			get
			{
				SystemDefinedAttribute number = GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.NUMBER);
				if (number == null || number.ValueAsString.Length == 0)
					return DisplayText;
				return number.ValueAsString + " " + DisplayText;
			}
		}

		#region Performer assignments

		/// <summary>The performer assignments of the flow object, one for each simulation scenario.</summary>
		public ArrayList GetPerformerAssignments()
		{
			return new ArrayList(performerAssignments);
		}

		/// <summary>The assignment for the scenario; null when the flow object has none for it.</summary>
		public PerformerAssignment GetPerformerAssignmentByScenario(SimulationScenario scenario)
		{
			foreach (PerformerAssignment assignment in performerAssignments)
				if (assignment.Scenario != null && assignment.Scenario.Equals(scenario))
					return assignment;
			return null;
		}

		/// <summary>Adds an assignment; one for the same scenario is replaced.</summary>
		public void AddPerformerAssignment(PerformerAssignment assignment)
		{
			UpdatePerformerAssignmentByScenario(assignment);
		}

		/// <summary>The assignment becomes the one for its scenario (added, or in place of the one there is).</summary>
		public void UpdatePerformerAssignmentByScenario(PerformerAssignment assignment)
		{
			if (assignment == null)
				return;
			PerformerAssignment existing = GetPerformerAssignmentByScenario(assignment.Scenario);
			if (existing != null)
				performerAssignments[performerAssignments.IndexOf(existing)] = assignment;
			else
				performerAssignments.Add(assignment);
			OnPerformerAssignmentsChanged();
		}

		public void RemovePerformerAssignment(PerformerAssignment assignment)
		{
			if (!performerAssignments.Contains(assignment))
				return;
			performerAssignments.Remove(assignment);
			OnPerformerAssignmentsChanged();
		}

		public void RemovePerformerAssignmentByScenario(SimulationScenario scenario)
		{
			RemovePerformerAssignment(GetPerformerAssignmentByScenario(scenario));
		}

		/// <summary>Replaces all assignments (without telling the Resource attribute).</summary>
		internal void SetPerformerAssignments(ICollection assignments)
		{
			performerAssignments = new ArrayList(assignments);
		}

		/// <summary>The assignments as "scenario: performer" texts, one a scenario, joined by "; ".</summary>
		internal string GetPerformerAssignmentsAsText()
		{
			StringBuilder text = new StringBuilder();
			foreach (PerformerAssignment assignment in performerAssignments)
			{
				if (text.Length > 0)
					text.Append("; ");
				text.Append(assignment.Scenario != null ? assignment.Scenario.Name : string.Empty);
				text.Append(": ");
				text.Append(assignment.Performer != null ? assignment.Performer.Name : string.Empty);
			}
			return text.ToString();
		}

		/// <summary>The Resource attribute keeps the assignments (see EncodePerformerAssignments).</summary>
		private void OnPerformerAssignmentsChanged()
		{
			SystemDefinedAttribute resource = GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Resource);
			if (resource != null)
				resource.Value = EncodePerformerAssignments();
		}

		/// <summary>
		/// The assignments as the Resource attribute keeps them: an XML element "assignments" with
		/// one "assignment" (scenario id, performer id, maximum and critical capacity, priority) each.
		/// </summary>
		internal string EncodePerformerAssignments()
		{
			XmlDocument document = new XmlDocument();
			XmlElement root = document.CreateElement("assignments");
			foreach (PerformerAssignment assignment in performerAssignments)
			{
				if (assignment.Scenario == null)
					continue;
				XmlElement element = document.CreateElement("assignment");
				element.SetAttribute("scenario", assignment.Scenario.Id);
				if (assignment.Performer != null)
					element.SetAttribute("performer", assignment.Performer.Id);
				element.SetAttribute("max", assignment.MaxCapacity.ToString(CultureInfo.InvariantCulture));
				element.SetAttribute("critical", assignment.CriticalCapacity.ToString(CultureInfo.InvariantCulture));
				element.SetAttribute("priority", assignment.Priority.PriorityNumber.ToString(CultureInfo.InvariantCulture));
				root.AppendChild(element);
			}
			return root.OuterXml;
		}

		/// <summary>
		/// The assignments a Resource attribute value keeps, for the scenarios of the drawing (an
		/// assignment for a scenario the drawing has not is dropped, a performer the scenario has
		/// not becomes none).
		/// </summary>
		internal static ArrayList DecodePerformerAssignments(string value, PMDrawing pmDrawing)
		{
			ArrayList result = new ArrayList();
			if (value == null || value.Trim().Length == 0 || pmDrawing == null)
				return result;
			XmlDocument document = new XmlDocument();
			document.LoadXml(value);
			foreach (XmlNode node in document.DocumentElement.ChildNodes)
			{
				XmlElement element = node as XmlElement;
				if (element == null || element.Name != "assignment")
					continue;
				SimulationScenario scenario = pmDrawing.GetSimulationScenarioById(element.GetAttribute("scenario"));
				if (scenario == null)
					continue;
				PerformerAssignment assignment = new PerformerAssignment(scenario);
				if (element.HasAttribute("performer"))
					assignment.Performer = scenario.GetPerformerById(element.GetAttribute("performer"));
				int number;
				if (int.TryParse(element.GetAttribute("max"), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
					assignment.MaxCapacity = number;
				if (int.TryParse(element.GetAttribute("critical"), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
					assignment.CriticalCapacity = number;
				if (int.TryParse(element.GetAttribute("priority"), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
					assignment.Priority = new SimulationPriority(number);
				result.Add(assignment);
			}
			return result;
		}

		#endregion

		/// <summary>The WebService attribute when it applies, else null.</summary>
		public BPMNAttribute GetWebService()
		{
			return GetAttributeByNameIfConditionsFulfilled("WebService", true);
		}
	}
}
