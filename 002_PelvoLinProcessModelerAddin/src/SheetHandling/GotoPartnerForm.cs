/*
 * Shows the other events that share the current event's link ID and lets the user pick one to
 * select on the Visio drawing. The constructor sets up the list's columns and image lists and
 * disables OK. SetEvent must then be called to fill the list from the document's element model. A
 * single selection enables OK. OK, a double-click or the Enter key selects the chosen event's
 * first shape in Visio and closes the dialog with an OK result.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.ImageLists;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.Util;

#endregion

namespace PelvoLin.ProcessModeler.Addin.SheetHandling
{
	/// <summary>
	/// Summary description for GotoPartnerForm.
	/// </summary>
	public class GotoPartnerForm : System.Windows.Forms.Form, ILocalizableForm
	{
		/// <summary>ListView mit den gelinkten Elementen.</summary>
		private System.Windows.Forms.ListView listViewPartners;
		/// <summary>Spalte des Partner-Listview.</summary>
		private System.Windows.Forms.ColumnHeader columnHeader1;
		/// <summary>Gruppe für die Partner-Liste.</summary>
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>Container für die Partnerliste.</summary>
		private System.Windows.Forms.Panel panelCenter;
		/// <summary>OK-Knopf.</summary>
		private System.Windows.Forms.Button buttonOK;
		/// <summary>Container für OK- und Abbruch-Knopf.</summary>
		private System.Windows.Forms.Panel panelButtons;
		/// <summary>Hilfe-Knopf.</summary>
		private System.Windows.Forms.Button buttonHelp;
		/// <summary>Abbruch-Knopf.</summary>
		private System.Windows.Forms.Button buttonCancel;
	
		/// <summary>Designer.</summary>
		private System.ComponentModel.IContainer components;
		/// <summary>Icons für die Liste.</summary>
		private ImageList linkImages;

		/// <summary>Die Visio-Dokumentenklasse.</summary>
		VisioDocument visioDocument;

		/// <summary>Ereignisform, für die die LinkIDs im Formular angezeigt werden sollen.</summary>
		PMShape pmShape;

		/// <summary>Bilder für Elementtypen in Aktivitäts-Liste.</summary>
		BPMNElementImageList  elementImageList = new BPMNElementImageList();
			
		/// <summary>Konstruktor.</summary>
		public GotoPartnerForm(VisioDocument visioDocument)
		{
			// Kept because both SetEvent and the OK handler look up elements and shapes through
			// this document.
			this.visioDocument = visioDocument;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			IconHelper.Instance.HandleEditionSensitivity(this);

			FormHelper.Instance.LocalizeResources(this,
				System.Reflection.Assembly.GetExecutingAssembly());

			// SortOrder.None keeps the rows in the order SetEvent adds them, even though a sorter
			// is attached.
			listViewPartners.View = View.Details;
			listViewPartners.Sorting = SortOrder.None;
			listViewPartners.ListViewItemSorter = new ListViewItemSorter(listViewPartners);
			// SmallImageList supplies the link-direction icon and StateImageList the element-type
			// icon, so each row shows two images.
			listViewPartners.SmallImageList = linkImages;
			listViewPartners.StateImageList = elementImageList.ImageList;
			// The designer's single column is replaced by three columns: type, element and sheet.
			listViewPartners.Columns.Clear();
			listViewPartners.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pm.gotopartner.form.column.type"), 40, HorizontalAlignment.Left);
			listViewPartners.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pm.gotopartner.form.column.element"), 190, HorizontalAlignment.Left);
			listViewPartners.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pm.gotopartner.form.column.sheet"), 170, HorizontalAlignment.Left);

			//no selection made so far so disable OK
			buttonOK.Enabled = false;
		}

		#region ILocalizableForm Member

		/// <summary>
		/// Resourcen-Base-Name für Sprachressourcen von Formular und Unterelementen.
		/// </summary>
		public string ResourceManagerBaseName
		{
			get
			{
				return "PelvoLin.ProcessModeler.Addin.SheetHandling.Resources.GotoPartnerForm";
			}
		}

		#endregion


		#region Components

		/// <summary>
		/// Designer.
		/// </summary>
		public IContainer Components
		{
			get
			{
				return components;
			}
		}

		#endregion


		#region Public Methods

		/// <summary>
		/// Baut die Liste der Partner-Elemente aus der übergebenden Ereignis-Form auf.
		/// </summary>
		/// <param name="pmShape">Ereignis-Form</param>
		public void SetEvent(PMShape pmShape)
		{
			// SetEvent only adds rows and never clears the list, so calling it twice on the same
			// form repeats the entries.
			this.pmShape = pmShape;

			//list the pmshapes with the given link id (first one will be this pmshape)
			ListViewItem item;
			// The shape's element must be a BPMNEvent, or the cast throws before any row is added.
			foreach (BPMNEvent bpmnEvent in visioDocument.ElementModel.GetEventsByLinkId(((BPMNEvent)this.pmShape.Element).GetLinkID()))
			{
				// The event itself is returned among those with its link ID, so it is skipped by
				// reference comparison and only partners are listed.
				if ( bpmnEvent != pmShape.Element )
				{
					if ( bpmnEvent.IsSourceLink() )
					{
						// The three image indexes point into linkImages: 2 for a source link, 1
						// for a target link and 0 for anything else.
						item = new ListViewItem("", 2);
					}
					else if ( bpmnEvent.IsTargetLink() )
					{
						item = new ListViewItem("", 1);
					}
					else
					{
						item = new ListViewItem("", 0);
					}

					// The state image comes from the element image list, so the row also shows the
					// event's element type.
					item.StateImageIndex = elementImageList.GetImageIndex(bpmnEvent);
					// Without this, the row's own style would override the font and color set on
					// the subitems below.
					item.UseItemStyleForSubItems = false;				
					item.SubItems.Add(bpmnEvent.DisplayText);
					item.SubItems[1].Font = new Font(item.SubItems[1].Font, FontStyle.Regular);
					item.SubItems[1].ForeColor = Color.Black;
					// The sheet column uses the page that holds the event's first shape, so the
					// event needs at least one shape.
					item.SubItems.Add(((Microsoft.Office.Interop.Visio.Shape) bpmnEvent.Shapes[0]).ContainingPage.Name);
					// The event is stored in Tag so the OK handler can read it back from the
					// selected row.
					item.Tag = bpmnEvent;
					listViewPartners.Items.Add(item);
				}
			}
		}

		#endregion


		#region Protected Methods

		/// <summary>
		/// Räumt nicht mehr benötigte Resourcen auf.
		/// </summary>
		/// <param name="disposing">true, wenn alle managed Resourcen freigegeben werden sollen.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
					// The element image list is disposed together with the designer container,
					// because the form created it itself.
					elementImageList.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GotoPartnerForm));
			this.panelButtons = new System.Windows.Forms.Panel();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.linkImages = new System.Windows.Forms.ImageList(this.components);
			this.panelCenter = new System.Windows.Forms.Panel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.listViewPartners = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.panelButtons.SuspendLayout();
			this.panelCenter.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			//
			//panelButtons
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
			//buttonHelp
			//
			this.buttonHelp.AccessibleDescription = null;
			this.buttonHelp.AccessibleName = null;
			resources.ApplyResources(this.buttonHelp, "buttonHelp");
			this.buttonHelp.BackgroundImage = null;
			this.buttonHelp.Font = null;
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			//
			//buttonCancel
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
			//buttonOK
			//
			this.buttonOK.AccessibleDescription = null;
			this.buttonOK.AccessibleName = null;
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.BackgroundImage = null;
			this.buttonOK.Font = null;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			//
			//linkImages
			//
			this.linkImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("linkImages.ImageStream")));
			this.linkImages.TransparentColor = System.Drawing.Color.Transparent;
			this.linkImages.Images.SetKeyName(0, "");
			this.linkImages.Images.SetKeyName(1, "");
			this.linkImages.Images.SetKeyName(2, "");
			//
			//panelCenter
			//
			this.panelCenter.AccessibleDescription = null;
			this.panelCenter.AccessibleName = null;
			resources.ApplyResources(this.panelCenter, "panelCenter");
			this.panelCenter.BackgroundImage = null;
			this.panelCenter.Controls.Add(this.groupBox1);
			this.panelCenter.Font = null;
			this.panelCenter.Name = "panelCenter";
			//
			//groupBox1
			//
			this.groupBox1.AccessibleDescription = null;
			this.groupBox1.AccessibleName = null;
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.BackgroundImage = null;
			this.groupBox1.Controls.Add(this.listViewPartners);
			this.groupBox1.Font = null;
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			//
			//listViewPartners
			//
			this.listViewPartners.AccessibleDescription = null;
			this.listViewPartners.AccessibleName = null;
			resources.ApplyResources(this.listViewPartners, "listViewPartners");
			this.listViewPartners.BackgroundImage = null;
			this.listViewPartners.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
						this.columnHeader1});
			this.listViewPartners.Font = null;
			this.listViewPartners.FullRowSelect = true;
			this.listViewPartners.MultiSelect = false;
			this.listViewPartners.Name = "listViewPartners";
			this.listViewPartners.UseCompatibleStateImageBehavior = false;
			this.listViewPartners.DoubleClick += new System.EventHandler(this.listViewPartners_DoubleClick);
			this.listViewPartners.SelectedIndexChanged += new System.EventHandler(this.listViewPartners_SelectedIndexChanged);
			this.listViewPartners.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewPartners_KeyDown);
			//
			//columnHeader1
			//
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			//
			//GotoPartnerForm
			//
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.panelCenter);
			this.Controls.Add(this.panelButtons);
			this.Font = null;
			this.Name = "GotoPartnerForm";
			this.panelButtons.ResumeLayout(false);
			this.panelCenter.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion


		#region EventHandlers

		/// <summary>
		/// Wird im Erfolgsfall ausgeführt.
		/// 
		/// Wählt das Element in der Visio-Zeichenfläche aus
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Double-click and Enter reach this handler only when OK is enabled, but a direct
			// click is still checked for an empty selection.
			if (listViewPartners.SelectedItems == null || listViewPartners.SelectedItems.Count == 0)
			{
				return;
			}
			BPMNEvent selectedEvent = (BPMNEvent) listViewPartners.SelectedItems[0].Tag;
			visioDocument.VisioDocumentHelper.SelectShape((Microsoft.Office.Interop.Visio.Shape) selectedEvent.Shapes[0], true);
			// Setting DialogResult on a modal form closes it and returns OK to the caller.
			DialogResult = DialogResult.OK;

		}

		/// <summary>
		/// Wird im Abbruchfall ausgeführt.
		///
		/// Beendet den Dialog.
		/// </summary>
		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// EventHandler für Klick auf Hilfe-Knopf.
		/// </summary>
		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			VisioDocumentHelper.ShowHelpTopic(20600);
		}

		/// <summary>
		/// Wird ausgeführt, wenn die Auswahl verändert wird.
		///
		/// Es wird geprüft, ob die Grösse der Auswahlliste gleich 0 ist.
		/// Falls ja, wird OK gesperrt, falls nein, wird OK freigegeben.
		/// </summary>
		private void listViewPartners_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// MultiSelect is off, so the count is 0 or 1, and OK follows whether a row is
			// selected.
			buttonOK.Enabled = (listViewPartners.SelectedItems.Count == 1);
		}

		/// <summary>
		/// EventHandler für Doppelklick
		/// </summary>
		private void listViewPartners_DoubleClick(object sender, System.EventArgs e)
		{
			if (buttonOK.Enabled)
			{
				buttonOK_Click(sender, e);
			}
		}

		/// <summary>
		/// EventHandler für Tipp-Aktivität in der ListView.
		/// </summary>
		private void listViewPartners_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Keys.Enter and Keys.Return have the same value, so this condition is true exactly
			// when that one key is pressed.
			if (e.KeyCode == Keys.Enter & e.KeyCode == Keys.Return)
			{
				if (buttonOK.Enabled)
				{
					buttonOK_Click(sender, e);
				}
			}
		}

		#endregion
	}
}
