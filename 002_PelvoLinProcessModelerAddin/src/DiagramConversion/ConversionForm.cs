/*
 * A modal dialog that collects a source, a mapping choice (default or file) and a destination
 * (original location or a directory, with a structure checkbox) for converting diagrams. The
 * constructor builds the controls first, then applies edition-specific icon handling, then
 * localizes the form and keeps the returned resource manager for GetFormResourceString. Convert
 * and Close carry DialogResult OK and Cancel with no click logic, so the caller acts on the
 * dialog's result, while Help opens a fixed help topic.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using PelvoLin.ProcessModeler.Common.Localization;
using System.Reflection;

namespace PelvoLin.ProcessModeler.Addin.DiagramConversion
{
	/// <summary>
	/// Defines the dialog for converting diagrams between different formats.
	/// </summary>
	public class ConversionForm : System.Windows.Forms.Form, ILocalizableForm
	{
		#region Members

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panelButtons;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Button buttonConvert;
		private System.Windows.Forms.GroupBox groupBoxSource;
		private System.Windows.Forms.GroupBox groupBoxMapping;
		private System.Windows.Forms.GroupBox groupBoxDestination;
		private System.Windows.Forms.Label labelSource;
		private System.Windows.Forms.TextBox textBoxSource;
		private System.Windows.Forms.Button buttonBrowseSource;
		private System.Windows.Forms.Button buttonBrowseMapping;
		private System.Windows.Forms.RadioButton radioButtonMappingDefault;
		private System.Windows.Forms.TextBox textBoxMapping;
		private System.Windows.Forms.RadioButton radioButtonMappingFile;
		private System.Windows.Forms.RadioButton radioButtonDestOriginal;
		private System.Windows.Forms.RadioButton radioButtonDestDirectory;
		private System.Windows.Forms.CheckBox checkBoxStructure;
		private System.Windows.Forms.Button buttonBrowseDest;
		private System.Windows.Forms.TextBox textBoxDestination;
		/// <summary>
		/// Set by the constructor from FormHelper.LocalizeResources and may be null, which
		/// GetFormResourceString checks before every lookup.
		/// </summary>
		private FormResourceManager formResourceManager;
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="T:ConversionForm"/> class.
		/// </summary>
		public ConversionForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Icon setup
			//
			IconHelper.Instance.HandleEditionSensitivity(this);

			// Initialize language support
			this.formResourceManager = FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());
		}

		#endregion

		#region Properties

		#region ILocalizableForm Members

		/// <summary>
		/// The name of the base of the resource manager.
		/// </summary>
		public string ResourceManagerBaseName
		{
			// Returns the same fixed resource base name on every call, independent of the form's
			// state.
			get 
			{
				return "PelvoLin.ProcessModeler.Addin.DiagramConversion.Resources.ConversionForm";
			}
		}

		/// <summary>
		/// Returns the current components list.
		/// </summary>
		public System.ComponentModel.IContainer Components
		{
			// Returns the designer container built in InitializeComponent, which owns the tooltip;
			// it is null until that method runs.
			get
			{
				return this.components;
			}
		}

		#endregion

		#endregion

		#region Methods

		#region ILocalizableForm Members

		/// <summary>
		/// Returns a string using the form's resource manager or empty string if it doesn't exist.
		/// </summary>
		/// <param name="key">Resource key.</param>
		/// <returns>Value corresponding to resource key.</returns>
		public string GetFormResourceString(string key)
		{
			// With no resource manager every key yields an empty string; with one, a missing key
			// yields whatever GetStringValueOrNull returns, so callers may need to handle null.
			if(this.formResourceManager != null)
				return this.formResourceManager.GetStringValueOrNull(key);
			return "";
		}

		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">Indicates whether managed resources should be disposed.</param>
		protected override void Dispose(bool disposing)
		{
			// Container components such as the tooltip are released only on an explicit Dispose,
			// not during finalization, and only if InitializeComponent created the container.
			if( disposing && components != null)
			{
				components.Dispose();
			}
			// Runs in every case so the base form releases its own handles.
			base.Dispose(disposing);
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ComponentResourceManager resources  = new ComponentResourceManager(typeof(ConversionForm));
			this.panelButtons = new System.Windows.Forms.Panel();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonClose = new System.Windows.Forms.Button();
			this.buttonConvert = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.textBoxSource = new System.Windows.Forms.TextBox();
			this.buttonBrowseSource = new System.Windows.Forms.Button();
			this.radioButtonMappingDefault = new System.Windows.Forms.RadioButton();
			this.buttonBrowseMapping = new System.Windows.Forms.Button();
			this.textBoxMapping = new System.Windows.Forms.TextBox();
			this.radioButtonDestOriginal = new System.Windows.Forms.RadioButton();
			this.radioButtonDestDirectory = new System.Windows.Forms.RadioButton();
			this.buttonBrowseDest = new System.Windows.Forms.Button();
			this.textBoxDestination = new System.Windows.Forms.TextBox();
			this.checkBoxStructure = new System.Windows.Forms.CheckBox();
			this.groupBoxSource = new System.Windows.Forms.GroupBox();
			this.labelSource = new System.Windows.Forms.Label();
			this.groupBoxMapping = new System.Windows.Forms.GroupBox();
			this.radioButtonMappingFile = new System.Windows.Forms.RadioButton();
			this.groupBoxDestination = new System.Windows.Forms.GroupBox();
			this.panelButtons.SuspendLayout();
			this.groupBoxSource.SuspendLayout();
			this.groupBoxMapping.SuspendLayout();
			this.groupBoxDestination.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelButtons
			// 
			this.panelButtons.AccessibleDescription = null;
			this.panelButtons.AccessibleName = null;
			resources.ApplyResources(this.panelButtons, "panelButtons");
			this.panelButtons.BackgroundImage = null;
			this.panelButtons.Controls.Add(this.buttonHelp);
			this.panelButtons.Controls.Add(this.buttonClose);
			this.panelButtons.Controls.Add(this.buttonConvert);
			this.panelButtons.Font = null;
			this.panelButtons.Name = "panelButtons";
			this.toolTip.SetToolTip(this.panelButtons, resources.GetString("panelButtons.ToolTip"));
			// 
			// buttonHelp
			// 
			this.buttonHelp.AccessibleDescription = null;
			this.buttonHelp.AccessibleName = null;
			resources.ApplyResources(this.buttonHelp, "buttonHelp");
			this.buttonHelp.BackgroundImage = null;
			this.buttonHelp.Name = "buttonHelp";
			this.toolTip.SetToolTip(this.buttonHelp, resources.GetString("buttonHelp.ToolTip"));
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// buttonClose
			// 
			this.buttonClose.AccessibleDescription = null;
			this.buttonClose.AccessibleName = null;
			resources.ApplyResources(this.buttonClose, "buttonClose");
			this.buttonClose.BackgroundImage = null;
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.Name = "buttonClose";
			this.toolTip.SetToolTip(this.buttonClose, resources.GetString("buttonClose.ToolTip"));
			// 
			// buttonConvert
			// 
			this.buttonConvert.AccessibleDescription = null;
			this.buttonConvert.AccessibleName = null;
			resources.ApplyResources(this.buttonConvert, "buttonConvert");
			this.buttonConvert.BackgroundImage = null;
			this.buttonConvert.DialogResult = DialogResult.OK;
			this.buttonConvert.Name = "buttonConvert";
			this.toolTip.SetToolTip(this.buttonConvert, resources.GetString("buttonConvert.ToolTip"));			
			// 
			// textBoxSource
			// 
			this.textBoxSource.AccessibleDescription = null;
			this.textBoxSource.AccessibleName = null;
			resources.ApplyResources(this.textBoxSource, "textBoxSource");
			this.textBoxSource.BackgroundImage = null;
			this.textBoxSource.Font = null;
			this.textBoxSource.Name = "textBoxSource";
			this.textBoxSource.ReadOnly = true;
			this.toolTip.SetToolTip(this.textBoxSource, resources.GetString("textBoxSource.ToolTip"));
			// 
			// buttonBrowseSource
			// 
			this.buttonBrowseSource.AccessibleDescription = null;
			this.buttonBrowseSource.AccessibleName = null;
			resources.ApplyResources(this.buttonBrowseSource, "buttonBrowseSource");
			this.buttonBrowseSource.BackgroundImage = null;
			this.buttonBrowseSource.Font = null;
			this.buttonBrowseSource.Name = "buttonBrowseSource";
			this.toolTip.SetToolTip(this.buttonBrowseSource, resources.GetString("buttonBrowseSource.ToolTip"));
			// 
			// radioButtonMappingDefault
			// 
			this.radioButtonMappingDefault.AccessibleDescription = null;
			this.radioButtonMappingDefault.AccessibleName = null;
			resources.ApplyResources(this.radioButtonMappingDefault, "radioButtonMappingDefault");
			this.radioButtonMappingDefault.BackgroundImage = null;
			this.radioButtonMappingDefault.Checked = true;
			this.radioButtonMappingDefault.Font = null;
			this.radioButtonMappingDefault.Name = "radioButtonMappingDefault";
			this.radioButtonMappingDefault.TabStop = true;
			this.toolTip.SetToolTip(this.radioButtonMappingDefault, resources.GetString("radioButtonMappingDefault.ToolTip"));
			// 
			// buttonBrowseMapping
			// 
			this.buttonBrowseMapping.AccessibleDescription = null;
			this.buttonBrowseMapping.AccessibleName = null;
			resources.ApplyResources(this.buttonBrowseMapping, "buttonBrowseMapping");
			this.buttonBrowseMapping.BackgroundImage = null;
			this.buttonBrowseMapping.Font = null;
			this.buttonBrowseMapping.Name = "buttonBrowseMapping";
			this.toolTip.SetToolTip(this.buttonBrowseMapping, resources.GetString("buttonBrowseMapping.ToolTip"));
			// 
			// textBoxMapping
			// 
			this.textBoxMapping.AccessibleDescription = null;
			this.textBoxMapping.AccessibleName = null;
			resources.ApplyResources(this.textBoxMapping, "textBoxMapping");
			this.textBoxMapping.BackgroundImage = null;
			this.textBoxMapping.Font = null;
			this.textBoxMapping.Name = "textBoxMapping";
			this.textBoxMapping.ReadOnly = true;
			this.toolTip.SetToolTip(this.textBoxMapping, resources.GetString("textBoxMapping.ToolTip"));
			// 
			// radioButtonDestOriginal
			// 
			this.radioButtonDestOriginal.AccessibleDescription = null;
			this.radioButtonDestOriginal.AccessibleName = null;
			resources.ApplyResources(this.radioButtonDestOriginal, "radioButtonDestOriginal");
			this.radioButtonDestOriginal.BackgroundImage = null;
			this.radioButtonDestOriginal.Checked = true;
			this.radioButtonDestOriginal.Font = null;
			this.radioButtonDestOriginal.Name = "radioButtonDestOriginal";
			this.radioButtonDestOriginal.TabStop = true;
			this.toolTip.SetToolTip(this.radioButtonDestOriginal, resources.GetString("radioButtonDestOriginal.ToolTip"));
			// 
			// radioButtonDestDirectory
			// 
			this.radioButtonDestDirectory.AccessibleDescription = null;
			this.radioButtonDestDirectory.AccessibleName = null;
			resources.ApplyResources(this.radioButtonDestDirectory, "radioButtonDestDirectory");
			this.radioButtonDestDirectory.BackgroundImage = null;
			this.radioButtonDestDirectory.Font = null;
			this.radioButtonDestDirectory.Name = "radioButtonDestDirectory";
			this.toolTip.SetToolTip(this.radioButtonDestDirectory, resources.GetString("radioButtonDestDirectory.ToolTip"));
			// 
			// buttonBrowseDest
			// 
			this.buttonBrowseDest.AccessibleDescription = null;
			this.buttonBrowseDest.AccessibleName = null;
			resources.ApplyResources(this.buttonBrowseDest, "buttonBrowseDest");
			this.buttonBrowseDest.BackgroundImage = null;
			this.buttonBrowseDest.Font = null;
			this.buttonBrowseDest.Name = "buttonBrowseDest";
			this.toolTip.SetToolTip(this.buttonBrowseDest, resources.GetString("buttonBrowseDest.ToolTip"));
			// 
			// textBoxDestination
			// 
			this.textBoxDestination.AccessibleDescription = null;
			this.textBoxDestination.AccessibleName = null;
			resources.ApplyResources(this.textBoxDestination, "textBoxDestination");
			this.textBoxDestination.BackgroundImage = null;
			this.textBoxDestination.Font = null;
			this.textBoxDestination.Name = "textBoxDestination";
			this.textBoxDestination.ReadOnly = true;
			this.toolTip.SetToolTip(this.textBoxDestination, resources.GetString("textBoxDestination.ToolTip"));
			// 
			// checkBoxStructure
			// 
			this.checkBoxStructure.AccessibleDescription = null;
			this.checkBoxStructure.AccessibleName = null;
			resources.ApplyResources(this.checkBoxStructure, "checkBoxStructure");
			this.checkBoxStructure.BackgroundImage = null;
			this.checkBoxStructure.Font = null;
			this.checkBoxStructure.Name = "checkBoxStructure";
			this.toolTip.SetToolTip(this.checkBoxStructure, resources.GetString("checkBoxStructure.ToolTip"));
			// 
			// groupBoxSource
			// 
			this.groupBoxSource.AccessibleDescription = null;
			this.groupBoxSource.AccessibleName = null;
			resources.ApplyResources(this.groupBoxSource, "groupBoxSource");
			this.groupBoxSource.BackgroundImage = null;
			this.groupBoxSource.Controls.Add(this.buttonBrowseSource);
			this.groupBoxSource.Controls.Add(this.textBoxSource);
			this.groupBoxSource.Controls.Add(this.labelSource);
			this.groupBoxSource.Font = null;
			this.groupBoxSource.Name = "groupBoxSource";
			this.groupBoxSource.TabStop = false;
			this.toolTip.SetToolTip(this.groupBoxSource, resources.GetString("groupBoxSource.ToolTip"));
			// 
			// labelSource
			// 
			this.labelSource.AccessibleDescription = null;
			this.labelSource.AccessibleName = null;
			resources.ApplyResources(this.labelSource, "labelSource");
			this.labelSource.Font = null;
			this.labelSource.Name = "labelSource";
			this.toolTip.SetToolTip(this.labelSource, resources.GetString("labelSource.ToolTip"));
			// 
			// groupBoxMapping
			// 
			this.groupBoxMapping.AccessibleDescription = null;
			this.groupBoxMapping.AccessibleName = null;
			resources.ApplyResources(this.groupBoxMapping, "groupBoxMapping");
			this.groupBoxMapping.BackgroundImage = null;
			this.groupBoxMapping.Controls.Add(this.buttonBrowseMapping);
			this.groupBoxMapping.Controls.Add(this.textBoxMapping);
			this.groupBoxMapping.Controls.Add(this.radioButtonMappingFile);
			this.groupBoxMapping.Controls.Add(this.radioButtonMappingDefault);
			this.groupBoxMapping.Font = null;
			this.groupBoxMapping.Name = "groupBoxMapping";
			this.groupBoxMapping.TabStop = false;
			this.toolTip.SetToolTip(this.groupBoxMapping, resources.GetString("groupBoxMapping.ToolTip"));
			// 
			// radioButtonMappingFile
			// 
			this.radioButtonMappingFile.AccessibleDescription = null;
			this.radioButtonMappingFile.AccessibleName = null;
			resources.ApplyResources(this.radioButtonMappingFile, "radioButtonMappingFile");
			this.radioButtonMappingFile.BackgroundImage = null;
			this.radioButtonMappingFile.Font = null;
			this.radioButtonMappingFile.Name = "radioButtonMappingFile";
			this.toolTip.SetToolTip(this.radioButtonMappingFile, resources.GetString("radioButtonMappingFile.ToolTip"));
			// 
			// groupBoxDestination
			// 
			this.groupBoxDestination.AccessibleDescription = null;
			this.groupBoxDestination.AccessibleName = null;
			resources.ApplyResources(this.groupBoxDestination, "groupBoxDestination");
			this.groupBoxDestination.BackgroundImage = null;
			this.groupBoxDestination.Controls.Add(this.checkBoxStructure);
			this.groupBoxDestination.Controls.Add(this.buttonBrowseDest);
			this.groupBoxDestination.Controls.Add(this.textBoxDestination);
			this.groupBoxDestination.Controls.Add(this.radioButtonDestDirectory);
			this.groupBoxDestination.Controls.Add(this.radioButtonDestOriginal);
			this.groupBoxDestination.Font = null;
			this.groupBoxDestination.Name = "groupBoxDestination";
			this.groupBoxDestination.TabStop = false;
			this.toolTip.SetToolTip(this.groupBoxDestination, resources.GetString("groupBoxDestination.ToolTip"));
			// 
			// ConversionForm
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.groupBoxDestination);
			this.Controls.Add(this.groupBoxMapping);
			this.Controls.Add(this.groupBoxSource);
			this.Controls.Add(this.panelButtons);
			this.Font = null;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConversionForm";
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.panelButtons.ResumeLayout(false);
			this.groupBoxSource.ResumeLayout(false);
			this.groupBoxSource.PerformLayout();
			this.groupBoxMapping.ResumeLayout(false);
			this.groupBoxMapping.PerformLayout();
			this.groupBoxDestination.ResumeLayout(false);
			this.groupBoxDestination.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
		
		#region Event Handling

		#endregion

		/// <summary>
		/// Wired in InitializeComponent; it always shows the same conversion help topic, whatever
		/// the dialog's current selections.
		/// </summary>
		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			// Display applicable help topic.
			VisioDocumentHelper.ShowHelpTopic(VisioDocumentHelper.HelpTopic.ConversionUtilityBPD);
		}

		#endregion

	}
}
