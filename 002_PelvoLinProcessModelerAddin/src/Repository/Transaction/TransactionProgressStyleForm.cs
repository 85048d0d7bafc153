using PelvoLin.ProcessModeler.Addin.Menu;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.Localization;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GlacialComponents.Controls;
using System.Reflection;
using DevAge.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin.Repository.Transaction
{
	/// <summary>
	/// StyleForm that show the current transactions.
	/// </summary>
	public class TransactionProgressStyleForm : PMStyleForm, ILocalizableForm
	{
		private const string KEY_ACTION_TEXT    = "action.text";
		private const string KEY_DOCUMENT_TEXT  = "document.text";
		private const string KEY_REVISION_TEXT  = "revision.text";
		private const string KEY_PROGRESS_TEXT  = "progress.text";
		private const string KEY_WAITING_TEXT   = "waiting.text";
		private readonly FormResourceManager formResourceManager;

		/// <summary>
		/// The components.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Called when a transaction has been added to the transaction manager queue.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Arguments for the event.</param>
		public void OnTransactionAdded(object sender, EventArgs e)
		{
			UpdateTransactionsList();
		}

		/// <summary>
		/// Called when a transaction has been started.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Arguments for the event.</param>
		public void OnTransactionStart(object sender, DoWorkEventArgs e)
		{
			UpdateTransactionsList();
		}

		/// <summary>
		/// Called when a transaction has been completed.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Arguments for the event.</param>
		public void OnTransactionComplete(object sender, RunWorkerCompletedEventArgs e)
		{
			UpdateTransactionsList();
		}

		/// <summary>
		/// Called when the progress of a transaction has been changed.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Arguments for the event.</param>
		public void OnTransactionProgress(object sender, ProgressChangedEventArgs e)
		{
			foreach(object item in glacialListTransactions.Items)
			{
				GLItem glItem = (GLItem) item;
				ITransaction transaction = (ITransaction) glItem.Tag;
				// Only the row whose transaction owns the reporting BackgroundWorker is updated.
				// Queued rows hold waiting text rather than a ProgressBar, so the type check skips
				// them.
				if (transaction.GetBackgroundWorker() == sender
					&& glItem.SubItems[3].Control is ProgressBar)
				{
					((ProgressBar) glItem.SubItems[3].Control).Value = e.ProgressPercentage;
				}
			}
		}
		
		/// <summary>
		/// Constructor of the class.
		/// </summary>
		public TransactionProgressStyleForm()
		{
			InitializeComponent();
			// Localization must run before InitGlacialList, because the column headers are read
			// through the resource manager assigned here.
			this.formResourceManager = FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());
			InitGlacialList();
		}

		#region ILocalizableForm Members
		public string ResourceManagerBaseName
		{
			get
			{
				return "PelvoLin.ProcessModeler.Addin.Repository.Transaction.Resources.TransactionProgressStyleForm";
			}
		}
		#endregion

		public IContainer Components
		{
			get
			{
				return this.components;
			}
		}

        public string GetFormResourceString(string key)
        {
            // Returns an empty string when the resource manager is missing, so the column headers
            // are created even without localized text.
            if (this.formResourceManager != null)
            {
                return this.formResourceManager.GetStringValueOrNull(key);
            }
            return "";
        }
        
		/// <summary>
		/// Initialize the look of the GlacialList, which contains the transactions.
		/// </summary>
		private void InitGlacialList()
		{
			// background of GroupBox must have no color
			groupBox.BackColor = Color.Transparent;
			// define columns
			glacialListTransactions.Columns.Add(GetFormResourceString(KEY_ACTION_TEXT), 90);
			glacialListTransactions.Columns.Add(GetFormResourceString(KEY_DOCUMENT_TEXT), 200);
			glacialListTransactions.Columns.Add(GetFormResourceString(KEY_REVISION_TEXT), 85);
			glacialListTransactions.Columns.Add(GetFormResourceString(KEY_PROGRESS_TEXT), 120);
		}

		/// <summary>
		/// Update the list with the current running and queued transactions.
		/// </summary>
		private void UpdateTransactionsList()
		{
			GLItem glItem;
			// get all running transactions
			IEnumerator transactions = TransactionManager.Instance.RunningTransactions.GetEnumerator();
			// The list is rebuilt from scratch on every event, so each running row gets a fresh
			// ProgressBar starting at zero until the next progress report arrives.
			glacialListTransactions.Items.Clear();
			while(transactions.MoveNext())
			{
				ITransaction transaction = (ITransaction) transactions.Current;				
				// add transaction in the list
				glItem = glacialListTransactions.Items.Add(transaction.GetDescription());
				glItem.SubItems[1].Text = transaction.GetFolderDocumentData().DocumentData.Name;
				glItem.SubItems[2].Text = transaction.GetFolderDocumentData().DocumentData.RevisionAsString;
				// Column 3 holds a control for running transactions and plain text for queued
				// ones; OnTransactionProgress depends on this difference.
				glItem.SubItems[3].Control = new ProgressBar();
        			
				// The Tag links the row back to its transaction, which OnTransactionProgress reads
				// to match the sender.
				glItem.Tag = transaction;
			}

			// get all queued transactions
			transactions = TransactionManager.Instance.QueuedTransactions.GetEnumerator();			
			while(transactions.MoveNext())
			{
				ITransaction transaction = (ITransaction) transactions.Current;				
				// add transaction in the list
				glItem = glacialListTransactions.Items.Add(transaction.GetDescription());
				glItem.SubItems[1].Text = transaction.GetFolderDocumentData().DocumentData.Name;
				glItem.SubItems[2].Text = transaction.GetFolderDocumentData().DocumentData.RevisionAsString;
				glItem.SubItems[3].Text = GetFormResourceString(KEY_WAITING_TEXT);

				glItem.Tag = transaction;
			}
			// When neither running nor queued transactions remain, Close is called, which the
			// FormClosing handler turns into hiding the form.
			if (TransactionManager.Instance.HasTransactions == false)
			{
				this.Close();
			}
			else
			{
				this.Refresh();
				this.glacialListTransactions.Refresh();	
			}
		}

		/// <summary>
		/// Called when the size of the form has changed.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Arguments for the event.</param>
		private void TransactionProgressStyleForm_SizeChanged(object sender, EventArgs e)
		{
			// The current size is stored on every resize, so the last size is kept in the
			// preferences.
			Preferences.Instance.StoreInt(Preferences.EntryId.TransactionProgressWidth, this.Width);
			Preferences.Instance.StoreInt(Preferences.EntryId.TransactionProgressHeight, this.Height);
		}

		/// <summary>
		/// Called when the GUI is going to be closed
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Arguments for the event.</param>
		private void TransactionProgressStyleForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// avoid that the form gets closed, but hide it only
			e.Cancel = true;
			this.Visible = false;

			TransactionProgress.Instance.RemoveEvents(TransactionManager.Instance);

			VisioMenu.Instance.UpdatePressButtons();								
		}

		/// <summary>
		/// Called when the visibility has changed.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Arguments for the event.</param>
		private void TransactionProgressStyleForm_VisibleChanged(object sender, EventArgs e)
		{
			if (this.Visible)
			{
				// Only showing the form triggers a refresh; hiding it does not, which avoids the
				// Close call inside UpdateTransactionsList running during a hide.
				UpdateTransactionsList();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TransactionProgressStyleForm));
			this.groupBox = new System.Windows.Forms.GroupBox();
			this.glacialListTransactions = new GlacialComponents.Controls.GlacialList();
			this.groupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox
			// 
			this.groupBox.Controls.Add(this.glacialListTransactions);
			resources.ApplyResources(this.groupBox, "groupBox");
			this.groupBox.Name = "groupBox";
			this.groupBox.TabStop = false;
			// 
			// glacialListTransactions
			// 
			this.glacialListTransactions.AllowColumnResize = true;
			this.glacialListTransactions.AllowMultiselect = false;
			this.glacialListTransactions.AlternateBackground = System.Drawing.Color.DarkGreen;
			this.glacialListTransactions.AlternatingColors = false;
			resources.ApplyResources(this.glacialListTransactions, "glacialListTransactions");
			this.glacialListTransactions.AutoHeight = true;
			this.glacialListTransactions.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.glacialListTransactions.BackgroundStretchToFit = true;
			this.glacialListTransactions.ControlStyle = GlacialComponents.Controls.GLControlStyles.Normal;
			this.glacialListTransactions.FullRowSelect = true;
			this.glacialListTransactions.GridColor = System.Drawing.Color.LightGray;
			this.glacialListTransactions.GridLines = GlacialComponents.Controls.GLGridLines.gridBoth;
			this.glacialListTransactions.GridLineStyle = GlacialComponents.Controls.GLGridLineStyles.gridSolid;
			this.glacialListTransactions.GridTypes = GlacialComponents.Controls.GLGridTypes.gridOnExists;
			this.glacialListTransactions.HeaderHeight = 22;
			this.glacialListTransactions.HeaderVisible = true;
			this.glacialListTransactions.HeaderWordWrap = false;
			this.glacialListTransactions.HotColumnTracking = false;
			this.glacialListTransactions.HotItemTracking = false;
			this.glacialListTransactions.HotTrackingColor = System.Drawing.Color.LightGray;
			this.glacialListTransactions.HoverEvents = false;
			this.glacialListTransactions.HoverTime = 1;
			this.glacialListTransactions.ImageList = null;
			this.glacialListTransactions.ItemHeight = 17;
			this.glacialListTransactions.ItemWordWrap = false;
			this.glacialListTransactions.Name = "glacialListTransactions";
			this.glacialListTransactions.Selectable = true;
			this.glacialListTransactions.SelectedTextColor = System.Drawing.Color.White;
			this.glacialListTransactions.SelectionColor = System.Drawing.Color.DarkBlue;
			this.glacialListTransactions.ShowBorder = true;
			this.glacialListTransactions.ShowFocusRect = false;
			this.glacialListTransactions.SortType = GlacialComponents.Controls.SortTypes.InsertionSort;
			this.glacialListTransactions.SuperFlatHeaderColor = System.Drawing.Color.White;
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox);
			this.DoubleBuffered = true;
			this.Name = "TransactionProgressStyleForm";
			this.TransparencyKey = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(228)))), ((int)(((byte)(218)))));
			this.SizeChanged += new System.EventHandler(this.TransactionProgressStyleForm_SizeChanged);
			this.VisibleChanged += new System.EventHandler(this.TransactionProgressStyleForm_VisibleChanged);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TransactionProgressStyleForm_FormClosing);
			this.Controls.SetChildIndex(this.groupBox, 0);
			this.groupBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private System.Windows.Forms.GroupBox groupBox;
		private GlacialComponents.Controls.GlacialList glacialListTransactions;
	}
}
