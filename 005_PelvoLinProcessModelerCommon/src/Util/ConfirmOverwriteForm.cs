/*
 * Dialog that asks whether to replace a file. Yes and Yes to All both close it with
 * DialogResult.Yes, while No and Cancel return their own results. The caller tells the two Yes
 * buttons apart by reading YesToAll after the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Localization;

namespace PelvoLin.ProcessModeler.Common.Util
{
	public class ConfirmOverwriteForm : System.Windows.Forms.Form, ILocalizableForm
	{
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonNo;
		private System.Windows.Forms.Button buttonYesToAll;
		private System.Windows.Forms.Button buttonYes;
		private System.Windows.Forms.Label labelReplace;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Set only by the Yes to All click handler, so it stays false however else the dialog is
		/// closed.
		/// </summary>
		private bool yesToAll = false;
	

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

		#region Code généré par le Concepteur Windows Form
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfirmOverwriteForm));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonNo = new System.Windows.Forms.Button();
            this.buttonYesToAll = new System.Windows.Forms.Button();
            this.buttonYes = new System.Windows.Forms.Button();
            this.labelReplace = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            // 
            // buttonNo
            // 
            resources.ApplyResources(this.buttonNo, "buttonNo");
            this.buttonNo.DialogResult = System.Windows.Forms.DialogResult.No;
            this.buttonNo.Name = "buttonNo";
            // 
            // buttonYesToAll
            // 
            resources.ApplyResources(this.buttonYesToAll, "buttonYesToAll");
            this.buttonYesToAll.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.buttonYesToAll.Name = "buttonYesToAll";
            this.buttonYesToAll.Click += new System.EventHandler(this.buttonYesToAll_Click);
            // 
            // buttonYes
            // 
            resources.ApplyResources(this.buttonYes, "buttonYes");
            this.buttonYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.buttonYes.Name = "buttonYes";
            // 
            // labelReplace
            // 
            resources.ApplyResources(this.labelReplace, "labelReplace");
            this.labelReplace.Name = "labelReplace";
            // 
            // ConfirmOverwriteForm
            // 
            this.AcceptButton = this.buttonYes;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.labelReplace);
            this.Controls.Add(this.buttonYes);
            this.Controls.Add(this.buttonYesToAll);
            this.Controls.Add(this.buttonNo);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfirmOverwriteForm";
            this.ResumeLayout(false);

		}
		#endregion

		public ConfirmOverwriteForm(string fileName, System.Drawing.Icon icon)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.Icon = icon;
			FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());
			// Runs after localization, so the label's current text acts as the format template and
			// its {0} receives fileName.
			labelReplace.Text = string.Format(labelReplace.Text, fileName);
		}

		public string ResourceManagerBaseName
		{
			get
			{
				return "PelvoLin.ProcessModeler.Common.Util.Resources.ConfirmOverwriteForm";
			}
		}

		public IContainer Components
		{
			get
			{
				return components;
			}
		}

		/// <summary>
		/// Replaces the whole label text, including the text formatted in the constructor.
		/// </summary>
		public string FileName
		{
			set
			{
				labelReplace.Text = value;
			}
		}

		public bool YesToAll
		{
			get
			{
				return yesToAll;
			}
		}

		private void buttonYesToAll_Click(object sender, System.EventArgs e)
		{
			yesToAll = true;
			// The flag is set before closing, so YesToAll is already true when the caller sees
			// DialogResult.Yes.
			this.Close();
		}
	}
}
