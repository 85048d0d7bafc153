using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Documentation
{
	/// <summary>
	/// Asks whether a doclet file that exists already is overwritten. OK overwrites this file,
	/// Cancel keeps it; with the buttons for all, Yes overwrites this and every later file and
	/// No keeps this and every later file without asking again.
	/// </summary>
	public class OverwriteDocletForm : Form
	{
		public OverwriteDocletForm(string docletFileName, bool showButtonsForAll)
		{
			Text = CoreResourceHelper.Instance.GetStringValue("pm.processdoc.overwrite.doclet.title");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(420, 100);

			Label label = new Label();
			label.Text = string.Format(CoreResourceHelper.Instance.GetStringValue("pm.processdoc.overwrite.doclet.text"), docletFileName);
			label.SetBounds(10, 10, 400, 45);
			Controls.Add(label);

			int left = 420;
			left = AddButton("pm.processdoc.overwrite.doclet.no", DialogResult.Cancel, left);
			left = AddButton("pm.processdoc.overwrite.doclet.yes", DialogResult.OK, left);
			AcceptButton = (Button) Controls[Controls.Count - 1];
			CancelButton = (Button) Controls[Controls.Count - 2];
			if (showButtonsForAll)
			{
				left = AddButton("pm.processdoc.overwrite.doclet.notoall", DialogResult.No, left);
				AddButton("pm.processdoc.overwrite.doclet.yestoall", DialogResult.Yes, left);
			}
		}

		private int AddButton(string key, DialogResult result, int right)
		{
			Button button = new Button();
			button.Text = CoreResourceHelper.Instance.GetStringValue(key);
			button.DialogResult = result;
			button.SetBounds(right - 95, 65, 85, 25);
			Controls.Add(button);
			return right - 95;
		}
	}
}
