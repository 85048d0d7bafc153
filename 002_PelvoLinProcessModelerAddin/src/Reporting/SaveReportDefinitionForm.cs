using System;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.Reporting;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Reporting
{
	/// <summary>
	/// Asks for the name of a report definition and the location it is kept in (the drawing or
	/// the reports file). OK names the report and selects the location in the collection.
	/// </summary>
	public class SaveReportDefinitionForm : Form
	{
		private readonly TextBox textBoxName = new TextBox();
		private readonly ComboBox comboBoxLocation = new ComboBox();
		private readonly Button buttonOK = new Button();
		private readonly Button buttonCancel = new Button();

		private RPReport report;
		private ReportsCollection reportsCollection;

		public SaveReportDefinitionForm()
		{
			Text = CoreResourceHelper.Instance.GetStringValue("pm.reporting.save.form.title");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(360, 130);

			Label labelName = new Label();
			labelName.Text = CoreResourceHelper.Instance.GetStringValue("pm.reporting.save.name");
			labelName.SetBounds(10, 13, 90, 15);
			textBoxName.SetBounds(100, 10, 250, 20);
			Label labelLocation = new Label();
			labelLocation.Text = CoreResourceHelper.Instance.GetStringValue("pm.reporting.reportlist.column.location");
			labelLocation.SetBounds(10, 48, 90, 15);
			comboBoxLocation.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxLocation.SetBounds(100, 45, 250, 20);

			buttonOK.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.ok");
			buttonOK.SetBounds(190, 95, 75, 25);
			buttonOK.Click += new EventHandler(buttonOK_Click);
			buttonCancel.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.cancel");
			buttonCancel.SetBounds(275, 95, 75, 25);
			buttonCancel.DialogResult = DialogResult.Cancel;

			Controls.Add(labelName);
			Controls.Add(textBoxName);
			Controls.Add(labelLocation);
			Controls.Add(comboBoxLocation);
			Controls.Add(buttonOK);
			Controls.Add(buttonCancel);
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
		}

		/// <summary>
		/// Shows the report's name (a free default name for a new report) and the locations, the
		/// collection's selected one chosen.
		/// </summary>
		public void Init(RPReport report, ReportsCollection reportsCollection)
		{
			this.report = report;
			this.reportsCollection = reportsCollection;
			textBoxName.Text = report.Name.Length > 0 ? report.Name : reportsCollection.GetDefaultReportName();
			comboBoxLocation.Items.Clear();
			foreach (ReportsItem item in reportsCollection.ReportsItems)
			{
				comboBoxLocation.Items.Add(item);
			}
			if (reportsCollection.SelectedReportsItem != null)
			{
				comboBoxLocation.SelectedItem = reportsCollection.SelectedReportsItem;
			}
			else if (comboBoxLocation.Items.Count > 0)
			{
				comboBoxLocation.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// A name is required; the report and the location take the entries.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			string name = textBoxName.Text.Trim();
			if (name.Length == 0)
			{
				MessageBox.Show(this, CoreResourceHelper.Instance.GetStringValue("pm.reporting.save.name.missing"), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			report.Name = name;
			if (comboBoxLocation.SelectedItem is ReportsItem)
			{
				reportsCollection.SelectedReportsItem = (ReportsItem) comboBoxLocation.SelectedItem;
			}
			DialogResult = DialogResult.OK;
		}
	}
}
