/*
 * Lets a user pick a repository document in a dialog that wraps a search control. Callers
 * configure the search through the forwarding properties before showing the form. The OK button
 * starts enabled or disabled by the designer and is then enabled only while a document is
 * selected. Pressing it asks the control to open the selection. If the control reports that a
 * document was opened, the dialog ends with OK and closes. Cancel is wired as the form's
 * CancelButton, so Escape or the button ends the dialog with Cancel.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Addin.Repository.Explorer;

namespace PelvoLin.ProcessModeler.Addin.Repository.Filehandling
{
    /// <summary>
    /// Summary description for OpenForm
    /// </summary>
    public class OpenForm : Form, ILocalizableForm
    {
        private readonly System.ComponentModel.IContainer components;
        private Button buttonHelp;
        private Button buttonCancel;
        private RepositorySearchControl repositorySearchControl;
        private Button buttonOK;

        public OpenForm()
        {
            InitializeComponent();
            IconHelper.Instance.HandleEditionSensitivity(this);

            // The returned resource manager is not kept, because this dialog looks up no strings
            // after localization.
            PelvoLin.ProcessModeler.Common.Localization.FormHelper.Instance.
                LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());

            // Both handlers are attached after localization so they apply to the fully set up
            // control.
            repositorySearchControl.DocumentSelectionChanged +=
                new DocumentSelectionChangedEventHandler(repositorySearchControl_DocumentSelectionChanged);
            repositorySearchControl.DocumentOpened += new DocumentOpenedEventHandler(repositorySearchControl_DocumentOpened);
        }

        #region Localization

        /// <summary>
        /// Returns the base name of the resource manager that is responsible for the form. 
        /// </summary>
        public string ResourceManagerBaseName
        {
            get
            {
                return "PelvoLin.ProcessModeler.Addin.Repository.Filehandling.Resources.OpenForm";
            }
        }

        /// <summary>
        /// Returns all components that are created by the designer.
        /// </summary>
        public System.ComponentModel.IContainer Components
        {
            get
            {
                return components;
            }
        }

        #endregion Localization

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

        /// <summary>
        /// Gives callers the embedded control itself, for settings that have no forwarding property
        /// here.
        /// </summary>
        public RepositorySearchControl RepositorySearchControl
        {
            get { return repositorySearchControl; }
        }

        /// <summary>
        /// Like the properties below, this reads and writes the search control directly, so a value
        /// set here overrides the false set in InitializeComponent.
        /// </summary>
        public bool DisableBpdOnly
        {
            get { return repositorySearchControl.DisableBpdOnly; }
            set { repositorySearchControl.DisableBpdOnly = value; }
        }

        public bool DisableOpenForUpdate
        {
            get { return repositorySearchControl.DisableOpenForUpdate; }
            set { repositorySearchControl.DisableOpenForUpdate = value; }
        }

        /// <summary>
        /// Write-only: the document type filter is passed to the search control and cannot be read
        /// back through the form.
        /// </summary>
        public ArrayList DocumentTypes
        {
            set { repositorySearchControl.DocumentTypes = value; }
        }

        public bool OpenSelectedDocumentImmediately
        {
            get { return repositorySearchControl.OpenSelectedDocumentImmediately; }
            set { repositorySearchControl.OpenSelectedDocumentImmediately = value; }
        }

        public FolderDocumentData FolderDocumentData
        {
            get { return repositorySearchControl.FolderDocumentData; }
            set { repositorySearchControl.FolderDocumentData = value; }
        }

        public bool OpenForUpdate
        {
            get { return repositorySearchControl.OpenForUpdate; }
            set { repositorySearchControl.OpenForUpdate = value; }
        }

        public bool CreateCopy
        {
            get { return repositorySearchControl.CreateCopy; }
            set { repositorySearchControl.CreateCopy = value; }
        }

        #region Designer stuff

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpenForm));
            this.buttonHelp = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.repositorySearchControl = new PelvoLin.ProcessModeler.Addin.Repository.Explorer.RepositorySearchControl();
            this.SuspendLayout();
            // 
            // buttonHelp
            // 
            this.buttonHelp.AccessibleDescription = null;
            this.buttonHelp.AccessibleName = null;
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.buttonHelp.BackgroundImage = null;
            this.buttonHelp.Font = null;
            this.buttonHelp.Name = "buttonHelp";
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
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // repositorySearchControl
            // 
            this.repositorySearchControl.AccessibleDescription = null;
            this.repositorySearchControl.AccessibleName = null;
            resources.ApplyResources(this.repositorySearchControl, "repositorySearchControl");
            this.repositorySearchControl.BackgroundImage = null;
            this.repositorySearchControl.DisableBpdOnly = false;
            this.repositorySearchControl.DisableOpenForUpdate = false;
            this.repositorySearchControl.FolderDocumentData = null;
            this.repositorySearchControl.Font = null;
            this.repositorySearchControl.Name = "repositorySearchControl";
            this.repositorySearchControl.OpenForUpdate = false;
            this.repositorySearchControl.OpenSelectedDocumentImmediately = true;
            // 
            // OpenForm
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.repositorySearchControl);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Font = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OpenForm";
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// OK has been pressed. Open the selected file.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Because this button has DialogResult.OK, the modal dialog also ends with OK after
            // this handler, whatever the open call does.
            repositorySearchControl.OpenSelectedDocument(true);
        }

        /// <summary>
        /// Open the online help page for the explorer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonHelp_Click(object sender, EventArgs e)
        {
            // Opens a fixed help topic number, the same one whatever the search shows.
            VisioDocumentHelper.ShowHelpTopic(24200);
        }

        /// <summary>
        /// Enable disable the open button :
        /// enable it when a document is selected.
        /// Disable it otherwise.
        /// </summary>
        /// <param name="selectedDocumentData"></param>
        private void repositorySearchControl_DocumentSelectionChanged(DocumentData selectedDocumentData)
        {
            // A null selection means nothing is selected, which disables OK.
            buttonOK.Enabled = selectedDocumentData != null;
        }

        private void repositorySearchControl_DocumentOpened()
        {
            // Ends the dialog with OK, as the OK button does, when the control reports a document
            // as opened.
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

    }
}
