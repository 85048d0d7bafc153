/*
 * Lets the user create, edit or inspect a repository folder: its name, its grants through
 * PermissionControl, and the groups attached to it. New, Edit or EditTrash must run before the
 * dialog is shown, because each one loads folderGroups and allGroups through InitGroups and fills
 * the two list boxes. Throughout, int.MaxValue stands for the trash folder. Add and Remove move
 * groups between the lists by editing the folderGroups table. OK writes the name and grants into
 * folderData and closes with OK only after its checks pass, after which the caller reads
 * FolderData, Groups and RecursiveGroupChanges.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Transport;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Addin.Repository.Code;

namespace PelvoLin.ProcessModeler.Addin.Repository.Explorer
{
	public class FolderPropertiesForm : System.Windows.Forms.Form, PelvoLin.ProcessModeler.Common.Localization.ILocalizableForm
	{
		#region "Constants"

		private const string WARNING_ONLYADMIN = "warning.onlyadmin";

		#endregion

		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOk;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Button buttonRemove;
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBoxName;
		private System.Windows.Forms.ListBox listBoxAllGroups;
		private System.Windows.Forms.ListBox listBoxFolderGroups;
		private System.Windows.Forms.GroupBox groupBoxGroups;
		private PermissionControl permissionControl;
		private System.Windows.Forms.CheckBox checkBoxRecursiveGroupChanges;
		private System.Windows.Forms.GroupBox groupBoxProperties;
		private PelvoLin.ProcessModeler.Common.Localization.FormResourceManager formResourceManager;

		private PelvoLin.ProcessModeler.Database.ObjectData.FolderData folderData;
		/// <summary>
		/// Groups attached to the folder, keyed by GroupId; Add and Remove edit this table
		/// directly, and the Groups property hands this same table to the caller.
		/// </summary>
		private Hashtable/*GroupData*/ folderGroups;
		/// <summary>
		/// Every group known to the repository, used only to build the list of groups the folder
		/// does not yet have.
		/// </summary>
		private Hashtable/*GroupData*/ allGroups;
		/// <summary>
		/// Stays false unless the user checks the recursive box and answers Yes to the
		/// confirmation.
		/// </summary>
		private bool recursiveGroupChanges;

		public FolderPropertiesForm()
		{
			InitializeComponent();

			IconHelper.Instance.HandleEditionSensitivity(this);

			// Localize resources for localizable form
			formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());
		}

		/// <summary>
		/// The group list starts from the parent folder's groups, because InitGroups is given
		/// parentId. The name box stays empty, so no TextChanged fires, and UpdateControls is
		/// called explicitly to keep OK disabled.
		/// </summary>
		public void New(int parentId, string grants)
		{
			folderData = new TFolder();
			folderData.LnParent = new TFolder(parentId);
			folderData.Grants = grants;

			permissionControl.InitGrants(folderData.Grants);

			InitGroups(parentId);
			UpdateGroupLists();

			UpdateControls();

			checkBoxRecursiveGroupChanges.Enabled = false;
			textBoxName.Focus();
		}

		/// <summary>
		/// Passing int.MaxValue selects the trash in both FolderAccessPermission and InitGroups.
		/// Name and grants are locked, and the groups box is enabled only with ChangeProperties
		/// permission.
		/// </summary>
		public void EditTrash(FolderData folderData)
		{
			this.folderData = folderData;
			
			FolderAccessPermission permission = new FolderAccessPermission(int.MaxValue);

			// Setting a non-empty name fires textBoxName_TextChanged, which runs UpdateControls
			// and so enables OK.
			textBoxName.Text = folderData.Name;
			
			groupBoxProperties.Enabled = false;
			groupBoxGroups.Enabled = permission.HasPermission(RepositoryFunction.ChangeProperties);
			permissionControl.Enabled = false;
			
			checkBoxRecursiveGroupChanges.Visible = false;

			permissionControl.InitGrants(folderData.Grants);

			InitGroups(int.MaxValue);
			UpdateGroupLists();
		}

		public void Edit(FolderData folderData)
		{
			this.folderData = folderData;
			textBoxName.Text = folderData.Name;
			
			permissionControl.InitGrants(folderData.Grants);

			// Init groups
			InitGroups(folderData.FolderId);
			UpdateGroupLists();

			UpdateControls();

			// If the permission lookup fails, the error is logged and shown, and the controls keep
			// the enabling they already had, so the dialog still opens.
			try 
			{
				FolderAccessPermission permission = new FolderAccessPermission(folderData.FolderId);

				groupBoxProperties.Enabled = permission.HasPermission(RepositoryFunction.ChangeProperties);
				groupBoxGroups.Enabled = permission.HasPermission(RepositoryFunction.ChangeProperties);

				permissionControl.Enabled = permission.HasPermission(RepositoryFunction.ChangeGrants);
			}
			catch (Exception ex)
			{
				PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
				PMLogger.Instance.DebugLog(ex);
				ExceptionUtil.Instance.ShowException(ex);
			}

			textBoxName.Focus();
		}

		/// <summary>
		/// Must run before UpdateGroupLists, which enumerates both tables.
		/// </summary>
		private void InitGroups(int folderId)
		{
			try 
			{
				if (folderId != int.MaxValue)
				{
					folderGroups = new Group().GetGroupDatasOfFolder(folderId);
				}
				else
				{
					folderGroups = new Group().GetGroupDatasOfTrashFolder();
				}

				allGroups = new Group().GetGroupDatas();
			}
			catch (Exception ex)
			{
				PMLogger.Instance.Log(ex);
				// The caller shows the error and does not open the dialog, whose OK would store
				// the unread groups as none.
				throw;
			}
		}


		public FolderData FolderData
		{
			get
			{ 
				return folderData;
			}
		}

		public Hashtable/*GroupData*/ Groups
		{
			get
			{ 
				return folderGroups;
			}
		}

		public Hashtable/*GroupData*/ AllGroups
		{
			get
			{ 
				return allGroups;
			}
		}
		
		public bool RecursiveGroupChanges
		{
			get
			{ 
				return recursiveGroupChanges;
			}
		}

		#region ILocalizableForm Members
		/// <summary>
		/// Returns the qualified name of this class.
		/// </summary>
		public string ResourceManagerBaseName
		{
			get
			{
				return "PelvoLin.ProcessModeler.Addin.Repository.Explorer.Resources.FolderPropertiesForm";
			}
		}

		/// <summary>
		/// Accessor for the private member 'components'.
		/// </summary>
		public System.ComponentModel.IContainer Components
		{
			get
			{
				return components;
			}
		}

		/// <summary>
		/// Retrieves a string from the resource with the specified key. 
		/// </summary>
		public string GetResourceString(string key)
		{
			return FormResourceManager.GetString(formResourceManager, key);
		}

		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FolderPropertiesForm));
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOk = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.checkBoxRecursiveGroupChanges = new System.Windows.Forms.CheckBox();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.listBoxAllGroups = new System.Windows.Forms.ListBox();
			this.listBoxFolderGroups = new System.Windows.Forms.ListBox();
			this.textBoxName = new System.Windows.Forms.TextBox();
			this.groupBoxGroups = new System.Windows.Forms.GroupBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.groupBoxProperties = new System.Windows.Forms.GroupBox();
			this.permissionControl = new PelvoLin.ProcessModeler.Addin.Repository.Explorer.PermissionControl();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBoxGroups.SuspendLayout();
			this.groupBoxProperties.SuspendLayout();
			this.SuspendLayout();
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
			// buttonOk
			// 
			resources.ApplyResources(this.buttonOk, "buttonOk");
			this.buttonOk.Name = "buttonOk";
			this.toolTip.SetToolTip(this.buttonOk, resources.GetString("buttonOk.ToolTip"));
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// checkBoxRecursiveGroupChanges
			// 
			resources.ApplyResources(this.checkBoxRecursiveGroupChanges, "checkBoxRecursiveGroupChanges");
			this.checkBoxRecursiveGroupChanges.Name = "checkBoxRecursiveGroupChanges";
			this.toolTip.SetToolTip(this.checkBoxRecursiveGroupChanges, resources.GetString("checkBoxRecursiveGroupChanges.ToolTip"));
			// 
			// buttonRemove
			// 
			resources.ApplyResources(this.buttonRemove, "buttonRemove");
			this.buttonRemove.Name = "buttonRemove";
			this.toolTip.SetToolTip(this.buttonRemove, resources.GetString("buttonRemove.ToolTip"));
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// buttonAdd
			// 
			resources.ApplyResources(this.buttonAdd, "buttonAdd");
			this.buttonAdd.Name = "buttonAdd";
			this.toolTip.SetToolTip(this.buttonAdd, resources.GetString("buttonAdd.ToolTip"));
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// listBoxAllGroups
			// 
			resources.ApplyResources(this.listBoxAllGroups, "listBoxAllGroups");
			this.listBoxAllGroups.Name = "listBoxAllGroups";
			this.listBoxAllGroups.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.toolTip.SetToolTip(this.listBoxAllGroups, resources.GetString("listBoxAllGroups.ToolTip"));
			this.listBoxAllGroups.SelectedIndexChanged += new System.EventHandler(this.listBoxAllGroups_SelectedIndexChanged);
			// 
			// listBoxFolderGroups
			// 
			resources.ApplyResources(this.listBoxFolderGroups, "listBoxFolderGroups");
			this.listBoxFolderGroups.Name = "listBoxFolderGroups";
			this.listBoxFolderGroups.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.toolTip.SetToolTip(this.listBoxFolderGroups, resources.GetString("listBoxFolderGroups.ToolTip"));
			this.listBoxFolderGroups.SelectedIndexChanged += new System.EventHandler(this.listBoxFolderGroups_SelectedIndexChanged);
			// 
			// textBoxName
			// 
			resources.ApplyResources(this.textBoxName, "textBoxName");
			this.textBoxName.Name = "textBoxName";
			this.toolTip.SetToolTip(this.textBoxName, resources.GetString("textBoxName.ToolTip"));
			this.textBoxName.TextChanged += new System.EventHandler(this.textBoxName_TextChanged);
			// 
			// groupBoxGroups
			// 
			resources.ApplyResources(this.groupBoxGroups, "groupBoxGroups");
			this.groupBoxGroups.Controls.Add(this.checkBoxRecursiveGroupChanges);
			this.groupBoxGroups.Controls.Add(this.buttonRemove);
			this.groupBoxGroups.Controls.Add(this.buttonAdd);
			this.groupBoxGroups.Controls.Add(this.label5);
			this.groupBoxGroups.Controls.Add(this.listBoxAllGroups);
			this.groupBoxGroups.Controls.Add(this.label3);
			this.groupBoxGroups.Controls.Add(this.listBoxFolderGroups);
			this.groupBoxGroups.Name = "groupBoxGroups";
			this.groupBoxGroups.TabStop = false;
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// groupBoxProperties
			// 
			resources.ApplyResources(this.groupBoxProperties, "groupBoxProperties");
			this.groupBoxProperties.Controls.Add(this.permissionControl);
			this.groupBoxProperties.Controls.Add(this.label1);
			this.groupBoxProperties.Controls.Add(this.textBoxName);
			this.groupBoxProperties.Name = "groupBoxProperties";
			this.groupBoxProperties.TabStop = false;
			// 
			// permissionControl
			// 
			resources.ApplyResources(this.permissionControl, "permissionControl");
			this.permissionControl.Name = "permissionControl";
			this.permissionControl.Permission = "-";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// FolderPropertiesForm
			// 
			this.AcceptButton = this.buttonOk;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.groupBoxGroups);
			this.Controls.Add(this.groupBoxProperties);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOk);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FolderPropertiesForm";
			this.groupBoxGroups.ResumeLayout(false);
			this.groupBoxProperties.ResumeLayout(false);
			this.groupBoxProperties.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		private void UpdateControls()
		{
			// OK needs a non-empty name, and Add and Remove each need a selection in their own
			// list.
			buttonOk.Enabled = textBoxName.Text != null && textBoxName.Text.Length > 0;
			buttonAdd.Enabled = listBoxAllGroups.SelectedItems.Count > 0;
			buttonRemove.Enabled = listBoxFolderGroups.SelectedItems.Count > 0;
		}

		/// <summary>
		/// The all-groups list shows only groups whose GroupId is not a key of folderGroups, so no
		/// group appears in both lists. Clearing the lists also drops any selection.
		/// </summary>
		private void UpdateGroupLists()
		{
			listBoxFolderGroups.Items.Clear();

			foreach (GroupData groupData in folderGroups.Values)
			{
				listBoxFolderGroups.Items.Add(groupData);
			}

			listBoxAllGroups.Items.Clear();

			foreach (GroupData groupData in allGroups.Values)
			{
				if (!folderGroups.Contains(groupData.GroupId))
				{
					listBoxAllGroups.Items.Add(groupData);
				}
			}
		}

		
		/// <summary>
		/// Applies the user's changes.
		/// </summary>
		private void buttonOk_Click(object sender, System.EventArgs e)
		{
			folderData.Name = textBoxName.Text;
			// Name and grants are written before the checks below, so a cancelled warning leaves
			// them already changed in folderData.
			folderData.Grants = permissionControl.Permission.ToString();

			// Validation
			if (!ConnectionConfigurations.IsAdmin &&
				(!permissionControl.GetPermission().Read || listBoxFolderGroups.Items.Count == 0))
			{
				// A non-admin who removes read access or leaves the folder with no groups gets
				// this warning; Cancel sets DialogResult to None so the dialog stays open.
				if ( MessageBox.Show(this.GetResourceString(WARNING_ONLYADMIN), CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel )
				{
					this.DialogResult = DialogResult.None;
					return;
				}
			}

			// Confirm recursive group changes
			if (checkBoxRecursiveGroupChanges.Checked)
			{
				// Yes and No both close the dialog with OK and differ only in
				// recursiveGroupChanges. Cancel sets nothing, and since buttonOk has no
				// DialogResult of its own, the dialog stays open.
				DialogResult dialogResult = MessageBox.Show(this, CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.confirm.recursive.groups"), CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
				
				if (dialogResult == DialogResult.Yes)
				{
					this.DialogResult = DialogResult.OK;
					this.recursiveGroupChanges = true;
				}
				else if (dialogResult == DialogResult.No)
				{
					this.DialogResult = DialogResult.OK;
					this.recursiveGroupChanges = false;
				}
			}
			else
			{
				this.DialogResult = DialogResult.OK;
			}

		}

		/// <summary>
		/// The all-groups list leaves out every GroupId already in folderGroups, so this Add meets
		/// no duplicate key. After the rebuild clears the selection, UpdateControls disables Add
		/// and Remove again.
		/// </summary>
		private void buttonAdd_Click(object sender, System.EventArgs e)
		{
			foreach (GroupData groupData in listBoxAllGroups.SelectedItems)
			{
				folderGroups.Add(groupData.GroupId, groupData);
			}

			UpdateGroupLists();
			UpdateControls();
		}

		/// <summary>
		/// On the rebuild, a removed group reappears in the all-groups list only if allGroups
		/// contains it.
		/// </summary>
		private void buttonRemove_Click(object sender, System.EventArgs e)
		{
			foreach (GroupData groupData in listBoxFolderGroups.SelectedItems)
			{
				folderGroups.Remove(groupData.GroupId);
			}

			UpdateGroupLists();
			UpdateControls();
		}
		
		private void textBoxName_TextChanged(object sender, System.EventArgs e)
		{
			UpdateControls();
		}

		private void listBoxFolderGroups_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateControls();
		}

		private void listBoxAllGroups_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateControls();
		}

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			VisioDocumentHelper.ShowHelpTopic(25000);
		}

	}
}
