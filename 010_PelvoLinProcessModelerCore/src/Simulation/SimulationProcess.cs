using System;
using System.Collections;
using System.Collections.Generic;
using PelvoLin.ProcessModeler.Core.Input;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.Output;

namespace PelvoLin.ProcessModeler.Core.Simulation
{
	/// <summary>
	/// The process a simulation runs: a copy of the diagram (written to and read back from the
	/// simple XML, so every element keeps its id) and in it the process to simulate. The copy
	/// may take external KPI values and be changed by the run without touching the drawing; the
	/// original elements and their shapes are found by id.
	/// </summary>
	public class SimulationProcess
	{
		private BPMNDiagram originalDiagram;
		private BPMNDiagram simulationDiagram;
		private BPMNProcess cloneProcess;

		public SimulationProcess(BPMNDiagram diagram, string processId)
		{
			originalDiagram = diagram;
			SimpleXmlOutput output = new SimpleXmlOutput();
			simulationDiagram = new SimpleXmlInput().GetBPMNDiagram(output.GetXmlDiagramNode(diagram, true, true).OuterXml);
			BPMNElement process = simulationDiagram.ElementModel.GetElementById(processId);
			cloneProcess = process as BPMNProcess;
			if (cloneProcess == null && simulationDiagram.GetInvisiblePool() != null)
			{
				cloneProcess = simulationDiagram.GetInvisiblePool().GetProcess();
			}
		}

		/// <summary>
		/// The copy of the diagram.
		/// </summary>
		public BPMNDiagram SimulationDiagram
		{
			get { return simulationDiagram; }
		}

		/// <summary>
		/// The process to simulate, in the copy.
		/// </summary>
		public BPMNProcess CloneProcess
		{
			get { return cloneProcess; }
		}

		/// <summary>
		/// The elements of the simulated process in the copy, with those inside its sub-processes
		/// when recursive is set.
		/// </summary>
		public ArrayList GetCloneSimulationElements(bool recursive)
		{
			if (cloneProcess == null)
			{
				return new ArrayList();
			}
			return recursive ? new ArrayList(cloneProcess.GetGraphicalElementsIncludingChilds()) : new ArrayList(cloneProcess.GetGraphicalElements());
		}

		/// <summary>
		/// The element of the drawing that the element of the copy stands for; null if it has
		/// none (any more).
		/// </summary>
		public BPMNElement GetOriginalElementOfClone(BPMNElement clone)
		{
			if (clone == null)
			{
				return null;
			}
			return originalDiagram.ElementModel.GetElementById(clone.GetId());
		}

		/// <summary>
		/// The drawing's shapes of the original of an element of the copy.
		/// </summary>
		public IList GetOriginalShapesOfClone(BPMNElement clone)
		{
			BPMNElement original = GetOriginalElementOfClone(clone);
			return original == null ? new ArrayList() : original.Shapes;
		}

		public List<PMShape> GetOriginalPMShapesOfClone(BPMNElement clone)
		{
			List<PMShape> shapes = new List<PMShape>();
			BPMNElement original = GetOriginalElementOfClone(clone);
			if (original != null)
			{
				foreach (PMShape pmShape in original.PMShapes)
				{
					shapes.Add(pmShape);
				}
			}
			return shapes;
		}
	}
}
