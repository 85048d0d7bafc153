using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Common.Localization;

using PmDsoFileLib = Interop.PmDsoFile;
using System.Reflection;
using PelvoLin.ProcessModeler.Common.Logger;
using System.IO;

namespace PelvoLin.ProcessModeler.Addin.Util
{
    /// <summary>
    /// Two-column list of a file's summary properties, read and written through the OLE document
    /// properties interop.
    /// </summary>
    public class DsoFileInfoControl : UserControl, ILocalizableForm
    {
        #region named constants

        /// <summary>Fileinfo fehlt</summary>
        private const string INFO_NOT_AVAILABLE = "notavailable";

        /// <summary>The column_ subject.text</summary>
        private const string COLUMN_SUBJECT = "subject.text";

        /// <summary>The column_ filename.text</summary>
        private const string COLUMN_FILENAME = "filename.text";

        /// <summary>The column_ author.text</summary>
        private const string COLUMN_AUTHOR = "author.text";

        /// <summary>The column_ createdon.text</summary>
        private const string COLUMN_CREATEDON = "createdon.text";

        /// <summary>The column_ company.text</summary>
        private const string COLUMN_COMPANY = "company.text";

        #endregion

        #region LocalizableUserControl Members

        /// <summary>Der Basisname des ResourceManager fuer die Resourcedateien</summary>
        public string ResourceManagerBaseName
        {
            get
            {
                // Must match the namespace and name of the embedded resource files, or no
                // localized strings are found.
                return "PelvoLin.ProcessModeler.Addin.Util.Resources.DsoFileInfoControl";
            }
        }
        #endregion

        #region fields

        /// <summary>Designer-Komponenten</summary>
        private System.ComponentModel.IContainer components;

        /// <summary>Liste mit den Dateiinformationen</summary>
        private System.Windows.Forms.ListView listViewInfo;

        /// <summary>Spalte mit der Bezeichnung</summary>
        private System.Windows.Forms.ColumnHeader columnHeader1;

        /// <summary>Spalte mit dem Wert</summary>
        private System.Windows.Forms.ColumnHeader columnHeader2;

        /// <summary>Resourcemanager zur Lokalisierung der Formulare des PM-Addins </summary>
        private FormResourceManager formResourceManager = null;

        /// <summary>
        /// Gets the components.
        /// </summary>
        /// <value>The components.</value>
        public IContainer Components
        {
            get { return components; }
        }

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DsoFileInfoControl"/> class.
        /// </summary>
        public DsoFileInfoControl()
        {
            InitializeComponent();
            // This must run before the rows are added, because GetFormResourceString returns an
            // empty string while the manager is null, and the labels would stay blank.
            formResourceManager = FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());

            // Row order fixes the indices used by Init and Clear: 0 subject, 1 author, 2 file
            // name, 3 creation date, 4 company. Each row gets an empty second subitem so that
            // SubItems[1] exists before any value is written.
            listViewInfo.Items.Add(GetFormResourceString(COLUMN_SUBJECT)).SubItems.Add(string.Empty);
            listViewInfo.Items.Add(GetFormResourceString(COLUMN_AUTHOR)).SubItems.Add(string.Empty);
            listViewInfo.Items.Add(GetFormResourceString(COLUMN_FILENAME)).SubItems.Add(string.Empty);
            listViewInfo.Items.Add(GetFormResourceString(COLUMN_CREATEDON)).SubItems.Add(string.Empty);
            listViewInfo.Items.Add(GetFormResourceString(COLUMN_COMPANY)).SubItems.Add(string.Empty);
            UpdateColumnSize();
        }
        #endregion

        #region methods
        /// <summary>
        /// Gets the resource string.
        /// </summary>
        /// <param name="key">Schlüsselwert aus der Resource.</param>
        /// <returns>Übersetzung aus der Resource. 
        /// Wenn es keinen Resourcemanager gibt, wird eine leere Zeichenkette zurückgegeben.</returns>
        public string GetFormResourceString(string key)
        {
            if (formResourceManager != null)
            {
                return formResourceManager.GetStringValueOrNull(key);
            }
            else
            {
                // Without a resource manager, every label and the not-available text become empty
                // strings.
                return "";
            }
        }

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

        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DsoFileInfoControl));
            this.listViewInfo = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // listViewInfo
            // 
            this.listViewInfo.AccessibleDescription = null;
            this.listViewInfo.AccessibleName = null;
            resources.ApplyResources(this.listViewInfo, "listViewInfo");
            this.listViewInfo.BackgroundImage = null;
            this.listViewInfo.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.listViewInfo.Font = null;
            this.listViewInfo.GridLines = true;
            this.listViewInfo.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listViewInfo.MultiSelect = false;
            this.listViewInfo.Name = "listViewInfo";
            this.listViewInfo.UseCompatibleStateImageBehavior = false;
            this.listViewInfo.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // DsoFileInfoControl
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.listViewInfo);
            this.Font = null;
            this.Name = "DsoFileInfoControl";
            this.Resize += new System.EventHandler(this.DsoFileInfoControl_Resize);
            this.ResumeLayout(false);

        }
        #endregion

        #region Init
        /// <summary>
        /// Initializes the specified docx file info.
        /// </summary>
        /// <param name="filepath">The filepath.</param>
        public void Init(string filepath)
        {
            if (filepath != null)
            {
                // Only null falls back to Clear. An empty or malformed path throws here from the
                // FileInfo constructor.
                FileInfo file = new FileInfo(filepath);
                // Each GetSummary call opens and closes the file separately, so filling this panel
                // opens it three times.
                listViewInfo.Items[0].SubItems[1].Text = GetSummary(SummaryName.Subject, filepath);
                listViewInfo.Items[1].SubItems[1].Text = GetSummary(SummaryName.Author, filepath);
                listViewInfo.Items[2].SubItems[1].Text = file.Name;
                // Formatted with the current culture's date and time pattern.
                listViewInfo.Items[3].SubItems[1].Text = file.CreationTime.ToString();
                listViewInfo.Items[4].SubItems[1].Text = GetSummary(SummaryName.Company, filepath);
            }
            else
            {
                Clear();
            }
        }
        #endregion

        #region Clear
        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            // Relies on the five rows created in the constructor; fewer rows would throw here.
            listViewInfo.Items[0].SubItems[1].Text = string.Empty;
            listViewInfo.Items[1].SubItems[1].Text = string.Empty;
            listViewInfo.Items[2].SubItems[1].Text = string.Empty;
            listViewInfo.Items[3].SubItems[1].Text = string.Empty;
            listViewInfo.Items[4].SubItems[1].Text = string.Empty;
        }
        #endregion


        /// <summary>
        /// Sets the summary.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <param name="value">The value.</param>
        /// <param name="currentFilePath">The current file path.</param>
        public void SetSummary(SummaryName sn, string value, string currentFilePath)
        {
            PmDsoFileLib.OleDocumentPropertiesClass oleDocument = null;
            try
            {
                oleDocument = new PmDsoFileLib.OleDocumentPropertiesClass();
                // The false argument requests write access. If the file cannot be written, the
                // option falls back to opening it read-only. Errors from opening, setting or
                // saving all end in the catch, which logs them, so the method returns normally either way.
                oleDocument.Open(currentFilePath, false, PmDsoFileLib.dsoFileOpenOptions.dsoOptionOpenReadOnlyIfNoWriteAccess);
                // A SummaryName without a case here leaves the properties unchanged, but Save
                // still runs.
                switch (sn)
                {
                    case SummaryName.Title:
                        oleDocument.SummaryProperties.Title = value;
                        break;
                    case SummaryName.Subject:
                        oleDocument.SummaryProperties.Subject = value;
                        break;
                    case SummaryName.Author:
                        oleDocument.SummaryProperties.Author = value;
                        break;
                    case SummaryName.Company:
                        oleDocument.SummaryProperties.Company = value;
                        break;
                }
                oleDocument.Save();
            }
            catch (Exception exp)
            {
                PMLogger.Instance.ErrorLog(GetType(), exp.Message);
                PMLogger.Instance.DebugLog(exp);
            }
            finally
            {
                if (oleDocument != null)
                {
                    // False means the properties are not saved again on close. The explicit Save
                    // above is the only write, and a value set before a failure is discarded.
                    oleDocument.Close(false);
                }
            }
        }

        /// <summary>
        /// Gets the summary.
        /// </summary>
        /// <param name="sn">The SummaryName.</param>
        /// <param name="currentFilePath">The current file.</param>
        /// <returns></returns>
        public string GetSummary(SummaryName sn, string currentFilePath)
        {
            PmDsoFileLib.OleDocumentPropertiesClass oleDocument;
            if (currentFilePath != null)
            {
                try
                {
                    oleDocument = new PmDsoFileLib.OleDocumentPropertiesClass();
                    // True opens the file read-only, because this path only reads.
                    oleDocument.Open(currentFilePath, true, PmDsoFileLib.dsoFileOpenOptions.dsoOptionOpenReadOnlyIfNoWriteAccess);
                    try
                    {
                        // Some files have no usable summary data, and accessing it may return null
                        // or throw. Both cases close the document and yield the localized
                        // not-available text.
                        if (oleDocument.SummaryProperties == null)
                        {
                            oleDocument.Close(false);
                            return GetFormResourceString(INFO_NOT_AVAILABLE);
                        }
                    }
                    catch (Exception exp)
                    {
                        PMLogger.Instance.ErrorLog(GetType(), exp.Message);
                        PMLogger.Instance.DebugLog(exp);
                        oleDocument.Close(false);
                        return GetFormResourceString(INFO_NOT_AVAILABLE);
                    }
                    PmDsoFileLib.SummaryProperties summaryProperties = oleDocument.SummaryProperties;
                    string result = string.Empty;
                    // A SummaryName without a case here returns an empty string, not the
                    // not-available text.
                    switch (sn)
                    {
                        case SummaryName.Title:
                            result = summaryProperties.Title;
                            break;
                        case SummaryName.Subject:
                            result = summaryProperties.Subject;
                            break;
                        case SummaryName.Author:
                            result = summaryProperties.Author;
                            break;
                        case SummaryName.Company:
                            result = summaryProperties.Company;
                            break;
                    }
                    // The document is closed before returning so the file is not held open after
                    // the read.
                    oleDocument.Close(false);
                    return result;
                }
                catch (Exception exp)
                {
                    PMLogger.Instance.ErrorLog(GetType(), exp.Message);
                    PMLogger.Instance.DebugLog(exp);
                }
            }
            // A null path, or any exception while opening or reading, ends here with the localized
            // not-available text instead of file data.
            return GetFormResourceString(INFO_NOT_AVAILABLE);
        }

        /// <summary>
        /// Handles the Resize event of the DsoFileInfoControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void DsoFileInfoControl_Resize(object sender, EventArgs e)
        {
            UpdateColumnSize();
        }
        /// <summary>
        /// Updates the size of the column.
        /// </summary>
        private void UpdateColumnSize()
        {
            // The value column takes whatever client width the label column leaves. This runs once
            // in the constructor and again on every resize.
            listViewInfo.Columns[1].Width = listViewInfo.ClientSize.Width - listViewInfo.Columns[0].Width;
        }

        /// <summary>
        /// Summaryname Aufzählung.
        /// </summary>
        public enum SummaryName
        {
            /// <summary>Feld mit Titel</summary>
            Title = 0,
            /// <summary>Feld mit Author</summary>
            Author = 1,
            /// <summary>Feld mit Subjekt</summary>
            Subject = 2,
            /// <summary>Feld mit Company</summary>
            Company = 3,
        }
    }
}
