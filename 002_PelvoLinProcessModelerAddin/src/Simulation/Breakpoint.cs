namespace PelvoLin.ProcessModeler.Addin.Simulation
{
	using System;
	using System.Windows.Forms;
	using Microsoft.Office.Interop.Visio;
	using PelvoLin.ProcessModeler.Core.ObjectModel;
	using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
	using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
	using PelvoLin.ProcessModeler.Core.Util;

	/// <summary>
	/// Keeps track of flowobjects for which the simulation has to break when
	/// the activity is started.
	/// </summary>
	public class Breakpoint
	{
		#region Shape Name Constants

		public const string SHAPE_NAME_BREAKPOINT = "SimulationBreakpoint";

		#endregion

		#region Private Members

		private BPMNFlowObject flowObject;
		private bool enabled = true;
		private System.Collections.Hashtable breakpointShapes = new System.Collections.Hashtable();

		#endregion

		#region Constructors

		public Breakpoint(BPMNFlowObject flowObject)
		{
			this.flowObject = flowObject;
			CreateShapes();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Add a breakpoint shape for every shape of the flowobject.
		/// </summary>
		private void CreateShapes()
		{
			foreach (PMShape pmShape in this.flowObject.PMShapes)
			{
				// Only 2D shapes get a dot. The key check stops a shape from getting a second dot
				// if it is listed more than once.
				if (pmShape is PMShape2D && !breakpointShapes.Contains(pmShape))
				{
					breakpointShapes.Add(pmShape, new BreakpointShape((PMShape2D) pmShape));
				}
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Remove the shape.
		/// </summary>
		public void RemoveShapes()
		{
			// Deletes the dots from the drawing and then forgets them. Enabled keeps its current
			// value.
			foreach (BreakpointShape breakpointShape in this.breakpointShapes.Values)
			{
				breakpointShape.Shape.Delete();
			}

			breakpointShapes.Clear();
		}

		/// <summary>
		/// Enables (or disables) the shape.
		/// </summary>
		/// <param name="enable">True if you want to enable the shape.</param>
		private void EnableShapes(bool enable)
		{
			foreach (BreakpointShape breakpointShape in this.breakpointShapes.Values)
			{
				breakpointShape.EnableShape(enable);
			}
		}

		/// <summary>
		/// Check if this breakpoint contains a breakpoint shape as known
		/// </summary>
		/// <param name="shape">Shape Possible breakpoint shape.</param>
		/// <returns>True if the Shape is one of the internal breakpoint shapes, false if it does not have an internal shape.</returns>
		public bool Contains(Shape shape)
		{
			foreach (BreakpointShape breakpointShape in this.breakpointShapes.Values)
			{
				// This compares COM references. The result is true only for the dots this
				// breakpoint created itself.
				if (breakpointShape.Shape == shape)
				{
					return true;
				}
			}

			return false;
		}

		#endregion

		#region Properties

		public BPMNFlowObject FlowObject
		{
			get { return this.flowObject; }
		}

		public bool Enabled
		{
			get { return this.enabled; }
			set
			{
				// Recolours the dots only when the value actually changes, so setting the same
				// value again does not touch Visio.
				if (this.enabled != value)
				{
					EnableShapes(value);
					this.enabled = value;
				}
			}
		}

		#endregion

		#region Private Class BreakpointShape

		/// <summary>
		/// Encapsulated private Breakpoint Shape.
		/// </summary>
		private class BreakpointShape
		{
			#region Colors

			private const string COLOR_ENABLED = "RGB(245,160,35)";
			private const string COLOR_DISABLED = "RGB(192,192,192)";
			#endregion

			#region Private Members

			private PMShape2D pmShape2D;
			private Shape shape;

			#endregion

			#region Constructor

			public BreakpointShape(PMShape2D pmShape2D)
			{
				this.pmShape2D = pmShape2D;
				this.CreateBreakpointShape((Shape)pmShape2D.Shape);
			}

			#endregion

			#region Properties

			public Shape Shape
			{
				get { return this.shape; }
			}

			#endregion

			#region Public Methods

			/// <summary>
			/// Set the status of the breakpoint shape to enabled or to disabled.
			/// </summary>
			/// <param name="enabled">True if you want to enable the shape.</param>
			public void EnableShape(bool enabled)
			{
				// The fill is changed only when CheckShape accepts the dot, so a dot that no
				// longer passes is skipped without an error.
				if (ShapeHelper.Instance.CheckShape(this.shape))
				{
					ShapeUpdater.UpdateCustomPropertyWithoutQuotes(this.shape, "FillBkgnd", enabled ? BreakpointShape.COLOR_ENABLED : BreakpointShape.COLOR_DISABLED);
				}
			}

			#endregion

			#region Private Methods

			/// <summary>
			/// Create an ellipse as breakpoint shape at the element Shape.
			/// </summary>
			/// <param name="elementShape">Element Shape Visio shape.</param>
			private void CreateBreakpointShape(Shape elementShape)
			{
				// The oval is drawn with zero size. Its position and size come from the formulas
				// set below.
				this.shape = elementShape.DrawOval(0, 0, 0, 0);

				// Section, row, cell for each formula below.
				short[] Cells =
					{
						1, 1, 0,
						1, 1, 1,
						1, 1, 2,
						1, 1, 3,
						1, 2, 2,
						1, 2, 0,
						1, 2, 1,
						1, 3, 0,
						1, 3, 1,
						1, 3, 2,
						1, 17, 9,
						1, 15, 13,
						1, 15, 15,
						1, 15, 12,
						1, 15, 11
					};

				// Each formula is paired, in order, with one section/row/cell triple in Cells.
				// Both arrays must keep the same order and the same count of 15.
				object[] Formulas =
					{
						CalculatePinX(elementShape), CalculatePinY(elementShape), "3.0mm", "3.0mm", "1", "0.24pt", "RGB(128,128,128)", "RGB(255,255,255)", COLOR_ENABLED, "39", "8", "1", "1", "1", "1"
					};

				// Universal syntax lets the formula strings, including "mm" units and RGB(), be
				// understood the same way whatever the Visio UI language is.
				this.shape.SetFormulas(ref Cells, ref Formulas, (short)VisGetSetArgs.visSetUniversalSyntax);
				// NameU marks the dot as a breakpoint shape, so code that looks for
				// SHAPE_NAME_BREAKPOINT can find it.
				this.shape.NameU = Breakpoint.SHAPE_NAME_BREAKPOINT;
				BreakpointLayer.Instance.AddShape(elementShape.ContainingPage, this.shape);
			}

			/// <summary>
			/// Calculate the X value of the pin of the breakpoint shape.
			/// </summary>
			/// <param name="elementShape">Element Shape Parent shape to use when calculating X offset.</param>
			/// <returns>X value of the breakpoint pin.</returns>
			private string CalculatePinX(Shape elementShape)
			{
				// Events and gateways use fixed offsets. Other elements use a formula that places
				// the dot 2.5mm in from the right edge and follows the shape when it is resized.
				if (this.pmShape2D.Element is BPMNEvent)
				{
					return "3.0mm";
				}
				if (this.pmShape2D.Element is BPMNGateway)
				{
					return "7.5mm";
				}

				return elementShape.NameID + "!Width*1-2.5mm";
			}

			/// <summary>
			/// Calculate the Y value of the pin of the breakpoint shape.
			/// </summary>
			/// <param name="elementShape">Element Shape Parent shape to use when calculating Y offset.</param>
			/// <returns>Y value of the breakpoint pin.</returns>
			private string CalculatePinY(Shape elementShape)
			{
				if (this.pmShape2D.Element is BPMNEvent)
				{
					return "3.0mm";
				}
				if (this.pmShape2D.Element is BPMNGateway)
				{
					return "3.0mm";
				}

				// The formula refers to the element by NameID. For a parent with NameID "Sheet.5"
				// it reads "Sheet.5!Height*1-2.5mm", so the dot stays 2.5mm below the top edge.
				return elementShape.NameID + "!Height*1-2.5mm";
			}
			#endregion
		}

		#endregion
	}
}
