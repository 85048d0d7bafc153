using System;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin.Validation
{
    public partial class ViolationListForm
    {
        private System.Windows.Forms.Label statisticLabel;
        private System.Windows.Forms.ComboBox filterComboBox;
        private System.Windows.Forms.Label labelFilter;
        private System.Windows.Forms.Button buttonOK;
        private PelvoLin.ProcessModeler.Addin.Validation.ViolationListControl violationListControl;
        private System.Windows.Forms.Label labelInfo;

        /// <summary>
        /// Bereinigt alle verwendeten Ressourcen.
        /// </summary>
        /// <param name="disposing"><c>True</c>, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls <c>false</c>.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form Designer generierter Code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViolationListForm));
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.buttonOK = new System.Windows.Forms.Button();
            this.labelFilter = new System.Windows.Forms.Label();
            this.filterComboBox = new System.Windows.Forms.ComboBox();
            this.statisticLabel = new System.Windows.Forms.Label();
            this.labelInfo = new System.Windows.Forms.Label();
            this.violationListControl = new PelvoLin.ProcessModeler.Addin.Validation.ViolationListControl();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonOK.Name = "buttonOK";
            this.toolTip.SetToolTip(this.buttonOK, resources.GetString("buttonOK.ToolTip"));
            // 
            // labelFilter
            // 
            resources.ApplyResources(this.labelFilter, "labelFilter");
            this.labelFilter.Name = "labelFilter";
            // 
            // filterComboBox
            // 
            resources.ApplyResources(this.filterComboBox, "filterComboBox");
            this.filterComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.filterComboBox.Items.AddRange(new object[] {
            resources.GetString("filterComboBox.Items"),
            resources.GetString("filterComboBox.Items1"),
            resources.GetString("filterComboBox.Items2"),
            resources.GetString("filterComboBox.Items3")});
            this.filterComboBox.Name = "filterComboBox";
            this.filterComboBox.SelectedIndexChanged += new System.EventHandler(this.filterComboBox_SelectedIndexChanged);
            // 
            // statisticLabel
            // 
            resources.ApplyResources(this.statisticLabel, "statisticLabel");
            this.statisticLabel.Name = "statisticLabel";
            // 
            // labelInfo
            // 
            resources.ApplyResources(this.labelInfo, "labelInfo");
            this.labelInfo.Name = "labelInfo";
            // 
            // violationListControl
            // 
            resources.ApplyResources(this.violationListControl, "violationListControl");
            this.violationListControl.Name = "violationListControl";
            this.violationListControl.ViolationProvider = null;
            this.violationListControl.DoubleClick += new System.EventHandler(this.violationListControl_DoubleClick);
            this.violationListControl.CreateContextMenu += new PelvoLin.ProcessModeler.Addin.Validation.CreateContextMenuEventHandler(this.violationListControl_CreateContextMenu);
            // 
            // ViolationListForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.violationListControl);
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.statisticLabel);
            this.Controls.Add(this.filterComboBox);
            this.Controls.Add(this.labelFilter);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ViolationListForm";
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.ResumeLayout(false);

        }

        #endregion
    }
}
