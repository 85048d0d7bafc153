/*
 * Shows a modal dialog that lets the user confirm or change the number proposed for one shape
 * during element numbering. SetShapeToNumber stores the shape, selects it in the document, and
 * fills the labels with the element's localized type name, display text and old number. It
 * pre-fills the text box with the proposed new number, shows the dialog and returns the user's
 * choice. Each button's click handler records a ManuallyConfirm value, and the two numbering
 * buttons also write the edited text back into the shared ShapeToNumber before the button's
 * DialogResult closes the form.
 */
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Util;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin.ElementNumbering
{
  public class ManuallyConfirmForm : Form, ILocalizableForm
  {
    // Fields
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Button buttonHelp;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonNumberAll;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.Button buttonNumberSetReplace;
    private System.Windows.Forms.Label labelElementType;
    private System.Windows.Forms.TextBox textBoxNewNumber;
    private System.Windows.Forms.Label labelElementName;
    private System.Windows.Forms.Label labelCurrentNumber;
    /// <summary>
    /// Holds the choice from the last button click. Closing the window from the title bar runs no
    /// handler, so this keeps its previous value, or the enum's default on first use.
    /// </summary>
    private ElementNumberingHelper.ManuallyConfirm ManuallyConfirm;
    /// <summary>
    /// Set by SetShapeToNumber; the numbering click handlers write into it, so they rely on that
    /// call having happened first.
    /// </summary>
    private ShapeToNumber shapeToNumber;
    private System.Windows.Forms.Button buttonSkipRemove;
    private System.Windows.Forms.ToolTip toolTip;
    private System.ComponentModel.IContainer components;

    // Methods
    public ManuallyConfirmForm()
    {
      this.InitializeComponent();
      // Runs after InitializeComponent because the icon and localization helpers work on controls
      // that must already exist.
      IconHelper.Instance.HandleEditionSensitivity(this);
      Common.Localization.FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());
    }

    private void buttonCancel_Click(object sender, EventArgs e)
    {
      this.ManuallyConfirm = ElementNumberingHelper.ManuallyConfirm.Canceled;
    }

    private void buttonHelp_Click(object sender, EventArgs e)
    {
      // Opens a help topic by its numeric id.
      VisioDocumentHelper.ShowHelpTopic(0x55f0);
    }

    private void buttonNumberAll_Click(object sender, EventArgs e)
    {
      // The edited text is copied into the shared object here because the form closes right after
      // this handler, through the button's DialogResult OK.
      this.shapeToNumber.NewNumber = this.textBoxNewNumber.Text;
      this.ManuallyConfirm = ElementNumberingHelper.ManuallyConfirm.ForAll;
    }

    private void buttonNumberSetReplace_Click(object sender, EventArgs e)
    {
      this.shapeToNumber.NewNumber = this.textBoxNewNumber.Text;
      this.ManuallyConfirm = ElementNumberingHelper.ManuallyConfirm.Current;
    }

    private void buttonSkipRemove_Click(object sender, EventArgs e)
    {
      // Skip leaves NewNumber unchanged and only records the choice.
      this.ManuallyConfirm = ElementNumberingHelper.ManuallyConfirm.SkipRemove;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Maps the element's runtime type to a localized label, testing types in order so the first
    /// match wins; subprocesses get separate labels for collapsed and expanded, and any other type
    /// returns null.
    /// </summary>
    private string GetFriendlyName(BPMNElement element)
    {
      if (element is BPMNStartEvent)
      {
        return CoreResourceHelper.Instance.GetStringValue("shape.flow.event.start");
      }
      if (element is BPMNIntermediateEvent)
      {
        return CoreResourceHelper.Instance.GetStringValue("shape.flow.event.intermediate");
      }
      if (element is BPMNEndEvent)
      {
        return CoreResourceHelper.Instance.GetStringValue("shape.flow.event.end");
      }
      if (element is BPMNTask)
      {
        return CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.task");
      }
      if (element is BPMNSubProcess)
      {
        if (((BPMNSubProcess) element).IsCollapsed)
        {
          return CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.subprocess.collapsed");
        }
        return CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.subprocess.expanded");
      }
      if (element is BPMNGateway)
      {
        return CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.gateway");
      }
      if (element is BPMNSequenceFlow)
      {
        return CoreResourceHelper.Instance.GetStringValue("shape.connecting.sequence");
      }
      if (element is BPMNMessageFlow)
      {
        return CoreResourceHelper.Instance.GetStringValue("shape.connecting.message");
      }
      if (element is BPMNTextAnnotation)
      {
        return CoreResourceHelper.Instance.GetStringValue("shape.artifact.annotation");
      }
      if (element is BPMNAssociation)
      {
        return CoreResourceHelper.Instance.GetStringValue("shape.artifact.association");
      }
      if (element is BPMNDataObject)
      {
        return CoreResourceHelper.Instance.GetStringValue("shape.artifact.dataobject");
      }
      if (element is BPMNGroup)
      {
        return CoreResourceHelper.Instance.GetStringValue("shape.artifact.group");
      }
      if (element is BPMNPool)
      {
        return CoreResourceHelper.Instance.GetStringValue("shape.swimlane.pool");
      }
      if (element is BPMNLane)
      {
        return CoreResourceHelper.Instance.GetStringValue("shape.swimlane.lane");
      }
      return null;
    }

    /// <summary>
    /// Creates the controls, applies localized text and layout from resources keyed by control
    /// name, and wires the click handlers. AcceptButton makes Enter act as Set/Replace, and
    /// CancelButton makes Esc act as Cancel.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(ManuallyConfirmForm));
      this.panel1 = new System.Windows.Forms.Panel();
      this.buttonSkipRemove = new System.Windows.Forms.Button();
      this.buttonNumberSetReplace = new System.Windows.Forms.Button();
      this.buttonHelp = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonNumberAll = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.labelElementType = new System.Windows.Forms.Label();
      this.textBoxNewNumber = new System.Windows.Forms.TextBox();
      this.labelElementName = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.labelCurrentNumber = new System.Windows.Forms.Label();
      this.label7 = new System.Windows.Forms.Label();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.panel1.SuspendLayout();
      base.SuspendLayout();
      this.panel1.AccessibleDescription = null;
      this.panel1.AccessibleName = null;
      componentResourceManager.ApplyResources(this.panel1, "panel1");
      this.panel1.BackgroundImage = null;
      this.panel1.Controls.Add(this.buttonSkipRemove);
      this.panel1.Controls.Add(this.buttonNumberSetReplace);
      this.panel1.Controls.Add(this.buttonHelp);
      this.panel1.Controls.Add(this.buttonCancel);
      this.panel1.Controls.Add(this.buttonNumberAll);
      this.panel1.Font = null;
      this.panel1.Name = "panel1";
      this.toolTip.SetToolTip(this.panel1, componentResourceManager.GetString("panel1.ToolTip"));
      this.buttonSkipRemove.AccessibleDescription = null;
      this.buttonSkipRemove.AccessibleName = null;
      componentResourceManager.ApplyResources(this.buttonSkipRemove, "buttonSkipRemove");
      this.buttonSkipRemove.BackgroundImage = null;
      this.buttonSkipRemove.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonSkipRemove.Name = "buttonSkipRemove";
      this.toolTip.SetToolTip(this.buttonSkipRemove, componentResourceManager.GetString("buttonSkipRemove.ToolTip"));
      this.buttonSkipRemove.Click += new System.EventHandler(this.buttonSkipRemove_Click);
      this.buttonNumberSetReplace.AccessibleDescription = null;
      this.buttonNumberSetReplace.AccessibleName = null;
      componentResourceManager.ApplyResources(this.buttonNumberSetReplace, "buttonNumberSetReplace");
      this.buttonNumberSetReplace.BackgroundImage = null;
      this.buttonNumberSetReplace.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonNumberSetReplace.Name = "buttonNumberSetReplace";
      this.toolTip.SetToolTip(this.buttonNumberSetReplace, componentResourceManager.GetString("buttonNumberSetReplace.ToolTip"));
      this.buttonNumberSetReplace.Click += new System.EventHandler(this.buttonNumberSetReplace_Click);
      this.buttonHelp.AccessibleDescription = null;
      this.buttonHelp.AccessibleName = null;
      componentResourceManager.ApplyResources(this.buttonHelp, "buttonHelp");
      this.buttonHelp.BackgroundImage = null;
      this.buttonHelp.Name = "buttonHelp";
      this.toolTip.SetToolTip(this.buttonHelp, componentResourceManager.GetString("buttonHelp.ToolTip"));
      this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
      this.buttonCancel.AccessibleDescription = null;
      this.buttonCancel.AccessibleName = null;
      componentResourceManager.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.BackgroundImage = null;
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Name = "buttonCancel";
      this.toolTip.SetToolTip(this.buttonCancel, componentResourceManager.GetString("buttonCancel.ToolTip"));
      this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
      this.buttonNumberAll.AccessibleDescription = null;
      this.buttonNumberAll.AccessibleName = null;
      componentResourceManager.ApplyResources(this.buttonNumberAll, "buttonNumberAll");
      this.buttonNumberAll.BackgroundImage = null;
      this.buttonNumberAll.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonNumberAll.Name = "buttonNumberAll";
      this.toolTip.SetToolTip(this.buttonNumberAll, componentResourceManager.GetString("buttonNumberAll.ToolTip"));
      this.buttonNumberAll.Click += new System.EventHandler(this.buttonNumberAll_Click);
      this.label1.AccessibleDescription = null;
      this.label1.AccessibleName = null;
      componentResourceManager.ApplyResources(this.label1, "label1");
      this.label1.Font = null;
      this.label1.Name = "label1";
      this.toolTip.SetToolTip(this.label1, componentResourceManager.GetString("label1.ToolTip"));
      this.label2.AccessibleDescription = null;
      this.label2.AccessibleName = null;
      componentResourceManager.ApplyResources(this.label2, "label2");
      this.label2.Font = null;
      this.label2.Name = "label2";
      this.toolTip.SetToolTip(this.label2, componentResourceManager.GetString("label2.ToolTip"));
      this.labelElementType.AccessibleDescription = null;
      this.labelElementType.AccessibleName = null;
      componentResourceManager.ApplyResources(this.labelElementType, "labelElementType");
      this.labelElementType.Font = null;
      this.labelElementType.Name = "labelElementType";
      this.toolTip.SetToolTip(this.labelElementType, componentResourceManager.GetString("labelElementType.ToolTip"));
      this.textBoxNewNumber.AccessibleDescription = null;
      this.textBoxNewNumber.AccessibleName = null;
      componentResourceManager.ApplyResources(this.textBoxNewNumber, "textBoxNewNumber");
      this.textBoxNewNumber.BackgroundImage = null;
      this.textBoxNewNumber.Font = null;
      this.textBoxNewNumber.Name = "textBoxNewNumber";
      this.toolTip.SetToolTip(this.textBoxNewNumber, componentResourceManager.GetString("textBoxNewNumber.ToolTip"));
      this.labelElementName.AccessibleDescription = null;
      this.labelElementName.AccessibleName = null;
      componentResourceManager.ApplyResources(this.labelElementName, "labelElementName");
      this.labelElementName.Font = null;
      this.labelElementName.Name = "labelElementName";
      this.toolTip.SetToolTip(this.labelElementName, componentResourceManager.GetString("labelElementName.ToolTip"));
      this.label5.AccessibleDescription = null;
      this.label5.AccessibleName = null;
      componentResourceManager.ApplyResources(this.label5, "label5");
      this.label5.Font = null;
      this.label5.Name = "label5";
      this.toolTip.SetToolTip(this.label5, componentResourceManager.GetString("label5.ToolTip"));
      this.labelCurrentNumber.AccessibleDescription = null;
      this.labelCurrentNumber.AccessibleName = null;
      componentResourceManager.ApplyResources(this.labelCurrentNumber, "labelCurrentNumber");
      this.labelCurrentNumber.Font = null;
      this.labelCurrentNumber.Name = "labelCurrentNumber";
      this.toolTip.SetToolTip(this.labelCurrentNumber, componentResourceManager.GetString("labelCurrentNumber.ToolTip"));
      this.label7.AccessibleDescription = null;
      this.label7.AccessibleName = null;
      componentResourceManager.ApplyResources(this.label7, "label7");
      this.label7.Font = null;
      this.label7.Name = "label7";
      this.toolTip.SetToolTip(this.label7, componentResourceManager.GetString("label7.ToolTip"));
      base.AcceptButton = this.buttonNumberSetReplace;
      this.AccessibleDescription = null;
      this.AccessibleName = null;
      componentResourceManager.ApplyResources(this, "$this");
      this.BackgroundImage = null;
      base.CancelButton = this.buttonCancel;
      base.Controls.Add(this.labelCurrentNumber);
      base.Controls.Add(this.label7);
      base.Controls.Add(this.labelElementName);
      base.Controls.Add(this.label5);
      base.Controls.Add(this.textBoxNewNumber);
      base.Controls.Add(this.labelElementType);
      base.Controls.Add(this.label2);
      base.Controls.Add(this.label1);
      base.Controls.Add(this.panel1);
      this.Font = null;
      base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      base.MaximizeBox = false;
      base.MinimizeBox = false;
      base.Name = "ManuallyConfirmForm";
      this.toolTip.SetToolTip(this, componentResourceManager.GetString("$this.ToolTip"));
      this.panel1.ResumeLayout(false);
      base.ResumeLayout(false);
      base.PerformLayout();
    }

    public ElementNumberingHelper.ManuallyConfirm SetShapeToNumber(ShapeToNumber shapeToNumber, VisioDocumentHelper visioDocumentHelper)
    {
      this.shapeToNumber = shapeToNumber;
      visioDocumentHelper.SelectShape(shapeToNumber.Shape, true);
      // The element is cast to BPMNElement here and to BPMNObject on the next line, so it must be
      // of a type that supports both casts.
      this.labelElementType.Text = this.GetFriendlyName((BPMNElement) shapeToNumber.Element);
      this.labelElementName.Text = ((BPMNObject) shapeToNumber.Element).DisplayText;
      // When there is no old number, the label keeps whatever text it already had, either from
      // resources or from an earlier call on the same form.
      if (shapeToNumber.OldNumber != null)
      {
        this.labelCurrentNumber.Text = shapeToNumber.OldNumber;
      }
      this.textBoxNewNumber.Text = shapeToNumber.NewNumber;
      // Selecting the whole text lets the user overwrite the proposed number by just typing.
      this.textBoxNewNumber.SelectAll();
      // Blocks until the form closes; by then the clicked button's handler has set
      // ManuallyConfirm.
      base.ShowDialog();
      return this.ManuallyConfirm;
    }

    public IContainer Components
    {
      get
      {
        return this.components;
      }
    }

    /// <summary>
    /// Names the resource set that the localization helper loads for this form.
    /// </summary>
    public string ResourceManagerBaseName
    {
      get
      {
        return "PelvoLin.ProcessModeler.Addin.ElementNumbering.Resources.ManuallyConfirmForm";
      }
    }
  }
}
