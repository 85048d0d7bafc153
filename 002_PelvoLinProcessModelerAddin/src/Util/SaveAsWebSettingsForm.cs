/*
 * A modal Windows Forms dialog that collects settings for exporting the active Visio process
 * diagram as web pages: the page range, publishing option flags, primary and secondary image
 * formats, screen resolution, stylesheet, page title and output folder. The constructor fills the
 * format lists, sets defaults, limits the page range to the active document's page count and
 * builds the stylesheet list. Event handlers keep the integer flags and the page range consistent
 * while the dialog is open, and the caller reads the results through the properties after it
 * closes. The output path and the chosen stylesheet are static, so they carry over to later
 * instances in the same process.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Util;
using Microsoft.Office.Interop.Visio;
using Microsoft.Office.Interop.Visio.SaveAsWeb;

namespace PelvoLin.ProcessModeler.Addin.Util
{
	/// <summary>
	/// Settings form for SaveAsWeb
	/// </summary>
	public class SaveAsWebSettingsForm : Form, ILocalizableForm
	{
		private FolderBrowserDialog folderBrowserDialog;
		private TabControl tabControl1;
		private TabPage tabPage1;
		private TabPage tabPage2;
		private GroupBox groupBox1;
		private RadioButton radioButton1;
		private RadioButton radioButton2;
		private NumericUpDown fromNumber;
		private Label label2;
		private NumericUpDown toNumber;
		private GroupBox groupBox2;
		private CheckedListBox publishingOptions;
		private GroupBox groupBox3;
		private CheckBox newBrowser;
		private CheckBox organiseSupporting;
		private Label label4;
		private Button chooseFolderButton;
		/// <summary>
		/// Mirrors newBrowser as 1 or 0. It starts at 1 because the designer checks the box and
		/// CheckedChanged only fires on a change.
		/// </summary>
		private int openInNewWindow = 1;
		/// <summary>
		/// Mirrors organiseSupporting as 1 or 0. It starts at 1 to match the designer's checked
		/// default.
		/// </summary>
		private int organiseSupportingFiles = 1;
		/// <summary>
		/// Starts true to match radioButton1, which the designer checks. Only
		/// radioButton1_CheckedChanged changes it.
		/// </summary>
		private bool exportAllPages = true;
		private Button cancelButton;
		private Button okButton;
		private ToolTip toolTip;
		private GroupBox groupBox4;
		private ComboBox pluginSelect;
		private ComboBox alternateFormat;
		private GroupBox groupBox5;
		private Label label1;
		private ComboBox resolutionChoice;
		private Label label6;
		private Label label8;
		private ComboBox styleSheetCombo;
		private Button selectStyleSheetButton;
		private TextBox pageTitle;
		private CheckBox provideAlternate;
		private OpenFileDialog openFileDialog;
		private Button helpButton;
		private TextBox textBox1;
		private IContainer components;
		/// <summary>
		/// Maps the names shown in styleSheetCombo to full .css paths. StyleSheet and
		/// styleSheetCombo_SelectedIndexChanged look up the selected item here, and the add paths
		/// check it before adding so a name is listed once.
		/// </summary>
		private Hashtable styleSheetPaths = new Hashtable();
		/// <summary>
		/// Initializes a new instance of the <see cref="SaveAsWebSettingsForm" /> class.
		/// </summary>
		public SaveAsWebSettingsForm()
		{
			// InitializeComponent must run first because every later step touches controls it
			// creates.
			this.InitializeComponent();
			IconHelper.Instance.HandleEditionSensitivity(this);
			FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());

			// outputPath is static, so a folder picked in an earlier dialog in this process
			// prefills the box.
			if (outputPath != null && outputPath != string.Empty)
			{
				this.textBox1.Text = outputPath;
			}

			// The order of these items fixes the indices used below: index 4 is VML in
			// pluginSelect and index 0 is JPG in alternateFormat.
			this.pluginSelect.Items.Add(new FormatItem("SVG", "SVG (Scalable Vector Graphics)"));
			this.pluginSelect.Items.Add(new FormatItem("JPG", "JPG (JPEG File Interchange Format)"));
			this.pluginSelect.Items.Add(new FormatItem("GIF", "GIF (Graphics Interchange Format)"));
			this.pluginSelect.Items.Add(new FormatItem("PNG", "PNG (Portable Vector Graphics)"));
			this.pluginSelect.Items.Add(new FormatItem("VML", "VML (Vector Markup Language)"));

			this.alternateFormat.Items.Add(new FormatItem("JPG", "JPG (JPEG File Interchange Format)"));
			this.alternateFormat.Items.Add(new FormatItem("GIF", "GIF (Graphics Interchange Format)"));
			this.alternateFormat.Items.Add(new FormatItem("PNG", "PNG (Portable Vector Graphics)"));

			// The designer adds four publishing options, and all four start checked.
			this.publishingOptions.SetItemChecked(0, true);
			this.publishingOptions.SetItemChecked(1, true);
			this.publishingOptions.SetItemChecked(2, true);
			this.publishingOptions.SetItemChecked(3, true);

			// Setting pluginSelect first fires pluginSelect_SelectedIndexChanged, which already
			// picks JPG as the alternate. Resolution index 6 is also the fallback in
			// DispScreenRes.
			this.pluginSelect.SelectedIndex = 4;
			this.alternateFormat.SelectedIndex = 0;
			this.resolutionChoice.SelectedIndex = 6;

			// Example: a 5-page drawing gives toNumber 5, caps both pickers at 5 and enables the
			// range option.
			if (VisibleVisioDocument.ActiveDocumentInstance.Diagram.PMDrawing.PMPages.Count > 1)
			{
				this.toNumber.Value = Convert.ToDecimal(VisibleVisioDocument.ActiveDocumentInstance.Diagram.PMDrawing.PMPages.Count);
				this.toNumber.Maximum = this.toNumber.Value;
				this.fromNumber.Maximum = this.toNumber.Value;
				this.radioButton2.Enabled = true;
			}
			else
			{
				// With one page the range is pinned to 1..1 and the range option is disabled, so
				// all pages are exported.
				this.toNumber.Value = 1;
				this.fromNumber.Value = 1;
				this.fromNumber.Enabled = false;
				this.toNumber.Enabled = false;
				this.radioButton2.Enabled = false;
			}

			this.getStyleSheetInfo();
			this.UpdateControls();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SaveAsWebSettingsForm" /> class.
		/// </summary>
		/// <param name="documentName">Name of the document.</param>
		/// <param name="nrOfPages">The nr of pages.</param>
		public SaveAsWebSettingsForm(string documentName, int nrOfPages) : this()
		{
			// Runs after the parameterless constructor, overriding its title and its page bounds
			// taken from the active document with the caller's values.
			this.pageTitle.Text = documentName;
			this.fromNumber.Maximum = nrOfPages;
			this.toNumber.Maximum = nrOfPages;
			this.toNumber.Value = nrOfPages;
		}

		#region Controller

		private void UpdateControls()
		{
			// Reads the static outputPath, which only the folder browser and OK assign. Text typed
			// into textBox1 does not change it.
			this.okButton.Enabled = (outputPath != null && outputPath != string.Empty);
		}

		/// <summary>
		/// Lists the CSS file from preferences, then every *.css file in the Visio language folder.
		/// index records the combo position about to be taken by the file matching the previous
		/// selection. Without a match it stays 0, so the first entry is selected.
		/// </summary>
		private void getStyleSheetInfo()
		{
			int index = 0;
			string cssFile = Preferences.Instance.GetHtmlExportCssFile();
			if (!String.IsNullOrEmpty(cssFile))
			{
				if (SaveAsWebSettingsForm.selectedStyleSheet == cssFile)
				{
					index = this.styleSheetCombo.Items.Count;
				}

				if (!styleSheetPaths.Contains(getStylesheetName(System.IO.Path.GetFileNameWithoutExtension(cssFile))))
				{
					this.styleSheetCombo.Items.Add(Path.GetFileNameWithoutExtension(cssFile));
					styleSheetPaths.Add(Path.GetFileNameWithoutExtension(cssFile),cssFile);
				}
			}
			// The integer language value is appended to Path with no separator added to form the
			// folder name.
			int language = VisioApplication.Instance.Language;
			string path = VisioApplication.Instance.Path;
			string[] filenames = System.IO.Directory.GetFiles(path + language, "*.css");
			foreach (string filename in filenames)
			{
				if (SaveAsWebSettingsForm.selectedStyleSheet == filename)
				{
					index = this.styleSheetCombo.Items.Count;
				}

				if (!styleSheetPaths.Contains(getStylesheetName(System.IO.Path.GetFileNameWithoutExtension(filename))))
				{
					this.styleSheetCombo.Items.Add(getStylesheetName(System.IO.Path.GetFileNameWithoutExtension(filename)));
					styleSheetPaths.Add(getStylesheetName(System.IO.Path.GetFileNameWithoutExtension(filename)), filename);
				}
			}

			// Guards an empty list: index 0 is not less than a count of 0, and setting
			// SelectedIndex out of range would throw.
			if (index < this.styleSheetCombo.Items.Count)
			{
				this.styleSheetCombo.SelectedIndex = index;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the stylesheet name to use
		/// </summary>
		/// <value>The style sheet.</value>
		public string StyleSheet
		{
			get
			{
				try
				{
					// A null SelectedItem makes the Hashtable indexer throw on the null key, which
					// the catch turns into "default". A missing key yields null, which
					// Convert.ToString returns as an empty string.
					return Convert.ToString(styleSheetPaths[styleSheetCombo.SelectedItem]);
				}
				catch (Exception ex)
				{
					PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
					PMLogger.Instance.DebugLog(ex);
					return "default";
				}
			}
		}

		/// <summary>
		/// Gets the start page.
		/// </summary>
		/// <value>The start page.</value>
		public int StartPage
		{
			get
			{
				return Convert.ToInt32(this.fromNumber.Value);
			}
		}

		/// <summary>
		/// Gets the end page.
		/// </summary>
		/// <value>The end page.</value>
		public int EndPage
		{
			get
			{
				return Convert.ToInt32(this.toNumber.Value);
			}
		}

		/// <summary>
		/// Gets a value indicating whether to provide the alternate format (secondary format).
		/// </summary>
		/// <value>
		/// 	<c>true</c> if provide alternate custom format; otherwise, <c>false</c>.
		/// </value>
		public bool ProvideAlternateFormat
		{
			get
			{
				return this.provideAlternate.Checked;
			}
		}


		/// <summary>
		/// Gets the secondary format to use
		/// </summary>
		/// <value>The format.</value>
		public string SecondaryFormat
		{
			get
			{
				// Whether alternateFormat is enabled follows whether the primary format is JPG,
				// not the checkbox. With a JPG primary this returns GIF, and
				// ProvideAlternateFormat reports the checkbox separately.
				if (this.alternateFormat.SelectedItem != null && this.provideAlternate.Enabled)
				{
					return ((FormatItem)this.alternateFormat.SelectedItem).ShortFormat;
				}

				return "GIF";
			}
		}

		/// <summary>
		/// Gets the format to use (primary format)
		/// </summary>
		/// <value>The format.</value>
		public string PrimaryFormat
		{
			get
			{
				// The fallback VML matches the constructor's default primary selection.
				if (this.pluginSelect.SelectedItem != null)
				{
					return ((FormatItem)this.pluginSelect.SelectedItem).ShortFormat;
				}

				return "VML";
			}
		}

		/// <summary>
		/// Gets the screen resoultion
		/// </summary>
		/// <value>The disp screen res.</value>
		public VISWEB_DISP_RES DispScreenRes
		{
			get
			{
				// Each of the 14 resource entries maps directly to the enum value of its index. No
				// selection (-1) falls back to 6, the constructor default.
				switch (this.resolutionChoice.SelectedIndex)
				{
					case 0:
						return (VISWEB_DISP_RES)0;
					case 1:
						return (VISWEB_DISP_RES)1;
					case 2:
						return (VISWEB_DISP_RES)2;
					case 3:
						return (VISWEB_DISP_RES)3;
					case 4:
						return (VISWEB_DISP_RES)4;
					case 5:
						return (VISWEB_DISP_RES)5;
					case 6:
						return (VISWEB_DISP_RES)6;
					case 7:
						return (VISWEB_DISP_RES)7;
					case 8:
						return (VISWEB_DISP_RES)8;
					case 9:
						return (VISWEB_DISP_RES)9;
					case 10:
						return (VISWEB_DISP_RES)10;
					case 11:
						return (VISWEB_DISP_RES)11;
					case 12:
						return (VISWEB_DISP_RES)12;
					case 13:
						return (VISWEB_DISP_RES)13;
					default:
						return (VISWEB_DISP_RES)6;
				}
			}
		}

		/// <summary>
		/// Gets whether the details option is used.
		/// </summary>
		/// <value>1 if used; otherwise 0.</value>
		public int UseDetails
		{
			get
			{
				// Convert.ToBoolean on the CheckState value is false only for Unchecked (0), so
				// Indeterminate also counts as used. The same applies to the other option
				// properties.
				if (Convert.ToBoolean(this.publishingOptions.GetItemCheckState(0)))
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Gets whether the go-to-page option is used.
		/// </summary>
		/// <value>1 if used; otherwise 0.</value>
		public int UseGoToPage
		{
			get
			{
				if (Convert.ToBoolean(this.publishingOptions.GetItemCheckState(1)))
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Gets whether the search page option is used.
		/// </summary>
		/// <value>1 if used; otherwise 0.</value>
		public int UseSearchPage
		{
			get
			{
				if (Convert.ToBoolean(this.publishingOptions.GetItemCheckState(2)))
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Gets whether the pan and zoom option is used.
		/// </summary>
		/// <value>1 if used; otherwise 0.</value>
		public int UsePanAndZoom
		{
			get
			{
				if (Convert.ToBoolean(this.publishingOptions.GetItemCheckState(3)))
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Gets whether the report inventory option is used.
		/// </summary>
		/// <value>1 if used; otherwise 0.</value>
		public int UseReportInventory
		{
			get
			{
				// The designer adds only four items, so the Count check returns 0 instead of
				// letting GetItemCheckState throw for a missing fifth item.
				if (this.publishingOptions.Items.Count > 4 && Convert.ToBoolean(this.publishingOptions.GetItemCheckState(4)))
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether to export all pages
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [export all pages]; otherwise, <c>false</c>.
		/// </value>
		public bool ExportAllPages
		{
			get { return exportAllPages; }
		}

		/// <summary>
		/// Gets a value indicating whether to use a new browser window or not
		/// </summary>
		/// <value>The open in new window.</value>
		public int OpenInNewWindow
		{
			get
			{
				return openInNewWindow;
			}
		}

		/// <summary>
		/// Gets a value indicating whether to organise supporting files
		/// </summary>
		/// <value>The organise supporting files.</value>
		public int OrganiseSupportingFiles
		{
			get
			{
				return organiseSupportingFiles;
			}
		}

		/// <summary>
		/// Gets the output path.
		/// </summary>
		/// <value>The output path.</value>
		public string OutputPath
		{
			get
			{
				return outputPath;
			}
		}

		#endregion

		#region IDisposable

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components holds the tooltip created in InitializeComponent.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            components        = new Container();
            var resources     = new ComponentResourceManager(typeof(SaveAsWebSettingsForm));
            folderBrowserDialog = new FolderBrowserDialog();
            chooseFolderButton  = new Button();
            tabControl1         = new TabControl();
            tabPage1            = new TabPage();
            groupBox3           = new GroupBox();
            pageTitle           = new TextBox();
            label4              = new Label();
            organiseSupporting  = new CheckBox();
            newBrowser          = new CheckBox();
            groupBox2           = new GroupBox();
            publishingOptions   = new CheckedListBox();
            groupBox1           = new GroupBox();
            toNumber            = new NumericUpDown();
            label2              = new Label();
            fromNumber          = new NumericUpDown();
            radioButton2        = new RadioButton();
            radioButton1        = new RadioButton();
            tabPage2            = new TabPage();
            groupBox5           = new GroupBox();
            selectStyleSheetButton = new Button();
            styleSheetCombo     = new ComboBox();
            label8              = new Label();
            label6              = new Label();
            resolutionChoice    = new ComboBox();
            label1              = new Label();
            groupBox4           = new GroupBox();
            alternateFormat     = new ComboBox();
            provideAlternate    = new CheckBox();
            pluginSelect        = new ComboBox();
            cancelButton        = new Button();
            okButton            = new Button();
            toolTip             = new ToolTip(components);
            helpButton          = new Button();
            textBox1            = new TextBox();
            openFileDialog      = new OpenFileDialog();
            tabControl1.SuspendLayout();
            tabPage1.SuspendLayout();
            groupBox3.SuspendLayout();
            groupBox2.SuspendLayout();
            groupBox1.SuspendLayout();
            ((ISupportInitialize)toNumber).BeginInit();
            ((ISupportInitialize)fromNumber).BeginInit();
            tabPage2.SuspendLayout();
            groupBox5.SuspendLayout();
            groupBox4.SuspendLayout();
            SuspendLayout();
            // 
            // chooseFolderButton
            // 
            resources.ApplyResources(chooseFolderButton, "chooseFolderButton");
            chooseFolderButton.Name        = "chooseFolderButton";
            toolTip.SetToolTip(chooseFolderButton, resources.GetString("chooseFolderButton.ToolTip"));
            chooseFolderButton.Click      += new EventHandler(chooseFolderButton_Click);
            // 
            // tabControl1
            // 
            tabControl1.Controls.Add(tabPage1);
            tabControl1.Controls.Add(tabPage2);
            resources.ApplyResources(tabControl1, "tabControl1");
            tabControl1.Name          = "tabControl1";
            tabControl1.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(groupBox3);
            tabPage1.Controls.Add(groupBox2);
            tabPage1.Controls.Add(groupBox1);
            resources.ApplyResources(tabPage1, "tabPage1");
            tabPage1.Name               = "tabPage1";
            // 
            // groupBox3
            // 
            groupBox3.Controls.Add(pageTitle);
            groupBox3.Controls.Add(label4);
            groupBox3.Controls.Add(organiseSupporting);
            groupBox3.Controls.Add(newBrowser);
            resources.ApplyResources(groupBox3, "groupBox3");
            groupBox3.Name                = "groupBox3";
            groupBox3.TabStop             = false;
            toolTip.SetToolTip(groupBox3, resources.GetString("groupBox3.ToolTip"));
            // 
            // pageTitle
            // 
            resources.ApplyResources(pageTitle, "pageTitle");
            pageTitle.Name                = "pageTitle";
            toolTip.SetToolTip(pageTitle, resources.GetString("pageTitle.ToolTip"));
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name                   = "label4";
            toolTip.SetToolTip(label4, resources.GetString("label4.ToolTip"));
            // 
            // organiseSupporting
            // 
            organiseSupporting.Checked      = true;
            organiseSupporting.CheckState   = CheckState.Checked;
            resources.ApplyResources(organiseSupporting, "organiseSupporting");
            organiseSupporting.Name         = "organiseSupporting";
            toolTip.SetToolTip(organiseSupporting, resources.GetString("organiseSupporting.ToolTip"));
            organiseSupporting.CheckedChanged += new EventHandler(organiseSupporting_CheckedChanged);
            // 
            // newBrowser
            // 
            newBrowser.Checked      = true;
            newBrowser.CheckState   = CheckState.Checked;
            resources.ApplyResources(newBrowser, "newBrowser");
            newBrowser.Name         = "newBrowser";
            toolTip.SetToolTip(newBrowser, resources.GetString("newBrowser.ToolTip"));
            newBrowser.CheckedChanged += new EventHandler(newBrowser_CheckedChanged);
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(publishingOptions);
            resources.ApplyResources(groupBox2, "groupBox2");
            groupBox2.Name            = "groupBox2";
            groupBox2.TabStop         = false;
            toolTip.SetToolTip(groupBox2, resources.GetString("groupBox2.ToolTip"));
            // 
            // publishingOptions
            // 
            publishingOptions.Items.AddRange(new object[] {
            resources.GetString("publishingOptions.Items"),
            resources.GetString("publishingOptions.Items1"),
            resources.GetString("publishingOptions.Items2"),
            resources.GetString("publishingOptions.Items3")});
            resources.ApplyResources(publishingOptions, "publishingOptions");
            publishingOptions.Name            = "publishingOptions";
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(toNumber);
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(fromNumber);
            groupBox1.Controls.Add(radioButton2);
            groupBox1.Controls.Add(radioButton1);
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Name                  = "groupBox1";
            groupBox1.TabStop               = false;
            // 
            // toNumber
            // 
            resources.ApplyResources(toNumber, "toNumber");
            toNumber.Name                   = "toNumber";
            toNumber.Value                  = new decimal(new int[] {
            1,
            0,
            0,
            0});
            toNumber.ValueChanged          += new EventHandler(toNumber_ValueChanged);
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name                     = "label2";
            toolTip.SetToolTip(label2, resources.GetString("label2.ToolTip"));
            // 
            // fromNumber
            // 
            resources.ApplyResources(fromNumber, "fromNumber");
            fromNumber.Minimum              = new decimal(new int[] {
            1,
            0,
            0,
            0});
            fromNumber.Name                  = "fromNumber";
            fromNumber.Value                 = new decimal(new int[] {
            1,
            0,
            0,
            0});
            fromNumber.ValueChanged         += new EventHandler(fromNumber_ValueChanged);
            // 
            // radioButton2
            // 
            resources.ApplyResources(radioButton2, "radioButton2");
            radioButton2.Name                = "radioButton2";
            toolTip.SetToolTip(radioButton2, resources.GetString("radioButton2.ToolTip"));
            // 
            // radioButton1
            // 
            radioButton1.Checked             = true;
            resources.ApplyResources(radioButton1, "radioButton1");
            radioButton1.Name                = "radioButton1";
            radioButton1.TabStop             = true;
            toolTip.SetToolTip(radioButton1, resources.GetString("radioButton1.ToolTip"));
            radioButton1.CheckedChanged     += new EventHandler(radioButton1_CheckedChanged);
            // 
            // tabPage2
            // 
            tabPage2.Controls.Add(groupBox5);
            tabPage2.Controls.Add(groupBox4);
            resources.ApplyResources(tabPage2, "tabPage2");
            tabPage2.Name                    = "tabPage2";
            // 
            // groupBox5
            // 
            groupBox5.Controls.Add(selectStyleSheetButton);
            groupBox5.Controls.Add(styleSheetCombo);
            groupBox5.Controls.Add(label8);
            groupBox5.Controls.Add(label6);
            groupBox5.Controls.Add(resolutionChoice);
            groupBox5.Controls.Add(label1);
            resources.ApplyResources(groupBox5, "groupBox5");
            groupBox5.Name                  = "groupBox5";
            groupBox5.TabStop               = false;
            toolTip.SetToolTip(groupBox5, resources.GetString("groupBox5.ToolTip"));
            // 
            // selectStyleSheetButton
            // 
            resources.ApplyResources(selectStyleSheetButton, "selectStyleSheetButton");
            selectStyleSheetButton.Name      = "selectStyleSheetButton";
            toolTip.SetToolTip(selectStyleSheetButton, resources.GetString("selectStyleSheetButton.ToolTip"));
            selectStyleSheetButton.Click    += new EventHandler(selectStyleSheetButton_Click);
            // 
            // styleSheetCombo
            // 
            styleSheetCombo.DropDownStyle    = ComboBoxStyle.DropDownList;
            resources.ApplyResources(styleSheetCombo, "styleSheetCombo");
            styleSheetCombo.Name             = "styleSheetCombo";
            toolTip.SetToolTip(styleSheetCombo, resources.GetString("styleSheetCombo.ToolTip"));
            styleSheetCombo.SelectedIndexChanged += new EventHandler(styleSheetCombo_SelectedIndexChanged);
            // 
            // label8
            // 
            resources.ApplyResources(label8, "label8");
            label8.Name                      = "label8";
            toolTip.SetToolTip(label8, resources.GetString("label8.ToolTip"));
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.Name                      = "label6";
            toolTip.SetToolTip(label6, resources.GetString("label6.ToolTip"));
            // 
            // resolutionChoice
            // 
            resolutionChoice.DropDownStyle   = ComboBoxStyle.DropDownList;
            resources.ApplyResources(resolutionChoice, "resolutionChoice");
            resolutionChoice.Items.AddRange(new object[] {
            resources.GetString("resolutionChoice.Items"),
            resources.GetString("resolutionChoice.Items1"),
            resources.GetString("resolutionChoice.Items2"),
            resources.GetString("resolutionChoice.Items3"),
            resources.GetString("resolutionChoice.Items4"),
            resources.GetString("resolutionChoice.Items5"),
            resources.GetString("resolutionChoice.Items6"),
            resources.GetString("resolutionChoice.Items7"),
            resources.GetString("resolutionChoice.Items8"),
            resources.GetString("resolutionChoice.Items9"),
            resources.GetString("resolutionChoice.Items10"),
            resources.GetString("resolutionChoice.Items11"),
            resources.GetString("resolutionChoice.Items12"),
            resources.GetString("resolutionChoice.Items13")});
            resolutionChoice.Name            = "resolutionChoice";
            toolTip.SetToolTip(resolutionChoice, resources.GetString("resolutionChoice.ToolTip"));
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name                      = "label1";
            toolTip.SetToolTip(label1, resources.GetString("label1.ToolTip"));
            // 
            // groupBox4
            // 
            groupBox4.Controls.Add(alternateFormat);
            groupBox4.Controls.Add(provideAlternate);
            groupBox4.Controls.Add(pluginSelect);
            resources.ApplyResources(groupBox4, "groupBox4");
            groupBox4.Name                   = "groupBox4";
            groupBox4.TabStop                = false;
            toolTip.SetToolTip(groupBox4, resources.GetString("groupBox4.ToolTip"));
            // 
            // alternateFormat
            // 
            alternateFormat.DropDownStyle    = ComboBoxStyle.DropDownList;
            resources.ApplyResources(alternateFormat, "alternateFormat");
            alternateFormat.Name             = "alternateFormat";
            toolTip.SetToolTip(alternateFormat, resources.GetString("alternateFormat.ToolTip"));
            // 
            // provideAlternate
            // 
            provideAlternate.Checked         = true;
            provideAlternate.CheckState      = CheckState.Checked;
            resources.ApplyResources(provideAlternate, "provideAlternate");
            provideAlternate.Name            = "provideAlternate";
            toolTip.SetToolTip(provideAlternate, resources.GetString("provideAlternate.ToolTip"));
            provideAlternate.CheckedChanged += new EventHandler(provideAlternate_CheckedChanged);
            // 
            // pluginSelect
            // 
            pluginSelect.DropDownStyle      = ComboBoxStyle.DropDownList;
            resources.ApplyResources(pluginSelect, "pluginSelect");
            pluginSelect.Name               = "pluginSelect";
            toolTip.SetToolTip(pluginSelect, resources.GetString("pluginSelect.ToolTip"));
            pluginSelect.SelectedIndexChanged += new EventHandler(pluginSelect_SelectedIndexChanged);
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult        = DialogResult.Cancel;
            cancelButton.Name                = "cancelButton";
            toolTip.SetToolTip(cancelButton, resources.GetString("cancelButton.ToolTip"));
            // 
            // okButton
            // 
            resources.ApplyResources(okButton, "okButton");
            okButton.DialogResult           = DialogResult.OK;
            okButton.Name                   = "okButton";
            toolTip.SetToolTip(okButton, resources.GetString("okButton.ToolTip"));
            okButton.Click                 += new EventHandler(okButton_Click);
            // 
            // helpButton
            // 
            resources.ApplyResources(helpButton, "helpButton");
            helpButton.Name                 = "helpButton";
            toolTip.SetToolTip(helpButton, resources.GetString("helpButton.ToolTip"));
            helpButton.Click               += new EventHandler(helpButton_Click);
            // 
            // textBox1
            // 
            resources.ApplyResources(textBox1, "textBox1");
            textBox1.Name                   = "textBox1";
            textBox1.TextChanged           += new EventHandler(textBox1_TextChanged);
            // 
            // SaveAsWebSettingsForm
            // 
            AcceptButton                    = okButton;
            resources.ApplyResources(this, "$this");
            CancelButton                    = cancelButton;
            Controls.Add(textBox1);
            Controls.Add(helpButton);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(tabControl1);
            Controls.Add(chooseFolderButton);
            FormBorderStyle                 = FormBorderStyle.FixedDialog;
            MaximizeBox                     = false;
            MinimizeBox                     = false;
            Name                            = "SaveAsWebSettingsForm";
            tabControl1.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            groupBox3.ResumeLayout(false);
            groupBox3.PerformLayout();
            groupBox2.ResumeLayout(false);
            groupBox1.ResumeLayout(false);
            ((ISupportInitialize)toNumber).EndInit();
            ((ISupportInitialize)fromNumber).EndInit();
            tabPage2.ResumeLayout(false);
            groupBox5.ResumeLayout(false);
            groupBox4.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();

        }
		#endregion

        /// <summary>
        /// Called when the [Browse] button is clicked
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Parameters</param>
        private void chooseFolderButton_Click(object sender, EventArgs e)
		{
			// The dialog is shown with this form as owner.
			DialogResult result = this.folderBrowserDialog.ShowDialog(this);
			if (result == DialogResult.OK)
			{
				PMLogger.Instance.Log("dialog result ok: " + this.folderBrowserDialog.SelectedPath);
				this.textBox1.Text = this.folderBrowserDialog.SelectedPath;
				// Assigning textBox1.Text fires textBox1_TextChanged before outputPath is updated.
				// UpdateControls is therefore called again afterwards to enable OK with the new
				// path.
				outputPath = this.textBox1.Text;
				this.UpdateControls();
			}
			else
			{
				PMLogger.Instance.Log("Dailog result cancel");
			}
		}

		/// <summary>
		/// Called when the control is checked/unchecked
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Parameters</param>
		private void newBrowser_CheckedChanged(object sender, EventArgs e)
		{
			if (this.newBrowser.Checked)
			{
				this.openInNewWindow = 1;
			}
			else
			{
				this.openInNewWindow = 0;
			}
		}

		/// <summary>
		/// Called when the control is checked
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Parameters</param>
		private void organiseSupporting_CheckedChanged(object sender, EventArgs e)
		{
			if (this.organiseSupporting.Checked)
			{
				this.organiseSupportingFiles = 1;
			}
			else
			{
				this.organiseSupportingFiles = 0;
			}
		}

		/// <summary>
		/// Called when the control is checked
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Parameters</param>
		private void provideAlternate_CheckedChanged(object sender, EventArgs e)
		{
			// pluginSelect_SelectedIndexChanged also sets this Enabled state when the primary
			// format changes.
			this.alternateFormat.Enabled = this.provideAlternate.Checked;
		}

		/// <summary>
		/// Called when the [...] is clicked
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Parameters</param>
		private void selectStyleSheetButton_Click(object sender, EventArgs e)
		{
			this.openFileDialog.Multiselect = false;
			// Appending "|*.css" completes the description|pattern pair that Filter requires.
			this.openFileDialog.Filter 	= PelvoLin.ProcessModeler.Core.Util.CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.css") + "|*.css";

			if (this.openFileDialog.ShowDialog() == DialogResult.OK)
			{
				string file = this.openFileDialog.FileName;
				// A file whose display name is already listed is ignored, even when its path
				// differs, and the selection stays as it was.
				if (!styleSheetPaths.Contains(getStylesheetName(System.IO.Path.GetFileNameWithoutExtension(file))))
				{
					this.styleSheetCombo.Items.Add(getStylesheetName(System.IO.Path.GetFileNameWithoutExtension(file)));
					styleSheetPaths.Add(getStylesheetName(System.IO.Path.GetFileNameWithoutExtension(file)),file);
					// Selecting the new entry fires styleSheetCombo_SelectedIndexChanged, which
					// stores its path in selectedStyleSheet.
					this.styleSheetCombo.SelectedIndex = this.styleSheetCombo.Items.Count - 1;
				}
			}
		}

		/// <summary>
		/// Called when the control is changed
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Parameters</param>
		private void fromNumber_ValueChanged(object sender, EventArgs e)
		{
			// Pushes the upper bound up by one when the lower bound passes it. The change fires
			// toNumber_ValueChanged, and the two handlers alternate until the bounds meet.
			if (this.fromNumber.Value > this.toNumber.Value)
			{
				this.toNumber.Value++;
			}
		}

		/// <summary>
		/// Called when the control is changed
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Parameters</param>
		private void toNumber_ValueChanged(object sender, EventArgs e)
		{
			// Example: with from 5, a typed to of 2 moves from to 4, then to rises to 3, then from
			// drops to 3, ending at 3..3.
			if (this.toNumber.Value < this.fromNumber.Value)
			{
				this.fromNumber.Value--;
			}
		}
		#region LocalizableForm Members

		/// <summary>
		/// Gets the name of the resource manager base.
		/// </summary>
		/// <value>The name of the resource manager base.</value>
		public string ResourceManagerBaseName
        {
            // The name of the embedded resource set this form is localized from.
            get { return "PelvoLin.ProcessModeler.Addin.Util.Resources.SaveAsWebSettingsForm"; }
        }

		/// <summary>
		/// Gets the components.
		/// </summary>
		/// <value>The components.</value>
		public System.ComponentModel.IContainer Components
		{
			// Exposes the designer container through ILocalizableForm.
			get { return components; }
		}

		#endregion

		/// <summary>
		/// Called when the control is changed
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Parameters</param>
		private void styleSheetCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Stores the full path, not the display name, because getStyleSheetInfo compares
			// selectedStyleSheet against file paths when it preselects the entry in the next
			// dialog.
			if (styleSheetPaths.Contains(this.styleSheetCombo.SelectedItem.ToString()))
			{
				selectedStyleSheet = styleSheetPaths[this.styleSheetCombo.SelectedItem.ToString()].ToString();
			}
			else
			{
				selectedStyleSheet = null;
			}
		}

		/// <summary>
		/// Returns a stylesheet name. Used with the built-in Stylesheet names
		/// </summary>
		/// <param name="name">name of stylesheet</param>
		/// <returns></returns>
		private string getStylesheetName(string name)
		{
			// Three short file names get fixed display names. Any other name is capitalised, e.g.
			// "MYSTYLE" becomes "Mystyle". An empty name makes Substring throw.
			switch(name)
			{
				case "BW":
					return "Black & White";
				case "TERRCOTT":
					return "Terra Cotta";
				case "SPS":
					return "SharePoint";
			}
			string smallName = name.ToLower();
			return name.Substring(0,1).ToUpper() + smallName.Substring(1);
		}

		/// <summary>
		/// Called when help button is pressed
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Parameters</param>
		private void helpButton_Click(object sender, EventArgs e)
		{
			VisioDocumentHelper.ShowHelpTopic(25150);
		}

		/// <summary>
		/// Called when the control is checked
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Parameters</param>
		private void radioButton1_CheckedChanged(object sender, EventArgs e)
		{
			// Only radioButton1 has a handler. Checking radioButton2 unchecks radioButton1, which
			// fires this handler and enables the range pickers.
			this.exportAllPages = (this.radioButton1.Checked == true);
			this.fromNumber.Enabled = !this.radioButton1.Checked;
			this.toNumber.Enabled = !this.radioButton1.Checked;
		}

		/// <summary>
		/// Called when OK is clicked
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Parameters</param>
		private void okButton_Click(object sender, EventArgs e)
		{
			// The typed text becomes the static outputPath, and the folder is created if it does
			// not exist.
			outputPath = this.textBox1.Text;
			try
			{
				if (!System.IO.Directory.Exists(outputPath))
				{
					System.IO.Directory.CreateDirectory(outputPath);
				}
			}
			catch (Exception ex)
			{
				PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
				PMLogger.Instance.DebugLog(ex);
				// Button sets the form's DialogResult to OK before raising Click. Resetting it to
				// None keeps the dialog open when the folder cannot be created.
				this.DialogResult = DialogResult.None;
			}
		}


		/// <summary>
		/// Called when the alternate format should be adjusted
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Parameters</param>
		private void pluginSelect_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.pluginSelect.SelectedItem != null)
			{
				// A JPG primary disables both alternate controls, and SecondaryFormat then returns
				// GIF.
				this.provideAlternate.Enabled = ((FormatItem)this.pluginSelect.SelectedItem).ShortFormat != "JPG";
				this.alternateFormat.Enabled = ((FormatItem)this.pluginSelect.SelectedItem).ShortFormat != "JPG";

				// A non-JPG primary gets JPG as its alternate, otherwise GIF. For example, PNG
				// selects JPG.
				string alternateFormat = ((FormatItem)this.pluginSelect.SelectedItem).ShortFormat != "JPG" ? "JPG" : "GIF";
				foreach (FormatItem item in this.alternateFormat.Items)
				{
					if (item.ShortFormat == alternateFormat)
					{
						this.alternateFormat.SelectedItem = item;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Called when the selected file/directory is changed
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Parameters</param>
		private void textBox1_TextChanged(object sender, EventArgs e)
		{
			DirectoryInfo info;
			try
			{
				// DirectoryInfo throws on malformed text such as an empty string. The handler then
				// returns without changing the OK button.
				info = new DirectoryInfo(this.textBox1.Text);
			}
			catch (Exception)
			{
				return;
			}
			if (info.Exists)
			{
				this.UpdateControls();
			}
		}

		/// <summary>
		/// Static fields are shared by every instance for the life of the process, which is how the
		/// output folder and stylesheet choice persist between dialogs.
		/// </summary>
		private static string outputPath = string.Empty;
		private static string selectedStyleSheet = null;
	}
}
