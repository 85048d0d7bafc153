/*
 * Shows one repository reference as a selectable row: the referencing element's image and name,
 * the attribute, the referenced image, the target, the document's current revision, and an
 * editable new revision with an update checkbox. If the reference has no document data, the target
 * fields show a red bold "?" and the revision inputs and checkbox are disabled. A new revision
 * reaches the reference's NewRevision either from a revision dialog that is created once and
 * reused, or by typing in the text box, which is checked when focus leaves it. Clicks on child
 * labels and pictures are forwarded as this control's Click, and Selected recolours those
 * children, so a parent can handle the whole row as one item.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using PelvoLin.ProcessModeler.Core.Exception;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Database.ObjectData;

using PelvoLin.ProcessModeler.Addin.Repository.Package;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
	public class ReferenceControl : UserControl
	{
		private Button buttonEdit;
		private TextBox textBoxNewRevision;
		private Label labelCurrentRevision;
		private Label labelReferencing;
		private Label labelRefersTo;
		private Label labelDocument;
		private PictureBox pictureBoxReference;
		private PictureBox pictureBoxReferencing;
		private System.Windows.Forms.CheckBox checkBoxUpdate;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label labelAttribute;

		/// <summary>
		/// The reference shown by this row; the revision edits write their result back into its
		/// NewRevision.
		/// </summary>
		private RepositoryReference repositoryReference;
		/// <summary>
		/// Created on first use by the ElementRevisionForm property and then kept, so the dialog
		/// keeps its state between edits.
		/// </summary>
		private ElementRevisionForm elementRevisionForm;

		private bool selected;

		public event EventHandler CheckChanged;

		public ReferenceControl(RepositoryReference repositoryReference)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.repositoryReference = repositoryReference;

			pictureBoxReferencing.Image = repositoryReference.ReferencingImage;
			labelReferencing.Text = repositoryReference.Referencing;
			labelAttribute.Text = repositoryReference.Attribute;
			pictureBoxReference.Image = repositoryReference.ReferencedImage;

			// The designer starts with the checkbox checked, so unchecking it here fires
			// checkBoxUpdate_CheckedChanged, which disables the text box and button once more.
			if (repositoryReference.DocumentData == null)
			{
				SetUnknown(labelRefersTo);
				SetUnknown(labelCurrentRevision);
				SetUnknown(labelDocument);
				textBoxNewRevision.Enabled = false;
				buttonEdit.Enabled = false;
				checkBoxUpdate.Checked = false;
				checkBoxUpdate.Enabled = false;
			}
			else
			{
				labelRefersTo.Text = repositoryReference.RefersTo;
				labelCurrentRevision.Text = repositoryReference.DocumentData.Revision.DisplayRevision;
				labelDocument.Text = repositoryReference.DocumentData.Name;
				textBoxNewRevision.Text = repositoryReference.NewRevision.DisplayRevision;
			}
		}

		private static void SetUnknown(Control control)
		{
			control.Text = "?";
			control.ForeColor = Color.Red;
			// Builds a bold copy of the control's current font rather than changing its family or
			// size.
			control.Font = new Font(control.Font, FontStyle.Bold);
		}

		public RepositoryReference RepositoryReference
		{
			get
			{
				return repositoryReference;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReferenceControl));
			this.textBoxNewRevision = new System.Windows.Forms.TextBox();
			this.buttonEdit = new System.Windows.Forms.Button();
			this.pictureBoxReference = new System.Windows.Forms.PictureBox();
			this.labelReferencing = new System.Windows.Forms.Label();
			this.labelCurrentRevision = new System.Windows.Forms.Label();
			this.labelRefersTo = new System.Windows.Forms.Label();
			this.labelDocument = new System.Windows.Forms.Label();
			this.labelAttribute = new System.Windows.Forms.Label();
			this.pictureBoxReferencing = new System.Windows.Forms.PictureBox();
			this.checkBoxUpdate = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxReference)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxReferencing)).BeginInit();
			this.SuspendLayout();
			// 
			// textBoxNewRevision
			// 
			resources.ApplyResources(this.textBoxNewRevision, "textBoxNewRevision");
			this.textBoxNewRevision.Name = "textBoxNewRevision";
			this.textBoxNewRevision.Leave += new System.EventHandler(this.textBoxNewRevision_Leave);
			// 
			// buttonEdit
			// 
			resources.ApplyResources(this.buttonEdit, "buttonEdit");
			this.buttonEdit.Name = "buttonEdit";
			this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
			// 
			// pictureBoxReference
			// 
			this.pictureBoxReference.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.pictureBoxReference, "pictureBoxReference");
			this.pictureBoxReference.Name = "pictureBoxReference";
			this.pictureBoxReference.TabStop = false;
			this.pictureBoxReference.Click += new System.EventHandler(this.ReferenceControl_Click);
			// 
			// labelReferencing
			// 
			this.labelReferencing.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.labelReferencing, "labelReferencing");
			this.labelReferencing.Name = "labelReferencing";
			this.labelReferencing.Click += new System.EventHandler(this.ReferenceControl_Click);
			// 
			// labelCurrentRevision
			// 
			resources.ApplyResources(this.labelCurrentRevision, "labelCurrentRevision");
			this.labelCurrentRevision.BackColor = System.Drawing.SystemColors.Window;
			this.labelCurrentRevision.Name = "labelCurrentRevision";
			this.labelCurrentRevision.Click += new System.EventHandler(this.ReferenceControl_Click);
			// 
			// labelRefersTo
			// 
			this.labelRefersTo.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.labelRefersTo, "labelRefersTo");
			this.labelRefersTo.Name = "labelRefersTo";
			this.labelRefersTo.Click += new System.EventHandler(this.ReferenceControl_Click);
			// 
			// labelDocument
			// 
			resources.ApplyResources(this.labelDocument, "labelDocument");
			this.labelDocument.BackColor = System.Drawing.SystemColors.Window;
			this.labelDocument.Name = "labelDocument";
			this.labelDocument.Click += new System.EventHandler(this.ReferenceControl_Click);
			// 
			// labelAttribute
			// 
			this.labelAttribute.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.labelAttribute, "labelAttribute");
			this.labelAttribute.Name = "labelAttribute";
			this.labelAttribute.Click += new System.EventHandler(this.ReferenceControl_Click);
			// 
			// pictureBoxReferencing
			// 
			this.pictureBoxReferencing.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.pictureBoxReferencing, "pictureBoxReferencing");
			this.pictureBoxReferencing.Name = "pictureBoxReferencing";
			this.pictureBoxReferencing.TabStop = false;
			this.pictureBoxReferencing.Click += new System.EventHandler(this.ReferenceControl_Click);
			// 
			// checkBoxUpdate
			// 
			this.checkBoxUpdate.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.checkBoxUpdate, "checkBoxUpdate");
			this.checkBoxUpdate.Checked = true;
			this.checkBoxUpdate.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxUpdate.Name = "checkBoxUpdate";
			this.checkBoxUpdate.UseVisualStyleBackColor = false;
			this.checkBoxUpdate.CheckedChanged += new System.EventHandler(this.checkBoxUpdate_CheckedChanged);
			// 
			// ReferenceControl
			// 
			this.Controls.Add(this.checkBoxUpdate);
			this.Controls.Add(this.pictureBoxReferencing);
			this.Controls.Add(this.labelAttribute);
			this.Controls.Add(this.labelDocument);
			this.Controls.Add(this.labelRefersTo);
			this.Controls.Add(this.labelCurrentRevision);
			this.Controls.Add(this.labelReferencing);
			this.Controls.Add(this.pictureBoxReference);
			this.Controls.Add(this.buttonEdit);
			this.Controls.Add(this.textBoxNewRevision);
			this.Name = "ReferenceControl";
			resources.ApplyResources(this, "$this");
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxReference)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxReferencing)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void buttonEdit_Click(object sender, EventArgs e)
		{
			// The reference and text box are updated only when the dialog ends with OK; a
			// cancelled dialog leaves the previous revision in place.
			if (ElementRevisionForm.ShowDialog() == DialogResult.OK)
			{
				repositoryReference.NewRevision = ElementRevisionForm.SelectedDocumentRevision.Revision;
				textBoxNewRevision.Text = repositoryReference.NewRevision.DisplayRevision;
			}
		}

		private void textBoxNewRevision_Leave(object sender, EventArgs e)
		{
			// If the typed text fails the check, the last accepted revision is put back in the box
			// and focus is moved back to it, so an invalid value never reaches the reference.
			Revision revision = new Revision(textBoxNewRevision.Text);
			if (ElementRevisionForm.CheckRevision(revision, true))
			{
				repositoryReference.NewRevision = revision;
			}
			else
			{
				textBoxNewRevision.Text = repositoryReference.NewRevision.DisplayRevision;	
				textBoxNewRevision.Focus();
			}

		}

		private void checkBoxUpdate_CheckedChanged(object sender, EventArgs e)
		{
			// The revision inputs follow the checkbox, and CheckChanged is raised only when
			// someone has subscribed.
			textBoxNewRevision.Enabled = Checked;
			buttonEdit.Enabled = Checked;

			if (CheckChanged != null)
			{
				CheckChanged(this, e);
			}
		}

		public bool Checked
		{
			get
			{
				return checkBoxUpdate.Checked;
			}
			set
			{
				checkBoxUpdate.Checked = value;
			}
		}

		/// <summary>
		/// Setting this does nothing for a reference without document data, so such a row never
		/// shows as selected. Only Label and PictureBox children are recoloured; the checkbox, text
		/// box and button keep their colours.
		/// </summary>
		public bool Selected
		{
			get
			{
				return selected;
			}
			set
			{
				// can only select if reference available
				if (repositoryReference.DocumentData == null)
				{
					return;
				}

				if (selected != value)
				{
					selected = value;
					foreach (Control control in Controls)
					{
						if (control is Label || control is PictureBox)
						{
							control.BackColor = selected ? SystemColors.Highlight : SystemColors.Window;
							control.ForeColor = selected ? SystemColors.HighlightText : SystemColors.WindowText;
							control.Invalidate();
						}
					}
				}
			}
		}

		private ElementRevisionForm ElementRevisionForm
		{
			get
			{
				if (elementRevisionForm == null)
				{
					// Create new form
					elementRevisionForm = new ElementRevisionForm();
					// If the reference is neither of these two types, the form is created without
					// an Init call.
					if (repositoryReference is RepositoryElementReference)
					{
						elementRevisionForm.Init((RepositoryElementReference)repositoryReference);
					}
					else if (repositoryReference is RepositoryRelDocReference)
					{
						elementRevisionForm.Init((RepositoryRelDocReference)repositoryReference);
					}
				}
				return elementRevisionForm;
			}
		}

		/// <summary>
		/// Forwarded so that a parent's Click handler also sees clicks on the child labels and
		/// pictures.
		/// </summary>
		private void ReferenceControl_Click(object sender, EventArgs e)
		{
			// pass click event to parent
			this.OnClick(e);
		}
	}

}
