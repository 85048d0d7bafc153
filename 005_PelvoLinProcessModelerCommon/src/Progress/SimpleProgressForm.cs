using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Common.Progress
{
	/// <summary>
	/// The window of a SimpleProgress. It follows the controller's state: caption and info, reset,
	/// bring to front, hold and close, and reports back its handle, that it started and that it
	/// closed. The bar only shows that work goes on; it stands still while the operation is held.
	/// </summary>
	public class SimpleProgressForm : Form
	{
		private Label infoLabel;
		private ProgressBar progressBar;
		private Button button1;
		private Timer timer;

		private readonly SimpleProgress progress;
		private Control callingControl;

		public SimpleProgressForm(SimpleProgress progress, Icon icon)
		{
			this.progress = progress;
			InitializeComponent();
			if (icon != null)
			{
				Icon = icon;
			}
			Text = progress.Caption;
			infoLabel.Text = progress.Label;
		}

		private void InitializeComponent()
		{
			infoLabel = new Label();
			progressBar = new ProgressBar();
			button1 = new Button();
			timer = new Timer();
			SuspendLayout();

			infoLabel.Location = new Point(12, 12);
			infoLabel.Size = new Size(376, 36);
			infoLabel.Name = "infoLabel";

			progressBar.Location = new Point(12, 54);
			progressBar.Size = new Size(376, 20);
			progressBar.Minimum = 0;
			progressBar.Maximum = 50;
			progressBar.Step = 1;
			progressBar.Name = "progressBar";

			button1.Location = new Point(313, 84);
			button1.Size = new Size(75, 23);
			button1.Name = "button1";
			button1.Visible = false;
			button1.Click += new EventHandler(button1_Click);

			timer.Interval = 100;
			timer.Tick += new EventHandler(timer_Tick);

			ClientSize = new Size(400, 118);
			Controls.Add(infoLabel);
			Controls.Add(progressBar);
			Controls.Add(button1);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			Name = "SimpleProgressForm";
			ResumeLayout(false);
		}

		/// <summary>
		/// Shows the window (not modal) centred on the calling control, which is disabled until the
		/// window closes, or on the screen without one; a button text shows the button, whose
		/// click asks to hold the operation.
		/// </summary>
		public void Show(Control callingControl, string button1Text)
		{
			this.callingControl = callingControl;
			if (button1Text != null)
			{
				button1.Text = button1Text;
				button1.Visible = true;
			}
			if (callingControl != null)
			{
				Rectangle area = callingControl.RectangleToScreen(callingControl.ClientRectangle);
				StartPosition = FormStartPosition.Manual;
				Location = new Point(area.Left + (area.Width - Width) / 2, area.Top + (area.Height - Height) / 2);
				callingControl.Enabled = false;
			}
			else
			{
				StartPosition = FormStartPosition.CenterScreen;
			}
			Show();
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			progress.Handle = Handle;
			progress.Started = true;
			timer.Start();
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			timer.Stop();
			if (callingControl != null)
			{
				callingControl.Enabled = true;
			}
			base.OnFormClosed(e);
			progress.Closed = true;
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			if (progress.Close)
			{
				timer.Stop();
				Close();
				return;
			}
			Text = progress.Caption;
			infoLabel.Text = progress.Label;
			if (progress.Reset)
			{
				progress.Reset = false;
				progressBar.Value = progressBar.Minimum;
			}
			if (progress.ToFront)
			{
				progress.ToFront = false;
				BringToFront();
				Activate();
			}
			if (!progress.Hold)
			{
				if (progressBar.Value >= progressBar.Maximum)
				{
					progressBar.Value = progressBar.Minimum;
				}
				progressBar.PerformStep();
			}
		}

		private void button1_Click(object sender, EventArgs e)
		{
			progress.Hold = true;
		}
	}
}
