/*
 * Provides a user control where the user picks attribute targets from a tree and builds an ordered
 * list of report columns kept in a shared RPColumns object. Init must run first: it stores the
 * columns and user view, sets the group title and sort box visibility, then builds the tree and
 * fills the column list. Double-clicks and the add, remove, up and down buttons change RPColumns.
 * After each change, UpdateColumnList rebuilds the list box from it and UpdateButtons recomputes
 * which buttons are enabled. The host learns of changes through the parameterless events, and
 * FilterText maps each column's export name to its sort setting.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using PelvoLin.ProcessModeler.Addin.ImageLists;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Reporting;
using PelvoLin.ProcessModeler.Core.Reporting.Target;
using PelvoLin.ProcessModeler.Core.Reporting.Table;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Reporting
{
	public class ChooseAttributeControl : System.Windows.Forms.UserControl, global::PelvoLin.ProcessModeler.Common.Localization.ILocalizableForm
	{
		#region delegate stuff

		public delegate void SelectedElementChanged();
		public event SelectedElementChanged ElementChanged ;
		public delegate void ColumnAddedEvent(); 
		public event ColumnAddedEvent ColumnAdded;
		public delegate void ColumnRemovedEvent();
		public event ColumnRemovedEvent ColumnRemoved;
		public delegate void TargetTreeViewAfterSelect();
		public event TargetTreeViewAfterSelect AfterTargetSelect;		
		public delegate void CheckboxStateChanged();
		public event CheckboxStateChanged AfterStateChanged;

		private const string GROUP_TITLE_REPORTING = "group.text";
		private const string GROUP_TITLE_DOCUMENTATION = "groupwizard.text";

		public void OnSelectedElementChanged()
		{
			if(ElementChanged!=null)
				ElementChanged();
		}
		public void OnColumnAdded()
		{
			if(ColumnAdded!=null)
				ColumnAdded();
		}
		public void OnColumnRemoved()
		{
			if(ColumnRemoved!=null)
				ColumnRemoved();
		}
		public void OnTargetSelect()
		{
			if(AfterTargetSelect!=null)
				AfterTargetSelect();
		}
		public void OnStateChanged()
		{
			if(AfterStateChanged!=null)
				AfterStateChanged();
		}

		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox checkBoxAllAttributes;
		private System.Windows.Forms.Button buttonDown;
		private System.Windows.Forms.Button buttonUp;
		private System.Windows.Forms.CheckBox checkBoxAlphabeticalOrder;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox checkBoxAllElements;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TreeView targetTreeView;
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.Button buttonRemove;
		private System.Windows.Forms.ListBox columnListBox;
		private System.Windows.Forms.ComboBox comboBoxAttributeView;
		private System.Windows.Forms.ImageList buttonImageList;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.ComboBox comboBoxSort;
		private RPColumns columns;
		private ReportingImageList reportingImageList = new ReportingImageList();
		private FormResourceManager formResourceManager;
		/// <summary>
		/// Localized text of the element type node; tree nodes whose text equals it cannot be added
		/// while allowElementType is false.
		/// </summary>
		private string elementTypeName = string.Empty;
		private bool allowElementType;

		public ChooseAttributeControl()
		{
			InitializeComponent();

			formResourceManager =
				FormHelper.Instance.LocalizeResources(
					this,
					System.Reflection.Assembly.GetExecutingAssembly());

			elementTypeName = CoreResourceHelper.Instance.GetStringValue("pm.reporting.element.type");
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChooseAttributeControl));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.comboBoxSort = new System.Windows.Forms.ComboBox();
			this.checkBoxAllAttributes = new System.Windows.Forms.CheckBox();
			this.buttonDown = new System.Windows.Forms.Button();
			this.buttonImageList = new System.Windows.Forms.ImageList(this.components);
			this.buttonUp = new System.Windows.Forms.Button();
			this.checkBoxAlphabeticalOrder = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.checkBoxAllElements = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.targetTreeView = new System.Windows.Forms.TreeView();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.columnListBox = new System.Windows.Forms.ListBox();
			this.comboBoxAttributeView = new System.Windows.Forms.ComboBox();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.comboBoxSort);
			this.groupBox1.Controls.Add(this.checkBoxAllAttributes);
			this.groupBox1.Controls.Add(this.buttonDown);
			this.groupBox1.Controls.Add(this.buttonUp);
			this.groupBox1.Controls.Add(this.checkBoxAlphabeticalOrder);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.checkBoxAllElements);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.targetTreeView);
			this.groupBox1.Controls.Add(this.buttonAdd);
			this.groupBox1.Controls.Add(this.buttonRemove);
			this.groupBox1.Controls.Add(this.columnListBox);
			this.groupBox1.Controls.Add(this.comboBoxAttributeView);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// comboBoxSort
			// 
			resources.ApplyResources(this.comboBoxSort, "comboBoxSort");
			this.comboBoxSort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSort.FormattingEnabled = true;
			this.comboBoxSort.Items.AddRange(new object[] {
				resources.GetString("comboBoxSort.Items"),
				resources.GetString("comboBoxSort.Items1")});
			this.comboBoxSort.Name = "comboBoxSort";
			this.comboBoxSort.SelectedIndexChanged += new System.EventHandler(this.comboBoxSort_SelectedIndexChanged);
			// 
			// checkBoxAllAttributes
			// 
			resources.ApplyResources(this.checkBoxAllAttributes, "checkBoxAllAttributes");
			this.checkBoxAllAttributes.Name = "checkBoxAllAttributes";
			this.toolTip.SetToolTip(this.checkBoxAllAttributes, resources.GetString("checkBoxAllAttributes.ToolTip"));
			this.checkBoxAllAttributes.CheckedChanged += new System.EventHandler(this.UpdateTargetTree);
			// 
			// buttonDown
			// 
			resources.ApplyResources(this.buttonDown, "buttonDown");
			this.buttonDown.ImageList = this.buttonImageList;
			this.buttonDown.Name = "buttonDown";
			this.buttonDown.Click += new System.EventHandler(this.buttonDown_Click);
			// 
			// buttonImageList
			// 
			this.buttonImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("buttonImageList.ImageStream")));
			this.buttonImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.buttonImageList.Images.SetKeyName(0, "");
			this.buttonImageList.Images.SetKeyName(1, "");
			this.buttonImageList.Images.SetKeyName(2, "");
			this.buttonImageList.Images.SetKeyName(3, "");
			// 
			// buttonUp
			// 
			resources.ApplyResources(this.buttonUp, "buttonUp");
			this.buttonUp.ImageList = this.buttonImageList;
			this.buttonUp.Name = "buttonUp";
			this.buttonUp.Click += new System.EventHandler(this.buttonUp_Click);
			// 
			// checkBoxAlphabeticalOrder
			// 
			resources.ApplyResources(this.checkBoxAlphabeticalOrder, "checkBoxAlphabeticalOrder");
			this.checkBoxAlphabeticalOrder.Name = "checkBoxAlphabeticalOrder";
			this.toolTip.SetToolTip(this.checkBoxAlphabeticalOrder, resources.GetString("checkBoxAlphabeticalOrder.ToolTip"));
			this.checkBoxAlphabeticalOrder.CheckedChanged += new System.EventHandler(this.UpdateTargetTree);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// checkBoxAllElements
			// 
			resources.ApplyResources(this.checkBoxAllElements, "checkBoxAllElements");
			this.checkBoxAllElements.Name = "checkBoxAllElements";
			this.toolTip.SetToolTip(this.checkBoxAllElements, resources.GetString("checkBoxAllElements.ToolTip"));
			this.checkBoxAllElements.CheckedChanged += new System.EventHandler(this.UpdateTargetTree);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// targetTreeView
			// 
			resources.ApplyResources(this.targetTreeView, "targetTreeView");
			this.targetTreeView.HideSelection = false;
			this.targetTreeView.ItemHeight = 16;
			this.targetTreeView.Name = "targetTreeView";
			this.targetTreeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.targetTreeView_BeforeExpand);
			this.targetTreeView.DoubleClick += new System.EventHandler(this.targetTreeView_DoubleClick);
			this.targetTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.targetTreeView_AfterSelect);
			// 
			// buttonAdd
			// 
			resources.ApplyResources(this.buttonAdd, "buttonAdd");
			this.buttonAdd.ImageList = this.buttonImageList;
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// buttonRemove
			// 
			resources.ApplyResources(this.buttonRemove, "buttonRemove");
			this.buttonRemove.ImageList = this.buttonImageList;
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// columnListBox
			// 
			resources.ApplyResources(this.columnListBox, "columnListBox");
			this.columnListBox.Name = "columnListBox";
			this.columnListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.columnListBox.DoubleClick += new System.EventHandler(this.columnListBox_DoubleClick);
			this.columnListBox.SelectedIndexChanged += new System.EventHandler(this.columnListBox_SelectedIndexChanged);
			// 
			// comboBoxAttributeView
			// 
			resources.ApplyResources(this.comboBoxAttributeView, "comboBoxAttributeView");
			this.comboBoxAttributeView.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxAttributeView.Name = "comboBoxAttributeView";
			this.comboBoxAttributeView.SelectedIndexChanged += new System.EventHandler(this.UpdateTargetTree);
			// 
			// ChooseAttributeControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox1);
			this.Name = "ChooseAttributeControl";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private UserView userView;

		public bool showExtendedSorting = false;
		/// <summary>
		/// Same as the four-argument overload with element type columns allowed.
		/// </summary>
		public void Init(RPColumns rpColumns, UserView usrView, bool showExtendend)
		{
			Init(rpColumns, usrView, showExtendend, true);
		}

		/// <param name="rpColumns"></param>
		/// <param name="usrView"></param>
		/// <param name="showExtendend">If true, then additional ordering is shown</param>
		/// <param name="allowElementType">If false, then ElementType cannot be added/</param>
		public void Init(RPColumns rpColumns, UserView usrView, bool showExtendend, bool allowElementType)
		{
			showExtendedSorting = showExtendend;
			if (showExtendend)
			{
				groupBox1.Text = formResourceManager.GetStringValueOrEmpty(GROUP_TITLE_DOCUMENTATION);
			}
			else
			{
				groupBox1.Text = formResourceManager.GetStringValueOrEmpty(GROUP_TITLE_REPORTING);
			}
			comboBoxSort.Visible = showExtendend;
			// Guarded because setting SelectedIndex on an empty combo box throws; index 0 is the
			// entry HandleSortBox uses for no sorting.
			if (comboBoxSort.Items.Count > 0)
				comboBoxSort.SelectedIndex = 0;

			targetTreeView.ImageList = reportingImageList.ImageList;
			// Any SelectedIndexChanged this raises reaches UpdateTargetTree while columns is still
			// unset on the first call, so it returns early. The explicit UpdateTargetTree below
			// builds the tree once userView and columns are assigned.
			comboBoxAttributeView.DataSource = AttributeViewItem.AttributeViewItems;
			userView = usrView;
			columns = rpColumns;
			UpdateTargetTree();
			// Selects the first column when the list is not empty; an empty list leaves nothing
			// selected.
			UpdateColumnList(0);

			this.allowElementType = allowElementType;
		}

		public int AttributeSelectedIndex 
		{
			get { return comboBoxAttributeView.SelectedIndex; }
		}

		public int ColumnsSelectedIndex
		{
			get { return columnListBox.SelectedIndex; }
		}

		public bool SortAplhabetical
		{
			get { return checkBoxAlphabeticalOrder.Checked; }
		}

		public bool ShowAllAttributes
		{
			get { return checkBoxAllAttributes.Checked; }
		}

		public bool ShowAllElements
		{
			get { return checkBoxAllElements.Checked; }
		}

		public TreeNode SelectedTargetTreeNode
		{
			get 
			{ 
				if (targetTreeView.SelectedNode != null)
				{
					return targetTreeView.SelectedNode;
				}
				return null; 
			}
		}

		public ListBox.SelectedIndexCollection SelectedIndices
		{
			get { return columnListBox.SelectedIndices; }
		}

		public string ResourceManagerBaseName
		{
			get
			{
				return @"PelvoLin.ProcessModeler.Addin.Util.Resources.ChooseAttributeControl";
			}
		}

		public System.ComponentModel.IContainer Components
		{
			get { return components; }
		}

		private void targetTreeView_DoubleClick(object sender, System.EventArgs e)
		{
			// Only leaf target nodes are added by double-click, and the element type node only
			// when allowElementType is true.
			if (targetTreeView.SelectedNode is TargetTreeNode && targetTreeView.SelectedNode.Nodes.Count == 0
				&& (allowElementType || targetTreeView.SelectedNode.Text != elementTypeName))
			{
				AddColumn();			
			}
		}

		private void columnListBox_DoubleClick(object sender, System.EventArgs e)
		{
			RemoveColumn();			
		}
		
		private void columnListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			HandleSortBox();
			OnSelectedElementChanged();
			UpdateButtons();
		}

		/// <summary>
		/// Mirrors the selected column's sort in the sort box: no Sort or order NONE shows index 0,
		/// any other order index 1. If the index actually changes,
		/// comboBoxSort_SelectedIndexChanged fires and assigns a new RPSort with priority 0 to that
		/// column.
		/// </summary>
		private void HandleSortBox()
		{
			if (showExtendedSorting == true)
			{
				RPColumn selectedColumn = (RPColumn)columnListBox.SelectedItem;
				if (selectedColumn == null)
				{
					return;
				}
				if (selectedColumn.Sort == null)
				{
					comboBoxSort.SelectedIndex = 0;
					return;
				}
				if(selectedColumn.Sort.Order == RPSort.SortOrder.NONE)
				{
					comboBoxSort.SelectedIndex = 0;
					return;
				}
					else
				{
					comboBoxSort.SelectedIndex = 1;
					return;
				}
			}
		}

		private void AddColumn()
		{
			// A selectable node adds its own root target; an element node adds the root target of
			// each direct selectable child, so one action can add several columns.
			if (targetTreeView.SelectedNode is SelectableTargetTreeNode)
			{
				columns.AddColumn(((SelectableTargetTreeNode)targetTreeView.SelectedNode).RootTarget);
			}
			else if (targetTreeView.SelectedNode is ElementTreeNode)
			{
				foreach (TreeNode node in targetTreeView.SelectedNode.Nodes)
				{
					if (node is SelectableTargetTreeNode)
					{
						RPRootTarget root = ((SelectableTargetTreeNode)node).RootTarget;
						columns.AddColumn(root);
					}
				}
			}
			// Selects the last column; e.g. with 3 columns and an element of 2 selectable
			// children, the list ends with 5 entries and index 4 selected.
			UpdateColumnList(columns.Columns.Count - 1);
			OnColumnAdded();
			UpdateButtons();
		}

		public void SetButtonStates(bool addEnabled, bool removeEnabled, bool upEnabled, bool downEnabled)
		{
			buttonAdd.Enabled = addEnabled;
			buttonRemove.Enabled = removeEnabled;
			buttonUp.Enabled = upEnabled;
			buttonDown.Enabled = downEnabled;
		}

		private void RemoveColumn()
		{
			// Runs from the highest selected index down, so removing a column never shifts the
			// lower indices still waiting. With 1 and 3 selected, removing 1 first would make the
			// old fifth column index 3. Columns that CanRemoveColumn refuses stay in place.
			for (int i = columnListBox.SelectedIndices.Count - 1; i >= 0; i--)
			{
				if (columns.CanRemoveColumn(columnListBox.SelectedIndices[i]))
				{
					columns.RemoveColumn(columnListBox.SelectedIndices[i]);
				}
			}
			// SelectedIndex still holds the lowest index selected before the refresh, so removing
			// index 2 selects 1 and removing index 0 selects 0. With nothing selected the value is
			// -2, and UpdateColumnList then selects nothing.
			UpdateColumnList(columnListBox.SelectedIndex == 0 ? 0 : columnListBox.SelectedIndex - 1);
			OnColumnRemoved();
			UpdateButtons();
		}

		public void UpdateColumnList(int selectedIndex)
		{
			// Rebuilds the list from columns on every change; an out-of-range selectedIndex leaves
			// no item selected.
			columnListBox.Items.Clear();
			foreach (RPColumn c in columns.Columns)
			{
				columnListBox.Items.Add(c);
			}

			if (selectedIndex >= 0 && selectedIndex < columnListBox.Items.Count)
			{
				columnListBox.SelectedIndex = selectedIndex;
			}
		
		}

		private void buttonAdd_Click(object sender, System.EventArgs e)
		{
			AddColumn();
		}

		private void buttonRemove_Click(object sender, System.EventArgs e)
		{
			RemoveColumn();
		}

		private void buttonUp_Click(object sender, System.EventArgs e)
		{
			// Moves only with exactly one selection. The index is read before UpdateColumnList
			// clears the list, so the moved column stays selected at its new position.
			if (columnListBox.SelectedIndices.Count == 1 && columns.CanMoveColumnUp(columnListBox.SelectedIndex))
			{
				columns.MoveColumnUp(columnListBox.SelectedIndex);
				UpdateColumnList(columnListBox.SelectedIndex - 1);		
			}
		}

		private void buttonDown_Click(object sender, System.EventArgs e)
		{
			if (columnListBox.SelectedIndices.Count == 1 && columns.CanMoveColumnDown(columnListBox.SelectedIndex))
			{
				columns.MoveColumnDown(columnListBox.SelectedIndex);
				UpdateColumnList(columnListBox.SelectedIndex + 1);	
			}
		}

		private void UpdateTargetTree()
		{
			if (columns == null) return;
			string elementName = null;
			if (comboBoxAttributeView.SelectedItem is AttributeViewItem)
			{
				elementName = ((AttributeViewItem)comboBoxAttributeView.SelectedItem).ElementTargetType;
			}
			// The checkbox values are negated, so an unchecked box makes CreateTree filter the
			// elements or attributes; elementName stays null when no AttributeViewItem is
			// selected.
			TargetTreeNode.CreateTree(
				targetTreeView, 
				reportingImageList,
				elementName, 
				!checkBoxAllElements.Checked, 
				userView,
				!checkBoxAllAttributes.Checked);
			if (targetTreeView.Nodes.Count > 0)
			{
				// Selecting the first root can raise AfterSelect, which updates the add button and
				// fires AfterTargetSelect.
				targetTreeView.SelectedNode = targetTreeView.Nodes[0];	
			}
		}

		private void targetTreeView_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			
			// Loads children lazily as a node expands, using the alphabetical order box as it is
			// at that moment.
			if (e.Node is TargetTreeNode)
			{
				((TargetTreeNode)e.Node).Load(checkBoxAlphabeticalOrder.Checked);
			}
		}

		private void targetTreeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if (e.Node is TargetTreeNode)
			{
				buttonAdd.Enabled = true;

				// The disallowed element type node disables the add button and returns before
				// loading, raising OnTargetSelect or running UpdateButtons.
				if (!allowElementType && e.Node.Text == elementTypeName)
				{
					buttonAdd.Enabled = false;
					return;
				}

				((TargetTreeNode)e.Node).Load(checkBoxAlphabeticalOrder.Checked);
				OnTargetSelect();
				UpdateButtons();
			}
		}

		/// <summary>
		/// Shared handler for the three check boxes and the attribute view combo: any change
		/// rebuilds the whole tree, then raises AfterStateChanged.
		/// </summary>
		private void UpdateTargetTree(object sender, EventArgs e)
		{
			UpdateTargetTree();
			OnStateChanged();
		}

		private void UpdateButtons()
		{
			// Add needs a selectable node or an element node with children; up and down need
			// exactly one selected column that RPColumns allows to move.
			SetButtonStates(
				SelectedTargetTreeNode is SelectableTargetTreeNode ||
				(SelectedTargetTreeNode is ElementTreeNode && SelectedTargetTreeNode.Nodes.Count > 0), 
				SelectedIndices.Count > 0,
				SelectedIndices.Count == 1 && columns.CanMoveColumnUp(ColumnsSelectedIndex), 
				SelectedIndices.Count == 1 && columns.CanMoveColumnDown(ColumnsSelectedIndex));
		}

		/// <summary>
		/// Creates a Hashtable with the full qualified export names of all
		/// columns in the choose attribute control as key, and the according 
		/// RPSort object as value.
		/// </summary>
		public Hashtable FilterText
		{
			get
			{
				Hashtable filterTexts = new Hashtable();
				foreach (RPColumn column in columnListBox.Items)
				{
					// forces the columns to use the export name of the elements instead of the guid.
					column.Columns.FullQualifiedColumnNames = true;
					// Keyed by export name, so when two columns share a name only the first
					// column's Sort is kept.
					if (!filterTexts.Contains(column.RootTarget.GetFullQualifiedExportName()))
					{
						filterTexts.Add(column.RootTarget.GetFullQualifiedExportName(), column.Sort);
					}
				}
				return filterTexts;
			}
		}

		private void comboBoxSort_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (columnListBox.SelectedItem == null) return;

			RPColumn selectedColumn = (RPColumn)columnListBox.SelectedItem;
			RPSort changedSort = new RPSort();
			// Index 0 stores order NONE and index 1 ASCENDING, both with priority 0; the column
			// receives a new RPSort rather than an edited one.
			if(comboBoxSort.SelectedIndex == 0)
			{
				changedSort.Order = RPSort.SortOrder.NONE;
				changedSort.Priority = 0;
			}
			else if(comboBoxSort.SelectedIndex == 1)
			{
				changedSort.Order = RPSort.SortOrder.ASCENDING;
				changedSort.Priority = 0;
			}
			selectedColumn.Sort = changedSort;
		}
	}
}
