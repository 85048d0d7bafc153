using System;
using System.Collections.Generic;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Import
{
    /// <summary>
    /// Progress bar job executor that updates the shape of each element.
    /// </summary>
    public class StepElementUpdater : IJobExecutor
    {
        private ShapeUpdater shapeUpdater;
        private BPMNElement currentElement;
        private System.Collections.IEnumerator enumerator;
        private int jobsTotal;
        private int jobsExecuted;

        /// <summary>
        /// Contructor.
        /// </summary>
        /// <param name="visioDocument">The active Visio document.</param>
        public StepElementUpdater(VisioDocument visioDocument)
        {
            this.shapeUpdater = visioDocument.ShapeUpdater;
            // The enumerator is taken at construction, so changes to the element collection during
            // the run may make MoveNext throw.
            this.enumerator = visioDocument.ElementModel.Elements.GetEnumerator();
            // The total is fixed here, so Count and Statistic2 stay at the starting size even if
            // elements are added later.
            this.jobsTotal = visioDocument.ElementModel.Elements.Count;
        }

        /// <summary>
        /// Peformes the next job.
        /// </summary>
        /// <returns>Returns indicator of next element available.</returns>
        public bool Next()
        {
            if (enumerator == null) return false;

            // Each call handles at most one element; the progress form keeps calling until this
            // returns false, so the loop ends either when the elements run out or at the first
            // null entry.
            if (enumerator.MoveNext())
            {
                // The cast throws if the collection holds anything other than a BPMNElement.
                currentElement = (BPMNElement)enumerator.Current;

                // A null entry stops the run early without counting it, so Statistic1 can end
                // below Count.
                if (currentElement != null)
                {
                    shapeUpdater.UpdateShape(currentElement);
                    // Counted only after UpdateShape returns, so an element whose update throws is
                    // never counted.
                    jobsExecuted++;
                    return true;
                }
            }

            return false;
        }

        #region IJobExecutor Member

        /// <summary>
        /// Total number of jobs to perform.
        /// </summary>
        public int Count
        {
            get { return this.jobsTotal; }
        }

        /// <summary>
        /// Information about the currently exceuted job.
        /// </summary>
        public string JobInfo
        {
            get
            {
                // Before the first Next call there is no current element, so the job info shows an
                // empty text.
                if (this.currentElement != null)
                {
                    return currentElement.DisplayText;
                }

                return "";
            }
        }

        /// <summary>
        /// Statistic1.
        /// </summary>
        public string Statistic1
        {
            get { return this.jobsExecuted.ToString(); }
        }

        /// <summary>
        /// Statistic 2.
        /// </summary>
        public string Statistic2
        {
            get { return this.jobsTotal.ToString(); }
        }

        /// <summary>
        /// The caption for the job info field.
        /// </summary>
        public string JobInfoCaption
        {
            get { return CoreResourceHelper.Instance.GetStringValue("pm.import.update.element.progress.form.label.currentjob"); }
        }

        /// <summary>
        /// The caption for the statistic1 field.
        /// </summary>
        public string Statistic1Caption
        {
            get { return CoreResourceHelper.Instance.GetStringValue("pm.import.update.element.progress.form.label.statistic1"); }
        }

        /// <summary>
        /// The caption for the statistic2 field.
        /// </summary>
        public string Statistic2Caption
        {
            get { return CoreResourceHelper.Instance.GetStringValue("pm.import.update.element.progress.form.label.statistic2"); }
        }

        #endregion
    }
}
