using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin.Util
{
	/// <summary>
	/// A dialog that asks for one line of text: a description above the text box, the caption in
	/// the title bar, the current value preset.
	/// </summary>
	public class InputForm : Form
	{
		private readonly Label labelDescription = new Label();
		private readonly TextBox textBoxValue = new TextBox();
		private readonly Button buttonOK = new Button();
		private readonly Button buttonCancel = new Button();
		private readonly bool allowEmpty;

		private InputForm(string description, string caption, string value, int maxLength, bool allowEmpty)
		{
			this.allowEmpty = allowEmpty;
			Text = caption;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(360, 110);

			labelDescription.Text = description;
			labelDescription.SetBounds(10, 8, 340, 32);
			textBoxValue.SetBounds(10, 44, 340, 20);
			textBoxValue.Text = value ?? string.Empty;
			// A negative length means no limit.
			if (maxLength > 0)
			{
				textBoxValue.MaxLength = maxLength;
			}
			textBoxValue.TextChanged += delegate { UpdateOK(); };

			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.SetBounds(194, 76, 75, 24);
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.SetBounds(275, 76, 75, 24);

			Controls.AddRange(new Control[] { labelDescription, textBoxValue, buttonOK, buttonCancel });
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			UpdateOK();
		}

		/// <summary>OK is possible with empty text only where empty text is allowed.</summary>
		private void UpdateOK()
		{
			buttonOK.Enabled = allowEmpty || textBoxValue.Text.Length > 0;
		}

		/// <summary>
		/// Asks for a text; the text entered on OK (empty only where allowEmpty), null on cancel.
		/// A maxLength below 1 sets no limit.
		/// </summary>
		public static string Input(string description, string caption, string value, int maxLength, bool allowEmpty)
		{
			using (InputForm form = new InputForm(description, caption, value, maxLength, allowEmpty))
			{
				return form.ShowDialog() == DialogResult.OK ? form.textBoxValue.Text : null;
			}
		}
	}
}
