using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.Common.BackgroundProgress
{
	/// <summary>
	/// Dialog that runs an IProgressJob once it is shown and shows the job's info and progress
	/// with a button to cancel. The job runs on the dialog's thread, whatever the Visio version:
	/// the jobs open dialogs and message boxes of their own, and Windows Forms under Mono and
	/// libgdiplus take windows on one thread only. The dialog handles its events whenever the job
	/// sets its progress or asks for UserCanceled; ShowDialog returns once the job has ended.
	/// </summary>
	public class AdvancedProgessForm : Form
	{
		private Label infoLabel;
		private ProgressBar progressBar;
		private Button cancelButton;

		private readonly IProgressJob job;
		private bool userCanceled;
		private bool jobEnded;
		private bool closedByJob;
		private bool jobStarted;

		public AdvancedProgessForm(IProgressJob job, string caption, bool isVisio2007)
			: this(job, caption, string.Empty, isVisio2007)
		{
		}

		public AdvancedProgessForm(IProgressJob job, string caption, string text, bool isVisio2007)
		{
			this.job = job;
			InitializeComponent();
			Text = caption;
			infoLabel.Text = text;
			cancelButton.Text = CommonResourceHelper.Instance.GetStringValue(Constants.KEYS_PM_PROGRESS_FORM_BUTTON_CANCEL);
			if (job.ReportsProgress)
			{
				progressBar.Style = ProgressBarStyle.Blocks;
				progressBar.Minimum = 0;
				progressBar.Maximum = 100;
				progressBar.Step = 1;
			}
			else
			{
				progressBar.Style = ProgressBarStyle.Marquee;
			}
		}

		private void InitializeComponent()
		{
			infoLabel = new Label();
			progressBar = new ProgressBar();
			cancelButton = new Button();
			SuspendLayout();

			infoLabel.Location = new Point(12, 12);
			infoLabel.Size = new Size(376, 36);
			infoLabel.Name = "infoLabel";

			progressBar.Location = new Point(12, 54);
			progressBar.Size = new Size(376, 20);
			progressBar.Name = "progressBar";

			cancelButton.Location = new Point(313, 84);
			cancelButton.Size = new Size(75, 23);
			cancelButton.Name = "cancelButton";
			cancelButton.Click += new EventHandler(cancelButton_Click);

			ClientSize = new Size(400, 118);
			Controls.Add(infoLabel);
			Controls.Add(progressBar);
			Controls.Add(cancelButton);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			Name = "AdvancedProgessForm";
			ResumeLayout(false);
		}

		#region Running the job

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			if (jobStarted)
			{
				return;
			}
			jobStarted = true;
			RunJob();
		}

		private void RunJob()
		{
			// A job sets the culture of its thread for its Office calls; it is Visio's thread here,
			// so its culture is given back when the job ends.
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			try
			{
				job.RunJob(this);
			}
			catch (Exception exception)
			{
				PMLogger.Instance.Log(exception);
				if (!userCanceled)
				{
					ShowException(Text, exception);
				}
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
				jobEnded = true;
				OnFormThread(new MethodInvoker(JobEnded));
			}
		}

		private void JobEnded()
		{
			if (!Visible)
			{
				return;
			}
			if (userCanceled)
			{
				DialogResult = DialogResult.Cancel;
			}
			else if (job.Successful)
			{
				DialogResult = DialogResult.OK;
			}
			else
			{
				DialogResult = DialogResult.Abort;
			}
			Close();
		}

		/// <summary>
		/// Runs the method while the dialog is open; returns false when the dialog is closed.
		/// </summary>
		private bool OnFormThread(MethodInvoker method)
		{
			if (IsDisposed || !IsHandleCreated)
			{
				return false;
			}
			method();
			return true;
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			userCanceled = true;
			cancelButton.Enabled = false;
		}

		/// <summary>
		/// Closes the dialog while the job goes on (the PowerPoint import shows dialogs of its own
		/// then); this close cancels nothing.
		/// </summary>
		public new void Close()
		{
			closedByJob = true;
			OnFormThread(new MethodInvoker(base.Close));
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// The user closing the dialog while the job runs asks the job to cancel.
			if (!jobEnded && !closedByJob && e.CloseReason == CloseReason.UserClosing && DialogResult == DialogResult.None)
			{
				userCanceled = true;
			}
			base.OnFormClosing(e);
		}

		#endregion

		#region What the job calls

		/// <summary>
		/// True once the user cancelled. The pending events are handled first, so a click on the
		/// button is seen.
		/// </summary>
		public bool UserCanceled
		{
			get
			{
				if (IsHandleCreated)
				{
					Application.DoEvents();
				}
				return userCanceled;
			}
		}

		/// <summary>
		/// The message with which a job reports that it was cancelled.
		/// </summary>
		public string CancelText
		{
			get
			{
				return CommonResourceHelper.Instance.GetStringValue(Constants.OPERATION_CANCELLED);
			}
		}

		/// <summary>
		/// Reports one step of progress and ends a hold: a job that reports progress moves the bar
		/// on by one step, the others keep the bar running.
		/// </summary>
		public void SetProgress()
		{
			OnFormThread(delegate
			{
				EndHold();
				if (job.ReportsProgress && progressBar.Value < progressBar.Maximum)
				{
					progressBar.PerformStep();
				}
				Application.DoEvents();
			});
		}

		public void SetInfo(string text)
		{
			OnFormThread(delegate
			{
				EndHold();
				infoLabel.Text = text;
				Application.DoEvents();
			});
		}

		/// <summary>
		/// Sets the info text and the dialog's caption; an empty caption keeps the caption.
		/// </summary>
		public void SetInfo(string text, string caption)
		{
			OnFormThread(delegate
			{
				EndHold();
				infoLabel.Text = text;
				if (caption != null && caption.Length > 0)
				{
					Text = caption;
				}
				Application.DoEvents();
			});
		}

		/// <summary>
		/// Holds the dialog: the bar stops and the button is disabled until the job sets its
		/// progress or info again (while it shows an error, for example).
		/// </summary>
		public void SetOnHold()
		{
			OnFormThread(delegate
			{
				progressBar.MarqueeAnimationSpeed = 0;
				cancelButton.Enabled = false;
			});
		}

		private void EndHold()
		{
			progressBar.MarqueeAnimationSpeed = 100;
			cancelButton.Enabled = !userCanceled;
		}

		public DialogResult ShowMessage(string text, string caption)
		{
			return ShowMessage(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// Shows a message box owned by the dialog (on the dialog's thread), or alone when the dialog
		/// is closed.
		/// </summary>
		public DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			DialogResult result = DialogResult.None;
			if (!OnFormThread(delegate { result = MessageBox.Show(this, text, caption, buttons, icon); }))
			{
				result = MessageBox.Show(text, caption, buttons, icon);
			}
			return result;
		}

		/// <summary>
		/// Shows the form modally, owned by the dialog (on the dialog's thread), or alone when the
		/// dialog is closed.
		/// </summary>
		public DialogResult ShowForm(Form form)
		{
			DialogResult result = DialogResult.None;
			if (!OnFormThread(delegate { result = form.ShowDialog(this); }))
			{
				result = form.ShowDialog();
			}
			return result;
		}

		/// <summary>
		/// Logs the exception and shows its message.
		/// </summary>
		public void ShowException(string caption, Exception exception)
		{
			PMLogger.Instance.Log(exception);
			ShowMessage(exception.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		#endregion
	}
}
