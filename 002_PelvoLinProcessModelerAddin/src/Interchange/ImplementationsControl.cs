/*
 * Builds one item for each process of the diagram's pools and one for each remaining
 * implementation of the chosen technologies. The items are shown in a single-selection list view.
 * Unlock and Delete change only the selected item's copy and then redraw the list. SaveChanges
 * then replaces each changed implementation in the collection with its copy, or removes it. A
 * user's selection raises SelectedImplementationChanged; a selection made through the
 * SelectedImplementationItem setter does not. ReadOnly hides both buttons and makes SaveChanges do
 * nothing.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Interchange;

namespace PelvoLin.ProcessModeler.Addin.Interchange
{
	/// <summary>
	/// Lists the processes of a diagram with their implementations (technology, state, version,
	/// last change); an implementation can be unlocked or deleted. The changes stay in the items
	/// until SaveChanges writes them to the document's implementations.
	/// </summary>
	public class ImplementationsControl : UserControl
	{
		private ListView listView;
		private ColumnHeader columnProcess;
		private ColumnHeader columnTechnologie;
		private ColumnHeader columnState;
		private ColumnHeader columnVersion;
		private ColumnHeader columnModified;
		private Button buttonUnlock;
		private Button buttonDelete;

		/// <summary>
		/// The document's collection; only SaveChanges writes to it.
		/// </summary>
		private ImplementationCollection implementations;
		/// <summary>
		/// Rebuilt by Init: pool processes come first, then the implementations that no pool
		/// process uses. LoadList shows them in this order.
		/// </summary>
		private ArrayList implementationItems = new ArrayList();
		/// <summary>
		/// An empty array shows every technology.
		/// </summary>
		private ImplementationTechnologie[] technologies = new ImplementationTechnologie[0];
		private bool readOnly = false;
		/// <summary>
		/// True while the setter changes the selection, so listView_SelectedIndexChanged raises no
		/// event.
		/// </summary>
		private bool updating = false;

		public event SelectedImplementationChangedEventHandler SelectedImplementationChanged;

		public ImplementationsControl()
		{
			InitializeComponent();
			// Disables both buttons before anything is selected.
			UpdateButtons();
		}

		private void InitializeComponent()
		{
			this.listView = new ListView();
			this.columnProcess = new ColumnHeader();
			this.columnTechnologie = new ColumnHeader();
			this.columnState = new ColumnHeader();
			this.columnVersion = new ColumnHeader();
			this.columnModified = new ColumnHeader();
			this.buttonUnlock = new Button();
			this.buttonDelete = new Button();
			this.SuspendLayout();

			this.columnProcess.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.implementation.column.process", false);
			this.columnProcess.Width = 150;
			this.columnTechnologie.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.implementation.column.technology", false);
			this.columnTechnologie.Width = 70;
			this.columnState.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.implementation.column.state", false);
			this.columnState.Width = 70;
			this.columnVersion.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.implementation.column.version", false);
			this.columnVersion.Width = 60;
			this.columnModified.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.implementation.column.modified", false);
			this.columnModified.Width = 160;

			this.listView.Columns.AddRange(new ColumnHeader[] { this.columnProcess, this.columnTechnologie, this.columnState, this.columnVersion, this.columnModified });
			this.listView.Location = new Point(0, 0);
			this.listView.Size = new Size(400, 220);
			this.listView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.listView.View = View.Details;
			this.listView.FullRowSelect = true;
			this.listView.HideSelection = false;
			this.listView.MultiSelect = false;
			this.listView.SelectedIndexChanged += new EventHandler(this.listView_SelectedIndexChanged);

			this.buttonUnlock.Location = new Point(244, 226);
			this.buttonUnlock.Size = new Size(75, 23);
			this.buttonUnlock.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonUnlock.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.implementation.unlock", false);
			this.buttonUnlock.Click += new EventHandler(this.buttonUnlock_Click);

			this.buttonDelete.Location = new Point(325, 226);
			this.buttonDelete.Size = new Size(75, 23);
			this.buttonDelete.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonDelete.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.implementation.delete", false);
			this.buttonDelete.Click += new EventHandler(this.buttonDelete_Click);

			this.Controls.Add(this.listView);
			this.Controls.Add(this.buttonUnlock);
			this.Controls.Add(this.buttonDelete);
			this.Name = "ImplementationsControl";
			this.Size = new Size(400, 252);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Items for every process of the diagram's pools and for every implementation of the
		/// collection (of the given technologies; of all where none is given).
		/// </summary>
		public void Init(ImplementationCollection implementations, BPMNDiagram diagram, params ImplementationTechnologie[] technologies)
		{
			this.implementations = implementations;
			// A null array is treated like an empty one, so every technology is shown.
			this.technologies = technologies ?? new ImplementationTechnologie[0];
			implementationItems.Clear();

			// Implementations already bound to a pool process, so the second loop doesn't list
			// them again.
			ArrayList usedImplementations = new ArrayList();
			if (diagram != null)
			{
				foreach (BPMNPool pool in diagram.GetPools())
				{
					BPMNProcess process = pool.GetProcess();
					// A pool without a process gets no item.
					if (process == null)
					{
						continue;
					}
					Implementation implementation = implementations != null ? implementations.GetImplementation(process.GetExternalId()) : null;
					// A process whose implementation uses a technology outside the filter gets no
					// item at all; it is not listed as having no implementation.
					if (implementation != null && !IsShown(implementation))
					{
						continue;
					}
					if (implementation != null)
					{
						usedImplementations.Add(implementation);
					}
					// A process without implementation still gets an item, with a null
					// implementation, which shows only its name.
					implementationItems.Add(new ImplementationItem(process, implementation));
				}
			}
			if (implementations != null)
			{
				foreach (Implementation implementation in implementations.Implementations)
				{
					if (!usedImplementations.Contains(implementation) && IsShown(implementation))
					{
						// Implementations whose process is not in any pool get items without a
						// process.
						implementationItems.Add(new ImplementationItem(null, implementation));
					}
				}
			}
			LoadList();
		}

		private bool IsShown(Implementation implementation)
		{
			return technologies.Length == 0 || Array.IndexOf(technologies, implementation.Technologie) >= 0;
		}

		public ICollection ImplementationItems
		{
			get { return implementationItems; }
		}

		/// <summary>
		/// Without the buttons: the implementations are only shown.
		/// </summary>
		public bool ReadOnly
		{
			get { return readOnly; }
			set
			{
				readOnly = value;
				buttonUnlock.Visible = !value;
				buttonDelete.Visible = !value;
			}
		}

		public ImplementationItem SelectedImplementationItem
		{
			get
			{
				// MultiSelect is off, so the count is 0 or 1; with nothing selected the result is
				// null.
				return listView.SelectedItems.Count == 1 ? (ImplementationItem)listView.SelectedItems[0].Tag : null;
			}
			set
			{
				updating = true;
				try
				{
					foreach (ListViewItem listViewItem in listView.Items)
					{
						// A null value, or one not in the list, clears the selection.
						listViewItem.Selected = (listViewItem.Tag == value);
					}
				}
				finally
				{
					updating = false;
				}
				UpdateButtons();
			}
		}

		/// <summary>
		/// Writes the changed implementations into the document's implementations.
		/// </summary>
		public void SaveChanges()
		{
			// Without a collection or in read-only mode, nothing is written.
			if (implementations == null || readOnly)
			{
				return;
			}

			foreach (ImplementationItem item in implementationItems)
			{
				// Unchanged items, and items that never had an implementation, are skipped.
				if (!item.Changed || item.Implementation == null)
				{
					continue;
				}
				// The old entry is removed by external process id, and the copy is added back
				// unless the item was deleted. A changed copy thus replaces its original, and a
				// deleted one is only removed.
				implementations.DeleteImplementation(item.Implementation.ExternalProcessId);
				if (!item.Deleted)
				{
					implementations.AddImplementation(item.Implementation);
				}
				// Reset so that a second SaveChanges does not write the same item again.
				item.Changed = false;
			}
		}

		private void LoadList()
		{
			// Read before the rows are cleared; the item of the same reference is marked selected
			// on the rebuilt rows.
			ImplementationItem selected = SelectedImplementationItem;
			listView.BeginUpdate();
			listView.Items.Clear();
			foreach (ImplementationItem item in implementationItems)
			{
				ListViewItem listViewItem = new ListViewItem(item.ProcessName);
				// Rows of items without implementation, including deleted ones, show only the
				// name; after Delete a row loses its other columns.
				if (item.HasImplementation)
				{
					Implementation implementation = item.Implementation;
					listViewItem.SubItems.Add(implementation.Technologie.ToString());
					listViewItem.SubItems.Add(implementation.State.ToString());
					listViewItem.SubItems.Add(implementation.Version ?? string.Empty);
					// ModifiedOn is formatted in the current culture and followed by ModifiedBy.
					listViewItem.SubItems.Add(implementation.ModifiedOn.ToString(CultureInfo.CurrentCulture) + " " + implementation.ModifiedBy);
				}
				listViewItem.Tag = item;
				listViewItem.Selected = (item == selected);
				listView.Items.Add(listViewItem);
			}
			listView.EndUpdate();
			UpdateButtons();
		}

		private void UpdateButtons()
		{
			ImplementationItem item = SelectedImplementationItem;
			// Both buttons need a selected item with a non-deleted implementation, so after Delete
			// both are disabled.
			buttonUnlock.Enabled = item != null && item.HasImplementation;
			buttonDelete.Enabled = item != null && item.HasImplementation;
		}

		private void listView_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateButtons();
			if (!updating && SelectedImplementationChanged != null)
			{
				SelectedImplementationChanged(SelectedImplementationItem);
			}
		}

		private void buttonUnlock_Click(object sender, EventArgs e)
		{
			ImplementationItem item = SelectedImplementationItem;
			if (item != null)
			{
				item.Unlock();
				// Redraws the list so that the row shows the new state.
				LoadList();
			}
		}

		private void buttonDelete_Click(object sender, EventArgs e)
		{
			ImplementationItem item = SelectedImplementationItem;
			if (item != null)
			{
				item.Delete();
				LoadList();
			}
		}
	}
}
