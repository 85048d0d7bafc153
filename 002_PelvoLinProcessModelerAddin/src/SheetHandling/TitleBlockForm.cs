/*
 * Runs a modal dialog, reused through a single instance, that creates, recreates, edits or deletes
 * title block shapes on the pages of a Visio document. Each of the three entry methods stores the
 * target document and two scope flags, then opens the dialog. Radio buttons pick the operation and
 * enable the matching option group, and every control change re-enables Apply. Apply, or OK while
 * Apply is enabled, runs ProcessChanges. For visible documents it suspends the document's
 * selection, cell and shape-delete handlers, applies the operation to each page in scope, then
 * restores the active page and the handlers.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using System.Xml.Serialization;

using Microsoft.Office.Interop.Visio;

using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core;

using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;

#endregion Using directives

namespace PelvoLin.ProcessModeler.Addin.SheetHandling
{
	/// <summary>
	/// Dialog zum Anlegen, Bearbeiten und Löschen von Titelblöcken.
	/// </summary>
	public class TitleBlockForm : System.Windows.Forms.Form, ILocalizableForm
	{

		/// <summary>
		/// Resource keys for the window title, one per entry method, resolved through
		/// GetFormResourceString.
		/// </summary>
		public const string
		  FORM_TEXT_DIAGRAM = "form.text.diagram",
          FORM_TEXT_PROCESSLEVEL = "form.text.processlevel",
          FORM_TEXT_SINGLEPAGE = "form.text.singlepage";

		#region Private Fields
		/// <summary>
		/// Owns the designer tooltip and the extra tooltip made in TitleBlockForm_Load, is released
		/// in Dispose and is exposed through Components.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panelButtons;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonApply;
		private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.GroupBox groupBoxTitleBlock;
        private System.Windows.Forms.RadioButton radioButtonCreate;
        private System.Windows.Forms.RadioButton radioButtonDelete;
        private System.Windows.Forms.RadioButton radioButtonEdit;
        private FormResourceManager formResourceManager;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox checkBoxPreservePos;
        private System.Windows.Forms.RadioButton radioButtonRecreate;
        private System.Windows.Forms.RadioButton radioButtonCreateMissing;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox textBoxDescription;
        private System.Windows.Forms.TextBox textBoxStatus;
        private System.Windows.Forms.CheckBox checkBoxStatus;
        private System.Windows.Forms.CheckBox checkBoxDesc;
        private System.Windows.Forms.CheckBox checkBoxRefreshLogo;
		#endregion Private Fields

		#region Constructors and finalizer

        /// <summary>
        /// Created lazily by Instance and then reused, so checked options and typed texts stay as
        /// they were when the dialog is opened again.
        /// </summary>
        private static TitleBlockForm instance;

		// Constructors
		private TitleBlockForm()
		{
			// Erforderlich für die Windows Form-Designerunterstützung
			InitializeComponent();
            IconHelper.Instance.HandleEditionSensitivity(this);

            formResourceManager = PelvoLin.ProcessModeler.Common.Localization.FormHelper.Instance.LocalizeResources(
                       this, Assembly.GetExecutingAssembly());
            // Brings the group boxes in line with the designer defaults: Edit is checked, so
            // groupBox2 starts enabled and groupBox1 disabled. The handler ignores its arguments,
            // so nulls are fine here.
            CheckedChanged(null, null);
		}

        /// <summary>
        /// Singleton-Instance
        /// </summary>
        public static TitleBlockForm Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TitleBlockForm();
                }
                return instance;
            }
        }
        #endregion

        #region public methods
        
        /// <summary>
        /// TitleBlockForm für Diagram aufrufen
        /// </summary>
        /// <param name="visioDocument"></param>
        public void ShowDialogForDiagram(VisioDocument visioDocument)
        {
            // ProcessChanges reads the document and both flags, so each entry method sets them
            // before ShowDialog.
            this.visioDocument = visioDocument;

            calledFromDiagram = true;
            // With calledFromProcessLevel alone, ProcessChanges limits the scope to pages sharing
            // the active page's logical id.
            calledFromProcessLevel = false;

            this.Text = GetFormResourceString(FORM_TEXT_DIAGRAM);
            // Re-enabled because a successful Apply in an earlier session leaves it disabled, and
            // buttonOK_Click only processes while Apply is enabled.
            this.buttonApply.Enabled = true;
            // Blocks until closed; OK and Close carry a DialogResult, so they close the dialog
            // after their click handlers run.
            this.ShowDialog();
        }

        /// <summary>
        /// TitleBlockForm für ProcessLevel aufrufen
        /// </summary>
        /// <param name="visioDocument"></param>
        public void ShowDialogForProcessLevel(VisioDocument visioDocument)
        {
            this.visioDocument = visioDocument;

            calledFromDiagram = false;
            calledFromProcessLevel = true;

            this.Text = GetFormResourceString(FORM_TEXT_PROCESSLEVEL);
            this.buttonApply.Enabled = true;
            this.ShowDialog();
        }

        /// <summary>
        /// TitleBlockForm für SinglePage aufrufen
        /// </summary>
        /// <param name="visioDocument"></param>
        public void ShowDialogForSinglePage(VisioDocument visioDocument)
        {
            this.visioDocument = visioDocument;

            calledFromDiagram = false;
            // Both flags false means only the active page is processed.
            calledFromProcessLevel = false;

            this.Text = GetFormResourceString(FORM_TEXT_SINGLEPAGE);
            this.buttonApply.Enabled = true;
            this.ShowDialog();
        }

        #endregion public methods

        #region protected methods
        
        /// <summary>
        /// Räumt die verwendeten Ressourcen auf.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TitleBlockForm));
            this.panelButtons = new System.Windows.Forms.Panel();
            this.buttonApply = new System.Windows.Forms.Button();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.radioButtonCreate = new System.Windows.Forms.RadioButton();
            this.radioButtonDelete = new System.Windows.Forms.RadioButton();
            this.radioButtonEdit = new System.Windows.Forms.RadioButton();
            this.checkBoxPreservePos = new System.Windows.Forms.CheckBox();
            this.radioButtonRecreate = new System.Windows.Forms.RadioButton();
            this.radioButtonCreateMissing = new System.Windows.Forms.RadioButton();
            this.checkBoxStatus = new System.Windows.Forms.CheckBox();
            this.checkBoxDesc = new System.Windows.Forms.CheckBox();
            this.checkBoxRefreshLogo = new System.Windows.Forms.CheckBox();
            this.groupBoxTitleBlock = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.textBoxDescription = new System.Windows.Forms.TextBox();
            this.textBoxStatus = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.panelButtons.SuspendLayout();
            this.groupBoxTitleBlock.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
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
            this.panelButtons.Controls.Add(this.buttonClose);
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
            // buttonClose
            // 
            this.buttonClose.AccessibleDescription = null;
            this.buttonClose.AccessibleName = null;
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.BackgroundImage = null;
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Font = null;
            this.buttonClose.Name = "buttonClose";
            this.toolTip.SetToolTip(this.buttonClose, resources.GetString("buttonClose.ToolTip"));
            this.buttonClose.Click += new System.EventHandler(this.buttonCancel_Click);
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
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // radioButtonCreate
            // 
            this.radioButtonCreate.AccessibleDescription = null;
            this.radioButtonCreate.AccessibleName = null;
            resources.ApplyResources(this.radioButtonCreate, "radioButtonCreate");
            this.radioButtonCreate.BackgroundImage = null;
            this.radioButtonCreate.Font = null;
            this.radioButtonCreate.Name = "radioButtonCreate";
            this.toolTip.SetToolTip(this.radioButtonCreate, resources.GetString("radioButtonCreate.ToolTip"));
            this.radioButtonCreate.CheckedChanged += new System.EventHandler(this.CheckedChanged);
            // 
            // radioButtonDelete
            // 
            this.radioButtonDelete.AccessibleDescription = null;
            this.radioButtonDelete.AccessibleName = null;
            resources.ApplyResources(this.radioButtonDelete, "radioButtonDelete");
            this.radioButtonDelete.BackgroundImage = null;
            this.radioButtonDelete.Font = null;
            this.radioButtonDelete.Name = "radioButtonDelete";
            this.toolTip.SetToolTip(this.radioButtonDelete, resources.GetString("radioButtonDelete.ToolTip"));
            this.radioButtonDelete.CheckedChanged += new System.EventHandler(this.CheckedChanged);
            // 
            // radioButtonEdit
            // 
            this.radioButtonEdit.AccessibleDescription = null;
            this.radioButtonEdit.AccessibleName = null;
            resources.ApplyResources(this.radioButtonEdit, "radioButtonEdit");
            this.radioButtonEdit.BackgroundImage = null;
            this.radioButtonEdit.Checked = true;
            this.radioButtonEdit.Font = null;
            this.radioButtonEdit.Name = "radioButtonEdit";
            this.radioButtonEdit.TabStop = true;
            this.toolTip.SetToolTip(this.radioButtonEdit, resources.GetString("radioButtonEdit.ToolTip"));
            this.radioButtonEdit.CheckedChanged += new System.EventHandler(this.CheckedChanged);
            // 
            // checkBoxPreservePos
            // 
            this.checkBoxPreservePos.AccessibleDescription = null;
            this.checkBoxPreservePos.AccessibleName = null;
            resources.ApplyResources(this.checkBoxPreservePos, "checkBoxPreservePos");
            this.checkBoxPreservePos.BackgroundImage = null;
            this.checkBoxPreservePos.Font = null;
            this.checkBoxPreservePos.Name = "checkBoxPreservePos";
            this.toolTip.SetToolTip(this.checkBoxPreservePos, resources.GetString("checkBoxPreservePos.ToolTip"));
            this.checkBoxPreservePos.CheckedChanged += new System.EventHandler(this.CheckBoxCheckedChanged);
            // 
            // radioButtonRecreate
            // 
            this.radioButtonRecreate.AccessibleDescription = null;
            this.radioButtonRecreate.AccessibleName = null;
            resources.ApplyResources(this.radioButtonRecreate, "radioButtonRecreate");
            this.radioButtonRecreate.BackgroundImage = null;
            this.radioButtonRecreate.Checked = true;
            this.radioButtonRecreate.Font = null;
            this.radioButtonRecreate.Name = "radioButtonRecreate";
            this.radioButtonRecreate.TabStop = true;
            this.toolTip.SetToolTip(this.radioButtonRecreate, resources.GetString("radioButtonRecreate.ToolTip"));
            this.radioButtonRecreate.CheckedChanged += new System.EventHandler(this.CreateCheckedChanged);
            // 
            // radioButtonCreateMissing
            // 
            this.radioButtonCreateMissing.AccessibleDescription = null;
            this.radioButtonCreateMissing.AccessibleName = null;
            resources.ApplyResources(this.radioButtonCreateMissing, "radioButtonCreateMissing");
            this.radioButtonCreateMissing.BackgroundImage = null;
            this.radioButtonCreateMissing.Font = null;
            this.radioButtonCreateMissing.Name = "radioButtonCreateMissing";
            this.toolTip.SetToolTip(this.radioButtonCreateMissing, resources.GetString("radioButtonCreateMissing.ToolTip"));
            this.radioButtonCreateMissing.CheckedChanged += new System.EventHandler(this.CreateCheckedChanged);
            // 
            // checkBoxStatus
            // 
            this.checkBoxStatus.AccessibleDescription = null;
            this.checkBoxStatus.AccessibleName = null;
            resources.ApplyResources(this.checkBoxStatus, "checkBoxStatus");
            this.checkBoxStatus.BackgroundImage = null;
            this.checkBoxStatus.Font = null;
            this.checkBoxStatus.Name = "checkBoxStatus";
            this.toolTip.SetToolTip(this.checkBoxStatus, resources.GetString("checkBoxStatus.ToolTip"));
            this.checkBoxStatus.CheckedChanged += new System.EventHandler(this.CheckBoxCheckedChanged);
            // 
            // checkBoxDesc
            // 
            this.checkBoxDesc.AccessibleDescription = null;
            this.checkBoxDesc.AccessibleName = null;
            resources.ApplyResources(this.checkBoxDesc, "checkBoxDesc");
            this.checkBoxDesc.BackgroundImage = null;
            this.checkBoxDesc.Font = null;
            this.checkBoxDesc.Name = "checkBoxDesc";
            this.toolTip.SetToolTip(this.checkBoxDesc, resources.GetString("checkBoxDesc.ToolTip"));
            this.checkBoxDesc.CheckedChanged += new System.EventHandler(this.CheckBoxCheckedChanged);
            // 
            // checkBoxRefreshLogo
            // 
            this.checkBoxRefreshLogo.AccessibleDescription = null;
            this.checkBoxRefreshLogo.AccessibleName = null;
            resources.ApplyResources(this.checkBoxRefreshLogo, "checkBoxRefreshLogo");
            this.checkBoxRefreshLogo.BackgroundImage = null;
            this.checkBoxRefreshLogo.Checked = true;
            this.checkBoxRefreshLogo.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxRefreshLogo.Font = null;
            this.checkBoxRefreshLogo.Name = "checkBoxRefreshLogo";
            this.toolTip.SetToolTip(this.checkBoxRefreshLogo, resources.GetString("checkBoxRefreshLogo.ToolTip"));
            this.checkBoxRefreshLogo.CheckedChanged += new System.EventHandler(this.CheckBoxCheckedChanged);
            // 
            // groupBoxTitleBlock
            // 
            this.groupBoxTitleBlock.AccessibleDescription = null;
            this.groupBoxTitleBlock.AccessibleName = null;
            resources.ApplyResources(this.groupBoxTitleBlock, "groupBoxTitleBlock");
            this.groupBoxTitleBlock.BackgroundImage = null;
            this.groupBoxTitleBlock.Controls.Add(this.groupBox2);
            this.groupBoxTitleBlock.Controls.Add(this.groupBox1);
            this.groupBoxTitleBlock.Controls.Add(this.radioButtonEdit);
            this.groupBoxTitleBlock.Controls.Add(this.radioButtonDelete);
            this.groupBoxTitleBlock.Controls.Add(this.radioButtonCreate);
            this.groupBoxTitleBlock.Font = null;
            this.groupBoxTitleBlock.Name = "groupBoxTitleBlock";
            this.groupBoxTitleBlock.TabStop = false;
            this.toolTip.SetToolTip(this.groupBoxTitleBlock, resources.GetString("groupBoxTitleBlock.ToolTip"));
            // 
            // groupBox2
            // 
            this.groupBox2.AccessibleDescription = null;
            this.groupBox2.AccessibleName = null;
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.BackgroundImage = null;
            this.groupBox2.Controls.Add(this.textBoxDescription);
            this.groupBox2.Controls.Add(this.textBoxStatus);
            this.groupBox2.Controls.Add(this.checkBoxStatus);
            this.groupBox2.Controls.Add(this.checkBoxDesc);
            this.groupBox2.Controls.Add(this.checkBoxRefreshLogo);
            this.groupBox2.Font = null;
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox2, resources.GetString("groupBox2.ToolTip"));
            // 
            // textBoxDescription
            // 
            this.textBoxDescription.AccessibleDescription = null;
            this.textBoxDescription.AccessibleName = null;
            resources.ApplyResources(this.textBoxDescription, "textBoxDescription");
            this.textBoxDescription.BackgroundImage = null;
            this.textBoxDescription.Font = null;
            this.textBoxDescription.Name = "textBoxDescription";
            this.toolTip.SetToolTip(this.textBoxDescription, resources.GetString("textBoxDescription.ToolTip"));
            this.textBoxDescription.TextChanged += new System.EventHandler(this.textBoxDescription_TextChanged);
            // 
            // textBoxStatus
            // 
            this.textBoxStatus.AccessibleDescription = null;
            this.textBoxStatus.AccessibleName = null;
            resources.ApplyResources(this.textBoxStatus, "textBoxStatus");
            this.textBoxStatus.BackgroundImage = null;
            this.textBoxStatus.Font = null;
            this.textBoxStatus.Name = "textBoxStatus";
            this.toolTip.SetToolTip(this.textBoxStatus, resources.GetString("textBoxStatus.ToolTip"));
            this.textBoxStatus.TextChanged += new System.EventHandler(this.textBoxStatus_TextChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.AccessibleDescription = null;
            this.groupBox1.AccessibleName = null;
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.BackgroundImage = null;
            this.groupBox1.Controls.Add(this.checkBoxPreservePos);
            this.groupBox1.Controls.Add(this.radioButtonRecreate);
            this.groupBox1.Controls.Add(this.radioButtonCreateMissing);
            this.groupBox1.Font = null;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
            // 
            // TitleBlockForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.CancelButton = this.buttonClose;
            this.Controls.Add(this.groupBoxTitleBlock);
            this.Controls.Add(this.panelButtons);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TitleBlockForm";
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.Load += new System.EventHandler(this.TitleBlockForm_Load);
            this.panelButtons.ResumeLayout(false);
            this.groupBoxTitleBlock.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		#region UI Event Handling Methods
		/// <summary>
		/// Nothing is done here; the dialog closes because buttonClose carries DialogResult.Cancel.
		/// </summary>
		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
		}

		private void buttonApply_Click(object sender, System.EventArgs e)
		{
            ProcessChanges();
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
            // Avoids repeating work: after a successful Apply with no further change, OK just
            // closes without running the operation again.
            if (buttonApply.Enabled)
                ProcessChanges();
		}

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			VisioDocumentHelper.ShowHelpTopic(22600);
		}

        /// <summary>
        /// Shared by the Create, Edit and Delete radio buttons. Create enables only groupBox1, Edit
        /// enables only groupBox2, and Delete disables both. A switch fires this once for the
        /// button being unchecked and once for the one being checked, but the result depends only
        /// on the final states.
        /// </summary>
        private void CheckedChanged(object sender, System.EventArgs e)
        {
            this.buttonApply.Enabled = true;
            this.groupBox1.Enabled = radioButtonCreate.Checked;
            this.groupBox2.Enabled = radioButtonEdit.Checked;
        }

        private void ProcessChanges()
        {
            // The handlers are turned back on at the end of the method, after the catch, so they
            // are restored even when the operation throws.
            if (visioDocument is VisibleVisioDocument)
            {
                ((VisibleVisioDocument) visioDocument).DisableSelectionChangedEventHandler();
                ((VisibleVisioDocument)visioDocument).DisableCellChangedEventHandler();
                ((VisibleVisioDocument)visioDocument).DisableBeforeShapeDeleteEventHandler();
            }

            // Remembered because the Edit branch selects each page it changes; this page is
            // selected again at the end.
            IVPage activePage = this.visioDocument.ActivePage;

            try
            {
                IList pages = new ArrayList();
                if (calledFromDiagram || calledFromProcessLevel)
                {
                    // Logical id of the active page. In ProcessLevel mode, a page is kept only
                    // when its own id equals this one.
                    string logicalId = visioDocument.VisioDocumentHelper.GetLogicalIdByPageSheet(visioDocument.ActivePage.PageSheet);
                    // In Diagram mode no filter applies, so every page of the document is added.
                    foreach (IVPage page in visioDocument.Document.Pages)
                    {
                        //ohne Diagram alle Level unter der aktuellen Ursprungsseite finden
                        if (!calledFromDiagram)
                        {
                            string pageLogicalId = visioDocument.VisioDocumentHelper.GetLogicalIdByPageSheet(page.PageSheet);
                            if (!logicalId.Equals(pageLogicalId))
                            {
                                continue;
                            }
                        }
                        pages.Add(page);
                    }
                } else
                {
                    pages.Add(visioDocument.ActivePage);
                }

                if (this.radioButtonCreate.Checked)
                {
                    // With Recreate, existing title blocks are deleted and rebuilt. With
                    // CreateMissing, only pages without a title block get one.
                    bool recreate = this.radioButtonRecreate.Checked;
                    bool preservePos = this.checkBoxPreservePos.Checked;
                    // The first block created is built with CreateNewTitleBlock(page, true), and
                    // later pages pass it to the other overload. For three pages needing blocks,
                    // page one makes firstNewTitleBlock and pages two and three are built from it.
                    Shape firstNewTitleBlock = null;

                    foreach (IVPage page in pages)
                    {
                        Shape titleBlock = visioDocument.SimpleTitleBlock.GetTitleBlockByPage(page);
                        if (titleBlock == null || recreate)
                        {
                            String pinX = null, pinY = null;
                            if (titleBlock != null)
                            {
                                // Read before Delete, because the old shape is gone afterwards.
                                // Under CreateMissing only pages without a block get here, so pinX
                                // stays null and a checked but disabled preservePos has no effect.
                                if (preservePos)
                                {
                                    pinX = VisioDocumentHelper.GetStringCustomProperty(titleBlock, "PinX");
                                    pinY = VisioDocumentHelper.GetStringCustomProperty(titleBlock, "PinY");
                                }
                            }
                            if (titleBlock != null)
                                titleBlock.Delete();

                            Shape newTitleBlock;
                            if (firstNewTitleBlock == null)
                            {
                                firstNewTitleBlock = visioDocument.SimpleTitleBlock.CreateNewTitleBlock(page, true);
                                newTitleBlock = firstNewTitleBlock;
                            }
                            else
                            {
                                newTitleBlock = visioDocument.SimpleTitleBlock.CreateNewTitleBlock(page, firstNewTitleBlock);
                            }

                            // The position is applied only when both values were read; otherwise
                            // the new block keeps its creation position.
                            if (preservePos && pinX != null && pinY != null)
                            {
                                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(newTitleBlock, "PinX", pinX);
                                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(newTitleBlock, "PinY", pinY);
                            }
                        }
                    }

                }
                else if (this.radioButtonEdit.Checked)
                {
                    foreach (IVPage page in pages)
                    {
                        // Each page is selected before its title block is edited; the page
                        // remembered in activePage is selected again at the end.
                        visioDocument.VisioDocumentHelper.SelectPage(page, true);
                        Shape titleBlock = visioDocument.SimpleTitleBlock.GetTitleBlockByPage(page);
                        if (titleBlock != null)
                        {
                            // Each text update has its own try, so a failure is logged and the
                            // description, the logo and the remaining pages are still processed.
                            if (this.checkBoxStatus.Checked)
                            {
                                //das Textfeld war nicht vorhanden und muss erst durch Update des Stencils eingefügt werden
                                try
                                {
                                    visioDocument.SimpleTitleBlock.UpdateTextOfShape(titleBlock.Shapes["Status"],
                                        this.textBoxStatus.Text);
                                }
                                catch (Exception ex)
                                {
                                    PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                                    PMLogger.Instance.DebugLog(ex);
                                }
                            }
                            if (this.checkBoxDesc.Checked)
                            {
                                try
                                {
                                    visioDocument.SimpleTitleBlock.UpdateTextOfShape(titleBlock.Shapes["ShortDescription"],
                                        this.textBoxDescription.Text);
                                }
                                catch (Exception ex)
                                {
                                    PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                                    PMLogger.Instance.DebugLog(ex);
                                }
                            }
                            // Not wrapped like the text updates: an exception here reaches the
                            // outer catch and skips the pages after this one.
                            if (this.checkBoxRefreshLogo.Checked)
                            {
                                visioDocument.SimpleTitleBlock.UpdateLogoForTitleBlock(titleBlock);
                            }
                        }
                    }
                    
                }
                else if (this.radioButtonDelete.Checked)
                {
                    foreach (IVPage page in pages)
                    {
                        Shape titleBlock = visioDocument.SimpleTitleBlock.GetTitleBlockByPage(page);
                        if (titleBlock != null)
                        {
                            titleBlock.Delete();
                        }
                    }
                }

                // Reached only when no exception occurred. After a failure Apply stays enabled, so
                // OK will try the operation again.
                this.buttonApply.Enabled = false;
            }
            catch (Exception ex)
            {
                PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                PMLogger.Instance.DebugLog(ex);
                ExceptionUtil.Instance.ShowException(ex);
            }

            if (activePage != null)
                visioDocument.VisioDocumentHelper.SelectPage(activePage, true);

            if (visioDocument is VisibleVisioDocument)
            {
                ((VisibleVisioDocument) visioDocument).EnableSelectionChangedEventHandler();
                ((VisibleVisioDocument)visioDocument).EnableCellChangedEventHandler();
                ((VisibleVisioDocument)visioDocument).EnableBeforeShapeDeleteEventHandler();
            }
        }

        private void CreateCheckedChanged(object sender, System.EventArgs e)
        {
            this.buttonApply.Enabled = true;
            // Keeping the position only makes sense when existing blocks are replaced, so the
            // check box is usable only with Recreate.
            this.checkBoxPreservePos.Enabled = this.radioButtonRecreate.Checked;
        }


        /// <summary>
        /// Shared by all four option check boxes; any change marks the dialog as having pending
        /// work.
        /// </summary>
        private void CheckBoxCheckedChanged(object sender, System.EventArgs e)
        {
            this.buttonApply.Enabled = true;
        }

        private void textBoxStatus_TextChanged(object sender, System.EventArgs e)
        {
            // Typing a status ticks its check box, so the text is written on the next Apply
            // without a separate click.
            this.checkBoxStatus.Checked = true;
            if (checkBoxStatus.Checked)
            {
                this.buttonApply.Enabled = true;
            }
        }

        private void textBoxDescription_TextChanged(object sender, System.EventArgs e)
        {
            // Same as for the status text: editing the description selects it for the next Apply.
            this.checkBoxDesc.Checked = true;
            if (this.checkBoxDesc.Checked)
            {
                this.buttonApply.Enabled = true;
            }
        }

        #endregion UI Event Handling Methods

        #region ILocalizableForm Members

        public string ResourceManagerBaseName
        {
            get { return "PelvoLin.ProcessModeler.Addin.SheetHandling.Resources.TitleBlockForm"; }
        }

        public System.ComponentModel.IContainer Components
        {
            get { return this.components; }
        }

        /// <summary>
        /// Falls back to an empty string when no resource manager was set up.
        /// </summary>
        public string GetFormResourceString(string key)
        {
            if (formResourceManager != null)
                return formResourceManager.GetStringValueOrNull(key);
            else
                return "";
        }

        #endregion

        private System.Windows.Forms.Button buttonClose;

        /// <summary>
        /// Set by the entry methods and read by ProcessChanges.
        /// </summary>
        private VisioDocument visioDocument;

        /// <summary>
        /// True selects every page of the document.
        /// </summary>
        private bool calledFromDiagram = false;

        /// <summary>
        /// True, with calledFromDiagram false, selects the pages sharing the active page's logical
        /// id.
        /// </summary>
        private bool calledFromProcessLevel = false;

        private void TitleBlockForm_Load(object sender, EventArgs e) {
            // Registered in components, so it is released together with the designer tooltip when
            // the form is disposed.
            System.Windows.Forms.ToolTip tt = new System.Windows.Forms.ToolTip(this.components);
            foreach (System.Windows.Forms.Control c in this.Controls) {
                this.GetToolTips(c, tt);
            }
        }

        /// <summary>
        /// Copies the designer tooltip text of a control into the given tooltip, then recurses into
        /// its children so controls inside panels and group boxes are covered too.
        /// </summary>
        private void GetToolTips(System.Windows.Forms.Control c, System.Windows.Forms.ToolTip t) {
            String tip;
            if ((tip = this.toolTip.GetToolTip(c)) != null) {
                t.SetToolTip(c, tip);
            }
            foreach (System.Windows.Forms.Control co in c.Controls) {
                this.GetToolTips(co, t);
            }
        }
    }
}
