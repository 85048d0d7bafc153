/*
 * Builds an import page from an Excel worksheet in two passes, each driven by a ProgressForm. The
 * first pass walks the worksheet's drawing shapes, turns them into import shapes and registers
 * them by name in shapeRegistry; connectors are then linked to their registered end shapes. The
 * second pass walks the non-empty cells of the used range and imports each one, as a lane if it
 * lies in the given lane row. Both passes track the lowest bottom edge they meet, and lanes are
 * finally stretched down to the larger of the two. Cancelling either dialog throws
 * ImportCanceledException.
 */
namespace PelvoLin.ProcessModeler.OfficeInterface.Import.ExcelImport
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;
	using Excel = Interop.Excel;
	using Office = Microsoft.Office.Core;
	using PelvoLin.ProcessModeler.Common.Progress;

	/// <summary>
	/// Summary description for ExcelImportPage.
	/// </summary>
	public class ExcelImportPage : OfficeImportPage
	{
		/// <summary>
		/// Kept so the shape and cell loaders can reach the worksheet through the ExcelWorksheet
		/// property.
		/// </summary>
		private Excel.Worksheet excelWorksheet;
		/// <summary>
		/// Maps a shape name from ShapeId to its ExcelImportShape. CreateImportShape fills it and
		/// UpdateConnectors reads it, so names must be unique.
		/// </summary>
		private Hashtable shapeRegistry = new Hashtable();

		/// <summary>
		/// Shared base of both loaders. ProgressForm calls Next until it returns false; the job
		/// info is the worksheet name, and the captions come from resource strings.
		/// </summary>
		private abstract class ExcelJobExecutor : IJobExecutor
		{
			private ExcelImportPage excelImportPage;

			public ExcelJobExecutor(ExcelImportPage excelImportPage)
			{
				this.excelImportPage = excelImportPage;
			}

			protected ExcelImportPage ExcelImportPage
			{
				get
				{
					return excelImportPage;
				}
			}

			public abstract bool Next();

			public abstract int Count
			{
				get;
			}

			public string JobInfo
			{
				get
				{
					return ExcelImportPage.Name;
				}
			}

			public string JobInfoCaption
			{
				get
				{
					return OfficeInterfaceResourceHelper.Instance.GetStringValue("import.excel.worksheet");
				}
			}

			public abstract string Statistic1
			{
				get;
			}

			public string Statistic1Caption
			{
				get
				{
					return OfficeInterfaceResourceHelper.Instance.GetStringValue("import.imported");
				}
			}

			public abstract string Statistic2
			{
				get;
			}

			public string Statistic2Caption
			{
				get
				{
					return OfficeInterfaceResourceHelper.Instance.GetStringValue("import.total");
				}
			}
		}

		/// <summary>
		/// Imports the worksheet's drawing shapes, one top-level shape per Next call.
		/// </summary>
		private class ShapesLoader : ExcelJobExecutor
		{
			private IEnumerator excelShapes;
			private int jobsTotal = 0;
			private int jobsExecuted = 0;
			/// <summary>
			/// Grows to the largest Top + Height, in points, of any imported shape, and never drops
			/// below ImportConstants.MinBottom.
			/// </summary>
			double maxBottom = ImportConstants.MinBottom;

			public ShapesLoader(ExcelImportPage excelImportPage) : base(excelImportPage)
			{
				// The shapes are copied into a list before any of them is ungrouped, so Count
				// stays the number of top-level shapes even though ungrouping changes the
				// worksheet's collection.
				Excel.Shapes excelShapes = ExcelImportPage.ExcelWorksheet.Shapes;

				ArrayList list = new ArrayList();
				// Excel collections are indexed from 1.
				for (int i = 1; i <= excelShapes.Count; i++)
				{
					list.Add(excelShapes.Item(i));
				}
				this.excelShapes = list.GetEnumerator();
				jobsTotal = list.Count;
			}

			public double MaxBottom
			{
				get
				{
					return maxBottom;
				}
			}

			/// <summary>
			/// jobsExecuted counts top-level shapes only; the pieces of an ungrouped group do not
			/// add to it.
			/// </summary>
			public override bool Next()
			{
				if (excelShapes.MoveNext())
				{
					LoadShape((Excel.Shape)excelShapes.Current);
					jobsExecuted++;
					return true;
				}
				else
				{
					return false;
				}
			}

			public override int Count
			{
				get
				{
					return jobsTotal;
				}
			}

			public override string Statistic1
			{
				get
				{
					return jobsExecuted.ToString();
				}
			}

			public override string Statistic2
			{
				get
				{
					return Count.ToString();
				}
			}

			/// <summary>
			/// Loads each item of the range from last to first; an empty range does nothing.
			/// </summary>
			private void LoadShapes(Excel.ShapeRange excelShapeRange)
			{
				if (excelShapeRange.Count > 0)
				{
					for (int i = excelShapeRange.Count; i >= 1; i--)
					{
						LoadShape(excelShapeRange.Item(i));
					}
				}
			}

			/// <summary>
			/// A group holding a known shape at any depth is ungrouped in the workbook itself.
			/// Exactly one text box plus one other shape become a single import shape that carries
			/// the text box's text. For example, a rectangle grouped with a text box becomes one
			/// rectangle with that text. Any other result, such as two text boxes or three items,
			/// is loaded item by item, and those items may be ungrouped again. Non-groups, and
			/// groups with no known shape inside, are imported whole with their own text frame.
			/// </summary>
			private void LoadShape(Excel.Shape excelShape)
			{
				if (Ungroup(excelShape))
				{
					bool ok = false;
					Excel.ShapeRange excelShapeRange = excelShape.Ungroup();
					//limited support only 1 AutoShape and 1 TextBox grouped together
					if (excelShapeRange.Count == 2)
					{
						if ((excelShapeRange.Item(1).Type == Office.MsoShapeType.msoTextBox) &&
							(excelShapeRange.Item(2).Type != Office.MsoShapeType.msoTextBox))
						{
							maxBottom = Math.Max(maxBottom, ExcelImportPage.CreateImportShape(
								excelShapeRange.Item(2), 
								excelShapeRange.Item(1).TextFrame));
							ok = true;
						}
						else if ((excelShapeRange.Item(2).Type == Office.MsoShapeType.msoTextBox) &&
							(excelShapeRange.Item(1).Type != Office.MsoShapeType.msoTextBox))
						{
							maxBottom = Math.Max(maxBottom, ExcelImportPage.CreateImportShape(
								excelShapeRange.Item(1), 
								excelShapeRange.Item(2).TextFrame));
							ok = true;
						}
					}
					if (!ok)
					{
						LoadShapes(excelShapeRange);
						return;
					}
				}
				else
				{
					maxBottom = Math.Max(maxBottom, ExcelImportPage.CreateImportShape(excelShape, excelShape.TextFrame));
				}
			}

			/// <summary>
			/// Returns true only for a group with a child, at any nesting depth, whose type
			/// ExcelImportShape.IsKnownShape accepts. Non-groups return false.
			/// </summary>
			private bool Ungroup(Excel.Shape excelShape)
			{
				if (excelShape.Type != Office.MsoShapeType.msoGroup)
				{
					return false;
				}
				else 
				{
					for (int i = 1; i <= excelShape.GroupItems.Count; i++)
					{
						Excel.Shape childShape = excelShape.GroupItems.Item(i);
						if (ExcelImportShape.IsKnownShape(childShape.Type))
						{
							return true;
						}
						else if (Ungroup(childShape))
						{
							return true;
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Imports the non-empty cells of the used range row by row. Each Next call stops at the
		/// next filled cell.
		/// </summary>
		private class CellsLoader : ExcelJobExecutor
		{
			/// <summary>
			/// Row index within the used range, not within the sheet, because cells are fetched
			/// through usedRange.get_Item.
			/// </summary>
			private int laneRow;
			/// <summary>
			/// Starts at 1 and steps once for every cell visited, empty or not. It is reported as
			/// Statistic1.
			/// </summary>
			private int currentRangeIndex = 1;

			private Excel.Range usedRange;
			private Excel.Range currentExcelRange;
			private object[,] values;

			private int currentRow = 1;
			private int currentColumn = 1;

			private double maxBottom = ImportConstants.MinBottom;

			public CellsLoader(ExcelImportPage excelImportPage, int laneRow) : base(excelImportPage)
			{
				this.laneRow = laneRow;

				usedRange = ExcelImportPage.ExcelWorksheet.UsedRange;
				// A multi-cell range gives a 1-based object[,], which is why the row and column
				// counters start at 1. A single-cell used range gives a scalar instead, so values
				// stays null and this pass imports nothing.
				if (usedRange.Value2 is object[,]) 
				{
					values = (object[,])usedRange.Value2;
				}
				else 
				{
					values = null;
				}
			}

			public double MaxBottom
			{
				get
				{
					return maxBottom;
				}
			}

			private int RowsCount
			{
				get
				{
					if (values != null)
					{
						return values.GetLength(0);
					}
					else
					{
						return 0;
					}
				}
			}

			private int ColumnsCount
			{
				get
				{
					if (values != null)
					{
						return values.GetLength(1);
					}
					else
					{
						return 0;
					}
				}
			}

			/// <summary>
			/// Calls NextCell until a filled cell is imported or the rows run out. For example, in
			/// a 2×3 range where only cell (2,1) is filled, one call walks (1,1) to (1,3), wraps to
			/// row 2 and returns (2,1). The next call steps through the rest and returns false.
			/// </summary>
			public override bool Next()
			{
				currentExcelRange = null;
				while ((currentExcelRange == null) && (currentRow <= RowsCount))
				{
					currentExcelRange = NextCell();
				}
				return (currentExcelRange != null);
			}

			/// <summary>
			/// Wraps to the next row once the column passes the end. It returns null both for an
			/// empty cell and after the last row.
			/// </summary>
			private Excel.Range NextCell()
			{
				Excel.Range excelRange = null;
				if (currentColumn > ColumnsCount)
				{
					currentRow++;
					currentColumn = 1;
				}
				if (currentRow <= RowsCount)
				{
					if (values[currentRow, currentColumn] != null)
					{
						excelRange = (Excel.Range)usedRange.get_Item(currentRow, currentColumn);
						ExcelImportRange excelImportRange;
						if (laneRow == currentRow)
						{
							excelImportRange = new ExcelImportLane(excelRange, ExcelImportPage);
						}
						else
						{
							excelImportRange = new ExcelImportRange(excelRange, ExcelImportPage);
						}
						ExcelImportPage.AddOfficeImportShape(excelImportRange);
						// Range.Top and Height come back as objects, so they are converted before
						// the bottom edge is compared.
						maxBottom = Math.Max(maxBottom, Convert.ToDouble(excelRange.Top) + Convert.ToDouble(excelRange.Height));
					}
					currentColumn++;
					currentRangeIndex++;
				}
				return excelRange;
			}

			public override int Count
			{
				get
				{
					return RowsCount * ColumnsCount;
				}
			}

			public override string Statistic1
			{
				get
				{
					return currentRangeIndex.ToString();
				}
			}

			public override string Statistic2
			{
				get
				{
					return Count.ToString();
				}
			}
		}

		/// <summary>
		/// The paper size and the four margins are converted to millimetres for the base page. The
		/// order matters. All shapes must be registered before UpdateConnectors runs, because an
		/// end shape may come later in the worksheet. UpdateLanes runs last because it needs both
		/// loaders' bottoms.
		/// </summary>
		public ExcelImportPage(Excel.Worksheet excelWorksheet, int laneRow, Icon icon, bool silent) 
			: base(excelWorksheet.Name,
			       ExcelImportPaperSizeRegistry.Instance.GetPaperSizeMm(excelWorksheet.PageSetup).Width,
			       ExcelImportPaperSizeRegistry.Instance.GetPaperSizeMm(excelWorksheet.PageSetup).Height,
			       ImportConstants.OfficeUnit2mm(excelWorksheet.PageSetup.LeftMargin),
			       ImportConstants.OfficeUnit2mm(excelWorksheet.PageSetup.TopMargin),
			       ImportConstants.OfficeUnit2mm(excelWorksheet.PageSetup.RightMargin),
			       ImportConstants.OfficeUnit2mm(excelWorksheet.PageSetup.BottomMargin))
		{
			this.excelWorksheet = excelWorksheet;

			ShapesLoader shapesLoader = new ShapesLoader(this);
			ProgressForm form = new ProgressForm(shapesLoader, true, false, string.Format(
				OfficeInterfaceResourceHelper.Instance.GetStringValue("import.import.shapes"),
				OfficeInterfaceResourceHelper.Instance.GetStringValue("import.excel")), icon);
			if (form.ShowDialog(silent) == DialogResult.Cancel) 
			{
				throw new ImportCanceledException();
			}
			UpdateConnectors();
			
			CellsLoader cellsLoader = new CellsLoader(this, laneRow);
			form = new ProgressForm(cellsLoader, true, false, 
				OfficeInterfaceResourceHelper.Instance.GetStringValue("import.excel.import.cells"), icon);
			if (form.ShowDialog(silent) == DialogResult.Cancel) 
			{
				throw new ImportCanceledException();
			}

			UpdateLanes(Math.Max(shapesLoader.MaxBottom, cellsLoader.MaxBottom));
		}

		public Excel.Worksheet ExcelWorksheet
		{
			get
			{
				return excelWorksheet;
			}
		}

		/// <summary>
		/// Wraps the shape, makes its name unique, registers it, adds it to the page and returns
		/// its bottom edge in points.
		/// </summary>
		private double CreateImportShape(Excel.Shape excelShape, Excel.TextFrame excelTextFrame)
		{
			ExcelImportShape excelImportShape = ExcelImportShape.Make(excelShape, excelTextFrame, this);
			if (shapeRegistry.Contains(ShapeId(excelShape)))
			{
				//name not unique
				int k = 1;
				bool fail = false;
				// Duplicate names are resolved by appending k to the Excel shape's name until it
				// is unique. This renames the shape in the workbook itself. With k = 1 and then 2,
				// "Box" becomes "Box1" and then "Box12". A rename that throws ends the renaming;
				// the shape then keeps its duplicate name.
				while (shapeRegistry.Contains(ShapeId(excelShape)) || fail)
				{
					try 
					{
						excelShape.Name = excelShape.Name + k;
						fail = false;
					}
					catch (Exception e)
					{
						fail = true;
						break;
					}
					k++;
				}
			}

			// If a rename failed, the registry keeps the first shape under that name, so
			// connectors can only attach to that one. The new shape is still added to the page.
			if (!shapeRegistry.Contains(ShapeId(excelShape)))
			{
				shapeRegistry.Add(ShapeId(excelShape), excelImportShape);
			}

			AddOfficeImportShape(excelImportShape);

			return excelShape.Top + excelShape.Height;
		}

		/// <summary>
		/// Links each registered connector shape to the registered shapes at its begin and end. An
		/// end that is not connected, or whose shape is not in the registry, stays unset.
		/// </summary>
		private void UpdateConnectors()
		{
			foreach (ExcelImportShape excelImportShape in shapeRegistry.Values)
			{
				if (excelImportShape is ExcelImportConnectorShape)
				{
					Excel.ConnectorFormat excelConnectorFormat = ((ExcelImportConnectorShape)excelImportShape).ExcelConnectorFormat; 
					if ((excelConnectorFormat.BeginConnected == Office.MsoTriState.msoTrue) &&
						shapeRegistry.Contains(ShapeId(excelConnectorFormat.BeginConnectedShape)))
					{
						((ExcelImportConnector)excelImportShape).SetBegin(
							(ExcelImportShape)shapeRegistry[ShapeId(excelConnectorFormat.BeginConnectedShape)]);
					}
					if ((excelConnectorFormat.EndConnected == Office.MsoTriState.msoTrue) &&
						shapeRegistry.Contains(ShapeId(excelConnectorFormat.EndConnectedShape)))
					{
						((ExcelImportConnector)excelImportShape).SetEnd(
							(ExcelImportShape)shapeRegistry[ShapeId(excelConnectorFormat.EndConnectedShape)]);
					}
				}
			}
		}

		/// <summary>
		/// Sets the bottom of every lane to the given value, so lanes reach down to the lowest
		/// imported shape or cell.
		/// </summary>
		private void UpdateLanes(double maxBottom)
		{
			foreach (IOfficeImportShape officeImportShape in OfficeImportShapes)
			{
				if (officeImportShape is ExcelImportLane)
				{
					((ExcelImportLane)officeImportShape).SetBottom(maxBottom);
				}
			}
		}

		/// <summary>
		/// The Excel shape name serves as the registry key, which is why CreateImportShape renames
		/// duplicates.
		/// </summary>
		public static string ShapeId(Excel.Shape excelShape)
		{
			return excelShape.Name;
		}
	}
}
