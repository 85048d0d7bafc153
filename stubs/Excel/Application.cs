// Stand-in for Excel's Application, Workbooks, Workbook, Sheets and Worksheet objects
// (Microsoft.Office.Interop.Excel): an Excel session without a screen that keeps its workbooks in
// memory and reads and writes them as SpreadsheetML (.xlsx) files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Interop.Excel
{
	/// <summary>
	/// Keeps open workbooks in an in-memory list where the last entry counts as active. Workbook,
	/// Sheets, Worksheet, Styles and Names objects are thin views over a shared BookModel, and that
	/// model's Changes counter decides Saved. Once Quit has closed every workbook, CheckRunning
	/// makes Workbooks, Visible and Workbooks' Add and Open throw COMException.
	/// </summary>
	public class Application
	{
		private readonly Workbooks workbooks;
		private bool quit;
		private bool visible;
		internal int NewBookCount;

		public Application()
		{
			workbooks = new Workbooks(this);
			DisplayAlerts = true;
			Caption = "Microsoft Excel";
		}

		public bool Visible
		{
			get { return visible; }
			set { CheckRunning(); visible = value; }
		}

		public bool DisplayAlerts { get; set; }

		public string Caption { get; set; }

		/// <summary>Excel 2007 file formats are the ones written (.xlsx).</summary>
		public string Version { get { return "12.0"; } }

		public Workbooks Workbooks { get { CheckRunning(); return workbooks; } }

		/// <summary>The worksheets of the active workbook.</summary>
		public Sheets Worksheets
		{
			get
			{
				Workbook active = workbooks.Active;
				if (active == null) throw new COMException("No workbook is open.");
				return active.Worksheets;
			}
		}

		public event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;

		/// <summary>Closes every workbook without saving (changes are dropped, as with DisplayAlerts off) and ends the session.</summary>
		public void Quit()
		{
			if (quit) return;
			foreach (Workbook book in workbooks.Snapshot())
			{
				if (!book.CloseBook())
				{
					return;
				}
			}
			quit = true;
		}

		internal bool RaiseBeforeClose(Workbook book)
		{
			bool cancel = false;
			AppEvents_WorkbookBeforeCloseEventHandler handler = WorkbookBeforeClose;
			if (handler != null)
			{
				handler(book, ref cancel);
			}
			return !cancel;
		}

		internal void CheckRunning()
		{
			if (quit) throw new COMException("The Excel application has quit.");
		}

		internal static bool IsMissing(object o)
		{
			return o == null || o is Missing || o == Type.Missing;
		}
	}

	public class ApplicationClass : Application
	{
	}

	public class Workbooks : IEnumerable
	{
		private readonly Application application;
		private readonly List<Workbook> open = new List<Workbook>();

		internal Workbooks(Application application)
		{
			this.application = application;
		}

		public int Count { get { return open.Count; } }

		internal Workbook Active { get { return open.Count == 0 ? null : open[open.Count - 1]; } }

		internal Workbook[] Snapshot() { return open.ToArray(); }

		internal void Remove(Workbook book) { open.Remove(book); }

		public IEnumerator GetEnumerator() { return Snapshot().GetEnumerator(); }

		/// <summary>A new workbook: one empty sheet for xlWBATWorksheet, else a copy of the named template file.</summary>
		public Workbook Add(object Template)
		{
			application.CheckRunning();
			BookModel model;
			string baseName;
			if (Application.IsMissing(Template) || Template is XlWBATemplate || Template is int)
			{
				model = BookModel.CreateBlank();
				application.NewBookCount++;
				baseName = "Book" + application.NewBookCount;
			}
			else
			{
				string path = Convert.ToString(Template);
				if (!File.Exists(path)) throw new COMException("'" + path + "' could not be found.");
				model = ExcelFile.Load(path);
				string name = Path.GetFileNameWithoutExtension(path);
				int count = 1;
				foreach (Workbook b in open) if (b.Name.StartsWith(name, StringComparison.OrdinalIgnoreCase)) count++;
				baseName = name + count;
			}
			Workbook book = new Workbook(application, model, null);
			book.SetName(baseName);
			open.Add(book);
			return book;
		}

		/// <summary>Opens a workbook file (one that is already open is returned as it is).</summary>
		public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
			object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
			object Notify, object Converter, object AddToMru)
		{
			// Only Filename is used here. ReadOnly, Password, UpdateLinks and the other arguments
			// are ignored in this stub, unlike Excel, which applies them when it opens the file.
			application.CheckRunning();
			if (string.IsNullOrEmpty(Filename) || !File.Exists(Filename)) throw new COMException("'" + Filename + "' could not be found.");
			string full = Path.GetFullPath(Filename);
			foreach (Workbook b in open)
			{
				if (string.Equals(b.FullName, full, StringComparison.OrdinalIgnoreCase)) return b;
			}
			Workbook book = new Workbook(application, ExcelFile.Load(full), full);
			open.Add(book);
			return book;
		}
	}

	public class Workbook
	{
		private readonly Application application;
		internal readonly BookModel Model;
		private readonly Sheets sheets;
		private string fullName;
		private string name;
		private int savedAt;
		internal SheetModel ActiveSheetModel;

		internal Workbook(Application application, BookModel model, string path)
		{
			this.application = application;
			Model = model;
			sheets = new Sheets(this);
			ActiveSheetModel = model.Sheets.Count > 0 ? model.Sheets[0] : null;
			if (path != null)
			{
				fullName = path;
				name = Path.GetFileName(path);
			}
			savedAt = model.Changes;
		}

		internal void SetName(string newName)
		{
			name = newName;
			fullName = newName;
		}

		public Application Application { get { return application; } }

		public string Name { get { return name; } }

		public string FullName { get { return fullName; } }

		public bool Saved
		{
			get { return savedAt == Model.Changes; }
			set { savedAt = value ? Model.Changes : Model.Changes - 1; }
		}

		/// <summary>Format of the file the workbook was last written as (Open XML for a new workbook).</summary>
		public XlFileFormat FileFormat { get; private set; } = XlFileFormat.xlOpenXMLWorkbook;

		public Sheets Worksheets { get { return sheets; } }

		public Sheets Sheets { get { return sheets; } }

		public object ActiveSheet { get { return ActiveSheetModel == null ? null : new Worksheet(this, ActiveSheetModel); } }

		public Styles Styles { get { return new Styles(this); } }

		public Names Names { get { return new Names(this); } }

		/// <summary>Writes the workbook (as SpreadsheetML whatever the extension) and makes that file its own.</summary>
		public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
			object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution,
			object AddToMru, object TextCodepage, object TextVisualLayout)
		{
			// Only Filename and FileFormat are used here. Password, CreateBackup, AccessMode and
			// the other arguments are ignored in this stub, unlike Excel, which applies them.
			string path = Convert.ToString(Filename);
			if (File.Exists(path) && application.DisplayAlerts == false)
			{
				File.Delete(path);
			}
			ExcelFile.Save(Model, path);
			fullName = Path.GetFullPath(path);
			name = Path.GetFileName(fullName);
			if (!Application.IsMissing(FileFormat)) this.FileFormat = (XlFileFormat)Convert.ToInt32(FileFormat);
			savedAt = Model.Changes;
		}

		internal bool CloseBook()
		{
			if (!application.RaiseBeforeClose(this)) return false;
			application.Workbooks.Remove(this);
			return true;
		}
	}

	public class Sheets : IEnumerable
	{
		private readonly Workbook book;

		internal Sheets(Workbook book)
		{
			this.book = book;
		}

		public int Count { get { return book.Model.Sheets.Count; } }

		[System.Runtime.CompilerServices.IndexerName("_Default")]
		public object this[object Index] { get { return get_Item(Index); } }

		/// <summary>The sheet at a one-based position or of the given name.</summary>
		public object get_Item(object Index)
		{
			if (Index is string)
			{
				SheetModel byName = book.Model.Sheets.Find(s => string.Equals(s.Name, (string)Index, StringComparison.OrdinalIgnoreCase));
				if (byName == null) throw new COMException("Sheet " + Index + " does not exist.");
				return new Worksheet(book, byName);
			}
			int i = Convert.ToInt32(Index);
			if (i < 1 || i > book.Model.Sheets.Count) throw new COMException("Invalid index.");
			return new Worksheet(book, book.Model.Sheets[i - 1]);
		}

		/// <summary>Inserts Count new sheets before Before or after After (before the active sheet when neither is given); the last one becomes active.</summary>
		public object Add(object Before, object After, object Count, object Type)
		{
			// The Type argument is ignored, so each added sheet is a plain worksheet, unlike
			// Excel, which can add a chart or another sheet type.
			List<SheetModel> list = book.Model.Sheets;
			int position;
			if (Before is Worksheet) position = list.IndexOf(((Worksheet)Before).Model);
			else if (After is Worksheet) position = list.IndexOf(((Worksheet)After).Model) + 1;
			else position = book.ActiveSheetModel != null ? list.IndexOf(book.ActiveSheetModel) : 0;
			int count = Application.IsMissing(Count) ? 1 : Convert.ToInt32(Count);
			SheetModel added = null;
			for (int i = 0; i < count; i++)
			{
				added = new SheetModel { Name = book.Model.NewSheetName() };
				list.Insert(position + i, added);
			}
			book.ActiveSheetModel = added;
			book.Model.Changes++;
			return new Worksheet(book, added);
		}

		public IEnumerator GetEnumerator()
		{
			List<Worksheet> result = new List<Worksheet>();
			foreach (SheetModel s in book.Model.Sheets) result.Add(new Worksheet(book, s));
			return result.GetEnumerator();
		}
	}

	public class Worksheet
	{
		private readonly Workbook book;
		internal readonly SheetModel Model;

		internal Worksheet(Workbook book, SheetModel model)
		{
			this.book = book;
			Model = model;
		}

		internal Workbook Book { get { return book; } }

		public override bool Equals(object obj)
		{
			Worksheet other = obj as Worksheet;
			return other != null && other.Model == Model;
		}

		public override int GetHashCode() { return Model.GetHashCode(); }

		public string Name
		{
			get { return Model.Name; }
			set
			{
				if (string.IsNullOrEmpty(value) || value.Length > 31 || value.IndexOfAny(new[] { ':', '\\', '/', '?', '*', '[', ']' }) >= 0)
					throw new COMException("The sheet name '" + value + "' is not valid.");
				if (book.Model.Sheets.Exists(s => s != Model && string.Equals(s.Name, value, StringComparison.OrdinalIgnoreCase)))
					throw new COMException("A sheet named '" + value + "' already exists.");
				Model.Name = value;
				book.Model.Changes++;
			}
		}

		public Range Cells { get { return new Range(this, new Area(1, 1, SheetModel.MaxRows, SheetModel.MaxCols)); } }

		public Range Columns { get { return new Range(this, new Area(1, 1, SheetModel.MaxRows, SheetModel.MaxCols), RangeMode.Columns); } }

		public Range Rows { get { return new Range(this, new Area(1, 1, SheetModel.MaxRows, SheetModel.MaxCols), RangeMode.Rows); } }

		public Range UsedRange { get { return new Range(this, Model.Used()); } }

		/// <summary>The cells from Cell1 to Cell2 (each an address such as "A1" or "A1:B3", or a Range).</summary>
		public Range get_Range(object Cell1, object Cell2)
		{
			return new Range(this, Range.Span(Cell1, Cell2, null));
		}

		public Shapes Shapes { get { return new Shapes(this, Model.Shapes); } }

		public QueryTables QueryTables { get { return new QueryTables(this); } }

		public Hyperlinks Hyperlinks { get { return new Hyperlinks(this, new Area(1, 1, SheetModel.MaxRows, SheetModel.MaxCols)); } }

		public PageSetup PageSetup { get { return new PageSetup(Model); } }

		public void Activate()
		{
			book.ActiveSheetModel = Model;
		}
	}

	public class PageSetup
	{
		private readonly SheetModel sheet;

		internal PageSetup(SheetModel sheet)
		{
			this.sheet = sheet;
		}

		public XlPaperSize PaperSize { get { return sheet.PaperSize; } set { sheet.PaperSize = value; } }

		public XlPageOrientation Orientation { get { return sheet.Orientation; } set { sheet.Orientation = value; } }

		public double LeftMargin { get { return sheet.LeftMargin; } set { sheet.LeftMargin = value; } }

		public double RightMargin { get { return sheet.RightMargin; } set { sheet.RightMargin = value; } }

		public double TopMargin { get { return sheet.TopMargin; } set { sheet.TopMargin = value; } }

		public double BottomMargin { get { return sheet.BottomMargin; } set { sheet.BottomMargin = value; } }
	}

	public class Styles
	{
		private readonly Workbook book;

		internal Styles(Workbook book)
		{
			this.book = book;
		}

		public int Count { get { return book.Model.Styles.Count; } }

		public Style this[object Index]
		{
			get
			{
				List<StyleData> styles = book.Model.Styles;
				if (Index is string)
				{
					StyleData s = styles.Find(x => x.Name == (string)Index);
					if (s == null) throw new COMException("Style " + Index + " does not exist.");
					return new Style(s);
				}
				int i = Convert.ToInt32(Index);
				if (i < 1 || i > styles.Count) throw new COMException("Invalid index.");
				return new Style(styles[i - 1]);
			}
		}
	}

	public class Style
	{
		internal readonly StyleData Data;

		internal Style(StyleData data)
		{
			Data = data;
		}

		public string Name { get { return Data.Name; } }
	}

	public class Names
	{
		private readonly Workbook book;

		internal Names(Workbook book)
		{
			this.book = book;
		}

		/// <summary>Defines (or redefines) a workbook name for the formula in RefersTo.</summary>
		public object Add(object Name, object RefersTo, object Visible, object MacroType, object ShortcutKey, object Category,
			object NameLocal, object RefersToLocal, object CategoryLocal, object RefersToR1C1, object RefersToR1C1Local)
		{
			string name = Convert.ToString(Name);
			string refersTo = Convert.ToString(RefersTo);
			if (refersTo.StartsWith("=", StringComparison.Ordinal)) refersTo = refersTo.Substring(1);
			List<KeyValuePair<string, string>> names = book.Model.Names;
			names.RemoveAll(n => string.Equals(n.Key, name, StringComparison.OrdinalIgnoreCase));
			names.Add(new KeyValuePair<string, string>(name, refersTo));
			book.Model.Changes++;
			// Returns the name as a string, unlike Excel, which returns the new Name object.
			// Visible, the R1C1 forms and the other arguments are ignored.
			return name;
		}
	}
}
