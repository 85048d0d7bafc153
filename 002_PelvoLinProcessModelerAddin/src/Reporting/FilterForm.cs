/*
 * Lets the user build a report query as a flat list in which the first entry is a plain RPQuery
 * and each later entry is an AND or OR operator whose Right is a new query. Init loads an existing
 * query into that list and builds the target tree. Selecting a tree node then fills the operation
 * combo. The chosen operation picks a filter, which picks the value control to show. Value edits
 * are written into currentFilter, Add appends the finished query, and GetQuery links the
 * operators' Left pointers into one chain.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Addin.ImageLists;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Reporting;
using PelvoLin.ProcessModeler.Core.Reporting.Filter;
using PelvoLin.ProcessModeler.Core.Reporting.Operation;
using PelvoLin.ProcessModeler.Core.Reporting.Query;

namespace PelvoLin.ProcessModeler.Addin.Reporting
{
	public class FilterForm : Form, ILocalizableForm
	{
		private UserView				userView;
		private RPReport				report;
		/// <summary>
		/// The filter that the value controls write into; null when no selectable target with an
		/// operation is chosen.
		/// </summary>
		private RPFilter				currentFilter;
		/// <summary>
		/// Last text accepted by the edit filter, restored when a keystroke makes the text invalid.
		/// </summary>
		private String					stringValueBackup;
        private System.Windows.Forms.TreeView targetTreeView;
		private System.ComponentModel.IContainer components;

		#region User interface variables

		private ReportingImageList reportingImageList = new ReportingImageList();

		private System.Windows.Forms.ComboBox operationComboBox;
		private System.Windows.Forms.TextBox stringValueTextBox;
		private System.Windows.Forms.ComboBox listValueComboBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label valueLabel;
		private System.Windows.Forms.DateTimePicker timePicker;
		private System.Windows.Forms.Label operationLabel;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.RadioButton radioButtonAnd;
        private System.Windows.Forms.RadioButton radioButtonOr;
        private System.Windows.Forms.Button buttonRemove;
        private System.Windows.Forms.GroupBox groupBoxAddAs;
        private System.Windows.Forms.ListBox querylistBox;
        private System.Windows.Forms.ComboBox comboBoxAttributeView;
        private System.Windows.Forms.CheckBox checkBoxAlphabeticalOrder;
        private System.Windows.Forms.CheckBox checkBoxAllElements;
        private System.Windows.Forms.GroupBox groupBox1;
		private ToolTip toolTip;
        private CheckBox checkBoxAllAttributes;

		#endregion

		private System.Windows.Forms.DateTimePicker datePicker;

		public FilterForm(UserView userView)
		{
            this.userView = userView;
			InitializeComponent();

			IconHelper.Instance.HandleEditionSensitivity(this);
            FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());

			// Binding the data source can raise SelectedIndexChanged, but UpdateTargetTree returns
			// at once because report is still null.
			this.comboBoxAttributeView.DataSource = AttributeViewItem.AttributeViewItems;
            this.targetTreeView.ImageList = reportingImageList.ImageList;

		}

		#region ILocalizableForm Members

		public String ResourceManagerBaseName
		{
			get { return "PelvoLin.ProcessModeler.Addin.Reporting.Resources.FilterForm"; }
		}

		public IContainer Components
		{
			get { return components; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Must be called before the form is shown, since the tree and query list stay empty until
		/// report is set.
		/// </summary>
		public void Init(RPReport report, int selectedAttributeViewIndex, bool allElements, bool allAttributes, bool alphabeticalOrder)
		{

			// Set first so that the change events raised by the next four assignments rebuild the
			// tree rather than returning early.
			this.report					= report;
			comboBoxAttributeView.SelectedIndex	= selectedAttributeViewIndex;
			checkBoxAllElements.Checked	= allElements;
            checkBoxAllAttributes.Checked = allAttributes;
			checkBoxAlphabeticalOrder.Checked = alphabeticalOrder;

			// Explicit rebuild covers the case where none of the assignments above changed a value
			// and so no event fired.
			UpdateTargetTree();

			QueryNodeToQueryList(report.Query);
			UpdateFilter();
			UpdateControls();

		}

		/// <summary>
		/// An empty list yields null.
		/// </summary>
		public RPQueryNode GetQuery()
		{
			return QueryListToQueryNode();
		}

        #endregion

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
                    reportingImageList.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilterForm));
            this.timePicker = new System.Windows.Forms.DateTimePicker();
            this.datePicker = new System.Windows.Forms.DateTimePicker();
            this.valueLabel = new System.Windows.Forms.Label();
            this.operationLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.listValueComboBox = new System.Windows.Forms.ComboBox();
            this.stringValueTextBox = new System.Windows.Forms.TextBox();
            this.operationComboBox = new System.Windows.Forms.ComboBox();
            this.targetTreeView = new System.Windows.Forms.TreeView();
            this.label4 = new System.Windows.Forms.Label();
            this.querylistBox = new System.Windows.Forms.ListBox();
            this.checkBoxAlphabeticalOrder = new System.Windows.Forms.CheckBox();
            this.checkBoxAllElements = new System.Windows.Forms.CheckBox();
            this.comboBoxAttributeView = new System.Windows.Forms.ComboBox();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.groupBoxAddAs = new System.Windows.Forms.GroupBox();
            this.radioButtonOr = new System.Windows.Forms.RadioButton();
            this.radioButtonAnd = new System.Windows.Forms.RadioButton();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.panel3 = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkBoxAllAttributes = new System.Windows.Forms.CheckBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.groupBoxAddAs.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // timePicker
            // 
            resources.ApplyResources(this.timePicker, "timePicker");
            this.timePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.timePicker.MaxDate = new System.DateTime(2050, 12, 31, 0, 0, 0, 0);
            this.timePicker.MinDate = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.timePicker.Name = "timePicker";
            this.timePicker.ShowCheckBox = true;
            this.timePicker.ShowUpDown = true;
            this.toolTip.SetToolTip(this.timePicker, resources.GetString("timePicker.ToolTip"));
            this.timePicker.ValueChanged += new System.EventHandler(this.dateTime_ValueChanged);
            // 
            // datePicker
            // 
            resources.ApplyResources(this.datePicker, "datePicker");
            this.datePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.datePicker.MaxDate = new System.DateTime(2050, 12, 31, 0, 0, 0, 0);
            this.datePicker.MinDate = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.datePicker.Name = "datePicker";
            this.datePicker.ShowCheckBox = true;
            this.toolTip.SetToolTip(this.datePicker, resources.GetString("datePicker.ToolTip"));
            this.datePicker.ValueChanged += new System.EventHandler(this.dateTime_ValueChanged);
            // 
            // valueLabel
            // 
            resources.ApplyResources(this.valueLabel, "valueLabel");
            this.valueLabel.Name = "valueLabel";
            // 
            // operationLabel
            // 
            resources.ApplyResources(this.operationLabel, "operationLabel");
            this.operationLabel.Name = "operationLabel";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // listValueComboBox
            // 
            resources.ApplyResources(this.listValueComboBox, "listValueComboBox");
            this.listValueComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.listValueComboBox.Name = "listValueComboBox";
            this.toolTip.SetToolTip(this.listValueComboBox, resources.GetString("listValueComboBox.ToolTip"));
            this.listValueComboBox.SelectedIndexChanged += new System.EventHandler(this.listValueComboBox_SelectedIndexChanged);
            // 
            // stringValueTextBox
            // 
            resources.ApplyResources(this.stringValueTextBox, "stringValueTextBox");
            this.stringValueTextBox.Name = "stringValueTextBox";
            this.toolTip.SetToolTip(this.stringValueTextBox, resources.GetString("stringValueTextBox.ToolTip"));
            this.stringValueTextBox.TextChanged += new System.EventHandler(this.stringValueTextBox_TextChanged);
            // 
            // operationComboBox
            // 
            resources.ApplyResources(this.operationComboBox, "operationComboBox");
            this.operationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.operationComboBox.Name = "operationComboBox";
            this.toolTip.SetToolTip(this.operationComboBox, resources.GetString("operationComboBox.ToolTip"));
            this.operationComboBox.SelectedIndexChanged += new System.EventHandler(this.operationComboBox_SelectedIndexChanged);
            // 
            // targetTreeView
            // 
            resources.ApplyResources(this.targetTreeView, "targetTreeView");
            this.targetTreeView.HideSelection = false;
            this.targetTreeView.ItemHeight = 16;
            this.targetTreeView.Name = "targetTreeView";
            this.toolTip.SetToolTip(this.targetTreeView, resources.GetString("targetTreeView.ToolTip"));
            this.targetTreeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.targetTreeView_BeforeExpand);
            this.targetTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.targetTreeView_AfterSelect);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // querylistBox
            // 
            resources.ApplyResources(this.querylistBox, "querylistBox");
            this.querylistBox.Name = "querylistBox";
            this.toolTip.SetToolTip(this.querylistBox, resources.GetString("querylistBox.ToolTip"));
            this.querylistBox.SelectedIndexChanged += new System.EventHandler(this.filterlistBox_SelectedIndexChanged);
            // 
            // checkBoxAlphabeticalOrder
            // 
            resources.ApplyResources(this.checkBoxAlphabeticalOrder, "checkBoxAlphabeticalOrder");
            this.checkBoxAlphabeticalOrder.Name = "checkBoxAlphabeticalOrder";
            this.toolTip.SetToolTip(this.checkBoxAlphabeticalOrder, resources.GetString("checkBoxAlphabeticalOrder.ToolTip"));
            this.checkBoxAlphabeticalOrder.CheckedChanged += new System.EventHandler(this.UpdateTargetTree);
            // 
            // checkBoxAllElements
            // 
            resources.ApplyResources(this.checkBoxAllElements, "checkBoxAllElements");
            this.checkBoxAllElements.Name = "checkBoxAllElements";
            this.toolTip.SetToolTip(this.checkBoxAllElements, resources.GetString("checkBoxAllElements.ToolTip"));
            this.checkBoxAllElements.CheckedChanged += new System.EventHandler(this.UpdateTargetTree);
            // 
            // comboBoxAttributeView
            // 
            resources.ApplyResources(this.comboBoxAttributeView, "comboBoxAttributeView");
            this.comboBoxAttributeView.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAttributeView.Name = "comboBoxAttributeView";
            this.toolTip.SetToolTip(this.comboBoxAttributeView, resources.GetString("comboBoxAttributeView.ToolTip"));
            this.comboBoxAttributeView.SelectedIndexChanged += new System.EventHandler(this.UpdateTargetTree);
            // 
            // buttonRemove
            // 
            resources.ApplyResources(this.buttonRemove, "buttonRemove");
            this.buttonRemove.Name = "buttonRemove";
            this.toolTip.SetToolTip(this.buttonRemove, resources.GetString("buttonRemove.ToolTip"));
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // buttonAdd
            // 
            resources.ApplyResources(this.buttonAdd, "buttonAdd");
            this.buttonAdd.Name = "buttonAdd";
            this.toolTip.SetToolTip(this.buttonAdd, resources.GetString("buttonAdd.ToolTip"));
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // groupBoxAddAs
            // 
            resources.ApplyResources(this.groupBoxAddAs, "groupBoxAddAs");
            this.groupBoxAddAs.Controls.Add(this.radioButtonOr);
            this.groupBoxAddAs.Controls.Add(this.radioButtonAnd);
            this.groupBoxAddAs.Name = "groupBoxAddAs";
            this.groupBoxAddAs.TabStop = false;
            // 
            // radioButtonOr
            // 
            resources.ApplyResources(this.radioButtonOr, "radioButtonOr");
            this.radioButtonOr.Name = "radioButtonOr";
            this.toolTip.SetToolTip(this.radioButtonOr, resources.GetString("radioButtonOr.ToolTip"));
            // 
            // radioButtonAnd
            // 
            resources.ApplyResources(this.radioButtonAnd, "radioButtonAnd");
            this.radioButtonAnd.Checked = true;
            this.radioButtonAnd.Name = "radioButtonAnd";
            this.radioButtonAnd.TabStop = true;
            this.toolTip.SetToolTip(this.radioButtonAnd, resources.GetString("radioButtonAnd.ToolTip"));
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.toolTip.SetToolTip(this.buttonCancel, resources.GetString("buttonCancel.ToolTip"));
            // 
            // buttonHelp
            // 
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.buttonHelp.Name = "buttonHelp";
            this.toolTip.SetToolTip(this.buttonHelp, resources.GetString("buttonHelp.ToolTip"));
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.toolTip.SetToolTip(this.buttonOK, resources.GetString("buttonOK.ToolTip"));
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // panel3
            // 
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.checkBoxAllAttributes);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.listValueComboBox);
            this.groupBox1.Controls.Add(this.stringValueTextBox);
            this.groupBox1.Controls.Add(this.targetTreeView);
            this.groupBox1.Controls.Add(this.operationComboBox);
            this.groupBox1.Controls.Add(this.valueLabel);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.querylistBox);
            this.groupBox1.Controls.Add(this.checkBoxAlphabeticalOrder);
            this.groupBox1.Controls.Add(this.timePicker);
            this.groupBox1.Controls.Add(this.checkBoxAllElements);
            this.groupBox1.Controls.Add(this.comboBoxAttributeView);
            this.groupBox1.Controls.Add(this.buttonRemove);
            this.groupBox1.Controls.Add(this.datePicker);
            this.groupBox1.Controls.Add(this.buttonAdd);
            this.groupBox1.Controls.Add(this.groupBoxAddAs);
            this.groupBox1.Controls.Add(this.operationLabel);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // checkBoxAllAttributes
            // 
            resources.ApplyResources(this.checkBoxAllAttributes, "checkBoxAllAttributes");
            this.checkBoxAllAttributes.Name = "checkBoxAllAttributes";
            this.toolTip.SetToolTip(this.checkBoxAllAttributes, resources.GetString("checkBoxAllAttributes.ToolTip"));
            this.checkBoxAllAttributes.CheckedChanged += new System.EventHandler(this.UpdateTargetTree);
            // 
            // FilterForm
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.panel3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FilterForm";
            this.groupBoxAddAs.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Rebuilds the whole tree. The checkbox flags are passed negated, and targetType stays
        /// null when the selected item is not an AttributeViewItem.
        /// </summary>
        private void UpdateTargetTree()
        {
            if (report == null)
                return;

            String targetType = null;

            if (this.comboBoxAttributeView.SelectedItem is AttributeViewItem)
                targetType = ((AttributeViewItem)this.comboBoxAttributeView.SelectedItem).ElementTargetType;

            TargetTreeNode.CreateTree(this.targetTreeView,
                reportingImageList,
                targetType,
                !this.checkBoxAllElements.Checked,
                userView,
                !checkBoxAllAttributes.Checked
            );

            // Selecting the first root raises AfterSelect, which refills operations and the filter
            // for it.
            if (targetTreeView.Nodes.Count > 0)
                targetTreeView.SelectedNode = targetTreeView.Nodes[0];
        }

		/// <summary>
		/// Passes the alphabetical flag to the node's Load before it expands.
		/// </summary>
		private void targetTreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			if (e.Node is TargetTreeNode)
			{
				((TargetTreeNode)e.Node).Load(checkBoxAlphabeticalOrder.Checked);
			}
		}

		private void targetTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (e.Node is TargetTreeNode)
			{
				((TargetTreeNode)e.Node).Load(checkBoxAlphabeticalOrder.Checked);
				// A different node needs a filter bound to its own target, so the current one is
				// dropped before the operations and filter are rebuilt.
				currentFilter = null;
				UpdateOperation();
				UpdateFilter();
				UpdateControls();
			}
		}

		private void UpdateControls()
		{
			// The first entry carries no operator, so AND/OR only matters once the list has an
			// entry.
			groupBoxAddAs.Enabled = querylistBox.Items.Count > 0;
			buttonAdd.Enabled = targetTreeView.SelectedNode is TargetTreeNode && operationComboBox.SelectedItem is RPOperation && currentFilter != null && currentFilter.HasValue();
			buttonRemove.Enabled = querylistBox.SelectedItem is RPQueryNode;
		}

		private void UpdateOperation()
		{
			// Cleared before refilling. Selecting index 0 below raises SelectedIndexChanged, which
			// rebuilds the filter for the new operation.
			operationComboBox.SelectedItem = null;
			operationComboBox.Items.Clear();

			if (targetTreeView.SelectedNode is SelectableTargetTreeNode)
			{
				SelectableTargetTreeNode selectableNode = (SelectableTargetTreeNode)targetTreeView.SelectedNode;

				ICollection operations = RPOperationRegistry.Instance.GetAvailableOperations(selectableNode.Target);

		        foreach (RPOperation op in operations) 
				{
					operationComboBox.Items.Add(op);
				}

				if (operationComboBox.Items.Count > 0)
				{
					operationComboBox.SelectedIndex = 0;
				}
			}

			operationComboBox.Visible	= operationComboBox.Items.Count > 0;
			operationLabel.Visible		= operationComboBox.Items.Count > 0;
		}

		/// <summary>
		/// Asks the factory for a filter matching the selected target and operation, or passes null
		/// when either is missing.
		/// </summary>
		private void UpdateFilter()
		{
			if (targetTreeView.SelectedNode is SelectableTargetTreeNode && operationComboBox.SelectedItem is RPOperation)
			{
				SelectableTargetTreeNode selectableNode = (SelectableTargetTreeNode)targetTreeView.SelectedNode;
				UpdateFilter(RPFilterFactory.Instance.MakeFilter(selectableNode.Target, (RPOperation)operationComboBox.SelectedItem));
			}
			else
			{
				UpdateFilter(null);
			}

		}

		private void UpdateFilter(RPFilter newFilter)
		{

			// A new filter replaces the current one only when the type differs or either is null.
			// If two operations both give RPEditFilter, the old filter object and its typed text
			// are kept.
			if ( newFilter == null || currentFilter == null || newFilter.GetType() != currentFilter.GetType() )
			{

				// Assigned before the controls change, so the change events they raise write into
				// the new filter.
				currentFilter					= newFilter;
				stringValueTextBox.Visible		= currentFilter is RPEditFilter;
				listValueComboBox.Visible		= currentFilter is RPListFilter;
				datePicker.Visible				= currentFilter is RPDateTimeFilter;
				timePicker.Visible				= currentFilter is RPDateTimeFilter;
				valueLabel.Visible				= currentFilter != null;

				if (currentFilter is RPEditFilter)
				{
					stringValueTextBox.Text = null;
				}
				else if (currentFilter is RPListFilter)
				{
					listValueComboBox.SelectedItem = null;
					listValueComboBox.Items.Clear();

					foreach (object v in ((RPListFilter)currentFilter).Items)
					{
						listValueComboBox.Items.Add(v);
					}
					if (listValueComboBox.Items.Count > 0)
					{
						listValueComboBox.SelectedIndex = 0;
					}
				}
				else if (currentFilter is RPDateTimeFilter)
				{
					// The explicit UpdateFilterValue then stores both picker values in the new
					// filter.
					datePicker.Value = DateTime.Now;
					timePicker.Value = DateTime.Now;
					UpdateFilterValue();
				}

			}

		}

		/// <summary>
		/// Copies the visible control's value into currentFilter and then refreshes the button
		/// states.
		/// </summary>
		private void UpdateFilterValue()
		{

			if ( currentFilter is RPEditFilter )
			{

				if (
					stringValueTextBox.Text != null &&
					stringValueTextBox.Text.Length > 0 &&
					!((RPEditFilter)currentFilter).IsValid(stringValueTextBox.Text)
				)
				{
					int start;
					int length;

					start	= stringValueTextBox.SelectionStart;
					length	= stringValueTextBox.SelectionLength;
					// Reverting raises TextChanged again, re-entering this method with the backup
					// text. Example: backup "12", typing "a" gives "12a" with the caret at 3; the
					// text returns to "12" and the caret goes to 2.
					stringValueTextBox.Text = stringValueBackup;
					stringValueTextBox.SelectionStart	= Math.Max(0, start - 1);
					stringValueTextBox.SelectionLength	= length;
				}

				stringValueBackup = stringValueTextBox.Text;
				((RPEditFilter)currentFilter).EditValue = stringValueTextBox.Text;

    		}
			else if ( currentFilter is RPListFilter )
			{
				((RPListFilter)currentFilter).SelectedIndex = listValueComboBox.SelectedIndex;
			}
			else if ( currentFilter is RPDateTimeFilter )
			{
				RPDateTime	dateTime;

				dateTime = new RPDateTime();
				// Unchecked pickers leave their part of the RPDateTime unset. Date uses the short
				// date pattern.
				if ( datePicker.Checked ) dateTime.Date = datePicker.Value.ToString("d");
				if ( timePicker.Checked )
				{
					// Whole minutes use the short time pattern; otherwise the long pattern keeps
					// the seconds.
					if (timePicker.Value.Second == 0)
						dateTime.Time = dateTime.Time + timePicker.Value.ToString("t");
					else
						dateTime.Time = dateTime.Time + timePicker.Value.ToString("T");
				}
				((RPDateTimeFilter)currentFilter).DateTime = dateTime;
			}

			UpdateControls();
		}

		private void operationComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateFilter();
		}

		private void filterlistBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateControls();
		}

		private void stringValueTextBox_TextChanged(object sender, EventArgs e)
		{
			UpdateFilterValue();
		}

		private void listValueComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateFilterValue();
		}

		private void dateTime_ValueChanged(object sender, EventArgs e)
		{
			UpdateFilterValue();
		}

		private void UpdateTargetTree(object sender, EventArgs e)
		{
			UpdateTargetTree();
			UpdateControls();
		}

		private void buttonAdd_Click(object sender, EventArgs e)
		{
			
			// CreateQuery checks for SelectableTargetTreeNode, so a plain TargetTreeNode gives
			// null and nothing is added.
			if (targetTreeView.SelectedNode is TargetTreeNode && operationComboBox.SelectedItem is RPOperation && currentFilter != null && currentFilter.HasValue())
			{
				RPQuery newQuery = CreateQuery();
				if (newQuery != null)
				{
					
					// The first entry is stored bare. Later ones are wrapped with a null Left,
					// which QueryListToQueryNode fills in.
					if (querylistBox.Items.Count == 0)
					{
						querylistBox.Items.Add(newQuery);
					}
					else if (radioButtonAnd.Checked)
					{
						querylistBox.Items.Add(new RPQueryOpAND(null, newQuery));
					}
					else
					{
						querylistBox.Items.Add(new RPQueryOpOR(null, newQuery));
					}

					UpdateControls();

				}
			}

		}

		private void buttonRemove_Click(object sender, EventArgs e)
		{
			if (querylistBox.SelectedItem is RPQueryNode)
			{
				// Removing the first entry makes the second the new head. Its operator is
				// unwrapped to its Right. Example: [Q1, AND(Q2), OR(Q3)] becomes [Q2, OR(Q3)].
				if  (querylistBox.SelectedIndex == 0 && querylistBox.Items.Count > 1 && querylistBox.Items[1] is RPQueryOp)
				{
					querylistBox.Items[1] = ((RPQueryOp)querylistBox.Items[1]).Right;
				}
				querylistBox.Items.Remove(querylistBox.SelectedItem);
				UpdateControls();
			}
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
            // Closes the dialog with OK. The caller then reads GetQuery.
            this.DialogResult = DialogResult.OK;
		}

		private void buttonHelp_Click(object sender, EventArgs e)
		{
				VisioDocumentHelper.ShowHelpTopic(23300);
		}

		/// <summary>
		/// Uses the node's RootTarget, not Target.
		/// </summary>
		private RPQuery CreateQuery()
		{
			RPQuery query = null;

			if (targetTreeView.SelectedNode is SelectableTargetTreeNode && operationComboBox.SelectedItem is RPOperation && currentFilter != null && currentFilter.HasValue())
			{
				query = new RPQuery( ((SelectableTargetTreeNode)targetTreeView.SelectedNode).RootTarget, (RPOperation)operationComboBox.SelectedItem, currentFilter);
				// Forces UpdateFilter to create a fresh filter object, so later edits cannot
				// change the query just added.
				currentFilter = null;
				UpdateFilter();
			}

			return query;
		}

		/// <summary>
		/// Each operator's Left is set to the entry before it, and the last entry is returned. [Q1,
		/// AND(Q2), OR(Q3)] becomes OR(AND(Q1,Q2),Q3), evaluated left to right. The list items are
		/// changed in place.
		/// </summary>
		private RPQueryNode QueryListToQueryNode()
		{

			RPQueryNode	left;

			left = null;
			foreach (RPQueryNode node in querylistBox.Items)
			{
				if (node is RPQueryOp)
				{
					((RPQueryOp)node).Left = left;
				}
				left = node;
			}

			return left;
		}

		/// <summary>
		/// Reverses QueryListToQueryNode by following Left pointers and inserting each node at the
		/// front. It stops at the first node that is not an RPQueryOp. A null query leaves the list
		/// empty.
		/// </summary>
		private void QueryNodeToQueryList(RPQueryNode queryNode)
		{
			querylistBox.Items.Clear();
			while (queryNode != null)
			{
				querylistBox.Items.Insert(0, queryNode);
				if (queryNode is RPQueryOp)
				{
					queryNode = ((RPQueryOp)queryNode).Left;
				}
				else
				{
					queryNode = null;
				}
			}
		}
	}
}
