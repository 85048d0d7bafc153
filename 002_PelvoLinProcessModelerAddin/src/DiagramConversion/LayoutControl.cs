/*
 * Edits a layout setting through an orientation check box, a stretch check box and two factor
 * boxes that are enabled only while stretching is checked. Every setter goes through Load, which
 * raises the loading flag so that control_Changed still updates the enabled state but does not
 * raise LayoutChanged. Only the user's own edits reach listeners. Factors are clamped to 0.1–10
 * before they reach the boxes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Layout
{
	/// <summary>
	/// Edits a LayoutSetting: whether the pages change their orientation and whether (and by which
	/// factors) the drawing is stretched. LayoutChanged is raised on every change by the user.
	/// </summary>
	public class LayoutControl : UserControl
	{
		/// <summary>
		/// These are the bounds of both factor boxes. ToFactor clamps to them because a
		/// NumericUpDown throws on a value outside Minimum..Maximum.
		/// </summary>
		private const decimal MinimumStretch = 0.1M;
		private const decimal MaximumStretch = 10M;

		private CheckBox checkBoxChangeOrientation;
		private CheckBox checkBoxStretch;
		private Label labelStretchX;
		private NumericUpDown numericUpDownStretchX;
		private Label labelStretchY;
		private NumericUpDown numericUpDownStretchY;

		/// <summary>
		/// True only while Load runs, so that the change events caused by code are not passed on as
		/// LayoutChanged.
		/// </summary>
		private bool loading = false;

		public event EventHandler LayoutChanged;

		public LayoutControl()
		{
			InitializeComponent();
			// The stretch box starts unchecked, so the factor boxes start disabled.
			UpdateEnabled();
		}

		private void InitializeComponent()
		{
			this.checkBoxChangeOrientation = new CheckBox();
			this.checkBoxStretch = new CheckBox();
			this.labelStretchX = new Label();
			this.numericUpDownStretchX = new NumericUpDown();
			this.labelStretchY = new Label();
			this.numericUpDownStretchY = new NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownStretchX)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownStretchY)).BeginInit();
			this.SuspendLayout();

			this.checkBoxChangeOrientation.Location = new Point(0, 0);
			this.checkBoxChangeOrientation.Size = new Size(220, 20);
			this.checkBoxChangeOrientation.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.layout.changeorientation", false);
			this.checkBoxChangeOrientation.CheckedChanged += new EventHandler(this.control_Changed);

			this.checkBoxStretch.Location = new Point(0, 24);
			this.checkBoxStretch.Size = new Size(220, 20);
			this.checkBoxStretch.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.layout.stretch", false);
			this.checkBoxStretch.CheckedChanged += new EventHandler(this.control_Changed);

			this.labelStretchX.Location = new Point(16, 50);
			this.labelStretchX.Size = new Size(20, 20);
			this.labelStretchX.Text = "X";
			this.numericUpDownStretchX.Location = new Point(40, 48);
			this.numericUpDownStretchX.Size = new Size(60, 20);
			this.numericUpDownStretchY.Location = new Point(140, 48);
			this.numericUpDownStretchY.Size = new Size(60, 20);
			this.labelStretchY.Location = new Point(116, 50);
			this.labelStretchY.Size = new Size(20, 20);
			this.labelStretchY.Text = "Y";
			foreach (NumericUpDown numericUpDown in new NumericUpDown[] { this.numericUpDownStretchX, this.numericUpDownStretchY })
			{
				numericUpDown.DecimalPlaces = 1;
				numericUpDown.Increment = 0.1M;
				numericUpDown.Minimum = MinimumStretch;
				numericUpDown.Maximum = MaximumStretch;
				numericUpDown.Value = (decimal)LayoutSetting.DefaultStretch;
				numericUpDown.ValueChanged += new EventHandler(this.control_Changed);
			}

			this.Controls.Add(this.checkBoxChangeOrientation);
			this.Controls.Add(this.checkBoxStretch);
			this.Controls.Add(this.labelStretchX);
			this.Controls.Add(this.numericUpDownStretchX);
			this.Controls.Add(this.labelStretchY);
			this.Controls.Add(this.numericUpDownStretchY);
			this.Name = "LayoutControl";
			this.Size = new Size(224, 72);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownStretchX)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownStretchY)).EndInit();
			this.ResumeLayout(false);
		}

		public bool ChangeOrientation
		{
			get { return checkBoxChangeOrientation.Checked; }
			set { Load(delegate { checkBoxChangeOrientation.Checked = value; }); }
		}

		public float StretchX
		{
			get { return (float)numericUpDownStretchX.Value; }
			set { Load(delegate { numericUpDownStretchX.Value = ToFactor(value); }); }
		}

		public float StretchY
		{
			get { return (float)numericUpDownStretchY.Value; }
			set { Load(delegate { numericUpDownStretchY.Value = ToFactor(value); }); }
		}

		/// <summary>
		/// The setting shown; a new object is returned on each get.
		/// </summary>
		public LayoutSetting LayoutSetting
		{
			get
			{
				// With stretching off, the factors shown are ignored and the default is returned,
				// so a stale value in a disabled box never leaks out.
				return checkBoxStretch.Checked
					? new LayoutSetting(ChangeOrientation, true, StretchX, StretchY)
					: new LayoutSetting(ChangeOrientation, false, LayoutSetting.DefaultStretch, LayoutSetting.DefaultStretch);
			}
			set
			{
				if (value == null)
				{
					value = new LayoutSetting();
				}
				Load(delegate
				{
					checkBoxChangeOrientation.Checked = value.ChangeOrientation;
					checkBoxStretch.Checked = value.Stretch;
					numericUpDownStretchX.Value = ToFactor(value.StretchX);
					numericUpDownStretchY.Value = ToFactor(value.StretchY);
				});
			}
		}

		private static decimal ToFactor(float value)
		{
			// For example, 0.05 gives 0.1, 12.5 gives 10, and 1.5 stays 1.5.
			return Math.Max(MinimumStretch, Math.Min(MaximumStretch, (decimal)value));
		}

		/// <summary>
		/// Sets the controls without raising LayoutChanged.
		/// </summary>
		private void Load(MethodInvoker set)
		{
			loading = true;
			try
			{
				set();
			}
			finally
			{
				// The flag is reset even if a setter throws, so later user edits still raise the
				// event.
				loading = false;
			}
			// This is needed because CheckedChanged does not fire when a check box is set to the
			// value it already has.
			UpdateEnabled();
		}

		private void UpdateEnabled()
		{
			numericUpDownStretchX.Enabled = checkBoxStretch.Checked;
			numericUpDownStretchY.Enabled = checkBoxStretch.Checked;
		}

		private void control_Changed(object sender, EventArgs e)
		{
			UpdateEnabled();
			if (!loading && LayoutChanged != null)
			{
				LayoutChanged(this, EventArgs.Empty);
			}
		}
	}
}
