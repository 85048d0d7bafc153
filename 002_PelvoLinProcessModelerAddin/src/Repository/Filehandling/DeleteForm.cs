/*
 * Shows a dialog for a repository document that is about to be deleted or is still referenced, in
 * one of two modes. The caller must first call one of three Init methods. Two of them fill a
 * sortable list of referencing documents, and InitDelete fills a revision history control instead.
 * Each Init method sets the window caption and the group box title from localized format strings,
 * and picks the help topic. The list is then usable from the keyboard, by double-click and from a
 * right-click menu that opens a document or shows its properties.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Addin.Repository.Util;
using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.Addin.Repository.Filehandling {

  public class DeleteForm : Form, Common.Localization.ILocalizableForm {
    #region resource keys

    /// <summary>
    /// Keys into this form's localized resources. The three group box keys are format strings whose
    /// placeholder receives the document name.
    /// </summary>
    public const string CAPTION_DELETE_TEXT = "caption.delete.text";
    public const string CAPTION_REFERENCING_TEXT = "caption.referencing.text";
    public const string REFERENCING_TEXT = "referencing.text";
    public const string REF_NO_DELETE_TEXT = "refnodelete.text";
    public const string REVISION_DELETE_TEXT = "revisiondelete.text";

    #endregion

    /// <summary>
    /// Help topic ids stored in helpTopiocId by the Init methods and passed on by the help button.
    /// </summary>
    private const int HLP_REPOSITORY_CLOSE_PROCESS_ELEMENT = 24400;
    private const int HLP_REPOSITORY_CLOSE_PROCESS_ELEMENT_IN_USE = 25910;

    private Common.Localization.FormResourceManager formResourceManager;
    private IContainer components;
    private ListView listViewDocuments;
    private Button buttonHelp;
    private Button buttonClose;
    private ToolTip toolTip;
    private RepositoryHistoryControl repositoryHistoryControl;
    /// <summary>
    /// Stays 100 until one of the Init methods replaces it with one of the two topic constants.
    /// </summary>
    private int helpTopiocId = 100;
    private ColumnHeader columnHeaderName;
    private ColumnHeader columnHeaderRevision;
    private ColumnHeader columnHeaderVersion;
    private ColumnHeader columnHeaderAuthor;
    private ColumnHeader columnHeaderFilename;
    private ColumnHeader columnHeaderRefObject;
    private ColumnHeader columnHeaderRefRevision;
    private GroupBox groupBox;

    #region constructor

    public DeleteForm() {
      InitializeComponent();
      IconHelper.Instance.HandleEditionSensitivity(this);
      this.formResourceManager = Common.Localization.FormHelper.Instance.LocalizeResources(this,
        System.Reflection.Assembly.GetExecutingAssembly());
    }

    #endregion

    #region ILocalizableForm implementation

		public string ResourceManagerBaseName {
      get {
        return "PelvoLin.ProcessModeler.Addin.Repository.Filehandling.Resources.DeleteForm";
      }
    }

    #endregion
    public IContainer Components{
      get { return components; }
    }
    /// <summary>
    /// Looks the key up in the manager set by the constructor and returns the manager's answer
    /// unchanged; returns an empty string if localization produced no manager.
    /// </summary>
    public string GetFormResourceString(string key) {
      if (formResourceManager != null) {
        return formResourceManager.GetStringValueOrNull(key);
      }
      return "";
    }



    #region methods: set contents

    /// <summary>
    /// Lists the documents that still reference referencedFolderDocument and titles the dialog as a
    /// references notice.
    /// </summary>
    public void InitReferencing(FolderDocumentData referencedFolderDocument, ArrayList referencingDocuments) {
      InitReferencing(referencingDocuments);
      
			this.Text = GetFormResourceString(CAPTION_REFERENCING_TEXT);
      this.groupBox.Text = string.Format(GetFormResourceString(REFERENCING_TEXT), 
        referencedFolderDocument.DocumentData.Name);
      helpTopiocId = HLP_REPOSITORY_CLOSE_PROCESS_ELEMENT_IN_USE;
    }

    /// <summary>
    /// Fills the same list as InitReferencing but titles the dialog as a delete that cannot proceed
    /// because of those references.
    /// </summary>
    public void InitRefNoDelete(FolderDocumentData deleteFolderDocument, ArrayList referencingDocuments) {
      InitReferencing(referencingDocuments);

      this.Text = GetFormResourceString(CAPTION_DELETE_TEXT);
      this.groupBox.Text = string.Format(GetFormResourceString(REF_NO_DELETE_TEXT),
        deleteFolderDocument.DocumentData.Name);
      helpTopiocId = HLP_REPOSITORY_CLOSE_PROCESS_ELEMENT;
    }

    /// <summary>
    /// Columns 1 and 6 hold the revision and the referencing object's revision, both as display
    /// text, so the sorter gets a string sorter for them. The sorter is set before the items are
    /// added so that they are sorted as they arrive.
    /// </summary>
    private void InitReferencing(ArrayList referencingDocuments) {
      this.listViewDocuments.Visible = true;
      ListViewItemSorter sorter = new ListViewItemSorter(this.listViewDocuments);
      sorter.AddSpecialSortingColumn(1, ListViewItemSorter.SpecialSorter.String);
      sorter.AddSpecialSortingColumn(6, ListViewItemSorter.SpecialSorter.String);
      this.listViewDocuments.ListViewItemSorter = sorter;

      AddElementReferences(referencingDocuments);
    }

    /// <summary>
    /// History mode: shows the history control instead of the reference list, filled with the
    /// delete information for the document.
    /// </summary>
    public void InitDelete(FolderDocumentData deleteFolderDocumentData) {
      this.repositoryHistoryControl.Visible = true;
      this.repositoryHistoryControl.DeleteInfoHistory(deleteFolderDocumentData);

      this.Text = GetFormResourceString(CAPTION_DELETE_TEXT);
      this.groupBox.Text = string.Format(GetFormResourceString(REVISION_DELETE_TEXT),
        deleteFolderDocumentData.DocumentData.Name);
      this.helpTopiocId = HLP_REPOSITORY_CLOSE_PROCESS_ELEMENT;
    }

    /// <summary>
    /// Replaces all list items with one row per entry, in the column order Name, Revision, Version,
    /// Author, Filename, referencing object, referencing revision. Each entry must be a
    /// ReferencingDocumentData, or the cast in foreach throws.
    /// </summary>
    private void AddElementReferences(ArrayList referencingDocuments) {
      this.listViewDocuments.Items.Clear();

      try {
        Document document = new Document();

        foreach (ReferencingDocumentData referencingDocumentData in referencingDocuments) {
          ListViewItem item = new ListViewItem();
          item.Text = referencingDocumentData.Name;
          item.SubItems.Add(referencingDocumentData.RevisionAsString);
          item.SubItems.Add(referencingDocumentData.Version);
          item.SubItems.Add(referencingDocumentData.Author);
          item.SubItems.Add(referencingDocumentData.Filename);
          // For example, a name "Task A" with guid g gives "Task A <g>", and an empty name gives
          // the localized unnamed text followed by " <g>".
          item.SubItems.Add((referencingDocumentData.ReferencingObjectName.Length == 0 ? 
            Core.Util.CoreResourceHelper.Instance.GetStringValue("pm.element.displaytext.unnamed") : 
            referencingDocumentData.ReferencingObjectName) +
            " <" + referencingDocumentData.ReferencingObjectGuid + ">");
          item.SubItems.Add(referencingDocumentData.ReferencingObjectRevision.DisplayRevision);
          // The data object is kept on the row so that the open, properties and context menu
          // handlers can read it back.
          item.Tag = referencingDocumentData;
          this.listViewDocuments.Items.Add(item);
        }
      }
      catch (Exception ex) {
        PMLogger.Instance.Log(ex);
        Core.Util.ExceptionUtil.Instance.ShowException(ex);
      }
    }

    #endregion
    #region methods inherited

    protected override void Dispose(bool disposing) {
      if (disposing && (this.components != null)) {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion

    #region handling user-defined events

    /// <summary>
    /// Marks Return as an input key so the list view gets the KeyDown, instead of the form routing
    /// Enter to its accept button.
    /// </summary>
    void listViewDocuments_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
      if (e.KeyCode == Keys.Return) {
        e.IsInputKey = true;
      }
    }

    void listViewDocuments_KeyDown(object sender, KeyEventArgs e) {
      if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Return) {
        OpenReferencingDocument();
      }
    }

    /// <summary>
    /// Uses the focused row, and does nothing unless its tag is a DocumentData.
    /// </summary>
    void menuItemShowInfo_Click(object sender, EventArgs e) {
      if (this.listViewDocuments.Items.Count > 0 && this.listViewDocuments.FocusedItem != null &&
        this.listViewDocuments.FocusedItem.Tag is DocumentData) {
        FileInfoForm fileInfoForm = new FileInfoForm((DocumentData)this.listViewDocuments.FocusedItem.Tag, false);
        fileInfoForm.ShowDialog();
      }
    }

    void menuItemOpen_Click(object sender, EventArgs e) {
      OpenReferencingDocument();
    }

    void buttonHelp_Click(object sender, EventArgs e) {
      VisioDocumentHelper.ShowHelpTopic(this.helpTopiocId);
    }

    /// <summary>
    /// Builds a context menu only for a single right click with exactly one selected row whose tag
    /// is a DocumentData. Open and Properties are enabled according to that document's access
    /// permissions.
    /// </summary>
    void listViewDocuments_MouseUp(object sender, MouseEventArgs e) {
      try {
        if (e.Clicks == 1 && e.Button == MouseButtons.Right && this.listViewDocuments.SelectedItems.Count == 1 &&
          this.listViewDocuments.SelectedItems[0].Tag is DocumentData) {
          DocumentAccessPermission permission = new DocumentAccessPermission((DocumentData)this.listViewDocuments.SelectedItems[0].Tag);

          ContextMenu contextMenu = new ContextMenu();
          MenuItem menuItem;

          menuItem = new MenuItem(Core.Util.CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.open"));
          menuItem.Click += new EventHandler(this.menuItemOpen_Click);
          menuItem.Enabled = permission.HasPermission(RepositoryFunction.Open);
          contextMenu.MenuItems.Add(menuItem);
          contextMenu.MenuItems.Add(new MenuItem("-"));
          menuItem = new MenuItem(Core.Util.CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.properties"));
          menuItem.Click += new EventHandler(this.menuItemShowInfo_Click);
          menuItem.Enabled = permission.HasPermission(RepositoryFunction.Properties);
          contextMenu.MenuItems.Add(menuItem);

          contextMenu.Show(this.listViewDocuments, new Point(e.X, e.Y));
        }
      }
      catch (Exception ex) {
        PMLogger.Instance.Log(ex);
        Core.Util.ExceptionUtil.Instance.ShowException(ex);
      }
    }

    void listViewDocuments_DoubleClick(object sender, EventArgs e) {
      OpenReferencingDocument();
    }

    /// <summary>
    /// Shared by Enter, double-click and the Open menu entry. It opens the focused row's document
    /// through its folder data, and does nothing if there is no focused row or its tag is not a
    /// DocumentData.
    /// </summary>
    private void OpenReferencingDocument() {
      if (this.listViewDocuments.Items.Count > 0 && this.listViewDocuments.FocusedItem != null &&
        this.listViewDocuments.FocusedItem.Tag is DocumentData) {
        Document document = new Document();
        document.OpenVisioDocument(((DocumentData)this.listViewDocuments.FocusedItem.Tag).FolderDocumentData, true);
      }
    }
    #endregion

    /// <summary>
    /// The Close button is both the accept and the cancel button and closes the dialog with
    /// DialogResult.Cancel.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeleteForm));
      this.listViewDocuments = new System.Windows.Forms.ListView();
      this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderRevision = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderVersion = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderAuthor = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderFilename = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderRefObject = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderRefRevision = new System.Windows.Forms.ColumnHeader();
      this.buttonHelp = new System.Windows.Forms.Button();
      this.buttonClose = new System.Windows.Forms.Button();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.repositoryHistoryControl = new PelvoLin.ProcessModeler.Addin.Repository.Util.RepositoryHistoryControl();
      this.groupBox = new System.Windows.Forms.GroupBox();
      this.groupBox.SuspendLayout();
      this.SuspendLayout();
      // 
      // listViewDocuments
      // 
      this.listViewDocuments.AccessibleDescription = null;
      this.listViewDocuments.AccessibleName = null;
      resources.ApplyResources(this.listViewDocuments, "listViewDocuments");
      this.listViewDocuments.BackgroundImage = null;
      this.listViewDocuments.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderName,
            this.columnHeaderRevision,
            this.columnHeaderVersion,
            this.columnHeaderAuthor,
            this.columnHeaderFilename,
            this.columnHeaderRefObject,
            this.columnHeaderRefRevision});
      this.listViewDocuments.Font = null;
      this.listViewDocuments.FullRowSelect = true;
      this.listViewDocuments.MultiSelect = false;
      this.listViewDocuments.Name = "listViewDocuments";
      this.listViewDocuments.Sorting = System.Windows.Forms.SortOrder.Ascending;
      this.toolTip.SetToolTip(this.listViewDocuments, resources.GetString("listViewDocuments.ToolTip"));
      this.listViewDocuments.UseCompatibleStateImageBehavior = false;
      this.listViewDocuments.View = System.Windows.Forms.View.Details;
      this.listViewDocuments.DoubleClick += new System.EventHandler(this.listViewDocuments_DoubleClick);
      this.listViewDocuments.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listViewDocuments_MouseUp);
      this.listViewDocuments.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewDocuments_KeyDown);
      this.listViewDocuments.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.listViewDocuments_PreviewKeyDown);
      // 
      // columnHeaderName
      // 
      resources.ApplyResources(this.columnHeaderName, "columnHeaderName");
      // 
      // columnHeaderRevision
      // 
      resources.ApplyResources(this.columnHeaderRevision, "columnHeaderRevision");
      // 
      // columnHeaderVersion
      // 
      resources.ApplyResources(this.columnHeaderVersion, "columnHeaderVersion");
      // 
      // columnHeaderAuthor
      // 
      resources.ApplyResources(this.columnHeaderAuthor, "columnHeaderAuthor");
      // 
      // columnHeaderFilename
      // 
      resources.ApplyResources(this.columnHeaderFilename, "columnHeaderFilename");
      // 
      // columnHeaderRefObject
      // 
      resources.ApplyResources(this.columnHeaderRefObject, "columnHeaderRefObject");
      // 
      // columnHeaderRefRevision
      // 
      resources.ApplyResources(this.columnHeaderRefRevision, "columnHeaderRefRevision");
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
      // buttonClose
      // 
      this.buttonClose.AccessibleDescription = null;
      this.buttonClose.AccessibleName = null;
      resources.ApplyResources(this.buttonClose, "buttonClose");
      this.buttonClose.BackgroundImage = null;
      this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonClose.Font = null;
      this.buttonClose.Name = "buttonClose";
      this.toolTip.SetToolTip(this.buttonClose, resources.GetString("buttonClose.ToolTip"));
      // 
      // repositoryHistoryControl
      // 
      this.repositoryHistoryControl.AccessibleDescription = null;
      this.repositoryHistoryControl.AccessibleName = null;
      resources.ApplyResources(this.repositoryHistoryControl, "repositoryHistoryControl");
      this.repositoryHistoryControl.BackColor = System.Drawing.SystemColors.Window;
      this.repositoryHistoryControl.BackgroundImage = null;
      this.repositoryHistoryControl.Font = null;
      this.repositoryHistoryControl.Name = "repositoryHistoryControl";
      this.toolTip.SetToolTip(this.repositoryHistoryControl, resources.GetString("repositoryHistoryControl.ToolTip"));
      // 
      // groupBox
      // 
      this.groupBox.AccessibleDescription = null;
      this.groupBox.AccessibleName = null;
      resources.ApplyResources(this.groupBox, "groupBox");
      this.groupBox.BackgroundImage = null;
      this.groupBox.Controls.Add(this.repositoryHistoryControl);
      this.groupBox.Controls.Add(this.listViewDocuments);
      this.groupBox.Font = null;
      this.groupBox.Name = "groupBox";
      this.groupBox.TabStop = false;
      this.toolTip.SetToolTip(this.groupBox, resources.GetString("groupBox.ToolTip"));
      // 
      // DeleteForm
      // 
      this.AcceptButton = this.buttonClose;
      this.AccessibleDescription = null;
      this.AccessibleName = null;
      resources.ApplyResources(this, "$this");
      this.BackgroundImage = null;
      this.CancelButton = this.buttonClose;
      this.Controls.Add(this.groupBox);
      this.Controls.Add(this.buttonHelp);
      this.Controls.Add(this.buttonClose);
      this.Font = null;
      this.Name = "DeleteForm";
      this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
      this.groupBox.ResumeLayout(false);
      this.ResumeLayout(false);

    }

  }

}
