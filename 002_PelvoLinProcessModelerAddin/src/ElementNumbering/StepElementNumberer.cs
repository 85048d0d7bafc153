/*
 * A progress-dialog job that numbers shapes, one per Next call, by passing each ShapeToNumber to
 * the document's ElementNumberingHelper.CreateNumber. Through IJobExecutor it reports the current
 * element's display text and the done and total counts.
 */
using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Addin;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.Addin.ElementNumbering
{
	public class StepElementNumberer : IJobExecutor
	{
		private VisioDocument _visioDocument;
		private ArrayList _shapesToNumber = new ArrayList();
		private IEnumerator _enumerator;
		private int _jobsTotal;
		private int _jobsExecuted;

		public StepElementNumberer(ArrayList shapesToNumber, VisioDocument visioDocument)
		{
			_visioDocument = visioDocument;
			// The caller's list is kept, not copied. Adding or removing items during the run makes
			// the ArrayList enumerator throw on the next MoveNext, and the total stays at the
			// count taken here.
			_shapesToNumber = shapesToNumber;
			_jobsTotal = _shapesToNumber.Count;
			_enumerator = _shapesToNumber.GetEnumerator();
		}

		#region IJobExecutor Members

		public bool Next()
		{
			// A null entry ends the run early, just like reaching the end of the list.
			if (_enumerator.MoveNext())
			{
				ShapeToNumber shapeToNumber = (ShapeToNumber)_enumerator.Current;
				if (shapeToNumber != null)
				{
					_visioDocument.ElementNumberingHelper.CreateNumber(shapeToNumber, false);
					_jobsExecuted++;
					return true;
				}
			}
		
			return false;
		}

		public int Count
		{
			get
			{
				return _jobsTotal;
			}
		}
	
		public string JobInfo
		{
			get
			{
				try
				{
					// Returns an empty string when the entry or its element is null. If reading
					// Current fails, the message is written to the error log, the full exception
					// to the debug log, and an empty string is returned.
					ShapeToNumber shapeToNumber = (ShapeToNumber)_enumerator.Current;
					if (shapeToNumber != null && shapeToNumber.Element != null)
					{
						return shapeToNumber.Element.DisplayText;
					} 
				}
				catch(Exception e)
				{
					PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
					PMLogger.Instance.DebugLog(e);
				}

				return "";
			}
		}

		public string Statistic1
		{
			get
			{
				return _jobsExecuted.ToString();
			}
		}

		public string Statistic2
		{
			get
			{
				return _jobsTotal.ToString();
			}
		}

		public string JobInfoCaption
		{
			get
			{
				return CoreResourceHelper.Instance.GetStringValue("pm.elementnumbering.progress.form.label.currentjob");
			}
		}

		public string Statistic1Caption
		{
			get
			{
				return CoreResourceHelper.Instance.GetStringValue("pm.elementnumbering.progress.form.label.statistic1");
			}
		}

		public string Statistic2Caption
		{
			get
			{
				return CoreResourceHelper.Instance.GetStringValue("pm.elementnumbering.progress.form.label.statistic2");
			}
		}

		#endregion
	}
}
