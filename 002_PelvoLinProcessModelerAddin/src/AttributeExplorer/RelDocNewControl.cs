/*
 * A WinForms user control that lets the user choose how a document is linked to an object: create
 * a new one, optionally from a file or repository template, or relate an existing one imported
 * from a file or the repository. The radio buttons are grouped by the panel or group box that
 * contains them. Three controls fire CheckedChanged into UpdateControls, which enables only the
 * group boxes that fit the current choice. Callers read the final choice through GetAction and the
 * three document type properties.
 */
using System;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Common.Localization;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
	/// <summary>
	/// Control zur Eingabe eines neuen Verbundobjektes zu einem pmObject
	/// </summary>
	public class RelDocNewControl : System.Windows.Forms.UserControl, ILocalizableForm
	{
		#region enums
		/// <summary>
		/// Result of GetAction. The New variants apply only when "relate new" is checked, and the
		/// Import variants only when it is not.
		/// </summary>
		public enum Action
		{
			New,
			NewFromFileTemplate,
			NewFromRepositoryTemplate,
			ImportFromFile,
			ImportFromRepository,
		}
		#endregion

		#region Fields
		private System.Windows.Forms.GroupBox groupBoxDocType;
		private System.Windows.Forms.RadioButton radioButtonPowerPoint;
		private System.Windows.Forms.RadioButton radioButtonExcel;
		private System.Windows.Forms.RadioButton radioButtonWord;
		private System.Windows.Forms.RadioButton radioButtonRelateNew;
		private System.Windows.Forms.RadioButton radioButtonFileTemplate;
		private System.Windows.Forms.RadioButton radioButtonRepositoryTemplate;
		private System.Windows.Forms.CheckBox checkBoxUseTemplate;
		private System.Windows.Forms.RadioButton radioButtonFileImport;
		private System.Windows.Forms.RadioButton radioButtonRepositoryImport;
		private System.Windows.Forms.Panel panelTemplateSource;
		private System.Windows.Forms.Panel panelRelate;
		private System.Windows.Forms.GroupBox groupBoxImportSource;
		private System.Windows.Forms.GroupBox groupBoxTemplate;
		private System.Windows.Forms.RadioButton radioButtonRelateExisting;
		/// <summary> 
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		#endregion

		#region Constructor, Destructor
		/// <summary>
		/// InitializeComponent must run first, because localization, the license checks and
		/// UpdateControls all use the controls it creates.
		/// </summary>
		public RelDocNewControl()
		{
			InitializeComponent();
			PelvoLin.ProcessModeler.Common.Localization.FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());
			
			// LicenseManager-Rechte überprüfen
			this.radioButtonRepositoryImport.Visible = LicenseManager.GetInstance().IsExecutable(Feature.Repository);
			// Without the Repository feature, both repository options are hidden. The file options
			// are checked by default, so the file variants remain selected.
			this.radioButtonRepositoryTemplate.Visible = LicenseManager.GetInstance().IsExecutable(Feature.Repository);
			
			// Display initialieren
			this.UpdateControls();
		}
		#endregion

		#region ILocalizableForm Members
		public string ResourceManagerBaseName
		{
			get{return "PelvoLin.ProcessModeler.Addin.AttributeExplorer.Resources.RelDocNewControl";}
		}

		public System.ComponentModel.IContainer Components
		{
			get
			{
				return this.components;
			}
		}
		#endregion

		#region Dispose
		/// <summary> 
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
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
		#endregion

		#region Komponenten-Designer generierter Code
		/// <summary> 
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RelDocNewControl));
            this.groupBoxDocType = new System.Windows.Forms.GroupBox();
            this.radioButtonPowerPoint = new System.Windows.Forms.RadioButton();
            this.radioButtonExcel = new System.Windows.Forms.RadioButton();
            this.radioButtonWord = new System.Windows.Forms.RadioButton();
            this.radioButtonRelateNew = new System.Windows.Forms.RadioButton();
            this.radioButtonRelateExisting = new System.Windows.Forms.RadioButton();
            this.radioButtonFileTemplate = new System.Windows.Forms.RadioButton();
            this.radioButtonRepositoryTemplate = new System.Windows.Forms.RadioButton();
            this.radioButtonFileImport = new System.Windows.Forms.RadioButton();
            this.radioButtonRepositoryImport = new System.Windows.Forms.RadioButton();
            this.checkBoxUseTemplate = new System.Windows.Forms.CheckBox();
            this.panelTemplateSource = new System.Windows.Forms.Panel();
            this.panelRelate = new System.Windows.Forms.Panel();
            this.groupBoxImportSource = new System.Windows.Forms.GroupBox();
            this.groupBoxTemplate = new System.Windows.Forms.GroupBox();
            this.groupBoxDocType.SuspendLayout();
            this.panelTemplateSource.SuspendLayout();
            this.panelRelate.SuspendLayout();
            this.groupBoxImportSource.SuspendLayout();
            this.groupBoxTemplate.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxDocType
            // 
            this.groupBoxDocType.AccessibleDescription = null;
            this.groupBoxDocType.AccessibleName = null;
            resources.ApplyResources(this.groupBoxDocType, "groupBoxDocType");
            this.groupBoxDocType.BackgroundImage = null;
            this.groupBoxDocType.Controls.Add(this.radioButtonPowerPoint);
            this.groupBoxDocType.Controls.Add(this.radioButtonExcel);
            this.groupBoxDocType.Controls.Add(this.radioButtonWord);
            this.groupBoxDocType.Font = null;
            this.groupBoxDocType.Name = "groupBoxDocType";
            this.groupBoxDocType.TabStop = false;
            // 
            // radioButtonPowerPoint
            // 
            this.radioButtonPowerPoint.AccessibleDescription = null;
            this.radioButtonPowerPoint.AccessibleName = null;
            resources.ApplyResources(this.radioButtonPowerPoint, "radioButtonPowerPoint");
            this.radioButtonPowerPoint.BackgroundImage = null;
            this.radioButtonPowerPoint.Font = null;
            this.radioButtonPowerPoint.Name = "radioButtonPowerPoint";
            // 
            // radioButtonExcel
            // 
            this.radioButtonExcel.AccessibleDescription = null;
            this.radioButtonExcel.AccessibleName = null;
            resources.ApplyResources(this.radioButtonExcel, "radioButtonExcel");
            this.radioButtonExcel.BackgroundImage = null;
            this.radioButtonExcel.Font = null;
            this.radioButtonExcel.Name = "radioButtonExcel";
            // 
            // radioButtonWord
            // 
            this.radioButtonWord.AccessibleDescription = null;
            this.radioButtonWord.AccessibleName = null;
            resources.ApplyResources(this.radioButtonWord, "radioButtonWord");
            this.radioButtonWord.BackgroundImage = null;
            this.radioButtonWord.Checked = true;
            this.radioButtonWord.Font = null;
            this.radioButtonWord.Name = "radioButtonWord";
            this.radioButtonWord.TabStop = true;
            // 
            // radioButtonRelateNew
            // 
            this.radioButtonRelateNew.AccessibleDescription = null;
            this.radioButtonRelateNew.AccessibleName = null;
            resources.ApplyResources(this.radioButtonRelateNew, "radioButtonRelateNew");
            this.radioButtonRelateNew.BackgroundImage = null;
            this.radioButtonRelateNew.Checked = true;
            this.radioButtonRelateNew.Font = null;
            this.radioButtonRelateNew.Name = "radioButtonRelateNew";
            this.radioButtonRelateNew.TabStop = true;
            this.radioButtonRelateNew.CheckedChanged += new System.EventHandler(this.UpdateControls);
            // 
            // radioButtonRelateExisting
            // 
            this.radioButtonRelateExisting.AccessibleDescription = null;
            this.radioButtonRelateExisting.AccessibleName = null;
            resources.ApplyResources(this.radioButtonRelateExisting, "radioButtonRelateExisting");
            this.radioButtonRelateExisting.BackgroundImage = null;
            this.radioButtonRelateExisting.Font = null;
            this.radioButtonRelateExisting.Name = "radioButtonRelateExisting";
            this.radioButtonRelateExisting.CheckedChanged += new System.EventHandler(this.UpdateControls);
            // 
            // radioButtonFileTemplate
            // 
            this.radioButtonFileTemplate.AccessibleDescription = null;
            this.radioButtonFileTemplate.AccessibleName = null;
            resources.ApplyResources(this.radioButtonFileTemplate, "radioButtonFileTemplate");
            this.radioButtonFileTemplate.BackgroundImage = null;
            this.radioButtonFileTemplate.Checked = true;
            this.radioButtonFileTemplate.Font = null;
            this.radioButtonFileTemplate.Name = "radioButtonFileTemplate";
            this.radioButtonFileTemplate.TabStop = true;
            // 
            // radioButtonRepositoryTemplate
            // 
            this.radioButtonRepositoryTemplate.AccessibleDescription = null;
            this.radioButtonRepositoryTemplate.AccessibleName = null;
            resources.ApplyResources(this.radioButtonRepositoryTemplate, "radioButtonRepositoryTemplate");
            this.radioButtonRepositoryTemplate.BackgroundImage = null;
            this.radioButtonRepositoryTemplate.Font = null;
            this.radioButtonRepositoryTemplate.Name = "radioButtonRepositoryTemplate";
            // 
            // radioButtonFileImport
            // 
            this.radioButtonFileImport.AccessibleDescription = null;
            this.radioButtonFileImport.AccessibleName = null;
            resources.ApplyResources(this.radioButtonFileImport, "radioButtonFileImport");
            this.radioButtonFileImport.BackgroundImage = null;
            this.radioButtonFileImport.Checked = true;
            this.radioButtonFileImport.Font = null;
            this.radioButtonFileImport.Name = "radioButtonFileImport";
            this.radioButtonFileImport.TabStop = true;
            // 
            // radioButtonRepositoryImport
            // 
            this.radioButtonRepositoryImport.AccessibleDescription = null;
            this.radioButtonRepositoryImport.AccessibleName = null;
            resources.ApplyResources(this.radioButtonRepositoryImport, "radioButtonRepositoryImport");
            this.radioButtonRepositoryImport.BackgroundImage = null;
            this.radioButtonRepositoryImport.Font = null;
            this.radioButtonRepositoryImport.Name = "radioButtonRepositoryImport";
            // 
            // checkBoxUseTemplate
            // 
            this.checkBoxUseTemplate.AccessibleDescription = null;
            this.checkBoxUseTemplate.AccessibleName = null;
            resources.ApplyResources(this.checkBoxUseTemplate, "checkBoxUseTemplate");
            this.checkBoxUseTemplate.BackgroundImage = null;
            this.checkBoxUseTemplate.Font = null;
            this.checkBoxUseTemplate.Name = "checkBoxUseTemplate";
            this.checkBoxUseTemplate.CheckedChanged += new System.EventHandler(this.UpdateControls);
            // 
            // panelTemplateSource
            // 
            this.panelTemplateSource.AccessibleDescription = null;
            this.panelTemplateSource.AccessibleName = null;
            resources.ApplyResources(this.panelTemplateSource, "panelTemplateSource");
            this.panelTemplateSource.BackgroundImage = null;
            this.panelTemplateSource.Controls.Add(this.radioButtonFileTemplate);
            this.panelTemplateSource.Controls.Add(this.radioButtonRepositoryTemplate);
            this.panelTemplateSource.Font = null;
            this.panelTemplateSource.Name = "panelTemplateSource";
            // 
            // panelRelate
            // 
            this.panelRelate.AccessibleDescription = null;
            this.panelRelate.AccessibleName = null;
            resources.ApplyResources(this.panelRelate, "panelRelate");
            this.panelRelate.BackgroundImage = null;
            this.panelRelate.Controls.Add(this.radioButtonRelateNew);
            this.panelRelate.Controls.Add(this.radioButtonRelateExisting);
            this.panelRelate.Controls.Add(this.groupBoxDocType);
            this.panelRelate.Controls.Add(this.groupBoxImportSource);
            this.panelRelate.Controls.Add(this.groupBoxTemplate);
            this.panelRelate.Font = null;
            this.panelRelate.Name = "panelRelate";
            // 
            // groupBoxImportSource
            // 
            this.groupBoxImportSource.AccessibleDescription = null;
            this.groupBoxImportSource.AccessibleName = null;
            resources.ApplyResources(this.groupBoxImportSource, "groupBoxImportSource");
            this.groupBoxImportSource.BackgroundImage = null;
            this.groupBoxImportSource.Controls.Add(this.radioButtonRepositoryImport);
            this.groupBoxImportSource.Controls.Add(this.radioButtonFileImport);
            this.groupBoxImportSource.Font = null;
            this.groupBoxImportSource.Name = "groupBoxImportSource";
            this.groupBoxImportSource.TabStop = false;
            // 
            // groupBoxTemplate
            // 
            this.groupBoxTemplate.AccessibleDescription = null;
            this.groupBoxTemplate.AccessibleName = null;
            resources.ApplyResources(this.groupBoxTemplate, "groupBoxTemplate");
            this.groupBoxTemplate.BackgroundImage = null;
            this.groupBoxTemplate.Controls.Add(this.checkBoxUseTemplate);
            this.groupBoxTemplate.Controls.Add(this.panelTemplateSource);
            this.groupBoxTemplate.Font = null;
            this.groupBoxTemplate.Name = "groupBoxTemplate";
            this.groupBoxTemplate.TabStop = false;
            // 
            // RelDocNewControl
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.panelRelate);
            this.Font = null;
            this.Name = "RelDocNewControl";
            this.groupBoxDocType.ResumeLayout(false);
            this.panelTemplateSource.ResumeLayout(false);
            this.panelRelate.ResumeLayout(false);
            this.groupBoxImportSource.ResumeLayout(false);
            this.groupBoxTemplate.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		#region private Member
		/// <summary>
		/// Derives every Enabled state from the current check states. Running it again gives the
		/// same result, so it does not matter how often it is called.
		/// </summary>
		private void UpdateControls()
		{
			// Vorlagen-GroupBox updaten
			this._groupBoxTemplateUpdate();
			
			// Inhalte des zu erstellenden Dokumentes
			this._groupBoxDocTypeUpdate();
			
			// Inhalte vom Server laden
			this.groupBoxImportSource.Enabled = this.radioButtonRelateExisting.Checked;
		}
		
		/// <summary>
		/// Shared CheckedChanged handler. Switching between the two relate buttons raises the event
		/// on both, so the update runs twice, with the same outcome.
		/// </summary>
		private void UpdateControls(object sender, System.EventArgs e)
		{
			this.UpdateControls();
		}
		#endregion

		#region private Sub
		/// <summary>
		/// panelTemplateSource follows the checkbox even while the whole group is disabled, so the
		/// checkbox state is kept when the user switches back.
		/// </summary>
		private void _groupBoxTemplateUpdate()
		{
			// Aktivierung/Deaktivierung der gesamten GroupBox Vorlage
			this.groupBoxTemplate.Enabled = this.radioButtonRelateNew.Checked;
			
			// Vorlage verwenden - Checkbox
			this.panelTemplateSource.Enabled = this.checkBoxUseTemplate.Checked;
		}
		
		private void _groupBoxDocTypeUpdate()
		{
			// Aktivierung/Deaktivierung der gesamten GroupBox Dokumententyp
			this.groupBoxDocType.Enabled = this.radioButtonRelateNew.Checked;
		}
		#endregion
		
		/// <summary>
		/// Walks the choices from the outer group to the inner ones. For example, with "relate new"
		/// checked, "use template" checked and the repository template selected, it returns
		/// NewFromRepositoryTemplate. Any state in which "relate new" is unchecked falls through to
		/// the import branch.
		/// </summary>
		public RelDocNewControl.Action GetAction()
		{
			if(this.radioButtonRelateNew.Checked)
			{
				if(this.checkBoxUseTemplate.Checked)
				{
					if(this.radioButtonFileTemplate.Checked)
					{
						return RelDocNewControl.Action.NewFromFileTemplate;
					}
					else
					{
						return RelDocNewControl.Action.NewFromRepositoryTemplate;
					}
				}
				else
				{
					return RelDocNewControl.Action.New;
				}
			}
			// With the designer defaults, this returns ImportFromFile unless the repository import
			// option is selected.
			if(this.radioButtonFileImport.Checked)
			{
				return RelDocNewControl.Action.ImportFromFile;
			}
			else
			{
				return RelDocNewControl.Action.ImportFromRepository;
			}
		}
		
		#region Properties
		/// <summary>
		/// Word is checked by default. These properties are read regardless of the action, so they
		/// matter only for the New variants.
		/// </summary>
		public bool IsWordDocument
		{
			get
			{
				return this.radioButtonWord.Checked;
			}
		}
		
		public bool IsExcelDocument
		{
			get
			{
				return this.radioButtonExcel.Checked;
			}
		}
		
		public bool IsPowerpointDocument
		{
			get
			{
				return this.radioButtonPowerPoint.Checked;
			}
		}
		#endregion
	}
}
