/*
 * Implements a modal dialog for choosing which element a task or subprocess activity should refer
 * to, either from the current Visio document or, when repository use is configured, from a
 * repository search control. The caller constructs it with the document, calls SetActivity to set
 * the titles and fill the local list, shows it, and reads ReferencedElement after it closes. The
 * activity's current reference is drawn gray and italic, and OK is enabled only for black rows, so
 * that reference cannot be picked again. Double-click and Enter in either list go through the OK
 * handler, and only while OK is enabled.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.ImageLists;
using PelvoLin.ProcessModeler.Addin.Repository.Util;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Database.Configuration;

namespace PelvoLin.ProcessModeler.Addin.SheetHandling
{
    public class ReferActivityForm : Form, ILocalizableForm
    {
        #region Members

        /// <summary>
        /// Resource keys read through GetFormResourceString; the GROUP text is a format string
        /// whose placeholder is filled with the TASK, SUBPROCESS or SUBPROCESS_INDEPENDENT text.
        /// </summary>
        private const string GROUP = "group.text";
        private const string TASK = "task.text";
        private const string SUBPROCESS = "subprocess.text";
        private const string SUBPROCESS_INDEPENDENT = "subprocess.independent.text";

        private VisioDocument visioDocument;
        private FormResourceManager formResourceManager;

        /// <summary>
        /// Supplies the row icons, indexed per element by GetImageIndex; it is disposed in Dispose
        /// together with the designer components.
        /// </summary>
        private BPMNElementImageList elementImageList = new BPMNElementImageList();

        private Panel panelCenter;
        private GroupBox groupBox1;
        private Panel panelButtons;
        private Button buttonHelp;
        private Button buttonCancel;
        private Button buttonOK;
        private ListView listViewActivities;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Set by SetActivity; the OK and Help handlers branch on its runtime type.
        /// </summary>
        private BPMNActivity activity;
        private TabControl tabControlScope;
        private TabPage tabPageLocal;
        private TabPage tabPageRepository;
        private ToolTip toolTip;
        private ElementSearchControl elementSearchControl;
        private ImageList imageList;
        private ColumnHeader columnHeaderElement;
        private ColumnHeader columnHeaderProcessLevel;
        private ColumnHeader columnHeaderSheet;
        /// <summary>
        /// Starts as the activity's existing reference so that its row can be grayed out;
        /// buttonOK_Click replaces it with the user's choice, or with null when the selection has
        /// the wrong type.
        /// </summary>
        private BPMNElement referencedElement;

        #endregion Members

        #region Initialization

        public ReferActivityForm(VisioDocument visioDocument)
        {
            this.visioDocument = visioDocument;

            // Must run first because it creates every control that the rest of the constructor
            // touches.
            InitializeComponent();
            IconHelper.Instance.HandleEditionSensitivity(this);

            // May leave the manager null, in which case GetFormResourceString returns empty
            // strings.
            this.formResourceManager = FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());

            listViewActivities.View = View.Details;
            listViewActivities.Sorting = SortOrder.None;
            listViewActivities.ListViewItemSorter = new ListViewItemSorter(listViewActivities);
            listViewActivities.SmallImageList = elementImageList.ImageList;

            // Applies the initial column widths before any Resize event fires; the handler ignores
            // its arguments, so nulls are fine.
            listViewActivities_Resize(null, null);

            // Repository list events are wired only when the repository is used; otherwise the tab
            // is removed, so the local tab is the only page and buttonOK_Click always takes its
            // local branch.
            if (Configuration.UseRepository)
            {
                elementSearchControl.RepositoryElementListView.SelectedIndexChanged += new System.EventHandler(this.listViewRepository_SelectedIndexChanged);
                elementSearchControl.RepositoryElementListView.DoubleClick += new System.EventHandler(this.listViewRepository_DoubleClick);
                elementSearchControl.RepositoryElementListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewRepository_KeyDown);
            }
            else
                tabControlScope.TabPages.Remove(this.tabPageRepository);
        }

        #endregion Initialization

        #region Properties

        public string ResourceManagerBaseName
        {
            get { return "PelvoLin.ProcessModeler.Addin.SheetHandling.Resources.ReferActivityForm"; }
        }

        public System.ComponentModel.IContainer Components
        {
            get { return this.components; }
        }

        /// <summary>
        /// Returns an empty string instead of looking up the key when localization produced no
        /// manager.
        /// </summary>
        public string GetFormResourceString(string key)
        {
            if (this.formResourceManager != null)
            {
                return this.formResourceManager.GetStringValueOrNull(key);
            }
            else
            {
                return "";
            }
        }

        public BPMNElement ReferencedElement
        {
            get { return this.referencedElement; }
        }

        #endregion Properties

        #region Events

        /// <summary>
        /// elementImageList is disposed only inside the components check, which holds after
        /// InitializeComponent has run.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                elementImageList.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Fills the local list with candidates: for a task, every other task in the document; for
        /// a subprocess, every other subprocess plus every process except the one owning the
        /// subprocess's pool. A null activity, or one of another type, leaves the list empty. The
        /// window title is the designer text used as a format string.
        /// </summary>
        public void SetActivity(BPMNActivity activity)
        {
            this.activity = activity;

            ArrayList activities = new ArrayList();
            if (activity != null)
            {
                if (activity is BPMNTask)
                {
                    this.Text = string.Format(this.Text, this.GetFormResourceString(TASK));
                    groupBox1.Text = String.Format(this.GetFormResourceString(GROUP), this.GetFormResourceString(TASK));

                    BPMNTask task = (BPMNTask)activity;
                    if (task.GetTaskRef() != null)
                    {
                        // Kept so that the matching row below can be styled as already referenced.
                        this.referencedElement = task.GetTaskRef();
                    }
                    foreach (BPMNElement e in this.visioDocument.ElementModel.Elements)
                    {
                        if ((e is BPMNTask) && task != e)
                        {
                            activities.Add(e);
                        }
                    }
                }
                else if (activity is BPMNSubProcess)
                {
                    this.Text = string.Format(this.Text, this.GetFormResourceString(SUBPROCESS));
                    groupBox1.Text = String.Format(this.GetFormResourceString(GROUP), this.GetFormResourceString(SUBPROCESS));

                    BPMNSubProcess sp = (BPMNSubProcess)activity;
                    if (sp.GetSubProcessRef() != null)
                    {
                        this.referencedElement = sp.GetSubProcessRef();
                    }
                    foreach (BPMNElement e in this.visioDocument.ElementModel.Elements)
                    {
                        if ((e is BPMNSubProcess) && sp != e)
                        {
                            activities.Add(e);
                        }
                        else if ((e is BPMNProcess) && (sp.GetPool().GetProcess() != e))
                        {
                            // Attach reference to the own process is not allowed
                            activities.Add(e);
                        }
                    }
                }
            }

            // Each row holds the display name, then the process level and sheet name of the page
            // holding the element's first shape.
            foreach (BPMNElement e in activities)
            {
                string name;
                // An unnamed process would show an empty name, so the owning pool's text is used.
                if ((e is BPMNProcess) && (e.IsUnnamed()))
                {
                    // Replace process name by its pool name if process is unnamed
                    name = ((BPMNProcess)e).Pool.DisplayText;
                }
                else
                {
                    name = e.DisplayText;
                }
                ListViewItem item = new ListViewItem(name, elementImageList.GetImageIndex(e));
                // With this off, the gray and italic styling set below affects only the name
                // column; the other columns keep the default style.
                item.UseItemStyleForSubItems = false;
                item.Tag = e;

                if (e == referencedElement)
                {
                    // Gray & italic font for referenced elements
                    item.Font = new Font(item.Font, FontStyle.Italic);
                    // listViewActivities_SelectedIndexChanged tests for Color.Black exactly, so
                    // these two colors decide which rows can be confirmed; changing them requires
                    // changing that check.
                    item.ForeColor = Color.Gray;
                }
                else
                {
                    // Normal font for other elements
                    item.Font = new Font(item.Font, FontStyle.Regular);
                    item.ForeColor = Color.Black;
                }

                // A process is located through its pool's first shape; if the pool has no shapes,
                // the row gets no level or sheet columns.
                Microsoft.Office.Interop.Visio.Shape firstShape = null;
                if (e is BPMNProcess)
                {
                    if (((BPMNProcess)e).Pool.Shapes.Count > 0)
                    {
                        firstShape = (Microsoft.Office.Interop.Visio.Shape)((BPMNProcess)e).Pool.Shapes[0];
                    }
                }
                else
                {
                    firstShape = (Microsoft.Office.Interop.Visio.Shape)e.Shapes[0];
                }

                if (firstShape != null)
                {
                    // The level name comes from the page's sheet and the sheet column from the
                    // page name.
                    item.SubItems.Add(this.visioDocument.VisioDocumentHelper.GetProcessLevelName(firstShape.ContainingPage.PageSheet));
                    item.SubItems.Add(firstShape.ContainingPage.Name);
                }
                listViewActivities.Items.Add(item);
            }

            if (Configuration.UseRepository)
            {
                string repositoryText;
                // Only a task gets the TASK text in the repository header; any other activity,
                // including null, gets the SUBPROCESS_INDEPENDENT text.
                if (activity is BPMNTask)
                {
                    repositoryText = string.Format(this.GetFormResourceString(GROUP), this.GetFormResourceString(TASK));
                }
                else
                {
                    repositoryText = string.Format(this.GetFormResourceString(GROUP), this.GetFormResourceString(SUBPROCESS_INDEPENDENT));
                }

                this.elementSearchControl.InitToReferActivity(activity, repositoryText, this.visioDocument);
            }
        }

        #endregion Events

        #region Windows system generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReferActivityForm));
            this.panelCenter = new System.Windows.Forms.Panel();
            this.tabControlScope = new System.Windows.Forms.TabControl();
            this.tabPageLocal = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.listViewActivities = new System.Windows.Forms.ListView();
            this.columnHeaderElement = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderProcessLevel = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderSheet = new System.Windows.Forms.ColumnHeader();
            this.tabPageRepository = new System.Windows.Forms.TabPage();
            this.elementSearchControl = new PelvoLin.ProcessModeler.Addin.Repository.Util.ElementSearchControl();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.panelButtons = new System.Windows.Forms.Panel();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panelCenter.SuspendLayout();
            this.tabControlScope.SuspendLayout();
            this.tabPageLocal.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPageRepository.SuspendLayout();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelCenter
            // 
            this.panelCenter.AccessibleDescription = null;
            this.panelCenter.AccessibleName = null;
            resources.ApplyResources(this.panelCenter, "panelCenter");
            this.panelCenter.BackgroundImage = null;
            this.panelCenter.Controls.Add(this.tabControlScope);
            this.panelCenter.Font = null;
            this.panelCenter.Name = "panelCenter";
            this.toolTip.SetToolTip(this.panelCenter, resources.GetString("panelCenter.ToolTip"));
            // 
            // tabControlScope
            // 
            this.tabControlScope.AccessibleDescription = null;
            this.tabControlScope.AccessibleName = null;
            resources.ApplyResources(this.tabControlScope, "tabControlScope");
            this.tabControlScope.BackgroundImage = null;
            this.tabControlScope.Controls.Add(this.tabPageLocal);
            this.tabControlScope.Controls.Add(this.tabPageRepository);
            this.tabControlScope.Font = null;
            this.tabControlScope.ImageList = this.imageList;
            this.tabControlScope.Name = "tabControlScope";
            this.tabControlScope.SelectedIndex = 0;
            this.toolTip.SetToolTip(this.tabControlScope, resources.GetString("tabControlScope.ToolTip"));
            // 
            // tabPageLocal
            // 
            this.tabPageLocal.AccessibleDescription = null;
            this.tabPageLocal.AccessibleName = null;
            resources.ApplyResources(this.tabPageLocal, "tabPageLocal");
            this.tabPageLocal.BackgroundImage = null;
            this.tabPageLocal.Controls.Add(this.groupBox1);
            this.tabPageLocal.Font = null;
            this.tabPageLocal.Name = "tabPageLocal";
            this.toolTip.SetToolTip(this.tabPageLocal, resources.GetString("tabPageLocal.ToolTip"));
            // 
            // groupBox1
            // 
            this.groupBox1.AccessibleDescription = null;
            this.groupBox1.AccessibleName = null;
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.BackgroundImage = null;
            this.groupBox1.Controls.Add(this.listViewActivities);
            this.groupBox1.Font = null;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
            // 
            // listViewActivities
            // 
            this.listViewActivities.AccessibleDescription = null;
            this.listViewActivities.AccessibleName = null;
            resources.ApplyResources(this.listViewActivities, "listViewActivities");
            this.listViewActivities.BackgroundImage = null;
            this.listViewActivities.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderElement,
            this.columnHeaderProcessLevel,
            this.columnHeaderSheet});
            this.listViewActivities.Font = null;
            this.listViewActivities.FullRowSelect = true;
            this.listViewActivities.MultiSelect = false;
            this.listViewActivities.Name = "listViewActivities";
            this.toolTip.SetToolTip(this.listViewActivities, resources.GetString("listViewActivities.ToolTip"));
            this.listViewActivities.UseCompatibleStateImageBehavior = false;
            this.listViewActivities.View = System.Windows.Forms.View.Details;
            this.listViewActivities.DoubleClick += new System.EventHandler(this.listViewActivities_DoubleClick);
            this.listViewActivities.Resize += new System.EventHandler(this.listViewActivities_Resize);
            this.listViewActivities.SelectedIndexChanged += new System.EventHandler(this.listViewActivities_SelectedIndexChanged);
            this.listViewActivities.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewActivities_KeyDown);
            // 
            // columnHeaderElement
            // 
            resources.ApplyResources(this.columnHeaderElement, "columnHeaderElement");
            // 
            // columnHeaderProcessLevel
            // 
            resources.ApplyResources(this.columnHeaderProcessLevel, "columnHeaderProcessLevel");
            // 
            // columnHeaderSheet
            // 
            resources.ApplyResources(this.columnHeaderSheet, "columnHeaderSheet");
            // 
            // tabPageRepository
            // 
            this.tabPageRepository.AccessibleDescription = null;
            this.tabPageRepository.AccessibleName = null;
            resources.ApplyResources(this.tabPageRepository, "tabPageRepository");
            this.tabPageRepository.BackgroundImage = null;
            this.tabPageRepository.Controls.Add(this.elementSearchControl);
            this.tabPageRepository.Font = null;
            this.tabPageRepository.Name = "tabPageRepository";
            this.toolTip.SetToolTip(this.tabPageRepository, resources.GetString("tabPageRepository.ToolTip"));
            this.tabPageRepository.Enter += new System.EventHandler(this.tabPageRepository_Enter);
            // 
            // elementSearchControl
            // 
            this.elementSearchControl.AccessibleDescription = null;
            this.elementSearchControl.AccessibleName = null;
            resources.ApplyResources(this.elementSearchControl, "elementSearchControl");
            this.elementSearchControl.BackgroundImage = null;
            this.elementSearchControl.Font = null;
            this.elementSearchControl.Name = "elementSearchControl";
            this.toolTip.SetToolTip(this.elementSearchControl, resources.GetString("elementSearchControl.ToolTip"));
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "");
            this.imageList.Images.SetKeyName(1, "");
            // 
            // panelButtons
            // 
            this.panelButtons.AccessibleDescription = null;
            this.panelButtons.AccessibleName = null;
            resources.ApplyResources(this.panelButtons, "panelButtons");
            this.panelButtons.BackgroundImage = null;
            this.panelButtons.Controls.Add(this.buttonHelp);
            this.panelButtons.Controls.Add(this.buttonCancel);
            this.panelButtons.Controls.Add(this.buttonOK);
            this.panelButtons.Font = null;
            this.panelButtons.Name = "panelButtons";
            this.toolTip.SetToolTip(this.panelButtons, resources.GetString("panelButtons.ToolTip"));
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
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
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
            // ReferActivityForm
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.panelButtons);
            this.Controls.Add(this.panelCenter);
            this.Font = null;
            this.Name = "ReferActivityForm";
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.panelCenter.ResumeLayout(false);
            this.tabControlScope.ResumeLayout(false);
            this.tabPageLocal.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.tabPageRepository.ResumeLayout(false);
            this.panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion Windows system generated code

        #region Events

        /// <summary>
        /// On the local tab, an empty selection returns and leaves the dialog open. Otherwise the
        /// type rule is applied: a task may refer to a task, and a subprocess to a subprocess or a
        /// process. The same rule is then applied to the repository selection.
        /// </summary>
        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            if (this.tabControlScope.SelectedTab == this.tabPageLocal)
            {
                // Validation
                if ((this.listViewActivities.SelectedItems == null) ||
                    (this.listViewActivities.SelectedItems.Count == 0))
                {
                    return;
                }

                BPMNElement element = (BPMNElement)this.listViewActivities.SelectedItems[0].Tag;

                // Cleared first, so a type mismatch still closes the dialog with OK but yields a
                // null ReferencedElement.
                referencedElement = null;

                // Check type
                if (((this.activity is PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject.BPMNTask) && (element is PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject.BPMNTask)) ||
                    ((this.activity is PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject.BPMNSubProcess) && ((element is PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject.BPMNSubProcess) || (element is PelvoLin.ProcessModeler.Core.ObjectModel.BPMNProcess))))
                {
                    referencedElement = element;
                }
            }
            else
            {
                // Cleared first for the same reason as on the local tab; the repository choice is
                // checked with the same type rule.
                this.referencedElement = null;

                // Check type
                if (((this.activity is BPMNTask) && (this.elementSearchControl.SelectedElement is BPMNTask)) ||
                    ((this.activity is BPMNSubProcess) && ((this.elementSearchControl.SelectedElement is BPMNSubProcess) || (this.elementSearchControl.SelectedElement is BPMNProcess))))
                {
                    referencedElement = elementSearchControl.SelectedElement;
                }
            }

            // Setting DialogResult closes the modal dialog.
            DialogResult = DialogResult.OK;
        }

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Picks a help topic by activity type; any other type shows no help.
        /// </summary>
        private void buttonHelp_Click(object sender, System.EventArgs e)
        {
            if (this.activity is BPMNTask)
            {
                VisioDocumentHelper.ShowHelpTopic(20700);
            }
            else if (this.activity is BPMNSubProcess)
            {
                VisioDocumentHelper.ShowHelpTopic(20800);
            }
        }

        /// <summary>
        /// Reuses the OK path only when a selectable row is chosen.
        /// </summary>
        private void listViewActivities_DoubleClick(object sender, System.EventArgs e)
        {
            if (buttonOK.Enabled)
            {
                buttonOK_Click(sender, e);
            }
        }

        private void listViewActivities_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Enabled only for a single selected row in the normal black color, which excludes the
            // already referenced element.
            buttonOK.Enabled = (listViewActivities.SelectedItems.Count == 1) && (listViewActivities.SelectedItems[0].ForeColor == Color.Black);
        }

        private void listViewActivities_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Handle enter press
            if ((e.KeyCode == Keys.Return) || (e.KeyCode == Keys.Return))
            {
                if (buttonOK.Enabled)
                {
                    buttonOK_Click(sender, e);
                }
            }
        }

        private void listViewRepository_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The search control reports whether its selection is already referenced; such a
            // selection cannot be confirmed.
            buttonOK.Enabled = !elementSearchControl.SelectedElementIsReferenced;
        }

        private void listViewRepository_DoubleClick(object sender, System.EventArgs e)
        {
            if (buttonOK.Enabled)
            {
                buttonOK_Click(sender, e);
            }
        }

        private void listViewRepository_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Handle enter press
            if ((e.KeyCode == Keys.Return) || (e.KeyCode == Keys.Return))
            {
                if (buttonOK.Enabled)
                {
                    buttonOK_Click(sender, e);
                }
            }
        }

        /// <summary>
        /// Splits the width minus 20 into three equal columns with a 100 pixel minimum. For
        /// example, a width of 380 gives (380 - 20) / 3 = 120 per column, while a width of 200
        /// gives 60, which is raised to 100, so the columns total 300 and are wider than the list.
        /// </summary>
        private void listViewActivities_Resize(object sender, System.EventArgs e)
        {
            int columnWidth = (int)((this.listViewActivities.Width - 20) / 3.0);
            if (columnWidth < 100)
            {
                columnWidth = 100;
            }
            this.listViewActivities.Columns[0].Width = columnWidth;
            this.listViewActivities.Columns[1].Width = columnWidth;
            this.listViewActivities.Columns[2].Width = columnWidth;
        }

        /// <summary>
        /// Moves focus into the search box so that the user can type a query as soon as the
        /// repository tab is entered.
        /// </summary>
        private void tabPageRepository_Enter(object sender, System.EventArgs e)
        {
            this.elementSearchControl.SetFocusToSearchTextBox();
        }

        #endregion Events



    }
}
