/*
 * A modal dialog that asks for an element type and an existing Word doclet file; after an OK
 * result the caller reads ElementTypeIndex and DocletFileName. The combo box lists the localized
 * names of ElementTypeKeys, so list position n-1 stands for element type n. The setter uses that
 * position directly, while the getter maps the shown name back through the document's
 * DocumentationHelper. OK stays disabled until the text box names a file that exists, whether the
 * path was typed or picked with the browse button.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.Documentation;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Preference
{
	/// <summary>
	/// The dialog that adds a documentation definition: the element type and the Word doclet that
	/// documents elements of that type.
	/// </summary>
	public class AddDocumentationDefinition : Form
	{
		// The element types in the order of DocumentationHelper.ElementType (index 1 first) with the keys of their names.
		private static readonly string[] ElementTypeKeys =
		{
			"shape.flow.event.start", "shape.flow.event.intermediate", "shape.flow.event.end", "shape.flow.activity.task",
			"shape.flow.activity.subprocess.collapsed", "shape.flow.activity.subprocess.expanded", "shape.flow.activity.gateway",
			"shape.connecting.sequence", "shape.connecting.message", "shape.artifact.annotation", "shape.artifact.association",
			"shape.artifact.dataobject", "shape.artifact.group", "shape.swimlane.pool", "shape.swimlane.lane"
		};

		/// <summary>
		/// Needed only by the ElementTypeIndex getter for the name-to-index lookup.
		/// </summary>
		private readonly VisibleVisioDocument visioDocument;
		/// <summary>
		/// Used only to find the folder where the browse dialog starts.
		/// </summary>
		private readonly string processDocPath;
		private readonly ComboBox comboBoxElementType = new ComboBox();
		private readonly TextBox textBoxDoclet = new TextBox();
		private readonly Button buttonBrowse = new Button();
		private readonly Button buttonOK = new Button();
		private readonly Button buttonCancel = new Button();

		public AddDocumentationDefinition(VisibleVisioDocument visioDocument, string processDocPath)
		{
			this.visioDocument = visioDocument;
			this.processDocPath = processDocPath;
			Text = "Add documentation definition";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(400, 104);

			comboBoxElementType.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxElementType.SetBounds(10, 10, 380, 20);
			foreach (string key in ElementTypeKeys)
			{
				comboBoxElementType.Items.Add(CoreResourceHelper.Instance.GetStringValue(key));
			}
			// Selecting the first entry means the getter returns a type from the start rather than
			// 0.
			comboBoxElementType.SelectedIndex = 0;
			textBoxDoclet.SetBounds(10, 42, 344, 20);
			// Runs on every change, including the text set by the browse dialog, and checks the
			// disk each time. A path to a folder does not count, because File.Exists is false for
			// directories.
			textBoxDoclet.TextChanged += delegate { buttonOK.Enabled = File.Exists(textBoxDoclet.Text); };
			buttonBrowse.Text = "...";
			buttonBrowse.SetBounds(360, 41, 30, 22);
			buttonBrowse.Click += new EventHandler(buttonBrowse_Click);
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			// Starts disabled because the text box starts empty.
			buttonOK.Enabled = false;
			buttonOK.SetBounds(234, 72, 75, 24);
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.SetBounds(315, 72, 75, 24);
			Controls.AddRange(new Control[] { comboBoxElementType, textBoxDoclet, buttonBrowse, buttonOK, buttonCancel });
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
		}

		/// <summary>The element type (DocumentationHelper.ElementType, from 1) chosen; 0 when none.</summary>
		public int ElementTypeIndex
		{
			get
			{
				// Works from the displayed name rather than the list position, so it depends on
				// the helper knowing the same localized names.
				return comboBoxElementType.SelectedItem == null ? 0
					: visioDocument.DocumentationHelper.GetElementTypeIndexByDisplayName((string)comboBoxElementType.SelectedItem);
			}
			set
			{
				// Values outside 1 to 15 (the count of keys), such as 0, leave the selection
				// unchanged; 3 selects list entry 2, the end event.
				if (value >= 1 && value <= ElementTypeKeys.Length)
				{
					comboBoxElementType.SelectedIndex = value - 1;
				}
			}
		}

		/// <summary>The full path of the doclet (Word document or template) chosen.</summary>
		public string DocletFileName
		{
			get { return textBoxDoclet.Text; }
		}

		/// <summary>Picks the doclet, starting in the folder of the process documentation definitions.</summary>
		private void buttonBrowse_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = "Word (*.doc;*.dot;*.docx;*.dotx)|*.doc;*.dot;*.docx;*.dotx|All files (*.*)|*.*";
				string definitions = Preferences.Instance.GetFilePath(processDocPath);
				// The start folder is the folder of the resolved definitions path. It is used only
				// when that path is not empty and its folder exists; otherwise the dialog picks
				// its own.
				if (!string.IsNullOrEmpty(definitions) && Directory.Exists(Path.GetDirectoryName(definitions)))
				{
					dialog.InitialDirectory = Path.GetDirectoryName(definitions);
				}
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					// Stores the full chosen path as it is; setting Text fires the TextChanged
					// check that enables OK.
					textBoxDoclet.Text = dialog.FileName;
				}
			}
		}
	}
}
