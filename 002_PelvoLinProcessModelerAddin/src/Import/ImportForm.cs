/*
 * Shows a modal dialog where the user picks a licensed import source, sets its options, and
 * chooses files to import into Visio. Init fills the combo box from license checks, then
 * RestoreSettings preselects an item from static state shared by every instance of the form, and
 * UpdateControls rebuilds the option tree for that item. Pressing the import button, or calling
 * Import directly, sends the selection to one of the per-format methods. Those methods show the
 * file dialog, call an import helper or converter, and store results in importImplementations.
 * GetImplementation later reads those results, and the Closing handler saves the chosen technology
 * for the next dialog.
 */
namespace PelvoLin.ProcessModeler.Addin.Import
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Resources;
	using System.Windows.Forms;
	using PelvoLin.ProcessModeler.Addin.DiagramConversion;
	using PelvoLin.ProcessModeler.Addin.License;
	using PelvoLin.ProcessModeler.Addin.Menu;
	using PelvoLin.ProcessModeler.Addin.Preference;
	using PelvoLin.ProcessModeler.Addin.Util;
	using PelvoLin.ProcessModeler.Common.Localization;
	using PelvoLin.ProcessModeler.Common.Logger;
	using PelvoLin.ProcessModeler.Core.License;
	using PelvoLin.ProcessModeler.Core.ObjectModel;
	using PelvoLin.ProcessModeler.Core.Util;
	using PelvoLin.ProcessModeler.Interchange;
	using PelvoLin.ProcessModeler.OfficeInterface.Import;
	using PelvoLin.ProcessModeler.OfficeInterface.Import.ExcelImport;
	using PelvoLin.ProcessModeler.OfficeInterface.Import.PowerPointImport;
	using Microsoft.Office.Interop.Visio;

	/// <summary>
	/// Import dialog that also serves as the implementation provider for imported processes. The
	/// selected item's technology and options drive every import branch. Static fields keep the
	/// last choice and folder between dialog instances for the life of the process.
	/// </summary>
	public class ImportForm : Form, ILocalizableForm, IImplementationProvider, ILicenseChangedHandler
	{
		/// <summary>
		/// Resource keys resolved through GetFormResourceString; they give the display text of each
		/// combo box entry.
		/// </summary>
		private const string IMPORT_FROM_BPEL = "importfrom.bpel";
		private const string IMPORT_FROM_XPDL10 = "importfrom.xpdl10";
		private const string IMPORT_FROM_XPDL20 = "importfrom.xpdl20";
		private const string IMPORT_FROM_XLANGS = "importfrom.xlangs";
		private const string IMPORT_FROM_SIMPLE_XML = "importfrom.simplexml";
		private const string IMPORT_FROM_EXCEL = "importfrom.excel";
		private const string IMPORT_FROM_POWERPOINT = "importfrom.powerpoint";
		/// <summary>
		/// Public keys for option labels and tooltips, resolved from this form's resources when
		/// Init builds the option nodes.
		/// </summary>
		public const string OPTION_CONVERT_TEXT = "option.convert.text";
		public const string OPTION_CONVERT_TOOLTIP = "option.convert.tooltip";
		public const string OPTION_LANES_TEXT = "option.lanes.text";
		public const string OPTION_LANES_TOOLTIP = "option.lanes.tooltip";
		public const string OPTION_XPDL20_IMPORT_GRAPHICAL_INFOS_TEXT = "option.xpdl20.import.graphical.infos.text";
		public const string OPTION_XPDL20_IMPORT_GRAPHICAL_INFOS_TOOLTIP = "option.xpdl20.import.graphical.infos.tooltip";
		private const string ERROR_IMPORT_FAILED = "error.import.failed";

		// Technologies we support the first import of (there was no file the imported project can be connected with yet).
		private static ImportItem.ImportTechnologie selectedImportTechnologie = ImportItem.ImportTechnologie.None;
		/// <summary>
		/// Folder of the last file chosen in any import method; it is set even when the import then
		/// fails. It only becomes the dialog's InitialDirectory when RestoreSettings runs again,
		/// which means in the next form instance.
		/// </summary>
		private static string selectedPath = null;

		// Available check options.
		private static Hashtable optionCheckStates = new Hashtable();

		/// <summary>
		/// Filled by the ImportHelper calls for BPEL, XPDL and XLANGS, and read back by
		/// GetImplementation.
		/// </summary>
		private ImplementationCollection importImplementations = new ImplementationCollection();

		/// <summary>
		/// Diagram allows the SimpleXml, Excel and PowerPoint entries, turns off BPEL multiselect,
		/// and changes what the import button does.
		/// </summary>
		private ImportHelper.ImportType importType;
		private VisioDocument visioDocument;

		private FormResourceManager formResourceManager;

		private Button buttonHelp;
		private Button buttonCancel;
		private System.ComponentModel.IContainer components;
		private ToolTip toolTip;
		private GroupBox groupBox1;
		private GroupBox groupBox2;
		private OpenFileDialog openFileDialog;
		private Label label2;
		private ComboBox importComboBox;
		private Button buttonBackImport;

		// Option identifier constants.
		private int OptionConvert;
		private NumericUpDown numericUpDownLanes;
		/// <summary>
		/// Option ids that ImportItem.IsOptionChecked compares against; OptionConvert keeps the int
		/// default of 0, so the three ids are 0, 1 and 2.
		/// </summary>
		private int OptionLanes = 1;
		/// <summary>
		/// Only read by ImportXPDL20; Init adds no option node with this id to any item.
		/// </summary>
		private int OptionXPDL20ImportGraphicalInfos = 2;
		private Label labelLanes;
		private BoolOptionTreeViewControl boolOptionTreeView;
		private Label label3;

		/// <summary>
		/// Order matters: the controls must exist before localization runs, and formResourceManager
		/// must be set before Init, because Init resolves every item text and option label through
		/// GetFormResourceString.
		/// </summary>
		public ImportForm(ImportHelper.ImportType importType, VisioDocument visioDocument)
		{
			this.importType = importType;
			this.visioDocument = visioDocument;

			InitializeComponent();
			IconHelper.Instance.HandleEditionSensitivity(this);

			formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.
				GetExecutingAssembly());

			Init();
		}

		/// <summary>
		/// Contains the name of the ResourceManager to use.
		/// </summary>
		public String ResourceManagerBaseName
		{
			// Base name of the resource set for this form, used to localize its controls and
			// resource strings.
			get { return "PelvoLin.ProcessModeler.Addin.Import.Resources.ImportForm"; }
		}

		/// <summary>
		/// Contains all components of the form to localize.
		/// </summary>
		public System.ComponentModel.IContainer Components
		{
			get { return components; }
		}

		/// <summary>
		/// Action template method which is called for each control of the form.
		/// </summary>
		/// <param name="key"> The key to query in the resource file.</param>
		/// <returns>
		/// The queried resource.
		/// </returns>
		public String GetFormResourceString(string key)
		{
			// Before localization has set the manager, every key resolves to an empty string
			// instead of throwing.
			if (formResourceManager != null)
				return formResourceManager.GetStringValueOrEmpty(key);
			else
				return "";
		}

		#region IImplementationProvider

		/// <summary>
		/// Looks up the implementation imported for this element under the current combo box
		/// technology. When the diagram already has an implementation for the element's external
		/// id, the result gets a new ImplementationGuidRegistry built from the existing one's
		/// registry. Returns null when nothing was imported for the element.
		/// </summary>
		public Implementation GetImplementation(BPMNElement processOrSubProcess, DiagramImplementations existingDiagramImplementations)
		{
			Implementation implementation = importImplementations.GetImportedImplementation(processOrSubProcess, SelectedImplementationTechnologie);

			if (implementation != null && existingDiagramImplementations != null)
			{
				Implementation existingImplementation = existingDiagramImplementations.GetImplementation(processOrSubProcess.GetExternalId());
				if (existingImplementation != null)
				{
					implementation.ImplementationGuidRegistry = new ImplementationGuidRegistry(existingImplementation.ImplementationGuidRegistry);
				}
			}
			return implementation;
		}

		/// <summary>
		/// Maps the selected item onto the interchange enum; only BPEL, XPDL10, XPDL20 and XLANGS
		/// have counterparts. SimpleXml, Excel, PowerPoint, Word, or no selection all give None.
		/// </summary>
		private ImplementationTechnologie SelectedImplementationTechnologie
		{
			get
			{
				if (SelectedItem != null)
				{
					switch (SelectedItem.Technologie)
					{
						case ImportItem.ImportTechnologie.BPEL:
							return ImplementationTechnologie.BPEL;
						case ImportItem.ImportTechnologie.XPDL10:
							return ImplementationTechnologie.XPDL10;
						case ImportItem.ImportTechnologie.XPDL20:
							return ImplementationTechnologie.XPDL20;
						case ImportItem.ImportTechnologie.XLANGS:
							return ImplementationTechnologie.XLANGS;
					}
				}
				return ImplementationTechnologie.None;
			}
		}
		#endregion


		/// <summary>
		/// Null when nothing is selected; the as-typed check also guards against entries that are
		/// not ImportItem.
		/// </summary>
		private ImportItem SelectedItem
		{
			get
			{
				if (importComboBox.SelectedItem is ImportItem)
				{
					return (ImportItem)importComboBox.SelectedItem;
				}
				return null;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Forms Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportForm));
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonBackImport = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.numericUpDownLanes = new System.Windows.Forms.NumericUpDown();
			this.importComboBox = new System.Windows.Forms.ComboBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.labelLanes = new System.Windows.Forms.Label();
			this.boolOptionTreeView = new PelvoLin.ProcessModeler.Addin.Util.BoolOptionTreeViewControl();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownLanes)).BeginInit();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonHelp
			// 
			this.buttonHelp.AccessibleDescription = null;
			this.buttonHelp.AccessibleName = null;
			resources.ApplyResources(this.buttonHelp, "buttonHelp");
			this.buttonHelp.BackgroundImage = null;
			this.buttonHelp.Font = null;
			this.buttonHelp.Name = "buttonHelp";
			this.toolTip.SetToolTip(this.buttonHelp, resources.GetString("buttonHelp.ToolTip"));
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.AccessibleDescription = null;
			this.buttonCancel.AccessibleName = null;
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.BackgroundImage = null;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Font = null;
			this.buttonCancel.Name = "buttonCancel";
			this.toolTip.SetToolTip(this.buttonCancel, resources.GetString("buttonCancel.ToolTip"));
			// 
			// buttonBackImport
			// 
			this.buttonBackImport.AccessibleDescription = null;
			this.buttonBackImport.AccessibleName = null;
			resources.ApplyResources(this.buttonBackImport, "buttonBackImport");
			this.buttonBackImport.BackgroundImage = null;
			this.buttonBackImport.Font = null;
			this.buttonBackImport.Name = "buttonBackImport";
			this.toolTip.SetToolTip(this.buttonBackImport, resources.GetString("buttonBackImport.ToolTip"));
			this.buttonBackImport.Click += new System.EventHandler(this.buttonImport_Click);
			// 
			// numericUpDownLanes
			// 
			this.numericUpDownLanes.AccessibleDescription = null;
			this.numericUpDownLanes.AccessibleName = null;
			resources.ApplyResources(this.numericUpDownLanes, "numericUpDownLanes");
			this.numericUpDownLanes.Font = null;
			this.numericUpDownLanes.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.numericUpDownLanes.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericUpDownLanes.Name = "numericUpDownLanes";
			this.toolTip.SetToolTip(this.numericUpDownLanes, resources.GetString("numericUpDownLanes.ToolTip"));
			this.numericUpDownLanes.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// importComboBox
			// 
			this.importComboBox.AccessibleDescription = null;
			this.importComboBox.AccessibleName = null;
			resources.ApplyResources(this.importComboBox, "importComboBox");
			this.importComboBox.BackgroundImage = null;
			this.importComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.importComboBox.Font = null;
			this.importComboBox.Name = "importComboBox";
			this.toolTip.SetToolTip(this.importComboBox, resources.GetString("importComboBox.ToolTip"));
			this.importComboBox.SelectedIndexChanged += new System.EventHandler(this.importComboBox_SelectedIndexChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.AccessibleDescription = null;
			this.groupBox1.AccessibleName = null;
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.BackgroundImage = null;
			this.groupBox1.Font = null;
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			this.toolTip.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
			// 
			// groupBox2
			// 
			this.groupBox2.AccessibleDescription = null;
			this.groupBox2.AccessibleName = null;
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.BackgroundImage = null;
			this.groupBox2.Controls.Add(this.labelLanes);
			this.groupBox2.Controls.Add(this.numericUpDownLanes);
			this.groupBox2.Controls.Add(this.boolOptionTreeView);
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Controls.Add(this.importComboBox);
			this.groupBox2.Font = null;
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			this.toolTip.SetToolTip(this.groupBox2, resources.GetString("groupBox2.ToolTip"));
			// 
			// labelLanes
			// 
			this.labelLanes.AccessibleDescription = null;
			this.labelLanes.AccessibleName = null;
			resources.ApplyResources(this.labelLanes, "labelLanes");
			this.labelLanes.Font = null;
			this.labelLanes.Name = "labelLanes";
			this.toolTip.SetToolTip(this.labelLanes, resources.GetString("labelLanes.ToolTip"));
			// 
			// boolOptionTreeView
			// 
			this.boolOptionTreeView.AccessibleDescription = null;
			this.boolOptionTreeView.AccessibleName = null;
			resources.ApplyResources(this.boolOptionTreeView, "boolOptionTreeView");
			this.boolOptionTreeView.BackgroundImage = null;
			this.boolOptionTreeView.Font = null;
			this.boolOptionTreeView.Name = "boolOptionTreeView";
			this.toolTip.SetToolTip(this.boolOptionTreeView, resources.GetString("boolOptionTreeView.ToolTip"));
			this.boolOptionTreeView.OptionChanged += new PelvoLin.ProcessModeler.Addin.Util.OptionChangedEventHandler(this.boolOptionTreeView_OptionChanged);
			// 
			// label3
			// 
			this.label3.AccessibleDescription = null;
			this.label3.AccessibleName = null;
			resources.ApplyResources(this.label3, "label3");
			this.label3.Font = null;
			this.label3.Name = "label3";
			this.toolTip.SetToolTip(this.label3, resources.GetString("label3.ToolTip"));
			// 
			// label2
			// 
			this.label2.AccessibleDescription = null;
			this.label2.AccessibleName = null;
			resources.ApplyResources(this.label2, "label2");
			this.label2.Font = null;
			this.label2.Name = "label2";
			this.toolTip.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
			// 
			// openFileDialog
			// 
			resources.ApplyResources(this.openFileDialog, "openFileDialog");
			// 
			// ImportForm
			// 
			this.AcceptButton = this.buttonBackImport;
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonBackImport);
			this.Font = null;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImportForm";
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ImportForm_Closing);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownLanes)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Adds one combo entry per licensed feature, so each technology appears at most once. The
		/// XML and Office entries are only offered when importing a whole diagram. Excel gets the
		/// convert option (checked by default) and the lanes option (unchecked), while PowerPoint
		/// gets only convert. Selection and option controls are set up afterwards, once the list is
		/// complete.
		/// </summary>
		private void Init()
		{
			// Each license is queried here on its own, so a license with no import features leaves
			// the combo box empty and nothing selected.
			if (LicenseManager.GetInstance().IsExecutable(Feature.BPELImport))
			{
				importComboBox.Items.Add(ImportItem.Make(ImportItem.ImportTechnologie.BPEL, GetFormResourceString(IMPORT_FROM_BPEL)));
			}

			if (LicenseManager.GetInstance().IsExecutable(Feature.XPDLImport))
			{
				importComboBox.Items.Add(ImportItem.Make(ImportItem.ImportTechnologie.XPDL10, GetFormResourceString(IMPORT_FROM_XPDL10)));
				ImportItem xpdl20 = ImportItem.Make(ImportItem.ImportTechnologie.XPDL20, GetFormResourceString(IMPORT_FROM_XPDL20));
				importComboBox.Items.Add(xpdl20);
			}

			if (LicenseManager.GetInstance().IsExecutable(Feature.XLANGSImport))
			{
				importComboBox.Items.Add(ImportItem.Make(ImportItem.ImportTechnologie.XLANGS, GetFormResourceString(IMPORT_FROM_XLANGS)));
			}

			if (LicenseManager.GetInstance().IsExecutable(Feature.XMLImport) && 
				this.importType == ImportHelper.ImportType.Diagram)
			{
				importComboBox.Items.Add(ImportItem.Make(ImportItem.ImportTechnologie.SimpleXml, GetFormResourceString(IMPORT_FROM_SIMPLE_XML)));
			}

			if (LicenseManager.GetInstance().IsExecutable(Feature.OfficeImport) && 
				this.importType == ImportHelper.ImportType.Diagram)
			{
				ImportItem excel = ImportItem.Make(ImportItem.ImportTechnologie.Excel, GetFormResourceString(IMPORT_FROM_EXCEL));
				excel.Add(new OptionItemNode(OptionConvert, 
					GetFormResourceString(OPTION_CONVERT_TEXT), 
					GetFormResourceString(OPTION_CONVERT_TOOLTIP), true));
				excel.Add(new OptionItemNode(OptionLanes, 
					GetFormResourceString(OPTION_LANES_TEXT), 
					GetFormResourceString(OPTION_LANES_TOOLTIP), false));
				importComboBox.Items.Add(excel);

				ImportItem powerPoint = ImportItem.Make(
					ImportItem.ImportTechnologie.PowerPoint, GetFormResourceString(IMPORT_FROM_POWERPOINT));
				powerPoint.Add(new OptionItemNode(OptionConvert, 
					GetFormResourceString(OPTION_CONVERT_TEXT), 
					GetFormResourceString(OPTION_CONVERT_TOOLTIP), true));

				importComboBox.Items.Add(powerPoint);
			}

			RestoreSettings();
			UpdateControls();
		}

		/// <summary>
		/// Picks the combo entry to select. On the first dialog of the process it derives a
		/// technology from the diagram's implementation attribute, or falls back to a licensed
		/// default, and then sets the file dialog's start folder. Example: a diagram marked XPDL
		/// 2.0, with XPDL export licensed, preselects XPDL20. If XPDL import is not licensed, no
		/// entry matches and the first entry is chosen instead.
		/// </summary>
		private void RestoreSettings()
		{
			// The first import.
			if (selectedImportTechnologie == ImportItem.ImportTechnologie.None)
			{
				// Preselection checks export licenses, while Init added entries based on import
				// licenses. A technology chosen here may therefore have no entry, which ends in
				// the index-0 fallback below.
				if (visioDocument != null)
				{
					SystemDefinedAttribute.Implementation attr = visioDocument.Diagram.
						UpdateImplementation();

					/*
					 * If there is a file we are connected with, preselect the import technologie
					 * the file was generated from.
					 */
					if (attr.IsBPEL && LicenseManager.GetInstance().IsExecutable(Feature.BPELExport))
					{
						selectedImportTechnologie = ImportItem.ImportTechnologie.BPEL;
					}
					else if (attr.IsXPDL10 && LicenseManager.GetInstance().IsExecutable(Feature.XPDLExport))
					{
						selectedImportTechnologie = ImportItem.ImportTechnologie.XPDL10;
					}
					else if (attr.IsXPDL20 && LicenseManager.GetInstance().IsExecutable(Feature.XPDLExport))
					{
						selectedImportTechnologie = ImportItem.ImportTechnologie.XPDL20;
					}
					else if (attr.IsXLANGS && LicenseManager.GetInstance().IsExecutable(Feature.XLANGSExport))
					{
						selectedImportTechnologie = ImportItem.ImportTechnologie.XLANGS;
					}
				}

				// Still None when the diagram has no recognized implementation. XPDL10 is chosen
				// only when XPDL export and the additional integration feature are both licensed;
				// otherwise XLANGS is chosen if its export is licensed.
				if (selectedImportTechnologie == ImportItem.ImportTechnologie.None)
				{
					/*
					 * If there
					 * is no prefered export format, take XPDL (if Carnot integration is in the licence)
					 * or take XLANGS.
					 */
					if (LicenseManager.GetInstance().IsExecutable(Feature.XPDLExport) &&
						LicenseManager.GetInstance().IsExecutable(Feature.CarnotIntegration))
					{
						selectedImportTechnologie = ImportItem.ImportTechnologie.XPDL10;
					}
					else if (LicenseManager.GetInstance().IsExecutable(Feature.XLANGSExport))
					{
						selectedImportTechnologie = ImportItem.ImportTechnologie.XLANGS;
					}
				}
			}

			// Searh the items for the chosen technologie.
			importComboBox.SelectedItem = null;
			// Each technology has at most one entry, so at most one item matches and receives the
			// shared option check states.
			foreach (ImportItem item in importComboBox.Items)
			{
				if (item.Technologie == selectedImportTechnologie)
				{
					importComboBox.SelectedItem = item;
					((ImportItem)importComboBox.SelectedItem).SetOptionCheckStates(optionCheckStates);
				}
			}

			// Take the first element if no technologie was chosen.
			if (importComboBox.SelectedItem == null &&
				importComboBox.Items.Count > 0)
			{
				// Covers the cases where the remembered or derived technology has no entry in the
				// list, or where the technology is still None.
				importComboBox.SelectedIndex = 0;
			}

			// The remembered folder wins over the preferences entry, which wins over the process's
			// current working directory.
			if (selectedPath == null || selectedPath == string.Empty)
			{
				selectedPath = Preferences.Instance.GetString(Preferences.
					EntryId.DefaultImportExportPath);

				if (selectedPath == null || selectedPath == string.Empty)
				{
					selectedPath = System.IO.Directory.GetCurrentDirectory();
				}
			}
			openFileDialog.InitialDirectory = selectedPath;
		}

		/// <summary>
		/// The filter pairs a localized description with the extension pattern, as required by the
		/// description|pattern format. All selected FileNames go to the helper. Any exception is
		/// logged, shown to the user and turned into a false result, and a cancelled file dialog
		/// also returns false.
		/// </summary>
		private bool ImportBPEL()
		{
			openFileDialog.Filter = CoreResourceHelper.Instance.
				GetStringValue("pm.filedialog.filter.bpel") + "|*.bpel";  //$NON-NLS-1$ //$NON-NLS-2$
			// With multiselect on, FileName is the first selected file, so selectedPath becomes
			// that file's folder.
			openFileDialog.Multiselect = (this.importType != ImportHelper.ImportType.Diagram); //Only activate multiselect for pools, pool mDefinitions or activities
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				selectedPath = System.IO.Path.GetDirectoryName(openFileDialog.FileName);

				try
				{
					ImportHelper importHelper = new ImportHelper();
					return importHelper.ImportBpel(this.importType, importImplementations, openFileDialog.FileNames);
				}
				catch (Exception e)
				{
					PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
					PMLogger.Instance.DebugLog(e);
					PMLogger.Instance.InfoLog(GetFormResourceString(ERROR_IMPORT_FAILED));
					ExceptionUtil.Instance.ShowException(e, GetFormResourceString(ERROR_IMPORT_FAILED));
				}
			}
			return false;
		}

		private bool ImportXPDL10()
		{
			openFileDialog.Filter = CoreResourceHelper.Instance.
				GetStringValue("pm.filedialog.filter.xpdl") + "|*.xpdl";  //$NON-NLS-1$ //$NON-NLS-2$
			// ImportXpdl10 takes one path, so only FileName is passed.
			openFileDialog.Multiselect = false; //Mus not be multiselect since parameter is a single string
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				selectedPath = System.IO.Path.GetDirectoryName(openFileDialog.FileName);

				try
				{
					ImportHelper importHelper = new ImportHelper();
					return importHelper.ImportXpdl10(this.importType, importImplementations, openFileDialog.FileName);
				}
				catch (Exception e)
				{
					PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
					PMLogger.Instance.DebugLog(e);
					PMLogger.Instance.InfoLog(GetFormResourceString(ERROR_IMPORT_FAILED));
					ExceptionUtil.Instance.ShowException(e, GetFormResourceString(ERROR_IMPORT_FAILED));
				}
			}
			return false;
		}

		/// <summary>
		/// Same flow as ImportXPDL10. In addition, it passes whether the graphical-information
		/// option is checked on the selected item.
		/// </summary>
		private bool ImportXPDL20()
		{
			openFileDialog.Filter = CoreResourceHelper.Instance.
				GetStringValue("pm.filedialog.filter.xpdl") + "|*.xpdl";  //$NON-NLS-1$ //$NON-NLS-2$
			openFileDialog.Multiselect = false; //Mus not be multiselect since parameter is a single string
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				selectedPath = System.IO.Path.GetDirectoryName(openFileDialog.FileName);

				try
				{
					ImportHelper importHelper = new ImportHelper();
					return importHelper.ImportXpdl20(this.importType, importImplementations, openFileDialog.FileName, 
						IsOptionChecked(OptionXPDL20ImportGraphicalInfos));
				}
				catch (Exception e)
				{
					PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
					PMLogger.Instance.DebugLog(e);
					PMLogger.Instance.InfoLog(GetFormResourceString(ERROR_IMPORT_FAILED));
					ExceptionUtil.Instance.ShowException(e, GetFormResourceString(ERROR_IMPORT_FAILED));
				}
			}
			return false;
		}

		/// <summary>
		/// Multiselect is always on here, whatever the import type. Every selected .odx file goes
		/// to ImportXlangs in a single call.
		/// </summary>
		private bool ImportXLANGS()
		{
			openFileDialog.Filter = CoreResourceHelper.Instance.
				GetStringValue("pm.filedialog.filter.odx") + "|*.odx";  //$NON-NLS-1$ //$NON-NLS-2$
			openFileDialog.Multiselect = true;
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				selectedPath = System.IO.Path.GetDirectoryName(openFileDialog.FileName);

				try
				{
					ImportHelper importHelper = new ImportHelper();
					return importHelper.ImportXlangs(this.importType, importImplementations, openFileDialog.FileNames);
				}
				catch (Exception e)
				{
					PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
					PMLogger.Instance.DebugLog(e);
					PMLogger.Instance.InfoLog(GetFormResourceString(ERROR_IMPORT_FAILED));
					ExceptionUtil.Instance.ShowException(e, GetFormResourceString(ERROR_IMPORT_FAILED));
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true as soon as the converter's Import returns without throwing; this path does
		/// not touch importImplementations.
		/// </summary>
		private bool ImportSimpleXml()
		{
			openFileDialog.Filter = CoreResourceHelper.Instance.
				GetStringValue("pm.filedialog.filter.simplexml") + "|*.xml";  //$NON-NLS-1$ //$NON-NLS-2$
			openFileDialog.Multiselect = false;
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				selectedPath = System.IO.Path.GetDirectoryName(openFileDialog.FileName);

				try
				{
					SimpleXmlToVisioConverter.Instance.Import(
						openFileDialog.FileName);

					return true;
				}
				catch (Exception e)
				{
					PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
					PMLogger.Instance.DebugLog(e);
					PMLogger.Instance.InfoLog(GetFormResourceString(ERROR_IMPORT_FAILED));
					ExceptionUtil.Instance.ShowException(e, GetFormResourceString(ERROR_IMPORT_FAILED));
				}
			}
			return false;
		}

		/// <summary>
		/// Converts the chosen workbook into a Visio file and opens it. That document stays open
		/// only long enough for the license check and the optional conversion. It is then marked
		/// saved, so closing it does not prompt, and closed. The method reopens either the
		/// converted temp file or the original output. It returns true whenever no exception is
		/// thrown, even if the generated path does not exist.
		/// </summary>
		private bool ImportExcel()
		{
			openFileDialog.Filter = CoreResourceHelper.Instance.
				GetStringValue("pm.filedialog.filter.xls.xlsx") + "|*.xls;*.xlsx";  //$NON-NLS-1$ //$NON-NLS-2$
			openFileDialog.Multiselect = false;
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				selectedPath = System.IO.Path.GetDirectoryName(openFileDialog.FileName);

				try
				{
					// Lanes are passed only when the lanes option is checked, using the spinner's
					// value of 1 to 1000; otherwise ImportConstants.NoLanes is passed.
					int lanes = ImportConstants.NoLanes;
					if (IsOptionChecked(OptionLanes))
					{
						lanes = Convert.ToInt32(numericUpDownLanes.Value);
					}

					ExcelImportDocument excelDocument = new ExcelImportDocument(
						VisioApplication.IsVisio2007OrHigher(),
						openFileDialog.FileName, lanes, IconHelper.Instance.GetIcon(), false);
					
					string path = excelDocument.Import();

					if (System.IO.File.Exists(path))
					{
						Document visioDocument = VisioApplication.Instance.Documents.Open(path);
						AddinLicenseHelper.Instance.CheckLicense(this, FunctionGraceCounters.
							Function.Import);

						string tempFilename = null;
						if (IsOptionChecked(OptionConvert))
						{
							// Convert the drawing.
							tempFilename = new DiagramConverter().ConvertDrawing(visioDocument);
						}

						visioDocument.Saved = true;
						visioDocument.Close();

						// Open new file with conversion result.
						if (IsOptionChecked(OptionConvert))
						{
							// If conversion produced no file, nothing is reopened, because the
							// unconverted document was closed above.
							if (tempFilename != null && System.IO.File.Exists(tempFilename))
							{
								VisioApplication.Instance.Documents.Open(tempFilename);
							}
						}
						else
						{
							VisioApplication.Instance.Documents.Open(path);
						}
					}
					return true;
				}
				catch (Exception e)
				{
					PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
					PMLogger.Instance.DebugLog(e);
					PMLogger.Instance.InfoLog(GetFormResourceString(ERROR_IMPORT_FAILED));
					ExceptionUtil.Instance.ShowException(e, GetFormResourceString(ERROR_IMPORT_FAILED));
				}
			}
			return false;
		}

		/// <summary>
		/// Like ImportExcel, but it creates a separate invisible Visio instance and passes it to
		/// the converter. The generated document is opened in the add-in's own Visio instance and,
		/// unlike the Excel path, it is not closed before the result is reopened. Any exception is
		/// logged with a single Log call.
		/// </summary>
		private bool ImportPowerPoint()
		{
			openFileDialog.Filter = CoreResourceHelper.Instance.
				GetStringValue("pm.filedialog.filter.ppt.pps.pptx.ppsx") + "|*.ppt;*.pps;*.pptx;*.ppsx";  //$NON-NLS-1$ //$NON-NLS-2$
			openFileDialog.Multiselect = false;
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				selectedPath = System.IO.Path.GetDirectoryName(openFileDialog.FileName);

				try
				{
					PowerPointImportDocument pptDocument = new PowerPointImportDocument(
						VisioApplication.IsVisio2007OrHigher(),
						openFileDialog.FileName, IconHelper.Instance.GetIcon(), false);
					
					string path = pptDocument.Import();

					if (System.IO.File.Exists(path))
					{
						InvisibleApp visioApp = new InvisibleAppClass(); // Own Visio process.
						try
						{

						// Open new Visio image.
						Document visioDocument = VisioApplication.Instance.Documents.Open(path);
						AddinLicenseHelper.Instance.CheckLicense(this, FunctionGraceCounters.
							Function.Import);

						string tempFilename = null;
						if (IsOptionChecked(OptionConvert))
						{
							// Convert the drawing.
							tempFilename = new DiagramConverter().ConvertDrawing(visioApp, visioDocument);
						}

						// Open new file with conversion result.
						if (IsOptionChecked(OptionConvert))
						{
							if (tempFilename != null && System.IO.File.Exists(tempFilename))
							{
								VisioApplication.Instance.Documents.Open(tempFilename);
							}
						}
						else
						{
							VisioApplication.Instance.Documents.Open(path);
						}
						}
						finally
						{
							// The converter quits the process itself.
							if (!IsOptionChecked(OptionConvert))
							{
								visioApp.Quit();
							}
						}
					}
					return true;
				}
				catch (Exception e)
				{
					PMLogger.Instance.Log(e);
					PMLogger.Instance.InfoLog(GetFormResourceString(ERROR_IMPORT_FAILED));
					ExceptionUtil.Instance.ShowException(e, GetFormResourceString(ERROR_IMPORT_FAILED));
				}
			}
			return false;
		}

		/// <summary>
		/// Selecting Word makes Import return false; Init never adds a Word entry.
		/// </summary>
		private bool ImportWord()
		{
			return false;
		}

		/// <summary>
		/// Runs on every selection or option change. The tree is refilled from the selected
		/// provider, and the lane label and spinner are visible only while the lanes option is
		/// checked. For example, checking lanes on the Excel entry raises OptionChanged and reveals
		/// the spinner.
		/// </summary>
		private void UpdateControls()
		{
			// Update options.
			if (importComboBox.SelectedItem is OptionItemProvider)
			{
				boolOptionTreeView.AddOptions((OptionItemProvider) importComboBox.SelectedItem);
			}
			else
			{
				boolOptionTreeView.ClearOptions();
			}

			// Check for lane options.
			bool lanesChecked = IsOptionChecked(OptionLanes);
			labelLanes.Visible = lanesChecked;
			numericUpDownLanes.Visible = lanesChecked;
		}

		/// <summary>
		/// False when no ImportItem is selected, so option checks are safe to call with an empty
		/// list.
		/// </summary>
		private bool IsOptionChecked(int optionId)
		{
			return importComboBox.SelectedItem is ImportItem && ((ImportItem)importComboBox.SelectedItem).IsOptionChecked(optionId);
		}

		/// <summary>
		/// For a Diagram import the dialog only closes with OK and does not call Import itself;
		/// Import is public and can be run after the dialog has closed. For other import types, the
		/// dialog result reports whether Import succeeded.
		/// </summary>
		private void buttonImport_Click(object sender, System.EventArgs e)
		{
			if (this.importType == ImportHelper.ImportType.Diagram || this.Import())
			{
				DialogResult = DialogResult.OK;
			}
			else
			{
				DialogResult = DialogResult.Cancel;
			}
		}

		/// <summary>
		/// Sends the selection to the one matching per-format method and returns its result. It
		/// returns false when nothing is selected or when the technology is None.
		/// </summary>
		public bool Import()
		{
			if (importComboBox.SelectedItem is ImportItem)
			{
				if (IsBPELImport())
				{
					return ImportBPEL();
				}
				else if (IsXPDL10Import())
				{
					return ImportXPDL10();
				}
				else if (IsXPDL20Import())
				{
					return ImportXPDL20();
				}
				else if (IsXLANGSImport())
				{
					return ImportXLANGS();
				}
				else if (IsSimpleXmlImport())
				{
					return ImportSimpleXml();
				}
				else if (IsExcelImport())
				{
					return ImportExcel();
				}
				else if (IsPowerPointImport())
				{
					return ImportPowerPoint();
				}
				else if (IsWordImport())
				{
					return ImportWord();
				}
			}
			return false;
		}

		/// <summary>
		/// Each Is…Import check repeats the type test, so it is false rather than throwing when the
		/// selection is empty.
		/// </summary>
		private bool IsBPELImport()
		{
			return importComboBox.SelectedItem is ImportItem && 
				((ImportItem)importComboBox.SelectedItem).Technologie == ImportItem.ImportTechnologie.BPEL;
		}

		private bool IsXPDL10Import()
		{
			return importComboBox.SelectedItem is ImportItem && 
				((ImportItem)importComboBox.SelectedItem).Technologie == ImportItem.ImportTechnologie.XPDL10;
		}

		private bool IsXPDL20Import()
		{
			return importComboBox.SelectedItem is ImportItem && 
				((ImportItem)importComboBox.SelectedItem).Technologie == ImportItem.ImportTechnologie.XPDL20;
		}

		private bool IsXLANGSImport()
		{
			return importComboBox.SelectedItem is ImportItem && 
				((ImportItem)importComboBox.SelectedItem).Technologie == ImportItem.ImportTechnologie.XLANGS;
		}

		private bool IsSimpleXmlImport()
		{
			return importComboBox.SelectedItem is ImportItem && 
				((ImportItem)importComboBox.SelectedItem).Technologie == ImportItem.ImportTechnologie.SimpleXml;
		}

		private bool IsExcelImport()
		{
			return importComboBox.SelectedItem is ImportItem && 
				((ImportItem)importComboBox.SelectedItem).Technologie == ImportItem.ImportTechnologie.Excel;
		}

		private bool IsPowerPointImport()
		{
			return importComboBox.SelectedItem is ImportItem && 
				((ImportItem)importComboBox.SelectedItem).Technologie == ImportItem.ImportTechnologie.PowerPoint;
		}

		private bool IsWordImport()
		{
			return importComboBox.SelectedItem is ImportItem && 
				((ImportItem)importComboBox.SelectedItem).Technologie == ImportItem.ImportTechnologie.Word;
		}

		/// <summary>
		/// The technology is saved on every close, OK or Cancel, so the next dialog skips
		/// derivation in RestoreSettings and reselects it.
		/// </summary>
		private void ImportForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (SelectedItem != null)
			{
				selectedImportTechnologie = SelectedItem.Technologie; // remember selecteted technologie
			}
		}

		#region Command handlers

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			// Opens a fixed help topic id through the document helper.
			VisioDocumentHelper.ShowHelpTopic(22350); // very import.htm
		}
		#endregion

		#region Static methods
		/// <summary>
		/// A count above zero is formatted into the completion text. Zero or a negative count shows
		/// the empty-import warning instead.
		/// </summary>
		public static void ShowImportCompleteMessage(Control callingControl, int importedProcessesCount)
		{
			if (importedProcessesCount > 0)
			{
				MessageBox.Show((IWin32Window) callingControl, string.Format(CoreResourceHelper.
					Instance.GetStringValueOrEmpty("pm.import.complete"), importedProcessesCount),  //$NON-NLS-1$
					CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.import")); //$NON-NLS-1$
			}
			else
			{
				MessageBox.Show((IWin32Window) callingControl, CoreResourceHelper.Instance.
					GetStringValueOrEmpty("pm.import.empty"), CoreResourceHelper.Instance.
					GetStringValueOrEmpty("pm.import"), MessageBoxButtons.OK, MessageBoxIcon.Warning); //$NON-NLS-1$ //$NON-NLS-2$
			}
		}
		#endregion

		private void importComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateControls();
		}

		/// <summary>
		/// The option tree's change event is wired here, so toggling an option refreshes lane
		/// visibility straight away.
		/// </summary>
		private void boolOptionTreeView_OptionChanged(int optionId, bool selected)
		{
			UpdateControls();
		}

		#region Implementation of ILicenseChangedHandler

		/// <summary>
		/// When the license changes, the main menus and toolbars are rebuilt; the combo entries of
		/// an open dialog are not rebuilt.
		/// </summary>
		public void LicenseChanged(bool force)
		{
			// Recreate main menus and toolbars.
			VisioMenu.Instance.CreateMainMenusAndToolbars();
		}

		/// <summary>
		/// Required by ILicenseChangedHandler; nothing is done when the license continues.
		/// </summary>
		public void LicenseContinue(bool force)
		{ }

		#endregion

		#region ImportItem class

		/// <summary>
		/// One combo entry: a technology plus display text, with option nodes inherited from
		/// OptionItemProvider. The private constructor forces creation through Make.
		/// </summary>
		private class ImportItem : OptionItemProvider
		{
			/// <summary>
			/// None marks that no technology is remembered or selected; it is never given to an
			/// entry.
			/// </summary>
			public enum ImportTechnologie
			{
				None,
				BPEL,
				XPDL10,
				XPDL20,
				XLANGS,
				SimpleXml,
				Excel,
				PowerPoint,
				Word
			}

			private ImportTechnologie importTechnologie;
			private string text;

			private ImportItem()
			{ }

			public static ImportItem Make(ImportTechnologie importTechnologie, string text)
			{
				ImportItem item = new ImportItem();
				item.importTechnologie = importTechnologie;
				item.text = text;
				return item;
			}

			public ImportTechnologie Technologie
			{
				get
				{
					return importTechnologie;
				}
			}

			/// <summary>
			/// The combo box shows this value as the entry's label, which is the localized text
			/// passed to Make.
			/// </summary>
			public override string ToString()
			{
				return text;
			}
		}
		#endregion
	}
}
