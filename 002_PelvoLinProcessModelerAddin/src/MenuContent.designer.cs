namespace PelvoLin.ProcessModeler.Addin
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;
    
    public partial class MenuContent
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label labelMouse;
        private int stepX;
        private int stepY;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelMouse = new System.Windows.Forms.Label();
            this.SuspendLayout();

            this.labelMouse.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelMouse.Location = new System.Drawing.Point(84, 229);
            this.labelMouse.Name = "labelMouse";
            this.labelMouse.Size = new System.Drawing.Size(87, 12);
            this.labelMouse.TabIndex = 0;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelMouse);
            this.Name = "MenuContent";
            this.Size = new System.Drawing.Size(330, 287);
            this.VisibleChanged += new EventHandler(OnVisibleChanged);
            this.MouseMove += new MouseEventHandler(OnMouseOverContol);
            this.ResumeLayout(false);
        }
    }
}
