// Stand-in for the Visio page and master (Microsoft.Office.Interop.Visio IVPage/Page, IVPages/Pages,
// IVMaster/Master, IVMasters/Masters): a page holds its page sheet, its shapes, layers and
// connections; a master holds the shapes that a drop copies onto a page.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Visio
{
	public class IVPage
	{
		internal Document document;
		internal readonly Shape pageSheet;
		internal int id;
		internal string name;
		internal string nameU;
		internal bool background;
		internal Page backPage;
		/// <summary>The theme masters of the page (null: no theme).</summary>
		internal Master themeColors;
		internal Master themeEffects;

		internal IVPage()
		{
			pageSheet = new Shape();
			pageSheet.sheetOwner = this;
			pageSheet.type = (short)VisShapeTypes.visTypePage;
			pageSheet.name = pageSheet.nameU = "ThePage";
		}

		public string Name
		{
			get { return name; }
			set { Rename(value, false); }
		}

		public string NameU
		{
			get { return nameU ?? name; }
			set { Rename(value, true); }
		}

		public int ID
		{
			get { return id; }
		}

		/// <summary>The 1-based position of the page in the document; setting it moves the page.</summary>
		public short Index
		{
			get { return (short)(document == null ? 0 : document.pages.IndexOf((Page)this) + 1); }
			set
			{
				if (document == null)
					return;
				if (value < 1 || value > document.pages.Count)
					throw new COMException("Invalid page index.");
				document.pages.Remove((Page)this);
				document.pages.Insert(value - 1, (Page)this);
				Changed();
			}
		}

		public Document Document
		{
			get { return document; }
		}

		public Application Application
		{
			get { return document == null ? null : document.Application; }
		}

		public Shape PageSheet
		{
			get { return pageSheet; }
		}

		public Shapes Shapes
		{
			get { return new Shapes(pageSheet); }
		}

		public Layers Layers
		{
			get { return new Layers((Page)this); }
		}

		/// <summary>All connections of glued connectors on the page.</summary>
		public Connects Connects
		{
			get { return new Connects(new List<Connect>(pageSheet.connectList)); }
		}

		/// <summary>-1 for a background page, 0 for a foreground page.</summary>
		public short Background
		{
			get { return (short)(background ? -1 : 0); }
			set
			{
				background = value != 0;
				Changed();
			}
		}

		/// <summary>The background page shown behind this page (a Page or its name), or "".</summary>
		public object BackPage
		{
			get { return backPage == null ? (object)"" : backPage; }
			set
			{
				if (value == null || (value is string && ((string)value).Length == 0))
					backPage = null;
				else if (value is Page)
					backPage = (Page)value;
				else
					backPage = document.Pages[value];
				Changed();
			}
		}

		/// <summary>
		/// The theme colors of the page: a theme colors master of the document, or visThemeColorsNone.
		/// Setting a theme gives the page's shapes its colors (see ApplyThemeColors).
		/// </summary>
		public object ThemeColors
		{
			get { return themeColors == null ? (object)VisThemeColors.visThemeColorsNone : themeColors; }
			set
			{
				themeColors = ThemeMaster(value, VisMasterTypes.visTypeThemeColors);
				foreach (Shape shape in pageSheet.children)
					ApplyThemeColors(shape);
				Changed();
			}
		}

		/// <summary>The theme effects of the page: a theme effects master of the document, or visThemeEffectsNone.</summary>
		public object ThemeEffects
		{
			get { return themeEffects == null ? (object)VisThemeEffects.visThemeEffectsNone : themeEffects; }
			set
			{
				themeEffects = ThemeMaster(value, VisMasterTypes.visTypeThemeEffects);
				Changed();
			}
		}

		/// <summary>The theme master that a value names: a master of the type, or none (0); this Visio has no built-in themes.</summary>
		private static Master ThemeMaster(object value, VisMasterTypes type)
		{
			Master master = value as Master;
			if (master != null && master.masterType == (short)type)
				return master;
			if (master == null && !(value is IVShape) && Convert.ToInt32(value) == 0)
				return null;
			throw new COMException("Not a theme of this kind: " + value);
		}

		/// <summary>
		/// Gives the shape (and the shapes in it) the colors of the page's theme, as the theme's User
		/// cells hold them: fill, line (the connector color for a 1-D shape) and text; a shape whose
		/// LockThemeColors is set keeps its colors.
		/// </summary>
		internal void ApplyThemeColors(Shape shape)
		{
			if (themeColors == null || themeColors.pageSheet.children.Count == 0 || shape.CellValue("LockThemeColors") != 0)
				return;
			Shape theme = themeColors.pageSheet.children[0];
			ThemeColor(theme, "msvThemeFillColor", shape, "FillForegnd");
			ThemeColor(theme, shape.oneD ? "msvThemeConnectorColor" : "msvThemeLineColor", shape, "LineColor");
			if (shape.FindCell("Char.Color", false) != null)
				ThemeColor(theme, "msvThemeTextColor", shape, "Char.Color");
			foreach (Shape child in shape.children)
				ApplyThemeColors(child);
		}

		private static void ThemeColor(Shape theme, string themeCell, Shape shape, string cell)
		{
			Cell color = theme.FindCell("User." + themeCell, false);
			if (color != null)
				shape.SetCellFormula(cell, color.FormulaU);
		}

		public Shape Drop(object ObjectToDrop, double xPos, double yPos)
		{
			return ShapeDrawing.Drop(pageSheet, ObjectToDrop, xPos, yPos);
		}

		public Shape DrawRectangle(double x1, double y1, double x2, double y2)
		{
			return ShapeDrawing.Rectangle(pageSheet, x1, y1, x2, y2);
		}

		public Shape DrawOval(double x1, double y1, double x2, double y2)
		{
			return ShapeDrawing.Oval(pageSheet, x1, y1, x2, y2);
		}

		public Shape DrawLine(double xBegin, double yBegin, double xEnd, double yEnd)
		{
			return ShapeDrawing.Line(pageSheet, xBegin, yBegin, xEnd, yEnd);
		}

		/// <summary>Imports a picture file as a new shape in the middle of the page.</summary>
		public Shape Import(string FileName)
		{
			return ShapeDrawing.Import(pageSheet, FileName);
		}

		/// <summary>The picture of the page as an OLE picture (a metafile handle), which this Visio cannot make.</summary>
		public stdole.IPictureDisp Picture
		{
			get { throw new COMException("This Visio cannot make OLE pictures; use Export to write a picture file."); }
		}

		/// <summary>Writes a picture of the page (its whole size) to a file (.png, .bmp, .jpg, .gif or .tif).</summary>
		public void Export(string FileName)
		{
			Renderer.Export(new List<IVShape>(pageSheet.children), (Page)this, FileName, true);
		}

		/// <summary>Pastes the shapes on the application's clipboard onto the page.</summary>
		public void Paste(object Flags = null)
		{
			Application application = Application;
			if (application == null || application.Clipboard == null || application.Clipboard.Count == 0)
				throw new COMException("There is nothing to paste.");
			List<Shape> pasted = ShapeCopier.CopySet(application.Clipboard, pageSheet);
			foreach (Shape shape in pasted)
				shape.RaiseAdded();
			Window window = application.WindowOf((Page)this);
			if (window != null)
				window.SelectOnly(pasted);
		}

		/// <summary>Deletes the page (fRenumberPages is accepted; pages keep their names).</summary>
		public void Delete(short fRenumberPages)
		{
			if (document == null)
				return;
			Application application = Application;
			if (application != null)
				application.OnBeforePageDelete((Page)this);
			foreach (IVPage page in document.pages)
				if (page.backPage == this)
					page.backPage = null;
			document.pages.Remove((Page)this);
			if (application != null)
				application.PageRemoved((Page)this);
			document = null;
		}

		private void Rename(string value, bool universal)
		{
			if (string.IsNullOrEmpty(value))
				throw new COMException("A page needs a name.");
			if (document != null)
				foreach (IVPage page in document.pages)
					if (page != this && string.Equals(page.name, value, StringComparison.OrdinalIgnoreCase))
						throw new COMException("A page named " + value + " exists already.");
			name = value;
			nameU = value;
			Changed();
		}

		private void Changed()
		{
			Application application = Application;
			if (application != null)
				application.OnPageChanged((Page)this);
		}
	}

	public class Page : IVPage
	{
		internal Page()
		{
		}
	}

	/// <summary>The pages of a document (1-based, or by name).</summary>
	public class IVPages : IEnumerable
	{
		internal readonly Document document;

		internal IVPages(Document document)
		{
			this.document = document;
		}

		public short Count
		{
			get { return (short)document.pages.Count; }
		}

		[IndexerName("PageItem")]
		public Page this[object Index]
		{
			get { return get_Item(Index); }
		}

		public Page get_Item(object Index)
		{
			if (Index is string)
			{
				foreach (Page page in document.pages)
					if (string.Equals(page.Name, (string)Index, StringComparison.OrdinalIgnoreCase))
						return page;
				throw new COMException("Object name not found.");
			}
			int position = Convert.ToInt32(Index);
			if (position < 1 || position > document.pages.Count)
				throw new COMException("Invalid page index.");
			return document.pages[position - 1];
		}

		public Page get_ItemU(object Index)
		{
			if (Index is string)
				foreach (Page page in document.pages)
					if (string.Equals(page.NameU, (string)Index, StringComparison.OrdinalIgnoreCase))
						return page;
			return get_Item(Index);
		}

		public Page get_ItemFromID(int nID)
		{
			foreach (Page page in document.pages)
				if (page.id == nID)
					return page;
			throw new COMException("Invalid page identifier.");
		}

		/// <summary>Adds a page named Page-n after the last page.</summary>
		public Page Add()
		{
			Page page = document.NewPage(null);
			Application application = document.Application;
			if (application != null)
				application.OnPageAdded(page);
			return page;
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Page>(document.pages).GetEnumerator();
		}
	}

	public class Pages : IVPages
	{
		internal Pages(Document document)
			: base(document)
		{
		}
	}

	public class IVMaster
	{
		internal Document document;
		internal readonly Shape pageSheet;
		internal int id;
		internal string name;
		internal string nameU;
		internal string baseId;
		internal string uniqueId;
		internal string prompt = "";
		internal bool hidden;
		internal short masterType = (short)VisMasterTypes.visTypeMaster;
		/// <summary>The master that this copy was opened from for editing.</summary>
		internal Master openedFrom;

		internal IVMaster()
		{
			pageSheet = new Shape();
			pageSheet.sheetOwner = this;
			pageSheet.type = (short)VisShapeTypes.visTypePage;
			pageSheet.name = pageSheet.nameU = "ThePage";
		}

		public string Name
		{
			get { return name; }
			set { Rename(value, false); }
		}

		public string NameU
		{
			get { return nameU ?? name; }
			set { Rename(value, true); }
		}

		public int ID
		{
			get { return id; }
		}

		public short Index
		{
			get { return (short)(document == null ? 0 : document.masters.IndexOf((Master)this) + 1); }
		}

		/// <summary>The ID that stays the same for all copies of the master.</summary>
		public string BaseID
		{
			get { return baseId; }
		}

		public string UniqueID
		{
			get { return uniqueId; }
		}

		public string Prompt
		{
			get { return prompt; }
			set { prompt = value ?? ""; }
		}

		public short Hidden
		{
			get { return (short)(hidden ? -1 : 0); }
			set { hidden = value != 0; }
		}

		public short Type
		{
			get { return masterType; }
		}

		public Document Document
		{
			get { return document; }
		}

		public Application Application
		{
			get { return document == null ? null : document.Application; }
		}

		public Shape PageSheet
		{
			get { return pageSheet; }
		}

		public Shapes Shapes
		{
			get { return new Shapes(pageSheet); }
		}

		/// <summary>-1 when the master's shape is one-dimensional.</summary>
		public short OneD
		{
			get { return (short)(pageSheet.children.Count == 1 && pageSheet.children[0].oneD ? -1 : 0); }
		}

		public void Delete()
		{
			if (document != null)
				document.masters.Remove((Master)this);
			document = null;
		}

		/// <summary>A copy of the master to edit; Close puts the changes into the master.</summary>
		public Master Open()
		{
			Master copy = new Master();
			copy.document = document;
			copy.openedFrom = (Master)this;
			copy.id = id;
			copy.name = name;
			copy.nameU = nameU;
			copy.baseId = baseId;
			copy.uniqueId = uniqueId;
			copy.prompt = prompt;
			copy.hidden = hidden;
			copy.masterType = masterType;
			ShapeCopier.CopySheet(pageSheet, copy.pageSheet);
			ShapeCopier.CopySet(new List<IVShape>(pageSheet.children), copy.pageSheet);
			return copy;
		}

		/// <summary>Closes a copy made by Open: the master takes over its sheet and shapes.</summary>
		public void Close()
		{
			if (openedFrom == null)
				throw new COMException("Only a master opened for editing can be closed.");
			Master master = openedFrom;
			master.pageSheet.children.Clear();
			master.pageSheet.connectList.Clear();
			master.pageSheet.sections.Clear();
			master.pageSheet.nextId = 1;
			ShapeCopier.CopySheet(pageSheet, master.pageSheet);
			ShapeCopier.CopySet(new List<IVShape>(pageSheet.children), master.pageSheet);
			master.prompt = prompt;
			master.hidden = hidden;
			openedFrom = null;
			if (master.document != null)
				master.document.saved = false;
		}

		// The universal name follows the local name only while the two are the same.
		private void Rename(string value, bool universal)
		{
			if (string.IsNullOrEmpty(value))
				throw new COMException("A master needs a name.");
			if (document != null)
				foreach (IVMaster master in document.masters)
					if (master != this && string.Equals(universal ? master.NameU : master.name, value, StringComparison.OrdinalIgnoreCase))
						throw new COMException("A master named " + value + " exists already.");
			if (universal || nameU == null || nameU == name)
				nameU = value;
			if (!universal)
				name = value;
		}
	}

	public class Master : IVMaster
	{
		internal Master()
		{
		}
	}

	/// <summary>The masters of a document or stencil (1-based, or by name).</summary>
	public class IVMasters : IEnumerable
	{
		internal readonly Document document;

		internal IVMasters(Document document)
		{
			this.document = document;
		}

		public short Count
		{
			get { return (short)document.masters.Count; }
		}

		[IndexerName("MasterItem")]
		public Master this[object Index]
		{
			get { return get_Item(Index); }
		}

		public Master get_Item(object Index)
		{
			if (Index is string)
			{
				// a name, or the unique ID of a master ("{...}")
				foreach (Master master in document.masters)
					if (string.Equals(master.Name, (string)Index, StringComparison.OrdinalIgnoreCase)
						|| string.Equals(master.uniqueId, (string)Index, StringComparison.OrdinalIgnoreCase))
						return master;
				throw new COMException("Object name not found.");
			}
			int position = Convert.ToInt32(Index);
			if (position < 1 || position > document.masters.Count)
				throw new COMException("Invalid master index.");
			return document.masters[position - 1];
		}

		public Master get_ItemU(object Index)
		{
			if (Index is string)
			{
				foreach (Master master in document.masters)
					if (string.Equals(master.NameU, (string)Index, StringComparison.OrdinalIgnoreCase))
						return master;
				throw new COMException("Object name not found.");
			}
			return get_Item(Index);
		}

		public Master get_ItemFromID(int nObjID)
		{
			foreach (Master master in document.masters)
				if (master.id == nObjID)
					return master;
			throw new COMException("Invalid master identifier.");
		}

		/// <summary>Adds an empty master.</summary>
		public Master Add()
		{
			return AddEx(VisMasterTypes.visTypeMaster);
		}

		/// <summary>Adds an empty master of the type (a shape master, or theme colors or theme effects with the one shape that holds the theme's cells).</summary>
		public Master AddEx(VisMasterTypes Type)
		{
			Master master = document.NewMaster(null);
			master.masterType = (short)Type;
			if (Type != VisMasterTypes.visTypeMaster)
				ShapeDrawing.NewShape(master.pageSheet);
			return master;
		}

		/// <summary>Makes a master from a copy of a shape (or of another master).</summary>
		public Master Drop(object ObjectToDrop, double xPos, double yPos)
		{
			Master source = ObjectToDrop as Master;
			Master master = document.NewMaster(source == null ? null : source.NameU);
			if (source != null)
			{
				ShapeCopier.CopySet(new List<IVShape>(source.PageSheet.children), master.pageSheet);
				master.baseId = source.baseId;
				master.prompt = source.prompt;
			}
			else if (ObjectToDrop is IVShape)
			{
				Shape copy = ShapeCopier.CopySet(new List<IVShape> { (IVShape)ObjectToDrop }, master.pageSheet)[0];
				copy.MoveBy(xPos - copy.CellValue("PinX"), yPos - copy.CellValue("PinY"));
			}
			else
				throw new COMException("Only masters and shapes can be dropped on a stencil.");
			return master;
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Master>(document.masters).GetEnumerator();
		}
	}

	public class Masters : IVMasters
	{
		internal Masters(Document document)
			: base(document)
		{
		}
	}
}
