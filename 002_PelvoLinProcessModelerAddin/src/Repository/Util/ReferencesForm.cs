/*
 * Builds a dialog that lists the repository references of a Visio document and lets the user pick
 * which ones to store. The constructor creates one ReferenceControl per reference, from the
 * diagram and then from each element. UpdateList places the controls that pass the three type
 * checkboxes into a vertical stack in panelReferences, and it runs again whenever a checkbox
 * changes. Clicks select rows: Ctrl toggles one row and Shift selects a range. Checking a selected
 * row applies the same check to every selected row. OK stores the checked rows that are shown,
 * while UpdateReferences stores every shown row.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.ImageLists;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util{
	/// <summary>
	/// Dialog for presenting the user the different references that can be selected.
	/// </summary>
	public class ReferencesForm : Form, ILocalizableForm{

		#region variable declarations

		private Button helpButton;
		private Button cancelButton;
		private Button okButton;
		/// <summary>
		/// The required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panelReferences;
		private System.Windows.Forms.ToolTip toolTip;
		private Label labelReferencing;
		private Label labelNewRevision;
		private CheckBox checkBoxBpmn;
		private CheckBox checkBoxIdentical;
		private CheckBox checkBoxRelDoc;
		private Label labelAttribute;
		private Label labelDocument;
		private Label labeRefersTo;
		private Label labelElement;
		private Label labelRepositoryReference;

		private GroupBox groupBox;
		private Label label2;
		private Label labelRevision;
		private Panel panelHeader;
		private Label labelHeader;
		private Panel panelMain;

		/// <summary>
		/// Supplies the diagram and elements that references are made from, and receives the
		/// references that are stored.
		/// </summary>
		private VisioDocument visioDocument;

		private BPMNElementImageList elementImageList = new BPMNElementImageList();

		private FormResourceManager formResourceManager;
		/// <summary>
		/// Kept in one field so that UpdateList detaches the same handler instance it attached
		/// earlier.
		/// </summary>
		private EventHandler referencesControlSizeChangedEventHandler;

		/// <summary>
		/// Holds every ReferenceControl built, in creation order, including hidden ones; UpdateList
		/// shows a filtered subset of it.
		/// </summary>
		private ArrayList referenceControls = new ArrayList();

		/// <summary>
		/// Anchor for Shift range selection; UpdateList resets it to the first shown row.
		/// </summary>
		private ReferenceControl lastSelectedReferenceControl;


		#endregion

		/// <summary>
		/// Order matters: InitReferences needs visioDocument, and UpdateList needs the panel and
		/// checkboxes from InitializeComponent plus the size handler created just before it.
		/// </summary>
		public ReferencesForm(VisioDocument visioDocument){

			this.visioDocument = visioDocument;

			InitializeComponent();

			IconHelper.Instance.HandleEditionSensitivity(this);

			// Localize the controls of this Form, using the specific ResourceFile
			formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());

			referencesControlSizeChangedEventHandler = new EventHandler(referencesControl_SizeChanged);

			InitReferences();
			UpdateList();
		}

		/// <summary>
		/// The references are still built and laid out; only the form's visibility changes.
		/// </summary>
		public ReferencesForm(bool invisible, VisioDocument visioDocument):this(visioDocument){
			if (invisible)
				Visible = false;
		}

		#region interface implementations

		public string ResourceManagerBaseName{
			get{
				return "PelvoLin.ProcessModeler.Addin.Repository.Util.Resources.ReferencesForm";
			}
		}

		public System.ComponentModel.IContainer Components{
			get{
				return components;
			}
		}

		/// <summary>
		/// Gives an empty string when no resource manager was obtained during localization.
		/// </summary>
		public string GetFormResourceString(string key){
			if (formResourceManager != null)
				return formResourceManager.GetStringValueOrNull(key);
			return "";
		}

		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ){
			if( disposing ){
				if ( components != null )
					components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// This is very important. Don't edit this manually.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReferencesForm));
			this.helpButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.panelReferences = new System.Windows.Forms.Panel();
			this.labelDocument = new System.Windows.Forms.Label();
			this.labeRefersTo = new System.Windows.Forms.Label();
			this.labelAttribute = new System.Windows.Forms.Label();
			this.labelElement = new System.Windows.Forms.Label();
			this.labelNewRevision = new System.Windows.Forms.Label();
			this.labelRepositoryReference = new System.Windows.Forms.Label();
			this.labelReferencing = new System.Windows.Forms.Label();
			this.checkBoxBpmn = new System.Windows.Forms.CheckBox();
			this.checkBoxIdentical = new System.Windows.Forms.CheckBox();
			this.checkBoxRelDoc = new System.Windows.Forms.CheckBox();
			this.panelMain = new System.Windows.Forms.Panel();
			this.panelHeader = new System.Windows.Forms.Panel();
			this.labelRevision = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.labelHeader = new System.Windows.Forms.Label();
			this.groupBox = new System.Windows.Forms.GroupBox();
			this.panelMain.SuspendLayout();
			this.panelHeader.SuspendLayout();
			this.groupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// helpButton
			// 
			this.helpButton.AccessibleDescription = null;
			this.helpButton.AccessibleName = null;
			resources.ApplyResources(this.helpButton, "helpButton");
			this.helpButton.BackgroundImage = null;
			this.helpButton.Font = null;
			this.helpButton.Name = "helpButton";
			this.toolTip.SetToolTip(this.helpButton, resources.GetString("helpButton.ToolTip"));
			this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.AccessibleDescription = null;
			this.cancelButton.AccessibleName = null;
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.BackgroundImage = null;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Font = null;
			this.cancelButton.Name = "cancelButton";
			this.toolTip.SetToolTip(this.cancelButton, resources.GetString("cancelButton.ToolTip"));
			// 
			// okButton
			// 
			this.okButton.AccessibleDescription = null;
			this.okButton.AccessibleName = null;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.BackgroundImage = null;
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Font = null;
			this.okButton.Name = "okButton";
			this.toolTip.SetToolTip(this.okButton, resources.GetString("okButton.ToolTip"));
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// toolTip
			// 
			this.toolTip.ShowAlways = true;
			// 
			// panelReferences
			// 
			this.panelReferences.AccessibleDescription = null;
			this.panelReferences.AccessibleName = null;
			resources.ApplyResources(this.panelReferences, "panelReferences");
			this.panelReferences.BackColor = System.Drawing.SystemColors.Control;
			this.panelReferences.BackgroundImage = null;
			this.panelReferences.Font = null;
			this.panelReferences.Name = "panelReferences";
			this.toolTip.SetToolTip(this.panelReferences, resources.GetString("panelReferences.ToolTip"));
			// 
			// labelDocument
			// 
			this.labelDocument.AccessibleDescription = null;
			this.labelDocument.AccessibleName = null;
			resources.ApplyResources(this.labelDocument, "labelDocument");
			this.labelDocument.Font = null;
			this.labelDocument.Name = "labelDocument";
			this.toolTip.SetToolTip(this.labelDocument, resources.GetString("labelDocument.ToolTip"));
			// 
			// labeRefersTo
			// 
			this.labeRefersTo.AccessibleDescription = null;
			this.labeRefersTo.AccessibleName = null;
			resources.ApplyResources(this.labeRefersTo, "labeRefersTo");
			this.labeRefersTo.Font = null;
			this.labeRefersTo.Name = "labeRefersTo";
			this.toolTip.SetToolTip(this.labeRefersTo, resources.GetString("labeRefersTo.ToolTip"));
			// 
			// labelAttribute
			// 
			this.labelAttribute.AccessibleDescription = null;
			this.labelAttribute.AccessibleName = null;
			resources.ApplyResources(this.labelAttribute, "labelAttribute");
			this.labelAttribute.Font = null;
			this.labelAttribute.Name = "labelAttribute";
			this.toolTip.SetToolTip(this.labelAttribute, resources.GetString("labelAttribute.ToolTip"));
			// 
			// labelElement
			// 
			this.labelElement.AccessibleDescription = null;
			this.labelElement.AccessibleName = null;
			resources.ApplyResources(this.labelElement, "labelElement");
			this.labelElement.Font = null;
			this.labelElement.Name = "labelElement";
			this.toolTip.SetToolTip(this.labelElement, resources.GetString("labelElement.ToolTip"));
			// 
			// labelNewRevision
			// 
			this.labelNewRevision.AccessibleDescription = null;
			this.labelNewRevision.AccessibleName = null;
			resources.ApplyResources(this.labelNewRevision, "labelNewRevision");
			this.labelNewRevision.Font = null;
			this.labelNewRevision.Name = "labelNewRevision";
			this.toolTip.SetToolTip(this.labelNewRevision, resources.GetString("labelNewRevision.ToolTip"));
			// 
			// labelRepositoryReference
			// 
			this.labelRepositoryReference.AccessibleDescription = null;
			this.labelRepositoryReference.AccessibleName = null;
			resources.ApplyResources(this.labelRepositoryReference, "labelRepositoryReference");
			this.labelRepositoryReference.Name = "labelRepositoryReference";
			this.toolTip.SetToolTip(this.labelRepositoryReference, resources.GetString("labelRepositoryReference.ToolTip"));
			// 
			// labelReferencing
			// 
			this.labelReferencing.AccessibleDescription = null;
			this.labelReferencing.AccessibleName = null;
			resources.ApplyResources(this.labelReferencing, "labelReferencing");
			this.labelReferencing.Name = "labelReferencing";
			this.toolTip.SetToolTip(this.labelReferencing, resources.GetString("labelReferencing.ToolTip"));
			// 
			// checkBoxBpmn
			// 
			this.checkBoxBpmn.AccessibleDescription = null;
			this.checkBoxBpmn.AccessibleName = null;
			resources.ApplyResources(this.checkBoxBpmn, "checkBoxBpmn");
			this.checkBoxBpmn.BackgroundImage = null;
			this.checkBoxBpmn.Checked = true;
			this.checkBoxBpmn.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxBpmn.Font = null;
			this.checkBoxBpmn.Name = "checkBoxBpmn";
			this.toolTip.SetToolTip(this.checkBoxBpmn, resources.GetString("checkBoxBpmn.ToolTip"));
			this.checkBoxBpmn.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
			// 
			// checkBoxIdentical
			// 
			this.checkBoxIdentical.AccessibleDescription = null;
			this.checkBoxIdentical.AccessibleName = null;
			resources.ApplyResources(this.checkBoxIdentical, "checkBoxIdentical");
			this.checkBoxIdentical.BackgroundImage = null;
			this.checkBoxIdentical.Checked = true;
			this.checkBoxIdentical.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxIdentical.Font = null;
			this.checkBoxIdentical.Name = "checkBoxIdentical";
			this.toolTip.SetToolTip(this.checkBoxIdentical, resources.GetString("checkBoxIdentical.ToolTip"));
			this.checkBoxIdentical.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
			// 
			// checkBoxRelDoc
			// 
			this.checkBoxRelDoc.AccessibleDescription = null;
			this.checkBoxRelDoc.AccessibleName = null;
			resources.ApplyResources(this.checkBoxRelDoc, "checkBoxRelDoc");
			this.checkBoxRelDoc.BackgroundImage = null;
			this.checkBoxRelDoc.Checked = true;
			this.checkBoxRelDoc.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxRelDoc.Font = null;
			this.checkBoxRelDoc.Name = "checkBoxRelDoc";
			this.toolTip.SetToolTip(this.checkBoxRelDoc, resources.GetString("checkBoxRelDoc.ToolTip"));
			this.checkBoxRelDoc.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
			// 
			// panelMain
			// 
			this.panelMain.AccessibleDescription = null;
			this.panelMain.AccessibleName = null;
			resources.ApplyResources(this.panelMain, "panelMain");
			this.panelMain.BackgroundImage = null;
			this.panelMain.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelMain.Controls.Add(this.panelHeader);
			this.panelMain.Controls.Add(this.panelReferences);
			this.panelMain.Font = null;
			this.panelMain.Name = "panelMain";
			this.toolTip.SetToolTip(this.panelMain, resources.GetString("panelMain.ToolTip"));
			// 
			// panelHeader
			// 
			this.panelHeader.AccessibleDescription = null;
			this.panelHeader.AccessibleName = null;
			resources.ApplyResources(this.panelHeader, "panelHeader");
			this.panelHeader.BackgroundImage = null;
			this.panelHeader.Controls.Add(this.labelRevision);
			this.panelHeader.Controls.Add(this.labelDocument);
			this.panelHeader.Controls.Add(this.label2);
			this.panelHeader.Controls.Add(this.labelReferencing);
			this.panelHeader.Controls.Add(this.labelRepositoryReference);
			this.panelHeader.Controls.Add(this.labelAttribute);
			this.panelHeader.Controls.Add(this.labeRefersTo);
			this.panelHeader.Controls.Add(this.labelElement);
			this.panelHeader.Controls.Add(this.labelNewRevision);
			this.panelHeader.Controls.Add(this.labelHeader);
			this.panelHeader.Font = null;
			this.panelHeader.Name = "panelHeader";
			this.toolTip.SetToolTip(this.panelHeader, resources.GetString("panelHeader.ToolTip"));
			// 
			// labelRevision
			// 
			this.labelRevision.AccessibleDescription = null;
			this.labelRevision.AccessibleName = null;
			resources.ApplyResources(this.labelRevision, "labelRevision");
			this.labelRevision.Font = null;
			this.labelRevision.Name = "labelRevision";
			this.toolTip.SetToolTip(this.labelRevision, resources.GetString("labelRevision.ToolTip"));
			// 
			// label2
			// 
			this.label2.AccessibleDescription = null;
			this.label2.AccessibleName = null;
			resources.ApplyResources(this.label2, "label2");
			this.label2.Font = null;
			this.label2.Name = "label2";
			this.toolTip.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
			// 
			// labelHeader
			// 
			this.labelHeader.AccessibleDescription = null;
			this.labelHeader.AccessibleName = null;
			resources.ApplyResources(this.labelHeader, "labelHeader");
			this.labelHeader.BackColor = System.Drawing.SystemColors.Window;
			this.labelHeader.Font = null;
			this.labelHeader.Name = "labelHeader";
			this.toolTip.SetToolTip(this.labelHeader, resources.GetString("labelHeader.ToolTip"));
			// 
			// groupBox
			// 
			this.groupBox.AccessibleDescription = null;
			this.groupBox.AccessibleName = null;
			resources.ApplyResources(this.groupBox, "groupBox");
			this.groupBox.BackgroundImage = null;
			this.groupBox.Controls.Add(this.panelMain);
			this.groupBox.Controls.Add(this.checkBoxIdentical);
			this.groupBox.Controls.Add(this.checkBoxBpmn);
			this.groupBox.Controls.Add(this.checkBoxRelDoc);
			this.groupBox.Font = null;
			this.groupBox.Name = "groupBox";
			this.groupBox.TabStop = false;
			this.toolTip.SetToolTip(this.groupBox, resources.GetString("groupBox.ToolTip"));
			// 
			// ReferencesForm
			// 
			this.AcceptButton = this.okButton;
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.groupBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.helpButton);
			this.Font = null;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ReferencesForm";
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.panelMain.ResumeLayout(false);
			this.panelHeader.ResumeLayout(false);
			this.groupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The diagram's references are created first, so they head the list.
		/// </summary>
		private void InitReferences(){

			CreateReferencControl(visioDocument.Diagram);

			foreach (BPMNElement element in visioDocument.ElementModel.Elements){
				CreateReferencControl(element);
			}

		}

		/// <summary>
		/// Make can yield zero or several references for one object, and each gets its own control.
		/// Controls are only collected here; UpdateList is what adds them to the panel.
		/// </summary>
		private void CreateReferencControl(BPMNObject bpmnObject){
			foreach (RepositoryReference repositoryReference in RepositoryReference.Make(bpmnObject, elementImageList, visioDocument)){

				ReferenceControl referenceControl = new ReferenceControl(repositoryReference);
				referenceControl.Click += new EventHandler(this.referenceControl_Click);
				referenceControl.CheckChanged += new EventHandler(this.referenceControl_CheckChanged);

				referenceControls.Add(referenceControl);
			}
		}

		/// <summary>
		/// Walks the panel backwards so RemoveAt does not shift indices that have not been visited
		/// yet. It removes only known reference controls and detaches the size handler, so the
		/// handler stays attached to one row at most.
		/// </summary>
		private void UpdateList(){
			panelReferences.SuspendLayout();
				// clean up
				for(int i=panelReferences.Controls.Count-1; i>=0; i--){
					if (referenceControls.Contains(panelReferences.Controls[i])){
						panelReferences.Controls[i].SizeChanged -= referencesControlSizeChangedEventHandler;
						panelReferences.Controls.RemoveAt(i);
					}
				}

				ArrayList referenceList = new ArrayList();

				Point currentLocation = new Point(0,0);
				ArrayList referenceListControls = new ArrayList();

				foreach(ReferenceControl referenceControl in referenceControls){
					// for each reference we add a control

					// we only show the reference if it should be shown
					if (
						(checkBoxBpmn.Checked && referenceControl.RepositoryReference is RepositoryBpmnReference) || 
						(checkBoxIdentical.Checked && referenceControl.RepositoryReference is RepositoryIdenticalReference) ||
						(checkBoxRelDoc.Checked && referenceControl.RepositoryReference is RepositoryRelDocReference)
						){

						// Rows are stacked by height: three rows 20 pixels high land at Y = 0, 20
						// and 40, each as wide as the panel's client area.
						referenceControl.Location = currentLocation;
						referenceControl.Size = new Size(panelReferences.ClientRectangle.Width, referenceControl.Size.Height);
						referenceControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
						currentLocation.Y += referenceControl.Size.Height;

						referenceListControls.Add(referenceControl);

						referenceList.Add(referenceControl.RepositoryReference);
					}else{
						
						// if the reference is not shown, it should be unselected
						referenceControl.Selected = false;
					}
				}

				// we need to know when a resize operation takes place - especially when the client width becomes smaller
				if (referenceListControls.Count > 0){
					// we only add the event handler once because all controls depend on their parent - the panel - and all will get the SizeChanged event
					((Control)referenceListControls[0]).SizeChanged += referencesControlSizeChangedEventHandler;

					// Resetting the anchor keeps a Shift range from starting at a row that is now
					// hidden.
					lastSelectedReferenceControl = (ReferenceControl)referenceListControls[0];
					okButton.Enabled = true;
				}else{
					// OK is disabled when the filters leave no rows, since nothing could be
					// stored.
					okButton.Enabled = false;
				}

				// The rows are added in stacking order, and the Shift range walk depends on that
				// order.
				panelReferences.Controls.AddRange((Control[])referenceListControls.ToArray(typeof(Control)));

			panelReferences.ResumeLayout();
		}

		#region event handling

		/// <summary>
		/// Handles the SizeChanged event of the ReferencesControls in order to resize the header.
		/// </summary>
		/// <param name="sender">The object that raised the event.</param>
		/// <param name="e">A System.EventArgs that contains the event data.</param>
		private void referencesControl_SizeChanged(object sender, EventArgs e){
			// Keeps the column header as wide as the rows, so it follows them when the client
			// width shrinks.
			if (sender is Control) panelHeader.Size = new Size(((Control)sender).Width, panelHeader.Height);
		}

		private void referenceControl_Click(object sender, EventArgs e){
			if (sender is ReferenceControl){
				ReferenceControl referenceControl = (ReferenceControl)sender;

				// The test is for exact equality, so Ctrl+Shift matches neither branch and is
				// treated as a plain click.
				if (ModifierKeys == Keys.Control){
					// toggle the current element
					referenceControl.Selected = !referenceControl.Selected;
					lastSelectedReferenceControl = referenceControl;
				}else if(ModifierKeys == Keys.Shift){
					
					// The walk over rows in display order flips insideRange at each endpoint.
					// Example: anchor at row 1, click on row 3. Row 0 is unselected; row 1 sets
					// insideRange to true; row 2 is selected; row 3 sets it back to false; row 4
					// is unselected. If the clicked row is the anchor, only that row ends up
					// selected. The anchor itself does not move.
					bool insideRange = false;

					foreach(ReferenceControl rc in panelReferences.Controls){
						if (rc == referenceControl || rc == lastSelectedReferenceControl){
							insideRange = (referenceControl != lastSelectedReferenceControl && !insideRange);
							rc.Selected = true;
						}else{
							rc.Selected = insideRange;
						}

					}
				}else{
					// select the current one and unselect all the others
					foreach(ReferenceControl referenceControl1 in SelectedReferenceControls){
						referenceControl1.Selected = false;
					}

					referenceControl.Selected = true;
					lastSelectedReferenceControl = referenceControl;
				}
			}
		}

		private void referenceControl_CheckChanged(object sender, EventArgs e){
			if (sender is ReferenceControl){
				ReferenceControl referenceControl = (ReferenceControl)sender;
				// An unselected row changes only itself; propagation happens only when the changed
				// row is part of the selection.
				if (referenceControl.Selected){
					bool check = referenceControl.Checked;
					// caused by keyboard or direct check of a selected control, we need to check or uncheck all selected controls
					foreach(ReferenceControl referenceControl1 in SelectedReferenceControls){
						// Detaching the handler while setting Checked stops each assignment from
						// running this handler again for every other selected row.
						referenceControl1.CheckChanged -= new EventHandler(referenceControl_CheckChanged);
						referenceControl1.Checked = check;
						referenceControl1.CheckChanged += new EventHandler(this.referenceControl_CheckChanged);
					}
				}
			}
		}

		#endregion

		#region properties

		/// <summary>
		/// Gets a collection of selected reference controls.
		/// </summary>
		/// <value>A collection of selected reference controls.</value>
		private ICollection SelectedReferenceControls{
			get{
				ArrayList selectedReferenceControls = new ArrayList();
				// Reads the panel's children in display order, so the result follows the on-screen
				// order.
				foreach(ReferenceControl referenceControl in panelReferences.Controls){
					if (referenceControl.Selected) selectedReferenceControls.Add(referenceControl);
				}

				return selectedReferenceControls;
			}
		}

		/// <summary>
		/// Gets the reference controls of that reference form.
		/// </summary>
		/// <value>The reference controls.</value>
		/// <returns>An <see cref="IList"/> of <see cref="ReferenceControl"/>.</returns>
		public ArrayList ReferenceControls{
			get{
				// Returns the live internal list, which includes rows the filters currently hide.
				return referenceControls;
			}
		}

		#endregion

		#region button event handling

		private void checkBox_CheckedChanged(object sender, EventArgs e){
			// show or hide the list
			UpdateList();
		}

		private void okButton_Click(object sender, EventArgs e){
			foreach(ReferenceControl control in panelReferences.Controls){
				// Only rows that are shown are visited, so a checked row hidden by a filter is not
				// stored.
				if (control.Checked) control.RepositoryReference.Store(visioDocument);
			}
		}

		public void UpdateReferences(){
			foreach(ReferenceControl control in panelReferences.Controls){
				// Stores every shown reference whether or not its row is checked.
				control.RepositoryReference.Store(visioDocument);
			}
		}

		private void helpButton_Click(object sender, EventArgs e){
			VisioDocumentHelper.ShowHelpTopic(25900);
		}

		#endregion
	}
}
