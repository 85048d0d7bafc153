using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawingCreator
{
	/// <summary>
	/// Builds the graphic model of a diagram that has none (an imported process): a page for
	/// every page the graphics hints name, on it a shape for every graphics info of an element;
	/// the elements without hints are laid out on a page of their own, each pool a band from left
	/// to right, its lanes bands inside it, its flow objects in columns in the order of the
	/// sequence flows. Connectors are glued to the shapes of their source and target.
	/// Millimetres, origin bottom left, y up.
	/// </summary>
	public class PMDrawingCreator
	{
		private const float Margin = 10f;
		private const float ColumnWidth = 45f;
		private const float RowHeight = 30f;

		private readonly BPMNDiagram diagram;
		private readonly Hashtable shapeSizeRegistry;
		private readonly SizeF defaultPageSize;
		private readonly IGraphicsHints graphicsHints;

		/// <summary>
		/// Logical id of the pages of the top process level.
		/// </summary>
		private readonly string topLevelLogicalId = Guid.NewGuid().ToString();

		/// <summary>
		/// PageInfo -> PMPage of the pages made from the hints.
		/// </summary>
		private readonly Hashtable hintedPages = new Hashtable();

		/// <param name="diagram">The diagram whose drawing is built.</param>
		/// <param name="shapeSizeRegistry">Shape type code (int) -> default size (SizeF, mm).</param>
		/// <param name="defaultPageSize">Size of a page whose size is not known (mm).</param>
		/// <param name="graphicsHints">Where the imported file draws the elements; null if nowhere.</param>
		public PMDrawingCreator(BPMNDiagram diagram, Hashtable shapeSizeRegistry, SizeF defaultPageSize, IGraphicsHints graphicsHints)
		{
			this.diagram = diagram;
			this.shapeSizeRegistry = shapeSizeRegistry ?? new Hashtable();
			this.defaultPageSize = defaultPageSize;
			this.graphicsHints = graphicsHints;
		}

		public void CreatePMDrawing()
		{
			ArrayList unplaced = new ArrayList();
			foreach (BPMNElement element in diagram.ElementModel.Elements)
			{
				int shapeType = GetShapeType(element);
				if (shapeType == 0)
				{
					continue;
				}
				if (!PlaceByHints(element, shapeType))
				{
					unplaced.Add(element);
				}
			}

			if (unplaced.Count > 0)
			{
				Layout(unplaced);
			}

			foreach (PMPage pmPage in diagram.PMDrawing.PMPages)
			{
				foreach (PMShape pmShape in pmPage.PMShapes)
				{
					if (pmShape is PMShape1D)
					{
						Glue((PMShape1D) pmShape);
					}
				}
			}
		}

		/// <summary>
		/// Shape type code of an element's shape, 0 for an element that is not drawn (the invisible
		/// main pool among them).
		/// </summary>
		public static int GetShapeType(BPMNElement element)
		{
			if (element is BPMNStartEvent) return (int) SHAPE_TYPES.start_event;
			if (element is BPMNIntermediateEvent) return (int) SHAPE_TYPES.intermediate_event;
			if (element is BPMNEndEvent) return (int) SHAPE_TYPES.end_event;
			if (element is BPMNSubProcess)
			{
				return ((BPMNSubProcess) element).IsExpanded ? (int) SHAPE_TYPES.sub_process_expanded : (int) SHAPE_TYPES.sub_process_collapsed;
			}
			if (element is BPMNTask) return (int) SHAPE_TYPES.task;
			if (element is BPMNGateway) return (int) SHAPE_TYPES.gateway;
			if (element is BPMNSequenceFlow) return (int) SHAPE_TYPES.sequence_flow;
			if (element is BPMNMessageFlow) return (int) SHAPE_TYPES.message_flow;
			if (element is BPMNAssociation) return (int) SHAPE_TYPES.association;
			if (element is BPMNTextAnnotation) return (int) SHAPE_TYPES.text_annotation;
			if (element is BPMNDataObject) return (int) SHAPE_TYPES.data_object;
			if (element is BPMNGroup) return (int) SHAPE_TYPES.group;
			if (element is BPMNPool) return ((BPMNPool) element).MainPool ? 0 : (int) SHAPE_TYPES.pool;
			if (element is BPMNLane) return (int) SHAPE_TYPES.lane;
			return 0;
		}

		#region shapes from the hints

		private bool PlaceByHints(BPMNElement element, int shapeType)
		{
			if (graphicsHints == null)
			{
				return false;
			}
			bool placed = false;
			foreach (GraphicsInfo graphicsInfo in graphicsHints.GetPMGraphicsInfos(element))
			{
				PMShape pmShape = PMShape.MakePmShape(shapeType);
				if (pmShape is PMShape2D && graphicsInfo is GraphicsInfo2D)
				{
					GraphicsInfo2D info2D = (GraphicsInfo2D) graphicsInfo;
					PMShape2D pmShape2D = (PMShape2D) pmShape;
					pmShape2D.Location = info2D.Location;
					pmShape2D.Size = info2D.Size.IsEmpty ? GetDefaultSize(shapeType) : info2D.Size;
					if (pmShape is PMShapeSwimlane && graphicsInfo is GraphicsInfoSwimlane)
					{
						((PMShapeSwimlane) pmShape).HorizontalDescription = ((GraphicsInfoSwimlane) graphicsInfo).HorizontalDescription;
					}
				}
				else if (pmShape is PMShape1D && graphicsInfo is GraphicsInfo1D)
				{
					((PMShape1D) pmShape).Start = ((GraphicsInfo1D) graphicsInfo).Start;
					((PMShape1D) pmShape).End = ((GraphicsInfo1D) graphicsInfo).End;
				}
				else
				{
					continue;
				}
				Put(pmShape, shapeType, element, GetHintedPage(graphicsInfo.PageInfo));
				placed = true;
			}
			return placed;
		}

		private PMPage GetHintedPage(PageInfo pageInfo)
		{
			if (pageInfo == null)
			{
				pageInfo = new PageInfo(null, null, 0, SizeF.Empty);
			}
			PMPage pmPage = (PMPage) hintedPages[pageInfo];
			if (pmPage == null)
			{
				pmPage = NewPage(pageInfo.PageName, pageInfo.PageId, pageInfo.PageNumber,
					pageInfo.PageSize.IsEmpty ? defaultPageSize : pageInfo.PageSize);
				hintedPages[pageInfo] = pmPage;
			}
			return pmPage;
		}

		#endregion

		#region layout of the elements without hints

		/// <summary>
		/// A band of the layout: a pool (or no pool), its lanes as rows of bands.
		/// </summary>
		private class Band
		{
			public BPMNPool Pool;
			public readonly ArrayList Lanes = new ArrayList();
			public readonly ArrayList FlowObjects = new ArrayList();
			/// <summary>flow object -> column</summary>
			public readonly Hashtable Columns = new Hashtable();
			/// <summary>lane (or the band itself) -> number of rows</summary>
			public readonly Hashtable Rows = new Hashtable();
			/// <summary>flow object -> row within its lane</summary>
			public readonly Hashtable RowOf = new Hashtable();
			public int ColumnCount;
		}

		private void Layout(ArrayList elements)
		{
			ArrayList bands = new ArrayList();
			Hashtable bandOfPool = new Hashtable();
			Band poolless = null;
			ArrayList artifacts = new ArrayList();
			ArrayList connectors = new ArrayList();

			foreach (BPMNElement element in elements)
			{
				if (element is BPMNPool)
				{
					GetBand(bands, bandOfPool, (BPMNPool) element);
				}
			}
			foreach (BPMNElement element in elements)
			{
				if (element is BPMNLane)
				{
					BPMNPool pool = ((BPMNLane) element).GetParentPool();
					Band band = pool != null ? GetBand(bands, bandOfPool, pool) : (poolless = poolless ?? AddBand(bands, null));
					band.Lanes.Add(element);
				}
				else if (element is BPMNFlowObject)
				{
					BPMNPool pool = ((BPMNFlowObject) element).GetPool();
					Band band = pool != null ? GetBand(bands, bandOfPool, pool) : (poolless = poolless ?? AddBand(bands, null));
					band.FlowObjects.Add(element);
				}
				else if (element is BPMNConnectingObject)
				{
					connectors.Add(element);
				}
				else if (!(element is BPMNPool))
				{
					artifacts.Add(element);
				}
			}

			foreach (Band band in bands)
			{
				OrderByControlFlow(band, elements);
			}

			// size of the page
			float width = 2 * Margin + ColumnWidth;
			float height = 2 * Margin;
			foreach (Band band in bands)
			{
				width = Math.Max(width, 2 * Margin + Math.Max(1, band.ColumnCount) * ColumnWidth);
				height += GetBandHeight(band);
			}
			if (artifacts.Count > 0)
			{
				width = Math.Max(width, 2 * Margin + artifacts.Count * ColumnWidth);
				height += RowHeight;
			}
			SizeF pageSize = new SizeF(Math.Max(width, defaultPageSize.Width), Math.Max(height, defaultPageSize.Height));
			PMPage pmPage = NewPage(null, null, 0, pageSize);

			float bandWidth = pageSize.Width - 2 * Margin;
			float top = pageSize.Height - Margin;
			foreach (Band band in bands)
			{
				float bandHeight = GetBandHeight(band);
				if (band.Pool != null && elements.Contains(band.Pool))
				{
					PMShapeSwimlane poolShape = (PMShapeSwimlane) PMShape.MakePmShape((int) SHAPE_TYPES.pool);
					poolShape.Location = new PointF(Margin + bandWidth / 2, top - bandHeight / 2);
					poolShape.Size = new SizeF(bandWidth, bandHeight);
					Put(poolShape, (int) SHAPE_TYPES.pool, band.Pool, pmPage);
				}

				// lanes (or the band as a whole) from top to bottom
				float laneTop = top;
				ArrayList laneKeys = band.Lanes.Count > 0 ? band.Lanes : new ArrayList(new object[] { band });
				foreach (object lane in laneKeys)
				{
					float laneHeight = (int) band.Rows[lane] * RowHeight;
					if (lane is BPMNLane)
					{
						PMShapeSwimlane laneShape = (PMShapeSwimlane) PMShape.MakePmShape((int) SHAPE_TYPES.lane);
						laneShape.Location = new PointF(Margin + bandWidth / 2, laneTop - laneHeight / 2);
						laneShape.Size = new SizeF(bandWidth, laneHeight);
						Put(laneShape, (int) SHAPE_TYPES.lane, (BPMNElement) lane, pmPage);
					}
					foreach (BPMNFlowObject flowObject in band.FlowObjects)
					{
						if (GetLaneKey(band, flowObject) != lane)
						{
							continue;
						}
						int shapeType = GetShapeType(flowObject);
						PMShape2D shape = (PMShape2D) PMShape.MakePmShape(shapeType);
						shape.Size = GetDefaultSize(shapeType);
						shape.Location = new PointF(Margin + ((int) band.Columns[flowObject] + 0.5f) * ColumnWidth,
							laneTop - ((int) band.RowOf[flowObject] + 0.5f) * RowHeight);
						Put(shape, shapeType, flowObject, pmPage);
					}
					laneTop -= laneHeight;
				}
				top -= bandHeight;
			}

			float x = Margin + ColumnWidth / 2;
			foreach (BPMNElement artifact in artifacts)
			{
				int shapeType = GetShapeType(artifact);
				PMShape2D shape = (PMShape2D) PMShape.MakePmShape(shapeType);
				shape.Size = GetDefaultSize(shapeType);
				shape.Location = new PointF(x, top - RowHeight / 2);
				Put(shape, shapeType, artifact, pmPage);
				x += ColumnWidth;
			}

			foreach (BPMNConnectingObject connector in connectors)
			{
				// glued and laid between its shapes when all shapes are there
				int shapeType = GetShapeType(connector);
				Put(PMShape.MakePmShape(shapeType), shapeType, connector, pmPage);
			}
		}

		private Band GetBand(ArrayList bands, Hashtable bandOfPool, BPMNPool pool)
		{
			Band band = (Band) bandOfPool[pool];
			if (band == null)
			{
				band = AddBand(bands, pool);
				bandOfPool[pool] = band;
			}
			return band;
		}

		private static Band AddBand(ArrayList bands, BPMNPool pool)
		{
			Band band = new Band();
			band.Pool = pool;
			bands.Add(band);
			return band;
		}

		/// <summary>
		/// The lane of the band a flow object is drawn in: its first lane of the band (lanes are
		/// known from shapes already drawn), else the band's first lane, else the band itself.
		/// </summary>
		private static object GetLaneKey(Band band, BPMNFlowObject flowObject)
		{
			foreach (BPMNLane lane in flowObject.GetLanes())
			{
				if (band.Lanes.Contains(lane))
				{
					return lane;
				}
			}
			return band.Lanes.Count > 0 ? band.Lanes[0] : (object) band;
		}

		/// <summary>
		/// Columns: a flow object stands in the column of its distance, in sequence flows, from
		/// the nearest flow object that nothing leads to (those in column 0; in a cycle nothing
		/// leads into, its first flow object starts at 0). Rows: flow objects of one lane that
		/// share a column stand one below the other.
		/// </summary>
		private static void OrderByControlFlow(Band band, ArrayList elements)
		{
			Hashtable successors = new Hashtable();
			Hashtable indegree = new Hashtable();
			foreach (BPMNFlowObject flowObject in band.FlowObjects)
			{
				successors[flowObject] = new ArrayList();
				indegree[flowObject] = 0;
			}
			foreach (BPMNElement element in elements)
			{
				BPMNSequenceFlow flow = element as BPMNSequenceFlow;
				if (flow == null)
				{
					continue;
				}
				BPMNElement source = flow.GetSource();
				BPMNElement target = flow.GetTarget();
				if (source != null && target != null && successors.Contains(source) && successors.Contains(target) && source != target)
				{
					((ArrayList) successors[source]).Add(target);
					indegree[target] = (int) indegree[target] + 1;
				}
			}

			// breadth first from the flow objects nothing leads to (or, in a cycle, the first)
			Queue queue = new Queue();
			foreach (BPMNFlowObject flowObject in band.FlowObjects)
			{
				if ((int) indegree[flowObject] == 0)
				{
					band.Columns[flowObject] = 0;
					queue.Enqueue(flowObject);
				}
			}
			Walk(band, successors, queue);
			// what only a cycle leads to
			foreach (BPMNFlowObject start in band.FlowObjects)
			{
				if (!band.Columns.Contains(start))
				{
					band.Columns[start] = 0;
					queue.Enqueue(start);
					Walk(band, successors, queue);
				}
			}

			// lane -> (column -> flow objects already there)
			Hashtable taken = new Hashtable();
			foreach (BPMNFlowObject flowObject in band.FlowObjects)
			{
				int column = (int) band.Columns[flowObject];
				band.ColumnCount = Math.Max(band.ColumnCount, column + 1);
				object lane = GetLaneKey(band, flowObject);
				if (!taken.Contains(lane))
				{
					taken[lane] = new Hashtable();
				}
				Hashtable columns = (Hashtable) taken[lane];
				int row = columns.Contains(column) ? (int) columns[column] : 0;
				columns[column] = row + 1;
				band.RowOf[flowObject] = row;
				band.Rows[lane] = Math.Max(band.Rows.Contains(lane) ? (int) band.Rows[lane] : 1, row + 1);
			}
			foreach (object lane in band.Lanes)
			{
				if (!band.Rows.Contains(lane))
				{
					band.Rows[lane] = 1;
				}
			}
			if (band.Lanes.Count == 0 && !band.Rows.Contains(band))
			{
				band.Rows[band] = 1;
			}
		}

		private static void Walk(Band band, Hashtable successors, Queue queue)
		{
			while (queue.Count > 0)
			{
				BPMNFlowObject current = (BPMNFlowObject) queue.Dequeue();
				int column = (int) band.Columns[current];
				foreach (BPMNFlowObject next in (ArrayList) successors[current])
				{
					if (!band.Columns.Contains(next))
					{
						band.Columns[next] = column + 1;
						queue.Enqueue(next);
					}
				}
			}
		}

		private static float GetBandHeight(Band band)
		{
			int rows = 0;
			foreach (DictionaryEntry entry in band.Rows)
			{
				rows += (int) entry.Value;
			}
			return Math.Max(1, rows) * RowHeight;
		}

		#endregion

		#region pages, shapes and connectors

		private PMPage NewPage(string name, string logicalId, int physicalId, SizeF size)
		{
			PMDrawing drawing = diagram.PMDrawing;
			PMPage pmPage = new PMPage();
			pmPage.Name = name != null && name != "" ? name : "Page-" + (drawing.PMPages.Count + 1);
			pmPage.LogicalId = logicalId != null && logicalId != "" ? logicalId : topLevelLogicalId;
			pmPage.PhysicalId = physicalId > 0 ? physicalId : drawing.PMPages.Count + 1;
			pmPage.Size = size;
			drawing.AddPMPage(pmPage);
			return pmPage;
		}

		private static void Put(PMShape pmShape, int shapeType, BPMNElement element, PMPage pmPage)
		{
			pmShape.ShapeType = shapeType;
			pmPage.AddPMShape(pmShape);
			element.AddPMShape(pmShape);
		}

		private SizeF GetDefaultSize(int shapeType)
		{
			if (shapeSizeRegistry.Contains(shapeType))
			{
				return (SizeF) shapeSizeRegistry[shapeType];
			}
			switch (shapeType)
			{
				case (int) SHAPE_TYPES.start_event:
				case (int) SHAPE_TYPES.intermediate_event:
				case (int) SHAPE_TYPES.end_event:
					return new SizeF(10, 10);
				case (int) SHAPE_TYPES.gateway:
					return new SizeF(14, 14);
				case (int) SHAPE_TYPES.data_object:
					return new SizeF(10, 14);
				case (int) SHAPE_TYPES.text_annotation:
					return new SizeF(30, 15);
				case (int) SHAPE_TYPES.sub_process_expanded:
				case (int) SHAPE_TYPES.group:
					return new SizeF(60, 40);
				default:
					return new SizeF(30, 20);
			}
		}

		/// <summary>
		/// Glues a connector to the shapes of its source and target element on its page: of
		/// several shapes of an element, the one nearest to the connector's end.
		/// </summary>
		private static void Glue(PMShape1D connector)
		{
			BPMNConnectingObject element = connector.Element as BPMNConnectingObject;
			if (element == null)
			{
				return;
			}
			PMShape source = GetShapeOn(element.GetSource(), connector.PMPage, connector.Start);
			PMShape target = GetShapeOn(element.GetTarget(), connector.PMPage, connector.End);
			connector.Source = source;
			connector.Target = target;
			if (connector.Start.IsEmpty && connector.End.IsEmpty)
			{
				SetEnds(connector, source, target);
			}
		}

		/// <summary>
		/// The shape of the element on the page that lies nearest to the point.
		/// </summary>
		private static PMShape GetShapeOn(BPMNElement element, PMPage pmPage, PointF near)
		{
			if (element == null)
			{
				return null;
			}
			PMShape best = null;
			double bestDistance = double.MaxValue;
			foreach (PMShape pmShape in element.PMShapes)
			{
				if (pmShape.PMPage != pmPage)
				{
					continue;
				}
				PointF at = pmShape is PMShape2D ? ((PMShape2D) pmShape).Location : ((PMShape1D) pmShape).Start;
				double distance = Math.Pow(at.X - near.X, 2) + Math.Pow(at.Y - near.Y, 2);
				if (distance < bestDistance)
				{
					best = pmShape;
					bestDistance = distance;
				}
			}
			return best;
		}

		/// <summary>
		/// Lays a connector between the facing sides of its source and target.
		/// </summary>
		private static void SetEnds(PMShape1D connector, PMShape source, PMShape target)
		{
			connector.Source = source;
			connector.Target = target;
			PMShape2D from = source as PMShape2D;
			PMShape2D to = target as PMShape2D;
			if (from == null || to == null)
			{
				return;
			}
			if (to.Left >= from.Right)
			{
				connector.Start = new PointF(from.Right, from.Location.Y);
				connector.End = new PointF(to.Left, to.Location.Y);
			}
			else if (to.Right <= from.Left)
			{
				connector.Start = new PointF(from.Left, from.Location.Y);
				connector.End = new PointF(to.Right, to.Location.Y);
			}
			else if (to.Top <= from.Bottom)
			{
				connector.Start = new PointF(from.Location.X, from.Bottom);
				connector.End = new PointF(to.Location.X, to.Top);
			}
			else
			{
				connector.Start = new PointF(from.Location.X, from.Top);
				connector.End = new PointF(to.Location.X, to.Bottom);
			}
		}

		#endregion
	}
}
