/*
 * A dialog that lets the user pick the activity a compensation event refers to. SetCompensateEvent
 * must be called after construction and before showing the dialog, because it stores the event and
 * fills the list with every activity that is not itself a compensation activity and has a shape.
 * Each row keeps its Visio shape in Tag. Confirming with the OK button, a double-click or Enter
 * resolves the shape back to its model element and links it to the event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Reflection;
using System.Drawing.Drawing2D;

using PelvoLin.ProcessModeler.Addin.ImageLists;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Exception;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using System.Drawing.Text;

namespace PelvoLin.ProcessModeler.Addin.SheetHandling {
  public class AttachActivityToCompensateForm : Form, ILocalizableForm {
    private Panel panelCenter;
    private GroupBox groupBox1;
    private Panel panelButtons;
    private Button buttonHelp;
    private Button buttonCancel;
    private Button buttonOK;
    private System.ComponentModel.IContainer components = null;
    private ListView listViewActivities;
    private ColumnHeader columnHeader1;

    private VisioDocument visioDocument;
    private BPMNEvent compensateEvent;
    private BPMNElementImageList elementImageList = new BPMNElementImageList();


    public AttachActivityToCompensateForm(VisioDocument visioDocument) {
      this.visioDocument = visioDocument;

      InitializeComponent();

      IconHelper.Instance.HandleEditionSensitivity(this);
      FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());

      listViewActivities.View = View.Details;
      listViewActivities.Sorting = SortOrder.None;
      listViewActivities.ListViewItemSorter = new Util.ListViewItemSorter(listViewActivities);

      listViewActivities.SmallImageList = elementImageList.ImageList;

      listViewActivities.Columns.Clear();
      listViewActivities.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pm.attachactivitytocompensate.form.column.element"), 140, HorizontalAlignment.Left);
      listViewActivities.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pm.attachactivitytocompensate.form.column.processlevel"), 130, HorizontalAlignment.Left);
      listViewActivities.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pm.attachactivitytocompensate.form.column.sheet"), 130, HorizontalAlignment.Left);

      // OK stays disabled until exactly one row is selected; see
      // listViewActivities_SelectedIndexChanged.
      buttonOK.Enabled = false;
    }

    public string ResourceManagerBaseName {
      get {
        return "PelvoLin.ProcessModeler.Addin.SheetHandling.Resources.AttachActivityToCompensateForm";
      }
    }

    public IContainer Components {
      get {
        return this.components;
      }
    }

    public void SetCompensateEvent(BPMNEvent compensateEvent) {
      this.compensateEvent = compensateEvent;

      // The element's first shape supplies the page, which gives the process-level and sheet
      // columns, and it is kept in Tag for buttonOK_Click.
      foreach (BPMNElement el in visioDocument.ElementModel.Elements) {
        if (el is BPMNActivity && !((BPMNActivity)el).IsCompensation()) {
          Microsoft.Office.Interop.Visio.Shape shape = (Microsoft.Office.Interop.Visio.Shape)el.Shapes[0];
          if (shape != null) {
            ListViewItem item = new ListViewItem(((BPMNObject)el).DisplayText, this.elementImageList.GetImageIndex(el));
            item.UseItemStyleForSubItems = false;
            // Per-item style is turned off so that each row and its sub-items can keep their own
            // font and color.
            item.Font = new Font(item.Font, FontStyle.Regular);
            item.ForeColor = Color.Black;
            item.SubItems.Add(visioDocument.VisioDocumentHelper.GetProcessLevelName(shape.ContainingPage.PageSheet));
            item.SubItems.Add(shape.ContainingPage.Name);
            item.Tag = shape;
            listViewActivities.Items.Add(item);
          }
        }
      }
    }

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
        this.elementImageList.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AttachActivityToCompensateForm));
      this.panelCenter = new System.Windows.Forms.Panel();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.listViewActivities = new System.Windows.Forms.ListView();
      this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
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
      this.groupBox1.Controls.Add(this.listViewActivities);
      this.groupBox1.Font = null;
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // listViewActivities
      // 
      this.listViewActivities.AccessibleDescription = null;
      this.listViewActivities.AccessibleName = null;
      resources.ApplyResources(this.listViewActivities, "listViewActivities");
      this.listViewActivities.BackgroundImage = null;
      this.listViewActivities.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
      this.listViewActivities.Font = null;
      this.listViewActivities.FullRowSelect = true;
      this.listViewActivities.MultiSelect = false;
      this.listViewActivities.Name = "listViewActivities";
      this.listViewActivities.UseCompatibleStateImageBehavior = false;
      this.listViewActivities.DoubleClick += new System.EventHandler(this.listViewActivities_DoubleClick);
      this.listViewActivities.SelectedIndexChanged += new System.EventHandler(this.listViewActivities_SelectedIndexChanged);
      this.listViewActivities.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewActivities_KeyDown);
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
      // AttachActivityToCompensateForm
      // 
      this.AcceptButton = this.buttonOK;
      this.AccessibleDescription = null;
      this.AccessibleName = null;
      resources.ApplyResources(this, "$this");
      this.BackgroundImage = null;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.panelButtons);
      this.Controls.Add(this.panelCenter);
      this.Font = null;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "AttachActivityToCompensateForm";
      this.panelCenter.ResumeLayout(false);
      this.groupBox1.ResumeLayout(false);
      this.panelButtons.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// The stored shape is mapped back to its element through the shape's unique ID, creating one
    /// if it has none. Only intermediate and end events receive the selected activity, yet the
    /// dialog still closes with OK for other event types.
    /// </summary>
    private void buttonOK_Click(object sender, EventArgs e) {
      if (listViewActivities.SelectedItems == null || listViewActivities.SelectedItems.Count == 0) {
        return;
      }

      Microsoft.Office.Interop.Visio.Shape shape = (Microsoft.Office.Interop.Visio.Shape)listViewActivities.SelectedItems[0].Tag;
      BPMNElement el = this.visioDocument.ElementModel.GetElementByShapeId(shape.get_UniqueID((short)Microsoft.Office.Interop.Visio.VisUniqueIDArgs.visGetOrMakeGUID));

      if (this.compensateEvent is BPMNIntermediateEvent && el is BPMNActivity) {
        ((BPMNIntermediateEvent)this.compensateEvent).SetActivity(el);
      } else if (this.compensateEvent is BPMNEndEvent && el is BPMNActivity) {
        ((BPMNEndEvent)this.compensateEvent).SetActivity(el);
      }

      this.DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// Double-click and Enter reuse the OK handler only while OK is enabled, so they do nothing
    /// without a single selection.
    /// </summary>
    private void listViewActivities_DoubleClick(object sender, EventArgs e) {
      if (this.buttonOK.Enabled) {
        this.buttonOK_Click(sender, e);
      }
    }

    private void listViewActivities_SelectedIndexChanged(object sender, EventArgs e) {
      this.buttonOK.Enabled = this.listViewActivities.SelectedItems.Count == 1;
    }

    private void listViewActivities_KeyDown(object sender, KeyEventArgs e) {
      if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return) {
        if (this.buttonOK.Enabled) {
          this.buttonOK_Click(sender, e);
        }
      }
    }

  } // class AttachActivityToCompensateForm

} // namespace
