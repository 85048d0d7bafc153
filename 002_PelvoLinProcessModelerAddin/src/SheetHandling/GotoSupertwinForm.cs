/*
 * Dialog that lists the places where an element appears so the user can jump to one of them.
 * SetElement fills the list with one row for each shape of the element, labelled with its page.
 * When the repository is in use and the element is a repository identical, it adds one more row
 * holding a clone of the element. The row of the shape currently selected in Visio is drawn gray
 * and italic, and OK is enabled only for a single black row, so that shape cannot be chosen.
 * Confirming either selects the chosen shape in Visio or stores the repository element for the
 * caller to read through RepositoryElement.
 */
using PelvoLin.ProcessModeler.Addin.ImageLists;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.Configuration;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin.SheetHandling
{
	public class GotoSupertwinForm : Form, ILocalizableForm
	{
		#region Constants

		/// <summary>
		/// Resource keys for the position column header and for the cell texts of local and
		/// repository rows.
		/// </summary>
		public const string POSITION_TEXT = "position.text";
		public const string POSITION_LOCAL_TEXT = "position.local.text";
		public const string POSITION_REPOSITORY_TEXT = "position.repository.text";

		#endregion

		#region Fields

		/// <summary>The active visio document the gotoSupertwin form refers to.</summary>
		private VisioDocument visioDocument;
		/// <summary>The form's resource manager.</summary>
		private FormResourceManager formResourceManager;
		private Panel panelCenter;
		private GroupBox groupBox1;
		private ListView listViewTwins;
		private Panel panelButtons;
		private Button buttonHelp;
		private Button buttonCancel;
		private Button buttonOK;
		private ColumnHeader columnHeader1;
		/// <summary>
		/// Supplies the row icons through GetImageIndex.
		/// </summary>
		private BPMNElementImageList elementImageList = new BPMNElementImageList();
		/// <summary>
		/// The repository element referenced by the selected supertwin.
		/// If there is a selected supertwin but it is not a reference
		/// to a repository element the repositoryElement will be null.
		/// </summary>
		private BPMNElement repositoryElement;
		private IContainer components;

		#endregion

		/// <summary>Constructor.</summary>
		public GotoSupertwinForm(VisioDocument visioDocument)
		{
			this.visioDocument = visioDocument;

			InitializeComponent();
			IconHelper.Instance.HandleEditionSensitivity(this);

			// localize resources of this form
			formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());

			// init the listview
			this.listViewTwins.View = View.Details;
			listViewTwins.Sorting = SortOrder.None; // hack to show sorting indicator symbol in column header
			listViewTwins.ListViewItemSorter = new ListViewItemSorter(listViewTwins);
			listViewTwins.SmallImageList = elementImageList.ImageList;
			listViewTwins.Columns.Clear();
			// The first column shows the shape text; the position column is added only with the
			// repository, matching the sub-item that SetElement adds to each row.
			listViewTwins.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pm.gotosupertwin.form.column.shape"), 340, HorizontalAlignment.Left);
			// add position column only when repository is activated
			if (Configuration.UseRepository)
				listViewTwins.Columns.Add(GetFormResourceString(POSITION_TEXT), 75, HorizontalAlignment.Left);

			// Stays disabled until the selection handler finds a single selectable row.
			buttonOK.Enabled = false;
		}
		public string ResourceManagerBaseName { get { return "PelvoLin.ProcessModeler.Addin.SheetHandling.Resources.GotoSupertwinForm"; } }
		public IContainer Components { get { return components; } }
		/// <summary>
		/// Returns the localized text for a key, or an empty string when the form has no resource
		/// manager; a key without a value yields null.
		/// </summary>
		public string GetFormResourceString(string key)
		{
			if (formResourceManager != null)
				return formResourceManager.GetStringValueOrNull(key);
			else
				return "";
		}
		/// <summary>
		/// Returns the repository element referenced by the selected supertwin or null if
		/// the selected supertwin is no reference to a repository.
		/// </summary>
		public BPMNElement RepositoryElement { get { return repositoryElement; } }

		/// <summary>Sets the element the supertwins will be listed for.</summary>
		public void SetElement(BPMNElement element)
		{
			// A selected shape is noted only when exactly one shape is selected; otherwise no row
			// is grayed.
			Microsoft.Office.Interop.Visio.Shape selectedShape = null;
			ArrayList selectedShapes = visioDocument.VisioDocumentHelper.GetSelectedShapes();
			if (selectedShapes.Count == 1)
				selectedShape = (Microsoft.Office.Interop.Visio.Shape)selectedShapes[0];

			foreach (Microsoft.Office.Interop.Visio.Shape shape in element.Shapes)
			{
				// For example, an element showing "Check order" on page "Page-1" gives the row
				// "Check order (Page-1)".
				string displayText = element.DisplayText + " (" + shape.ContainingPage.Name + ")";

				ListViewItem item = new ListViewItem(displayText, elementImageList.GetImageIndex(element));
				// Sub-items take the item's style, so the position text turns gray too.
				item.UseItemStyleForSubItems = true; // for gray text
				if (selectedShape != null && shape == selectedShape)
				{
					item.Font = new System.Drawing.Font(item.Font, FontStyle.Italic);
					// Gray marks the current shape; the selection handler tests this color to keep
					// OK disabled for it.
					item.ForeColor = Color.Gray;
				}
				else
				{
					item.Font = new System.Drawing.Font(item.Font, FontStyle.Regular);
					item.ForeColor = Color.Black;
				}
				// add position column only when repository is activated
				if (Configuration.UseRepository)
					item.SubItems.Add(GetFormResourceString(POSITION_LOCAL_TEXT));
				// The Visio shape is stored as the tag so that buttonOK_Click can select it.
				item.Tag = shape;
				listViewTwins.Items.Add(item);
			}

			// In case element is a repository reference show the denoted supertwin
			if (Configuration.UseRepository && element.IsRepositoryIdentical)
			{
				// The repository row holds a clone of the element whose Id attribute, when
				// present, is set to the element's own id; buttonOK_Click hands the clone out
				// through RepositoryElement.
				BPMNElement repositoryElement = visioDocument.VisioDocumentHelper.CloneBPMNElement(element);
				BPMNAttribute idAttr = repositoryElement.GetAttributeByName("Id");
				if (idAttr != null)
					idAttr.SetStringAttributeValue(element.GetId());
				string displayText = element.DisplayText;

				ListViewItem item = new ListViewItem(displayText, elementImageList.GetImageIndex(repositoryElement));
				// This row keeps its own style for sub-items and, being black, stays selectable.
				item.UseItemStyleForSubItems = false;
				item.Font = new System.Drawing.Font(item.Font, FontStyle.Regular);
				item.ForeColor = Color.Black;
				item.SubItems.Add(GetFormResourceString(POSITION_REPOSITORY_TEXT));
				item.Tag = repositoryElement;
				listViewTwins.Items.Add(item);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
				elementImageList.Dispose();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GotoSupertwinForm));
			this.panelCenter = new System.Windows.Forms.Panel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.listViewTwins = new System.Windows.Forms.ListView();
			this.columnHeader1 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.panelButtons = new System.Windows.Forms.Panel();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.panelCenter.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.panelButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelCenter
			// 
			this.panelCenter.AccessibleDescription = null;
			this.panelCenter.AccessibleName = null;
			resources.ApplyResources(this.panelCenter, "panelCenter");
			this.panelCenter.BackgroundImage = null;
			this.panelCenter.Controls.Add(this.groupBox1);
			this.panelCenter.Font = null;
			this.panelCenter.Name = "panelCenter";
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
			this.listViewTwins.UseCompatibleStateImageBehavior = false;
			this.listViewTwins.DoubleClick += new System.EventHandler(this.listViewTwins_DoubleClick);
			this.listViewTwins.SelectedIndexChanged += new System.EventHandler(this.listViewTwins_SelectedIndexChanged);
			this.listViewTwins.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewTwins_KeyDown);
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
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
			// 
			// buttonHelp
			// 
			this.buttonHelp.AccessibleDescription = null;
			this.buttonHelp.AccessibleName = null;
			resources.ApplyResources(this.buttonHelp, "buttonHelp");
			this.buttonHelp.BackgroundImage = null;
			this.buttonHelp.Font = null;
			this.buttonHelp.Name = "buttonHelp";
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
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// GotoSupertwinForm
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.panelButtons);
			this.Controls.Add(this.panelCenter);
			this.Font = null;
			this.Name = "GotoSupertwinForm";
			this.panelCenter.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.panelButtons.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void listViewTwins_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Enabled only when exactly one row is selected and that row is black; the gray row of
			// the current shape fails the test.
			buttonOK.Enabled = listViewTwins.SelectedItems.Count == 1 && listViewTwins.SelectedItems[0].ForeColor == Color.Black;
		}

		private void listViewTwins_DoubleClick(object sender, EventArgs e)
		{
			// Double-click and Enter both go through the same enabled check before confirming.
			if (buttonOK.Enabled)
				buttonOK_Click(sender, e);
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// With no row selected, nothing is done and the dialog stays open.
			if (listViewTwins.SelectedItems == null || listViewTwins.SelectedItems.Count == 0)
				return;

			// The tag decides the action: a shape is selected in Visio, and an element is kept for
			// the caller; a shape row leaves repositoryElement unset.
			if (listViewTwins.SelectedItems[0].Tag is Microsoft.Office.Interop.Visio.Shape)
			{
				Microsoft.Office.Interop.Visio.Shape shape = (Microsoft.Office.Interop.Visio.Shape)listViewTwins.SelectedItems[0].Tag;
				visioDocument.VisioDocumentHelper.SelectShape(shape, true);
			}
			else if (listViewTwins.SelectedItems[0].Tag is BPMNElement)
			{
				BPMNElement element = (BPMNElement)listViewTwins.SelectedItems[0].Tag;
				repositoryElement = element;
			}
			
			// Setting DialogResult closes a modally shown form with OK.
			this.DialogResult = DialogResult.OK;
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		private void buttonHelp_Click(object sender, EventArgs e)
		{
			VisioDocumentHelper.ShowHelpTopic(21000);
		}

		private void listViewTwins_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
				if (buttonOK.Enabled)
					buttonOK_Click(sender, e);
		}
	}
}
