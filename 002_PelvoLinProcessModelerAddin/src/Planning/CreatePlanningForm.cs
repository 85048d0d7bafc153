/*
 * Dialog that collects the options for building a project plan from a diagram, a process level or
 * a pool. The constructor builds the controls, then applies edition handling and localization; the
 * resource manager it gets back serves GetFormResourceString. Callers call one of SetDiagram,
 * SetProcessLevel or SetPool before showing the dialog, and read the read-only properties
 * afterwards. OK and Cancel close the dialog through the DialogResult values set in
 * InitializeComponent. Checking the new-plan box turns off and locks the open-in-MS-Project
 * option.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using PelvoLin.ProcessModeler.Interchange;
using PelvoLin.ProcessModeler.Common.Localization;
using System.Reflection;
namespace PelvoLin.ProcessModeler.Addin.Planning
{
	/// <summary>
	/// This dialog lets you define the settings used to create a project plan
	/// from a diagram, a process level or a pool.
	/// </summary>
	public class CreatePlanningForm : System.Windows.Forms.Form, ILocalizableForm
	{
		#region Variables
        private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panelButtons;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.CheckBox checkBoxDuration;
		private System.Windows.Forms.CheckBox checkBoxOpenMSProj;
		private System.Windows.Forms.DateTimePicker dateTimePicker1;
		private System.Windows.Forms.Label labelStartDate;
		private System.Windows.Forms.CheckBox checkBoxLanes;
		private System.Windows.Forms.CheckBox checkBoxNoDependencies;
		private System.Windows.Forms.CheckBox checkBoxNewPlan;
		#endregion

        /// <summary>
        /// Assigned in the constructor. If it stays null, every resource lookup returns an empty
        /// string.
        /// </summary>
        private PelvoLin.ProcessModeler.Common.Localization.FormResourceManager formResourceManager;


		#region Constructors

		public CreatePlanningForm()
		{			
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // Runs after InitializeComponent so that the controls already exist when these helpers
            // see the form.
            IconHelper.Instance.HandleEditionSensitivity(this);

            formResourceManager = FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());
		}

		#endregion

		#region Properties
        public string ResourceManagerBaseName
        {
            get { return "PelvoLin.ProcessModeler.Addin.Planning.Resources.CreatePlanningForm"; }
        }

        /// <summary>
        /// Exposes the designer container, which owns the toolTip.
        /// </summary>
        public IContainer Components
        {
            get { return this.components; }
        }

		/// <summary>
		/// Reads the same checkbox as UseLanesAsNewColumn.
		/// </summary>
		public bool CheckBoxLanes
		{
			get
			{
				return this.checkBoxLanes.Checked;
			}
		}

        /// <summary>
        /// Whatever the manager returns for the key goes unchanged to callers such as SetDiagram,
        /// which assign it to the title. Without a manager the result is "".
        /// </summary>
        public string GetFormResourceString(string key)
        {
            if (formResourceManager != null)
            {
                return formResourceManager.GetStringValueOrNull(key);
            }
            else
            {
                return "";
            }
        }
		

		/// <summary>
		/// Only the diagram mode lets the user set this; the process-level and pool modes force it
		/// to false.
		/// </summary>
		public bool CreateNewPlanForEachProcess
		{
			get
			{
				return this.checkBoxNewPlan.Checked;
			}
		}


		public bool NoDependencies
		{
			get
			{
				return this.checkBoxNoDependencies.Checked;
			}
		}


		public bool UseDuration
		{
			get
			{
				return this.checkBoxDuration.Checked;
			}
		}


		/// <summary>
		/// DateTimePicker.Value, so the value carries a time of day as well as the start date.
		/// </summary>
		public DateTime Date
		{
			get
			{
				return this.dateTimePicker1.Value;
			}
		}


		/// <summary>
		/// Checked by default in InitializeComponent. Forced to false whenever the new-plan box is
		/// checked.
		/// </summary>
		public bool OpenInMSProject
		{
			get
			{
				return this.checkBoxOpenMSProj.Checked;
			}
		}


		public bool UseLanesAsNewColumn
		{
			get
			{
				return this.checkBoxLanes.Checked;
			}
		}
		
		#endregion

		#region Methods

        /// <summary>
        /// Call this before ShowDialog. Unchecking a checked new-plan box raises CheckedChanged,
        /// which re-enables the MS Project option; unchecking an already clear box raises nothing.
        /// </summary>
        public void SetDiagram()
        {
            this.Text = GetFormResourceString("form.text.diagram");
            this.checkBoxNewPlan.Checked = false;
            this.checkBoxNewPlan.Enabled = true;
        }

        /// <summary>
        /// Locks the new-plan option off, so a single plan is produced.
        /// </summary>
        public void SetProcessLevel()
        {
            this.Text = GetFormResourceString("form.text.processlevel");
            this.checkBoxNewPlan.Checked = false;
            this.checkBoxNewPlan.Enabled = false;
        }

        /// <summary>
        /// Behaves like SetProcessLevel, with only the title text differing.
        /// </summary>
        public void SetPool()
        {
            this.Text = GetFormResourceString("form.text.pool");
            this.checkBoxNewPlan.Checked = false;
            this.checkBoxNewPlan.Enabled = false;
        }

		/// <summary>
		/// Clean up any resources being used.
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
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreatePlanningForm));
            this.panelButtons = new System.Windows.Forms.Panel();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.checkBoxDuration = new System.Windows.Forms.CheckBox();
            this.checkBoxOpenMSProj = new System.Windows.Forms.CheckBox();
            this.dateTimePicker1 = new System.Windows.Forms.DateTimePicker();
            this.checkBoxLanes = new System.Windows.Forms.CheckBox();
            this.checkBoxNoDependencies = new System.Windows.Forms.CheckBox();
            this.checkBoxNewPlan = new System.Windows.Forms.CheckBox();
            this.labelStartDate = new System.Windows.Forms.Label();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.buttonHelp);
            this.panelButtons.Controls.Add(this.buttonCancel);
            this.panelButtons.Controls.Add(this.buttonOk);
            resources.ApplyResources(this.panelButtons, "panelButtons");
            this.panelButtons.Name = "panelButtons";
            // 
            // buttonHelp
            // 
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.buttonHelp.Name = "buttonHelp";
            this.toolTip.SetToolTip(this.buttonHelp, resources.GetString("buttonHelp.ToolTip"));
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.toolTip.SetToolTip(this.buttonCancel, resources.GetString("buttonCancel.ToolTip"));
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Name = "buttonOk";
            this.toolTip.SetToolTip(this.buttonOk, resources.GetString("buttonOk.ToolTip"));
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // checkBoxDuration
            // 
            resources.ApplyResources(this.checkBoxDuration, "checkBoxDuration");
            this.checkBoxDuration.Name = "checkBoxDuration";
            this.toolTip.SetToolTip(this.checkBoxDuration, resources.GetString("checkBoxDuration.ToolTip"));
            // 
            // checkBoxOpenMSProj
            // 
            this.checkBoxOpenMSProj.Checked = true;
            this.checkBoxOpenMSProj.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxOpenMSProj, "checkBoxOpenMSProj");
            this.checkBoxOpenMSProj.Name = "checkBoxOpenMSProj";
            this.toolTip.SetToolTip(this.checkBoxOpenMSProj, resources.GetString("checkBoxOpenMSProj.ToolTip"));
            this.checkBoxOpenMSProj.CheckedChanged += new System.EventHandler(this.checkBoxOpenMSProj_CheckedChanged);
            // 
            // dateTimePicker1
            // 
            resources.ApplyResources(this.dateTimePicker1, "dateTimePicker1");
            this.dateTimePicker1.Name = "dateTimePicker1";
            this.toolTip.SetToolTip(this.dateTimePicker1, resources.GetString("dateTimePicker1.ToolTip"));
            // 
            // checkBoxLanes
            // 
            resources.ApplyResources(this.checkBoxLanes, "checkBoxLanes");
            this.checkBoxLanes.Name = "checkBoxLanes";
            this.toolTip.SetToolTip(this.checkBoxLanes, resources.GetString("checkBoxLanes.ToolTip"));
            // 
            // checkBoxNoDependencies
            // 
            resources.ApplyResources(this.checkBoxNoDependencies, "checkBoxNoDependencies");
            this.checkBoxNoDependencies.Name = "checkBoxNoDependencies";
            this.toolTip.SetToolTip(this.checkBoxNoDependencies, resources.GetString("checkBoxNoDependencies.ToolTip"));
            // 
            // checkBoxNewPlan
            // 
            resources.ApplyResources(this.checkBoxNewPlan, "checkBoxNewPlan");
            this.checkBoxNewPlan.Name = "checkBoxNewPlan";
            this.toolTip.SetToolTip(this.checkBoxNewPlan, resources.GetString("checkBoxNewPlan.ToolTip"));
            this.checkBoxNewPlan.CheckedChanged += new System.EventHandler(this.checkBoxNewPlan_CheckedChanged);
            // 
            // labelStartDate
            // 
            resources.ApplyResources(this.labelStartDate, "labelStartDate");
            this.labelStartDate.Name = "labelStartDate";
            // 
            // CreatePlanningForm
            // 
            this.AcceptButton = this.buttonOk;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.checkBoxNewPlan);
            this.Controls.Add(this.checkBoxNoDependencies);
            this.Controls.Add(this.checkBoxLanes);
            this.Controls.Add(this.labelStartDate);
            this.Controls.Add(this.dateTimePicker1);
            this.Controls.Add(this.checkBoxOpenMSProj);
            this.Controls.Add(this.checkBoxDuration);
            this.Controls.Add(this.panelButtons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreatePlanningForm";
            this.panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);
		}
		#endregion


		/// <summary>
		/// The dialog closes with OK through buttonOk's DialogResult and AcceptButton, so this
		/// handler has no work to do.
		/// </summary>
		private void buttonOk_Click(object sender, System.EventArgs e)
		{
		}

        private void buttonHelp_Click(object sender, System.EventArgs e)
        {
            // Opens the help topic by its numeric id through VisioDocumentHelper.
            VisioDocumentHelper.ShowHelpTopic(26000);
        }

		/// <summary>
		/// Unchecking the new-plan box enables the MS Project checkbox again but does not restore
		/// its previous tick.
		/// </summary>
		private void checkBoxNewPlan_CheckedChanged(object sender, System.EventArgs e)
		{
			this.checkBoxOpenMSProj.Enabled = !this.checkBoxNewPlan.Checked;
			if(this.checkBoxNewPlan.Checked)
				this.checkBoxOpenMSProj.Checked = false;
		}

		private void checkBoxOpenMSProj_CheckedChanged(object sender, System.EventArgs e)
		{
		}
	}
}
