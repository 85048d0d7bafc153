/*
 * Shows one implementation element as a row made of a type label, a name label, an icon with a
 * tooltip and a detail button. Init binds an element or clears the row, then UpdateColor colours
 * the row by the element's AssignState. The detail button and a double-click on the icon both open
 * the element's XML in a modal XmlViewerForm. When the control is resized, the width left over
 * beside the icon and labelButton is split evenly between the type and name labels.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Interchange;
using PelvoLin.ProcessModeler.Addin.Util;

namespace PelvoLin.ProcessModeler.Addin.Interchange
{
	public class ImplementationElementControl : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buttonDetail;
		private System.Windows.Forms.PictureBox pictureBoxIcon;
		private System.Windows.Forms.Label labelButton;
		private System.Windows.Forms.Label labelType;
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.ToolTip toolTip;
		private ImplementationElement implementationElement;

		public ImplementationElementControl()
		{
			// Dieser Aufruf ist für den Windows Form-Designer erforderlich.
			InitializeComponent();
			// With a null element, the row starts empty: no icon, empty labels and a disabled
			// detail button.
			Init(null);
		}

		public ImplementationElementControl(ImplementationElement implementationElement)
		{
			// Dieser Aufruf ist für den Windows Form-Designer erforderlich.
			InitializeComponent();
			Init(implementationElement);
		}

		/// <summary>
		/// Touches the child controls, so it must run after InitializeComponent. A null element
		/// puts the row into the empty state. UpdateColor runs last so that the colours follow the
		/// newly bound element.
		/// </summary>
		public void Init(ImplementationElement implementationElement)
		{
			this.implementationElement = implementationElement;
			if (implementationElement == null)
			{
				labelType.Text = string.Empty;
				labelName.Text = string.Empty;
				pictureBoxIcon.Image = null;
				toolTip.SetToolTip(pictureBoxIcon, string.Empty);
				buttonDetail.Enabled = false;
			}
			else
			{
				labelType.Text = implementationElement.Type;
				labelName.Text = implementationElement.Name;
				pictureBoxIcon.Image = implementationElement.Image;
				// The same ToString() text becomes the XmlViewerForm title in ShowXml.
				toolTip.SetToolTip(pictureBoxIcon, implementationElement.ToString());
				buttonDetail.Enabled = true;
			}
			UpdateColor();
		}

		/// <summary> 
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		public ImplementationElement ImplementationElement
		{
			get { return this.implementationElement; }
		}

		/// <summary>
		/// Has the same effect as Init(null).
		/// </summary>
		public void Clear()
		{
			this.Init(null);
		}

		#region Vom Komponenten-Designer generierter Code
		/// <summary> 
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImplementationElementControl));
            this.buttonDetail = new System.Windows.Forms.Button();
            this.labelType = new System.Windows.Forms.Label();
            this.pictureBoxIcon = new System.Windows.Forms.PictureBox();
            this.labelButton = new System.Windows.Forms.Label();
            this.labelName = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonDetail
            // 
            this.buttonDetail.AccessibleDescription = null;
            this.buttonDetail.AccessibleName = null;
            resources.ApplyResources(this.buttonDetail, "buttonDetail");
            this.buttonDetail.BackColor = System.Drawing.SystemColors.Control;
            this.buttonDetail.BackgroundImage = null;
            this.buttonDetail.Font = null;
            this.buttonDetail.Name = "buttonDetail";
            this.toolTip.SetToolTip(this.buttonDetail, resources.GetString("buttonDetail.ToolTip"));
            this.buttonDetail.UseVisualStyleBackColor = false;
            this.buttonDetail.Click += new System.EventHandler(this.buttonDetail_Click);
            // 
            // labelType
            // 
            this.labelType.AccessibleDescription = null;
            this.labelType.AccessibleName = null;
            resources.ApplyResources(this.labelType, "labelType");
            this.labelType.BackColor = System.Drawing.SystemColors.Window;
            this.labelType.Font = null;
            this.labelType.Name = "labelType";
            this.toolTip.SetToolTip(this.labelType, resources.GetString("labelType.ToolTip"));
            this.labelType.Click += new System.EventHandler(this.ImplementationElementControl_Click);
            // 
            // pictureBoxIcon
            // 
            this.pictureBoxIcon.AccessibleDescription = null;
            this.pictureBoxIcon.AccessibleName = null;
            resources.ApplyResources(this.pictureBoxIcon, "pictureBoxIcon");
            this.pictureBoxIcon.BackColor = System.Drawing.SystemColors.Window;
            this.pictureBoxIcon.BackgroundImage = null;
            this.pictureBoxIcon.Font = null;
            this.pictureBoxIcon.ImageLocation = null;
            this.pictureBoxIcon.Name = "pictureBoxIcon";
            this.pictureBoxIcon.TabStop = false;
            this.toolTip.SetToolTip(this.pictureBoxIcon, resources.GetString("pictureBoxIcon.ToolTip"));
            this.pictureBoxIcon.DoubleClick += new System.EventHandler(this.pictureBoxIcon_DoubleClick);
            // 
            // labelButton
            // 
            this.labelButton.AccessibleDescription = null;
            this.labelButton.AccessibleName = null;
            resources.ApplyResources(this.labelButton, "labelButton");
            this.labelButton.BackColor = System.Drawing.SystemColors.Window;
            this.labelButton.Font = null;
            this.labelButton.Name = "labelButton";
            this.toolTip.SetToolTip(this.labelButton, resources.GetString("labelButton.ToolTip"));
            // 
            // labelName
            // 
            this.labelName.AccessibleDescription = null;
            this.labelName.AccessibleName = null;
            resources.ApplyResources(this.labelName, "labelName");
            this.labelName.BackColor = System.Drawing.SystemColors.Window;
            this.labelName.Font = null;
            this.labelName.Name = "labelName";
            this.toolTip.SetToolTip(this.labelName, resources.GetString("labelName.ToolTip"));
            // 
            // ImplementationElementControl
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BackgroundImage = null;
            this.Controls.Add(this.buttonDetail);
            this.Controls.Add(this.labelButton);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.pictureBoxIcon);
            this.Controls.Add(this.labelType);
            this.Font = null;
            this.Name = "ImplementationElementControl";
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.SizeChanged += new System.EventHandler(this.ImplementationElementControl_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		private void buttonDetail_Click(object sender, System.EventArgs e)
		{
			ShowXml();
		}

		private void pictureBoxIcon_DoubleClick(object sender, System.EventArgs e)
		{
			ShowXml();
		}

		private void ShowXml()
		{
			// The detail button is disabled without an element, but a double-click on the icon
			// still reaches this point, so the guard keeps it from doing anything.
			if (implementationElement != null)
			{
				XmlViewerForm form = new XmlViewerForm();
				form.Init(implementationElement.XmlElement, implementationElement.ToString());
				form.ShowDialog();
			}
		}

		/// <summary>
		/// Public so callers can recolour the row after the element's AssignState changes, without
		/// binding it again. With no element, or a state outside the three cases below, the colours
		/// stay gray on black.
		/// </summary>
		public void UpdateColor()
		{
			Color border = Color.Gray;
			Color font = Color.Black;
			if (implementationElement != null)
				switch (implementationElement.AssignState)
				{
					case AssignState.Unassigned:
						border = SystemColors.Control;
						font = Color.Black;
						break;
					case AssignState.Assigned:
						border = Color.Honeydew;
						font = Color.Black;
						break;
					case AssignState.AssignedFix:
						border = Color.White;
						font = Color.Black;
						break;
				}
			foreach (Control control in this.Controls)
			{
				// Only labels and the picture box are recoloured; the detail button keeps its own
				// control colour.
				if (control is Label || control is PictureBox)
				{
					control.BackColor = border;
					control.ForeColor = font;
					control.Invalidate();
				}
			}
		}

		private void ImplementationElementControl_Click(object sender, System.EventArgs e)
		{
			// Passes clicks on labelType on as the control's own Click event; no other child is
			// wired to this handler.
			this.OnClick(e);
		}

		private void ImplementationElementControl_SizeChanged(object sender, System.EventArgs e)
		{
			// Example: Width 400, icon 32 and labelButton 24 give (400-32-24)/2 = 172 for each
			// label. Integer division drops an odd pixel. labelName is then placed directly after
			// labelType.
			int width = (this.Width - this.pictureBoxIcon.Width - this.labelButton.Width) / 2;
			this.labelType.Width = width;
			this.labelName.Width = width;
			this.labelName.Left = this.labelType.Left + this.labelType.Width;
		}
	}
}
