// Stand-in for the Visio application (Microsoft.Office.Interop.Visio IVApplication, Application,
// IVInvisibleApp, InvisibleApp, InvisibleAppClass): the open documents and their windows, the
// active window, page and document, the Office command bars of the menus, the search paths, the
// options (ApplicationSettings), unit conversion, and the events (EApplication_*) that it raises
// when documents, pages, shapes, cells, connections, windows and the selection change, when it
// becomes idle and before it quits.
// The host program creates it with new Application() (visible) or new InvisibleApp().
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Visio
{
	public class IVApplication
	{
		internal readonly List<Document> documents = new List<Document>();
		internal readonly List<Window> windows = new List<Window>();
		internal Window activeWindow;
		internal List<IVShape> Clipboard;
		private readonly CommandBars commandBars;
		private bool visible;
		private int windowIds;
		private int drawingNumber;
		private int stencilNumber;
		private readonly List<int> openScopes = new List<int>();
		private Window mainWindow;
		private bool quit;
		private EApplication_VisioIsIdleEventHandler visioIsIdle;
		private bool idleHooked;
		private string templatePaths = "", stencilPaths = "", helpPaths = "";
		private readonly ApplicationSettings settings = new ApplicationSettings();
		// Visio is a COM server of one apartment: a call from another thread (a job's thread) is
		// carried out on the thread that made the application, so the events it raises and the
		// windows it makes are on that thread, and the caller waits until they are done.
		private readonly System.Threading.Thread visioThread = System.Threading.Thread.CurrentThread;
		private readonly System.Windows.Forms.Control apartment = new System.Windows.Forms.Control();

		internal IVApplication(bool visible)
		{
			this.visible = visible;
			apartment.CreateControl();
			commandBars = new CommandBars();
			BuiltInCommandBars.Add(commandBars);
		}

		// ------------------------------------------------------------------ properties

		/// <summary>Visio 2007, the last version with menu bars and toolbars.</summary>
		public string Version
		{
			get { return "12.0"; }
		}

		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		public Documents Documents
		{
			get { return new Documents((Application)this); }
		}

		public Windows Windows
		{
			get { return new Windows((Application)this, null); }
		}

		public Window ActiveWindow
		{
			get { return activeWindow; }
		}

		public Document ActiveDocument
		{
			get { return activeWindow == null ? null : activeWindow.document; }
		}

		public Page ActivePage
		{
			get { return activeWindow == null ? null : activeWindow.page; }
		}

		public CommandBars CommandBars
		{
			get { return commandBars; }
		}

		public short AlertResponse { get; set; }

		/// <summary>The application's options (Tools > Options).</summary>
		public ApplicationSettings Settings
		{
			get { return settings; }
		}

		public short DeferRecalc { get; set; }

		public string TemplatePaths { get { return templatePaths; } set { templatePaths = value ?? ""; } }
		public string StencilPaths { get { return stencilPaths; } set { stencilPaths = value ?? ""; } }
		public string HelpPaths { get { return helpPaths; } set { helpPaths = value ?? ""; } }

		/// <summary>The folder of the program (with its language folders), with a separator at the end.</summary>
		public string Path
		{
			get
			{
				string folder = System.IO.Path.GetDirectoryName(typeof(IVApplication).Assembly.Location);
				return folder.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
			}
		}

		/// <summary>The language of the user interface (1033: English).</summary>
		public int Language
		{
			get { return 1033; }
		}

		/// <summary>The application itself.</summary>
		public Application Application
		{
			get { return (Application)this; }
		}

		public string UserName
		{
			get { return Environment.UserName; }
		}

		/// <summary>The main window of the application.</summary>
		public Window Window
		{
			get
			{
				if (mainWindow == null)
				{
					mainWindow = new Window();
					mainWindow.application = (Application)this;
					mainWindow.id = NextWindowId();
					mainWindow.windowType = 10;
					mainWindow.subType = 0;
					mainWindow.caption = "Microsoft Visio";
					mainWindow.visible = visible;
				}
				return mainWindow;
			}
		}

		/// <summary>The handle of the main window.</summary>
		public int WindowHandle32
		{
			get { return Window.WindowHandle32; }
		}

		/// <summary>-1 while the application is the active one on the screen (a visible application), 0 otherwise.</summary>
		public short Active
		{
			get { return (short)(visible && !quit ? -1 : 0); }
		}

		/// <summary>The ID of the innermost undo scope that is open, 0 when none is.</summary>
		public int CurrentScope
		{
			get { return openScopes.Count == 0 ? 0 : openScopes[openScopes.Count - 1]; }
		}

		// ------------------------------------------------------------------ methods

		/// <summary>Converts a number or a string with a unit ("10 mm") from one unit to another.</summary>
		public double ConvertResult(object StringOrNumber, object UnitsIn, object UnitsOut)
		{
			double internalValue;
			string text = StringOrNumber as string;
			if (text != null)
			{
				FValue value = FormulaEngine.Evaluate(text, null, 0);
				internalValue = value.Unit == UnitKind.None ? value.AsNumber() * Units.Factor(Units.Code(UnitsIn)) : value.AsNumber();
			}
			else
				internalValue = Convert.ToDouble(StringOrNumber, CultureInfo.InvariantCulture) * Units.Factor(Units.Code(UnitsIn));
			return internalValue / Units.Factor(Units.Code(UnitsOut));
		}

		/// <summary>
		/// Runs a Visio command in a scope with the command's ID (EnterScope, CurrentScope,
		/// ExitScope): visCmdFileSave saves the active document, visCmdFileSaveAs saves it under a new
		/// name (see SaveCommand); the other commands need the Visio user interface and do nothing here.
		/// </summary>
		public void DoCmd(short CommandID)
		{
			openScopes.Add(CommandID);
			bool failed = true;
			if (Raising)
			{
				EApplication_EnterScopeEventHandler enter = EnterScope;
				if (enter != null)
					OnVisioThread(() => enter((Application)this, CommandID, ""));
			}
			try
			{
				if (CommandID == (short)VisUICmds.visCmdFileSave || CommandID == (short)VisUICmds.visCmdFileSaveAs)
				{
					Document document = ActiveDocument;
					if (document != null)
						SaveCommand(document, CommandID == (short)VisUICmds.visCmdFileSaveAs);
				}
				failed = false;
			}
			finally
			{
				openScopes.Remove(CommandID);
				if (Raising)
				{
					EApplication_ExitScopeEventHandler exit = ExitScope;
					if (exit != null)
						OnVisioThread(() => exit((Application)this, CommandID, "", failed));
				}
			}
		}

		/// <summary>
		/// Visio's Save and Save As commands: a document saved before is saved to its file; Save As, or
		/// a document never saved, asks for the file in the Save As dialog (cancelled, nothing is saved).
		/// </summary>
		private void SaveCommand(Document document, bool saveAs)
		{
			if (!saveAs && document.Path.Length > 0)
			{
				document.Save();
				return;
			}
			OnVisioThread(() =>
			{
				using (System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog
					{ Filter = "Drawings (*.vsd;*.vdx)|*.vsd;*.vdx|All files (*.*)|*.*", DefaultExt = "vsd", FileName = document.Name })
					if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
						document.SaveAs(dialog.FileName);
			});
		}

		/// <summary>Closes all documents (without saving) and ends the application; raises BeforeQuit first.</summary>
		public void Quit()
		{
			if (quit)
				return;
			if (Raising)
			{
				EApplication_BeforeQuitEventHandler handler = BeforeQuit;
				if (handler != null)
					OnVisioThread(() => handler((Application)this));
			}
			foreach (Document document in new List<Document>(documents))
				CloseDocument(document);
			quit = true;
			UnhookIdle();
		}

		// ------------------------------------------------------------------ events

		public event EApplication_DocumentCreatedEventHandler DocumentCreated;
		public event EApplication_DocumentOpenedEventHandler DocumentOpened;
		public event EApplication_DocumentSavedEventHandler DocumentSaved;
		public event EApplication_DocumentSavedAsEventHandler DocumentSavedAs;
		public event EApplication_DocumentChangedEventHandler DocumentChanged;
		public event EApplication_BeforeDocumentCloseEventHandler BeforeDocumentClose;
		public event EApplication_BeforeDocumentSaveEventHandler BeforeDocumentSave;
		public event EApplication_BeforeDocumentSaveAsEventHandler BeforeDocumentSaveAs;
		public event EApplication_PageAddedEventHandler PageAdded;
		public event EApplication_PageChangedEventHandler PageChanged;
		public event EApplication_BeforePageDeleteEventHandler BeforePageDelete;
		public event EApplication_ShapeAddedEventHandler ShapeAdded;
		public event EApplication_BeforeShapeDeleteEventHandler BeforeShapeDelete;
		public event EApplication_ShapeParentChangedEventHandler ShapeParentChanged;
		public event EApplication_TextChangedEventHandler TextChanged;
		public event EApplication_BeforeShapeTextEditEventHandler BeforeShapeTextEdit;
		public event EApplication_ShapeExitedTextEditEventHandler ShapeExitedTextEdit;
		public event EApplication_CellChangedEventHandler CellChanged;
		public event EApplication_ConnectionsAddedEventHandler ConnectionsAdded;
		public event EApplication_ConnectionsDeletedEventHandler ConnectionsDeleted;
		public event EApplication_WindowActivatedEventHandler WindowActivated;
		public event EApplication_WindowOpenedEventHandler WindowOpened;
		public event EApplication_BeforeWindowClosedEventHandler BeforeWindowClosed;
		public event EApplication_WindowTurnedToPageEventHandler WindowTurnedToPage;
		public event EApplication_SelectionChangedEventHandler SelectionChanged;
		public event EApplication_ViewChangedEventHandler ViewChanged;
		public event EApplication_BeforeQuitEventHandler BeforeQuit;
		public event EApplication_AppDeactivatedEventHandler AppDeactivated;
		public event EApplication_BeforeModalEventHandler BeforeModal;
		public event EApplication_MouseMoveEventHandler MouseMove;
		public event EApplication_MouseUpEventHandler MouseUp;
		public event EApplication_EnterScopeEventHandler EnterScope;
		public event EApplication_ExitScopeEventHandler ExitScope;

		/// <summary>Raised when the program's message loop has nothing left to do.</summary>
		public event EApplication_VisioIsIdleEventHandler VisioIsIdle
		{
			add
			{
				if (!idleHooked && !quit)
				{
					System.Windows.Forms.Application.Idle += OnIdle;
					idleHooked = true;
				}
				visioIsIdle += value;
			}
			remove
			{
				visioIsIdle -= value;
				if (visioIsIdle == null)
					UnhookIdle();
			}
		}

		private void OnIdle(object sender, EventArgs e)
		{
			EApplication_VisioIsIdleEventHandler handler = visioIsIdle;
			// the idle moment of another thread's message loop (a dialog on a job's thread) is not Visio's
			if (handler != null && Raising && System.Threading.Thread.CurrentThread == visioThread)
				handler((Application)this);
		}

		private void UnhookIdle()
		{
			if (!idleHooked)
				return;
			System.Windows.Forms.Application.Idle -= OnIdle;
			idleHooked = false;
		}

		private bool Raising
		{
			get { return !quit; }
		}

		/// <summary>Runs the action on Visio's thread: at once when called there (or when that thread has ended), else there while the caller waits.</summary>
		internal void OnVisioThread(Action action)
		{
			if (apartment.IsHandleCreated && visioThread.IsAlive && System.Threading.Thread.CurrentThread != visioThread)
				apartment.Invoke(action);
			else
				action();
		}

		private static void Dirty(Document document)
		{
			if (document != null)
			{
				document.saved = false;
				document.timeEdited = DateTime.Now;
			}
		}

		internal void OnDocumentCreated(Document document)
		{
			EApplication_DocumentCreatedEventHandler handler = DocumentCreated;
			if (handler != null && Raising)
				OnVisioThread(() => handler(document));
		}

		internal void OnDocumentOpened(Document document)
		{
			EApplication_DocumentOpenedEventHandler handler = DocumentOpened;
			if (handler != null && Raising)
				OnVisioThread(() => handler(document));
		}

		internal void OnBeforeDocumentSave(Document document)
		{
			EApplication_BeforeDocumentSaveEventHandler handler = BeforeDocumentSave;
			if (handler != null && Raising)
				OnVisioThread(() => handler(document));
		}

		internal void OnDocumentSaved(Document document)
		{
			EApplication_DocumentSavedEventHandler handler = DocumentSaved;
			if (handler != null && Raising)
				OnVisioThread(() => handler(document));
		}

		internal void OnBeforeDocumentSaveAs(Document document)
		{
			EApplication_BeforeDocumentSaveAsEventHandler handler = BeforeDocumentSaveAs;
			if (handler != null && Raising)
				OnVisioThread(() => handler(document));
		}

		internal void OnDocumentSavedAs(Document document)
		{
			EApplication_DocumentSavedAsEventHandler handler = DocumentSavedAs;
			if (handler != null && Raising)
				OnVisioThread(() => handler(document));
			EApplication_DocumentChangedEventHandler changed = DocumentChanged;
			if (changed != null && Raising)
				OnVisioThread(() => changed(document));
			foreach (Window window in windows)
				if (window.document == document)
					window.RefreshCaption();
		}

		internal void OnPageAdded(Page page)
		{
			Dirty(page.Document);
			EApplication_PageAddedEventHandler handler = PageAdded;
			if (handler != null && Raising)
				OnVisioThread(() => handler(page));
		}

		internal void OnPageChanged(Page page)
		{
			Dirty(page.Document);
			EApplication_PageChangedEventHandler handler = PageChanged;
			if (handler != null && Raising)
				OnVisioThread(() => handler(page));
		}

		internal void OnBeforePageDelete(Page page)
		{
			Dirty(page.Document);
			EApplication_BeforePageDeleteEventHandler handler = BeforePageDelete;
			if (handler != null && Raising)
				OnVisioThread(() => handler(page));
		}

		internal void OnShapeAdded(Shape shape)
		{
			Dirty(shape.Document);
			EApplication_ShapeAddedEventHandler handler = ShapeAdded;
			if (handler != null && Raising)
				OnVisioThread(() => handler(shape));
		}

		internal void OnBeforeShapeDelete(Shape shape)
		{
			Dirty(shape.Document);
			EApplication_BeforeShapeDeleteEventHandler handler = BeforeShapeDelete;
			if (handler != null && Raising)
				OnVisioThread(() => handler(shape));
		}

		internal void OnShapeParentChanged(Shape shape)
		{
			Dirty(shape.Document);
			EApplication_ShapeParentChangedEventHandler handler = ShapeParentChanged;
			if (handler != null && Raising)
				OnVisioThread(() => handler(shape));
		}

		internal void OnTextChanged(Shape shape)
		{
			Dirty(shape.Document);
			EApplication_TextChangedEventHandler handler = TextChanged;
			if (handler != null && Raising)
				OnVisioThread(() => handler(shape));
		}

		internal void OnCellChanged(Cell cell)
		{
			Dirty(cell.Document);
			EApplication_CellChangedEventHandler handler = CellChanged;
			if (handler != null && Raising)
				OnVisioThread(() => handler(cell));
		}

		internal void OnConnectionsAdded(Connects connects)
		{
			Dirty(connects.FromSheet == null ? null : connects.FromSheet.Document);
			EApplication_ConnectionsAddedEventHandler handler = ConnectionsAdded;
			if (handler != null && Raising)
				OnVisioThread(() => handler(connects));
		}

		internal void OnConnectionsDeleted(Connects connects)
		{
			Dirty(connects.FromSheet == null ? null : connects.FromSheet.Document);
			EApplication_ConnectionsDeletedEventHandler handler = ConnectionsDeleted;
			if (handler != null && Raising)
				OnVisioThread(() => handler(connects));
		}

		internal void OnWindowOpened(Window window)
		{
			EApplication_WindowOpenedEventHandler handler = WindowOpened;
			if (handler != null && Raising)
				OnVisioThread(() => handler(window));
		}

		internal void OnWindowTurnedToPage(Window window)
		{
			EApplication_WindowTurnedToPageEventHandler handler = WindowTurnedToPage;
			if (handler != null && Raising)
				OnVisioThread(() => handler(window));
		}

		internal void OnSelectionChanged(Window window)
		{
			EApplication_SelectionChangedEventHandler handler = SelectionChanged;
			if (handler != null && Raising)
				OnVisioThread(() => handler(window));
		}

		/// <summary>
		/// Called by the host program when a mouse button is released over the drawing window, at
		/// page coordinates; true when a handler cancelled what the host would do by default.
		/// </summary>
		public bool OnMouseUp(int button, int keyButtonState, double x, double y)
		{
			bool cancelDefault = false;
			EApplication_MouseUpEventHandler handler = MouseUp;
			if (handler != null && Raising)
				OnVisioThread(() => handler(button, keyButtonState, x, y, ref cancelDefault));
			return cancelDefault;
		}

		internal void OnViewChanged(Window window)
		{
			EApplication_ViewChangedEventHandler handler = ViewChanged;
			if (handler != null && Raising)
				OnVisioThread(() => handler(window));
		}

		// ------------------------------------------------------------------ documents and windows

		internal int NextWindowId()
		{
			return ++windowIds;
		}

		/// <summary>A new document from a template or stencil file, or an empty drawing.</summary>
		internal Document AddDocument(string fileName)
		{
			Document document;
			if (fileName.Length == 0)
			{
				document = new Document();
				document.NewPage(null);
			}
			else
			{
				string path = DocumentStore.Find(fileName, templatePaths + ";" + stencilPaths);
				document = DocumentStore.Load(path);
				document.templateName = path;
				if (document.documentType == (short)VisDocumentTypes.visTypeTemplate)
					document.documentType = (short)VisDocumentTypes.visTypeDrawing;
				document.timeCreated = DateTime.Now;
			}
			document.application = (Application)this;
			document.name = document.fullName = document.documentType == (short)VisDocumentTypes.visTypeStencil
				? "Stencil" + ++stencilNumber : "Drawing" + ++drawingNumber;
			document.saved = true;
			documents.Add(document);
			OpenStencils(document);
			// As in Visio, the drawing's window is there (and active) when DocumentCreated is raised;
			// its WindowOpened and WindowActivated follow.
			Window window = null;
			if (document.documentType != (short)VisDocumentTypes.visTypeStencil)
			{
				window = CreateWindow(document);
				activeWindow = window;
			}
			OnDocumentCreated(document);
			if (window != null)
			{
				OnWindowOpened(window);
				ActivateWindow(window);
			}
			return document;
		}

		/// <summary>Opens a file; a file that is open already is returned as it is.</summary>
		internal Document OpenDocument(string fileName, short flags)
		{
			bool copy = (flags & (short)VisOpenSaveArgs.visOpenCopy) != 0;
			string path = DocumentStore.Find(fileName, templatePaths + ";" + stencilPaths);
			if (!copy)
				foreach (Document open in documents)
					if (string.Equals(open.fullName, path, StringComparison.OrdinalIgnoreCase))
						return open;
			Document document = DocumentStore.Load(path);
			document.application = (Application)this;
			if (copy)
			{
				if (document.documentType == (short)VisDocumentTypes.visTypeTemplate)
					document.documentType = (short)VisDocumentTypes.visTypeDrawing;
				document.name = document.fullName = document.documentType == (short)VisDocumentTypes.visTypeStencil
					? "Stencil" + ++stencilNumber : "Drawing" + ++drawingNumber;
				document.templateName = path;
			}
			else
			{
				document.fullName = path;
				document.name = System.IO.Path.GetFileName(path);
			}
			document.readOnly = (flags & (short)VisOpenSaveArgs.visOpenRO) != 0;
			document.hidden = (flags & (short)VisOpenSaveArgs.visOpenHidden) != 0;
			document.saved = true;
			documents.Add(document);
			OpenStencils(document);
			bool docked = (flags & (short)VisOpenSaveArgs.visOpenDocked) != 0;
			Window window = null;
			if (!document.hidden && !docked && document.documentType != (short)VisDocumentTypes.visTypeStencil)
			{
				window = CreateWindow(document);
				activeWindow = window;
			}
			OnDocumentOpened(document);
			if (window != null)
			{
				OnWindowOpened(window);
				ActivateWindow(window);
			}
			return document;
		}

		/// <summary>The stencils that a template names are opened docked with its drawing.</summary>
		private void OpenStencils(Document document)
		{
			foreach (string stencil in document.stencilNames)
			{
				try
				{
					OpenDocument(stencil, (short)(VisOpenSaveArgs.visOpenRO | VisOpenSaveArgs.visOpenDocked));
				}
				catch (COMException)
				{
					// a missing stencil leaves the drawing without it, as Visio does
				}
			}
		}

		internal Window NewWindow(Document document)
		{
			Window window = CreateWindow(document);
			OnWindowOpened(window);
			ActivateWindow(window);
			return window;
		}

		private Window CreateWindow(Document document)
		{
			Window window = new Window();
			window.application = (Application)this;
			window.document = document;
			window.page = document.pages.Count > 0 ? document.pages[0] : null;
			window.id = NextWindowId();
			window.visible = visible;
			windows.Add(window);
			return window;
		}

		internal void ActivateWindow(Window window)
		{
			if (window.parentWindow != null)
				return;
			activeWindow = window;
			EApplication_WindowActivatedEventHandler handler = WindowActivated;
			if (handler != null && Raising)
				OnVisioThread(() => handler(window));
		}

		internal Window WindowOf(Page page)
		{
			if (activeWindow != null && activeWindow.page == page)
				return activeWindow;
			foreach (Window window in windows)
				if (window.page == page)
					return window;
			return null;
		}

		internal void CloseWindow(Window window)
		{
			if (window.parentWindow != null)
			{
				RaiseBeforeWindowClosed(window);
				window.parentWindow.childWindows.Remove(window);
				window.closed = true;
				window.DisposePanel();
				return;
			}
			Document document = window.document;
			bool last = !windows.Exists(w => w != window && w.document == document);
			if (last && document != null && !document.closed)
			{
				document.Close();
				return;
			}
			RemoveWindow(window);
		}

		private void RaiseBeforeWindowClosed(Window window)
		{
			EApplication_BeforeWindowClosedEventHandler handler = BeforeWindowClosed;
			if (handler != null && Raising)
				OnVisioThread(() => handler(window));
		}

		private void RemoveWindow(Window window)
		{
			foreach (Window child in new List<Window>(window.childWindows))
				CloseWindow(child);
			RaiseBeforeWindowClosed(window);
			windows.Remove(window);
			window.closed = true;
			window.DisposePanel();
			if (activeWindow == window)
			{
				activeWindow = null;
				if (windows.Count > 0)
					ActivateWindow(windows[windows.Count - 1]);
			}
		}

		internal void CloseDocument(Document document)
		{
			EApplication_BeforeDocumentCloseEventHandler handler = BeforeDocumentClose;
			if (handler != null && Raising)
				OnVisioThread(() => handler(document));
			foreach (Window window in new List<Window>(windows))
				if (window.document == document)
					RemoveWindow(window);
			documents.Remove(document);
			document.closed = true;
		}

		/// <summary>Windows that showed a deleted page turn to the first page left.</summary>
		internal void PageRemoved(Page page)
		{
			foreach (Window window in windows)
				if (window.page == page)
				{
					window.page = window.document.pages.Count > 0 ? window.document.pages[0] : null;
					window.selected.Clear();
					OnWindowTurnedToPage(window);
				}
		}
	}

	/// <summary>The options of the application that the add-in sets.</summary>
	public class ApplicationSettings
	{
		/// <summary>Whether shapes dropped next to a shape are connected to it (AutoConnect).</summary>
		public bool EnableAutoConnect { get; set; }
	}

	/// <summary>The visible Visio application.</summary>
	public class Application : IVApplication
	{
		public Application()
			: base(true)
		{
		}

		internal Application(bool visible)
			: base(visible)
		{
		}
	}

	public class IVInvisibleApp : Application
	{
		internal IVInvisibleApp()
			: base(false)
		{
		}
	}

	/// <summary>A Visio application without windows on the screen, for work in the background.</summary>
	public class InvisibleApp : IVInvisibleApp
	{
		public InvisibleApp()
		{
		}
	}

	public class InvisibleAppClass : InvisibleApp
	{
		public InvisibleAppClass()
		{
		}
	}

	/// <summary>The built-in menu bar, toolbars and shortcut menus of the application.</summary>
	internal static class BuiltInCommandBars
	{
		internal static void Add(CommandBars bars)
		{
			CommandBar menuBar = bars.AddBuiltIn("Menu Bar", "2", MsoBarPosition.msoBarMenuBar);
			string[] menus = { "&File", "&Edit", "&View", "&Insert", "F&ormat", "&Tools", "&Data", "&Shape", "&Window", "&Help" };
			int[] ids = { 30002, 30003, 30004, 30005, 30006, 30007, 30011, 30017, 30009, 30010 };
			for (int i = 0; i < menus.Length; i++)
				menuBar.AddBuiltIn(MsoControlType.msoControlPopup, ids[i], menus[i]);
			// the File menu's own entries, before and after which the add-in places its menus
			CommandBar file = ((CommandBarPopup)menuBar.Controls[1]).CommandBar;
			string[] entries = { "&New", "&Open...", "&Close", "&Save", "Save &As...", "E&xit" };
			int[] entryIds = { 18, 23, 106, 3, 748, 752 };
			for (int i = 0; i < entries.Length; i++)
				file.AddBuiltIn(MsoControlType.msoControlButton, entryIds[i], entries[i]);
			bars.AddBuiltIn("Standard", "2", MsoBarPosition.msoBarTop);
			bars.AddBuiltIn("Formatting", "2", MsoBarPosition.msoBarTop);
			// the shortcut menus that the add-in finds by their context numbers
			bars.AddBuiltIn("Drawing Object Selected", "9", MsoBarPosition.msoBarPopup);
			bars.AddBuiltIn("Full Screen", "17", MsoBarPosition.msoBarPopup);
		}
	}
}
