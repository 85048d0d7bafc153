// Stand-in for the Visio shape (Microsoft.Office.Interop.Visio IVShape and Shape): a shape on a
// page, in a master or a group, a page sheet or the document sheet, with its ShapeSheet sections,
// rows and cells, its text, its sub-shapes, its unique ID and the drawing, grouping, copying and
// deleting the add-in does with it. Changes raise the Application's events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Visio
{
	public class IVShape
	{
		internal IVShape parentShape;
		/// <summary>The Page, Master or Document whose sheet this shape is (null for other shapes).</summary>
		internal object sheetOwner;
		internal short type = (short)VisShapeTypes.visTypeShape;
		internal bool oneD;
		internal int id;
		internal string name;
		internal string nameU;
		internal string text = "";
		internal Master master;
		internal string uniqueId;
		internal int nextId = 1;
		/// <summary>The file contents of an imported picture (a foreign shape) and its extension.</summary>
		internal byte[] foreignData;
		internal string foreignType;
		internal readonly List<Shape> children = new List<Shape>();
		/// <summary>The connections of the page or master (kept on its sheet).</summary>
		internal readonly List<Connect> connectList = new List<Connect>();
		internal readonly SortedDictionary<short, SheetSection> sections = new SortedDictionary<short, SheetSection>();

		internal IVShape()
		{
		}

		// ------------------------------------------------------------------ identity

		public int ID
		{
			get { return id; }
		}

		public short Type
		{
			get { return type; }
		}

		/// <summary>-1 for a one-dimensional shape (a line or connector), 0 for others.</summary>
		public short OneD
		{
			get { return (short)(oneD ? -1 : 0); }
		}

		public string Name
		{
			get { return name ?? NameID; }
			set { Rename(value); }
		}

		public string NameU
		{
			get { return nameU ?? name ?? NameID; }
			set { Rename(value); }
		}

		/// <summary>The name by which formulas reference the shape: Sheet.ID.</summary>
		public string NameID
		{
			get { return "Sheet." + id; }
		}

		public string Text
		{
			get { return text; }
			set
			{
				string newText = value ?? "";
				if (newText == text)
					return;
				text = newText;
				Application application = Application;
				if (application != null && Document != null)
					application.OnTextChanged((Shape)this);
			}
		}

		public Master Master
		{
			get { return master; }
		}

		/// <summary>The position of the shape among the shapes of its parent (1-based).</summary>
		public short Index
		{
			get { return (short)(parentShape == null ? 0 : parentShape.children.IndexOf((Shape)this) + 1); }
		}

		public string get_UniqueID(short fUniqueID)
		{
			switch (fUniqueID)
			{
				case (short)VisUniqueIDArgs.visGetOrMakeGUID:
					if (uniqueId == null)
						uniqueId = Guid.NewGuid().ToString("B").ToUpperInvariant();
					return uniqueId;
				case (short)VisUniqueIDArgs.visDeleteGUID:
					uniqueId = null;
					return "";
				default:
					return uniqueId ?? "";
			}
		}

		/// <summary>UniqueID[flags], as the interop's indexed property.</summary>
		public UniqueIDProperty UniqueID
		{
			get { return new UniqueIDProperty(this); }
		}

		public class UniqueIDProperty
		{
			private readonly IVShape shape;

			internal UniqueIDProperty(IVShape shape)
			{
				this.shape = shape;
			}

			public string this[short fUniqueID]
			{
				get { return shape.get_UniqueID(fUniqueID); }
			}
		}

		// ------------------------------------------------------------------ where the shape is

		public Application Application
		{
			get
			{
				Document document = Document;
				return document == null ? null : document.Application;
			}
		}

		public Document Document
		{
			get
			{
				IVShape top = TopSheet;
				if (top.sheetOwner is Page)
					return ((Page)top.sheetOwner).Document;
				if (top.sheetOwner is Master)
					return ((Master)top.sheetOwner).Document;
				return top.sheetOwner as Document;
			}
		}

		public Page ContainingPage
		{
			get { return TopSheet.sheetOwner as Page; }
		}

		/// <summary>The group that holds the shape, or the page (or master) sheet for a shape at the top.</summary>
		public Shape ContainingShape
		{
			get { return (Shape)parentShape; }
		}

		/// <summary>The group that holds the shape, or the Page or Master for a shape at the top.</summary>
		public object Parent
		{
			get
			{
				if (parentShape == null)
					return null;
				if (parentShape.sheetOwner != null)
					return parentShape.sheetOwner;
				return parentShape;
			}
		}

		public Shapes Shapes
		{
			get { return new Shapes(this); }
		}

		/// <summary>The ID of the page the shape is on, or -1 when it is on no page (in a master, or deleted).</summary>
		public int ContainingPageID
		{
			get
			{
				Page page = ContainingPage;
				return page == null || page.Document == null || (parentShape == null && sheetOwner == null) ? -1 : page.ID;
			}
		}

		// ------------------------------------------------------------------ cells

		public Cell get_Cells(string localeSpecificCellName)
		{
			return CellOrThrow(localeSpecificCellName);
		}

		public Cell get_CellsU(string localeIndependentCellName)
		{
			return CellOrThrow(localeIndependentCellName);
		}

		/// <summary>Cells[name], as the interop's indexed property.</summary>
		public CellsProperty Cells
		{
			get { return new CellsProperty(this); }
		}

		public class CellsProperty
		{
			private readonly IVShape shape;

			internal CellsProperty(IVShape shape)
			{
				this.shape = shape;
			}

			public Cell this[string name]
			{
				get { return shape.CellOrThrow(name); }
			}
		}

		public Cell get_CellsSRC(short Section, short Row, short Column)
		{
			Cell cell = CellAt(Section, Row, Column, true);
			if (cell == null)
				throw new COMException("Unexpected end of file.");
			return cell;
		}

		/// <summary>CellsSRC[section, row, cell], as the interop's indexed property.</summary>
		public CellsSRCProperty CellsSRC
		{
			get { return new CellsSRCProperty(this); }
		}

		public class CellsSRCProperty
		{
			private readonly IVShape shape;

			internal CellsSRCProperty(IVShape shape)
			{
				this.shape = shape;
			}

			public Cell this[short Section, short Row, short Column]
			{
				get { return shape.get_CellsSRC(Section, Row, Column); }
			}
		}

		public short get_CellExists(string localeSpecificCellName, short fExistsLocally)
		{
			return (short)(FindCell(localeSpecificCellName, false) != null ? -1 : 0);
		}

		public short get_CellExistsU(string localeIndependentCellName, short fExistsLocally)
		{
			return get_CellExists(localeIndependentCellName, fExistsLocally);
		}

		public short get_CellsSRCExists(short Section, short Row, short Column, short fExistsLocally)
		{
			return (short)(CellAt(Section, Row, Column, false) != null ? -1 : 0);
		}

		public short get_SectionExists(short Section, short fExistsLocally)
		{
			if (Section == CellNames.Object)
				return -1;
			SheetSection section;
			return (short)(sections.TryGetValue(Section, out section) ? -1 : 0);
		}

		public short get_RowExists(short Section, short Row, short fExistsLocally)
		{
			return (short)(RowAt(Section, Row) != null ? -1 : 0);
		}

		public short get_RowCount(short Section)
		{
			SheetSection section;
			if (Section == CellNames.Object || !sections.TryGetValue(Section, out section))
				return 0;
			return (short)section.Rows.Count;
		}

		public short get_RowType(short Section, short Row)
		{
			SheetRow row = RowAt(Section, Row);
			if (row == null)
				throw new COMException("Unexpected end of file.");
			return row.Tag;
		}

		public Section get_Section(short Index)
		{
			SheetSection section;
			if (!sections.TryGetValue(Index, out section))
				throw new COMException("Unexpected end of file.");
			return new Section(this, section);
		}

		/// <summary>Adds a section; for geometry the next free geometry section. Returns its index.</summary>
		public short AddSection(short Section)
		{
			short index = Section;
			if (CellNames.IsGeometry(Section))
			{
				index = CellNames.FirstGeometry;
				while (sections.ContainsKey(index))
					index++;
			}
			if (!sections.ContainsKey(index))
				sections[index] = new SheetSection(index);
			return index;
		}

		public void DeleteSection(short Section)
		{
			if (sections.Remove(Section) && CellNames.IsGeometry(Section))
			{
				// the geometry sections after it move up, as Visio numbers them without gaps
				List<SheetSection> geometry = new List<SheetSection>();
				foreach (KeyValuePair<short, SheetSection> entry in sections)
					if (CellNames.IsGeometry(entry.Key))
						geometry.Add(entry.Value);
				foreach (SheetSection section in geometry)
					sections.Remove(section.Index);
				short index = CellNames.FirstGeometry;
				foreach (SheetSection section in geometry)
				{
					section.Index = index++;
					sections[section.Index] = section;
				}
			}
		}

		/// <summary>Adds a row before the row index (visRowLast: at the end); returns the new row's index.</summary>
		public short AddRow(short Section, short Row, short RowTag)
		{
			return AddRowInternal(Section, Row, RowTag, null);
		}

		public short AddRows(short Section, short Row, short RowTag, short RowCount)
		{
			short first = -1;
			for (int i = 0; i < RowCount; i++)
			{
				short added = AddRowInternal(Section, Row < 0 ? Row : (short)(Row + i), RowTag, null);
				if (first < 0)
					first = added;
			}
			return first;
		}

		public short AddNamedRow(short Section, string RowName, short RowTag)
		{
			return AddRowInternal(Section, (short)VisRowIndices.visRowLast, RowTag, RowName);
		}

		public void DeleteRow(short Section, short Row)
		{
			SheetSection section;
			if (!sections.TryGetValue(Section, out section) || Row < 0 || Row >= section.Rows.Count)
				throw new COMException("Unexpected end of file.");
			section.Rows.RemoveAt(Row);
		}

		public string get_RowName(short Section, short Row)
		{
			SheetRow row = RowAt(Section, Row);
			if (row == null)
				throw new COMException("Unexpected end of file.");
			return row.Name;
		}

		public void set_RowName(short Section, short Row, string newName)
		{
			SheetRow row = RowAt(Section, Row);
			if (row == null)
				throw new COMException("Unexpected end of file.");
			SheetSection section;
			sections.TryGetValue(Section, out section);
			RenameRow(section, row, newName);
		}

		public string get_RowNameU(short Section, short Row)
		{
			return get_RowName(Section, Row);
		}

		public void set_RowNameU(short Section, short Row, string newName)
		{
			set_RowName(Section, Row, newName);
		}

		/// <summary>Sets formulas: SRCStream holds section, row, cell triples, formulaArray one formula for each.</summary>
		public short SetFormulas(ref Array SRCStream, ref Array formulaArray, short Flags)
		{
			List<short> indices = ShortList(SRCStream);
			int count = indices.Count / 3;
			if (formulaArray.Length < count)
				throw new ArgumentException("One formula is needed for each cell");
			List<Cell> changed = new List<Cell>();
			for (int i = 0; i < count; i++)
			{
				Cell cell = get_CellsSRC(indices[i * 3], indices[i * 3 + 1], indices[i * 3 + 2]);
				cell.SetFormula(FormulaOf(formulaArray.GetValue(formulaArray.GetLowerBound(0) + i)), false);
				changed.Add(cell);
			}
			foreach (Cell cell in changed)
				RaiseCellChanged(cell);
			return (short)count;
		}

		public short SetFormulas(ref short[] SRCStream, ref object[] formulaArray, short Flags)
		{
			Array indices = SRCStream, formulas = formulaArray;
			return SetFormulas(ref indices, ref formulas, Flags);
		}

		public void GetFormulas(ref short[] SRCStream, out object[] formulaArray)
		{
			Array indices = SRCStream, formulas;
			GetFormulas(ref indices, out formulas);
			formulaArray = (object[])formulas;
		}

		public void GetResults(ref short[] SRCStream, short Flags, ref object[] UnitsNamesOrCodes, out object[] resultArray)
		{
			Array indices = SRCStream, units = UnitsNamesOrCodes, results;
			GetResults(ref indices, Flags, ref units, out results);
			resultArray = (object[])results;
		}

		public short SetResults(ref short[] SRCStream, ref object[] UnitsNamesOrCodes, ref object[] resultArray, short Flags)
		{
			Array indices = SRCStream, units = UnitsNamesOrCodes, results = resultArray;
			return SetResults(ref indices, ref units, ref results, Flags);
		}

		/// <summary>Reads the formulas of the cells that SRCStream names (section, row, cell triples).</summary>
		public void GetFormulas(ref Array SRCStream, out Array formulaArray)
		{
			List<short> indices = ShortList(SRCStream);
			object[] formulas = new object[indices.Count / 3];
			for (int i = 0; i < formulas.Length; i++)
				formulas[i] = get_CellsSRC(indices[i * 3], indices[i * 3 + 1], indices[i * 3 + 2]).FormulaU;
			formulaArray = formulas;
		}

		public void GetFormulasU(ref Array SRCStream, out Array formulaArray)
		{
			GetFormulas(ref SRCStream, out formulaArray);
		}

		/// <summary>Reads results in the units given (one unit for all, or one for each cell); strings when Flags asks for them.</summary>
		public void GetResults(ref Array SRCStream, short Flags, ref Array UnitsNamesOrCodes, out Array resultArray)
		{
			List<short> indices = ShortList(SRCStream);
			object[] results = new object[indices.Count / 3];
			for (int i = 0; i < results.Length; i++)
			{
				Cell cell = get_CellsSRC(indices[i * 3], indices[i * 3 + 1], indices[i * 3 + 2]);
				object unit = UnitFor(UnitsNamesOrCodes, i);
				switch (Flags)
				{
					case 1: // visGetTruncatedInts
						results[i] = cell.get_ResultInt(unit, 0);
						break;
					case 2: // visGetRoundedInts
						results[i] = cell.get_ResultInt(unit, 1);
						break;
					case 3: // visGetStrings
						results[i] = cell.get_ResultStr(unit);
						break;
					default:
						results[i] = cell.get_Result(unit);
						break;
				}
			}
			resultArray = results;
		}

		/// <summary>Sets results in the units given (one unit for all, or one for each cell).</summary>
		public short SetResults(ref Array SRCStream, ref Array UnitsNamesOrCodes, ref Array resultArray, short Flags)
		{
			List<short> indices = ShortList(SRCStream);
			int count = indices.Count / 3;
			for (int i = 0; i < count; i++)
			{
				Cell cell = get_CellsSRC(indices[i * 3], indices[i * 3 + 1], indices[i * 3 + 2]);
				object value = resultArray.GetValue(resultArray.GetLowerBound(0) + i);
				if (value is string)
					cell.set_ResultStr(UnitFor(UnitsNamesOrCodes, i), (string)value);
				else
					cell.set_Result(UnitFor(UnitsNamesOrCodes, i), Convert.ToDouble(value, CultureInfo.InvariantCulture));
			}
			return (short)count;
		}

		// ------------------------------------------------------------------ related objects

		/// <summary>The connections whose connector this shape is.</summary>
		public Connects Connects
		{
			get { return new Connects(Glue.ConnectsFrom(this)); }
		}

		/// <summary>The connections glued to this shape.</summary>
		public Connects FromConnects
		{
			get { return new Connects(Glue.ConnectsTo(this)); }
		}

		public Hyperlinks Hyperlinks
		{
			get { return new Hyperlinks(this); }
		}

		public short LayerCount
		{
			get { return (short)LayerIndices().Count; }
		}

		public Layer get_Layer(short Index)
		{
			List<int> indices = LayerIndices();
			Page page = ContainingPage;
			if (page == null || Index < 1 || Index > indices.Count)
				throw new COMException("Unexpected end of file.");
			return page.Layers[indices[Index - 1] + 1];
		}

		// ------------------------------------------------------------------ changing the drawing

		public void Delete()
		{
			if (parentShape == null)
				throw new COMException("A sheet cannot be deleted.");
			Application application = Application;
			if (application != null && Document != null)
				RaiseBeforeDelete(application, this);
			Glue.ShapeDeleted(this);
			Window.ShapeDeleted(this);
			parentShape.children.Remove((Shape)this);
			parentShape = null;
		}

		/// <summary>A copy of the shape on the same page, a little below and to the right.</summary>
		public Shape Duplicate()
		{
			Shape copy = ShapeCopier.CopySet(new List<IVShape> { this }, parentShape)[0];
			copy.MoveBy(0.25, -0.25);
			copy.RaiseAdded();
			return copy;
		}

		/// <summary>Puts a copy of the shape on the application's clipboard.</summary>
		public void Copy(object Flags = null)
		{
			Application application = Application;
			if (application != null)
				application.Clipboard = new List<IVShape> { ShapeCopier.Detached(this) };
		}

		public void Cut(object Flags = null)
		{
			Copy(Flags);
			Delete();
		}

		public void BringToFront()
		{
			if (parentShape == null)
				return;
			parentShape.children.Remove((Shape)this);
			parentShape.children.Add((Shape)this);
		}

		public void SendToBack()
		{
			if (parentShape == null)
				return;
			parentShape.children.Remove((Shape)this);
			parentShape.children.Insert(0, (Shape)this);
		}

		/// <summary>Makes the shape a group, so it can hold sub-shapes.</summary>
		public void ConvertToGroup()
		{
			type = (short)VisShapeTypes.visTypeGroup;
		}

		/// <summary>
		/// Dissolves the group: its sub-shapes move to the group's parent and, as in Visio, are left
		/// selected in the active window when it shows the group's page.
		/// </summary>
		public void Ungroup()
		{
			if (type != (short)VisShapeTypes.visTypeGroup || parentShape == null)
				throw new COMException("The shape is not a group.");
			Page page = ContainingPage;
			Application application = Application;
			IVShape target = parentShape;
			int position = target.children.IndexOf((Shape)this);
			List<Shape> members = new List<Shape>(children);
			foreach (Shape member in members)
			{
				double x, y;
				LocalToParent(member.CellValue("PinX"), member.CellValue("PinY"), out x, out y);
				children.Remove(member);
				member.parentShape = target;
				target.children.Insert(position++, member);
				member.SetCell("PinX", x);
				member.SetCell("PinY", y);
			}
			Delete();
			foreach (Shape member in members)
				member.RaiseParentChanged();
			Window window = application == null ? null : application.ActiveWindow;
			if (window != null && window.page == page)
				window.SelectOnly(members);
		}

		public Shape DrawRectangle(double x1, double y1, double x2, double y2)
		{
			return ShapeDrawing.Rectangle(this, x1, y1, x2, y2);
		}

		public Shape DrawOval(double x1, double y1, double x2, double y2)
		{
			return ShapeDrawing.Oval(this, x1, y1, x2, y2);
		}

		public Shape DrawLine(double xBegin, double yBegin, double xEnd, double yEnd)
		{
			return ShapeDrawing.Line(this, xBegin, yBegin, xEnd, yEnd);
		}

		public Shape DrawQuarterArc(double xBegin, double yBegin, double xEnd, double yEnd, VisArcSweepFlags SweepFlag)
		{
			return ShapeDrawing.QuarterArc(this, xBegin, yBegin, xEnd, yEnd, SweepFlag);
		}

		/// <summary>Imports a picture file as a new shape inside this shape (which becomes a group), at its center.</summary>
		public Shape Import(string FileName)
		{
			return ShapeDrawing.Import(this, FileName);
		}

		/// <summary>
		/// Where a point (in the coordinates of the shape's parent) lies: visHitInside (2),
		/// visHitOnBoundary (1, within the tolerance of the outline or of a line) or visHitOutside (0).
		/// </summary>
		public short HitTest(double xPos, double yPos, double Tolerance)
		{
			double x, y;
			ParentToLocal(xPos, yPos, out x, out y);
			double width = CellValue("Width"), height = CellValue("Height");
			if (oneD)
			{
				double distance = Math.Abs(y - CellValue("LocPinY"));
				bool along = x >= -Tolerance && x <= width + Tolerance;
				return (short)(along && distance <= Tolerance ? 1 : 0);
			}
			bool inside = x > Tolerance && x < width - Tolerance && y > Tolerance && y < height - Tolerance;
			if (inside)
				return 2;
			bool near = x >= -Tolerance && x <= width + Tolerance && y >= -Tolerance && y <= height + Tolerance;
			return (short)(near ? 1 : 0);
		}

		/// <summary>The picture of the shape as an OLE picture (a metafile handle), which this Visio cannot make.</summary>
		public stdole.IPictureDisp Picture
		{
			get { throw new COMException("This Visio cannot make OLE pictures; use Export to write a picture file."); }
		}

		/// <summary>Writes a picture of the shape to a file (.png, .bmp, .jpg, .gif or .tif).</summary>
		public void Export(string FileName)
		{
			Renderer.Export(new List<IVShape> { this }, ContainingPage, FileName, false);
		}

		/// <summary>Drops a master or a copy of a shape into this group at x, y (in the group's coordinates).</summary>
		public Shape Drop(object ObjectToDrop, double xPos, double yPos)
		{
			if (type != (short)VisShapeTypes.visTypeGroup && sheetOwner == null)
				ConvertToGroup();
			return ShapeDrawing.Drop(this, ObjectToDrop, xPos, yPos);
		}

		// ------------------------------------------------------------------ internals

		internal IVShape TopSheet
		{
			get
			{
				IVShape shape = this;
				while (shape.parentShape != null)
					shape = shape.parentShape;
				return shape;
			}
		}

		internal string TextInternal
		{
			get { return text; }
		}

		internal int NextShapeId()
		{
			IVShape top = TopSheet;
			return top.nextId++;
		}

		private void Rename(string value)
		{
			if (string.IsNullOrEmpty(value))
				throw new COMException("A shape needs a name.");
			name = value;
			nameU = value;
		}

		/// <summary>The shape that a formula names: Sheet.N, ThePage, TheDoc or a shape's name.</summary>
		internal IVShape ResolveSheet(string sheetName)
		{
			if (string.Equals(sheetName, "ThePage", StringComparison.OrdinalIgnoreCase))
				return TopSheet.sheetOwner is Document ? null : TopSheet;
			if (string.Equals(sheetName, "TheDoc", StringComparison.OrdinalIgnoreCase))
			{
				Document document = Document;
				return document == null ? null : document.documentSheet;
			}
			IVShape top = TopSheet;
			if (sheetName.StartsWith("Sheet.", StringComparison.OrdinalIgnoreCase))
			{
				int sheetId;
				if (int.TryParse(sheetName.Substring(6), out sheetId))
					return sheetId == top.id && top.sheetOwner != null ? top : top.FindById(sheetId);
			}
			return top.FindByName(sheetName);
		}

		internal Shape FindById(int shapeId)
		{
			foreach (Shape child in children)
			{
				if (child.id == shapeId)
					return child;
				Shape found = child.FindById(shapeId);
				if (found != null)
					return found;
			}
			return null;
		}

		internal Shape FindByName(string shapeName)
		{
			foreach (Shape child in children)
			{
				if (string.Equals(child.Name, shapeName, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(child.NameU, shapeName, StringComparison.OrdinalIgnoreCase))
					return child;
				Shape found = child.FindByName(shapeName);
				if (found != null)
					return found;
			}
			return null;
		}

		internal IEnumerable<Shape> AllShapes()
		{
			foreach (Shape child in children)
			{
				yield return child;
				foreach (Shape inner in child.AllShapes())
					yield return inner;
			}
		}

		internal Cell CellOrThrow(string cellName)
		{
			Cell cell = FindCell(cellName, false);
			if (cell == null)
				throw new COMException("Unexpected end of file.");
			return cell;
		}

		/// <summary>Finds a cell by its name (PinX, Prop.id, Prop.id.Label, User.x, Geometry1.X1, Connections.X2, Char.Size ...).</summary>
		internal Cell FindCell(string cellName, bool create)
		{
			if (string.IsNullOrEmpty(cellName))
				return null;
			string nameOnly = cellName;
			int rowNumber = -1;
			int bracket = nameOnly.IndexOf('[');
			if (bracket > 0 && nameOnly.EndsWith("]"))
			{
				int.TryParse(nameOnly.Substring(bracket + 1, nameOnly.Length - bracket - 2), out rowNumber);
				nameOnly = nameOnly.Substring(0, bracket);
			}
			short[] place = CellNames.ObjectPlace(nameOnly);
			if (place != null)
				return CellAt(CellNames.Object, place[0], place[1], true);
			int dot = nameOnly.IndexOf('.');
			if (dot < 0)
				return null;
			short sectionIndex = CellNames.SectionIndex(nameOnly.Substring(0, dot));
			string rest = nameOnly.Substring(dot + 1);
			if (sectionIndex < 0)
				return null;
			SheetSection section;
			sections.TryGetValue(sectionIndex, out section);
			if (CellNames.HasNamedRows(sectionIndex))
			{
				string rowName = rest;
				string columnName = null;
				int lastDot = rest.LastIndexOf('.');
				if (section != null && section.Find(rest) == null && lastDot > 0)
				{
					rowName = rest.Substring(0, lastDot);
					columnName = rest.Substring(lastDot + 1);
				}
				if (section == null)
					return null;
				SheetRow namedRow = section.Find(rowName);
				if (namedRow == null)
					return null;
				short namedColumn = columnName == null ? DefaultColumn(sectionIndex) : CellNames.ColumnOf(sectionIndex, namedRow, columnName);
				return namedColumn < 0 ? null : CellOf(section, namedRow, namedColumn, true);
			}
			if (sectionIndex == CellNames.Character || sectionIndex == CellNames.Paragraph)
			{
				int characterRow = rowNumber > 0 ? rowNumber - 1 : 0;
				short textColumn = CellNames.ColumnOf(sectionIndex, null, rest);
				return textColumn < 0 ? null : CellAt(sectionIndex, (short)characterRow, textColumn, true);
			}
			// Connections.X1, Scratch.A2, Geometry1.X3, Geometry1.NoFill
			int digits = rest.Length;
			while (digits > 0 && char.IsDigit(rest[digits - 1]))
				digits--;
			string column = rest.Substring(0, digits);
			if (digits == rest.Length)
			{
				// a cell of the geometry header row
				if (!CellNames.IsGeometry(sectionIndex) || section == null || section.Rows.Count == 0)
					return null;
				short headerColumn = CellNames.ColumnOf(sectionIndex, section.Rows[0], column);
				return headerColumn < 0 ? null : CellAt(sectionIndex, 0, headerColumn, true);
			}
			int number = int.Parse(rest.Substring(digits), CultureInfo.InvariantCulture);
			short rowIndex = (short)(CellNames.IsGeometry(sectionIndex) ? number : number - 1);
			SheetRow numberedRow = RowAt(sectionIndex, rowIndex);
			if (numberedRow == null)
				return null;
			short numberedColumn = CellNames.ColumnOf(sectionIndex, numberedRow, column);
			return numberedColumn < 0 ? null : CellAt(sectionIndex, rowIndex, numberedColumn, true);
		}

		private static short DefaultColumn(short section)
		{
			switch (section)
			{
				case CellNames.Actions: return 3;
				case CellNames.Hyperlink: return 1;
				default: return 0;
			}
		}

		/// <summary>The row, or null. Rows of the object section exist as the shape's kind has them.</summary>
		internal SheetRow RowAt(short sectionIndex, short rowIndex)
		{
			SheetSection section;
			if (sectionIndex == CellNames.Object)
			{
				if (!ObjectRowExists(rowIndex))
					return null;
				section = SectionFor(sectionIndex);
				while (section.Rows.Count <= rowIndex)
					section.Rows.Add(new SheetRow());
				return section.Rows[rowIndex];
			}
			if ((sectionIndex == CellNames.Character || sectionIndex == CellNames.Paragraph) && rowIndex == 0 && sheetOwner == null)
			{
				section = SectionFor(sectionIndex);
				if (section.Rows.Count == 0)
					section.Rows.Add(new SheetRow());
				return section.Rows[0];
			}
			if (!sections.TryGetValue(sectionIndex, out section) || rowIndex < 0 || rowIndex >= section.Rows.Count)
				return null;
			return section.Rows[rowIndex];
		}

		private bool ObjectRowExists(short rowIndex)
		{
			if (!CellNames.IsObjectRow(rowIndex))
				return false;
			if (rowIndex == (short)VisRowIndices.visRowXForm1D)
				return oneD;
			if (rowIndex == (short)VisRowIndices.visRowPage)
				return sheetOwner is Page || sheetOwner is Master;
			return true;
		}

		internal SheetSection SectionFor(short sectionIndex)
		{
			SheetSection section;
			if (!sections.TryGetValue(sectionIndex, out section))
			{
				section = new SheetSection(sectionIndex);
				sections[sectionIndex] = section;
			}
			return section;
		}

		/// <summary>The cell at section, row, column; created with its default formula when the row exists.</summary>
		internal Cell CellAt(short sectionIndex, short rowIndex, short column, bool create)
		{
			SheetRow row = RowAt(sectionIndex, rowIndex);
			if (row == null || column < 0)
				return null;
			Cell cell;
			if (row.Cells.TryGetValue(column, out cell))
				return cell;
			if (sectionIndex != CellNames.Object)
			{
				string[] columns = CellNames.Columns(sectionIndex);
				if (columns != null && column >= columns.Length && !CellNames.IsGeometry(sectionIndex))
					return null;
			}
			return create ? CellOf(sections[sectionIndex], row, column, true) : new Cell(this, sections[sectionIndex], row, column, "");
		}

		internal Cell CellOf(SheetSection section, SheetRow row, short column, bool create)
		{
			Cell cell;
			if (!row.Cells.TryGetValue(column, out cell))
			{
				cell = new Cell(this, section, row, column, CellNames.DefaultFormula(section.Index, (short)section.IndexOf(row), column));
				row.Cells[column] = cell;
			}
			return cell;
		}

		internal short AddRowInternal(short sectionIndex, short rowIndex, short tag, string rowName)
		{
			if (sectionIndex == CellNames.Object)
				throw new COMException("Rows cannot be added to the object section.");
			SheetSection section = SectionFor(sectionIndex);
			if (!string.IsNullOrEmpty(rowName) && section.Find(rowName) != null)
				throw new COMException("A row named " + rowName + " exists already.");
			SheetRow row = new SheetRow { Tag = tag };
			int position = rowIndex < 0 || rowIndex > section.Rows.Count ? section.Rows.Count : rowIndex;
			section.Rows.Insert(position, row);
			if (CellNames.HasNamedRows(sectionIndex))
			{
				string newName = rowName;
				if (string.IsNullOrEmpty(newName))
				{
					int number = section.Rows.Count;
					do
					{
						newName = "Row_" + number++;
					}
					while (section.Find(newName) != null);
				}
				row.Name = newName;
			}
			if (CellNames.IsGeometry(sectionIndex) && tag == 0)
				row.Tag = position == 0 ? (short)VisRowTags.visTagComponent : (short)VisRowTags.visTagLineTo;
			return (short)position;
		}

		internal void RenameRow(SheetSection section, SheetRow row, string newName)
		{
			if (string.IsNullOrEmpty(newName))
				throw new COMException("A row needs a name.");
			SheetRow other = section.Find(newName);
			if (other != null && other != row)
				throw new COMException("A row named " + newName + " exists already.");
			row.Name = newName;
		}

		/// <summary>Called after a formula was set: glued ends that no longer follow their shape come loose.</summary>
		internal void CellFormulaSet(Cell cell)
		{
			Glue.CellFormulaSet(cell);
		}

		internal void RaiseCellChanged(Cell cell)
		{
			Application application = Application;
			if (application != null && Document != null)
				application.OnCellChanged(cell);
		}

		internal void RaiseAdded()
		{
			Application application = Application;
			if (application != null && Document != null)
				application.OnShapeAdded((Shape)this);
		}

		internal void RaiseParentChanged()
		{
			Application application = Application;
			if (application != null && Document != null)
				application.OnShapeParentChanged((Shape)this);
		}

		private static void RaiseBeforeDelete(Application application, IVShape shape)
		{
			application.OnBeforeShapeDelete((Shape)shape);
			foreach (Shape child in new List<Shape>(shape.children))
				RaiseBeforeDelete(application, child);
		}

		/// <summary>The result of a cell in internal units, 0 when there is no such cell.</summary>
		internal double CellValue(string cellName)
		{
			Cell cell = FindCell(cellName, false);
			return cell == null ? 0 : cell.Evaluate(0).AsNumber();
		}

		/// <summary>Sets a cell to a number in internal units (no event).</summary>
		internal void SetCell(string cellName, double value)
		{
			Cell cell = FindCell(cellName, true);
			if (cell != null)
				cell.SetFormula(Units.FormatNumber(value), false);
		}

		internal void SetCellFormula(string cellName, string formula)
		{
			Cell cell = FindCell(cellName, true);
			if (cell != null)
				cell.SetFormula(formula, false);
		}

		internal void MoveBy(double dx, double dy)
		{
			if (oneD)
			{
				SetCell("BeginX", CellValue("BeginX") + dx);
				SetCell("BeginY", CellValue("BeginY") + dy);
				SetCell("EndX", CellValue("EndX") + dx);
				SetCell("EndY", CellValue("EndY") + dy);
			}
			else
			{
				SetCell("PinX", CellValue("PinX") + dx);
				SetCell("PinY", CellValue("PinY") + dy);
			}
		}

		/// <summary>A point in the shape's coordinates in the coordinates of its parent.</summary>
		internal void LocalToParent(double x, double y, out double parentX, out double parentY)
		{
			double dx = x - CellValue("LocPinX");
			double dy = y - CellValue("LocPinY");
			if (CellValue("FlipX") != 0)
				dx = -dx;
			if (CellValue("FlipY") != 0)
				dy = -dy;
			double angle = CellValue("Angle");
			parentX = CellValue("PinX") + dx * Math.Cos(angle) - dy * Math.Sin(angle);
			parentY = CellValue("PinY") + dx * Math.Sin(angle) + dy * Math.Cos(angle);
		}

		/// <summary>A point in the shape's coordinates in page coordinates.</summary>
		internal void LocalToPage(double x, double y, out double pageX, out double pageY)
		{
			pageX = x;
			pageY = y;
			IVShape shape = this;
			while (shape != null && shape.sheetOwner == null)
			{
				shape.LocalToParent(pageX, pageY, out pageX, out pageY);
				shape = shape.parentShape;
			}
		}

		/// <summary>A point in the coordinates of the shape's parent in the shape's own coordinates.</summary>
		internal void ParentToLocal(double parentX, double parentY, out double x, out double y)
		{
			double angle = CellValue("Angle");
			double dx = parentX - CellValue("PinX");
			double dy = parentY - CellValue("PinY");
			double localX = dx * Math.Cos(-angle) - dy * Math.Sin(-angle);
			double localY = dx * Math.Sin(-angle) + dy * Math.Cos(-angle);
			if (CellValue("FlipX") != 0)
				localX = -localX;
			if (CellValue("FlipY") != 0)
				localY = -localY;
			x = localX + CellValue("LocPinX");
			y = localY + CellValue("LocPinY");
		}

		/// <summary>A point in page coordinates in the shape's own coordinates.</summary>
		internal void PageToLocal(double pageX, double pageY, out double x, out double y)
		{
			double px = pageX, py = pageY;
			if (parentShape != null && parentShape.sheetOwner == null)
				parentShape.PageToLocal(pageX, pageY, out px, out py);
			ParentToLocal(px, py, out x, out y);
		}

		internal double CharacterSizePoints()
		{
			Cell size = CellAt(CellNames.Character, 0, 7, true);
			double inches = size == null ? 12.0 / 72.0 : size.Evaluate(1).AsNumber();
			return inches > 0 ? inches * 72.0 : 12;
		}

		internal int FontToId(string fontName)
		{
			Document document = Document;
			return document == null ? 0 : document.FontId(fontName);
		}

		/// <summary>The 0-based indices of the page layers that the shape is on (its LayerMember cell).</summary>
		internal List<int> LayerIndices()
		{
			List<int> result = new List<int>();
			Cell member = CellAt(CellNames.Object, 6, 0, true);
			string value = member == null ? "" : member.Evaluate(0).AsString();
			foreach (string part in value.Split(';'))
			{
				int index;
				if (int.TryParse(part.Trim(), out index) && !result.Contains(index))
					result.Add(index);
			}
			return result;
		}

		internal void SetLayerIndices(List<int> indices)
		{
			Cell member = CellAt(CellNames.Object, 6, 0, true);
			member.SetFormula(FormulaEngine.Quote(string.Join(";", indices.ConvertAll(i => i.ToString(CultureInfo.InvariantCulture)).ToArray())), true);
		}

		private static string FormulaOf(object value)
		{
			if (value == null)
				return "";
			if (value is bool)
				return (bool)value ? "TRUE" : "FALSE";
			if (value is double || value is float || value is decimal)
				return Units.FormatNumber(Convert.ToDouble(value, CultureInfo.InvariantCulture));
			if (value is Enum)
				return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		private static List<short> ShortList(Array array)
		{
			List<short> result = new List<short>();
			foreach (object item in array)
				result.Add(Convert.ToInt16(item, CultureInfo.InvariantCulture));
			return result;
		}

		private static object UnitFor(Array units, int index)
		{
			if (units == null || units.Length == 0)
				return VisUnitCodes.visNoCast;
			int position = units.Length == 1 ? 0 : index;
			return units.GetValue(units.GetLowerBound(0) + position);
		}
	}

	public class Shape : IVShape
	{
		internal Shape()
		{
		}
	}
}
