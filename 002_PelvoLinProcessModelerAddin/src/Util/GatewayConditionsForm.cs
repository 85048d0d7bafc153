/*
 * A modal dialog that edits the conditions on the outgoing sequence flows of a BPMN gateway or
 * activity and, for complex gateways, the element's incoming and outgoing condition expressions.
 * Init must be called before the dialog is shown: it builds the caption, shows or hides the
 * expression controls and calls InitList, which stacks one SequenceFlowControl per outgoing flow
 * in a panel. Any edit goes through DataHasChanged, which enables OK and Apply. Apply saves every
 * flow control and writes the expression texts back, creating an Expression value when none
 * exists. Focusing a row or an expression control selects the matching shape in the Visio
 * document, and OK or closing reselects the gateway or activity.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.Office.Interop.Visio;

using DevAge.ComponentModel;
using DevAge.Drawing;

using PelvoLin.ProcessModeler.Addin.AttributeExplorer;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Addin.Util {
	public class GatewayConditionsForm : System.Windows.Forms.Form, ILocalizableForm {
		#region Class variables

		private VisioDocument visioDocument;

		private BPMNElement gatewayOrActivity;
		/// <summary>
		/// Stays false for activities and for gateways that are not complex; it decides whether the
		/// expression controls are shown in Init and saved in Apply.
		/// </summary>
		private bool isComplexGateway;
		private BPMNAttribute inConditionAttr;
		/// <summary>
		/// The expression attributes stay null while their condition attribute has no value; Apply
		/// creates that value on demand.
		/// </summary>
		private BPMNAttribute inExpressionAttr;
		private BPMNAttribute outConditionAttr;
		private BPMNAttribute outExpressionAttr;

		/// <summary>
		/// Element whose shape was last selected, so SelectElement can skip selecting the same
		/// element again.
		/// </summary>
		private BPMNElement selectedElement;
		#endregion

		#region Window designer variables		
		private System.Windows.Forms.Panel panelButtons;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Panel panelCenter;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Panel panelSequenceFlows;
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.Label labelConditionType;
		private System.Windows.Forms.Label labelExpression;
		private System.Windows.Forms.Button buttonApply;
		private System.Windows.Forms.Label labelInExpression;
		private System.Windows.Forms.TextBox textBoxInExpression;
		private System.Windows.Forms.Button buttonEditInExpression;
		private System.Windows.Forms.Button buttonEditOutExpression;
		private System.Windows.Forms.TextBox textBoxOutExpression;
		private System.Windows.Forms.Label labelOutExpression;
		private System.Windows.Forms.GroupBox group;
		#endregion

		/// <summary>
		/// Rows in the order GetOutgoingSequenceFlows returned them; Apply saves each of them.
		/// </summary>
		private ArrayList sequencFlowControls = new ArrayList();

		public GatewayConditionsForm(VisioDocument visioDocument) {
			this.visioDocument = visioDocument;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			//
			// Supports changing icons according to the edition
			//
			IconHelper.Instance.HandleEditionSensitivity(this);
			//
			// Localize resources
			//
			FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());
		}

		#region ILocalizableForm implementation

		public string ResourceManagerBaseName {
			get {
				return "PelvoLin.ProcessModeler.Addin.Util.Resources.GatewayConditionsForm";
			}
		}

		public System.ComponentModel.IContainer Components {
			get { return this.components; }
		}

		#endregion

		/// <summary>
		/// Initializes the data of the GatewayConditionsForm
		/// before it is shown as a modal dialog.
		/// </summary>		
		/// <param name="gatewayOrActivity"> gateway or activity whose outgoing sequence flows are shown </param>
		public void Init( BPMNElement gatewayOrActivity ) {
			this.gatewayOrActivity = gatewayOrActivity;
			// Treats the edited element as already selected, so a shape selection only happens
			// once focus moves to a different element.
			this.selectedElement = gatewayOrActivity;
			string name;
			if (gatewayOrActivity is BPMNGateway) {
				BPMNAttribute gatewayTypeAttr = ((BPMNGateway)gatewayOrActivity).GetAttributeByName( "GatewayType" );
				// Null unless the attribute's conditions are fulfilled, in which case its text is
				// left out of the caption, giving "<gateway type> <name>" instead of "<gateway
				// type> <exclusive type> <name>".
				BPMNAttribute exclusiveTypeAttr = ((BPMNGateway)gatewayOrActivity).GetAttributeByNameIfConditionsFulfilled( "ExclusiveType" );
				name = gatewayTypeAttr.GetLocalizedStringAttributeValue();
				if (exclusiveTypeAttr != null) {
					name += " " + exclusiveTypeAttr.GetLocalizedStringAttributeValue();
				}
				name += " " + gatewayOrActivity.LocalizedName;
				isComplexGateway = ((BPMNGateway)gatewayOrActivity).IsComplexGateway();
			} else {
				name = gatewayOrActivity.LocalizedName;
			}
			// The caption loaded from resources is used as a format string whose first placeholder
			// receives the built name.
			this.Text = string.Format( Text, name );

			if (isComplexGateway) {
				inConditionAttr = gatewayOrActivity.GetAttributeByName( "IncomingCondition" );
				if (inConditionAttr != null) {
					labelInExpression.Text = inConditionAttr.LocalizedName;
					IBPMNAttributeValue inConditionAttrVal = inConditionAttr.GetAttributeValue();
					if (inConditionAttrVal != null) {
						// If the condition has no value yet, inExpressionAttr stays null and the
						// text box starts empty.
						inExpressionAttr = ((BPMNSupportingType)inConditionAttrVal).GetAttributeByName( "ExpressionBody" );
						textBoxInExpression.Text = inExpressionAttr.GetStringAttributeValue();
					}
				}
				outConditionAttr = gatewayOrActivity.GetAttributeByName( "OutgoingCondition" );
				if (outConditionAttr != null) {
					labelOutExpression.Text = outConditionAttr.LocalizedName;
					IBPMNAttributeValue outConditionAttrVal = outConditionAttr.GetAttributeValue();
					if (outConditionAttrVal != null) {
						outExpressionAttr = ((BPMNSupportingType)outConditionAttrVal).GetAttributeByName( "ExpressionBody" );
						textBoxOutExpression.Text = outExpressionAttr.GetStringAttributeValue();
					}
				}
			} else {
				labelInExpression.Visible = false;
				textBoxInExpression.Visible = false;
				buttonEditInExpression.Visible = false;
				labelOutExpression.Visible = false;
				textBoxOutExpression.Visible = false;
				buttonEditOutExpression.Visible = false;

				// With the expression controls hidden, the flow panel is stretched to the bottom
				// of the group: group height 300, panel Y 20 and group Y 8 give a height of 272.
				this.panelSequenceFlows.Size = new Size( this.panelSequenceFlows.Size.Width, this.group.Size.Height - this.panelSequenceFlows.Location.Y - this.group.Location.Y ) ;
			}
			// Needs gatewayOrActivity to be set already, since InitList reads its model and
			// outgoing flows.
			InitList();
		}

		#region Window Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GatewayConditionsForm));
			this.panelButtons = new System.Windows.Forms.Panel();
			this.buttonApply = new System.Windows.Forms.Button();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.panelCenter = new System.Windows.Forms.Panel();
			this.group = new System.Windows.Forms.GroupBox();
			this.panelSequenceFlows = new System.Windows.Forms.Panel();
			this.labelExpression = new System.Windows.Forms.Label();
			this.labelConditionType = new System.Windows.Forms.Label();
			this.labelName = new System.Windows.Forms.Label();
			this.buttonEditInExpression = new System.Windows.Forms.Button();
			this.buttonEditOutExpression = new System.Windows.Forms.Button();
			this.textBoxInExpression = new System.Windows.Forms.TextBox();
			this.textBoxOutExpression = new System.Windows.Forms.TextBox();
			this.labelInExpression = new System.Windows.Forms.Label();
			this.labelOutExpression = new System.Windows.Forms.Label();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.panelButtons.SuspendLayout();
			this.panelCenter.SuspendLayout();
			this.group.SuspendLayout();
			this.panelSequenceFlows.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelButtons
			// 
			this.panelButtons.AccessibleDescription = null;
			this.panelButtons.AccessibleName = null;
			resources.ApplyResources(this.panelButtons, "panelButtons");
			this.panelButtons.BackgroundImage = null;
			this.panelButtons.Controls.Add(this.buttonApply);
			this.panelButtons.Controls.Add(this.buttonHelp);
			this.panelButtons.Controls.Add(this.buttonCancel);
			this.panelButtons.Controls.Add(this.buttonOK);
			this.panelButtons.Font = null;
			this.panelButtons.Name = "panelButtons";
			this.toolTip.SetToolTip(this.panelButtons, resources.GetString("panelButtons.ToolTip"));
			// 
			// buttonApply
			// 
			this.buttonApply.AccessibleDescription = null;
			this.buttonApply.AccessibleName = null;
			resources.ApplyResources(this.buttonApply, "buttonApply");
			this.buttonApply.BackgroundImage = null;
			this.buttonApply.Font = null;
			this.buttonApply.Name = "buttonApply";
			this.toolTip.SetToolTip(this.buttonApply, resources.GetString("buttonApply.ToolTip"));
			this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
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
			// panelCenter
			// 
			this.panelCenter.AccessibleDescription = null;
			this.panelCenter.AccessibleName = null;
			resources.ApplyResources(this.panelCenter, "panelCenter");
			this.panelCenter.BackgroundImage = null;
			this.panelCenter.Controls.Add(this.group);
			this.panelCenter.Font = null;
			this.panelCenter.Name = "panelCenter";
			this.toolTip.SetToolTip(this.panelCenter, resources.GetString("panelCenter.ToolTip"));
			// 
			// group
			// 
			this.group.AccessibleDescription = null;
			this.group.AccessibleName = null;
			resources.ApplyResources(this.group, "group");
			this.group.BackgroundImage = null;
			this.group.Controls.Add(this.panelSequenceFlows);
			this.group.Controls.Add(this.buttonEditInExpression);
			this.group.Controls.Add(this.buttonEditOutExpression);
			this.group.Controls.Add(this.textBoxInExpression);
			this.group.Controls.Add(this.textBoxOutExpression);
			this.group.Controls.Add(this.labelInExpression);
			this.group.Controls.Add(this.labelOutExpression);
			this.group.Font = null;
			this.group.Name = "group";
			this.group.TabStop = false;
			this.toolTip.SetToolTip(this.group, resources.GetString("group.ToolTip"));
			// 
			// panelSequenceFlows
			// 
			this.panelSequenceFlows.AccessibleDescription = null;
			this.panelSequenceFlows.AccessibleName = null;
			resources.ApplyResources(this.panelSequenceFlows, "panelSequenceFlows");
			this.panelSequenceFlows.BackgroundImage = null;
			this.panelSequenceFlows.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelSequenceFlows.Controls.Add(this.labelExpression);
			this.panelSequenceFlows.Controls.Add(this.labelConditionType);
			this.panelSequenceFlows.Controls.Add(this.labelName);
			this.panelSequenceFlows.Font = null;
			this.panelSequenceFlows.Name = "panelSequenceFlows";
			this.toolTip.SetToolTip(this.panelSequenceFlows, resources.GetString("panelSequenceFlows.ToolTip"));
			// 
			// labelExpression
			// 
			this.labelExpression.AccessibleDescription = null;
			this.labelExpression.AccessibleName = null;
			resources.ApplyResources(this.labelExpression, "labelExpression");
			this.labelExpression.Font = null;
			this.labelExpression.Name = "labelExpression";
			this.toolTip.SetToolTip(this.labelExpression, resources.GetString("labelExpression.ToolTip"));
			// 
			// labelConditionType
			// 
			this.labelConditionType.AccessibleDescription = null;
			this.labelConditionType.AccessibleName = null;
			resources.ApplyResources(this.labelConditionType, "labelConditionType");
			this.labelConditionType.Font = null;
			this.labelConditionType.Name = "labelConditionType";
			this.toolTip.SetToolTip(this.labelConditionType, resources.GetString("labelConditionType.ToolTip"));
			// 
			// labelName
			// 
			this.labelName.AccessibleDescription = null;
			this.labelName.AccessibleName = null;
			resources.ApplyResources(this.labelName, "labelName");
			this.labelName.Font = null;
			this.labelName.Name = "labelName";
			this.toolTip.SetToolTip(this.labelName, resources.GetString("labelName.ToolTip"));
			// 
			// buttonEditInExpression
			// 
			this.buttonEditInExpression.AccessibleDescription = null;
			this.buttonEditInExpression.AccessibleName = null;
			resources.ApplyResources(this.buttonEditInExpression, "buttonEditInExpression");
			this.buttonEditInExpression.BackgroundImage = null;
			this.buttonEditInExpression.Font = null;
			this.buttonEditInExpression.Name = "buttonEditInExpression";
			this.toolTip.SetToolTip(this.buttonEditInExpression, resources.GetString("buttonEditInExpression.ToolTip"));
			this.buttonEditInExpression.Enter += new System.EventHandler(this.complexGatewayControl_Enter);
			this.buttonEditInExpression.Click += new System.EventHandler(this.buttonEditInExpression_Click);
			// 
			// buttonEditOutExpression
			// 
			this.buttonEditOutExpression.AccessibleDescription = null;
			this.buttonEditOutExpression.AccessibleName = null;
			resources.ApplyResources(this.buttonEditOutExpression, "buttonEditOutExpression");
			this.buttonEditOutExpression.BackgroundImage = null;
			this.buttonEditOutExpression.Font = null;
			this.buttonEditOutExpression.Name = "buttonEditOutExpression";
			this.toolTip.SetToolTip(this.buttonEditOutExpression, resources.GetString("buttonEditOutExpression.ToolTip"));
			this.buttonEditOutExpression.Enter += new System.EventHandler(this.complexGatewayControl_Enter);
			this.buttonEditOutExpression.Click += new System.EventHandler(this.buttonEditOutExpression_Click);
			// 
			// textBoxInExpression
			// 
			this.textBoxInExpression.AccessibleDescription = null;
			this.textBoxInExpression.AccessibleName = null;
			resources.ApplyResources(this.textBoxInExpression, "textBoxInExpression");
			this.textBoxInExpression.BackgroundImage = null;
			this.textBoxInExpression.Font = null;
			this.textBoxInExpression.Name = "textBoxInExpression";
			this.toolTip.SetToolTip(this.textBoxInExpression, resources.GetString("textBoxInExpression.ToolTip"));
			this.textBoxInExpression.Enter += new System.EventHandler(this.complexGatewayControl_Enter);
			this.textBoxInExpression.TextChanged += new System.EventHandler(this.textBoxExpression_TextChanged);
			// 
			// textBoxOutExpression
			// 
			this.textBoxOutExpression.AccessibleDescription = null;
			this.textBoxOutExpression.AccessibleName = null;
			resources.ApplyResources(this.textBoxOutExpression, "textBoxOutExpression");
			this.textBoxOutExpression.BackgroundImage = null;
			this.textBoxOutExpression.Font = null;
			this.textBoxOutExpression.Name = "textBoxOutExpression";
			this.toolTip.SetToolTip(this.textBoxOutExpression, resources.GetString("textBoxOutExpression.ToolTip"));
			this.textBoxOutExpression.Enter += new System.EventHandler(this.complexGatewayControl_Enter);
			this.textBoxOutExpression.TextChanged += new System.EventHandler(this.textBoxExpression_TextChanged);
			// 
			// labelInExpression
			// 
			this.labelInExpression.AccessibleDescription = null;
			this.labelInExpression.AccessibleName = null;
			resources.ApplyResources(this.labelInExpression, "labelInExpression");
			this.labelInExpression.Font = null;
			this.labelInExpression.Name = "labelInExpression";
			this.toolTip.SetToolTip(this.labelInExpression, resources.GetString("labelInExpression.ToolTip"));
			// 
			// labelOutExpression
			// 
			this.labelOutExpression.AccessibleDescription = null;
			this.labelOutExpression.AccessibleName = null;
			resources.ApplyResources(this.labelOutExpression, "labelOutExpression");
			this.labelOutExpression.Font = null;
			this.labelOutExpression.Name = "labelOutExpression";
			this.toolTip.SetToolTip(this.labelOutExpression, resources.GetString("labelOutExpression.ToolTip"));
			// 
			// GatewayConditionsForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.panelCenter);
			this.Controls.Add(this.panelButtons);
			this.Font = null;
			this.Name = "GatewayConditionsForm";
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.Closing += new System.ComponentModel.CancelEventHandler(this.GatewayConditionsForm_Closing);
			this.panelButtons.ResumeLayout(false);
			this.panelCenter.ResumeLayout(false);
			this.group.ResumeLayout(false);
			this.group.PerformLayout();
			this.panelSequenceFlows.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void InitList() {
			this.panelSequenceFlows.SuspendLayout();
			// The first row starts 4 pixels below the header label labelName.
			Point location = new Point( 0, this.labelName.Location.Y + this.labelName.Size.Height + 4 );
			// Every sequence flow in the whole element model is collected, not only the outgoing
			// ones, and handed to each row's Init.
			ArrayList sequenceFlowsOfActivity = new ArrayList();
			foreach (BPMNElement element in gatewayOrActivity.ElementModel.Elements) {
				if (element is PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject.BPMNSequenceFlow) {
					sequenceFlowsOfActivity.Add( element );
				}
			}

			foreach (PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject.BPMNSequenceFlow seqFlow in gatewayOrActivity.GetOutgoingSequenceFlows()) {
				SequenceFlowControl sequenceFlowControl = new SequenceFlowControl();
				sequenceFlowControl.Init( seqFlow, sequenceFlowsOfActivity );
				sequenceFlowControl.DataChanged += new DataChangedEventHandler( SequenceFlowDataChagned );
				sequenceFlowControl.Enter += new System.EventHandler( sequenceFlowControl_Enter );
				sequenceFlowControl.Location = location;
				sequenceFlowControl.Size = new Size( panelSequenceFlows.ClientRectangle.Width, sequenceFlowControl.Size.Height );
				sequenceFlowControl.Anchor = (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top);

				// Rows are stacked top to bottom: with labelName at Y 10 and height 13 the first
				// row sits at Y 27, and a 24-pixel row puts the next at Y 51.
				location.Y += sequenceFlowControl.Size.Height;
				sequencFlowControls.Add( sequenceFlowControl );
			}			

			// All rows are added in one call while the panel's layout is suspended.
			this.panelSequenceFlows.Controls.AddRange( ((Control[])(sequencFlowControls.ToArray(typeof(Control)))) );

			// The column header labels are updated from the first row; with no outgoing flows they
			// keep their designer text.
			if (sequencFlowControls.Count > 0) {
				((SequenceFlowControl)sequencFlowControls[0]).UpdateLabels(labelName, labelConditionType, labelExpression);
			}

			this.panelSequenceFlows.ResumeLayout();
		}

		private void SequenceFlowDataChagned() {
			DataHasChanged( true );
		}

		/// <summary>
		/// One flag drives both buttons; Apply clears it until the next edit.
		/// </summary>
		private void DataHasChanged(bool dataChanged) {
			buttonOK.Enabled = dataChanged;
			buttonApply.Enabled = dataChanged;
		}

		/// <summary>
		/// An element without shapes still becomes the selected element, but nothing is selected in
		/// Visio.
		/// </summary>
		private void SelectElement(BPMNElement element) {
			if (element != this.selectedElement) {
				if (element.Shapes.Count > 0) {
					this.visioDocument.VisioDocumentHelper.SelectShape( (Microsoft.Office.Interop.Visio.Shape)element.Shapes[0], false );
				}
				this.selectedElement = element;
				Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Applies the edits and then sets DialogResult, which closes the modal dialog.
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e) {
			SelectElement(gatewayOrActivity);
			this.buttonApply_Click( sender, e );
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// The buttons are disabled first, then each row saves its own flow before the expressions
		/// are written.
		/// </summary>
		private void buttonApply_Click(object sender, System.EventArgs e) {
			DataHasChanged( false );

			foreach (PelvoLin.ProcessModeler.Addin.Util.SequenceFlowControl control in sequencFlowControls) {
				control.Save();
			}
			if (isComplexGateway) {
				// A new Expression value is created only when none exists and the text box holds
				// text; empty text with no existing expression leaves the condition unset.
				if (inExpressionAttr == null && textBoxInExpression.Text.Length > 0) {
					IBPMNAttributeValue inConditionAttrVal = BPMNElementFactory.GetInstance().CreateSupporingType("Expression");
					if (inConditionAttrVal != null) {
						inConditionAttr.SetAttributeValue(inConditionAttrVal);
						inExpressionAttr = ((BPMNSupportingType)inConditionAttrVal).GetAttributeByName( "ExpressionBody" );
					}
				}
				// An existing expression is overwritten even with empty text.
				if (inExpressionAttr != null) {
					inExpressionAttr.SetStringAttributeValue(textBoxInExpression.Text);
				}

				if (outExpressionAttr == null && textBoxOutExpression.Text.Length > 0) {
					IBPMNAttributeValue outConditionAttrVal = BPMNElementFactory.GetInstance().CreateSupporingType("Expression");
					if (outConditionAttrVal != null) {
						outConditionAttr.SetAttributeValue(outConditionAttrVal);
						outExpressionAttr = ((BPMNSupportingType)outConditionAttrVal).GetAttributeByName( "ExpressionBody" );
					}
				}
				if (outExpressionAttr != null) {
					outExpressionAttr.SetStringAttributeValue(textBoxOutExpression.Text);
				}
			}
		}

		/// <summary>
		/// Focusing a row selects the shape of that row's sequence flow.
		/// </summary>
		private void sequenceFlowControl_Enter(object sender, EventArgs e) {
			if (sender is SequenceFlowControl) {
				this.SelectElement(((SequenceFlowControl)sender).SequenceFlow);
			}
		}

		private void complexGatewayControl_Enter(object sender, EventArgs e) {
			SelectElement(this.gatewayOrActivity);
		}

		private void buttonHelp_Click(object sender, System.EventArgs e) {
			VisioDocumentHelper.ShowHelpTopic( 22500 );
		}

		/// <summary>
		/// Runs on every close, including Cancel, so the edited element ends up selected.
		/// </summary>
		private void GatewayConditionsForm_Closing(object sender, CancelEventArgs e) {
			SelectElement(this.gatewayOrActivity);
		}

		private void textBoxExpression_TextChanged(object sender, System.EventArgs e) {
			DataHasChanged(true);
		}

		/// <summary>
		/// Assigning the edited text raises TextChanged when the text differs, which enables OK and
		/// Apply.
		/// </summary>
		private void buttonEditInExpression_Click(object sender, System.EventArgs e) {			
			this.textBoxInExpression.Text = EditText(textBoxInExpression.Text, this.labelInExpression.Text);
		}

		private void buttonEditOutExpression_Click(object sender, System.EventArgs e) {			
			this.textBoxOutExpression.Text = EditText(textBoxOutExpression.Text, this.labelOutExpression.Text);
		}

		/// <summary>
		/// Returns the input text unchanged unless the editor closes with OK; the editor form is
		/// disposed either way.
		/// </summary>
		private string EditText(string text, string caption) {
			EditTextForm editTextForm = new EditTextForm(this.visioDocument);
			editTextForm.SetData((BPMNObject)null, caption, text, (string)null, (ICollection)null, false, false, "String" );
			if (editTextForm.ShowDialog() == DialogResult.OK) {
				text = editTextForm.AttributeText;
			}
			editTextForm.Dispose();

			return text;
		}
	}
}
