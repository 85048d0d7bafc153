/*
 * Shows and edits one related document for a VisioDocument: its description, GUID, filename, file
 * properties, repository metadata and a preview image. The document being shown is held in
 * currentRelatedDocument. The CurrentRelatedDocument setter, Reset,
 * LoadRelatedDocumentToTemporaryFile and Import each change it and then call
 * UpdateRelatedDocumentInformation, which refills the labels and ends with UpdatePreview.
 * SaveRelatedDocument copies the typed description back, hands the document to the VisioDocument's
 * helper and returns an attribute value built from its GUID and revision. Texts such as the
 * filename tooltip and the missing-document error come from formResourceManager, which the
 * constructor sets up after InitializeComponent.
 */
using System;
using System.Data;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Addin.Repository;
using SysImageList = PelvoLin.ProcessModeler.Database.Util.SysImageList;
using SysImageListSize = PelvoLin.ProcessModeler.Database.Util.SysImageListSize;


namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
    public class RelDocEditControl : UserControl, ILocalizableForm
    {
        //controls
        private System.Windows.Forms.GroupBox groupBoxDocInfo;
        private System.Windows.Forms.GroupBox groupBoxRepository;
        private System.Windows.Forms.ListBox listBoxFolders;
        private System.Windows.Forms.Label labelFolder;
        private System.Windows.Forms.Label labelLockedData;
        private System.Windows.Forms.Label labelLocked;
        private System.Windows.Forms.Label labelModifiedData;
        private System.Windows.Forms.Label labelModified;
        private System.Windows.Forms.Label labelRevisionData;
        private System.Windows.Forms.Label labelRevision;
        private System.Windows.Forms.Label labelCreatedData;
        private System.Windows.Forms.Label labelCreated;
        private System.Windows.Forms.GroupBox groupBoxPreview;
        private System.Windows.Forms.Label labelNoPreview;
        private System.Windows.Forms.PictureBox pictureBoxPreview;
        private System.Windows.Forms.Label labelIdData;
        private System.Windows.Forms.Label labelId;
        private System.Windows.Forms.Label labelFilenameData;
        private System.Windows.Forms.Label labelFilename;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.TextBox textBoxDescription;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Stays null until the constructor's LocalizeResources call returns; GetFormResourceString
        /// falls back to an empty string while it is null.
        /// </summary>
        private FormResourceManager formResourceManager;
        private System.Windows.Forms.ToolTip toolTip;
        private PelvoLin.ProcessModeler.Addin.Util.DsoFileInfoControl dsoFileInfoControl;

        //members
        private RelatedDocumentDO currentRelatedDocument;
        /// <summary>
        /// Resource key for the filename label's tooltip. When a name is truncated, the full name
        /// is appended to this text.
        /// </summary>
        public const string FILENAME_TOOLTIP = "filename.tooltip";
        /// <summary>
        /// Resource key for the error shown when a GUID matches no related document.
        /// </summary>
        public const string ERROR_MISSING = "error.missing";

        public RelDocEditControl()
        {
            InitializeComponent();
            //name of the resource file - needs to be created, see:
            //http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpguide/html/cpconhowtouseresourcesinwindowsformsapplications.asp
            formResourceManager = FormHelper.Instance.LocalizeResources(
                this, Assembly.GetExecutingAssembly());
        }

        public string ResourceManagerBaseName
        {
            // Base name of the resource file this control is localized from, as required by
            // ILocalizableForm.
            get { return "PelvoLin.ProcessModeler.Addin.AttributeExplorer.Resources.RelDocEditControl"; }
        }

        public IContainer Components
        {
            get { return components; }
        }

        public string GetFormResourceString(string key)
        {
            if (formResourceManager != null)
                return formResourceManager.GetStringValueOrNull(key);
            else
                return "";
        }

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only an explicit Dispose call releases the components container, which holds the
            // tooltip; a finalizer call skips it and only runs the base cleanup.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RelDocEditControl));
            this.groupBoxDocInfo = new System.Windows.Forms.GroupBox();
            this.dsoFileInfoControl = new PelvoLin.ProcessModeler.Addin.Util.DsoFileInfoControl();
            this.groupBoxRepository = new System.Windows.Forms.GroupBox();
            this.listBoxFolders = new System.Windows.Forms.ListBox();
            this.labelFolder = new System.Windows.Forms.Label();
            this.labelLockedData = new System.Windows.Forms.Label();
            this.labelLocked = new System.Windows.Forms.Label();
            this.labelModifiedData = new System.Windows.Forms.Label();
            this.labelModified = new System.Windows.Forms.Label();
            this.labelRevisionData = new System.Windows.Forms.Label();
            this.labelRevision = new System.Windows.Forms.Label();
            this.labelCreatedData = new System.Windows.Forms.Label();
            this.labelCreated = new System.Windows.Forms.Label();
            this.groupBoxPreview = new System.Windows.Forms.GroupBox();
            this.labelNoPreview = new System.Windows.Forms.Label();
            this.pictureBoxPreview = new System.Windows.Forms.PictureBox();
            this.labelIdData = new System.Windows.Forms.Label();
            this.labelId = new System.Windows.Forms.Label();
            this.labelFilenameData = new System.Windows.Forms.Label();
            this.labelFilename = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.labelDescription = new System.Windows.Forms.Label();
            this.textBoxDescription = new System.Windows.Forms.TextBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.groupBoxDocInfo.SuspendLayout();
            this.groupBoxRepository.SuspendLayout();
            this.groupBoxPreview.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPreview)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBoxDocInfo
            // 
            this.groupBoxDocInfo.AccessibleDescription = null;
            this.groupBoxDocInfo.AccessibleName = null;
            resources.ApplyResources(this.groupBoxDocInfo, "groupBoxDocInfo");
            this.groupBoxDocInfo.BackgroundImage = null;
            this.groupBoxDocInfo.Controls.Add(this.dsoFileInfoControl);
            this.groupBoxDocInfo.Controls.Add(this.groupBoxRepository);
            this.groupBoxDocInfo.Controls.Add(this.groupBoxPreview);
            this.groupBoxDocInfo.Controls.Add(this.labelIdData);
            this.groupBoxDocInfo.Controls.Add(this.labelId);
            this.groupBoxDocInfo.Controls.Add(this.labelFilenameData);
            this.groupBoxDocInfo.Controls.Add(this.labelFilename);
            this.groupBoxDocInfo.Controls.Add(this.groupBox3);
            this.groupBoxDocInfo.Controls.Add(this.labelDescription);
            this.groupBoxDocInfo.Controls.Add(this.textBoxDescription);
            this.groupBoxDocInfo.Font = null;
            this.groupBoxDocInfo.Name = "groupBoxDocInfo";
            this.groupBoxDocInfo.TabStop = false;
            this.toolTip.SetToolTip(this.groupBoxDocInfo, resources.GetString("groupBoxDocInfo.ToolTip"));
            // 
            // dsoFileInfoControl
            // 
            this.dsoFileInfoControl.AccessibleDescription = null;
            this.dsoFileInfoControl.AccessibleName = null;
            resources.ApplyResources(this.dsoFileInfoControl, "dsoFileInfoControl");
            this.dsoFileInfoControl.BackgroundImage = null;
            this.dsoFileInfoControl.Font = null;
            this.dsoFileInfoControl.Name = "dsoFileInfoControl";
            this.toolTip.SetToolTip(this.dsoFileInfoControl, resources.GetString("dsoFileInfoControl.ToolTip"));
            // 
            // groupBoxRepository
            // 
            this.groupBoxRepository.AccessibleDescription = null;
            this.groupBoxRepository.AccessibleName = null;
            resources.ApplyResources(this.groupBoxRepository, "groupBoxRepository");
            this.groupBoxRepository.BackgroundImage = null;
            this.groupBoxRepository.Controls.Add(this.listBoxFolders);
            this.groupBoxRepository.Controls.Add(this.labelFolder);
            this.groupBoxRepository.Controls.Add(this.labelLockedData);
            this.groupBoxRepository.Controls.Add(this.labelLocked);
            this.groupBoxRepository.Controls.Add(this.labelModifiedData);
            this.groupBoxRepository.Controls.Add(this.labelModified);
            this.groupBoxRepository.Controls.Add(this.labelRevisionData);
            this.groupBoxRepository.Controls.Add(this.labelRevision);
            this.groupBoxRepository.Controls.Add(this.labelCreatedData);
            this.groupBoxRepository.Controls.Add(this.labelCreated);
            this.groupBoxRepository.Font = null;
            this.groupBoxRepository.Name = "groupBoxRepository";
            this.groupBoxRepository.TabStop = false;
            this.toolTip.SetToolTip(this.groupBoxRepository, resources.GetString("groupBoxRepository.ToolTip"));
            // 
            // listBoxFolders
            // 
            this.listBoxFolders.AccessibleDescription = null;
            this.listBoxFolders.AccessibleName = null;
            resources.ApplyResources(this.listBoxFolders, "listBoxFolders");
            this.listBoxFolders.BackgroundImage = null;
            this.listBoxFolders.Font = null;
            this.listBoxFolders.Name = "listBoxFolders";
            this.toolTip.SetToolTip(this.listBoxFolders, resources.GetString("listBoxFolders.ToolTip"));
            // 
            // labelFolder
            // 
            this.labelFolder.AccessibleDescription = null;
            this.labelFolder.AccessibleName = null;
            resources.ApplyResources(this.labelFolder, "labelFolder");
            this.labelFolder.Font = null;
            this.labelFolder.Name = "labelFolder";
            this.toolTip.SetToolTip(this.labelFolder, resources.GetString("labelFolder.ToolTip"));
            // 
            // labelLockedData
            // 
            this.labelLockedData.AccessibleDescription = null;
            this.labelLockedData.AccessibleName = null;
            resources.ApplyResources(this.labelLockedData, "labelLockedData");
            this.labelLockedData.Font = null;
            this.labelLockedData.Name = "labelLockedData";
            this.toolTip.SetToolTip(this.labelLockedData, resources.GetString("labelLockedData.ToolTip"));
            // 
            // labelLocked
            // 
            this.labelLocked.AccessibleDescription = null;
            this.labelLocked.AccessibleName = null;
            resources.ApplyResources(this.labelLocked, "labelLocked");
            this.labelLocked.Font = null;
            this.labelLocked.Name = "labelLocked";
            this.toolTip.SetToolTip(this.labelLocked, resources.GetString("labelLocked.ToolTip"));
            // 
            // labelModifiedData
            // 
            this.labelModifiedData.AccessibleDescription = null;
            this.labelModifiedData.AccessibleName = null;
            resources.ApplyResources(this.labelModifiedData, "labelModifiedData");
            this.labelModifiedData.Font = null;
            this.labelModifiedData.Name = "labelModifiedData";
            this.toolTip.SetToolTip(this.labelModifiedData, resources.GetString("labelModifiedData.ToolTip"));
            // 
            // labelModified
            // 
            this.labelModified.AccessibleDescription = null;
            this.labelModified.AccessibleName = null;
            resources.ApplyResources(this.labelModified, "labelModified");
            this.labelModified.Font = null;
            this.labelModified.Name = "labelModified";
            this.toolTip.SetToolTip(this.labelModified, resources.GetString("labelModified.ToolTip"));
            // 
            // labelRevisionData
            // 
            this.labelRevisionData.AccessibleDescription = null;
            this.labelRevisionData.AccessibleName = null;
            resources.ApplyResources(this.labelRevisionData, "labelRevisionData");
            this.labelRevisionData.Font = null;
            this.labelRevisionData.Name = "labelRevisionData";
            this.toolTip.SetToolTip(this.labelRevisionData, resources.GetString("labelRevisionData.ToolTip"));
            // 
            // labelRevision
            // 
            this.labelRevision.AccessibleDescription = null;
            this.labelRevision.AccessibleName = null;
            resources.ApplyResources(this.labelRevision, "labelRevision");
            this.labelRevision.Font = null;
            this.labelRevision.Name = "labelRevision";
            this.toolTip.SetToolTip(this.labelRevision, resources.GetString("labelRevision.ToolTip"));
            // 
            // labelCreatedData
            // 
            this.labelCreatedData.AccessibleDescription = null;
            this.labelCreatedData.AccessibleName = null;
            resources.ApplyResources(this.labelCreatedData, "labelCreatedData");
            this.labelCreatedData.Font = null;
            this.labelCreatedData.Name = "labelCreatedData";
            this.toolTip.SetToolTip(this.labelCreatedData, resources.GetString("labelCreatedData.ToolTip"));
            // 
            // labelCreated
            // 
            this.labelCreated.AccessibleDescription = null;
            this.labelCreated.AccessibleName = null;
            resources.ApplyResources(this.labelCreated, "labelCreated");
            this.labelCreated.Font = null;
            this.labelCreated.Name = "labelCreated";
            this.toolTip.SetToolTip(this.labelCreated, resources.GetString("labelCreated.ToolTip"));
            // 
            // groupBoxPreview
            // 
            this.groupBoxPreview.AccessibleDescription = null;
            this.groupBoxPreview.AccessibleName = null;
            resources.ApplyResources(this.groupBoxPreview, "groupBoxPreview");
            this.groupBoxPreview.BackgroundImage = null;
            this.groupBoxPreview.Controls.Add(this.labelNoPreview);
            this.groupBoxPreview.Controls.Add(this.pictureBoxPreview);
            this.groupBoxPreview.Font = null;
            this.groupBoxPreview.Name = "groupBoxPreview";
            this.groupBoxPreview.TabStop = false;
            this.toolTip.SetToolTip(this.groupBoxPreview, resources.GetString("groupBoxPreview.ToolTip"));
            // 
            // labelNoPreview
            // 
            this.labelNoPreview.AccessibleDescription = null;
            this.labelNoPreview.AccessibleName = null;
            resources.ApplyResources(this.labelNoPreview, "labelNoPreview");
            this.labelNoPreview.ForeColor = System.Drawing.Color.Gray;
            this.labelNoPreview.Name = "labelNoPreview";
            this.toolTip.SetToolTip(this.labelNoPreview, resources.GetString("labelNoPreview.ToolTip"));
            // 
            // pictureBoxPreview
            // 
            this.pictureBoxPreview.AccessibleDescription = null;
            this.pictureBoxPreview.AccessibleName = null;
            resources.ApplyResources(this.pictureBoxPreview, "pictureBoxPreview");
            this.pictureBoxPreview.BackgroundImage = null;
            this.pictureBoxPreview.Font = null;
            this.pictureBoxPreview.ImageLocation = null;
            this.pictureBoxPreview.Name = "pictureBoxPreview";
            this.pictureBoxPreview.TabStop = false;
            this.toolTip.SetToolTip(this.pictureBoxPreview, resources.GetString("pictureBoxPreview.ToolTip"));
            // 
            // labelIdData
            // 
            this.labelIdData.AccessibleDescription = null;
            this.labelIdData.AccessibleName = null;
            resources.ApplyResources(this.labelIdData, "labelIdData");
            this.labelIdData.Font = null;
            this.labelIdData.Name = "labelIdData";
            this.toolTip.SetToolTip(this.labelIdData, resources.GetString("labelIdData.ToolTip"));
            // 
            // labelId
            // 
            this.labelId.AccessibleDescription = null;
            this.labelId.AccessibleName = null;
            resources.ApplyResources(this.labelId, "labelId");
            this.labelId.Font = null;
            this.labelId.Name = "labelId";
            this.toolTip.SetToolTip(this.labelId, resources.GetString("labelId.ToolTip"));
            // 
            // labelFilenameData
            // 
            this.labelFilenameData.AccessibleDescription = null;
            this.labelFilenameData.AccessibleName = null;
            resources.ApplyResources(this.labelFilenameData, "labelFilenameData");
            this.labelFilenameData.Font = null;
            this.labelFilenameData.Name = "labelFilenameData";
            this.toolTip.SetToolTip(this.labelFilenameData, resources.GetString("labelFilenameData.ToolTip"));
            // 
            // labelFilename
            // 
            this.labelFilename.AccessibleDescription = null;
            this.labelFilename.AccessibleName = null;
            resources.ApplyResources(this.labelFilename, "labelFilename");
            this.labelFilename.Font = null;
            this.labelFilename.Name = "labelFilename";
            this.toolTip.SetToolTip(this.labelFilename, resources.GetString("labelFilename.ToolTip"));
            // 
            // groupBox3
            // 
            this.groupBox3.AccessibleDescription = null;
            this.groupBox3.AccessibleName = null;
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.BackgroundImage = null;
            this.groupBox3.Font = null;
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox3, resources.GetString("groupBox3.ToolTip"));
            // 
            // labelDescription
            // 
            this.labelDescription.AccessibleDescription = null;
            this.labelDescription.AccessibleName = null;
            resources.ApplyResources(this.labelDescription, "labelDescription");
            this.labelDescription.Font = null;
            this.labelDescription.Name = "labelDescription";
            this.toolTip.SetToolTip(this.labelDescription, resources.GetString("labelDescription.ToolTip"));
            // 
            // textBoxDescription
            // 
            this.textBoxDescription.AccessibleDescription = null;
            this.textBoxDescription.AccessibleName = null;
            resources.ApplyResources(this.textBoxDescription, "textBoxDescription");
            this.textBoxDescription.BackgroundImage = null;
            this.textBoxDescription.Font = null;
            this.textBoxDescription.Name = "textBoxDescription";
            this.toolTip.SetToolTip(this.textBoxDescription, resources.GetString("textBoxDescription.ToolTip"));
            // 
            // RelDocEditControl
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.groupBoxDocInfo);
            this.Font = null;
            this.Name = "RelDocEditControl";
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.groupBoxDocInfo.ResumeLayout(false);
            this.groupBoxDocInfo.PerformLayout();
            this.groupBoxRepository.ResumeLayout(false);
            this.groupBoxPreview.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPreview)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        //properties

        public RelatedDocumentDO CurrentRelatedDocument
        {
            get
            {
                return currentRelatedDocument;
            }
            set
            {
                // A null value goes through Reset, which also empties the description box. A
                // non-null value leaves textBoxDescription as it was.
                if (value == null)
                {
                    Reset();
                }
                else
                {
                    currentRelatedDocument = value;
                    UpdateRelatedDocumentInformation();
                }
            }
        }

        //operations

        public void Reset()
        {
            currentRelatedDocument = null;
            textBoxDescription.Text = "";
            UpdateRelatedDocumentInformation();
        }

        public void LoadRelatedDocumentToTemporaryFile(VisioDocument visioDocument, string guid)
        {
            // Looks the document up by GUID. Later steps depend on whether it already has a
            // temporary file or repository data.
            currentRelatedDocument = visioDocument.RelatedDocumentHelper.GetRelatedDocument(guid);
            if (currentRelatedDocument != null && currentRelatedDocument.TemporaryFilename == null)
            {
                // With no temporary file yet, the copy comes from the local document when the
                // Visio document has no repository folder data, and from the repository otherwise.
                if (RepositoryDocument.Get(visioDocument.Document).FolderDocumentData == null)
                {
                    currentRelatedDocument.GetTemporaryFileFromLocal();
                }
                else
                {
                    currentRelatedDocument.GetTemporaryFileFromRepository(
                      RepositoryDocument.Get(visioDocument.Document));
                }
            }
            else if (currentRelatedDocument != null && currentRelatedDocument.DocumentData != null)
            {
                // Taken only when a temporary file already exists and the document has repository
                // data, so the metadata is refreshed without fetching the file again.
                currentRelatedDocument.UpdateInformationFromRepository(false);
            }
            if (currentRelatedDocument != null)
            {
                // The document is fetched again and cloned, so edits made in this control touch
                // only the copy until SaveRelatedDocument passes it to UpdateRelatedDocument.
                currentRelatedDocument = visioDocument.RelatedDocumentHelper.GetRelatedDocument(
                  guid).Clone();
                textBoxDescription.Text = currentRelatedDocument.Description;
            }
            else
            {
                // An unknown GUID shows the localized error. The update call below still runs and,
                // with a null document, clears the display.
                Core.Util.ExceptionUtil.Instance.ShowException(
                  new Core.Exception.PmException(this.GetFormResourceString(ERROR_MISSING)));
            }
            UpdateRelatedDocumentInformation();
        }

        public void Import(string fileName)
        {
            // Only the bare file name is stored on the document; the full path is used just as the
            // copy source.
            string simpleName = Path.GetFileName(fileName);
            if (currentRelatedDocument == null)
            {
                // A fresh document gets a GUID before the type check below, which may replace it
                // again if the computed type differs from the new object's default.
                currentRelatedDocument = new RelatedDocumentDO();
                currentRelatedDocument.NewGUID();
            }
            currentRelatedDocument.Filename = simpleName;
            int documentType = RelatedDocumentHelper.GetDocumentTypeByFilename(simpleName);
            // Replacing the file with one of another document type gives the document a new GUID.
            // Importing a file of the same type keeps the existing GUID and only swaps the file.
            if (currentRelatedDocument.DocumentType != documentType)
            {
                currentRelatedDocument.NewGUID();
                currentRelatedDocument.DocumentType = documentType;
            }
            // The temporary path is derived from the stored file name, and the imported file is
            // copied there. File.Copy without an overwrite flag throws if that path already
            // exists.
            currentRelatedDocument.TemporaryFilename = FileManagement.GetTemporaryFile(
              currentRelatedDocument.Filename, true);
            File.Copy(fileName, currentRelatedDocument.TemporaryFilename);
            UpdateRelatedDocumentInformation();
        }

        public string SaveRelatedDocument(VisioDocument visioDocument)
        {
            if (currentRelatedDocument != null)
            {
                // The description box is read back only here, so text typed earlier reaches the
                // document at save time.
                currentRelatedDocument.Description = textBoxDescription.Text;
                visioDocument.RelatedDocumentHelper.UpdateRelatedDocument(
                  currentRelatedDocument);
            }
            string attributeValue = "";
            // The shown GUID decides the result. When no document is loaded the label is empty and
            // the method returns an empty string.
            if (labelIdData.Text != "")
            {
                attributeValue = RelatedDocumentHelper.GetAttributeValueFromGUID(
                  currentRelatedDocument.GUID, currentRelatedDocument.Revision);
            }
            return attributeValue;
        }

        public void UpdateRelatedDocumentInformation()
        {
            if (currentRelatedDocument == null)
            {
                // With no document, the repository group is disabled and the document labels are
                // emptied. The filename tooltip goes back to the plain localized hint.
                groupBoxRepository.Enabled = false;
                labelIdData.Text = "";
                labelCreatedData.Text = "";
                labelFilenameData.Text = "";
                toolTip.SetToolTip(labelFilenameData, this.GetFormResourceString(FILENAME_TOOLTIP));
                dsoFileInfoControl.Clear();
                labelModifiedData.Text = "";
                labelRevisionData.Text = "";
            }
            else
            {
                labelIdData.Text = currentRelatedDocument.GUID;
                labelFilenameData.Text = currentRelatedDocument.Filename;
                //if length of filename is greater than 40, truncate it and
                //show the full name in the tooltip
                if (labelFilenameData.Text.Length > 40)
                {
                    string current = labelFilenameData.Text;
                    labelFilenameData.Text = current.Substring(0, 40) + "...";
                    toolTip.SetToolTip(labelFilenameData, this.GetFormResourceString(FILENAME_TOOLTIP) + "\n" + current);
                }
                // Passes the temporary filename as it stands, which may be null when no file has
                // been fetched or imported.
                dsoFileInfoControl.Init(currentRelatedDocument.TemporaryFilename);
                // Repository fields are filled only when repository data exists. Otherwise the
                // group is disabled and its labels are emptied.
                if (currentRelatedDocument.DocumentData != null)
                {
                    groupBoxRepository.Enabled = true;
                    // Cleared first so that folders from a previously shown document do not
                    // remain.
                    listBoxFolders.Items.Clear();

                    foreach (string folder in currentRelatedDocument.Folders)
                    {
                        listBoxFolders.Items.Add(folder);
                    }
                    labelRevisionData.Text = currentRelatedDocument.DocumentData.RevisionAsString;
                    labelCreatedData.Text = "";
                    // Creation time is shown only when it is neither DateTime.MinValue nor
                    // DateTime.MaxValue. The modified time below is written without that check.
                    if (currentRelatedDocument.DocumentData.CreatedOn != DateTime.MinValue &&
                        currentRelatedDocument.DocumentData.CreatedOn != DateTime.MaxValue)
                    {
                        labelCreatedData.Text = currentRelatedDocument.DocumentData.CreatedOn.ToShortDateString() +
                          " " + currentRelatedDocument.DocumentData.CreatedOn.ToShortTimeString() + ", ";
                        labelCreatedData.Text += currentRelatedDocument.DocumentData.CreatedBy;
                    }
                    labelModifiedData.Text = currentRelatedDocument.DocumentData.ModifiedOn.ToShortDateString() + " " +
                       currentRelatedDocument.DocumentData.ModifiedOn.ToShortTimeString() + ", ";
                    labelModifiedData.Text += currentRelatedDocument.DocumentData.ModifiedBy;
                    labelLockedData.Text = "";
                    // LockedOn is nullable, so a null value and the two DateTime extremes all
                    // leave the locked label empty.
                    if (currentRelatedDocument.DocumentData.LockedOn != null)
                    {
                        if ((currentRelatedDocument.DocumentData.LockedOn != DateTime.MinValue) &&
                            (currentRelatedDocument.DocumentData.LockedOn != DateTime.MaxValue))
                        {
                            labelLockedData.Text = currentRelatedDocument.DocumentData.LockedOn.Value.ToShortDateString() +
                              " " + currentRelatedDocument.DocumentData.LockedOn.Value.ToShortTimeString() + ", ";
                            labelLockedData.Text += currentRelatedDocument.DocumentData.LockedBy;
                        }
                    }
                }
                else
                {
                    groupBoxRepository.Enabled = false;
                    listBoxFolders.Items.Clear();
                    labelRevisionData.Text = "";
                    labelCreatedData.Text = "";
                    labelCreatedData.Text = "";
                    labelModifiedData.Text = "";
                    labelModifiedData.Text = "";
                    labelLockedData.Text = "";
                    labelLockedData.Text = "";
                }
            }
            // Every path ends by refreshing the preview, so the image always follows the current
            // document and its temporary file.
            UpdatePreview();
        }

        //helpers

        private void UpdatePreview()
        {
            // A preview is tried only when a temporary file name is set and the file exists on
            // disk; otherwise the no-preview label is shown.
            if (currentRelatedDocument != null &&
                currentRelatedDocument.TemporaryFilename != null && File.Exists(currentRelatedDocument.TemporaryFilename))
            {
                try
                {
                    ThumbnailCreator thumbnailCreator = new ThumbnailCreator();
                    // Each side is capped at 200 pixels. For example, a 320x150 picture box asks
                    // for a 200x150 thumbnail.
                    int desiredWidth = Math.Min(pictureBoxPreview.Width, 200);
                    int desiredHeight = Math.Min(pictureBoxPreview.Height, 200);
                    thumbnailCreator.DesiredSize = new Size(desiredWidth, desiredHeight);
                    Bitmap thumbnail;
                    try
                    {
                        // If the thumbnail cannot be built, the extra-large system icon associated
                        // with the file is used instead.
                        thumbnail = thumbnailCreator.GetThumbNail(currentRelatedDocument.TemporaryFilename);
                    }
                    catch 
                    {
                        SysImageList imageList = new SysImageList(SysImageListSize.extraLargeIcons);
                        Icon associatedIcon = imageList.Icon(imageList.IconIndex(currentRelatedDocument.TemporaryFilename));
                        thumbnail = associatedIcon.ToBitmap();
                        associatedIcon.Dispose();
                        imageList.Dispose();
                    }
                    // First, save the thumbnail in a temporary file
                    string tmpPreviewFile = Path.GetTempFileName();
                    // The saved image file is registered with FileManagement for later removal,
                    // since Image.FromFile keeps it open while the picture box shows it.
                    FileManagement.AddFileToRemove(tmpPreviewFile);
                    thumbnail.Save(tmpPreviewFile);
                    thumbnail.Dispose();
                    thumbnailCreator.Dispose();
                    // Next, load the stored thumbnail, in order to avoid that it is displayed stretched.
                    pictureBoxPreview.Image = Image.FromFile(tmpPreviewFile);
                    pictureBoxPreview.Visible = true;
                    labelNoPreview.Visible = false;
                }
                catch 
                {
                    // Any failure while building, saving or loading the image, including in the
                    // icon fallback, hides the picture box and shows the no-preview label instead.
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
    }
}
