/*
 * A progress-dialog job that applies a DocumentPattern to a list of BPMN elements, one element per
 * Next call. It counts the elements processed and reports, through the IJobExecutor members, the
 * current element's display text and the processed and total counts.
 */
using System.Collections;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Addin.Documentation.Patterns;

namespace PelvoLin.ProcessModeler.Addin.Documentation
{
	public class StepDocumentationGenerator: IJobExecutor
	{
        private ArrayList       elements = new ArrayList();
		private IEnumerator     enumerator;
		private DocumentPattern pattern;

		private int             jobsTotal;
		private int             jobsExecuted;

		/// <summary>
		/// Leaves the enumerator and pattern unset, so Next can only run after the two-argument
		/// constructor.
		/// </summary>
		public StepDocumentationGenerator()
		{
		}

        /// <summary>
        /// Konstruktor mit Elementliste und Pattern
        /// </summary>
		public StepDocumentationGenerator( ICollection elements, DocumentPattern pattern)
		{
			// The elements are copied into a new list, so changes the caller makes to its
			// collection later do not affect the run; the total is fixed at the count taken here.
			this.elements  = new ArrayList( elements );
			this.pattern   = pattern;
			jobsTotal  = this.elements.Count;
			enumerator = this.elements.GetEnumerator();
		}

		#region IJobExecutor Member

		/// <summary>
		/// Auszuführende Aktion
		/// </summary>
		public bool Next()
		{
			// Returns false at the end of the list and also when the current entry is null, so a
			// null entry ends the run early. Example: three elements give three true results and
			// then false, with Statistic1 showing "3".
			if (enumerator.MoveNext())
			{
				BPMNElement element = (BPMNElement)enumerator.Current;
				if (element != null)
				{
					pattern.ProcessElement(element);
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
				// Reading Current before the first Next or after the end throws; the exception is
				// swallowed and an empty string is shown instead.
				try
				{
                    BPMNElement element = (BPMNElement)enumerator.Current;
					if (element != null)
					{
						return element.DisplayText;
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
				return CoreResourceHelper.Instance.GetStringValue("pm.processdoc.progress.form.label.currentjob");
			}
		}

		public string Statistic1Caption
		{
			get
			{
				return CoreResourceHelper.Instance.GetStringValue("pm.processdoc.progress.form.label.statistic1");
			}
		}

		public string Statistic2Caption
		{
			get
			{
				return CoreResourceHelper.Instance.GetStringValue("pm.processdoc.progress.form.label.statistic2");
			}
		}

		#endregion
	}
}
