/*
 * Tests that a drawing keeps its own simulation scenarios apart from a default list. Only its own
 * scenarios are written to the versioned XML, while lookup by id searches both lists. The first
 * own scenario is the active one, and the defaults take over once none is left. With "Scenario 1"
 * taken, GetAvailabeScenarioName fills the pattern to "Scenario 2".
 */
using System.Collections;
using System.Xml;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.Simulation.Scenario;
using Xunit;

namespace ProcessModeler.Tests.Core.Graphic
{
	public class DrawingScenarioTests
	{
		[Fact]
		public void ScenariosAreStoredAsVersionedXmlAndFoundAmongOwnAndDefaults()
		{
			// the add-in stores the drawing's scenarios as this XML and reads back version 2.2.989 only
			PMDrawing drawing = new PMDrawing();
			SimulationScenario own = new SimulationScenario("Scenario 1");
			SimulationScenario factory = new SimulationScenario("Default");
			drawing.AddSimulationScenario(own);
			drawing.DefaultSimulationScenarios = new ArrayList { factory };

			XmlElement root = drawing.GetSimulationScenariosAsXml().DocumentElement;
			Assert.Equal("2.2.989", root.GetAttribute("version"));
			// Only the drawing's own scenario is written; the default one stays out of the XML.
			Assert.Equal(1, root.ChildNodes.Count);
			Assert.Equal(own.Id, SimulationScenario.FromXml(root.ChildNodes[0]).Id);

			Assert.Same(factory, drawing.GetSimulationScenarioById(factory.Id));
			Assert.Same(own, drawing.ActiveSimulationScenario);
			Assert.Equal("Scenario 2", drawing.GetAvailabeScenarioName("Scenario {0}"));

			drawing.RemoveSimulationScenario(own);
			Assert.Null(drawing.GetSimulationScenarioById(own.Id));
			// With no own scenario left, the default becomes active.
			Assert.Same(factory, drawing.ActiveSimulationScenario);
		}
	}
}
