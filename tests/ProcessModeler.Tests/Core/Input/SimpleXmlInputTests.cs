/*
 * Tests reading the simple XML diagram format and writing it back out. In the bpmn section,
 * elements carry typed attributes and refer to each other by id. The user section attaches nested
 * user attributes with hyperlinks to an element by ref-id, and the system section attaches system
 * attributes with a format. The first test reads a fixed string. The second builds a diagram with
 * its graphics in code and writes the diagram and graphics nodes with SimpleXmlOutput. It reads
 * both back with SimpleXmlInput and checks that names, links, attribute values, shape geometry and
 * connector glue survive.
 */
using System.Collections;
using System.Drawing;
using PelvoLin.ProcessModeler.Core.Input;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Output;
using Xunit;

namespace ProcessModeler.Tests.Core.Input
{
	public class SimpleXmlInputTests
	{
		/// <summary>
		/// The pool points to process proc, which lists five graphical elements. Flows name their
		/// ends by id; Owner has a nested Phone attribute and a hyperlink; KPICost is a Float with
		/// Currency format.
		/// </summary>
		private const string Xml =
			"<diagram version=\"5.0.1200\" edition=\"Standard\">" +
			" <bpmn>" +
			"  <element type=\"Pool\"><attribute name=\"Id\" type=\"String\" value=\"pool\"/><attribute name=\"Name\" type=\"String\" value=\"Sales\"/>" +
			"   <attribute name=\"Process\" type=\"Process\" value=\"proc\"/></element>" +
			"  <element type=\"Process\"><attribute name=\"Id\" type=\"String\" value=\"proc\"/>" +
			"   <attribute name=\"GraphicalElements\" type=\"StartEvent\" value=\"s\"/>" +
			"   <attribute name=\"GraphicalElements\" type=\"Task\" value=\"t\"/>" +
			"   <attribute name=\"GraphicalElements\" type=\"EndEvent\" value=\"e\"/>" +
			"   <attribute name=\"GraphicalElements\" type=\"SequenceFlow\" value=\"f1\"/>" +
			"   <attribute name=\"GraphicalElements\" type=\"SequenceFlow\" value=\"f2\"/></element>" +
			"  <element type=\"StartEvent\"><attribute name=\"Id\" type=\"String\" value=\"s\"/></element>" +
			"  <element type=\"Task\"><attribute name=\"Id\" type=\"String\" value=\"t\"/><attribute name=\"Name\" type=\"String\" value=\"Check order\"/></element>" +
			"  <element type=\"EndEvent\"><attribute name=\"Id\" type=\"String\" value=\"e\"/></element>" +
			"  <element type=\"SequenceFlow\"><attribute name=\"Id\" type=\"String\" value=\"f1\"/>" +
			"   <attribute name=\"SourceRef\" type=\"StartEvent\" value=\"s\"/><attribute name=\"TargetRef\" type=\"Task\" value=\"t\"/></element>" +
			"  <element type=\"SequenceFlow\"><attribute name=\"Id\" type=\"String\" value=\"f2\"/>" +
			"   <attribute name=\"SourceRef\" type=\"Task\" value=\"t\"/><attribute name=\"TargetRef\" type=\"EndEvent\" value=\"e\"/></element>" +
			" </bpmn>" +
			" <user><element-ref ref-id=\"t\">" +
			"  <attribute name=\"Owner\" type=\"String\" value=\"Ann\"><hyperlink address=\"http://x/ann\" desc=\"Ann's page\"/>" +
			"   <attribute name=\"Phone\" type=\"String\" value=\"123\"/></attribute></element-ref></user>" +
			" <system><element-ref ref-id=\"t\"><attribute name=\"KPICost\" type=\"Float\" value=\"12.5\" format=\"Currency\"/></element-ref></system>" +
			"</diagram>";

		[Fact]
		public void SimpleXmlIsReadIntoADiagram()
		{
			SimpleXmlInput input = new SimpleXmlInput();
			BPMNDiagram diagram = input.GetBPMNDiagram(Xml);

			// Version comes from the root element's version attribute.
			Assert.Equal("5.0.1200", input.Version);
			BPMNTask task = (BPMNTask) diagram.ElementModel.GetElementById("t");
			BPMNPool pool = (BPMNPool) diagram.ElementModel.GetElementById("pool");
			Assert.Equal("Check order", task.GetName());
			Assert.Same(diagram.ElementModel.GetElementById("proc"), pool.GetProcess());
			// Three flow objects and two sequence flows.
			Assert.Equal(5, pool.GetProcess().GetGraphicalElements().Count);
			// Being listed in the process's GraphicalElements makes the process the task's
			// graphical parent.
			Assert.Same(pool.GetProcess(), task.GraphicalParent);
			BPMNSequenceFlow into = (BPMNSequenceFlow) task.GetIncomingSequenceFlows()[0];
			BPMNSequenceFlow from = (BPMNSequenceFlow) task.GetOutgoingSequenceFlows()[0];
			Assert.IsType<BPMNStartEvent>(into.GetSource());
			Assert.IsType<BPMNEndEvent>(from.GetTarget());

			UserDefinedAttribute owner = task.GetUserDefinedAttributeByName("Owner");
			Assert.Equal("Ann", owner.Value);
			// The nested Phone attribute becomes a child of Owner.
			Assert.Equal("123", ((UserDefinedAttribute) owner.GetChildsCollection()[0]).Value);
			Assert.Equal("http://x/ann", ((PelvoLin.ProcessModeler.Core.Util.Hyperlink) owner.GetHyperlinksCollection()[0]).URI);
			SystemDefinedAttribute cost = task.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.KPICost);
			// The Float value reads back as the double 12.5.
			Assert.Equal(12.5, (double) cost.Value);
			Assert.Equal(AttributeFormat.FormatType.Currency, cost.Format.Type);
		}

		[Fact]
		public void WrittenDiagramAndGraphicsReadBackTheSame()
		{
			BPMNElementFactory factory = BPMNElementFactory.GetInstance();
			BPMNDiagram diagram = factory.CreateDiagram(DiagramEdition.Standard);
			// Elements go into the invisible pool's process as well as the element model.
			BPMNProcess process = diagram.GetInvisiblePool().GetProcess();
			BPMNTask task = factory.CreateTask();
			BPMNGateway gateway = factory.CreateExclusiveGateway();
			BPMNSequenceFlow flow = factory.CreateSequenceFlow();
			foreach (BPMNElement element in new BPMNElement[] { task, gateway, flow })
			{
				diagram.ElementModel.AddElement(element);
				process.AddGraphicalElement(element);
			}
			flow.SetSource(task);
			flow.SetTarget(gateway);
			task.GetAttributeByName("Name").SetStringAttributeValue("Ship");
			// The value is given as text with type DateTime; the copy reads it back as a DateTime.
			task.AddUserDefinedAttribute(new UserDefinedAttribute("Due", "2024-03-05T14:07:09", "DateTime", null, null));

			PMPage page = new PMPage();
			page.Name = "Page-1";
			page.Size = new SizeF(297, 210);
			diagram.PMDrawing.AddPMPage(page);
			PMShape2D box = (PMShape2D) PMShape.MakePmShape((int) SHAPE_TYPES.task);
			box.ShapeType = (int) SHAPE_TYPES.task;
			box.ShapeId = "{box}";
			box.Location = new PointF(10, 20);
			box.Size = new SizeF(30, 15);
			PMShape2D diamond = (PMShape2D) PMShape.MakePmShape((int) SHAPE_TYPES.gateway);
			diamond.ShapeType = (int) SHAPE_TYPES.gateway;
			diamond.ShapeId = "{diamond}";
			PMShape1D edge = (PMShape1D) PMShape.MakePmShape((int) SHAPE_TYPES.sequence_flow);
			edge.ShapeType = (int) SHAPE_TYPES.sequence_flow;
			edge.ShapeId = "{edge}";
			// The edge is glued to the box and the diamond, and the copy must rebuild this glue.
			edge.Source = box;
			edge.Target = diamond;
			foreach (PMShape shape in new PMShape[] { box, diamond, edge })
			{
				page.AddPMShape(shape);
			}
			task.AddPMShape(box);
			gateway.AddPMShape(diamond);
			flow.AddPMShape(edge);

			SimpleXmlOutput output = new SimpleXmlOutput();
			System.Xml.XmlNode node = output.GetXmlDiagramNode(diagram, true, false);
			// The repository reads the node by paths from its root.
			Assert.Equal(diagram.ElementModel.Elements.Count, node.SelectNodes("/bpmn/element").Count);
			// Only the task has user attributes, so there is one element-ref.
			Assert.Equal(1, node.SelectNodes("/user/element-ref").Count);
			// The diagram XML and the graphics XML are read together, so shapes can be joined to
			// the elements they belong to.
			BPMNDiagram copy = new SimpleXmlInput().GetBPMNDiagram(node.OuterXml, output.GetXmlVisioNode(diagram).OuterXml);

			BPMNTask taskCopy = (BPMNTask) copy.ElementModel.GetElementById(task.GetId());
			BPMNGateway gatewayCopy = (BPMNGateway) copy.ElementModel.GetElementById(gateway.GetId());
			Assert.Equal(diagram.ElementModel.Elements.Count, copy.ElementModel.Elements.Count);
			Assert.Equal("Ship", taskCopy.GetName());
			// The copy's gateway type matches the original's, whatever the factory set.
			Assert.Equal(gateway.GetAttributeByName("GatewayType").GetStringAttributeValue(), gatewayCopy.GetAttributeByName("GatewayType").GetStringAttributeValue());
			Assert.Same(gatewayCopy, ((BPMNSequenceFlow) taskCopy.GetOutgoingSequenceFlows()[0]).GetTarget());
			Assert.Same(copy.GetInvisiblePool().GetProcess(), taskCopy.GraphicalParent);
			Assert.Equal(new System.DateTime(2024, 3, 5, 14, 7, 9), taskCopy.GetUserDefinedAttributeByName("Due").Value);

			PMPage pageCopy = (PMPage) copy.PMDrawing.PMPages[0];
			Assert.Equal("Page-1", pageCopy.Name);
			PMShape2D boxCopy = (PMShape2D) taskCopy.PMShapes[0];
			Assert.Equal(new PointF(10, 20), boxCopy.Location);
			Assert.Equal(new SizeF(30, 15), boxCopy.Size);
			PMShape1D edgeCopy = (PMShape1D) copy.ElementModel.GetElementById(flow.GetId()).PMShapes[0];
			// The copy's edge is glued to the copied box itself, not to a separate new shape.
			Assert.Same(boxCopy, edgeCopy.Source);
			Assert.Same(gatewayCopy.PMShapes[0], edgeCopy.Target);
		}
	}
}
