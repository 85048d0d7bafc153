/*
 * Imports a page model's shapes onto a Visio page one shape at a time, as a stepwise job. A
 * progress display drives it through Next and reads its counters and captions. The constructor
 * sorts the shapes so that 2D shapes come by descending area and 1D shapes come last, then keeps
 * an enumerator over that order. Each step drops a stencil master chosen by the shape's type and
 * links the new Visio shape to the model shape and its element. It then applies the shape's data
 * through the shared VisioShapeUpdater.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Interchange;
using Microsoft.Office.Interop.Visio;

namespace PelvoLin.ProcessModeler.Addin.Import
{
	public class StepPMShapeImporter : IJobExecutor
	{
		private IVPage visPage;
		private Document stencil;
		private PMShape currentPmShape;
		private IEnumerator enumerator;

		private int jobsTotal;
		private int jobsExecuted;

		private VisioShapeUpdater visioShapeUpdater;

		/// <summary>
		/// Places 2D shapes before 1D shapes and orders 2D shapes by descending area. For example,
		/// a 4x3 shape (area 12) against a 2x2 shape (area 4) compares as -1, so the larger one is
		/// dropped first. Any two 1D shapes compare equal.
		/// </summary>
		class ImportShapeComparer : IComparer 
		{
			public int Compare( object x, object y )
			{
				if (x == y)
				{
					return 0;
				}
				if (x is PMShape1D && y is PMShape1D)
				{
					return 0;
				}
				else if (x is PMShape2D && y is PMShape2D)
				{
					PMShape2D pmShape2DX = (PMShape2D)x;
					PMShape2D pmShape2DY = (PMShape2D)y;

					double xArea = pmShape2DX.Size.Width * pmShape2DX.Size.Height;
					double yArea = pmShape2DY.Size.Width * pmShape2DY.Size.Height;
					if (xArea < yArea)
					{
						return 1;
					}
					else if (xArea > yArea)
					{
						return -1;
					}
					return 0;
				}
				else if (x is PMShape1D && y is PMShape2D)
				{
					return 1;
				}
				else if (x is PMShape2D && y is PMShape1D)
				{
					return -1;
				}
				return 0;
			}
		}

		public StepPMShapeImporter(VisioDocument visioDocument, PMPage pmPage, Document stencil)
		{
			visioShapeUpdater = new VisioShapeUpdater(visioDocument);

			visPage = (IVPage)pmPage.Page;
			this.stencil = stencil;

			// Sorting a copy leaves the page's own shape collection in its order. ArrayList.Sort
			// is not stable, so shapes that compare equal may change their relative order.
			ArrayList sortedList = new ArrayList();
			sortedList.AddRange(pmPage.PMShapes);
			sortedList.Sort(new ImportShapeComparer());
			enumerator = sortedList.GetEnumerator();

			// The total counts every shape on the page, including shapes whose type has no master
			// and so never get a Visio shape.
			jobsTotal = pmPage.PMShapes.Count;
		}

		public void ImportPmShape(PMShape pmShape)
		{
			Master master = GetMaster(pmShape.ShapeType);
			if (master != null)
			{
				// The shape is dropped at the page origin. Any placement is left to the update
				// calls at the end of this method.
				Shape visShape = visPage.Drop(master, 0, 0);
				visShape.Text = pmShape.Element.GetName();
				ShapeUpdater.UpdateCustomProperty(visShape, "Prop.data", pmShape.Element.GetId());

				pmShape.Shape = visShape;
				// Fetches the shape's GUID, creating one if it has none, so the model keeps an
				// identifier for the Visio shape.
				pmShape.ShapeId = visShape.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID);
				pmShape.Element.Shapes.Add(visShape);

				if ((pmShape is PMShapeSwimlane))
				{
					// The boolean is stored as 1 or 0 in an integer custom property.
					ShapeUpdater.UpdateIntCustomProperty(visShape, "Prop.horizontalDescription", 
																((PMShapeSwimlane)pmShape).HorizontalDescription ? 1 : 0);	
				}

				if (pmShape is PMShape2D)
				{
					UpdatePmShape2D((PMShape2D)pmShape);
				}
				else if (pmShape is PMShape1D)
				{
					UpdatePmShape1D((PMShape1D)pmShape);
				}
			}
		}

		private void UpdatePmShape2D(PMShape2D pmShape2D)
		{
			visioShapeUpdater.UpdateVisioShape(pmShape2D, false);
			if (pmShape2D.Element is BPMNSubProcess)
			{
				ShapeUpdater.UpdateCustomProperty((Shape)pmShape2D.Shape, "Prop.logicalId", 
					((BPMNSubProcess)pmShape2D.Element).LogicalSheetId);
			}
		}

		private void UpdatePmShape1D(PMShape1D pmShape1D)
		{
			visioShapeUpdater.UpdateVisioShape(pmShape1D);
		}

		private Master GetMaster(int masterShapeIndex)
		{
			// Master indexes are 1-based. With 5 masters, for example, index 0 or 6 returns null,
			// and the shape is then skipped without error.
			if ( stencil != null && masterShapeIndex <= stencil.Masters.Count && masterShapeIndex >= 1)
				return stencil.Masters[masterShapeIndex];

			return null;
		}

		/// <summary>
		/// Imports one shape per call. It returns false once the sorted list is exhausted or holds
		/// a null entry, and jobsExecuted still rises for a shape that had no master.
		/// </summary>
		public bool Next()
		{
			if ( enumerator == null || ! enumerator.MoveNext() )
				return false;

			currentPmShape = (PMShape)enumerator.Current;

			if (currentPmShape == null)
				return false;

			ImportPmShape(currentPmShape);
			jobsExecuted ++;
			return true;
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
				// This stays empty until the first Next call sets the current shape.
				return (currentPmShape == null) ? "" : currentPmShape.Element.DisplayText;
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
				// Captions come from localized resources, so their text depends on the current
				// language.
				return CoreResourceHelper.Instance.GetStringValue("pm.import.pageshape.progress.form.label.currentjob");
			}
		}

		public string Statistic1Caption
		{
			get 
			{
				return CoreResourceHelper.Instance.GetStringValue("pm.import.pageshape.progress.form.label.statistic1");
			}
		}

		public string Statistic2Caption
		{
			get 
			{
				return CoreResourceHelper.Instance.GetStringValue("pm.import.pageshape.progress.form.label.statistic2");
			}
		}
	}
}
