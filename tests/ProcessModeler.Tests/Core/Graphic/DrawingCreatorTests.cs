/*
 * Tests that PMDrawingCreator builds a diagram's drawing. With graphics hints, as an import gives
 * them, each element's hint becomes a shape on the page the hint names. A shape with no size in
 * its hint takes the size given for its shape type, and sequence flows become connectors glued to
 * their ends' shapes. Without hints, flow objects are laid out left to right in the order of their
 * flows, inside the pool's shape, on one page of the default size. The last test checks that a
 * collapsed sub-process's shape and the pages of its LogicalSheetId find each other.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawingCreator;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using Xunit;

namespace ProcessModeler.Tests.Core.Graphic
{
	public class DrawingCreatorTests
	{
		/// <summary>
		/// Graphics hints as an imported file gives them: element -> its infos.
		/// </summary>
		private class Hints : IGraphicsHints
		{
			public readonly Dictionary<BPMNElement, List<GraphicsInfo>> Infos = new Dictionary<BPMNElement, List<GraphicsInfo>>();

			public List<GraphicsInfo> GetPMGraphicsInfos(BPMNElement bpmnElement)
			{
				return Infos.ContainsKey(bpmnElement) ? Infos[bpmnElement] : new List<GraphicsInfo>();
			}

			public List<GraphicsInfo> GetOtherGraphicsInfos(BPMNElement bpmnElement)
			{
				return new List<GraphicsInfo>();
			}
		}

		private readonly BPMNElementFactory factory = BPMNElementFactory.GetInstance();
		private readonly BPMNDiagram diagram;
		private readonly BPMNPool pool;

		/// <summary>
		/// xUnit makes a new instance for each test, so every test starts with its own diagram
		/// holding one pool.
		/// </summary>
		public DrawingCreatorTests()
		{
			diagram = factory.CreateDiagram(DiagramEdition.Standard);
			pool = factory.CreatePool();
			diagram.ElementModel.AddElement(pool);
		}

		/// <summary>
		/// Flow objects go into the element model and the pool only, not into a process.
		/// </summary>
		private T Add<T>(T flowObject) where T : BPMNFlowObject
		{
			diagram.ElementModel.AddElement(flowObject);
			flowObject.SetPool(pool);
			return flowObject;
		}

		private BPMNSequenceFlow Flow(BPMNElement source, BPMNElement target)
		{
			BPMNSequenceFlow flow = factory.CreateSequenceFlow();
			diagram.ElementModel.AddElement(flow);
			flow.SetSource(source);
			flow.SetTarget(target);
			return flow;
		}

		/// <summary>
		/// Throws when the element has no shapes or its first shape is not 2D.
		/// </summary>
		private static PMShape2D Shape2D(BPMNElement element)
		{
			return (PMShape2D) element.PMShapes[0];
		}

		[Fact]
		public void ImportedGraphicsBecomePagesAndShapesWithGluedConnectors()
		{
			BPMNStartEvent start = Add(factory.CreateStartEvent());
			BPMNTask task = Add(factory.CreateTask());
			BPMNSequenceFlow flow = Flow(start, task);
			PageInfo page = new PageInfo("Main", "{L1}", 1, new SizeF(400, 300));
			Hints hints = new Hints();
			hints.Infos[pool] = new List<GraphicsInfo> { new GraphicsInfoSwimlane(page, new PointF(150, 200), new SizeF(280, 100), false) };
			hints.Infos[start] = new List<GraphicsInfo> { new GraphicsInfo2D(page, new PointF(40, 200), new SizeF(10, 10)) };
			hints.Infos[task] = new List<GraphicsInfo> { new GraphicsInfo2D(page, new PointF(100, 200), SizeF.Empty) };
			// The flow's hint names a page with another name and no size but the same logical id
			// and number; PageInfosOfOnePageAreEqual shows such infos are equal, so the connector
			// lands on "Main" and only one page results.
			hints.Infos[flow] = new List<GraphicsInfo> { new GraphicsInfo1D(new PageInfo("x", "{L1}", 1, SizeF.Empty), new PointF(45, 200), new PointF(85, 200)) };

			Hashtable sizes = new Hashtable();
			// Sizes are keyed by shape type number; a task without a size in its hint takes this
			// 30 by 20.
			sizes[(int) SHAPE_TYPES.task] = new SizeF(30, 20);
			// 297 by 210 is the page size the second test gets with no hints; here the hint's 400
			// by 300 is used.
			new PMDrawingCreator(diagram, sizes, new SizeF(297, 210), hints).CreatePMDrawing();

			Assert.Single(diagram.PMDrawing.PMPages);
			PMPage pmPage = diagram.PMDrawing.PMPages[0];
			Assert.Equal("Main", pmPage.Name);
			Assert.Equal("{L1}", pmPage.LogicalId);
			Assert.Equal(new SizeF(400, 300), pmPage.Size);
			// Four shapes: pool, start, task and the connector.
			Assert.Equal(4, pmPage.PMShapes.Count);

			PMShapeSwimlane poolShape = Assert.IsType<PMShapeSwimlane>(pool.PMShapes[0]);
			Assert.False(poolShape.HorizontalDescription);
			Assert.Equal((int) SHAPE_TYPES.pool, poolShape.ShapeType);
			Assert.Equal(new SizeF(30, 20), Shape2D(task).Size); // no size in the file: the master's
			PMShape1D connector = Assert.IsType<PMShape1D>(flow.PMShapes[0]);
			Assert.Same(start.PMShapes[0], connector.Source);
			Assert.Same(task.PMShapes[0], connector.Target);
			// The connector keeps the hint's end point even though it is glued to the task's
			// shape.
			Assert.Equal(new PointF(85, 200), connector.End);
		}

		[Fact]
		public void ProcessWithoutGraphicsIsLaidOutInTheOrderOfItsFlows()
		{
			// Elements are created in another order than their flows, and the gateway's flows are
			// added before the start's, so only the flows can give the layout order.
			BPMNEndEvent yes = Add(factory.CreateEndEvent());
			BPMNGateway gateway = Add(factory.CreateExclusiveGateway());
			BPMNEndEvent no = Add(factory.CreateEndEvent());
			BPMNStartEvent start = Add(factory.CreateStartEvent());
			Flow(gateway, yes);
			Flow(gateway, no);
			BPMNSequenceFlow first = Flow(start, gateway);

			// An empty sizes table and null hints: every position and size comes from the layout.
			new PMDrawingCreator(diagram, new Hashtable(), new SizeF(297, 210), null).CreatePMDrawing();

			PMPage pmPage = (PMPage) Assert.Single(diagram.PMDrawing.PMPages);
			Assert.Equal(new SizeF(297, 210), pmPage.Size);
			Assert.True(Shape2D(start).Right < Shape2D(gateway).Left);
			Assert.True(Shape2D(gateway).Right < Shape2D(yes).Left);
			// The gateway's two targets share a column and stack in different rows.
			Assert.Equal(Shape2D(yes).Location.X, Shape2D(no).Location.X);
			Assert.NotEqual(Shape2D(yes).Location.Y, Shape2D(no).Location.Y);
			foreach (BPMNElement flowObject in new BPMNElement[] { start, gateway, yes, no })
			{
				Assert.True(Shape2D(flowObject).IsContainedIn((PMShape) pool.PMShapes[0]));
			}

			PMShape1D connector = (PMShape1D) first.PMShapes[0];
			Assert.Same(start.PMShapes[0], connector.Source);
			Assert.Same(gateway.PMShapes[0], connector.Target);
			// The connector runs from the start's right edge to the gateway's left edge, each at
			// its shape's Location.Y.
			Assert.Equal(new PointF(Shape2D(start).Right, Shape2D(start).Location.Y), connector.Start);
			Assert.Equal(new PointF(Shape2D(gateway).Left, Shape2D(gateway).Location.Y), connector.End);
		}

		[Fact]
		public void CollapsedSubProcessOpensThePagesOfItsLevel()
		{
			BPMNSubProcess subProcess = Add(factory.CreateCollapsedSubProcess());
			PMDrawing drawing = diagram.PMDrawing;
			PMPage top = new PMPage();
			top.LogicalId = "{TOP}";
			drawing.AddPMPage(top);
			PMPage child = new PMPage();
			child.LogicalId = "{CHILD}";
			drawing.AddPMPage(child);
			PMShape shape = PMShape.MakePmShape((int) SHAPE_TYPES.sub_process_collapsed);
			top.AddPMShape(shape);
			subProcess.AddPMShape(shape);

			// LogicalSheetId ties the sub-process to the page with that logical id, and the
			// drawing finds the link either way.
			subProcess.LogicalSheetId = "{CHILD}";
			Assert.Same(child, drawing.GetPMPageByCollSubProcess(shape));
			Assert.Same(shape, drawing.GetCollSubProcessByPMPage(child));
			Assert.Null(drawing.GetCollSubProcessByPMPage(top));

			// An empty id breaks the link both ways.
			subProcess.LogicalSheetId = "";
			Assert.Null(drawing.GetPMPageByCollSubProcess(shape));
			Assert.Null(drawing.GetCollSubProcessByPMPage(child));
		}
	}
}
