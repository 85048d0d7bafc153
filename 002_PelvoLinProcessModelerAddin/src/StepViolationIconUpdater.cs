/*
 * Steps through a fixed collection, one item per Next call, and refreshes the violation icon of
 * each BPMNElement. Through the IJobExecutor members it also reports progress text, counts and
 * captions for a progress display.
 */
using System.Collections.Generic;

using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;

using PelvoLin.ProcessModeler.Addin.Validation;

namespace PelvoLin.ProcessModeler.Addin
{
	public class StepViolationIconUpdater : IJobExecutor
	{		
		private ViolationIconHelper violationIconHelper;

		private System.Collections.IEnumerator elements;

		private BPMNObject currentElement;

		private int jobsTotal;
		private int jobsExecuted;
		
		public StepViolationIconUpdater(ViolationIconHelper violationIconHelper, System.Collections.ICollection elements)
		{			
			this.violationIconHelper = violationIconHelper;
			// The total is taken from Count once, here, so it is fixed for the life of this
			// updater.
			this.elements = elements.GetEnumerator();
			this.elements.Reset();
			jobsTotal = elements.Count;
		}

		#region IJobExecutor Members

		public bool Next()
		{			
			if(elements.MoveNext())
			{
				// Every item must be a BPMNObject or this cast throws; items that are not a
				// BPMNElement are still counted but get no icon update.
				currentElement = (BPMNObject)elements.Current;
				if(currentElement is BPMNElement)
				{
					violationIconHelper.UpdateViolationShapeIcon((BPMNElement)currentElement);
				}
				jobsExecuted++;
				return true;
			}

			// Once the items run out, currentElement keeps the last item, so JobInfo still shows
			// it.
			return false;
		}

		public int Count
		{
			get{ return jobsTotal; }
		}

		public string JobInfo
		{
			get
			{
				// The text stays empty until the first successful Next.
				if(currentElement != null)
				{
					return currentElement.DisplayText;
				}
				return "";
			}
		}

		public string Statistic1
		{
			get{return jobsExecuted.ToString();}
		}
		
		public string Statistic2
		{
			get{return jobsTotal.ToString();}
		}

		public string JobInfoCaption
		{
			get{return CoreResourceHelper.Instance.GetStringValue("pm.violationiconupdate.progress.form.label.currentjob");}
		}
		
		public string Statistic1Caption
		{
			get{return CoreResourceHelper.Instance.GetStringValue("pm.violationiconupdate.progress.form.label.statistic1");}
		}
		
		public string Statistic2Caption
		{
			get{return CoreResourceHelper.Instance.GetStringValue("pm.violationiconupdate.progress.form.label.statistic2");}
		}

		#endregion
	}
}
