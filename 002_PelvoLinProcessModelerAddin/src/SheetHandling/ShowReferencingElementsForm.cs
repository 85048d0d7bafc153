/*
 * Shows a dialog listing the elements that reference a chosen BPMN element, either on the current
 * document's sheets or in the repository, and lets the user pick one to go to. The caller builds
 * the form and then calls SetTargetShape, which fills the local list, or SetTargetElement, which
 * removes the local tab and queries the repository. The repository list is filled lazily, guarded
 * by loadedRepositoryReferencing, when its tab is selected. Double-click, the Return key, the
 * context menu and the OK button all end in buttonOK_Click, which records ElementToShow and
 * IsRepositoryReference for the caller. Repository rows carry newly created elements whose
 * attributes hold the referencing document's guid and revision, not live model elements.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Addin.ImageLists;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Addin.Util;

namespace PelvoLin.ProcessModeler.Addin.SheetHandling
{
	/// <summary>
	/// FormatForm and InitTitle read every visible text through GetFormResourceString, so header
	/// and title texts come from the resource base name exposed below.
	/// </summary>
	public class ShowReferencingElementsForm : Form, ILocalizableForm
	{
		#region Constants...

		/// <summary>
		/// These constants are resource keys passed to GetFormResourceString, not the texts that
		/// are shown.
		/// </summary>
		public const string REPOSITORY_TEXT = "repository.text";

		// Table column contents
		public const string LISTVIEWHEADER_COLUMN_POSITION = "column.position.text";
		public const string LISTVIEWHEADER_COLUMN_ELEMENT = "column.element.text";
		public const string LISTVIEWHEADER_COLUMN_PROCESSLEVEL = "column.processlevel.text";
		public const string LISTVIEWHEADER_COLUMN_SHEET = "column.sheet.text";
		public const string LISTVIEWHEADER_COLUMN_DIAGRAM = "column.diagram.text";
		public const string LISTVIEWHEADER_COLUMN_REVISION = "column.revision.text";
		public const string LISTVIEWHEADER_COLUMN_VERSION = "column.version.text";
		public const string LISTVIEWHEADER_COLUMN_AUTHOR = "column.author.text";
		public const string LISTVIEWHEADER_COLUMN_MODIFICATIONDATE = "column.modification.text";
		public const string LISTVIEWHEADER_COLUMN_FOLDER = "column.folder.text";
		public const string LISTVIEWHEADER_COLUMN_FILENAME = "column.filename.text";

		/// <summary>
		/// Text for the position column: repository rows put POSITION_REPOSITORY_TEXT in column 1.
		/// </summary>
		public const string POSITION_LOCAL_TEXT = "position.local.text";
		public const string POSITION_REPOSITORY_TEXT = "position.repository.text";

		// ContextMenu contents
		public const string CONTEXTMENU_GOTO_REFERENCING = "contextmenu.goto.referencing";

		// Group title
		public const string GROUP_TITLE_TEXT = "group.text";
		#endregion

		#region Attributes...
		/// <summary>
		/// Assigned in the constructor before FormatForm runs; while it is null,
		/// GetFormResourceString yields empty strings.
		/// </summary>
		private PelvoLin.ProcessModeler.Common.Localization.FormResourceManager formResourceManager;

		/// <summary>
		/// One image list shared by both list views; icons are chosen per element through
		/// GetImageIndex.
		/// </summary>
		private BPMNElementImageList elementImageList = new BPMNElementImageList();
		/// <summary>
		/// Keeps the repository query to one run per target; SetTargetElement resets it.
		/// </summary>
		private bool loadedRepositoryReferencing = false;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Null when the target comes from SetTargetElement; otherwise the shape whose own row is
		/// greyed out in the local list.
		/// </summary>
		private PMShape targetShape;
		
		/// <summary>
		/// Must be set before InitTitle or either loader runs, because both dereference it.
		/// </summary>
		private BPMNElement targetElement;
		#endregion

		#region VisualControls...
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.ContextMenu contextMenuListView;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.TabControl tabControlScope;
		private System.Windows.Forms.TabPage tabPageLocal;
		private System.Windows.Forms.TabPage tabPageRepository;
		private System.Windows.Forms.ListView listViewRepository;
		private System.Windows.Forms.ListView listViewLocal;
		private System.Windows.Forms.GroupBox groupBoxLocal;
		private System.Windows.Forms.GroupBox groupBoxRepository;
		#endregion

		/// <summary>
		/// Result for the caller: cleared at the start of each buttonOK_Click and null unless a row
		/// was resolved.
		/// </summary>
		private BPMNElement elementToShow;
		private System.Windows.Forms.ImageList imageList;
		/// <summary>
		/// Only meaningful while ElementToShow is non-null; true when the pick came from the
		/// repository tab.
		/// </summary>
		private bool isRepositoryReference;
		
		/**
		 * Constructor initializing the UI controls to display the list of 
		 * elements referencing a given base element.
		 */
		public ShowReferencingElementsForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Adjust icons of form to edition
			IconHelper.Instance.HandleEditionSensitivity(this);

			// Must come before FormatForm, which builds the column headers and menu texts from
			// these resources.
			formResourceManager = PelvoLin.ProcessModeler.Common.Localization.FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());
			
			//
			// Initilialize dialog controls
			//
			FormatForm();

			// Only the repository list is sortable; column 3 (revision) sorts as text and column 6
			// (modification date) as a date, matching the column order in FormatForm, so the two
			// must change together.
			ListViewItemSorter sorter = new ListViewItemSorter(listViewRepository); 
			sorter.AddSpecialSortingColumn (3, ListViewItemSorter.SpecialSorter.String);
			sorter.AddSpecialSortingColumn (6, ListViewItemSorter.SpecialSorter.Date);
			listViewRepository.ListViewItemSorter = sorter;
			listViewRepository.SmallImageList = elementImageList.ImageList;
			listViewLocal.SmallImageList = elementImageList.ImageList;
		}

		/**
		 * @see ILocalizableForm.ResourceManagerBaseName
		 */
		public string ResourceManagerBaseName
		{
			get
			{
				return "PelvoLin.ProcessModeler.Addin.SheetHandling.Resources.ShowReferencingElementsForm";
			}
		}

		/**
		 * Returns internal container of form used for resource handling.
		 * 
		 * @return containter of enclosed resources
		 * @see ILocalizableForm.Components
		 */
		public IContainer Components
		{
			get
			{
				return components;
			}
		}

		/**
		 * Looks up the string identified by the passed key in the String Table of the
		 * config file used by this FormResourceManager. Returns null if identifier not found.
		 *
		 * @param key the resource id to be looked for
		 * @return formResourceManager.stringTable[key]
		 * @see ILocalizableForm.GetFormResourceString
		 */
		public string GetFormResourceString(string key)
		{
			// Returns an empty string only when no resource manager exists; a missing key yields
			// whatever GetStringValueOrNull returns.
			if (formResourceManager != null)
			{
				return formResourceManager.GetStringValueOrNull(key);
			}
			else
			{
				return "";
			}
		}

		/**
		 * Sets the shape for which referencing elements shall be shown.
		 * 
		 * @param pmShape the shape holding the element to show referencing elements for
		 * @param visioDocumentHelper the document the shape belongs to
		 */
		public void SetTargetShape(PMShape pmShape, VisioDocumentHelper visioDocumentHelper)
		{
			// Keeps the shape so its own row can be marked, then fills the local list; the
			// repository list waits until its tab is selected.
			this.targetShape = pmShape;
			this.targetElement = pmShape.Element;

			InitTitle();

			this.tabControlScope.SelectedTab = this.tabPageLocal;
			GetLocalReferencingElements (visioDocumentHelper);
		}

		/**
		 * Sets the element for which referencing elements shall be shown.
		 * 
		 * @param element the element to show referencing elements for
		 * @param visioDocumentHelper the document the shape belongs to
		 */
		public void SetTargetElement(BPMNElement element, VisioDocumentHelper visioDocumentHelper)
		{
			// No shape exists for this path, so the local tab is removed and only repository
			// referencers are shown. Whichever runs first, the tab-change event or the explicit
			// call below, the reset flag lets the query run exactly once.
			this.targetShape = null;
			this.targetElement = element;

			InitTitle();

			this.loadedRepositoryReferencing = false;
			this.tabControlScope.TabPages.Remove(tabPageLocal);
			this.tabControlScope.SelectedTab = this.tabPageRepository;
			LoadRepositoryReferencing ();
		}

		private void InitTitle()
		{
			// Fills the "{0}" placeholder of the group title with the element's name; for an
			// element named "Approve", "{0}" becomes "Approve" in both group boxes.
			groupBoxLocal.Text = GetFormResourceString(GROUP_TITLE_TEXT).Replace("{0}", this.targetElement.GetName());
			groupBoxRepository.Text = GetFormResourceString(GROUP_TITLE_TEXT).Replace("{0}", this.targetElement.GetName());
		}
		
		/**
		 * Getter for the target element, i.e. the element selected by the user for investigation.
		 * 
		 * @return the target element
		 */
		public BPMNElement ElementToShow
		{
			get
			{
				return elementToShow;
			}
		}
		
		/**
		 * Getter for the flag indicating if the target element refers
		 * to an element in the repository, instead of an element in the current sheet.
		 * 
		 * @return true, if the element selected belongs to the referencing elements in the repository
		 */
		public bool IsRepositoryReference
		{
			get
			{
				return isRepositoryReference;
			}
		}

		/**
		 * Disposes of the resources (other than memory) used by the System.Windows.Forms.Form.
		 * 
		 * @param disposing true to release both managed and unmanaged resources; false to release only unmanaged resources
		 */
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
					elementImageList.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/**
		 * Adjusts enabled/disabled settings of dialog controls.
		 */
		public void UpdateControls()
		{
			// On the local tab OK needs exactly one row that is not grey; grey marks the starting
			// shape, so the user cannot pick the element they began from. On the repository tab
			// any single selection is enough.
			if (this.tabControlScope.SelectedTab == this.tabPageLocal)
			{
				this.buttonOK.Enabled = (listViewLocal.SelectedItems.Count == 1) && (listViewLocal.SelectedItems[0].ForeColor != Color.Gray);
			}
			else if (this.tabControlScope.SelectedTab == this.tabPageRepository)
			{
				this.buttonOK.Enabled = (this.listViewRepository.SelectedItems.Count == 1);
			}
		}

		/**
		 * Prepares list view.
		 */
		private void FormatForm() 
		{
			// List view for local referencing elements
			this.listViewLocal.Columns.Clear();
			// Local column order (element, process level, sheet) matches the sub-items added in
			// GetLocalReferencingElements.
			this.listViewLocal.Columns.Add(GetFormResourceString(LISTVIEWHEADER_COLUMN_ELEMENT), 140, HorizontalAlignment.Left);
			this.listViewLocal.Columns.Add(GetFormResourceString(LISTVIEWHEADER_COLUMN_PROCESSLEVEL), 130, HorizontalAlignment.Left);
			this.listViewLocal.Columns.Add(GetFormResourceString(LISTVIEWHEADER_COLUMN_SHEET), 130, HorizontalAlignment.Left);

			// Without a repository the repository tab is removed and the context menu gets no
			// item, so right-clicking a local row offers nothing.
			if (PelvoLin.ProcessModeler.Database.Configuration.Configuration.UseRepository)
			{
				// List view for remote referencing elements
				this.listViewRepository.Columns.Clear();
				// Nine columns whose order must match the sub-items in
				// GetRepositoryReferencingElements, the indices in listViewRepository_Resize and
				// the sorter set up in the constructor.
				this.listViewRepository.Columns.Add(GetFormResourceString(LISTVIEWHEADER_COLUMN_ELEMENT), 100, HorizontalAlignment.Left);
				this.listViewRepository.Columns.Add(GetFormResourceString(LISTVIEWHEADER_COLUMN_POSITION), 75, HorizontalAlignment.Left);
				this.listViewRepository.Columns.Add(GetFormResourceString(LISTVIEWHEADER_COLUMN_DIAGRAM), 100, HorizontalAlignment.Left);
				this.listViewRepository.Columns.Add(GetFormResourceString(LISTVIEWHEADER_COLUMN_REVISION), 50, HorizontalAlignment.Left);
				this.listViewRepository.Columns.Add(GetFormResourceString(LISTVIEWHEADER_COLUMN_VERSION), 50, HorizontalAlignment.Left);
				this.listViewRepository.Columns.Add(GetFormResourceString(LISTVIEWHEADER_COLUMN_AUTHOR), 100, HorizontalAlignment.Left);
				this.listViewRepository.Columns.Add(GetFormResourceString(LISTVIEWHEADER_COLUMN_MODIFICATIONDATE), 100, HorizontalAlignment.Left);
				this.listViewRepository.Columns.Add(GetFormResourceString(LISTVIEWHEADER_COLUMN_FOLDER), 100, HorizontalAlignment.Left);
				this.listViewRepository.Columns.Add(GetFormResourceString(LISTVIEWHEADER_COLUMN_FILENAME), 100, HorizontalAlignment.Left);
				// Applies the proportional widths at once, replacing the widths passed to Add.
				listViewRepository_Resize(null, null);

				// Context menu for both lists
				this.contextMenuListView.MenuItems.Clear();
				// The single menu item leads to buttonOK_Click through menuItemSelect_Click, so it
				// obeys the same enabled check.
				MenuItem menuItemSelect = new MenuItem(GetFormResourceString(CONTEXTMENU_GOTO_REFERENCING));
				menuItemSelect.Click += new System.EventHandler(this.menuItemSelect_Click);
				this.contextMenuListView.MenuItems.Add(menuItemSelect);
			}
			else
			{
				// Removing the tab also keeps the tab-change handler from ever loading repository
				// data.
				this.tabControlScope.TabPages.Remove(tabPageRepository);
			}
			
			// Initialize buttons
			UpdateControls();
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShowReferencingElementsForm));
			this.listViewRepository = new System.Windows.Forms.ListView();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.tabPageLocal = new System.Windows.Forms.TabPage();
			this.groupBoxLocal = new System.Windows.Forms.GroupBox();
			this.listViewLocal = new System.Windows.Forms.ListView();
			this.tabPageRepository = new System.Windows.Forms.TabPage();
			this.groupBoxRepository = new System.Windows.Forms.GroupBox();
			this.tabControlScope = new System.Windows.Forms.TabControl();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.contextMenuListView = new System.Windows.Forms.ContextMenu();
			this.tabPageLocal.SuspendLayout();
			this.groupBoxLocal.SuspendLayout();
			this.tabPageRepository.SuspendLayout();
			this.groupBoxRepository.SuspendLayout();
			this.tabControlScope.SuspendLayout();
			this.SuspendLayout();
			// 
			// listViewRepository
			// 
			resources.ApplyResources(this.listViewRepository, "listViewRepository");
			this.listViewRepository.FullRowSelect = true;
			this.listViewRepository.MultiSelect = false;
			this.listViewRepository.Name = "listViewRepository";
			this.toolTip.SetToolTip(this.listViewRepository, resources.GetString("listViewRepository.ToolTip"));
			this.listViewRepository.UseCompatibleStateImageBehavior = false;
			this.listViewRepository.View = System.Windows.Forms.View.Details;
			this.listViewRepository.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
			this.listViewRepository.Resize += new System.EventHandler(this.listViewRepository_Resize);
			this.listViewRepository.SelectedIndexChanged += new System.EventHandler(this.listViewRepository_SelectedIndexChanged);
			this.listViewRepository.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listView_KeyDown);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.toolTip.SetToolTip(this.buttonCancel, resources.GetString("buttonCancel.ToolTip"));
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.toolTip.SetToolTip(this.buttonOK, resources.GetString("buttonOK.ToolTip"));
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// tabPageLocal
			// 
			this.tabPageLocal.Controls.Add(this.groupBoxLocal);
			resources.ApplyResources(this.tabPageLocal, "tabPageLocal");
			this.tabPageLocal.Name = "tabPageLocal";
			this.toolTip.SetToolTip(this.tabPageLocal, resources.GetString("tabPageLocal.ToolTip"));
			// 
			// groupBoxLocal
			// 
			resources.ApplyResources(this.groupBoxLocal, "groupBoxLocal");
			this.groupBoxLocal.Controls.Add(this.listViewLocal);
			this.groupBoxLocal.Name = "groupBoxLocal";
			this.groupBoxLocal.TabStop = false;
			// 
			// listViewLocal
			// 
			resources.ApplyResources(this.listViewLocal, "listViewLocal");
			this.listViewLocal.FullRowSelect = true;
			this.listViewLocal.MultiSelect = false;
			this.listViewLocal.Name = "listViewLocal";
			this.listViewLocal.UseCompatibleStateImageBehavior = false;
			this.listViewLocal.View = System.Windows.Forms.View.Details;
			this.listViewLocal.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
			this.listViewLocal.SelectedIndexChanged += new System.EventHandler(this.listViewLocal_SelectedIndexChanged);
			this.listViewLocal.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listView_KeyDown);
			// 
			// tabPageRepository
			// 
			this.tabPageRepository.Controls.Add(this.groupBoxRepository);
			resources.ApplyResources(this.tabPageRepository, "tabPageRepository");
			this.tabPageRepository.Name = "tabPageRepository";
			this.toolTip.SetToolTip(this.tabPageRepository, resources.GetString("tabPageRepository.ToolTip"));
			// 
			// groupBoxRepository
			// 
			resources.ApplyResources(this.groupBoxRepository, "groupBoxRepository");
			this.groupBoxRepository.Controls.Add(this.listViewRepository);
			this.groupBoxRepository.Name = "groupBoxRepository";
			this.groupBoxRepository.TabStop = false;
			// 
			// tabControlScope
			// 
			resources.ApplyResources(this.tabControlScope, "tabControlScope");
			this.tabControlScope.Controls.Add(this.tabPageLocal);
			this.tabControlScope.Controls.Add(this.tabPageRepository);
			this.tabControlScope.ImageList = this.imageList;
			this.tabControlScope.Name = "tabControlScope";
			this.tabControlScope.SelectedIndex = 0;
			this.tabControlScope.SelectedIndexChanged += new System.EventHandler(this.tabControlScope_SelectedIndexChanged);
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, "");
			this.imageList.Images.SetKeyName(1, "");
			// 
			// ShowReferencingElementsForm
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.tabControlScope);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);  
			this.Name = "ShowReferencingElementsForm";
			this.tabPageLocal.ResumeLayout(false);
			this.groupBoxLocal.ResumeLayout(false);
			this.tabPageRepository.ResumeLayout(false);
			this.groupBoxRepository.ResumeLayout(false);
			this.tabControlScope.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Repository handling...
		/// <summary>
		/// Rebuilds the local list. For a task or subprocess target the rows are the other elements
		/// of the same model whose task or subprocess reference is that very target object; for any
		/// other type the rows are the target's own placements, one per shape.
		/// </summary>
		public void GetLocalReferencingElements (VisioDocumentHelper visioDocumentHelper)
		{
			this.listViewLocal.Items.Clear();

			ArrayList referencingShapes = new ArrayList();
			if (this.targetElement is BPMNTask)
			{
				foreach (BPMNElement element in this.targetElement.ElementModel.Elements)
				{
					if ((element is BPMNTask) && ((BPMNTask) element).HasTaskRef() && (((BPMNTask) element).GetTaskRef() == this.targetElement))
					{
						// Only the first shape of each referencing element is listed, so an
						// element placed twice gives one row.
						referencingShapes.Add(element.PMShapes[0]);
					}
				}
			}
			else if (this.targetElement is BPMNSubProcess)
			{
				foreach (BPMNElement element in this.targetElement.ElementModel.Elements)
				{
					if ((element is BPMNSubProcess) && ((BPMNSubProcess) element).HasSubProcessRef() && (((BPMNSubProcess) element).GetSubProcessRef() == this.targetElement))
					{
						referencingShapes.Add(element.PMShapes[0]);
					}
				}
			}
			else
			{
				// Other element types have no reference attribute to follow, so every shape of the
				// target itself is listed.
				referencingShapes.AddRange(this.targetElement.PMShapes);
			}

			foreach (PMShape shape in referencingShapes)
			{
				// Tag holds the element that buttonOK_Click returns; sub-items give the process
				// level name from the page's logical id and the page name.
				ListViewItem listViewItem = new ListViewItem (((BPMNObject) shape.Element).DisplayText, elementImageList.GetImageIndex(shape.Element));
				listViewItem.SubItems.Add (visioDocumentHelper.GetProcessLevelName(shape.PMPage.LogicalId));
				listViewItem.SubItems.Add (shape.PMPage.Name);
				listViewItem.Tag = shape.Element;
				// The starting shape stays visible but is set italic and grey; UpdateControls
				// reads the grey colour to disable OK for it.
				if (shape == this.targetShape)
				{
					listViewItem.Font = new Font(listViewItem.Font, System.Drawing.FontStyle.Italic);
					listViewItem.ForeColor = Color.Gray;
				}

				this.listViewLocal.Items.Add (listViewItem);
			}
		}

		/// <summary>
		/// Asks the repository for every element that references the target and builds one row per
		/// result. Each row's Tag is a new element of the target's type whose reference attribute
		/// holds "guid;revision", with ";open" added for an open revision: guid G at revision 3,
		/// open, gives "G;3;open".
		/// </summary>
		private void GetRepositoryReferencingElements()
		{
			try
			{
				this.listViewRepository.Items.Clear();

				ListViewItem listViewItem;

				BPMNElement cloneElement;
				BPMNAttribute attribute;
				bool isReference = false;

				Element repositoryElement = new Element();
				ArrayList referencingElementList = repositoryElement.GetReferencingElements(targetElement);
				foreach (ReferencingElement referencingElement in referencingElementList)
				{
					if (referencingElement.ElementName == null || referencingElement.ElementName.Length == 0)
					{
						// Icons come from the target element, since every listed element is
						// created with the target's type.
						listViewItem = new ListViewItem (CoreResourceHelper.Instance.GetStringValue("pm.element.displaytext.unnamed"), elementImageList.GetImageIndex(targetElement));
					}
					else
					{
						listViewItem = new ListViewItem (referencingElement.ElementName, elementImageList.GetImageIndex(targetElement));
					}
					listViewItem.UseItemStyleForSubItems = true;
					listViewItem.SubItems.Add (GetFormResourceString(POSITION_REPOSITORY_TEXT));
					listViewItem.SubItems.Add (referencingElement.DocumentName);
					// Revision text comes from DocumentData, which also receives the open flag.
					listViewItem.SubItems.Add (DocumentData.GetRevisionAsString(new Revision(referencingElement.DocumentRevision), referencingElement.IsOpenRevision));
					listViewItem.SubItems.Add (referencingElement.DocumentVersion);
					listViewItem.SubItems.Add (referencingElement.DocumentAuthor);
					// Short date plus short time in the current culture; column 6 is sorted as a
					// date by the sorter set in the constructor.
					listViewItem.SubItems.Add (referencingElement.ModifiedOn.ToShortDateString() + " " + referencingElement.ModifiedOn.ToShortTimeString());
					listViewItem.SubItems.Add (referencingElement.FolderFullName);
					listViewItem.SubItems.Add (referencingElement.FileName);

					// Tasks and processes get a BPMN_REF attribute; subprocesses write DiagramRef
					// directly; data objects, groups, annotations, lanes and pools get a REF
					// attribute in the isReference step below.
					if (this.targetElement is BPMNTask)
					{
						cloneElement = PelvoLin.ProcessModeler.Core.ObjectModel.BPMNElementFactory.GetInstance().CreateTask();
						string value = referencingElement.DocumentGuid + ";" + referencingElement.DocumentRevision.ToString();
						if (referencingElement.IsOpenRevision) { value += ";open"; }
						SystemDefinedAttribute.CreateByType (SystemDefinedAttribute.AttributeType.BPMN_REF, cloneElement, value);
						isReference = false;
					}
					else if (this.targetElement is BPMNSubProcess)
					{
						cloneElement = PelvoLin.ProcessModeler.Core.ObjectModel.BPMNElementFactory.GetInstance().CreateSubProcess();
						attribute = cloneElement.GetAttributeByName("DiagramRef");
						if (attribute != null)
						{
							// DiagramRef is only written when the created subprocess already has
							// that attribute, and it never gets the ";open" suffix.
							attribute.SetStringAttributeValue (referencingElement.DocumentGuid + ";" + referencingElement.DocumentRevision.ToString());
						}
						isReference = false;
					}
					else if (this.targetElement is BPMNProcess)
					{
						cloneElement = PelvoLin.ProcessModeler.Core.ObjectModel.BPMNElementFactory.GetInstance().CreateProcess();
						string value = referencingElement.DocumentGuid + ";" + referencingElement.DocumentRevision.ToString();
						if (referencingElement.IsOpenRevision) { value += ";open"; }
						SystemDefinedAttribute.CreateByType (SystemDefinedAttribute.AttributeType.BPMN_REF, cloneElement, value);
						isReference = false;
					}
					else if (this.targetElement is BPMNDataObject)
					{
						cloneElement = PelvoLin.ProcessModeler.Core.ObjectModel.BPMNElementFactory.GetInstance().CreateDataObject();
						// isReference true sends this element through the REF attribute step after
						// the type checks.
						isReference = true;
					}
					else if (this.targetElement is BPMNGroup)
					{
						cloneElement = PelvoLin.ProcessModeler.Core.ObjectModel.BPMNElementFactory.GetInstance().CreateGroup();
						isReference = true;
					}
					else if (this.targetElement is BPMNTextAnnotation)
					{
						cloneElement = PelvoLin.ProcessModeler.Core.ObjectModel.BPMNElementFactory.GetInstance().CreateTextAnnotation();
						isReference = true;
					}
					else if (this.targetElement is BPMNLane)
					{
						cloneElement = PelvoLin.ProcessModeler.Core.ObjectModel.BPMNElementFactory.GetInstance().CreateLane();
						isReference = true;
					}
					else if (this.targetElement is BPMNPool)
					{
						cloneElement = PelvoLin.ProcessModeler.Core.ObjectModel.BPMNElementFactory.GetInstance().CreatePool();
						isReference = true;
					}
					else 
					{
						// For any other target type the row built above is dropped, so such
						// targets give an empty repository list.
						continue; 
					}

					if (isReference)
					{
						string value = referencingElement.DocumentGuid + ";" + referencingElement.DocumentRevision.ToString();
						if (referencingElement.IsOpenRevision) { value += ";open"; }
						SystemDefinedAttribute.CreateByType (SystemDefinedAttribute.AttributeType.REF, cloneElement, value);
					}
					// Storing the referencing element's guid as Id lets the caller find that
					// element within the referencing document.
					attribute = cloneElement.GetAttributeByName("Id");
					if (attribute != null)
					{
						attribute.SetStringAttributeValue (referencingElement.ElementGuid);
					}

					listViewItem.Tag = cloneElement;
					this.listViewRepository.Items.Add (listViewItem);
				}
			}
			catch(Exception ex)
			{
				// Logs the message and the full exception, then shows it; rows added before the
				// failure stay in the list.
				PMLogger.Instance.ErrorLog (this.GetType(), ex.Message);
				PMLogger.Instance.DebugLog (ex);
				ExceptionUtil.Instance.ShowException(ex);
			}
		}
		#endregion

		#region EventHandlers ...
		private void menuItemSelect_Click(object sender, System.EventArgs e)
		{
			// Checks the OK button's state so the context menu cannot pick a row that
			// UpdateControls rejects.
			if (this.buttonOK.Enabled)
			{
				buttonOK_Click (sender, e);
			}
		}

		private void listView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Return picks the selected row under the same enabled check as the OK button.
			if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Return)
			{
				if (this.buttonOK.Enabled)
				{
					buttonOK_Click (sender, e);
				}
			}
		}

		/// <summary>
		/// Double-click goes through the same enabled check before selecting.
		/// </summary>
		private void listView_DoubleClick(object sender, System.EventArgs e)
		{
			if (this.buttonOK.Enabled)
			{
				buttonOK_Click (sender, e);
			}
		}

		/// <summary>
		/// The context menu is attached only while exactly one row is selected, so right-clicking
		/// empty space shows no menu.
		/// </summary>
		private void listViewLocal_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.listViewLocal.SelectedItems.Count == 1)
			{
				this.listViewLocal.ContextMenu = this.contextMenuListView;
			}
			else
			{
				this.listViewLocal.ContextMenu = null;
			}

			UpdateControls();
		}

		private void listViewRepository_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.listViewRepository.SelectedItems.Count == 1)
			{
				this.listViewRepository.ContextMenu = this.contextMenuListView;
			}
			else
			{
				this.listViewRepository.ContextMenu = null;
			}

			UpdateControls();
		}

		/// <summary>
		/// The designer gives the button DialogResult.OK; when this handler is reached from the
		/// list or menu handlers, the form closes only if an element was resolved. The two tab
		/// checks exclude each other, so at most one sets the result.
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			this.elementToShow = null;
			if ((this.tabControlScope.SelectedTab == this.tabPageLocal) && (this.listViewLocal.SelectedItems.Count == 1))
			{
				elementToShow = (BPMNElement) this.listViewLocal.SelectedItems[0].Tag;
				this.isRepositoryReference = false;
			}
			if ((this.tabControlScope.SelectedTab == this.tabPageRepository) && (this.listViewRepository.SelectedItems.Count == 1))
			{
				elementToShow = (BPMNElement) this.listViewRepository.SelectedItems[0].Tag;
				this.isRepositoryReference = true;
			}

			if (this.elementToShow != null)
			{
				this.DialogResult = DialogResult.OK;
			}
		}

		private void listViewRepository_Resize(object sender, System.EventArgs e)
		{
			// The width minus 20 pixels is split into 31 units (4+3+4+2+2+4+4+4+4), with each unit
			// at least 25 pixels. At width 950 the unit is 30, so column 0 gets 120 and column 3
			// gets 60. At width 640 the unit would be 20 but is raised to 25, and the columns
			// overflow into a scrollbar. Requires all nine columns to exist.
			double sum = ((this.listViewRepository.Width - 20) / 31.0);
			if (sum < 25) { sum = 25; }
			this.listViewRepository.Columns[0].Width = (int) (4 * sum);
			this.listViewRepository.Columns[1].Width = (int) (3 * sum);
			this.listViewRepository.Columns[2].Width = (int) (4 * sum);
			this.listViewRepository.Columns[3].Width = (int) (2 * sum);
			this.listViewRepository.Columns[4].Width = (int) (2 * sum);
			this.listViewRepository.Columns[5].Width = (int) (4 * sum);
			this.listViewRepository.Columns[6].Width = (int) (4 * sum);
			this.listViewRepository.Columns[7].Width = (int) (4 * sum);
			this.listViewRepository.Columns[8].Width = (int) (4 * sum);
		}

		private void tabControlScope_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The first switch to the repository tab runs the query; later switches reuse the
			// rows.
			if (this.tabControlScope.SelectedTab == this.tabPageRepository)
			{
				LoadRepositoryReferencing();
			}
			UpdateControls();
		}

		/// <summary>
		/// The flag is set even when the query failed inside GetRepositoryReferencingElements, so a
		/// failed load is not retried until SetTargetElement resets it.
		/// </summary>
		private void LoadRepositoryReferencing()
		{
			if (!loadedRepositoryReferencing)
			{
				GetRepositoryReferencingElements();
				loadedRepositoryReferencing = true;
			}
		}
		#endregion
	}
}
