/*
 * Manages the saved report definitions of a Visio document and lets the user add, edit, delete and
 * run them. The constructor loads a ReportsCollection from the document's reporting helper and
 * builds two list columns. Init must then be called with the selected elements, a caption and a
 * logical id: it registers the selection with RPTargetRegistry and fills the list. Each row keeps
 * its RPReports container in Tag, so Create, Edit and Delete act on that container by the row's
 * report name. One shared RPReport is the working copy for the dialogs, and a changed flag decides
 * whether OK saves and whether Cancel asks first.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Reporting;
using PelvoLin.ProcessModeler.Core.Reporting.Target;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Reporting
{
    public class ReportForm : Form, ILocalizableForm
    {
        /// <summary>
        /// Passed to CreateForm, and the source of the reporting helper that the collection is
        /// built on.
        /// </summary>
        private readonly VisioDocument visioDocument;
        /// <summary>
        /// Holds every ReportsItem with its RPReports. It is loaded once in the constructor and
        /// saved only from buttonOK_Click.
        /// </summary>
        private readonly ReportsCollection reportsCollection;
        /// <summary>
        /// Set by Init and null until Init runs. It is forwarded to CreateForm as given.
        /// </summary>
        private System.Collections.ICollection elements;
        /// <summary>
        /// Logical id from Init, forwarded to CreateForm when a report is run.
        /// </summary>
        private string logicalId;
        /// <summary>
        /// Set by every successful add, change or remove. OK saves only when it is true, and Cancel
        /// asks for confirmation only when it is true.
        /// </summary>
        private bool definitionsChanged;
        /// <summary>
        /// Working report reused by New, Edit and Create. It is reset, or given the selected stored
        /// definition through Import, before each dialog, and after an OK it is passed to AddReport
        /// or ChangeReport.
        /// </summary>
        private RPReport report = new RPReport();

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        private Button buttonNew;
        private Button buttonDelete;
        private Button buttonEdit;
        private ListView reportsListView;
        private Button buttonHelp;
        private Button buttonOK;
        private SaveFileDialog saveFileDialog;
        private Button buttonCreate;
        private Button buttonCancel;
        private ToolTip toolTip;
        private Panel panel3;

        /// <summary>
        /// The collection is created before InitializeComponent and loaded after localization. The
        /// list stays empty until Init calls UpdateReportList.
        /// </summary>
        public ReportForm (VisioDocument visioDocument)
        {
            this.visioDocument = visioDocument;
            this.reportsCollection = new ReportsCollection (this.visioDocument.ReportingHelper);
            //
            // Required for Win Form Designer support
            //
            InitializeComponent ();
            IconHelper.Instance.HandleEditionSensitivity(this);
            FormHelper.Instance.LocalizeResources (this, System.Reflection.Assembly.GetExecutingAssembly ());

            this.reportsCollection.Load ();
            // Column 0 shows the report name and column 1 the ReportsItem text. Edit later reads
            // column 1 back as the report's location.
            this.reportsListView.Columns.Add (CoreResourceHelper.Instance.GetStringValue ("pm.reporting.reportlist.column.reportdefinition"), 100, HorizontalAlignment.Left);
            this.reportsListView.Columns.Add (CoreResourceHelper.Instance.GetStringValue ("pm.reporting.reportlist.column.location") ,100, HorizontalAlignment.Left);
            // Both columns exist by now, so the width can be split between them.
            this.UpdateColumnSize ();
        }

        #region Implementation of ILocalizableForm
        /// <summary>
        /// Base name returned to ILocalizableForm callers as this form's resource set.
        /// </summary>
        public string ResourceManagerBaseName
        {
            get
            {
                return "PelvoLin.ProcessModeler.Addin.Reporting.Resources.ReportForm";
            }
        }

        public IContainer Components
        {
            get
            {
                return this.components;
            }
        }
        #endregion

        /// <summary>
        /// Must be called after construction and before the form is shown. The elements are
        /// registered before the list is built. The list is rebuilt with no preferred row, so the
        /// first row is selected whenever any definition exists.
        /// </summary>
        public void Init (System.Collections.ICollection elements, string caption, string logicalId)
        {
            this.elements = elements;
            this.Text = caption;
            this.logicalId = logicalId;
            RPTargetRegistry.Instance.SetSelectedObjects (elements);

            this.UpdateReportList (null, null);
            this.UpdateControls ();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose (bool disposing)
        {
            if (disposing)
            {
                // Disposing the container also disposes the ToolTip, because the ToolTip was
                // created with this container.
                if (components != null)
                {
                    components.Dispose ();
                }
            }
            base.Dispose (disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent ()
        {
            this.components = new System.ComponentModel.Container ();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (ReportForm));
            this.panel3 = new System.Windows.Forms.Panel ();
            this.buttonNew = new System.Windows.Forms.Button ();
            this.buttonDelete = new System.Windows.Forms.Button ();
            this.buttonEdit = new System.Windows.Forms.Button ();
            this.reportsListView = new System.Windows.Forms.ListView ();
            this.buttonHelp = new System.Windows.Forms.Button ();
            this.buttonOK = new System.Windows.Forms.Button ();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog ();
            this.buttonCreate = new System.Windows.Forms.Button ();
            this.buttonCancel = new System.Windows.Forms.Button ();
            this.toolTip = new System.Windows.Forms.ToolTip (this.components);
            this.SuspendLayout ();
            // 
            // panel3
            // 
            this.panel3.AccessibleDescription = null;
            this.panel3.AccessibleName = null;
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.BackgroundImage = null;
            this.panel3.Font = null;
            this.panel3.Name = "panel3";
            this.toolTip.SetToolTip(this.panel3, resources.GetString("panel3.ToolTip"));
            // 
            // buttonNew
            // 
            this.buttonNew.AccessibleDescription = null;
            this.buttonNew.AccessibleName = null;
            resources.ApplyResources(this.buttonNew, "buttonNew");
            this.buttonNew.BackgroundImage = null;
            this.buttonNew.Font = null;
            this.buttonNew.Name = "buttonNew";
            this.toolTip.SetToolTip(this.buttonNew, resources.GetString("buttonNew.ToolTip"));
            this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.AccessibleDescription = null;
            this.buttonDelete.AccessibleName = null;
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.BackgroundImage = null;
            this.buttonDelete.Font = null;
            this.buttonDelete.Name = "buttonDelete";
            this.toolTip.SetToolTip(this.buttonDelete, resources.GetString("buttonDelete.ToolTip"));
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // buttonEdit
            // 
            this.buttonEdit.AccessibleDescription = null;
            this.buttonEdit.AccessibleName = null;
            resources.ApplyResources(this.buttonEdit, "buttonEdit");
            this.buttonEdit.BackgroundImage = null;
            this.buttonEdit.Font = null;
            this.buttonEdit.Name = "buttonEdit";
            this.toolTip.SetToolTip(this.buttonEdit, resources.GetString("buttonEdit.ToolTip"));
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // reportsListView
            // 
            this.reportsListView.AccessibleDescription = null;
            this.reportsListView.AccessibleName = null;
            resources.ApplyResources(this.reportsListView, "reportsListView");
            this.reportsListView.BackgroundImage = null;
            this.reportsListView.Font = null;
            this.reportsListView.FullRowSelect = true;
            this.reportsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.reportsListView.HideSelection = false;
            this.reportsListView.Name = "reportsListView";
            // Ascending sorting orders the rows by their report-name text.
            this.reportsListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.toolTip.SetToolTip(this.reportsListView, resources.GetString("reportsListView.ToolTip"));
            this.reportsListView.UseCompatibleStateImageBehavior = false;
            this.reportsListView.View = System.Windows.Forms.View.Details;
            // Double-clicking a row runs the same handler as the Create button. With several rows
            // selected, that handler does nothing.
            this.reportsListView.DoubleClick += new System.EventHandler(this.buttonCreate_Click);
            this.reportsListView.SelectedIndexChanged += new System.EventHandler(this.reportsListView_SelectedIndexChanged);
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
            // buttonOK
            // 
            this.buttonOK.AccessibleDescription = null;
            this.buttonOK.AccessibleName = null;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.BackgroundImage = null;
            this.buttonOK.Font = null;
            this.buttonOK.Name = "buttonOK";
            this.toolTip.SetToolTip(this.buttonOK, resources.GetString("buttonOK.ToolTip"));
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // saveFileDialog
            // 
            resources.ApplyResources(this.saveFileDialog, "saveFileDialog");
            // 
            // buttonCreate
            // 
            this.buttonCreate.AccessibleDescription = null;
            this.buttonCreate.AccessibleName = null;
            resources.ApplyResources(this.buttonCreate, "buttonCreate");
            this.buttonCreate.BackgroundImage = null;
            this.buttonCreate.Font = null;
            this.buttonCreate.Name = "buttonCreate";
            this.toolTip.SetToolTip(this.buttonCreate, resources.GetString("buttonCreate.ToolTip"));
            this.buttonCreate.Click += new System.EventHandler(this.buttonCreate_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.AccessibleDescription = null;
            this.buttonCancel.AccessibleName = null;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.BackgroundImage = null;
            // This value is replaced inside buttonCancel_Click, which may set None to keep the
            // form open.
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Font = null;
            this.buttonCancel.Name = "buttonCancel";
            this.toolTip.SetToolTip(this.buttonCancel, resources.GetString("buttonCancel.ToolTip"));
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // ReportForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonCreate);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.reportsListView);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.buttonNew);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.panel3);
            this.Font = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReportForm";
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.Resize += new System.EventHandler(this.ReportForm_Resize);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Rebuilds every row from the collection, one row per report name in each ReportsItem. A
        /// row is reselected only when both its ReportsItem and its name match the arguments, so
        /// after a rename the new name must be passed. If nothing matches, or nulls are passed, the
        /// first row is selected. An empty collection leaves the list empty with nothing selected.
        /// </summary>
        private void UpdateReportList (ReportsItem selectedReportsItem, string selectedReportName)
        {
            this.reportsListView.Items.Clear ();
            foreach (ReportsItem reportsItem in this.reportsCollection.ReportsItems)
            {
                foreach (string name in reportsItem.Reports.GetReportNames)
                {
                    ListViewItem listViewItem = new ListViewItem (name);
                    listViewItem.SubItems.Add (reportsItem.ToString ());
                    listViewItem.Tag = reportsItem.Reports;
                    this.reportsListView.Items.Add (listViewItem);

                    // The ReportsItem is compared by reference, so a report with the same name at
                    // another location is not selected.
                    if ((reportsItem == selectedReportsItem) && (name.Equals (selectedReportName)))
                    {
                        listViewItem.Selected = true;
                    }
                }
            }

            if ((this.reportsListView.SelectedItems.Count == 0) && (this.reportsListView.Items.Count > 0))
            {
                this.reportsListView.Items[0].Selected = true;
            }
        }

        /// <summary>
        /// Create and Edit need exactly one row, while Delete accepts any non-empty selection. With
        /// nothing selected, all three buttons are disabled.
        /// </summary>
        private void UpdateControls ()
        {
            this.buttonCreate.Enabled = (this.reportsListView.SelectedItems.Count == 1);
            this.buttonEdit.Enabled = (this.reportsListView.SelectedItems.Count == 1);
            this.buttonDelete.Enabled = (this.reportsListView.SelectedItems.Count >= 1);
        }

        /// <summary>
        /// Splits the list's client width evenly. For example, a width of 401 gives each column
        /// (int)200.5 = 200. The count check skips the resize while the list has no columns.
        /// </summary>
        private void UpdateColumnSize ()
        {
            if (this.reportsListView.Columns.Count > 0)
            {
                int columnWidth = (int) (this.reportsListView.ClientSize.Width * 0.5);
                this.reportsListView.Columns[0].Width = columnWidth;
                this.reportsListView.Columns[1].Width = columnWidth;
            }
        }

        /// <summary>
        /// Runs the selected definition. The stored report is imported into the shared report,
        /// which a modal CreateForm receives together with the elements and logical id from Init.
        /// Nothing happens unless exactly one row is selected and its container still holds that
        /// name. The CreateForm result is not checked, and the form is disposed as soon as it
        /// closes.
        /// </summary>
        private void buttonCreate_Click (object sender, EventArgs e)
        {
            ListViewItem selectedItem = this.GetSelectedReportDefinitionItem ();
            if (selectedItem != null && selectedItem.Tag is RPReports && ((RPReports) selectedItem.Tag).ReportNameExists (selectedItem.Text))
            {
                this.report.Import (((RPReports) selectedItem.Tag).GetReport (selectedItem.Text));

                CreateForm createForm = new CreateForm (this.visioDocument);
                createForm.Init (this.report, this.elements, this.logicalId);
                createForm.ShowDialog ();
                createForm.Dispose ();
            }
        }

        /// <summary>
        /// Starts from a reset report and preselects the default ReportsItem as the target. The
        /// definition form may change that selection, so the item is read back only after OK.
        /// Cancelling the dialog leaves the collection and the changed flag untouched.
        /// </summary>
        private void buttonNew_Click (object sender, EventArgs e)
        {
            ReportDefinitionForm form = new ReportDefinitionForm (UserView.Instance);
            this.report.Reset ();
            this.reportsCollection.SelectedReportsItem = this.reportsCollection.DefaultReportsItem;
            
            form.Init (report, this.reportsCollection);
            if (form.ShowDialog () == DialogResult.OK)
            {
                ReportsItem reportsItem = this.reportsCollection.SelectedReportsItem;
                // A null selection after OK adds nothing and leaves the changed flag unset.
                if (reportsItem != null)
                {
                    reportsItem.Reports.AddReport (this.report);
                    this.definitionsChanged = true;
                    this.UpdateReportList (reportsItem, this.report.Name);
                    this.UpdateControls ();
                }
            }
            form.Dispose ();
        }

        /// <summary>
        /// Edits the single selected definition. The row's second column sets the collection's
        /// selected location, so the definition form starts from the place where the report is
        /// stored.
        /// </summary>
        private void buttonEdit_Click (object sender, EventArgs e)
        {
            ListViewItem selectedItem = this.GetSelectedReportDefinitionItem ();
            if (selectedItem != null && selectedItem.Tag is RPReports && ((RPReports) selectedItem.Tag).ReportNameExists (selectedItem.Text))
            {
                ReportDefinitionForm form = new ReportDefinitionForm (UserView.Instance);
                this.report.Import (((RPReports) selectedItem.Tag).GetReport (selectedItem.Text));
                this.reportsCollection.SelectedReportsItemLocation = selectedItem.SubItems[1].Text;
                
                form.Init (this.report, this.reportsCollection);
                if (form.ShowDialog () == DialogResult.OK)
                {
                    ReportsItem reportsItem = this.reportsCollection.SelectedReportsItem;
                    if (reportsItem != null)
                    {
                        // The old name from the row identifies the entry to replace, because the
                        // dialog may have renamed the report. The list then reselects the report
                        // under this.report.Name.
                        reportsItem.Reports.ChangeReport (selectedItem.Text, this.report);
                        this.definitionsChanged = true;
                        this.UpdateReportList (reportsItem, this.report.Name);
                        this.UpdateControls ();
                    }
                }
                form.Dispose ();
            }
        }

        /// <summary>
        /// Removes each selected report from the container stored in its row. Rows whose name is no
        /// longer in their container are skipped. The list is rebuilt only after the loop, because
        /// rebuilding clears the items being iterated. The first remaining row is then selected.
        /// </summary>
        private void buttonDelete_Click (object sender, EventArgs e)
        {
            if (this.reportsListView.SelectedItems.Count >= 1)
            {
                foreach (ListViewItem eachSelectedItem in this.reportsListView.SelectedItems)
                {
                    if (eachSelectedItem != null && eachSelectedItem.Tag is RPReports && ((RPReports) eachSelectedItem.Tag).ReportNameExists (eachSelectedItem.Text))
                    {
                        ((RPReports) eachSelectedItem.Tag).RemoveReport (eachSelectedItem.Text);
                        this.definitionsChanged = true;
                    }
                }

                this.UpdateReportList (null, null);
                this.UpdateControls ();
            }
        }

        /// <summary>
        /// Writes the collection only when a definition was added, changed or removed. It then
        /// closes the modal form with OK.
        /// </summary>
        private void buttonOK_Click (object sender, EventArgs e)
        {
            if (this.definitionsChanged)
            {
                this.reportsCollection.Save ();
            }

            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// With no changes, the form closes as Cancel. With changes, the user is asked first.
        /// Confirming closes the form with OK without calling Save. Declining sets None, so the
        /// form stays open and the changes stay in memory.
        /// </summary>
        private void buttonCancel_Click (object sender, EventArgs e)
        {
            if (this.definitionsChanged)
            {
                if (MessageBox.Show (CoreResourceHelper.Instance.GetStringValue ("pm.reporting.message.loose.changes"), this.Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
                {
                    DialogResult = DialogResult.OK;
                }
                else
                {
                    DialogResult = DialogResult.None;
                }
            }
            else
            {
                DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Opens this dialog's help topic through VisioDocumentHelper.
        /// </summary>
        private void buttonHelp_Click (object sender, EventArgs e)
        {
            VisioDocumentHelper.ShowHelpTopic (23000);
        }

        /// <summary>
        /// Keeps the button states in step with every selection change, including changes made by
        /// UpdateReportList.
        /// </summary>
        private void reportsListView_SelectedIndexChanged (object sender, EventArgs e)
        {
            this.UpdateControls ();
        }

        private void ReportForm_Resize (object sender, EventArgs e)
        {
            this.UpdateColumnSize ();
        }

        /// <summary>
        /// Returns null for zero or several selected rows, so Create and Edit do nothing on a
        /// multi-selection.
        /// </summary>
        private ListViewItem GetSelectedReportDefinitionItem ()
        {
            if (this.reportsListView.SelectedItems.Count == 1)
            {
                return this.reportsListView.SelectedItems[0];
            }
            return null;
        }
    }
}
