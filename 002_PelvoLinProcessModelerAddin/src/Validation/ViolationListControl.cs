/*
 * Shows validation results as a sortable details list with code, element type, element name and
 * message columns. AddSyntaxViolations rebuilds the whole list on each call: it picks the image
 * lists, adds one row per visible violation, recounts the errors, warnings and infos, and sorts
 * the rows. ViolationProvider should be set before violations are added, because IsRepositoryOwner
 * reads its Type for any owner that is a BPMNElement. Column widths are recomputed on resize, when
 * the custom view is toggled, and when adding rows changes the client width. A right-click context
 * menu collects items from CreateContextMenu subscribers and appends a help entry.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Validation;

namespace PelvoLin.ProcessModeler.Addin.Validation
{
	public class ViolationListControl : System.Windows.Forms.UserControl, ILocalizableForm
	{
		#region Form components
		
		private System.Windows.Forms.ListView violationList;
		private System.Windows.Forms.ColumnHeader columnViolationCode;
		private System.Windows.Forms.ColumnHeader columnElementType;
		private System.Windows.Forms.ColumnHeader columnElementName;
		private System.Windows.Forms.ColumnHeader columnMessage;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.ImageList severityImages;
		private System.Windows.Forms.ImageList validationGroupImages;
		#endregion
		
		private System.ComponentModel.IContainer components;
		
		/// <summary>
		/// Per-severity counts from the last AddSyntaxViolations call. HIDDEN violations are never
		/// counted.
		/// </summary>
		private int errors;
		private int warnings;
		private int infos;
		
		private FormResourceManager formResourceManager;
		
		private IViolationProvider violationProvider;
		
		//Contextmenu
		const string CONTEXTMENU_HELP = "contextmenu.help";
	
		public event CreateContextMenuEventHandler CreateContextMenu;
		
		/// <summary>
		/// In the custom view, HIDDEN violations are listed and the element type and name columns
		/// are collapsed to zero width.
		/// </summary>
		public bool customViolationView = false;
		
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if(components != null){
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Designer generated code
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PelvoLin.ProcessModeler.Addin.Validation.ViolationListControl));
			this.violationList = new System.Windows.Forms.ListView();
			this.columnViolationCode = new System.Windows.Forms.ColumnHeader();
			this.columnElementType = new System.Windows.Forms.ColumnHeader();
			this.columnElementName = new System.Windows.Forms.ColumnHeader();
			this.columnMessage = new System.Windows.Forms.ColumnHeader();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.severityImages = new System.Windows.Forms.ImageList(this.components);
			this.validationGroupImages = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// violationList
			// 
			this.violationList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
									this.columnViolationCode,
									this.columnElementType,
									this.columnElementName,
									this.columnMessage});
			resources.ApplyResources(this.violationList, "violationList");
			this.violationList.FullRowSelect = true;
			this.violationList.HideSelection = false;
			this.violationList.Name = "violationList";
			this.violationList.UseCompatibleStateImageBehavior = false;
			this.violationList.View = System.Windows.Forms.View.Details;
			this.violationList.DoubleClick += new System.EventHandler(this.violationList_DoubleClick);
			this.violationList.MouseUp += new System.Windows.Forms.MouseEventHandler(this.violationList_MouseUp);
			this.violationList.MouseMove += new System.Windows.Forms.MouseEventHandler(this.violationList_MouseMove);
			this.violationList.KeyUp += new System.Windows.Forms.KeyEventHandler(this.violationList_KeyUp);
			// 
			// columnViolationCode
			// 
			resources.ApplyResources(this.columnViolationCode, "columnViolationCode");
			// 
			// columnElementType
			// 
			resources.ApplyResources(this.columnElementType, "columnElementType");
			// 
			// columnElementName
			// 
			resources.ApplyResources(this.columnElementName, "columnElementName");
			// 
			// columnMessage
			// 
			resources.ApplyResources(this.columnMessage, "columnMessage");
			// 
			// severityImages
			// 
			this.severityImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("severityImages.ImageStream")));
			this.severityImages.TransparentColor = System.Drawing.Color.Transparent;
			this.severityImages.Images.SetKeyName(0, "");
			this.severityImages.Images.SetKeyName(1, "");
			this.severityImages.Images.SetKeyName(2, "");
			this.severityImages.Images.SetKeyName(3, "");
			this.severityImages.Images.SetKeyName(4, "");
			this.severityImages.Images.SetKeyName(5, "");
			this.severityImages.Images.SetKeyName(6, "hidden.ico");
			this.severityImages.Images.SetKeyName(7, "hidden_repository.ico");
			// 
			// validationGroupImages
			// 
			this.validationGroupImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("validationGroupImages.ImageStream")));
			this.validationGroupImages.TransparentColor = System.Drawing.Color.Transparent;
			this.validationGroupImages.Images.SetKeyName(0, "BPMNValidator.ico");
			this.validationGroupImages.Images.SetKeyName(1, "BPEL11Validator.ico");
			this.validationGroupImages.Images.SetKeyName(2, "BPEL20Validator.ico");
			this.validationGroupImages.Images.SetKeyName(3, "XPDL10Validator.ico");
			this.validationGroupImages.Images.SetKeyName(4, "XPDL20Validator.ico");
			this.validationGroupImages.Images.SetKeyName(5, "XLANGSValidator.ico");
			this.validationGroupImages.Images.SetKeyName(6, "simulation.ICO");
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.violationList);
			this.Name = "ViolationListControl";
			this.Resize += new System.EventHandler(this.ViolationListControl_Resize);
			this.ResumeLayout(false);
		}
		#endregion
		
		public ViolationListControl()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
			// Keeps the manager returned by localization so GetResourceString can look up the
			// context-menu text later.
			this.formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());
			this.violationList.ListViewItemSorter = new PelvoLin.ProcessModeler.Addin.Util.ListViewItemSorter(this.violationList);
			this.UpdateColumnSize();
		}
		
		public string ResourceManagerBaseName {
			get {
				return "PelvoLin.ProcessModeler.Addin.Validation.Resources.ViolationListControl";
			}
		}
		
		public IContainer Components {
			get { return components; }
		}
		
		public string GetResourceString(string key)
		{
			return  this.formResourceManager.GetString(key);
		}
		
		public IViolationProvider ViolationProvider {
			set {
				violationProvider = value;
			}
			
			get {
				return violationProvider;
			}
		}
		
		public int Errors {
			get {
				return errors;
			}
		}

		public int Warnings {
			get {
				return warnings;
			}
		}
		
		public int Infos {
			get {
				return infos;
			}
		}
		
		public bool CustomViolationView {
			get { return customViolationView; }
			set {
				if(customViolationView != value) {
					this.customViolationView = value;
					UpdateColumnSize();
				}
			}
		}
		
		/// <summary>
		/// Gives the code column, and in the normal view the type and name columns too, a tenth of
		/// the client width each. The message column takes the rest. At 500 px this gives 50, 50,
		/// 50 and 350; in the custom view it gives 50, 0, 0 and 250, because five shares are
		/// subtracted.
		/// </summary>
		public void UpdateColumnSize()
		{
			if (this.violationList.Columns.Count > 0){
				int width = (int)(this.violationList.ClientSize.Width * 0.1);
				this.violationList.Columns[0].Width = width;
				this.violationList.Columns[1].Width = this.customViolationView ? 0 : width;
				this.violationList.Columns[2].Width = this.customViolationView ? 0 : width;
				this.violationList.Columns[3].Width = this.violationList.ClientSize.Width - (this.customViolationView ? 5 : 3) * width; // almost exact size
			}
		}
		
		/// <summary>
		///  Returns the selected SyntaxViolation, null if none is selected
		/// </summary>
		public SyntaxViolation SelectedViolation {
			get {
				if (violationList.SelectedItems.Count > 0 && violationList.SelectedItems[0].Tag is SyntaxViolation) {
					return (SyntaxViolation)violationList.SelectedItems[0].Tag;
				} else {
					return null;
				}
			}
		}
		
		public void AddSyntaxViolations(ICollection violations)
		{
			this.violationList.SuspendLayout();
			// Counters are reset because each call replaces all rows rather than adding to them.
			this.infos = this.warnings = this.errors = 0;
			
			int listViewWidth = this.violationList.ClientSize.Width;
	
			this.violationList.Items.Clear();
			
			// Need to use image state list?
			bool useImageStateList = false;
			// If any violation comes from a group other than BPMN or BPMN11, the group icon
			// becomes the main image and severity moves to the state image. An empty collection
			// keeps the severity-only layout.
			foreach(PelvoLin.ProcessModeler.Core.Validation.SyntaxViolation violation in violations) {
				if(violation.ValidationGroup != ValidationGroup.BPMN &&
					violation.ValidationGroup != ValidationGroup.BPMN11) {
					useImageStateList = true;
					break;
				}
			}
		
			if(useImageStateList) {
				this.violationList.SmallImageList = this.validationGroupImages;
				this.violationList.StateImageList = this.severityImages;
			} else {
				this.violationList.SmallImageList = this.severityImages;
				this.violationList.StateImageList = null;
			}
			
			foreach(PelvoLin.ProcessModeler.Core.Validation.SyntaxViolation violation in violations) {
				// HIDDEN violations get a row only in the custom view.
				if(customViolationView || violation.Severity != PelvoLin.ProcessModeler.Core.Validation.SyntaxViolation.TSeverity.HIDDEN) {
					ListViewItem item = new ListViewItem(violation.CodeAsString);
					item.Tag = violation;
					if(useImageStateList) {
						item.ImageIndex = ValidationGroupToIconIndex(violation.ValidationGroup);
						item.StateImageIndex = SeverityToIconIndex(violation);
					} else {
						item.ImageIndex = SeverityToIconIndex(violation);
					}
					
					if(violation.Owner != null) {
						item.SubItems.Add(violation.Owner.LocalizedName);
						
						string displayText = violation.Owner.DisplayText;
						// For a repository owner, the export diagram reference is appended in
						// parentheses after the element's text.
						if(IsRepositoryOwner(violation)) {
							displayText = displayText + " (" + ((PelvoLin.ProcessModeler.Core.ObjectModel.BPMNElement)violation.Owner).ExportDiagramRef.DisplayText + ")";
						}

						if(violation.Owner.IsUnnamed()) {
							// Turning off the item style is needed, or the gray italic style of
							// the name subitem would be ignored.
							item.UseItemStyleForSubItems = false;
							item.SubItems.Add(displayText, Color.Gray, item.BackColor, new Font(item.Font, FontStyle.Italic));
						} else {
							item.SubItems.Add(displayText);
						}
					} else {
						item.SubItems.Add(string.Empty);
						item.SubItems.Add(string.Empty);
					}
			
					item.SubItems.Add(violation.Message);
					this.violationList.Items.Add(item);

					// HIDDEN rows shown in the custom view fall to the default case and change no
					// counter.
					switch(violation.Severity) {
						case PelvoLin.ProcessModeler.Core.Validation.SyntaxViolation.TSeverity.INFO: 
							this.infos++;
							break;
						case PelvoLin.ProcessModeler.Core.Validation.SyntaxViolation.TSeverity.WARNING: 
							this.warnings++;
							break;
						case PelvoLin.ProcessModeler.Core.Validation.SyntaxViolation.TSeverity.ERROR:      
							this.errors++;
							break;
						default: // HIDDEN ignored
							break;
					}					
				}
			}

			// sort items
			this.violationList.Sort();
			
			//Update the column size with scrollbar (no horizontal scrolling allowed)
			if (listViewWidth != this.violationList.ClientSize.Width){
				UpdateColumnSize();
			}
			this.violationList.ResumeLayout();
		}

		/// <summary>
		/// Indices follow the key order of validationGroupImages, and both BPMN groups share index
		/// 0. An unlisted group gives -1.
		/// </summary>
		private static int ValidationGroupToIconIndex(PelvoLin.ProcessModeler.Core.Validation.ValidationGroup validationGroup)
		{
			switch(validationGroup) {
				case PelvoLin.ProcessModeler.Core.Validation.ValidationGroup.BPMN: 			return 0;
				case PelvoLin.ProcessModeler.Core.Validation.ValidationGroup.BPMN11: 		return 0;
				case PelvoLin.ProcessModeler.Core.Validation.ValidationGroup.BPEL11:		    return 1;
				case PelvoLin.ProcessModeler.Core.Validation.ValidationGroup.BPEL20:  	    return 2;
				case PelvoLin.ProcessModeler.Core.Validation.ValidationGroup.XPDL10:  	    return 3;
				case PelvoLin.ProcessModeler.Core.Validation.ValidationGroup.XPDL20:  		return 4;
				case PelvoLin.ProcessModeler.Core.Validation.ValidationGroup.XLANGS:			return 5;
				case PelvoLin.ProcessModeler.Core.Validation.ValidationGroup.SIMULATION:		return 6;
			}
			return -1;
		}
		
		/// <summary>
		/// Indices follow the key order of severityImages. Each severity has an even index for
		/// ordinary owners and the next odd index for repository owners, for example WARNING gives
		/// 2 or 3.
		/// </summary>
		private int SeverityToIconIndex(PelvoLin.ProcessModeler.Core.Validation.SyntaxViolation syntaxViolation)
		{
			switch(syntaxViolation.Severity) {
				case PelvoLin.ProcessModeler.Core.Validation.SyntaxViolation.TSeverity.ERROR	: if(!IsRepositoryOwner(syntaxViolation)) return 0; return 1;
				case PelvoLin.ProcessModeler.Core.Validation.SyntaxViolation.TSeverity.WARNING: if(!IsRepositoryOwner(syntaxViolation)) return 2; return 3;
				case PelvoLin.ProcessModeler.Core.Validation.SyntaxViolation.TSeverity.INFO	: if(!IsRepositoryOwner(syntaxViolation)) return 4; return 5;
				case PelvoLin.ProcessModeler.Core.Validation.SyntaxViolation.TSeverity.HIDDEN	: if(!IsRepositoryOwner(syntaxViolation)) return 6; return 7;
			}
			return -1;
		}

		/// <summary>
		/// True only for a non-null violation whose owner is a BPMNElement with an export diagram
		/// reference, while the provider is of Export type.
		/// </summary>
		public bool IsRepositoryOwner(PelvoLin.ProcessModeler.Core.Validation.SyntaxViolation violation) 
		{
			return violation != null && violation.Owner is PelvoLin.ProcessModeler.Core.ObjectModel.BPMNElement 
						&& violationProvider.Type == PelvoLin.ProcessModeler.Addin.Validation.ViolationProviderType.Export
						&& ((PelvoLin.ProcessModeler.Core.ObjectModel.BPMNElement)violation.Owner).ExportDiagramRef != null;
		}

		/// <summary>
		/// The tooltip shows the hovered violation's Action and is reset only when the text
		/// changes. Every row's Tag holds a SyntaxViolation, because rows are only created in
		/// AddSyntaxViolations.
		/// </summary>
		private void violationList_MouseMove(object sender, MouseEventArgs e)
		{
			ListViewItem item = this.violationList.GetItemAt(e.X, e.Y);
			if (item != null) {
				string tooltip = ((PelvoLin.ProcessModeler.Core.Validation.SyntaxViolation)item.Tag).Action;
				if(!tooltip.Equals(this.toolTip.GetToolTip(this.violationList))) {
					this.toolTip.SetToolTip(this.violationList, tooltip);
				}
			} else {
				this.toolTip.SetToolTip(this.violationList, "");
			}
		}

		void violationList_MouseUp(object sender, MouseEventArgs e)
		{
			// Context Menu
			if (e.Button == MouseButtons.Right && e.Clicks == 1 && this.violationList.GetItemAt(e.X, e.Y) != null) {
				ContextMenu contextMenu = new ContextMenu();
				// generate context menu MenuItems
				if (this.CreateContextMenu != null) { 
					this.CreateContextMenu(contextMenu); 
				}
				
				// add own menuItems
				//Add Help MenuItem
				MenuItem contextHelp = new MenuItem();
				contextHelp.Click += new System.EventHandler(this.violationList_Help_Click);
				contextHelp.Text = GetResourceString(CONTEXTMENU_HELP);		
				contextMenu.MenuItems.Add(contextHelp);
				
				contextMenu.Show(this.violationList, new Point(e.X, e.Y));
			}
		}
		
		/// <summary>
		/// Opens the help topic of the first selected violation; with no selection nothing happens.
		/// </summary>
		void violationList_Help_Click (object sender, EventArgs e) 
		{
			ListView.SelectedListViewItemCollection items = this.violationList.SelectedItems;
			if (items.Count > 0) {
				PelvoLin.ProcessModeler.Core.Validation.SyntaxViolation violation = (PelvoLin.ProcessModeler.Core.Validation.SyntaxViolation)items[0].Tag;
			  	VisioDocumentHelper.ShowHelpTopic(violation.ContextHelp);
			}
		}

		void violationList_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape) {
				ParentForm.Close();
			}
		}
		
		void ViolationListControl_Resize(object sender, System.EventArgs e)
		{
			this.UpdateColumnSize();
		}
		
		void violationList_DoubleClick(object sender, System.EventArgs e)
		{
			// Re-raises the list's double-click as this control's own DoubleClick, so hosts
			// subscribe on the control rather than on the inner ListView.
			OnDoubleClick(e);
		}
	}
}
