using System;
using System.ComponentModel;
using System.Timers;

using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Repository.Transaction
{
	/// <summary>
	/// Summary description for Transaction.
	/// </summary>
	public abstract class Transaction : ITransaction
	{
		#region Attributes

		private System.Timers.Timer timer;
		private int progresscounter;
		protected readonly BackgroundWorker backgroundWorker;

		protected readonly FolderDocumentData folderDocumentDataToSave;
		protected readonly RepositoryDocument repositoryDocument;

		#endregion

		#region Constructor

		protected Transaction( FolderDocumentData fdd, RepositoryDocument repDoc )
		{
			backgroundWorker = new BackgroundWorker();

			backgroundWorker.WorkerReportsProgress = true;
			backgroundWorker.WorkerSupportsCancellation = true;
			backgroundWorker.DoWork += new DoWorkEventHandler( OnTransactionStart );
			backgroundWorker.ProgressChanged += new ProgressChangedEventHandler( OnTransactionProgress );
			backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler( OnTransactionComplete );

			progresscounter = 0;

			folderDocumentDataToSave = fdd;
			repositoryDocument = repDoc;
		}

		#endregion
        
		#region Methods

		public void StartTransaction()
		{
			backgroundWorker.RunWorkerAsync();
		}

		/// <summary>
		/// WARNING: This method may lock the GUI and should only be used when the code
		/// is not executed in the GUI thread.
		/// </summary>
		public void StartTransactionSynchronous()
		{
			// Runs DoWork on the calling thread without timer, progress or
			// TransactionStarted/TransactionCompleted events.
			DoWork();
		}

		public void CancelTransaction()
		{
			// CancelAsync only sets a flag that DoWork must check; the rollback below runs whether
			// or not the worker was busy.
			if ( backgroundWorker.IsBusy )
			{
				backgroundWorker.CancelAsync();
			}
			DBAccess.Instance.RollbackActiveGlobalOperation();
		}

		public event DoWorkEventHandler TransactionStarted;
		public event RunWorkerCompletedEventHandler TransactionCompleted;
		public event ProgressChangedEventHandler TransactionProgressChanged;

		public BackgroundWorker GetBackgroundWorker()
		{
			return backgroundWorker;
		}

		public RepositoryDocument GetRepositoryDocument()
		{
			return repositoryDocument;
		}

		public FolderDocumentData GetFolderDocumentData()
		{
			return folderDocumentDataToSave;
		}
        
		protected abstract void DoWork();

		public abstract string GetDescription();

		#endregion

		#region Event Handlers

		private void OnTransactionStart( object sender, DoWorkEventArgs e )
		{
			// Progress is driven by this timer, not by DoWork: the counter rises by one every 500
			// ms and stops at 100, about 50 seconds, whether or not the work is finished.
			timer = new System.Timers.Timer();
			timer.Interval = 500; // publish progress every 500ms
			timer.Elapsed += new ElapsedEventHandler( OnTimerExpired );
			timer.Start();

			System.Threading.Thread.CurrentThread.Name = Guid.NewGuid().ToString();

			if ( TransactionStarted != null )
			{
				TransactionStarted( sender, e );
			}

			// An exception here is passed to OnTransactionComplete through the
			// BackgroundWorker's completion, which also stops the timer.
			DoWork();

			// TransactionCompleted is raised by the BackgroundWorker's RunWorkerCompleted event
			// on the thread that started the transaction.
		}

		private void OnTransactionProgress( object sender, ProgressChangedEventArgs e )
		{
			if ( this.TransactionProgressChanged != null )
			{
				TransactionProgressChanged( sender, e );
			}
		}

		private void OnTransactionComplete( object sender, RunWorkerCompletedEventArgs e )
		{
			timer.Stop();

			if ( this.TransactionCompleted != null ) 
			{
				this.TransactionCompleted( sender, e );
			}
		}

		private void OnTimerExpired( object sender, ElapsedEventArgs e )
		{
			// The timer will publish the progress at a constant rate
			// no matter how often the thread itself publishes progress information.

			if ( backgroundWorker.IsBusy )
			{
				// ReportProgress would throw once the worker has stopped; the IsBusy check covers
				// the normal end of the work.
				backgroundWorker.ReportProgress( ++this.progresscounter );
				if ( this.progresscounter >= 100 )
				{
					timer.Stop();
				}
			}
		}

		#endregion

	}
}
