// Replaces the cells of the SourceGrid grid (SourceGrid.Cells.ICellVirtual, SourceGrid.Cells.Cell and
// SourceGrid.Cells.Virtual.CellVirtual): a cell has its editor, its view (how it is drawn), its models
// (extra data such as a button) and its controllers (what it does on mouse, keys, focus and value
// changes); a Cell keeps its own value and its place in the grid.
using System;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Editors;
using SourceGrid.Cells.Models;
using SourceGrid.Cells.Views;

namespace SourceGrid.Cells
{
	public interface ICellVirtual
	{
		EditorBase Editor { get; }

		IView View { get; }

		ModelContainer Model { get; }

		ControllerContainer Controller { get; }

		object GetValue(CellContext context);

		void SetValue(CellContext context, object value);

		/// <summary>The text shown for the value: the editor's display text if there is an editor.</summary>
		string GetDisplayText(CellContext context);
	}

	/// <summary>
	/// A cell placed in a Grid that keeps its value. Setting Value raises the controllers'
	/// OnValueChanged and redraws the cell.
	/// </summary>
	public class Cell : Virtual.CellVirtual
	{
		private object value;
		private int columnSpan = 1;

		public Cell()
		{
		}

		public object Value
		{
			get { return value; }
			set
			{
				this.value = value;
				CellContext context = Context;
				Controller.OnValueChanged(context, EventArgs.Empty);
				if (Grid != null)
				{
					Grid.InvalidateCell(context.Position);
				}
			}
		}

		public override object GetValue(CellContext context)
		{
			return value;
		}

		public override void SetValue(CellContext context, object value)
		{
			Value = value;
		}

		/// <summary>The grid the cell is placed in (null before).</summary>
		public GridVirtual Grid { get; internal set; }

		/// <summary>The row the cell is placed in; its Index is -1 once the row was removed.</summary>
		public RowInfo Row { get; internal set; }

		public ColumnInfo Column { get; internal set; }

		/// <summary>How many columns the cell covers, its own included.</summary>
		public int ColumnSpan
		{
			get { return columnSpan; }
			set
			{
				columnSpan = Math.Max(1, value);
				if (Grid != null)
				{
					Grid.Invalidate();
				}
			}
		}

		/// <summary>The positions the cell covers.</summary>
		public Range Range
		{
			get
			{
				if (Row == null || Column == null)
				{
					return new Range(Position.Empty, Position.Empty);
				}
				return new Range(new Position(Row.Index, Column.Index), new Position(Row.Index, Column.Index + columnSpan - 1));
			}
		}

		/// <summary>Shown while the mouse rests on the cell when the cell has a ToolTipText controller.</summary>
		public string ToolTipText { get; set; }

		private CellContext Context
		{
			get
			{
				return new CellContext(Grid, Row != null && Row.Index >= 0 ? Range.Start : Position.Empty, this);
			}
		}

		/// <summary>Cancels an edit that is open on this cell (its row is being removed).</summary>
		internal void CancelOpenEdit()
		{
			if (Editor != null && Editor.IsEditing && Editor.EditCell.Cell == this)
			{
				Editor.InternalEndEdit(true);
			}
		}
	}
}

namespace SourceGrid.Cells.Virtual
{
	/// <summary>
	/// A cell that reads and writes its value through the context, so that one cell object can stand
	/// for many positions of a grid.
	/// </summary>
	public abstract class CellVirtual : ICellVirtual
	{
		private static readonly IView defaultView = new Views.Cell();

		private readonly ModelContainer model = new ModelContainer();
		private readonly ControllerContainer controller = new ControllerContainer();
		private IView view = defaultView;

		public EditorBase Editor { get; set; }

		/// <summary>How the cell is drawn; never null (a plain cell view by default).</summary>
		public IView View
		{
			get { return view; }
			set { view = value ?? defaultView; }
		}

		public ModelContainer Model
		{
			get { return model; }
		}

		public ControllerContainer Controller
		{
			get { return controller; }
		}

		public void AddController(IController controller)
		{
			this.controller.AddController(controller);
		}

		public abstract object GetValue(CellContext context);

		public abstract void SetValue(CellContext context, object value);

		public virtual string GetDisplayText(CellContext context)
		{
			object value = GetValue(context);
			if (Editor != null)
			{
				return Editor.ValueToDisplayString(value);
			}
			return value == null ? string.Empty : value.ToString();
		}
	}
}

namespace SourceGrid.Cells.Models
{
	/// <summary>Extra data of a cell that its view or controllers look up by type.</summary>
	public interface IModel
	{
	}

	public class ModelContainer
	{
		private readonly System.Collections.Generic.List<IModel> models = new System.Collections.Generic.List<IModel>();

		public void AddModel(IModel model)
		{
			models.Add(model);
		}

		/// <summary>The first model of the type (or implementing it), or null.</summary>
		public IModel FindModel(Type type)
		{
			foreach (IModel model in models)
			{
				if (type.IsInstanceOfType(model))
				{
					return model;
				}
			}
			return null;
		}
	}
}
