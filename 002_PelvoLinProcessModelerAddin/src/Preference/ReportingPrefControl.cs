using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin.Preference
{
	/// <summary>
	/// The preferences page of reporting: the report definitions file and the Excel template that
	/// reports are written into (both stored as paths relative to the installation where they lie in it).
	/// </summary>
	public class ReportingPrefControl : UserControl, IPreferencesControl
	{
		private readonly Label labelReportsFile = new Label();
		private readonly TextBox textBoxReportsFile = new TextBox();
		private readonly Button buttonReportsFile = new Button();
		private readonly Label labelExcelTemplate = new Label();
		private readonly TextBox textBoxExcelTemplate = new TextBox();
		private readonly Button buttonExcelTemplate = new Button();

		public ReportingPrefControl()
		{
			labelReportsFile.Text = "Report definitions:";
			labelReportsFile.SetBounds(8, 10, 400, 18);
			textBoxReportsFile.SetBounds(8, 30, 360, 20);
			textBoxReportsFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			buttonReportsFile.Text = "...";
			buttonReportsFile.SetBounds(374, 29, 30, 22);
			buttonReportsFile.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			buttonReportsFile.Click += delegate { Browse(textBoxReportsFile, "Report definitions (*.rdx)|*.rdx|All files (*.*)|*.*"); };

			labelExcelTemplate.Text = "Excel template:";
			labelExcelTemplate.SetBounds(8, 62, 400, 18);
			textBoxExcelTemplate.SetBounds(8, 82, 360, 20);
			textBoxExcelTemplate.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			buttonExcelTemplate.Text = "...";
			buttonExcelTemplate.SetBounds(374, 81, 30, 22);
			buttonExcelTemplate.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			buttonExcelTemplate.Click += delegate { Browse(textBoxExcelTemplate, "Excel templates (*.xlt;*.xltx)|*.xlt;*.xltx|All files (*.*)|*.*"); };

			// the size first: the anchored boxes and buttons keep their distances to the edges of this size
			Size = new Size(412, 120);
			Controls.AddRange(new Control[] { labelReportsFile, textBoxReportsFile, buttonReportsFile, labelExcelTemplate, textBoxExcelTemplate, buttonExcelTemplate });
		}

		private static void Browse(TextBox textBox, string filter)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = filter;
				string current = Preferences.Instance.GetFilePath(textBox.Text);
				if (!string.IsNullOrEmpty(current) && File.Exists(current))
				{
					dialog.InitialDirectory = Path.GetDirectoryName(current);
					dialog.FileName = Path.GetFileName(current);
				}
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					textBox.Text = Preferences.Instance.GetFilePathToStoreInRegistry(dialog.FileName);
				}
			}
		}

		public void Init(VisioDocument visioDocument)
		{
		}

		public bool StorePreferences()
		{
			Preferences.Instance.SetString(Preferences.EntryId.ReportsFile, textBoxReportsFile.Text);
			Preferences.Instance.SetString(Preferences.EntryId.ExcelTemplateFile, textBoxExcelTemplate.Text);
			return true;
		}

		/// <summary>Both files must exist; the first that does not gets the focus.</summary>
		public bool ControlSettings()
		{
			foreach (TextBox textBox in new TextBox[] { textBoxReportsFile, textBoxExcelTemplate })
			{
				if (!File.Exists(Preferences.Instance.GetFilePath(textBox.Text)))
				{
					MessageBox.Show(this, "The file does not exist: " + textBox.Text, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					textBox.Focus();
					return false;
				}
			}
			return true;
		}

		public void LoadPreferences(bool loadDefault, bool resetAll)
		{
			// Only a visible page reloads, unless all pages are reset.
			if (resetAll || Visible)
			{
				textBoxReportsFile.Text = Preferences.Instance.GetString(Preferences.EntryId.ReportsFile, loadDefault);
				textBoxExcelTemplate.Text = Preferences.Instance.GetString(Preferences.EntryId.ExcelTemplateFile, loadDefault);
			}
		}
	}
}
