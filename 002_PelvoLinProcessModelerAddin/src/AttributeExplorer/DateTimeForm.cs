using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
	/// <summary>
	/// Dialog that edits a date, a time or both, as the text that the attributes and the simulation
	/// settings hold (in the user's culture). Where a format is given, the text is read and written
	/// in that format, and the user may pick another one.
	/// </summary>
	public class DateTimeForm : Form
	{
		private CheckBox checkBoxDate;
		private DateTimePicker dateTimePickerDate;
		private CheckBox checkBoxTime;
		private DateTimePicker dateTimePickerTime;
		private Label labelFormat;
		private ComboBox comboBoxFormat;
		private Button buttonOK;
		private Button buttonCancel;

		public DateTimeForm()
		{
			InitializeComponent();
			SetDateTime(DateTime.Now);
		}

		private void InitializeComponent()
		{
			this.checkBoxDate = new CheckBox();
			this.dateTimePickerDate = new DateTimePicker();
			this.checkBoxTime = new CheckBox();
			this.dateTimePickerTime = new DateTimePicker();
			this.labelFormat = new Label();
			this.comboBoxFormat = new ComboBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();

			this.checkBoxDate.Location = new Point(12, 14);
			this.checkBoxDate.Size = new Size(70, 20);
			this.checkBoxDate.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.datetime.date", false);
			this.checkBoxDate.Checked = true;
			this.checkBoxDate.CheckedChanged += new EventHandler(this.checkBox_CheckedChanged);

			this.dateTimePickerDate.Location = new Point(88, 12);
			this.dateTimePickerDate.Size = new Size(160, 20);
			this.dateTimePickerDate.Format = DateTimePickerFormat.Short;

			this.checkBoxTime.Location = new Point(12, 42);
			this.checkBoxTime.Size = new Size(70, 20);
			this.checkBoxTime.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.datetime.time", false);
			this.checkBoxTime.Checked = true;
			this.checkBoxTime.CheckedChanged += new EventHandler(this.checkBox_CheckedChanged);

			this.dateTimePickerTime.Location = new Point(88, 40);
			this.dateTimePickerTime.Size = new Size(160, 20);
			this.dateTimePickerTime.Format = DateTimePickerFormat.Time;
			this.dateTimePickerTime.ShowUpDown = true;

			this.labelFormat.Location = new Point(12, 72);
			this.labelFormat.Size = new Size(70, 20);
			this.labelFormat.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.datetime.format", false);
			this.labelFormat.Visible = false;

			this.comboBoxFormat.Location = new Point(88, 68);
			this.comboBoxFormat.Size = new Size(160, 21);
			this.comboBoxFormat.Visible = false;

			this.buttonOK.Location = new Point(92, 102);
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.button.ok", false);
			this.buttonOK.DialogResult = DialogResult.OK;

			this.buttonCancel.Location = new Point(173, 102);
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.button.cancel", false);
			this.buttonCancel.DialogResult = DialogResult.Cancel;

			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(262, 136);
			this.Controls.Add(this.checkBoxDate);
			this.Controls.Add(this.dateTimePickerDate);
			this.Controls.Add(this.checkBoxTime);
			this.Controls.Add(this.dateTimePickerTime);
			this.Controls.Add(this.labelFormat);
			this.Controls.Add(this.comboBoxFormat);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.datetime.title", false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Date and time both set and shown.
		/// </summary>
		public void SetDateTime(DateTime dateTime)
		{
			checkBoxDate.Checked = true;
			checkBoxTime.Checked = true;
			dateTimePickerDate.Value = dateTime;
			dateTimePickerTime.Value = dateTime;
		}

		/// <summary>
		/// Shows the date and/or time that the text holds. A text that is a time alone unchecks the
		/// date, one that is a date alone unchecks the time; an empty text shows now with both
		/// checked. A text that cannot be read keeps the current values.
		/// </summary>
		public void SetDateAndOrTime(string text)
		{
			SetDateAndOrTime(text, null);
		}

		/// <summary>
		/// As SetDateAndOrTime(string), the text being written in the given date format (a .NET
		/// date/time pattern); the format is offered for change.
		/// </summary>
		public void SetDateAndOrTime(string text, string format)
		{
			if (format != null)
			{
				ShowFormats(format);
			}

			if (text == null || text.Trim().Length == 0)
			{
				SetDateTime(DateTime.Now);
				return;
			}

			text = text.Trim();
			DateTime value;
			DateTimeFormatInfo info = CultureInfo.CurrentCulture.DateTimeFormat;
			if (format != null && format.Length > 0 &&
				DateTime.TryParseExact(text, format, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out value))
			{
				SetDateTime(value);
				checkBoxDate.Checked = HasDatePart(format);
				checkBoxTime.Checked = HasTimePart(format);
			}
			else if (DateTime.TryParseExact(text, info.GetAllDateTimePatterns('t'), CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out value)
				|| DateTime.TryParseExact(text, info.GetAllDateTimePatterns('T'), CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out value))
			{
				dateTimePickerTime.Value = DateTime.Today.Add(value.TimeOfDay);
				checkBoxTime.Checked = true;
				checkBoxDate.Checked = false;
			}
			else if (DateTime.TryParseExact(text, info.GetAllDateTimePatterns('d'), CultureInfo.CurrentCulture, DateTimeStyles.None, out value)
				|| DateTime.TryParseExact(text, info.GetAllDateTimePatterns('D'), CultureInfo.CurrentCulture, DateTimeStyles.None, out value))
			{
				dateTimePickerDate.Value = value;
				checkBoxDate.Checked = true;
				checkBoxTime.Checked = false;
			}
			else if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out value))
			{
				SetDateTime(value);
			}
		}

		/// <summary>
		/// The chosen date and/or time as text: in the chosen format where one is offered, else the
		/// culture's short date, its long time, or both.
		/// </summary>
		public string GetDateAndOrTime()
		{
			DateTime value = GetValue();
			string format = comboBoxFormat.Visible ? comboBoxFormat.Text.Trim() : string.Empty;
			if (format.Length > 0)
			{
				return value.ToString(format, CultureInfo.CurrentCulture);
			}
			if (checkBoxDate.Checked && checkBoxTime.Checked)
			{
				return value.ToString(CultureInfo.CurrentCulture);
			}
			if (checkBoxTime.Checked)
			{
				return value.ToString("T", CultureInfo.CurrentCulture);
			}
			return value.ToString("d", CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// The chosen format (a date/time pattern), or "None" where no format is chosen.
		/// </summary>
		public string GetFormat()
		{
			string format = comboBoxFormat.Text.Trim();
			return format.Length > 0 ? format : "None";
		}

		private DateTime GetValue()
		{
			DateTime date = checkBoxDate.Checked ? dateTimePickerDate.Value.Date : DateTime.Today;
			TimeSpan time = checkBoxTime.Checked ? dateTimePickerTime.Value.TimeOfDay : TimeSpan.Zero;
			return date.Add(new TimeSpan(time.Hours, time.Minutes, time.Seconds));
		}

		private void ShowFormats(string format)
		{
			DateTimeFormatInfo info = CultureInfo.CurrentCulture.DateTimeFormat;
			comboBoxFormat.Items.Clear();
			foreach (char standard in new char[] { 'd', 'D', 'g', 'G', 'f', 'F', 't', 'T' })
			{
				foreach (string pattern in info.GetAllDateTimePatterns(standard))
				{
					if (!comboBoxFormat.Items.Contains(pattern))
					{
						comboBoxFormat.Items.Add(pattern);
					}
				}
			}
			comboBoxFormat.Text = format;
			comboBoxFormat.Visible = true;
			labelFormat.Visible = true;
		}

		private static bool HasDatePart(string format)
		{
			return format.IndexOfAny(new char[] { 'd', 'M', 'y' }) >= 0;
		}

		private static bool HasTimePart(string format)
		{
			return format.IndexOfAny(new char[] { 'h', 'H', 'm', 's' }) >= 0;
		}

		private void checkBox_CheckedChanged(object sender, EventArgs e)
		{
			// At least one of date and time stays chosen.
			if (!checkBoxDate.Checked && !checkBoxTime.Checked)
			{
				((CheckBox)sender).Checked = true;
			}
			dateTimePickerDate.Enabled = checkBoxDate.Checked;
			dateTimePickerTime.Enabled = checkBoxTime.Checked;
		}
	}
}
