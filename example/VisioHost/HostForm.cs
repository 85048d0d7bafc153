// The window of the host: the menu bar and toolbars built from the application's command bars (a
// click runs the control as Visio does), the masters of the open stencils (a double-click drops
// one on the active page), the shapes of the active page (a click selects one, a right-click opens
// the shape's shortcut menu) and a picture of the page.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;
using Visio = Microsoft.Office.Interop.Visio;

namespace VisioHost
{
	internal class HostForm : Form
	{
		private readonly Visio.Application application;
		private readonly IDTExtensibility2 addin;
		private readonly MenuStrip menuStrip = new MenuStrip();
		private readonly ToolStripPanel toolbars = new ToolStripPanel();
		private readonly ListBox masters = new ListBox();
		private readonly ListView shapes = new ListView();
		private readonly PictureBox picture = new PictureBox();
		private readonly StatusStrip status = new StatusStrip();
		private readonly ToolStripStatusLabel statusLabel = new ToolStripStatusLabel();
		private bool refreshPending;

		/// <summary>A file to save a picture of the window to once it is shown; the window then closes.</summary>
		internal string Screenshot { get; set; }

		internal HostForm(Visio.Application application, IDTExtensibility2 addin)
		{
			this.application = application;
			this.addin = addin;
			Text = "Microsoft Visio";
			Size = new Size(1200, 760);

			masters.Dock = DockStyle.Fill;
			masters.DisplayMember = "Name";
			masters.DoubleClick += MastersDoubleClick;
			GroupBox stencil = new GroupBox { Text = "Shapes", Dock = DockStyle.Left, Width = 200 };
			stencil.Controls.Add(masters);

			shapes.View = View.Details;
			shapes.FullRowSelect = true;
			shapes.Columns.Add("Shape", 160);
			shapes.Columns.Add("Master", 140);
			shapes.Columns.Add("Text", 200);
			shapes.Dock = DockStyle.Fill;
			shapes.SelectedIndexChanged += ShapesSelectionChanged;
			shapes.MouseUp += ShapesMouseUp;
			GroupBox page = new GroupBox { Text = "Page", Dock = DockStyle.Right, Width = 460 };
			page.Controls.Add(shapes);

			picture.Dock = DockStyle.Fill;
			picture.SizeMode = PictureBoxSizeMode.Zoom;
			picture.BackColor = Color.White;

			status.Items.Add(statusLabel);
			toolbars.Dock = DockStyle.Top;
			Controls.Add(picture);
			Controls.Add(page);
			Controls.Add(stencil);
			Controls.Add(toolbars);
			Controls.Add(menuStrip);
			Controls.Add(status);
			MainMenuStrip = menuStrip;

			application.CommandBars.OnUpdate += RefreshLater;
			application.CommandBars.PopupHandler = ShowPopup;
			application.DocumentCreated += delegate { RefreshLater(); };
			application.DocumentOpened += delegate { RefreshLater(); };
			application.ShapeAdded += delegate { RefreshLater(); };
			application.BeforeShapeDelete += delegate { RefreshLater(); };
			application.TextChanged += delegate { RefreshLater(); };
			application.WindowActivated += delegate { RefreshLater(); };
		}

		/// <summary>
		/// The window is Visio's main window, of Visio's window class (VISIOA), by which the add-in
		/// finds it; on X11 that is the class (WM_CLASS) of Mono's outer window around the form's.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			if (Environment.OSVersion.Platform == PlatformID.Unix)
				X11.SetClass(Handle, "visio", "VISIOA");
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			HandleFileCommands();
			RefreshAll();
			if (Screenshot != null)
			{
				Timer timer = new Timer { Interval = 3000 };
				timer.Tick += delegate
				{
					timer.Stop();
					RefreshAll();
					Application.DoEvents();
					// the whole screen, with the dialogs that the add-in may show over the window
					Rectangle screen = Screen.PrimaryScreen.Bounds;
					using (Bitmap bitmap = new Bitmap(screen.Width, screen.Height))
					{
						using (Graphics graphics = Graphics.FromImage(bitmap))
							graphics.CopyFromScreen(screen.Location, Point.Empty, screen.Size);
						bitmap.Save(Screenshot, System.Drawing.Imaging.ImageFormat.Png);
					}
					foreach (Form open in new List<Form>(Application.OpenForms.Cast<Form>()))
						if (open != this && open.Modal)
							open.Close();
					Close();
				};
				timer.Start();
			}
		}

		/// <summary>Visio ends: the add-in is told of the shutdown and disconnected, then the application quits.</summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			Array custom = new object[0];
			if (addin != null)
			{
				addin.OnBeginShutdown(ref custom);
				addin.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
			}
			application.Quit();
			base.OnFormClosed(e);
		}

		private void RefreshLater()
		{
			if (refreshPending || !IsHandleCreated || IsDisposed)
				return;
			refreshPending = true;
			BeginInvoke(new MethodInvoker(RefreshAll));
		}

		private void RefreshAll()
		{
			refreshPending = false;
			// a refresh asked for while the window closed (the add-in's shutdown changes its menus) comes after it is gone
			if (IsDisposed)
				return;
			BuildMenus();
			ListMasters();
			ListShapes();
			DrawPage();
			Visio.Document document = application.ActiveDocument;
			statusLabel.Text = document == null ? "No document" : document.Name + " - " + application.ActivePage.Name;
		}

		// ------------------------------------------------------------------ command bars

		private void BuildMenus()
		{
			menuStrip.Items.Clear();
			CommandBar menuBar = application.CommandBars.ActiveMenuBar;
			if (menuBar != null)
				foreach (CommandBarControl control in menuBar.Controls)
					if (control.Visible)
						menuStrip.Items.Add(MenuItem(control));

			toolbars.Controls.Clear();
			foreach (CommandBar bar in application.CommandBars)
			{
				if (bar == menuBar || !bar.Visible || bar.Position == MsoBarPosition.msoBarPopup || bar.Controls.Count == 0)
					continue;
				ToolStrip strip = new ToolStrip { Text = bar.Name };
				foreach (CommandBarControl control in bar.Controls)
				{
					if (!control.Visible)
						continue;
					if (control.BeginGroup && strip.Items.Count > 0)
						strip.Items.Add(new ToolStripSeparator());
					strip.Items.Add(ToolItem(control));
				}
				toolbars.Join(strip);
			}
		}

		private ToolStripMenuItem MenuItem(CommandBarControl control)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(control.Caption.Replace("&", ""));
			item.Enabled = control.Enabled;
			CommandBarPopup popup = control as CommandBarPopup;
			if (popup != null)
			{
				foreach (CommandBarControl child in popup.Controls)
				{
					if (!child.Visible)
						continue;
					if (child.BeginGroup && item.DropDownItems.Count > 0)
						item.DropDownItems.Add(new ToolStripSeparator());
					item.DropDownItems.Add(MenuItem(child));
				}
			}
			else
			{
				CommandBarButton button = control as CommandBarButton;
				if (button != null)
				{
					item.Checked = button.State == MsoButtonState.msoButtonDown;
					item.Click += delegate { Run(button); };
				}
			}
			return item;
		}

		private ToolStripItem ToolItem(CommandBarControl control)
		{
			if (control is CommandBarPopup)
			{
				ToolStripDropDownButton dropDown = new ToolStripDropDownButton(control.Caption.Replace("&", ""));
				foreach (CommandBarControl child in ((CommandBarPopup)control).Controls)
					if (child.Visible)
						dropDown.DropDownItems.Add(MenuItem(child));
				return dropDown;
			}
			ToolStripButton item = new ToolStripButton(control.Caption.Replace("&", ""));
			item.Enabled = control.Enabled;
			CommandBarButton button = control as CommandBarButton;
			if (button != null)
			{
				item.Checked = button.State == MsoButtonState.msoButtonDown;
				item.Click += delegate { Run(button); };
			}
			return item;
		}

		/// <summary>A click on a control: the control runs (its Click event is raised).</summary>
		private void Run(CommandBarControl control)
		{
			try
			{
				control.Execute();
			}
			catch (Exception e)
			{
				MessageBox.Show(this, e.Message, "Visio", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			RefreshLater();
		}

		/// <summary>Shows a popup bar (a shortcut menu) at a screen position and waits until it closes.</summary>
		private void ShowPopup(CommandBar bar, int x, int y)
		{
			ContextMenuStrip menu = new ContextMenuStrip();
			foreach (CommandBarControl control in bar.Controls)
			{
				if (!control.Visible)
					continue;
				if (control.BeginGroup && menu.Items.Count > 0)
					menu.Items.Add(new ToolStripSeparator());
				menu.Items.Add(MenuItem(control));
			}
			if (menu.Items.Count == 0)
				return;
			menu.Show(new Point(x, y));
			// Office's ShowPopup returns when the menu is closed, after a chosen entry has run
			while (menu.Visible)
				System.Windows.Forms.Application.DoEvents();
		}

		// ------------------------------------------------------------------ the File menu's own entries

		/// <summary>The ids of the built-in File entries: New, Open, Close, Save, Save As, Exit.</summary>
		private const int FileNew = 18, FileOpen = 23, FileClose = 106, FileSave = 3, FileSaveAs = 748, FileExit = 752;
		private const string DrawingFilter = "Drawings (*.vsd;*.vdx)|*.vsd;*.vdx|All files (*.*)|*.*";

		/// <summary>
		/// As in Visio, a built-in File entry runs its command after the add-ins' click handlers,
		/// unless one of them cancelled it: the host's handler is attached once the add-in is connected.
		/// </summary>
		private void HandleFileCommands()
		{
			foreach (int id in new[] { FileNew, FileOpen, FileClose, FileSave, FileSaveAs, FileExit })
			{
				CommandBarButton button = application.CommandBars.ActiveMenuBar.FindControl(Id: id, Recursive: true) as CommandBarButton;
				if (button != null)
					button.Click += FileCommand;
			}
		}

		private void FileCommand(CommandBarButton control, ref bool cancelDefault)
		{
			if (cancelDefault)
				return;
			Visio.Document document = application.ActiveDocument;
			switch (control.Id)
			{
				case FileNew:
					application.Documents.Add(Program.NewTemplate(application));
					break;
				case FileOpen:
					using (OpenFileDialog dialog = new OpenFileDialog { Filter = DrawingFilter })
						if (dialog.ShowDialog(this) == DialogResult.OK)
							application.Documents.Open(dialog.FileName);
					break;
				case FileSave:
				case FileSaveAs:
					if (document != null)
						Save(document, control.Id == FileSaveAs);
					break;
				case FileClose:
					if (document == null)
						break;
					// as Visio does, a changed document is offered to be saved first
					DialogResult answer = document.Saved ? DialogResult.No
						: MessageBox.Show(this, "Save changes to " + document.Name + "?", "Visio", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
					if (answer == DialogResult.No || (answer == DialogResult.Yes && Save(document, false)))
						document.Close();
					break;
				case FileExit:
					Close();
					break;
			}
		}

		/// <summary>
		/// Saves the active document with Visio's Save or Save As command (Save As, or a document not
		/// saved before, asks for the file first); true when it is saved.
		/// </summary>
		private bool Save(Visio.Document document, bool saveAs)
		{
			application.DoCmd((short)(saveAs ? Visio.VisUICmds.visCmdFileSaveAs : Visio.VisUICmds.visCmdFileSave));
			return document.Saved;
		}

		// ------------------------------------------------------------------ stencil and page

		private void ListMasters()
		{
			object selected = masters.SelectedItem;
			masters.Items.Clear();
			foreach (Visio.Document document in application.Documents)
				if (document.Type == (short)Visio.VisDocumentTypes.visTypeStencil)
					foreach (Visio.Master master in document.Masters)
						// as Visio's stencil window: the hidden masters are not listed
						if (master.Hidden == 0)
							masters.Items.Add(master);
			if (selected != null && masters.Items.Contains(selected))
				masters.SelectedItem = selected;
		}

		private void MastersDoubleClick(object sender, EventArgs e)
		{
			Visio.Master master = masters.SelectedItem as Visio.Master;
			Visio.Page page = application.ActivePage;
			if (master == null || page == null)
				return;
			// dropped at the middle of the page, shifted for each shape already there
			double width = page.PageSheet.get_Cells("PageWidth").ResultIU;
			double height = page.PageSheet.get_Cells("PageHeight").ResultIU;
			double offset = 0.4 * (page.Shapes.Count % 8);
			page.Drop(master, width / 4 + offset, height / 2 - offset);
			RefreshLater();
		}

		private void ListShapes()
		{
			shapes.Items.Clear();
			Visio.Page page = application.ActivePage;
			if (page == null)
				return;
			foreach (Visio.Shape shape in page.Shapes)
			{
				ListViewItem item = new ListViewItem(new[] { shape.Name, shape.Master == null ? "" : shape.Master.Name, shape.Text });
				item.Tag = shape;
				shapes.Items.Add(item);
			}
		}

		private void ShapesSelectionChanged(object sender, EventArgs e)
		{
			Visio.Window window = application.ActiveWindow;
			if (window == null)
				return;
			window.DeselectAll();
			foreach (ListViewItem item in shapes.SelectedItems)
				window.Select((Visio.Shape)item.Tag, (short)Visio.VisSelectArgs.visSelect);
		}

		/// <summary>
		/// A right-click on a shape is told to the add-ins (Visio's MouseUp event, at the shape's pin);
		/// unless one of them cancelled it, Visio's shortcut menu of a selected drawing object opens.
		/// </summary>
		private void ShapesMouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right)
				return;
			ListViewItem item = shapes.GetItemAt(e.X, e.Y);
			if (item == null)
				return;
			if (!item.Selected)
			{
				shapes.SelectedItems.Clear();
				item.Selected = true;
			}
			Visio.Shape shape = (Visio.Shape)item.Tag;
			if (application.OnMouseUp((int)Visio.VisKeyButtonFlags.visMouseRight, 0, shape.get_Cells("PinX").ResultIU, shape.get_Cells("PinY").ResultIU))
				return;
			foreach (CommandBar bar in application.CommandBars)
			{
				if (bar.Position == MsoBarPosition.msoBarPopup && bar.Context.StartsWith("9"))
				{
					Point screen = shapes.PointToScreen(e.Location);
					bar.ShowPopup(screen.X, screen.Y);
					return;
				}
			}
		}

		private void DrawPage()
		{
			Visio.Page page = application.ActivePage;
			Image old = picture.Image;
			picture.Image = null;
			if (old != null)
				old.Dispose();
			if (page == null)
				return;
			string file = Path.Combine(Path.GetTempPath(), "visiohost-page-" + System.Diagnostics.Process.GetCurrentProcess().Id + ".png");
			try
			{
				page.Export(file);
				using (FileStream stream = File.OpenRead(file))
					picture.Image = Image.FromStream(stream);
			}
			catch (Exception)
			{
				// a page that cannot be drawn is left blank
			}
		}
	}

	/// <summary>The X11 calls with which the host gives its window a window class.</summary>
	internal static class X11
	{
		[StructLayout(LayoutKind.Sequential)]
		private struct XClassHint
		{
			public IntPtr Name;
			public IntPtr Class;
		}

		[DllImport("libX11")]
		private static extern IntPtr XOpenDisplay(IntPtr name);

		[DllImport("libX11")]
		private static extern int XCloseDisplay(IntPtr display);

		[DllImport("libX11")]
		private static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);

		[DllImport("libX11")]
		private static extern int XFree(IntPtr data);

		[DllImport("libX11")]
		private static extern int XSetClassHint(IntPtr display, IntPtr window, ref XClassHint hint);

		/// <summary>The class of the top-level window that holds the form's window.</summary>
		internal static void SetClass(IntPtr handle, string name, string className)
		{
			IntPtr display = XOpenDisplay(IntPtr.Zero);
			if (display == IntPtr.Zero)
				return;
			IntPtr root, parent, children;
			int count;
			if (XQueryTree(display, handle, out root, out parent, out children, out count) != 0)
			{
				if (children != IntPtr.Zero)
					XFree(children);
				XClassHint hint = new XClassHint { Name = Marshal.StringToHGlobalAnsi(name), Class = Marshal.StringToHGlobalAnsi(className) };
				XSetClassHint(display, parent != root ? parent : handle, ref hint);
				Marshal.FreeHGlobal(hint.Name);
				Marshal.FreeHGlobal(hint.Class);
			}
			XCloseDisplay(display);
		}
	}
}
