/*
 * Preference page for choosing the process documentation definition file (.pdx) and managing its
 * doclets through an embedded DocletsListControl. Init must supply the Visio document first, since
 * storing and the New button use its DocumentationHelper. LoadPreferences reads the stored path
 * and, when the page is visible, reads the file's doclets through OpenProcessDocFile. The Open and
 * New buttons replace the path and the docletFiles table and mark the file as possibly changed.
 * StorePreferences saves the definitions only when that mark is set or the path differs from the
 * stored one, then writes the path and the expand-variables option to the preferences.
 */
using System;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.Documentation.Patterns;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Preference
{
	/// <summary>
	/// Summary description for ProcessDocPrefControl.
	/// </summary>
	public class ProcessDocPrefControl : System.Windows.Forms.UserControl, IPreferencesControl, ILocalizableForm
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Button buttonProcessDocNew;
		private System.Windows.Forms.Button buttonProcessDocOpen;
		private System.Windows.Forms.TextBox txtProcessDocPath;
		/// <summary>
		/// Set by Init; StorePreferences and the New button use it directly, so Init has to run
		/// before them.
		/// </summary>
		private VisioDocument visioDocument;
		private readonly FormResourceManager formResourceManager;
		/// <summary>
		/// Doclet table read from the current .pdx file or taken from the defaults; it is what gets
		/// saved and copied.
		/// </summary>
		private string[,] docletFiles;
		private System.Windows.Forms.ToolTip toolTip;
		private DocletsListControl docletsListControl1;
		public bool SettingsOk = true;

		public ProcessDocPrefControl()
		{
			InitializeComponent();
			this.formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());
			this.docletsListControl1.OnListViewUpdated+=new DocletsListControl.ListViewUpdated(HandleListViewUpdate);
		}

		void HandleListViewUpdate()
		{
		}

		/// <summary>
		/// Set here when a file is opened or created outside the initial load; StorePreferences
		/// uses it to decide whether to write the definitions.
		/// </summary>
		public bool ProcessDocFileMayHaveChanged
		{
			get{return this.docletsListControl1.ProcessDocFileMayHaveChanged;}
		}

		#region ILocalizableForm Members

		public string ResourceManagerBaseName
		{ 
			get
			{
				return "PelvoLin.ProcessModeler.Addin.Preference.Resources.ProcessDocPrefControl";
			}
		}

		public System.ComponentModel.IContainer Components
		{
			get
			{
				return components;
			}
		}		

		/// <summary>
		/// Text of the read-only path box, kept in the form stored in the registry.
		/// </summary>
		public string ProcessDocPath
		{
			get{return this.txtProcessDocPath.Text;}
			set{this.txtProcessDocPath.Text = value;}
		}

		#endregion

		public string GetFormResourceString(string key)
		{
			if (this.formResourceManager != null)
				return this.formResourceManager.GetStringValueOrNull(key);
			
			return "";
		}

		/// <remarks>
		/// Clean up any resources being used.
		/// </remarks>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcessDocPrefControl));
			this.label7 = new System.Windows.Forms.Label();
			this.buttonProcessDocNew = new System.Windows.Forms.Button();
			this.buttonProcessDocOpen = new System.Windows.Forms.Button();
			this.txtProcessDocPath = new System.Windows.Forms.TextBox();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.docletsListControl1 = new DocletsListControl();
			this.SuspendLayout();
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// buttonProcessDocNew
			// 
			resources.ApplyResources(this.buttonProcessDocNew, "buttonProcessDocNew");
			this.buttonProcessDocNew.Name = "buttonProcessDocNew";
			this.toolTip.SetToolTip(this.buttonProcessDocNew, resources.GetString("buttonProcessDocNew.ToolTip"));
			this.buttonProcessDocNew.Click += new System.EventHandler(this.buttonProcessDocNew_Click);
			// 
			// buttonProcessDocOpen
			// 
			resources.ApplyResources(this.buttonProcessDocOpen, "buttonProcessDocOpen");
			this.buttonProcessDocOpen.Name = "buttonProcessDocOpen";
			this.toolTip.SetToolTip(this.buttonProcessDocOpen, resources.GetString("buttonProcessDocOpen.ToolTip"));
			this.buttonProcessDocOpen.Click += new System.EventHandler(this.buttonProcessDocOpen_Click);
			// 
			// txtProcessDocPath
			// 
			resources.ApplyResources(this.txtProcessDocPath, "txtProcessDocPath");
			this.txtProcessDocPath.Name = "txtProcessDocPath";
			this.txtProcessDocPath.ReadOnly = true;
			this.toolTip.SetToolTip(this.txtProcessDocPath, resources.GetString("txtProcessDocPath.ToolTip"));
			this.txtProcessDocPath.Leave += new System.EventHandler(this.txtProcessDocPath_Leave);
			// 
			// docletsListControl1
			// 
			this.docletsListControl1.AddButtonEnabled = false;
			resources.ApplyResources(this.docletsListControl1, "docletsListControl1");
			this.docletsListControl1.ComboIndex = -1;
			this.docletsListControl1.ExpandVaribles = false;
			this.docletsListControl1.Name = "docletsListControl1";
			this.docletsListControl1.PreviewButtonEnabled = false;
			this.docletsListControl1.ProcessDocFileMayHaveChanged = false;
			this.docletsListControl1.RemoveButtonEnabled = false;
			// 
			// ProcessDocPrefControl
			// 
			this.Controls.Add(this.docletsListControl1);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.buttonProcessDocNew);
			this.Controls.Add(this.buttonProcessDocOpen);
			this.Controls.Add(this.txtProcessDocPath);
			this.Name = "ProcessDocPrefControl";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region IPreferencesControl Members

		/// <summary>
		/// Same as the two-argument overload without patterns.
		/// </summary>
		public void Init(VisioDocument visioDocumentInstance)
		{
			Init(visioDocumentInstance, null);
		}

		/// <summary>
		/// The document is always kept; the doclet list is initialized only when ProcessDoc is
		/// licensed.
		/// </summary>
		public void Init(VisioDocument visioDocumentInstance, DocumentPattern[] patternsToUse)
		{
			this.visioDocument = visioDocumentInstance;
			if (LicenseManager.GetInstance().IsExecutable(Feature.ProcessDoc))
			{
				this.docletsListControl1.InitControl(patternsToUse);
			}
		}

		/// <summary>
		/// Returns false only when saving the definitions fails, and then leaves the preference
		/// entries unchanged. Otherwise the path and expand option are written even when the
		/// feature is not licensed.
		/// </summary>
		public bool StorePreferences() 
		{
			if (LicenseManager.GetInstance().IsExecutable(Feature.ProcessDoc))
			{
				// Example: stored path "a.pdx", box "b.pdx", flag false; the strings differ, so
				// the document's doclets are reset from b.pdx and the definitions are saved there.
				if (this.docletsListControl1.ProcessDocFileMayHaveChanged || !Preferences.Instance.GetString(Preferences.EntryId.ProcessDocFile).Equals(this.txtProcessDocPath.Text))
				{
					string filePathToSaveProcessDocDefinitions = this.ProcessDocPath;

					// supports '%OFFICE_ROOT%'
					filePathToSaveProcessDocDefinitions = Preferences.Instance.GetFilePath(filePathToSaveProcessDocDefinitions); 

					this.visioDocument.Doclets.LoadAndResetDoclets(filePathToSaveProcessDocDefinitions);

					if (!this.visioDocument.DocumentationHelper.SaveProcessDocDefinitions
						(this.docletFiles, filePathToSaveProcessDocDefinitions))
					{
						return false;
					}
				}
			}
			
			// Reached after a successful save or when nothing had to be saved.
			Preferences.Instance.SetString(Preferences.EntryId.ProcessDocFile, this.txtProcessDocPath.Text);
			Preferences.Instance.SetBool(Preferences.EntryId.ProcessDocExpandAttributeVariables, this.docletsListControl1.ExpandVaribles);

			return true;
		}
		
		public bool ControlSettings()
		{
			return true;
		}

		/// <summary>
		/// Loads only when the page is visible or a full reset is requested; loadDefault is passed
		/// on to the preference getters.
		/// </summary>
		public void LoadPreferences(bool loadDefault, bool resetAll)
		{
			if (resetAll || this.Visible)
			{
				if (LicenseManager.GetInstance().IsExecutable(Feature.ProcessDoc))
				{
					this.txtProcessDocPath.Text = Preferences.Instance.GetString(Preferences.EntryId.ProcessDocFile,loadDefault);
					this.docletsListControl1.SetProcessDocPath(this.txtProcessDocPath.Text);
					// Doclets are read only for a visible page, with init true so this load does
					// not raise the changed flag.
					if (this.Visible)
					{	
						OpenProcessDocFile(null, true);
					}
					this.docletsListControl1.ExpandVaribles = Preferences.Instance.GetBool(Preferences.EntryId.ProcessDocExpandAttributeVariables, loadDefault);
				}
			}
		}

		#endregion

		/// <summary>
		/// Does nothing without the ProcessDoc license. With a document, the chosen file is opened
		/// only if CheckProcessDocFile accepts it; without one it is opened unchecked.
		/// </summary>
		private void buttonProcessDocOpen_Click(object sender, System.EventArgs e)
		{
			if (!LicenseManager.GetInstance().IsExecutable(Feature.ProcessDoc))
				return;
			OpenFileDialog openFileDialog1=new OpenFileDialog();
			openFileDialog1.Filter= CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.pdx") + "|*.pdx";
			DialogResult canOpen = openFileDialog1.ShowDialog();

			if(canOpen == DialogResult.OK)
			{
				string fileName = openFileDialog1.FileName;
				if(this.visioDocument != null)
				{
					if(this.visioDocument.DocumentationHelper.CheckProcessDocFile(Preferences.Instance.GetFilePath(fileName), false))
					{
						OpenProcessDocFile(Preferences.Instance.GetFilePath(fileName), false);
					}
				}
				else
				{
					OpenProcessDocFile(Preferences.Instance.GetFilePath(fileName), false);
				}				
			}
		}

		/// <summary>
		/// A null fileToCheck means the path in the text box. Doclets are read only when a document
		/// is set; if that yields null, the path, table and flag stay as they were and only the
		/// list buttons are refreshed. init true marks a load of stored settings and leaves the
		/// changed flag alone.
		/// </summary>
		public void OpenProcessDocFile(string fileToCheck, bool init) 
		{
			string[,] tmpDocletFiles = null;

			string file;
			if (fileToCheck != null)
				file = fileToCheck;
			else
				file = this.txtProcessDocPath.Text;
			
			// Read errors are shown only when the page is visible.
			bool showErrorMessage = this.Visible;
			if (this.visioDocument != null)
				tmpDocletFiles = this.visioDocument.DocumentationHelper.GetDocletsFromPath(file, showErrorMessage);

			if(tmpDocletFiles != null) 
			{
				if (!init)
				{
					this.docletsListControl1.ProcessDocFileMayHaveChanged = true;
				}
			
				this.docletFiles = tmpDocletFiles;
				// Stores the path in its registry form, as the other path updates here do.
				this.txtProcessDocPath.Text = Preferences.Instance.GetFilePathToStoreInRegistry(file);
				this.docletsListControl1.DocletFiles = tmpDocletFiles;
				this.docletsListControl1.ComboIndex = 0;
			}
			
			this.docletsListControl1.UpdateAddRemoveOpen();
		}

		/// <summary>
		/// Creates a new .pdx at the chosen location: answering No replaces the doclets with the
		/// defaults, Yes keeps the current ones. Files are copied from the old location, the box
		/// and flag are updated, and the definitions are saved at once rather than by
		/// StorePreferences.
		/// </summary>
		private void buttonProcessDocNew_Click(object sender, System.EventArgs e)
		{				
			// Taken before the box is overwritten, because it is the source location for the copy.
			string saveFile = this.txtProcessDocPath.Text;
			SaveFileDialog saveFileDialog1=new SaveFileDialog();
			saveFileDialog1.Filter=CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.pdx") + "|*.pdx";
			if(saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				DialogResult result = MessageBox.Show(
					CoreResourceHelper.Instance.GetStringValue("pm.processdoc.save.file.actualsettings"),
					CoreResourceHelper.Instance.GetStringValue("pm.processdoc.save.file.actualsettings.title"),
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question);
				
				if(result == DialogResult.No)
				{		
					this.docletFiles = this.visioDocument.DocumentationHelper.GetDefaultProcessDocDefinitions();
					this.docletsListControl1.DocletFiles = this.docletFiles;
				}

				// use same docType
				this.visioDocument.DocumentationHelper.CopyFilesToNewLocation
					(this.docletFiles, Preferences.Instance.GetFilePath(saveFile), saveFileDialog1.FileName);
				this.txtProcessDocPath.Text = Preferences.Instance.GetFilePathToStoreInRegistry(saveFileDialog1.FileName);
				this.docletsListControl1.ProcessDocFileMayHaveChanged = true;
				this.docletsListControl1.ComboIndex = 0;
				this.visioDocument.DocumentationHelper.SaveProcessDocDefinitions(this.docletFiles, saveFileDialog1.FileName);
				
				this.docletsListControl1.UpdateAddRemoveOpen();
			}
		}

		/// <summary>
		/// Converts whatever the box holds to the registry form when focus leaves it.
		/// </summary>
		private void txtProcessDocPath_Leave(object sender, System.EventArgs e)
		{
			this.txtProcessDocPath.Text = Preferences.Instance.GetFilePathToStoreInRegistry(this.txtProcessDocPath.Text);
		}
	}
}
