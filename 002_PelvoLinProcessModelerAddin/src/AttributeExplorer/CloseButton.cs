/*
 * A Windows Forms button that draws itself as a close icon, fixed to that icon's size, and reports
 * DialogResult.Cancel when clicked. It switches to the focus image whenever the mouse is over it
 * at paint time.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
	public class CloseButton : Button
	{
		public CloseButton()
		{
			InitializeComponent();
		}


		public CloseButton(System.ComponentModel.IContainer container)
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);

			InitializeComponent();

			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}


		protected override void OnPaint(PaintEventArgs pevent)

		{
			// Cursor.Position is in screen coordinates, so it is converted to client coordinates
			// before the hit test. The test runs only during a repaint.
			if (ClientRectangle.Contains(PointToClient(Cursor.Position)))
			{
				pevent.Graphics.DrawImage(SourceGridExt.VisualElements.Icons.CloseFocus, 0, 0);
			}
			else
			{
				pevent.Graphics.DrawImage(SourceGridExt.VisualElements.Icons.Close, 0, 0);
			}
		}

		/// <summary>
		/// Minimum and maximum both return the icon size and ignore assignments, which pins the
		/// button to the image's dimensions.
		/// </summary>
		public override Size MinimumSize
		{
			get
			{
				return SourceGridExt.VisualElements.Icons.Close.Size;
			}
			set
			{ }
		}

		public override Size MaximumSize
		{
			get
			{
				return SourceGridExt.VisualElements.Icons.Close.Size;
			}
			set
			{ }
		}

		#region "Component Designer generated code "

		/// <summary> 
      /// Clean up any resources being used.
      /// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		//Required by the Component Designer
		private System.ComponentModel.IContainer components;


		#endregion
		/// <summary>
		/// The container created here is the one released in Dispose.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}
	}
}
