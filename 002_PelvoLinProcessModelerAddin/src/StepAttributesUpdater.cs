/*
 * Runs an attribute update over a set of shapes one step at a time. Before any Next call, one of
 * SetDrawing, SetPages or SetShapes must fill the shape list, since the enumerator is null until
 * then. The first successful Next also runs a whole-scope update, picking the drawing over the
 * pages and the pages over the shapes. Every call then updates one shape and counts it. For
 * example, a drawing whose two pages hold 3 and 2 shapes gives Count 5, and after the first Next
 * Statistic1 is "1" while Statistic2 is "5".
 */
using System.Collections.Generic;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin
{
	/// <summary>
	/// StepAttributesUpdater.
	/// </summary>
	public class StepAttributesUpdater : IJobExecutor
	{
		private System.Collections.IEnumerator enumerator;
		private int jobsTotal;
		private int jobsExecuted;
		/// <summary>
		/// Each setter appends to this list and resets the enumerator, so calling several setters
		/// adds up all their shapes.
		/// </summary>
		private System.Collections.ArrayList listToUpdate = new System.Collections.ArrayList();
		private PMDrawing pmDrawing;
		private System.Collections.ICollection pages;
		private System.Collections.ICollection shapes;

		public StepAttributesUpdater()
		{
		}

		public void SetDrawing(PMDrawing pmDrawing)
		{
			this.pmDrawing = pmDrawing;
			foreach (PMPage pmPage in pmDrawing.PMPages)
			{
				foreach (PMShape pmShape in pmPage.PMShapes)
				{
					listToUpdate.Add(pmShape);
				}
			}
			this.enumerator = listToUpdate.GetEnumerator();
			this.jobsTotal = listToUpdate.Count;
		}

		public void SetPages(System.Collections.ICollection pages)
		{
			this.pages = pages;
			foreach (PMPage pmPage in pages)
			{
				foreach (PMShape pmShape in pmPage.PMShapes)
				{
					listToUpdate.Add(pmShape);
				}
			}
			this.enumerator = listToUpdate.GetEnumerator();
			this.jobsTotal = listToUpdate.Count;
		}

		public void SetShapes(System.Collections.ICollection shapes)
		{
			this.shapes = shapes;
			foreach (PMShape pmShape in shapes)
			{
				listToUpdate.Add(pmShape);
			}
			this.enumerator = listToUpdate.GetEnumerator();
			this.jobsTotal = listToUpdate.Count;
		}

		public bool Next()
		{
			// Returns false once the list is used up, and also as soon as a null entry is reached.
			if (enumerator.MoveNext())
			{
				PMShape pmShape = (PMShape) enumerator.Current;
				if (pmShape != null)
				{
					if (jobsExecuted == 0)
					{
						if (pmDrawing != null)
						{
							AttributeUpdater.Instance.UpdateDiagram(pmDrawing, true);
						}
						else if (pages != null)
						{
							AttributeUpdater.Instance.UpdatePages(pages, true);
						}
						else if (shapes != null)
						{
							AttributeUpdater.Instance.UpdateShapes(shapes, true);
						}
					}
					AttributeUpdater.Instance.UpdateElement(pmShape, false);
					jobsExecuted++;
					return true;
				}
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
				try
				{
					// Current throws before the first MoveNext or after the end, and the empty
					// catch turns that into an empty string.
					PMShape pmShape = (PMShape) enumerator.Current;
					if (pmShape != null && pmShape.Element != null)
					{
						return pmShape.Element.DisplayText;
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
			get { return jobsExecuted.ToString(); }
		}

		public string Statistic2
		{
			get { return jobsTotal.ToString(); }
		}

		
		public string JobInfoCaption
		{
			get { return CoreResourceHelper.Instance.GetStringValue("pm.updateattributes.progress.form.label.currentjob"); }
		}
  
		public string Statistic1Caption
		{
			get { return CoreResourceHelper.Instance.GetStringValue("pm.updateattributes.progress.form.label.statistic1"); }
		}
 
		public string Statistic2Caption
		{
			get { return CoreResourceHelper.Instance.GetStringValue("pm.updateattributes.progress.form.label.statistic2"); }
		}
	}
}
