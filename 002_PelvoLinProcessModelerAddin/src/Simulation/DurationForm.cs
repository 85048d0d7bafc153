using System;
using System.Globalization;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Simulation
{
	/// <summary>
	/// Edits a duration (the time cycle of a timer event) as hours, minutes and seconds; the
	/// text is "h:mm:ss" as DateTimeUtil writes it.
	/// </summary>
	public class DurationForm : Form
	{
		private readonly NumericUpDown numericUpDownHours = new NumericUpDown();
		private readonly NumericUpDown numericUpDownMinutes = new NumericUpDown();
		private readonly NumericUpDown numericUpDownSeconds = new NumericUpDown();
		private readonly Button buttonOK = new Button();
		private readonly Button buttonCancel = new Button();

		/// <param name="duration">The duration shown first ("h:mm:ss", "mm:ss" or seconds); an
		/// empty or unreadable text starts at zero.</param>
		public DurationForm(string duration)
		{
			Text = CoreResourceHelper.Instance.GetStringValue("pm.simulation.duration.form.title");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new System.Drawing.Size(300, 100);

			AddField(CoreResourceHelper.Instance.GetStringValue("pm.simulation.duration.hours"), numericUpDownHours, 10, 100000);
			AddField(CoreResourceHelper.Instance.GetStringValue("pm.simulation.duration.minutes"), numericUpDownMinutes, 105, 59);
			AddField(CoreResourceHelper.Instance.GetStringValue("pm.simulation.duration.seconds"), numericUpDownSeconds, 200, 59);

			buttonOK.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.ok");
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.SetBounds(130, 65, 75, 25);
			buttonCancel.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.cancel");
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.SetBounds(215, 65, 75, 25);
			Controls.Add(buttonOK);
			Controls.Add(buttonCancel);
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;

			double seconds = ParseSeconds(duration);
			numericUpDownHours.Value = Math.Min(numericUpDownHours.Maximum, (decimal) Math.Floor(seconds / 3600));
			numericUpDownMinutes.Value = (decimal) Math.Floor(seconds / 60 % 60);
			numericUpDownSeconds.Value = (decimal) Math.Floor(seconds % 60);
		}

		private void AddField(string caption, NumericUpDown field, int left, int maximum)
		{
			Label label = new Label();
			label.Text = caption;
			label.SetBounds(left, 10, 85, 15);
			field.Maximum = maximum;
			field.SetBounds(left, 28, 85, 20);
			Controls.Add(label);
			Controls.Add(field);
		}

		/// <summary>
		/// The duration edited, "h:mm:ss".
		/// </summary>
		public string Duration
		{
			get
			{
				return DateTimeUtil.SecondsToString((double) (numericUpDownHours.Value * 3600 + numericUpDownMinutes.Value * 60 + numericUpDownSeconds.Value));
			}
		}

		/// <summary>
		/// The seconds of "h:mm:ss", "mm:ss" or a number of seconds; 0 for anything else.
		/// </summary>
		private static double ParseSeconds(string duration)
		{
			if (duration == null)
			{
				return 0;
			}
			string[] parts = duration.Trim().Split(':');
			double seconds = 0;
			foreach (string part in parts)
			{
				double value;
				if (!double.TryParse(part, NumberStyles.Float, CultureInfo.InvariantCulture, out value) || value < 0)
				{
					return 0;
				}
				seconds = seconds * 60 + value;
			}
			return parts.Length > 3 ? 0 : seconds;
		}
	}
}
