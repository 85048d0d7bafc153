/*
 * Provides a search panel that queries the repository for elements related to a referencing BPMN
 * element, lists the hits and exposes the chosen one. The caller first calls InitToReferActivity,
 * InitToSetIdentical or Init to store the referencing element, the group header texts, the
 * document and the default folder. Search runs from the search button, the Enter key or an
 * accepted advanced dialog, each of which opens a modal progress form that is given this control
 * as its job, and RunJob takes that form as its parameter. RunJob chooses the element types to
 * query from the referencing element's runtime type, merges duplicate hits and stores a newly
 * built BPMNElement in each row's Tag. The advanced criteria fields persist between searches, and
 * any failure during a run is recorded in the flag read through Successful.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Addin.ImageLists;

using PelvoLin.ProcessModeler.Common.BackgroundProgress;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Util;

using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Configuration;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
  public class ElementSearchControl : UserControl,
    ILocalizableForm,
    IProgressJob
  {
    #region Constants
    /// <summary>
    /// Resource key for the message passed to the progress form in buttonSearch_Click.
    /// </summary>
    public const string PROGRESS_TEXT = "progress.text";
    /// <summary>
    /// Header key for the search group when the control is initialised through InitToReferActivity;
    /// the next key is used by InitToSetIdentical.
    /// </summary>
    public const string GROUP_SEARCH_REFER_TEXT = "groupSearchRefer.text";
    public const string GROUP_SEARCH_IDENTICAL_TEXT = "groupSearchIdentical.text";
    #endregion

    #region Fields and Properties
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.GroupBox groupBoxSearch;
    private System.Windows.Forms.Button buttonAdvanced;
    private System.Windows.Forms.CheckBox checkBoxIncludeHistory;
    private System.Windows.Forms.Button buttonSearch;
    private System.Windows.Forms.TextBox textBoxSearch;
    private System.Windows.Forms.GroupBox groupBoxResults;
    private System.Windows.Forms.ListView listViewRepository;
    private System.Windows.Forms.ColumnHeader columnHeaderElement;
    private System.Windows.Forms.ColumnHeader columnHeaderDiagram;
    private System.Windows.Forms.ColumnHeader columnHeaderRevision;
    private System.Windows.Forms.ColumnHeader columnHeaderVersion;
    private System.Windows.Forms.ColumnHeader columnHeaderAuthor;
    private System.Windows.Forms.ColumnHeader columnHeaderModified;
    private System.Windows.Forms.ColumnHeader columnHeaderFilename;
    private System.Windows.Forms.ToolTip toolTip;

    /// <summary>
    /// Supplies the row icons, looked up by the element type string of each result; Dispose
    /// releases it together with components.
    /// </summary>
    private readonly BPMNElementImageList elementImageList = new BPMNElementImageList();

    /// <summary>
    /// Document that scopes the search; when it is null or not a repository document, RunJob passes
    /// 0 as the document id.
    /// </summary>
    private VisioDocument visioDocument;

    private readonly FormResourceManager formResourceManager;

    /// <summary>
    /// Advanced criteria passed unchanged to Search on every run. They start as empty strings, null
    /// revisions, DateTime.MaxValue dates and folder id Int32.MaxValue, and they change only when
    /// the advanced dialog returns OK or when Init finds the root folder.
    /// </summary>
    private string advSearchKeywords = "";
    private string advSearchAuthor = "";
    private string advSearchVersion = "";
    private Database.ObjectData.Revision advFromRevision = null;
    private Database.ObjectData.Revision advToRevision = null;
    private DateTime advSearchModifiedFrom = DateTime.MaxValue;
    private DateTime advSearchModifiedTo = DateTime.MaxValue;
    private string advSearchCategories = "";
    private System.Windows.Forms.ColumnHeader columnHeaderFolders;
    private int advSearchFolderId = Int32.MaxValue;
    private bool advSearchFolderRecursive = true;
    /// <summary>
    /// Element the search starts from; its runtime type decides which element types are queried and
    /// which attribute holds its current reference.
    /// </summary>
    private BPMNElement referencingElement;

    /// <summary>
    /// Starts true and is set to false when RunJob catches an exception, including a user
    /// cancellation.
    /// </summary>
    private bool successful = true;
    #endregion

    /// <summary>
    /// InitializeComponent must run first because localization, the image list and the sorter all
    /// work on the controls it creates.
    /// </summary>
    public ElementSearchControl()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();
      
      // localize the form
      this.formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());

      // Data binding
      this.listViewRepository.SmallImageList = this.elementImageList.ImageList;

      // The Revision column is sorted as a string and Modified as a date, because RunJob writes
      // Modified as a short date followed by a short time. The column indices come from the
      // Columns enum, so that enum must match the column order in InitializeComponent.
      ListViewItemSorter sorter = new ListViewItemSorter(this.listViewRepository);
      sorter.AddSpecialSortingColumn((int) Columns.Revsion, ListViewItemSorter.SpecialSorter.String);
      sorter.AddSpecialSortingColumn((int) Columns.Modified, ListViewItemSorter.SpecialSorter.Date);

      this.listViewRepository.ListViewItemSorter = sorter;
    }

    #region ILocalizableForm
    public string ResourceManagerBaseName
    {
      get
      {
        return "PelvoLin.ProcessModeler.Addin.Repository.Util.Resources.ElementSearchControl";
      }
    }

    public System.ComponentModel.IContainer Components
    {
     get
     {
       return this.components;
     }
    }

    /// <summary>
    /// Looks the key up in the resource manager created in the constructor, so it cannot be used
    /// before the constructor has localized the form.
    /// </summary>
    public string GetResourceString(string key)
    {
      return FormResourceManager.GetString(this.formResourceManager, key);
    }
    #endregion

    /// <summary>
    /// Sets up the control for choosing a referenced activity. It differs from InitToSetIdentical
    /// only in the header key, and both must run before a search so that referencingElement, the
    /// document and the default folder are set.
    /// </summary>
    public void InitToReferActivity(BPMNActivity referencingActivity,
      string groupResultsText, VisioDocument visioDocument)
    {
      this.referencingElement = referencingActivity;

      // init group header texts
      this.groupBoxSearch.Text = GetResourceString(GROUP_SEARCH_REFER_TEXT);
      this.groupBoxResults.Text = groupResultsText;

      // other
      Init(visioDocument);
    }

    public void InitToSetIdentical(BPMNElement referencingElement,
      string groupResultsText, VisioDocument visioDocument)
    {
      this.referencingElement = referencingElement;

      // init group header texts
      this.groupBoxSearch.Text = GetResourceString(GROUP_SEARCH_IDENTICAL_TEXT);
      this.groupBoxResults.Text = groupResultsText;

      // other
      Init(visioDocument);
    }

    /// <summary>
    /// Stores the document and makes the root folder the default search folder. If the lookup fails
    /// or returns null, the error is logged and the previous folder id stays, which is
    /// Int32.MaxValue on first use. Called on its own, it leaves referencingElement null, so RunJob
    /// finds no element type and runs a single unfiltered query.
    /// </summary>
    public void Init(VisioDocument visioDocument)
    {
      this.visioDocument = visioDocument;

      try
      {
        // search in root folder by default
        FolderData rootFolder = new Folder().GetRootFolderData();
        if (rootFolder != null)
        {
          this.advSearchFolderId = rootFolder.FolderId;
        }
      }
      catch (Exception e)
      {
        PMLogger.Instance.ErrorLog(GetType(), e.Message);
        PMLogger.Instance.DebugLog(e);
      }
    }

    /// <summary>
    /// Returns the element that RunJob stored in the Tag of the only selected row, or null when no
    /// row is selected.
    /// </summary>
    public BPMNElement SelectedElement
    {
      get
      {
        if ((this.listViewRepository.SelectedItems != null) &&
            (this.listViewRepository.SelectedItems.Count == 1))
        {
          return (BPMNElement) this.listViewRepository.SelectedItems[0].Tag;
        }
        return null;
      }
    }

    /// <summary>
    /// The gray fore colour set in RunJob is the only marker of an already referenced result, so
    /// changing that colour there changes what this property reports.
    /// </summary>
    public bool SelectedElementIsReferenced
    {
      get
      {
        return ((this.listViewRepository.SelectedItems != null) &&
          (this.listViewRepository.SelectedItems.Count == 1) &&
          (this.listViewRepository.SelectedItems[0].ForeColor == Color.Gray));
      }
    }

    public ListView RepositoryElementListView
    {
      get
      {
        return this.listViewRepository;
      }
    }

    public bool ReportsProgress
    {
      get
      {
        return false;
      }
    }

    public bool Successful
    {
      get
      {
        return this.successful;
      }
    }

    public void SetFocusToSearchTextBox()
    {
      this.textBoxSearch.Focus();
    }

    /// <summary>
    /// The image list is released only inside the components null check, together with the designer
    /// components.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (this.components != null)
        {
          this.components.Dispose();

          this.elementImageList.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElementSearchControl));
      this.groupBoxSearch = new System.Windows.Forms.GroupBox();
      this.buttonAdvanced = new System.Windows.Forms.Button();
      this.checkBoxIncludeHistory = new System.Windows.Forms.CheckBox();
      this.buttonSearch = new System.Windows.Forms.Button();
      this.textBoxSearch = new System.Windows.Forms.TextBox();
      this.groupBoxResults = new System.Windows.Forms.GroupBox();
      this.listViewRepository = new System.Windows.Forms.ListView();
      this.columnHeaderElement = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderDiagram = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderRevision = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderVersion = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderAuthor = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderModified = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderFolders = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderFilename = new System.Windows.Forms.ColumnHeader();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.groupBoxSearch.SuspendLayout();
      this.groupBoxResults.SuspendLayout();
      this.SuspendLayout();
      //
      // groupBoxSearch
      //
      this.groupBoxSearch.AccessibleDescription = null;
      this.groupBoxSearch.AccessibleName = null;
      resources.ApplyResources(this.groupBoxSearch, "groupBoxSearch");
      this.groupBoxSearch.BackgroundImage = null;
      this.groupBoxSearch.Controls.Add(this.buttonAdvanced);
      this.groupBoxSearch.Controls.Add(this.checkBoxIncludeHistory);
      this.groupBoxSearch.Controls.Add(this.buttonSearch);
      this.groupBoxSearch.Controls.Add(this.textBoxSearch);
      this.groupBoxSearch.Font = null;
      this.groupBoxSearch.Name = "groupBoxSearch";
      this.groupBoxSearch.TabStop = false;
      this.toolTip.SetToolTip(this.groupBoxSearch, resources.GetString("groupBoxSearch.ToolTip"));
      //
      // buttonAdvanced
      //
      this.buttonAdvanced.AccessibleDescription = null;
      this.buttonAdvanced.AccessibleName = null;
      resources.ApplyResources(this.buttonAdvanced, "buttonAdvanced");
      this.buttonAdvanced.BackgroundImage = null;
      this.buttonAdvanced.Font = null;
      this.buttonAdvanced.Name = "buttonAdvanced";
      this.toolTip.SetToolTip(this.buttonAdvanced, resources.GetString("buttonAdvanced.ToolTip"));
      this.buttonAdvanced.Click += new System.EventHandler(this.buttonAdvanced_Click);
      //
      // checkBoxIncludeHistory
      //
      this.checkBoxIncludeHistory.AccessibleDescription = null;
      this.checkBoxIncludeHistory.AccessibleName = null;
      resources.ApplyResources(this.checkBoxIncludeHistory, "checkBoxIncludeHistory");
      this.checkBoxIncludeHistory.BackgroundImage = null;
      this.checkBoxIncludeHistory.Font = null;
      this.checkBoxIncludeHistory.Name = "checkBoxIncludeHistory";
      this.toolTip.SetToolTip(this.checkBoxIncludeHistory, resources.GetString("checkBoxIncludeHistory.ToolTip"));
      //
      // buttonSearch
      //
      this.buttonSearch.AccessibleDescription = null;
      this.buttonSearch.AccessibleName = null;
      resources.ApplyResources(this.buttonSearch, "buttonSearch");
      this.buttonSearch.BackgroundImage = null;
      this.buttonSearch.Font = null;
      this.buttonSearch.Name = "buttonSearch";
      this.toolTip.SetToolTip(this.buttonSearch, resources.GetString("buttonSearch.ToolTip"));
      this.buttonSearch.Click += new System.EventHandler(this.buttonSearch_Click);
      //
      // textBoxSearch
      //
      this.textBoxSearch.AccessibleDescription = null;
      this.textBoxSearch.AccessibleName = null;
      resources.ApplyResources(this.textBoxSearch, "textBoxSearch");
      this.textBoxSearch.BackgroundImage = null;
      this.textBoxSearch.Font = null;
      this.textBoxSearch.Name = "textBoxSearch";
      this.toolTip.SetToolTip(this.textBoxSearch, resources.GetString("textBoxSearch.ToolTip"));
      this.textBoxSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxSearch_KeyDown);
      //
      // groupBoxResults
      //
      this.groupBoxResults.AccessibleDescription = null;
      this.groupBoxResults.AccessibleName = null;
      resources.ApplyResources(this.groupBoxResults, "groupBoxResults");
      this.groupBoxResults.BackgroundImage = null;
      this.groupBoxResults.Controls.Add(this.listViewRepository);
      this.groupBoxResults.Font = null;
      this.groupBoxResults.Name = "groupBoxResults";
      this.groupBoxResults.TabStop = false;
      this.toolTip.SetToolTip(this.groupBoxResults, resources.GetString("groupBoxResults.ToolTip"));
      //
      // listViewRepository
      //
      this.listViewRepository.AccessibleDescription = null;
      this.listViewRepository.AccessibleName = null;
      resources.ApplyResources(this.listViewRepository, "listViewRepository");
      this.listViewRepository.BackgroundImage = null;
      this.listViewRepository.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                         this.columnHeaderElement,
                                                                                         this.columnHeaderDiagram,
                                                                                         this.columnHeaderRevision,
                                                                                         this.columnHeaderVersion,
                                                                                         this.columnHeaderAuthor,
                                                                                         this.columnHeaderModified,
                                                                                         this.columnHeaderFolders,
                                                                                         this.columnHeaderFilename});
      this.listViewRepository.Font = null;
      this.listViewRepository.FullRowSelect = true;
      this.listViewRepository.MultiSelect = false;
      this.listViewRepository.Name = "listViewRepository";
      this.toolTip.SetToolTip(this.listViewRepository, resources.GetString("listViewRepository.ToolTip"));
      this.listViewRepository.UseCompatibleStateImageBehavior = false;
      this.listViewRepository.View = System.Windows.Forms.View.Details;
      this.listViewRepository.Resize += new System.EventHandler(this.listViewRepository_Resize);
      //
      // columnHeaderElement
      //
      resources.ApplyResources(this.columnHeaderElement, "columnHeaderElement");
      //
      // columnHeaderDiagram
      //
      resources.ApplyResources(this.columnHeaderDiagram, "columnHeaderDiagram");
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
      // columnHeaderModified
      //
      resources.ApplyResources(this.columnHeaderModified, "columnHeaderModified");
      //
      // columnHeaderFolders
      //
      resources.ApplyResources(this.columnHeaderFolders, "columnHeaderFolders");
      //
      // columnHeaderFilename
      //
      resources.ApplyResources(this.columnHeaderFilename, "columnHeaderFilename");
      //
      // ElementSearchControl
      //
      this.AccessibleDescription = null;
      this.AccessibleName = null;
      resources.ApplyResources(this, "$this");
      this.BackgroundImage = null;
      this.Controls.Add(this.groupBoxResults);
      this.Controls.Add(this.groupBoxSearch);
      this.Font = null;
      this.Name = "ElementSearchControl";
      this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
      this.groupBoxSearch.ResumeLayout(false);
      this.groupBoxSearch.PerformLayout();
      this.groupBoxResults.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion
    
    /// <summary>
    /// ShowDialog blocks until the progress form closes, and the form is disposed right after, so
    /// each search uses a fresh progress form.
    /// </summary>
    private void buttonSearch_Click(object sender, EventArgs e)
    {
      AdvancedProgessForm progress = new AdvancedProgessForm(this, CoreResourceHelper.Instance.GetStringValue("pmr.repository"),
        GetResourceString(PROGRESS_TEXT), VisioApplication.IsVisio2007OrHigher());
      progress.ShowDialog(this);
      progress.Dispose();
    }

    /// <summary>
    /// Clears the list, finds the element types and current reference from referencingElement,
    /// queries once per type and fills the list. Each cancellation check throws an exception
    /// carrying the cancel text, so a cancelled run ends in the outer catch, is shown like an error
    /// and clears the successful flag.
    /// </summary>
    public void RunJob(AdvancedProgessForm progress)
    {
      try
      {
        // reset result
        this.listViewRepository.Items.Clear();
        progress.SetProgress();
        // get search settings
        string textBoxText = this.textBoxSearch.Text;
        if (progress.UserCanceled) throw new Exception(progress.CancelText);
        // the element search depends on the referencing element
        ArrayList elementTypes = new ArrayList();

        // Guid and "diagramGuid;revision" text of the current reference, used below to show the
        // matching row in bold; both stay empty when the referencing element carries no reference.
        string referencingElementGuid = string.Empty;
        string referencingElementDiagramGuidAndRevision = string.Empty;

        int currentFolderId = 0;

        // A task searches only for tasks; its reference comes from the task ref, and the diagram
        // part comes from the TaskRef system attribute, in the same "BpdGuid;BpdRevision" form
        // that is written for tasks further down.
        if (this.referencingElement is BPMNTask)
        {
          if (progress.UserCanceled) throw new Exception(progress.CancelText);
          progress.SetProgress();
          elementTypes.Add("Task");
          // get ref of referencing Task
          if (((BPMNTask) this.referencingElement).HasTaskRef())
          {
            progress.SetProgress();
            referencingElementGuid = ((BPMNTask) this.referencingElement).GetTaskRef().GetId();
            SystemDefinedAttribute sda = ((BPMNTask) this.referencingElement).GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.TaskRef);
            if ((sda != null) && (sda.Value != null) && (sda.Value.ToString().Length > 0))
            {
              referencingElementDiagramGuidAndRevision = sda.Value.ToString();
            }
          }
        }
        else if (this.referencingElement is BPMNSubProcess)
        {
          progress.SetProgress();
          if (progress.UserCanceled) throw new Exception(progress.CancelText);
          elementTypes.Add("Sub-Process");
          elementTypes.Add("Process");
          // get ref of referencing SubProcess
          if (((BPMNSubProcess) this.referencingElement).IsReusable() && ((BPMNSubProcess) this.referencingElement).HasSubProcessRef())
          {
            progress.SetProgress();
            if (progress.UserCanceled) throw new Exception(progress.CancelText);
            referencingElementGuid = ((BPMNSubProcess) this.referencingElement).GetSubProcessRef().GetId();
            BPMNAttribute bpmnAttrDiagramRef = this.referencingElement.GetAttributeByName("DiagramRef");
            if ((bpmnAttrDiagramRef != null) && (bpmnAttrDiagramRef.GetStringAttributeValue().Length > 0))
            {
              referencingElementDiagramGuidAndRevision = bpmnAttrDiagramRef.GetStringAttributeValue();
            }
          }
        }
        else
        {
          progress.SetProgress();
          if (progress.UserCanceled) throw new Exception(progress.CancelText);
          // other element - the only restriction is not to refer to itself
          if (this.referencingElement is BPMNDataObject)
          {
            elementTypes.Add("DataObject");
          }
          else if (this.referencingElement is BPMNGroup)
          {
            elementTypes.Add("Group");
          }
          else if (this.referencingElement is BPMNTextAnnotation)
          {
            elementTypes.Add("TextAnnotation");
          }
          else if (this.referencingElement is BPMNLane)
          {
            elementTypes.Add("Lane");
          }
          else if (this.referencingElement is BPMNPool)
          {
            elementTypes.Add("Pool");
          }
          if (elementTypes.Count > 0)
          {
            progress.SetProgress();
            referencingElementGuid = this.referencingElement.GetId();
            SystemDefinedAttribute sda =
              this.referencingElement.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.BpdRef);
            if ((sda != null) && (sda.Value != null) && (sda.Value.ToString().Length > 0))
            {
              referencingElementDiagramGuidAndRevision = sda.Value.ToString();
            }
          }
        }
        if (progress.UserCanceled) throw new Exception(progress.CancelText);

        // The document id is used only when the document is registered as a repository document;
        // otherwise 0 is passed.
        if ((this.visioDocument != null) &&
          (RepositoryDocument.Get(this.visioDocument.Document) != null) &&
          (RepositoryDocument.Get(this.visioDocument.Document).FolderDocumentData != null))
        {
          currentFolderId = RepositoryDocument.Get(this.visioDocument.Document).DocumentData.DocumentId;
        }
        progress.SetProgress();

        // search
        ArrayList searchResults = new ArrayList();
        // With no types there is a single query with a null type; otherwise there is one query per
        // type and the hits are appended, so a sub-process causes two queries.
        if (elementTypes.Count == 0)
        {
          progress.SetProgress();
          if (progress.UserCanceled) throw new Exception(progress.CancelText);
          // search without referencing the current element (e.g. diagram element was selected)
          searchResults.AddRange(Search(currentFolderId, textBoxText, null));
        }
        else
        {
          // search with referencing the current element
          foreach (string elementType in elementTypes)
          {
            if (progress.UserCanceled) throw new Exception(progress.CancelText);
            searchResults.AddRange(Search(currentFolderId, textBoxText, elementType));
          }
        }

        progress.SetProgress();
        // With no hits the progress form is closed before the message box is shown, and the method
        // returns without changing the successful flag.
        if ((searchResults == null) || (searchResults.Count == 0))
        {
          progress.Close();
          // return, if no results
          MessageBox.Show(this, CoreResourceHelper.Instance.GetStringValue("pmr.error.noSearchResults"),
            CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OK, MessageBoxIcon.Information);
          return;
        }
        if (progress.UserCanceled) throw new Exception(progress.CancelText);

        // display results
        this.listViewRepository.BeginUpdate();
        try
        {
        progress.SetProgress();
        // Maps element guid plus diagram revision to the Folder sub-item of the row already added.
        // The same element found in folders A and B in one revision therefore becomes a single row
        // whose folder text is "A; B".
        Hashtable results = new Hashtable();
        foreach (ElementSearchResult searchResult in searchResults)
        {
          if (progress.UserCanceled) throw new Exception(progress.CancelText);
          // Process hits are shown only when the referencing element is a sub-process; in an
          // unfiltered search, process hits are dropped as well.
          if ((searchResult.ElementType == "Process") &&
            !(this.referencingElement is BPMNSubProcess))
          {
            // do not display Process as referencing activity cannot have a Process
            progress.SetProgress();
            continue;
          }

          progress.SetProgress();
          string searchResultKey = searchResult.ElementGuid + searchResult.BpdRevision;
          if (results.Contains(searchResultKey))
          {
            // add folder
            progress.SetProgress();
            if (progress.UserCanceled) throw new Exception(progress.CancelText);
            (((ListViewItem.ListViewSubItem)results[searchResultKey])).Text =
              ((ListViewItem.ListViewSubItem)results[searchResultKey]).Text + "; " + searchResult.FolderFullName;
          }
          else
          {
            // add item
            progress.SetProgress();
            if (progress.UserCanceled) throw new Exception(progress.CancelText);
            ListViewItem item;
            if ((searchResult.ElementName == null) || (searchResult.ElementName.Length == 0))
            {
              item = new ListViewItem(CoreResourceHelper.Instance.GetStringValue("pm.element.displaytext.unnamed"));
            }
            else
            {
              item = new ListViewItem(searchResult.ElementName);
            }
            item.UseItemStyleForSubItems = true;
            // mark current if it belongs to the current diagram
            if ((referencingElementGuid == searchResult.ElementGuid) &&
              ((searchResult.BpdGuid + ";" + searchResult.BpdRevision) == referencingElementDiagramGuidAndRevision))
            {
              item.Font = new System.Drawing.Font(item.Font, FontStyle.Bold);
            }
            else
            {
              item.Font = new System.Drawing.Font(item.Font, FontStyle.Regular);
            }
            progress.SetProgress();
            // grey out already referencing elements
            if (elementTypes.Count > 0 && searchResult.IsReferenced)
            {
              item.ForeColor = Color.Gray;
            }
            else
            {
              item.ForeColor = Color.Black;
            }
            progress.SetProgress();
            // fill rest
            item.ImageIndex = this.elementImageList.GetImageIndex(searchResult.ElementType);
            item.SubItems.Add(searchResult.BpdName);
            item.SubItems.Add(searchResult.BpdRevision.DisplayRevision);
            item.SubItems.Add(searchResult.BpdVersion);
            item.SubItems.Add(searchResult.BpdAuthor);
            item.SubItems.Add(searchResult.BpdModifiedOn.ToShortDateString() + " " + searchResult.BpdModifiedOn.ToShortTimeString());
            // The value stored is the Folder sub-item (index 6), which later duplicates of the
            // same key extend.
            results.Add(searchResultKey, item.SubItems.Add(searchResult.FolderFullName));
            item.SubItems.Add(searchResult.BpdFilename);
            progress.SetProgress();
            // fill actual element by careful use of BPMNElementFactory
            BPMNElement element = BPMNElementFactory.GetInstance().CreateElementType(searchResult.ElementType);
            BPMNAttribute attribute;
            attribute = element.GetAttributeByName("Id");
            if (attribute != null)
            {
              attribute.SetStringAttributeValue(searchResult.ElementGuid);
            }
            attribute = element.GetAttributeByName("Name");
            if ((attribute != null) && (searchResult.ElementName != null))
            {
              attribute.SetStringAttributeValue(searchResult.ElementName);
            }
            progress.SetProgress();
            // store the ref text
            if (progress.UserCanceled) throw new Exception(progress.CancelText);
            if (element is BPMNTask)
            {
              SystemDefinedAttribute.CreateByType(SystemDefinedAttribute.AttributeType.TaskRef, element, searchResult.BpdGuid + ";" + searchResult.BpdRevision);
            }
            else if (element is BPMNSubProcess)
            {
              attribute = element.GetAttributeByName("DiagramRef");
              if (attribute != null)
              {
                attribute.SetStringAttributeValue(searchResult.BpdGuid + ";" + searchResult.BpdRevision);
              }
            }
            else if ((element is BPMNArtifact) || (element is BPMNSwimlane))
            {
              SystemDefinedAttribute.CreateByType(SystemDefinedAttribute.AttributeType.BpdRef, element, searchResult.BpdGuid + ";" + searchResult.BpdRevision);
            }
            else
            {
              SystemDefinedAttribute.CreateByType(SystemDefinedAttribute.AttributeType.TaskRef, element, searchResult.BpdGuid + ";" + searchResult.BpdRevision);
            }
            progress.SetProgress();
            if (progress.UserCanceled) throw new Exception(progress.CancelText);
            // SelectedElement returns this element to the caller.
            item.Tag = element;
            // add to results
            this.listViewRepository.Items.Add(item);
          }
        }
        }
        finally
        {
          // Runs in finally so the list resumes drawing even when a cancellation exception leaves
          // the loop.
          this.listViewRepository.EndUpdate();
        }

        progress.SetProgress();
        // Compares the raw hit count, before merging and before dropping processes, so the message
        // can appear even though fewer rows are shown.
        if (searchResults.Count >= Configuration.MaximumSearchResults)
        {
          MessageBox.Show(this, string.Format(CoreResourceHelper.Instance.GetStringValue("pmr.error.maximumSearchResults"),
            Configuration.MaximumSearchResults), CoreResourceHelper.Instance.GetStringValue("pmr.repository"),
            MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
      }
      catch (Exception e)
      {
        // Cancellations and failures end here: the error is logged and shown, and the successful
        // flag is cleared.
        progress.SetProgress();
        this.successful = false;
        PMLogger.Instance.Log(e);
        ExceptionUtil.Instance.ShowException(e);
      }
    }

    /// <summary>
    /// Adds the search text, the history checkbox and all stored advanced criteria;
    /// referencingElementName is the element type string, or null for an unfiltered query.
    /// </summary>
    private ICollection Search(int documentId, string searchText, string referencingElementName)
    {
      return new Element().SearchForElements(documentId, searchText,
        this.checkBoxIncludeHistory.Checked, referencingElementName,
      this.advSearchKeywords, advSearchAuthor, advSearchVersion,
      advFromRevision, advToRevision, advSearchModifiedFrom, advSearchModifiedTo,
      advSearchCategories, advSearchFolderId, advSearchFolderRecursive);
    }

    /// <summary>
    /// The dialog starts from the current criteria. On OK all of them are replaced and a search
    /// runs at once; on any other result the previous criteria stay.
    /// </summary>
    private void buttonAdvanced_Click(object sender, System.EventArgs e)
    {
      ElementAdvancedSearchForm elementAdvancedSearchForm =
        new ElementAdvancedSearchForm(this.advSearchKeywords, this.advSearchAuthor, 
        this.advSearchVersion, this.advFromRevision, this.advToRevision, 
        this.advSearchModifiedFrom, this.advSearchModifiedTo, 
        this.advSearchCategories, this.advSearchFolderId, this.advSearchFolderRecursive);
      DialogResult dialogResult = elementAdvancedSearchForm.ShowDialog();
      if (dialogResult == DialogResult.OK)
      {
        this.advSearchKeywords = elementAdvancedSearchForm.Keywords;
        this.advSearchAuthor = elementAdvancedSearchForm.Author;
        this.advSearchVersion = elementAdvancedSearchForm.Version;
        this.advFromRevision = elementAdvancedSearchForm.FromRevision;
        this.advToRevision = elementAdvancedSearchForm.ToRevision;
        this.advSearchModifiedFrom = elementAdvancedSearchForm.ModifiedFrom;
        this.advSearchModifiedTo = elementAdvancedSearchForm.ModifiedTo;
        this.advSearchCategories = elementAdvancedSearchForm.Categories;
        this.advSearchFolderId = elementAdvancedSearchForm.FolderId;
        this.advSearchFolderRecursive = elementAdvancedSearchForm.FolderRecursive;
        // do the actual search
        this.buttonSearch_Click(sender, e);
      }
    }

    private void textBoxSearch_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      // Keys.Enter and Keys.Return have the same value, so either test matches the same key.
      if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
      {
        this.buttonSearch_Click(sender, e);
      }
    }

    /// <summary>
    /// The width minus 20 pixels is split into 14 units (2+2+1+1+2+2+2+2). For example, a width of
    /// 440 gives a unit of 30, so Element is 60 and Revision is 30 pixels wide. A width of 300
    /// gives 20, which is raised to 30, so the columns total 420 pixels and exceed the list.
    /// </summary>
    private void listViewRepository_Resize(object sender, System.EventArgs e)
    {
      // we display 8 columns
      // for each column reserve a space
      double columnSize = (this.listViewRepository.Width - 20)/14.0;
      // set minimum width
      if (columnSize < 30)
        columnSize = 30;
      // assign to each column ...      
      this.listViewRepository.Columns[(int) Columns.Element].Width = (int) (2 * columnSize);
      this.listViewRepository.Columns[(int) Columns.Diagram].Width = (int) (2 * columnSize);
      this.listViewRepository.Columns[(int) Columns.Revsion].Width = (int) (1 * columnSize);
      this.listViewRepository.Columns[(int) Columns.Version].Width = (int) (1 * columnSize);
      this.listViewRepository.Columns[(int) Columns.Author].Width = (int) (2 * columnSize);
      this.listViewRepository.Columns[(int) Columns.Modified].Width = (int) (2 * columnSize);
      this.listViewRepository.Columns[(int) Columns.Folder].Width = (int) (2 * columnSize);
      this.listViewRepository.Columns[(int) Columns.Filename].Width = (int) (2 * columnSize);
    }

    /// <summary>
    /// Indices must match the column order in InitializeComponent and the sub-item order in RunJob.
    /// </summary>
    private enum Columns : int
    {
      Element = 0,
      Diagram = 1,
      Revsion = 2,
      Version = 3,
      Author = 4,
      Modified = 5,
      Folder = 6,
      Filename = 7
    }
  }
}
