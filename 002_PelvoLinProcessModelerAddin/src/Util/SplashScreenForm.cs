using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Reflection;
using System.ComponentModel;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.Constants;
using PelvoLin.ProcessModeler.Common;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Common.Localization;
using PMDatabase = PelvoLin.ProcessModeler.Database;



namespace PelvoLin.ProcessModeler.Addin.Util
{
    public class SplashScreenForm : PMStyleForm, ILocalizableForm
    {
        private PictureBox pictureBoxBackground;
        private Label labelCopyright;
        private System.ComponentModel.IContainer components;
        private Label labelIsLoading;
        private FormResourceManager formResourceManager;
        private Label labelVersion;
        private Timer timer;
        /// <summary>
        /// The labels and panel share this grey, which stays clear of the White transparency key.
        /// </summary>
        private Color backColor = Color.FromArgb(217, 216, 214);
        private DateTime dateTime;
        private Panel panel;
        private bool fadeInComplete;

        public SplashScreenForm() : base(false, false, true)
        {
            InitializeComponent();

            // Set form location to the lower right corner of primary screen.            
            Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
            // Keeps an 8-pixel margin. For example, a working area 1920 wide and a form 400 wide
            // give Left = 1512.
            this.Left = workingArea.Width - this.Width - 8;
            this.Top = workingArea.Height - this.Height - 8;

            this.Text = BuildInfo.ProductName + " for Visio";
            labelVersion.Text = BuildInfo.GetInstance().ToString(true);
            IconHelper.Instance.HandleEditionSensitivity(this);
            formResourceManager = FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());

            // Workaround to fix WinForm bug: TransparencyKey needs to be set
            // on background color + make lables background color the same
            // than transparency key color, otherwise text sits haphazardly.

            labelIsLoading.BackColor = this.backColor;
            labelVersion.BackColor = this.backColor;
            labelCopyright.BackColor = this.backColor;
            panel.BackColor = this.backColor;

            // start fading in form content
            this.timer.Start();
        }

        /// <summary>
        /// The resource base name used to localize this form's strings.
        /// </summary>
        public string ResourceManagerBaseName
        {
            get
            {
                return "PelvoLin.ProcessModeler.Addin.Util.Resources.SplashScreenForm";
            }
        }

        public IContainer Components
        {
            get
            {
                return components;
            }
        }

        /// <summary>
        /// An empty string is returned only when no resource manager was created; otherwise the
        /// manager's result for the key is returned.
        /// </summary>
        public string GetFormResourceString(string key)
        {
            if(formResourceManager != null)
                return formResourceManager.GetStringValueOrNull(key);
            return "";


        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Windows Form Designer generated code
        // ------------------------------------------------------
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashScreenForm));
            this.pictureBoxBackground = new System.Windows.Forms.PictureBox();
            this.labelCopyright = new System.Windows.Forms.Label();
            this.labelIsLoading = new System.Windows.Forms.Label();
            this.labelVersion = new System.Windows.Forms.Label();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.panel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBackground)).BeginInit();
            this.panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBoxBackground
            // 
            resources.ApplyResources(this.pictureBoxBackground, "pictureBoxBackground");
            this.pictureBoxBackground.BackColor = System.Drawing.Color.White;
            this.pictureBoxBackground.Name = "pictureBoxBackground";
            this.pictureBoxBackground.TabStop = false;
            this.pictureBoxBackground.Click += new System.EventHandler(this.pictureBoxBackground_Click);
            // 
            // labelCopyright
            // 
            resources.ApplyResources(this.labelCopyright, "labelCopyright");
            this.labelCopyright.BackColor = System.Drawing.Color.White;
            this.labelCopyright.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.labelCopyright.Name = "labelCopyright";
            // 
            // labelIsLoading
            // 
            resources.ApplyResources(this.labelIsLoading, "labelIsLoading");
            this.labelIsLoading.BackColor = System.Drawing.Color.White;
            this.labelIsLoading.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.labelIsLoading.Name = "labelIsLoading";
            // 
            // labelVersion
            // 
            resources.ApplyResources(this.labelVersion, "labelVersion");
            this.labelVersion.BackColor = System.Drawing.Color.White;
            this.labelVersion.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.labelVersion.Name = "labelVersion";
            // 
            // timer
            // 
            this.timer.Interval = 20;
            this.timer.Tick += new System.EventHandler(this.timerFadeIn_Tick);
            // 
            // panel
            // 
            resources.ApplyResources(this.panel, "panel");
            this.panel.Controls.Add(this.pictureBoxBackground);
            this.panel.Controls.Add(this.labelCopyright);
            this.panel.Controls.Add(this.labelVersion);
            this.panel.Controls.Add(this.labelIsLoading);
            this.panel.Name = "panel";
            // 
            // SplashScreenForm
            // 
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panel);
            this.Name = "SplashScreenForm";
            this.Opacity = 0;
            this.TransparencyKey = System.Drawing.Color.White;
            this.Resize += new System.EventHandler(this.SplashScreenForm_Resize);
            this.Activated += new System.EventHandler(this.SplashScreenForm_Activated);
            this.Controls.SetChildIndex(this.panel, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBackground)).EndInit();
            this.panel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Closes immediately and skips the rest of the fade.
        /// </summary>
        private void pictureBoxBackground_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void timerFadeIn_Tick(object sender, EventArgs e)
        {
            if (!fadeInComplete)
            {
                if (Opacity < 1)
                {
                    Opacity += 0.01d;
                }

                // After this, every tick goes to the hold and fade-out branch below.
                fadeInComplete = (Opacity == 1);
            }
            if (fadeInComplete)
            {
                // Ticks count 100 ns units, so dividing by 10000 gives milliseconds. If the form
                // is activated again during the fade-out, the clock restarts and the fade pauses
                // at its current opacity for another 4 seconds. If the form was never activated,
                // dateTime keeps its default value, so the wait is already over when the fade-in
                // ends.
                if ((DateTime.Now.Ticks - dateTime.Ticks) / 10000 > 4000)
                {                    
                    if (Opacity > 0)
                    {
                        Opacity -= 0.01d;
                    }
                    else
                    {
                        // Reached only on the tick after Opacity has come down to 0.
                        Close();        //  Splash screen is closed.
                    }
                }
            }
        }


        #endregion

        #endregion

        /// <summary>
        /// Starts, or restarts, the 4-second hold measured by the timer.
        /// </summary>
        private void SplashScreenForm_Activated(object sender, EventArgs e)
        {
            dateTime = DateTime.Now;
        }

        private void SplashScreenForm_Resize(object sender, EventArgs e)
        {
            // The panel is fitted to the client area after the base form adjusts its borders, so
            // the content follows the new size.
            ResizeBorders();
            panel.Bounds = ClientRect;
            panel.Refresh();
        }
    }
}
