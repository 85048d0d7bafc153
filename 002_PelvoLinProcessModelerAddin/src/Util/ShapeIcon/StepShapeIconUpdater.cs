/*
 * Updates task-type shape icons one shape per call, as a job that a progress display can drive
 * step by step. Each Next moves an enumerator over the given shapes, passes the current shape to
 * ShapeIconHelper with the reselect flag and counts it. The executed count, the total taken at
 * construction and the current element's display text feed the progress statistics, and the
 * captions for them come from localized resources.
 */
using System.Collections.Generic;

using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;

using System.Collections;

namespace PelvoLin.ProcessModeler.Addin.Util.ShapeIcon
{
    public class StepShapeIconUpdater : IJobExecutor
    {
        private ShapeIconHelper shapeIconHelper;

        /// <summary>
        /// The enumerator is taken once in the constructor, so the collection must not change while
        /// the job is being stepped.
        /// </summary>
        private IEnumerator pmShapes;
        private PMShape currentPmShape;

        private int jobsTotal;
        private int jobsExecuted;

        private bool reselectShape;

        public StepShapeIconUpdater(ShapeIconHelper shapeIconHelper,
            ICollection pmShapes, bool reselectShape)
        {
            this.shapeIconHelper = shapeIconHelper;
            this.pmShapes = pmShapes.GetEnumerator();
            this.pmShapes.Reset();
            // The total is fixed here and does not follow later changes to the collection.
            this.jobsTotal = pmShapes.Count;
            this.reselectShape = reselectShape;
        }

        public bool Next()
        {
            // Returns false once the shapes are used up; with an empty collection the first call
            // already returns false.
            if (this.pmShapes.MoveNext())
            {
                // Throws InvalidCastException if an element is not a PMShape.
                currentPmShape = (PMShape)pmShapes.Current;
                shapeIconHelper.UpdateTaskTypeShapeIcon(currentPmShape, reselectShape);
                jobsExecuted++;
                return true;
            }

            return false;
        }

        public int Count
        {
            get { return jobsTotal; }
        }


        public string JobInfo
        {
            get
            {
                // Empty before the first Next, or when the current shape has no element.
                if (currentPmShape != null && currentPmShape.Element != null)
                {
                    return currentPmShape.Element.DisplayText;
                }
                else
                {
                    return "";
                }
            }
        }

        public string Statistic1
        {
            // For example, after 3 of 10 shapes these show "3" and "10".
            get { return this.jobsExecuted.ToString(); }
        }

        public string Statistic2
        {
            get { return this.jobsTotal.ToString(); }
        }

        public string JobInfoCaption
        {
            get { return CoreResourceHelper.Instance.GetStringValue("pm.shapeicon.progress.form.label.currentjob"); }
        }

        public string Statistic1Caption
        {
            get { return CoreResourceHelper.Instance.GetStringValue("pm.shapeicon.progress.form.label.statistic1"); }
        }

        public string Statistic2Caption
        {
            get { return CoreResourceHelper.Instance.GetStringValue("pm.shapeicon.progress.form.label.statistic2"); }
        }
    }
}
