// Replaces the edit controls of the DevAge library (DevAge.Windows.Forms) that the grid's editors
// place over a cell: a text box, a combo box and a text box with a button that opens a dialog. Each
// reads and writes a typed Value through its validator (the editor that owns it).
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DevAge.ComponentModel.Validator;

namespace DevAge.Windows.Forms
{
	/// <summary>A text box whose Value is its text converted by the validator.</summary>
	public class DevAgeTextBox : TextBox
	{
		public ValidatorBase Validator { get; set; }

		/// <summary>The text as a value of the validator's type; text that does not convert is returned as it is.</summary>
		public object Value
		{
			get
			{
				if (Validator == null)
				{
					return Text;
				}
				try
				{
					return Validator.ObjectToValue(Text);
				}
				catch (Exception)
				{
					return Text;
				}
			}
			set
			{
				Text = Validator != null ? Validator.ValueToDisplayString(value) : Convert.ToString(value);
			}
		}
	}

	/// <summary>
	/// A combo box over a list of values, each shown by the validator's display text; Value is the
	/// chosen value (or the typed text converted, when free text is allowed).
	/// </summary>
	public class DevAgeComboBox : ComboBox
	{
		public ValidatorBase Validator { get; set; }

		/// <summary>Fills the list with the values, shown by their current display texts.</summary>
		internal void LoadItems(ICollection values)
		{
			BeginUpdate();
			Items.Clear();
			if (values != null)
			{
				foreach (object value in values)
				{
					Items.Add(new Item(value, Validator != null ? Validator.ValueToDisplayString(value) : Convert.ToString(value)));
				}
			}
			EndUpdate();
		}

		public object Value
		{
			get
			{
				Item item = SelectedItem as Item;
				if (item != null)
				{
					return item.Value;
				}
				if (DropDownStyle == ComboBoxStyle.DropDownList)
				{
					return null;
				}
				if (Validator == null)
				{
					return Text;
				}
				try
				{
					return Validator.ObjectToValue(Text);
				}
				catch (Exception)
				{
					return Text;
				}
			}
			set
			{
				for (int i = 0; i < Items.Count; i++)
				{
					if (object.Equals(((Item)Items[i]).Value, value))
					{
						SelectedIndex = i;
						return;
					}
				}
				SelectedIndex = -1;
				if (DropDownStyle != ComboBoxStyle.DropDownList)
				{
					Text = Validator != null ? Validator.ValueToDisplayString(value) : Convert.ToString(value);
				}
			}
		}

		/// <summary>A value of the list with the text it is shown by.</summary>
		private class Item
		{
			public readonly object Value;
			private readonly string text;

			public Item(object value, string text)
			{
				Value = value;
				this.text = text;
			}

			public override string ToString()
			{
				return text;
			}
		}
	}

	/// <summary>
	/// A text box with a button at its right; a click on the button raises DialogOpen, where the owner
	/// opens its dialog.
	/// </summary>
	public class DevAgeTextBoxButton : UserControl
	{
		private readonly DevAgeTextBox textBox = new DevAgeTextBox();
		private readonly Button button = new Button();
		private ValidatorBase validator;

		public event EventHandler DialogOpen;

		public DevAgeTextBoxButton()
		{
			button.Text = "...";
			button.Dock = DockStyle.Right;
			button.Width = 22;
			button.FlatStyle = FlatStyle.System;
			button.Click += new EventHandler(ButtonClick);
			textBox.Dock = DockStyle.Fill;
			Controls.Add(textBox);
			Controls.Add(button);
			BackColor = SystemColors.Window;
		}

		public TextBox TextBox
		{
			get { return textBox; }
		}

		public Button Button
		{
			get { return button; }
		}

		public ValidatorBase Validator
		{
			get { return validator; }
			set
			{
				validator = value;
				textBox.Validator = value;
			}
		}

		public object Value
		{
			get { return textBox.Value; }
			set { textBox.Value = value; }
		}

		private void ButtonClick(object sender, EventArgs e)
		{
			if (DialogOpen != null)
			{
				DialogOpen(this, e);
			}
		}
	}
}
