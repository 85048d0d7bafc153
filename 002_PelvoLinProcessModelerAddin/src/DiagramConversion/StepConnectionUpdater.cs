/*
 * Queues Visio Connect objects and passes them one per call to a DiagramConverter, reporting text
 * and counts to a progress display. Callers add connects and set Converter, then call Next until
 * it returns false. JobInfo reads the enumerator's current item, so it describes the connect most
 * recently handled.
 */
using System;
using System.Collections;
using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.DiagramConversion
{
    public class StepConnectionUpdater : IJobExecutor
    {
        ArrayList connects = new ArrayList();
        IEnumerator enumerator = null;
        int jobsTotal = 0;
        int jobsExecuted = 0;
        DiagramConverter converter;

        public StepConnectionUpdater()
        {
        }

        public DiagramConverter Converter
        {
            set { converter = value; }
        }

        public void AddConnectToUpdate(Connect connect)
        {
            connects.Add(connect);
            // An ArrayList enumerator is invalidated when the list changes, so a fresh one is made
            // after each add; adding after Next has started restarts from the first connect.
            enumerator = connects.GetEnumerator();
            jobsTotal += 1;
        }

        #region IJobExecutor Members

        /// <summary>
        /// Returns false when nothing was added, when the list is used up, or at a null entry,
        /// which ends iteration even if later items remain.
        /// </summary>
        public bool Next()
        {
            if (enumerator == null)
            {
                return false;
            }
            if (enumerator.MoveNext())
            {
                Connect connect = (Connect)enumerator.Current;
                if (connect != null)
                {
                    // Converter must be set beforehand, since converter starts null.
                    converter.UpdateConnect(connect);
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
                // Counts every add, including nulls, so Statistic1 can stay below this total.
                return this.jobsTotal;
            }
        }

        public string JobInfo
        {
            get
            {
                try
                {
                    // Before the first Next, after the end, or with no enumerator, this throws;
                    // the empty catch turns that into an empty string.
                    Connect connect = (Connect)enumerator.Current;
                    if (connect != null)
                    {
                        IVShape from = connect.FromSheet;
                        string fromName = from.Name;
                        
                        IVShape to = connect.ToSheet;
                        string toName = to.Name;

                        return fromName + " <--> " + toName;

                    }

                }
                catch
                {
                }
                return "";
            }
        }

        public string Statistic1
        {
            get
            {
                return this.jobsExecuted.ToString();
            }
        }

        public string Statistic2
        {
            get
            {
                return this.jobsTotal.ToString();
            }
        }

        public string JobInfoCaption
        {
            get
            {
                return CoreResourceHelper.Instance.GetStringValue("pm.updateconnect.progress.form.label.currentjob");
            }
        }

        public string Statistic1Caption
        {
            get
            {
                return CoreResourceHelper.Instance.GetStringValue("pm.updateconnect.progress.form.label.statistic1");
            }
        }

        public string Statistic2Caption
        {
            get
            {
                return CoreResourceHelper.Instance.GetStringValue("pm.updateconnect.progress.form.label.statistic2");
            }
        }

        #endregion
    }
}
