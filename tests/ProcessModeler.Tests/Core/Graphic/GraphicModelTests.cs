/*
 * Tests the graphic model that mirrors a drawing's pages and shapes. Page and Shape2D build pages,
 * identified by page id, logical id and number, and task shapes placed on them. The tests cover
 * several areas: lookups by id, and MakePmShape choosing the 1D, 2D or swimlane kind. They also
 * check containment, swimlane bounds with a description band, and PageInfo equality. Finally they
 * test how ProcessLevelPageMatrix arranges the pages of a level, point turning and stretching, and
 * how ProcessLevelPositionHelper converts shape bounds to a target's coordinates.
 */
using System.Collections;
using System.Drawing;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawingCreator;
using Xunit;

namespace ProcessModeler.Tests.Core.Graphic
{
	public class GraphicModelTests
	{
		/// <summary>
		/// Pages with the same logical id form one level, and the physical id numbers them within
		/// it.
		/// </summary>
		private static PMPage Page(PMDrawing drawing, string pageId, string logicalId, int physicalId, SizeF size)
		{
			PMPage page = new PMPage();
			page.PageId = pageId;
			page.LogicalId = logicalId;
			page.PhysicalId = physicalId;
			page.Size = size;
			drawing.AddPMPage(page);
			return page;
		}

		/// <summary>
		/// Every helper shape is a 2D task shape; its Location is its centre, as the containment
		/// test shows.
		/// </summary>
		private static PMShape2D Shape2D(PMPage page, string shapeId, float x, float y, float w, float h)
		{
			PMShape2D shape = (PMShape2D) PMShape.MakePmShape((int) SHAPE_TYPES.task);
			shape.ShapeId = shapeId;
			shape.Location = new PointF(x, y);
			shape.Size = new SizeF(w, h);
			page.AddPMShape(shape);
			return shape;
		}

		[Fact]
		public void DrawingFindsShapesAndPagesByTheirDrawingIds()
		{
			// the add-in finds the model of a Visio shape or page by its unique id
			PMDrawing drawing = new PMDrawing();
			PMPage first = Page(drawing, "{P1}", "L1", 1, new SizeF(297, 210));
			PMPage second = Page(drawing, "{P2}", "L1", 2, new SizeF(297, 210));
			PMPage other = Page(drawing, "{P3}", "L2", 1, new SizeF(297, 210));
			PMShape2D task = Shape2D(second, "{S1}", 50, 50, 30, 20);

			Assert.Same(task, drawing.GetPMShapeByShapeId("{S1}"));
			Assert.Same(drawing, task.PMDrawing);
			Assert.Null(drawing.GetPMShapeByShapeId("{S2}"));
			Assert.Same(other, drawing.GetPMPageByShapeId("{P3}"));
			PMPages level = drawing.GetPMPagesByLogicalId("L1");
			// Both L1 pages come back in the order they were added; the second has index 2, so
			// counting starts at 1.
			Assert.Equal(new[] { first, second }, new ArrayList(level).ToArray());
			Assert.Equal(2, second.GetPageIndex());

			// a shape put on another page leaves the first one
			other.AddPMShape(task);
			Assert.Empty(second.PMShapes);
			Assert.Same(other, task.PMPage);
		}

		[Fact]
		public void MakePmShapeGivesTheKindOfTheShapeType()
		{
			Assert.IsType<PMShape1D>(PMShape.MakePmShape((int) SHAPE_TYPES.message_flow));
			Assert.IsType<PMShapeSwimlane>(PMShape.MakePmShape((int) SHAPE_TYPES.lane));
			Assert.IsType<PMShape2D>(PMShape.MakePmShape((int) SHAPE_TYPES.gateway));
			// For 202 MakePmShape returns null instead of a shape.
			Assert.Null(PMShape.MakePmShape(202));
		}

		[Fact]
		public void ContainerContainsShapesInsideAndOnItsEdge()
		{
			// moving a pool or expanded sub-process drags the shapes it contains
			PMDrawing drawing = new PMDrawing();
			PMPage page = Page(drawing, "{P1}", "L1", 1, new SizeF(297, 210));
			// With Location as the centre, the container spans x 50 to 150 and y 70 to 130. inside
			// spans x 70 to 90. onEdge spans 50 to 70, touching the left edge, and across spans
			// 140 to 160, past the right edge.
			PMShape2D container = Shape2D(page, "{C}", 100, 100, 100, 60);
			PMShape2D inside = Shape2D(page, "{I}", 80, 100, 20, 20);
			PMShape2D onEdge = Shape2D(page, "{E}", 60, 100, 20, 20);
			PMShape2D across = Shape2D(page, "{A}", 150, 100, 20, 20);
			PMShape1D connector = (PMShape1D) PMShape.MakePmShape((int) SHAPE_TYPES.sequence_flow);
			connector.Start = new PointF(90, 100);
			connector.End = new PointF(110, 80);
			page.AddPMShape(connector);

			Assert.True(inside.IsContainedIn(container));
			Assert.True(container.Contains(onEdge));
			Assert.False(container.Contains(across));
			Assert.True(container.IntersectsWith(across));
			Assert.False(container.IsContainedIn(inside));
			// Both connector points, (90, 100) and (110, 80), lie in the container.
			Assert.True(connector.IsContainedIn(container));
			// A shape does not contain itself.
			Assert.False(container.Contains(container));
		}

		[Fact]
		public void SwimlaneExportsBodyAndDescriptionBand()
		{
			PMShapeSwimlane pool = (PMShapeSwimlane) PMShape.MakePmShape((int) SHAPE_TYPES.pool);
			pool.Location = new PointF(100, 50);
			pool.Size = new SizeF(200, 80);
			// Without a description band, the export size is the body size.
			Assert.Equal(new SizeF(200, 80), pool.ExportSize);

			pool.HeightOfDescription = 20;
			pool.HorizontalDescription = true;
			// A horizontal band of 20 adds to the height, 80 to 100, and moves the centre by half
			// of it, y 50 to 60.
			Assert.Equal(new PointF(100, 60), pool.ExportLocation);
			Assert.Equal(new SizeF(200, 100), pool.ExportSize);

			pool.HorizontalDescription = false;
			// A vertical band adds to the width, 200 to 220, and moves the centre x from 100 to
			// 90.
			Assert.Equal(new PointF(90, 50), pool.ExportLocation);
			Assert.Equal(new SizeF(220, 80), pool.ExportSize);

			// a lane reaching into the band still counts as the pool's
			PMShapeSwimlane lane = (PMShapeSwimlane) PMShape.MakePmShape((int) SHAPE_TYPES.lane);
			lane.Location = new PointF(-5, 50);
			lane.Size = new SizeF(20, 80);
			// The lane spans x -15 to 5: past the body's left edge at 0 but within the band, which
			// starts at -20.
			Assert.True(pool.LazyContains(lane));
			Assert.False(pool.IsContainedIn(lane) || lane.IsContainedIn(pool));
		}

		[Fact]
		public void PageInfosOfOnePageAreEqual()
		{
			PMDrawing drawing = new PMDrawing();
			PMPage page = Page(drawing, "{P1}", "L1", 2, new SizeF(297, 210));
			page.Name = "Main";
			// Equality rests on the logical id and number; name and size are ignored.
			Assert.Equal(new PageInfo(page), new PageInfo("renamed", "L1", 2, SizeF.Empty));
			Assert.NotEqual(new PageInfo(page), new PageInfo("Main", "L1", 3, new SizeF(297, 210)));
			Assert.NotEqual(new PageInfo(page), new PageInfo("Main", "L2", 2, new SizeF(297, 210)));
		}

		[Fact]
		public void PageMatrixPlacesPagesByPositionAndGivesTheRestNewColumns()
		{
			PMDrawing drawing = new PMDrawing();
			PMPage a = Page(drawing, "{A}", "L", 1, new SizeF(100, 50));
			PMPage b = Page(drawing, "{B}", "L", 2, new SizeF(100, 50));
			PMPage c = Page(drawing, "{C}", "L", 3, new SizeF(100, 50));
			b.PositionY = 1;
			// c clashes with b's cell, so it is placed at GetPage(1, 0), which adds the second
			// column; (1, 1) stays empty.
			c.PositionY = 1; // same cell as b

			ProcessLevelPageMatrix matrix = new ProcessLevelPageMatrix(drawing.PMPages);
			Assert.Equal(2, matrix.Columns);
			Assert.Equal(2, matrix.Rows);
			Assert.Same(a, matrix.GetPage(0, 0));
			Assert.Same(b, matrix.GetPage(0, 1));
			Assert.Same(c, matrix.GetPage(1, 0));
			Assert.Null(matrix.GetPage(1, 1));
		}

		[Fact]
		public void LayoutTurnsAndStretchesAboutTheTopLeftCorner()
		{
			// page 210 high: the top left corner stays, x along the top becomes the way down
			Assert.Equal(new PointF(10, 180), PMShape.ChangePointOrientation(new PointF(30, 200), 210));
			// Stretching by 2: x 30 becomes 60; y is 10 below the top at 210, which becomes 20
			// below, so 190.
			Assert.Equal(new PointF(60, 190), PMShape.StretchPoint(new PointF(30, 200), 2, 2, 210));
		}

		[Fact]
		public void PositionHelperJoinsThePagesOfALevelAndConvertsToTheTarget()
		{
			PMDrawing drawing = new PMDrawing();
			PMPage top = Page(drawing, "{A}", "L", 1, new SizeF(100, 50));
			PMPage below = Page(drawing, "{B}", "L", 2, new SizeF(100, 50));
			below.PositionY = 1;
			PMShape2D shape = Shape2D(below, "{S}", 20, 40, 10, 6);

			ProcessLevelPositionHelper helper = new ProcessLevelPositionHelper(new ArrayList(drawing.PMPages),
				new RectangleF(2, 2, 3, 3), ProcessLevelPositionHelper.TargetOrigin.BottomLeft,
				ProcessLevelPositionHelper.ShapeOrigin.TopLeft, new SizeF(5, 5), false, false, new Hashtable());
			// the lower page stays below the upper one: y 40 of 100, centre (45, 85) once scaled and
			// shifted, top left corner (30, 94)
			Assert.Equal(new RectangleF(30, 94, 30, 18), helper.GetCustomBounds(shape));

			ProcessLevelPositionHelper alone = new ProcessLevelPositionHelper(new ArrayList(drawing.PMPages),
				new RectangleF(1, 1, 1, 1), ProcessLevelPositionHelper.TargetOrigin.TopLeft,
				ProcessLevelPositionHelper.ShapeOrigin.Center, SizeF.Empty, false, true, new Hashtable());
			// each page on its own, y counted down from the page's top
			Assert.Equal(new PointF(20, 10), alone.GetCustomLocation(shape));
		}
	}
}
