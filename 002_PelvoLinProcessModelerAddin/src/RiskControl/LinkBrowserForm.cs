/*
 * A dialog for editing a link's display name and file reference. The constructor builds the
 * controls, adjusts icons for the edition, localizes the form, sets up the file picker and then
 * loads the two values passed in. The file picker gets its caption from the form's own resources
 * and an all-files filter, so localization has to run before that Init call. When the dialog is
 * shown modally, the OK and Cancel buttons close it with their DialogResult, and callers read the
 * edited values back through LinkName and LinkFileReference.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;

using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.Addin.RiskControl
{
	/// <summary>
	/// Summary description for LinkBrowserForm.
	/// </summary>
	public class LinkBrowserForm : System.Windows.Forms.Form, ILocalizableForm
	{
        /// <summary>
        /// Resource key for the file selection caption
        /// </summary>
        private const string KEY_LINK_TEXT = "link.text";

        private System.Windows.Forms.ToolTip toolTip;
    
        /// <summary>
        /// Owns the tooltip and is handed out through Components for the localizable-form
        /// interface.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.GroupBox groupBox;

        // Resource manager
        private FormResourceManager formResourceManager;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Edits the file reference exposed as LinkFileReference.
        /// </summary>
        private FileReferenceControl fileReferenceControl;
        /// <summary>
        /// Holds the display name exposed as LinkName.
        /// </summary>
        private System.Windows.Forms.TextBox textBoxDisplayText;


		/// <summary>
		/// Constructor
		/// </summary>
        public LinkBrowserForm(string linkName, string linkFileReference)
		{
			// Required for designer support.
			InitializeComponent();

            IconHelper.Instance.HandleEditionSensitivity(this);

            // automatically translate the form
            this.formResourceManager = FormHelper.Instance.LocalizeResources(this, typeof(LinkBrowserForm).Assembly);
            // initialize the fileReferenceControl
            fileReferenceControl.Init(GetFormResourceString(KEY_LINK_TEXT), CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.all") + "|*.*", "*.*");
            // ini the name
            LinkName = linkName;
            // This replaces the empty FileReference that InitializeComponent assigned to the
            // control.
            LinkFileReference = linkFileReference;
		}

        /// <summary>
        /// Resource manager for messages is used
        /// </summary>
        public string ResourceManagerBaseName
        {
            get
            {
                // Base name of this form's embedded resources, returned for the localizable-form
                // interface.
                return "PelvoLin.ProcessModeler.Addin.RiskControl.Resources.LinkBrowserForm";
            }
        }

        /// <summary>
        /// Implementation of interface 
        /// </summary>
        public System.ComponentModel.IContainer Components
        {
            get
            {
                return this.components;
            }
        }

        /// <summary>
        /// Gets the string from form resource manager for a given key
        /// </summary>
        public string GetFormResourceString(string key)
        {
            // If no resource manager was set, this returns an empty string instead of throwing, so
            // the file picker gets an empty caption.
            return formResourceManager != null ? formResourceManager.GetStringValueOrEmpty(key) : "";
        }

        /// <summary>
        /// Accesors for the Name Text
        /// </summary>
        public string LinkName
        {
            get { return this.textBoxDisplayText.Text; }
            set { this.textBoxDisplayText.Text = value; }
        }

        /// <summary>
        /// Accessors for the Filereference
        /// </summary>
        public string LinkFileReference
        {
            get { return this.fileReferenceControl.FileReference.FileReferenceString; }
            // Each set wraps the string in a new FileReference, and the getter reads the string
            // back from whatever reference the control holds now.
            set { this.fileReferenceControl.FileReference = new FileReference(value); }
        }
        #region Windows Form Designer generated code
		/// <summary>
		/// This method is required for Windows Form designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LinkBrowserForm));
            PelvoLin.ProcessModeler.Addin.Util.FileReference fileReference1 = new PelvoLin.ProcessModeler.Addin.Util.FileReference();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.buttonHelp = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.textBoxDisplayText = new System.Windows.Forms.TextBox();
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.fileReferenceControl = new PelvoLin.ProcessModeler.Addin.Util.FileReferenceControl();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox.SuspendLayout();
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
            // 
            // buttonOk
            // 
            this.buttonOk.AccessibleDescription = null;
            this.buttonOk.AccessibleName = null;
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.BackgroundImage = null;
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Font = null;
            this.buttonOk.Name = "buttonOk";
            this.toolTip.SetToolTip(this.buttonOk, resources.GetString("buttonOk.ToolTip"));
            // 
            // textBoxDisplayText
            // 
            this.textBoxDisplayText.AccessibleDescription = null;
            this.textBoxDisplayText.AccessibleName = null;
            resources.ApplyResources(this.textBoxDisplayText, "textBoxDisplayText");
            this.textBoxDisplayText.BackgroundImage = null;
            this.textBoxDisplayText.Font = null;
            this.textBoxDisplayText.Name = "textBoxDisplayText";
            this.toolTip.SetToolTip(this.textBoxDisplayText, resources.GetString("textBoxDisplayText.ToolTip"));
            // 
            // groupBox
            // 
            this.groupBox.AccessibleDescription = null;
            this.groupBox.AccessibleName = null;
            resources.ApplyResources(this.groupBox, "groupBox");
            this.groupBox.BackgroundImage = null;
            this.groupBox.Controls.Add(this.fileReferenceControl);
            this.groupBox.Controls.Add(this.label1);
            this.groupBox.Controls.Add(this.textBoxDisplayText);
            this.groupBox.Font = null;
            this.groupBox.Name = "groupBox";
            this.groupBox.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox, resources.GetString("groupBox.ToolTip"));
            // 
            // fileReferenceControl
            // 
            this.fileReferenceControl.AccessibleDescription = null;
            this.fileReferenceControl.AccessibleName = null;
            resources.ApplyResources(this.fileReferenceControl, "fileReferenceControl");
            this.fileReferenceControl.BackgroundImage = null;
            fileReference1.FileReferenceString = "";
            this.fileReferenceControl.FileReference = fileReference1;
            this.fileReferenceControl.Font = null;
            this.fileReferenceControl.Name = "fileReferenceControl";
            this.toolTip.SetToolTip(this.fileReferenceControl, resources.GetString("fileReferenceControl.ToolTip"));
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
            // LinkBrowserForm
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.groupBox);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Font = null;
            this.Name = "LinkBrowserForm";
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.groupBox.ResumeLayout(false);
            this.groupBox.PerformLayout();
            this.ResumeLayout(false);

        }
		#endregion
		#region events

        /// <summary>
        /// Help button clicked
        /// </summary>
		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			VisioDocumentHelper.ShowHelpTopic(27300);
		}
		#endregion

	}
}
