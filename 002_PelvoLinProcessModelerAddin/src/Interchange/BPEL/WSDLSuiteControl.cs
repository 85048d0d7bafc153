/*
 * A WinForms user control that lists the WSDL documents of a WSDLSuite and lets the user import,
 * edit, reload and remove them. Each row shows a document's display name and location, plus a
 * state image telling whether it is loaded. Init must be called first: it stores the suite and
 * base path and rebuilds the list through LoadWsdlList, which either restores a given selection or
 * selects the first row. Every button that changes documents opens a modal dialog, updates the
 * rows and raises WsdlSuiteChanged. Selecting exactly one row shows that document in the embedded
 * detail control, and the button states follow the selection count.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Interchange.WSDL;

namespace PelvoLin.ProcessModeler.Addin.Interchange.BPEL
{
    /// <summary>
    /// User control for managing WSDL files.
    /// </summary>
    public class WSDLSuiteControl : UserControl, ILocalizableForm
    {
        #region Forms designer variables

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Panel panelWsdlImport;
        private System.Windows.Forms.Panel panelWsdlDetail;
        private System.Windows.Forms.Splitter splitterWsdlImport;
        private System.Windows.Forms.Panel panelWsdlList;
        private System.Windows.Forms.ListView listViewWsdl;
        private System.Windows.Forms.ColumnHeader columnWsdlName;
        private System.Windows.Forms.ColumnHeader columnWsdlUrl;
        private System.Windows.Forms.Button buttonReload;
        private System.Windows.Forms.Button buttonConfigureProxy;
        private System.Windows.Forms.Button buttonEdit;
        private System.Windows.Forms.Button buttonRemove;
        private System.Windows.Forms.Button buttonNew;
        /// <summary>
        /// State images for the rows: index 0 marks a loaded document and index 1 one that is not
        /// loaded, as set in LoadWsdlItem.
        /// </summary>
        private System.Windows.Forms.ImageList imageList;

        #endregion

        #region Member variables

        /// <summary>
        /// Set only by Init. LoadWsdlList and the edit, new and remove handlers read it, so Init
        /// must run before any of them.
        /// </summary>
        private WSDLSuite wsdlSuite;
        /// <summary>
        /// Not used here except to pass on to every WSDLLoaderForm that LoadWsdlDocument opens.
        /// </summary>
        private string basePath;
        /// <summary>
        /// Created in InitializeComponent with ShowDetail false. It is filled or cleared by the
        /// selection handler and cleared on every list rebuild.
        /// </summary>
        private WSDLDetailControl wsdlDetailControl;

        #endregion

        #region Events

        /// <summary>
        /// Event that is fired when WSDL suite has been changed.
        /// </summary>
        public event WsdlSuiteChangedEventHandler WsdlSuiteChanged;

        #endregion

        #region Construction and destruction

        /// <summary>
        /// Initializes a new <see cref="WSDLSuiteControl"/> instance.
        /// </summary>
        public WSDLSuiteControl()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent so that the controls and components being localized
            // already exist.
            FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());

            this.listViewWsdl.ListViewItemSorter = new ListViewItemSorter(this.listViewWsdl);
            // Called directly with null arguments to size the columns once before any Resize event
            // fires; the handler does not read its arguments.
            this.listViewWsdl_Resize(null, null);
        }

        /// <summary>
        /// Initializes this user control.
        /// </summary>
        /// <param name="wsdlSuite">WSDL suite.</param>
        /// <param name="basePath">Path to BPEL file.</param>
        public void Init(WSDLSuite wsdlSuite, string basePath)
        {
            this.wsdlSuite = wsdlSuite;
            this.basePath = basePath;
            // Passing null makes the rebuilt list select its first row, if there is one.
            LoadWsdlList(null);
        }

        #endregion

        #region ILocalizableForm Members

        /// <summary>
        /// Gets the base name of the resource.
        /// </summary>
        public string ResourceManagerBaseName
        {
            get
            {
                return "PelvoLin.ProcessModeler.Addin.Interchange.BPEL.Resources.WSDLSuiteControl";
            }
        }

        /// <summary>
        /// Gets the components container of this user control.
        /// </summary>
        public IContainer Components
        {
            get
            {
                return components;
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the WSDL suite associated with this control.
        /// </summary>
        public WSDLSuite WsdlSuite
        {
            get
            {
                return wsdlSuite;
            }
        }

        /// <summary>
        /// Reloads all WSDL files in the WSDL suite.
        /// </summary>
        /// <returns>True if all WSDL files were sucessfully loaded, false otherwise.</returns>
        public bool LoadWsdlList()
        {
            // Returns false if any document in the suite is not Loaded. An empty suite returns
            // true and leaves nothing selected.
            return LoadWsdlList(null);
        }

        /// <summary>
        /// Gets or sets whether the detail panel is visible or not.
        /// </summary>
        public bool ShowDetail
        {
            get
            {
                // The detail control holds the state; this property only forwards to it.
                return this.wsdlDetailControl.ShowDetail;
            }
            set
            {
                this.wsdlDetailControl.ShowDetail = value;
            }
        }

        #endregion

        #region Forms designer code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // components owns toolTip and imageList, so disposing it releases both.
                if (components != null) components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Inits all user interface components in this control.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WSDLSuiteControl));
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.buttonReload = new System.Windows.Forms.Button();
            this.buttonConfigureProxy = new System.Windows.Forms.Button();
            this.buttonEdit = new System.Windows.Forms.Button();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.buttonNew = new System.Windows.Forms.Button();
            this.panelWsdlImport = new System.Windows.Forms.Panel();
            this.panelWsdlDetail = new System.Windows.Forms.Panel();
            this.wsdlDetailControl = new WSDLDetailControl();
            this.splitterWsdlImport = new System.Windows.Forms.Splitter();
            this.panelWsdlList = new System.Windows.Forms.Panel();
            this.listViewWsdl = new System.Windows.Forms.ListView();
            this.columnWsdlName = new System.Windows.Forms.ColumnHeader();
            this.columnWsdlUrl = new System.Windows.Forms.ColumnHeader();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.panelWsdlImport.SuspendLayout();
            this.panelWsdlDetail.SuspendLayout();
            this.panelWsdlList.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonReload
            // 
            this.buttonReload.AccessibleDescription = null;
            this.buttonReload.AccessibleName = null;
            resources.ApplyResources(this.buttonReload, "buttonReload");
            this.buttonReload.BackgroundImage = null;
            this.buttonReload.Font = null;
            this.buttonReload.Name = "buttonReload";
            this.toolTip.SetToolTip(this.buttonReload, resources.GetString("buttonReload.ToolTip"));
            this.buttonReload.Click += new System.EventHandler(this.buttonReload_Click);
            // 
            // buttonConfigureProxy
            // 
            this.buttonConfigureProxy.AccessibleDescription = null;
            this.buttonConfigureProxy.AccessibleName = null;
            resources.ApplyResources(this.buttonConfigureProxy, "buttonConfigureProxy");
            this.buttonConfigureProxy.BackgroundImage = null;
            this.buttonConfigureProxy.Font = null;
            this.buttonConfigureProxy.Name = "buttonConfigureProxy";
            this.toolTip.SetToolTip(this.buttonConfigureProxy, resources.GetString("buttonConfigureProxy.ToolTip"));
            this.buttonConfigureProxy.Click += new System.EventHandler(this.buttonConfigureProxy_Click);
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
            // buttonRemove
            // 
            this.buttonRemove.AccessibleDescription = null;
            this.buttonRemove.AccessibleName = null;
            resources.ApplyResources(this.buttonRemove, "buttonRemove");
            this.buttonRemove.BackgroundImage = null;
            this.buttonRemove.Font = null;
            this.buttonRemove.Name = "buttonRemove";
            this.toolTip.SetToolTip(this.buttonRemove, resources.GetString("buttonRemove.ToolTip"));
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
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
            // panelWsdlImport
            // 
            this.panelWsdlImport.AccessibleDescription = null;
            this.panelWsdlImport.AccessibleName = null;
            resources.ApplyResources(this.panelWsdlImport, "panelWsdlImport");
            this.panelWsdlImport.BackgroundImage = null;
            this.panelWsdlImport.Controls.Add(this.panelWsdlDetail);
            this.panelWsdlImport.Controls.Add(this.splitterWsdlImport);
            this.panelWsdlImport.Controls.Add(this.panelWsdlList);
            this.panelWsdlImport.Font = null;
            this.panelWsdlImport.Name = "panelWsdlImport";
            this.toolTip.SetToolTip(this.panelWsdlImport, resources.GetString("panelWsdlImport.ToolTip"));
            // 
            // panelWsdlDetail
            // 
            this.panelWsdlDetail.AccessibleDescription = null;
            this.panelWsdlDetail.AccessibleName = null;
            resources.ApplyResources(this.panelWsdlDetail, "panelWsdlDetail");
            this.panelWsdlDetail.BackgroundImage = null;
            this.panelWsdlDetail.Controls.Add(this.wsdlDetailControl);
            this.panelWsdlDetail.Font = null;
            this.panelWsdlDetail.Name = "panelWsdlDetail";
            this.toolTip.SetToolTip(this.panelWsdlDetail, resources.GetString("panelWsdlDetail.ToolTip"));
            // 
            // wsdlDetailControl
            // 
            this.wsdlDetailControl.AccessibleDescription = null;
            this.wsdlDetailControl.AccessibleName = null;
            resources.ApplyResources(this.wsdlDetailControl, "wsdlDetailControl");
            this.wsdlDetailControl.BackgroundImage = null;
            this.wsdlDetailControl.Font = null;
            this.wsdlDetailControl.Name = "wsdlDetailControl";
            this.wsdlDetailControl.ShowDetail = false;
            this.toolTip.SetToolTip(this.wsdlDetailControl, resources.GetString("wsdlDetailControl.ToolTip"));
            // 
            // splitterWsdlImport
            // 
            this.splitterWsdlImport.AccessibleDescription = null;
            this.splitterWsdlImport.AccessibleName = null;
            resources.ApplyResources(this.splitterWsdlImport, "splitterWsdlImport");
            this.splitterWsdlImport.BackgroundImage = null;
            this.splitterWsdlImport.Font = null;
            this.splitterWsdlImport.Name = "splitterWsdlImport";
            this.splitterWsdlImport.TabStop = false;
            this.toolTip.SetToolTip(this.splitterWsdlImport, resources.GetString("splitterWsdlImport.ToolTip"));
            // 
            // panelWsdlList
            // 
            this.panelWsdlList.AccessibleDescription = null;
            this.panelWsdlList.AccessibleName = null;
            resources.ApplyResources(this.panelWsdlList, "panelWsdlList");
            this.panelWsdlList.BackgroundImage = null;
            this.panelWsdlList.Controls.Add(this.listViewWsdl);
            this.panelWsdlList.Font = null;
            this.panelWsdlList.Name = "panelWsdlList";
            this.toolTip.SetToolTip(this.panelWsdlList, resources.GetString("panelWsdlList.ToolTip"));
            // 
            // listViewWsdl
            // 
            this.listViewWsdl.AccessibleDescription = null;
            this.listViewWsdl.AccessibleName = null;
            resources.ApplyResources(this.listViewWsdl, "listViewWsdl");
            this.listViewWsdl.BackgroundImage = null;
            this.listViewWsdl.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnWsdlName,
            this.columnWsdlUrl});
            this.listViewWsdl.Font = null;
            this.listViewWsdl.FullRowSelect = true;
            this.listViewWsdl.HideSelection = false;
            this.listViewWsdl.Name = "listViewWsdl";
            this.listViewWsdl.StateImageList = this.imageList;
            this.toolTip.SetToolTip(this.listViewWsdl, resources.GetString("listViewWsdl.ToolTip"));
            this.listViewWsdl.UseCompatibleStateImageBehavior = false;
            this.listViewWsdl.View = System.Windows.Forms.View.Details;
            this.listViewWsdl.Resize += new System.EventHandler(this.listViewWsdl_Resize);
            this.listViewWsdl.SelectedIndexChanged += new System.EventHandler(this.listViewWsdl_SelectedIndexChanged);
            // 
            // columnWsdlName
            // 
            resources.ApplyResources(this.columnWsdlName, "columnWsdlName");
            // 
            // columnWsdlUrl
            // 
            resources.ApplyResources(this.columnWsdlUrl, "columnWsdlUrl");
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "");
            this.imageList.Images.SetKeyName(1, "");
            // 
            // WSDLSuiteControl
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.buttonReload);
            this.Controls.Add(this.buttonConfigureProxy);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.buttonNew);
            this.Controls.Add(this.panelWsdlImport);
            this.Font = null;
            this.Name = "WSDLSuiteControl";
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.panelWsdlImport.ResumeLayout(false);
            this.panelWsdlDetail.ResumeLayout(false);
            this.panelWsdlList.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Updates the buttons.
        /// </summary>
        private void UpdateButtons()
        {
            // Edit needs exactly one row, while remove and reload act on any number. With 2 rows
            // selected, edit is disabled and the other two are enabled; with 0, all three are
            // disabled. New and proxy are never disabled here.
            this.buttonEdit.Enabled = (this.listViewWsdl.SelectedItems.Count == 1);
            this.buttonRemove.Enabled = (this.listViewWsdl.SelectedItems.Count > 0);
            this.buttonReload.Enabled = (this.listViewWsdl.SelectedItems.Count > 0);
        }

        /// <summary>
        /// Loads all of the WSDL files in the suite.
        /// </summary>
        /// <param name="selectedWsdlDocuments">List of selected WSDL documents in WSDL suite.</param>
        /// <returns>True if all WSDL files were sucessfully loaded, false otherwise.</returns>
        private bool LoadWsdlList(ArrayList selectedWsdlDocuments)
        {
            // Both views are emptied first so that no row or detail from an earlier document
            // survives the rebuild.
            wsdlDetailControl.Clear();
            this.listViewWsdl.Items.Clear();
            bool loaded = true;
            foreach (WSDLDocument wsdlDocument in this.wsdlSuite.WsdlDocuments)
            {
                // The selection is restored by looking up the document objects in the caller's
                // list, so only documents found there are reselected.
                LoadWsdlItem(wsdlDocument, false).Selected =
                    (selectedWsdlDocuments != null && selectedWsdlDocuments.Contains(wsdlDocument));
                // ANDs the flags over all documents: with three documents of which one is not
                // loaded, the result is false.
                loaded &= wsdlDocument.Loaded;
            }
            // The first row is chosen only for a null argument. An empty list, such as a reload
            // with nothing selected, leaves every row unselected.
            if (selectedWsdlDocuments == null && this.listViewWsdl.Items.Count > 0)
            {
                this.listViewWsdl.Items[0].Selected = true;
            }
            UpdateButtons();
            return loaded;
        }

        /// <summary>
        /// Add a WSDL item to the WSDL list.
        /// </summary>
        /// <param name="wsdlDocument">WSDL document to add.</param>
        /// <param name="reload">True if the WSDL document should be reloaded.</param>
        /// <returns>The new item.</returns>
        private ListViewItem LoadWsdlItem(WSDLDocument wsdlDocument, bool reload)
        {
            Cursor.Current = Cursors.WaitCursor;
            // Loading comes before the row is built, so the state image reflects the result of
            // this load.
            if (reload) LoadWsdlDocument(wsdlDocument);
            ListViewItem item = this.listViewWsdl.Items.Add(wsdlDocument.DisplayName);
            item.SubItems.Add(wsdlDocument.DisplayLocation);
            item.Tag = wsdlDocument;
            // Matches the imageList order: 0 when loaded, 1 otherwise.
            item.StateImageIndex = wsdlDocument.Loaded ? 0 : 1;
            Cursor.Current = Cursors.Default;
            return item;
        }

        /// <summary>
        /// Loads a WSDL document.
        /// </summary>
        /// <param name="wsdlDocument">WSDL to load.</param>
        private void LoadWsdlDocument(WSDLDocument wsdlDocument)
        {
            WSDLLoaderForm loader = new WSDLLoaderForm();
            loader.Init(wsdlDocument, this.basePath);
            // The dialog result is ignored; callers read the outcome from the document's Loaded
            // flag afterwards.
            loader.ShowDialog();
        }

        /// <summary>
        /// Fire <see cref="WsdlSuiteChanged"/> event (if anyone is subscribed).
        /// </summary>
        private void OnWsdlChanged()
        {
            // The delegate is null when nobody subscribes, so it is checked before the call.
            if (this.WsdlSuiteChanged != null)
            {
                this.WsdlSuiteChanged();
            }
        }

        #endregion

        #region Event handlers

        private void buttonNew_Click(object sender, EventArgs e)
        {
            WSDLImportForm importForm = new WSDLImportForm();
            importForm.Init(wsdlSuite);
            // Nothing happens on cancel or when the form yields no document.
            if (importForm.ShowDialog() == DialogResult.OK && importForm.WsdlDocument != null)
            {
                // Clearing first leaves the new row as the only selected item.
                this.listViewWsdl.SelectedItems.Clear();
                // The row is appended directly instead of rebuilding the list, and reload is true
                // so the new document is loaded first.
                LoadWsdlItem(importForm.WsdlDocument, true).Selected = true;
                OnWsdlChanged();
            }
            // The form is disposed whether or not the dialog was accepted.
            importForm.Dispose();
        }

        private void buttonEdit_Click(object sender, EventArgs e)
        {
            // Repeats the single-selection rule that enables buttonEdit.
            if (this.listViewWsdl.SelectedItems.Count == 1 && this.listViewWsdl.SelectedItems[0].Tag is WSDLDocument)
            {
                WSDLImportForm importForm = new WSDLImportForm();
                importForm.Init(wsdlSuite, (WSDLDocument)this.listViewWsdl.SelectedItems[0].Tag);
                if (importForm.ShowDialog() == DialogResult.OK && importForm.WsdlDocument != null)
                {
                    // A document that is still loaded is not loaded again.
                    if (!importForm.WsdlDocument.Loaded)
                    {
                        LoadWsdlDocument(importForm.WsdlDocument);
                    }
                    // The whole list is rebuilt because the edit may change a document's name or
                    // location, and the edited document is reselected.
                    LoadWsdlList(new ArrayList(new object[] { importForm.WsdlDocument }));
                    OnWsdlChanged();
                }
                importForm.Dispose();
            }
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in this.listViewWsdl.SelectedItems)
            {
                if (item.Tag is WSDLDocument)
                {
                    // Documents are removed by their PrefixForBpel value, not by reference.
                    this.wsdlSuite.RemoveDocument(((WSDLDocument)item.Tag).PrefixForBpel);
                }
            }
            // With null, the first remaining row becomes selected after the removal.
            LoadWsdlList(null);
            OnWsdlChanged();
        }

        private void buttonReload_Click(object sender, EventArgs e)
        {
            // Gathers the reloaded documents so that the rebuild can select them again.
            ArrayList selectedWsdlDocuments = new ArrayList();
            foreach (ListViewItem item in this.listViewWsdl.SelectedItems)
            {
                if (item.Tag is WSDLDocument)
                {
                    // Each selected document opens its own modal loader dialog, one after another.
                    LoadWsdlDocument((WSDLDocument)item.Tag);
                    selectedWsdlDocuments.Add(item.Tag);
                }
            }
            LoadWsdlList(selectedWsdlDocuments);
            // Raised even when some loads did not succeed; their rows show the not-loaded image.
            OnWsdlChanged();
        }

        private void buttonConfigureProxy_Click(object sender, EventArgs e)
        {
            ProxyForm proxyForm = new ProxyForm();
            // Proxy settings do not touch the suite, so no change event is raised.
            proxyForm.ShowDialog();
        }

        private void listViewWsdl_Resize(object sender, EventArgs e)
        {
            // 24 pixels are set aside for the vertical scroll bar.
            const int scrollBar = 24;
            // The division is integer division done before the conversion to double. A width of
            // 430 gives 406/4 = 101, and the columns become 101 and 303.
            double width = (this.listViewWsdl.Width - scrollBar) / 4;
            if (width < 25)
            {
                // A width of 100 gives 76/4 = 19, which is raised to 25, so the columns become 25
                // and 75.
                width = 25;
            }
            this.listViewWsdl.Columns[0].Width = (int)width;
            this.listViewWsdl.Columns[1].Width = (int)(3 * width);
        }

        private void listViewWsdl_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtons();
            // Details are shown only for a single selected document; no selection or several
            // selected rows clear the panel.
            if (this.listViewWsdl.SelectedItems.Count == 1 && this.listViewWsdl.SelectedItems[0].Tag is WSDLDocument)
            {
                this.wsdlDetailControl.LoadDetail((WSDLDocument)this.listViewWsdl.SelectedItems[0].Tag);
            }
            else
            {
                this.wsdlDetailControl.Clear();
            }
        }

        #endregion
    }
}
