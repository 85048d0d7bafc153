/*
 * Preference page for the simulation Excel template path and the default simulation scenario.
 * LoadPreferences reads the template path and a Base64 string that ScenarioHelper turns into a
 * scenario; UpdateScenario keeps that scenario and shows its single and group performer counts in
 * a label. The scenario button edits it in a PerformerDefinitionForm. StorePreferences writes both
 * values back, re-encoding the scenario, but only when the Simulation feature is licensed.
 */
using System;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.Simulation.Scenario;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.Simulation.Scenario;

namespace PelvoLin.ProcessModeler.Addin.Preference
{
	/// <summary>
	/// Summary description for SimulationPrefControl.
	/// </summary>
	public class SimulationPrefControl : System.Windows.Forms.UserControl, IPreferencesControl, ILocalizableForm
	{
		/// <summary>
		/// Resource key for a format string with two placeholders, filled with the single and group
		/// performer counts.
		/// </summary>
		private const string KEYS_DEFAULTSCENARIO_TEXT = "defaultscenario.text";
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBoxSimulationTemplate;
		private System.Windows.Forms.GroupBox groupBoxDefaultScenario;
		private System.Windows.Forms.Label labelDefaultScenario;
		private System.Windows.Forms.Button buttonDefaultScenario;
		
		private System.Windows.Forms.Button openSimTemplate;
		private System.Windows.Forms.TextBox textBoxSimTemplatePath;
		private System.Windows.Forms.ToolTip toolTip;

		/// <summary>
		/// Set by Init; the scenario button reloads the document's default scenarios through it, so
		/// Init must run first.
		/// </summary>
		VisioDocument visioDocument;
		private FormResourceManager formResourceManager;
		/// <summary>
		/// Scenario shown in the label and written back by StorePreferences; null until
		/// LoadPreferences or the edit dialog supplies one.
		/// </summary>
		private SimulationScenario simulationScenario;

		/// <summary>
		/// Constructor of the control.
		/// </summary>
		public SimulationPrefControl()
		{
			InitializeComponent();
			formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());
		}

		#region ILocalizableForm Members

		public string ResourceManagerBaseName
		{ 
			get
			{
				return "PelvoLin.ProcessModeler.Addin.Preference.Resources.SimulationPrefControl";
			}
		}

		public System.ComponentModel.IContainer Components
		{
			get
			{
				return components;
			}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimulationPrefControl));
			this.groupBoxDefaultScenario = new System.Windows.Forms.GroupBox();
			this.labelDefaultScenario = new System.Windows.Forms.Label();
			this.buttonDefaultScenario = new System.Windows.Forms.Button();
			this.groupBoxSimulationTemplate = new System.Windows.Forms.GroupBox();
			this.openSimTemplate = new System.Windows.Forms.Button();
			this.textBoxSimTemplatePath = new System.Windows.Forms.TextBox();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.groupBoxDefaultScenario.SuspendLayout();
			this.groupBoxSimulationTemplate.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxDefaultScenario
			// 
			this.groupBoxDefaultScenario.Controls.Add(this.labelDefaultScenario);
			this.groupBoxDefaultScenario.Controls.Add(this.buttonDefaultScenario);
			resources.ApplyResources(this.groupBoxDefaultScenario, "groupBoxDefaultScenario");
			this.groupBoxDefaultScenario.Name = "groupBoxDefaultScenario";
			this.groupBoxDefaultScenario.TabStop = false;
			// 
			// labelDefaultScenario
			// 
			resources.ApplyResources(this.labelDefaultScenario, "labelDefaultScenario");
			this.labelDefaultScenario.Name = "labelDefaultScenario";
			// 
			// buttonDefaultScenario
			// 
			resources.ApplyResources(this.buttonDefaultScenario, "buttonDefaultScenario");
			this.buttonDefaultScenario.Name = "buttonDefaultScenario";
			this.toolTip.SetToolTip(this.buttonDefaultScenario, resources.GetString("buttonDefaultScenario.ToolTip"));
			this.buttonDefaultScenario.Click += new System.EventHandler(this.buttonDefaultScenario_Click);
			// 
			// groupBoxSimulationTemplate
			// 
			this.groupBoxSimulationTemplate.Controls.Add(this.openSimTemplate);
			this.groupBoxSimulationTemplate.Controls.Add(this.textBoxSimTemplatePath);
			resources.ApplyResources(this.groupBoxSimulationTemplate, "groupBoxSimulationTemplate");
			this.groupBoxSimulationTemplate.Name = "groupBoxSimulationTemplate";
			this.groupBoxSimulationTemplate.TabStop = false;
			// 
			// openSimTemplate
			// 
			resources.ApplyResources(this.openSimTemplate, "openSimTemplate");
			this.openSimTemplate.Name = "openSimTemplate";
			this.openSimTemplate.Click += new System.EventHandler(this.openSimTemplate_Click);
			// 
			// textBoxSimTemplatePath
			// 
			resources.ApplyResources(this.textBoxSimTemplatePath, "textBoxSimTemplatePath");
			this.textBoxSimTemplatePath.Name = "textBoxSimTemplatePath";
			this.textBoxSimTemplatePath.ReadOnly = true;
			// 
			// SimulationPrefControl
			// 
			this.Controls.Add(this.groupBoxSimulationTemplate);
			this.Controls.Add(this.groupBoxDefaultScenario);
			this.Name = "SimulationPrefControl";
			resources.ApplyResources(this, "$this");
			this.groupBoxDefaultScenario.ResumeLayout(false);
			this.groupBoxSimulationTemplate.ResumeLayout(false);
			this.groupBoxSimulationTemplate.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
		
		#region IPreferencesControl Members

		/// <summary>
		/// Only keeps the document; nothing is loaded here.
		/// </summary>
		public void Init(VisioDocument visioDocument)
		{
			this.visioDocument = visioDocument;
		}
		/// <summary>
		/// Returns true in every case; writes nothing when Simulation is not licensed.
		/// </summary>
		public bool StorePreferences()
		{
			if (LicenseManager.GetInstance().IsExecutable(Feature.Simulation))
			{
				Preferences.Instance.SetString(Preferences.EntryId.SimulationTemplatePath,
					this.textBoxSimTemplatePath.Text);
				Preferences.Instance.SetString(Preferences.EntryId.SimulationDefaultScenario,
					ScenarioHelper.GetScenarioAsBase64EncodedString(this.simulationScenario));
			}					
			return true;
		}
		
		public bool ControlSettings()
		{
			return true;
		}

		/// <summary>
		/// Reads only when the page is visible or a full reset is requested and Simulation is
		/// licensed; otherwise the path and scenario keep their previous values.
		/// </summary>
		public void LoadPreferences(bool loadDefault, bool resetAll)
		{
			if (resetAll || this.Visible)
			{				
				if (LicenseManager.GetInstance().IsExecutable(Feature.Simulation))
				{
					this.textBoxSimTemplatePath.Text = Preferences.Instance.GetString(Preferences.EntryId.SimulationTemplatePath,loadDefault);
					string scenarioString = Preferences.Instance.GetString(Preferences.EntryId.SimulationDefaultScenario,loadDefault);
					this.UpdateScenario(ScenarioHelper.GetBase64EncodedStringAsScenario(scenarioString));
				}
			}			
		}

		#endregion

		/// <summary>
		/// Picks a single .xlt or .xltx file; the path is kept in registry form and saved only by
		/// StorePreferences.
		/// </summary>
		private void openSimTemplate_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog openFileDialog1=new OpenFileDialog();
			openFileDialog1.Filter= CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.xlt.xltx") + "|*.xlt;*.xltx";
			openFileDialog1.Multiselect=false;
			DialogResult canOpen = openFileDialog1.ShowDialog();

			if(canOpen == DialogResult.OK)
			{
				this.textBoxSimTemplatePath.Text = Preferences.Instance.GetFilePathToStoreInRegistry(openFileDialog1.FileName); 
			}
		}

		/// <summary>
		/// Opens the editor on the current scenario. On OK the first scenario it returns becomes
		/// the default, and the document reloads its default scenarios right away, before
		/// StorePreferences writes the new one.
		/// </summary>
		private void buttonDefaultScenario_Click(object sender, System.EventArgs e)
		{
			PerformerDefinitionForm performerDefinitionForm = new PerformerDefinitionForm(simulationScenario);
			if (performerDefinitionForm.ShowDialog() == DialogResult.OK)
			{
				this.UpdateScenario((SimulationScenario)performerDefinitionForm.SimulationScenarios[0]);
				this.visioDocument.ScenarioHelper.LoadDefaultSimulationScenarios();
			}
		}

		/// <summary>
		/// Keeps the scenario and shows its counts; for example 3 single and 2 group performers
		/// fill the two placeholders with 3 and 2. The scenario must not be null, because its
		/// collections are read.
		/// </summary>
		private void UpdateScenario(SimulationScenario scenario)
		{
			this.simulationScenario = scenario;
			this.labelDefaultScenario.Text = String.Format(GetFormResourceString(KEYS_DEFAULTSCENARIO_TEXT), 
					this.simulationScenario.SinglePerformers.Count, 
					this.simulationScenario.GroupPerformers.Count);
		}
	}
}
