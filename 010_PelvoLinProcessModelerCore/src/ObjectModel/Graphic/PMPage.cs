using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.Graphic
{
	/// <summary>
	/// A page of the drawing: it keeps the drawing's page it stands for and the shapes on it.
	/// Pages that show the same process level share a logical id; the physical id and the
	/// position tell them apart.
	/// </summary>
	public class PMPage
	{
		private Microsoft.Office.Interop.Visio.IVPage page;
		private string pageId;
		private string name;
		private string logicalId;
		private int physicalId;
		private int positionX;
		private int positionY;
		private SizeF size;
		private TitleBlock titleBlock;
		private Microsoft.Office.Interop.Visio.Shape titleblockShape;
		private PMDrawing pmDrawing;
		private readonly List<PMShape> pmShapes = new List<PMShape>();

		/// <summary>
		/// The drawing's page (a Visio page) this object stands for.
		/// </summary>
		public Microsoft.Office.Interop.Visio.IVPage Page
		{
			get { return page; }
			set { page = value; }
		}

		/// <summary>
		/// Unique id (GUID) of the page's sheet.
		/// </summary>
		public string PageId
		{
			get { return pageId; }
			set { pageId = value; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// Id of the process level the page shows.
		/// </summary>
		public string LogicalId
		{
			get { return logicalId; }
			set { logicalId = value; }
		}

		public int PhysicalId
		{
			get { return physicalId; }
			set { physicalId = value; }
		}

		/// <summary>
		/// Column of the page among the pages of its process level.
		/// </summary>
		public int PositionX
		{
			get { return positionX; }
			set { positionX = value; }
		}

		/// <summary>
		/// Row of the page among the pages of its process level.
		/// </summary>
		public int PositionY
		{
			get { return positionY; }
			set { positionY = value; }
		}

		/// <summary>
		/// Width and height in millimetres.
		/// </summary>
		public SizeF Size
		{
			get { return size; }
			set { size = value; }
		}

		public TitleBlock TitleBlock
		{
			get { return titleBlock; }
			set { titleBlock = value; }
		}

		/// <summary>
		/// The title block's shape on the page (a Visio shape), null if it has none.
		/// </summary>
		public Microsoft.Office.Interop.Visio.Shape TitleblockShape
		{
			get { return titleblockShape; }
			set { titleblockShape = value; }
		}

		/// <summary>
		/// The drawing the page belongs to; PMDrawing.AddPMPage sets it.
		/// </summary>
		public PMDrawing PMDrawing
		{
			get { return pmDrawing; }
			set { pmDrawing = value; }
		}

		/// <summary>
		/// The shapes on the page.
		/// </summary>
		public List<PMShape> PMShapes
		{
			get { return pmShapes; }
		}

		/// <summary>
		/// Puts a shape on this page (taking it off the page it was on).
		/// </summary>
		public void AddPMShape(PMShape pmShape)
		{
			if (pmShape.PMPage != null && pmShape.PMPage != this)
			{
				pmShape.PMPage.RemovePMShape(pmShape);
			}
			if (!pmShapes.Contains(pmShape))
			{
				pmShapes.Add(pmShape);
			}
			pmShape.PMPage = this;
			pmShape.PMDrawing = pmDrawing;
		}

		public void RemovePMShape(PMShape pmShape)
		{
			pmShapes.Remove(pmShape);
		}

		/// <summary>
		/// The shapes that hold other shapes (pools, lanes, expanded sub-processes, groups),
		/// smallest first: sent to the back one after the other, the largest ends up behind all.
		/// </summary>
		public ArrayList GetShapesForLayouting()
		{
			ArrayList result = new ArrayList();
			foreach (PMShape pmShape in pmShapes)
			{
				if (pmShape is PMShape2D
					&& (pmShape.ShapeType == (int) SHAPE_TYPES.pool
						|| pmShape.ShapeType == (int) SHAPE_TYPES.lane
						|| pmShape.ShapeType == (int) SHAPE_TYPES.sub_process_expanded
						|| pmShape.ShapeType == (int) SHAPE_TYPES.group))
				{
					result.Add(pmShape);
				}
			}
			result.Sort(new AreaComparer());
			return result;
		}

		private class AreaComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				SizeF a = ((PMShape2D) x).Size;
				SizeF b = ((PMShape2D) y).Size;
				return (a.Width * a.Height).CompareTo(b.Width * b.Height);
			}
		}

		/// <summary>
		/// Position of the page in its drawing, counted from 1; 0 when it belongs to none.
		/// </summary>
		public int GetPageIndex()
		{
			if (pmDrawing == null)
			{
				return 0;
			}
			return pmDrawing.PMPages.IndexOf(this) + 1;
		}
	}
}
