/*
 * Fading form that lists a provider's diagram violations in a ViolationListControl sized to fill
 * the client area. The provider is set in the constructor and its violations are loaded in OnLoad.
 * Mouse movement over the form or the list restarts the inherited close timer.
 */
using System.Drawing;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Addin.AttributeExplorer;


namespace PelvoLin.ProcessModeler.Addin.Validation
{
	public class ShapeViolationListForm : ShapeForm
	{
		#region private members
		
		private System.ComponentModel.IContainer components = null;
		private ViolationListControl violationListControl;
		#endregion

		#region constructor
				
		/// <summary>
		/// violationProvider must not be null: its Caption is read right after it is handed to the
		/// list.
		/// </summary>
		public ShapeViolationListForm(IViolationProvider violationProvider)
		{
			InitializeComponent();			
			violationListControl.ViolationProvider = violationProvider;
			
			this.Text = violationProvider.Caption;
		}

		#endregion		

		#region help methods

		private void ShapeViolationListForm_Resize(object sender, System.EventArgs e)
		{
			ResizeBorders();
			// ResizeBorders runs first so ClientRect reflects the new size before the list is
			// fitted to it.
			violationListControl.Bounds = base.ClientRect;
			violationListControl.Refresh();
		}

		#endregion		

		#region load and mouse handling

		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
			// Violations are read through the provider set on the list in the constructor, after
			// the base load has run.
			violationListControl.AddSyntaxViolations(violationListControl.ViolationProvider.DiagramViolations());			
			violationListControl.UpdateColumnSize();
		}

		private void ShapeViolationListForm_MouseMove(object sender, MouseEventArgs e)
		{
			// Passing false for both axes leaves the cursor where it is; the call clears any saved
			// position and starts the close timer.
			base.ExternalDialogClose(false, false);
		}		
		
		#endregion

		#region overwritten methods from ShapeForm
		
		protected override Control GetClientControl()
		{
			return violationListControl;
		}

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

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShapeViolationListForm));
			this.violationListControl = new ViolationListControl();
			this.SuspendLayout();
			// 
			// violationListControl
			// 
			resources.ApplyResources(this.violationListControl, "violationListControl");
			this.violationListControl.Name = "violationListControl";
			this.violationListControl.ViolationProvider = null;
			this.violationListControl.MouseMove += new MouseEventHandler(this.ShapeViolationListForm_MouseMove);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.violationListControl);
			this.Name = "ShapeViolationListForm";
			this.ShowInTaskbar = false;
			this.TransparencyKey = System.Drawing.Color.FromArgb(((System.Byte)(239)), ((System.Byte)(165)), ((System.Byte)(62)));
			this.Resize += new System.EventHandler(ShapeViolationListForm_Resize);
			this.MouseMove += new MouseEventHandler(this.ShapeViolationListForm_MouseMove);
			this.Controls.SetChildIndex(violationListControl, 0);
			this.ResumeLayout(false);
		}		
		#endregion		
	}
}
