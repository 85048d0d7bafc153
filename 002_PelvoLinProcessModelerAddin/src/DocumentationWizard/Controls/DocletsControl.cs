/*
 * Implements a wizard step for editing the doclets of a process documentation (.pdx) file.
 * Current() finds or creates the .pdx file next to the last opened template and passes its path
 * and doclet list to the list control. Choosing a list item raises OnSelectedDocletChanged, and
 * LoadDoclets then loads that doclet's file into the rich text editor, asking first whether to
 * discard unsaved edits. lastRtfContent holds the RTF as last loaded or saved and is the baseline
 * for that check. Prev() and Close() save the .pdx definitions through SavePdxFile and return
 * false if saving failed.
 */
using System.IO;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.Documentation;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common.Localization;

namespace PelvoLin.ProcessModeler.Addin.DocumentationWizard.Controls
{
	/// <summary>
	/// Summary description for DocletsControl.
	/// </summary>
	public class DocletsControl : System.Windows.Forms.UserControl, ILocalizableForm, INavigation
	{
	    /// <summary>
	    /// Resource constants
	    /// </summary>
        private const string DISCARD_CHANGES = "discard.text";
	    private const string DISCARD_CAPTION = "caption.text";
        private readonly FormResourceManager formResourceManager;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
	    private RichTextBoxExtended richTextBoxExtended1;
	    private DocletsListControl docletsListControl1;
	    /// <summary>
	    /// Empty until the first doclet loads; while it is empty LoadDoclets never shows the
	    /// discard prompt.
	    /// </summary>
	    private string lastRtfContent = string.Empty;
	    /// <summary>
	    /// Lets the first LoadDoclets call load a file even when the item is null; cleared after
	    /// that load.
	    /// </summary>
	    private bool firstTime = true;
	    private Label processDocpathLabel;
	    /// <summary>
	    /// Set by SavePdxFile and read right afterwards by Prev and Close.
	    /// </summary>
	    private bool pdxSaveFailed;

	    /// <summary>
	    /// Constructor
	    /// </summary>
        /// <param name="preferences">preferences instance</param>
        public DocletsControl(Preferences preferences)
		{
		    InitializeComponent();
            // The returned resource manager supplies the text and caption of the discard prompt.
            formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());

            richTextBoxExtended1.OnIntelliSense += OnIntelliClick;
		    richTextBoxExtended1.OnFileSave += FileSaved;
		    docletsListControl1.OnSelectedDocletChanged += OnLoadDoclet;
		    // The editor stays disabled until a doclet is loaded, and OnIntelliClick does nothing
		    // while RtfEnabled is false.
		    richTextBoxExtended1.RtfEnabled = false;
		    richTextBoxExtended1.EnableToolStrip = false;
            richTextBoxExtended1.AllowOpen = false;

		    string path = Preference.Preferences.Instance.GetDefaultProcessDocFile();
		    if (!File.Exists(path))
		    {
		    }
		}

	    /// <summary>
	    /// Makes the saved RTF the new baseline, so saved edits no longer count as unsaved in
	    /// LoadDoclets.
	    /// </summary>
	    private void FileSaved()
	    {
	        lastRtfContent = richTextBoxExtended1.RTF;
	    }

	    private void OnIntelliClick()
	    {
	        if (!richTextBoxExtended1.RtfEnabled)
	        {
	            return;
	        }

	        // ShowDialog blocks until the chooser closes; LastClickedTarget is null when nothing
	        // was picked.
	        AttributeChooserForm formchooser = new AttributeChooserForm();
	        formchooser.ShowDialog();

	        if (formchooser.LastClickedTarget == null)
	        {
	            return;
	        }

	        // Write annotation
	        Clipboard.SetText("%%" + formchooser.LastClickedTarget.GetFullQualifiedExportName() + "%%");
	        // The annotation goes in through the clipboard and is pasted at the caret, so it
	        // replaces whatever the clipboard held before.
	        richTextBoxExtended1.Paste();
	    }

	    public string ResourceManagerBaseName
	    {
	        get
	        {
	            return "PelvoLin.ProcessModeler.Addin.DocumentationWizard.Controls.Resources.DocletsControl";
	        }
	    }

	    public System.ComponentModel.IContainer Components
	    {
	        get
	        {
	            return this.components;
	        }
	    }

	    public delegate void InvokeDelegate(string processDoc, string path, ListViewItem lastItem);
        public delegate void InvokeDelegateSingle();

	    /// <summary>
	    /// BeginInvoke queues LoadDoclets on the thread that owns this control and returns without
	    /// waiting.
	    /// </summary>
	    private void OnLoadDoclet(string processDoc, string path, ListViewItem item)
	    {
	        InvokeDelegate del = LoadDoclets;
			// The DocGen- Thread has to run in UI Thread!
			this.BeginInvoke(del, processDoc, path, item);
	    }

	    private void LoadDoclets(string processDoc, string path, ListViewItem item)
	    {
            // Unsaved edits exist when the baseline is non-empty and differs from the current RTF.
            // Answering No restores the previous list selection and keeps the current text.
            if (item != null && lastRtfContent != string.Empty && lastRtfContent != richTextBoxExtended1.RTF)
	        {
	            if (System.Windows.Forms.MessageBox.Show(formResourceManager.GetStringValueOrEmpty(DISCARD_CHANGES), formResourceManager.GetStringValueOrEmpty(DISCARD_CAPTION), MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.No)
	            {
	                docletsListControl1.SetBackToItem(item);
	                return;
	            }

                // Doclet paths are relative to the .pdx folder, so processDoc "dir\a.pdx" with
                // path "x.rtf" gives "dir\x.rtf".
                string fullpath = Path.GetDirectoryName(processDoc) + "\\" + path;
	            richTextBoxExtended1.RtfEnabled = true;
	            richTextBoxExtended1.EnableToolStrip = true;
				richTextBoxExtended1.LoadFromFile(fullpath);
                // The freshly loaded text becomes the baseline for the next comparison.
                lastRtfContent = richTextBoxExtended1.RTF;
                docletsListControl1.UpdateLastSelectedItem();
	            return;
	        }

            // Reached when there are no unsaved edits or the user agreed to discard them. A null
            // item loads only on the first call.
            if (item != null || firstTime)
	        {
                string fullpath = Path.GetDirectoryName(processDoc) + "\\" + path;
	            richTextBoxExtended1.RtfEnabled = true;
	            richTextBoxExtended1.EnableToolStrip = true;
				richTextBoxExtended1.LoadFromFile(fullpath);
                lastRtfContent = richTextBoxExtended1.RTF;
                docletsListControl1.UpdateLastSelectedItem();
	            firstTime = false;
	        }
	    }

	    private string GetProcessDocFile()
        {
            DocumentationHelper dh = new DocumentationHelper(VisibleVisioDocument.ActiveDocumentInstance);

            FileInfo vsdInfg = new FileInfo(TemplateHelper.Instance.LastOpenedPath);
            // The .pdx sits beside the template and takes its base name, so "dir\Plan.vst" maps to
            // "dir\Plan.pdx".
            string path = vsdInfg.Directory.FullName + "\\" + Path.GetFileNameWithoutExtension(vsdInfg.Name) + ".pdx";
            if (File.Exists(path))
            {
                return path;
            }

            // Get all doclets files
            string newPdxFile = dh.GetProcessDocumentationFullPath();
            // Overwrites any file at the target path, then copies the doclet files listed in the
            // source definitions to the new location.
            File.Copy(newPdxFile, path, true);
            string[,] docletFiles = dh.GetProcessDocDefinitions(newPdxFile);
            dh.CopyFilesToNewLocation(docletFiles, newPdxFile, path, false);
            return path;
	    }

	    #region INavigation Members

        /// <summary>
        /// Load current step
        /// </summary>
        /// <returns>true when is loaded complete otherwise false</returns>
	    public bool Next()
	    {
	        // This step never completes through Next.
	        return false;
	    }

        /// <summary>
        /// Switch to thr right step
        /// </summary>
        /// <returns>true when is switched</returns>
	    public bool Prev()
	    {
	        // If saving fails, the wizard stays on this step. Otherwise the editor text and
	        // baseline are cleared and the editor is disabled again.
	        SavePdxFile();
	        if (pdxSaveFailed)
	        {
	            return false;
	        }

	        this.lastRtfContent = string.Empty;
	        richTextBoxExtended1.RTF = string.Empty;
	        richTextBoxExtended1.RtfEnabled = false;
            richTextBoxExtended1.EnableToolStrip = false;
            richTextBoxExtended1.AllowOpen = false;

	        return true;
	    }

	    private void SavePdxFile()
	    {
	        pdxSaveFailed = false;
	        // Writes only when the list reports a possible change and the shown path is not the
	        // default process doc file.
	        if (docletsListControl1.ProcessDocFileMayHaveChanged)
	        {
	            if (!DocumentationHelper.IsDefaultProcessDocFile(processDocpathLabel.Text))
	            {
	                if (!VisibleVisioDocument.ActiveDocumentInstance.DocumentationHelper.SaveProcessDocDefinitions(this.docletsListControl1.DocletFiles, processDocpathLabel.Text))
	                {
	                    pdxSaveFailed = true;
	                }
	            }
	        }
	    }

        /// <summary>
        /// Current step
        /// </summary>
        /// <returns>true</returns>
	    public bool Current()
	    {
	        docletsListControl1.InitControl(TemplateHelper.Instance.LastPatterns);

        // Get doclets path
            if (VisibleVisioDocument.ActiveDocumentInstance != null)
            {
                // GetProcessDocFile is called three times. Only the first call can create and copy
                // files; the later calls find the file and return the same path.
                processDocpathLabel.Text = GetProcessDocFile();

                docletsListControl1.SetProcessDocPath(this.GetProcessDocFile());
                docletsListControl1.DocletFiles = VisibleVisioDocument.ActiveDocumentInstance.DocumentationHelper.GetDocletsFromPath(GetProcessDocFile(), false);

            }

	        return true;
	    }

        /// <summary>
        /// Close current step
        /// </summary>
        /// <returns>true when completed closing</returns>
	    public bool Close()
	    {
	      // Returns false when the definitions could not be saved.
	      SavePdxFile();
	      return !pdxSaveFailed;
	    }
	    #endregion


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false</param>
        protected override void Dispose(bool disposing)
		{
			// Components are disposed only on an explicit Dispose, not from a finalizer.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DocletsControl));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.processDocpathLabel = new System.Windows.Forms.Label();
            this.docletsListControl1 = new PelvoLin.ProcessModeler.Addin.Preference.DocletsListControl();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.richTextBoxExtended1 = new PelvoLin.ProcessModeler.Addin.Util.RichTextBoxExtended();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.processDocpathLabel);
            this.groupBox1.Controls.Add(this.docletsListControl1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // processDocpathLabel
            // 
            resources.ApplyResources(this.processDocpathLabel, "processDocpathLabel");
            this.processDocpathLabel.Name = "processDocpathLabel";
            // 
            // docletsListControl1
            // 
            this.docletsListControl1.AddButtonEnabled = false;
            this.docletsListControl1.ComboIndex = -1;
            this.docletsListControl1.DocletFiles = null;
            this.docletsListControl1.ExpandVaribles = false;
            resources.ApplyResources(this.docletsListControl1, "docletsListControl1");
            this.docletsListControl1.Name = "docletsListControl1";
            this.docletsListControl1.PreviewButtonEnabled = false;
            this.docletsListControl1.ProcessDocFileMayHaveChanged = false;
            this.docletsListControl1.RemoveButtonEnabled = false;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.richTextBoxExtended1);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // richTextBoxExtended1
            // 
            this.richTextBoxExtended1.AcceptsTab = false;
            resources.ApplyResources(this.richTextBoxExtended1, "richTextBoxExtended1");
            this.richTextBoxExtended1.AutoWordSelection = false;
            this.richTextBoxExtended1.DetectURLs = true;
            this.richTextBoxExtended1.Name = "richTextBoxExtended1";
            this.richTextBoxExtended1.ReadOnly = false;
            // 
            // 
            // 
            this.richTextBoxExtended1.RichTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBoxExtended1.RichTextBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("richTextBoxExtended1.RichTextBox.Dock")));
            this.richTextBoxExtended1.RichTextBox.Location = ((System.Drawing.Point)(resources.GetObject("richTextBoxExtended1.RichTextBox.Location")));
            this.richTextBoxExtended1.RichTextBox.Name = "rtb1";
            this.richTextBoxExtended1.RichTextBox.Size = ((System.Drawing.Size)(resources.GetObject("richTextBoxExtended1.RichTextBox.Size")));
            this.richTextBoxExtended1.RichTextBox.TabIndex = ((int)(resources.GetObject("richTextBoxExtended1.RichTextBox.TabIndex")));
            this.richTextBoxExtended1.RTF = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang2055{\\fonttbl{\\f0\\fnil\\fcharset0 Microsoft Sans Serif;}}\r\n\\viewkind4\\uc1\\pard\\f0\\fs17\\par\r\n}\r\n";
            this.richTextBoxExtended1.RtfEnabled = true;
            this.richTextBoxExtended1.TEXT = "";
            // 
            // DocletsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "DocletsControl";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
    }
}
