// Stand-in for the ShapeSheet of Microsoft.Office.Interop.Visio: the cells (IVCell/Cell) with their
// formulas and results, the sections and rows (Section, Row) of a shape, and the table of cell
// names and section, row and cell indices of the Visio type library.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Visio
{
	/// <summary>A ShapeSheet cell: a formula and the result computed from it.</summary>
	public class IVCell
	{
		internal readonly IVShape shape;
		internal readonly SheetSection section;
		internal readonly SheetRow row;
		internal readonly short column;
		internal string formula;
		/// <summary>True when the formula was set on this shape (not a default).</summary>
		internal bool local;

		internal IVCell(IVShape shape, SheetSection section, SheetRow row, short column, string formula)
		{
			this.shape = shape;
			this.section = section;
			this.row = row;
			this.column = column;
			this.formula = formula ?? "";
		}

		/// <summary>
		/// This stub's Formula and FormulaU read and write the same text, unlike Visio, where
		/// Formula uses the local syntax (localized function names and number separators) and
		/// FormulaU the universal one.
		/// </summary>
		public string Formula
		{
			get { return formula; }
			set { SetFormula(value, true); }
		}

		public string FormulaU
		{
			get { return formula; }
			set { SetFormula(value, true); }
		}

		/// <summary>The result in the units (a VisUnitCodes value, a unit name or "" for no cast).</summary>
		public double get_Result(object UnitsNameOrCode)
		{
			return Units.To(Evaluate(0), Units.Code(UnitsNameOrCode));
		}

		/// <summary>Sets the result: the formula becomes the value in the units; a guarded formula stays.</summary>
		public void set_Result(object UnitsNameOrCode, double newValue)
		{
			if (IsGuarded())
				return;
			int unit = Units.Code(UnitsNameOrCode);
			SetFormula(Units.Formula(newValue, Units.IsLength(unit) || Units.IsAngle(unit) ? unit : 0), true);
		}

		/// <summary>Result[units], as the interop's indexed property.</summary>
		public ResultProperty Result
		{
			get { return new ResultProperty(this); }
		}

		public class ResultProperty
		{
			private readonly IVCell cell;

			internal ResultProperty(IVCell cell)
			{
				this.cell = cell;
			}

			public double this[object UnitsNameOrCode]
			{
				get { return cell.get_Result(UnitsNameOrCode); }
				set { cell.set_Result(UnitsNameOrCode, value); }
			}
		}

		/// <summary>The result in internal units (inches, radians).</summary>
		public double ResultIU
		{
			get { return Evaluate(0).AsNumber(); }
			set
			{
				if (!IsGuarded())
					SetFormula(Units.FormatNumber(value), true);
			}
		}

		public string get_ResultStr(object UnitsNameOrCode)
		{
			return Units.Format(Evaluate(0), Units.Code(UnitsNameOrCode));
		}

		public void set_ResultStr(object UnitsNameOrCode, string newValue)
		{
			if (!IsGuarded())
				SetFormula(FormulaEngine.Quote(newValue), true);
		}

		public int get_ResultInt(object UnitsNameOrCode, short fRound)
		{
			int unit = Units.Code(UnitsNameOrCode);
			FValue value = Evaluate(0);
			if (unit == (int)VisUnitCodes.visUnitsColor || value.Kind == ValueKind.Color)
				return ColorIndex(value);
			double result = Units.To(value, unit);
			return fRound != 0 ? (int)Math.Round(result, MidpointRounding.AwayFromZero) : (int)Math.Truncate(result);
		}

		public string Name
		{
			get { return CellNames.NameOf(this); }
		}

		/// <summary>
		/// LocalName gives the same text as Name in this stub, whereas Visio gives the localized
		/// cell name here.
		/// </summary>
		public string LocalName
		{
			get { return CellNames.NameOf(this); }
		}

		public short Section
		{
			get { return section.Index; }
		}

		public short Row
		{
			get { return (short)section.IndexOf(row); }
		}

		public short Column
		{
			get { return column; }
		}

		/// <summary>The name of the cell's row (Prop.name, User.name ...); setting it renames the row.</summary>
		public string RowNameU
		{
			get { return row.Name; }
			set { shape.RenameRow(section, row, value); }
		}

		/// <summary>True when the result is an error value (#REF!, #NAME? ...).</summary>
		public short Error
		{
			// This stub gives 1 for any error result, unlike Visio's Cell.Error, which returns the
			// specific VisCellError code of the evaluation.
			get { return (short)(Evaluate(0).Kind == ValueKind.Error ? 1 : 0); }
		}

		public Shape Shape
		{
			get { return (Shape)shape; }
		}

		public Document Document
		{
			get { return shape.Document; }
		}

		public Application Application
		{
			get { return shape.Application; }
		}

		public Page ContainingPage
		{
			get { return shape.ContainingPage; }
		}

		/// <summary>Glues the begin or end of a connector to a connection point (or PinX for the whole shape).</summary>
		public void GlueTo(Cell CellObject)
		{
			Glue.GlueTo((Cell)this, CellObject);
		}

		internal FValue Evaluate(int depth)
		{
			FValue value = FormulaEngine.Evaluate(formula, shape, depth);
			if (value.Kind == ValueKind.Point)
			{
				// a point (a glued end) gives the cell its x or its y
				bool isY = CellNames.NameOf(this).EndsWith("Y", StringComparison.OrdinalIgnoreCase);
				value = FValue.Length(isY ? value.Y : value.X, 65);
			}
			return value;
		}

		internal bool IsGuarded()
		{
			string trimmed = formula.TrimStart('=', ' ');
			return trimmed.StartsWith("GUARD(", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>Sets the formula, marks it local and raises CellChanged.</summary>
		internal void SetFormula(string value, bool raise)
		{
			string newFormula = (value ?? "").Trim();
			if (newFormula.StartsWith("="))
				newFormula = newFormula.Substring(1).Trim();
			if (!FormulaEngine.IsValid(newFormula))
				throw new COMException("#NAME? The formula " + value + " cannot be read.");
			bool changed = newFormula != formula || !local;
			formula = newFormula;
			local = true;
			shape.CellFormulaSet((Cell)this);
			if (raise && changed)
				shape.RaiseCellChanged((Cell)this);
		}

		private int ColorIndex(FValue value)
		{
			Document document = shape.Document;
			if (value.Kind == ValueKind.Color)
				return document == null ? 0 : document.ColorsInternal.IndexOf((int)value.Num);
			return (int)Math.Round(value.AsNumber());
		}
	}

	public class Cell : IVCell
	{
		internal Cell(IVShape shape, SheetSection section, SheetRow row, short column, string formula)
			: base(shape, section, row, column, formula)
		{
		}
	}

	/// <summary>A section of a ShapeSheet.</summary>
	public class Section
	{
		private readonly IVShape shape;
		private readonly SheetSection section;

		internal Section(IVShape shape, SheetSection section)
		{
			this.shape = shape;
			this.section = section;
		}

		public short Index
		{
			get { return section.Index; }
		}

		public short Count
		{
			get { return (short)section.Rows.Count; }
		}

		public Row get_Row(short Index)
		{
			if (Index < 0 || Index >= section.Rows.Count || section.Rows[Index] == null)
				throw new COMException("Unexpected end of file.");
			return new Row(shape, section, section.Rows[Index]);
		}

		public Shape Shape
		{
			get { return (Shape)shape; }
		}
	}

	/// <summary>A row of a ShapeSheet section.</summary>
	public class Row
	{
		private readonly IVShape shape;
		private readonly SheetSection section;
		private readonly SheetRow row;

		internal Row(IVShape shape, SheetSection section, SheetRow row)
		{
			this.shape = shape;
			this.section = section;
			this.row = row;
		}

		/// <summary>
		/// Name and NameU read and rename the same stored name in this stub, whereas Visio keeps
		/// separate local and universal row names.
		/// </summary>
		public string Name
		{
			get { return row.Name; }
			set { shape.RenameRow(section, row, value); }
		}

		public string NameU
		{
			get { return row.Name; }
			set { shape.RenameRow(section, row, value); }
		}

		public short Index
		{
			get { return (short)section.IndexOf(row); }
		}

		public short Count
		{
			get { return (short)row.Cells.Count; }
		}

		public Cell get_CellU(object NameOrIndex)
		{
			short column = NameOrIndex is string ? CellNames.ColumnOf(section.Index, row, (string)NameOrIndex) : Convert.ToInt16(NameOrIndex);
			if (column < 0)
				throw new COMException("Unexpected end of file.");
			return shape.CellOf(section, row, column, true);
		}

		public Shape Shape
		{
			get { return (Shape)shape; }
		}
	}

	/// <summary>The rows of a section in their order (row index = position).</summary>
	internal class SheetSection
	{
		public short Index;
		public readonly List<SheetRow> Rows = new List<SheetRow>();

		public SheetSection(short index)
		{
			Index = index;
		}

		public int IndexOf(SheetRow row)
		{
			return Rows.IndexOf(row);
		}

		public SheetRow Find(string name)
		{
			foreach (SheetRow row in Rows)
				if (row != null && string.Equals(row.Name, name, StringComparison.OrdinalIgnoreCase))
					return row;
			return null;
		}
	}

	internal class SheetRow
	{
		public string Name = "";
		public short Tag;
		public readonly Dictionary<short, Cell> Cells = new Dictionary<short, Cell>();
	}

	/// <summary>
	/// The names of the cells: the fixed cells of the shape's object section and the cells of the
	/// rows of the other sections, with the section, row and cell indices of the type library.
	/// </summary>
	internal static class CellNames
	{
		private static readonly Dictionary<string, short[]> objectCells = new Dictionary<string, short[]>(StringComparer.OrdinalIgnoreCase);
		private static readonly Dictionary<int, string> objectNames = new Dictionary<int, string>();
		private static readonly Dictionary<int, string> defaults = new Dictionary<int, string>();

		public const short Prop = 243, User = 242, Actions = 240, Hyperlink = 244, Layer = 241,
			Connections = 7, Scratch = 6, Character = 3, Paragraph = 4, FirstGeometry = 10, LastGeometry = 239, Object = 1;

		private static readonly string[] propColumns = { "Value", "Prompt", "Label", "Format", "SortKey", "Type", "Invisible", "Verify", "LangID", "Calendar" };
		private static readonly string[] userColumns = { "Value", "Prompt" };
		private static readonly string[] actionColumns = { "Menu", "Prompt", "Help", "Action", "Checked", "Disabled", "ReadOnly", "Invisible", "BeginGroup" };
		private static readonly string[] hyperlinkColumns = { "Description", "Address", "SubAddress", "ExtraInfo", "Frame", "NewWindow", "Default", "Invisible" };
		private static readonly string[] layerColumns = { "Name", "", "Color", "Status", "Visible", "Print", "Active", "Lock", "Snap", "Glue", "ColorTrans" };
		private static readonly string[] connectionColumns = { "X", "Y", "DirX", "DirY", "Type" };
		private static readonly string[] scratchColumns = { "X", "Y", "A", "B", "C", "D" };
		private static readonly string[] geometryColumns = { "X", "Y", "A", "B", "C", "D", "E" };
		private static readonly string[] componentColumns = { "NoFill", "NoLine", "NoShow", "NoSnap" };
		private static readonly string[] characterColumns = { "Font", "Color", "Style", "Case", "Pos", "FontScale", "", "Size", "DblUnderline", "Overline", "Strikethru" };
		private static readonly string[] paragraphColumns = { "IndFirst", "IndLeft", "IndRight", "SpLine", "SpBefore", "SpAfter", "HorzAlign", "Bullet" };

		static CellNames()
		{
			AddRow(1, "PinX", "PinY", "Width", "Height", "LocPinX", "LocPinY", "Angle", "FlipX", "FlipY", "ResizeMode");
			AddRow(2, "LineWeight", "LineColor", "LinePattern", "Rounding", "EndArrowSize", "BeginArrow", "EndArrow", "LineCap", "BeginArrowSize", "LineColorTrans");
			AddRow(3, "FillForegnd", "FillBkgnd", "FillPattern", "ShdwForegnd", "ShdwBkgnd", "ShdwPattern", "FillForegndTrans", "FillBkgndTrans", "ShdwForegndTrans", "ShdwBkgndTrans");
			AddRow(4, "BeginX", "BeginY", "EndX", "EndY");
			AddRow(5, "TheData", "TheText", "EventDblClick", "EventXFMod", "EventDrop");
			AddRow(6, "LayerMember");
			AddRow(10, "PageWidth", "PageHeight", "ShdwOffsetX", "ShdwOffsetY", "PageScale", "DrawingScale", "DrawingSizeType", "DrawingScaleType", "InhibitSnap");
			AddRow(11, "LeftMargin", "RightMargin", "TopMargin", "BottomMargin", "VerticalAlign", "TextBkgnd", "DefaultTabStop");
			AddRow(12, "TxtPinX", "TxtPinY", "TxtWidth", "TxtHeight", "TxtLocPinX", "TxtLocPinY", "TxtAngle");
			AddRow(15, "LockWidth", "LockHeight", "LockMoveX", "LockMoveY", "LockAspect", "LockDelete", "LockBegin", "LockEnd", "LockRotate",
				"LockCrop", "LockVtxEdit", "LockTextEdit", "LockFormat", "LockGroup", "LockCalcWH", "LockSelect", "LockCustProp",
				"LockFromGroupFormat", "LockThemeColors", "LockThemeEffects");
			AddRow(17, "NoObjHandles", "NonPrinting", "NoCtlHandles", "NoAlignBox", "UpdateAlignBox", "HideText", "DynFeedback", "GlueType",
				"WalkPreference", "ObjType", "BegTrigger", "EndTrigger");
			AddRow(21, "Gamma", "Contrast", "Brightness", "Sharpen", "Blur", "Denoise", "Transparency");
			AddRow(22, "SelectMode", "DisplayMode", "IsDropTarget", "IsSnapTarget", "IsTextEditTarget", "DontMoveChildren");
			AddRow(23, "ShapePermeableX", "ShapePermeableY", "ShapePermeablePlace", "ShapeFixedCode", "ShapePlowCode", "ShapeRouteStyle",
				"", "ConLineJumpCode", "ConLineJumpStyle", "", "ConFixedCode", "ConLineJumpDirX", "ConLineJumpDirY", "ShapePlaceFlip",
				"ConLineRouteExt", "", "", "", "", "", "ShapeSplit", "ShapeSplittable");
			// of the page's layout row only the cell that lets dropped shapes split connectors
			AddCell(24, 42, "PageShapeSplit");

			Default(1, 4, "Width*0.5");
			Default(1, 5, "Height*0.5");
			Default(2, 0, "0.01 in");
			Default(2, 2, "1");
			Default(3, 0, "1");
			Default(3, 2, "1");
			Default(11, 4, "1");
			Default(12, 0, "Width*0.5");
			Default(12, 1, "Height*0.5");
			Default(12, 2, "Width*1");
			Default(12, 3, "Height*1");
			Default(12, 4, "TxtWidth*0.5");
			Default(12, 5, "TxtHeight*0.5");
			Default(22, 0, "1");
			Default(22, 1, "2");
			Default(10, 0, "8.5 in");
			Default(10, 1, "11 in");
			Default(10, 4, "1 in");
			Default(10, 5, "1 in");
		}

		private static void AddRow(short row, params string[] names)
		{
			for (short column = 0; column < names.Length; column++)
			{
				if (names[column].Length == 0)
					continue;
				objectCells[names[column]] = new short[] { row, column };
				objectNames[row * 1000 + column] = names[column];
			}
		}

		private static void AddCell(short row, short column, string name)
		{
			objectCells[name] = new short[] { row, column };
			objectNames[row * 1000 + column] = name;
		}

		private static void Default(int row, int column, string formula)
		{
			defaults[row * 1000 + column] = formula;
		}

		/// <summary>The formula that an object cell has before it is set.</summary>
		public static string DefaultFormula(short section, short row, short column)
		{
			string formula;
			if (section == Object && defaults.TryGetValue(row * 1000 + column, out formula))
				return formula;
			if (section == Character && column == 7)
				return "12 pt";
			if (section == Paragraph && column == 6)
				return "1";
			if (section == Layer && (column == 4 || column == 5))
				return "1";
			if (section == Prop || section == User || section == Hyperlink || section == Actions)
				return "";
			return "0";
		}

		/// <summary>True for a row of the object section (which the shape has without adding it).</summary>
		public static bool IsObjectRow(short row)
		{
			return row >= 0 && row <= 25;
		}

		public static bool IsObjectCell(string name)
		{
			return objectCells.ContainsKey(name);
		}

		public static bool IsGeometry(short section)
		{
			return section >= FirstGeometry && section <= LastGeometry;
		}

		/// <summary>Sections whose rows have names (Prop.name, User.name ...).</summary>
		public static bool HasNamedRows(short section)
		{
			return section == Prop || section == User || section == Actions || section == Hyperlink || section == Layer;
		}

		public static string[] Columns(short section)
		{
			switch (section)
			{
				case Prop: return propColumns;
				case User: return userColumns;
				case Actions: return actionColumns;
				case Hyperlink: return hyperlinkColumns;
				case Layer: return layerColumns;
				case Connections: return connectionColumns;
				case Scratch: return scratchColumns;
				case Character: return characterColumns;
				case Paragraph: return paragraphColumns;
			}
			return IsGeometry(section) ? geometryColumns : null;
		}

		public static string SectionName(short section)
		{
			switch (section)
			{
				case Object: return "Object";
				case Prop: return "Prop";
				case User: return "User";
				case Actions: return "Actions";
				case Hyperlink: return "Hyperlink";
				case Layer: return "Layers";
				case Connections: return "Connections";
				case Scratch: return "Scratch";
				case Character: return "Char";
				case Paragraph: return "Para";
			}
			if (IsGeometry(section))
				return "Geometry" + (section - FirstGeometry + 1);
			return "Section" + section;
		}

		public static short SectionIndex(string name)
		{
			switch (name.ToLowerInvariant())
			{
				case "object": return Object;
				case "prop": return Prop;
				case "user": return User;
				case "actions": return Actions;
				case "hyperlink": return Hyperlink;
				case "layers": return Layer;
				case "connections": return Connections;
				case "scratch": return Scratch;
				case "char": return Character;
				case "para": return Paragraph;
			}
			short number;
			if (name.StartsWith("Geometry", StringComparison.OrdinalIgnoreCase) && short.TryParse(name.Substring(8), out number))
				return (short)(FirstGeometry + number - 1);
			if (name.StartsWith("Section", StringComparison.OrdinalIgnoreCase) && short.TryParse(name.Substring(7), out number))
				return number;
			return -1;
		}

		/// <summary>The column of a cell named in a row (Value, Label, X ...), or -1.</summary>
		public static short ColumnOf(short section, SheetRow row, string columnName)
		{
			string[] columns = section == Object ? null : Columns(section);
			if (IsGeometry(section) && row != null && row.Tag == (short)VisRowTags.visTagComponent)
				columns = componentColumns;
			if (columns == null)
			{
				short[] place;
				return objectCells.TryGetValue(columnName, out place) ? place[1] : (short)-1;
			}
			for (short i = 0; i < columns.Length; i++)
				if (string.Equals(columns[i], columnName, StringComparison.OrdinalIgnoreCase))
					return i;
			return -1;
		}

		public static string ColumnName(short section, SheetRow row, short column)
		{
			string[] columns = Columns(section);
			if (IsGeometry(section) && row != null && row.Tag == (short)VisRowTags.visTagComponent)
				columns = componentColumns;
			if (columns != null && column < columns.Length && columns[column].Length > 0)
				return columns[column];
			return "Cell" + column;
		}

		/// <summary>The object section place (row, column) of a cell name, or null.</summary>
		public static short[] ObjectPlace(string name)
		{
			short[] place;
			return objectCells.TryGetValue(name, out place) ? place : null;
		}

		/// <summary>The name of a cell in formulas (PinX, Prop.id, Prop.id.Label, Geometry1.X2, Connections.X1).</summary>
		public static string NameOf(IVCell cell)
		{
			short section = cell.section.Index;
			int rowIndex = cell.section.IndexOf(cell.row);
			if (section == Object)
			{
				string name;
				return objectNames.TryGetValue(rowIndex * 1000 + cell.column, out name) ? name : "Object." + rowIndex + "." + cell.column;
			}
			string sectionName = SectionName(section);
			string columnName = ColumnName(section, cell.row, cell.column);
			if (HasNamedRows(section))
			{
				if ((section == Prop || section == User) && cell.column == 0)
					return sectionName + "." + cell.row.Name;
				return sectionName + "." + cell.row.Name + "." + columnName;
			}
			if (section == Character || section == Paragraph)
				return sectionName + "." + columnName + (rowIndex > 0 ? "[" + (rowIndex + 1) + "]" : "");
			if (IsGeometry(section) && cell.row.Tag == (short)VisRowTags.visTagComponent)
				return sectionName + "." + columnName;
			return sectionName + "." + columnName + (IsGeometry(section) ? rowIndex : rowIndex + 1);
		}

		public static string Number(double value)
		{
			return value.ToString("0.##########", CultureInfo.InvariantCulture);
		}
	}
}
