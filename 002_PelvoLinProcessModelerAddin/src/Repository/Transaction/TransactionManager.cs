using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Addin.Menu;

namespace PelvoLin.ProcessModeler.Addin.Repository.Transaction
{
	/// <summary>
	/// A singleton class to mange transaction events (starting, ending, progress).
	/// </summary>
	public class TransactionManager 
	{
		// Singleton instance
		private static TransactionManager instance;

		// List of running transactions
		private ArrayList runningTransactions = new ArrayList();

		// List of queued transactions
		private Queue queuedTransactions = new Queue();

		// Timer to keep track of running transactions
		private readonly Timer timer;

		// For updating Repository monitor on toolbar
		private bool toolbarButtonOnOff;

		/// <summary>
		/// Constructor
		/// </summary>
		public TransactionManager()
		{
			runningTransactions = new ArrayList();

			queuedTransactions = new Queue();

			timer = new Timer();
			// The tick fires once a second and each tick flips the monitor state, so it blinks on
			// a two-second cycle while work is pending.
			timer.Interval = 1000;
			timer.Tick += new EventHandler(OnTimerExpired);
		}

		/// <summary>
		/// Starts a new transaction.  Transaction is added to queue and started
		/// if no other transactions are running.
		/// </summary>
		/// <param name="transaction"></param>
		public void StartNewTransaction(Transaction transaction)
		{
			// Handlers are attached before queueing, because ProcessQueue may start this
			// transaction at once and its events must still be relayed.
			transaction.TransactionStarted += new DoWorkEventHandler(OnTransactionStart);
			transaction.TransactionCompleted += new RunWorkerCompletedEventHandler(OnTransactionComplete);
			transaction.TransactionProgressChanged += new ProgressChangedEventHandler(OnTransactionProgress);

			queuedTransactions.Enqueue(transaction);

			ProcessQueue();

			if (TransactionAdded != null)
			{
				// This fires after ProcessQueue, so listeners may find the new transaction already
				// running rather than queued.
				TransactionAdded(transaction, null);
			}
		}
 
		/// <summary>
		/// Singleton instance
		/// </summary>
		public static TransactionManager Instance 
		{
			get 
			{
				if (instance == null)
				{
					instance = new TransactionManager();
				}
				return instance;
			}
		}

		/// <summary>
		/// Starts a transaction in the queue if no transactions are currently running
		/// but transactions remain in the queue.
		/// </summary>
		private void ProcessQueue()
		{
			// At most one transaction runs at a time. The next one is dequeued only when the
			// running list is empty.
			if (runningTransactions.Count == 0 && queuedTransactions.Count > 0)
			{
				ITransaction transaction = (ITransaction) queuedTransactions.Dequeue();
				runningTransactions.Add(transaction);	
				transaction.StartTransaction();
				timer.Start();
			}
		}

		/// <summary>
		/// Suspends the calling thread until
		/// all running, queued and waiting transactions complete
		/// </summary>
		public void WaitUntilTransactionsFinished()
		{
			// This polls once a second and returns only when both the running list and the queue
			// are empty. A transaction's completion comes through this thread's messages, so they
			// are handled while waiting.
			while (HasTransactions)
			{
				Application.DoEvents();
				try
				{
					System.Threading.Thread.Sleep(1000);
				}
				catch
				{}
			}
		}

		/// <summary>
		/// TransactionAdded event handler addition/deletion methods
		/// </summary>
		public event EventHandler TransactionAdded;

		#region Properties

		/// <summary>
		/// Running transactions
		/// </summary>
		public ICollection RunningTransactions
		{
			get { return runningTransactions; }
		}

		/// <summary>
		/// Are there running or queued transactions
		/// </summary>
		public bool HasTransactions
		{
			get {return HasRunningTransactions || HasQueuedTransactions;}
		}

		/// <summary>
		/// Running transactions
		/// </summary>
		public bool HasRunningTransactions
		{
			get { return runningTransactions != null && runningTransactions.Count > 0; }
		}

		/// <summary>
		/// Queued transactions
		/// </summary>
		public ICollection QueuedTransactions
		{
			get { return queuedTransactions; }
		}

		/// <summary>
		/// Queued transactions
		/// </summary>
		public bool HasQueuedTransactions
		{
			get {return queuedTransactions != null && queuedTransactions.Count > 0;}
		}

		#endregion

		/// <summary>
		/// TransactionStarted event handler addition/deletion methods
		/// </summary>
		public event DoWorkEventHandler TransactionStarted;

		private void OnTransactionStart(object sender, DoWorkEventArgs e)
		{
			if (TransactionStarted != null)
			{
				TransactionStarted(sender, e);
			}
		}

		/// <summary>
		/// TransactionProgressChanged event handler addition/deletion methods
		/// </summary>
		public event ProgressChangedEventHandler TransactionProgressChanged;

		private void OnTransactionProgress(object sender, ProgressChangedEventArgs e)
		{
			if (TransactionProgressChanged != null)
			{
				TransactionProgressChanged(sender, e);
			}
		}

		/// <summary>
		/// TransactionCompleted event handler addition/deletion methods
		/// </summary>
		public event RunWorkerCompletedEventHandler TransactionCompleted;
			
		private void OnTransactionComplete(object sender, RunWorkerCompletedEventArgs e)
		{
			// Find transaction which finished and remove it from the
			// running transaction stack
			ITransaction completed = null;

			int index = 0;
			// The sender is the background worker, not the transaction, so the finished one is
			// found by comparing each transaction's worker.
			foreach (ITransaction transaction in runningTransactions)
			{
				if (transaction.GetBackgroundWorker() == sender)
				{
					completed = transaction;
					break;
				}

				index++;
			}
			runningTransactions.RemoveAt(index);

			// The next queued transaction starts before TransactionCompleted listeners run. For
			// them, HasTransactions already counts it.
			ProcessQueue();

			if (TransactionCompleted != null)
			{
				TransactionCompleted(sender, e);
			}

			try
			{
				// If no transactions are running then stop the Repository Monitor,
				// reset its display and refresh the attribute explorer
				if (!HasTransactions)
				{
					// The timer stops only when nothing is running or queued. While any
					// transaction remains, the monitor keeps blinking.
					timer.Stop();
					
					// Reset image
					VisioMenu.Instance.UpdateRepositoryMonitor(false, false);
				}

				// If a transaction has ended then re-create the main menu for the corresponding
				// Visio document and refresh the models/solutions tree and attribute explorer
				if (completed is SaveBPDTransaction && 
					((SaveBPDTransaction) completed).VisioDocument is VisibleVisioDocument)
				{
					VisibleVisioDocument visibleVisioDocument = (VisibleVisioDocument)((SaveBPDTransaction) completed).VisioDocument;
					VisioMenu.Instance.CreateRepositoryMainMenuAndToolbar(visibleVisioDocument, completed.GetRepositoryDocument());
					visibleVisioDocument.AttributeExplorer.Refresh();
				}
			}
			catch
			{
				// Fail siliently
			}
		}

		/// <summary>
		/// Handles actuation of timer
		/// </summary>
		private void OnTimerExpired(object sender, EventArgs e)
		{
			toolbarButtonOnOff = !toolbarButtonOnOff;

			// Resets transaction monitor depending upon if there are running transactions and toggle
			VisioMenu.Instance.UpdateRepositoryMonitor(HasTransactions, toolbarButtonOnOff);
		}

		/// <summary>
		/// Is there a transaction running or queued with the given RepositoryDocuemnt?
		/// </summary>
		/// <param name="repositoryDocument">DocumentStore entry</param>
		/// <returns>True if in transaction</returns>
		public bool IsInTransaction(RepositoryDocument repositoryDocument)
		{
			foreach (ITransaction transaction in runningTransactions)
			{
				if (transaction.GetRepositoryDocument() == repositoryDocument)
				{
					return true;
				}
			}

			foreach (ITransaction transaction in queuedTransactions)
			{
				if (transaction.GetRepositoryDocument() == repositoryDocument)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Kill all running and queued transactions.  Only to be used
		/// when log-out is called.
		/// </summary>
		public void CancelAllRunningAndQueuedTransactions()
		{
			foreach (ITransaction transaction in runningTransactions)
			{
				transaction.CancelTransaction();
			}

			foreach (ITransaction transaction in queuedTransactions)
			{
				transaction.CancelTransaction();
			}

			// The collections are replaced rather than cleared. References taken earlier from
			// RunningTransactions or QueuedTransactions keep the old contents.
			runningTransactions = new ArrayList();
			queuedTransactions = new Queue();
		}
	}
}
