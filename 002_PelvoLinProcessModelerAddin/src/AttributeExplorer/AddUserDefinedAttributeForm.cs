/*
 * Collects a name and one of six fixed types for a new user-defined attribute. The constructor
 * fills the type list, presets both values and enables OK only while the trimmed name is
 * non-empty, rechecking on every text change. Types are shown localized but returned as their
 * invariant names.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
	/// <summary>
	/// Asks for the name and the type of a new user-defined attribute. OK needs a name.
	/// </summary>
	public class AddUserDefinedAttributeForm : Form
	{
		/// <summary>
		/// The types a user-defined attribute can have.
		/// </summary>
		private static readonly string[] Types = { "String", "Integer", "Float", "Number", "Boolean", "DateTime" };

		private Label labelName;
		private TextBox textBoxName;
		private Label labelType;
		private ComboBox comboBoxType;
		private Button buttonOK;
		private Button buttonCancel;

		public AddUserDefinedAttributeForm(string udaName, string udaType)
		{
			InitializeComponent();

			foreach (string type in Types)
			{
				comboBoxType.Items.Add(new TypeItem(type));
			}
			textBoxName.Text = udaName ?? string.Empty;
			// Must follow filling the list, because the setter selects by index into Types, which
			// matches the item order.
			UdaType = udaType;
			UpdateButtons();
		}

		private void InitializeComponent()
		{
			this.labelName = new Label();
			this.textBoxName = new TextBox();
			this.labelType = new Label();
			this.comboBoxType = new ComboBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();

			this.labelName.Location = new Point(12, 15);
			this.labelName.Size = new Size(80, 20);
			this.labelName.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.attribute.add.name", false);
			this.textBoxName.Location = new Point(96, 12);
			this.textBoxName.Size = new Size(200, 20);
			this.textBoxName.TextChanged += new EventHandler(this.textBoxName_TextChanged);

			this.labelType.Location = new Point(12, 43);
			this.labelType.Size = new Size(80, 20);
			this.labelType.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.attribute.add.type", false);
			this.comboBoxType.Location = new Point(96, 40);
			this.comboBoxType.Size = new Size(200, 21);
			this.comboBoxType.DropDownStyle = ComboBoxStyle.DropDownList;

			this.buttonOK.Location = new Point(140, 76);
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.button.ok", false);
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonCancel.Location = new Point(221, 76);
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.button.cancel", false);
			this.buttonCancel.DialogResult = DialogResult.Cancel;

			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(308, 111);
			this.Controls.AddRange(new Control[] { this.labelName, this.textBoxName, this.labelType, this.comboBoxType, this.buttonOK, this.buttonCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.attribute.add.title", false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public string UdaName
		{
			get { return textBoxName.Text.Trim(); }
		}

		/// <summary>
		/// The type ("String", "Integer", "Float", "Number", "Boolean" or "DateTime"); an unknown
		/// type selects String.
		/// </summary>
		public string UdaType
		{
			// With nothing selected, "String" (Types[0]) is returned.
			get { return comboBoxType.SelectedItem != null ? ((TypeItem)comboBoxType.SelectedItem).Type : Types[0]; }
			set
			{
				int index = Array.IndexOf(Types, value);
				comboBoxType.SelectedIndex = index >= 0 ? index : 0;
			}
		}

		private void UpdateButtons()
		{
			// A name of only spaces leaves OK disabled, since UdaName trims it.
			buttonOK.Enabled = UdaName.Length > 0;
		}

		private void textBoxName_TextChanged(object sender, EventArgs e)
		{
			UpdateButtons();
		}

		/// <summary>
		/// A type with its localized name.
		/// </summary>
		private class TypeItem
		{
			private string type;

			public TypeItem(string type)
			{
				this.type = type;
			}

			public string Type
			{
				get { return type; }
			}

			public override string ToString()
			{
				// For example, "DateTime" looks up "pm.attribute.type.datetime"; an empty result
				// shows the raw type name.
				string text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.attribute.type." + type.ToLowerInvariant(), false);
				return text.Length > 0 ? text : type;
			}
		}
	}
}
