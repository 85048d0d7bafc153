namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
    partial class ShapeButtonForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Timer timerCloseDelay;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShapeButtonForm));
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.timerCloseDelay = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timerCloseDelay
            // 
            this.timerCloseDelay.Interval = 50;
            this.timerCloseDelay.Tick += new System.EventHandler(this.timerCloseDelay_Tick);
            // 
            // ShapeButtonForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShapeButtonForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.TransparencyKey = System.Drawing.Color.White;
            this.MouseEnter += new System.EventHandler(this.ShapeButtonForm_MouseEnter);
            this.Click += new System.EventHandler(this.ShapeButtonForm_Click);
            this.MouseLeave += new System.EventHandler(this.ShapeButtonForm_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ShapeButtonForm_MouseMove);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
