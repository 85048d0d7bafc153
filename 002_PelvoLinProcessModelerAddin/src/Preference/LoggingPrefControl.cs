/*
 * A preferences page for the add-in's logging settings: the log file path, the log level, the
 * hibernate level and the exclusive-lock flag. LoadPreferences fills the controls from the
 * per-user Preferences store, or from the shared Configuration when
 * ConnectionConfigurations.IsAdmin is set. StorePreferences first validates through
 * ControlSettings, then writes back to that same store and passes the values to PMLogger. Every
 * action that needs the actual log file (validating, viewing, emptying, configuring the logger)
 * resolves it through GetFilePath. That method may create the file and may ask the user questions.
 * Level spinners and their description labels are kept in step by the ValueChanged handlers.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.IO;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Addin;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Common;


namespace PelvoLin.ProcessModeler.Addin.Preference
{
    /// <summary>
    /// Preferences control for the logging settings.
    /// </summary>
    public class LoggingPrefControl : System.Windows.Forms.UserControl, IPreferencesControl, ILocalizableForm
    {
        /// <summary>
        /// Resource keys for the texts of levels 0 to 3, looked up by GetLevelDescription.
        /// </summary>
        private const string LOG_LEVEL_0 = "level0.text";
        private const string LOG_LEVEL_1 = "level1.text";
        private const string LOG_LEVEL_2 = "level2.text";
        private const string LOG_LEVEL_3 = "level3.text";

        /// <summary>
        /// Resource keys for the message boxes shown by DirectoryExists, GetFilePath and
        /// selectLogFile_Click.
        /// </summary>
        private const string CAPTION = "messageboxcaption.text";
        private const string MESSAGE = "messageboxmessage.text";
        private const string NO_ACCESS_RIGHTS = "noaccessrights.text";
        private const string PATH_NOT_VALID = "pathnotvalid.text";
        private const string FILE_NO_EXTENSION = "filehasnoextension.text";
        private const string WARNING = "warning.txt";

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button selectLogFile;
        private System.Windows.Forms.TextBox textBoxLogPath;
        private System.Windows.Forms.Label label11;		
        private System.Windows.Forms.NumericUpDown logLevel;		
        private System.Windows.Forms.Button buttonViewLog;
        private System.Windows.Forms.Button buttonEmptyLog;
        private System.Windows.Forms.Label labelLevelDescription;
        private PelvoLin.ProcessModeler.Common.Localization.FormResourceManager formResourceManager;
        /// <summary>
        /// Created here instead of in InitializeComponent, so it is not part of the components
        /// container that Dispose releases.
        /// </summary>
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.NumericUpDown hibenateLevel;
        private System.Windows.Forms.Label labelHibenateLevel;
        private System.Windows.Forms.Label labelWarning;
        private System.Windows.Forms.CheckBox checkBoxExclusiveLock;
        private System.Windows.Forms.Label labelHibernate;
        private System.Windows.Forms.Panel panelHibernate;

        /// <summary>
        /// indicates if the admin entered settings are ok
        /// </summary>
        public bool SettingsOk = true;

        /// <summary>
        /// constructor
        /// </summary>
        public LoggingPrefControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // One second between the timer starting and TimerTick re-enabling the view button.
            timer.Interval = 1000;			
            timer.Tick += new EventHandler(this.TimerTick);

            // The manager returned here serves every localized text lookup in this control,
            // including message boxes and level descriptions.
            formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());			
        }		

        /// <summary>
        /// Timer to reenable the view log button
        /// used for solving the sleep problem
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerTick(object sender, EventArgs e)
        {
            // Stopping first makes the timer a one-shot: the button is re-enabled once per start.
            timer.Stop();
            buttonViewLog.Enabled = true;
        }

        /// <summary>
        /// Base name of the resource set that holds this control's localized strings.
        /// </summary>
        public string ResourceManagerBaseName
        {
            get
            {
                return "PelvoLin.ProcessModeler.Addin.Preference.Resources.LoggingPrefControl";
            }
        }	
	
        /// <summary>
        /// components
        /// </summary>
        public IContainer Components
        {
            get { return components; }
        }

        /// <summary>
        /// Returns the string with the given key from the FormResource file.
        /// </summary>
        /// <param name="key">Key in the properties file.</param>
        /// <returns>The string with the given key from the FormResource file.</returns>
        public string GetFormResourceString(string key)
        {
            // Without a manager an empty string is returned; with one, the result may be null for
            // an unknown key.
            if (formResourceManager != null)
            {
                return formResourceManager.GetStringValueOrNull(key);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only managed components are released, and only on an explicit dispose.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoggingPrefControl));
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.panelHibernate = new System.Windows.Forms.Panel();
            this.labelHibernate = new System.Windows.Forms.Label();
            this.checkBoxExclusiveLock = new System.Windows.Forms.CheckBox();
            this.labelHibenateLevel = new System.Windows.Forms.Label();
            this.hibenateLevel = new System.Windows.Forms.NumericUpDown();
            this.labelWarning = new System.Windows.Forms.Label();
            this.labelLevelDescription = new System.Windows.Forms.Label();
            this.selectLogFile = new System.Windows.Forms.Button();
            this.textBoxLogPath = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.logLevel = new System.Windows.Forms.NumericUpDown();
            this.buttonViewLog = new System.Windows.Forms.Button();
            this.buttonEmptyLog = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox2.SuspendLayout();
            this.panelHibernate.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.hibenateLevel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.logLevel)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.panelHibernate);
            this.groupBox2.Controls.Add(this.labelLevelDescription);
            this.groupBox2.Controls.Add(this.selectLogFile);
            this.groupBox2.Controls.Add(this.textBoxLogPath);
            this.groupBox2.Controls.Add(this.label11);
            this.groupBox2.Controls.Add(this.logLevel);
            this.groupBox2.Controls.Add(this.buttonViewLog);
            this.groupBox2.Controls.Add(this.buttonEmptyLog);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // panelHibernate
            // 
            this.panelHibernate.Controls.Add(this.labelHibernate);
            this.panelHibernate.Controls.Add(this.checkBoxExclusiveLock);
            this.panelHibernate.Controls.Add(this.labelHibenateLevel);
            this.panelHibernate.Controls.Add(this.hibenateLevel);
            this.panelHibernate.Controls.Add(this.labelWarning);
            resources.ApplyResources(this.panelHibernate, "panelHibernate");
            this.panelHibernate.Name = "panelHibernate";
            // 
            // labelHibernate
            // 
            resources.ApplyResources(this.labelHibernate, "labelHibernate");
            this.labelHibernate.Name = "labelHibernate";
            // 
            // checkBoxExclusiveLock
            // 
            this.checkBoxExclusiveLock.Checked = true;
            this.checkBoxExclusiveLock.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxExclusiveLock, "checkBoxExclusiveLock");
            this.checkBoxExclusiveLock.Name = "checkBoxExclusiveLock";
            this.toolTip.SetToolTip(this.checkBoxExclusiveLock, resources.GetString("checkBoxExclusiveLock.ToolTip"));
            // 
            // labelHibenateLevel
            // 
            resources.ApplyResources(this.labelHibenateLevel, "labelHibenateLevel");
            this.labelHibenateLevel.Name = "labelHibenateLevel";
            // 
            // hibenateLevel
            // 
            resources.ApplyResources(this.hibenateLevel, "hibenateLevel");
            this.hibenateLevel.Maximum = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.hibenateLevel.Name = "hibenateLevel";
            this.hibenateLevel.ValueChanged += new System.EventHandler(this.hibenateLevel_ValueChanged);
            // 
            // labelWarning
            // 
            resources.ApplyResources(this.labelWarning, "labelWarning");
            this.labelWarning.Name = "labelWarning";
            // 
            // labelLevelDescription
            // 
            resources.ApplyResources(this.labelLevelDescription, "labelLevelDescription");
            this.labelLevelDescription.Name = "labelLevelDescription";
            // 
            // selectLogFile
            // 
            resources.ApplyResources(this.selectLogFile, "selectLogFile");
            this.selectLogFile.Name = "selectLogFile";
            this.toolTip.SetToolTip(this.selectLogFile, resources.GetString("selectLogFile.ToolTip"));
            this.selectLogFile.Click += new System.EventHandler(this.selectLogFile_Click);
            // 
            // textBoxLogPath
            // 
            resources.ApplyResources(this.textBoxLogPath, "textBoxLogPath");
            this.textBoxLogPath.Name = "textBoxLogPath";
            this.textBoxLogPath.ReadOnly = true;
            this.toolTip.SetToolTip(this.textBoxLogPath, resources.GetString("textBoxLogPath.ToolTip"));
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // logLevel
            // 
            resources.ApplyResources(this.logLevel, "logLevel");
            this.logLevel.Maximum = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.logLevel.Name = "logLevel";
            this.toolTip.SetToolTip(this.logLevel, resources.GetString("logLevel.ToolTip"));
            this.logLevel.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.logLevel.ValueChanged += new System.EventHandler(this.logLevel_ValueChanged);
            // 
            // buttonViewLog
            // 
            resources.ApplyResources(this.buttonViewLog, "buttonViewLog");
            this.buttonViewLog.Name = "buttonViewLog";
            this.toolTip.SetToolTip(this.buttonViewLog, resources.GetString("buttonViewLog.ToolTip"));
            this.buttonViewLog.Click += new System.EventHandler(this.buttonViewLog_Click);
            // 
            // buttonEmptyLog
            // 
            resources.ApplyResources(this.buttonEmptyLog, "buttonEmptyLog");
            this.buttonEmptyLog.Name = "buttonEmptyLog";
            this.toolTip.SetToolTip(this.buttonEmptyLog, resources.GetString("buttonEmptyLog.ToolTip"));
            this.buttonEmptyLog.Click += new System.EventHandler(this.buttonEmptyLog_Click);
            // 
            // LoggingPrefControl
            // 
            this.Controls.Add(this.groupBox2);
            this.Name = "LoggingPrefControl";
            resources.ApplyResources(this, "$this");
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.panelHibernate.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.hibenateLevel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.logLevel)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Initialize the form with the current VisDocument (can be null).
        /// </summary>
        /// <param name="visioDocument">The visioDocument can be null.</param>
        public void Init(VisioDocument visioDocument)
        {
            // The hibernate panel (hibernate level, exclusive lock, warning) is hidden, but its
            // values are still loaded, stored and passed to the logger.
            this.panelHibernate.Visible = false;
            this.SetLevelDescriptions();
            // Level descriptions are set here once; afterwards the ValueChanged handlers keep them
            // current.
            labelWarning.Text = formResourceManager.GetStringValueOrEmpty(WARNING);
        }

        /// <summary>
        /// checks if the Directory exists
        /// </summary>
        /// <returns></returns>
        private bool DirectoryExists()
        {
            // A bare file name such as "pm.log" yields an empty directory part and passes without
            // a directory check.
            string directory = System.IO.Path.GetDirectoryName(textBoxLogPath.Text);
            if (directory != String.Empty && !Directory.Exists(directory))
            {
                // The message box is shown before returning, so callers only need to react to
                // false.
                MessageBox.Show(this.formResourceManager.GetStringValueOrEmpty(PATH_NOT_VALID));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Store the set preferences into registry file
        /// </summary>
        /// <returns></returns>
        public bool StorePreferences()
        {
            // Validation runs first, because it may show dialogs or decline. On false nothing is
            // written and the logger keeps its old settings.
            if (!ControlSettings())
            {
                return false;
            }

            // Non-admin sessions write to per-user Preferences; admin sessions write to the shared
            // Configuration.
            if (!ConnectionConfigurations.IsAdmin)
            {
                Preferences.Instance.SetInt(Preferences.EntryId.LogLevel, Convert.ToInt32(logLevel.Value));
                Preferences.Instance.SetInt(Preferences.EntryId.HibernateLevel, Convert.ToInt32(hibenateLevel.Value));
                Preferences.Instance.SetBool(Preferences.EntryId.UseExclusiveLock, this.checkBoxExclusiveLock.Checked);
                Preferences.Instance.SetString(Preferences.EntryId.LogFilePath, textBoxLogPath.Text);
            }
            else
            {
                Configuration.LogFilePath = textBoxLogPath.Text;
                Configuration.LogLevel = Convert.ToInt32(logLevel.Value);
                Configuration.HibernateLevel = Convert.ToInt32(hibenateLevel.Value);
                Configuration.UseExclusiveLock = this.checkBoxExclusiveLock.Checked;
            }
            // The logger receives the full path resolved by GetFilePath, while the stores keep the
            // raw text box value. GetFilePath runs again here; the file it checks was already
            // created or confirmed by ControlSettings.
            PMLogger.Instance.SetLogConfiguration(Convert.ToInt32(logLevel.Value), Convert.ToInt32(hibenateLevel.Value), GetFilePath(), this.checkBoxExclusiveLock.Checked);
            return true;
        }

        /// <summary>
        /// controls the admin entered settings
        /// </summary>
        /// <returns></returns>
        public bool ControlSettings()
        {
            // The order matters: the directory is checked before GetFilePath, which may create the
            // file or prompt for it.
            if (!DirectoryExists())
            {
                return false;
            }
            string name = GetFilePath();
            // An empty name means a missing extension or that the user declined to create the
            // file; GetFilePath has already told the user.
            if (name == string.Empty)
            {
                return false;
            }			
            return true;           
        }

        /// <summary>
        /// Initialize the user controls with the preference or the default entries
        /// </summary>
        public void LoadPreferences(bool loadDefault, bool resetAll)
        {
            // A hidden page is only refreshed when resetAll asks for it, so unchanged values on an
            // unseen page are not reloaded.
            if (resetAll || this.Visible)
            {
                if (!ConnectionConfigurations.IsAdmin)
                {
                    textBoxLogPath.Text = Preferences.Instance.GetString(Preferences.EntryId.LogFilePath, loadDefault);
                    // Setting Value raises logLevel_ValueChanged, which updates the descriptions.
                    // A stored level outside the spinner range 0 to 3 makes the NumericUpDown
                    // setter throw.
                    logLevel.Value = Preferences.Instance.GetInt(Preferences.EntryId.LogLevel, loadDefault);
                    hibenateLevel.Value = Preferences.Instance.GetInt(Preferences.EntryId.HibernateLevel, loadDefault);
                    this.checkBoxExclusiveLock.Checked = Preferences.Instance.GetBool(Preferences.EntryId.UseExclusiveLock, loadDefault); ;
                }
                else
                {
                    textBoxLogPath.Text = Configuration.LogFilePath;
                    logLevel.Value = Convert.ToDecimal(Configuration.LogLevel);
                    hibenateLevel.Value = Convert.ToDecimal(Configuration.HibernateLevel);
                    this.checkBoxExclusiveLock.Checked = Configuration.UseExclusiveLock;
                }
                // Set explicitly because the ValueChanged handler does not fire when the loaded
                // value equals the current one.
                labelWarning.Visible = hibenateLevel.Value > 0;
            }
        }       
     
        /// <summary>
        /// Action if SelectFile clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selectLogFile_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The filter pairs the localized description with "*.txt", so only text files are
                // listed by default.
                OpenFileDialog openDialog = new OpenFileDialog();
                openDialog.Multiselect = false;
                openDialog.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.text") + "|*.txt";
                if (openDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The write test opens the chosen file for writing; for a new name this
                    // creates an empty file.
                    if (GetAccessRights(openDialog.FileName))
                    {
                        // The chosen path is converted to the form kept in the registry before
                        // being shown, and this value is what StorePreferences later saves.
                        textBoxLogPath.Text = Preferences.Instance.GetFilePathToStoreInRegistry(openDialog.FileName);
                    }
                    else
                    {
                        MessageBox.Show(this.formResourceManager.GetStringValueOrEmpty(NO_ACCESS_RIGHTS));
                    }
                }

            }
            catch (Exception exception)
            {
                // Errors are logged both as a message and with the full exception, and the text
                // box keeps its previous value.
                PMLogger.Instance.ErrorLog(exception.Message);
                PMLogger.Instance.DebugLog(exception);
            }
        }

        /// <summary>
        /// Return the filepath stored in the textbox if it exists
        /// or the the path out of the registry 
        /// </summary>
        /// <returns>path of log file</returns>
        private string GetFilePath()
        {
            // A null result falls back to the default log file name from Preferences inside the
            // application data folder. That file is created at once without asking. OpenWrite
            // keeps the content of an existing file.
            string filePath = Preferences.Instance.GetFilePath(textBoxLogPath.Text);
            FileInfo file;
            // Null comes back when Preferences cannot resolve the text box value, for example for
            // an empty path.
            if (filePath == null)
            {
                string path = VisioDocumentHelper.GetApplicationDataPath() + Preferences.Instance.GetString(Preferences.EntryId.LogFilePath, true);
                file = new FileInfo(path);
                file.OpenWrite().Close();
            }
            else
            {
                file = new FileInfo(filePath);
            }

            // A path such as "C:\logs\pm" has an empty Extension, so the user is told and an empty
            // string is returned. Callers treat empty as "no usable log file".
            if (file.Extension == string.Empty)
            {
                MessageBox.Show(this.formResourceManager.GetStringValueOrEmpty(FILE_NO_EXTENSION), this.formResourceManager.GetStringValueOrEmpty(CAPTION), MessageBoxButtons.OK);
                return string.Empty;
            }

            if (!file.Exists)
            {
                // If the user answers Yes, an empty file is created and the method continues. If
                // the user answers No, empty is returned and the file is not created.
                if (MessageBox.Show(this.formResourceManager.GetStringValueOrEmpty(MESSAGE), this.formResourceManager.GetStringValueOrEmpty(CAPTION), MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                {
                    file.Create().Close();
                }
                else
                {
                    return string.Empty;
                }
            }
            // FullName is the absolute path, so relative text box values reach callers as absolute
            // ones.
            return file.FullName;
        }

        /// <summary>
        /// Opens the log file with its associated application
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonViewLog_Click(object sender, System.EventArgs e)
        {
            try
            {
                FileInfo file = null;
                string filePath = GetFilePath();
                // An empty result means GetFilePath already informed the user or the user
                // declined; nothing is opened.
                if (filePath != string.Empty)
                {
                    file = new FileInfo(filePath);
                }

                if (file != null)
                {
                    try
                    {
                        // Starting a data file opens it in the application associated with its
                        // extension.
                        Process.Start(file.FullName);
                    }
                    catch 
                    {
                        // One retry after 200 ms. A second failure escapes to the outer catch and
                        // is only logged.
                        Thread.Sleep(200);
                        Process.Start(file.FullName);
                    }
                }
            }
            catch (Exception exception)
            {
                PMLogger.Instance.ErrorLog(exception.Message);
                PMLogger.Instance.DebugLog(exception);
            }
        }

        /// <summary>
        /// gets the current log path to clean the file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonEmptyLog_Click(object sender, System.EventArgs e)
        {
            try
            {
                // An empty path from GetFilePath makes the FileInfo constructor throw
                // ArgumentException, which the catch below logs.
                FileInfo file = new FileInfo(GetFilePath());
                if (file != null)
                {
                    // The log content is cleared through the logger, not by editing the file here.
                    PMLogger.Instance.DeleteLogContent(file);
                }
            }
            catch (Exception exception)
            {
                PMLogger.Instance.ErrorLog(exception.Message);
                PMLogger.Instance.DebugLog(exception);
            }
        }

        /// <summary>
        /// checks the write access to a log file
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns>true if user has rights</returns>
        private bool GetAccessRights(string filePath)
        {
            try
            {
                // OpenWrite creates the file when it is missing and leaves existing content
                // intact; closing at once only tests access.
                new FileInfo(filePath).OpenWrite().Close();
            }
            catch (Exception ex)
            {
                // Only UnauthorizedAccessException counts as missing rights. Any other failure,
                // such as an IOException on a locked file, still returns true.
                if (ex is UnauthorizedAccessException)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Log Level changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void logLevel_ValueChanged(object sender, System.EventArgs e)
        {
            // Both labels are refreshed, although only the log level changed.
            this.SetLevelDescriptions();
        }

        /// <summary>
        /// hibernate Level changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void hibenateLevel_ValueChanged(object sender, System.EventArgs e)
        {
            // The warning is shown for every hibernate level above 0.
            labelWarning.Visible = hibenateLevel.Value > 0;
            this.SetLevelDescriptions();
        }

        /// <summary>
        /// Sets the descriptions of the log level and the hibernate level.
        /// </summary>
        private void SetLevelDescriptions()
        {
            int logLevel = Convert.ToInt32(this.logLevel.Value);
            int hibernateLevel = Convert.ToInt32(this.hibenateLevel.Value);
            // The hibernate label is both the caption and the description of the hibernate
            // spinner.
            labelHibenateLevel.Text = GetLevelDescription(hibernateLevel);
            labelLevelDescription.Text = GetLevelDescription(logLevel);
        }

        /// <summary>
        /// Returns the text used for a level value.
        /// </summary>
        /// <param name="pos">The value of the level.</param>
        /// <returns>Text used for a level.</returns>
        private string GetLevelDescription(int pos)
        {
            // Both spinners run from 0 to 3, so each reachable value has its own key. Any other
            // value gives an empty text, for example -1 or 4.
            switch (pos)
            {
                case 0:
                    return this.formResourceManager.GetStringValueOrEmpty(LOG_LEVEL_0);
                case 1:
                    return this.formResourceManager.GetStringValueOrEmpty(LOG_LEVEL_1);
                case 2:
                    return this.formResourceManager.GetStringValueOrEmpty(LOG_LEVEL_2);
                case 3:
                    return this.formResourceManager.GetStringValueOrEmpty(LOG_LEVEL_3);
                default:
                    return string.Empty;
            }
        }
    }
}
