/*
 * Shows a dialog for editing how each column of a report table formats its values, working on
 * copies until the user confirms. Init stores the table and fills the list with one FormatItem per
 * column, each holding a clone of that column's format. Selecting a column shows only the panels
 * that fit its format type and loads the format's values into the controls. Each control's change
 * handler writes straight into the selected item's clone. OK calls Save on every item to assign
 * the clones back to their columns; otherwise the columns' Format properties are never reassigned.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using System.Reflection;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.Validation;
using PelvoLin.ProcessModeler.Core.Reporting.Format;
using PelvoLin.ProcessModeler.Core.Reporting.Table;

namespace PelvoLin.ProcessModeler.Addin.Reporting
{
    /// <summary>
    /// Dialog for editing the value formats of the columns of a report table.
    /// </summary>
    public class FormatForm : Form, ILocalizableForm
    {
        /// <summary>
        /// Table whose columns are edited; null until Init is called, so Init must run before the
        /// form is used.
        /// </summary>
        private RPTable table;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.ListBox listBoxColumns;

        private System.Windows.Forms.TextBox textBoxPrefix;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxPostfix;
        private System.Windows.Forms.RadioButton radioButtonLeft;
        private System.Windows.Forms.RadioButton radioButtonCenter;
        private System.Windows.Forms.RadioButton radioButtonRight;
        private System.Windows.Forms.Panel panelNumberFormat;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel panelBoolFormat;
        private System.Windows.Forms.CheckBox checkBoxUseNumbers;
        private System.Windows.Forms.Panel panelDateTimeFormat;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Panel panelValueFormat;
        private System.Windows.Forms.CheckBox checkBoxNumberGrouping;
        private System.Windows.Forms.NumericUpDown numericUpDownDecimalDigits;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox comboBoxTime;
        private System.Windows.Forms.ComboBox comboBoxDate;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Panel panel3;

        /// <summary>
        /// Only builds and localizes the controls; the column list stays empty until Init supplies
        /// a table.
        /// </summary>
        public FormatForm()
        {
            InitializeComponent();

            //// adapt icons to running edition
            IconHelper.Instance.HandleEditionSensitivity(this);

            FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());
        }

        #region ILocalizableForm Members

        /// <summary>
        /// Resource base name that the ILocalizableForm contract exposes for localizing this
        /// dialog.
        /// </summary>
        public String ResourceManagerBaseName
        {
            get { return "PelvoLin.ProcessModeler.Addin.Reporting.Resources.FormatForm"; }
        }
        #endregion

        /// <summary>
        /// Exposes the designer container, which owns the image list and tooltip created in
        /// InitializeComponent.
        /// </summary>
        public System.ComponentModel.IContainer Components
        {
            get
            {
                return components;
            }
        }

        /// <summary>
        /// InitColumnList selects the first column, which already raises SelectedIndexChanged; the
        /// explicit UpdateControls and LoadFromFormat calls also cover an empty table, where
        /// nothing is selected and every format panel stays hidden.
        /// </summary>
        public void Init(RPTable table)
        {
            this.table = table;
            InitColumnList();
            UpdateControls();
            LoadFromFormat();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposing the container also disposes the components registered with it, such as
            // imageList and toolTip.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                
            }
            base.Dispose(disposing);
        }

         #region Windows Form Designer generated code


        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormatForm));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.panel3 = new System.Windows.Forms.Panel();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.listBoxColumns = new System.Windows.Forms.ListBox();
            this.textBoxPrefix = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxPostfix = new System.Windows.Forms.TextBox();
            this.radioButtonRight = new System.Windows.Forms.RadioButton();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.radioButtonCenter = new System.Windows.Forms.RadioButton();
            this.radioButtonLeft = new System.Windows.Forms.RadioButton();
            this.panelNumberFormat = new System.Windows.Forms.Panel();
            this.checkBoxNumberGrouping = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.numericUpDownDecimalDigits = new System.Windows.Forms.NumericUpDown();
            this.panelBoolFormat = new System.Windows.Forms.Panel();
            this.checkBoxUseNumbers = new System.Windows.Forms.CheckBox();
            this.panelDateTimeFormat = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.comboBoxTime = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBoxDate = new System.Windows.Forms.ComboBox();
            this.panelValueFormat = new System.Windows.Forms.Panel();
            this.label6 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panelNumberFormat.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDecimalDigits)).BeginInit();
            this.panelBoolFormat.SuspendLayout();
            this.panelDateTimeFormat.SuspendLayout();
            this.panelValueFormat.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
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
            // panel3
            // 
            this.panel3.AccessibleDescription = null;
            this.panel3.AccessibleName = null;
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.BackgroundImage = null;
            this.panel3.Font = null;
            this.panel3.Name = "panel3";
            this.toolTip.SetToolTip(this.panel3, resources.GetString("panel3.ToolTip"));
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
            // listBoxColumns
            // 
            this.listBoxColumns.AccessibleDescription = null;
            this.listBoxColumns.AccessibleName = null;
            resources.ApplyResources(this.listBoxColumns, "listBoxColumns");
            this.listBoxColumns.BackgroundImage = null;
            this.listBoxColumns.Font = null;
            this.listBoxColumns.Name = "listBoxColumns";
            this.toolTip.SetToolTip(this.listBoxColumns, resources.GetString("listBoxColumns.ToolTip"));
            this.listBoxColumns.SelectedIndexChanged += new System.EventHandler(this.listBoxColumns_SelectedIndexChanged);
            // 
            // textBoxPrefix
            // 
            this.textBoxPrefix.AccessibleDescription = null;
            this.textBoxPrefix.AccessibleName = null;
            resources.ApplyResources(this.textBoxPrefix, "textBoxPrefix");
            this.textBoxPrefix.BackgroundImage = null;
            this.textBoxPrefix.Font = null;
            this.textBoxPrefix.Name = "textBoxPrefix";
            this.toolTip.SetToolTip(this.textBoxPrefix, resources.GetString("textBoxPrefix.ToolTip"));
            this.textBoxPrefix.TextChanged += new System.EventHandler(this.textBoxPrefix_TextChanged);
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
            // label2
            // 
            this.label2.AccessibleDescription = null;
            this.label2.AccessibleName = null;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Font = null;
            this.label2.Name = "label2";
            this.toolTip.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
            // 
            // textBoxPostfix
            // 
            this.textBoxPostfix.AccessibleDescription = null;
            this.textBoxPostfix.AccessibleName = null;
            resources.ApplyResources(this.textBoxPostfix, "textBoxPostfix");
            this.textBoxPostfix.BackgroundImage = null;
            this.textBoxPostfix.Font = null;
            this.textBoxPostfix.Name = "textBoxPostfix";
            this.toolTip.SetToolTip(this.textBoxPostfix, resources.GetString("textBoxPostfix.ToolTip"));
            this.textBoxPostfix.TextChanged += new System.EventHandler(this.textBoxPostfix_TextChanged);
            // 
            // radioButtonRight
            // 
            this.radioButtonRight.AccessibleDescription = null;
            this.radioButtonRight.AccessibleName = null;
            resources.ApplyResources(this.radioButtonRight, "radioButtonRight");
            this.radioButtonRight.BackgroundImage = null;
            this.radioButtonRight.Font = null;
            this.radioButtonRight.ImageList = this.imageList;
            this.radioButtonRight.Name = "radioButtonRight";
            this.toolTip.SetToolTip(this.radioButtonRight, resources.GetString("radioButtonRight.ToolTip"));
            this.radioButtonRight.CheckedChanged += new System.EventHandler(this.radioButtonAlign_CheckedChanged);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "");
            this.imageList.Images.SetKeyName(1, "");
            this.imageList.Images.SetKeyName(2, "");
            // 
            // radioButtonCenter
            // 
            this.radioButtonCenter.AccessibleDescription = null;
            this.radioButtonCenter.AccessibleName = null;
            resources.ApplyResources(this.radioButtonCenter, "radioButtonCenter");
            this.radioButtonCenter.BackgroundImage = null;
            this.radioButtonCenter.Font = null;
            this.radioButtonCenter.ImageList = this.imageList;
            this.radioButtonCenter.Name = "radioButtonCenter";
            this.toolTip.SetToolTip(this.radioButtonCenter, resources.GetString("radioButtonCenter.ToolTip"));
            this.radioButtonCenter.CheckedChanged += new System.EventHandler(this.radioButtonAlign_CheckedChanged);
            // 
            // radioButtonLeft
            // 
            this.radioButtonLeft.AccessibleDescription = null;
            this.radioButtonLeft.AccessibleName = null;
            resources.ApplyResources(this.radioButtonLeft, "radioButtonLeft");
            this.radioButtonLeft.BackgroundImage = null;
            this.radioButtonLeft.Font = null;
            this.radioButtonLeft.ImageList = this.imageList;
            this.radioButtonLeft.Name = "radioButtonLeft";
            this.toolTip.SetToolTip(this.radioButtonLeft, resources.GetString("radioButtonLeft.ToolTip"));
            this.radioButtonLeft.CheckedChanged += new System.EventHandler(this.radioButtonAlign_CheckedChanged);
            // 
            // panelNumberFormat
            // 
            this.panelNumberFormat.AccessibleDescription = null;
            this.panelNumberFormat.AccessibleName = null;
            resources.ApplyResources(this.panelNumberFormat, "panelNumberFormat");
            this.panelNumberFormat.BackgroundImage = null;
            this.panelNumberFormat.Controls.Add(this.checkBoxNumberGrouping);
            this.panelNumberFormat.Controls.Add(this.label3);
            this.panelNumberFormat.Controls.Add(this.numericUpDownDecimalDigits);
            this.panelNumberFormat.Font = null;
            this.panelNumberFormat.Name = "panelNumberFormat";
            this.toolTip.SetToolTip(this.panelNumberFormat, resources.GetString("panelNumberFormat.ToolTip"));
            // 
            // checkBoxNumberGrouping
            // 
            this.checkBoxNumberGrouping.AccessibleDescription = null;
            this.checkBoxNumberGrouping.AccessibleName = null;
            resources.ApplyResources(this.checkBoxNumberGrouping, "checkBoxNumberGrouping");
            this.checkBoxNumberGrouping.BackgroundImage = null;
            this.checkBoxNumberGrouping.Font = null;
            this.checkBoxNumberGrouping.Name = "checkBoxNumberGrouping";
            this.toolTip.SetToolTip(this.checkBoxNumberGrouping, resources.GetString("checkBoxNumberGrouping.ToolTip"));
            this.checkBoxNumberGrouping.CheckedChanged += new System.EventHandler(this.checkBoxNumberGrouping_CheckedChanged);
            // 
            // label3
            // 
            this.label3.AccessibleDescription = null;
            this.label3.AccessibleName = null;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Font = null;
            this.label3.Name = "label3";
            this.toolTip.SetToolTip(this.label3, resources.GetString("label3.ToolTip"));
            // 
            // numericUpDownDecimalDigits
            // 
            this.numericUpDownDecimalDigits.AccessibleDescription = null;
            this.numericUpDownDecimalDigits.AccessibleName = null;
            resources.ApplyResources(this.numericUpDownDecimalDigits, "numericUpDownDecimalDigits");
            this.numericUpDownDecimalDigits.Font = null;
            this.numericUpDownDecimalDigits.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.numericUpDownDecimalDigits.Name = "numericUpDownDecimalDigits";
            this.toolTip.SetToolTip(this.numericUpDownDecimalDigits, resources.GetString("numericUpDownDecimalDigits.ToolTip"));
            this.numericUpDownDecimalDigits.ValueChanged += new System.EventHandler(this.numericUpDownDecimalDigits_ValueChanged);
            // 
            // panelBoolFormat
            // 
            this.panelBoolFormat.AccessibleDescription = null;
            this.panelBoolFormat.AccessibleName = null;
            resources.ApplyResources(this.panelBoolFormat, "panelBoolFormat");
            this.panelBoolFormat.BackgroundImage = null;
            this.panelBoolFormat.Controls.Add(this.checkBoxUseNumbers);
            this.panelBoolFormat.Font = null;
            this.panelBoolFormat.Name = "panelBoolFormat";
            this.toolTip.SetToolTip(this.panelBoolFormat, resources.GetString("panelBoolFormat.ToolTip"));
            // 
            // checkBoxUseNumbers
            // 
            this.checkBoxUseNumbers.AccessibleDescription = null;
            this.checkBoxUseNumbers.AccessibleName = null;
            resources.ApplyResources(this.checkBoxUseNumbers, "checkBoxUseNumbers");
            this.checkBoxUseNumbers.BackgroundImage = null;
            this.checkBoxUseNumbers.Font = null;
            this.checkBoxUseNumbers.Name = "checkBoxUseNumbers";
            this.toolTip.SetToolTip(this.checkBoxUseNumbers, resources.GetString("checkBoxUseNumbers.ToolTip"));
            this.checkBoxUseNumbers.CheckedChanged += new System.EventHandler(this.checkBoxUseNumbers_CheckedChanged);
            // 
            // panelDateTimeFormat
            // 
            this.panelDateTimeFormat.AccessibleDescription = null;
            this.panelDateTimeFormat.AccessibleName = null;
            resources.ApplyResources(this.panelDateTimeFormat, "panelDateTimeFormat");
            this.panelDateTimeFormat.BackgroundImage = null;
            this.panelDateTimeFormat.Controls.Add(this.label5);
            this.panelDateTimeFormat.Controls.Add(this.comboBoxTime);
            this.panelDateTimeFormat.Controls.Add(this.label4);
            this.panelDateTimeFormat.Controls.Add(this.comboBoxDate);
            this.panelDateTimeFormat.Font = null;
            this.panelDateTimeFormat.Name = "panelDateTimeFormat";
            this.toolTip.SetToolTip(this.panelDateTimeFormat, resources.GetString("panelDateTimeFormat.ToolTip"));
            // 
            // label5
            // 
            this.label5.AccessibleDescription = null;
            this.label5.AccessibleName = null;
            resources.ApplyResources(this.label5, "label5");
            this.label5.Font = null;
            this.label5.Name = "label5";
            this.toolTip.SetToolTip(this.label5, resources.GetString("label5.ToolTip"));
            // 
            // comboBoxTime
            // 
            this.comboBoxTime.AccessibleDescription = null;
            this.comboBoxTime.AccessibleName = null;
            resources.ApplyResources(this.comboBoxTime, "comboBoxTime");
            this.comboBoxTime.BackgroundImage = null;
            this.comboBoxTime.Font = null;
            this.comboBoxTime.Name = "comboBoxTime";
            this.toolTip.SetToolTip(this.comboBoxTime, resources.GetString("comboBoxTime.ToolTip"));
            this.comboBoxTime.SelectedIndexChanged += new System.EventHandler(this.comboBoxTime_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AccessibleDescription = null;
            this.label4.AccessibleName = null;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Font = null;
            this.label4.Name = "label4";
            this.toolTip.SetToolTip(this.label4, resources.GetString("label4.ToolTip"));
            // 
            // comboBoxDate
            // 
            this.comboBoxDate.AccessibleDescription = null;
            this.comboBoxDate.AccessibleName = null;
            resources.ApplyResources(this.comboBoxDate, "comboBoxDate");
            this.comboBoxDate.BackgroundImage = null;
            this.comboBoxDate.Font = null;
            this.comboBoxDate.Name = "comboBoxDate";
            this.toolTip.SetToolTip(this.comboBoxDate, resources.GetString("comboBoxDate.ToolTip"));
            this.comboBoxDate.SelectedIndexChanged += new System.EventHandler(this.comboBoxDate_SelectedIndexChanged);
            // 
            // panelValueFormat
            // 
            this.panelValueFormat.AccessibleDescription = null;
            this.panelValueFormat.AccessibleName = null;
            resources.ApplyResources(this.panelValueFormat, "panelValueFormat");
            this.panelValueFormat.BackgroundImage = null;
            this.panelValueFormat.Controls.Add(this.label6);
            this.panelValueFormat.Controls.Add(this.label1);
            this.panelValueFormat.Controls.Add(this.label2);
            this.panelValueFormat.Controls.Add(this.textBoxPrefix);
            this.panelValueFormat.Controls.Add(this.textBoxPostfix);
            this.panelValueFormat.Controls.Add(this.radioButtonLeft);
            this.panelValueFormat.Controls.Add(this.radioButtonRight);
            this.panelValueFormat.Controls.Add(this.radioButtonCenter);
            this.panelValueFormat.Font = null;
            this.panelValueFormat.Name = "panelValueFormat";
            this.toolTip.SetToolTip(this.panelValueFormat, resources.GetString("panelValueFormat.ToolTip"));
            // 
            // label6
            // 
            this.label6.AccessibleDescription = null;
            this.label6.AccessibleName = null;
            resources.ApplyResources(this.label6, "label6");
            this.label6.Font = null;
            this.label6.Name = "label6";
            this.toolTip.SetToolTip(this.label6, resources.GetString("label6.ToolTip"));
            // 
            // groupBox1
            // 
            this.groupBox1.AccessibleDescription = null;
            this.groupBox1.AccessibleName = null;
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.BackgroundImage = null;
            this.groupBox1.Controls.Add(this.panelBoolFormat);
            this.groupBox1.Controls.Add(this.panelValueFormat);
            this.groupBox1.Controls.Add(this.panelDateTimeFormat);
            this.groupBox1.Controls.Add(this.listBoxColumns);
            this.groupBox1.Controls.Add(this.panelNumberFormat);
            this.groupBox1.Font = null;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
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
            // FormatForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.panel3);
            this.Font = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormatForm";
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.panelNumberFormat.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDecimalDigits)).EndInit();
            this.panelBoolFormat.ResumeLayout(false);
            this.panelDateTimeFormat.ResumeLayout(false);
            this.panelValueFormat.ResumeLayout(false);
            this.panelValueFormat.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Returns the selected format
        /// </summary>
        /// <returns></returns>
        private RPValueFormat GetSelectedFormat()
        {
            // Returns null when nothing is selected, so callers must check for null before using
            // the result.
            if (listBoxColumns.SelectedItem is FormatItem)
            {
                return ((FormatItem)listBoxColumns.SelectedItem).Format;
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Shows the panels that fit the selected format's type. Prefix, postfix and alignment
        /// apply to any format, while the decimal-digits box is enabled only for RPDoubleFormat. A
        /// number format that is not a double format therefore shows grouping with the digits box
        /// disabled.
        /// </summary>
        private void UpdateControls()
        {
            // enable/disable controls
            RPValueFormat format = GetSelectedFormat();

            panelValueFormat.Visible = (format != null);
            panelBoolFormat.Visible = (format is RPBoolFormat);
            panelNumberFormat.Visible = (format is RPNumberFormat);
            numericUpDownDecimalDigits.Enabled = (format is RPDoubleFormat);
            panelDateTimeFormat.Visible = (format is RPDateTimeFormat);
        }

        /// <summary>
        /// Setting each control fires its change handler, which writes the same value back into the
        /// selected format, so loading leaves the format's values as they were.
        /// </summary>
        private void LoadFromFormat()
        {
            RPValueFormat format = GetSelectedFormat();
            
            // evaluate prefix and postfix
            if (format != null)
            {
                textBoxPrefix.Text = format.Prefix;
                textBoxPostfix.Text = format.Postfix;
                switch (format.Alignment)
                {
                    case RPValueFormat.TextAlign.Left:
                        radioButtonLeft.Checked = true;
                        break;
                    case RPValueFormat.TextAlign.Center:
                        radioButtonCenter.Checked = true;
                        break;
                    case RPValueFormat.TextAlign.Right:
                        radioButtonRight.Checked = true;
                        break;
                }
            }

            // evaluate depending on format type
            if (format is RPBoolFormat)
            {
                RPBoolFormat boolFormat = (RPBoolFormat)format;
                checkBoxUseNumbers.Checked = boolFormat.UseNumbers;
            }
            else if (format is RPNumberFormat)
            {
                RPNumberFormat numberFormat = (RPNumberFormat)format;
                // NumberDecimalDigits must lie within the control's range, at most the Maximum of
                // 30 set in InitializeComponent, or the Value assignment throws
                // ArgumentOutOfRangeException.
                numericUpDownDecimalDigits.Value = numberFormat.NumberDecimalDigits;
                checkBoxNumberGrouping.Checked = numberFormat.NumberGrouping;
            }
            else if (format is RPDateTimeFormat)
            {
                RPDateTimeFormat dateTimeFormat = (RPDateTimeFormat)format;

                // The list is rebuilt on every load so it matches the selected format's
                // DateTimeFormatInfo. Index 0 is always the localized "none" entry, followed by
                // the short ('d') and then the long ('D') date patterns. Duplicates between the
                // two sets are not removed.
                comboBoxDate.Items.Clear();
                comboBoxDate.Items.Add(CoreResourceHelper.Instance.GetStringValue(
                    "pm.reporting.none"));
                foreach (string datePattern in dateTimeFormat.DateTimeFormatInfo.GetAllDateTimePatterns('d'))
                {
                    comboBoxDate.Items.Add(datePattern);
                }
                foreach (string datePattern in dateTimeFormat.DateTimeFormatInfo.GetAllDateTimePatterns('D'))
                {
                    comboBoxDate.Items.Add(datePattern);
                }
                if (dateTimeFormat.HasDatePattern())
                {
                    // A pattern not offered by the culture is appended so it can still be
                    // selected; for example, a stored "yyyy-MM-dd" missing from the list becomes
                    // its last entry.
                    if (!comboBoxDate.Items.Contains(dateTimeFormat.DatePattern))
                    {
                        comboBoxDate.Items.Add(dateTimeFormat.DatePattern);
                    }
                    comboBoxDate.SelectedItem = dateTimeFormat.DatePattern;
                }
                else
                {
                    // Without a date pattern the "none" entry is selected, and the change handler
                    // maps index 0 to a null pattern.
                    comboBoxDate.SelectedIndex = 0;
                }

                // Built the same way as the date list: "none" at index 0, then the short ('t') and
                // long ('T') time patterns, plus the stored pattern if the culture does not offer
                // it.
                comboBoxTime.Items.Clear();
                comboBoxTime.Items.Add(CoreResourceHelper.Instance.GetStringValue(
                    "pm.reporting.none"));
                foreach (string timePattern in dateTimeFormat.DateTimeFormatInfo.GetAllDateTimePatterns('t'))
                {
                    comboBoxTime.Items.Add(timePattern);
                }
                foreach (string timePattern in dateTimeFormat.DateTimeFormatInfo.GetAllDateTimePatterns('T'))
                {
                    comboBoxTime.Items.Add(timePattern);
                }
                if (dateTimeFormat.HasTimePattern())
                {
                    if (!comboBoxTime.Items.Contains(dateTimeFormat.TimePattern))
                    {
                        comboBoxTime.Items.Add(dateTimeFormat.TimePattern);
                    }
                    comboBoxTime.SelectedItem = dateTimeFormat.TimePattern;
                }
                else
                {
                    comboBoxTime.SelectedIndex = 0;
                }                
            }
        }

        /// <summary>
        /// Clearing first lets repeated calls start from scratch. Setting SelectedIndex to 0 moves
        /// the selection from -1, which raises SelectedIndexChanged and loads the first column's
        /// format.
        /// </summary>
        private void InitColumnList()
        {
            listBoxColumns.Items.Clear();
            foreach (RPColumn column in table.Columns)
            {
                listBoxColumns.Items.Add(new FormatItem(column));
            }
            if (listBoxColumns.Items.Count > 0)
            {
                listBoxColumns.SelectedIndex = 0;
            }
            UpdateControls();
        }

        /// <summary>
        /// List entry that pairs a column with a working copy of its format; the list box displays
        /// the text returned by ToString.
        /// </summary>
        private class FormatItem
        {
            private RPColumn column;
            private RPValueFormat format;

            public FormatItem(RPColumn column)
            {
                this.column = column;
                // Edits go to this clone, so the column keeps its old format until Save runs;
                // column.Format must not be null here.
                this.format = (RPValueFormat)column.Format.Clone();
            }
            
            public RPValueFormat Format
            {
                get { return format; }
            }

            public void Save()
            {
                // Assigns the edited clone back to the column.
                column.Format = format;
            }

            public override string ToString()
            {
                // Builds "column <type>" from the localized type name, for example a column shown
                // as "Cost" with a double format becomes "Cost <" plus the float type string plus
                // ">". The checks run in order, so any other non-null format is labeled as a
                // string type.
                string display = column.ToString();
                display = display + " <";
                if (format is RPBoolFormat)
                {
                    display = display + CoreResourceHelper.Instance.GetStringValue(
                        "pm.attribute.type.boolean");
                }
                else if (format is RPIntegerFormat)
                {
                    display = display + CoreResourceHelper.Instance.GetStringValue(
                        "pm.attribute.type.integer");
                }
                else if (format is RPDoubleFormat)
                {
                    display = display + CoreResourceHelper.Instance.GetStringValue(
                        "pm.attribute.type.float");
                }
                else if (format is RPDateTimeFormat)
                {
                    display = display + CoreResourceHelper.Instance.GetStringValue(
                        "pm.attribute.type.datetime");
                }
                else if (format != null)
                {
                    display = display + CoreResourceHelper.Instance.GetStringValue(
                        "pm.attribute.type.string");
                }
                display = display + ">";
                return display;
            }
        }


        #region Event Handler

            /// <summary>
            /// Saves every item, including columns that were never selected, whose clones still
            /// hold their original values. Setting DialogResult closes the modal dialog with OK.
            /// </summary>
            private void buttonOK_Click(object sender, System.EventArgs e)
            {
                foreach (FormatItem item in listBoxColumns.Items)
                {
                    item.Save();
                }
                DialogResult = DialogResult.OK;
            }

            private void buttonHelp_Click(object sender, System.EventArgs e)
            {
                VisioDocumentHelper.ShowHelpTopic(23500);
            }

            /// <summary>
            /// The panels are switched before loading, so only controls that fit the new format are
            /// visible when their values are set.
            /// </summary>
            private void listBoxColumns_SelectedIndexChanged(object sender, System.EventArgs e)
            {
                UpdateControls();
                LoadFromFormat();
            }

            /// <summary>
            /// Writes into the selected clone on every keystroke, and also when LoadFromFormat sets
            /// the text.
            /// </summary>
            private void textBoxPrefix_TextChanged(object sender, System.EventArgs e)
            {
                RPValueFormat format = GetSelectedFormat();
                if (format != null)
                {
                    format.Prefix = textBoxPrefix.Text;
                }
            }

            /// <summary>
            /// Like the prefix handler, this writes into the selected clone at once.
            /// </summary>
            private void textBoxPostfix_TextChanged(object sender, System.EventArgs e)
            {
                RPValueFormat format = GetSelectedFormat();
                if (format != null)
                {
                    format.Postfix = textBoxPostfix.Text;
                }            
            }

            /// <summary>
            /// All three radio buttons share this handler. A switch fires it for the button being
            /// cleared and for the one being checked, and both calls read whichever button is
            /// checked, so they store the same alignment.
            /// </summary>
            private void radioButtonAlign_CheckedChanged(object sender, System.EventArgs e)
            {
                RPValueFormat format = GetSelectedFormat();
                if (radioButtonLeft.Checked)
                {
                    format.Alignment = RPValueFormat.TextAlign.Left;
                }
                else if (radioButtonCenter.Checked)
                {
                    format.Alignment = RPValueFormat.TextAlign.Center;
                }
                else if (radioButtonRight.Checked)
                {
                    format.Alignment = RPValueFormat.TextAlign.Right;
                }
            }

            /// <summary>
            /// Decimal.ToInt32 turns the control's decimal value into the integer digit count the
            /// format stores.
            /// </summary>
            private void numericUpDownDecimalDigits_ValueChanged(object sender, System.EventArgs e)
            {
                RPValueFormat format = GetSelectedFormat();
                // Writes for any RPNumberFormat, even when the control is disabled, because
                // LoadFromFormat also sets the value for those formats.
                if (format is RPNumberFormat)
                {
                    ((RPNumberFormat)format).NumberDecimalDigits =
                        Decimal.ToInt32(numericUpDownDecimalDigits.Value);
                }
            }

            private void checkBoxNumberGrouping_CheckedChanged(object sender, System.EventArgs e)
            {
                RPValueFormat format = GetSelectedFormat();
                if (format is RPNumberFormat)
                {
                    ((RPNumberFormat)format).NumberGrouping = checkBoxNumberGrouping.Checked;
                }            
            }

            private void checkBoxUseNumbers_CheckedChanged(object sender, System.EventArgs e)
            {
                RPValueFormat format = GetSelectedFormat();
                if (format is RPBoolFormat)
                {
                    ((RPBoolFormat)format).UseNumbers = checkBoxUseNumbers.Checked;
                }
            }

            /// <summary>
            /// Index 0 ("none") and no selection (-1, where SelectedItem is null) both store a null
            /// pattern. Any other entry stores its pattern string, for example the culture's first
            /// short date pattern at index 1.
            /// </summary>
            private void comboBoxDate_SelectedIndexChanged(object sender, System.EventArgs e)
            {
                RPValueFormat format = GetSelectedFormat();
                if (format is RPDateTimeFormat)
                {
                    string newDatePattern = null;
                    if ((comboBoxDate.SelectedIndex != 0) &&
                        (comboBoxDate.SelectedItem is string))
                    {
                        newDatePattern = (string)comboBoxDate.SelectedItem;
                    }
                    ((RPDateTimeFormat)format).DatePattern = newDatePattern;
                }            
            }

            /// <summary>
            /// Works like the date handler: the "none" entry or no selection clears TimePattern to
            /// null, and any other entry stores its string.
            /// </summary>
            private void comboBoxTime_SelectedIndexChanged(object sender, System.EventArgs e)
            {
                RPValueFormat format = GetSelectedFormat();
                if (format is RPDateTimeFormat)
                {
                    string newTimePattern = null;
                    if ((comboBoxTime.SelectedIndex != 0) &&
                        (comboBoxTime.SelectedItem is string))
                    {
                        newTimePattern = (string)comboBoxTime.SelectedItem;
                    }
                    ((RPDateTimeFormat)format).TimePattern = newTimePattern;
                }
            }


        #endregion

    }
}
