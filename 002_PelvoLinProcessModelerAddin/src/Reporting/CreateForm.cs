/*
 * Collects the output for one report run and hands the run to ReportCreator. The constructor only
 * builds the layout; Init must be called before Create is clicked, because the click handler
 * passes on the report, elements and logical id that Init stored. The three radio buttons share
 * one parent, so checking one unchecks the others, and the CSV path box and its browse button are
 * enabled only while CSV is checked. A successful run sets DialogResult to OK, which closes the
 * modal dialog; a failure is logged and shown, and the dialog stays open for another try.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.Reporting.Output;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Reporting;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Reporting
{
	/// <summary>
	/// Runs a report definition on the elements given: the user picks the output (shown in
	/// Excel, saved as an Excel workbook, or written to a CSV file) and Create writes it.
	/// </summary>
	public class CreateForm : Form
	{
		/// <summary>
		/// Supplies the VisioDocumentHelper that buttonCreate_Click passes to the report creator.
		/// </summary>
		private readonly VisioDocument visioDocument;
		private readonly RadioButton radioButtonExcel = new RadioButton();
		private readonly RadioButton radioButtonExcelFile = new RadioButton();
		private readonly RadioButton radioButtonCsv = new RadioButton();
		private readonly TextBox textBoxCsvFile = new TextBox();
		private readonly Button buttonBrowse = new Button();
		private readonly Button buttonCreate = new Button();
		private readonly Button buttonCancel = new Button();

		/// <summary>
		/// These three are null until Init sets them.
		/// </summary>
		private RPReport report;
		private ICollection elements;
		private string logicalId;

		public CreateForm(VisioDocument visioDocument)
		{
			this.visioDocument = visioDocument;

			Text = CoreResourceHelper.Instance.GetStringValue("pm.reporting.create.form.title");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(400, 160);

			radioButtonExcel.Text = CoreResourceHelper.Instance.GetStringValue("pm.reporting.create.excel");
			radioButtonExcel.SetBounds(10, 10, 380, 20);
			// Showing the report in Excel is the default choice.
			radioButtonExcel.Checked = true;
			radioButtonExcelFile.Text = CoreResourceHelper.Instance.GetStringValue("pm.reporting.create.excelfile");
			radioButtonExcelFile.SetBounds(10, 35, 380, 20);
			radioButtonCsv.Text = CoreResourceHelper.Instance.GetStringValue("pm.reporting.create.csv");
			radioButtonCsv.SetBounds(10, 60, 380, 20);
			// Only CSV's change is handled: checking either Excel option unchecks CSV, which
			// raises this event too, so the path controls are disabled again in both directions.
			radioButtonCsv.CheckedChanged += new EventHandler(radioButtonCsv_CheckedChanged);
			textBoxCsvFile.SetBounds(30, 85, 275, 20);
			textBoxCsvFile.Enabled = false;
			buttonBrowse.Text = "...";
			buttonBrowse.SetBounds(315, 84, 30, 22);
			buttonBrowse.Enabled = false;
			buttonBrowse.Click += new EventHandler(buttonBrowse_Click);

			buttonCreate.Text = CoreResourceHelper.Instance.GetStringValue("pm.reporting.create.button");
			buttonCreate.SetBounds(230, 125, 75, 25);
			buttonCreate.Click += new EventHandler(buttonCreate_Click);
			buttonCancel.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.cancel");
			buttonCancel.SetBounds(315, 125, 75, 25);
			// Cancel closes the dialog through its DialogResult alone, without a click handler.
			buttonCancel.DialogResult = DialogResult.Cancel;

			Controls.Add(radioButtonExcel);
			Controls.Add(radioButtonExcelFile);
			Controls.Add(radioButtonCsv);
			Controls.Add(textBoxCsvFile);
			Controls.Add(buttonBrowse);
			Controls.Add(buttonCreate);
			Controls.Add(buttonCancel);
			// Enter runs Create and Escape cancels.
			AcceptButton = buttonCreate;
			CancelButton = buttonCancel;
		}

		/// <summary>
		/// The report to run, the elements it runs on and, for a process level, its logical id.
		/// </summary>
		public void Init(RPReport report, ICollection elements, string logicalId)
		{
			this.report = report;
			this.elements = elements;
			this.logicalId = logicalId;
			// The title gets the report's name, so report must not be null here.
			Text = CoreResourceHelper.Instance.GetStringValue("pm.reporting.create.form.title") + " - " + report.Name;
		}

		private void radioButtonCsv_CheckedChanged(object sender, EventArgs e)
		{
			textBoxCsvFile.Enabled = radioButtonCsv.Checked;
			buttonBrowse.Enabled = radioButtonCsv.Checked;
		}

		private void buttonBrowse_Click(object sender, EventArgs e)
		{
			SaveFileDialog dialog = new SaveFileDialog();
			// The filter is a "description|pattern" pair, so only .csv files are listed.
			dialog.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.csv") + "|*.csv";
			// The dialog starts at whatever path is already typed.
			dialog.FileName = textBoxCsvFile.Text;
			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				textBoxCsvFile.Text = dialog.FileName;
			}
		}

		private void buttonCreate_Click(object sender, EventArgs e)
		{
			ReportOutput output;
			if (radioButtonCsv.Checked)
			{
				// A path of only blanks counts as missing; otherwise the trimmed path is used, so
				// " a.csv " becomes "a.csv".
				if (textBoxCsvFile.Text.Trim().Length == 0)
				{
					MessageBox.Show(this, CoreResourceHelper.Instance.GetStringValue("pm.reporting.create.csv.missing"), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}
				output = new CSVOutput(textBoxCsvFile.Text.Trim());
			}
			else
			{
				// The flag is true when the workbook is to be saved as a file and false when it is
				// only shown in Excel.
				output = new ExcelOutput(radioButtonExcelFile.Checked);
			}

			Cursor = Cursors.WaitCursor;
			try
			{
				ReportCreator.Instance.Create(elements, logicalId, report, output, visioDocument.VisioDocumentHelper);
				// Reached only when Create returns without throwing.
				DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				// The error is logged and shown, and DialogResult stays unset, so the user can
				// pick another output and retry.
				PMLogger.Instance.ErrorLog(GetType(), ex.Message);
				MessageBox.Show(this, ex.Message, CoreResourceHelper.Instance.GetStringValue("pm.reporting.output.error.title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				// The cursor is restored on both the success path and the error path.
				Cursor = Cursors.Default;
			}
		}
	}
}
