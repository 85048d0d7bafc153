/*
 * Edits a list of labels that arrives and leaves as one "|"-separated text. The constructor splits
 * the given text into the list box, and PredefinedLabels joins the list back once the dialog has
 * closed with OK. Add, remove and the up and down buttons change only the list box, so nothing is
 * stored until the caller takes the joined text. LoadFromPreferences reads the same format
 * straight from the stored preference without opening the form.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Localization;

namespace PelvoLin.ProcessModeler.Addin.Preference
{
	/// <summary>
	/// Edits the predefined labels that the shortcut menu of a sequence flow offers. The labels
	/// are kept as one text, separated by "|" (the PredefinedLabels preference).
	/// </summary>
	public class PredefinedLabelsForm : Form
	{
		/// <summary>
		/// Shared by Split, by the join in PredefinedLabels and by the stripping in
		/// buttonAdd_Click, so all three agree on the format.
		/// </summary>
		private const char Separator = '|';

		/// <summary>
		/// The texts of this form come from its own resource file in this assembly, not from the
		/// core resources.
		/// </summary>
		private readonly ResourceHelper resources = new ResourceHelper("PelvoLin.ProcessModeler.Addin.Preference.Resources.PredefinedLabelsForm", Assembly.GetExecutingAssembly());
		private readonly ListBox listBoxLabels = new ListBox();
		private readonly TextBox textBoxLabel = new TextBox();
		private readonly Button buttonAdd = new Button();
		private readonly Button buttonRemove = new Button();
		private readonly Button buttonUp = new Button();
		private readonly Button buttonDown = new Button();
		private readonly Button buttonOk = new Button();
		private readonly Button buttonCancel = new Button();

		public PredefinedLabelsForm(string predefinedLabels)
		{
			Text = resources.GetStringValue("form.text");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(340, 280);

			textBoxLabel.SetBounds(12, 12, 226, 20);
			buttonAdd.Text = resources.GetStringValue("button.add");
			buttonAdd.SetBounds(246, 10, 82, 24);
			buttonAdd.Click += new EventHandler(buttonAdd_Click);
			listBoxLabels.SetBounds(12, 42, 226, 186);
			buttonRemove.Text = resources.GetStringValue("button.remove");
			buttonRemove.SetBounds(246, 42, 82, 24);
			buttonRemove.Click += new EventHandler(buttonRemove_Click);
			buttonUp.Text = resources.GetStringValue("button.up");
			buttonUp.SetBounds(246, 72, 82, 24);
			buttonUp.Click += delegate { MoveSelected(-1); };
			buttonDown.Text = resources.GetStringValue("button.down");
			buttonDown.SetBounds(246, 102, 82, 24);
			buttonDown.Click += delegate { MoveSelected(1); };
			buttonOk.Text = resources.GetStringValue("button.ok");
			buttonOk.SetBounds(156, 244, 82, 26);
			buttonOk.DialogResult = DialogResult.OK;
			buttonCancel.Text = resources.GetStringValue("button.cancel");
			buttonCancel.SetBounds(246, 244, 82, 26);
			buttonCancel.DialogResult = DialogResult.Cancel;

			// Labels keep their stored order; Split has already dropped the empty pieces.
			foreach (string label in Split(predefinedLabels))
			{
				listBoxLabels.Items.Add(label);
			}

			Controls.AddRange(new Control[] { textBoxLabel, buttonAdd, listBoxLabels, buttonRemove, buttonUp, buttonDown, buttonOk, buttonCancel });
			AcceptButton = buttonOk;
			CancelButton = buttonCancel;
			IconHelper.Instance.HandleEditionSensitivity(this);
		}

		/// <summary>The labels of the list, separated by "|".</summary>
		public string PredefinedLabels
		{
			get
			{
				// An empty list joins to an empty string, which Split turns back into no labels.
				string[] labels = new string[listBoxLabels.Items.Count];
				listBoxLabels.Items.CopyTo(labels, 0);
				return string.Join(Separator.ToString(), labels);
			}
		}

		/// <summary>The predefined labels that the preferences hold, in their order.</summary>
		public static StringCollection LoadFromPreferences()
		{
			StringCollection labels = new StringCollection();
			labels.AddRange(Split(Preferences.Instance.GetString(Preferences.EntryId.PredefinedLabels)));
			return labels;
		}

		private static string[] Split(string predefinedLabels)
		{
			if (string.IsNullOrEmpty(predefinedLabels))
			{
				return new string[0];
			}
			// RemoveEmptyEntries drops empty pieces: "a||b|" gives "a" and "b", so stray
			// separators never make blank labels.
			return predefinedLabels.Split(new char[] { Separator }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>Adds the label of the text box; the separator cannot be part of a label.</summary>
		private void buttonAdd_Click(object sender, EventArgs e)
		{
			// Stripping "|" stops a label from splitting into two when the list is joined: " a|b "
			// becomes "ab".
			string label = textBoxLabel.Text.Replace(Separator.ToString(), string.Empty).Trim();
			// Blank results and exact, case-sensitive duplicates are not added; the text box is
			// cleared either way.
			if (label.Length > 0 && !listBoxLabels.Items.Contains(label))
			{
				listBoxLabels.Items.Add(label);
			}
			textBoxLabel.Clear();
		}

		private void buttonRemove_Click(object sender, EventArgs e)
		{
			if (listBoxLabels.SelectedIndex >= 0)
			{
				listBoxLabels.Items.RemoveAt(listBoxLabels.SelectedIndex);
			}
		}

		/// <summary>
		/// Moves the selected label by offset places (-1 up, 1 down) and keeps it selected, so
		/// repeated clicks go on moving the same label.
		/// </summary>
		private void MoveSelected(int offset)
		{
			int index = listBoxLabels.SelectedIndex;
			int target = index + offset;
			// With no selection, or a move past either end, nothing happens: moving the first
			// label up gives a target of -1.
			if (index < 0 || target < 0 || target >= listBoxLabels.Items.Count)
			{
				return;
			}
			object label = listBoxLabels.Items[index];
			listBoxLabels.Items.RemoveAt(index);
			listBoxLabels.Items.Insert(target, label);
			listBoxLabels.SelectedIndex = target;
		}
	}
}
