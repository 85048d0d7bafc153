/*
 * A user control for choosing between a default setting and an explicit probability entered in a
 * two-decimal numeric field beside a percent label. The Probability property maps both ways
 * between the two radio buttons and the field, using the NoProbability sentinel for the default
 * choice. Any radio switch, value change or leaving the field raises ProbabilityChanged, and
 * subscribers read Probability for the new value.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Localization;

namespace PelvoLin.ProcessModeler.Addin.Simulation
{
	public class ProbabilityControl : System.Windows.Forms.UserControl, ILocalizableForm
	{
        /// <summary>
        /// Sentinel for the default choice: the getter returns it when the default radio button is
        /// checked, and the setter checks the default button when given it.
        /// </summary>
        public const double NoProbability = double.MinValue;
        public event EventHandler ProbabilityChanged;

		#region Fields

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBoxProbability;
		private System.Windows.Forms.Label labelPercent;
		private System.Windows.Forms.NumericUpDown numericUpDownProb;
		private System.Windows.Forms.RadioButton radioButtonProbability;
		private System.Windows.Forms.RadioButton radioButtonDefault;
		private System.Windows.Forms.ToolTip toolTip;

		#endregion

		#region Constructor

		public ProbabilityControl()
		{
			InitializeComponent();
            FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());
		}	
		#endregion

        public string ResourceManagerBaseName
        {
            get 
            {
                return "PelvoLin.ProcessModeler.Addin.Simulation.Resources.ProbabilityControl";
            }
        }

        public System.ComponentModel.IContainer Components
        {
            get
            {
                return components;
            }
        }

        #region Properties

        public double Probability
        {
            get 
            {
                if (radioButtonProbability.Checked)
                {
                    // Only the explicit choice yields a real number, for example a field value of
                    // 12.50 returns 12.5.
                    return Convert.ToDouble(numericUpDownProb.Value);
                }
                else
                {
                    return NoProbability;
                }
            }
            set
            { 
                // Any other value must fall within the numeric field's range, because setting
                // NumericUpDown.Value outside it throws.
                if (value != NoProbability)
                {
                    radioButtonProbability.Checked = true;
                    // Changing Checked and Value here fires the handlers below, so one set can
                    // raise ProbabilityChanged more than once.
                    numericUpDownProb.Value = Convert.ToDecimal(value);
                }
                else
                {
                    radioButtonDefault.Checked = true;
                    // Reset to zero so a later switch to the explicit choice starts from 0.
                    numericUpDownProb.Value = 0;
                }
            }
        }

		#endregion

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProbabilityControl));
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.numericUpDownProb = new System.Windows.Forms.NumericUpDown();
			this.radioButtonDefault = new System.Windows.Forms.RadioButton();
			this.groupBoxProbability = new System.Windows.Forms.GroupBox();
			this.labelPercent = new System.Windows.Forms.Label();
			this.radioButtonProbability = new System.Windows.Forms.RadioButton();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownProb)).BeginInit();
			this.groupBoxProbability.SuspendLayout();
			this.SuspendLayout();
			// 
			// numericUpDownProb
			// 
			this.numericUpDownProb.AccessibleDescription = null;
			this.numericUpDownProb.AccessibleName = null;
			resources.ApplyResources(this.numericUpDownProb, "numericUpDownProb");
			this.numericUpDownProb.DecimalPlaces = 2;
			this.numericUpDownProb.Font = null;
			this.numericUpDownProb.Name = "numericUpDownProb";
			this.toolTip.SetToolTip(this.numericUpDownProb, resources.GetString("numericUpDownProb.ToolTip"));
			this.numericUpDownProb.ValueChanged += new System.EventHandler(this.numericUpDownProb_ValueChanged);
			this.numericUpDownProb.Leave += new System.EventHandler(this.numericUpDownProb_Leave);
			// 
			// radioButtonDefault
			// 
			this.radioButtonDefault.AccessibleDescription = null;
			this.radioButtonDefault.AccessibleName = null;
			resources.ApplyResources(this.radioButtonDefault, "radioButtonDefault");
			this.radioButtonDefault.BackgroundImage = null;
			this.radioButtonDefault.Checked = true;
			this.radioButtonDefault.Font = null;
			this.radioButtonDefault.Name = "radioButtonDefault";
			this.radioButtonDefault.TabStop = true;
			this.toolTip.SetToolTip(this.radioButtonDefault, resources.GetString("radioButtonDefault.ToolTip"));
			this.radioButtonDefault.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// groupBoxProbability
			// 
			this.groupBoxProbability.AccessibleDescription = null;
			this.groupBoxProbability.AccessibleName = null;
			resources.ApplyResources(this.groupBoxProbability, "groupBoxProbability");
			this.groupBoxProbability.BackgroundImage = null;
			this.groupBoxProbability.Controls.Add(this.labelPercent);
			this.groupBoxProbability.Controls.Add(this.numericUpDownProb);
			this.groupBoxProbability.Controls.Add(this.radioButtonProbability);
			this.groupBoxProbability.Controls.Add(this.radioButtonDefault);
			this.groupBoxProbability.Font = null;
			this.groupBoxProbability.Name = "groupBoxProbability";
			this.groupBoxProbability.TabStop = false;
			this.toolTip.SetToolTip(this.groupBoxProbability, resources.GetString("groupBoxProbability.ToolTip"));
			// 
			// labelPercent
			// 
			this.labelPercent.AccessibleDescription = null;
			this.labelPercent.AccessibleName = null;
			resources.ApplyResources(this.labelPercent, "labelPercent");
			this.labelPercent.Font = null;
			this.labelPercent.Name = "labelPercent";
			this.toolTip.SetToolTip(this.labelPercent, resources.GetString("labelPercent.ToolTip"));
			// 
			// radioButtonProbability
			// 
			this.radioButtonProbability.AccessibleDescription = null;
			this.radioButtonProbability.AccessibleName = null;
			resources.ApplyResources(this.radioButtonProbability, "radioButtonProbability");
			this.radioButtonProbability.BackgroundImage = null;
			this.radioButtonProbability.Font = null;
			this.radioButtonProbability.Name = "radioButtonProbability";
			this.toolTip.SetToolTip(this.radioButtonProbability, resources.GetString("radioButtonProbability.ToolTip"));
			this.radioButtonProbability.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// ProbabilityControl
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.groupBoxProbability);
			this.Font = null;
			this.Name = "ProbabilityControl";
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownProb)).EndInit();
			this.groupBoxProbability.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

        #region Event and Event Raiser
        private void radioButton_CheckedChanged( object sender, System.EventArgs e )
		{
            numericUpDownProb.Enabled = radioButtonProbability.Checked;
            labelPercent.Enabled = radioButtonProbability.Checked;

            // Both radio buttons share this handler, so a switch runs it for the button being
            // cleared and the one being set, raising the event twice.
            OnProbabilityChanged();
		}

		private void numericUpDownProb_ValueChanged( object sender, System.EventArgs e )
		{
            OnProbabilityChanged();
		}

        private void OnProbabilityChanged()
        {
            // Raise an event...
            if (ProbabilityChanged != null)
            {
                // Event args are null, so listeners learn the new value only from Probability.
                ProbabilityChanged(this, null);
            }
        }

		private void numericUpDownProb_Leave(object sender, System.EventArgs e)
		{
			try
			{
				// Commits typed text, parsed with the current culture; unparseable text falls back
				// to 0, and the event is raised even if nothing changed.
				numericUpDownProb.Value = Convert.ToDecimal(numericUpDownProb.Text);
			}
			catch
			{
				numericUpDownProb.Value = 0;
			}
		    OnProbabilityChanged();
		}
		#endregion
	}
}
