/*
 * A dialog for editing a report definition (RPReport) and then saving it. The constructor builds
 * and localizes the controls and fills the grouping list from GroupingRegistry. Init must run
 * before the dialog is shown: it copies the report's settings into the controls and hands the
 * report's table to the attribute chooser. The Filter, Sort and Format buttons open sub-dialogs
 * that work on the same report or table. OK writes the control values back onto the report and
 * opens the save dialog, and this form closes with OK only if that dialog returns OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Addin.Reporting.Grouping;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Reporting;
using PelvoLin.ProcessModeler.Addin.ImageLists;

namespace PelvoLin.ProcessModeler.Addin.Reporting {
	/// <summary>
	/// Dialogbox to create a new report definition.
	/// </summary>
	public class ReportDefinitionForm : Form, ILocalizableForm {
		/// <summary>
		/// Disposed in Dispose together with the designer container.
		/// </summary>
		private ReportingImageList reportingImageList = new ReportingImageList();
		private PelvoLin.ProcessModeler.Addin.Preference.UserView userView;

		/// <summary>
		/// Set by Init and null before it; UpdateControls and every button handler read it.
		/// </summary>
		private RPReport report;
		/// <summary>
		/// Not used here except to be passed on to the save dialog.
		/// </summary>
		private ReportsCollection reportsCollection;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonFilter;
		private System.Windows.Forms.Button buttonSort;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox comboBoxGroupBy;
		private System.Windows.Forms.Button buttonFormat;
		private System.Windows.Forms.ImageList buttonImageList;
		private System.Windows.Forms.CheckBox checkBoxOnlyVisibleLayers;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.CheckBox checkBoxFullQualifiedNames;
		private System.Windows.Forms.CheckBox checkBoxExportHyperlinks;
		private ChooseAttributeControl chooseAttributeControl;
		private System.Windows.Forms.Panel panel3;

		#region ILocalizableForm implementation

		/// <summary>
		/// Returns the base name of the ResourceManager.ATTENTION Format has to begin with the same Name like the form!
		/// </summary>
		public string ResourceManagerBaseName {
			// LocalizeResources in the constructor uses this name, so it must match the embedded
			// resource name of this form.
			get { return "PelvoLin.ProcessModeler.Addin.Reporting.Resources.ReportDefinitionForm"; }
		}

		/// <summary>
		/// Returns the components with additional controls to localize.
		/// </summary>
		public IContainer Components {
			// Lets localization reach designer components, such as the tooltip, that are not in
			// Controls.
			get { return this.components; }
		}
		#endregion

		public ReportDefinitionForm(PelvoLin.ProcessModeler.Addin.Preference.UserView userView) {
			this.userView = userView;

			// Must run before localizing, because LocalizeResources works on the controls this
			// creates.
			InitializeComponent();

			IconHelper.Instance.HandleEditionSensitivity(this);
			FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());

			// Only fills the list; Init chooses the selected entry from the report.
			this.comboBoxGroupBy.DataSource = GroupingRegistry.Instance.Groupings;
		}

		/// <summary>
		/// Initialize the view.
		/// </summary>
		/// <param name="rpReport">Report definition to edit/view.</param>
		/// <param name="rpCollection"></param>
		public void Init(RPReport rpReport, ReportsCollection rpCollection) {
			this.report = rpReport;
			this.reportsCollection = rpCollection;

			this.chooseAttributeControl.Init(this.report.Table, userView, false);

			// The report stores the grouping by name (see buttonOK_Click), so it is looked up
			// again in the registry here.
			this.comboBoxGroupBy.SelectedItem = GroupingRegistry.Instance.GetGrouping(this.report.Grouping);
			this.checkBoxOnlyVisibleLayers.Checked = this.report.OnlyVisibleLayers;

			this.checkBoxFullQualifiedNames.Checked = this.report.Table.FullQualifiedColumnNames;

			this.checkBoxExportHyperlinks.Checked = this.report.Table.ExportHyperlinks;

			// Sets the initial button states from the table's current column count.
			UpdateControls();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
				// Runs only when components is not null.
				this.reportingImageList.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportDefinitionForm));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.panel3 = new System.Windows.Forms.Panel();
			this.buttonImageList = new System.Windows.Forms.ImageList(this.components);
			this.buttonFilter = new System.Windows.Forms.Button();
			this.buttonSort = new System.Windows.Forms.Button();
			this.checkBoxFullQualifiedNames = new System.Windows.Forms.CheckBox();
			this.label4 = new System.Windows.Forms.Label();
			this.checkBoxOnlyVisibleLayers = new System.Windows.Forms.CheckBox();
			this.comboBoxGroupBy = new System.Windows.Forms.ComboBox();
			this.buttonFormat = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.checkBoxExportHyperlinks = new System.Windows.Forms.CheckBox();
			this.chooseAttributeControl = new ChooseAttributeControl();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.toolTip.SetToolTip(this.buttonCancel, resources.GetString("buttonCancel.ToolTip"));
			// 
			// buttonHelp
			// 
			resources.ApplyResources(this.buttonHelp, "buttonHelp");
			this.buttonHelp.Name = "buttonHelp";
			this.toolTip.SetToolTip(this.buttonHelp, resources.GetString("buttonHelp.ToolTip"));
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.toolTip.SetToolTip(this.buttonOK, resources.GetString("buttonOK.ToolTip"));
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// panel3
			// 
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Name = "panel3";
			// 
			// buttonImageList
			// 
			this.buttonImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("buttonImageList.ImageStream")));
			this.buttonImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.buttonImageList.Images.SetKeyName(0, "");
			this.buttonImageList.Images.SetKeyName(1, "");
			this.buttonImageList.Images.SetKeyName(2, "");
			this.buttonImageList.Images.SetKeyName(3, "");
			// 
			// buttonFilter
			// 
			resources.ApplyResources(this.buttonFilter, "buttonFilter");
			this.buttonFilter.Name = "buttonFilter";
			this.toolTip.SetToolTip(this.buttonFilter, resources.GetString("buttonFilter.ToolTip"));
			this.buttonFilter.Click += new System.EventHandler(this.buttonFilter_Click);
			// 
			// buttonSort
			// 
			resources.ApplyResources(this.buttonSort, "buttonSort");
			this.buttonSort.Name = "buttonSort";
			this.toolTip.SetToolTip(this.buttonSort, resources.GetString("buttonSort.ToolTip"));
			this.buttonSort.Click += new System.EventHandler(this.buttonSort_Click);
			// 
			// checkBoxFullQualifiedNames
			// 
			resources.ApplyResources(this.checkBoxFullQualifiedNames, "checkBoxFullQualifiedNames");
			this.checkBoxFullQualifiedNames.Name = "checkBoxFullQualifiedNames";
			this.toolTip.SetToolTip(this.checkBoxFullQualifiedNames, resources.GetString("checkBoxFullQualifiedNames.ToolTip"));
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// checkBoxOnlyVisibleLayers
			// 
			resources.ApplyResources(this.checkBoxOnlyVisibleLayers, "checkBoxOnlyVisibleLayers");
			this.checkBoxOnlyVisibleLayers.Name = "checkBoxOnlyVisibleLayers";
			this.toolTip.SetToolTip(this.checkBoxOnlyVisibleLayers, resources.GetString("checkBoxOnlyVisibleLayers.ToolTip"));
			// 
			// comboBoxGroupBy
			// 
			resources.ApplyResources(this.comboBoxGroupBy, "comboBoxGroupBy");
			this.comboBoxGroupBy.Name = "comboBoxGroupBy";
			this.toolTip.SetToolTip(this.comboBoxGroupBy, resources.GetString("comboBoxGroupBy.ToolTip"));
			// 
			// buttonFormat
			// 
			resources.ApplyResources(this.buttonFormat, "buttonFormat");
			this.buttonFormat.Name = "buttonFormat";
			this.toolTip.SetToolTip(this.buttonFormat, resources.GetString("buttonFormat.ToolTip"));
			this.buttonFormat.Click += new System.EventHandler(this.buttonFormat_Click);
			// 
			// checkBoxExportHyperlinks
			// 
			resources.ApplyResources(this.checkBoxExportHyperlinks, "checkBoxExportHyperlinks");
			this.checkBoxExportHyperlinks.Name = "checkBoxExportHyperlinks";
			this.toolTip.SetToolTip(this.checkBoxExportHyperlinks, resources.GetString("checkBoxExportHyperlinks.ToolTip"));
			// 
			// chooseAttributeControl
			// 
			resources.ApplyResources(this.chooseAttributeControl, "chooseAttributeControl");
			this.chooseAttributeControl.Name = "chooseAttributeControl";
			this.chooseAttributeControl.ColumnAdded += new ChooseAttributeControl.ColumnAddedEvent(this.chooseAttributeControl_ColumnAdded);
			this.chooseAttributeControl.ColumnRemoved += new ChooseAttributeControl.ColumnRemovedEvent(this.chooseAttributeControl_ColumnRemoved);
			this.chooseAttributeControl.ElementChanged += new ChooseAttributeControl.SelectedElementChanged(this.chooseAttributeControl_ElementChanged);
			this.chooseAttributeControl.AfterStateChanged += new ChooseAttributeControl.CheckboxStateChanged(this.chooseAttributeControl_AfterStateChanged);
			this.chooseAttributeControl.AfterTargetSelect += new ChooseAttributeControl.TargetTreeViewAfterSelect(this.chooseAttributeControl_AfterTargetSelect);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.chooseAttributeControl);
			this.Controls.Add(this.checkBoxExportHyperlinks);
			this.Controls.Add(this.buttonFormat);
			this.Controls.Add(this.comboBoxGroupBy);
			this.Controls.Add(this.checkBoxOnlyVisibleLayers);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.buttonFilter);
			this.Controls.Add(this.buttonSort);
			this.Controls.Add(this.checkBoxFullQualifiedNames);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ReportDefinitionForm";
			this.ResumeLayout(false);

		}
		#endregion

		#region EventHandler

		/// <summary>
		/// Update the button state depending on the displayed columns.
		/// </summary>
		private void UpdateControls() {
			// With 0 columns, OK, Sort and Format are disabled and Filter stays enabled; after one
			// column is added, all three become enabled.
			this.buttonOK.Enabled = this.report.Table.Columns.Count > 0;
			this.buttonSort.Enabled = this.report.Table.Columns.Count > 0;
			this.buttonFormat.Enabled = this.report.Table.Columns.Count > 0;
		}

		/// <summary>
		/// Show filter form.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonFilter_Click(object sender, EventArgs e) {
			FilterForm form = new FilterForm(this.userView);
			// Passes the chooser's current selection and display options so the filter form opens
			// with the same attribute view.
			form.Init(report, chooseAttributeControl.AttributeSelectedIndex, chooseAttributeControl.ShowAllElements, chooseAttributeControl.ShowAllAttributes, chooseAttributeControl.SortAplhabetical);

			if (form.ShowDialog() == DialogResult.OK) {
				// The query is replaced only on OK; cancelling keeps the previous query.
				report.Query = form.GetQuery();
			}
			form.Dispose();
		}

		/// <summary>
		/// Show sort form.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonSort_Click(object sender, EventArgs e) {
			SortForm form = new SortForm();
			form.Init(this.report.Table);

			// The result is not checked, and the chooser's column list is refreshed either way so
			// that it shows the table's current state.
			form.ShowDialog();
			form.Dispose();

			this.chooseAttributeControl.UpdateColumnList (0);
		}

		/// <summary>
		/// Show format form.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonFormat_Click(object sender, EventArgs e) {
			FormatForm form = new FormatForm();
			form.Init(this.report.Table);

			form.ShowDialog();
			form.Dispose();
		}


		/// <summary>
		/// Save report definition in user preferences.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonOK_Click(object sender, EventArgs e) {
			// Stored as the grouping's Name, which Init resolves again with GetGrouping.
			this.report.Grouping = ((Grouping.Grouping)this.comboBoxGroupBy.SelectedItem).Name;
			this.report.OnlyVisibleLayers = this.checkBoxOnlyVisibleLayers.Checked;

			this.report.Table.FullQualifiedColumnNames = this.checkBoxFullQualifiedNames.Checked;
			this.report.Table.ExportHyperlinks = this.checkBoxExportHyperlinks.Checked;

			// The values are already written to the report at this point, even if the save dialog
			// is later cancelled and this form stays open.
			SaveReportDefinitionForm saveReportDefinitionForm = new SaveReportDefinitionForm();
			saveReportDefinitionForm.Init(this.report, this.reportsCollection);

			if (saveReportDefinitionForm.ShowDialog() == DialogResult.OK) {
				// Setting DialogResult on a modal form closes it.
				this.DialogResult = DialogResult.OK;
			}
			saveReportDefinitionForm.Dispose();
		}

		/// <summary>
		/// Display help for this dialog.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonHelp_Click(object sender, EventArgs e) {
			VisioDocumentHelper.ShowHelpTopic((int)IconHelper.ProcessModelerHelpTopic.Reportdefinition);
		}
		#endregion


		#region ChooseAttributeControl Event Handler
		
		/// <summary>
		/// All five chooser events only rerun UpdateControls, so the button states follow the
		/// column count as the user edits the columns.
		/// </summary>
		private void chooseAttributeControl_ColumnAdded() {
			UpdateControls();
		}

		private void chooseAttributeControl_ColumnRemoved() {
			UpdateControls();
		}

		private void chooseAttributeControl_ElementChanged() {
			UpdateControls();
		}

		private void chooseAttributeControl_AfterTargetSelect() {
			UpdateControls();
		}

		private void chooseAttributeControl_AfterStateChanged() {
			UpdateControls();
		}

		#endregion
	}
}
