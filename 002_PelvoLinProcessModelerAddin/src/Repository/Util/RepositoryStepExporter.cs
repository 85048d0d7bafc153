using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Core.Validation;
using PelvoLin.ProcessModeler.Core.Util;


namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
    /// <summary>
    /// The export executor.
    /// </summary>
	public class RepositoryStepExporter : IJobExecutor
	{
		/// <summary>
		/// Each Next call takes one item from the enumerator, so the export runs in steps that the
		/// progress caller drives.
		/// </summary>
		private RepositoryExport repositoryExport;
		private IEnumerator<ExportItem> exportItems;
		private int jobsTotal;
		private int jobsExecuted;
		private ExportItem currentExportItem;
		private bool replaceAll;

        /// <summary>
        /// The constructor of the export executor.
        /// </summary>
        /// <param name="repositoryExport">The reposiotry export.</param>
        /// <param name="exportItems">Export ItemList.</param>
		public RepositoryStepExporter(RepositoryExport repositoryExport, List<ExportItem> exportItems)
		{
			this.repositoryExport = repositoryExport;
            this.exportItems = exportItems.GetEnumerator();
			// The enumerator is positioned before the first item, so the first MoveNext yields
			// item one.
			this.exportItems.Reset();
			// Count is fixed from the list given here; items added to the list later are not
			// counted.
			jobsTotal = exportItems.Count;
		}
		#region PmIJobExecutor Members

        /// <summary>
        /// Next Position.
        /// </summary>
        /// <returns>True if a job was executed and not canceled, else false.</returns>
		public bool Next()
		{
			bool retVal = false;
			// When the list is exhausted Next returns false, just as it does after a cancel, so a
			// false result alone does not say which one happened.
			if (exportItems.MoveNext())
			{
				currentExportItem = exportItems.Current;
				// Export returns true on cancel, so the result is negated: true means go on with
				// the next item.
				retVal = !Export(currentExportItem);
				// The counter rises for skipped and cancelled items too, so it counts items
				// handled, not files written.
				jobsExecuted++;
			}
			else
			{
				retVal = false;
			}
			return retVal;
		}
		#endregion

        /// <summary>
        /// Export a file.
        /// </summary>
        /// <param name="exportItem">Expoert Item to export.</param>
        /// <returns>True if canceled by user else false.</returns>
        public bool Export(ExportItem exportItem)
		{
			bool cancelRequested = false;
			// An item without document data stands for a folder, and folders never trigger the
			// overwrite prompt.
			if (exportItem.DocumentData == null)
			{
				// ExportFolder
                ExportFolder(exportItem);
			}
			else
			{
                // Once the user has chosen Yes to all, later existing files are overwritten
                // without asking again.
                if (File.Exists(exportItem.FileName) && !replaceAll)
				{
					ConfirmOverwriteForm confirmOverwriteForm = new ConfirmOverwriteForm(exportItem.FileName, IconHelper.Instance.GetIcon());
					switch (confirmOverwriteForm.ShowDialog())
					{
						case DialogResult.Yes:
							// YesToAll is read only on Yes, so replaceAll can only be switched on,
							// never back off.
							replaceAll = confirmOverwriteForm.YesToAll;
                            ExporDocument(exportItem);
							break;
						case DialogResult.No:
							break;
						// Any result other than Yes or No, such as closing the dialog, counts as a
						// cancel request.
						default:
							cancelRequested = true;
							break;
					}
				}
				else
				{
                    ExporDocument(exportItem);
				}
			}

			return cancelRequested;
		}


        /// <summary>
        /// Export a Document.
        /// </summary>
        /// <param name="exportItem">Export Item to export.</param>
        private void ExporDocument(ExportItem exportItem)
		{
            repositoryExport.ExportDocument(exportItem.FileName, exportItem.DocumentData);
		}

        /// <summary>
        /// Export a Folder.
        /// </summary>
        /// <param name="exportItem">Export Item to export.</param>
        private static void ExportFolder(ExportItem exportItem)
		{
            // A folder that cannot be created is logged and shown, then export goes on; documents
            // under it may fail later.
            try
            {
                // Create the Folder
                if (!Directory.Exists(exportItem.FileName))
                {
                    Directory.CreateDirectory(exportItem.FileName);
                }
            }
            catch (Exception ex)
            {
                PMLogger.Instance.ErrorLog(typeof(RepositoryStepExporter), ex.Message);
                ExceptionUtil.Instance.ShowException(ex);
            }
		}


        /// <summary>
        /// Gets the Progress.
        /// </summary>
		public int Count
		{
			get
			{
				return jobsTotal;
			}
		}

        /// <summary>
        /// Gets the Job Information.
        /// </summary>
		public string JobInfo
		{
			get
			{
                // Before the first Next call, or for an empty list, the job info is an empty
                // string.
                if (currentExportItem != null)
                {
                    return currentExportItem.FileName;
                }

                return "";
			}
		}

        /// <summary>
        /// Gets the Statistic 1.
        /// </summary>
		public string Statistic1
		{
			get
			{
                return jobsExecuted.ToString();
			}
		}

        /// <summary>
        /// Gets the Statistic 2.
        /// </summary>
		public string Statistic2
		{
			get
			{
                // This shows the global violations counter, so it can hold values from before this
                // export began.
                return SyntaxViolation.GetViolationsCounter().ToString();
			}
		}

        /// <summary>
        /// Gets the Information Caption.
        /// </summary>
		public string JobInfoCaption
		{
			get
			{
				return CoreResourceHelper.Instance.GetStringValue("pmr.export.progress.form.label.currentjob");
			}
		}

        /// <summary>
        /// Gets the Statistic 1 Caption.
        /// </summary>
		public string Statistic1Caption
		{
			get
			{
				return CoreResourceHelper.Instance.GetStringValue("pmr.export.progress.form.label.statistic1");
			}
		}

        /// <summary>
        /// Gets the Statistic 2 Caption.
        /// </summary>
		public string Statistic2Caption
		{
			get
			{
				return CoreResourceHelper.Instance.GetStringValue("pmr.export.progress.form.label.statistic2");
			}
		}
    }
}
