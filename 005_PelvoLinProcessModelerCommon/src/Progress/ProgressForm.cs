/*
 * Runs an Executor's jobs step by step while a modal dialog shows the current job, two optional
 * statistics and a progress bar. Execution starts once, on the first Activated or Shown event. It
 * runs either inline on the UI thread, with DoEvents keeping the Cancel button responsive, or on a
 * BackgroundWorker that sends each UI update back with BeginInvoke. Cancellation uses two flags:
 * the button clears running, and closing the form sets stopIssued through StopThread. Finished
 * sets the dialog result, then either closes the form or relabels the button.
 */
using System;
using System.Text;

using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using log4net;

namespace PelvoLin.ProcessModeler.Common.Progress
{
  /// <summary>
  /// Dialog showing the progress of an executor's jobs.
  /// </summary>
  public class ProgressForm : System.Windows.Forms.Form
  {
    private System.ComponentModel.Container components;
    private System.Windows.Forms.ProgressBar progressBar;
    private System.Windows.Forms.TextBox currentJobsTextBox;
    private System.Windows.Forms.TextBox statistic1TextBox;
    private System.Windows.Forms.TextBox statistic2TextBox;
    private System.Windows.Forms.Label currentJobLabel;
    private System.Windows.Forms.Label statistic1Label;
    private System.Windows.Forms.Label statistic2Label;
    private System.Windows.Forms.Button button;

    private Executor executor;

    private BackgroundWorker executeThread = new BackgroundWorker();

    private bool firstActivation = true;
    
    private bool closeOnCompletion;
    private bool useExecuteThread; // use thread for execution
    private bool running; // executing jobs (false = cancelled)
    private bool stopIssued; // thread should stop executing
 
    public ProgressForm(Executor executor, bool closeOnCompletion, bool useExecuteThread,
      string caption, Icon icon)
    {
      Initialize(executor, closeOnCompletion, useExecuteThread, caption, icon);
    }

    public ProgressForm(IJobExecutor jobExecutor, bool closeOnCompletion, bool useExecuteThread,
     string caption, Icon icon)
    {
      // Wraps a bare job executor in an Executor so both constructors share Initialize.
      Initialize(new Executor(jobExecutor), closeOnCompletion, useExecuteThread, caption, icon);
    }
    
    private void Initialize(Executor executor, bool closeOnCompletion, bool useExecuteThread,
      string caption, Icon icon)
    {
      this.executor = executor;
      this.closeOnCompletion = closeOnCompletion;
      this.useExecuteThread = useExecuteThread;
      
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
      
      progressBar.Minimum = 0;
      // The bar's range comes from the executor, so ProgressValue must stay within
      // 0..ProgressMaximum or the ProgressBar throws when UpdateControls assigns it.
      progressBar.Maximum = executor.ProgressMaximum;
      progressBar.Step    = 1;
      
      Text = caption;
      // Finished compares the button text against this exact string to tell a cancelled run from a
      // completed one.
      button.Text = CommonResourceHelper.Instance.GetStringValue("pm.progress.form.button.cancel");
      
      if (icon != null) Icon = icon;

      // Without a window manager (Xvfb) a shown form is never activated: the jobs start on
      // whichever comes first, Activated or Shown.
      this.Shown += new System.EventHandler(this.ProgressForm_Activated);

      // Initialise the thread.
      executeThread.WorkerSupportsCancellation = true;
      executeThread.DoWork += new DoWorkEventHandler(ExecuteThreadProc);
    }
    
    /// <summary>
    /// In silent mode every job runs to completion on the calling thread without showing the form,
    /// and the result is OK; otherwise the modal dialog runs the jobs when it is activated.
    /// </summary>
    public DialogResult ShowDialog(bool silent)
    {
      if (silent) {
        while (executor.Next());
        return DialogResult.OK;
      } else {
        return ShowDialog();
      }
    }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
        if(components != null) {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
 		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ProgressForm));
      this.progressBar = new System.Windows.Forms.ProgressBar();
      this.button = new System.Windows.Forms.Button();
      this.currentJobLabel = new System.Windows.Forms.Label();
      this.statistic2Label = new System.Windows.Forms.Label();
      this.currentJobsTextBox = new System.Windows.Forms.TextBox();
      this.statistic2TextBox = new System.Windows.Forms.TextBox();
      this.statistic1TextBox = new System.Windows.Forms.TextBox();
      this.statistic1Label = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // progressBar
      // 
      this.progressBar.AccessibleDescription = resources.GetString("progressBar.AccessibleDescription");
      this.progressBar.AccessibleName = resources.GetString("progressBar.AccessibleName");
      this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("progressBar.Anchor")));
      this.progressBar.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("progressBar.BackgroundImage")));
      this.progressBar.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("progressBar.Dock")));
      this.progressBar.Enabled = ((bool)(resources.GetObject("progressBar.Enabled")));
      this.progressBar.Font = ((System.Drawing.Font)(resources.GetObject("progressBar.Font")));
      this.progressBar.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("progressBar.ImeMode")));
      this.progressBar.Location = ((System.Drawing.Point)(resources.GetObject("progressBar.Location")));
      this.progressBar.Name = "progressBar";
      this.progressBar.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("progressBar.RightToLeft")));
      this.progressBar.Size = ((System.Drawing.Size)(resources.GetObject("progressBar.Size")));
      this.progressBar.TabIndex = ((int)(resources.GetObject("progressBar.TabIndex")));
      this.progressBar.Text = resources.GetString("progressBar.Text");
      this.progressBar.Visible = ((bool)(resources.GetObject("progressBar.Visible")));
      // 
      // button
      // 
      this.button.AccessibleDescription = resources.GetString("button.AccessibleDescription");
      this.button.AccessibleName = resources.GetString("button.AccessibleName");
      this.button.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("button.Anchor")));
      this.button.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button.BackgroundImage")));
      this.button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.button.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("button.Dock")));
      this.button.Enabled = ((bool)(resources.GetObject("button.Enabled")));
      this.button.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("button.FlatStyle")));
      this.button.Font = ((System.Drawing.Font)(resources.GetObject("button.Font")));
      this.button.Image = ((System.Drawing.Image)(resources.GetObject("button.Image")));
      this.button.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("button.ImageAlign")));
      this.button.ImageIndex = ((int)(resources.GetObject("button.ImageIndex")));
      this.button.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("button.ImeMode")));
      this.button.Location = ((System.Drawing.Point)(resources.GetObject("button.Location")));
      this.button.Name = "button";
      this.button.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("button.RightToLeft")));
      this.button.Size = ((System.Drawing.Size)(resources.GetObject("button.Size")));
      this.button.TabIndex = ((int)(resources.GetObject("button.TabIndex")));
      this.button.Text = resources.GetString("button.Text");
      this.button.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("button.TextAlign")));
      this.button.Visible = ((bool)(resources.GetObject("button.Visible")));
      this.button.Click += new System.EventHandler(this.button_Click);
      // 
      // currentJobLabel
      // 
      this.currentJobLabel.AccessibleDescription = resources.GetString("currentJobLabel.AccessibleDescription");
      this.currentJobLabel.AccessibleName = resources.GetString("currentJobLabel.AccessibleName");
      this.currentJobLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("currentJobLabel.Anchor")));
      this.currentJobLabel.AutoSize = ((bool)(resources.GetObject("currentJobLabel.AutoSize")));
      this.currentJobLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("currentJobLabel.Dock")));
      this.currentJobLabel.Enabled = ((bool)(resources.GetObject("currentJobLabel.Enabled")));
      this.currentJobLabel.Font = ((System.Drawing.Font)(resources.GetObject("currentJobLabel.Font")));
      this.currentJobLabel.Image = ((System.Drawing.Image)(resources.GetObject("currentJobLabel.Image")));
      this.currentJobLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("currentJobLabel.ImageAlign")));
      this.currentJobLabel.ImageIndex = ((int)(resources.GetObject("currentJobLabel.ImageIndex")));
      this.currentJobLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("currentJobLabel.ImeMode")));
      this.currentJobLabel.Location = ((System.Drawing.Point)(resources.GetObject("currentJobLabel.Location")));
      this.currentJobLabel.Name = "currentJobLabel";
      this.currentJobLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("currentJobLabel.RightToLeft")));
      this.currentJobLabel.Size = ((System.Drawing.Size)(resources.GetObject("currentJobLabel.Size")));
      this.currentJobLabel.TabIndex = ((int)(resources.GetObject("currentJobLabel.TabIndex")));
      this.currentJobLabel.Text = resources.GetString("currentJobLabel.Text");
      this.currentJobLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("currentJobLabel.TextAlign")));
      this.currentJobLabel.Visible = ((bool)(resources.GetObject("currentJobLabel.Visible")));
      // 
      // statistic2Label
      // 
      this.statistic2Label.AccessibleDescription = resources.GetString("statistic2Label.AccessibleDescription");
      this.statistic2Label.AccessibleName = resources.GetString("statistic2Label.AccessibleName");
      this.statistic2Label.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("statistic2Label.Anchor")));
      this.statistic2Label.AutoSize = ((bool)(resources.GetObject("statistic2Label.AutoSize")));
      this.statistic2Label.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("statistic2Label.Dock")));
      this.statistic2Label.Enabled = ((bool)(resources.GetObject("statistic2Label.Enabled")));
      this.statistic2Label.Font = ((System.Drawing.Font)(resources.GetObject("statistic2Label.Font")));
      this.statistic2Label.Image = ((System.Drawing.Image)(resources.GetObject("statistic2Label.Image")));
      this.statistic2Label.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("statistic2Label.ImageAlign")));
      this.statistic2Label.ImageIndex = ((int)(resources.GetObject("statistic2Label.ImageIndex")));
      this.statistic2Label.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("statistic2Label.ImeMode")));
      this.statistic2Label.Location = ((System.Drawing.Point)(resources.GetObject("statistic2Label.Location")));
      this.statistic2Label.Name = "statistic2Label";
      this.statistic2Label.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("statistic2Label.RightToLeft")));
      this.statistic2Label.Size = ((System.Drawing.Size)(resources.GetObject("statistic2Label.Size")));
      this.statistic2Label.TabIndex = ((int)(resources.GetObject("statistic2Label.TabIndex")));
      this.statistic2Label.Text = resources.GetString("statistic2Label.Text");
      this.statistic2Label.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("statistic2Label.TextAlign")));
      this.statistic2Label.Visible = ((bool)(resources.GetObject("statistic2Label.Visible")));
      // 
      // currentJobsTextBox
      // 
      this.currentJobsTextBox.AccessibleDescription = resources.GetString("currentJobsTextBox.AccessibleDescription");
      this.currentJobsTextBox.AccessibleName = resources.GetString("currentJobsTextBox.AccessibleName");
      this.currentJobsTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("currentJobsTextBox.Anchor")));
      this.currentJobsTextBox.AutoSize = ((bool)(resources.GetObject("currentJobsTextBox.AutoSize")));
      this.currentJobsTextBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("currentJobsTextBox.BackgroundImage")));
      this.currentJobsTextBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("currentJobsTextBox.Dock")));
      this.currentJobsTextBox.Enabled = ((bool)(resources.GetObject("currentJobsTextBox.Enabled")));
      this.currentJobsTextBox.Font = ((System.Drawing.Font)(resources.GetObject("currentJobsTextBox.Font")));
      this.currentJobsTextBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("currentJobsTextBox.ImeMode")));
      this.currentJobsTextBox.Location = ((System.Drawing.Point)(resources.GetObject("currentJobsTextBox.Location")));
      this.currentJobsTextBox.MaxLength = ((int)(resources.GetObject("currentJobsTextBox.MaxLength")));
      this.currentJobsTextBox.Multiline = ((bool)(resources.GetObject("currentJobsTextBox.Multiline")));
      this.currentJobsTextBox.Name = "currentJobsTextBox";
      this.currentJobsTextBox.PasswordChar = ((char)(resources.GetObject("currentJobsTextBox.PasswordChar")));
      this.currentJobsTextBox.ReadOnly = true;
      this.currentJobsTextBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("currentJobsTextBox.RightToLeft")));
      this.currentJobsTextBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("currentJobsTextBox.ScrollBars")));
      this.currentJobsTextBox.Size = ((System.Drawing.Size)(resources.GetObject("currentJobsTextBox.Size")));
      this.currentJobsTextBox.TabIndex = ((int)(resources.GetObject("currentJobsTextBox.TabIndex")));
      this.currentJobsTextBox.Text = resources.GetString("currentJobsTextBox.Text");
      this.currentJobsTextBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("currentJobsTextBox.TextAlign")));
      this.currentJobsTextBox.Visible = ((bool)(resources.GetObject("currentJobsTextBox.Visible")));
      this.currentJobsTextBox.WordWrap = ((bool)(resources.GetObject("currentJobsTextBox.WordWrap")));
      // 
      // statistic2TextBox
      // 
      this.statistic2TextBox.AccessibleDescription = resources.GetString("statistic2TextBox.AccessibleDescription");
      this.statistic2TextBox.AccessibleName = resources.GetString("statistic2TextBox.AccessibleName");
      this.statistic2TextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("statistic2TextBox.Anchor")));
      this.statistic2TextBox.AutoSize = ((bool)(resources.GetObject("statistic2TextBox.AutoSize")));
      this.statistic2TextBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("statistic2TextBox.BackgroundImage")));
      this.statistic2TextBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("statistic2TextBox.Dock")));
      this.statistic2TextBox.Enabled = ((bool)(resources.GetObject("statistic2TextBox.Enabled")));
      this.statistic2TextBox.Font = ((System.Drawing.Font)(resources.GetObject("statistic2TextBox.Font")));
      this.statistic2TextBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("statistic2TextBox.ImeMode")));
      this.statistic2TextBox.Location = ((System.Drawing.Point)(resources.GetObject("statistic2TextBox.Location")));
      this.statistic2TextBox.MaxLength = ((int)(resources.GetObject("statistic2TextBox.MaxLength")));
      this.statistic2TextBox.Multiline = ((bool)(resources.GetObject("statistic2TextBox.Multiline")));
      this.statistic2TextBox.Name = "statistic2TextBox";
      this.statistic2TextBox.PasswordChar = ((char)(resources.GetObject("statistic2TextBox.PasswordChar")));
      this.statistic2TextBox.ReadOnly = true;
      this.statistic2TextBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("statistic2TextBox.RightToLeft")));
      this.statistic2TextBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("statistic2TextBox.ScrollBars")));
      this.statistic2TextBox.Size = ((System.Drawing.Size)(resources.GetObject("statistic2TextBox.Size")));
      this.statistic2TextBox.TabIndex = ((int)(resources.GetObject("statistic2TextBox.TabIndex")));
      this.statistic2TextBox.Text = resources.GetString("statistic2TextBox.Text");
      this.statistic2TextBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("statistic2TextBox.TextAlign")));
      this.statistic2TextBox.Visible = ((bool)(resources.GetObject("statistic2TextBox.Visible")));
      this.statistic2TextBox.WordWrap = ((bool)(resources.GetObject("statistic2TextBox.WordWrap")));
      // 
      // statistic1TextBox
      // 
      this.statistic1TextBox.AccessibleDescription = resources.GetString("statistic1TextBox.AccessibleDescription");
      this.statistic1TextBox.AccessibleName = resources.GetString("statistic1TextBox.AccessibleName");
      this.statistic1TextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("statistic1TextBox.Anchor")));
      this.statistic1TextBox.AutoSize = ((bool)(resources.GetObject("statistic1TextBox.AutoSize")));
      this.statistic1TextBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("statistic1TextBox.BackgroundImage")));
      this.statistic1TextBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("statistic1TextBox.Dock")));
      this.statistic1TextBox.Enabled = ((bool)(resources.GetObject("statistic1TextBox.Enabled")));
      this.statistic1TextBox.Font = ((System.Drawing.Font)(resources.GetObject("statistic1TextBox.Font")));
      this.statistic1TextBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("statistic1TextBox.ImeMode")));
      this.statistic1TextBox.Location = ((System.Drawing.Point)(resources.GetObject("statistic1TextBox.Location")));
      this.statistic1TextBox.MaxLength = ((int)(resources.GetObject("statistic1TextBox.MaxLength")));
      this.statistic1TextBox.Multiline = ((bool)(resources.GetObject("statistic1TextBox.Multiline")));
      this.statistic1TextBox.Name = "statistic1TextBox";
      this.statistic1TextBox.PasswordChar = ((char)(resources.GetObject("statistic1TextBox.PasswordChar")));
      this.statistic1TextBox.ReadOnly = true;
      this.statistic1TextBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("statistic1TextBox.RightToLeft")));
      this.statistic1TextBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("statistic1TextBox.ScrollBars")));
      this.statistic1TextBox.Size = ((System.Drawing.Size)(resources.GetObject("statistic1TextBox.Size")));
      this.statistic1TextBox.TabIndex = ((int)(resources.GetObject("statistic1TextBox.TabIndex")));
      this.statistic1TextBox.Text = resources.GetString("statistic1TextBox.Text");
      this.statistic1TextBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("statistic1TextBox.TextAlign")));
      this.statistic1TextBox.Visible = ((bool)(resources.GetObject("statistic1TextBox.Visible")));
      this.statistic1TextBox.WordWrap = ((bool)(resources.GetObject("statistic1TextBox.WordWrap")));
      // 
      // statistic1Label
      // 
      this.statistic1Label.AccessibleDescription = resources.GetString("statistic1Label.AccessibleDescription");
      this.statistic1Label.AccessibleName = resources.GetString("statistic1Label.AccessibleName");
      this.statistic1Label.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("statistic1Label.Anchor")));
      this.statistic1Label.AutoSize = ((bool)(resources.GetObject("statistic1Label.AutoSize")));
      this.statistic1Label.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("statistic1Label.Dock")));
      this.statistic1Label.Enabled = ((bool)(resources.GetObject("statistic1Label.Enabled")));
      this.statistic1Label.Font = ((System.Drawing.Font)(resources.GetObject("statistic1Label.Font")));
      this.statistic1Label.Image = ((System.Drawing.Image)(resources.GetObject("statistic1Label.Image")));
      this.statistic1Label.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("statistic1Label.ImageAlign")));
      this.statistic1Label.ImageIndex = ((int)(resources.GetObject("statistic1Label.ImageIndex")));
      this.statistic1Label.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("statistic1Label.ImeMode")));
      this.statistic1Label.Location = ((System.Drawing.Point)(resources.GetObject("statistic1Label.Location")));
      this.statistic1Label.Name = "statistic1Label";
      this.statistic1Label.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("statistic1Label.RightToLeft")));
      this.statistic1Label.Size = ((System.Drawing.Size)(resources.GetObject("statistic1Label.Size")));
      this.statistic1Label.TabIndex = ((int)(resources.GetObject("statistic1Label.TabIndex")));
      this.statistic1Label.Text = resources.GetString("statistic1Label.Text");
      this.statistic1Label.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("statistic1Label.TextAlign")));
      this.statistic1Label.Visible = ((bool)(resources.GetObject("statistic1Label.Visible")));
      // 
      // ProgressForm
      // 
      this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
      this.AccessibleName = resources.GetString("$this.AccessibleName");
      this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
      this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
      this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
      this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
      this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
      this.CancelButton = this.button;
      this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
      this.Controls.Add(this.statistic1TextBox);
      this.Controls.Add(this.statistic2TextBox);
      this.Controls.Add(this.currentJobsTextBox);
      this.Controls.Add(this.statistic1Label);
      this.Controls.Add(this.statistic2Label);
      this.Controls.Add(this.currentJobLabel);
      this.Controls.Add(this.button);
      this.Controls.Add(this.progressBar);
      this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
      this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
      this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
      this.MaximizeBox = false;
      this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
      this.MinimizeBox = false;
      this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
      this.Name = "ProgressForm";
      this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
      this.Text = resources.GetString("$this.Text");
      this.Closing += new System.ComponentModel.CancelEventHandler(this.ProgressForm_Closing);
      this.Activated += new System.EventHandler(this.ProgressForm_Activated);
      this.ResumeLayout(false);

		}
		#endregion

    public void ResetProgress()
    {
      // Only the executor's value is reset; the bar shows it at the next UpdateControls.
      executor.ProgressValue = 0;
    }
    
    public void ExecuteThreadProc(Object o, EventArgs e)
    {
      while (!stopIssued)
      {
        try
        {
          // BeginInvoke queues UpdateControls on the UI thread without waiting, so the worker does
          // not block on drawing between jobs.
          MethodInvoker updateMethod = new MethodInvoker(UpdateControls);

          // stopIssued is checked before every step, so StopThread ends the run after the current
          // job.
          while (!stopIssued && executor.Next())
          {
            BeginInvoke (updateMethod);
          }

          MethodInvoker doneMethod = new MethodInvoker(Finished);

          BeginInvoke (doneMethod);
        }
        catch (System.Threading.ThreadInterruptedException ex)
        {
          PMLogger.Instance.Log(ex);
        }
        catch (Exception ex)
        {
          // A failure is logged and the outer loop continues, pausing 400 ms per round, until
          // stopIssued is set.
          PMLogger.Instance.Log(ex);
        }

        Refresh();
        System.Threading.Thread.Sleep(400);
      }
    }

    private void UpdateControls()
    {
      currentJobLabel.Text       = executor.JobInfoCaption;
      currentJobsTextBox.Text    = executor.JobInfo;
      // A null statistic hides its caption label; for example, an executor that sets only
      // Statistic1 shows one statistic label.
      statistic1Label.Visible    = (executor.Statistic1 != null);
      statistic1Label.Text       = executor.Statistic1Caption;
      statistic1TextBox.Text     = executor.Statistic1;
      statistic2Label.Visible    = (executor.Statistic2 != null);
      statistic2Label.Text       = executor.Statistic2Caption;
      statistic2TextBox.Text     = executor.Statistic2;

      progressBar.Value = executor.ProgressValue;
    }

    private void Finished()
    {
      UpdateControls();

      // A click before the last job gives Cancel, and a run that completes gives OK.
      if (!running && button.Text.Equals(CommonResourceHelper.Instance.GetStringValue("pm.progress.form.button.cancel")))
      {
        this.DialogResult = DialogResult.Cancel;
      }
      else
      {
        this.DialogResult = DialogResult.OK;
      }

      if (closeOnCompletion)
      {
        Close();
      }
      else
      {
        button.Text = CommonResourceHelper.Instance.GetStringValue("pm.progress.form.button.close");
      }
    }

    private void StartThread()
    {
      // Any running worker is asked to stop first, then stopIssued is cleared so the new run's
      // loops can proceed.
      StopThread();
      stopIssued = false;
      executeThread.RunWorkerAsync();
    }

    private void StopThread()
    {
      stopIssued = true;
      if (executeThread.IsBusy)
      {
        executeThread.CancelAsync();
        executeThread = null; // Release object.
      }
    }

    private void ProgressForm_Activated(object sender, System.EventArgs e)
    {
      // Activated can fire repeatedly and Shown fires as well, so this flag starts the jobs only
      // once.
      if (firstActivation) {
        firstActivation = false;
        
        UpdateControls();
        Refresh();
        
        running = true;
        if (useExecuteThread) {
          StartThread();
        } else {
          // DoEvents pumps messages between jobs, so a Cancel click can clear running and end the
          // loop after the current job.
          while (running && executor.Next()) {
            UpdateControls();
            System.Windows.Forms.Application.DoEvents();
          }
          Finished();
        }
      }
    }

    private void ProgressForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // The Cancel button's DialogResult also closes the modal form, so that path reaches this
      // handler too and tells the worker to stop.
      StopThread();
    }

    private void button_Click(object sender, System.EventArgs e)
    {
      // Only the inline loop and Finished read running; the worker loop checks stopIssued instead.
      running = false;
    }


  }
}
