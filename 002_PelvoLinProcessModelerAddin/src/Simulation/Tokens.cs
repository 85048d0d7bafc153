using System;
using System.Collections;

using PelvoLin.ProcessModeler.Core.Simulation;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using Visio = Microsoft.Office.Interop.Visio;

namespace PelvoLin.ProcessModeler.Addin.Simulation
{
	/// <summary>
	/// Contains the Tokens and performs operations on all Tokens.
	/// </summary>
	public class Tokens
	{
    #region Private Fields

		private VisibleVisioDocument visibleVisioDocument;
		private Hashtable tokens = new Hashtable();

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="Tokens"/> class.
    /// </summary>
    /// <param name="visibleVisioDocument">The PM Drawing World instance.</param>
		public Tokens(VisibleVisioDocument visibleVisioDocument)
		{
			this.visibleVisioDocument = visibleVisioDocument;
		}

    /// <summary>
    /// Enters the specified simulation token.
    /// </summary>
    /// <param name="simulationToken">The simulation token.</param>
    /// <param name="flowObject">The flow object.</param>
    /// <param name="visible">if set to <c>true</c> [visible].</param>
		public void Enter(SimulationToken simulationToken, BPMNFlowObject flowObject, bool visible)
		{
			// One Token per simulation token: a repeat entry moves the existing marker instead of
			// adding a second one, and Hashtable.Add would throw on a duplicate key.
			if(tokens.Contains(simulationToken))
			{
				((Token) tokens[simulationToken]).Enter(flowObject, visible);
			}
			else
			{
				tokens.Add(simulationToken, new Token(flowObject, simulationToken.Label, visible));
			}		
		}

    /// <summary>
    /// Removes the specified simulation token.
    /// </summary>
    /// <param name="simulationToken">The simulation token.</param>
		public void Remove(SimulationToken simulationToken)
		{
			// Unknown tokens are ignored, so removing twice does nothing.
			if(tokens.Contains(simulationToken))
			{
				((Token) tokens[simulationToken]).RemoveShapes();
				tokens.Remove(simulationToken);
			}
		}

    /// <summary>
    /// Clears this instance.
    /// </summary>
		public void Clear()
		{
			RemoveAll();

			// Marker layers are dropped from every page after the tracked tokens are removed, so
			// markers left from an earlier run are cleared too.
			TokenLayer.Instance.DeleteLayersOfAllPages(((Visio.IVDocument)visibleVisioDocument.Document).Pages);

			// Shapes are gathered first and deleted in a second pass, because deleting while the
			// Visio Shapes collection is being enumerated would disturb that enumeration.
			ArrayList tokenShapes = new ArrayList();
			// suche alle Token-Shapes in der Grafik und lösche sie
			foreach (PMPage page in visibleVisioDocument.PMDrawing.PMPages)
			{
				foreach (PMShape pmShape in page.PMShapes)
				{
					foreach (Visio.Shape shape in ((Visio.IVShape) pmShape.Shape).Shapes)
					{
						// Token markers are recognised only by their universal names, so any
						// sub-shape named "SimulationToken" or "SimulationTokenLabel" is deleted,
						// even one no Token in this instance owns.
						if (shape.NameU == "SimulationToken" || shape.NameU == "SimulationTokenLabel")
						{
							tokenShapes.Add(shape);
						}
					}
				}
			}

			foreach (Visio.Shape shape in tokenShapes)
			{
				shape.Delete();
			}
		}

    /// <summary>
    /// Updates the specified visible.
    /// </summary>
    /// <param name="visible">if set to <c>true</c> [visible].</param>
		public void Update(bool visible)
		{
			foreach (Token token in tokens.Values)
			{
				token.Update(visible);
			}
		}

    /// <summary>
    /// Activity Shapes will be removed.
    /// </summary>
    /// <param name="pmShape">The pm shape.</param>
		public void ShapeRemoved(PMShape pmShape)
		{
			foreach (Token token in tokens.Values)
			{
				token.ShapeRemoved(pmShape);
			}
		}

		/// <summary>
		/// Remove all tokens.
		/// </summary>
		public void RemoveAll()
		{
			foreach (Token token in tokens.Values)
			{
				token.RemoveShapes();
			}
			// The table is cleared only after the loop, since changing a Hashtable during
			// enumeration of its Values throws.
			tokens.Clear();
		}
	}
}
