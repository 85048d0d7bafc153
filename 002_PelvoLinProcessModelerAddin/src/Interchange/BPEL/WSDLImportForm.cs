/*
 * Dialog that turns a WSDL location and display name into a document of a suite. Init must run
 * before the dialog is shown: it stores the suite and the edited document (null when adding),
 * fills both boxes and clears the result. OK is enabled only while the location box holds
 * non-blank text. Browse fills the location, and fills the name only if it is blank. On OK the
 * location chooses one of three paths: import a new document with a fresh prefix, only rename the
 * edited document, or reload it from the new location under its old prefix.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Interchange.WSDL;

namespace PelvoLin.ProcessModeler.Addin.Interchange.BPEL
{
	/// <summary>
	/// Adds a WSDL document to a suite, or changes the location or name of one of its documents.
	/// A document whose location changed is imported anew and is not loaded yet; WsdlDocument
	/// is the added or changed document after OK.
	/// </summary>
	public class WSDLImportForm : Form
	{
		private Label labelLocation;
		private TextBox textBoxLocation;
		private Button buttonBrowse;
		private Label labelName;
		private TextBox textBoxName;
		private Button buttonOK;
		private Button buttonCancel;

		/// <summary>
		/// The suite that LocationExists, Import and Reload act on; set by Init.
		/// </summary>
		private WSDLSuite wsdlSuite;
		/// <summary>
		/// Null when adding; otherwise the document being changed. It chooses the branch taken in
		/// buttonOK_Click.
		/// </summary>
		private WSDLDocument editedDocument;
		/// <summary>
		/// Reset in every Init, so a reused form never returns the result of an earlier run.
		/// </summary>
		private WSDLDocument wsdlDocument;

		public WSDLImportForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.labelLocation = new Label();
			this.textBoxLocation = new TextBox();
			this.buttonBrowse = new Button();
			this.labelName = new Label();
			this.textBoxName = new TextBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();

			this.labelLocation.Location = new Point(12, 15);
			this.labelLocation.Size = new Size(80, 20);
			this.labelLocation.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.wsdl.import.location", false);
			this.textBoxLocation.Location = new Point(96, 12);
			this.textBoxLocation.Size = new Size(280, 20);
			this.textBoxLocation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxLocation.TextChanged += new EventHandler(this.textBoxLocation_TextChanged);
			this.buttonBrowse.Location = new Point(382, 11);
			this.buttonBrowse.Size = new Size(30, 22);
			this.buttonBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.buttonBrowse.Text = "...";
			this.buttonBrowse.Click += new EventHandler(this.buttonBrowse_Click);

			this.labelName.Location = new Point(12, 43);
			this.labelName.Size = new Size(80, 20);
			this.labelName.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.wsdl.import.name", false);
			this.textBoxName.Location = new Point(96, 40);
			this.textBoxName.Size = new Size(316, 20);
			this.textBoxName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

			this.buttonOK.Location = new Point(256, 76);
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOK.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.button.ok", false);
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			this.buttonCancel.Location = new Point(337, 76);
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonCancel.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.button.cancel", false);
			this.buttonCancel.DialogResult = DialogResult.Cancel;

			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(424, 111);
			this.Controls.AddRange(new Control[] { this.labelLocation, this.textBoxLocation, this.buttonBrowse,
				this.labelName, this.textBoxName, this.buttonOK, this.buttonCancel });
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.wsdl.import.title", false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// A new document for the suite.
		/// </summary>
		public void Init(WSDLSuite wsdlSuite)
		{
			Init(wsdlSuite, null);
		}

		/// <summary>
		/// Changes a document of the suite.
		/// </summary>
		public void Init(WSDLSuite wsdlSuite, WSDLDocument wsdlDocument)
		{
			this.wsdlSuite = wsdlSuite;
			this.editedDocument = wsdlDocument;
			this.wsdlDocument = null;
			if (wsdlDocument != null)
			{
				// A document without location shows an empty box, which keeps OK disabled until a
				// location is typed.
				textBoxLocation.Text = wsdlDocument.Location != null ? wsdlDocument.DisplayLocation : string.Empty;
				textBoxName.Text = wsdlDocument.DisplayName;
			}
			else
			{
				textBoxLocation.Text = string.Empty;
				textBoxName.Text = string.Empty;
			}
			UpdateButtons();
		}

		/// <summary>
		/// The added or changed document (null until OK).
		/// </summary>
		public WSDLDocument WsdlDocument
		{
			get { return wsdlDocument; }
		}

		private void UpdateButtons()
		{
			// Whitespace alone counts as empty: "  " has length 0 after Trim, so OK stays
			// disabled.
			buttonOK.Enabled = textBoxLocation.Text.Trim().Length > 0;
		}

		private void textBoxLocation_TextChanged(object sender, EventArgs e)
		{
			UpdateButtons();
		}

		private void buttonBrowse_Click(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = "WSDL (*.wsdl)|*.wsdl|" + CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.filedialog.filter.all", false) + "|*.*";
			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				textBoxLocation.Text = dialog.FileName;
				// A name the user already typed is kept; only a blank name takes the default
				// derived from the file.
				if (textBoxName.Text.Trim().Length == 0)
				{
					textBoxName.Text = WSDLDocument.DefaultDisplayNameFromLocation(dialog.FileName);
				}
			}
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			WSDLLocation location = WSDLLocation.MakeFromString(textBoxLocation.Text.Trim());
			string displayName = textBoxName.Text.Trim();
			if (displayName.Length == 0)
			{
				// A blank name falls back to the default for the chosen location, so the document
				// always gets a name.
				displayName = WSDLDocument.DefaultDisplayNameFromLocation(location.Location);
			}

			if (editedDocument == null)
			{
				// Returning before DialogResult is set keeps the dialog open, so the user can
				// change the location after the warning.
				if (wsdlSuite.LocationExists(location))
				{
					MessageBox.Show(this, CoreResourceHelper.Instance.GetStringValue("pm.wsdl.import.exists"), Text,
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				// A new document gets a fresh prefix from the suite.
				wsdlDocument = wsdlSuite.Import(location, wsdlSuite.CreatePrefixForBpel(), displayName);
			}
			else if (location.Equals(editedDocument.Location))
			{
				// The location is unchanged, so the document is only renamed, not read again; the
				// same object is returned.
				editedDocument.DisplayName = displayName;
				wsdlDocument = editedDocument;
			}
			else
			{
				// A changed location is reloaded but keeps the edited document's prefix.
				wsdlDocument = wsdlSuite.Reload(location, editedDocument.PrefixForBpel, displayName);
			}

			// The OK button has no DialogResult of its own, so the dialog closes only here; the
			// duplicate check above can keep it open.
			DialogResult = DialogResult.OK;
		}
	}
}
