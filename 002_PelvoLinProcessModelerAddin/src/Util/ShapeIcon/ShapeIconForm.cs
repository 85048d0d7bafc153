/*
 * Shows a dialog where the user either removes a shape's icon or picks an image for it, then sets
 * the icon's alignment, size and transparency. Picking a file raises FileReferenceChanged, which
 * resolves a local path and calls UpdatePreview. UpdatePreview loads the image into the preview
 * box and imports it into the active Visio page to measure its width and height in millimetres.
 * UpdateButton shows the option groups and enables OK only when Remove is chosen or a preview has
 * loaded. Clicking OK turns the selected alignment panel's pixel position and the entered values
 * into a ShapeIconProperties object, which the caller reads through Properties after ShowDialog.
 */
using System;
using System.Collections;
using System.Reflection;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using DevAge.Windows.Forms;
using Microsoft.Office.Interop.Visio;
using Visio = Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Util.ShapeIcon
{
    /// <summary>
    /// Zusammenfassung für ShapeIconForm.
    /// </summary>
    public class ShapeIconForm : System.Windows.Forms.Form, ILocalizableForm
    {
        private System.Windows.Forms.GroupBox groupBoxAlignment;
        private System.Windows.Forms.RadioButton radioButtonRemove;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.GroupBox groupBoxUpdate;
        private System.Windows.Forms.Label labelWidth;
        private System.Windows.Forms.TextBox textBoxWidth;
        private System.Windows.Forms.Label labelHeight;
        private System.Windows.Forms.TextBox textBoxHeight;
        private System.Windows.Forms.GroupBox groupBoxPreview;
        /// <summary>
        /// Steps by 5 and starts at 25; buttonOK_Click casts its value to int for the properties.
        /// </summary>
        private System.Windows.Forms.NumericUpDown numericUpDownTransparency;
        private System.Windows.Forms.Label labelTransparency;
        private System.Windows.Forms.GroupBox groupBoxSize;
        private System.Windows.Forms.CheckBox checkBoxAspectRatio;
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.RadioButton radioButtonUpdate;
        private System.Windows.Forms.RadioButton radioButtonTargetSize;
        private System.Windows.Forms.RadioButton radioButtonCustomSize;
        private System.Windows.Forms.Label labelBlack;
        /// <summary>
        /// Resized and positioned over labelBlack by UpdatePreviewWithAspectRatio, so labelBlack
        /// acts as the preview's bounding frame.
        /// </summary>
        private System.Windows.Forms.PictureBox pictureBoxPreview;
        private System.Windows.Forms.Panel panelButtons;
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private FileReferenceControl fileReferenceControl;
        private System.Windows.Forms.Label labelRectangle;
        /// <summary>
        /// The alignment panels share PanelAlign_Click; buttonOK_Click reads only the Left and Top
        /// of the selected panel, so positions applied from resources must match the pixel
        /// constants checked there.
        /// </summary>
        private System.Windows.Forms.Panel panelAlign14;
        private System.Windows.Forms.Panel panelAlign21;
        private System.Windows.Forms.Panel panelAlign12;
        private System.Windows.Forms.Panel panelAlign31;
        private System.Windows.Forms.Panel panelAlign53;
        private System.Windows.Forms.Panel panelAlign43;
        private System.Windows.Forms.Panel panelAlign13;
        private System.Windows.Forms.Panel panelAlign23;
        private System.Windows.Forms.Panel panelAlign32;
        private System.Windows.Forms.Panel panelAlign42;
        private System.Windows.Forms.Panel panelAlign52;
        private System.Windows.Forms.Panel panelAlign41;
        private System.Windows.Forms.Panel panelAlign24;
        private System.Windows.Forms.Panel panelAlign34;
        private System.Windows.Forms.Panel panelAlign44;
        private System.Windows.Forms.Panel panelAlign54;
        private System.Windows.Forms.Panel panelAlign35;
        private System.Windows.Forms.Panel panelAlign25;
        private System.Windows.Forms.Panel panelAlign22;
        private System.Windows.Forms.Panel panelAlign33;
        private System.Windows.Forms.Panel panelAlign45;

        /// <summary>
        /// Provides the active page used to measure the image and the helper used to save and
        /// restore the shape selection.
        /// </summary>
        private VisioDocument visioDocument;
        /// <summary>
        /// Stays null until the constructor's localization step; GetFormResourceString checks it
        /// for null.
        /// </summary>
        private FormResourceManager formResourceManager = null;

        #region constants
        /// <summary>
        /// Resource key whose text is passed as the first argument to fileReferenceControl.Init.
        /// </summary>
        private const string KEYS_FILENAME = "filename.text";

        /// <summary>
        /// Keys for the message box text and title shown when UpdatePreview fails.
        /// </summary>
        private const string KEYS_LOADINGIMAGE_ERROR = "loadingimage.error";
        private const string KEYS_LOADINGIMAGE_ERROR_TITLE = "loadingimage.error.title";
        #endregion

        /// <summary>
        /// Konstruktor für ShapeIconForm
        /// </summary>
        /// <param name="visioDocument"></param>
        public ShapeIconForm(VisioDocument visioDocument)
        {
            this.visioDocument = visioDocument;
            //
            // Erforderlich für die Windows Form-Designerunterstützung
            //
            InitializeComponent();

            IconHelper.Instance.HandleEditionSensitivity(this);
            //
            // Localization of resources
            //
            formResourceManager = FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());

            // The filter is the localized image label followed by the accepted extensions; the
            // change handler is attached only after Init.
            fileReferenceControl.Init(GetFormResourceString(KEYS_FILENAME),
                CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.images") + "|*.bmp;*.png;*.gif;*.jpg;*.wmf;*.emf", "*.*");
            fileReferenceControl.FileReferenceChanged +=new FileReferenceChangedEventHandler(fileReferenceControl_FileReferenceChanged);
            // At this point previewLoaded is false and Update is checked, so the option groups are
            // hidden and OK is disabled.
            UpdateButton();
            // Preselects a panel so actualClickedPanel is never null when buttonOK_Click reads its
            // position.
            PanelAlign_Click(panelAlign22, null);
        }

        /// <summary>
        /// Die zu verwendenden Ressourcen bereinigen.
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

        /// <summary>
        /// Returns the name of the resource manager for resources in a form.
        /// </summary>
        public string ResourceManagerBaseName
        {
            get { return "PelvoLin.ProcessModeler.Addin.Util.ShapeIcon.Resources.ShapeIconForm"; }
        }

        /// <summary>
        /// Returns the non-visual components within the form.
        /// </summary>
        public IContainer Components
        {
            get { return this.components; }
        }

        /// <summary>
        /// Returns the resource string with the specified key or <code>string.Empty</code>.
        /// </summary>
        public String GetFormResourceString(String key)
        {
            // When a manager exists, the result comes from GetStringValueOrNull; string.Empty is
            // returned only before the constructor has created the manager.
            if (formResourceManager != null)
                return formResourceManager.GetStringValueOrNull(key);
            return string.Empty;
        }

        #region Vom Windows Form-Designer generierter Code
        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShapeIconForm));
            PelvoLin.ProcessModeler.Addin.Util.FileReference fileReference2 = new PelvoLin.ProcessModeler.Addin.Util.FileReference();
            this.radioButtonRemove = new System.Windows.Forms.RadioButton();
            this.groupBoxUpdate = new System.Windows.Forms.GroupBox();
            this.fileReferenceControl = new PelvoLin.ProcessModeler.Addin.Util.FileReferenceControl();
            this.groupBoxSize = new System.Windows.Forms.GroupBox();
            this.radioButtonCustomSize = new System.Windows.Forms.RadioButton();
            this.radioButtonTargetSize = new System.Windows.Forms.RadioButton();
            this.checkBoxAspectRatio = new System.Windows.Forms.CheckBox();
            this.labelWidth = new System.Windows.Forms.Label();
            this.textBoxWidth = new System.Windows.Forms.TextBox();
            this.labelHeight = new System.Windows.Forms.Label();
            this.textBoxHeight = new System.Windows.Forms.TextBox();
            this.groupBoxAlignment = new System.Windows.Forms.GroupBox();
            this.panelAlign45 = new System.Windows.Forms.Panel();
            this.panelAlign33 = new System.Windows.Forms.Panel();
            this.panelAlign22 = new System.Windows.Forms.Panel();
            this.panelAlign25 = new System.Windows.Forms.Panel();
            this.panelAlign35 = new System.Windows.Forms.Panel();
            this.panelAlign54 = new System.Windows.Forms.Panel();
            this.panelAlign44 = new System.Windows.Forms.Panel();
            this.panelAlign34 = new System.Windows.Forms.Panel();
            this.panelAlign24 = new System.Windows.Forms.Panel();
            this.panelAlign41 = new System.Windows.Forms.Panel();
            this.panelAlign52 = new System.Windows.Forms.Panel();
            this.panelAlign42 = new System.Windows.Forms.Panel();
            this.panelAlign32 = new System.Windows.Forms.Panel();
            this.panelAlign23 = new System.Windows.Forms.Panel();
            this.panelAlign13 = new System.Windows.Forms.Panel();
            this.panelAlign43 = new System.Windows.Forms.Panel();
            this.panelAlign53 = new System.Windows.Forms.Panel();
            this.panelAlign31 = new System.Windows.Forms.Panel();
            this.panelAlign12 = new System.Windows.Forms.Panel();
            this.panelAlign21 = new System.Windows.Forms.Panel();
            this.panelAlign14 = new System.Windows.Forms.Panel();
            this.labelRectangle = new System.Windows.Forms.Label();
            this.labelTransparency = new System.Windows.Forms.Label();
            this.numericUpDownTransparency = new System.Windows.Forms.NumericUpDown();
            this.groupBoxPreview = new System.Windows.Forms.GroupBox();
            this.pictureBoxPreview = new System.Windows.Forms.PictureBox();
            this.labelBlack = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.buttonHelp = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.radioButtonUpdate = new System.Windows.Forms.RadioButton();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.groupBoxUpdate.SuspendLayout();
            this.groupBoxSize.SuspendLayout();
            this.groupBoxAlignment.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTransparency)).BeginInit();
            this.groupBoxPreview.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPreview)).BeginInit();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // radioButtonRemove
            // 
            this.radioButtonRemove.AccessibleDescription = null;
            this.radioButtonRemove.AccessibleName = null;
            resources.ApplyResources(this.radioButtonRemove, "radioButtonRemove");
            this.radioButtonRemove.BackgroundImage = null;
            this.radioButtonRemove.Font = null;
            this.radioButtonRemove.Name = "radioButtonRemove";
            this.toolTip.SetToolTip(this.radioButtonRemove, resources.GetString("radioButtonRemove.ToolTip"));
            // 
            // groupBoxUpdate
            // 
            this.groupBoxUpdate.AccessibleDescription = null;
            this.groupBoxUpdate.AccessibleName = null;
            resources.ApplyResources(this.groupBoxUpdate, "groupBoxUpdate");
            this.groupBoxUpdate.BackgroundImage = null;
            this.groupBoxUpdate.Controls.Add(this.fileReferenceControl);
            this.groupBoxUpdate.Controls.Add(this.groupBoxSize);
            this.groupBoxUpdate.Controls.Add(this.groupBoxAlignment);
            this.groupBoxUpdate.Controls.Add(this.labelTransparency);
            this.groupBoxUpdate.Controls.Add(this.numericUpDownTransparency);
            this.groupBoxUpdate.Controls.Add(this.groupBoxPreview);
            this.groupBoxUpdate.Font = null;
            this.groupBoxUpdate.Name = "groupBoxUpdate";
            this.groupBoxUpdate.TabStop = false;
            this.toolTip.SetToolTip(this.groupBoxUpdate, resources.GetString("groupBoxUpdate.ToolTip"));
            // 
            // fileReferenceControl
            // 
            this.fileReferenceControl.AccessibleDescription = null;
            this.fileReferenceControl.AccessibleName = null;
            resources.ApplyResources(this.fileReferenceControl, "fileReferenceControl");
            this.fileReferenceControl.BackgroundImage = null;
            fileReference2.FileReferenceString = "";
            this.fileReferenceControl.FileReference = fileReference2;
            this.fileReferenceControl.Font = null;
            this.fileReferenceControl.Name = "fileReferenceControl";
            this.toolTip.SetToolTip(this.fileReferenceControl, resources.GetString("fileReferenceControl.ToolTip"));
            // 
            // groupBoxSize
            // 
            this.groupBoxSize.AccessibleDescription = null;
            this.groupBoxSize.AccessibleName = null;
            resources.ApplyResources(this.groupBoxSize, "groupBoxSize");
            this.groupBoxSize.BackgroundImage = null;
            this.groupBoxSize.Controls.Add(this.radioButtonCustomSize);
            this.groupBoxSize.Controls.Add(this.radioButtonTargetSize);
            this.groupBoxSize.Controls.Add(this.checkBoxAspectRatio);
            this.groupBoxSize.Controls.Add(this.labelWidth);
            this.groupBoxSize.Controls.Add(this.textBoxWidth);
            this.groupBoxSize.Controls.Add(this.labelHeight);
            this.groupBoxSize.Controls.Add(this.textBoxHeight);
            this.groupBoxSize.Font = null;
            this.groupBoxSize.Name = "groupBoxSize";
            this.groupBoxSize.TabStop = false;
            this.toolTip.SetToolTip(this.groupBoxSize, resources.GetString("groupBoxSize.ToolTip"));
            // 
            // radioButtonCustomSize
            // 
            this.radioButtonCustomSize.AccessibleDescription = null;
            this.radioButtonCustomSize.AccessibleName = null;
            resources.ApplyResources(this.radioButtonCustomSize, "radioButtonCustomSize");
            this.radioButtonCustomSize.BackgroundImage = null;
            this.radioButtonCustomSize.Checked = true;
            this.radioButtonCustomSize.Font = null;
            this.radioButtonCustomSize.Name = "radioButtonCustomSize";
            this.radioButtonCustomSize.TabStop = true;
            this.toolTip.SetToolTip(this.radioButtonCustomSize, resources.GetString("radioButtonCustomSize.ToolTip"));
            this.radioButtonCustomSize.CheckedChanged += new System.EventHandler(this.radioButtonCustomSize_CheckedChanged);
            // 
            // radioButtonTargetSize
            // 
            this.radioButtonTargetSize.AccessibleDescription = null;
            this.radioButtonTargetSize.AccessibleName = null;
            resources.ApplyResources(this.radioButtonTargetSize, "radioButtonTargetSize");
            this.radioButtonTargetSize.BackgroundImage = null;
            this.radioButtonTargetSize.Font = null;
            this.radioButtonTargetSize.Name = "radioButtonTargetSize";
            this.toolTip.SetToolTip(this.radioButtonTargetSize, resources.GetString("radioButtonTargetSize.ToolTip"));
            // 
            // checkBoxAspectRatio
            // 
            this.checkBoxAspectRatio.AccessibleDescription = null;
            this.checkBoxAspectRatio.AccessibleName = null;
            resources.ApplyResources(this.checkBoxAspectRatio, "checkBoxAspectRatio");
            this.checkBoxAspectRatio.BackgroundImage = null;
            this.checkBoxAspectRatio.Font = null;
            this.checkBoxAspectRatio.Name = "checkBoxAspectRatio";
            this.toolTip.SetToolTip(this.checkBoxAspectRatio, resources.GetString("checkBoxAspectRatio.ToolTip"));
            this.checkBoxAspectRatio.CheckedChanged += new System.EventHandler(this.checkBoxAspectRatio_CheckedChanged);
            // 
            // labelWidth
            // 
            this.labelWidth.AccessibleDescription = null;
            this.labelWidth.AccessibleName = null;
            resources.ApplyResources(this.labelWidth, "labelWidth");
            this.labelWidth.Font = null;
            this.labelWidth.Name = "labelWidth";
            this.toolTip.SetToolTip(this.labelWidth, resources.GetString("labelWidth.ToolTip"));
            // 
            // textBoxWidth
            // 
            this.textBoxWidth.AccessibleDescription = null;
            this.textBoxWidth.AccessibleName = null;
            resources.ApplyResources(this.textBoxWidth, "textBoxWidth");
            this.textBoxWidth.BackgroundImage = null;
            this.textBoxWidth.Font = null;
            this.textBoxWidth.Name = "textBoxWidth";
            this.toolTip.SetToolTip(this.textBoxWidth, resources.GetString("textBoxWidth.ToolTip"));
            this.textBoxWidth.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxWidth_KeyUp);
            // 
            // labelHeight
            // 
            this.labelHeight.AccessibleDescription = null;
            this.labelHeight.AccessibleName = null;
            resources.ApplyResources(this.labelHeight, "labelHeight");
            this.labelHeight.Font = null;
            this.labelHeight.Name = "labelHeight";
            this.toolTip.SetToolTip(this.labelHeight, resources.GetString("labelHeight.ToolTip"));
            // 
            // textBoxHeight
            // 
            this.textBoxHeight.AccessibleDescription = null;
            this.textBoxHeight.AccessibleName = null;
            resources.ApplyResources(this.textBoxHeight, "textBoxHeight");
            this.textBoxHeight.BackgroundImage = null;
            this.textBoxHeight.Font = null;
            this.textBoxHeight.Name = "textBoxHeight";
            this.toolTip.SetToolTip(this.textBoxHeight, resources.GetString("textBoxHeight.ToolTip"));
            this.textBoxHeight.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxHeight_KeyUp);
            // 
            // groupBoxAlignment
            // 
            this.groupBoxAlignment.AccessibleDescription = null;
            this.groupBoxAlignment.AccessibleName = null;
            resources.ApplyResources(this.groupBoxAlignment, "groupBoxAlignment");
            this.groupBoxAlignment.BackgroundImage = null;
            this.groupBoxAlignment.Controls.Add(this.panelAlign45);
            this.groupBoxAlignment.Controls.Add(this.panelAlign33);
            this.groupBoxAlignment.Controls.Add(this.panelAlign22);
            this.groupBoxAlignment.Controls.Add(this.panelAlign25);
            this.groupBoxAlignment.Controls.Add(this.panelAlign35);
            this.groupBoxAlignment.Controls.Add(this.panelAlign54);
            this.groupBoxAlignment.Controls.Add(this.panelAlign44);
            this.groupBoxAlignment.Controls.Add(this.panelAlign34);
            this.groupBoxAlignment.Controls.Add(this.panelAlign24);
            this.groupBoxAlignment.Controls.Add(this.panelAlign41);
            this.groupBoxAlignment.Controls.Add(this.panelAlign52);
            this.groupBoxAlignment.Controls.Add(this.panelAlign42);
            this.groupBoxAlignment.Controls.Add(this.panelAlign32);
            this.groupBoxAlignment.Controls.Add(this.panelAlign23);
            this.groupBoxAlignment.Controls.Add(this.panelAlign13);
            this.groupBoxAlignment.Controls.Add(this.panelAlign43);
            this.groupBoxAlignment.Controls.Add(this.panelAlign53);
            this.groupBoxAlignment.Controls.Add(this.panelAlign31);
            this.groupBoxAlignment.Controls.Add(this.panelAlign12);
            this.groupBoxAlignment.Controls.Add(this.panelAlign21);
            this.groupBoxAlignment.Controls.Add(this.panelAlign14);
            this.groupBoxAlignment.Controls.Add(this.labelRectangle);
            this.groupBoxAlignment.Font = null;
            this.groupBoxAlignment.Name = "groupBoxAlignment";
            this.groupBoxAlignment.TabStop = false;
            this.toolTip.SetToolTip(this.groupBoxAlignment, resources.GetString("groupBoxAlignment.ToolTip"));
            // 
            // panelAlign45
            // 
            this.panelAlign45.AccessibleDescription = null;
            this.panelAlign45.AccessibleName = null;
            resources.ApplyResources(this.panelAlign45, "panelAlign45");
            this.panelAlign45.BackColor = System.Drawing.Color.White;
            this.panelAlign45.BackgroundImage = null;
            this.panelAlign45.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelAlign45.Font = null;
            this.panelAlign45.Name = "panelAlign45";
            this.toolTip.SetToolTip(this.panelAlign45, resources.GetString("panelAlign45.ToolTip"));
            this.panelAlign45.Click += new System.EventHandler(this.PanelAlign_Click);
            // 
            // panelAlign33
            // 
            this.panelAlign33.AccessibleDescription = null;
            this.panelAlign33.AccessibleName = null;
            resources.ApplyResources(this.panelAlign33, "panelAlign33");
            this.panelAlign33.BackColor = System.Drawing.Color.White;
            this.panelAlign33.BackgroundImage = null;
            this.panelAlign33.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelAlign33.Font = null;
            this.panelAlign33.Name = "panelAlign33";
            this.toolTip.SetToolTip(this.panelAlign33, resources.GetString("panelAlign33.ToolTip"));
            this.panelAlign33.Click += new System.EventHandler(this.PanelAlign_Click);
            // 
            // panelAlign22
            // 
            this.panelAlign22.AccessibleDescription = null;
            this.panelAlign22.AccessibleName = null;
            resources.ApplyResources(this.panelAlign22, "panelAlign22");
            this.panelAlign22.BackColor = System.Drawing.Color.White;
            this.panelAlign22.BackgroundImage = null;
            this.panelAlign22.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelAlign22.Font = null;
            this.panelAlign22.Name = "panelAlign22";
            this.toolTip.SetToolTip(this.panelAlign22, resources.GetString("panelAlign22.ToolTip"));
            this.panelAlign22.Click += new System.EventHandler(this.PanelAlign_Click);
            // 
            // panelAlign25
            // 
            this.panelAlign25.AccessibleDescription = null;
            this.panelAlign25.AccessibleName = null;
            resources.ApplyResources(this.panelAlign25, "panelAlign25");
            this.panelAlign25.BackColor = System.Drawing.Color.White;
            this.panelAlign25.BackgroundImage = null;
            this.panelAlign25.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelAlign25.Font = null;
            this.panelAlign25.Name = "panelAlign25";
            this.toolTip.SetToolTip(this.panelAlign25, resources.GetString("panelAlign25.ToolTip"));
            this.panelAlign25.Click += new System.EventHandler(this.PanelAlign_Click);
            // 
            // panelAlign35
            // 
            this.panelAlign35.AccessibleDescription = null;
            this.panelAlign35.AccessibleName = null;
            resources.ApplyResources(this.panelAlign35, "panelAlign35");
            this.panelAlign35.BackColor = System.Drawing.Color.White;
            this.panelAlign35.BackgroundImage = null;
            this.panelAlign35.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelAlign35.Font = null;
            this.panelAlign35.Name = "panelAlign35";
            this.toolTip.SetToolTip(this.panelAlign35, resources.GetString("panelAlign35.ToolTip"));
            this.panelAlign35.Click += new System.EventHandler(this.PanelAlign_Click);
            // 
            // panelAlign54
            // 
            this.panelAlign54.AccessibleDescription = null;
            this.panelAlign54.AccessibleName = null;
            resources.ApplyResources(this.panelAlign54, "panelAlign54");
            this.panelAlign54.BackColor = System.Drawing.Color.White;
            this.panelAlign54.BackgroundImage = null;
            this.panelAlign54.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelAlign54.Font = null;
            this.panelAlign54.Name = "panelAlign54";
            this.toolTip.SetToolTip(this.panelAlign54, resources.GetString("panelAlign54.ToolTip"));
            this.panelAlign54.Click += new System.EventHandler(this.PanelAlign_Click);
            // 
            // panelAlign44
            // 
            this.panelAlign44.AccessibleDescription = null;
            this.panelAlign44.AccessibleName = null;
            resources.ApplyResources(this.panelAlign44, "panelAlign44");
            this.panelAlign44.BackColor = System.Drawing.Color.White;
            this.panelAlign44.BackgroundImage = null;
            this.panelAlign44.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelAlign44.Font = null;
            this.panelAlign44.Name = "panelAlign44";
            this.toolTip.SetToolTip(this.panelAlign44, resources.GetString("panelAlign44.ToolTip"));
            this.panelAlign44.Click += new System.EventHandler(this.PanelAlign_Click);
            // 
            // panelAlign34
            // 
            this.panelAlign34.AccessibleDescription = null;
            this.panelAlign34.AccessibleName = null;
            resources.ApplyResources(this.panelAlign34, "panelAlign34");
            this.panelAlign34.BackColor = System.Drawing.Color.White;
            this.panelAlign34.BackgroundImage = null;
            this.panelAlign34.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelAlign34.Font = null;
            this.panelAlign34.Name = "panelAlign34";
            this.toolTip.SetToolTip(this.panelAlign34, resources.GetString("panelAlign34.ToolTip"));
            this.panelAlign34.Click += new System.EventHandler(this.PanelAlign_Click);
            // 
            // panelAlign24
            // 
            this.panelAlign24.AccessibleDescription = null;
            this.panelAlign24.AccessibleName = null;
            resources.ApplyResources(this.panelAlign24, "panelAlign24");
            this.panelAlign24.BackColor = System.Drawing.Color.White;
            this.panelAlign24.BackgroundImage = null;
            this.panelAlign24.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelAlign24.Font = null;
            this.panelAlign24.Name = "panelAlign24";
            this.toolTip.SetToolTip(this.panelAlign24, resources.GetString("panelAlign24.ToolTip"));
            this.panelAlign24.Click += new System.EventHandler(this.PanelAlign_Click);
            // 
            // panelAlign41
            // 
            this.panelAlign41.AccessibleDescription = null;
            this.panelAlign41.AccessibleName = null;
            resources.ApplyResources(this.panelAlign41, "panelAlign41");
            this.panelAlign41.BackColor = System.Drawing.Color.White;
            this.panelAlign41.BackgroundImage = null;
            this.panelAlign41.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelAlign41.Font = null;
            this.panelAlign41.Name = "panelAlign41";
            this.toolTip.SetToolTip(this.panelAlign41, resources.GetString("panelAlign41.ToolTip"));
            this.panelAlign41.Click += new System.EventHandler(this.PanelAlign_Click);
            // 
            // panelAlign52
            // 
            this.panelAlign52.AccessibleDescription = null;
            this.panelAlign52.AccessibleName = null;
            resources.ApplyResources(this.panelAlign52, "panelAlign52");
            this.panelAlign52.BackColor = System.Drawing.Color.White;
            this.panelAlign52.BackgroundImage = null;
            this.panelAlign52.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelAlign52.Font = null;
            this.panelAlign52.Name = "panelAlign52";
            this.toolTip.SetToolTip(this.panelAlign52, resources.GetString("panelAlign52.ToolTip"));
            this.panelAlign52.Click += new System.EventHandler(this.PanelAlign_Click);
            // 
            // panelAlign42
            // 
            this.panelAlign42.AccessibleDescription = null;
            this.panelAlign42.AccessibleName = null;
            resources.ApplyResources(this.panelAlign42, "panelAlign42");
            this.panelAlign42.BackColor = System.Drawing.Color.White;
            this.panelAlign42.BackgroundImage = null;
            this.panelAlign42.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelAlign42.Font = null;
            this.panelAlign42.Name = "panelAlign42";
            this.toolTip.SetToolTip(this.panelAlign42, resources.GetString("panelAlign42.ToolTip"));
            this.panelAlign42.Click += new System.EventHandler(this.PanelAlign_Click);
            // 
            // panelAlign32
            // 
            this.panelAlign32.AccessibleDescription = null;
            this.panelAlign32.AccessibleName = null;
            resources.ApplyResources(this.panelAlign32, "panelAlign32");
            this.panelAlign32.BackColor = System.Drawing.Color.White;
            this.panelAlign32.BackgroundImage = null;
            this.panelAlign32.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelAlign32.Font = null;
            this.panelAlign32.Name = "panelAlign32";
            this.toolTip.SetToolTip(this.panelAlign32, resources.GetString("panelAlign32.ToolTip"));
            this.panelAlign32.Click += new System.EventHandler(this.PanelAlign_Click);
            // 
            // panelAlign23
            // 
            this.panelAlign23.AccessibleDescription = null;
            this.panelAlign23.AccessibleName = null;
            resources.ApplyResources(this.panelAlign23, "panelAlign23");
            this.panelAlign23.BackColor = System.Drawing.Color.White;
            this.panelAlign23.BackgroundImage = null;
            this.panelAlign23.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelAlign23.Font = null;
            this.panelAlign23.Name = "panelAlign23";
            this.toolTip.SetToolTip(this.panelAlign23, resources.GetString("panelAlign23.ToolTip"));
            this.panelAlign23.Click += new System.EventHandler(this.PanelAlign_Click);
            // 
            // panelAlign13
            // 
            this.panelAlign13.AccessibleDescription = null;
            this.panelAlign13.AccessibleName = null;
            resources.ApplyResources(this.panelAlign13, "panelAlign13");
            this.panelAlign13.BackColor = System.Drawing.Color.White;
            this.panelAlign13.BackgroundImage = null;
            this.panelAlign13.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelAlign13.Font = null;
            this.panelAlign13.Name = "panelAlign13";
            this.toolTip.SetToolTip(this.panelAlign13, resources.GetString("panelAlign13.ToolTip"));
            this.panelAlign13.Click += new System.EventHandler(this.PanelAlign_Click);
            // 
            // panelAlign43
            // 
            this.panelAlign43.AccessibleDescription = null;
            this.panelAlign43.AccessibleName = null;
            resources.ApplyResources(this.panelAlign43, "panelAlign43");
            this.panelAlign43.BackColor = System.Drawing.Color.White;
            this.panelAlign43.BackgroundImage = null;
            this.panelAlign43.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelAlign43.Font = null;
            this.panelAlign43.Name = "panelAlign43";
            this.toolTip.SetToolTip(this.panelAlign43, resources.GetString("panelAlign43.ToolTip"));
            this.panelAlign43.Click += new System.EventHandler(this.PanelAlign_Click);
            // 
            // panelAlign53
            // 
            this.panelAlign53.AccessibleDescription = null;
            this.panelAlign53.AccessibleName = null;
            resources.ApplyResources(this.panelAlign53, "panelAlign53");
            this.panelAlign53.BackColor = System.Drawing.Color.White;
            this.panelAlign53.BackgroundImage = null;
            this.panelAlign53.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelAlign53.Font = null;
            this.panelAlign53.Name = "panelAlign53";
            this.toolTip.SetToolTip(this.panelAlign53, resources.GetString("panelAlign53.ToolTip"));
            this.panelAlign53.Click += new System.EventHandler(this.PanelAlign_Click);
            // 
            // panelAlign31
            // 
            this.panelAlign31.AccessibleDescription = null;
            this.panelAlign31.AccessibleName = null;
            resources.ApplyResources(this.panelAlign31, "panelAlign31");
            this.panelAlign31.BackColor = System.Drawing.Color.White;
            this.panelAlign31.BackgroundImage = null;
            this.panelAlign31.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelAlign31.Font = null;
            this.panelAlign31.Name = "panelAlign31";
            this.toolTip.SetToolTip(this.panelAlign31, resources.GetString("panelAlign31.ToolTip"));
            this.panelAlign31.Click += new System.EventHandler(this.PanelAlign_Click);
            // 
            // panelAlign12
            // 
            this.panelAlign12.AccessibleDescription = null;
            this.panelAlign12.AccessibleName = null;
            resources.ApplyResources(this.panelAlign12, "panelAlign12");
            this.panelAlign12.BackColor = System.Drawing.Color.White;
            this.panelAlign12.BackgroundImage = null;
            this.panelAlign12.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelAlign12.Font = null;
            this.panelAlign12.Name = "panelAlign12";
            this.toolTip.SetToolTip(this.panelAlign12, resources.GetString("panelAlign12.ToolTip"));
            this.panelAlign12.Click += new System.EventHandler(this.PanelAlign_Click);
            // 
            // panelAlign21
            // 
            this.panelAlign21.AccessibleDescription = null;
            this.panelAlign21.AccessibleName = null;
            resources.ApplyResources(this.panelAlign21, "panelAlign21");
            this.panelAlign21.BackColor = System.Drawing.Color.White;
            this.panelAlign21.BackgroundImage = null;
            this.panelAlign21.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelAlign21.Font = null;
            this.panelAlign21.Name = "panelAlign21";
            this.toolTip.SetToolTip(this.panelAlign21, resources.GetString("panelAlign21.ToolTip"));
            this.panelAlign21.Click += new System.EventHandler(this.PanelAlign_Click);
            // 
            // panelAlign14
            // 
            this.panelAlign14.AccessibleDescription = null;
            this.panelAlign14.AccessibleName = null;
            resources.ApplyResources(this.panelAlign14, "panelAlign14");
            this.panelAlign14.BackColor = System.Drawing.Color.White;
            this.panelAlign14.BackgroundImage = null;
            this.panelAlign14.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelAlign14.Font = null;
            this.panelAlign14.Name = "panelAlign14";
            this.toolTip.SetToolTip(this.panelAlign14, resources.GetString("panelAlign14.ToolTip"));
            this.panelAlign14.Click += new System.EventHandler(this.PanelAlign_Click);
            // 
            // labelRectangle
            // 
            this.labelRectangle.AccessibleDescription = null;
            this.labelRectangle.AccessibleName = null;
            resources.ApplyResources(this.labelRectangle, "labelRectangle");
            this.labelRectangle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(236)))), ((int)(((byte)(255)))));
            this.labelRectangle.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelRectangle.Font = null;
            this.labelRectangle.Name = "labelRectangle";
            this.toolTip.SetToolTip(this.labelRectangle, resources.GetString("labelRectangle.ToolTip"));
            // 
            // labelTransparency
            // 
            this.labelTransparency.AccessibleDescription = null;
            this.labelTransparency.AccessibleName = null;
            resources.ApplyResources(this.labelTransparency, "labelTransparency");
            this.labelTransparency.Font = null;
            this.labelTransparency.Name = "labelTransparency";
            this.toolTip.SetToolTip(this.labelTransparency, resources.GetString("labelTransparency.ToolTip"));
            // 
            // numericUpDownTransparency
            // 
            this.numericUpDownTransparency.AccessibleDescription = null;
            this.numericUpDownTransparency.AccessibleName = null;
            resources.ApplyResources(this.numericUpDownTransparency, "numericUpDownTransparency");
            this.numericUpDownTransparency.Font = null;
            this.numericUpDownTransparency.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numericUpDownTransparency.Name = "numericUpDownTransparency";
            this.toolTip.SetToolTip(this.numericUpDownTransparency, resources.GetString("numericUpDownTransparency.ToolTip"));
            this.numericUpDownTransparency.Value = new decimal(new int[] {
            25,
            0,
            0,
            0});
            // 
            // groupBoxPreview
            // 
            this.groupBoxPreview.AccessibleDescription = null;
            this.groupBoxPreview.AccessibleName = null;
            resources.ApplyResources(this.groupBoxPreview, "groupBoxPreview");
            this.groupBoxPreview.BackgroundImage = null;
            this.groupBoxPreview.Controls.Add(this.pictureBoxPreview);
            this.groupBoxPreview.Controls.Add(this.labelBlack);
            this.groupBoxPreview.Font = null;
            this.groupBoxPreview.Name = "groupBoxPreview";
            this.groupBoxPreview.TabStop = false;
            this.toolTip.SetToolTip(this.groupBoxPreview, resources.GetString("groupBoxPreview.ToolTip"));
            // 
            // pictureBoxPreview
            // 
            this.pictureBoxPreview.AccessibleDescription = null;
            this.pictureBoxPreview.AccessibleName = null;
            resources.ApplyResources(this.pictureBoxPreview, "pictureBoxPreview");
            this.pictureBoxPreview.BackColor = System.Drawing.Color.White;
            this.pictureBoxPreview.BackgroundImage = null;
            this.pictureBoxPreview.Font = null;
            this.pictureBoxPreview.ImageLocation = null;
            this.pictureBoxPreview.Name = "pictureBoxPreview";
            this.pictureBoxPreview.TabStop = false;
            this.toolTip.SetToolTip(this.pictureBoxPreview, resources.GetString("pictureBoxPreview.ToolTip"));
            // 
            // labelBlack
            // 
            this.labelBlack.AccessibleDescription = null;
            this.labelBlack.AccessibleName = null;
            resources.ApplyResources(this.labelBlack, "labelBlack");
            this.labelBlack.BackColor = System.Drawing.Color.Black;
            this.labelBlack.Font = null;
            this.labelBlack.Name = "labelBlack";
            this.toolTip.SetToolTip(this.labelBlack, resources.GetString("labelBlack.ToolTip"));
            // 
            // buttonHelp
            // 
            this.buttonHelp.AccessibleDescription = null;
            this.buttonHelp.AccessibleName = null;
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.buttonHelp.BackgroundImage = null;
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
            this.buttonOK.Name = "buttonOK";
            this.toolTip.SetToolTip(this.buttonOK, resources.GetString("buttonOK.ToolTip"));
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // radioButtonUpdate
            // 
            this.radioButtonUpdate.AccessibleDescription = null;
            this.radioButtonUpdate.AccessibleName = null;
            resources.ApplyResources(this.radioButtonUpdate, "radioButtonUpdate");
            this.radioButtonUpdate.BackgroundImage = null;
            this.radioButtonUpdate.Checked = true;
            this.radioButtonUpdate.Font = null;
            this.radioButtonUpdate.Name = "radioButtonUpdate";
            this.radioButtonUpdate.TabStop = true;
            this.toolTip.SetToolTip(this.radioButtonUpdate, resources.GetString("radioButtonUpdate.ToolTip"));
            this.radioButtonUpdate.CheckedChanged += new System.EventHandler(this.radioButtonUpdate_CheckedChanged);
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
            this.toolTip.SetToolTip(this.panelButtons, resources.GetString("panelButtons.ToolTip"));
            // 
            // ShapeIconForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.panelButtons);
            this.Controls.Add(this.groupBoxUpdate);
            this.Controls.Add(this.radioButtonRemove);
            this.Controls.Add(this.radioButtonUpdate);
            this.Font = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShapeIconForm";
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.Resize += new System.EventHandler(this.ShapeIconForm_Resize);
            this.groupBoxUpdate.ResumeLayout(false);
            this.groupBoxSize.ResumeLayout(false);
            this.groupBoxSize.PerformLayout();
            this.groupBoxAlignment.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTransparency)).EndInit();
            this.groupBoxPreview.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPreview)).EndInit();
            this.panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Returns <code>ShapeIconProperties</code> filled with form values. 
        /// This method can be called after the form was shown by ShowDialog (...).
        /// </summary>
        public ShapeIconProperties Properties
        {
            // Null until OK is clicked; after Cancel it stays null.
            get { return this.properties; }
        }

        /// <summary>
        /// Returns true, if updating is chosen.
        /// </summary>
        public bool UpdateIcon
        {
            get { return this.radioButtonUpdate.Checked;}
        }

        /// <summary>
        /// Returns true, if removing is chosen.
        /// </summary>
        public bool RemoveIcon
        {
            get { return this.radioButtonRemove.Checked;}
        }

        /// <summary>
        /// Ties the image options to previewLoaded. For example, if Update is chosen and the file
        /// fails to load, the options stay hidden and OK stays disabled.
        /// </summary>
        private void UpdateButton()
        {
            this.groupBoxAlignment.Visible = previewLoaded;
            this.groupBoxSize.Visible = previewLoaded;
            this.groupBoxPreview.Visible = previewLoaded;
            this.numericUpDownTransparency.Visible = previewLoaded;
            this.labelTransparency.Visible = previewLoaded;

            this.buttonOK.Enabled = this.radioButtonRemove.Checked || previewLoaded;
        }

        /// <summary>
        /// radioButtonRemove has no handler of its own. Both buttons sit directly on the form, so
        /// selecting Remove unchecks Update and raises this handler, which hides the update group.
        /// </summary>
        private void radioButtonUpdate_CheckedChanged(object sender, System.EventArgs e)
        {
            this.groupBoxUpdate.Visible = this.radioButtonUpdate.Checked;
            UpdateButton();
        }

        /// <summary>
        /// Measured size in millimetres, rounded to 2 places. buttonOK_Click falls back to these
        /// values when a text box does not parse; they are 0 until an image has been measured.
        /// </summary>
        private double originalWidth;
        private double originalHeight;
        /// <summary>
        /// Unrounded width divided by height. Double.MinValue means no image has been measured,
        /// which switches off the width/height coupling in the key handlers.
        /// </summary>
        private double ratio = Double.MinValue;

        /// <summary>
        /// Set on every file change, even when loading then fails; it is the path handed to
        /// ShapeIconProperties.
        /// </summary>
        private string tempFilename;
        private bool previewLoaded = false;

        /// <summary>
        /// Updates preview.
        /// </summary>
        /// <param name="filename">Reference to image to load.</param>
        private void UpdatePreview(string filename)
        {
            // Stays null if the method fails before the selection is captured, and the finally
            // block then skips reselection.
            ArrayList saveSelectedShapes = null;
            try
            {
                // trigger events for performance enhancement
                if (visioDocument is VisibleVisioDocument)
                {
                    ((VisibleVisioDocument) visioDocument).DisableSelectionChangedEventHandler();
                    ((VisibleVisioDocument) visioDocument).DisableShapeAddedEventHandler();
                    ((VisibleVisioDocument) visioDocument).DisableBeforeShapeDeleteEventHandler();
                }

                // Null, empty and missing paths raise an exception so they share the catch path,
                // which clears previewLoaded and shows the error box.
                if (filename == null || filename == string.Empty || !File.Exists(filename))
                    throw new FileNotFoundException();

                // Loads the image before anything touches the Visio page, so an unreadable file
                // fails before any shape is dropped.
                this.pictureBoxPreview.Image = Image.FromFile(filename);

                // stores current selection and reselects after preview creation
                saveSelectedShapes = visioDocument.VisioDocumentHelper.GetSelectedShapesIncludingNonBpmnShapes();
                // drop background
                Shape backgroundShape = this.visioDocument.ActivePage.Drop(
                    VisioDocumentHelper.GetMaster(VisioDocumentHelper.VAMasterType.ProcessBackground), 10000, 10000);
                // drop image
                Shape currentShape = backgroundShape.Import(filename);

                // get width and height of image
                short[] visSects = { (int)Visio.VisSectionIndices.visSectionObject, (int)Visio.VisRowIndices.visRowXFormOut, (int)Visio.VisCellIndices.visXFormWidth, (int)Visio.VisSectionIndices.visSectionObject, (int)Visio.VisRowIndices.visRowXFormOut, (int)Visio.VisCellIndices.visXFormHeight };
                object[] vars;
                // A single unit code applies to every requested cell, so both results come back in
                // millimetres; vars[0] is the width and vars[1] is the height, in the order of the
                // cell triples above.
                object[] unitCodes = new object[1] { Visio.VisUnitCodes.visMillimeters };
                currentShape.GetResults(ref visSects, (short)0, ref unitCodes, out vars);
                originalWidth = Convert.ToDouble(vars[0]);
                originalHeight = Convert.ToDouble(vars[1]);
                // The ratio is taken before rounding to keep full precision. For example, 50.123
                // by 20 gives a ratio of 2.50615, while the boxes show 50.12 and 20.
                ratio = originalWidth / originalHeight;
                originalWidth = Math.Round(originalWidth, 2);
                originalHeight = Math.Round(originalHeight, 2);
                // Checking the box can run the aspect-ratio handler against the old text; the next
                // two lines then overwrite both boxes with the measured values.
                this.checkBoxAspectRatio.Checked = true;
                this.textBoxWidth.Text = originalWidth + String.Empty;
                this.textBoxHeight.Text = originalHeight + String.Empty;

                UpdatePreviewWithAspectRatio();

                // delete background shape
                backgroundShape.Delete();

                // Reached only when every earlier step succeeded; the caller's UpdateButton uses
                // this flag.
                previewLoaded = true;
            }
            catch (Exception ex)
            {
                // Any failure in loading, measuring or dropping ends here, so OK stays disabled
                // while Update is chosen.
                previewLoaded = false;
                PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                PMLogger.Instance.DebugLog(ex);
                MessageBox.Show(this.formResourceManager.GetStringValueOrEmpty(KEYS_LOADINGIMAGE_ERROR), this.formResourceManager.GetStringValueOrEmpty(KEYS_LOADINGIMAGE_ERROR_TITLE), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Restores the selection captured earlier, because dropping shapes changes the
                // selection.
                if (saveSelectedShapes != null && saveSelectedShapes.Count > 0)
                {
                    visioDocument.VisioDocumentHelper.SelectShapes(saveSelectedShapes, false);
                }

                // trigger events for performance enhancement
                if (visioDocument is VisibleVisioDocument)
                {
                    ((VisibleVisioDocument) visioDocument).EnableSelectionChangedEventHandler();
                    ((VisibleVisioDocument) visioDocument).EnableShapeAddedEventHandler();
                    ((VisibleVisioDocument) visioDocument).EnableBeforeShapeDeleteEventHandler();
                }
            }

        }

        /// <summary>
        /// Updates preview based on aspect ratio.
        /// </summary>
        private void UpdatePreviewWithAspectRatio()
        {
            // Double.MinValue marks a box that does not parse as a number with the current
            // culture; the preview is laid out only when both boxes parse.
            double parsedWidth = Double.MinValue;
            try
            {
                parsedWidth = Convert.ToDouble(this.textBoxWidth.Text);
            }
            catch {}

            double parsedHeight = Double.MinValue;
            try
            {
                parsedHeight = Convert.ToDouble(this.textBoxHeight.Text);
            }
            catch {}

            // show preview
            if (parsedWidth != Double.MinValue && parsedHeight != Double.MinValue)
            {
                // Fits the entered proportions inside labelBlack. For example, a 200x100 frame
                // (ratio 2) with 60x20 entered (ratio 3) uses the first branch: width 200, height
                // 66, and a top offset of (100-66)/2 = 17.
                double imageRatio = parsedWidth / parsedHeight;
                double labelRatio = (double) this.labelBlack.Width / (double) this.labelBlack.Height;

                if (imageRatio > labelRatio)
                {
                    this.pictureBoxPreview.Width = this.labelBlack.Width;
                    this.pictureBoxPreview.Height = (int) (this.labelBlack.Width / imageRatio);

                    this.pictureBoxPreview.Left = this.labelBlack.Left;
                    this.pictureBoxPreview.Top = this.labelBlack.Top + (this.labelBlack.Height - this.pictureBoxPreview.Height) / 2;
                }
                else
                {
                    // For a taller shape, such as 20x20 (ratio 1) in the 200x100 frame, the
                    // preview is 100x100 with a left offset of 50.
                    this.pictureBoxPreview.Height = this.labelBlack.Height;
                    this.pictureBoxPreview.Width = (int) (this.labelBlack.Height * imageRatio);

                    this.pictureBoxPreview.Left = this.labelBlack.Left + (this.labelBlack.Width - this.pictureBoxPreview.Width )/ 2;
                    this.pictureBoxPreview.Top = this.labelBlack.Top;

                }
            }
        }

        /// <summary>
        /// radioButtonTargetSize has no handler. It shares groupBoxSize with this button, so
        /// selecting it unchecks this one and hides the custom size inputs here.
        /// </summary>
        private void radioButtonCustomSize_CheckedChanged(object sender, System.EventArgs e)
        {
            this.checkBoxAspectRatio.Visible = this.radioButtonCustomSize.Checked;
            this.labelWidth.Visible = this.radioButtonCustomSize.Checked;
            this.textBoxWidth.Visible = this.radioButtonCustomSize.Checked;
            this.labelHeight.Visible = this.radioButtonCustomSize.Checked;
            this.textBoxHeight.Visible = this.radioButtonCustomSize.Checked;
        }

        private ShapeIconProperties properties;

        /// <summary>
        /// Runs before the dialog closes with OK. The left pixel position maps as follows: 16 is
        /// OuterLeft, 40 Left, 104 Center, 168 Right, and any other value OuterRight.
        /// </summary>
        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            #region determine horizontal alignment
            HorizontalAlignment horizontalAlignment;
            if (this.actualClickedPanel.Left == 16)
            {
                horizontalAlignment = HorizontalAlignment.OuterLeft;
            }
            else if (this.actualClickedPanel.Left == 40)
            {
                horizontalAlignment = HorizontalAlignment.Left;
            }
            else if (this.actualClickedPanel.Left == 104)
            {
                horizontalAlignment = HorizontalAlignment.Center;
            }
            else if (this.actualClickedPanel.Left == 168)
            {
                horizontalAlignment = HorizontalAlignment.Right;
            }
            else
            {
                horizontalAlignment = HorizontalAlignment.OuterRight;
            }
            #endregion

            #region determine vertical alignment
            // The top pixel position maps as follows: 24 is OuterTop, 48 Top, 88 Middle, 128
            // Bottom, and any other value OuterBottom.
            VerticalAlignment verticalAlignment;
            if (this.actualClickedPanel.Top == 24)
            {
                verticalAlignment = VerticalAlignment.OuterTop;
            }
            else if (this.actualClickedPanel.Top == 48)
            {
                verticalAlignment = VerticalAlignment.Top;
            }
            else if (this.actualClickedPanel.Top == 88)
            {
                verticalAlignment = VerticalAlignment.Middle;
            }
            else if (this.actualClickedPanel.Top == 128)
            {
                verticalAlignment = VerticalAlignment.Bottom;
            }
            else
            {
                verticalAlignment = VerticalAlignment.OuterBottom;
            }
            #endregion

            // Text that does not parse keeps the measured width. When Remove is chosen without a
            // loaded image, the value is 0.
            double width = originalWidth;
            try
            {
                width = Math.Round(Convert.ToDouble(this.textBoxWidth.Text), 2);
            }
            catch
            {
                // do nothing, because width is already initialized
            }

            double height = originalHeight;
            try
            {
                height = Math.Round(Convert.ToDouble(this.textBoxHeight.Text), 2);
            }
            catch
            {
                // do nothing, because height is already initialized
            }

            // Built even when Remove is chosen; the caller decides what to apply using UpdateIcon
            // and RemoveIcon.
            this.properties = new ShapeIconProperties(
                this.tempFilename,
                horizontalAlignment,
                verticalAlignment,
                this.radioButtonCustomSize.Checked,
                this.checkBoxAspectRatio.Checked,
                width,
                height,
                (int) this.numericUpDownTransparency.Value);
        }

        private void buttonHelp_Click(object sender, System.EventArgs e)
        {
            VisioDocumentHelper.ShowHelpTopic(26600);
        }

        /// <summary>
        /// Runs only when the width box has focus, coupling is on and a ratio exists. For example,
        /// with ratio 2.5, typing 10 sets the height to 4. Text that does not parse leaves the
        /// height unchanged, and the preview is always refreshed.
        /// </summary>
        private void textBoxWidth_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (this.textBoxWidth.Focused && this.checkBoxAspectRatio.Checked && this.ratio != Double.MinValue)
            {
                try
                {
                    this.textBoxHeight.Text = Math.Round(Convert.ToDouble(this.textBoxWidth.Text) / this.ratio, 2) + String.Empty;
                }
                catch { }
            }
            UpdatePreviewWithAspectRatio();
        }

        /// <summary>
        /// The reverse of the width handler: with ratio 2.5, typing 4 sets the width to 10.
        /// </summary>
        private void textBoxHeight_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (this.textBoxHeight.Focused && this.checkBoxAspectRatio.Checked && this.ratio != Double.MinValue)
            {
                try
                {
                    this.textBoxWidth.Text = Math.Round(Convert.ToDouble(this.textBoxHeight.Text) * this.ratio, 2) + String.Empty;
                }
                catch {}
            }
            UpdatePreviewWithAspectRatio();
        }

        /// <summary>
        /// When coupling is turned on, the width box is focused first so the width handler's focus
        /// check passes and the height is recomputed from the current width. The handler ignores
        /// the null sender and arguments. Turning coupling off changes nothing.
        /// </summary>
        private void checkBoxAspectRatio_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.checkBoxAspectRatio.Checked)
            {
                this.textBoxWidth.Focus();
                textBoxWidth_KeyUp(null, null);
            }
        }

        /// <summary>
        /// Recomputes the preview layout from labelBlack's current size.
        /// </summary>
        private void ShapeIconForm_Resize(object sender, System.EventArgs e)
        {
            UpdatePreviewWithAspectRatio();
        }

        /// <summary>
        /// Called when file reference changed to reload and update preview.
        /// </summary>
        private void fileReferenceControl_FileReferenceChanged()
        {
            // A repository reference is copied to a temporary file, while a file system reference
            // is used directly as the path.
            FileReference fileReference = this.fileReferenceControl.FileReference;

            if (fileReference.IsRepositoryReference)
                this.tempFilename = fileReference.GetTemporaryRepositoryFile();
            else
                this.tempFilename = fileReference.FileSystemRef;

            // The preview runs first so UpdateButton sees the new value of previewLoaded.
            UpdatePreview(this.tempFilename);
            
            UpdateButton();
        }

        /// <summary>
        /// Keeps exactly one panel gray by resetting the previous one to white. The sender must be
        /// a Panel, as it is for the constructor's call with panelAlign22.
        /// </summary>
        private void PanelAlign_Click(object sender, System.EventArgs e)
        {
            if (this.actualClickedPanel != null)
                this.actualClickedPanel.BackColor = System.Drawing.Color.White;

            this.actualClickedPanel = (Panel) sender;
            this.actualClickedPanel.BackColor = System.Drawing.Color.Gray;
        }

        /// <summary>
        /// Null only until the constructor's call to PanelAlign_Click.
        /// </summary>
        private Panel actualClickedPanel = null;
    }
}
