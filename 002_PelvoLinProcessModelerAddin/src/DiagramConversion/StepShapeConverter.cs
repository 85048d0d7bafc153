using System;
using System.Collections;
using Visio = Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Core.Util;


namespace PelvoLin.ProcessModeler.Addin.DiagramConversion {

	public class StepShapeConverter : IJobExecutor {

		/// <summary>
		/// All shapes are stored in collection
		/// </summary>
		private   ArrayList   shapes    = new System.Collections.ArrayList();

		/// <summary>
		/// Iterator
		/// </summary>
		private   IEnumerator enumerator;

		/// <summary>
		/// Total number of jobs
		/// </summary>
		private   int         jobsTotal;

		/// <summary>
		/// Number of executed jobs
		/// </summary>
		private   int         jobsExecuted;

		/// <summary>
		/// Converter refference
		/// </summary>
		private   DiagramConverter converter;

		public StepShapeConverter()	{}
	

		/// <summary>
		/// Setter for converter
		/// </summary>
		public DiagramConverter Converter {
			set { this.converter = value; }
		}

		/// <summary>
		/// Adds shape to list of shapes waiting for modelling.
		/// </summary>
		public void AddShapeToConvert(Visio.Shape shape) {
			shapes.Add(shape);
			// A fresh enumerator is taken after every add because ArrayList enumerators fail once
			// the list changes; this also restarts iteration from the first shape, so shapes
			// should all be added before Next is called.
			this.enumerator  = shapes.GetEnumerator();
			jobsTotal++;
		}


		/// <summary>
		/// Modells next shape
		/// </summary>
		public bool Next() {
			// Nothing was added yet, so there is no job to run.
			if (this.enumerator == null)
				return false;

			// if there is more shapes
			if (this.enumerator.MoveNext()) {
				
				Visio.Shape shape = (Visio.Shape)this.enumerator.Current;
				
				// checking if valid reference
				if (shape != null) {
					// The converter must be set through the Converter property before the first
					// Next, or this throws.
					converter.ConvertShape(shape);
					
					jobsExecuted++;

					return true;
				}

			}

			// A null entry stops the run early, even if shapes follow it in the list.
			return false;
		}


		/// <summary>
		/// Returns total number of job.
		/// </summary>
		public int Count {
			get {
				return jobsTotal;
			}
		}
		

		/// <summary>
		/// Returns name of the conversion.
		/// </summary>
		public string JobInfo {
			get {
				try {
					// Before the first Next, or after the last, Current throws; the catch turns
					// that into an empty job name.
					Visio.Shape shape = ((Visio.Shape) this.enumerator.Current);
					
					if (shape != null) {
						
						// Line breaks become spaces and the object replacement character (0xfffc)
						// is dropped so the text fits one label line.
						string shapeName = shape.Text.Replace("\r\n"," ").Replace(System.Convert.ToChar(0xfffc).ToString(), "");
						
						if (shapeName != null  &&  !shapeName.Equals(""))
							return shapeName;

						// Shapes with no visible text are shown by their GUID, created if the
						// shape has none yet.
						return (shape.get_UniqueID((short)Visio.VisUniqueIDArgs.visGetOrMakeGUID));
					}
				}
				catch {}

				return "";
			}
		}

		/// <summary>
		/// Returns number of conversions done so far.
		/// </summary>
		public string Statistic1 {
			get {
				return jobsExecuted.ToString();
			}
		}

		/// <summary>
		/// Returns total number of job
		/// </summary>
		public string Statistic2 {
			get {
				return jobsTotal.ToString();
			}
		}

		/// <summary>
		/// Returns localized caption for description of current job
		/// </summary>
		public string JobInfoCaption {
			get {
				return CoreResourceHelper.Instance.GetStringValue("pm.diagramconversion.progress.form.label.currentjob") ;
			}
		}

		/// <summary>
		/// Returns localized caption for description of first statistic
		/// </summary>
		public string Statistic1Caption {
			get {
				return CoreResourceHelper.Instance.GetStringValue("pm.diagramconversion.progress.form.label.statistic1") ;
			}
		}
	
		/// <summary>
		/// Returns localized caption for description of second statistic
		/// </summary>
		public string Statistic2Caption {
			get {
				return CoreResourceHelper.Instance.GetStringValue("pm.diagramconversion.progress.form.label.statistic2") ;
			}
		}

	}
}
