/*
 * Shows the breakpoints of a Visio process document as a checkable list and keeps that list in
 * step with a Breakpoints collection. Init must run before any other member that touches
 * breakpoints, because the collection is created there. Every add or remove goes to the collection
 * first, and then the whole list is rebuilt from it. Each row's Tag holds its Breakpoint, so
 * ticking a checkbox writes the enabled flag straight into the model. LoadFrom and SaveTo copy
 * flow-object ids between a TraceSetting and the collection.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Common.Localization;

namespace PelvoLin.ProcessModeler.Addin.Simulation
{
	/// <summary>
	/// Summary description for BreakpointControl.
	/// </summary>
	public class BreakpointControl : System.Windows.Forms.UserControl, ILocalizableForm
	{
		/// <summary>
		/// Resource keys for the texts of the context menu's add and remove items.
		/// </summary>
		private const string CONTEXT_ADD = "context.add";
		private const string CONTEXT_REMOVE = "context.remove";

		/// <summary>
		/// Stays null until Init runs.
		/// </summary>
		private Breakpoints breakpoints;

		private System.ComponentModel.Container components;
		private System.Windows.Forms.ListView listViewBreakpoints;
		private System.Windows.Forms.ColumnHeader columnHeadeEnabled;
		private System.Windows.Forms.ColumnHeader columnHeaderName;

		private VisibleVisioDocument visibleVisioDocument;

		private FormResourceManager formResourceManager;

		/// <summary>
		/// Initializes a new BreakpointControl instance.
		/// </summary>
		public BreakpointControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());

			this.listViewBreakpoints.ListViewItemSorter = new ListViewItemSorter(this.listViewBreakpoints);
			// Sizes the name column once at construction, and the Resize handler keeps it sized
			// after that.
			UpdateColumnSize();
		}

		public void Init(VisibleVisioDocument visibleVisioDocument)
		{
			this.visibleVisioDocument = visibleVisioDocument;
			// Replaces any earlier collection, so its breakpoints are dropped, and the list view
			// is not refreshed here.
			breakpoints = new Breakpoints(visibleVisioDocument);
		}
		#region ILocalizableForm Members

		public string ResourceManagerBaseName
		{
			get { return "PelvoLin.ProcessModeler.Addin.Simulation.Resources.BreakpointControl"; }
		}

		public System.ComponentModel.IContainer Components
		{
			get { return components; }
		}

		/// <summary>
		/// Returns the resource string with the specified key or an empty string.
		/// </summary>
		private string GetResourceString(string key)
		{
			// Falls back to an empty string when localization produced no manager, so the menu
			// items get blank text instead of throwing.
			if (formResourceManager != null)
			{
				return formResourceManager.GetStringValueOrEmpty(key);
			}
			return "";
		}

		#endregion

		public Breakpoints Breakpoints
		{
			get { return breakpoints; }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BreakpointControl));
			this.listViewBreakpoints = new System.Windows.Forms.ListView();
			this.columnHeadeEnabled = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// listViewBreakpoints
			// 
			this.listViewBreakpoints.AccessibleDescription = null;
			this.listViewBreakpoints.AccessibleName = null;
			resources.ApplyResources(this.listViewBreakpoints, "listViewBreakpoints");
			this.listViewBreakpoints.BackgroundImage = null;
			this.listViewBreakpoints.CheckBoxes = true;
			this.listViewBreakpoints.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeadeEnabled,
            this.columnHeaderName});
			this.listViewBreakpoints.Font = null;
			this.listViewBreakpoints.FullRowSelect = true;
			this.listViewBreakpoints.Name = "listViewBreakpoints";
			this.listViewBreakpoints.UseCompatibleStateImageBehavior = false;
			this.listViewBreakpoints.View = System.Windows.Forms.View.Details;
			this.listViewBreakpoints.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listViewBreakpoints_ItemCheck);
			this.listViewBreakpoints.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listViewBreakpoints_MouseUp);
			// 
			// columnHeadeEnabled
			// 
			resources.ApplyResources(this.columnHeadeEnabled, "columnHeadeEnabled");
			// 
			// columnHeaderName
			// 
			resources.ApplyResources(this.columnHeaderName, "columnHeaderName");
			// 
			// BreakpointControl
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.listViewBreakpoints);
			this.Font = null;
			this.Name = "BreakpointControl";
			this.Resize += new System.EventHandler(this.BreakpointControl_Resize);
			this.ResumeLayout(false);

		}
		#endregion

		#region Serialization

		public void LoadFrom(TraceSetting traceSetting)
		{
			// Ids that no longer resolve to a flow object, either because they are missing or are
			// another element type, are skipped without notice.
			breakpoints.Clear();
			foreach (string id in traceSetting.Breakpoints)
			{
				BPMNElement element = visibleVisioDocument.ElementModel.GetElementById(id);
				if (element is BPMNFlowObject)
				{
					breakpoints.AddBreakpoint((BPMNFlowObject)(visibleVisioDocument.ElementModel.GetElementById(id)));
				}
			}
			// The list is rebuilt once, after all breakpoints have been loaded.
			UpdateBreakpointList();
		}

		public void SaveTo(TraceSetting traceSetting)
		{
			// Only ids are written, in GetBreakpoints order; the enabled state is not stored in
			// the TraceSetting.
			traceSetting.Breakpoints.Clear();
			foreach (Breakpoint breakpoint in breakpoints.GetBreakpoints())
			{
				traceSetting.Breakpoints.Add(breakpoint.FlowObject.GetId());
			}
		}

		#endregion

		public void ElementRenamed(BPMNElement element)
		{
			// Updates the name column of matching rows in place, so check states and selection
			// survive a rename.
			foreach(ListViewItem lvItem in this.listViewBreakpoints.Items)
			{
				if ((lvItem.Tag is Breakpoint) && ((Breakpoint)lvItem.Tag).FlowObject.GetId().Equals(element.GetId()))
				{
					lvItem.SubItems[1].Text = element.DisplayText;
				}
			}
		}
		
		private void UpdateBreakpointList()
		{
			listViewBreakpoints.Items.Clear();
			foreach (Breakpoint breakpoint in breakpoints.GetBreakpoints())
			{
				// The first column stays empty because its checkbox shows the enabled state, and
				// the name goes in the second column.
				ListViewItem lvItem= listViewBreakpoints.Items.Add("");
				lvItem.SubItems.Add(breakpoint.FlowObject.DisplayText);
				// Setting Checked raises ItemCheck, whose handler writes this same value back to
				// the breakpoint.
				lvItem.Checked = breakpoint.Enabled;
				lvItem.Tag = breakpoint;
			}
		}

		public void AddBreakpoint(BPMNFlowObject flowObject)
		{
			breakpoints.AddBreakpoint(flowObject);
			UpdateBreakpointList();
		}

		public void RemoveBreakpoint(BPMNFlowObject flowObject)
		{
			breakpoints.RemoveBreakpoint(flowObject.GetId());
			UpdateBreakpointList();
		}

		public bool HasBreakpoint(BPMNFlowObject flowObject)
		{
			return breakpoints.HasBreakpoint(flowObject.GetId());
		}

		/// <summary>
		/// Rows are matched by flow-object id; switching the highlight off restores the list's own
		/// back colour.
		/// </summary>
		public void HighlightBreakpoint(string id, bool highlight)
		{
			foreach(ListViewItem lvItem in this.listViewBreakpoints.Items)
			{
				Color color = Color.FromArgb(245, 160, 35);
				if ((lvItem.Tag is Breakpoint) && ((Breakpoint)lvItem.Tag).FlowObject.GetId().Equals(id))
				{
					lvItem.BackColor = (highlight ? color : this.listViewBreakpoints.BackColor);
				}
			}
		}

		public void HighlightBreakpoints(bool highlight)
		{
			foreach (ListViewItem lvItem in this.listViewBreakpoints.Items)
			{
				Color color = Color.FromArgb(245, 160, 35);
				lvItem.BackColor = (highlight ? color : this.listViewBreakpoints.BackColor);
			}
		}

		#region Events
		private void listViewBreakpoints_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The menu is rebuilt on every right single click; Add is always enabled, while Remove
			// is enabled only when the selection holds a row with a Breakpoint.
			if (e.Button == MouseButtons.Right && e.Clicks == 1)
			{
				ArrayList items = GetSelectedBreakpoints();
				ContextMenu menu = new ContextMenu();
				MenuItem item = new MenuItem();
				item.Click += new System.EventHandler(this.context_add);
				item.Text = GetResourceString(CONTEXT_ADD);
				menu.MenuItems.Add(item);
				item = new MenuItem();
				item.Click += new System.EventHandler(this.context_remove);
				item.Text = GetResourceString(CONTEXT_REMOVE);
				item.Enabled = (items.Count >= 1);
				menu.MenuItems.Add(item);
				menu.Show(this.listViewBreakpoints, new Point(e.X, e.Y));
			}
		}

		private void listViewBreakpoints_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// ItemCheck fires before the item's state changes, so the handler reads the new value
			// from e.NewValue and not from the item.
			if (this.listViewBreakpoints.Items[e.Index].Tag is Breakpoint)
			{
				((Breakpoint)this.listViewBreakpoints.Items[e.Index].Tag).Enabled = (e.NewValue == CheckState.Checked);
			}
		}
		/// <summary>
		/// Handles the add menu item in the listcontext menu.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">EventArgs.</param>
		private void context_add(object sender, System.EventArgs e)
		{
			FindElementForm findElementForm = new FindElementForm(false, true, true, visibleVisioDocument);
			findElementForm.UpdateList();
			// Cancelling the dialog or picking an element that is not a flow object leaves the
			// breakpoints unchanged.
			if ((findElementForm.ShowDialog() == DialogResult.OK) && (findElementForm.SelectedElement is BPMNFlowObject))
			{
				breakpoints.AddBreakpoint((BPMNFlowObject)(findElementForm.SelectedElement), true);
				UpdateBreakpointList();
			}
		}

		/// <summary>
		/// Handles the remove menu item in the listcontext menu.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">EventArgs.</param>
		private void context_remove(object sender, System.EventArgs e)
		{
			// Selected breakpoints are collected first, and the list is rebuilt only after all
			// removals, so the loop never walks rows that are being cleared.
			foreach (Breakpoint breakpoint in GetSelectedBreakpoints())
			{
				breakpoints.RemoveBreakpoint(breakpoint.FlowObject.GetId());
			}
			UpdateBreakpointList();
		}

		private ArrayList GetSelectedBreakpoints()
		{
			ArrayList selectedItems = new ArrayList();
			foreach (ListViewItem lvItem in listViewBreakpoints.SelectedItems)
			{
				if (lvItem.Tag is Breakpoint)
				{
						selectedItems.Add(lvItem.Tag);
				}
			}
			return selectedItems;
		}

		private void BreakpointControl_Resize(object sender, System.EventArgs e)
		{
			UpdateColumnSize();
		}

		private void UpdateColumnSize()
		{
			if (this.listViewBreakpoints.Columns.Count > 0)
			{
				// The name column takes the rest of the width; for example, a client width of 300
				// with a 40-wide first column gives 260.
				listViewBreakpoints.Columns[1].Width = this.listViewBreakpoints.ClientSize.Width-this.listViewBreakpoints.Columns[0].Width;
			}
		}
#endregion
	}
}
