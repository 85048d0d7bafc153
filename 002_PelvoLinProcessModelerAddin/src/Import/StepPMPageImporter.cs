using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.OfficeInterface.Import;
using System.Windows.Forms;
using System.Collections;

namespace PelvoLin.ProcessModeler.Addin.Import
{
    /// <summary>
    /// Import all PMPages in a PMDrawing
    /// </summary>
    public class StepPMPageImporter : IJobExecutor
    {
        /// <summary>
        /// The visio document of the PMDrawing of the pages.
        /// </summary>
        private VisioDocument visioDocument;

        /// <summary>
        /// The PMPage which is just imported.
        /// </summary>
        private PMPage currentPmPage = null;

        /// <summary>
        /// The enumerator to iterate over the page of PMDrawing.
        /// </summary>
        private IEnumerator enumerator;

        /// <summary>
        /// The total jobs is equal to the number of pages.
        /// </summary>
        private int jobsTotal;

        /// <summary>
        /// The jobs executed is the number of pages which have been already imported.
        /// </summary>
        private int jobsExecuted;

        /// <summary>
        /// Create a PMPage importer.
        /// </summary>
        /// <param name="visioDocument">The visio document of the drawing containing the PMPages.</param>
        public StepPMPageImporter(VisioDocument visioDocument)
        {
            this.visioDocument = visioDocument;
            // The enumerator is taken once here, so the job runs in a single pass and cannot be
            // restarted.
            enumerator = visioDocument.PMDrawing.PMPages.GetEnumerator();
            // jobsTotal is fixed when the importer is built; pages added to the drawing afterwards
            // are neither counted nor reliably enumerated.
            jobsTotal = visioDocument.PMDrawing.PMPages.Count;
        }

        /// <summary>
        /// Import a PMPage into a visio page.
        /// </summary>
        /// <param name="pmPage">The PMPage to be imported.</param>
        /// <param name="visPage">The visio page containing the formatted model.</param>
        private void ImportPmPage(PMPage pmPage, IVPage visPage)
        {
            pmPage.Page = visPage;
            // Gets the page's GUID, creating one if the page sheet has none, so the PMPage can
            // later be matched to this Visio page.
            pmPage.PageId = visPage.PageSheet.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID);
            VisioHelper.Instance.SetPageName(visPage, pmPage.Name);
            // Width and height are written in millimeters, so pmPage.Size is taken to be in
            // millimeters.
            visPage.PageSheet.get_CellsSRC((short)VisSectionIndices.visSectionObject,
                (short)VisRowIndices.visRowPage, (short)VisCellIndices.visPageWidth)
                .set_Result(VisUnitCodes.visMillimeters, pmPage.Size.Width);
            visPage.PageSheet.get_CellsSRC((short)VisSectionIndices.visSectionObject,
                (short)VisRowIndices.visRowPage, (short)VisCellIndices.visPageHeight)
                .set_Result(VisUnitCodes.visMillimeters, pmPage.Size.Height);
            // Runs after the name and size are set, so the title block is laid out for the final
            // page dimensions.
            visioDocument.SimpleTitleBlock.UpdateTitleBlockForPage(visPage, true);
            // Every imported page is tagged with the same fixed id 101; only logicalId and
            // physicalId tell the pages apart.
            ShapeUpdater.UpdateIntCustomProperty(visPage.PageSheet, "Prop.id", 101);
            ShapeUpdater.UpdateCustomProperty(visPage.PageSheet, "Prop.logicalId", pmPage.LogicalId);
            ShapeUpdater.UpdateIntCustomProperty(visPage.PageSheet, "Prop.physicalId", pmPage.PhysicalId);
        }

        #region Implements IJobExecutor

        /// <summary>
        /// Move to the next element.
        /// </summary>
        /// <remarks>Must be implemented.</remarks>
        /// <returns>True if moving to next was successfull.</returns>
        public bool Next()
        {
            if (enumerator == null)
            { 
                return false; 
            }

            if (enumerator.MoveNext())
            {
                currentPmPage = (PMPage)enumerator.Current;

                // A null entry ends the job: Next returns false and the remaining pages are not
                // imported, even though jobsTotal still counts them.
                if (currentPmPage != null)
                {
                    // Visio pages are reused by position; a page is added only when the document
                    // has no page at this position yet, so existing pages are overwritten rather
                    // than duplicated.
                    if (visioDocument.Document.Pages.Count <= jobsExecuted)
                    {
                        visioDocument.Document.Pages.Add();
                    }

                    // The Visio Pages collection is 1-based, so the page for the n-th imported
                    // PMPage (jobsExecuted = n - 1) is at index jobsExecuted + 1; for example, the
                    // first PMPage goes to Pages[1].
                    ImportPmPage(currentPmPage, visioDocument.Document.Pages[jobsExecuted + 1]);

                    // Counted only after the import succeeds, so a failing page leaves
                    // jobsExecuted pointing at the same position for the progress display.
                    jobsExecuted++;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Get the total jobs.
        /// </summary>
        /// <remarks>Must be overwritten.</remarks>
        public int Count
        {
            get { return jobsTotal; }
        }

        /// <summary>
        /// Get the PMPages name which is being imported.
        /// </summary>
        /// <remarks>Must be overwritten.</remarks>
        public string JobInfo
        {
            get
            {
                if (currentPmPage != null)
                {
                    return currentPmPage.Name;
                }

                // Before the first page has been imported, the progress display shows an empty
                // name.
                return "";
            }
        }

        /// <summary>
        /// Get the first statistic.
        /// </summary>
        /// <remarks>Must be overwritten.</remarks>
        public string Statistic1
        {
            get { return jobsExecuted.ToString(); }
        }

        /// <summary>
        /// Get the second statistic.
        /// </summary>
        /// <remarks>Must be overwritten.</remarks>
        public string Statistic2
        {
            get { return jobsTotal.ToString(); }
        }

        /// <summary>
        /// Get the caption of the detail information.
        /// </summary>
        /// <remarks>Must be overwritten.</remarks>
        public string JobInfoCaption
        {
            get
            {
                return CoreResourceHelper.Instance.GetStringValue("pm.import.page.progress.form.label.currentjob");
            }
        }

        /// <summary>
        /// Get the caption of the first statistic.
        /// </summary>
        /// <remarks>Must be overwritten.</remarks>
        public string Statistic1Caption
        {
            get
            {
                return CoreResourceHelper.Instance.GetStringValue("pm.import.page.progress.form.label.statistic1");
            }
        }

        /// <summary>
        /// Get the caption of the second statistic.
        /// </summary>
        /// <remarks>Must be overwritten.</remarks>
        public string Statistic2Caption
        {
            get
            {
                return CoreResourceHelper.Instance.GetStringValue("pm.import.page.progress.form.label.statistic2");
            }
        }
        #endregion
    }
}
