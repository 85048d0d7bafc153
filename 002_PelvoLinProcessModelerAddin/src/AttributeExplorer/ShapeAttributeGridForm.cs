using System;
using System.Drawing;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
	/// <summary>
	/// Pop-up of a shape's button overlay that shows the attributes of the shape's object. It
	/// opens with the grid state it was last closed with (expanded nodes, scroll position, size)
	/// and hands the new state out by AttributeGridState; it closes like every shape pop-up once
	/// the cursor stays away, but not while an attribute is being edited.
	/// </summary>
	public class ShapeAttributeGridForm : ShapeForm
	{
		private BPMNObjectAttributeGrid attributeGrid;
		private AttributeGridState attributeGridState;

		public ShapeAttributeGridForm(BPMNObject bpmnObject, AttributeGridState attributeGridState, VisibleVisioDocument visibleVisioDocument)
		{
			this.attributeGridState = attributeGridState ?? new AttributeGridState();
			InitializeComponent();

			Text = GetAttributGridObjectText(bpmnObject);
			if (!this.attributeGridState.FormSize.IsEmpty)
			{
				Size = this.attributeGridState.FormSize;
			}

			attributeGrid.VisibleVisioDocument = visibleVisioDocument;
			attributeGrid.ExternalDialogOpen += new ExternalDialogOpenEventHandler(ExternalDialogOpen);
			attributeGrid.ExternalDialogClose += new ExternalDialogCloseEventHandler(ExternalDialogClose);
			attributeGrid.AfterGoToElement += new AfterGoToElementEventHandler(attributeGrid_AfterGoToElement);
			attributeGrid.Load(bpmnObject, this.attributeGridState.NodeStates);
		}

		private void InitializeComponent()
		{
			this.attributeGrid = new BPMNObjectAttributeGrid();
			this.SuspendLayout();

			this.attributeGrid.Name = "attributeGrid";
			this.attributeGrid.MouseMove += new MouseEventHandler(this.ShapeAttributeGridForm_MouseMove);

			this.ClientSize = new Size(320, 360);
			this.Controls.Add(this.attributeGrid);
			this.Name = "ShapeAttributeGridForm";
			this.ShowInTaskbar = false;
			this.Resize += new EventHandler(this.ShapeAttributeGridForm_Resize);
			this.MouseMove += new MouseEventHandler(this.ShapeAttributeGridForm_MouseMove);
			this.Controls.SetChildIndex(this.attributeGrid, 0);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The grid state at closing: the expanded nodes of the sections, the scroll position and
		/// the size of the pop-up.
		/// </summary>
		public AttributeGridState AttributeGridState
		{
			get { return attributeGridState; }
		}

		/// <summary>
		/// The caption of an object's attributes: its kind and its name.
		/// </summary>
		public static string GetAttributGridObjectText(BPMNObject bpmnObject)
		{
			if (bpmnObject == null)
			{
				return string.Empty;
			}
			return bpmnObject.IsUnnamed() ? bpmnObject.LocalizedName : bpmnObject.LocalizedName + ": " + bpmnObject.DisplayText;
		}

		protected override bool CanClose
		{
			get { return attributeGrid.CanClose; }
		}

		protected override Control GetClientControl()
		{
			return attributeGrid;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!attributeGridState.ScrollPosition.IsEmpty)
			{
				Point position = attributeGridState.ScrollPosition;
				attributeGrid.HScrollBar.Value = Math.Max(attributeGrid.HScrollBar.Minimum, Math.Min(attributeGrid.HScrollBar.Maximum, position.X));
				attributeGrid.VScrollBar.Value = Math.Max(attributeGrid.VScrollBar.Minimum, Math.Min(attributeGrid.VScrollBar.Maximum, position.Y));
			}
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing(e);
			if (!e.Cancel)
			{
				attributeGridState.NodeStates = attributeGrid.CreateNodeStates();
				attributeGridState.ScrollPosition = new Point(attributeGrid.HScrollBar.Value, attributeGrid.VScrollBar.Value);
				attributeGridState.FormSize = Size;
			}
		}

		private void attributeGrid_AfterGoToElement(BPMNElement bpmnElement)
		{
			Close();
		}

		private void ShapeAttributeGridForm_Resize(object sender, EventArgs e)
		{
			ResizeBorders();
			attributeGrid.Bounds = ClientRect;
		}

		private void ShapeAttributeGridForm_MouseMove(object sender, MouseEventArgs e)
		{
			ExternalDialogClose(false, false);
		}
	}
}
