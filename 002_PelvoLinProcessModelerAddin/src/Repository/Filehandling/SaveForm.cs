/*
 * Collects and shows metadata for a document, then stores the document file and that metadata in
 * the repository. There are two ways in: the add-in constructors take a RepositoryDocument and an
 * optional VisioDocument, and the external constructors take a DocumentData record and a temporary
 * file path. Init fills the server labels, then the document fields (FillBpdOrVisioInformation or
 * FillOtherDocumentInformation, which both end in FillDocumentInformation), then the folder box.
 * On OK, SaveDocument builds a record from the controls, PrepareDocumentBinaryData adds the file
 * bytes and diagram XML, and a save transaction is started. The fields documentData and
 * selectedFolderId are shared by all these steps and decide, through
 * UpdateOkButtonByCheckPermission, whether OK is enabled.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Output;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Exception;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.Exceptions;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Addin.Repository.Util;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Addin.Menu;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Addin.Repository.Transaction;
using PelvoLin.ProcessModeler.Addin.Repository.Explorer;

namespace PelvoLin.ProcessModeler.Addin.Repository.Filehandling
{
  /// <summary>
  /// Summary description for SaveForm.
  /// </summary>
  public class SaveForm : Form, ILocalizableForm
  {
    #region Fields

    private System.Windows.Forms.GroupBox groupBoxVersionInfo;
    private System.Windows.Forms.Label labelModified;
    private System.Windows.Forms.Label labelCreation;
    private System.Windows.Forms.Label labelFilename;
    private System.Windows.Forms.Label labelAuthor;
    private System.Windows.Forms.Label labelBpdName;
    private System.Windows.Forms.Label labelBpdId;
    private System.Windows.Forms.GroupBox groupBoxFileinfo;
    private System.Windows.Forms.Label labelModifiedDateData;
    private System.Windows.Forms.Label labelCreationDateData;
    private System.Windows.Forms.Label labelBpdIdData;
    private System.Windows.Forms.Button buttonHelp;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.CheckBox checkBoxNewRevision;
    private System.Windows.Forms.Label labelRevisionData;
    private System.Windows.Forms.Label labelVersion;
    private System.Windows.Forms.Label labelRevision;
    private System.Windows.Forms.GroupBox groupBoxRepository;
    private System.Windows.Forms.Label labelServerType;
    private System.Windows.Forms.Label labelServerTypeData;
    private System.Windows.Forms.Label labelServerName;
    private System.Windows.Forms.Label labelServerNameData;
    private System.Windows.Forms.Button buttonBrowseFolder;
    private System.Windows.Forms.TextBox textBoxFolder;
    private System.Windows.Forms.Label labelFolder;
    private System.Windows.Forms.Label labelComment;
    private System.Windows.Forms.TextBox textBoxKeywords;
    private System.Windows.Forms.TextBox textBoxComment;
    private System.Windows.Forms.Button buttonKeywords;
    private System.Windows.Forms.Label labelKeywords;
    private System.Windows.Forms.ToolTip toolTip;
    private System.Windows.Forms.TextBox textBoxName;
    private System.Windows.Forms.TextBox textBoxAuthor;
    private System.Windows.Forms.TextBox textBoxFilename;
    private System.Windows.Forms.TextBox textBoxVersion;
    private System.Windows.Forms.StatusStrip statusStrip;
    private System.Windows.Forms.ToolStripProgressBar progressBar;
    /// <summary>
    /// True only when the external constructors were used. It decides whether data is read from
    /// tempFilename and documentData or from repositoryDocument and visioDocument.
    /// </summary>
    private readonly bool saveExternDocument;
    /// <summary>
    /// Only read in the second branch of PrepareDocumentBinaryData. The first branch there calls
    /// SaveAsEx whatever this flag holds.
    /// </summary>
    private readonly bool doNotSaveActualVisioDocBecauseAlreadySaved;
    /// <summary>
    /// Every constructor overwrites this starting value. int.MaxValue is also the "not found"
    /// result that textBoxFolder_Leave checks for GetFolderIdFromFullName.
    /// </summary>
    private int selectedFolderId = int.MaxValue;
    private readonly RepositoryDocument repositoryDocument;
    /// <summary>
    /// Not readonly because FillDocumentInformation may replace it with the chosen head revision. A
    /// null value means no repository record is known. That makes the permission check use the
    /// folder, and it forces a new revision.
    /// </summary>
    private DocumentData documentData;
    /// <summary>
    /// Set only by the external constructors, so it stays null on the add-in path.
    /// </summary>
    private readonly string tempFilename;
    /// <summary>
    /// Set only by the external constructors. On the add-in path the message boxes that use it get
    /// a null owner.
    /// </summary>
    private readonly IWin32Window windowOwner;
    /// <summary>
    /// May be null on the add-in path. When it is set, the diagram branches run: diagram
    /// attributes, XML nodes and SaveBPDTransaction.
    /// </summary>
    private readonly VisioDocument visioDocument;
    /// <summary>
    /// These resource keys set the id and name captions. The plain pair is used when there is no
    /// diagram, and the "_BPD_" pair when there is one.
    /// </summary>
    private const string DOCUMENT_ID_TEXT = "documentId.text";
    private const string DOCUMENT_ID_BPD_TEXT = "Id.text";
    private const string DOCUMENT_NAME_TEXT = "documentName.text";
    private const string DOCUMENT_NAME_BPD_TEXT = "name.text";
    /// <summary>
    /// FillDocumentInformation puts this localized text in front of the current filename to build
    /// the filename tooltip.
    /// </summary>
    private const string FILENAME_TOOLTIP = "filename.tooltip";
    /// <summary>
    /// Assigned in Init after InitializeComponent. Until then GetFormResourceString returns an
    /// empty string.
    /// </summary>
    private FormResourceManager formResourceManager;
    private System.ComponentModel.IContainer components;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Constructor used by AddIn
    /// </summary>
    /// <param name="repositoryDocument">The document to save</param>
    /// <param name="visioDocument">The visio document to save</param>
    public SaveForm(RepositoryDocument repositoryDocument, VisioDocument visioDocument) : this(repositoryDocument, visioDocument, false)
    {
    }

    /// <summary>
    /// Constructor used by AddIn
    /// </summary>
    /// <param name="repositoryDocument">The document to save</param>
    /// <param name="visioDocument">The visio document to save</param>
    /// <param name="doNotSaveActualVisioDocBecauseAlreadySaved">Flag indicating that the Visio doc was already saved</param>
    public SaveForm(RepositoryDocument repositoryDocument, VisioDocument visioDocument, bool doNotSaveActualVisioDocBecauseAlreadySaved)
      : this(repositoryDocument, visioDocument, 1, doNotSaveActualVisioDocBecauseAlreadySaved)
    {
    }
    /// <summary>
    /// Constructor used by AddIn
    /// </summary>
    /// <param name="repositoryDocument">The document to save</param>
    /// <param name="visioDocument">The visio document to save</param>
    /// <param name="folderId">The folder id</param>
    public SaveForm(RepositoryDocument repositoryDocument, VisioDocument visioDocument, int folderId) : this(repositoryDocument, visioDocument, folderId, false)
    {
    }

    /// <summary>
    /// Constructor used by AddIn
    /// </summary>
    /// <param name="repositoryDocument">The document to save</param>
    /// <param name="visioDocument">The visio document to save</param>
    /// <param name="folderId">The folder id</param>
    /// <param name="doNotSaveActualVisioDocBecauseAlreadySaved">Flag indicating that the Visio doc was already saved</param>
    public SaveForm(RepositoryDocument repositoryDocument, VisioDocument visioDocument, int folderId, bool doNotSaveActualVisioDocBecauseAlreadySaved)
    {
      // All add-in constructors end here. The overloads without a folder id pass 1, and
      // FillDocumentInformation may later replace that value.
      this.doNotSaveActualVisioDocBecauseAlreadySaved = doNotSaveActualVisioDocBecauseAlreadySaved;
      this.repositoryDocument = repositoryDocument;
      this.visioDocument = visioDocument;
      // May be null. In that case FillDocumentInformation looks up existing head documents by the
      // id shown in the form.
      this.documentData = repositoryDocument.DocumentData;
      this.selectedFolderId = folderId;
      saveExternDocument = false;
      // Init must run last, because it reads every field set above.
      Init();
    }

    /// <summary>
    /// Constructor used by console application
    /// </summary>
    /// <param name="docData">The document data</param>
    /// <param name="tempFilename">full path to temporary document</param>
    /// <param name="iWin32Window">The parent window handle</param>
    public SaveForm(DocumentData docData, string tempFilename, IWin32Window iWin32Window) : this(docData, tempFilename, iWin32Window, false)
    {
    }

    /// <summary>
    /// Constructor used by console application
    /// </summary>
    /// <param name="docData">The document data</param>
    /// <param name="tempFilename">full path to temporary document</param>
    /// <param name="iWin32Window">The parent window handle</param>
    /// <param name="saveToNewDocument">True, if the document should be saved as a new document. False, if it should be saved as a new version of the selected document.</param>
    public SaveForm(DocumentData docData, string tempFilename, IWin32Window iWin32Window, bool saveToNewDocument)
    {
      this.documentData = docData;
      // External path: the document file is the given temporary file, and the Visio add-in objects
      // stay null.
      saveExternDocument = true;
      this.tempFilename = tempFilename;
      this.windowOwner = iWin32Window;
      this.selectedFolderId = 1;
      // For a new document, only Name, Author and Version are copied from docData. The record gets
      // a fresh GUID, the temporary file's name and the current time as both timestamps. Other
      // fields of docData, such as the id, revision and folder, are not carried over.
      if (saveToNewDocument)
      {
        documentData = DocumentData.CreateEmptyDocumentData();
        documentData.Guid = Guid.NewGuid().ToString();
        documentData.Name = docData.Name;
        documentData.Author = docData.Author;
        documentData.Version = docData.Version;
        documentData.Filename = Path.GetFileName(tempFilename);
        documentData.CreatedOn = DateTime.Now;
        documentData.ModifiedOn = DateTime.Now;
      }
      Init();
    }
    #endregion Constructors

    #region Properties

    /// <summary>
    /// Base name of the resource file.
    /// </summary>
    /// <value>The name of the resource manager base.</value>
    public string ResourceManagerBaseName
    {
      // Base name that FormHelper uses to find this form's localized resources.
      get { return "PelvoLin.ProcessModeler.Addin.Repository.Filehandling.Resources.SaveForm"; }
    }
    public System.ComponentModel.IContainer Components
    {
      get
      {
        // Returns the designer container created in InitializeComponent. It is null before that
        // call.
        return components;
      }
    }

    #endregion Properties

    #region Methods


    private void Init()
    {
      // The controls must exist before localization and the fill steps below write to them.
      InitializeComponent();
      this.formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());

      try
      {
        // Server labels are filled first. Document info comes next because it may change
        // selectedFolderId, and InitFolder then displays that id.
        this.FillServerInformation();
        if (saveExternDocument == false)
        {
          this.FillBpdOrVisioInformation();
        }
        else
        {
          FillOtherDocumentInformation();
        }
        InitFolder();
      }
      catch (CanceledException)
      {
        // A CanceledException comes from the user cancelling the new-revision/new-document choice.
        // The form is closed without an error message.
        this.Close();
      }
      catch (Exception ex)
      {
        // Any other failure while loading, such as a locked head revision or a declined overwrite,
        // is logged and shown, and then the form is closed.
        PMLogger.Instance.Log(ex);
        ExceptionUtil.Instance.ShowException(ex);
        this.Close();
      }
    }

    /// <summary>
    /// Shows the full name of selectedFolderId. Unlike Init, a failure here is reported but does
    /// not close the form.
    /// </summary>
    private void InitFolder()
    {
      try
      {
        textBoxFolder.Text =
          new Code.Folder().GetFolderFullName(this.selectedFolderId);
      }
      catch (Exception ex)
      {
        PMLogger.Instance.Log(ex);
        ExceptionUtil.Instance.ShowException(ex);
      }
      textBoxFolder.Focus();
    }

    /// <summary>
    /// Gets the form resource string.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <returns></returns>
    public string GetFormResourceString(string key)
    {
      // Before Init has localized the form, this returns an empty string. After that it returns
      // whatever the resource manager gives, which may be null for a missing key.
      if (formResourceManager != null)
      {
        return formResourceManager.GetStringValueOrNull(key);
      }
      return "";
    }
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Releases the designer container, which owns the tooltip component, before the base form is
      // disposed.
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }
    /// <summary>
    /// Erforderliche Methode für die Designerunterstützung.
    /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaveForm));
      this.groupBoxVersionInfo = new System.Windows.Forms.GroupBox();
      this.textBoxVersion = new System.Windows.Forms.TextBox();
      this.textBoxComment = new System.Windows.Forms.TextBox();
      this.textBoxKeywords = new System.Windows.Forms.TextBox();
      this.labelComment = new System.Windows.Forms.Label();
      this.labelKeywords = new System.Windows.Forms.Label();
      this.labelRevisionData = new System.Windows.Forms.Label();
      this.labelVersion = new System.Windows.Forms.Label();
      this.checkBoxNewRevision = new System.Windows.Forms.CheckBox();
      this.labelRevision = new System.Windows.Forms.Label();
      this.buttonKeywords = new System.Windows.Forms.Button();
      this.labelModified = new System.Windows.Forms.Label();
      this.labelCreation = new System.Windows.Forms.Label();
      this.labelFilename = new System.Windows.Forms.Label();
      this.labelAuthor = new System.Windows.Forms.Label();
      this.labelBpdName = new System.Windows.Forms.Label();
      this.labelBpdId = new System.Windows.Forms.Label();
      this.groupBoxFileinfo = new System.Windows.Forms.GroupBox();
      this.textBoxFilename = new System.Windows.Forms.TextBox();
      this.textBoxAuthor = new System.Windows.Forms.TextBox();
      this.textBoxName = new System.Windows.Forms.TextBox();
      this.labelBpdIdData = new System.Windows.Forms.Label();
      this.labelModifiedDateData = new System.Windows.Forms.Label();
      this.labelCreationDateData = new System.Windows.Forms.Label();
      this.buttonHelp = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonOK = new System.Windows.Forms.Button();
      this.groupBoxRepository = new System.Windows.Forms.GroupBox();
      this.labelServerNameData = new System.Windows.Forms.Label();
      this.labelServerTypeData = new System.Windows.Forms.Label();
      this.textBoxFolder = new System.Windows.Forms.TextBox();
      this.buttonBrowseFolder = new System.Windows.Forms.Button();
      this.labelFolder = new System.Windows.Forms.Label();
      this.labelServerName = new System.Windows.Forms.Label();
      this.labelServerType = new System.Windows.Forms.Label();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.statusStrip = new System.Windows.Forms.StatusStrip();
      this.progressBar = new System.Windows.Forms.ToolStripProgressBar();
      this.groupBoxVersionInfo.SuspendLayout();
      this.groupBoxFileinfo.SuspendLayout();
      this.groupBoxRepository.SuspendLayout();
      this.statusStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBoxVersionInfo
      // 
      this.groupBoxVersionInfo.Controls.Add(this.textBoxVersion);
      this.groupBoxVersionInfo.Controls.Add(this.textBoxComment);
      this.groupBoxVersionInfo.Controls.Add(this.textBoxKeywords);
      this.groupBoxVersionInfo.Controls.Add(this.labelComment);
      this.groupBoxVersionInfo.Controls.Add(this.labelKeywords);
      this.groupBoxVersionInfo.Controls.Add(this.labelRevisionData);
      this.groupBoxVersionInfo.Controls.Add(this.labelVersion);
      this.groupBoxVersionInfo.Controls.Add(this.checkBoxNewRevision);
      this.groupBoxVersionInfo.Controls.Add(this.labelRevision);
      this.groupBoxVersionInfo.Controls.Add(this.buttonKeywords);
      resources.ApplyResources(this.groupBoxVersionInfo, "groupBoxVersionInfo");
      this.groupBoxVersionInfo.Name = "groupBoxVersionInfo";
      this.groupBoxVersionInfo.TabStop = false;
      // 
      // textBoxVersion
      // 
      resources.ApplyResources(this.textBoxVersion, "textBoxVersion");
      this.textBoxVersion.Name = "textBoxVersion";
      this.toolTip.SetToolTip(this.textBoxVersion, resources.GetString("textBoxVersion.ToolTip"));
      // 
      // textBoxComment
      // 
      resources.ApplyResources(this.textBoxComment, "textBoxComment");
      this.textBoxComment.Name = "textBoxComment";
      this.toolTip.SetToolTip(this.textBoxComment, resources.GetString("textBoxComment.ToolTip"));
      // 
      // textBoxKeywords
      // 
      resources.ApplyResources(this.textBoxKeywords, "textBoxKeywords");
      this.textBoxKeywords.Name = "textBoxKeywords";
      this.toolTip.SetToolTip(this.textBoxKeywords, resources.GetString("textBoxKeywords.ToolTip"));
      // 
      // labelComment
      // 
      resources.ApplyResources(this.labelComment, "labelComment");
      this.labelComment.Name = "labelComment";
      // 
      // labelKeywords
      // 
      resources.ApplyResources(this.labelKeywords, "labelKeywords");
      this.labelKeywords.Name = "labelKeywords";
      // 
      // labelRevisionData
      // 
      this.labelRevisionData.BackColor = System.Drawing.SystemColors.Control;
      resources.ApplyResources(this.labelRevisionData, "labelRevisionData");
      this.labelRevisionData.Name = "labelRevisionData";
      this.toolTip.SetToolTip(this.labelRevisionData, resources.GetString("labelRevisionData.ToolTip"));
      // 
      // labelVersion
      // 
      resources.ApplyResources(this.labelVersion, "labelVersion");
      this.labelVersion.Name = "labelVersion";
      // 
      // checkBoxNewRevision
      // 
      resources.ApplyResources(this.checkBoxNewRevision, "checkBoxNewRevision");
      this.checkBoxNewRevision.Name = "checkBoxNewRevision";
      this.toolTip.SetToolTip(this.checkBoxNewRevision, resources.GetString("checkBoxNewRevision.ToolTip"));
      this.checkBoxNewRevision.CheckedChanged += new System.EventHandler(this.checkBoxNewRevision_CheckedChanged);
      // 
      // labelRevision
      // 
      resources.ApplyResources(this.labelRevision, "labelRevision");
      this.labelRevision.Name = "labelRevision";
      // 
      // buttonKeywords
      // 
      resources.ApplyResources(this.buttonKeywords, "buttonKeywords");
      this.buttonKeywords.Name = "buttonKeywords";
      this.toolTip.SetToolTip(this.buttonKeywords, resources.GetString("buttonKeywords.ToolTip"));
      this.buttonKeywords.Click += new System.EventHandler(this.buttonKeywords_Click);
      // 
      // labelModified
      // 
      resources.ApplyResources(this.labelModified, "labelModified");
      this.labelModified.Name = "labelModified";
      // 
      // labelCreation
      // 
      resources.ApplyResources(this.labelCreation, "labelCreation");
      this.labelCreation.Name = "labelCreation";
      // 
      // labelFilename
      // 
      resources.ApplyResources(this.labelFilename, "labelFilename");
      this.labelFilename.Name = "labelFilename";
      // 
      // labelAuthor
      // 
      resources.ApplyResources(this.labelAuthor, "labelAuthor");
      this.labelAuthor.Name = "labelAuthor";
      // 
      // labelBpdName
      // 
      resources.ApplyResources(this.labelBpdName, "labelBpdName");
      this.labelBpdName.Name = "labelBpdName";
      // 
      // labelBpdId
      // 
      resources.ApplyResources(this.labelBpdId, "labelBpdId");
      this.labelBpdId.Name = "labelBpdId";
      // 
      // groupBoxFileinfo
      // 
      this.groupBoxFileinfo.Controls.Add(this.textBoxFilename);
      this.groupBoxFileinfo.Controls.Add(this.textBoxAuthor);
      this.groupBoxFileinfo.Controls.Add(this.textBoxName);
      this.groupBoxFileinfo.Controls.Add(this.labelBpdIdData);
      this.groupBoxFileinfo.Controls.Add(this.labelModifiedDateData);
      this.groupBoxFileinfo.Controls.Add(this.labelCreationDateData);
      this.groupBoxFileinfo.Controls.Add(this.labelModified);
      this.groupBoxFileinfo.Controls.Add(this.labelCreation);
      this.groupBoxFileinfo.Controls.Add(this.labelFilename);
      this.groupBoxFileinfo.Controls.Add(this.labelAuthor);
      this.groupBoxFileinfo.Controls.Add(this.labelBpdName);
      this.groupBoxFileinfo.Controls.Add(this.labelBpdId);
      resources.ApplyResources(this.groupBoxFileinfo, "groupBoxFileinfo");
      this.groupBoxFileinfo.Name = "groupBoxFileinfo";
      this.groupBoxFileinfo.TabStop = false;
      // 
      // textBoxFilename
      // 
      resources.ApplyResources(this.textBoxFilename, "textBoxFilename");
      this.textBoxFilename.Name = "textBoxFilename";
      this.toolTip.SetToolTip(this.textBoxFilename, resources.GetString("textBoxFilename.ToolTip"));
      // 
      // textBoxAuthor
      // 
      resources.ApplyResources(this.textBoxAuthor, "textBoxAuthor");
      this.textBoxAuthor.Name = "textBoxAuthor";
      this.toolTip.SetToolTip(this.textBoxAuthor, resources.GetString("textBoxAuthor.ToolTip"));
      // 
      // textBoxName
      // 
      resources.ApplyResources(this.textBoxName, "textBoxName");
      this.textBoxName.Name = "textBoxName";
      this.toolTip.SetToolTip(this.textBoxName, resources.GetString("textBoxName.ToolTip"));
      // 
      // labelBpdIdData
      // 
      this.labelBpdIdData.BackColor = System.Drawing.SystemColors.Control;
      resources.ApplyResources(this.labelBpdIdData, "labelBpdIdData");
      this.labelBpdIdData.Name = "labelBpdIdData";
      this.toolTip.SetToolTip(this.labelBpdIdData, resources.GetString("labelBpdIdData.ToolTip"));
      // 
      // labelModifiedDateData
      // 
      this.labelModifiedDateData.BackColor = System.Drawing.SystemColors.Control;
      resources.ApplyResources(this.labelModifiedDateData, "labelModifiedDateData");
      this.labelModifiedDateData.Name = "labelModifiedDateData";
      this.toolTip.SetToolTip(this.labelModifiedDateData, resources.GetString("labelModifiedDateData.ToolTip"));
      // 
      // labelCreationDateData
      // 
      this.labelCreationDateData.BackColor = System.Drawing.SystemColors.Control;
      resources.ApplyResources(this.labelCreationDateData, "labelCreationDateData");
      this.labelCreationDateData.Name = "labelCreationDateData";
      this.toolTip.SetToolTip(this.labelCreationDateData, resources.GetString("labelCreationDateData.ToolTip"));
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
      // buttonOK
      // 
      resources.ApplyResources(this.buttonOK, "buttonOK");
      this.buttonOK.Name = "buttonOK";
      this.toolTip.SetToolTip(this.buttonOK, resources.GetString("buttonOK.ToolTip"));
      this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
      // 
      // groupBoxRepository
      // 
      this.groupBoxRepository.Controls.Add(this.labelServerNameData);
      this.groupBoxRepository.Controls.Add(this.labelServerTypeData);
      this.groupBoxRepository.Controls.Add(this.textBoxFolder);
      this.groupBoxRepository.Controls.Add(this.buttonBrowseFolder);
      this.groupBoxRepository.Controls.Add(this.labelFolder);
      this.groupBoxRepository.Controls.Add(this.labelServerName);
      this.groupBoxRepository.Controls.Add(this.labelServerType);
      resources.ApplyResources(this.groupBoxRepository, "groupBoxRepository");
      this.groupBoxRepository.Name = "groupBoxRepository";
      this.groupBoxRepository.TabStop = false;
      // 
      // labelServerNameData
      // 
      resources.ApplyResources(this.labelServerNameData, "labelServerNameData");
      this.labelServerNameData.Name = "labelServerNameData";
      this.toolTip.SetToolTip(this.labelServerNameData, resources.GetString("labelServerNameData.ToolTip"));
      // 
      // labelServerTypeData
      // 
      resources.ApplyResources(this.labelServerTypeData, "labelServerTypeData");
      this.labelServerTypeData.Name = "labelServerTypeData";
      this.toolTip.SetToolTip(this.labelServerTypeData, resources.GetString("labelServerTypeData.ToolTip"));
      // 
      // textBoxFolder
      // 
      resources.ApplyResources(this.textBoxFolder, "textBoxFolder");
      this.textBoxFolder.Name = "textBoxFolder";
      this.toolTip.SetToolTip(this.textBoxFolder, resources.GetString("textBoxFolder.ToolTip"));
      this.textBoxFolder.Leave += new System.EventHandler(this.textBoxFolder_Leave);
      // 
      // buttonBrowseFolder
      // 
      resources.ApplyResources(this.buttonBrowseFolder, "buttonBrowseFolder");
      this.buttonBrowseFolder.Name = "buttonBrowseFolder";
      this.toolTip.SetToolTip(this.buttonBrowseFolder, resources.GetString("buttonBrowseFolder.ToolTip"));
      this.buttonBrowseFolder.Click += new System.EventHandler(this.buttonBrowseFolder_Click);
      // 
      // labelFolder
      // 
      resources.ApplyResources(this.labelFolder, "labelFolder");
      this.labelFolder.Name = "labelFolder";
      // 
      // labelServerName
      // 
      resources.ApplyResources(this.labelServerName, "labelServerName");
      this.labelServerName.Name = "labelServerName";
      // 
      // labelServerType
      // 
      resources.ApplyResources(this.labelServerType, "labelServerType");
      this.labelServerType.Name = "labelServerType";
      // 
      // statusStrip
      // 
      this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.progressBar});
      resources.ApplyResources(this.statusStrip, "statusStrip");
      this.statusStrip.Name = "statusStrip";
      // 
      // progressBar
      // 
      resources.ApplyResources(this.progressBar, "progressBar");
      this.progressBar.Name = "progressBar";
      this.progressBar.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
      // 
      // SaveForm
      // 
      this.AcceptButton = this.buttonOK;
      resources.ApplyResources(this, "$this");
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.statusStrip);
      this.Controls.Add(this.groupBoxRepository);
      this.Controls.Add(this.buttonHelp);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOK);
      this.Controls.Add(this.groupBoxVersionInfo);
      this.Controls.Add(this.groupBoxFileinfo);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SaveForm";
      this.groupBoxVersionInfo.ResumeLayout(false);
      this.groupBoxVersionInfo.PerformLayout();
      this.groupBoxFileinfo.ResumeLayout(false);
      this.groupBoxFileinfo.PerformLayout();
      this.groupBoxRepository.ResumeLayout(false);
      this.groupBoxRepository.PerformLayout();
      this.statusStrip.ResumeLayout(false);
      this.statusStrip.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    /// <summary>
    /// Fills the server information.
    /// </summary>
    private void FillServerInformation()
    {
      // The server type and name labels show the connection configuration that is currently
      // active.
      ConnectionConfig config = new ConnectionConfigurations().GetActiveConnectionConfig();
      labelServerTypeData.Text = config.Type;
      labelServerNameData.Text = config.Name;
    }

    /// <summary>
    /// Fills the information of PM-document or BPD.
    /// </summary>
    private void FillOtherDocumentInformation()
    {
      // Every value shown comes from documentData. When saveToNewDocument was true, that is the
      // freshly built record.
      FillDocumentInformation(documentData.Guid, documentData.Name, documentData.Author, documentData.Version, documentData.Filename, documentData.CreatedOn, documentData.ModifiedOn);
    }

    /// <summary>
    /// Fills the document information.
    /// </summary>
    /// <param name="id">The id.</param>
    /// <param name="name">The name.</param>
    /// <param name="author">The author.</param>
    /// <param name="version">The version.</param>
    /// <param name="filename">The filename.</param>
    /// <param name="createDate">The create date.</param>
    /// <param name="modifiedDate">The modified date.</param>
    private void FillDocumentInformation(string id, string name, string author, string version, string filename, DateTime createDate, DateTime modifiedDate)
    {
      // The controls are first filled from the parameters. If a repository record is found below,
      // its id, dates, revision, keywords, comment and folder overwrite these.
      labelBpdIdData.Text = id;
      textBoxName.Text = name;
      textBoxAuthor.Text = author;
      textBoxVersion.Text = version;
      textBoxFilename.Text = filename;
      labelCreationDateData.Text = createDate.ToShortDateString() + " " + createDate.ToShortTimeString();
      labelModifiedDateData.Text = modifiedDate.ToShortDateString() + " " + modifiedDate.ToShortTimeString();

      // On the external path documentData is already in use at this point, so this lookup only
      // matters on the add-in path when the RepositoryDocument had no record.
      if (this.documentData == null)
      {
        // In case the document has not yet been created in the repository
        ArrayList documentDataList = new Code.Document().GetHeadDocumentDatasByGuid(labelBpdIdData.Text);
        // If any head document shares the shown GUID, the code must decide whether to save as a
        // new revision of it or as a separate document.
        if (documentDataList.Count > 0)
        {
          DocumentData configuredDocData = null;

          int rootFolderId = new Folder().GetRootFolderData().FolderId;

          // The configuration flags win over asking the user, checked in this order: always create
          // a new revision, then always create a new document, and only then the dialog.
          if (Configuration.AlwaysCreateNewRevision)
          {
            configuredDocData = RepositoryImportForm.GetDefaultSelection(documentDataList, rootFolderId, true);
          }
          else if (Configuration.AlwaysCreateNewDocument)
          {
            // For a new document, every diagram element gets a new unique id, and the diagram's
            // new id replaces the shown one. documentData stays null, so the save treats it as
            // new.
            UniqueCopyHelper.Instance.CreateUniqueIDsForAllElements(visioDocument);
            this.labelBpdIdData.Text = visioDocument.Diagram.GetId();
          }
          else
          {
            // NewRevision choices take the selected record, and NewDocument choices regenerate the
            // ids. Every other action, Cancel included, throws CanceledException, which Init turns
            // into closing the form.
            RepositoryImportForm form = new RepositoryImportForm();
            form.Init(documentDataList, rootFolderId, true);
            form.ShowDialog(this);
            if (form.Action == Actions.NewRevision || form.Action == Actions.NewRevisionAll)
            {
              configuredDocData = form.DocumentData;
            }
            else if (form.Action == Actions.NewDocument || form.Action == Actions.NewDocumentAll)
            {
              UniqueCopyHelper.Instance.CreateUniqueIDsForAllElements(visioDocument);
              this.labelBpdIdData.Text = visioDocument.Diagram.GetId();
            }
            else if (form.Action == Actions.Cancel || form.Action == Actions.CancelAll)
            {
              throw new CanceledException();
            }
            else
            {
              throw new CanceledException();
            }
          }

          // A chosen record is adopted only if nobody else has it checked out. Otherwise a
          // RepositoryException with the filename in the locked message is thrown, and Init
          // reports it and closes the form.
          if (configuredDocData != null)
          {
            if (!configuredDocData.CheckedOutByAnotherUser)
            {
              documentData = configuredDocData;
            }
            else
            {
              PMLogger.Instance.ErrorLog(CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.error.import.file.locked").Replace("{0}", filename));
              throw new RepositoryException(CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.error.import.file.locked").Replace("{0}", filename));
            }
          }
        }
      }

      // Stays null unless an external file is confirmed to overwrite the head revision. In that
      // case it replaces the record's revision in the revision label.
      Revision revision = null;
      // A record locked by another user only triggers this warning. The fields are still filled,
      // and the permission check decides whether OK is usable.
      if (documentData != null && documentData.CheckedOutByAnotherUser)
      {
        MessageBox.Show(windowOwner,
          CoreResourceHelper.Instance.GetStringValue("pmr.error.document.locked").Replace("{0}", documentData.LockedBy).Replace("{1}", documentData.LockedOn.ToString()),
          CoreResourceHelper.Instance.GetStringValue("pmr.repository"),
          MessageBoxButtons.OK,
          MessageBoxIcon.Asterisk);
      }
      else if (saveExternDocument == false || documentData != null)
      {
        // check, if the configured file is really the head revision
        if (saveExternDocument)
        {
          // The inner block only runs for external files with a record. If that record's location
          // is Repository or Restore, the user must confirm overwriting the head revision.
          // Answering No throws, and Init closes the form.
          if (documentData.Location == DocumentLocation.Repository || documentData.Location == DocumentLocation.Restore)
          {
            DialogResult overwriteOldRevision = MessageBox.Show(windowOwner, CoreResourceHelper.Instance.GetStringValue("pmr.confirm.overwrite.head.revision"),
              CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (overwriteOldRevision == DialogResult.No)
            {
              PMLogger.Instance.ErrorLog(CoreResourceHelper.Instance.GetStringValue("pmr.error.save.canceled"));
              throw new RepositoryException(CoreResourceHelper.Instance.GetStringValue("pmr.error.save.canceled"));
            }

            // After a Yes, the head revision is loaded from the database, so the label shows the
            // head rather than the revision stored in the record.
            revision = new Code.Document().GetHeadRevision(documentData.DocumentId);
          }
        }
      }

      if (documentData != null)
      {
        // A known record overrides the values passed in for the GUID, dates, revision, keywords
        // and comment.
        this.labelBpdIdData.Text = documentData.Guid;
        createDate = documentData.CreatedOn;
        modifiedDate = documentData.ModifiedOn;
        if (revision != null)
        {
          this.labelRevisionData.Text = revision.DisplayRevision;
        }
        else
        {
          this.labelRevisionData.Text = documentData.Revision.DisplayRevision;
        }
        labelCreationDateData.Text = createDate.ToShortDateString() + " " + createDate.ToShortTimeString();
        labelModifiedDateData.Text = modifiedDate.ToShortDateString() + " " + modifiedDate.ToShortTimeString();
        textBoxKeywords.Text = documentData.Keywords;
        textBoxComment.Text = documentData.Description;
        // The folder is taken from the record's folder link first, then from the
        // RepositoryDocument's folder link, then folder 1. Example: a record folder of 0 and a
        // RepositoryDocument folder of 7 select 7.
        if (documentData.FolderDocumentData != null && documentData.FolderDocumentData.FolderId > 0)
        {
          this.selectedFolderId = documentData.FolderDocumentData.FolderId;
        }
        else
        {
          // repositoryDocument is null on the external path, so there only the record's folder or
          // 1 can apply.
          if (repositoryDocument != null && repositoryDocument.FolderDocumentData != null && repositoryDocument.FolderDocumentData.FolderId > 0)
          {
            this.selectedFolderId = repositoryDocument.FolderDocumentData.FolderId;
          }
          else
          {
            this.selectedFolderId = 1;
          }
        }
        textBoxFolder.Text = new Code.Folder().GetFolderFullName(this.selectedFolderId);
      }
      else
      {
        // With no record, the save must create a new document, so the new-revision box is forced
        // on and locked. If this changes the check state, CheckedChanged fires and rewrites the
        // label. Setting the label on the next line afterwards discards that result.
        this.checkBoxNewRevision.Checked = true;
        this.checkBoxNewRevision.Enabled = false;
        this.labelRevisionData.Text = new Revision().DisplayRevision;
        // A new document starts in the root folder. The short Name is shown here, and InitFolder
        // later replaces it with the full name.
        FolderData folder = new Code.Folder().GetRootFolderData();
        if (folder != null)
        {
          this.selectedFolderId = folder.FolderId;
          this.textBoxFolder.Text = folder.Name;
        }
      }
      // The tooltip shows the localized hint and, on the next line, the current filename.
      toolTip.SetToolTip(textBoxFilename, GetFormResourceString(FILENAME_TOOLTIP) + "\n" + textBoxFilename.Text);
      // OK is only enabled if the save permission check passes for the record or folder that was
      // just chosen.
      this.UpdateOkButtonByCheckPermission();
    }

    /// <summary>
    /// Fills the BPD document or Visio document information using BPMNObjects and Visio.
    /// </summary>
    private void FillBpdOrVisioInformation()
    {
      // Used only on the add-in path. It collects values from the diagram when there is one,
      // otherwise from the Visio document, and passes them to FillDocumentInformation.
      string id;
      string name;
      string author;
      string version;
      DateTime createDate;
      DateTime modifiedDate;
      if (visioDocument != null)
      {
        labelBpdId.Text = GetFormResourceString(DOCUMENT_ID_BPD_TEXT);
        labelBpdName.Text = GetFormResourceString(DOCUMENT_NAME_BPD_TEXT);
        // On the diagram path, the id, author, version and dates come from diagram attributes. The
        // name prefers the repository record's name over the diagram's own name.
        id = visioDocument.Diagram.GetId();
        if (repositoryDocument.DocumentData != null)
        {
          name = repositoryDocument.DocumentData.Name;
        }
        else
        {
          name = visioDocument.Diagram.GetName();
        }
        author = visioDocument.Diagram.GetAttributeByName("Author").ToString();
        version = visioDocument.Diagram.GetAttributeByName("Version").ToString();
        createDate = visioDocument.Diagram.GetAttributeByName("CreationDate").GetDateAttributeValue();
        modifiedDate = visioDocument.Diagram.GetAttributeByName("ModificationDate").GetDateAttributeValue();
      }
      else
      {
        labelBpdId.Text = GetFormResourceString(DOCUMENT_ID_TEXT);
        labelBpdName.Text = GetFormResourceString(DOCUMENT_NAME_TEXT);
        // Without a diagram, a new GUID is generated each time the form opens. A known record's
        // GUID later replaces it. The version defaults to "1.0" when there is no record.
        id = Guid.NewGuid().ToString();
        if (repositoryDocument.DocumentData != null)
        {
          name = repositoryDocument.DocumentData.Name;
        }
        else
        {
          name = repositoryDocument.Document.Name;
        }
        author = repositoryDocument.Document.Creator;
        version = (documentData == null) ? "1.0" : documentData.Version;

        // create date
        createDate = repositoryDocument.Document.TimeCreated;

        // modified date
        modifiedDate = repositoryDocument.Document.TimeEdited;

      }
      // The filename always comes from the Visio document's name. It is passed through
      // AddVsdFileExtensionIfNotVisioFormat by reference before it is shown.
      string name2 = repositoryDocument.Document.Name;
      RepositoryHelper.AddVsdFileExtensionIfNotVisioFormat(ref name2);
      FillDocumentInformation(id, name, author, version, name2, createDate, modifiedDate);
    }

    /// <summary>
    /// Saves the current document to the server
    /// </summary>
    private void SaveDocument()
    {
      // there is no way to save the document so don't save it
      if (!this.buttonOK.Enabled)
      {
        // A disabled OK means no permission, so nothing is saved.
        // SaveToNewRevisionWithoutShowingDialog relies on this.
        return;
      }
      // Disabled while saving so a second click cannot start another save. The finally block
      // recomputes it, but the early return below happens before the try, so that block does not
      // run for it.
      this.buttonOK.Enabled = false;

      if (saveExternDocument == false)
      {
        // just in case the visio instance broke and didn't have a fullname
        if (repositoryDocument.Document == null ||
            repositoryDocument.Document.FullName.Length == 0)
        {
          // Setting DialogResult on a modal form closes it, so this path ends the dialog without
          // saving.
          this.DialogResult = DialogResult.OK;
          return;
        }
      }

      try
      {
        // Where the target record comes from: on the add-in path it is reloaded from the database
        // via the folder link. Otherwise it is a fresh record that takes only the DocumentId of
        // documentData. If neither applies, it is an empty record.
        DocumentData documentDataToSave = DocumentData.CreateEmptyDocumentData();
        if (!saveExternDocument && repositoryDocument.FolderDocumentData != null && repositoryDocument.FolderDocumentData.DocumentData != null)
        {
          documentDataToSave = DocumentData.LoadFromDB(repositoryDocument.FolderDocumentData.DocumentData.DocumentId);
        }
        else if (documentData != null)
        {
          documentDataToSave.DocumentId = documentData.DocumentId;
        }

        // LoadFromDB may return null. In that case the save goes on with an empty record, as for a
        // new document.
        if (documentDataToSave == null)
        {
          documentDataToSave = DocumentData.CreateEmptyDocumentData();
        }

        // A positive DocumentId marks an existing repository record, which decides checkout,
        // revision handling and how the folder link is loaded.
        bool documentDataExists = documentDataToSave.DocumentId > 0;
        if (documentDataExists)
        {
          // make sure there are no timestamp and foreign key problems while updating the DB object
          DBAccess.Instance.Refresh(documentDataToSave);
        }

        // After Refresh, an existing record whose DocumentId has become 0 means it is gone. The
        // user is told, and the dialog closes with OK without saving.
        if (documentDataExists && documentDataToSave.DocumentId == 0)
        {
          System.Windows.Forms.MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pmr.error.document.lost"), CoreResourceHelper.Instance.GetStringValue("pmr.repository"));
          this.DialogResult = DialogResult.OK;
          return;
        }

        // The progress bar moves through 10, 20 and 50 here, then 60 to 90 inside
        // PrepareDocumentBinaryData, and then 95 and 100.
        this.progressBar.Value = 10;

        // Locked by someone else: after the warning, the method returns without setting
        // DialogResult, so the dialog stays open and the finally block re-evaluates OK.
        if (documentDataExists && documentDataToSave.CheckedOut && !documentDataToSave.CheckedOutByCurrentUserOrBackground)
        {
          MessageBox.Show(windowOwner,
            CoreResourceHelper.Instance.GetStringValue("pmr.error.document.locked").Replace("{0}", documentDataToSave.LockedBy).Replace("{1}", documentDataToSave.LockedOn.ToString()),
                          CoreResourceHelper.Instance.GetStringValue("pmr.repository"),
                          MessageBoxButtons.OK,
                          MessageBoxIcon.Asterisk);
          return;
        }

        // An existing record is checked out in the background for the current user before anything
        // is written to it.
        if (documentDataExists)
        {
          // check out document if it is not checked out
          DocumentData.CheckOutDocumentByCurrentUserBackground(documentDataToSave.DocumentId);
        }

        // If the selected folder no longer exists, the root folder is selected and the method
        // returns without saving, so the user can confirm again.
        FolderData folderData = FolderData.GetFolder(this.selectedFolderId);
        if (folderData == null)
        {
          System.Windows.Forms.MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pmr.error.folderNotFound"), CoreResourceHelper.Instance.GetStringValue("pmr.repository"));
          FolderData rootFolder = new Code.Folder().GetRootFolderData();
          this.selectedFolderId = rootFolder.FolderId;
          this.textBoxFolder.Text = rootFolder.FullName;
          this.UpdateOkButtonByCheckPermission();
          return;
        }

        this.progressBar.Value = 20;
        // The document type comes from the filename extension, lowercased with an English culture.
        // Example: "Plan.VST" without a diagram becomes "plan.vst" and gets VisioTemplate. Without
        // a diagram, an extension other than .vst, .vtx, .vsd or .vdx leaves Type unchanged.
        if (visioDocument != null)
        {
          if (textBoxFilename.Text.ToLower(System.Globalization.CultureInfo.CreateSpecificCulture("en")).EndsWith(".vst") ||
            textBoxFilename.Text.ToLower(System.Globalization.CultureInfo.CreateSpecificCulture("en")).EndsWith(".vtx"))
          {
            documentDataToSave.Type = PelvoLin.ProcessModeler.Common.ObjectType.Document.BpmnTemplate;
          }
          else
          {
            documentDataToSave.Type = PelvoLin.ProcessModeler.Common.ObjectType.Document.BpmnDocument;
          }
        }
        else
        {
          if (textBoxFilename.Text.ToLower(System.Globalization.CultureInfo.CreateSpecificCulture("en")).EndsWith(".vst") ||
            textBoxFilename.Text.ToLower(System.Globalization.CultureInfo.CreateSpecificCulture("en")).EndsWith(".vtx"))
          {
            documentDataToSave.Type = PelvoLin.ProcessModeler.Common.ObjectType.Document.VisioTemplate;
          }
          else if (textBoxFilename.Text.ToLower(System.Globalization.CultureInfo.CreateSpecificCulture("en")).EndsWith(".vsd") ||
            textBoxFilename.Text.ToLower(System.Globalization.CultureInfo.CreateSpecificCulture("en")).EndsWith(".vdx"))
          {
            documentDataToSave.Type = PelvoLin.ProcessModeler.Common.ObjectType.Document.VisioDocument;
          }
        }

        // The identity and descriptive fields are copied from the controls. The GUID comes from
        // the id label, which the lookups above may have replaced.
        documentDataToSave.Guid = labelBpdIdData.Text;
        documentDataToSave.Name = textBoxName.Text;
        documentDataToSave.Filename = textBoxFilename.Text;
        documentDataToSave.Version = textBoxVersion.Text;
        documentDataToSave.Author = textBoxAuthor.Text;
        // A new document gets a default Revision. An existing one parses the label, which the
        // new-revision checkbox may have incremented.
        if (!documentDataExists)
        {
          // No revision given for new document
          documentDataToSave.Revision = new Revision();
        }
        else
        {
          documentDataToSave.Revision =
            Revision.MakeFromDisplayRevision(this.labelRevisionData.Text);
        }
        documentDataToSave.Description = textBoxComment.Text;
        documentDataToSave.Keywords = textBoxKeywords.Text;

        if (visioDocument != null)
        {
          // Related documents are saved first, using the same new-revision choice and target
          // folder.
          visioDocument.RelatedDocumentHelper.SaveRelatedDocumentsToRepository(this.checkBoxNewRevision.Checked, folderData);
          if(documentDataToSave.Revision != null)
          {
            visioDocument.Diagram.SetSDARevision(documentDataToSave.Revision.DisplayRevision);
          }
          // Model events are switched off while the name, author and version attributes are
          // written, and switched back on afterwards.
          visioDocument.ElementModel.EventProvider.Disabled = true;
          visioDocument.Diagram.GetAttributeByName("Name").SetStringAttributeValue(textBoxName.Text);
          visioDocument.Diagram.GetAttributeByName("Author").SetStringAttributeValue(textBoxAuthor.Text);
          visioDocument.Diagram.GetAttributeByName("Version").SetStringAttributeValue(textBoxVersion.Text);
          visioDocument.ElementModel.EventProvider.Disabled = false;
        }

        this.progressBar.Value = 50;
        // Adds the file bytes and the diagram XML to the record before it is linked to the folder.
        PrepareDocumentBinaryData(documentDataToSave);

        FolderDocumentData folderDocumentData = FolderDocumentData.CreateEmptyFolderDocumentData();
        // The existing folder link is reloaded only when both ids are positive. Otherwise a new
        // link is created, and both sides are then pointed at this record and folder.
        if (documentDataToSave.DocumentId > 0 && folderData.FolderId > 0)
        {
          folderDocumentData = FolderDocumentData.LoadFromDB(documentDataToSave.DocumentId, folderData.FolderId);
        }
        folderDocumentData.DocumentData = documentDataToSave;
        folderDocumentData.FolderData = folderData;
        this.progressBar.Value = 95;

        Transaction.Transaction transaction;
        if (visioDocument != null)
        {
          // A diagram is saved with SaveBPDTransaction, which also gets the Visio objects. A plain
          // file uses SaveFileTransaction. Both get the new-revision flag.
          transaction = new SaveBPDTransaction(folderDocumentData, visioDocument, this.repositoryDocument, this.checkBoxNewRevision.Checked);
        }
        else
        {
          transaction = new SaveFileTransaction(folderDocumentData, this.checkBoxNewRevision.Checked);
        }
        TransactionManager.Instance.StartNewTransaction(transaction);
        this.progressBar.Value = 100;
        // Reached only after the transaction was started. The dialog then closes with OK.
        this.DialogResult = DialogResult.OK;
      }
      catch (Exception ex)
      {
        // Any failure while saving is logged and shown. DialogResult is not set, so the dialog
        // stays open.
        PMLogger.Instance.Log(ex);
        ExceptionUtil.Instance.ShowException(ex);
      }
      finally
      {
        this.UpdateOkButtonByCheckPermission();
      }
    }

    /// <summary>
    /// Prepares the document binary data and saves the Visio file temporarily to local disk
    /// </summary>
    private void PrepareDocumentBinaryData(DocumentData documentDataToSave)
    {
      // Builds a target path in the source's directory, named after the filename box, and makes
      // sure the document is on disk there. It copies that file to a backup path, reads the bytes
      // from the backup, deletes the backup, and stores the bytes plus the diagram XML on the
      // record.
      FileStream fileStreamForLocalCopy = null;

      try
      {
        XmlNode diagramNode = null;
        XmlNode visioNode = null;
        XmlNode backsyncNode = null;
        string xmlBpmnDoc = "";
        string xmlBpmnVisioDoc = "";
        string xmlBackSyncXml = "";

        // The visio document is saved as a temporary file.
        // The reason for this is that you can not save the Visio doc in
        // a stored proc or by a BLOB field.
        // To do that you should find a Visio History record
        // and saveas to local a Visio file
        string localPmFilepath;
        // The source file is the temporary file on the external path, or the Visio document's full
        // path on the add-in path.
        if (saveExternDocument)
        {
          localPmFilepath = tempFilename;
        }
        else
        {
          localPmFilepath = repositoryDocument.Document.FullName;
        }
        string strExt = Path.GetExtension(localPmFilepath);

        string newDocumentPath = string.Empty;
        // Keeps the directory up to and including the last backslash, then appends the filename
        // box. Example: "C:\\work\\a.vsd" with "b" in the box gives "C:\\work\\b", and the
        // extension check then makes it "C:\\work\\b.vsd".
        if (localPmFilepath.LastIndexOf("\\") > 0)
        {
          newDocumentPath = localPmFilepath.Substring(0, localPmFilepath.LastIndexOf("\\") + 1);
        }
        newDocumentPath += textBoxFilename.Text;

        if (Path.GetExtension(newDocumentPath) != strExt)
        {
          newDocumentPath += strExt;
        }

        // use temporary intermediate source of the visio file
        string backupVisioFilepath;
        // Add-in path when there is no record, or when the target is outside the temp folder: the
        // document is written under the temp folder with SaveAsEx, and the backup name is the temp
        // path, a new GUID and the file name.
        if (!saveExternDocument && (documentData == null || !newDocumentPath.StartsWith(Path.GetTempPath())))
        {
          RepositoryHelper.AddVsdFileExtensionIfNotVisioFormat(ref newDocumentPath);
          newDocumentPath = Path.GetFileName(newDocumentPath);
          // The backup path is built from the bare file name before newDocumentPath is replaced by
          // the path from GetTemporaryFile.
          backupVisioFilepath = Path.GetTempPath() + Guid.NewGuid() + newDocumentPath;

          newDocumentPath = FileManagement.GetTemporaryFile(newDocumentPath, true);

          repositoryDocument.Document.SaveAsEx(newDocumentPath, (short)Microsoft.Office.Interop.Visio.VisSaveAsFlags.visSaveAsWS);
        }
        else
        {
          // Otherwise, on the add-in path, the document is saved over the target unless the flag
          // says it was already saved. An external file is copied to the target if the paths
          // differ, and that copy is registered for removal.
          if (!saveExternDocument && !doNotSaveActualVisioDocBecauseAlreadySaved)
          {
            repositoryDocument.Document.SaveAsEx(newDocumentPath, (short)Microsoft.Office.Interop.Visio.VisSaveAsFlags.visSaveAsWS);
          }

          if (!localPmFilepath.Equals(newDocumentPath))
          {
            File.Copy(localPmFilepath, newDocumentPath);
          }

          if (!localPmFilepath.Equals(newDocumentPath))
          {
            FileManagement.AddFileToRemove(newDocumentPath);
          }

          // use temporary intermediate source of the visio file
          backupVisioFilepath = newDocumentPath.Insert(newDocumentPath.LastIndexOf("\\") + 1, Guid.NewGuid().ToString());
        }
        this.progressBar.Value = 60;

        // The bytes are read from the backup copy, not from the target file.
        File.Copy(newDocumentPath, backupVisioFilepath);
        PMLogger.Instance.DevelopLog("Copying the visio file from: " + newDocumentPath);
        PMLogger.Instance.DevelopLog("To the destination: " + backupVisioFilepath);

        fileStreamForLocalCopy = new FileStream(backupVisioFilepath, FileMode.Open, FileAccess.Read);
        byte[] content = new byte[fileStreamForLocalCopy.Length];
        // The whole file is read with a single Read call, sized by the stream length cast to int.
        fileStreamForLocalCopy.Read(content, 0, (int)fileStreamForLocalCopy.Length);
        fileStreamForLocalCopy.Close();
        this.progressBar.Value = 70;
        if (newDocumentPath != backupVisioFilepath)
        {
          // Only the backup is deleted. The target file is kept, or removed later by
          // FileManagement when it was registered for that.
          File.Delete(backupVisioFilepath);
        }

        // Only a diagram produces XML. Without one, the three XML strings stay empty when stored.
        if (visioDocument != null)
        {
          SimpleXmlOutput xmlOutput = new SimpleXmlOutput();
          diagramNode = xmlOutput.GetXmlDiagramNode(visioDocument.Diagram, true, true);
          visioNode = xmlOutput.GetXmlVisioNode(visioDocument.Diagram);
          backsyncNode = visioDocument.DiagramImplementations.CreateDocument().DocumentElement;
        }
        this.progressBar.Value = 80;

        Code.Document document = new Code.Document();
        if (diagramNode != null)
        {
          xmlBpmnDoc = document.GetFormatedXmlString(diagramNode);
        }
        if (visioNode != null)
        {
          xmlBpmnVisioDoc = document.GetFormatedXmlString(visioNode);
        }
        if (backsyncNode != null)
        {
          xmlBackSyncXml = document.GetFormatedXmlString(backsyncNode);
        }

        this.progressBar.Value = 90;

        // Creates the binary data holder if the record has none, then overwrites all four of its
        // fields.
        if (documentDataToSave.DocumentBinaryData == null)
        {
          documentDataToSave.DocumentBinaryData = DocumentBinaryData.CreateDocumentBinaryData(null, null, null, null);
        }
        documentDataToSave.DocumentBinaryData.Content = content;
        documentDataToSave.DocumentBinaryData.XmlBacksyncNode = xmlBackSyncXml;
        documentDataToSave.DocumentBinaryData.XmlBpmnDiagramNode = xmlBpmnDoc;
        documentDataToSave.DocumentBinaryData.XmlBpmnVisioNode = xmlBpmnVisioDoc;
      }
      catch (Exception ex)
      {
        throw ex;
      }
      finally
      {
        // Closes the stream in case an error happened between opening and the earlier Close.
        if (fileStreamForLocalCopy != null)
        {
          fileStreamForLocalCopy.Close();
        }
      }
    }

    /// <summary>
    /// With a known record, the document's save permission in the selected folder decides. Without
    /// one, the folder's save permission decides. If the check fails, OK is disabled. It is called
    /// after every folder change and after each save attempt.
    /// </summary>
    private void UpdateOkButtonByCheckPermission()
    {
      try
      {
        if (this.documentData != null)
        {
          this.buttonOK.Enabled = new DocumentAccessPermission(this.documentData, this.selectedFolderId).HasPermission(RepositoryFunction.Save);
        }
        else
        {
          this.buttonOK.Enabled = new FolderAccessPermission(this.selectedFolderId).HasPermission(RepositoryFunction.Save);
        }
      }
      catch (Exception ex)
      {
        PMLogger.Instance.Log(ex);
        ExceptionUtil.Instance.ShowException(ex);
        this.buttonOK.Enabled = false;
      }
    }


    #endregion Methods

    #region EventHandlers

    private void buttonOK_Click(object sender, System.EventArgs e)
    {
      // Locks the inputs and shows the progress strip during the save. SaveDocument handles the OK
      // button itself.
      EnableDisableControlsWhileSaving(false);
      SaveDocument();
      EnableDisableControlsWhileSaving(true);
      
      // evtl. ButtonProperties initialisieren
      if (!this.saveExternDocument && this.Visible)
      {
          VisioMenu.Instance.CreateRepositoryMainMenuAndToolbar();
      }
    }

    private void EnableDisableControlsWhileSaving(bool enable)
    {
      if (! enable)
      {
        // Disabling resets progress to 0, and the status strip is shown only while the controls
        // are locked.
        this.progressBar.Value = 0;
      }
      statusStrip.Visible = !enable;

      groupBoxRepository.Enabled = enable;
      groupBoxFileinfo.Enabled = enable;
      groupBoxVersionInfo.Enabled = enable;
      buttonCancel.Enabled = enable;
      buttonHelp.Enabled = enable;
    }

    /// <summary>
    /// Checking raises the shown revision and unchecking lowers it again, so switching the box back
    /// and forth returns to the original label.
    /// </summary>
    private void checkBoxNewRevision_CheckedChanged(object sender, System.EventArgs e)
    {
      Revision rev = Revision.MakeFromDisplayRevision(this.labelRevisionData.Text);
      if (this.checkBoxNewRevision.Checked)
      {
        rev.Increment();
      }
      else
      {
        rev.Decrement();
      }
      this.labelRevisionData.Text = rev.DisplayRevision;
    }

    private void buttonBrowseFolder_Click(object sender, System.EventArgs e)
    {
      // Opens the folder picker at the current folder. Only an OK result changes the selection and
      // re-runs the permission check.
      FolderSelectForm form = new FolderSelectForm(this.selectedFolderId, true);
      if (form.ShowDialog() == DialogResult.OK)
      {
        this.selectedFolderId = form.SelectedFolderId;
        this.textBoxFolder.Text = form.SelectedFolderFullName;
        this.UpdateOkButtonByCheckPermission();
      }
    }

    private void textBoxFolder_Leave(object sender, System.EventArgs e)
    {
      try
      {
        // The typed text is resolved as a full folder name. int.MaxValue means not found: the
        // previous folder name is restored and a warning is shown.
        int folderId = new Code.Folder().GetFolderIdFromFullName(textBoxFolder.Text);
        if (folderId == Int32.MaxValue)
        {
          this.textBoxFolder.Text = new Code.Folder().GetFolderFullName(this.selectedFolderId);
          System.Windows.Forms.MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pmr.error.folderNotFound"), CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        else
        {
          this.selectedFolderId = folderId;
          UpdateOkButtonByCheckPermission();
        }
      }
      catch (Exception ex)
      {
        // A failed lookup is logged and shown, and the selected folder stays unchanged.
        PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
        PMLogger.Instance.DebugLog(ex);
        ExceptionUtil.Instance.ShowException(ex);
      }
    }

    private void buttonKeywords_Click(object sender, System.EventArgs e)
    {
      string keywords = textBoxKeywords.Text;
      DocumentData docData = this.documentData ?? null;
      // The keyword dialog gets the current text and the record, which may be null. Only an OK
      // result replaces the keywords.
      KeywordForm form = new KeywordForm(keywords, docData);

      if (form.ShowDialog() == DialogResult.OK)
      {
        textBoxKeywords.Text = form.Keywords;
      }
    }


    private void buttonHelp_Click(object sender, System.EventArgs e)
    {
      // Opens a help topic by its fixed numeric id.
      VisioDocumentHelper.ShowHelpTopic(23900);
   }


    /// <summary>
    /// implements the save to new revision without showing the savedialog
    /// </summary>
    public void SaveToNewRevisionWithoutShowingDialog()
    {
        // If the box was unchecked, CheckedChanged raises the revision label before the save reads
        // it. The save itself then runs through the same path as the OK button.
        this.checkBoxNewRevision.Checked = true;
        // Called directly on the form that is not shown. If OK is disabled, SaveDocument returns
        // without saving.
        this.buttonOK_Click(null, null);
    }
    #endregion EventHandlers
  }
}
