/*
 * Shows a dialog that lists the shapes in the current drawing that have the same shape type as a
 * given shape, so the user can mark one of them as identical to it. The constructor sets up the
 * list columns and, when the repository is configured, wires the repository search list to the
 * same OK logic. SetShape must then be called before the dialog is shown: it fills the local list
 * and stores the shape that OK acts on. OK either calls ObjectModelUpdater.IsIdenticalWith with
 * the chosen local shape or hands the chosen repository element to RepositoryHelper, depending on
 * which tab is selected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.ImageLists;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.Configuration;
using Microsoft.Office.Interop.Visio;
using Page = Microsoft.Office.Interop.Visio.Page;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using PelvoLin.ProcessModeler.Addin.Repository.Util;

namespace PelvoLin.ProcessModeler.Addin.SheetHandling
{
	public class AttachSupertwinForm : Form, ILocalizableForm
	{
		private VisioDocument visioDocument;
		private FormResourceManager formResourceManager;
		private System.Windows.Forms.Panel panelCenter;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Panel panelButtons;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.ListView listViewTwins;
        private System.Windows.Forms.ColumnHeader columnHeader1;
		private IContainer components;
		private System.Windows.Forms.TabControl tabControlScope;
		private System.Windows.Forms.TabPage tabPageLocal;
		private System.Windows.Forms.TabPage tabPageRepository;
        private GroupBox groupBoxResults;
        private ToolTip toolTip;
        private PMShape pmShape;
        private ElementSearchControl elementSearchControl;
        private ImageList imageList;

        /// <summary>
        /// Supplies the per-element row icons; it is released in Dispose.
        /// </summary>
        private BPMNElementImageList elementImageList = new BPMNElementImageList();

		/// <summary>
		/// Initializes a new instance of the <see cref="AttachSupertwinForm">AttachSupertwinForm</see>.
		/// </summary>
		public AttachSupertwinForm(VisioDocument visioDocument)
		{
			this.visioDocument = visioDocument;
			InitializeComponent();
			IconHelper.Instance.HandleEditionSensitivity(this);
			formResourceManager = FormHelper.Instance.LocalizeResources(this,
				Assembly.GetExecutingAssembly());

			listViewTwins.View = View.Details;
			listViewTwins.Sorting = SortOrder.None;
            // Sorting is None at this point, so rows keep the order in which SetShape adds them
            // until the sorter is used.
            listViewTwins.ListViewItemSorter = new ListViewItemSorter(listViewTwins);
            listViewTwins.SmallImageList = elementImageList.ImageList;
			// Replaces the single designer column with three columns; listViewTwins_Resize indexes
			// columns 0 to 2, so exactly three must exist.
			listViewTwins.Columns.Clear();
            listViewTwins.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pm.attachsupertwin.form.column.shape"), 140, HorizontalAlignment.Left);
			listViewTwins.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pm.attachsupertwin.form.column.processlevel"), 130, HorizontalAlignment.Left);
			listViewTwins.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pm.attachsupertwin.form.column.sheet"), 130, HorizontalAlignment.Left);
            // Called directly so the columns are sized once before the first real Resize event.
            listViewTwins_Resize(null, null);
			// OK stays disabled until a selection handler enables it.
			buttonOK.Enabled = false;

		    // Without the repository the tab is removed, so buttonOK_Click's repository branch is
		    // only reached when this block runs.
		    if (Configuration.UseRepository)
		    {
		        elementSearchControl.RepositoryElementListView.SelectedIndexChanged +=
		            listViewRepository_SelectedIndexChanged;
		        elementSearchControl.RepositoryElementListView.DoubleClick += 
                    listViewRepository_DoubleClick;
		        elementSearchControl.RepositoryElementListView.KeyDown +=
                    listViewRepository_KeyDown;
		    }
		    else
		    {
                tabControlScope.TabPages.Remove(tabPageRepository);
		    }
		}

		public string ResourceManagerBaseName
		{
			get { return "PelvoLin.ProcessModeler.Addin.SheetHandling.Resources.AttachSupertwinForm"; }
		}

		public IContainer Components
		{
			get { return components; }
		}

		/// <summary>
		/// Stores the shape that buttonOK_Click links, then rebuilds the local list from every page
		/// of that shape's drawing.
		/// </summary>
		public void SetShape(PMShape pmShape)
		{
			this.pmShape = pmShape;
			// Keyed by element id, so several shapes sharing one element become a single row whose
			// level and sheet columns collect every occurrence.
			Hashtable nameHashtable = new Hashtable();
			foreach (PMPage pmPage in pmShape.PMDrawing.PMPages)
			{
				Shape sheet = ((Page) pmPage.Page).PageSheet;
				foreach (PMShape pmShapeLoop in pmPage.PMShapes)
				{
					// Only shapes of the same shape type are offered.
					if (pmShapeLoop.ShapeType == pmShape.ShapeType)
					{
						if (nameHashtable.Contains(pmShapeLoop.Element.GetId()))
						{
							ListViewItem listViewItem = (ListViewItem) nameHashtable[pmShapeLoop.Element.GetId()];
							// Names are appended comma-separated unless a substring search finds
							// them already present; e.g. a row showing sheet "Main" that is seen
							// again on sheet "Detail" ends up as "Main, Detail".
							if (listViewItem.SubItems[1].Text.IndexOf(visioDocument.VisioDocumentHelper.GetProcessLevelName(sheet)) == -1)
							{
								listViewItem.SubItems[1].Text += ", " + visioDocument.VisioDocumentHelper.GetProcessLevelName(sheet);
							}
							if (listViewItem.SubItems[2].Text.IndexOf(((Page) sheet.ContainingPage).Name) == -1)
							{
								listViewItem.SubItems[2].Text += ", " + ((Page) sheet.ContainingPage).Name;
							}
						}
						else
						{						
							ListViewItem listViewItem = new ListViewItem(pmShapeLoop.Element.DisplayText,
								elementImageList.GetImageIndex(pmShapeLoop.Element));
						    // Lets the row font and colour set below apply to the first column
						    // only; the added sub-items keep their own style.
						    listViewItem.UseItemStyleForSubItems = false;
						    // The row for the shape's own element is italic and gray;
						    // listViewTwins_SelectedIndexChanged enables OK only for black rows,
						    // so this row cannot be chosen.
						    if (pmShapeLoop.Element == pmShape.Element)
						    {
						        listViewItem.Font = new Font(listViewItem.Font, FontStyle.Italic);
                                listViewItem.ForeColor = Color.Gray;
						    }
						    else
						    {
                                listViewItem.Font = new Font(listViewItem.Font, FontStyle.Regular);
						        listViewItem.ForeColor = Color.Black;
						    }
							listViewItem.SubItems.Add(visioDocument.VisioDocumentHelper.GetProcessLevelName(sheet));
							listViewItem.SubItems.Add(((Page) sheet.ContainingPage).Name);
							// The tag holds the first shape found for that element; buttonOK_Click
							// passes it to IsIdenticalWith.
							listViewItem.Tag = pmShapeLoop;
							listViewTwins.Items.Add(listViewItem);
							nameHashtable.Add(pmShapeLoop.Element.GetId(), listViewItem);
						}
					}
				}
			}
            if (Configuration.UseRepository)
            {
                // Prepares the repository search for this shape's element, passing the local group
                // box caption.
                elementSearchControl.InitToSetIdentical(pmShape.Element, groupBox1.Text, visioDocument);
            }
		}

		public string GetFormResourceString(string key)
		{
			// Returns an empty string when no resource manager exists, otherwise whatever the
			// lookup gives, which may be null.
			if (formResourceManager != null)
			{
				return formResourceManager.GetStringValueOrNull(key);
			}
			else
			{
				return "";
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The element image list is released only inside this branch, together with the
				// designer components.
				if (components != null) 
				{
					components.Dispose();
                    elementImageList.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AttachSupertwinForm));
            this.panelCenter = new System.Windows.Forms.Panel();
            this.tabControlScope = new System.Windows.Forms.TabControl();
            this.tabPageLocal = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.listViewTwins = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.tabPageRepository = new System.Windows.Forms.TabPage();
            this.elementSearchControl = new PelvoLin.ProcessModeler.Addin.Repository.Util.ElementSearchControl();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.panelButtons = new System.Windows.Forms.Panel();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.groupBoxResults = new System.Windows.Forms.GroupBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panelCenter.SuspendLayout();
            this.tabControlScope.SuspendLayout();
            this.tabPageLocal.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPageRepository.SuspendLayout();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelCenter
            // 
            this.panelCenter.AccessibleDescription = null;
            this.panelCenter.AccessibleName = null;
            resources.ApplyResources(this.panelCenter, "panelCenter");
            this.panelCenter.BackgroundImage = null;
            this.panelCenter.Controls.Add(this.tabControlScope);
            this.panelCenter.Font = null;
            this.panelCenter.Name = "panelCenter";
            this.toolTip.SetToolTip(this.panelCenter, resources.GetString("panelCenter.ToolTip"));
            // 
            // tabControlScope
            // 
            this.tabControlScope.AccessibleDescription = null;
            this.tabControlScope.AccessibleName = null;
            resources.ApplyResources(this.tabControlScope, "tabControlScope");
            this.tabControlScope.BackgroundImage = null;
            this.tabControlScope.Controls.Add(this.tabPageLocal);
            this.tabControlScope.Controls.Add(this.tabPageRepository);
            this.tabControlScope.Font = null;
            this.tabControlScope.ImageList = this.imageList;
            this.tabControlScope.Name = "tabControlScope";
            this.tabControlScope.SelectedIndex = 0;
            this.toolTip.SetToolTip(this.tabControlScope, resources.GetString("tabControlScope.ToolTip"));
            // 
            // tabPageLocal
            // 
            this.tabPageLocal.AccessibleDescription = null;
            this.tabPageLocal.AccessibleName = null;
            resources.ApplyResources(this.tabPageLocal, "tabPageLocal");
            this.tabPageLocal.BackgroundImage = null;
            this.tabPageLocal.Controls.Add(this.groupBox1);
            this.tabPageLocal.Font = null;
            this.tabPageLocal.Name = "tabPageLocal";
            this.toolTip.SetToolTip(this.tabPageLocal, resources.GetString("tabPageLocal.ToolTip"));
            // 
            // groupBox1
            // 
            this.groupBox1.AccessibleDescription = null;
            this.groupBox1.AccessibleName = null;
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.BackgroundImage = null;
            this.groupBox1.Controls.Add(this.listViewTwins);
            this.groupBox1.Font = null;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
            // 
            // listViewTwins
            // 
            this.listViewTwins.AccessibleDescription = null;
            this.listViewTwins.AccessibleName = null;
            resources.ApplyResources(this.listViewTwins, "listViewTwins");
            this.listViewTwins.BackgroundImage = null;
            this.listViewTwins.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.listViewTwins.Font = null;
            this.listViewTwins.FullRowSelect = true;
            this.listViewTwins.MultiSelect = false;
            this.listViewTwins.Name = "listViewTwins";
            this.toolTip.SetToolTip(this.listViewTwins, resources.GetString("listViewTwins.ToolTip"));
            this.listViewTwins.UseCompatibleStateImageBehavior = false;
            this.listViewTwins.DoubleClick += new System.EventHandler(this.listViewTwins_DoubleClick);
            this.listViewTwins.Resize += new System.EventHandler(this.listViewTwins_Resize);
            this.listViewTwins.SelectedIndexChanged += new System.EventHandler(this.listViewTwins_SelectedIndexChanged);
            this.listViewTwins.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewTwins_KeyDown);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // tabPageRepository
            // 
            this.tabPageRepository.AccessibleDescription = null;
            this.tabPageRepository.AccessibleName = null;
            resources.ApplyResources(this.tabPageRepository, "tabPageRepository");
            this.tabPageRepository.BackgroundImage = null;
            this.tabPageRepository.Controls.Add(this.elementSearchControl);
            this.tabPageRepository.Font = null;
            this.tabPageRepository.Name = "tabPageRepository";
            this.toolTip.SetToolTip(this.tabPageRepository, resources.GetString("tabPageRepository.ToolTip"));
            this.tabPageRepository.Enter += new System.EventHandler(this.tabPageRepository_Enter);
            // 
            // elementSearchControl
            // 
            this.elementSearchControl.AccessibleDescription = null;
            this.elementSearchControl.AccessibleName = null;
            resources.ApplyResources(this.elementSearchControl, "elementSearchControl");
            this.elementSearchControl.BackgroundImage = null;
            this.elementSearchControl.Font = null;
            this.elementSearchControl.Name = "elementSearchControl";
            this.toolTip.SetToolTip(this.elementSearchControl, resources.GetString("elementSearchControl.ToolTip"));
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "");
            this.imageList.Images.SetKeyName(1, "");
            // 
            // panelButtons
            // 
            this.panelButtons.AccessibleDescription = null;
            this.panelButtons.AccessibleName = null;
            resources.ApplyResources(this.panelButtons, "panelButtons");
            this.panelButtons.BackgroundImage = null;
            this.panelButtons.Controls.Add(this.buttonHelp);
            this.panelButtons.Controls.Add(this.buttonCancel);
            this.panelButtons.Controls.Add(this.buttonOK);
            this.panelButtons.Font = null;
            this.panelButtons.Name = "panelButtons";
            this.toolTip.SetToolTip(this.panelButtons, resources.GetString("panelButtons.ToolTip"));
            // 
            // buttonHelp
            // 
            this.buttonHelp.AccessibleDescription = null;
            this.buttonHelp.AccessibleName = null;
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.buttonHelp.BackgroundImage = null;
            this.buttonHelp.Font = null;
            this.buttonHelp.Name = "buttonHelp";
            this.toolTip.SetToolTip(this.buttonHelp, resources.GetString("buttonHelp.ToolTip"));
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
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
            this.toolTip.SetToolTip(this.buttonCancel, resources.GetString("buttonCancel.ToolTip"));
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.AccessibleDescription = null;
            this.buttonOK.AccessibleName = null;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.BackgroundImage = null;
            this.buttonOK.Font = null;
            this.buttonOK.Name = "buttonOK";
            this.toolTip.SetToolTip(this.buttonOK, resources.GetString("buttonOK.ToolTip"));
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // groupBoxResults
            // 
            this.groupBoxResults.AccessibleDescription = null;
            this.groupBoxResults.AccessibleName = null;
            resources.ApplyResources(this.groupBoxResults, "groupBoxResults");
            this.groupBoxResults.BackgroundImage = null;
            this.groupBoxResults.Font = null;
            this.groupBoxResults.Name = "groupBoxResults";
            this.groupBoxResults.TabStop = false;
            this.toolTip.SetToolTip(this.groupBoxResults, resources.GetString("groupBoxResults.ToolTip"));
            // 
            // AttachSupertwinForm
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.panelButtons);
            this.Controls.Add(this.panelCenter);
            this.Font = null;
            this.Name = "AttachSupertwinForm";
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.panelCenter.ResumeLayout(false);
            this.tabControlScope.ResumeLayout(false);
            this.tabPageLocal.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.tabPageRepository.ResumeLayout(false);
            this.panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Listview SelectedIndexChanged.
        /// </summary>
        private void listViewTwins_SelectedIndexChanged(object sender, EventArgs e)
        {
            // OK requires exactly one selected row with a black foreground, which excludes the
            // gray row of the shape's own element.
            buttonOK.Enabled = listViewTwins.SelectedItems.Count == 1 &&
                listViewTwins.SelectedItems[0].ForeColor == Color.Black;
        }

        /// <summary>
        /// Listview DoubleClick.
        /// </summary>
        private void listViewTwins_DoubleClick(object sender, EventArgs e)
        {
            // Double-click confirms only when the same conditions that enable OK hold.
            if (buttonOK.Enabled)
            {
                buttonOK_Click(sender, e);
            }
        }

		/// <summary>
		/// OK button.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
            // The selected tab decides whether a local shape or a repository element is used.
            if (tabControlScope.SelectedTab == tabPageLocal)
            {
                if (listViewTwins.SelectedItems == null || listViewTwins.SelectedItems.Count == 0)
                {
                    return;
                }
                // Links the stored shape with the shape kept in the selected row's tag; setting
                // DialogResult then closes the modal dialog.
                visioDocument.ObjectModelUpdater.IsIdenticalWith(pmShape, (PMShape)listViewTwins.SelectedItems[0].Tag);
                DialogResult = DialogResult.OK;
            }
            else
            {
                // The helper's return value becomes the dialog result directly.
                RepositoryHelper helper = new RepositoryHelper(visioDocument);
                // None (no element chosen, or the revision question cancelled) keeps the dialog open.
                DialogResult = helper.SetRespositoryIdentical(pmShape, elementSearchControl.SelectedElement, Text);
            }
		}

		/// <summary>
		/// Cancel button.
		/// </summary>
		private void buttonCancel_Click(object sender, EventArgs e)
		{
			// Also set by the button's designer DialogResult; either way the dialog closes as
			// cancelled.
			DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Help button.
		/// </summary>
		private void buttonHelp_Click(object sender, EventArgs e)
		{
			VisioDocumentHelper.ShowHelpTopic(20900);
		}

        /// <summary>
        /// KeyDown on listview.
        /// </summary>
        private void listViewTwins_KeyDown(object sender, KeyEventArgs e)
        {
            // Return confirms the selection the same way a double-click does, only when OK is
            // enabled.
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Return)
            {
                if (buttonOK.Enabled)
                {
                    buttonOK_Click(sender, e);
                }
            }
        }

        private void listViewRepository_SelectedIndexChanged(object sender, EventArgs e)
        {
            // In the repository list OK is enabled only when the selected element is not already
            // referenced.
            buttonOK.Enabled = !elementSearchControl.SelectedElementIsReferenced;
        }

        /// <summary>
        /// Listview DoubleClick.
        /// </summary>
        private void listViewRepository_DoubleClick(object sender, EventArgs e)
        {
            if (buttonOK.Enabled)
            {
                buttonOK_Click(sender, e);
            }
        }
        /// <summary>
        /// KeyDown on listview.
        /// </summary>
        private void listViewRepository_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Return)
            {
                if (buttonOK.Enabled)
                {
                    buttonOK_Click(sender, e);
                }
            }
        }

        /// <summary>
        /// Resize listviewmethod.
        /// </summary>
        private void listViewTwins_Resize(object sender, EventArgs e)
        {
            // Splits the width less 20 pixels into three equal columns with a 100 pixel minimum;
            // e.g. width 380 gives 120 each, while width 200 gives 60, raised to 100.
            double columnWidth = (listViewTwins.Width - 20) / 3.0;
            if (columnWidth < 100.0)
            {
                columnWidth = 100;
            }
            listViewTwins.Columns[0].Width = (int)columnWidth;
            listViewTwins.Columns[1].Width = (int)columnWidth;
            listViewTwins.Columns[2].Width = (int)columnWidth;
        }

        private void tabPageRepository_Enter(object sender, EventArgs e)
        {
            // Moves the cursor into the search box whenever the repository tab is entered.
            elementSearchControl.SetFocusToSearchTextBox();
        }

	}
}
