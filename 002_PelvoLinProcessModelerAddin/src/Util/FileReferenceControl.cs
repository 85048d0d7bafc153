/*
 * A WinForms user control that lets the user pick a file from either the file system or a
 * repository, and keeps the pick in one shared FileReference field. Two radio buttons choose the
 * mode. UpdateControls then shows the path box or the repository name and revision boxes, and
 * fills them from the stored reference. Browsing or leaving the path box updates that reference,
 * raises FileReferenceChanged, and then refreshes the display. Init supplies the caption, the
 * dialog filter and the repository filter used by later browsing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

using PelvoLin.ProcessModeler.Common.Localization;

using PelvoLin.ProcessModeler.Database.Configuration;

namespace PelvoLin.ProcessModeler.Addin.Util {
	public class FileReferenceControl : UserControl, ILocalizableForm {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.TextBox textBoxFileReference;
        private System.Windows.Forms.RadioButton radioButtonFileSystem;
        private System.Windows.Forms.RadioButton radioButtonRepository;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.TextBox textBoxRepositoryName;
        private System.Windows.Forms.TextBox textBoxRepositoryRevision;
		
		private FormResourceManager formResourceManager;

		/// <summary>
		/// Holds a file system or a repository reference despite its name. It is written in place
		/// by every browse path and replaced outright by the FileReference setter.
		/// </summary>
		private FileReference fileSystemReference = new FileReference();
        private string repostioryFileNameFilter;

        public FileReferenceControl() {
			InitializeComponent();
            formResourceManager = FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());
            // With repositories disabled, the radio buttons are hidden, so the file system option
            // checked in InitializeComponent stays selected for good.
            if (!Configuration.UseRepository) {
                radioButtonFileSystem.Visible = false;
                radioButtonRepository.Visible = false;
            }
            UpdateControls();
		}
        public void Init(string caption, string fileFilter, string repostioryFileNameFilter) {
            groupBox.Text = caption;
            openFileDialog.Filter = fileFilter;
            this.repostioryFileNameFilter = repostioryFileNameFilter;
        }

        public FileReference FileReference {
            get {
                // Example: with the repository button checked but a path reference stored, the
                // caller gets a new empty reference, never one of the unselected kind.
                if (RepositoryReferenceSelected != fileSystemReference.IsRepositoryReference) {
                    // Wrong type selected, return empty one
                    return new FileReference();
                }
                return new FileReference(fileSystemReference); // Return a copy
            }
            set {
                // Stores the given object itself, not a copy. Changing the radio states fires
                // CheckedChanged, which already refreshes the display. The explicit refresh below
                // covers the case where the checked states do not change.
                fileSystemReference = value;
                radioButtonFileSystem.Checked = !fileSystemReference.IsRepositoryReference;
                radioButtonRepository.Checked = fileSystemReference.IsRepositoryReference;
                UpdateControls();
            }
        }
		#region ILocalizableForm Members

		public string ResourceManagerBaseName
		{
            get { return "PelvoLin.ProcessModeler.Addin.Util.Resources.FileReferenceControl"; }
		}

		public IContainer Components
		{
			get { return components; }
		}

		public string GetResourceString(string key) {
			return FormResourceManager.GetString(formResourceManager, key);
		}

		#endregion

		#region Dispose
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Generated Code
		private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileReferenceControl));
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.textBoxRepositoryRevision = new System.Windows.Forms.TextBox();
            this.textBoxRepositoryName = new System.Windows.Forms.TextBox();
            this.radioButtonRepository = new System.Windows.Forms.RadioButton();
            this.radioButtonFileSystem = new System.Windows.Forms.RadioButton();
            this.browseButton = new System.Windows.Forms.Button();
            this.textBoxFileReference = new System.Windows.Forms.TextBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.groupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox
            // 
            this.groupBox.AccessibleDescription = null;
            this.groupBox.AccessibleName = null;
            resources.ApplyResources(this.groupBox, "groupBox");
            this.groupBox.BackgroundImage = null;
            this.groupBox.Controls.Add(this.textBoxRepositoryRevision);
            this.groupBox.Controls.Add(this.textBoxRepositoryName);
            this.groupBox.Controls.Add(this.radioButtonRepository);
            this.groupBox.Controls.Add(this.radioButtonFileSystem);
            this.groupBox.Controls.Add(this.browseButton);
            this.groupBox.Controls.Add(this.textBoxFileReference);
            this.groupBox.Font = null;
            this.groupBox.Name = "groupBox";
            this.groupBox.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox, resources.GetString("groupBox.ToolTip"));
            // 
            // textBoxRepositoryRevision
            // 
            this.textBoxRepositoryRevision.AccessibleDescription = null;
            this.textBoxRepositoryRevision.AccessibleName = null;
            resources.ApplyResources(this.textBoxRepositoryRevision, "textBoxRepositoryRevision");
            this.textBoxRepositoryRevision.BackgroundImage = null;
            this.textBoxRepositoryRevision.Font = null;
            this.textBoxRepositoryRevision.Name = "textBoxRepositoryRevision";
            this.textBoxRepositoryRevision.ReadOnly = true;
            this.toolTip.SetToolTip(this.textBoxRepositoryRevision, resources.GetString("textBoxRepositoryRevision.ToolTip"));
            // 
            // textBoxRepositoryName
            // 
            this.textBoxRepositoryName.AccessibleDescription = null;
            this.textBoxRepositoryName.AccessibleName = null;
            resources.ApplyResources(this.textBoxRepositoryName, "textBoxRepositoryName");
            this.textBoxRepositoryName.BackgroundImage = null;
            this.textBoxRepositoryName.Font = null;
            this.textBoxRepositoryName.Name = "textBoxRepositoryName";
            this.textBoxRepositoryName.ReadOnly = true;
            this.toolTip.SetToolTip(this.textBoxRepositoryName, resources.GetString("textBoxRepositoryName.ToolTip"));
            // 
            // radioButtonRepository
            // 
            this.radioButtonRepository.AccessibleDescription = null;
            this.radioButtonRepository.AccessibleName = null;
            resources.ApplyResources(this.radioButtonRepository, "radioButtonRepository");
            this.radioButtonRepository.BackgroundImage = null;
            this.radioButtonRepository.Font = null;
            this.radioButtonRepository.Name = "radioButtonRepository";
            this.toolTip.SetToolTip(this.radioButtonRepository, resources.GetString("radioButtonRepository.ToolTip"));
            this.radioButtonRepository.CheckedChanged += new System.EventHandler(this.radioButtonRepository_CheckedChanged);
            // 
            // radioButtonFileSystem
            // 
            this.radioButtonFileSystem.AccessibleDescription = null;
            this.radioButtonFileSystem.AccessibleName = null;
            resources.ApplyResources(this.radioButtonFileSystem, "radioButtonFileSystem");
            this.radioButtonFileSystem.BackgroundImage = null;
            this.radioButtonFileSystem.Checked = true;
            this.radioButtonFileSystem.Font = null;
            this.radioButtonFileSystem.Name = "radioButtonFileSystem";
            this.radioButtonFileSystem.TabStop = true;
            this.toolTip.SetToolTip(this.radioButtonFileSystem, resources.GetString("radioButtonFileSystem.ToolTip"));
            this.radioButtonFileSystem.CheckedChanged += new System.EventHandler(this.radioButtonFileSystem_CheckedChanged);
            // 
            // browseButton
            // 
            this.browseButton.AccessibleDescription = null;
            this.browseButton.AccessibleName = null;
            resources.ApplyResources(this.browseButton, "browseButton");
            this.browseButton.BackgroundImage = null;
            this.browseButton.Font = null;
            this.browseButton.Name = "browseButton";
            this.toolTip.SetToolTip(this.browseButton, resources.GetString("browseButton.ToolTip"));
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // textBoxFileReference
            // 
            this.textBoxFileReference.AccessibleDescription = null;
            this.textBoxFileReference.AccessibleName = null;
            resources.ApplyResources(this.textBoxFileReference, "textBoxFileReference");
            this.textBoxFileReference.BackgroundImage = null;
            this.textBoxFileReference.Font = null;
            this.textBoxFileReference.Name = "textBoxFileReference";
            this.toolTip.SetToolTip(this.textBoxFileReference, resources.GetString("textBoxFileReference.ToolTip"));
            this.textBoxFileReference.Leave += new System.EventHandler(this.textBoxFileReference_Leave);
            // 
            // openFileDialog
            // 
            resources.ApplyResources(this.openFileDialog, "openFileDialog");
            // 
            // FileReferenceControl
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.groupBox);
            this.Font = null;
            this.Name = "FileReferenceControl";
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.groupBox.ResumeLayout(false);
            this.groupBox.PerformLayout();
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Switches visibility by mode and fills the visible boxes only when the stored reference
        /// matches the mode, clearing them otherwise. The stored reference itself is left alone, so
        /// switching back and forth keeps it.
        /// </summary>
        private void UpdateControls() {
            textBoxFileReference.Visible = !RepositoryReferenceSelected;
            textBoxRepositoryName.Visible = RepositoryReferenceSelected;
            textBoxRepositoryRevision.Visible = RepositoryReferenceSelected;
            if (RepositoryReferenceSelected) {
                if (fileSystemReference.IsRepositoryReference) {
                    textBoxRepositoryName.Text = fileSystemReference.RepositoryRefName;
                    // A repository reference without a revision shows an empty revision box.
                    textBoxRepositoryRevision.Text = fileSystemReference.RepositoryRefRevision != null ? fileSystemReference.RepositoryRefRevision.DisplayRevision : String.Empty;
                }
                else {
                    textBoxRepositoryName.Text = String.Empty;
                    textBoxRepositoryRevision.Text = String.Empty;
                }
            }
            else {
                if (!fileSystemReference.IsRepositoryReference) {
                    textBoxFileReference.Text = fileSystemReference.FileReferenceString;
                }
                else {
                    textBoxFileReference.Text = String.Empty;
                }
            }
        }

        /// <summary>
        /// A mode switch fires both radio handlers, one unchecking and one checking, so this
        /// refresh runs twice. It only rewrites visibility and text, so repeating it changes
        /// nothing.
        /// </summary>
        private void radioButtonFileSystem_CheckedChanged(object sender, EventArgs e) {
            UpdateControls();
        }

        private void radioButtonRepository_CheckedChanged(object sender, EventArgs e) {
            UpdateControls();
        }

        private void browseButton_Click(object sender, EventArgs e) {
            if (RepositoryReferenceSelected) {
                BrowseRepository();
            }
            else {
                BrowseFileSystem();
            }
        }

        /// <summary>
        /// Commits whatever was typed and raises the event on every leave, even if the text is
        /// unchanged.
        /// </summary>
        private void textBoxFileReference_Leave(object sender, EventArgs e) {
            fileSystemReference.SetReference(textBoxFileReference.Text);
            if (FileReferenceChanged != null) {
                FileReferenceChanged();
            }
            UpdateControls();
        }


        private void BrowseFileSystem() {
            // Cancelling the dialog leaves the stored reference and the display untouched.
            if (openFileDialog.ShowDialog() == DialogResult.OK) {
                fileSystemReference.SetReference(openFileDialog.FileName);
                if (FileReferenceChanged != null) {
                    FileReferenceChanged();
                }
                UpdateControls();
            }
        }

        private void BrowseRepository() {
            // Set up as a picker and shown modally. The result is applied only on OK with a
            // selected document, using its name, Guid and revision.
            Repository.Filehandling.OpenForm openForm = new Repository.Filehandling.OpenForm();
            openForm.OpenSelectedDocumentImmediately = false;
            openForm.DisableBpdOnly = true;
            openForm.DisableOpenForUpdate = true;
            // Filter comes from Init and stays null if Init was never called.
            openForm.RepositorySearchControl.FilenameFilter = repostioryFileNameFilter;

            if (openForm.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                if (openForm.FolderDocumentData != null) {
                    fileSystemReference.SetReference(openForm.FolderDocumentData.DocumentData.Name,
                                openForm.FolderDocumentData.DocumentData.Guid, 
                                openForm.FolderDocumentData.DocumentData.Revision);
                    if (FileReferenceChanged != null) {
                        FileReferenceChanged();
                    }
                    UpdateControls();
                }
            }
        }

        /// <summary>
        /// Read straight from the radio button, so it is false whenever repository support is
        /// hidden.
        /// </summary>
        private bool RepositoryReferenceSelected {
            get { return radioButtonRepository.Checked; }
        }

        #region Event implementation
        /// <summary>
        /// Raised with no arguments after a browse or a text box leave changes the reference,
        /// before the display refreshes. The FileReference setter does not raise it.
        /// </summary>
        public event FileReferenceChangedEventHandler FileReferenceChanged;

        #endregion
    }
}
