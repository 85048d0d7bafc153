// Replaces the cell controllers of the SourceGrid grid (SourceGrid.Cells.Controllers): objects that a
// cell (or the grid) holds and that the grid calls on mouse, keyboard, focus and value events of the
// cell; CustomEvents turns them into .NET events, Button raises Executed on a click, MouseCursor
// shows a cursor over the cell and ToolTipText shows the cell's tooltip.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SourceGrid.Cells.Controllers
{
	public interface IController
	{
		void OnMouseDown(CellContext sender, MouseEventArgs e);
		void OnMouseUp(CellContext sender, MouseEventArgs e);
		void OnMouseEnter(CellContext sender, EventArgs e);
		void OnMouseLeave(CellContext sender, EventArgs e);
		/// <summary>A click; e is the MouseEventArgs of the click.</summary>
		void OnClick(CellContext sender, EventArgs e);
		void OnDoubleClick(CellContext sender, EventArgs e);
		void OnKeyPress(CellContext sender, KeyPressEventArgs e);
		void OnFocusEntered(CellContext sender, EventArgs e);
		void OnFocusLeft(CellContext sender, EventArgs e);
		void OnValueChanged(CellContext sender, EventArgs e);
		bool CanReceiveFocus(CellContext sender, EventArgs e);
	}

	/// <summary>A controller that does nothing; derived controllers override what they handle.</summary>
	public class ControllerBase : IController
	{
		public virtual void OnMouseDown(CellContext sender, MouseEventArgs e) { }
		public virtual void OnMouseUp(CellContext sender, MouseEventArgs e) { }
		public virtual void OnMouseEnter(CellContext sender, EventArgs e) { }
		public virtual void OnMouseLeave(CellContext sender, EventArgs e) { }
		public virtual void OnClick(CellContext sender, EventArgs e) { }
		public virtual void OnDoubleClick(CellContext sender, EventArgs e) { }
		public virtual void OnKeyPress(CellContext sender, KeyPressEventArgs e) { }
		public virtual void OnFocusEntered(CellContext sender, EventArgs e) { }
		public virtual void OnFocusLeft(CellContext sender, EventArgs e) { }
		public virtual void OnValueChanged(CellContext sender, EventArgs e) { }

		public virtual bool CanReceiveFocus(CellContext sender, EventArgs e)
		{
			return true;
		}
	}

	/// <summary>The controllers of a cell or of the grid, called in the order they were added.</summary>
	public class ControllerContainer
	{
		private readonly List<IController> controllers = new List<IController>();

		public void AddController(IController controller)
		{
			controllers.Add(controller);
		}

		// A copy is walked, so that a controller may add controllers while it runs.
		private IController[] All
		{
			get { return controllers.ToArray(); }
		}

		public void OnMouseDown(CellContext sender, MouseEventArgs e) { foreach (IController c in All) c.OnMouseDown(sender, e); }
		public void OnMouseUp(CellContext sender, MouseEventArgs e) { foreach (IController c in All) c.OnMouseUp(sender, e); }
		public void OnMouseEnter(CellContext sender, EventArgs e) { foreach (IController c in All) c.OnMouseEnter(sender, e); }
		public void OnMouseLeave(CellContext sender, EventArgs e) { foreach (IController c in All) c.OnMouseLeave(sender, e); }
		public void OnClick(CellContext sender, EventArgs e) { foreach (IController c in All) c.OnClick(sender, e); }
		public void OnDoubleClick(CellContext sender, EventArgs e) { foreach (IController c in All) c.OnDoubleClick(sender, e); }
		public void OnKeyPress(CellContext sender, KeyPressEventArgs e) { foreach (IController c in All) c.OnKeyPress(sender, e); }
		public void OnFocusEntered(CellContext sender, EventArgs e) { foreach (IController c in All) c.OnFocusEntered(sender, e); }
		public void OnFocusLeft(CellContext sender, EventArgs e) { foreach (IController c in All) c.OnFocusLeft(sender, e); }
		public void OnValueChanged(CellContext sender, EventArgs e) { foreach (IController c in All) c.OnValueChanged(sender, e); }

		/// <summary>
		/// True if there is a cell and every controller of this container and of the cell lets it take
		/// the focus.
		/// </summary>
		public bool CanReceiveFocus(CellContext sender, EventArgs e)
		{
			if (sender.Cell == null)
			{
				return false;
			}
			foreach (IController controller in All)
			{
				if (!controller.CanReceiveFocus(sender, e))
				{
					return false;
				}
			}
			return sender.Cell.Controller == this || sender.Cell.Controller.CanReceiveFocus(sender, e);
		}
	}

	/// <summary>Raises ValueChanged and KeyPress for the cell; the sender is the CellContext.</summary>
	public class CustomEvents : ControllerBase
	{
		public event EventHandler ValueChanged;

		public event KeyPressEventHandler KeyPress;

		public override void OnValueChanged(CellContext sender, EventArgs e)
		{
			base.OnValueChanged(sender, e);
			if (ValueChanged != null)
			{
				ValueChanged(sender, e);
			}
		}

		public override void OnKeyPress(CellContext sender, KeyPressEventArgs e)
		{
			base.OnKeyPress(sender, e);
			if (KeyPress != null)
			{
				KeyPress(sender, e);
			}
		}
	}

	/// <summary>Makes the cell work as a button: a click raises Executed.</summary>
	public class Button : ControllerBase
	{
		public event EventHandler Executed;

		public override void OnClick(CellContext sender, EventArgs e)
		{
			base.OnClick(sender, e);
			if (Executed != null)
			{
				Executed(sender, e);
			}
		}
	}

	/// <summary>Shows its cursor while the mouse is over the cell.</summary>
	public class MouseCursor : ControllerBase
	{
		public static readonly MouseCursor Hand = new MouseCursor(Cursors.Hand);

		private readonly Cursor cursor;

		public MouseCursor(Cursor cursor)
		{
			this.cursor = cursor;
		}

		public override void OnMouseEnter(CellContext sender, EventArgs e)
		{
			base.OnMouseEnter(sender, e);
			sender.Grid.Cursor = cursor;
		}

		public override void OnMouseLeave(CellContext sender, EventArgs e)
		{
			base.OnMouseLeave(sender, e);
			sender.Grid.Cursor = Cursors.Default;
		}
	}

	/// <summary>Shows the cell's ToolTipText while the mouse is over the cell.</summary>
	public class ToolTipText : ControllerBase
	{
		public override void OnMouseEnter(CellContext sender, EventArgs e)
		{
			base.OnMouseEnter(sender, e);
			Cell cell = sender.Cell as Cell;
			if (cell != null && !string.IsNullOrEmpty(cell.ToolTipText))
			{
				sender.Grid.ShowToolTip(cell.ToolTipText);
			}
		}

		public override void OnMouseLeave(CellContext sender, EventArgs e)
		{
			base.OnMouseLeave(sender, e);
			sender.Grid.ShowToolTip(sender.Grid.ToolTipText);
		}
	}
}
