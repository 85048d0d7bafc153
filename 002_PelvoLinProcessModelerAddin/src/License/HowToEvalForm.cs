/*
 * Shows a fixed dialog with a resource title, a resource text and one OK button. HowToEvalForm and
 * HowToOrderForm differ only in the two resource keys they pass to the shared builder.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.License
{
	/// <summary>Tells how to get a licence for evaluating the program.</summary>
	public class HowToEvalForm : Form
	{
		public HowToEvalForm()
		{
			LicenseInfoForms.Build(this, "pm.license.howtoeval.title", "pm.license.howtoeval.text");
		}
	}

	/// <summary>The layout that the licence information forms share: a text and a close button.</summary>
	internal static class LicenseInfoForms
	{
		/// <summary>
		/// Called from a form's constructor. Both keys are looked up in the core resources, and the
		/// label's 100-pixel height leaves room above the button at y 122.
		/// </summary>
		internal static void Build(Form form, string titleKey, string textKey)
		{
			form.Text = CoreResourceHelper.Instance.GetStringValue(titleKey);
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.MaximizeBox = false;
			form.MinimizeBox = false;
			form.ShowInTaskbar = false;
			form.StartPosition = FormStartPosition.CenterParent;
			form.ClientSize = new Size(420, 160);

			Label label = new Label();
			label.Text = CoreResourceHelper.Instance.GetStringValue(textKey);
			label.SetBounds(12, 12, 396, 100);

			Button close = new Button();
			close.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.ok");
			close.SetBounds(322, 122, 86, 26);
			close.DialogResult = DialogResult.OK;

			form.Controls.Add(label);
			form.Controls.Add(close);
			form.AcceptButton = close;
			// The same button is both the accept and the cancel button, so Enter and Escape both
			// close the dialog with OK.
			form.CancelButton = close;
			IconHelper.Instance.HandleEditionSensitivity(form);
		}
	}
}
