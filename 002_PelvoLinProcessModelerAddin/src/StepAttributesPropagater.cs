using System.Collections;

using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Core.ObjectModel;

using Visio = Microsoft.Office.Interop.Visio;

namespace PelvoLin.ProcessModeler.Addin
{
	/// <summary>
	/// Execution logic of propagate attributes operation
	/// </summary>
	public class StepAttributesPropagater : IJobExecutor
	{
		private VisioDocument visioDocument;
		private bool force;
		private IEnumerator enumerator;
		private int jobsTotal;
		private int jobsExecuted;
		private ArrayList shapes = new ArrayList();

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="visioDocument">Source visio document</param>
		/// <param name="force">Parameter</param>
		public StepAttributesPropagater(VisioDocument visioDocument, bool force)
		{
			this.visioDocument = visioDocument;
			this.force = force;
			// An empty list still needs a valid enumerator so Next returns false when nothing was
			// added.
			this.enumerator = shapes.GetEnumerator();
		}
		
		/// <summary>
		/// Add shape to list of items for propagate attributes operation
		/// </summary>
		/// <param name="shape">Shape</param>
		public void AddShapeToPropagate(Visio.Shape shape)
		{
			if (shape == null || 
				visioDocument == null || 
				visioDocument.ElementModel == null) 
				return;
			//check that this is BPMN object
			BPMNObject bpmnObject;
			// The page sheet stands for the whole diagram, so it maps to the document's Diagram
			// rather than to a model element.
			if (shape.ContainingPage.PageSheet == shape)
				bpmnObject = visioDocument.Diagram;
			else
				bpmnObject = visioDocument.ElementModel.GetElementByShapeId(shape.UniqueID[(short)Visio.VisUniqueIDArgs.visGetOrMakeGUID]);
			// Shapes that resolve to no process element are skipped and not counted in the total.
			if (bpmnObject == null) 
				return;
			//add item
			shapes.Add(shape);
			// ArrayList enumerators are invalidated by Add, so a fresh enumerator is taken after
			// each addition. Adding shapes after Next has started restarts iteration from the
			// first shape.
			enumerator = shapes.GetEnumerator();
			jobsTotal++;
		}

		/// <summary>
		/// go to next item
		/// </summary>
		/// <returns>true in case of success otherwise false</returns>
		public bool Next()
		{
			// Returns false once the list is exhausted, which ends the job; a null entry also ends
			// it early.
			if (enumerator.MoveNext())
			{
				Visio.Shape shape = (Visio.Shape)enumerator.Current;
				if (shape != null)
				{
					visioDocument.ShapeUpdater.PropagateAttributes(shape, force);
					// Counted only after PropagateAttributes returns, so a throwing shape is not
					// counted as executed.
					jobsExecuted++;
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Total quantity job units
		/// </summary>
		public int Count 
		{
			get {return jobsTotal;}
		}
		
		/// <summary>
		/// Job unit name 
		/// </summary>
		public string JobInfo 
		{
			get 
			{
				try
				{
					// Before the first Next or after the last, Current throws; the catch turns
					// that into an empty name.
					Visio.Shape shape = (Visio.Shape)enumerator.Current;
					if (shape != null)
					{
						BPMNObject bpmnObject;
						if (shape.ContainingPage.PageSheet == shape)
							bpmnObject = visioDocument.Diagram;
						else
							bpmnObject = visioDocument.ElementModel.GetElementByShapeId(shape.UniqueID[(short)Visio.VisUniqueIDArgs.visGetOrMakeGUID]);
						if (bpmnObject != null)
							return bpmnObject.DisplayText;
					}
				}
				catch{}   
				return "";
			}
		}
		
		/// <summary>
		/// Statistic column: executed job units
		/// </summary>
		public string Statistic1  
		{
			get {return jobsExecuted.ToString();}
		}
		
		/// <summary>
		/// Statistic column: total job units
		/// </summary>
		public string Statistic2 
		{
			get {return jobsTotal.ToString();}
		}
		
		/// <summary>
		/// Current job label
		/// </summary>
		public string JobInfoCaption 
		{
			get {return CoreResourceHelper.Instance.GetStringValue("pm.propagateattributes.progress.form.label.currentjob");}
		}
		
		/// <summary>
		/// First statistic label
		/// </summary>
		public string Statistic1Caption  
		{
			get {return CoreResourceHelper.Instance.GetStringValue("pm.propagateattributes.progress.form.label.statistic1");}
		}
		
		/// <summary>
		/// Second statistic label
		/// </summary>
		public string Statistic2Caption  
		{
			get {return CoreResourceHelper.Instance.GetStringValue("pm.propagateattributes.progress.form.label.statistic2");}
		}

	}
}
