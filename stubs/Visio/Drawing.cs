// Stand-in for what Visio does when shapes are drawn, dropped, copied and glued (part of the
// Microsoft.Office.Interop.Visio stand-in): new rectangles, ovals, lines and arcs with their
// geometry, instances of masters, pictures of clipboard data, copies with their formulas
// re-pointed to the copied shapes, and the glue of connector ends to connection points with the
// Connects it makes and breaks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Visio
{
	internal static class ShapeDrawing
	{
		/// <summary>A new empty shape in the parent (a page, master or group sheet); a plain shape becomes a group.</summary>
		internal static Shape NewShape(IVShape parent)
		{
			if (parent.sheetOwner == null && parent.type != (short)VisShapeTypes.visTypeGroup)
				parent.ConvertToGroup();
			Shape shape = new Shape();
			shape.id = parent.NextShapeId();
			shape.parentShape = parent;
			parent.children.Add(shape);
			return shape;
		}

		internal static Shape Rectangle(IVShape parent, double x1, double y1, double x2, double y2)
		{
			Shape shape = NewShape(parent);
			Place2D(shape, x1, y1, x2, y2);
			short geometry = shape.AddSection(CellNames.FirstGeometry);
			AddRow(shape, geometry, VisRowTags.visTagComponent);
			AddRow(shape, geometry, VisRowTags.visTagMoveTo, "Width*0", "Height*0");
			AddRow(shape, geometry, VisRowTags.visTagLineTo, "Width*1", "Height*0");
			AddRow(shape, geometry, VisRowTags.visTagLineTo, "Width*1", "Height*1");
			AddRow(shape, geometry, VisRowTags.visTagLineTo, "Width*0", "Height*1");
			AddRow(shape, geometry, VisRowTags.visTagLineTo, "Geometry1.X1", "Geometry1.Y1");
			shape.RaiseAdded();
			return shape;
		}

		internal static Shape Oval(IVShape parent, double x1, double y1, double x2, double y2)
		{
			Shape shape = NewShape(parent);
			Place2D(shape, x1, y1, x2, y2);
			short geometry = shape.AddSection(CellNames.FirstGeometry);
			AddRow(shape, geometry, VisRowTags.visTagComponent);
			AddRow(shape, geometry, VisRowTags.visTagEllipse, "Width*0.5", "Height*0.5", "Width*1", "Height*0.5", "Width*0.5", "Height*1");
			shape.RaiseAdded();
			return shape;
		}

		internal static Shape Line(IVShape parent, double xBegin, double yBegin, double xEnd, double yEnd)
		{
			Shape shape = NewShape(parent);
			Place1D(shape, xBegin, yBegin, xEnd, yEnd);
			short geometry = shape.AddSection(CellNames.FirstGeometry);
			AddRow(shape, geometry, VisRowTags.visTagComponent);
			AddRow(shape, geometry, VisRowTags.visTagMoveTo, "Width*0", "Height*0.5");
			AddRow(shape, geometry, VisRowTags.visTagLineTo, "Width*1", "Height*0.5");
			shape.RaiseAdded();
			return shape;
		}

		/// <summary>A quarter of an ellipse from begin to end, bulging left (counterclockwise) or right.</summary>
		internal static Shape QuarterArc(IVShape parent, double xBegin, double yBegin, double xEnd, double yEnd, VisArcSweepFlags sweep)
		{
			Shape shape = NewShape(parent);
			Place1D(shape, xBegin, yBegin, xEnd, yEnd);
			short geometry = shape.AddSection(CellNames.FirstGeometry);
			AddRow(shape, geometry, VisRowTags.visTagComponent);
			AddRow(shape, geometry, VisRowTags.visTagMoveTo, "Width*0", "Height*0.5");
			// the bow of a quarter circle over its chord is (1 - cos 45°) / (2 sin 45°) of the chord
			string bow = (sweep == VisArcSweepFlags.visSWEEP_CCW ? "" : "-") + "Width*0.2071";
			AddRow(shape, geometry, VisRowTags.visTagArcTo, "Width*1", "Height*0.5", bow);
			shape.RaiseAdded();
			return shape;
		}

		/// <summary>
		/// A picture file as a foreign shape in the parent, centered in it, as large as the picture
		/// (its pixels at its resolution; 1 inch square when the file is no picture that can be read).
		/// </summary>
		internal static Shape Import(IVShape parent, string fileName)
		{
			string path = DocumentStore.LocalPath(fileName);
			if (!System.IO.File.Exists(path))
				throw new COMException("File not found: " + fileName);
			double width = 1, height = 1;
			try
			{
				using (System.Drawing.Image image = System.Drawing.Image.FromFile(path))
				{
					width = image.Width / (image.HorizontalResolution > 0 ? image.HorizontalResolution : 96.0);
					height = image.Height / (image.VerticalResolution > 0 ? image.VerticalResolution : 96.0);
				}
			}
			catch (Exception)
			{
				// a file that System.Drawing cannot read keeps the default size
			}
			double centerX, centerY;
			if (parent.sheetOwner != null)
			{
				centerX = parent.CellValue("PageWidth") / 2;
				centerY = parent.CellValue("PageHeight") / 2;
			}
			else
			{
				centerX = parent.CellValue("Width") / 2;
				centerY = parent.CellValue("Height") / 2;
			}
			Shape shape = NewShape(parent);
			shape.type = (short)VisShapeTypes.visTypeForeignObject;
			shape.foreignData = System.IO.File.ReadAllBytes(path);
			shape.foreignType = System.IO.Path.GetExtension(path).ToLowerInvariant();
			Place2D(shape, centerX - width / 2, centerY - height / 2, centerX + width / 2, centerY + height / 2);
			shape.RaiseAdded();
			return shape;
		}

		private static void Place2D(IVShape shape, double x1, double y1, double x2, double y2)
		{
			shape.SetCell("Width", Math.Abs(x2 - x1));
			shape.SetCell("Height", Math.Abs(y2 - y1));
			shape.SetCell("PinX", (x1 + x2) / 2);
			shape.SetCell("PinY", (y1 + y2) / 2);
			shape.SetCellFormula("LocPinX", "Width*0.5");
			shape.SetCellFormula("LocPinY", "Height*0.5");
		}

		internal static void Place1D(IVShape shape, double xBegin, double yBegin, double xEnd, double yEnd)
		{
			shape.oneD = true;
			shape.SetCell("BeginX", xBegin);
			shape.SetCell("BeginY", yBegin);
			shape.SetCell("EndX", xEnd);
			shape.SetCell("EndY", yEnd);
			shape.SetCellFormula("PinX", "GUARD((BeginX+EndX)/2)");
			shape.SetCellFormula("PinY", "GUARD((BeginY+EndY)/2)");
			shape.SetCellFormula("Width", "GUARD(SQRT((EndX-BeginX)^2+(EndY-BeginY)^2))");
			shape.SetCellFormula("Height", "0");
			shape.SetCellFormula("Angle", "GUARD(ATAN2(EndY-BeginY,EndX-BeginX))");
			shape.SetCellFormula("LocPinX", "GUARD(Width*0.5)");
			shape.SetCellFormula("LocPinY", "GUARD(Height*0.5)");
		}

		private static void AddRow(IVShape shape, short section, VisRowTags tag, params string[] formulas)
		{
			short row = shape.AddRow(section, (short)VisRowIndices.visRowLast, (short)tag);
			for (short column = 0; column < formulas.Length; column++)
				shape.CellAt(section, row, column, true).SetFormula(formulas[column], false);
		}

		/// <summary>Drops a master (its shapes as one instance) or a copy of a shape into the parent at x, y.</summary>
		internal static Shape Drop(IVShape parent, object objectToDrop, double x, double y)
		{
			Shape dropped;
			Master master = objectToDrop as Master;
			if (master != null)
			{
				master = LocalMaster(parent.Document, master);
				IVShape masterSheet = master.PageSheet;
				if (masterSheet.children.Count == 0)
					throw new COMException("The master " + master.NameU + " has no shapes.");
				if (masterSheet.children.Count == 1)
					dropped = ShapeCopier.CopySet(new List<IVShape> { masterSheet.children[0] }, parent)[0];
				else
					dropped = GroupCopy(masterSheet, parent);
				dropped.master = master;
				ShapeCopier.NameInstance(dropped, master.NameU);
			}
			else if (objectToDrop is IVShape)
			{
				dropped = ShapeCopier.CopySet(new List<IVShape> { (IVShape)objectToDrop }, parent)[0];
				LocalMasters(parent.Document, dropped);
			}
			else if (objectToDrop is System.Windows.Forms.IDataObject)
				dropped = Picture(parent, (System.Windows.Forms.IDataObject)objectToDrop);
			else
				throw new COMException("Only masters, shapes and clipboard data can be dropped.");
			double centerX = dropped.oneD ? (dropped.CellValue("BeginX") + dropped.CellValue("EndX")) / 2 : dropped.CellValue("PinX");
			double centerY = dropped.oneD ? (dropped.CellValue("BeginY") + dropped.CellValue("EndY")) / 2 : dropped.CellValue("PinY");
			dropped.MoveBy(x - centerX, y - centerY);
			if (dropped.ContainingPage != null)
				dropped.ContainingPage.ApplyThemeColors(dropped);
			dropped.RaiseAdded();
			return dropped;
		}

		/// <summary>The picture of clipboard data (as Visio pastes it) as a foreign shape, as large as the picture at 96 pixels an inch.</summary>
		private static Shape Picture(IVShape parent, System.Windows.Forms.IDataObject data)
		{
			System.Drawing.Image image = data.GetData(System.Windows.Forms.DataFormats.Bitmap, true) as System.Drawing.Image;
			if (image == null)
				throw new COMException("The clipboard data holds no picture.");
			Shape shape = NewShape(parent);
			shape.type = (short)VisShapeTypes.visTypeForeignObject;
			using (System.IO.MemoryStream png = new System.IO.MemoryStream())
			{
				image.Save(png, System.Drawing.Imaging.ImageFormat.Png);
				shape.foreignData = png.ToArray();
			}
			shape.foreignType = ".png";
			Place2D(shape, 0, 0, image.Width / 96.0, image.Height / 96.0);
			return shape;
		}

		/// <summary>
		/// The document's own copy of a master from another document (a stencil): found by its base ID
		/// or name, or copied into the document's masters.
		/// </summary>
		private static Master LocalMaster(Document document, Master master)
		{
			if (document == null || master.Document == document)
				return master;
			foreach (Master local in document.masters)
				if (local.baseId == master.baseId || string.Equals(local.NameU, master.NameU, StringComparison.OrdinalIgnoreCase))
					return local;
			return document.Masters.Drop(master, 0, 0);
		}

		/// <summary>A shape dropped from another document and its sub-shapes take the document's own copies of their masters.</summary>
		private static void LocalMasters(Document document, IVShape shape)
		{
			if (shape.master != null)
				shape.master = LocalMaster(document, shape.master);
			foreach (Shape child in shape.children)
				LocalMasters(document, child);
		}

		/// <summary>The shapes of a master as one group the size of their bounds.</summary>
		private static Shape GroupCopy(IVShape masterSheet, IVShape parent)
		{
			double left = double.MaxValue, bottom = double.MaxValue, right = double.MinValue, top = double.MinValue;
			foreach (Shape member in masterSheet.children)
			{
				double l, b, r, t;
				Bounds(member, out l, out b, out r, out t);
				left = Math.Min(left, l);
				bottom = Math.Min(bottom, b);
				right = Math.Max(right, r);
				top = Math.Max(top, t);
			}
			Shape group = new Shape();
			group.id = parent.NextShapeId();
			group.type = (short)VisShapeTypes.visTypeGroup;
			group.parentShape = parent;
			parent.children.Add(group);
			group.SetCell("Width", right - left);
			group.SetCell("Height", top - bottom);
			group.SetCell("PinX", (left + right) / 2);
			group.SetCell("PinY", (bottom + top) / 2);
			List<Shape> members = ShapeCopier.CopySet(new List<IVShape>(masterSheet.children), group);
			foreach (Shape member in members)
				member.MoveBy(-left, -bottom);
			return group;
		}

		/// <summary>The shape's bounding box in its parent's coordinates.</summary>
		internal static void Bounds(IVShape shape, out double left, out double bottom, out double right, out double top)
		{
			double width = shape.CellValue("Width"), height = shape.CellValue("Height");
			left = bottom = double.MaxValue;
			right = top = double.MinValue;
			foreach (double[] corner in new[] { new[] { 0.0, 0.0 }, new[] { width, 0.0 }, new[] { width, height }, new[] { 0.0, height } })
			{
				double x, y;
				shape.LocalToParent(corner[0], corner[1], out x, out y);
				left = Math.Min(left, x);
				right = Math.Max(right, x);
				bottom = Math.Min(bottom, y);
				top = Math.Max(top, y);
			}
		}
	}

	/// <summary>Copies shapes with their sheets, text and sub-shapes.</summary>
	internal static class ShapeCopier
	{
		private static readonly Regex sheetReference = new Regex(@"\bSheet\.(\d+)!", RegexOptions.IgnoreCase);

		/// <summary>A copy that belongs to no page (for the clipboard); it keeps the shape IDs.</summary>
		internal static IVShape Detached(IVShape source)
		{
			return CopySet(new List<IVShape> { source }, null)[0];
		}

		/// <summary>
		/// Copies the shapes into the target (null: detached, keeping IDs). References between the
		/// copied shapes follow the copies; references to other shapes (glue) become values.
		/// </summary>
		internal static List<Shape> CopySet(List<IVShape> sources, IVShape target)
		{
			Dictionary<IVShape, Shape> copies = new Dictionary<IVShape, Shape>();
			Dictionary<int, int> ids = new Dictionary<int, int>();
			List<Shape> result = new List<Shape>();
			foreach (IVShape source in sources)
			{
				Shape copy = Clone(source, target, copies, ids);
				result.Add(copy);
				if (target != null)
				{
					copy.parentShape = target;
					target.children.Add(copy);
				}
			}
			foreach (KeyValuePair<IVShape, Shape> pair in copies)
				CopyCells(pair.Key, pair.Value, ids);
			if (target != null && sources.Count > 0)
			{
				IVShape sourceTop = sources[0].TopSheet;
				IVShape targetTop = target.TopSheet;
				foreach (Connect connect in new List<Connect>(sourceTop.connectList))
				{
					Shape from, to;
					if (copies.TryGetValue(connect.from, out from) && copies.TryGetValue(connect.to, out to))
					{
						Cell fromCell = from.CellAt(connect.fromCell.section.Index, (short)connect.fromCell.section.IndexOf(connect.fromCell.row), connect.fromCell.column, true);
						Cell toCell = to.CellAt(connect.toCell.section.Index, (short)connect.toCell.section.IndexOf(connect.toCell.row), connect.toCell.column, true);
						targetTop.connectList.Add(new Connect(from, fromCell, connect.FromPart, to, toCell, connect.toPart));
					}
				}
			}
			return result;
		}

		private static Shape Clone(IVShape source, IVShape target, Dictionary<IVShape, Shape> copies, Dictionary<int, int> ids)
		{
			Shape copy = new Shape();
			copy.id = target == null ? source.id : target.NextShapeId();
			ids[source.id] = copy.id;
			copy.type = source.type;
			copy.oneD = source.oneD;
			copy.text = source.text;
			copy.foreignData = source.foreignData;
			copy.foreignType = source.foreignType;
			copy.master = source.master;
			copy.name = source.name;
			copy.nameU = source.nameU;
			copies[source] = copy;
			foreach (Shape child in source.children)
			{
				Shape childCopy = Clone(child, target, copies, ids);
				childCopy.parentShape = copy;
				copy.children.Add(childCopy);
			}
			if (target != null && source.name != null)
			{
				string baseName = BaseName(source.name);
				if (baseName != source.name || target.TopSheet.FindByName(source.name) != null)
					copy.name = copy.nameU = baseName + "." + copy.id;
			}
			return copy;
		}

		/// <summary>Copies the sections and cells of one sheet onto another (page or master sheets).</summary>
		internal static void CopySheet(IVShape source, IVShape target)
		{
			CopyCells(source, target, new Dictionary<int, int>());
		}

		private static void CopyCells(IVShape source, IVShape copy, Dictionary<int, int> ids)
		{
			foreach (KeyValuePair<short, SheetSection> entry in source.sections)
			{
				SheetSection section = copy.SectionFor(entry.Key);
				foreach (SheetRow row in entry.Value.Rows)
				{
					SheetRow rowCopy = new SheetRow { Name = row.Name, Tag = row.Tag };
					section.Rows.Add(rowCopy);
					foreach (KeyValuePair<short, Cell> cell in row.Cells)
					{
						Cell cellCopy = new Cell(copy, section, rowCopy, cell.Key, ids.Count == 0 ? cell.Value.formula : Repoint(cell.Value, ids));
						cellCopy.local = cell.Value.local;
						rowCopy.Cells[cell.Key] = cellCopy;
					}
				}
			}
		}

		/// <summary>The formula with Sheet.N references moved to the copies, or its value when it points elsewhere.</summary>
		private static string Repoint(Cell cell, Dictionary<int, int> ids)
		{
			string formula = cell.formula;
			bool outside = false;
			string moved = sheetReference.Replace(formula, match =>
			{
				int newId;
				if (ids.TryGetValue(int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture), out newId))
					return "Sheet." + newId + "!";
				outside = true;
				return match.Value;
			});
			return outside ? ValueFormula(cell.Evaluate(0)) : moved;
		}

		/// <summary>A formula that gives the value.</summary>
		internal static string ValueFormula(FValue value)
		{
			switch (value.Kind)
			{
				case ValueKind.String:
					return FormulaEngine.Quote(value.Str);
				case ValueKind.Bool:
					return value.Num != 0 ? "TRUE" : "FALSE";
				case ValueKind.Color:
					return value.AsString();
				case ValueKind.Error:
					return "0";
				default:
					int unit = value.DisplayUnit != 0 && value.DisplayUnit != (int)VisUnitCodes.visNoCast ? value.DisplayUnit : 0;
					return Units.Formula(unit == 0 ? value.Num : value.Num / Units.Factor(unit), unit);
			}
		}

		/// <summary>The name without the ".ID" that Visio appends to copies (Task.12 is a copy of Task).</summary>
		internal static string BaseName(string shapeName)
		{
			int dot = shapeName.LastIndexOf('.');
			int number;
			if (dot > 0 && int.TryParse(shapeName.Substring(dot + 1), out number))
				return shapeName.Substring(0, dot);
			return shapeName;
		}

		/// <summary>An instance of a master is named after it; a second one on the page gets ".ID" appended.</summary>
		internal static void NameInstance(Shape shape, string masterName)
		{
			IVShape top = shape.TopSheet;
			Shape other = top.FindByName(masterName);
			shape.name = shape.nameU = other != null && other != shape ? masterName + "." + shape.id : masterName;
		}
	}

	/// <summary>Glue of connector ends and the Connects it makes.</summary>
	internal static class Glue
	{
		internal static void GlueTo(Cell from, Cell to)
		{
			IVShape connector = from.shape;
			IVShape target = to.shape;
			bool begin;
			if (!IsEnd(from, out begin))
				throw new COMException("Only the begin or end of a one-dimensional shape can be glued.");
			if (target == connector)
				throw new COMException("A shape cannot be glued to itself.");
			string xCell, yCell;
			short toPart;
			if (to.section.Index == CellNames.Connections)
			{
				int row = to.section.IndexOf(to.row);
				xCell = "Connections.X" + (row + 1);
				yCell = "Connections.Y" + (row + 1);
				toPart = (short)(100 + row);
				to = target.CellAt(CellNames.Connections, (short)row, 0, true);
			}
			else if (to.section.Index == CellNames.Object && to.section.IndexOf(to.row) == 1 && to.column <= 1)
			{
				xCell = "LocPinX";
				yCell = "LocPinY";
				toPart = (short)VisToParts.visWholeShape;
				to = target.CellAt(CellNames.Object, 1, 0, true);
			}
			else
				throw new COMException("A connector can only be glued to a connection point or to a whole shape.");

			Unglue(connector, begin);
			string point = "PNT(" + target.NameID + "!" + xCell + "," + target.NameID + "!" + yCell + ")";
			for (IVShape level = target; level != null && level.sheetOwner == null; level = level.parentShape)
				point = "PAR(" + point + ")";
			string prefix = begin ? "Begin" : "End";
			Cell fromX = connector.FindCell(prefix + "X", true);
			Connect connect = new Connect(connector, fromX, (short)(begin ? VisFromParts.visBegin : VisFromParts.visEnd), target, to, toPart);
			connector.TopSheet.connectList.Add(connect);
			fromX.SetFormula(point, true);
			connector.FindCell(prefix + "Y", true).SetFormula(point, true);
			// As in Visio, the connector's pin follows its moved end: its PinX changes too.
			connector.RaiseCellChanged(connector.FindCell("PinX", true));
			Application application = connector.Application;
			if (application != null && connector.Document != null)
				application.OnConnectionsAdded(new Connects(new List<Connect> { connect }));
		}

		/// <summary>True for BeginX, BeginY, EndX and EndY of a one-dimensional shape.</summary>
		private static bool IsEnd(Cell cell, out bool begin)
		{
			begin = cell.column <= 1;
			return cell.shape.oneD && cell.section.Index == CellNames.Object
				&& cell.section.IndexOf(cell.row) == (int)VisRowIndices.visRowXForm1D && cell.column <= 3;
		}

		/// <summary>Loosens the glue of one end of the connector.</summary>
		private static void Unglue(IVShape connector, bool begin)
		{
			short part = (short)(begin ? VisFromParts.visBegin : VisFromParts.visEnd);
			List<Connect> removed = connector.TopSheet.connectList.FindAll(c => c.from == connector && c.FromPart == part);
			Remove(connector.TopSheet, removed);
		}

		private static void Remove(IVShape top, List<Connect> removed)
		{
			if (removed.Count == 0)
				return;
			foreach (Connect connect in removed)
				top.connectList.Remove(connect);
			Application application = top.Application;
			if (application != null && top.Document != null)
				application.OnConnectionsDeleted(new Connects(removed));
		}

		/// <summary>An end whose formula no longer follows the shape it was glued to comes loose.</summary>
		internal static void CellFormulaSet(Cell cell)
		{
			bool begin;
			if (!IsEnd(cell, out begin))
				return;
			IVShape connector = cell.shape;
			short part = (short)(begin ? VisFromParts.visBegin : VisFromParts.visEnd);
			List<Connect> loose = connector.TopSheet.connectList.FindAll(c => c.from == connector && c.FromPart == part
				&& cell.formula.IndexOf(c.to.NameID + "!", StringComparison.OrdinalIgnoreCase) < 0);
			Remove(connector.TopSheet, loose);
		}

		/// <summary>Before a shape goes: ends glued to it keep their place as values, its connections go.</summary>
		internal static void ShapeDeleted(IVShape shape)
		{
			IVShape top = shape.TopSheet;
			List<IVShape> going = new List<IVShape> { shape };
			going.AddRange(shape.AllShapes());
			List<Connect> removed = top.connectList.FindAll(c => going.Contains(c.from) || going.Contains(c.to));
			foreach (Connect connect in removed)
			{
				if (going.Contains(connect.from))
					continue;
				string prefix = connect.FromPart == (short)VisFromParts.visBegin ? "Begin" : "End";
				Cell x = connect.from.FindCell(prefix + "X", true);
				Cell y = connect.from.FindCell(prefix + "Y", true);
				double xValue = x.Evaluate(0).AsNumber(), yValue = y.Evaluate(0).AsNumber();
				x.formula = Units.FormatNumber(xValue);
				y.formula = Units.FormatNumber(yValue);
			}
			Remove(top, removed);
		}

		internal static List<Connect> ConnectsFrom(IVShape shape)
		{
			return shape.TopSheet.connectList.FindAll(c => c.from == shape);
		}

		internal static List<Connect> ConnectsTo(IVShape shape)
		{
			return shape.TopSheet.connectList.FindAll(c => c.to == shape);
		}
	}
}
