using System;
using System.Collections;
using System.Xml;
using PelvoLin.ProcessModeler.Core.Simulation.Scenario;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.Graphic
{
	/// <summary>
	/// The simulation scenarios kept with the drawing.
	/// </summary>
	public partial class PMDrawing
	{
		/// <summary>
		/// Version written on the scenarios' XML; the reader accepts this one only.
		/// </summary>
		private const string SimulationScenariosVersion = "2.2.989";

		private ArrayList simulationScenarios = new ArrayList();
		private ArrayList defaultSimulationScenarios = new ArrayList();
		private SimulationScenario activeSimulationScenario;

		/// <summary>
		/// The drawing's own scenarios (stored with the document).
		/// </summary>
		public ArrayList SimulationScenarios
		{
			get { return simulationScenarios; }
			set { simulationScenarios = value ?? new ArrayList(); }
		}

		/// <summary>
		/// The factory default scenarios, used where the drawing has none of its own.
		/// </summary>
		public ArrayList DefaultSimulationScenarios
		{
			get { return defaultSimulationScenarios; }
			set { defaultSimulationScenarios = value ?? new ArrayList(); }
		}

		/// <summary>
		/// The scenario chosen for the next simulation: the one set, else the first own scenario,
		/// else the first default one.
		/// </summary>
		public SimulationScenario ActiveSimulationScenario
		{
			get
			{
				if (activeSimulationScenario != null)
				{
					return activeSimulationScenario;
				}
				if (simulationScenarios.Count > 0)
				{
					return (SimulationScenario) simulationScenarios[0];
				}
				if (defaultSimulationScenarios.Count > 0)
				{
					return (SimulationScenario) defaultSimulationScenarios[0];
				}
				return null;
			}
			set { activeSimulationScenario = value; }
		}

		public void AddSimulationScenario(SimulationScenario scenario)
		{
			if (scenario != null && !simulationScenarios.Contains(scenario))
			{
				simulationScenarios.Add(scenario);
			}
		}

		public void RemoveSimulationScenario(SimulationScenario scenario)
		{
			simulationScenarios.Remove(scenario);
			if (activeSimulationScenario == scenario)
			{
				activeSimulationScenario = null;
			}
		}

		public void ClearSimulationScenarios()
		{
			simulationScenarios.Clear();
			activeSimulationScenario = null;
		}

		/// <summary>
		/// The own or default scenario with the given id, null if there is none.
		/// </summary>
		public SimulationScenario GetSimulationScenarioById(string id)
		{
			if (id == null)
			{
				return null;
			}
			foreach (SimulationScenario scenario in simulationScenarios)
			{
				if (id == scenario.Id)
				{
					return scenario;
				}
			}
			foreach (SimulationScenario scenario in defaultSimulationScenarios)
			{
				if (id == scenario.Id)
				{
					return scenario;
				}
			}
			return null;
		}

		/// <summary>
		/// The pattern (e.g. "Scenario {0}") filled with the smallest number from 1 on that no
		/// own scenario has as its name; a pattern without {0} gets the number appended.
		/// </summary>
		public string GetAvailabeScenarioName(string pattern)
		{
			for (int number = 1; ; number++)
			{
				string name = String.Format(pattern, number);
				if (name == pattern)
				{
					// a pattern without a place for the number
					name = pattern + " " + number;
				}
				bool taken = false;
				foreach (SimulationScenario scenario in simulationScenarios)
				{
					if (name == scenario.Name)
					{
						taken = true;
						break;
					}
				}
				if (!taken)
				{
					return name;
				}
			}
		}

		/// <summary>
		/// The own scenarios as XML: a root with the version attribute and one child each.
		/// </summary>
		public XmlDocument GetSimulationScenariosAsXml()
		{
			XmlDocument document = new XmlDocument();
			XmlElement root = document.CreateElement("simulationScenarios");
			root.SetAttribute("version", SimulationScenariosVersion);
			document.AppendChild(root);
			foreach (SimulationScenario scenario in simulationScenarios)
			{
				root.AppendChild(scenario.ToXml(document));
			}
			return document;
		}
	}
}
