// Replaces the cell editors of the SourceGrid grid (SourceGrid.Cells.Editors): an editor is the
// validator of a cell's value and owns an edit control that it places over the cell while editing;
// ending the edit writes the edited value into the cell (which raises the controllers'
// OnValueChanged). TextBox, ComboBox and TextBoxButton use the DevAge controls; Factory picks an
// editor for a value type.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DevAge.ComponentModel.Validator;
using DevAge.Windows.Forms;

namespace SourceGrid.Cells.Editors
{
	public abstract class EditorBase : ValidatorBase
	{
		private System.Windows.Forms.Control control;
		private CellContext editCell;
		private bool isEditing;
		private bool ending;

		protected EditorBase(Type type) : base(type)
		{
			EditableMode = EditableMode.DoubleClick | EditableMode.AnyKey;
		}

		/// <summary>What opens the editor (besides F2 and StartEdit calls).</summary>
		public EditableMode EditableMode { get; set; }

		public bool IsEditing
		{
			get { return isEditing; }
		}

		/// <summary>The cell being edited.</summary>
		internal CellContext EditCell
		{
			get { return editCell; }
		}

		/// <summary>The edit control, made at its first use.</summary>
		public System.Windows.Forms.Control Control
		{
			get
			{
				if (control == null)
				{
					control = CreateControl();
					control.Visible = false;
					control.Leave += new EventHandler(ControlLeave);
					HookKeys(control);
				}
				return control;
			}
		}

		protected abstract System.Windows.Forms.Control CreateControl();

		/// <summary>The value in the edit control.</summary>
		public abstract object GetEditedValue();

		/// <summary>Puts the cell's value into the edit control.</summary>
		public abstract void SetEditValue(object editValue);

		/// <summary>Passes a typed character to the open edit control (the key that opened it).</summary>
		public virtual void SendCharToEditor(char key)
		{
		}

		/// <summary>Called when the edit starts, after the value was put into the control and before it is shown.</summary>
		protected virtual void OnStartingEdit(CellContext cellContext, System.Windows.Forms.Control editorControl)
		{
		}

		/// <summary>
		/// Writes the edited value into the cell if it is valid; the editor stays open. False if not
		/// editing or the value is not valid.
		/// </summary>
		public bool ApplyEdit()
		{
			if (!isEditing)
			{
				return false;
			}
			object value = GetEditedValue();
			if (!IsValidValue(value))
			{
				Control.ForeColor = Color.Red;
				return false;
			}
			Control.ForeColor = SystemColors.WindowText;
			editCell.Value = value;
			return true;
		}

		internal bool InternalStartEdit(CellContext context)
		{
			if (isEditing)
			{
				if (editCell.Cell == context.Cell && editCell.Position == context.Position)
				{
					return true;
				}
				if (!InternalEndEdit(false))
				{
					return false;
				}
			}
			GridVirtual grid = context.Grid;
			System.Windows.Forms.Control editor = Control;
			if (editor.Parent != grid)
			{
				grid.Controls.Add(editor);
			}
			editCell = context;
			isEditing = true;
			grid.EditingStarted(this);
			editor.ForeColor = SystemColors.WindowText;
			SetEditValue(context.Value);
			OnStartingEdit(context, editor);
			editor.Bounds = grid.GetEditorBounds(context.Position);
			editor.Visible = true;
			editor.BringToFront();
			editor.Focus();
			return true;
		}

		internal bool InternalEndEdit(bool cancel)
		{
			if (!isEditing || ending)
			{
				return true;
			}
			ending = true;
			try
			{
				if (!cancel && !ApplyEdit())
				{
					return false;
				}
			}
			finally
			{
				ending = false;
			}
			if (!isEditing)
			{
				return true;
			}
			CellContext context = editCell;
			bool hadFocus = control.ContainsFocus;
			isEditing = false;
			editCell = new CellContext();
			context.Grid.EditingEnded(this);
			control.Visible = false;
			if (hadFocus)
			{
				context.Grid.Focus();
			}
			context.Grid.InvalidateCell(context.Position);
			return true;
		}

		private void HookKeys(System.Windows.Forms.Control target)
		{
			target.KeyDown += new KeyEventHandler(ControlKeyDown);
			foreach (System.Windows.Forms.Control child in target.Controls)
			{
				HookKeys(child);
			}
		}

		// Enter keeps the edited value, Escape drops it.
		private void ControlKeyDown(object sender, KeyEventArgs e)
		{
			if (!isEditing)
			{
				return;
			}
			if (e.KeyCode == Keys.Return)
			{
				e.Handled = true;
				InternalEndEdit(false);
			}
			else if (e.KeyCode == Keys.Escape)
			{
				e.Handled = true;
				InternalEndEdit(true);
			}
		}

		// Moving the focus elsewhere in the form ends the edit; a value that is not valid is dropped.
		private void ControlLeave(object sender, EventArgs e)
		{
			if (isEditing && !InternalEndEdit(false))
			{
				InternalEndEdit(true);
			}
		}
	}

	/// <summary>Edits the value as text.</summary>
	public class TextBox : EditorBase
	{
		public TextBox(Type type) : base(type)
		{
		}

		public new DevAgeTextBox Control
		{
			get { return (DevAgeTextBox)base.Control; }
		}

		protected override System.Windows.Forms.Control CreateControl()
		{
			DevAgeTextBox textBox = new DevAgeTextBox();
			textBox.Validator = this;
			return textBox;
		}

		public override object GetEditedValue()
		{
			return Control.Value;
		}

		public override void SetEditValue(object editValue)
		{
			Control.Value = editValue;
			Control.SelectAll();
		}

		public override void SendCharToEditor(char key)
		{
			Control.Text = key.ToString();
			Control.SelectionStart = Control.Text.Length;
		}
	}

	/// <summary>Edits the value by choosing one of the standard values (or typing one, unless they are exclusive).</summary>
	public class ComboBox : EditorBase
	{
		private readonly ICollection standardValues;
		private readonly bool standardValuesExclusive;

		public ComboBox(Type type, ICollection standardValues, bool standardValuesExclusive) : base(type)
		{
			this.standardValues = standardValues;
			this.standardValuesExclusive = standardValuesExclusive;
		}

		public new DevAgeComboBox Control
		{
			get { return (DevAgeComboBox)base.Control; }
		}

		protected override System.Windows.Forms.Control CreateControl()
		{
			DevAgeComboBox comboBox = new DevAgeComboBox();
			comboBox.Validator = this;
			comboBox.DropDownStyle = standardValuesExclusive ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
			return comboBox;
		}

		public override object GetEditedValue()
		{
			return Control.Value;
		}

		/// <summary>Lists the standard values by their current display texts and selects the value.</summary>
		public override void SetEditValue(object editValue)
		{
			Control.LoadItems(standardValues);
			Control.Value = editValue;
		}

		public override void SendCharToEditor(char key)
		{
			if (Control.DropDownStyle != ComboBoxStyle.DropDownList)
			{
				Control.Text = key.ToString();
				Control.SelectionStart = Control.Text.Length;
			}
		}
	}

	/// <summary>Edits the value as text, with a button that raises the control's DialogOpen.</summary>
	public class TextBoxButton : EditorBase
	{
		public TextBoxButton(Type type) : base(type)
		{
		}

		public new DevAgeTextBoxButton Control
		{
			get { return (DevAgeTextBoxButton)base.Control; }
		}

		protected override System.Windows.Forms.Control CreateControl()
		{
			DevAgeTextBoxButton textBoxButton = new DevAgeTextBoxButton();
			textBoxButton.Validator = this;
			return textBoxButton;
		}

		public override object GetEditedValue()
		{
			return Control.Value;
		}

		public override void SetEditValue(object editValue)
		{
			Control.Value = editValue;
			Control.TextBox.SelectAll();
		}

		public override void SendCharToEditor(char key)
		{
			if (Control.TextBox.Enabled)
			{
				Control.TextBox.Text = key.ToString();
				Control.TextBox.SelectionStart = Control.TextBox.Text.Length;
			}
		}
	}

	/// <summary>Picks the editor for a value type.</summary>
	public static class Factory
	{
		/// <summary>A combo box of the values for bool and enums, a text box for every other type.</summary>
		public static EditorBase Create(Type type)
		{
			if (type == typeof(bool))
			{
				return new ComboBox(type, new object[] { true, false }, true);
			}
			if (type.IsEnum)
			{
				return new ComboBox(type, Enum.GetValues(type), true);
			}
			return new TextBox(type);
		}
	}
}
