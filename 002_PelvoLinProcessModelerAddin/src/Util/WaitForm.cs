/*
 * Shows a modal progress dialog on its own thread, so the calling thread keeps working and can
 * update or close it from outside. ShowWaitDialog starts that thread and blocks until the dialog
 * is shown or ShowDialog has ended, through the shown event that both ShowWaitForm and OnShown
 * set. Title, Description and CloseWaitDialog marshal to the dialog's thread with BeginInvoke when
 * called from elsewhere, so they return without waiting. Cancel closes the dialog and then raises
 * Canceled on the dialog's thread.
 */
using System;
using System.Drawing;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using System.Reflection;

namespace PelvoLin.ProcessModeler.Addin.Util 
{
	/// <summary>
	/// Summary description for WaitForm.
	/// </summary>
	public class WaitForm : Form, ILocalizableForm
	{
		/// <summary>
		/// Delegate for show disposing form
		/// </summary>
		private delegate void DisposeDelegate();
		/// <summary>
		/// Label for description
		/// </summary>
		private System.Windows.Forms.Label labelDescription;
		/// <summary>
		/// Button
		/// </summary>
		private System.Windows.Forms.Button buttonCancel;
		/// <summary>
		/// Container
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Raised with no arguments after the Cancel button has closed the dialog; handlers run on
		/// the dialog's thread, not on the thread that called ShowWaitDialog.
		/// </summary>
		public event CanceledEventHandler Canceled;
		private Thread thread = null;
		/// <summary>
		/// A manual-reset event that nothing here resets, so once it is set, later waits return at
		/// once.
		/// </summary>
		private readonly ManualResetEvent shown = new ManualResetEvent(false);
		/// <summary>
		/// Constructor
		/// </summary>
		public WaitForm()
		{
			InitializeComponent();
			IconHelper.Instance.HandleEditionSensitivity(this);
			FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="title">Title of Form</param>
		/// <param name="description">Description in label</param>
		public WaitForm(string title, string description):this()
		{	
			this.Text = title;
			this.labelDescription.Text = description;
		}
		#region Implementation Localization
		public string ResourceManagerBaseName
		{
			get{return "PelvoLin.ProcessModeler.Addin.Util.Resources.WaitForm";}
		}

		public System.ComponentModel.IContainer Components 
		{
			get { return this.components; }
		}
		#endregion
		#region Implementation ProgressMonitor
		public string Title
		{
			set
			{
				// When the caller is not on the dialog's thread, BeginInvoke queues the change
				// there and returns immediately, so the new text appears a little later.
				if (this.InvokeRequired)
					this.BeginInvoke(new MethodInvoker(delegate { this.Text = value; }));
				else
					this.Text = value;
			}
		}
		public string Description
		{
			set
			{
				if (this.InvokeRequired)
					this.BeginInvoke(new MethodInvoker(delegate { this.labelDescription.Text = value; }));
				else
					this.labelDescription.Text = value;
			}
		}
		public void ShowWaitDialog()
		{
			this.thread = new Thread(new ThreadStart(ShowWaitForm));
			this.thread.Start();
			// The caller goes on once the dialog is up: CloseWaitDialog before that would dispose the
			// form while its thread is still creating the window.
			this.shown.WaitOne();
		}		
		/// <summary>
		/// Runs on the dialog thread and blocks there until the form closes. The finally sets shown
		/// as well, so if ShowDialog throws before OnShown, the waiting caller is released rather
		/// than blocked forever; setting it again after a normal close has no effect.
		/// </summary>
		private void ShowWaitForm()
		{
			try
			{
				this.ShowDialog();
			}
			finally
			{
				this.shown.Set();
			}
		}
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			this.shown.Set();
		}
		/// <summary>
		/// Dispose of resources
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing && this.components != null) 
			{
				this.components.Dispose();
			}
			base.Dispose( disposing );
		}
		public void CloseWaitDialog()
		{
			// Queuing Close on the dialog's thread ends ShowDialog, which lets ShowWaitForm return
			// and its thread finish.
			if (this.InvokeRequired)
				this.BeginInvoke(new DisposeDelegate(this.Close));
			else
				this.Close();
		}
		#endregion
		#region Windows Code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WaitForm));
			this.labelDescription = new System.Windows.Forms.Label();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelDescription
			// 
			this.labelDescription.AccessibleDescription = null;
			this.labelDescription.AccessibleName = null;
			resources.ApplyResources(this.labelDescription, "labelDescription");
			this.labelDescription.Font = null;
			this.labelDescription.Name = "labelDescription";
			// 
			// buttonCancel
			// 
			this.buttonCancel.AccessibleDescription = null;
			this.buttonCancel.AccessibleName = null;
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.BackgroundImage = null;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Font = null;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// WaitForm
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.labelDescription);
			this.Font = null;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WaitForm";
			this.ResumeLayout(false);
		}
		#endregion
		#region Event Handling
		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			// Closing comes before the event, so Canceled handlers run with the dialog already
			// closing.
			this.CloseWaitDialog();
			if (this.Canceled != null)
				this.Canceled();
		}
		#endregion
	}
}
