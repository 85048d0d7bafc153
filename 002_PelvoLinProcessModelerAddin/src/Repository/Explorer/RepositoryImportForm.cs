/*
 * Lets the user pick a repository document and choose a new revision, a new document or cancel.
 * The checkbox makes the choice apply to all documents. After construction, Init fills the list
 * control, marks the default document from GetDefaultSelection or else selects the first item, and
 * sets the button state. The list's selection event keeps the chosen document in step and enables
 * the new-revision button only when exactly one document is selected. The caller reads
 * DocumentData, ForAllDocuments and Action after the dialog closes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Addin.Repository.Explorer
{
	public class RepositoryImportForm : Form, ILocalizableForm
	{
		private Button buttonHelp;
		private Button buttonCancel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components;

		private ToolTip toolTip;
		private GroupBox groupBox;

		/// <summary>
		/// Returned by LocalizeResources and used by GetResourceString to look up this form's
		/// strings.
		/// </summary>
		private readonly FormResourceManager formResourceManager;
		/// <summary>
		/// Holds the list's single selected document. It is null when zero or several items are
		/// selected, which disables the new-revision button.
		/// </summary>
		private DocumentData selectedDocumentData;
		private Button buttonCreateNewDocument;
		private CheckBox checkBoxForAllDocuments;
		private Button buttonCreateNewRevision;
		private RepositoryDocumentListControl repositoryDocumentListControl;
		/// <summary>
		/// Read by the caller through Action. It is set by the three buttons or preset by Init.
		/// </summary>
		private Actions action;

		public RepositoryImportForm()
		{
			//
			// Required for Win Form Designer support
			//
			InitializeComponent();
			IconHelper.Instance.HandleEditionSensitivity(this);

			formResourceManager = FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());

			repositoryDocumentListControl.SelectionChanged += repositoryDocumentListControl_SelectionChanged;
		}

		#region Implementation of ILocalizableForm

        public string ResourceManagerBaseName
		{
			get
			{
                return "PelvoLin.ProcessModeler.Addin.Repository.Explorer.Resources.RepositoryImportForm";
			}
		}

		public IContainer Components => components;

        public string GetResourceString(string key)
		{
			return formResourceManager.GetString(key);
		}
		#endregion

		public void Init(ArrayList existingDocumentShortcutDatas, int currentFolderId, bool mustHaveSelection)
		{
			Init(existingDocumentShortcutDatas, currentFolderId, mustHaveSelection, false);
		}

		/// <summary>
		/// Builds one DocumentItem per document, carrying its folder's group text and its shared
		/// state.
		/// </summary>
		public void Init(ArrayList existingDocumentDatas, int currentFolderId, bool mustHaveSelection, bool nonBpd)
		{
			var groupHelper = new Group();
			DocumentData defaultDocumentData = GetDefaultSelection(existingDocumentDatas, currentFolderId,
				mustHaveSelection);

			foreach (DocumentData documentData in existingDocumentDatas)
			{
				var documentItem = new DocumentItem(documentData,
					groupHelper.GetGroupsOfFolderAsString(documentData.FolderDocumentData.FolderId), new Folder().IsShared(documentData.DocumentId),
					repositoryDocumentListControl);

				// With nonBpd, only documents in the current folder are listed. The default is
				// still chosen from all documents.
				if (nonBpd == false || currentFolderId == documentData.FolderDocumentData.FolderId)
				{
					repositoryDocumentListControl.AddItem(documentItem);
				}

				if (ReferenceEquals(documentData, defaultDocumentData))
				{
					documentItem.Selected = true;
				}
			}

			// When nothing can be listed in the nonBpd case, a new document is preset as the
			// action.
			if (nonBpd && repositoryDocumentListControl.Items.Count == 0)
			{
				action = Actions.NewDocument;
			}


			if (defaultDocumentData == null)
			{
				repositoryDocumentListControl.SelectFirstItem();
			}

			UpdateControls();
		}

        /// <summary>
        /// Returns the lowest Revision.Level document in the current folder. If the folder has
        /// none, it returns the lowest-level document overall when mustHaveSelection is set, and
        /// null otherwise. For example, with levels 3 and 1 in folder 5 and level 0 elsewhere,
        /// folder 5 gives the level-1 document. Ties keep the earlier entry.
        /// </summary>
        public static DocumentData GetDefaultSelection(ArrayList existingDocumentDatas, int currentFolderId, bool mustHaveSelection)
		{
			DocumentData defaultDocumentData = null;
			DocumentData rootDocumentData = null;

			foreach (DocumentData documentData in existingDocumentDatas)
			{
				if (currentFolderId == documentData.FolderDocumentData.FolderId)
				{
					if (defaultDocumentData == null || documentData.Revision.Level < defaultDocumentData.Revision.Level)
					{
						defaultDocumentData = documentData;
					}
				}
				if (rootDocumentData == null || documentData.Revision.Level < rootDocumentData.Revision.Level)
				{
					rootDocumentData = documentData;
				}
			}
			if (defaultDocumentData == null)
			{
				if (mustHaveSelection)
				{
					return rootDocumentData;
				}
                return null;
			}

			return defaultDocumentData;
		}

		public DocumentData DocumentData => selectedDocumentData;

	    public bool ForAllDocuments => checkBoxForAllDocuments.Checked;

	    public Actions Action => action;

	    private void repositoryDocumentListControl_SelectionChanged(ListView.SelectedListViewItemCollection selectedItems)
		{
			if (selectedItems.Count == 1 && selectedItems[0] is DocumentItem)
			{
				selectedDocumentData = ((DocumentItem) selectedItems[0]).DocumentData;
			}
			else
			{
				selectedDocumentData = null;
			}

			UpdateControls();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
			components = new Container();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(RepositoryImportForm));
			buttonHelp = new Button();
			buttonCancel = new Button();
			buttonCreateNewDocument = new Button();
			toolTip = new ToolTip(components);
			checkBoxForAllDocuments = new CheckBox();
			buttonCreateNewRevision = new Button();
			repositoryDocumentListControl = new RepositoryDocumentListControl();
			groupBox = new GroupBox();
			groupBox.SuspendLayout();
			SuspendLayout();
			// 
			// buttonHelp
			// 
			buttonHelp.AccessibleDescription = null;
			buttonHelp.AccessibleName = null;
			resources.ApplyResources(buttonHelp, "buttonHelp");
			buttonHelp.BackgroundImage = null;
			buttonHelp.Font = null;
			buttonHelp.Name = "buttonHelp";
			toolTip.SetToolTip(buttonHelp, resources.GetString("buttonHelp.ToolTip"));
			buttonHelp.Click += buttonHelp_Click;
			// 
			// buttonCancel
			// 
			buttonCancel.AccessibleDescription = null;
			buttonCancel.AccessibleName = null;
			resources.ApplyResources(buttonCancel, "buttonCancel");
			buttonCancel.BackgroundImage = null;
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Font = null;
			buttonCancel.Name = "buttonCancel";
			toolTip.SetToolTip(buttonCancel, resources.GetString("buttonCancel.ToolTip"));
			buttonCancel.Click += buttonCancel_Click;
			// 
			// buttonCreateNewDocument
			// 
			buttonCreateNewDocument.AccessibleDescription = null;
			buttonCreateNewDocument.AccessibleName = null;
			resources.ApplyResources(buttonCreateNewDocument, "buttonCreateNewDocument");
			buttonCreateNewDocument.BackgroundImage = null;
			buttonCreateNewDocument.DialogResult = DialogResult.Yes;
			buttonCreateNewDocument.Font = null;
			buttonCreateNewDocument.Name = "buttonCreateNewDocument";
			toolTip.SetToolTip(buttonCreateNewDocument, resources.GetString("buttonCreateNewDocument.ToolTip"));
			buttonCreateNewDocument.Click += buttonCreateNewDocument_Click;
			// 
			// checkBoxForAllDocuments
			// 
			checkBoxForAllDocuments.AccessibleDescription = null;
			checkBoxForAllDocuments.AccessibleName = null;
			resources.ApplyResources(checkBoxForAllDocuments, "checkBoxForAllDocuments");
			checkBoxForAllDocuments.BackgroundImage = null;
			checkBoxForAllDocuments.Font = null;
			checkBoxForAllDocuments.Name = "checkBoxForAllDocuments";
			toolTip.SetToolTip(checkBoxForAllDocuments, resources.GetString("checkBoxForAllDocuments.ToolTip"));
			// 
			// buttonCreateNewRevision
			// 
			buttonCreateNewRevision.AccessibleDescription = null;
			buttonCreateNewRevision.AccessibleName = null;
			resources.ApplyResources(buttonCreateNewRevision, "buttonCreateNewRevision");
			buttonCreateNewRevision.BackgroundImage = null;
			buttonCreateNewRevision.DialogResult = DialogResult.Yes;
			buttonCreateNewRevision.Font = null;
			buttonCreateNewRevision.Name = "buttonCreateNewRevision";
			toolTip.SetToolTip(buttonCreateNewRevision, resources.GetString("buttonCreateNewRevision.ToolTip"));
			buttonCreateNewRevision.Click += buttonCreateNewRevision_Click;
			// 
			// repositoryDocumentListControl
			// 
			repositoryDocumentListControl.AccessibleDescription = null;
			repositoryDocumentListControl.AccessibleName = null;
			resources.ApplyResources(repositoryDocumentListControl, "repositoryDocumentListControl");
			repositoryDocumentListControl.BackgroundImage = null;
			repositoryDocumentListControl.Font = null;
			repositoryDocumentListControl.Name = "repositoryDocumentListControl";
			repositoryDocumentListControl.ReadOnly = true;
			toolTip.SetToolTip(repositoryDocumentListControl, resources.GetString("repositoryDocumentListControl.ToolTip"));
			// 
			// groupBox
			// 
			groupBox.AccessibleDescription = null;
			groupBox.AccessibleName = null;
			resources.ApplyResources(groupBox, "groupBox");
			groupBox.BackgroundImage = null;
			groupBox.Controls.Add(repositoryDocumentListControl);
			groupBox.Font = null;
			groupBox.Name = "groupBox";
			groupBox.TabStop = false;
			toolTip.SetToolTip(groupBox, resources.GetString("groupBox.ToolTip"));
			// 
			// RepositoryImportForm
			// 
			AcceptButton = buttonCreateNewRevision;
			AccessibleDescription = null;
			AccessibleName = null;
			resources.ApplyResources(this, "$this");
			BackgroundImage = null;
			CancelButton = buttonCancel;
			Controls.Add(buttonCreateNewRevision);
			Controls.Add(groupBox);
			Controls.Add(checkBoxForAllDocuments);
			Controls.Add(buttonHelp);
			Controls.Add(buttonCancel);
			Controls.Add(buttonCreateNewDocument);
			Font = null;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "RepositoryImportForm";
			toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			groupBox.ResumeLayout(false);
			ResumeLayout(false);
		}

		#endregion

		private void UpdateControls()
		{
			buttonCreateNewRevision.Enabled = (selectedDocumentData != null);
		}

		private void buttonHelp_Click(object sender, EventArgs e)
		{
			VisioDocumentHelper.ShowHelpTopic(25800);
		}

		/// <summary>
		/// Both create buttons close the dialog with DialogResult.Yes. Action is what tells the
		/// caller which button was pressed and whether the choice covers all documents.
		/// </summary>
		private void buttonCreateNewRevision_Click(object sender, EventArgs e)
		{
			if (checkBoxForAllDocuments.Checked)
			{
				action = Actions.NewRevisionAll;
			}
			else
			{
				action = Actions.NewRevision;
			}
		}

		private void buttonCreateNewDocument_Click(object sender, EventArgs e)
		{
			if (checkBoxForAllDocuments.Checked)
			{
				action = Actions.NewDocumentAll;
			}
			else
			{
				action = Actions.NewDocument;
			}
		}

		/// <summary>
		/// Cancel also records whether the checkbox asked for it to apply to all documents.
		/// </summary>
		private void buttonCancel_Click(object sender, EventArgs e)
		{
			if (checkBoxForAllDocuments.Checked)
			{
				action = Actions.CancelAll;
			}
			else
			{
				action = Actions.Cancel;
			}
		}
	}
}
