/*
 * A modal dialog that collects advanced search criteria for repository elements: keywords, author,
 * version, a revision range, a modified-date range, categories, and a folder with an optional
 * recursive flag. The constructor pre-fills the controls from the caller's current criteria. After
 * the dialog closes, the caller reads the results back through read-only properties.
 * DateTime.MaxValue means "no date bound" both on the way in and on the way out, and int.MaxValue
 * as the incoming folder id selects the root folder. The chosen folder id lives in a field that
 * browsing or typing a folder name can change, and each change re-checks Open permission to enable
 * or disable OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Util;

using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.Util;

using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.ObjectData;

using PelvoLin.ProcessModeler.Addin;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Addin.Repository.Filehandling;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util {
	public class ElementAdvancedSearchForm : System.Windows.Forms.Form, ILocalizableForm {

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBoxAdvancedSearch;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Label labelFolder;
		private System.Windows.Forms.TextBox textBoxFolder;
		private System.Windows.Forms.Button buttonBrowseFolder;
		private System.Windows.Forms.Label labelAuthor;
		private System.Windows.Forms.Label labelVersion;
		private System.Windows.Forms.Label labelModifiedDate;
		private System.Windows.Forms.Label labelModifiedFrom;
		private System.Windows.Forms.Label labelModifiedTo;
		private System.Windows.Forms.Label labelCategories;
		private System.Windows.Forms.TextBox textBoxAuthor;
		private System.Windows.Forms.TextBox textBoxVersion;
		private System.Windows.Forms.TextBox textBoxCategories;
		private System.Windows.Forms.DateTimePicker dateTimePickerModifiedFrom;
		private System.Windows.Forms.DateTimePicker dateTimePickerModifiedTo;
		private System.Windows.Forms.CheckBox checkBoxRecursiveFolder;
		private System.Windows.Forms.TextBox textBoxKeywords;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBoxToRevision;
		private System.Windows.Forms.Label labelRevision;
		private System.Windows.Forms.TextBox textBoxFromRevision;
		private System.Windows.Forms.Label labelKeywords;

		/// <summary>
		/// Folder the search is limited to. It is kept apart from textBoxFolder, which only shows a
		/// name, and FolderId returns it unchanged.
		/// </summary>
		private int selectedFolderId;

		/// <summary>
		/// InitializeComponent must run before the assignments below, because it creates the
		/// controls they write to. A date picker is checked only when its incoming value is not
		/// DateTime.MaxValue, so an unchecked picker means that side of the range is open.
		/// </summary>
		public ElementAdvancedSearchForm (string keywords, string author, string version, Revision fromRevision, Revision toRevision, DateTime modifiedFrom, DateTime modifiedTo, string categories, int selectedFolderId, bool folderRecursive) {
			InitializeComponent();
			IconHelper.Instance.HandleEditionSensitivity(this);
			FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());

			textBoxKeywords.Text = keywords;
			textBoxAuthor.Text = author;
			textBoxVersion.Text = version;
			textBoxFromRevision.Text = fromRevision != null ? fromRevision.DisplayRevision : string.Empty;
			textBoxToRevision.Text = toRevision != null ? toRevision.DisplayRevision : string.Empty;
			textBoxCategories.Text = categories;
			if (modifiedFrom != DateTime.MaxValue) {
				dateTimePickerModifiedFrom.Checked = true;
				dateTimePickerModifiedFrom.Value = modifiedFrom;
			}
			if (modifiedTo != DateTime.MaxValue) {
				dateTimePickerModifiedTo.Checked = true;
				dateTimePickerModifiedTo.Value = modifiedTo;
			}
			checkBoxRecursiveFolder.Checked = folderRecursive;

			textBoxKeywords.Focus();
			this.selectedFolderId = selectedFolderId;
			// A failed folder lookup is logged and shown but does not abort construction. The
			// field keeps the passed id, and UpdateControls then decides whether OK is enabled.
			try {
				// int.MaxValue stands for "no folder chosen", so the root folder is substituted
				// and its Name, not its FullName, is shown. Without a root folder the text stays
				// empty and the id stays int.MaxValue.
				if (selectedFolderId == int.MaxValue) {
					FolderData rootFolderData = (new Folder()).GetRootFolderData();
					if (rootFolderData != null) {
						this.selectedFolderId = rootFolderData.FolderId;
						textBoxFolder.Text = rootFolderData.Name;
					} else {
						textBoxFolder.Text = "";
					}
				} else {
					textBoxFolder.Text = FolderData.GetFolder(selectedFolderId).FullName;
				}
			} catch (Exception exc) {
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
				ExceptionUtil.Instance.ShowException(exc);
			}
			UpdateControls();
		}

		public string Keywords {
			get {
				return textBoxKeywords.Text;
			}
		}

		public string Author {
			get {
				return textBoxAuthor.Text;
			}
		}

		public string Version {
			get {
				return textBoxVersion.Text;
			}
		}

		/// <summary>
		/// Parsed anew from the text box on every read, so the result reflects the text at the
		/// moment the caller asks.
		/// </summary>
		public Revision FromRevision {
			get {
				return Revision.MakeFromDisplayRevision(textBoxFromRevision.Text);
			}
		}

		public Revision ToRevision {
			get {
				return Revision.MakeFromDisplayRevision(textBoxToRevision.Text);
			}
		}

		/// <summary>
		/// An unchecked picker yields DateTime.MaxValue, the same value the constructor treats as
		/// "unset". Passing ModifiedFrom and ModifiedTo into a new form therefore restores the same
		/// checked state.
		/// </summary>
		public DateTime ModifiedFrom {
			get {
				if (dateTimePickerModifiedFrom.Checked) {
					return dateTimePickerModifiedFrom.Value;
				} else {
					return DateTime.MaxValue;
				}
			}
		}

		public DateTime ModifiedTo {
			get {
				if (dateTimePickerModifiedTo.Checked) {
					return dateTimePickerModifiedTo.Value;
				} else {
					return DateTime.MaxValue;
				}
			}
		}

		public string Categories {
			get {
				return textBoxCategories.Text;
			}
		}

		public int FolderId {
			get {
				return selectedFolderId;
			}
		}

		public bool FolderRecursive {
			get {
				return checkBoxRecursiveFolder.Checked;
			}

		}

		#region ILocalizableForm Members

		public string ResourceManagerBaseName {
			get {
				return "PelvoLin.ProcessModeler.Addin.Repository.Util.Resources.ElementAdvancedSearchForm";
			}
		}

		#endregion

		public System.ComponentModel.IContainer Components {
			get {
				return components;
			}
		}

		/// <summary>
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing && components != null) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElementAdvancedSearchForm));
			this.groupBoxAdvancedSearch = new System.Windows.Forms.GroupBox();
			this.textBoxKeywords = new System.Windows.Forms.TextBox();
			this.labelKeywords = new System.Windows.Forms.Label();
			this.checkBoxRecursiveFolder = new System.Windows.Forms.CheckBox();
			this.dateTimePickerModifiedTo = new System.Windows.Forms.DateTimePicker();
			this.dateTimePickerModifiedFrom = new System.Windows.Forms.DateTimePicker();
			this.labelFolder = new System.Windows.Forms.Label();
			this.textBoxFolder = new System.Windows.Forms.TextBox();
			this.buttonBrowseFolder = new System.Windows.Forms.Button();
			this.textBoxCategories = new System.Windows.Forms.TextBox();
			this.textBoxVersion = new System.Windows.Forms.TextBox();
			this.textBoxAuthor = new System.Windows.Forms.TextBox();
			this.labelCategories = new System.Windows.Forms.Label();
			this.labelModifiedTo = new System.Windows.Forms.Label();
			this.labelModifiedFrom = new System.Windows.Forms.Label();
			this.labelModifiedDate = new System.Windows.Forms.Label();
			this.labelVersion = new System.Windows.Forms.Label();
			this.labelAuthor = new System.Windows.Forms.Label();
			this.textBoxToRevision = new System.Windows.Forms.TextBox();
			this.textBoxFromRevision = new System.Windows.Forms.TextBox();
			this.labelRevision = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.groupBoxAdvancedSearch.SuspendLayout();
			this.SuspendLayout();
			//
			// groupBoxAdvancedSearch
			//
			this.groupBoxAdvancedSearch.AccessibleDescription = null;
			this.groupBoxAdvancedSearch.AccessibleName = null;
			resources.ApplyResources(this.groupBoxAdvancedSearch, "groupBoxAdvancedSearch");
			this.groupBoxAdvancedSearch.BackgroundImage = null;
			this.groupBoxAdvancedSearch.Controls.Add(this.textBoxKeywords);
			this.groupBoxAdvancedSearch.Controls.Add(this.labelKeywords);
			this.groupBoxAdvancedSearch.Controls.Add(this.checkBoxRecursiveFolder);
			this.groupBoxAdvancedSearch.Controls.Add(this.dateTimePickerModifiedTo);
			this.groupBoxAdvancedSearch.Controls.Add(this.dateTimePickerModifiedFrom);
			this.groupBoxAdvancedSearch.Controls.Add(this.labelFolder);
			this.groupBoxAdvancedSearch.Controls.Add(this.textBoxFolder);
			this.groupBoxAdvancedSearch.Controls.Add(this.buttonBrowseFolder);
			this.groupBoxAdvancedSearch.Controls.Add(this.textBoxCategories);
			this.groupBoxAdvancedSearch.Controls.Add(this.textBoxVersion);
			this.groupBoxAdvancedSearch.Controls.Add(this.textBoxAuthor);
			this.groupBoxAdvancedSearch.Controls.Add(this.labelCategories);
			this.groupBoxAdvancedSearch.Controls.Add(this.labelModifiedTo);
			this.groupBoxAdvancedSearch.Controls.Add(this.labelModifiedFrom);
			this.groupBoxAdvancedSearch.Controls.Add(this.labelModifiedDate);
			this.groupBoxAdvancedSearch.Controls.Add(this.labelVersion);
			this.groupBoxAdvancedSearch.Controls.Add(this.labelAuthor);
			this.groupBoxAdvancedSearch.Controls.Add(this.textBoxToRevision);
			this.groupBoxAdvancedSearch.Controls.Add(this.textBoxFromRevision);
			this.groupBoxAdvancedSearch.Controls.Add(this.labelRevision);
			this.groupBoxAdvancedSearch.Controls.Add(this.label1);
			this.groupBoxAdvancedSearch.Font = null;
			this.groupBoxAdvancedSearch.Name = "groupBoxAdvancedSearch";
			this.groupBoxAdvancedSearch.TabStop = false;
			this.toolTip.SetToolTip(this.groupBoxAdvancedSearch, resources.GetString("groupBoxAdvancedSearch.ToolTip"));
			//
			// textBoxKeywords
			//
			this.textBoxKeywords.AccessibleDescription = null;
			this.textBoxKeywords.AccessibleName = null;
			resources.ApplyResources(this.textBoxKeywords, "textBoxKeywords");
			this.textBoxKeywords.BackgroundImage = null;
			this.textBoxKeywords.Font = null;
			this.textBoxKeywords.Name = "textBoxKeywords";
			this.toolTip.SetToolTip(this.textBoxKeywords, resources.GetString("textBoxKeywords.ToolTip"));
			this.textBoxKeywords.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyDown);
			//
			// labelKeywords
			//
			this.labelKeywords.AccessibleDescription = null;
			this.labelKeywords.AccessibleName = null;
			resources.ApplyResources(this.labelKeywords, "labelKeywords");
			this.labelKeywords.Font = null;
			this.labelKeywords.Name = "labelKeywords";
			this.toolTip.SetToolTip(this.labelKeywords, resources.GetString("labelKeywords.ToolTip"));
			//
			// checkBoxRecursiveFolder
			//
			this.checkBoxRecursiveFolder.AccessibleDescription = null;
			this.checkBoxRecursiveFolder.AccessibleName = null;
			resources.ApplyResources(this.checkBoxRecursiveFolder, "checkBoxRecursiveFolder");
			this.checkBoxRecursiveFolder.BackgroundImage = null;
			this.checkBoxRecursiveFolder.Font = null;
			this.checkBoxRecursiveFolder.Name = "checkBoxRecursiveFolder";
			this.toolTip.SetToolTip(this.checkBoxRecursiveFolder, resources.GetString("checkBoxRecursiveFolder.ToolTip"));
			//
			// dateTimePickerModifiedTo
			//
			this.dateTimePickerModifiedTo.AccessibleDescription = null;
			this.dateTimePickerModifiedTo.AccessibleName = null;
			resources.ApplyResources(this.dateTimePickerModifiedTo, "dateTimePickerModifiedTo");
			this.dateTimePickerModifiedTo.BackgroundImage = null;
			this.dateTimePickerModifiedTo.CalendarFont = null;
			this.dateTimePickerModifiedTo.Checked = false;
			this.dateTimePickerModifiedTo.CustomFormat = null;
			this.dateTimePickerModifiedTo.Font = null;
			this.dateTimePickerModifiedTo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dateTimePickerModifiedTo.Name = "dateTimePickerModifiedTo";
			this.dateTimePickerModifiedTo.ShowCheckBox = true;
			this.toolTip.SetToolTip(this.dateTimePickerModifiedTo, resources.GetString("dateTimePickerModifiedTo.ToolTip"));
			//
			// dateTimePickerModifiedFrom
			//
			this.dateTimePickerModifiedFrom.AccessibleDescription = null;
			this.dateTimePickerModifiedFrom.AccessibleName = null;
			resources.ApplyResources(this.dateTimePickerModifiedFrom, "dateTimePickerModifiedFrom");
			this.dateTimePickerModifiedFrom.BackgroundImage = null;
			this.dateTimePickerModifiedFrom.CalendarFont = null;
			this.dateTimePickerModifiedFrom.Checked = false;
			this.dateTimePickerModifiedFrom.CustomFormat = null;
			this.dateTimePickerModifiedFrom.Font = null;
			this.dateTimePickerModifiedFrom.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dateTimePickerModifiedFrom.Name = "dateTimePickerModifiedFrom";
			this.dateTimePickerModifiedFrom.ShowCheckBox = true;
			this.toolTip.SetToolTip(this.dateTimePickerModifiedFrom, resources.GetString("dateTimePickerModifiedFrom.ToolTip"));
			//
			// labelFolder
			//
			this.labelFolder.AccessibleDescription = null;
			this.labelFolder.AccessibleName = null;
			resources.ApplyResources(this.labelFolder, "labelFolder");
			this.labelFolder.Name = "labelFolder";
			this.toolTip.SetToolTip(this.labelFolder, resources.GetString("labelFolder.ToolTip"));
			//
			// textBoxFolder
			//
			this.textBoxFolder.AccessibleDescription = null;
			this.textBoxFolder.AccessibleName = null;
			resources.ApplyResources(this.textBoxFolder, "textBoxFolder");
			this.textBoxFolder.BackgroundImage = null;
			this.textBoxFolder.Font = null;
			this.textBoxFolder.Name = "textBoxFolder";
			this.toolTip.SetToolTip(this.textBoxFolder, resources.GetString("textBoxFolder.ToolTip"));
			this.textBoxFolder.Leave += new System.EventHandler(this.textBoxFolder_Leave);
			this.textBoxFolder.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyDown);
			//
			// buttonBrowseFolder
			//
			this.buttonBrowseFolder.AccessibleDescription = null;
			this.buttonBrowseFolder.AccessibleName = null;
			resources.ApplyResources(this.buttonBrowseFolder, "buttonBrowseFolder");
			this.buttonBrowseFolder.BackgroundImage = null;
			this.buttonBrowseFolder.Font = null;
			this.buttonBrowseFolder.Name = "buttonBrowseFolder";
			this.toolTip.SetToolTip(this.buttonBrowseFolder, resources.GetString("buttonBrowseFolder.ToolTip"));
			this.buttonBrowseFolder.Click += new System.EventHandler(this.buttonBrowseFolder_Click);
			//
			// textBoxCategories
			//
			this.textBoxCategories.AccessibleDescription = null;
			this.textBoxCategories.AccessibleName = null;
			resources.ApplyResources(this.textBoxCategories, "textBoxCategories");
			this.textBoxCategories.BackgroundImage = null;
			this.textBoxCategories.Font = null;
			this.textBoxCategories.Name = "textBoxCategories";
			this.toolTip.SetToolTip(this.textBoxCategories, resources.GetString("textBoxCategories.ToolTip"));
			this.textBoxCategories.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyDown);
			//
			// textBoxVersion
			//
			this.textBoxVersion.AccessibleDescription = null;
			this.textBoxVersion.AccessibleName = null;
			resources.ApplyResources(this.textBoxVersion, "textBoxVersion");
			this.textBoxVersion.BackgroundImage = null;
			this.textBoxVersion.Font = null;
			this.textBoxVersion.Name = "textBoxVersion";
			this.toolTip.SetToolTip(this.textBoxVersion, resources.GetString("textBoxVersion.ToolTip"));
			this.textBoxVersion.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyDown);
			//
			// textBoxAuthor
			//
			this.textBoxAuthor.AccessibleDescription = null;
			this.textBoxAuthor.AccessibleName = null;
			resources.ApplyResources(this.textBoxAuthor, "textBoxAuthor");
			this.textBoxAuthor.BackgroundImage = null;
			this.textBoxAuthor.Font = null;
			this.textBoxAuthor.Name = "textBoxAuthor";
			this.toolTip.SetToolTip(this.textBoxAuthor, resources.GetString("textBoxAuthor.ToolTip"));
			this.textBoxAuthor.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyDown);
			//
			// labelCategories
			//
			this.labelCategories.AccessibleDescription = null;
			this.labelCategories.AccessibleName = null;
			resources.ApplyResources(this.labelCategories, "labelCategories");
			this.labelCategories.Font = null;
			this.labelCategories.Name = "labelCategories";
			this.toolTip.SetToolTip(this.labelCategories, resources.GetString("labelCategories.ToolTip"));
			//
			// labelModifiedTo
			//
			this.labelModifiedTo.AccessibleDescription = null;
			this.labelModifiedTo.AccessibleName = null;
			resources.ApplyResources(this.labelModifiedTo, "labelModifiedTo");
			this.labelModifiedTo.Font = null;
			this.labelModifiedTo.Name = "labelModifiedTo";
			this.toolTip.SetToolTip(this.labelModifiedTo, resources.GetString("labelModifiedTo.ToolTip"));
			//
			// labelModifiedFrom
			//
			this.labelModifiedFrom.AccessibleDescription = null;
			this.labelModifiedFrom.AccessibleName = null;
			resources.ApplyResources(this.labelModifiedFrom, "labelModifiedFrom");
			this.labelModifiedFrom.Font = null;
			this.labelModifiedFrom.Name = "labelModifiedFrom";
			this.toolTip.SetToolTip(this.labelModifiedFrom, resources.GetString("labelModifiedFrom.ToolTip"));
			//
			// labelModifiedDate
			//
			this.labelModifiedDate.AccessibleDescription = null;
			this.labelModifiedDate.AccessibleName = null;
			resources.ApplyResources(this.labelModifiedDate, "labelModifiedDate");
			this.labelModifiedDate.Font = null;
			this.labelModifiedDate.Name = "labelModifiedDate";
			this.toolTip.SetToolTip(this.labelModifiedDate, resources.GetString("labelModifiedDate.ToolTip"));
			//
			// labelVersion
			//
			this.labelVersion.AccessibleDescription = null;
			this.labelVersion.AccessibleName = null;
			resources.ApplyResources(this.labelVersion, "labelVersion");
			this.labelVersion.Font = null;
			this.labelVersion.Name = "labelVersion";
			this.toolTip.SetToolTip(this.labelVersion, resources.GetString("labelVersion.ToolTip"));
			//
			// labelAuthor
			//
			this.labelAuthor.AccessibleDescription = null;
			this.labelAuthor.AccessibleName = null;
			resources.ApplyResources(this.labelAuthor, "labelAuthor");
			this.labelAuthor.Font = null;
			this.labelAuthor.Name = "labelAuthor";
			this.toolTip.SetToolTip(this.labelAuthor, resources.GetString("labelAuthor.ToolTip"));
			//
			// textBoxToRevision
			//
			this.textBoxToRevision.AccessibleDescription = null;
			this.textBoxToRevision.AccessibleName = null;
			resources.ApplyResources(this.textBoxToRevision, "textBoxToRevision");
			this.textBoxToRevision.BackgroundImage = null;
			this.textBoxToRevision.Font = null;
			this.textBoxToRevision.Name = "textBoxToRevision";
			this.toolTip.SetToolTip(this.textBoxToRevision, resources.GetString("textBoxToRevision.ToolTip"));
			this.textBoxToRevision.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxRevision_KeyPress);
			this.textBoxToRevision.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyDown);
			//
			// textBoxFromRevision
			//
			this.textBoxFromRevision.AccessibleDescription = null;
			this.textBoxFromRevision.AccessibleName = null;
			resources.ApplyResources(this.textBoxFromRevision, "textBoxFromRevision");
			this.textBoxFromRevision.BackgroundImage = null;
			this.textBoxFromRevision.Font = null;
			this.textBoxFromRevision.Name = "textBoxFromRevision";
			this.toolTip.SetToolTip(this.textBoxFromRevision, resources.GetString("textBoxFromRevision.ToolTip"));
			this.textBoxFromRevision.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxRevision_KeyPress);
			this.textBoxFromRevision.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyDown);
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
			// label1
			//
			this.label1.AccessibleDescription = null;
			this.label1.AccessibleName = null;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Font = null;
			this.label1.Name = "label1";
			this.toolTip.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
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
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Font = null;
			this.buttonOK.Name = "buttonOK";
			this.toolTip.SetToolTip(this.buttonOK, resources.GetString("buttonOK.ToolTip"));
			//
			// ElementAdvancedSearchForm
			//
			this.AcceptButton = this.buttonOK;
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.groupBoxAdvancedSearch);
			this.Font = null;
			this.MaximizeBox = false;
			this.Name = "ElementAdvancedSearchForm";
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.groupBoxAdvancedSearch.ResumeLayout(false);
			this.groupBoxAdvancedSearch.PerformLayout();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// OK is enabled only when the user holds Open permission on selectedFolderId. If the check
		/// throws, the error is reported and OK is left disabled, so the dialog cannot be accepted
		/// for a folder whose permission is unknown.
		/// </summary>
		private void UpdateControls() {
			try {
				buttonOK.Enabled = (new FolderAccessPermission(selectedFolderId)).HasPermission(RepositoryFunction.Open);
			} catch (Exception exc) {
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
				ExceptionUtil.Instance.ShowException(exc);
				buttonOK.Enabled = false;
			}
		}

		/// <summary>
		/// Sets the Cancel result explicitly before closing, so callers of ShowDialog see Cancel.
		/// </summary>
		private void buttonCancel_Click(object sender, System.EventArgs e) {
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// The selector opens on the current folder. On OK both the id and the full name are
		/// adopted and permission is re-checked; on any other result nothing changes.
		/// </summary>
		private void buttonBrowseFolder_Click(object sender, System.EventArgs e) {
			FolderSelectForm frm = new FolderSelectForm(selectedFolderId, true);
			if (frm.ShowDialog() == DialogResult.OK) {
				selectedFolderId = frm.SelectedFolderId;
				textBoxFolder.Text = frm.SelectedFolderFullName;
				UpdateControls();
			}
		}

		/// <summary>
		/// Resolves the typed full name when focus leaves the box. The lookup returns int.MaxValue
		/// when the name is not found; in that case the text reverts to the last valid folder's
		/// full name, a warning is shown, and the id is kept.
		/// </summary>
		private void textBoxFolder_Leave(object sender, System.EventArgs e) {
			try {
				int newSelectedFolderId = new Folder().GetFolderIdFromFullName(textBoxFolder.Text);
				if (newSelectedFolderId == int.MaxValue) {
					textBoxFolder.Text = FolderData.GetFolder(selectedFolderId).FullName;
					MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pmr.error.folderNotFound"), CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				} else {
					selectedFolderId = newSelectedFolderId;
					UpdateControls();
				}
			} catch (Exception exc) {
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
				ExceptionUtil.Instance.ShowException(exc);
			}
		}

		/// <summary>
		/// Setting Handled to true drops the keystroke. Only digits, '.' and backspace (char 8) get
		/// through, so typing "1.2" works while "a" is ignored.
		/// </summary>
		private void textBoxRevision_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e) {
			const char BACK = (char)8; // behandelt Sonderzeichen
			e.Handled = !(Char.IsDigit(e.KeyChar) || e.KeyChar == BACK || e.KeyChar == '.');
		}

		private void textBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			// Enter in any text box wired to this handler accepts the dialog and closes it when OK is enabled.
			if (((e.KeyCode == Keys.Enter) || (e.KeyCode == Keys.Return)) && buttonOK.Enabled) {
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		/// <summary>
		/// Opens this dialog's help topic through VisioDocumentHelper; the dialog stays open.
		/// </summary>
		private void buttonHelp_Click(object sender, System.EventArgs e) {
			VisioDocumentHelper.ShowHelpTopic(25500);
		}
	}
}
