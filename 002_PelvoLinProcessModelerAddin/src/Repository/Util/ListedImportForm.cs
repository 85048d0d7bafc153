/*
 * Runs a progress dialog for a listed import on its own thread while the caller keeps working and
 * reports back through the public setters. The static ShowProgressForm builds the form, sets its
 * text and optional button, then starts a thread that waits two seconds and calls ShowDialog. A
 * timer steps the progress bar on each tick unless hold is set; SetInfo clears hold again. Worker
 * code adds one result row per file with SetImportStatus and ticks the seven step boxes with
 * validateStep. CloseProgressForm only sets the close flag, and the next timer tick closes the
 * dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
    public class ListedImportForm : Form, ILocalizableForm, Common.Progress.IProgress
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.Label labelInfo;
        private System.Threading.Thread thread;
        private Control callingControl;
        /// <summary>
        /// When true, timer ticks leave the bar unchanged; button1_Click sets it and SetInfoMethod
        /// clears it.
        /// </summary>
        private bool hold;
        /// <summary>
        /// Set by CloseProgressForm and read by ShowProgressForm and timer_Tick; it is never reset,
        /// so a form closed once cannot be shown again.
        /// </summary>
        private bool close;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.Button helpButton;
        private System.Windows.Forms.ListView listView;
        private System.Windows.Forms.RadioButton button1;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private CheckBox checkBoxCopy;
        private CheckBox checkBoxOpen;
        private CheckBox checkBoxGenerating;
        private CheckBox checkBoxRelated;
        private CheckBox checkBoxContent;
        private CheckBox checkBoxSaving;
        private CheckBox checkBoxAttributes;
        /// <summary>
        /// Starts at -1 and becomes 0 as soon as button1's checked state changes.
        /// </summary>
        public int decision = -1;

        public ListedImportForm()
        {
            InitializeComponent();
            IconHelper.Instance.HandleEditionSensitivity(this);
            FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Tick period in milliseconds, so it sets how fast the bar moves and how soon a close
        /// request takes effect.
        /// </summary>
        public int TimerInterval
        {
            set { timer.Interval = value; }
        }

        public int ProgressStep
        {
            set { progressBar.Step = value; }
        }

        delegate void SetInfoDelegate(string info, bool resetProgress);

        /// <summary>
        /// From a thread other than the form's, the update is queued with BeginInvoke, so this
        /// returns before the label changes.
        /// </summary>
        public void SetInfo(string info, bool resetProgress)
        {
            if (InvokeRequired)
            {
                SetInfoDelegate method = SetInfoMethod;
                BeginInvoke(method, new object[] { info, resetProgress });
            }
            else
            {
                SetInfoMethod(info, resetProgress);
            }
        }

        /// <summary>
        /// Clearing Hold here makes new status text restart an animation that button1 paused.
        /// </summary>
        private void SetInfoMethod(string info, bool resetProgress)
        {
            labelInfo.Text = info;
            if (resetProgress)
            {
                progressBar.Value = progressBar.Minimum;
            }
            Hold = false;
        }

        /// <summary>
        /// The title is set directly, then the update goes through the two-argument overload.
        /// </summary>
        public void SetInfo(string title, string info, bool resetProgress)
        {
            Text = title;
            SetInfo(info, resetProgress);
        }

        delegate void SetImportStatusDelegate(bool success, string fileName, string errorMsg);

        public void SetImportStatus(bool success, string fileName, string errorMsg)
        {
            if (InvokeRequired)
            {
                SetImportStatusDelegate method = SetImportStatusMethod;
                BeginInvoke(method, new object[] {success, fileName, errorMsg});
            }
            else
            {
                SetImportStatusMethod(success, fileName, errorMsg);
            }
        }

        /// <summary>
        /// Each call appends one row: an empty first cell with icon 0 for success or 1 for failure,
        /// then the file name, then the message.
        /// </summary>
        private void SetImportStatusMethod(bool success, string fileName, string errorMsg)
        {
            int imageIndex = 0;
            if (!success)
            {
                imageIndex = 1;
            }
            listView.Items.Add(string.Empty, imageIndex);

            // The row just added is the last item, so Count - 1 addresses it.
            listView.Items[listView.Items.Count - 1].SubItems.Add(fileName);
            string errorMessage = errorMsg;
            // Only an exactly empty message is replaced by the localized success text; a null
            // message is kept as it is.
            if (errorMessage == String.Empty)
            {
                errorMessage = CoreResourceHelper.Instance.GetStringValue("pmr.import.file.successful");
            }
            listView.Items[listView.Items.Count - 1].SubItems.Add(errorMessage);
        }

        public static ListedImportForm ShowProgressForm(string title, string info)
        {
            return ShowProgressForm(null, title, info);
        }

        public static ListedImportForm ShowProgressForm(Control callingControl, string title, string info)
        {
            return ShowProgressForm(callingControl, title, info, null);
        }

        /// <summary>
        /// Returns at once; the dialog appears on its own thread about two seconds later.
        /// </summary>
        public static ListedImportForm ShowProgressForm(Control callingControl, string title, string info,
                                                        string button1Text)
        {
            ListedImportForm dialog = new ListedImportForm();
            dialog.Show(callingControl, title, info, button1Text);
            return dialog;
        }

        private void Show(Control callingControl, string title, string info, string button1Text)
        {
            this.callingControl = callingControl;
            Text = title;
            labelInfo.Text = info;
            // With no button text, button1 is hidden and Button1Pressed stays false unless code
            // sets it.
            if (button1Text == null)
            {
                button1.Visible = false;
            }
            else
            {
                button1.Text = button1Text;
            }
            // Runs the private parameterless ShowProgressForm, which blocks its thread in
            // ShowDialog until the dialog closes.
            thread = new Thread(ShowProgressForm);
            thread.Priority = ThreadPriority.AboveNormal;
            thread.Start();
        }

        /// <summary>
        /// The setter is marshalled like SetInfo; the getter reads the field directly.
        /// </summary>
        public bool Hold
        {
            set
            {
                if (InvokeRequired)
                {
                    HoldDelegate method = SetHoldState;
                    BeginInvoke(method, new object[] {value});
                }
                else
                {
                    SetHoldState(value);
                }
            }
            get { return hold; }
        }

        private delegate void HoldDelegate(bool hold);

        private void SetHoldState(bool hold)
        {
            this.hold = hold;
        }

        public bool Button1Pressed
        {
            get { return button1.Checked; }
            set { button1.Checked = value; }
        }

        /// <summary>
        /// close is checked only before the two-second wait. If it is set during the wait, the
        /// dialog still opens and timer_Tick closes it. Errors while showing are logged and not
        /// rethrown.
        /// </summary>
        private void ShowProgressForm()
        {
            if (!close)
            {
                try
                {
                    Cursor = Cursors.WaitCursor;
                    timer.Start();
                    Thread.Sleep(2000);
                    ShowDialog(callingControl);
                }
                catch (Exception e)
                {
                    PMLogger.Instance.Log(e);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The dialog stays open until the next timer tick sees the flag, up to one TimerInterval
        /// later.
        /// </summary>
        public void CloseProgressForm()
        {
            close = true;
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// All seven step boxes have AutoCheck off, so user clicks do not toggle them; only
        /// validateStep and resetValidationSteps change them. ControlBox is off, so the user cannot
        /// close the dialog from its title bar.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (ListedImportForm));
            progressBar = new System.Windows.Forms.ProgressBar();
            timer = new System.Windows.Forms.Timer(components);
            labelInfo = new System.Windows.Forms.Label();
            button1 = new System.Windows.Forms.RadioButton();
            listView = new System.Windows.Forms.ListView();
            columnHeader1 = new System.Windows.Forms.ColumnHeader();
            columnHeader2 = new System.Windows.Forms.ColumnHeader();
            columnHeader3 = new System.Windows.Forms.ColumnHeader();
            imageList = new System.Windows.Forms.ImageList(components);
            helpButton = new System.Windows.Forms.Button();
            checkBoxCopy = new System.Windows.Forms.CheckBox();
            checkBoxOpen = new System.Windows.Forms.CheckBox();
            checkBoxGenerating = new System.Windows.Forms.CheckBox();
            checkBoxRelated = new System.Windows.Forms.CheckBox();
            checkBoxContent = new System.Windows.Forms.CheckBox();
            checkBoxSaving = new System.Windows.Forms.CheckBox();
            checkBoxAttributes = new System.Windows.Forms.CheckBox();
            SuspendLayout();
            // 
            // progressBar
            // 
            resources.ApplyResources(progressBar, "progressBar");
            progressBar.Name = "progressBar";
            progressBar.Step = 1;
            // 
            // timer
            // 
            timer.Tick += new System.EventHandler(timer_Tick);
            // 
            // labelInfo
            // 
            resources.ApplyResources(labelInfo, "labelInfo");
            labelInfo.Name = "labelInfo";
            // 
            // button1
            // 
            resources.ApplyResources(button1, "button1");
            button1.Name = "button1";
            button1.Click += new System.EventHandler(button1_Click);
            button1.CheckedChanged += new System.EventHandler(button1_CheckedChanged);
            // 
            // listView
            // 
            resources.ApplyResources(listView, "listView");
            listView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            columnHeader1,
            columnHeader2,
            columnHeader3});
            listView.Name = "listView";
            listView.SmallImageList = imageList;
            listView.UseCompatibleStateImageBehavior = false;
            listView.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            resources.ApplyResources(columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(columnHeader2, "columnHeader2");
            // 
            // columnHeader3
            // 
            resources.ApplyResources(columnHeader3, "columnHeader3");
            // 
            // imageList
            // 
            imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "");
            this.imageList.Images.SetKeyName(1, "");
            // 
            // helpButton
            // 
            resources.ApplyResources(helpButton, "helpButton");
            helpButton.Name = "helpButton";
            helpButton.Click += new System.EventHandler(helpButton_Click);
            // 
            // checkBoxCopy
            // 
            resources.ApplyResources(checkBoxCopy, "checkBoxCopy");
            checkBoxCopy.AutoCheck = false;
            checkBoxCopy.Name = "checkBoxCopy";
            // 
            // checkBoxOpen
            // 
            resources.ApplyResources(checkBoxOpen, "checkBoxOpen");
            checkBoxOpen.AutoCheck = false;
            checkBoxOpen.Name = "checkBoxOpen";
            // 
            // checkBoxGenerating
            // 
            resources.ApplyResources(checkBoxGenerating, "checkBoxGenerating");
            checkBoxGenerating.AutoCheck = false;
            checkBoxGenerating.Name = "checkBoxGenerating";
            // 
            // checkBoxRelated
            // 
            resources.ApplyResources(checkBoxRelated, "checkBoxRelated");
            checkBoxRelated.AutoCheck = false;
            checkBoxRelated.Name = "checkBoxRelated";
            // 
            // checkBoxContent
            // 
            resources.ApplyResources(checkBoxContent, "checkBoxContent");
            checkBoxContent.AutoCheck = false;
            checkBoxContent.Name = "checkBoxContent";
            // 
            // checkBoxSaving
            // 
            resources.ApplyResources(checkBoxSaving, "checkBoxSaving");
            checkBoxSaving.AutoCheck = false;
            checkBoxSaving.Name = "checkBoxSaving";
            // 
            // checkBoxAttributes
            // 
            resources.ApplyResources(checkBoxAttributes, "checkBoxAttributes");
            checkBoxAttributes.AutoCheck = false;
            checkBoxAttributes.Name = "checkBoxAttributes";
            // 
            // ListedImportForm
            // 
            resources.ApplyResources(this, "$this");
            ControlBox = false;
            Controls.Add(checkBoxAttributes);
            Controls.Add(checkBoxSaving);
            Controls.Add(checkBoxContent);
            Controls.Add(checkBoxRelated);
            Controls.Add(checkBoxGenerating);
            Controls.Add(checkBoxOpen);
            Controls.Add(checkBoxCopy);
            Controls.Add(helpButton);
            Controls.Add(listView);
            Controls.Add(button1);
            Controls.Add(labelInfo);
            Controls.Add(progressBar);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ListedImportForm";
            ResumeLayout(false);
        }

        /// <summary>
        /// With Minimum 0, Maximum 100 and Step 1, the value climbs by one per tick to 100, then
        /// the next tick resets it to 0, so the bar loops until close is set.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (close)
            {
                timer.Stop();
                Close();
            }
            else
            {
                if (hold)
                {
                    return;
                }
                if (progressBar.Value < progressBar.Maximum)
                {
                    progressBar.PerformStep();
                }
                else
                {
                    progressBar.Value = progressBar.Minimum;
                }
            }
        }

        /// <summary>
        /// Pauses the animation and checks button1, which raises CheckedChanged and sets decision.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            Hold = true;
            button1.Checked = true;
        }

        /// <summary>
        /// The setter replaces only the field, so a list view assigned here is not added to the
        /// form's controls, and SetImportStatus writes its rows into it.
        /// </summary>
        public ListView ImportListView
        {
            get { return listView; }
            set { listView = value; }
        }

        /// <summary>
        /// stepNr 0 to 6 maps in order to Copy, Open, Generating, Related, Content, Saving and
        /// Attributes; any other number is ignored.
        /// </summary>
        public void validateStep(int stepNr, bool result)
        {
            switch (stepNr)
            {
                case 0:
                    SetCheckedState(checkBoxCopy, result);
                    break;
                case 1:
                    SetCheckedState(checkBoxOpen, result);
                    break;
                case 2:
                    SetCheckedState(checkBoxGenerating, result);
                    break;
                case 3:
                    SetCheckedState(checkBoxRelated, result);
                    break;
                case 4:
                    SetCheckedState(checkBoxContent, result);
                    break;
                case 5:
                    SetCheckedState(checkBoxSaving, result);
                    break;
                case 6:
                    SetCheckedState(checkBoxAttributes, result);
                    break;
                default:
                    break;
            }
        }

        delegate void ValidateStepDelegate(CheckBox cb, bool check);

        /// <summary>
        /// Like SetInfo, a call from another thread is queued with BeginInvoke and applied later.
        /// </summary>
        private void SetCheckedState(CheckBox cb, bool checkedState)
        {
            if (InvokeRequired)
            {
                ValidateStepDelegate method = ValidateStepMethod;
                BeginInvoke(method, new object[] { cb, checkedState });
            }
            else
            {
                ValidateStepMethod(cb, checkedState);
            }
        }

        private static void ValidateStepMethod(CheckBox cb, bool check)
        {
            cb.Checked = check;
        }

        /// <summary>
        /// Sets all seven boxes back to unchecked, for example before a new file's steps are
        /// reported.
        /// </summary>
        public void resetValidationSteps()
        {
            checkBoxCopy.Checked = false;
            checkBoxOpen.Checked = false;
            checkBoxGenerating.Checked = false;
            checkBoxRelated.Checked = false;
            checkBoxContent.Checked = false;
            checkBoxSaving.Checked = false;
            checkBoxAttributes.Checked = false;
        }

        /// <summary>
        /// Any change sets decision to 0, including unchecking through Button1Pressed.
        /// </summary>
        private void button1_CheckedChanged(object sender, EventArgs e)
        {
            decision = 0;
        }

        private void helpButton_Click(object sender, EventArgs e)
        {
            VisioDocumentHelper.ShowHelpTopic(25810);
        }

        /// <summary>
        /// Base name of the localized resources for this form.
        /// </summary>
        public string ResourceManagerBaseName
        {
            get { return "PelvoLin.ProcessModeler.Addin.Repository.Util.Resources.ListedImportForm"; }
        }

        /// <summary>
        /// Holds the timer and the image list, which Dispose releases.
        /// </summary>
        public System.ComponentModel.IContainer Components
        {
            get { return components; }
        }
    }
}
