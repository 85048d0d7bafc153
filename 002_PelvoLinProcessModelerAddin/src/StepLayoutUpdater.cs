/*
 * Applies a layout change (an orientation swap, a stretch, or both) to the shapes of a set of
 * pages, one shape per call, so a progress-driven job runner can step through the work. The
 * constructor builds a single work list page by page and records each page's height. Each Next
 * call takes the next item, updates it through the shared VisioShapeUpdater and counts it. The
 * remaining members report the current item, the executed and total counts and their localized
 * captions.
 */
using System.Collections;
using System.Drawing;

using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Addin.Util;

namespace PelvoLin.ProcessModeler.Addin
{
    public class StepLayoutUpdater : IJobExecutor
    {
        private LayoutSetting layoutSetting;

        private IEnumerator enumerator;

        private int jobsTotal;
        private int jobsExecuted;

        private object currentShape;

        /// <summary>
        /// Page height keyed by the Visio page object, looked up in Next through a plain shape's
        /// ContainingPage; Hashtable.Add throws if the same page appears twice in pmPages.
        /// </summary>
        private Hashtable visioPageHeightRegitry;

        private VisioShapeUpdater visioShapeUpdater;
      
        public StepLayoutUpdater(VisioDocument visioDocument, ICollection pmPages, LayoutSetting layoutSetting, bool processNonePMShapes)
        {
            visioPageHeightRegitry = new Hashtable();
            visioShapeUpdater = new VisioShapeUpdater(visioDocument);
            this.layoutSetting = layoutSetting;

            // Per page the order is 2D process shapes, then optional plain shapes, then 1D process
            // shapes, and Next processes them in exactly this order.
            ArrayList shapes = new ArrayList();
            foreach (PMPage page in pmPages)
            {
                foreach (PMShape pmShape in page.PMShapes)
                {
                    if (pmShape is PMShape2D)
                        shapes.Add(pmShape);
                }
                if (processNonePMShapes)
                {
                    foreach (Microsoft.Office.Interop.Visio.Shape visioShape in page.Page.Shapes)
                    {
                        // get_CellExists returns 0 when the cell is absent, so only shapes without
                        // a "Prop.id" cell that are not 1D are taken.
                        if (visioShape.get_CellExists("Prop.id", 0) == 0 && !visioShapeUpdater.Is1DShape(visioShape))
                            shapes.Add(visioShape);
                    }
                }
                
                foreach (PMShape pmShape in page.PMShapes)
                {
                    if (pmShape is PMShape1D)
                        shapes.Add(pmShape);
                }
                visioPageHeightRegitry.Add(page.Page, page.Size.Height);
            }
            // The total is fixed here, because the list is not changed after construction.
            jobsTotal = shapes.Count;
            enumerator = shapes.GetEnumerator();
        }

        #region IJobExecutor membres
        /// <summary>
        /// Returns true after handling one item and false once the list is exhausted; currentShape
        /// keeps the last item after that, so JobInfo still shows it.
        /// </summary>
        public bool Next()
        {
            if (enumerator.MoveNext())
            {
                currentShape = enumerator.Current;
                if (currentShape is PMShape2D)
                {
                    visioShapeUpdater.UpdateVisioShape((PMShape2D)currentShape, layoutSetting.ChangeOrientation);
                    jobsExecuted++;
                    return true;
                }
                else
                    if (currentShape is PMShape1D)
                    {
                        visioShapeUpdater.UpdateVisioShape((PMShape1D)currentShape);
                        jobsExecuted++;
                        return true;
                    }
                    else
                        if (currentShape is Microsoft.Office.Interop.Visio.Shape)
                        {
                            RectangleF locationAndSize = visioShapeUpdater.GetLocationAndSize((Microsoft.Office.Interop.Visio.Shape)currentShape);
                            // RectangleF is a struct, so this is a copy and locationAndSize keeps
                            // the original values.
                            RectangleF newLocationAndSize = locationAndSize;
                            if (layoutSetting.ChangeOrientation)
                            {
                                newLocationAndSize.Location = PMShape.ChangePointOrientation(newLocationAndSize.Location, (float)visioPageHeightRegitry[((Microsoft.Office.Interop.Visio.Shape)currentShape).ContainingPage]);
                                // Width and height are swapped, so a 40 by 20 shape becomes 20 by
                                // 40.
                                newLocationAndSize.Size = new SizeF(newLocationAndSize.Size.Height, newLocationAndSize.Size.Width);
                            }
                            // Stretch runs after the orientation change, so it scales the swapped
                            // size: 20 by 40 with StretchX 2 and StretchY 0.5 gives 40 by 20.
                            if (layoutSetting.Stretch)
                            {
                                newLocationAndSize.Location = PMShape.StretchPoint(newLocationAndSize.Location, layoutSetting.StretchX, layoutSetting.StretchY, (float)visioPageHeightRegitry[((Microsoft.Office.Interop.Visio.Shape)currentShape).ContainingPage]);
                                newLocationAndSize.Size = new SizeF(newLocationAndSize.Size.Width * layoutSetting.StretchX, newLocationAndSize.Size.Height * layoutSetting.StretchY);
                            }
                            visioShapeUpdater.UpdateLocationAndSize((Microsoft.Office.Interop.Visio.Shape)currentShape, newLocationAndSize.Location, newLocationAndSize.Size);
                            jobsExecuted++;
                            return true;
                        }
            }
            return false;
        }

        public int Count
        {
            get
            {
                return jobsTotal;
            }
        }

        public string JobInfo
        {
            get 
            {
                // A process shape with an element shows the element's DisplayText, a plain Visio
                // shape shows its Name, and anything else, including the state before the first
                // Next, gives an empty string.
                return (currentShape != null) ?
                    ((currentShape is PMShape && ((PMShape)currentShape).Element != null) ? ((BPMNObject)((PMShape)currentShape).Element).DisplayText :
                    ((currentShape is Microsoft.Office.Interop.Visio.Shape) ? 
                    ((Microsoft.Office.Interop.Visio.Shape)currentShape).Name : string.Empty)) : string.Empty;
            }
        }

        public string Statistic1
        {
            get
            {
                // Counts only items that Next actually updated, against the fixed total in
                // Statistic2.
                return jobsExecuted.ToString();
            }
        }

        public string Statistic2
        {
            get 
            {
                return jobsTotal.ToString();
            }
        }

        public string JobInfoCaption
        {
            get 
            {
                return CoreResourceHelper.Instance.GetStringValue("pm.updatelayout.progress.form.label.currentjob");
            }
        }
        
        public string Statistic1Caption
        {
            get
            {
                return CoreResourceHelper.Instance.GetStringValue("pm.updatelayout.progress.form.label.statistic1");
            }
        }

        public string Statistic2Caption
        {
            get
            {
                return CoreResourceHelper.Instance.GetStringValue("pm.updatelayout.progress.form.label.statistic2");
            }
        }
        #endregion
    }
}
