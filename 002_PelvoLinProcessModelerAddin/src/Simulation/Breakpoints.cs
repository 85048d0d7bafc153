using System;
using System.Collections;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

using Visio = Microsoft.Office.Interop.Visio;

namespace PelvoLin.ProcessModeler.Addin.Simulation
{
	/// <summary>
	/// Summary description for Breakpoints.
	/// </summary>
	public class Breakpoints
	{
		/// <summary>
		/// Maps a flow object id (the string from GetId) to its Breakpoint, so there is at most one
		/// breakpoint per id.
		/// </summary>
		private Hashtable breakpoints = new Hashtable();
        /// <summary>
        /// Holds the visible visio document
        /// </summary>
        private VisibleVisioDocument visibleVisioDocument;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="visibleVisioDocument">Reference to the VisibleVisioDocument</param>
        public Breakpoints(VisibleVisioDocument visibleVisioDocument)
        {
            this.visibleVisioDocument = visibleVisioDocument;
        }

        /// <summary>
        /// Add a breakpoint
        /// </summary>
        /// <param name="flowObject">The BPMNFlowObject of the breakpoint</param>
        public void AddBreakpoint(BPMNFlowObject flowObject)
        {
            this.AddBreakpoint(flowObject, false);
        }

		/// <summary>
		/// Add a breakpoint
		/// </summary>
        /// <param name="flowObject">The BPMNFlowObject of the breakpoint</param>
        /// <param name="selectShape">If true selects the Flow Object</param>
        public void AddBreakpoint(BPMNFlowObject flowObject, bool selectShape)
        {
            // A null flow object or an id that already has a breakpoint is ignored. Without the
            // HasBreakpoint check, Hashtable.Add would throw on the duplicate key.
            if (flowObject != null && !HasBreakpoint(flowObject.GetId()))
            {
                this.breakpoints.Add(flowObject.GetId(), new Breakpoint(flowObject));
                if (selectShape)
                {
                    // Only the first shape of the flow object is selected.
                    this.visibleVisioDocument.VisioDocumentHelper.SelectShape((Visio.Shape)flowObject.Shapes[0], true);
                }
            }
        }
        
		/// <summary>
		/// Remove breakpoint
		/// </summary>
		/// <param name="id"></param>
		public void RemoveBreakpoint(string id)
		{
            if (HasBreakpoint(id))
			{
                // The shapes are removed while the Breakpoint can still be looked up, before its
                // entry is dropped.
                this.GetBreakpoint(id).RemoveShapes();
                this.breakpoints.Remove(id);
			}
		}

        /// <summary>
        /// Clear breakpoints
        /// </summary>
		public void Clear()
		{
            foreach (Breakpoint breakpoint in this.breakpoints.Values)
			{
				breakpoint.RemoveShapes();
			}
			// The table is cleared after the loop, because changing a Hashtable while enumerating
			// its Values throws.
			breakpoints.Clear();

            // Delete all breakpoint layers
            BreakpointLayer.Instance.DeleteLayersOfAllPages(this.visibleVisioDocument.Document.Pages);

            // Search for shapes without connection to BPMN Object and delete them
            // (e.g. removing Activity removes breakpoint layer and thus removes this shape)
            ArrayList shapesToDelete = new ArrayList();
            foreach (PMPage page in this.visibleVisioDocument.PMDrawing.PMPages)
            {
                foreach (PMShape pmShape in page.PMShapes)
                {
                    // The sub-shapes of every shape on every page are checked, including shapes no
                    // longer tracked in the table.
                    foreach (Visio.Shape shape in ((Visio.Shape)pmShape.Shape).Shapes)
                    {
                        if (shape.NameU == "SimulationBreakpoint")
                        {
                            shapesToDelete.Add(shape);
                        }
                    }
                }
            }
            // Deleting runs in a separate pass so that no Shapes collection changes while it is
            // being enumerated.
            foreach (Visio.Shape shape in shapesToDelete)
            {
                shape.Delete();
            }
        }

		/// <summary>
		/// Has id a breakpoint?
		/// </summary>
		/// <param name="id"></param>
		/// <returns>true or false</returns>
		public bool HasBreakpoint(string id)
		{
			return breakpoints.Contains(id);
		}

		/// <summary>
		/// Has breakpoint and is it enabled (on)?
		/// </summary>
		/// <param name="id"></param>
		/// <returns>true or false</returns>
		public bool HasEnabledBreakpoint(string id)
		{
			// An unknown id gives false rather than an exception.
			return HasBreakpoint(id) &&
				GetBreakpoint(id).Enabled;
		}

		/// <summary>
		/// Get breakpoint with BPMNObject id
		/// </summary>
		/// <param name="id">BPMNObject id</param>
		/// <returns>Breakpoint with the BPMNObject id</returns>
		public Breakpoint GetBreakpoint(string id)
		{
			// The Hashtable indexer gives null for an unknown id.
			return (Breakpoint)this.breakpoints[id];
		}

		/// <summary>
		/// Get list of Breakpoint
		/// </summary>
		/// <returns></returns>
		public ICollection GetBreakpoints()
		{
			// This is a live view of the table. Adding or removing a breakpoint while a caller
			// enumerates it makes the enumeration throw.
			return this.breakpoints.Values;
		}
	}
}
