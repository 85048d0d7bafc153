using System;
using System.Windows.Forms;

using SourceGrid;
using SourceGrid.Cells.Controllers;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Controllers
{
	/// <summary>
	/// Controller of a cell drawn with a button view: a click on the button raises ButtonClick, a
	/// click elsewhere in the cell CellClick; a double-click raises CellDoubleClick.
	/// </summary>
	public class Button : ControllerBase
	{
		public event EventHandler ButtonClick;

		public event EventHandler CellClick;

		public event EventHandler CellDoubleClick;

		public override void OnClick(CellContext sender, EventArgs e)
		{
			base.OnClick(sender, e);

			Views.Button view = sender.Cell.View as Views.Button;
			MouseEventArgs mouseEventArgs = e as MouseEventArgs;
			if (view != null && mouseEventArgs != null && view.ButtonHitTest(sender, mouseEventArgs))
			{
				OnButtonClick(sender, e);
			}
			else
			{
				OnCellClick(sender, e);
			}
		}

		public override void OnDoubleClick(CellContext sender, EventArgs e)
		{
			base.OnDoubleClick(sender, e);
			OnCellDoubleClick(sender, e);
		}

		protected virtual void OnButtonClick(CellContext sender, EventArgs e)
		{
			if (ButtonClick != null)
			{
				ButtonClick(sender, e);
			}
		}

		protected virtual void OnCellClick(CellContext sender, EventArgs e)
		{
			if (CellClick != null)
			{
				CellClick(sender, e);
			}
		}

		protected virtual void OnCellDoubleClick(CellContext sender, EventArgs e)
		{
			if (CellDoubleClick != null)
			{
				CellDoubleClick(sender, e);
			}
		}
	}
}
