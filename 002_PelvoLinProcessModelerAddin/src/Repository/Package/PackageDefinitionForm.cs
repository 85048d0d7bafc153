/*
 * A dialog that creates or edits a package document in the repository: a named entry in a folder
 * that holds a list of processes, each tied to one document revision. A caller calls New with a
 * folder id or Open with an existing document. Both fill the text boxes and the shared
 * processDatas list, then UpdateProcesses rebuilds the list view, marks processes with the same
 * GUID in red and sets the button states through UpdateControls. Add, Remove, the revision
 * commands and the folder controls change processDatas or selectedFolderId and then rerun those
 * updates. OK writes everything inside one global database operation: it inserts a new package
 * when documentData is null, or updates the existing one, optionally as a new revision.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Addin.Repository.Filehandling;
using PelvoLin.ProcessModeler.Addin.Repository.License;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.ObjectData;

using PelvoLin.ProcessModeler.Common.Localization;

namespace PelvoLin.ProcessModeler.Addin.Repository.Package
{
	/// <summary>
	/// Form to create a new package entry
	/// </summary>
	public class PackageDefinitionForm : Form, ILocalizableForm
	{
		// Strings for Resource-File
		public const string ERROR_FILE_SAVE_TEXT = "error.fileSave.text";
		/// <summary>
		/// Resource key for the message shown when a selected process has no head revision; its
		/// text must contain {0}, which is replaced by the process name.
		/// </summary>
		public const string ERROR_NO_HEAD_REVISION = "error.no.head.revision";
		#region Designer
		private IContainer components;
		private Button buttonCancel;
		private Button buttonHelp;
		private Button buttonOK;
		private ToolTip toolTip;
		private GroupBox groupBox1;
		private Button buttonAdd;
		private ListView listViewProcesses;
		private Button buttonRemove;
		private GroupBox groupBox2;
		private Label label7;
		private TextBox textBoxModified;
		private Label label6;
		private TextBox textBoxCreation;
		private Label label5;
		private TextBox textBoxRevision;
		private TextBox textBoxVersion;
		private TextBox textBoxFolder;
		private TextBox textBoxAuthor;
		private TextBox textBoxName;
		private Label label4;
		private Label labelFolder;
		private Button buttonBrowseFolder;
		private Label label3;
		private Label label2;
		private Label label1;
		private Panel panel3;
		private CheckBox checkBoxNewRevision;
		private TextBox textBoxDescription;
		private ColumnHeader columnHeaderName;
		private ColumnHeader columnHeaderDocName;
		private ColumnHeader columnHeaderDocRevision;
		private ColumnHeader columnHeaderDocHeadRevision;
		private TextBox textBoxKeywords;
		private	Label labelKeywords;
		private Button buttonKeywords;


		#endregion

		/// <summary>
		/// Created in the constructor; when it is null, GetFormResourceString returns an empty
		/// string instead of a lookup.
		/// </summary>
		private readonly FormResourceManager formResourceManager;

		/// <summary>
		/// True when an opened document lacks Save permission; it locks the edit fields and keeps
		/// Add, Remove and OK disabled.
		/// </summary>
		private bool readOnly;
		/// <summary>
		/// Set by UpdateProcessColors and read by UpdateControls, which disables OK while it is
		/// true.
		/// </summary>
		private bool hasDuplicateProcessGuid;
		/// <summary>
		/// int.MaxValue until New or Open sets a folder; GetFolderIdFromFullName returns that same
		/// value for a name it can't resolve.
		/// </summary>
		private int selectedFolderId = int.MaxValue;

		/// <summary>
		/// The package contents that get saved; the list view is always rebuilt from this list,
		/// never the other way round.
		/// </summary>
		private readonly ArrayList processDatas = new ArrayList();
		/// <summary>
		/// Null for a new package, which makes OK insert a new package instead of updating an
		/// existing one.
		/// </summary>
		private DocumentData documentData;

		public PackageDefinitionForm()
		{
			InitializeComponent();

			IconHelper.Instance.HandleEditionSensitivity(this);
			this.formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());

			// Columns 2 and 3 hold the pinned and the head revision, and the sorter registers them
			// for string sorting.
			ListViewItemSorter listViewColumnSorter = new ListViewItemSorter(this.listViewProcesses);
			listViewColumnSorter.AddSpecialSortingColumn(2, ListViewItemSorter.SpecialSorter.String);
			listViewColumnSorter.AddSpecialSortingColumn(3, ListViewItemSorter.SpecialSorter.String);
			this.listViewProcesses.ListViewItemSorter = listViewColumnSorter;
		}


		public string ResourceManagerBaseName
		{
			get
			{
				return "PelvoLin.ProcessModeler.Addin.Repository.Package.Resources.PackageDefinitionForm";
			}
		}

		public IContainer Components
		{
			get
			{
				return this.components;
			}
		}

		/// <summary>
		/// Used for this form's own messages; CoreResourceHelper serves the shared repository
		/// texts.
		/// </summary>
		public string GetFormResourceString(string key)
		{
			if (this.formResourceManager != null)
				return this.formResourceManager.GetStringValueOrNull(key);
			else
				return "";
		}

		/// <summary>
		/// Prepares the form for a new package in folderId. Clearing documentData makes OK take the
		/// insert path.
		/// </summary>
		public void New(int folderId)
		{
			this.documentData = null;
			this.selectedFolderId = folderId;

			// A failed folder lookup is logged and shown, but the defaults below are still filled
			// in.
			try
			{
				textBoxFolder.Text = FolderData.GetFolder(folderId).FullName;
			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(this.GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
				ExceptionUtil.Instance.ShowException(exc);
			}

			textBoxName.Text = CoreResourceHelper.Instance.GetStringValue("pmr.package.default.name");
			textBoxAuthor.Text = License.License.Username;
			textBoxVersion.Text = "1.0";
			// If this changes Checked, CheckedChanged fires and steps the shown revision; writing
			// "1" afterwards overrides that result, so these lines must stay in this order.
			checkBoxNewRevision.Checked = true;
			checkBoxNewRevision.Enabled = false;
			textBoxRevision.Text = "1";
			this.readOnly = false;

			UpdateProcesses();
			UpdateControls();
		}

		/// <summary>
		/// Loads an existing package. Unless noCheckout is set, a user with OpenRevision permission
		/// checks the document out first and the form then shows the head data rather than the data
		/// that was passed in. Without Save permission the form becomes read-only.
		/// </summary>
		public void Open(DocumentData openDocumentData, bool noCheckout)
		{
			try
			{
				DocumentAccessPermission accessPermission = new DocumentAccessPermission(openDocumentData);

				if (!noCheckout && accessPermission.HasPermission(RepositoryFunction.OpenRevision))
				{
					Document document = new Document();
					document.CheckoutDocument(openDocumentData);
					// Replaces the passed data with the head revision's data read after the
					// checkout.
					openDocumentData = new Document().GetHeadDocumentData(openDocumentData.DocumentId, openDocumentData.FolderDocumentData.FolderId);
				}

				this.documentData = openDocumentData;
				this.readOnly = !accessPermission.HasPermission(RepositoryFunction.Save);

				textBoxName.Text = openDocumentData.Name;
				textBoxAuthor.Text = openDocumentData.Author;
				textBoxVersion.Text = openDocumentData.Version;
				textBoxRevision.Text = openDocumentData.Revision.DisplayRevision;
				textBoxDescription.Text = openDocumentData.Description;
				textBoxKeywords.Text = openDocumentData.Keywords;
				selectedFolderId = openDocumentData.FolderDocumentData.FolderId;
				textBoxFolder.Text = new Folder().GetFolderFullName(selectedFolderId);
				// Appends the package's processes to processDatas.
				processDatas.AddRange(new Document().GetProcessDatas(openDocumentData));

				// Locks each editable control when readOnly is set; textBoxRevision is already
				// read-only from the designer.
				textBoxName.ReadOnly = readOnly;
				textBoxAuthor.ReadOnly = readOnly;
				textBoxVersion.ReadOnly = readOnly;
				textBoxDescription.ReadOnly = readOnly;
				textBoxKeywords.ReadOnly = readOnly;
				textBoxFolder.ReadOnly = readOnly;
				checkBoxNewRevision.Enabled = !readOnly;
				buttonBrowseFolder.Enabled = !readOnly;
				buttonKeywords.Enabled = !readOnly;
				buttonOK.Enabled = !readOnly;
			}
			catch (Exception exc)
			{
				PMLogger.Instance.Log(exc);
				ExceptionUtil.Instance.ShowException(exc);
			}

			// Runs even after a failure, so the list shows whatever was loaded before the
			// exception.
			UpdateProcesses();
		}

		#region Controls

		/// <summary>
		///  Disposes associated components
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PackageDefinitionForm));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.panel3 = new System.Windows.Forms.Panel();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.listViewProcesses = new System.Windows.Forms.ListView();
			this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderDocName = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderDocRevision = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderDocHeadRevision = new System.Windows.Forms.ColumnHeader();
			this.checkBoxNewRevision = new System.Windows.Forms.CheckBox();
			this.textBoxKeywords = new System.Windows.Forms.TextBox();
			this.textBoxVersion = new System.Windows.Forms.TextBox();
			this.textBoxModified = new System.Windows.Forms.TextBox();
			this.textBoxCreation = new System.Windows.Forms.TextBox();
			this.textBoxRevision = new System.Windows.Forms.TextBox();
			this.textBoxAuthor = new System.Windows.Forms.TextBox();
			this.textBoxDescription = new System.Windows.Forms.TextBox();
			this.textBoxName = new System.Windows.Forms.TextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.textBoxFolder = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.labelKeywords = new System.Windows.Forms.Label();
			this.buttonKeywords = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.labelFolder = new System.Windows.Forms.Label();
			this.buttonBrowseFolder = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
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
			// buttonAdd
			// 
			resources.ApplyResources(this.buttonAdd, "buttonAdd");
			this.buttonAdd.Name = "buttonAdd";
			this.toolTip.SetToolTip(this.buttonAdd, resources.GetString("buttonAdd.ToolTip"));
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// buttonRemove
			// 
			resources.ApplyResources(this.buttonRemove, "buttonRemove");
			this.buttonRemove.Name = "buttonRemove";
			this.toolTip.SetToolTip(this.buttonRemove, resources.GetString("buttonRemove.ToolTip"));
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// listViewProcesses
			// 
			resources.ApplyResources(this.listViewProcesses, "listViewProcesses");
			this.listViewProcesses.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderName,
            this.columnHeaderDocName,
            this.columnHeaderDocRevision,
            this.columnHeaderDocHeadRevision});
			this.listViewProcesses.FullRowSelect = true;
			this.listViewProcesses.HideSelection = false;
			this.listViewProcesses.Name = "listViewProcesses";
			this.listViewProcesses.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.toolTip.SetToolTip(this.listViewProcesses, resources.GetString("listViewProcesses.ToolTip"));
			this.listViewProcesses.UseCompatibleStateImageBehavior = false;
			this.listViewProcesses.View = System.Windows.Forms.View.Details;
			this.listViewProcesses.SelectedIndexChanged += new System.EventHandler(this.listViewProcesses_SelectedIndexChanged);
			this.listViewProcesses.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listViewProcesses_MouseUp);
			// 
			// columnHeaderName
			// 
			resources.ApplyResources(this.columnHeaderName, "columnHeaderName");
			// 
			// columnHeaderDocName
			// 
			resources.ApplyResources(this.columnHeaderDocName, "columnHeaderDocName");
			// 
			// columnHeaderDocRevision
			// 
			resources.ApplyResources(this.columnHeaderDocRevision, "columnHeaderDocRevision");
			// 
			// columnHeaderDocHeadRevision
			// 
			resources.ApplyResources(this.columnHeaderDocHeadRevision, "columnHeaderDocHeadRevision");
			// 
			// checkBoxNewRevision
			// 
			resources.ApplyResources(this.checkBoxNewRevision, "checkBoxNewRevision");
			this.checkBoxNewRevision.Name = "checkBoxNewRevision";
			this.toolTip.SetToolTip(this.checkBoxNewRevision, resources.GetString("checkBoxNewRevision.ToolTip"));
			this.checkBoxNewRevision.CheckedChanged += new System.EventHandler(this.checkBoxNewRevision_CheckedChanged);
			// 
			// textBoxKeywords
			// 
			resources.ApplyResources(this.textBoxKeywords, "textBoxKeywords");
			this.textBoxKeywords.Name = "textBoxKeywords";
			this.toolTip.SetToolTip(this.textBoxKeywords, resources.GetString("textBoxKeywords.ToolTip"));
			// 
			// textBoxVersion
			// 
			resources.ApplyResources(this.textBoxVersion, "textBoxVersion");
			this.textBoxVersion.Name = "textBoxVersion";
			this.toolTip.SetToolTip(this.textBoxVersion, resources.GetString("textBoxVersion.ToolTip"));
			// 
			// textBoxModified
			// 
			resources.ApplyResources(this.textBoxModified, "textBoxModified");
			this.textBoxModified.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxModified.Name = "textBoxModified";
			this.textBoxModified.ReadOnly = true;
			this.toolTip.SetToolTip(this.textBoxModified, resources.GetString("textBoxModified.ToolTip"));
			// 
			// textBoxCreation
			// 
			resources.ApplyResources(this.textBoxCreation, "textBoxCreation");
			this.textBoxCreation.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxCreation.Name = "textBoxCreation";
			this.textBoxCreation.ReadOnly = true;
			this.toolTip.SetToolTip(this.textBoxCreation, resources.GetString("textBoxCreation.ToolTip"));
			// 
			// textBoxRevision
			// 
			resources.ApplyResources(this.textBoxRevision, "textBoxRevision");
			this.textBoxRevision.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxRevision.Name = "textBoxRevision";
			this.textBoxRevision.ReadOnly = true;
			this.toolTip.SetToolTip(this.textBoxRevision, resources.GetString("textBoxRevision.ToolTip"));
			// 
			// textBoxAuthor
			// 
			resources.ApplyResources(this.textBoxAuthor, "textBoxAuthor");
			this.textBoxAuthor.Name = "textBoxAuthor";
			this.toolTip.SetToolTip(this.textBoxAuthor, resources.GetString("textBoxAuthor.ToolTip"));
			// 
			// textBoxDescription
			// 
			resources.ApplyResources(this.textBoxDescription, "textBoxDescription");
			this.textBoxDescription.Name = "textBoxDescription";
			this.toolTip.SetToolTip(this.textBoxDescription, resources.GetString("textBoxDescription.ToolTip"));
			this.textBoxDescription.Enter += new System.EventHandler(this.textBoxDescription_Enter);
			this.textBoxDescription.Leave += new System.EventHandler(this.textBoxDescription_Leave);
			// 
			// textBoxName
			// 
			resources.ApplyResources(this.textBoxName, "textBoxName");
			this.textBoxName.Name = "textBoxName";
			this.toolTip.SetToolTip(this.textBoxName, resources.GetString("textBoxName.ToolTip"));
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.buttonRemove);
			this.groupBox1.Controls.Add(this.listViewProcesses);
			this.groupBox1.Controls.Add(this.buttonAdd);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// textBoxFolder
			// 
			resources.ApplyResources(this.textBoxFolder, "textBoxFolder");
			this.textBoxFolder.Name = "textBoxFolder";
			this.textBoxFolder.Leave += new System.EventHandler(this.textBoxFolder_Leave);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.label7);
			this.groupBox2.Controls.Add(this.textBoxModified);
			this.groupBox2.Controls.Add(this.label6);
			this.groupBox2.Controls.Add(this.textBoxCreation);
			this.groupBox2.Controls.Add(this.label5);
			this.groupBox2.Controls.Add(this.textBoxRevision);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// label6
			//
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// label5
			//
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// labelKeywords
			//
			resources.ApplyResources(this.labelKeywords, "labelKeywords");
			this.labelKeywords.Name = "labelKeywords";
			// 
			// buttonKeywords
			//
			resources.ApplyResources(this.buttonKeywords, "buttonKeywords");
			this.buttonKeywords.Name = "buttonKeywords";
			this.buttonKeywords.Click += new System.EventHandler(this.buttonKeywords_Click);
			// 
			// label4
			//
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// labelFolder
			//
			resources.ApplyResources(this.labelFolder, "labelFolder");
			this.labelFolder.Name = "labelFolder";
			// 
			// buttonBrowseFolder
			// 
			resources.ApplyResources(this.buttonBrowseFolder, "buttonBrowseFolder");
			this.buttonBrowseFolder.Name = "buttonBrowseFolder";
			this.buttonBrowseFolder.Click += new System.EventHandler(this.buttonBrowseFolder_Click);
			// 
			// PackageDefinitionForm
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textBoxAuthor);
			this.Controls.Add(this.textBoxDescription);
			this.Controls.Add(this.textBoxName);
			this.Controls.Add(this.textBoxFolder);
			this.Controls.Add(this.textBoxKeywords);
			this.Controls.Add(this.textBoxVersion);
			this.Controls.Add(this.labelKeywords);
			this.Controls.Add(this.buttonKeywords);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.labelFolder);
			this.Controls.Add(this.buttonBrowseFolder);
			this.Controls.Add(this.checkBoxNewRevision);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PackageDefinitionForm";
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		#endregion

		#region onEvent-Methods

		/// <summary>
		/// Updates controls. Active or deactivate etc.
		/// </summary>
		private void UpdateControls()
		{
			// Duplicate process GUIDs block saving, whatever the permissions are.
			if(hasDuplicateProcessGuid)
			{
				buttonOK.Enabled = false;
			}
			else
			{
				try
				{
					// A new package needs Save permission on the target folder. An existing one is
					// checked as a document in the currently selected folder, so changing the
					// folder triggers a new check.
					if(documentData == null)
					{
						FolderAccessPermission accessPermission;
						accessPermission = new FolderAccessPermission(selectedFolderId);
						if(accessPermission.HasPermission(RepositoryFunction.Save))
							buttonOK.Enabled = !readOnly;
					}
					else
					{
						DocumentAccessPermission accessPermission;
						accessPermission = new DocumentAccessPermission(documentData, selectedFolderId);
						if(accessPermission.HasPermission(RepositoryFunction.Save))
							buttonOK.Enabled = !readOnly;
					}
				}
				catch (Exception exc)
				{
					PMLogger.Instance.ErrorLog(this.GetType(), exc.Message);
					PMLogger.Instance.DebugLog(exc);
					ExceptionUtil.Instance.ShowException(exc);
				}
			}

			buttonAdd.Enabled = !readOnly;
			// Remove needs at least one selected row.
			buttonRemove.Enabled = !readOnly && listViewProcesses.SelectedItems.Count>=1;
		}

		/// <summary>
		/// Rebuilds the rows from processDatas, then colors them, then updates the buttons. This
		/// order matters because UpdateControls reads the duplicate flag that UpdateProcessColors
		/// sets.
		/// </summary>
		private void UpdateProcesses()
		{
			try
			{
				
				listViewProcesses.Items.Clear();
				if(processDatas != null)
				{
					foreach (ProcessData processData in processDatas)
					{
						listViewProcesses.Items.Add(new ProcessDataListViewItem(processData));
					}
				}
			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(this.GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
				ExceptionUtil.Instance.ShowException(exc);
			}

			UpdateProcessColors();
			UpdateControls();
		}

		private void UpdateProcessColors()
		{
			// Maps each GUID to the first row that has it. Example: rows A(g1), B(g2), C(g1). A
			// and B are stored; C hits g1, so A and C turn red. The map then holds 2 entries for 3
			// rows, so the duplicate flag becomes true.
			Hashtable guidByItem = new Hashtable();
			foreach (ProcessDataListViewItem item in listViewProcesses.Items)
			{
				if (guidByItem.Contains(item.ProcessData.ProcessGuid))
				{
					((ProcessDataListViewItem)guidByItem[item.ProcessData.ProcessGuid]).ForeColor = Color.Red;
					item.ForeColor = Color.Red;
				}
				else
				{
					guidByItem.Add(item.ProcessData.ProcessGuid, item);
					// Resets rows that were red earlier to the list's normal color.
					item.ForeColor = listViewProcesses.ForeColor;
				}
			}

			hasDuplicateProcessGuid = guidByItem.Count != listViewProcesses.Items.Count;
		}

		/// <summary>
		/// Opens the process picker for the selected folder; on OK, each returned process passes
		/// through AddProcessData before the list is rebuilt.
		/// </summary>
		private void Add()
		{
			PackageProcessForm form = new PackageProcessForm(selectedFolderId);

			if (form.ShowDialog() != DialogResult.OK)
				return;

			foreach (ProcessData processData in form.GetProcessDatas())
			{
				AddProcessData(processData);
			}

			UpdateProcesses();
		}

		/// <summary>
		/// Skips a process that ProcessData.Equals reports as already present. Entries that differ
		/// but share a GUID are still added and then marked red.
		/// </summary>
		private void AddProcessData(ProcessData newProcessData)
		{
			foreach (ProcessData processData in processDatas)
			{
				if(processData.Equals(newProcessData))
				{
					return;
				}
			}

			processDatas.Add(newProcessData);
		}

		private void Remove()
		{
			// ArrayList.Remove drops the first entry equal to the row's ProcessData, the entry the
			// row was built from.
			foreach (ProcessDataListViewItem item in listViewProcesses.SelectedItems)
			{
				processDatas.Remove(item.ProcessData);
			}

			UpdateProcesses();


		}

		/// <summary>
		/// Works only with exactly one selected row. The chosen revision is written through the
		/// row's ProcessData, the entry taken from processDatas, and only the row's name, document
		/// and revision columns are redrawn.
		/// </summary>
		private void ChooseRevision()
		{
			if ((listViewProcesses.SelectedItems.Count != 1) || !(listViewProcesses.SelectedItems[0] is ProcessDataListViewItem))
				return;

			ProcessDataListViewItem processDataListViewItem = (ProcessDataListViewItem)listViewProcesses.SelectedItems[0];
			ElementRevisionForm form = new ElementRevisionForm();
			form.Init(processDataListViewItem.ProcessData.Name, processDataListViewItem.ProcessData.ProcessGuid, processDataListViewItem.ProcessData.DocumentData.DocumentId);
			if (form.ShowDialog() == DialogResult.OK)
				 processDataListViewItem.UpdateRevision(form.SelectedDocumentRevision);
		}

		/// <summary>
		/// For every selected row, this looks up the newest revision that contains the process.
		/// Rows with no head revision get a message and stay unchanged. The wait cursor is set only
		/// around each database call.
		/// </summary>
		private void UseHeadRevision()
		{
			try
			{
				Document document = new Document();
				foreach (ProcessDataListViewItem item in listViewProcesses.SelectedItems)
				{
					this.Cursor = Cursors.WaitCursor;
					DocumentData headRevision = document.GetElementHeadRevision(item.ProcessData.ProcessGuid, item.ProcessData.DocumentData.DocumentId);
					this.Cursor = Cursors.Default;
					if(headRevision == null)
						MessageBox.Show(this.GetFormResourceString(ERROR_NO_HEAD_REVISION).Replace("{0}",item.ProcessData.Name), CoreResourceHelper.Instance.GetStringValue("pmr.repository"));
					else
						item.UpdateRevision(headRevision);
				}

			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(this.GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
				this.Cursor = Cursors.Default;// ausgelöste Exception unterbricht Normalablauf!
				ExceptionUtil.Instance.ShowException(exc);
			}
		}

		private void buttonAdd_Click(object sender, EventArgs e)
		{
			Add();
		}

		private void buttonRemove_Click(object sender, EventArgs e)
		{
			Remove();
		}

		private void buttonBrowseFolder_Click(object sender, EventArgs e)
		{
			// The picker starts at the current folder; on OK the id and the shown name change
			// together, and the Save permission is checked again.
			FolderSelectForm selectForm = new FolderSelectForm(this.selectedFolderId, true);
			if (selectForm.ShowDialog() == DialogResult.OK)
			{
				this.selectedFolderId = selectForm.SelectedFolderId;
				textBoxFolder.Text = selectForm.SelectedFolderFullName;
				UpdateControls();
			}
		}

		/// <summary>
		/// Resolves a typed full folder name. When the name is unknown, the text goes back to the
		/// previous folder and a warning is shown, so selectedFolderId never holds an unresolved
		/// id.
		/// </summary>
		private void textBoxFolder_Leave(object sender, EventArgs e)
		{
			try
			{
				int folderId = new Folder().GetFolderIdFromFullName(textBoxFolder.Text);
				if (folderId == int.MaxValue)
				{
					textBoxFolder.Text = FolderData.GetFolder(selectedFolderId).FullName;
					MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pmr.error.folderNotFound"), CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else
				{
					selectedFolderId = folderId;
					UpdateControls();
				}
			}
			catch(Exception exc)
			{
				PMLogger.Instance.Log(exc);
				ExceptionUtil.Instance.ShowException(exc);			
			}
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			try
			{
				Document document = new Document();
                
				// The opened document was deleted in the meantime: after the message, the dialog
				// closes with OK and nothing is saved.
				if((documentData != null) && (!documentData.Exists()))
				{
					MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pmr.error.document.lost"), CoreResourceHelper.Instance.GetStringValue("pmr.repository"));
					this.DialogResult = DialogResult.OK;
					return;
				}

				// Every step from here to CloseGlobalOperation runs in one global operation, so
				// every early return below rolls it back first.
				DBAccess.Instance.BeginGlobalOperation();
				if(documentData!=null)
					document.CheckoutDocument(documentData);

				DBAccess.Instance.Refresh(documentData);
				// A new package keeps a freshly constructed Revision. An existing one starts from
				// the head, plus one when a new revision is requested. Example: opened at head 3
				// with the box checked shows 4; if another save moved the head to 4 meanwhile, the
				// computed value is 5, which differs, so the question below is asked.
				Database.ObjectData.Revision revision = new Database.ObjectData.Revision();
				if(documentData != null)
				{
					revision = document.GetHeadRevision(documentData.DocumentId);
					if (checkBoxNewRevision.Checked)
						revision.Increment();
				}

				// The computed revision is the current head, or one step past it when a new
				// revision is requested. It differs from the displayed one when the head moved
				// after the dialog was filled, so the user must confirm before that head is
				// overwritten. No rolls back the operation, with the checkout made in it, and keeps
				// the dialog open.
				if(revision.DisplayRevision != textBoxRevision.Text)
					if(MessageBox.Show(this, CoreResourceHelper.Instance.GetStringValue("pmr.confirm.overwrite.head.revision"), CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
					{
						DBAccess.Instance.RollbackActiveGlobalOperation();
						return;
					}

				// The folder may have been deleted since it was chosen. The operation is rolled
				// back, the selection falls back to the root folder and the user has to press OK
				// again.
				if(FolderData.GetFolder(selectedFolderId) == null)
				{
					DBAccess.Instance.RollbackActiveGlobalOperation();
					MessageBox.Show(this, CoreResourceHelper.Instance.GetStringValue("pmr.error.folderNotFound"), CoreResourceHelper.Instance.GetStringValue("pmr.repository"));
					FolderData folderData = new Folder().GetRootFolderData();
					selectedFolderId = folderData.FolderId;
					textBoxFolder.Text = folderData.FullName;
					UpdateControls();
					return;
				}

				// The insert receives processDatas, the list the user edited, together with the
				// chosen folder.
				if(documentData == null)
				{
					document.GetDocumentQuery().InsertPackageDocumentQuery(textBoxName.Text, textBoxAuthor.Text, textBoxVersion.Text, revision, textBoxDescription.Text, textBoxKeywords.Text, (ICollection)processDatas, selectedFolderId);
				}
				else
				{
					document.CheckoutDocument(documentData);
					// Unchecked overwrites the head revision in place; checked stores the package
					// as the incremented revision computed above.
					if(!checkBoxNewRevision.Checked)
						document.UpdatePackageDocument(documentData, textBoxName.Text, "", textBoxAuthor.Text, textBoxVersion.Text, revision, textBoxDescription.Text, textBoxKeywords.Text, processDatas, "", selectedFolderId);
					else
						document.UpdatePackageDocumentRevision(documentData, textBoxName.Text, "", textBoxAuthor.Text, textBoxVersion.Text, revision, textBoxDescription.Text, textBoxKeywords.Text, processDatas, "", selectedFolderId);
				}
				// When CloseGlobalOperation returns true, the save-error message is shown, but the
				// dialog still closes with OK.
				if(DBAccess.Instance.CloseGlobalOperation())
					MessageBox.Show(this.GetFormResourceString(ERROR_FILE_SAVE_TEXT), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				this.DialogResult = DialogResult.OK;
				
			}
			catch (Exception exc)
			{
				PMLogger.Instance.Log(exc);
				// After a failure the operation is rolled back and closed, so none stays open.
				// The dialog stays open for another try.
				DBAccess.Instance.RollbackActiveGlobalOperation();
				DBAccess.Instance.CloseGlobalOperation();
				ExceptionUtil.Instance.ShowException(exc);
			}
		}

		/// <summary>
		/// Parses the shown revision and steps it up when checked or down when unchecked, so
		/// checking and then unchecking returns to the start, for example 3 to 4 and back to 3.
		/// </summary>
		private void checkBoxNewRevision_CheckedChanged(object sender, EventArgs e)
		{
			Database.ObjectData.Revision revision = Database.ObjectData.Revision.MakeFromDisplayRevision(this.textBoxRevision.Text);
			if(this.checkBoxNewRevision.Checked)
				revision.Increment();
			else
				revision.Decrement();

			this.textBoxRevision.Text = revision.DisplayRevision;
		}

		private void listViewProcesses_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateControls();
		}

		/// <summary>
		/// Passes the current keywords and, for an existing package, its document data; on OK the
		/// box takes the edited keywords.
		/// </summary>
		private void buttonKeywords_Click(object sender, EventArgs e)
		{
			KeywordForm keywordForm = new KeywordForm(textBoxKeywords.Text,  this.documentData!=null?this.documentData:null);
			if (keywordForm.ShowDialog() == DialogResult.OK)
			{
				textBoxKeywords.Text = keywordForm.Keywords;
			}
		}

		private void listViewProcesses_MouseUp(object sender, MouseEventArgs e)
		{
			// The menu appears only for a single right-click on a row, and it is built fresh each
			// time, so the enabled states match the current selection.
			if (e.Button != MouseButtons.Right  || e.Clicks != 1 || listViewProcesses.GetItemAt(e.X, e.Y) == null)
				return;

			ContextMenu contextMenu = new ContextMenu();

			MenuItem menuItem = new MenuItem();
			menuItem.Click += new EventHandler(context_add);
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.add");
			menuItem.Enabled = (listViewProcesses.SelectedItems.Count == 1);
			contextMenu.MenuItems.Add(menuItem);

			menuItem = new MenuItem();
			menuItem.Click += new EventHandler(context_remove);
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.remove");
			menuItem.Enabled = (listViewProcesses.SelectedItems.Count >= 1);
			contextMenu.MenuItems.Add(menuItem);

			// A MenuItem with text "-" is drawn as a separator line.
			contextMenu.MenuItems.Add(new MenuItem("-"));

			menuItem = new MenuItem();
			menuItem.Click += new EventHandler(context_chooseRevsion);
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.choose.revision");
			menuItem.Enabled = (listViewProcesses.SelectedItems.Count == 1);
			contextMenu.MenuItems.Add(menuItem);			
			menuItem = new MenuItem();
			menuItem.Click += new EventHandler(context_useHeadRevsion);
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.use.headrevision");
			menuItem.Enabled = (listViewProcesses.SelectedItems.Count >= 1);
			contextMenu.MenuItems.Add(menuItem);			
			
			contextMenu.Show(this.listViewProcesses, new Point(e.X, e.Y));

		}

		private void context_add(object sender, EventArgs e)
		{
			Add();
		}
		private void context_remove(object sender, EventArgs e)
		{
			Remove();
		}
		private void context_chooseRevsion(object sender, EventArgs e)
		{
			ChooseRevision();
		}
		private void context_useHeadRevsion(object sender, EventArgs e)
		{
			UseHeadRevision();
		}

		/// <summary>
		/// Provides a help in the form of help pages.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonHelp_Click(object sender, EventArgs e)
		{
			VisioDocumentHelper.ShowHelpTopic(25600);
		}

		private void textBoxDescription_Enter(object sender, EventArgs e)
		{
			// Clearing AcceptButton while the description has focus keeps Enter from pressing OK;
			// leaving the box restores it.
			this.AcceptButton = null;
		}

		private void textBoxDescription_Leave(object sender, EventArgs e)
		{
			this.AcceptButton = this.buttonOK;
		}
		#endregion

		#region ProcessDataListViewItem

		/// <summary>
		/// A list row for one process, with four columns: process name, document name, the revision
		/// it is tied to, and the document's current head revision. The head revision is read from
		/// the database when the row is built and left empty when there is none.
		/// </summary>
		class ProcessDataListViewItem : ListViewItem
		{

			private readonly ProcessData processData;

			public ProcessDataListViewItem(ProcessData processData) : base(processData.Name)
			{
				this.processData = processData;

				this.SubItems.Add(processData.DocumentData.Name);
				this.SubItems.Add(processData.DocumentData.Revision.DisplayRevision);		
				Database.ObjectData.Revision headRevision =  new Document().GetHeadRevision(processData.DocumentData.DocumentId);
				this.SubItems.Add(headRevision!=null?headRevision.DisplayRevision:null);
				this.Tag = processData;
			}

			public ProcessData ProcessData
			{
				get { return processData; }
			}

			/// <summary>
			/// Updates the process first and then redraws columns 0 to 2; the head revision column
			/// keeps the value it had when the row was built.
			/// </summary>
			public void UpdateRevision(DocumentData documentData)
			{
				processData.UpdateRevision(documentData);

				this.Text = processData.Name;
				this.SubItems[1].Text = documentData.Name;
			    this.SubItems[2].Text = documentData.Revision.DisplayRevision;		
			}
		}
		#endregion
	}
}
