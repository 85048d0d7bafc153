/*
 * Opens an Excel workbook in a hidden Excel instance through COM, wraps each worksheet as an
 * ExcelImportPage and then builds a Visio document from those pages. Import shows a modal progress
 * form that is handed this object as its job, and RunJob, the IProgressJob entry, passes that form
 * on to DoImport. DoImport checks for cancellation between steps and signals it by throwing. Any
 * failure or cancellation inside its try block sets fileName to null, shows the exception and logs
 * it. The finally block closes Excel and restores the system culture, so Import returns either the
 * Visio file name or null.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Reflection;
using System.Windows.Forms;
using System.Globalization;

using Excel = Interop.Excel;
using Office = Microsoft.Office.Core;

using PelvoLin.ProcessModeler.Common.BackgroundProgress;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.OfficeInterface.Util;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import.ExcelImport
{
	/// <summary>
	/// Imports an Excel Document.
	/// </summary>
	public class ExcelImportDocument: OfficeImportDocument, IProgressJob
	{
		/// <summary>
		/// Not readonly, because DoImport replaces it with the Visio file name on success or with
		/// null on failure.
		/// </summary>
		private string fileName;
		private readonly int laneRow;
        private readonly Icon icon;
		private readonly bool silent;
		private readonly string progressCaption;
		private readonly bool successful = true;

        public ExcelImportDocument(bool isVisio2007, string fileName, int laneRow, Icon icon, bool silent)
            : base(isVisio2007)
        {
			this.fileName = fileName;
			this.laneRow = laneRow;
			this.icon = icon;
			this.silent = silent;

			// Passed on to CreateVisioDocument as the caption for its own progress display.
			progressCaption = string.Format(OfficeInterfaceResourceHelper.Instance.GetStringValue("import.import"), OfficeInterfaceResourceHelper.Instance.GetStringValue("import.excel"));
        }

        #region IProgressJob Members

        /// <summary>
		/// Runs the job.
		/// </summary>
        public void RunJob(AdvancedProgessForm progressForm)
		{
			DoImport(progressForm);
		}

		/// <summary>
		/// Does the job report the progress.
		/// </summary>
		public bool ReportsProgress
		{
			get 
			{
				// The form is told not to expect progress reports from this job.
				return false;
			}
		}

		/// <summary>
		/// Was the background operation successful.
		/// </summary>
		public bool Successful
		{
			get
			{
				return successful;
			}
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Imports the Excel document.
		/// </summary>
		public string Import()
		{
            AdvancedProgessForm dlg = new AdvancedProgessForm(this, string.Format(OfficeInterfaceResourceHelper.Instance.GetStringValue("import.import"), OfficeInterfaceResourceHelper.Instance.GetStringValue("import.excel")),
                string.Format(OfficeInterfaceResourceHelper.Instance.GetStringValue("import.open.document"), OfficeInterfaceResourceHelper.Instance.GetStringValue("import.excel"), fileName),
                IsVisio2007);

			dlg.ShowDialog();
			dlg.Dispose();
			
			// This is the value DoImport left behind: the new Visio file name, or null after an
			// error or cancellation.
			return fileName;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Does the import.
		/// </summary>
        private void DoImport(AdvancedProgessForm progress)
		{
            progress.SetProgress();

			if (progress.UserCanceled)
			{
				// Cancellation is signalled by throwing; this throw, before the try, goes to the
				// progress form, so fileName is nulled here as the catch path does.
				fileName = null;
				throw new Exception(progress.CancelText);
			}

			// Excel automation calls run under en-US; the finally block puts the system culture
			// back on every path out of the try.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

			progress.SetProgress();

			Excel.Application excelApp = null;
			Excel.Workbook excelWorkbook = null;

			try
			{
				progress.SetProgress();

				if (progress.UserCanceled)
				{
					throw new Exception(progress.CancelText);
				}

				excelApp = new Excel.ApplicationClass();

				progress.SetProgress();
		
				excelApp.Visible = false;

				// Every optional Open argument is passed as Missing.Value, so Excel applies its
				// own defaults.
				excelWorkbook = excelApp.Workbooks.Open(fileName, Missing.Value, 
					Missing.Value, Missing.Value, Missing.Value, Missing.Value, 
					Missing.Value, Missing.Value, Missing.Value, Missing.Value, 
					Missing.Value, Missing.Value, Missing.Value);

				progress.SetProgress();

				// Cancellation is checked once per worksheet; a cancel mid-loop discards the pages
				// already added, because the catch nulls fileName and no Visio document is
				// created.
				foreach(Excel.Worksheet excelWorksheet in excelWorkbook.Worksheets)
				{
					if (progress.UserCanceled)
					{
                        throw new Exception(progress.CancelText);
					}

                    progress.SetProgress();

					AddOfficeImportPage(new ExcelImportPage(excelWorksheet, laneRow, icon, silent));

					progress.SetProgress();
				}

                // fileName is replaced before CreateVisioDocument runs, so Import returns the new
                // name only if that call also succeeds.
                fileName = OfficeImportDocument.VisioFileName(fileName);
                CreateVisioDocument(fileName, icon, progressCaption, silent, progress);
			}
			catch(Exception e)
			{
				// This also handles the cancel exceptions thrown inside the try, so a cancellation
				// shows its text in a message box and is logged like an error.
				fileName = null;

				MessageBox.Show(e.ToString());

				PMLogger.Instance.ErrorLog(e);
			}
			finally
			{
				// excelApp is still null when a cancel or failure happens before it is created;
				// excelWorkbook may be null if Open failed.
				if (excelApp != null)
				{
					ExcelHelper.CloseApplication(excelApp, null, excelWorkbook);
				}

                Thread.CurrentThread.CurrentCulture = CurrentSystemCulture.Instance.CultureInfo;

                Cursor.Current = Cursors.Default;
            }
		}

		#endregion
	}
}
