/*
 * Shows a search dialog over the shapes of a Visio document's element model, with an optional
 * second tab that searches the repository through an ElementSearchControl. Typing in the search
 * box calls UpdateList, which builds a filter with CreateRegex and passes each element through
 * AddElementToList to AddShapeToList; each row's Tag holds its PMShape. Double-click or Enter
 * either closes the dialog with OK, when the buttons are shown, or selects the shape in Visio
 * through GoToElement. The constructor does not fill the list: a caller or a text change must call
 * UpdateList. ShapeAdded, ShapeRemoved, ShapeRenamed and SystemNumberChanged update single rows
 * using the current search text.
 */
#region Using

using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;

#endregion

namespace PelvoLin.ProcessModeler.Addin.Util
{
	/// <summary>
	/// Formular zum Suchen von Elementen im Modell.
	/// </summary>
	public class FindElementForm : System.Windows.Forms.Form, ILocalizableForm
	{
		#region Constants

		/// <summary>
		/// Resource keys for the context menu texts, resolved through GetFormResourceString.
		/// </summary>
		public const string CONTEXT_GOTO = "contextmenu.goto";
		public const string CONTEXT_SHOW_REFERENCING = "contextmenu.show.referencing";

		#endregion

		#region Fields
		/// <summary>
		/// Backs the repository tab; its list view events are wired in the constructor only when
		/// that tab is kept.
		/// </summary>
		private PelvoLin.ProcessModeler.Addin.Repository.Util.ElementSearchControl elementSearchControl;
		private VisioDocument visioDocument;
		/// <summary>
		/// Supplies the small icons of listViewElements; GetImageIndex maps an element to its icon.
		/// </summary>
		private PelvoLin.ProcessModeler.Addin.ImageLists.BPMNElementImageList elementImageList = new PelvoLin.ProcessModeler.Addin.ImageLists.BPMNElementImageList();

		/// <summary>
		/// Der Ressource-Manager für dieses Formular.
		/// </summary>
		private FormResourceManager formResourceManager = null;
		/// <summary>
		/// When true, AddShapeToList skips every shape whose element is not a BPMNFlowObject.
		/// </summary>
		private bool onlyFlowObjects;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView listViewElements;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.ColumnHeader columnElement;
		private System.Windows.Forms.ColumnHeader columnNumber;
		private System.Windows.Forms.ColumnHeader columnProcessLevel;
		private System.Windows.Forms.ColumnHeader columnSheet;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBoxFind;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabPageLocal;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.TabPage tabPageRepository;
		#endregion

		#region Table Column Indexes

		/// <summary>
		/// These indexes follow the order in which InitializeComponent adds the columns and
		/// AddShapeToList adds the subitems: element, number, process level, sheet.
		/// </summary>
		private const int COLUMN_ELEMENT = 0;
		private const int COLUMN_NUMBER = 1;
		private const int COLUMN_PROCESSLEVEL = 2;
		private const int COLUMN_SHEET = 3;
		#endregion

		#region Properties

		/// <summary>
		/// Lets callers check whether the search box currently has input focus.
		/// </summary>
		public bool TEXT_FIELD_FOCUSED
		{
			get { return textBoxFind.Focused; }
		}

		/// <see cref="ILocalizableForm.ResourceManagerBaseName" />
		public string ResourceManagerBaseName
		{
			get { return @"PelvoLin.ProcessModeler.Addin.Util.Resources.FindElementForm"; }
		}

		/// <see cref="ILocalizableForm.Components" />
		public System.ComponentModel.IContainer Components
		{
			get { return this.components; }
		}

		/// <summary>
		/// Liefert den Ressourcentext zum Schlüssel.
		/// </summary>
		public string GetFormResourceString(string key)
		{
			// Until the constructor has localized the form, the manager is null and an empty
			// string comes back; afterwards an unknown key can yield null.
			if (this.formResourceManager != null)
				return this.formResourceManager.GetStringValueOrNull(key);
			return "";
		}

		#endregion

		#region Construction & Destruction

		public FindElementForm(bool searchRepository, bool showButtons, bool onlyFlowObjects, VisioDocument visioDocument)
		{
			this.visioDocument = visioDocument;
			InitializeComponent();

			this.listViewElements.SmallImageList = this.elementImageList.ImageList;

			// The number column is compared as system numbers rather than as plain text; the other
			// columns use the sorter's default comparison.
			ListViewItemSorter sorter = new ListViewItemSorter(this.listViewElements);
			sorter.AddSpecialSortingColumn(
				FindElementForm.COLUMN_NUMBER,
				ListViewItemSorter.SpecialSorter.SystemNumber
			);
			this.listViewElements.ListViewItemSorter = sorter;

			IconHelper.Instance.HandleEditionSensitivity(this);

			// Runs after InitializeComponent so the controls already exist; the manager is kept
			// for the context menu texts.
			this.formResourceManager = FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());

			this.onlyFlowObjects = onlyFlowObjects;

			// The repository tab stays only if the caller asks for it and the configuration
			// enables the repository; otherwise it is removed, and GoToElement and SelectedElement
			// then only ever see the local tab.
			if ((searchRepository) && (PelvoLin.ProcessModeler.Database.Configuration.Configuration.UseRepository))
			{
				elementSearchControl.RepositoryElementListView.DoubleClick += new EventHandler(this.listViewRepository_DoubleClick);
				elementSearchControl.RepositoryElementListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewRepository_KeyDown);
				elementSearchControl.RepositoryElementListView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listViewRepository_MouseUp);

				elementSearchControl.Init(visioDocument);
			}
			else
				this.tabControl.TabPages.Remove(this.tabPageRepository);

			// Without buttons the tab control grows down to the client bottom; with a client
			// bottom of 400 and a tab bottom of 360, its height grows by 40.
			if (!showButtons)
			{
				this.buttonOK.Visible = false;
				this.buttonCancel.Visible = false;
				this.tabControl.Size = new System.Drawing.Size(this.tabControl.Size.Width, this.tabControl.Size.Height + (this.ClientRectangle.Bottom - this.tabControl.Bottom));
			}
		}

		/// <summary>
		/// Ressourcen bereinigen
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
					elementImageList.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Baut die Liste der gefundenen Elemente neu auf
		/// </summary>
		public void UpdateList()
		{
			// Full rebuild: the list is cleared and one regex is built and shared by every
			// element.
			this.listViewElements.Items.Clear();

			Regex regex = CreateRegex();

			foreach (BPMNElement element in this.visioDocument.ElementModel.Elements)
				AddElementToList(element, regex);
		}
		#endregion

		#region Windows Forms Designer generated code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindElementForm));
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxFind = new System.Windows.Forms.TextBox();
			this.listViewElements = new System.Windows.Forms.ListView();
			this.columnElement = new System.Windows.Forms.ColumnHeader();
			this.columnNumber = new System.Windows.Forms.ColumnHeader();
			this.columnProcessLevel = new System.Windows.Forms.ColumnHeader();
			this.columnSheet = new System.Windows.Forms.ColumnHeader();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPageLocal = new System.Windows.Forms.TabPage();
			this.tabPageRepository = new System.Windows.Forms.TabPage();
			this.elementSearchControl = new PelvoLin.ProcessModeler.Addin.Repository.Util.ElementSearchControl();
			this.tabControl.SuspendLayout();
			this.tabPageLocal.SuspendLayout();
			this.tabPageRepository.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AccessibleDescription = null;
			this.label1.AccessibleName = null;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Font = null;
			this.label1.Name = "label1";
			this.toolTip.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
			// 
			// textBoxFind
			// 
			this.textBoxFind.AccessibleDescription = null;
			this.textBoxFind.AccessibleName = null;
			resources.ApplyResources(this.textBoxFind, "textBoxFind");
			this.textBoxFind.BackgroundImage = null;
			this.textBoxFind.Font = null;
			this.textBoxFind.Name = "textBoxFind";
			this.toolTip.SetToolTip(this.textBoxFind, resources.GetString("textBoxFind.ToolTip"));
			this.textBoxFind.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxFind_KeyUp);
			this.textBoxFind.TextChanged += new System.EventHandler(this.textBoxFind_TextChanged);
			this.textBoxFind.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxFind_KeyDown);
			// 
			// listViewElements
			// 
			this.listViewElements.AccessibleDescription = null;
			this.listViewElements.AccessibleName = null;
			resources.ApplyResources(this.listViewElements, "listViewElements");
			this.listViewElements.BackgroundImage = null;
			this.listViewElements.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnElement,
            this.columnNumber,
            this.columnProcessLevel,
            this.columnSheet});
			this.listViewElements.Font = null;
			this.listViewElements.FullRowSelect = true;
			this.listViewElements.HideSelection = false;
			this.listViewElements.MultiSelect = false;
			this.listViewElements.Name = "listViewElements";
			this.toolTip.SetToolTip(this.listViewElements, resources.GetString("listViewElements.ToolTip"));
			this.listViewElements.UseCompatibleStateImageBehavior = false;
			this.listViewElements.View = System.Windows.Forms.View.Details;
			this.listViewElements.DoubleClick += new System.EventHandler(this.listViewElements_DoubleClick);
			this.listViewElements.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listViewElements_MouseUp);
			this.listViewElements.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewElements_KeyDown);
			// 
			// columnElement
			// 
			resources.ApplyResources(this.columnElement, "columnElement");
			// 
			// columnNumber
			// 
			resources.ApplyResources(this.columnNumber, "columnNumber");
			// 
			// columnProcessLevel
			// 
			resources.ApplyResources(this.columnProcessLevel, "columnProcessLevel");
			// 
			// columnSheet
			// 
			resources.ApplyResources(this.columnSheet, "columnSheet");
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
			// 
			// buttonOK
			// 
			this.buttonOK.AccessibleDescription = null;
			this.buttonOK.AccessibleName = null;
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.BackgroundImage = null;
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Font = null;
			this.buttonOK.Name = "buttonOK";
			this.toolTip.SetToolTip(this.buttonOK, resources.GetString("buttonOK.ToolTip"));
			// 
			// tabControl
			// 
			this.tabControl.AccessibleDescription = null;
			this.tabControl.AccessibleName = null;
			resources.ApplyResources(this.tabControl, "tabControl");
			this.tabControl.BackgroundImage = null;
			this.tabControl.Controls.Add(this.tabPageLocal);
			this.tabControl.Controls.Add(this.tabPageRepository);
			this.tabControl.Font = null;
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.toolTip.SetToolTip(this.tabControl, resources.GetString("tabControl.ToolTip"));
			// 
			// tabPageLocal
			// 
			this.tabPageLocal.AccessibleDescription = null;
			this.tabPageLocal.AccessibleName = null;
			resources.ApplyResources(this.tabPageLocal, "tabPageLocal");
			this.tabPageLocal.BackgroundImage = null;
			this.tabPageLocal.Controls.Add(this.label1);
			this.tabPageLocal.Controls.Add(this.textBoxFind);
			this.tabPageLocal.Controls.Add(this.listViewElements);
			this.tabPageLocal.Font = null;
			this.tabPageLocal.Name = "tabPageLocal";
			this.toolTip.SetToolTip(this.tabPageLocal, resources.GetString("tabPageLocal.ToolTip"));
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
			// FindElementForm
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.tabControl);
			this.Font = null;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FindElementForm";
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.SizeChanged += new System.EventHandler(this.FindElementForm_SizeChanged);
			this.tabControl.ResumeLayout(false);
			this.tabPageLocal.ResumeLayout(false);
			this.tabPageLocal.PerformLayout();
			this.tabPageRepository.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Event Handlers

		private void listViewElements_KeyDown(object sender, KeyEventArgs e)
		{
			// On Enter, a visible OK button makes the list act as the dialog's OK; otherwise the
			// form stays open and the shape is selected in Visio.
			if ((e.KeyCode == Keys.Return) || (e.KeyCode == Keys.Return))
			{
				if (this.buttonOK.Visible)
				{
					this.DialogResult = DialogResult.OK;
					this.Close();
				}
				else
					GoToElement();
			}
		}

		private void textBoxFind_KeyUp(object sender, KeyEventArgs e)
		{
		}

		private void textBoxFind_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter in the search box only moves focus to a non-empty list, so a second Enter
			// reaches the list's own key handler.
			if ((e.KeyCode == Keys.Return) || (e.KeyCode == Keys.Return))
			{
				if (this.listViewElements.Items.Count > 0)
					this.listViewElements.Focus();
			}
		}

		private void listViewElements_DoubleClick(object sender, EventArgs e)
		{
			if (this.buttonOK.Visible)
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
			else
				GoToElement();
		}

		private void listViewElements_Goto_Click(object sender, EventArgs e)
		{
			GoToElement();
		}

		private void listViewElements_ShowReferencing_Click(object sender, EventArgs e)
		{
			// Only for the local tab; the target is the shape in the first selected row's Tag.
			if ((object)this.tabControl.SelectedTab == (object)this.tabPageLocal)
			{
				PelvoLin.ProcessModeler.Addin.SheetHandling.ShowReferencingElementsForm form = new PelvoLin.ProcessModeler.Addin.SheetHandling.ShowReferencingElementsForm();

				form.SetTargetShape((PMShape)this.listViewElements.SelectedItems[0].Tag, this.visioDocument.VisioDocumentHelper);

				if (form.ShowDialog() == DialogResult.OK)
				{
					// After the dialog closes with OK, the chosen referencing element is selected,
					// passing whether it is a repository reference.
					if (form.ElementToShow != null)
						this.visioDocument.VisioDocumentHelper.SelectShape(form.ElementToShow, true, form.IsRepositoryReference);
				}
			}
		}

		private void listViewElements_MouseUp(object sender, MouseEventArgs e)
		{
			// Only a single right click with exactly one selected row opens the menu; that row's
			// element decides which entries appear.
			if ((e.Button == MouseButtons.Right) && (e.Clicks == 1)
				&& (this.listViewElements.SelectedItems.Count == 1))
			{
				ContextMenu contextMenu = CreateContextMenu(((PMShape)this.listViewElements.SelectedItems[0].Tag).Element);
				contextMenu.Show(this.listViewElements, new Point(e.X, e.Y));
			}
		}

		private ContextMenu CreateContextMenu(BPMNElement targetElement)
		{
			ContextMenu contextMenu = new ContextMenu();
			MenuItem contextMenuItem;

			contextMenuItem = new MenuItem();
			contextMenuItem.Click += new EventHandler(this.listViewElements_Goto_Click);
			contextMenuItem.Text = GetFormResourceString(CONTEXT_GOTO);
			contextMenu.MenuItems.Add(contextMenuItem);

			// The referencing entry is offered only on the local tab and only for tasks,
			// subprocesses, artifacts and swimlanes.
			if ((object)this.tabControl.SelectedTab == (object)this.tabPageLocal)
			{
				if ((targetElement is BPMNTask) || (targetElement is BPMNSubProcess) || (targetElement is BPMNArtifact) || (targetElement is BPMNSwimlane))
				{
					contextMenuItem = new MenuItem();
					contextMenuItem.Click += new EventHandler(this.listViewElements_ShowReferencing_Click);
					contextMenuItem.Text = GetFormResourceString(CONTEXT_SHOW_REFERENCING);
					contextMenu.MenuItems.Add(contextMenuItem);
				}
			}

			return contextMenu;
		}

		/// <summary>
		/// Every text change triggers a full rebuild through UpdateList.
		/// </summary>
		private void textBoxFind_TextChanged(object sender, EventArgs e)
		{
			UpdateList();
		}
		#endregion

		#region Helper methods
		/// <summary>
		/// Builds a case-insensitive prefix pattern where * is a wildcard and every other character
		/// is literal: "Re*ung" escapes to "Re\*ung" and becomes "^Re.*ung.*", which matches
		/// "Rechnung prüfen". Empty text gives null, meaning no filter.
		/// </summary>
		private Regex CreateRegex()
		{
			string find = textBoxFind.Text;

			if (find.Length > 0)
			{
				string re = Regex.Escape(find);

				re = re.Replace(@"\*", @".*");
				re = @"^" + re + @".*";

				return new Regex(
						re,
						RegexOptions.IgnoreCase
				);
			}
			else
				return null;
		}

		/// <summary>
		/// Returns an empty string when the element has no system-number attribute, so a non-empty
		/// prefix can then only match the display text.
		/// </summary>
		private string GetSystemNumberAsString(BPMNElement element)
		{
			SystemDefinedAttribute systemDefinedAttribute = element.GetSystemDefinedAttributeByType(
				SystemDefinedAttribute.AttributeType.SystemNumber
			);

			if (systemDefinedAttribute != null)
				return systemDefinedAttribute.Value.ToString();
			else
				return "";
		}

		/// <summary>
		/// Zur Liste hinzufuegen, wenn der Muster matcht
		/// </summary>
		/// <param name="element"></param>
		/// <param name="regex"></param>
		private void AddElementToList(BPMNElement element, Regex regex)
		{
			// An element qualifies when the regex matches its display text or its system number; a
			// null regex lets every element through.
			if (regex != null)
			{
				if (regex.IsMatch(element.DisplayText) || regex.IsMatch(GetSystemNumberAsString(element)))
					AddElementToList(element);
			}
			else
				AddElementToList(element);
		}

		/// <summary>
		/// Zur Liste hinzufuegen
		/// </summary>
		/// <param name="element"></param>
		private void AddElementToList(BPMNElement element)
		{
			// Elements with neither name nor number are skipped; each of the element's shapes
			// becomes its own row, so an element on several pages appears several times. The first
			// row is reselected after each element so Enter always has a target.
			if (ElementHasNameOrNumber(element))
			{
				foreach (PMShape pmShape in element.PMShapes)
					AddShapeToList(pmShape);

				if (this.listViewElements.Items.Count > 0)
					this.listViewElements.Items[0].Selected = true;
			}
		}
		/// <summary>
		/// Aus der Liste entfernen
		/// </summary>
		/// <param name="element"></param>
		private void RemoveElementFromList(BPMNElement element)
		{
			// A null element is ignored; otherwise each of its shapes' rows is removed.
			if (element != null)
				foreach (PMShape pmShape in element.PMShapes)
					RemoveShapeFromList(pmShape);
		}

		/// <summary>
		/// Zur Liste hinzufuegen, wenn der Muster matcht
		/// </summary>
		/// <param name="pmShape"></param>
		/// <param name="regex"></param>
		private void AddShapeToList(PMShape pmShape, Regex regex)
		{
			// Applies the same name-or-number rule and regex test as the element overload, but to
			// a single shape, for the incremental updates.
			if (ElementHasNameOrNumber(pmShape.Element))
			{
				if (regex != null)
				{
					if (regex.IsMatch(pmShape.Element.DisplayText) || regex.IsMatch(GetSystemNumberAsString(pmShape.Element)))
						AddShapeToList(pmShape);
				}
				else
					AddShapeToList(pmShape);
			}
		}

		/// <summary>
		/// Zur Liste hinzufuegen
		/// </summary>
		/// <param name="pmShape"></param>
		private void AddShapeToList(PMShape pmShape)
		{
			// Builds a row from the display text and icon; subitems follow the column order, with
			// the process level name taken from the page's LogicalId. The Tag holds the PMShape
			// used by GoToElement, SelectedElement, the context menu and RemoveShapeFromList.
			if ((!this.onlyFlowObjects) || (pmShape.Element is BPMNFlowObject))
			{
				SystemNumberItem item = SystemNumberItem.Make(
					pmShape.Element.DisplayText,
					elementImageList.GetImageIndex(pmShape.Element),
					pmShape.Element.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.SystemNumber)
				);
				item.SubItems.Add(GetSystemNumberAsString(pmShape.Element));
				item.SubItems.Add(visioDocument.VisioDocumentHelper.GetProcessLevelName(pmShape.PMPage.LogicalId));
				item.SubItems.Add(pmShape.PMPage.Name);
				item.Tag = pmShape;

				this.listViewElements.Items.Add(item);
			}
		}

		/// <summary>
		/// Aus Liste entfernen
		/// </summary>
		/// <param name="pmShape"></param>
		private void RemoveShapeFromList(PMShape pmShape)
		{
			// Walks backwards so removing a row does not shift the rows still to be checked; every
			// row whose Tag is this shape is removed.
			for (int index = this.listViewElements.Items.Count - 1; index >= 0; index--)
				if (this.listViewElements.Items[index].Tag == pmShape)
					this.listViewElements.Items[index].Remove();
		}
		/// <summary>
		/// Prüft, ob das Element einen Namen oder eine Nummer hat. Nur solche Elemente werden in die Liste aufgenommen
		/// </summary>
		/// <param name="element"></param>
		private bool ElementHasNameOrNumber(BPMNElement element)
		{
			// An element counts as listable if it is named or, even when unnamed, carries a
			// system-number attribute.
			return !element.IsUnnamed()
				|| (element.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.SystemNumber) != null);
		}

		private void GoToElement()
		{
			// Branches on the active tab: the local tab selects the shape of the single selected
			// row, and the repository tab selects the control's element with the third argument
			// set to true.
			if ((object)this.tabControl.SelectedTab == (object)this.tabPageLocal)
			{
				if ((this.listViewElements.SelectedItems.Count == 1)
					&& (this.listViewElements.SelectedItems[0].Tag is PMShape))
				{
					this.visioDocument.VisioDocumentHelper.SelectShape(((PMShape)this.listViewElements.SelectedItems[0].Tag).Shape, true);
				}
			}
			else if ((object)this.tabControl.SelectedTab == (object)this.tabPageRepository)
			{
				if (this.elementSearchControl.SelectedElement != null)
					this.visioDocument.VisioDocumentHelper.SelectShape(this.elementSearchControl.SelectedElement, true, true);
			}
		}

		private void FindElementForm_SizeChanged(object sender, System.EventArgs e)
		{
			// Each size change stores the current width and height in the preferences.
			PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.StoreInt(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.ElementFinderWidth, this.Width);
			PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.StoreInt(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.ElementFinderHeight, this.Height);
		}

		private void listViewRepository_DoubleClick(object sender, System.EventArgs e)
		{
			if (this.elementSearchControl.SelectedElement != null)
				this.GoToElement();
		}

		private void listViewRepository_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if ((e.KeyCode == Keys.Return) || (e.KeyCode == Keys.Return))
			{
				if (this.elementSearchControl.SelectedElement != null)
					this.GoToElement();
			}
		}

		// Contextmenü für Liste mit den durchsuchbaren Elementen aufbauen
		private void listViewRepository_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Built from the control's selected element; since the repository tab is active here,
			// CreateContextMenu adds only the goto entry.
			if ((e.Button == MouseButtons.Right) && (e.Clicks == 1)
				&& (this.elementSearchControl.SelectedElement != null))
			{
				ContextMenu contextMenu = CreateContextMenu(this.elementSearchControl.SelectedElement);
				contextMenu.Show(this.elementSearchControl.RepositoryElementListView, new Point(e.X, e.Y));
			}
		}
		#endregion

		#region Changeable model
		/// <summary>
		/// Uses the current search text, so a new shape gets a row only if it passes the filter.
		/// </summary>
		public void ShapeAdded(PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMShape pmShape)
		{
			this.AddShapeToList(pmShape, this.CreateRegex());
		}

		public void ShapeRemoved(PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMShape pmShape)
		{
			this.RemoveShapeFromList(pmShape);
		}

		/// <summary>
		/// Removing and re-adding the row re-reads the display text and re-tests it against the
		/// current filter.
		/// </summary>
		public void ShapeRenamed(PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMShape pmShape)
		{
			this.RemoveShapeFromList(pmShape);
			this.AddShapeToList(pmShape, this.CreateRegex());
		}

		/// <summary>
		/// A system number change affects every shape of the element, so all of its rows are
		/// replaced together.
		/// </summary>
		public void SystemNumberChanged(PelvoLin.ProcessModeler.Core.ObjectModel.BPMNElement bpmnElement)
		{
			this.RemoveElementFromList(bpmnElement);
			this.AddElementToList(bpmnElement, this.CreateRegex());
		}
		#endregion

		#region Selected Element
		/// <summary>
		/// Liefert das zurzeit selektierte Element oder null.
		/// </summary>
		public BPMNElement SelectedElement
		{
			// Follows the same tab branching as GoToElement; returns null when no row or more than
			// one row is selected, or when the repository control has no selection.
			get
			{
				if ((object)this.tabControl.SelectedTab == (object)this.tabPageLocal)
				{
					if ((this.listViewElements.SelectedItems.Count == 1)
						&& (this.listViewElements.SelectedItems[0].Tag is PMShape))
					{
						return ((PMShape)this.listViewElements.SelectedItems[0].Tag).Element;
					}
				}
				else if ((object)this.tabControl.SelectedTab == (object)this.tabPageRepository)
				{
					if (this.elementSearchControl.SelectedElement != null)
						return this.elementSearchControl.SelectedElement;
				}

				return null;
			}
		}
		#endregion
	}
}
