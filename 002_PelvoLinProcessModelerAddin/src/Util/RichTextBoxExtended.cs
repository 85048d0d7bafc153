/*
 * A user control that wraps a RichTextBox beneath a ToolStrip of one-letter buttons. It passes
 * several of the text box's properties through and adds file handling and two notifications. The
 * fileName field links loading and saving: LoadFromFile(string) and SaveToFile set it, and the
 * save button asks for a path only while it is null. The bold, italic and underline buttons share
 * one handler that toggles a style bit on the selection's font. The font and colour buttons use
 * the common dialogs, and the insert button only raises OnIntelliSense.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Util
{
	/// <summary>
	/// A rich text box with a tool strip for formatting (bold, italic, underline, font, colour),
	/// for opening and saving the file it shows and for the insert button (IntelliSense) whose
	/// action the owner decides.
	/// </summary>
	public class RichTextBoxExtended : UserControl
	{
		/// <summary>
		/// Both delegates take no parameters, so a handler gets no sender and must read any state
		/// it needs from the control.
		/// </summary>
		public delegate void IntelliSenseEventHandler();

		public delegate void FileSaveEventHandler();

		private ToolStrip toolStrip;
		private ToolStripButton buttonOpen;
		private ToolStripButton buttonSave;
		private ToolStripButton buttonBold;
		private ToolStripButton buttonItalic;
		private ToolStripButton buttonUnderline;
		private ToolStripButton buttonFont;
		private ToolStripButton buttonColor;
		private ToolStripButton buttonIntelliSense;
		private RichTextBox richTextBox;

		private bool rtfEnabled = true;
		private bool allowOpen = true;
		/// <summary>
		/// The path that the save button writes to. It stays null until a file has been loaded by
		/// path or saved.
		/// </summary>
		private string fileName;

		/// <summary>
		/// The insert button was clicked.
		/// </summary>
		public event IntelliSenseEventHandler OnIntelliSense;

		/// <summary>
		/// The text was saved to its file.
		/// </summary>
		public event FileSaveEventHandler OnFileSave;

		public RichTextBoxExtended()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The text box is added to Controls before the tool strip. That way the strip docked at
		/// the top takes its band first and the text box fills the rest; in the reverse order the
		/// strip would lie over the text.
		/// </summary>
		private void InitializeComponent()
		{
			this.toolStrip = new ToolStrip();
			this.buttonOpen = NewButton("pm.richtextbox.open", "O");
			this.buttonSave = NewButton("pm.richtextbox.save", "S");
			this.buttonBold = NewButton("pm.richtextbox.bold", "B");
			this.buttonItalic = NewButton("pm.richtextbox.italic", "I");
			this.buttonUnderline = NewButton("pm.richtextbox.underline", "U");
			this.buttonFont = NewButton("pm.richtextbox.font", "F");
			this.buttonColor = NewButton("pm.richtextbox.color", "C");
			this.buttonIntelliSense = NewButton("pm.richtextbox.intellisense", "%");
			this.richTextBox = new RichTextBox();
			this.SuspendLayout();

			this.buttonOpen.Click += new EventHandler(this.buttonOpen_Click);
			this.buttonSave.Click += new EventHandler(this.buttonSave_Click);
			this.buttonBold.Click += new EventHandler(this.buttonStyle_Click);
			this.buttonItalic.Click += new EventHandler(this.buttonStyle_Click);
			this.buttonUnderline.Click += new EventHandler(this.buttonStyle_Click);
			this.buttonFont.Click += new EventHandler(this.buttonFont_Click);
			this.buttonColor.Click += new EventHandler(this.buttonColor_Click);
			this.buttonIntelliSense.Click += new EventHandler(this.buttonIntelliSense_Click);

			this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
			this.toolStrip.Items.AddRange(new ToolStripItem[] {
				this.buttonOpen, this.buttonSave, new ToolStripSeparator(),
				this.buttonBold, this.buttonItalic, this.buttonUnderline, this.buttonFont, this.buttonColor,
				new ToolStripSeparator(), this.buttonIntelliSense });
			this.toolStrip.Dock = DockStyle.Top;

			this.richTextBox.Dock = DockStyle.Fill;
			this.richTextBox.Name = "richTextBox";

			this.Controls.Add(this.richTextBox);
			this.Controls.Add(this.toolStrip);
			this.Name = "RichTextBoxExtended";
			this.Size = new Size(300, 200);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private static ToolStripButton NewButton(string key, string text)
		{
			ToolStripButton button = new ToolStripButton(text);
			button.DisplayStyle = ToolStripItemDisplayStyle.Text;
			// Only the tooltip is localized; the button captions are the fixed letters.
			button.ToolTipText = CoreResourceHelper.Instance.GetStringValueOrEmpty(key, false);
			return button;
		}

		#region properties

		/// <summary>
		/// The text box itself, for its layout.
		/// </summary>
		public RichTextBox RichTextBox
		{
			get { return richTextBox; }
		}

		public bool AcceptsTab
		{
			get { return richTextBox.AcceptsTab; }
			set { richTextBox.AcceptsTab = value; }
		}

		public bool AutoWordSelection
		{
			get { return richTextBox.AutoWordSelection; }
			set { richTextBox.AutoWordSelection = value; }
		}

		public bool DetectURLs
		{
			get { return richTextBox.DetectUrls; }
			set { richTextBox.DetectUrls = value; }
		}

		public bool ReadOnly
		{
			get { return richTextBox.ReadOnly; }
			set { richTextBox.ReadOnly = value; }
		}

		/// <summary>
		/// The content as rich text.
		/// </summary>
		public string RTF
		{
			get { return richTextBox.Rtf; }
			set
			{
				// Null or empty text clears the box instead of being handed to the Rtf setter.
				if (value == null || value.Length == 0)
				{
					richTextBox.Clear();
				}
				else
				{
					richTextBox.Rtf = value;
				}
			}
		}

		/// <summary>
		/// The content as plain text.
		/// </summary>
		public string TEXT
		{
			get { return richTextBox.Text; }
			set { richTextBox.Text = value; }
		}

		/// <summary>
		/// While false the text can be neither edited nor formatted.
		/// </summary>
		public bool RtfEnabled
		{
			get { return rtfEnabled; }
			set
			{
				rtfEnabled = value;
				richTextBox.Enabled = value;
			}
		}

		/// <summary>
		/// Shows or hides the tool strip.
		/// </summary>
		public bool EnableToolStrip
		{
			get { return toolStrip.Enabled; }
			set
			{
				toolStrip.Enabled = value;
				toolStrip.Visible = value;
			}
		}

		/// <summary>
		/// Whether the open button is offered.
		/// </summary>
		public bool AllowOpen
		{
			get { return allowOpen; }
			set
			{
				allowOpen = value;
				// Only the button is hidden; LoadFromFile can still be called.
				buttonOpen.Visible = value;
			}
		}

		#endregion

		#region methods

		/// <summary>
		/// Shows the rich text file; the save button writes it back there.
		/// </summary>
		public void LoadFromFile(string path)
		{
			fileName = path;
			richTextBox.LoadFile(path, RichTextBoxStreamType.RichText);
		}

		public void LoadFromFile(Stream stream, RichTextBoxStreamType type)
		{
			// Loading from a stream leaves fileName as it was. Save then writes to the file loaded
			// or saved before, or asks for a path if there is none.
			richTextBox.LoadFile(stream, type);
		}

		public void SaveToFile(string path)
		{
			// The file is written first, so fileName and the event change only after SaveFile
			// returns.
			richTextBox.SaveFile(path, RichTextBoxStreamType.RichText);
			fileName = path;
			if (OnFileSave != null)
			{
				OnFileSave();
			}
		}

		/// <summary>
		/// Pastes the clipboard at the caret.
		/// </summary>
		public void Paste()
		{
			richTextBox.Paste();
		}

		#endregion

		#region tool strip

		private void buttonOpen_Click(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = "Rich Text (*.rtf)|*.rtf";
			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				LoadFromFile(dialog.FileName);
			}
		}

		private void buttonSave_Click(object sender, EventArgs e)
		{
			// Only the first save asks for a path; every later save goes to fileName without
			// asking.
			if (fileName == null)
			{
				SaveFileDialog dialog = new SaveFileDialog();
				dialog.Filter = "Rich Text (*.rtf)|*.rtf";
				if (dialog.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				fileName = dialog.FileName;
			}
			SaveToFile(fileName);
		}

		private void buttonStyle_Click(object sender, EventArgs e)
		{
			// SelectionFont is null when the selection mixes fonts; the box's own font is used
			// then.
			Font font = richTextBox.SelectionFont ?? richTextBox.Font;
			// The sender picks the style, and any sender that is not the bold or italic button
			// means underline. XOR then flips that one bit: a bold selection becomes regular, a
			// regular one becomes bold.
			FontStyle style = sender == buttonBold ? FontStyle.Bold : sender == buttonItalic ? FontStyle.Italic : FontStyle.Underline;
			// Toggles the style on the selection.
			richTextBox.SelectionFont = new Font(font, font.Style ^ style);
		}

		private void buttonFont_Click(object sender, EventArgs e)
		{
			FontDialog dialog = new FontDialog();
			dialog.Font = richTextBox.SelectionFont ?? richTextBox.Font;
			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				richTextBox.SelectionFont = dialog.Font;
			}
		}

		private void buttonColor_Click(object sender, EventArgs e)
		{
			ColorDialog dialog = new ColorDialog();
			// The dialog opens preset to the colour of the selection.
			dialog.Color = richTextBox.SelectionColor;
			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				richTextBox.SelectionColor = dialog.Color;
			}
		}

		private void buttonIntelliSense_Click(object sender, EventArgs e)
		{
			// With no subscriber, a click on the insert button does nothing.
			if (OnIntelliSense != null)
			{
				OnIntelliSense();
			}
		}

		#endregion
	}
}
