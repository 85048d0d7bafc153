// Stand-in for the Visio windows (Microsoft.Office.Interop.Visio IVWindow/Window, IVWindows/Windows,
// Selection): a drawing window shows a page of a document and holds the selection and the view
// (zoom and scroll position); anchored windows are added to it for the add-in's forms. Each window
// owns a WinForms panel whose handle is WindowHandle32: the host program shows that panel
// (Control.FromHandle) as the window's area.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Microsoft.Office.Interop.Visio
{
	public class IVWindow
	{
		internal Application application;
		internal Document document;
		internal Page page;
		internal Window parentWindow;
		internal readonly List<Window> childWindows = new List<Window>();
		internal readonly List<Shape> selected = new List<Shape>();
		internal int id;
		internal short windowType = (short)VisWinTypes.visDrawing;
		internal short subType = (short)tagVisWinSubTypes.visSubTypePage;
		internal string caption = "";
		internal int windowState;
		internal bool visible = true;
		internal double zoom = 1;
		internal double centerX = double.NaN, centerY = double.NaN;
		internal int left, top, width = 800, height = 600;
		internal short showRulers = -1, showScrollBars = -1, showGrid = -1;
		internal bool closed;
		private Panel panel;

		public Application Application
		{
			get { return application; }
		}

		public Document Document
		{
			get { return document; }
		}

		/// <summary>The page the window shows; set to a Page or a page name to turn to it.</summary>
		public object Page
		{
			get { return page; }
			set
			{
				Page newPage = value as Page;
				if (newPage == null && value is string && document != null)
					newPage = document.Pages[value];
				if (newPage == null || newPage.Document != document)
					throw new COMException("The page is not in the window's document.");
				if (newPage == page)
					return;
				page = newPage;
				ClearSelection();
				centerX = centerY = double.NaN;
				if (application != null)
					application.OnWindowTurnedToPage((Window)this);
			}
		}

		public int ID
		{
			get { return id; }
		}

		public short Index
		{
			get
			{
				List<Window> list = parentWindow != null ? parentWindow.childWindows : application == null ? null : application.windows;
				return (short)(list == null ? 0 : list.IndexOf((Window)this) + 1);
			}
		}

		public short Type
		{
			get { return windowType; }
		}

		/// <summary>visSubTypePage for a window that shows a page.</summary>
		public short SubType
		{
			get { return subType; }
		}

		public string Caption
		{
			get { return caption.Length > 0 || document == null ? caption : document.Name; }
			set { caption = value ?? ""; }
		}

		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		/// <summary>The windows anchored in this window.</summary>
		public Windows Windows
		{
			get { return new Windows(application, (Window)this); }
		}

		public Window Parent
		{
			get { return parentWindow; }
		}

		/// <summary>A snapshot of the selected shapes.</summary>
		public Selection Selection
		{
			get { return new Selection((Window)this, selected); }
		}

		/// <summary>Selects (visSelect), deselects (visDeselect) or, with visDeselectAll, first clears the selection.</summary>
		public void Select(Shape SheetObject, short SelectAction)
		{
			bool changed = false;
			if ((SelectAction & (short)VisSelectArgs.visDeselectAll) != 0 && selected.Count > 0)
			{
				selected.Clear();
				changed = true;
			}
			int action = SelectAction & 0xFF;
			if ((action == (short)VisSelectArgs.visSelect || action == (short)VisSelectArgs.visSubSelect) && !selected.Contains(SheetObject))
			{
				if (SheetObject.ContainingPage != page)
					throw new COMException("The shape is not on the window's page.");
				selected.Add(SheetObject);
				changed = true;
			}
			else if (action == (short)VisSelectArgs.visDeselect && selected.Remove(SheetObject))
				changed = true;
			if (changed && application != null)
				application.OnSelectionChanged((Window)this);
		}

		public void DeselectAll()
		{
			ClearSelection();
		}

		public void SelectAll()
		{
			if (page == null)
				return;
			selected.Clear();
			selected.AddRange(page.PageSheet.children);
			if (application != null)
				application.OnSelectionChanged((Window)this);
		}

		public double Zoom
		{
			get { return zoom; }
			set
			{
				if (value <= 0)
				{
					// a zoom of -1 (or 0) fits the page into the window
					zoom = FitZoom();
					centerX = centerY = double.NaN;
				}
				else
					zoom = value;
				if (application != null)
					application.OnViewChanged((Window)this);
			}
		}

		/// <summary>The part of the page that the window shows, in inches: left, top, width, height.</summary>
		public void GetViewRect(out double pdLeft, out double pdTop, out double pdWidth, out double pdHeight)
		{
			int pixelWidth, pixelHeight;
			PixelSize(out pixelWidth, out pixelHeight);
			double dpi = 96.0 * zoom;
			pdWidth = pixelWidth / dpi;
			pdHeight = pixelHeight / dpi;
			double x = centerX, y = centerY;
			if (double.IsNaN(x) || double.IsNaN(y))
			{
				x = PageCell("PageWidth") / 2;
				y = PageCell("PageHeight") / 2;
			}
			pdLeft = x - pdWidth / 2;
			pdTop = y + pdHeight / 2;
		}

		/// <summary>Shows the part of the page given in inches (left, top, width, height).</summary>
		public void SetViewRect(double dLeft, double dTop, double dWidth, double dHeight)
		{
			int pixelWidth, pixelHeight;
			PixelSize(out pixelWidth, out pixelHeight);
			if (dWidth > 0 && dHeight > 0)
				zoom = Math.Min(pixelWidth / (96.0 * dWidth), pixelHeight / (96.0 * dHeight));
			centerX = dLeft + dWidth / 2;
			centerY = dTop - dHeight / 2;
			if (application != null)
				application.OnViewChanged((Window)this);
		}

		/// <summary>Copies the selected shapes to the clipboard (and a picture of them to the system clipboard).</summary>
		public void Copy(object Flags = null)
		{
			Selection.Copy(Flags);
		}

		/// <summary>Pastes the clipboard's shapes onto the window's page.</summary>
		public void Paste(object Flags = null)
		{
			if (page == null)
				throw new COMException("The window shows no page.");
			page.Paste(Flags);
		}

		/// <summary>The window's place on the screen in pixels: left, top, width, height.</summary>
		public void GetWindowRect(out int pnLeft, out int pnTop, out int pnWidth, out int pnHeight)
		{
			if (panel != null && panel.IsHandleCreated)
			{
				System.Drawing.Rectangle screen = panel.RectangleToScreen(panel.ClientRectangle);
				pnLeft = screen.Left;
				pnTop = screen.Top;
				pnWidth = screen.Width;
				pnHeight = screen.Height;
				return;
			}
			pnLeft = left;
			pnTop = top;
			pnWidth = width;
			pnHeight = height;
		}

		public short ShowRulers { get { return showRulers; } set { showRulers = value; } }
		public short ShowScrollBars { get { return showScrollBars; } set { showScrollBars = value; } }
		public short ShowGrid { get { return showGrid; } set { showGrid = value; } }

		/// <summary>The handle of the window's panel, which the host program shows.</summary>
		public int WindowHandle32
		{
			get { return Panel.Handle.ToInt32(); }
		}

		public void Activate()
		{
			if (application != null)
				application.ActivateWindow((Window)this);
		}

		/// <summary>Closes the window; closing the last window of a drawing closes the drawing.</summary>
		public void Close()
		{
			if (closed)
				return;
			if (application != null)
				application.CloseWindow((Window)this);
		}

		internal Panel Panel
		{
			get
			{
				if (panel == null || panel.IsDisposed)
				{
					// made on Visio's thread, as Visio makes its windows
					Action make = () =>
					{
						panel = new Panel();
						panel.Text = Caption;
						panel.SetBounds(left, top, width, height);
					};
					if (application != null)
						application.OnVisioThread(make);
					else
						make();
				}
				return panel;
			}
		}

		/// <summary>Shows a new caption (a document saved under a new name) on the panel, if it exists.</summary>
		internal void RefreshCaption()
		{
			if (panel != null && !panel.IsDisposed)
				panel.Text = Caption;
		}

		internal void DisposePanel()
		{
			Panel closed = panel;
			if (closed != null && !closed.IsDisposed)
			{
				if (application != null)
					application.OnVisioThread(closed.Dispose);
				else
					closed.Dispose();
			}
			panel = null;
		}

		internal void ClearSelection()
		{
			if (selected.Count == 0)
				return;
			selected.Clear();
			if (application != null)
				application.OnSelectionChanged((Window)this);
		}

		internal void SelectOnly(List<Shape> shapes)
		{
			selected.Clear();
			selected.AddRange(shapes);
			if (application != null)
				application.OnSelectionChanged((Window)this);
		}

		/// <summary>A deleted shape leaves the selections of all windows.</summary>
		internal static void ShapeDeleted(IVShape shape)
		{
			Application application = shape.Application;
			if (application == null)
				return;
			foreach (Window window in application.windows)
				if (window.selected.Remove((Shape)shape) && application != null)
					application.OnSelectionChanged(window);
		}

		private void PixelSize(out int pixelWidth, out int pixelHeight)
		{
			if (panel != null && !panel.IsDisposed)
			{
				pixelWidth = Math.Max(1, panel.ClientSize.Width);
				pixelHeight = Math.Max(1, panel.ClientSize.Height);
			}
			else
			{
				pixelWidth = width;
				pixelHeight = height;
			}
		}

		private double FitZoom()
		{
			int pixelWidth, pixelHeight;
			PixelSize(out pixelWidth, out pixelHeight);
			double pageWidth = Math.Max(PageCell("PageWidth"), 0.1), pageHeight = Math.Max(PageCell("PageHeight"), 0.1);
			return Math.Min(pixelWidth / (96.0 * pageWidth), pixelHeight / (96.0 * pageHeight));
		}

		private double PageCell(string cellName)
		{
			return page == null ? 0 : page.PageSheet.CellValue(cellName);
		}
	}

	public class Window : IVWindow
	{
		internal Window()
		{
		}
	}

	/// <summary>The drawing windows of the application, or the windows anchored in a window.</summary>
	public class IVWindows : IEnumerable
	{
		internal readonly Application application;
		internal readonly Window owner;

		internal IVWindows(Application application, Window owner)
		{
			this.application = application;
			this.owner = owner;
		}

		private List<Window> List
		{
			get { return owner != null ? owner.childWindows : application.windows; }
		}

		public short Count
		{
			get { return (short)List.Count; }
		}

		[IndexerName("WindowItem")]
		public Window this[short Index]
		{
			get { return get_Item(Index); }
		}

		public Window get_Item(short Index)
		{
			if (Index < 1 || Index > List.Count)
				throw new COMException("Invalid window index.");
			return List[Index - 1];
		}

		public Window get_ItemFromID(int nID)
		{
			foreach (Window window in List)
				if (window.id == nID)
					return window;
			throw new COMException("Invalid window identifier.");
		}

		/// <summary>Adds a window anchored in the owner window (nType: visAnchorBarAddon) for an add-in's form.</summary>
		public Window Add(object bstrCaption = null, object nFlags = null, object nType = null, object nLeft = null, object nTop = null,
			object nWidth = null, object nHeight = null, object bstrMergeID = null, object bstrMergeClass = null, object nMergePosition = null)
		{
			Window window = new Window();
			window.application = application;
			window.document = owner == null ? null : owner.document;
			window.parentWindow = owner;
			window.id = application.NextWindowId();
			window.caption = bstrCaption as string ?? "";
			window.windowType = Given(nType) ? Convert.ToInt16(nType) : (short)VisWinTypes.visAnchorBarAddon;
			window.subType = 0;
			window.windowState = Given(nFlags) ? Convert.ToInt32(nFlags) : (int)VisWindowStates.visWSVisible;
			window.visible = (window.windowState & (int)VisWindowStates.visWSVisible) != 0;
			window.left = Given(nLeft) ? Convert.ToInt32(nLeft) : 0;
			window.top = Given(nTop) ? Convert.ToInt32(nTop) : 0;
			window.width = Given(nWidth) ? Convert.ToInt32(nWidth) : 300;
			window.height = Given(nHeight) ? Convert.ToInt32(nHeight) : 300;
			List.Add(window);
			application.OnWindowOpened(window);
			return window;
		}

		private static bool Given(object argument)
		{
			return argument != null && !(argument is System.Reflection.Missing);
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Window>(List).GetEnumerator();
		}
	}

	public class Windows : IVWindows
	{
		internal Windows(Application application, Window owner)
			: base(application, owner)
		{
		}
	}

	/// <summary>Shapes selected in a window (a snapshot; Select changes this object only).</summary>
	public class IVSelection : IEnumerable
	{
		internal readonly Window window;
		internal readonly List<Shape> items;

		internal IVSelection(Window window, List<Shape> shapes)
		{
			this.window = window;
			items = new List<Shape>(shapes);
		}

		public int Count
		{
			get { return items.Count; }
		}

		[IndexerName("SelectionItem")]
		public Shape this[int Index]
		{
			get { return get_Item(Index); }
		}

		public Shape get_Item(int Index)
		{
			if (Index < 1 || Index > items.Count)
				throw new COMException("Invalid selection index.");
			return items[Index - 1];
		}

		public Page ContainingPage
		{
			get { return window == null ? null : window.page; }
		}

		public Document Document
		{
			get { return window == null ? null : window.document; }
		}

		public Application Application
		{
			get { return window == null ? null : window.application; }
		}

		public void Select(Shape SheetObject, short SelectAction)
		{
			if ((SelectAction & (short)VisSelectArgs.visDeselectAll) != 0)
				items.Clear();
			int action = SelectAction & 0xFF;
			if ((action == (short)VisSelectArgs.visSelect || action == (short)VisSelectArgs.visSubSelect) && !items.Contains(SheetObject))
				items.Add(SheetObject);
			else if (action == (short)VisSelectArgs.visDeselect)
				items.Remove(SheetObject);
		}

		public void DeselectAll()
		{
			items.Clear();
		}

		public void Delete()
		{
			foreach (Shape shape in new List<Shape>(items))
				if (shape.parentShape != null)
					shape.Delete();
			items.Clear();
		}

		/// <summary>Copies the shapes to the application's clipboard and a picture of them to the system clipboard.</summary>
		public void Copy(object Flags = null)
		{
			Application application = Application;
			if (application == null || items.Count == 0)
				return;
			List<IVShape> sources = items.ConvertAll(s => (IVShape)s);
			List<IVShape> copies = new List<IVShape>();
			foreach (IVShape copy in ShapeCopier.CopySet(sources, null))
				copies.Add(copy);
			application.Clipboard = copies;
			Renderer.CopyPicture(sources, ContainingPage);
		}

		public void BringToFront()
		{
			foreach (Shape shape in items)
				shape.BringToFront();
		}

		public void SendToBack()
		{
			for (int i = items.Count - 1; i >= 0; i--)
				items[i].SendToBack();
		}

		public void Cut(object Flags = null)
		{
			Copy(Flags);
			Delete();
		}

		/// <summary>Groups the selected shapes (of one parent) into a new group shape and returns it.</summary>
		public Shape Group()
		{
			if (items.Count == 0)
				throw new COMException("No shapes are selected.");
			IVShape parent = items[0].parentShape;
			double left = double.MaxValue, bottom = double.MaxValue, right = double.MinValue, top = double.MinValue;
			foreach (Shape member in items)
			{
				if (member.parentShape != parent)
					throw new COMException("Only shapes of one parent can be grouped.");
				double l, b, r, t;
				ShapeDrawing.Bounds(member, out l, out b, out r, out t);
				left = Math.Min(left, l);
				bottom = Math.Min(bottom, b);
				right = Math.Max(right, r);
				top = Math.Max(top, t);
			}
			Shape group = new Shape();
			group.id = parent.NextShapeId();
			group.type = (short)VisShapeTypes.visTypeGroup;
			group.parentShape = parent;
			int position = parent.children.Count;
			foreach (Shape member in items)
				position = Math.Min(position, parent.children.IndexOf(member));
			parent.children.Insert(position, group);
			group.SetCell("Width", right - left);
			group.SetCell("Height", top - bottom);
			group.SetCell("PinX", (left + right) / 2);
			group.SetCell("PinY", (bottom + top) / 2);
			foreach (Shape member in items)
			{
				parent.children.Remove(member);
				member.parentShape = group;
				group.children.Add(member);
				member.MoveBy(-left, -bottom);
			}
			group.RaiseAdded();
			foreach (Shape member in items)
				member.RaiseParentChanged();
			if (window != null)
				window.SelectOnly(new List<Shape> { group });
			return group;
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Shape>(items).GetEnumerator();
		}
	}

	public class Selection : IVSelection
	{
		internal Selection(Window window, List<Shape> shapes)
			: base(window, shapes)
		{
		}
	}
}
