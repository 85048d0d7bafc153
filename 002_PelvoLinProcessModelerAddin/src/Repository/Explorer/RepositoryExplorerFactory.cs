using System;
using System.Collections;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Database.Configuration;

namespace PelvoLin.ProcessModeler.Addin.Repository.Explorer
{
	/// <summary>
	/// Keeps the open repository explorer windows: the menu either reuses the last activated one
	/// or opens another, and one timer refreshes all of them every ExplorerRefreshInterval
	/// seconds while any is open.
	/// </summary>
	public class RepositoryExplorerFactory
	{
		private static RepositoryExplorerFactory instance;

		private readonly ArrayList explorerForms = new ArrayList();
		private RepositoryExplorerForm defaultForm;
		private Timer refreshTimer;

		private RepositoryExplorerFactory()
		{
		}

		public static RepositoryExplorerFactory Instance
		{
			get
			{
				if (instance == null)
					instance = new RepositoryExplorerFactory();
				return instance;
			}
		}

		/// <summary>
		/// Opens a new explorer window, which becomes the default one.
		/// </summary>
		public RepositoryExplorerForm CreateNew()
		{
			RepositoryExplorerForm form = new RepositoryExplorerForm();
			explorerForms.Add(form);
			defaultForm = form;
			StartRefreshTimer();
			return form;
		}

		/// <summary>
		/// The explorer window activated last; a new one when none is open.
		/// </summary>
		public RepositoryExplorerForm GetExisting()
		{
			if (defaultForm != null && !defaultForm.IsDisposed)
				return defaultForm;
			return CreateNew();
		}

		public void SetDefault(RepositoryExplorerForm form)
		{
			if (!explorerForms.Contains(form))
				explorerForms.Add(form);
			defaultForm = form;
		}

		/// <summary>
		/// Forgets a closed window; the last open one becomes the default.
		/// </summary>
		public void Remove(RepositoryExplorerForm form)
		{
			explorerForms.Remove(form);
			if (defaultForm == form)
				defaultForm = explorerForms.Count > 0 ? (RepositoryExplorerForm)explorerForms[explorerForms.Count - 1] : null;
			if (explorerForms.Count == 0)
				StopRefreshTimer();
		}

		/// <summary>
		/// Closes every explorer window (the add-in shuts down).
		/// </summary>
		public void CloseAll()
		{
			StopRefreshTimer();
			foreach (RepositoryExplorerForm form in new ArrayList(explorerForms))
			{
				if (!form.IsDisposed)
					form.Close();
			}
			explorerForms.Clear();
			defaultForm = null;
		}

		/// <summary>
		/// Starts the periodic refresh while an explorer window is open; the interval is read from
		/// the repository preferences each time.
		/// </summary>
		public void StartRefreshTimer()
		{
			if (explorerForms.Count == 0)
				return;
			if (refreshTimer == null)
			{
				refreshTimer = new Timer();
				refreshTimer.Tick += new EventHandler(RefreshTimer_Tick);
			}
			refreshTimer.Interval = Math.Max(1, Configuration.ExplorerRefreshInterval) * 1000;
			refreshTimer.Start();
		}

		/// <summary>
		/// Stops the periodic refresh, e.g. while a refresh runs.
		/// </summary>
		public void StopRefreshTimer()
		{
			if (refreshTimer != null)
				refreshTimer.Stop();
		}

		private void RefreshTimer_Tick(object sender, EventArgs e)
		{
			foreach (RepositoryExplorerForm form in new ArrayList(explorerForms))
			{
				if (!form.IsDisposed && form.Visible)
					form.RefreshExplorer(false);
			}
		}
	}
}
