/*
 * Shows the evaluation end date, the whole days left until it and the remaining uses of one
 * function, all read from the grace counters when the form is built, and lets the user continue or
 * open the licence dialog. Whichever way the form closes, OnFormClosed passes false to the
 * licence-changed handler, so the handler is also called after the licence dialog has been shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.Util;
using LicenseManager = PelvoLin.ProcessModeler.Core.License.LicenseManager;

namespace PelvoLin.ProcessModeler.Addin.License
{
	/// <summary>
	/// Tells the user who goes on evaluating until when the evaluation runs and how many more times
	/// the function may be used after it; from here the licence dialog can be opened.
	/// </summary>
	public class EvalInfoForm : Form
	{
		/// <summary>
		/// May be null: OnFormClosed then skips the call, while the licence dialog still receives
		/// it as it is.
		/// </summary>
		private readonly ILicenseChangedHandler licenseChangedHandler;
		private readonly Label labelInfo = new Label();
		private readonly Button buttonContinue = new Button();
		private readonly Button buttonLicense = new Button();

		public EvalInfoForm(ILicenseChangedHandler licenseChangedHandler, FunctionGraceCounters.Function function)
		{
			this.licenseChangedHandler = licenseChangedHandler;

			Text = CoreResourceHelper.Instance.GetStringValue("pm.license.evalinfo.title");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(420, 150);

			DateTime end = new EvalGraceCounter().GetEvaluationEnd();
			int remaining = new FunctionGraceCounters().GetRemaining(function);
			// The date, the days and the remaining uses fill format places 0, 1 and 2 of the
			// resource text. Days round up and never go below zero: an end 2.3 days away shows 3,
			// and an end that has already passed shows 0.
			labelInfo.Text = string.Format(CoreResourceHelper.Instance.GetStringValue("pm.license.evalinfo.text"),
				end.ToShortDateString(), Math.Max(0, (int)Math.Ceiling((end - DateTime.Now).TotalDays)), remaining);
			labelInfo.SetBounds(12, 12, 396, 90);

			buttonLicense.Text = CoreResourceHelper.Instance.GetStringValue("pm.license.evalinfo.button.license");
			buttonLicense.SetBounds(216, 112, 100, 26);
			buttonLicense.Click += new EventHandler(buttonLicense_Click);

			buttonContinue.Text = CoreResourceHelper.Instance.GetStringValue("pm.license.form.button.continue");
			buttonContinue.SetBounds(322, 112, 86, 26);
			// As a button with a DialogResult it ends a modal ShowDialog without a click handler
			// of its own.
			buttonContinue.DialogResult = DialogResult.OK;

			Controls.Add(labelInfo);
			Controls.Add(buttonLicense);
			Controls.Add(buttonContinue);
			AcceptButton = buttonContinue;
			IconHelper.Instance.HandleEditionSensitivity(this);
		}

		private void buttonLicense_Click(object sender, EventArgs e)
		{
			LicenseForm licenseForm = new LicenseForm(false, licenseChangedHandler);
			// The licence dialog is modal, so this form closes only after that dialog returns.
			licenseForm.ShowDialog();
			Close();
		}

		/// <summary>Once the form is closed, the documents take on the evaluation licence.</summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			if (licenseChangedHandler != null)
			{
				licenseChangedHandler.LicenseChanged(false);
			}
		}
	}
}
