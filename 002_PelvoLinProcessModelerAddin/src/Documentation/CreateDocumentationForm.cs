/*
 * Lets the user pick a Word template or document from the application's process documentation
 * template folders, or a base document from disk or the repository, together with a .pdx process
 * documentation file. Each template folder that holds .dot or .doc files becomes a tab with a
 * ListView, and each item's second subitem holds the full file path. Selecting an item sets
 * currentFilePath, which drives the preview, the file info control and the .pdx combo box.
 * UpdateComboBox rebuilds the .pdx choices for the current base file, and selectedPdx remembers
 * the choice made for each base file. The results are exposed as DocumentBase, ProcessDocFile,
 * SaveDocument and FolderDocumentData.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer;
using PelvoLin.ProcessModeler.Addin.DocumentationWizard;
using PelvoLin.ProcessModeler.Addin.Preference;
using Preferences = PelvoLin.ProcessModeler.Addin.Preference.Preferences;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Addin.Repository.Filehandling;
using PelvoLin.ProcessModeler.Addin.Util;
using SysImageList = PelvoLin.ProcessModeler.Database.Util.SysImageList;
using SysImageListSize = PelvoLin.ProcessModeler.Database.Util.SysImageListSize;

namespace PelvoLin.ProcessModeler.Addin.Documentation
{
	/// <summary>
	/// Dialog to select the Word template and the process documentation file
	/// used to create a process documentation.
	/// </summary>
	public class CreateDocumentationForm : Form, ILocalizableForm
	{
		/// <summary>
		/// File search masks for templates, documents and process documentation files. With
		/// Directory.GetFiles, a three-letter extension pattern also matches longer extensions that
		/// start with it, such as .dotx.
		/// </summary>
		private const string SEARCH_MASK_DOT = "*.dot";
		private const string SEARCH_MASK_DOC = "*.doc";
		private const string SEARCH_MASK_PDX = "*.pdx";
		/// <summary>
		/// Resource keys looked up through formResourceManager: the file dialog filter label and
		/// the message shown when the chosen .pdx file is missing.
		/// </summary>
		private const string PROCESS_DOC_FILE = "processdoc.text";
		private const string PROCESS_DOC_MISSING = "processfilemissing.text";

		private ImageList elementImages;
		private GroupBox groupBoxGenerate;
		private Panel panelButtons;
		private Button buttonHelp;
		private Button buttonCancel;
		private Button buttonOk;
		private TextBox textBoxBase;
		private Button buttonBrowse;
		private RadioButton radioButtonDefault;
		private RadioButton radioButtonBasedOn;
		private System.ComponentModel.IContainer components;
		private CheckBox checkBoxOpenWord;
		private ToolTip toolTip;
		private Button buttonRepository;
		private DocumentationHelper.CreateLevel createLevel;
		private ImageList iconsList;
		private TabControl tabControlTemplates;
		private FolderDocumentData folderDocumentData;
		private ImageList imageList1;
		private GroupBox groupBoxPreview;
		private PictureBox pictureBoxPreview;
		private Label labelNoPreview;
		/// <summary>
		/// Index of the last selected item in the current tab's ListView. The timer,
		/// CheckedChanged, RefreshListView and listView_MouseUp use it to restore the selection.
		/// </summary>
		private int lastSelectedIndex;
		private DsoFileInfoControl dsoFileInfoControl;
		private Button buttonReload;
		private System.Windows.Forms.Timer timer;
		private Button buttonSelectPdx;
		public ComboBox comboBoxPdx;
		private OpenFileDialog openFileDialog1;
		private Label label1;
		private FormResourceManager formResourceManager;
		private Button buttonWizard;

		/// <summary>
		/// Path of the base document in "based on" mode. For a repository document this is the
		/// temporary copy, not the name shown in textBoxBase. buttonOk_Click overwrites it with the
		/// template path in default mode.
		/// </summary>
		private string documentBase = "";
		/// <summary>
		/// Full path of the selected template. AddTab and RefreshListView also overwrite it while
		/// they list files, so it can briefly hold a listed file rather than the selection.
		/// </summary>
		private string currentFilePath = string.Empty;
		/// <summary>
		/// Maps each TabPage to the ListView it contains.
		/// </summary>
		private Hashtable tabs = new Hashtable();
		/// <summary>
		/// .pdx items the user added through the file dialog. They are kept across base-file
		/// changes and appended after the folder-derived items.
		/// </summary>
		private ArrayList userBuffer = new ArrayList();
		/// <summary>
		/// .pdx items found next to the current base file, plus the preference default item. It is
		/// rebuilt on each UpdateComboBox call.
		/// </summary>
		private ArrayList comboBoxList = new ArrayList();
		/// <summary>
		/// Maps a base file path to the full path of the .pdx file chosen for it. A null value
		/// means the base file is known but no choice has been remembered.
		/// </summary>
		private Hashtable selectedPdx = new Hashtable();

		/// <summary>
		/// The order of steps matters. CheckedChanged runs while tabs is still empty, so it skips
		/// reselection. The tab selection handler is attached only after DoList, so the repeated
		/// SelectedTab changes in AddTab do not trigger refreshes. The wizard button stays disabled
		/// until the background Word check enables it.
		/// </summary>
		public CreateDocumentationForm()
		{
			InitializeComponent();

			buttonWizard.Enabled = false;
			IconHelper.Instance.HandleEditionSensitivity(this);
			formResourceManager = FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());

			CheckedChanged();
			DoList();
			tabControlTemplates.SelectedIndexChanged += new EventHandler(tabControlTemplates_SelectedIndexChanged_1);
			UpdateState(true);
		}

		/// <summary>
		/// Runs on the thread started in CreateDocumentationForm_Load and marshals the result to
		/// the UI thread with BeginInvoke. BeginInvoke throws InvalidOperationException when the
		/// form has no window handle, for example after it is closed, and that case is ignored.
		/// </summary>
		private void CheckWordInstallation()
		{
			bool installed = OfficeHelper.IsWordInstalled();
			try
			{
				BeginInvoke(new MethodInvoker(delegate { buttonWizard.Enabled = installed; }));
			}
			catch (InvalidOperationException)
			{
			}
		}

		/// <summary>
		/// Fires once, 500 ms after the form becomes visible, and reselects the item at
		/// lastSelectedIndex in the current tab. If there is no tab or the index is out of range,
		/// the catch clears the selection state and disables OK. The finally block always rebuilds
		/// the .pdx combo box.
		/// </summary>
		private void timer_Tick(object o, EventArgs e)
		{
			try
			{
				try
				{
					timer.Stop();
					((ListView)tabs[tabControlTemplates.SelectedTab]).Focus();
					((ListView)tabs[tabControlTemplates.SelectedTab]).Items[lastSelectedIndex].Selected = true;
					((ListView)tabs[tabControlTemplates.SelectedTab]).Items[lastSelectedIndex].Focused = true;
					buttonOk.Enabled = true;
					RefreshListView();
				}
				catch
				{
					currentFilePath = string.Empty;
					UpdatePreview();
					buttonOk.Enabled = false;
				}
			}
			finally
			{
				UpdateState(false);
				timer.Stop();
			}
		}

		/// <summary>
		/// Runs only when the ITIL feature is licensed. It switches to the tab titled "ITIL" and
		/// selects each item whose file name matches the default ITIL process documentation file.
		/// Only file names are compared, so a file with that name in another folder also matches.
		/// </summary>
		private void UpdateVersions()
		{
			if (PelvoLin.ProcessModeler.Core.License.LicenseManager.GetInstance().IsExecutable(Feature.ITIL))
			{
				foreach (TabPage tabPage in tabs.Keys)
				{
					if (tabPage.Text == "ITIL")
					{
						tabControlTemplates.SelectedTab = tabPage;
						ListView listView = (ListView)tabs[tabPage];
						string itilDocFile = Preferences.Instance.GetDefaultITILProcessDocFile();
						foreach (ListViewItem item in listView.Items)
						{
							if (Path.GetFileName(item.SubItems[1].Text) == Path.GetFileName(itilDocFile))
							{
								item.Selected = true;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds all tabs. The root template folder gets a localized tab name, and every
		/// subfolder at any depth becomes its own tab named after the folder, so nesting is
		/// flattened.
		/// </summary>
		private void DoList()
		{
			string templatePath = VisioDocumentHelper.GetApplicationDataPath() + "\\Templates\\Process Documentation";
			DirectoryInfo templateDirectory = new DirectoryInfo(templatePath);

			tabControlTemplates.TabPages.Clear();
			tabs.Clear();

			AddTab(templateDirectory, CoreResourceHelper.Instance.GetStringValue("pm.feature.processdoc"));
			LoopDirectories(templateDirectory);

			// AddTab leaves the last added tab selected, so the first tab is selected again here.
			tabControlTemplates.SelectedIndex = 0;
		}

		/// <summary>
		/// Recurses depth first. AddTab creates a tab only if the folder holds template or document
		/// files, but subfolders are still searched when their parent has none.
		/// </summary>
		private void LoopDirectories(DirectoryInfo info)
		{
			DirectoryInfo[] directories = info.GetDirectories();
			foreach (DirectoryInfo directory in directories)
			{
				AddTab(directory, directory.Name);
				if (directory.GetDirectories().Length > 0)
				{
					LoopDirectories(directory);
				}
			}
		}

		/// <summary>
		/// Adds a tab only when the folder has .dot or .doc files. Each item's text is the file's
		/// Title summary property, its image is 0 for templates and 1 for documents, and
		/// SubItems[1] holds the full path, which the rest of the form reads.
		/// </summary>
		private void AddTab(DirectoryInfo info, string name)
		{
			int fileCount = info.GetFiles(SEARCH_MASK_DOT).Length + info.GetFiles(SEARCH_MASK_DOC).Length;
			if (fileCount > 0)
			{
				TabPage tabPage = new TabPage(name);
				ListView listView = new ListView();
				listView.LargeImageList = imageList1;
				listView.Dock = DockStyle.Fill;
				listView.MouseUp += new MouseEventHandler(listView_MouseUp);
				listView.SelectedIndexChanged += new EventHandler(listViewItems_SelectedIndexChanged);
				listView.KeyUp += new KeyEventHandler(CreateDocumentationForm_KeyUp);
				listView.DoubleClick += new EventHandler(listView_DoubleClick);
				listView.MultiSelect = false;
				listView.HideSelection = false;

				tabControlTemplates.TabPages.Add(tabPage);
				tabControlTemplates.SelectedTab = tabPage;
				tabPage.Controls.Add(listView);
				tabs.Add(tabPage, listView);

				foreach (FileInfo templateFile in info.GetFiles(SEARCH_MASK_DOT))
				{
					// Names containing "~$" are skipped; Word uses that prefix for its temporary
					// owner files.
					if (templateFile.Name.IndexOf("~$") < 0)
					{
						ListView currentListView = (ListView)tabs[tabControlTemplates.SelectedTab];
						currentFilePath = templateFile.FullName;
						currentListView.Items.Add(dsoFileInfoControl.GetSummary(DsoFileInfoControl.SummaryName.Title, currentFilePath), 0);
						currentListView.Items[currentListView.Items.Count - 1].SubItems.Add(templateFile.FullName);
					}
				}

				foreach (FileInfo documentFile in info.GetFiles(SEARCH_MASK_DOC))
				{
					if (documentFile.Name.IndexOf("~$") < 0)
					{
						ListView currentListView = (ListView)tabs[tabControlTemplates.SelectedTab];
						currentFilePath = documentFile.FullName;
						currentListView.Items.Add(dsoFileInfoControl.GetSummary(DsoFileInfoControl.SummaryName.Title, currentFilePath), 1);
						currentListView.Items[currentListView.Items.Count - 1].SubItems.Add(documentFile.FullName);
					}
				}
			}
		}

		/// <summary>
		/// Matches by exact, case-sensitive string equality of the full .pdx path.
		/// </summary>
		private bool ContainsPdxInfo(string fullPath, ArrayList list)
		{
			foreach (ComboBoxItem item in list)
			{
				if (item.PdxFullPath.Equals(fullPath))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Drops user-added .pdx entries whose files no longer exist. Missing items are collected
		/// first because removing from an ArrayList during foreach throws.
		/// </summary>
		private void ValidateBuffer()
		{
			ArrayList missingItems = new ArrayList();
			foreach (ComboBoxItem item in userBuffer)
			{
				if (!File.Exists(item.PdxFullPath))
				{
					missingItems.Add(item);
				}
			}
			foreach (object missingItem in missingItems)
			{
				selectedPdx.Remove(missingItem);
				userBuffer.Remove(missingItem);
			}
		}

		/// <summary>
		/// Rebuilds the .pdx choices for the base file: the selected template in default mode,
		/// otherwise documentBase. When that path is empty, the combo box keeps its items. Example:
		/// base C:\T\Report.dot with Other.pdx and Report.pdx in C:\T gives Report.pdx first, then
		/// Other.pdx, then the preference default, then user-added files.
		/// </summary>
		private void UpdateComboBox()
		{
			ValidateBuffer();
			comboBoxList.Clear();

			string basePath = radioButtonDefault.Checked ? currentFilePath : documentBase;
			if (basePath != string.Empty)
			{
				comboBoxPdx.Items.Clear();
				DirectoryInfo baseDirectory = new DirectoryInfo(Path.GetDirectoryName(basePath));
				int selectedIndex = 0;
				foreach (FileInfo pdxFile in baseDirectory.GetFiles(SEARCH_MASK_PDX))
				{
					if (!ContainsPdxInfo(pdxFile.FullName, comboBoxList))
					{
						// A .pdx file named like the base file is moved to the front, so index 0
						// is selected by default.
						if (Path.GetFileNameWithoutExtension(pdxFile.Name) == Path.GetFileNameWithoutExtension(basePath))
						{
							comboBoxList.Insert(0, new ComboBoxItem(pdxFile.Name, pdxFile.FullName));
							selectedIndex = 0;
						}
						else
						{
							comboBoxList.Add(new ComboBoxItem(pdxFile.Name, pdxFile.FullName));
						}
					}
				}

				string processDocFile = Preferences.Instance.GetProcessDocFile();
				ComboBoxItem defaultItem = new ComboBoxItem(Path.GetFileName(processDocFile), processDocFile);
				processDocFile = null;
				// The preference default .pdx is appended unless the list already holds an equal
				// item.
				if (!comboBoxList.Contains(defaultItem))
				{
					comboBoxList.Add(defaultItem);
				}

				foreach (ComboBoxItem item in comboBoxList)
				{
					comboBoxPdx.Items.Add(item);
				}
				foreach (ComboBoxItem item in userBuffer)
				{
					if (!comboBoxList.Contains(item))
					{
						comboBoxPdx.Items.Add(item);
					}
				}

				if (comboBoxPdx.Items.Count > 0)
				{
					comboBoxPdx.SelectedIndex = selectedIndex;
				}

				// A choice remembered in selectedPdx for this base file overrides the default
				// index-0 selection.
				if (selectedPdx[basePath] != null)
				{
					foreach (ComboBoxItem item in comboBoxPdx.Items)
					{
						if (item.PdxFullPath == Convert.ToString(selectedPdx[basePath]))
						{
							comboBoxPdx.SelectedItem = item;
						}
					}
				}

				buttonOk.Enabled = comboBoxPdx.Items.Count > 0;
			}
		}

		/// <summary>
		/// Casts SelectedItem directly, so an item must be selected before this is read.
		/// </summary>
		public string ProcessDocFile
		{
			get { return ((ComboBoxItem)comboBoxPdx.SelectedItem).PdxFullPath; }
		}

		private void listView_DoubleClick(object sender, EventArgs e)
		{
			EditWordTemplate();
		}

		/// <summary>
		/// Resets the index so RefreshListView selects the first item of the newly chosen tab.
		/// </summary>
		private void tabControlTemplates_SelectedIndexChanged_1(object sender, EventArgs e)
		{
			lastSelectedIndex = 0;
			RefreshListView();
			UpdateState(false);
		}

		/// <summary>
		/// Finds the focused item's position by a linear scan and takes its path from SubItems[1].
		/// It then updates the info control, registers the path in selectedPdx, refreshes the
		/// preview and rebuilds the .pdx list. When nothing is focused, only the info control is
		/// cleared.
		/// </summary>
		private void listViewItems_SelectedIndexChanged(object sender, EventArgs e)
		{
			int index = 0;
			ListView listView = (ListView)sender;
			if (listView.FocusedItem != null)
			{
				foreach (ListViewItem item in listView.Items)
				{
					if (item == listView.FocusedItem)
					{
						lastSelectedIndex = index;
					}
					index++;
				}
				currentFilePath = listView.FocusedItem.SubItems[1].Text;
				dsoFileInfoControl.Init(currentFilePath);
				UpdatePdxIndex();
				UpdatePreview();
				UpdateState(false);
				buttonOk.Enabled = true;
				return;
			}
			dsoFileInfoControl.Clear();
		}

		/// <summary>
		/// Registers the current template in selectedPdx with no choice yet. The Contains check is
		/// needed because Hashtable.Add throws on a duplicate key.
		/// </summary>
		private void UpdatePdxIndex()
		{
			if (selectedPdx.Contains(currentFilePath))
			{
				return;
			}
			selectedPdx.Add(currentFilePath, null);
		}

		/// <summary>
		/// Builds a thumbnail no larger than 200 by 200 pixels. If that fails, it falls back to the
		/// file's extra-large shell icon. The bitmap is saved to a temporary file that is
		/// registered for removal and loaded with Image.FromFile, which keeps that file locked
		/// while the image is in use. Any failure, or a missing file, shows the "no preview" label
		/// instead.
		/// </summary>
		private void UpdatePreview()
		{
			if (File.Exists(currentFilePath))
			{
				try
				{
					ThumbnailCreator thumbnailCreator = new ThumbnailCreator();
					int width = Math.Min(pictureBoxPreview.Width, 200);
					int height = Math.Min(pictureBoxPreview.Height, 200);
					thumbnailCreator.DesiredSize = new Size(width, height);

					Bitmap preview = null;
					try
					{
						preview = thumbnailCreator.GetThumbNail(currentFilePath);
					}
					catch
					{
						SysImageList imageList = new SysImageList(SysImageListSize.extraLargeIcons);
						Icon icon = imageList.Icon(imageList.IconIndex(currentFilePath));
						preview = icon.ToBitmap();
						icon.Dispose();
						imageList.Dispose();
					}

					string tempFile = Path.GetTempFileName();
					FileManagement.AddFileToRemove(tempFile);
					preview.Save(tempFile);
					preview.Dispose();
					thumbnailCreator.Dispose();

					pictureBoxPreview.Image = Image.FromFile(tempFile);
					pictureBoxPreview.Visible = true;
					labelNoPreview.Visible = false;
				}
				catch (Exception ex)
				{
					PMLogger.Instance.Log(ex);
					pictureBoxPreview.Visible = false;
					labelNoPreview.Visible = true;
				}
			}
			else
			{
				pictureBoxPreview.Visible = false;
				labelNoPreview.Visible = true;
			}
		}

		public string ResourceManagerBaseName
		{
			get { return "PelvoLin.ProcessModeler.Addin.Documentation.Resources.CreateDocumentationForm"; }
		}

		public System.ComponentModel.IContainer Components
		{
			get { return components; }
		}

		/// <summary>
		/// Returns an empty string when no resource manager exists. Otherwise it returns the
		/// manager's value, which may be null for an unknown key.
		/// </summary>
		public string GetFormResourceString(string key)
		{
			if (formResourceManager != null)
			{
				return formResourceManager.GetStringValueOrNull(key);
			}
			return "";
		}

		public FolderDocumentData FolderDocumentData
		{
			get { return folderDocumentData; }
		}

		/// <summary>
		/// Sets the window title for the Diagram, ProcessLevel and Selection levels; any other
		/// value leaves the title unchanged.
		/// </summary>
		public DocumentationHelper.CreateLevel CreateLevel
		{
			set
			{
				createLevel = value;
				if (createLevel == DocumentationHelper.CreateLevel.Diagram)
				{
					this.Text = CoreResourceHelper.Instance.GetStringValue("pm.processdoc.create.diagram");
					return;
				}
				if (createLevel == DocumentationHelper.CreateLevel.ProcessLevel)
				{
					this.Text = CoreResourceHelper.Instance.GetStringValue("pm.processdoc.create.processlevel");
					return;
				}
				if (createLevel == DocumentationHelper.CreateLevel.Selection)
				{
					this.Text = CoreResourceHelper.Instance.GetStringValue("pm.processdoc.create.selection");
				}
			}
		}

		public string DocumentBase
		{
			get { return documentBase; }
		}

		/// <summary>
		/// True when "open in Word" is unchecked.
		/// </summary>
		public bool SaveDocument
		{
			get { return !checkBoxOpenWord.Checked; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Designer layout. The timer's 500 ms interval is the delay before timer_Tick restores the
		/// list selection after the form is shown.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateDocumentationForm));
			this.elementImages = new System.Windows.Forms.ImageList(this.components);
			this.groupBoxGenerate = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonSelectPdx = new System.Windows.Forms.Button();
			this.comboBoxPdx = new System.Windows.Forms.ComboBox();
			this.dsoFileInfoControl = new PelvoLin.ProcessModeler.Addin.Util.DsoFileInfoControl();
			this.groupBoxPreview = new System.Windows.Forms.GroupBox();
			this.labelNoPreview = new System.Windows.Forms.Label();
			this.pictureBoxPreview = new System.Windows.Forms.PictureBox();
			this.tabControlTemplates = new System.Windows.Forms.TabControl();
			this.buttonRepository = new System.Windows.Forms.Button();
			this.checkBoxOpenWord = new System.Windows.Forms.CheckBox();
			this.radioButtonBasedOn = new System.Windows.Forms.RadioButton();
			this.radioButtonDefault = new System.Windows.Forms.RadioButton();
			this.buttonBrowse = new System.Windows.Forms.Button();
			this.textBoxBase = new System.Windows.Forms.TextBox();
			this.panelButtons = new System.Windows.Forms.Panel();
			this.buttonWizard = new System.Windows.Forms.Button();
			this.buttonReload = new System.Windows.Forms.Button();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOk = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.iconsList = new System.Windows.Forms.ImageList(this.components);
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.groupBoxGenerate.SuspendLayout();
			this.groupBoxPreview.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxPreview)).BeginInit();
			this.panelButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// elementImages
			// 
			this.elementImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("elementImages.ImageStream")));
			this.elementImages.TransparentColor = System.Drawing.Color.Transparent;
			this.elementImages.Images.SetKeyName(0, "");
			this.elementImages.Images.SetKeyName(1, "");
			this.elementImages.Images.SetKeyName(2, "");
			this.elementImages.Images.SetKeyName(3, "");
			this.elementImages.Images.SetKeyName(4, "");
			this.elementImages.Images.SetKeyName(5, "");
			this.elementImages.Images.SetKeyName(6, "");
			this.elementImages.Images.SetKeyName(7, "");
			this.elementImages.Images.SetKeyName(8, "");
			this.elementImages.Images.SetKeyName(9, "");
			this.elementImages.Images.SetKeyName(10, "");
			this.elementImages.Images.SetKeyName(11, "");
			this.elementImages.Images.SetKeyName(12, "");
			this.elementImages.Images.SetKeyName(13, "");
			this.elementImages.Images.SetKeyName(14, "");
			this.elementImages.Images.SetKeyName(15, "");
			// 
			// groupBoxGenerate
			// 
			resources.ApplyResources(this.groupBoxGenerate, "groupBoxGenerate");
			this.groupBoxGenerate.Controls.Add(this.label1);
			this.groupBoxGenerate.Controls.Add(this.buttonSelectPdx);
			this.groupBoxGenerate.Controls.Add(this.comboBoxPdx);
			this.groupBoxGenerate.Controls.Add(this.dsoFileInfoControl);
			this.groupBoxGenerate.Controls.Add(this.groupBoxPreview);
			this.groupBoxGenerate.Controls.Add(this.tabControlTemplates);
			this.groupBoxGenerate.Controls.Add(this.buttonRepository);
			this.groupBoxGenerate.Controls.Add(this.checkBoxOpenWord);
			this.groupBoxGenerate.Controls.Add(this.radioButtonBasedOn);
			this.groupBoxGenerate.Controls.Add(this.radioButtonDefault);
			this.groupBoxGenerate.Controls.Add(this.buttonBrowse);
			this.groupBoxGenerate.Controls.Add(this.textBoxBase);
			this.groupBoxGenerate.Name = "groupBoxGenerate";
			this.groupBoxGenerate.TabStop = false;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// buttonSelectPdx
			// 
			resources.ApplyResources(this.buttonSelectPdx, "buttonSelectPdx");
			this.buttonSelectPdx.Name = "buttonSelectPdx";
			this.toolTip.SetToolTip(this.buttonSelectPdx, resources.GetString("buttonSelectPdx.ToolTip"));
			this.buttonSelectPdx.Click += new System.EventHandler(this.buttonSelectPdx_Click);
			// 
			// comboBoxPdx
			// 
			this.comboBoxPdx.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxPdx, "comboBoxPdx");
			this.comboBoxPdx.Name = "comboBoxPdx";
			this.comboBoxPdx.MouseHover += new System.EventHandler(this.ComboBoxPdx_MouseHover);
			this.comboBoxPdx.SelectedIndexChanged += new System.EventHandler(this.comboBoxPdx_SelectedIndexChanged);
			// 
			// dsoFileInfoControl
			// 
			resources.ApplyResources(this.dsoFileInfoControl, "dsoFileInfoControl");
			this.dsoFileInfoControl.Name = "dsoFileInfoControl";
			// 
			// groupBoxPreview
			// 
			this.groupBoxPreview.Controls.Add(this.labelNoPreview);
			this.groupBoxPreview.Controls.Add(this.pictureBoxPreview);
			resources.ApplyResources(this.groupBoxPreview, "groupBoxPreview");
			this.groupBoxPreview.Name = "groupBoxPreview";
			this.groupBoxPreview.TabStop = false;
			// 
			// labelNoPreview
			// 
			resources.ApplyResources(this.labelNoPreview, "labelNoPreview");
			this.labelNoPreview.ForeColor = System.Drawing.SystemColors.AppWorkspace;
			this.labelNoPreview.Name = "labelNoPreview";
			// 
			// pictureBoxPreview
			// 
			resources.ApplyResources(this.pictureBoxPreview, "pictureBoxPreview");
			this.pictureBoxPreview.Name = "pictureBoxPreview";
			this.pictureBoxPreview.TabStop = false;
			// 
			// tabControlTemplates
			// 
			resources.ApplyResources(this.tabControlTemplates, "tabControlTemplates");
			this.tabControlTemplates.Name = "tabControlTemplates";
			this.tabControlTemplates.SelectedIndex = 0;
			// 
			// buttonRepository
			// 
			resources.ApplyResources(this.buttonRepository, "buttonRepository");
			this.buttonRepository.Name = "buttonRepository";
			this.toolTip.SetToolTip(this.buttonRepository, resources.GetString("buttonRepository.ToolTip"));
			this.buttonRepository.Click += new System.EventHandler(this.buttonRepository_Click);
			// 
			// checkBoxOpenWord
			// 
			this.checkBoxOpenWord.Checked = true;
			this.checkBoxOpenWord.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxOpenWord, "checkBoxOpenWord");
			this.checkBoxOpenWord.Name = "checkBoxOpenWord";
			this.toolTip.SetToolTip(this.checkBoxOpenWord, resources.GetString("checkBoxOpenWord.ToolTip"));
			// 
			// radioButtonBasedOn
			// 
			resources.ApplyResources(this.radioButtonBasedOn, "radioButtonBasedOn");
			this.radioButtonBasedOn.Name = "radioButtonBasedOn";
			this.toolTip.SetToolTip(this.radioButtonBasedOn, resources.GetString("radioButtonBasedOn.ToolTip"));
			this.radioButtonBasedOn.CheckedChanged += new System.EventHandler(this.radioButtonBasedOn_CheckedChanged);
			// 
			// radioButtonDefault
			// 
			this.radioButtonDefault.Checked = true;
			resources.ApplyResources(this.radioButtonDefault, "radioButtonDefault");
			this.radioButtonDefault.Name = "radioButtonDefault";
			this.radioButtonDefault.TabStop = true;
			this.toolTip.SetToolTip(this.radioButtonDefault, resources.GetString("radioButtonDefault.ToolTip"));
			this.radioButtonDefault.CheckedChanged += new System.EventHandler(this.radioButtonDefault_CheckedChanged);
			// 
			// buttonBrowse
			// 
			resources.ApplyResources(this.buttonBrowse, "buttonBrowse");
			this.buttonBrowse.Name = "buttonBrowse";
			this.toolTip.SetToolTip(this.buttonBrowse, resources.GetString("buttonBrowse.ToolTip"));
			this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
			// 
			// textBoxBase
			// 
			this.textBoxBase.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.textBoxBase, "textBoxBase");
			this.textBoxBase.Name = "textBoxBase";
			this.textBoxBase.ReadOnly = true;
			this.textBoxBase.TextChanged += new System.EventHandler(this.textBoxBase_TextChanged);
			// 
			// panelButtons
			// 
			this.panelButtons.Controls.Add(this.buttonWizard);
			this.panelButtons.Controls.Add(this.buttonReload);
			this.panelButtons.Controls.Add(this.buttonHelp);
			this.panelButtons.Controls.Add(this.buttonCancel);
			this.panelButtons.Controls.Add(this.buttonOk);
			resources.ApplyResources(this.panelButtons, "panelButtons");
			this.panelButtons.Name = "panelButtons";
			// 
			// buttonWizard
			// 
			resources.ApplyResources(this.buttonWizard, "buttonWizard");
			this.buttonWizard.Name = "buttonWizard";
			this.toolTip.SetToolTip(this.buttonWizard, resources.GetString("buttonWizard.ToolTip"));
			this.buttonWizard.Click += new System.EventHandler(this.buttonWizard_Click);
			// 
			// buttonReload
			// 
			resources.ApplyResources(this.buttonReload, "buttonReload");
			this.buttonReload.Name = "buttonReload";
			this.toolTip.SetToolTip(this.buttonReload, resources.GetString("buttonReload.ToolTip"));
			this.buttonReload.Click += new System.EventHandler(this.buttonReload_Click);
			// 
			// buttonHelp
			// 
			resources.ApplyResources(this.buttonHelp, "buttonHelp");
			this.buttonHelp.Name = "buttonHelp";
			this.toolTip.SetToolTip(this.buttonHelp, resources.GetString("buttonHelp.ToolTip"));
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.toolTip.SetToolTip(this.buttonCancel, resources.GetString("buttonCancel.ToolTip"));
			// 
			// buttonOk
			// 
			resources.ApplyResources(this.buttonOk, "buttonOk");
			this.buttonOk.Name = "buttonOk";
			this.toolTip.SetToolTip(this.buttonOk, resources.GetString("buttonOk.ToolTip"));
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// iconsList
			// 
			this.iconsList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("iconsList.ImageStream")));
			this.iconsList.TransparentColor = System.Drawing.Color.Transparent;
			this.iconsList.Images.SetKeyName(0, "");
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "");
			this.imageList1.Images.SetKeyName(1, "");
			// 
			// timer
			// 
			this.timer.Interval = 500;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// CreateDocumentationForm
			// 
			this.AcceptButton = this.buttonOk;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.panelButtons);
			this.Controls.Add(this.groupBoxGenerate);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CreateDocumentationForm";
			this.Activated += new System.EventHandler(this.CreateDocumentationForm_Activated);
			this.VisibleChanged += new System.EventHandler(this.CreateDocumentationForm_VisibleChanged);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.CreateDocumentationForm_KeyUp);
			this.Load += new System.EventHandler(this.CreateDocumentationForm_Load);
			this.groupBoxGenerate.ResumeLayout(false);
			this.groupBoxGenerate.PerformLayout();
			this.groupBoxPreview.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxPreview)).EndInit();
			this.panelButtons.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Accepts .dot/.dotx templates or .doc/.docx documents and starts at the current base file
		/// if it still exists. On OK, the file becomes documentBase, any repository document is
		/// forgotten, and the path is registered in selectedPdx. CheckedChanged runs even on cancel
		/// to refresh the enabled state.
		/// </summary>
		private void buttonBrowse_Click(object sender, EventArgs e)
		{
			OpenFileDialog fileDialog = new OpenFileDialog();
			fileDialog.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.dot.dotx") + "|*.dot;*.dotx|" + CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.doc.docx") + "|*.doc;*.docx";
			fileDialog.Multiselect = false;
			if (!textBoxBase.Text.Equals(string.Empty) && File.Exists(textBoxBase.Text))
			{
				fileDialog.FileName = textBoxBase.Text;
			}

			DialogResult result = fileDialog.ShowDialog();
			if (result == DialogResult.OK)
			{
				textBoxBase.Text = fileDialog.FileName;
				documentBase = textBoxBase.Text;
				folderDocumentData = null;
				if (!selectedPdx.Contains(documentBase))
				{
					selectedPdx.Add(documentBase, null);
				}
			}
			CheckedChanged();
		}

		/// <summary>
		/// In default mode, the selected template becomes the document base. The dialog closes with
		/// OK only if the chosen .pdx exists. Otherwise a message is shown, every remembered choice
		/// pointing to that .pdx is reset to null (keys are collected first because changing a
		/// Hashtable while enumerating it throws), and the combo box is rebuilt.
		/// </summary>
		private void buttonOk_Click(object sender, EventArgs e)
		{
			if (radioButtonDefault.Checked)
			{
				documentBase = currentFilePath;
			}

			if (File.Exists(ProcessDocFile))
			{
				DialogResult = DialogResult.OK;
				return;
			}

			ArrayList keysToReset = new ArrayList();
			MessageBox.Show(formResourceManager.GetStringValueOrEmpty(PROCESS_DOC_MISSING));

			foreach (string key in selectedPdx.Keys)
			{
				if (Convert.ToString(selectedPdx[key]).Equals(ProcessDocFile))
				{
					keysToReset.Add(key);
				}
			}
			foreach (object key in keysToReset)
			{
				selectedPdx[key] = null;
			}
			UpdateState(false);
		}

		private void textBoxBase_TextChanged(object sender, EventArgs e)
		{
			CheckedChanged();
		}

		/// <summary>
		/// Re-enables the form, enables the repository button only when the repository is
		/// configured, and refreshes the preview.
		/// </summary>
		private void CreateDocumentationForm_Activated(object sender, EventArgs e)
		{
			this.Enabled = true;
			buttonRepository.Enabled = PelvoLin.ProcessModeler.Database.Configuration.Configuration.UseRepository;
			UpdatePreview();
		}

		private void radioButtonDefault_CheckedChanged(object sender, EventArgs e)
		{
			CheckedChanged();
		}

		private void radioButtonBasedOn_CheckedChanged(object sender, EventArgs e)
		{
			CheckedChanged();
		}

		/// <summary>
		/// Switches between the template tabs and the base-document controls. In "based on" mode,
		/// OK, the .pdx controls and reload stay disabled until a base file is chosen. In default
		/// mode it reselects lastSelectedIndex; an empty tab or out-of-range index clears the
		/// selection and disables OK.
		/// </summary>
		private void CheckedChanged()
		{
			dsoFileInfoControl.Visible = !radioButtonBasedOn.Checked;
			tabControlTemplates.Visible = !radioButtonBasedOn.Checked;
			groupBoxPreview.Visible = !radioButtonBasedOn.Checked;
			textBoxBase.Visible = radioButtonBasedOn.Checked;
			buttonBrowse.Visible = radioButtonBasedOn.Checked;
			buttonRepository.Visible = radioButtonBasedOn.Checked;
			buttonOk.Enabled = !radioButtonBasedOn.Checked || !textBoxBase.Text.Equals("");
			buttonSelectPdx.Enabled = !radioButtonBasedOn.Checked || !textBoxBase.Text.Equals("");
			comboBoxPdx.Enabled = !radioButtonBasedOn.Checked || !textBoxBase.Text.Equals("");
			buttonReload.Enabled = !radioButtonBasedOn.Checked || !textBoxBase.Text.Equals("");

			if (radioButtonDefault.Checked && tabs.Count > 0)
			{
				try
				{
					((ListView)tabs[tabControlTemplates.SelectedTab]).Focus();
					((ListView)tabs[tabControlTemplates.SelectedTab]).Items[lastSelectedIndex].Selected = true;
					buttonOk.Enabled = true;
				}
				catch
				{
					currentFilePath = string.Empty;
					UpdatePreview();
					buttonOk.Enabled = false;
					dsoFileInfoControl.Clear();
				}
			}
			UpdateState(false);
		}

		private void buttonHelp_Click(object sender, EventArgs e)
		{
			VisioDocumentHelper.ShowHelpTopic(22400);
		}

		/// <summary>
		/// Copies every control's tooltip, recursively, into a new ToolTip owned by components. It
		/// then checks for Word on a separate thread, keeping the check off the UI thread.
		/// </summary>
		private void CreateDocumentationForm_Load(object sender, EventArgs e)
		{
			ToolTip loadedToolTip = new ToolTip(components);
			foreach (Control control in this.Controls)
			{
				GetToolTips(control, loadedToolTip);
			}

			new System.Threading.Thread(new System.Threading.ThreadStart(CheckWordInstallation)).Start();
		}

		/// <summary>
		/// Walks the control tree depth first and copies each control's tooltip text from toolTip
		/// to t.
		/// </summary>
		private void GetToolTips(Control c, ToolTip t)
		{
			string text;
			if ((text = toolTip.GetToolTip(c)) != null)
			{
				t.SetToolTip(c, text);
			}
			foreach (Control child in c.Controls)
			{
				GetToolTips(child, t);
			}
		}

		/// <summary>
		/// Opens the repository browser limited to Word document types, without opening the
		/// document and with update mode disabled. On OK, the document is copied to a temporary
		/// file that becomes documentBase, while the text box shows the repository file name.
		/// Setting the text triggers CheckedChanged.
		/// </summary>
		private void buttonRepository_Click(object sender, EventArgs e)
		{
			if (PelvoLin.ProcessModeler.Database.Configuration.Configuration.UseRepository)
			{
				OpenForm openForm = new OpenForm();
				openForm.OpenSelectedDocumentImmediately = false;
				openForm.DisableBpdOnly = true;
				openForm.DisableOpenForUpdate = true;
				openForm.DocumentTypes = Document.GetWordDocumentTypes();
				if (openForm.ShowDialog() == DialogResult.OK && openForm.FolderDocumentData != null)
				{
					FolderDocumentData selectedDocument = openForm.FolderDocumentData;
					RelatedDocumentDO relatedDocument = new RelatedDocumentDO();
					relatedDocument.GetTemporaryFileFromRepository(selectedDocument.DocumentData);
					documentBase = relatedDocument.TemporaryFilename;
					textBoxBase.Text = relatedDocument.Filename;
					folderDocumentData = openForm.FolderDocumentData;
				}
			}
		}

		/// <summary>
		/// F5 reloads the current tab's list; any exception is shown to the user.
		/// </summary>
		private void CreateDocumentationForm_KeyUp(object sender, KeyEventArgs e)
		{
			try
			{
				if (e.KeyData == Keys.F5)
				{
					RefreshListView();
				}
			}
			catch (Exception ex)
			{
				ExceptionUtil.Instance.ShowException(ex);
			}
		}

		/// <summary>
		/// Re-reads the folder of the currently selected item, not necessarily the tab's root
		/// folder, and rebuilds the list from it. It then restores the selection by matching full
		/// paths and updates lastSelectedIndex. If the tab has no item at lastSelectedIndex, the
		/// catch clears the path, preview and info control and disables OK.
		/// </summary>
		private void RefreshListView()
		{
			try
			{
				((ListView)tabs[tabControlTemplates.SelectedTab]).Focus();
				ListView listView = (ListView)tabs[tabControlTemplates.SelectedTab];
				string selectedPath = ((ListView)tabs[tabControlTemplates.SelectedTab]).Items[lastSelectedIndex].SubItems[1].Text;
				listView.Clear();

				DirectoryInfo directory = new DirectoryInfo(Path.GetDirectoryName(selectedPath));
				foreach (FileInfo templateFile in directory.GetFiles(SEARCH_MASK_DOT))
				{
					if (templateFile.Name.IndexOf("~$") < 0)
					{
						currentFilePath = templateFile.FullName;
						listView.Items.Add(dsoFileInfoControl.GetSummary(DsoFileInfoControl.SummaryName.Title, currentFilePath), 0);
						listView.Items[listView.Items.Count - 1].SubItems.Add(templateFile.FullName);
					}
				}
				foreach (FileInfo documentFile in directory.GetFiles(SEARCH_MASK_DOC))
				{
					if (documentFile.Name.IndexOf("~$") < 0)
					{
						currentFilePath = documentFile.FullName;
						listView.Items.Add(dsoFileInfoControl.GetSummary(DsoFileInfoControl.SummaryName.Title, currentFilePath), 1);
						listView.Items[listView.Items.Count - 1].SubItems.Add(documentFile.FullName);
					}
				}

				// Restores the selected path after the listing loops overwrote currentFilePath.
				currentFilePath = selectedPath;

				int index = 0;
				foreach (ListViewItem item in ((ListView)tabs[tabControlTemplates.SelectedTab]).Items)
				{
					if (item.SubItems[1].Text.Equals(currentFilePath))
					{
						item.Selected = true;
						item.Focused = true;
						lastSelectedIndex = index;
					}
					index++;
				}
				dsoFileInfoControl.Init(currentFilePath);
				UpdatePreview();
				buttonOk.Enabled = true;
			}
			catch
			{
				currentFilePath = string.Empty;
				UpdatePreview();
				buttonOk.Enabled = false;
				dsoFileInfoControl.Clear();
			}
		}

		/// <summary>
		/// Starts the one-shot timer that restores the list selection once the form is visible.
		/// </summary>
		private void CreateDocumentationForm_VisibleChanged(object sender, EventArgs e)
		{
			if (this.Visible)
			{
				this.Focus();
				timer.Start();
			}
		}

		private void menuItem1_Click(object sender, EventArgs e)
		{
			EditWordTemplate();
		}

		/// <summary>
		/// A right-click on an item selects it and shows a context menu with an edit entry. A click
		/// on empty space reselects the item at lastSelectedIndex, so the list always keeps a
		/// selection.
		/// </summary>
		private void listView_MouseUp(object sender, MouseEventArgs e)
		{
			ListViewItem item = ((ListView)tabs[tabControlTemplates.SelectedTab]).GetItemAt(e.X, e.Y);
			if (item != null && e.Button == MouseButtons.Right)
			{
				item.Selected = true;
				currentFilePath = item.SubItems[1].Text;

				ContextMenu contextMenu = new ContextMenu();
				MenuItem[] menuItems = new MenuItem[1];
				menuItems[0] = new MenuItem(GetFormResourceString("menu.edit"));
				contextMenu.MenuItems.AddRange(menuItems);
				contextMenu.MenuItems[0].Click += new EventHandler(menuItem1_Click);
				contextMenu.Show((ListView)tabs[tabControlTemplates.SelectedTab], new Point(e.X, e.Y));
				return;
			}
			if (item == null)
			{
				((ListView)tabs[tabControlTemplates.SelectedTab]).Items[lastSelectedIndex].Selected = true;
			}
		}

		/// <summary>
		/// Starts Word through COM interop; if that fails, it reports that Word is not installed.
		/// Word is made visible before the file at currentFilePath is opened, and errors while
		/// opening are ignored.
		/// </summary>
		private void EditWordTemplate()
		{
			Interop.Word.ApplicationClass wordApplication;
			try
			{
				wordApplication = new Interop.Word.ApplicationClass();
			}
			catch
			{
				MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.wordnotinstalled"));
				return;
			}
			wordApplication.Visible = true;
			try
			{
				OfficeHelper.Instance.OpenWordDocument(currentFilePath, wordApplication);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Always rebuilds the .pdx combo box. The ITIL tab and template selection is applied only
		/// on construction and on reload.
		/// </summary>
		private void UpdateState(bool updateVersion)
		{
			UpdateComboBox();
			if (updateVersion)
			{
				UpdateVersions();
			}
		}

		private void buttonReload_Click(object sender, EventArgs e)
		{
			DoList();
			RefreshListView();
			UpdateState(true);
		}

		/// <summary>
		/// The dialog starts in the folder of the selected template. A .pdx path not already listed
		/// is added to userBuffer; after the rebuild it is the last item, so it is selected and
		/// remembered for the current base file. An already listed path changes nothing.
		/// </summary>
		private void buttonSelectPdx_Click(object sender, EventArgs e)
		{
			openFileDialog1.InitialDirectory = Path.GetDirectoryName(currentFilePath);
			openFileDialog1.Filter = formResourceManager.GetStringValueOrEmpty(PROCESS_DOC_FILE) + "|*.pdx";
			openFileDialog1.Multiselect = false;
			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				string fileName = openFileDialog1.FileName;
				if (!ContainsPdxInfo(fileName, userBuffer) && !ContainsPdxInfo(fileName, comboBoxList))
				{
					userBuffer.Add(new ComboBoxItem(Path.GetFileName(fileName), fileName));
					UpdateComboBox();
					comboBoxPdx.SelectedIndex = comboBoxPdx.Items.Count - 1;
					SetPdxInfo(fileName);
				}
				fileName = null;
			}
		}

		private void ComboBoxPdx_MouseHover(object sender, EventArgs e)
		{
			string tooltipText = ((ComboBoxItem)comboBoxPdx.SelectedItem).Tooltip;
			toolTip.SetToolTip(comboBoxPdx, tooltipText);
		}

		/// <summary>
		/// Only a focused combo box records the choice. This means selections that UpdateComboBox
		/// makes in code do not overwrite remembered choices.
		/// </summary>
		private void comboBoxPdx_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (comboBoxPdx.Focused)
			{
				SetPdxInfo(((ComboBoxItem)comboBoxPdx.SelectedItem).PdxFullPath);
			}
		}

		/// <summary>
		/// Remembers the .pdx file for the selected template in default mode, or for documentBase
		/// otherwise. The indexer adds a new key or replaces the existing value.
		/// </summary>
		private void SetPdxInfo(string pdxFullPath)
		{
			if (radioButtonDefault.Checked)
			{
				selectedPdx[currentFilePath] = pdxFullPath;
				return;
			}
			selectedPdx[documentBase] = pdxFullPath;
		}

		/// <summary>
		/// Shows the wizard modally, then rebuilds the tabs so they reflect the template folders as
		/// they are after the wizard closes.
		/// </summary>
		private void buttonWizard_Click(object sender, EventArgs e)
		{
			DocumentationWizardForm wizardForm = new DocumentationWizardForm();
			wizardForm.ShowDialog();
			wizardForm.Dispose();
			DoList();
		}
	}
}
