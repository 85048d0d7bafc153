/*
 * A modal dialog that shows a repository document's stored properties, the folders the document
 * appears in and, for BPD documents only, an export-state view. The constructor fills the
 * properties tab from the DocumentData and decides whether OK and the permission control are
 * enabled. The folder and export-state tabs are loaded only when first selected, through
 * tabControl_SelectedIndexChanged, and each has a flag so it loads at most once. On OK, changed
 * grants are written back through Folder, and each loading or saving step logs and shows its
 * exception instead of rethrowing it.
 */
namespace PelvoLin.ProcessModeler.Addin.Repository.Filehandling
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using PelvoLin.ProcessModeler.Common;
	using PelvoLin.ProcessModeler.Common.Localization;
	using PelvoLin.ProcessModeler.Common.Logger;
	using PelvoLin.ProcessModeler.Core.Util;
	using PelvoLin.ProcessModeler.Database.ObjectData;
	using PelvoLin.ProcessModeler.Addin.Repository.Code;
	using PelvoLin.ProcessModeler.Addin.Repository.Explorer;
	using PelvoLin.ProcessModeler.Interchange;

	#region FileInfoForm

	/// <summary>
	/// File info.
	/// </summary>
	public class FileInfoForm: System.Windows.Forms.Form, ILocalizableForm
	{
		/// <summary>
		/// Resource key whose text is put before the full value in the tooltip of a truncated name
		/// or file name label.
		/// </summary>
		public const string FILENAME_TOOLTIP = "fileName.tooltip";
		public const string KEYWORDS_TOOLTIP = "keywords.tooltip";

		#region Member Variables

		private readonly FormResourceManager formResourceManager;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Label labelRevisionData;
		private System.Windows.Forms.Label labelVersionData;
		private System.Windows.Forms.Label labelAuthorData;
		private System.Windows.Forms.Label labelComment;
		private System.Windows.Forms.Label labelKeywords;
		private System.Windows.Forms.Label labelRevision;
		private System.Windows.Forms.Label labelVersion;
		private System.Windows.Forms.Label labelAuthor;
		private System.Windows.Forms.Label labelFileNameData;
		private System.Windows.Forms.Label labelFileName;
		private System.Windows.Forms.Label labelNameData;
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.GroupBox groupBoxFileInfo;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.TextBox textBoxKeywords;
		private System.Windows.Forms.TextBox textBoxComment;
		private System.Windows.Forms.Label labelLockedData;
		private System.Windows.Forms.Label labelModifiedData;
		private System.Windows.Forms.Label labelCreatedData;
		private System.Windows.Forms.Label labelLocked;
		private System.Windows.Forms.Label labelModified;
		private System.Windows.Forms.Label labelCreated;
		private System.Windows.Forms.Button buttonCancel;
		private PermissionControl permissionControl;
		private System.Windows.Forms.GroupBox groupBoxGeneral;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.ListView listViewFolders;
		private System.Windows.Forms.ColumnHeader columnFolder;
		/// <summary>
		/// Set after the first attempt to fill the folder list, even a failed one, so reselecting
		/// the tab never adds the items a second time.
		/// </summary>
		private bool initializedFolderTab = false;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabPageProperties;
		private System.Windows.Forms.TabPage tabPageFolders;
		private System.Windows.Forms.TabPage tabPageExportState;
		private System.Windows.Forms.Label labelType;
		private System.Windows.Forms.Label labelTypeData;
		private PelvoLin.ProcessModeler.Addin.Interchange.ImplementationsControl implementationsControl;
		/// <summary>
		/// Set after the first attempt to load the export state, so the document's binary XML is
		/// fetched at most once per dialog.
		/// </summary>
		private bool initializedExportStateTab = false;
		private IContainer components;
	DocumentData documentData;
		#endregion

		#region Constructor, Destructor
		/// <summary>
		/// InitializeComponent must run first, because localization and every later step use the
		/// controls it creates. OK stays disabled when documentData is null or InitProperties
		/// throws. Grants are editable only when the caller passes canEditGrants and the document
		/// permission check allows ChangeGrants. If anything in the try block throws, isBpd stays
		/// false and the export tab is removed.
		/// </summary>
		public FileInfoForm(DocumentData documentData, bool canEditGrants)
		{
			this.documentData = documentData;
			this.InitializeComponent();
			IconHelper.Instance.HandleEditionSensitivity(this);
			// The manager kept here is what GetFormResourceString reads the tooltip prefix from.
			this.formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());
			this.implementationsControl.ReadOnly = true;

			bool init = false;
			bool enableGrants = false;
			bool isBpd = false;
			if(documentData != null)
			{
				try
				{
					this.InitProperties();
					init = true;
					enableGrants = canEditGrants && new DocumentAccessPermission(documentData).HasPermission(PelvoLin.ProcessModeler.Addin.Repository.RepositoryFunction.ChangeGrants);
					isBpd = Document.IsBpdDocumentType(documentData.Type);
				}
				catch(Exception e )
				{
					PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
					PMLogger.Instance.DebugLog(e);
					ExceptionUtil.Instance.ShowException(e);
				}
			}
			this.buttonOK.Enabled = init;
			this.permissionControl.Enabled = enableGrants;
			if (!isBpd)
			{
				// With the tab removed, InitExportStateTab cannot be reached by selecting a tab,
				// and the properties tab is shown first.
				tabControl.Controls.Remove(tabPageExportState);
				tabControl.SelectedTab = tabPageProperties;
			}
		}
		#endregion

		#region ILocalizableForm Members

		public string ResourceManagerBaseName
		{
			get
			{
				return "PelvoLin.ProcessModeler.Addin.Repository.Filehandling.Resources.FileInfoForm";
			}
		}

		/// <summary>
		/// To satisfy ILocalizableForm.
		/// </summary>
		public IContainer Components
		{
			get
			{
				return components;
			}
		}

		/// <summary>
		/// Get string from resource keeper.
		/// </summary>
		public string GetFormResourceString(string key)
		{
			// Falls back to an empty string only when localization produced no manager; otherwise
			// it returns whatever the manager gives for the key.
			if(this.formResourceManager != null)
			{
				return this.formResourceManager.GetStringValueOrNull(key);
			}
			return "";
		}
		#endregion

		/// <summary>
		/// Get grants from control.
		/// </summary>
		public string Grants
		{
			get
			{
				// Reads the control's current value, so after OK it holds the grants the user
				// chose rather than the stored ones.
				return permissionControl.Permission;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileInfoForm));
			this.buttonOK = new System.Windows.Forms.Button();
			this.labelLockedData = new System.Windows.Forms.Label();
			this.labelModifiedData = new System.Windows.Forms.Label();
			this.labelCreatedData = new System.Windows.Forms.Label();
			this.labelRevisionData = new System.Windows.Forms.Label();
			this.labelVersionData = new System.Windows.Forms.Label();
			this.labelAuthorData = new System.Windows.Forms.Label();
			this.labelComment = new System.Windows.Forms.Label();
			this.labelKeywords = new System.Windows.Forms.Label();
			this.labelLocked = new System.Windows.Forms.Label();
			this.labelModified = new System.Windows.Forms.Label();
			this.labelCreated = new System.Windows.Forms.Label();
			this.labelRevision = new System.Windows.Forms.Label();
			this.labelVersion = new System.Windows.Forms.Label();
			this.labelAuthor = new System.Windows.Forms.Label();
			this.labelFileNameData = new System.Windows.Forms.Label();
			this.labelFileName = new System.Windows.Forms.Label();
			this.labelNameData = new System.Windows.Forms.Label();
			this.labelName = new System.Windows.Forms.Label();
			this.groupBoxFileInfo = new System.Windows.Forms.GroupBox();
			this.labelTypeData = new System.Windows.Forms.Label();
			this.labelType = new System.Windows.Forms.Label();
			this.textBoxComment = new System.Windows.Forms.TextBox();
			this.textBoxKeywords = new System.Windows.Forms.TextBox();
			this.listViewFolders = new System.Windows.Forms.ListView();
			this.columnFolder = new System.Windows.Forms.ColumnHeader();
			this.permissionControl = new PelvoLin.ProcessModeler.Addin.Repository.Explorer.PermissionControl();
			this.groupBoxGeneral = new System.Windows.Forms.GroupBox();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPageProperties = new System.Windows.Forms.TabPage();
			this.tabPageFolders = new System.Windows.Forms.TabPage();
			this.tabPageExportState = new System.Windows.Forms.TabPage();
			this.implementationsControl = new PelvoLin.ProcessModeler.Addin.Interchange.ImplementationsControl();
			this.groupBoxFileInfo.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.tabPageProperties.SuspendLayout();
			this.tabPageFolders.SuspendLayout();
			this.tabPageExportState.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonOK.Name = "buttonOK";
			this.toolTip.SetToolTip(this.buttonOK, resources.GetString("buttonOK.ToolTip"));
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// labelLockedData
			// 
			resources.ApplyResources(this.labelLockedData, "labelLockedData");
			this.labelLockedData.Name = "labelLockedData";
			this.toolTip.SetToolTip(this.labelLockedData, resources.GetString("labelLockedData.ToolTip"));
			// 
			// labelModifiedData
			// 
			resources.ApplyResources(this.labelModifiedData, "labelModifiedData");
			this.labelModifiedData.Name = "labelModifiedData";
			this.toolTip.SetToolTip(this.labelModifiedData, resources.GetString("labelModifiedData.ToolTip"));
			// 
			// labelCreatedData
			// 
			resources.ApplyResources(this.labelCreatedData, "labelCreatedData");
			this.labelCreatedData.Name = "labelCreatedData";
			this.toolTip.SetToolTip(this.labelCreatedData, resources.GetString("labelCreatedData.ToolTip"));
			// 
			// labelRevisionData
			// 
			resources.ApplyResources(this.labelRevisionData, "labelRevisionData");
			this.labelRevisionData.Name = "labelRevisionData";
			this.toolTip.SetToolTip(this.labelRevisionData, resources.GetString("labelRevisionData.ToolTip"));
			// 
			// labelVersionData
			// 
			resources.ApplyResources(this.labelVersionData, "labelVersionData");
			this.labelVersionData.Name = "labelVersionData";
			this.toolTip.SetToolTip(this.labelVersionData, resources.GetString("labelVersionData.ToolTip"));
			// 
			// labelAuthorData
			// 
			resources.ApplyResources(this.labelAuthorData, "labelAuthorData");
			this.labelAuthorData.Name = "labelAuthorData";
			this.toolTip.SetToolTip(this.labelAuthorData, resources.GetString("labelAuthorData.ToolTip"));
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
			// labelLocked
			// 
			resources.ApplyResources(this.labelLocked, "labelLocked");
			this.labelLocked.Name = "labelLocked";
			// 
			// labelModified
			// 
			resources.ApplyResources(this.labelModified, "labelModified");
			this.labelModified.Name = "labelModified";
			// 
			// labelCreated
			// 
			resources.ApplyResources(this.labelCreated, "labelCreated");
			this.labelCreated.Name = "labelCreated";
			// 
			// labelRevision
			// 
			resources.ApplyResources(this.labelRevision, "labelRevision");
			this.labelRevision.Name = "labelRevision";
			// 
			// labelVersion
			// 
			resources.ApplyResources(this.labelVersion, "labelVersion");
			this.labelVersion.Name = "labelVersion";
			// 
			// labelAuthor
			// 
			resources.ApplyResources(this.labelAuthor, "labelAuthor");
			this.labelAuthor.Name = "labelAuthor";
			// 
			// labelFileNameData
			// 
			resources.ApplyResources(this.labelFileNameData, "labelFileNameData");
			this.labelFileNameData.Name = "labelFileNameData";
			this.toolTip.SetToolTip(this.labelFileNameData, resources.GetString("labelFileNameData.ToolTip"));
			// 
			// labelFileName
			// 
			resources.ApplyResources(this.labelFileName, "labelFileName");
			this.labelFileName.Name = "labelFileName";
			// 
			// labelNameData
			// 
			resources.ApplyResources(this.labelNameData, "labelNameData");
			this.labelNameData.Name = "labelNameData";
			this.toolTip.SetToolTip(this.labelNameData, resources.GetString("labelNameData.ToolTip"));
			// 
			// labelName
			// 
			resources.ApplyResources(this.labelName, "labelName");
			this.labelName.Name = "labelName";
			// 
			// groupBoxFileInfo
			// 
			resources.ApplyResources(this.groupBoxFileInfo, "groupBoxFileInfo");
			this.groupBoxFileInfo.Controls.Add(this.labelTypeData);
			this.groupBoxFileInfo.Controls.Add(this.labelType);
			this.groupBoxFileInfo.Controls.Add(this.textBoxComment);
			this.groupBoxFileInfo.Controls.Add(this.textBoxKeywords);
			this.groupBoxFileInfo.Controls.Add(this.labelLockedData);
			this.groupBoxFileInfo.Controls.Add(this.labelModifiedData);
			this.groupBoxFileInfo.Controls.Add(this.labelCreatedData);
			this.groupBoxFileInfo.Controls.Add(this.labelRevisionData);
			this.groupBoxFileInfo.Controls.Add(this.labelVersionData);
			this.groupBoxFileInfo.Controls.Add(this.labelAuthorData);
			this.groupBoxFileInfo.Controls.Add(this.labelComment);
			this.groupBoxFileInfo.Controls.Add(this.labelKeywords);
			this.groupBoxFileInfo.Controls.Add(this.labelLocked);
			this.groupBoxFileInfo.Controls.Add(this.labelModified);
			this.groupBoxFileInfo.Controls.Add(this.labelCreated);
			this.groupBoxFileInfo.Controls.Add(this.labelRevision);
			this.groupBoxFileInfo.Controls.Add(this.labelVersion);
			this.groupBoxFileInfo.Controls.Add(this.labelAuthor);
			this.groupBoxFileInfo.Controls.Add(this.labelFileNameData);
			this.groupBoxFileInfo.Controls.Add(this.labelFileName);
			this.groupBoxFileInfo.Controls.Add(this.labelNameData);
			this.groupBoxFileInfo.Controls.Add(this.labelName);
			this.groupBoxFileInfo.Name = "groupBoxFileInfo";
			this.groupBoxFileInfo.TabStop = false;
			// 
			// labelTypeData
			// 
			resources.ApplyResources(this.labelTypeData, "labelTypeData");
			this.labelTypeData.Name = "labelTypeData";
			this.toolTip.SetToolTip(this.labelTypeData, resources.GetString("labelTypeData.ToolTip"));
			// 
			// labelType
			// 
			resources.ApplyResources(this.labelType, "labelType");
			this.labelType.Name = "labelType";
			// 
			// textBoxComment
			// 
			resources.ApplyResources(this.textBoxComment, "textBoxComment");
			this.textBoxComment.Name = "textBoxComment";
			this.textBoxComment.ReadOnly = true;
			this.toolTip.SetToolTip(this.textBoxComment, resources.GetString("textBoxComment.ToolTip"));
			// 
			// textBoxKeywords
			// 
			resources.ApplyResources(this.textBoxKeywords, "textBoxKeywords");
			this.textBoxKeywords.Name = "textBoxKeywords";
			this.textBoxKeywords.ReadOnly = true;
			this.toolTip.SetToolTip(this.textBoxKeywords, resources.GetString("textBoxKeywords.ToolTip"));
			// 
			// listViewFolders
			// 
			resources.ApplyResources(this.listViewFolders, "listViewFolders");
			this.listViewFolders.BackColor = System.Drawing.SystemColors.Control;
			this.listViewFolders.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							   this.columnFolder});
			this.listViewFolders.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listViewFolders.Name = "listViewFolders";
			this.listViewFolders.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.toolTip.SetToolTip(this.listViewFolders, resources.GetString("listViewFolders.ToolTip"));
			this.listViewFolders.UseCompatibleStateImageBehavior = false;
			this.listViewFolders.View = System.Windows.Forms.View.Details;
			// 
			// columnFolder
			// 
			resources.ApplyResources(this.columnFolder, "columnFolder");
			// 
			// permissionControl
			// 
			resources.ApplyResources(this.permissionControl, "permissionControl");
			this.permissionControl.Name = "permissionControl";
			this.permissionControl.Permission = "-";
			// 
			// groupBoxGeneral
			// 
			resources.ApplyResources(this.groupBoxGeneral, "groupBoxGeneral");
			this.groupBoxGeneral.Name = "groupBoxGeneral";
			this.groupBoxGeneral.TabStop = false;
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
			// tabControl
			// 
			resources.ApplyResources(this.tabControl, "tabControl");
			this.tabControl.Controls.Add(this.tabPageProperties);
			this.tabControl.Controls.Add(this.tabPageFolders);
			this.tabControl.Controls.Add(this.tabPageExportState);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
			// 
			// tabPageProperties
			// 
			this.tabPageProperties.Controls.Add(this.permissionControl);
			this.tabPageProperties.Controls.Add(this.groupBoxFileInfo);
			resources.ApplyResources(this.tabPageProperties, "tabPageProperties");
			this.tabPageProperties.Name = "tabPageProperties";
			// 
			// tabPageFolders
			// 
			this.tabPageFolders.Controls.Add(this.listViewFolders);
			resources.ApplyResources(this.tabPageFolders, "tabPageFolders");
			this.tabPageFolders.Name = "tabPageFolders";
			// 
			// tabPageExportState
			// 
			this.tabPageExportState.Controls.Add(this.implementationsControl);
			resources.ApplyResources(this.tabPageExportState, "tabPageExportState");
			this.tabPageExportState.Name = "tabPageExportState";
			// 
			// implementationsControl
			// 
			resources.ApplyResources(this.implementationsControl, "implementationsControl");
			this.implementationsControl.Name = "implementationsControl";
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);			
			this.Controls.Add(this.buttonOK);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FileInfoForm";
			this.groupBoxFileInfo.ResumeLayout(false);
			this.groupBoxFileInfo.PerformLayout();
			this.tabControl.ResumeLayout(false);
			this.tabPageProperties.ResumeLayout(false);
			this.tabPageFolders.ResumeLayout(false);
			this.tabPageExportState.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Events

		void buttonOK_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			// The update runs only when grants are editable and the control's value differs from
			// the stored FolderDocumentData.Grants. Unchanged grants and a failed update both
			// leave the result at Cancel, so a caller sees OK only when new grants were saved.
			if (permissionControl.Enabled && !permissionControl.Permission.Equals(documentData.FolderDocumentData.Grants))
			{
				try
				{
					Folder folder = new Folder();
					folder.UpdateFolderDocumentGrants(documentData.FolderDocumentData.FolderId, documentData.DocumentId, permissionControl.Permission);					
					DialogResult = DialogResult.OK;
				}
				catch(Exception ex)
				{
					PMLogger.Instance.Log(ex);
					ExceptionUtil.Instance.ShowException(ex);
				}
			}
		}

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			VisioDocumentHelper.ShowHelpTopic(25200);
		}

		private void tabControl_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The first visit to a tab loads its data; later visits return at once because of the
			// flags.
			if (tabControl.SelectedTab == tabPageFolders)
			{
				InitFolderTab();
			}
			else if (tabControl.SelectedTab == tabPageExportState)
			{
				InitExportStateTab();
			}
		}


		#endregion

		#region Private Methods

		private void InitProperties()
		{
			if (documentData != null)
			{
				// Seeds the control with the stored grants, which are the baseline buttonOK_Click
				// compares against.
				this.permissionControl.InitGrants(documentData.FolderDocumentData.Grants);
				// init data
				labelNameData.Text = documentData.Name;
				labelRevisionData.Text = documentData.RevisionAsString;
				labelTypeData.Text = RepositoryImageList.Instance.GetDocumentTypeAsString(documentData);
				labelFileNameData.Text = documentData.Filename;
				labelAuthorData.Text = documentData.Author;
				labelVersionData.Text = documentData.Version;

				DateTime createdOn = documentData.CreatedOn;
				// DateTime.MinValue and MaxValue mean no timestamp, and the label then keeps its
				// designer text. Otherwise the label shows date, time, a comma and the user, for
				// example "short date short time, CreatedBy".
				if(createdOn != DateTime.MinValue && createdOn != DateTime.MaxValue)
				{
					labelCreatedData.Text = createdOn.ToShortDateString() + " " +
						createdOn.ToShortTimeString() + ", ";
					labelCreatedData.Text += documentData.CreatedBy;
				}
				DateTime modifiedOn = documentData.ModifiedOn;
				if(modifiedOn != DateTime.MinValue && modifiedOn != DateTime.MaxValue)
				{
					labelModifiedData.Text = modifiedOn.ToShortDateString() + " " +
						modifiedOn.ToShortTimeString() + ", ";
					labelModifiedData.Text += documentData.ModifiedBy;
				}
				if (documentData.LockedOn != null)
				{
					// Both bounds are excluded in the same way as the created and modified dates,
					// and DisplayLockedOn supplies the text that LockedBy is appended to.
					if (documentData.LockedOn > DateTime.MinValue
						&& documentData.LockedOn < DateTime.MaxValue)
					{
						labelLockedData.Text = documentData.DisplayLockedOn;
						labelLockedData.Text += documentData.LockedBy;
					}
				}
				if (documentData.Keywords != null)
				{
					// Semicolon-separated keywords are shown one per line, so "a;b;c" becomes
					// three lines.
					textBoxKeywords.Text = documentData.Keywords.Replace(';', '\n');
				}
				if (documentData.Description != null)
				{
					textBoxComment.Text = documentData.Description;
				}
				// shorten if longer than...
				if(labelNameData.Text.Length > 70)
				{
					// Text longer than 70 characters is cut to its first 70 plus "...". An
					// 85-character name is shown as 73 characters, and the tooltip holds the
					// resource prefix, a line break and the full name.
					string name = labelNameData.Text;
					labelNameData.Text = name.Substring(0,70)+"...";
					toolTip.SetToolTip(labelNameData, 
						GetFormResourceString(FILENAME_TOOLTIP)+"\n"+name);
				}
				// The file name label uses the same 70-character rule and the same
				// FILENAME_TOOLTIP prefix as the name label.
				if(labelFileNameData.Text.Length > 70)
				{
					string name = labelFileNameData.Text;
					labelFileNameData.Text = name.Substring(0,70)+"...";
					toolTip.SetToolTip(labelFileNameData, 
						GetFormResourceString(FILENAME_TOOLTIP)+"\n"+name);
				}
			}
		}

		private void InitFolderTab()
		{
			if(initializedFolderTab)
			{
				return;
			}
			DocumentData doc = documentData;
			
			if (doc != null)
			{
				try
				{
					Folder folder = new Folder();
					// Fetches the folder records for this document id, and the list view sorts
					// their full names in ascending order.
					System.Collections.ICollection datas = folder.GetFolderDatas(doc.DocumentId, true);
					ListViewItem item;
					foreach (FolderData fd in datas)
					{
						item = listViewFolders.Items.Add(fd.FullName);						
						// Folders other than the one this document entry belongs to are drawn in
						// gray, so the entry's own folder stands out.
						if (fd.FolderId != documentData.FolderDocumentData.FolderId)
						{
							item.ForeColor = Color.Gray;	
						}
					}
				}
				catch(Exception e)
				{
					PMLogger.Instance.ErrorLog(GetType(), e.Message);
					PMLogger.Instance.DebugLog(e);
					ExceptionUtil.Instance.ShowException(e);
				}
			}
			initializedFolderTab = true;
		}
		
		private void InitExportStateTab()
		{
			if(initializedExportStateTab)
			{
				return;
			}

			// The wait cursor covers the fetch and parse, and because exceptions are caught, the
			// reset below always runs.
			this.Cursor = Cursors.WaitCursor;
			if (documentData != null && Document.IsBpdDocumentType(documentData.Type))
			{
				try
				{
					Document doc = new Document();
					var binaryData = doc.GetDocumentBinaryXmlData(documentData);
					if (binaryData != null)
					{
						var diagram = binaryData.CreateDiagram();
						var implementations = DiagramImplementations.MakeFromXml(binaryData.XmlBacksyncNode);
						// The control is filled only when both the diagram and the implementations
						// could be built; otherwise the tab stays empty yet is marked as
						// initialized.
						if (diagram != null && implementations != null)
						{
							implementationsControl.Init(implementations, diagram);
						}
					}
				}
				catch(Exception e)
				{
					PMLogger.Instance.Log(e);
					ExceptionUtil.Instance.ShowException(e);
				}
			}
			this.Cursor = Cursors.Default;
			initializedExportStateTab = true;
		}


		#endregion

	}

	#endregion

}
