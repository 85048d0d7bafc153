/*
 * Builds and keeps one flow analysis per diagram of a package, which the exporters then work from.
 * The constructor first lets an optional reference loader import into this manager. It then
 * analyses the structure of each diagram over its pools, stores each analyser keyed by its
 * diagram, and folds every result into one success flag. Later lookups map an element to its
 * diagram's registry or gather the processes of all analysers.
 */
using System;
using System.Collections.Generic;

using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using System.Collections;

namespace PelvoLin.ProcessModeler.Interchange
{
	public abstract class ImplementationManager
	{
		private ImplementationPackage implementationPackage;
		private ImplementationTechnologie implementationTechnologie;
		private bool includeEmptyPools = false;
		private ImplementationCollection implementationCollection;
		private ArrayList externalImplementations = new ArrayList();
		/// <summary>
		/// Keyed by diagram; Hashtable.Add throws on a duplicate key, so each diagram of the
		/// package must be distinct.
		/// </summary>
		private Hashtable diagramFlowAnalysers = new Hashtable();
		/// <summary>
		/// Starts true and is ANDed with each result, so one failed diagram leaves it false.
		/// </summary>
		private bool successfulAnalyses = true;

		public ImplementationManager(ImplementationPackage implementationPackage, ImplementationTechnologie implementationTechnologie, bool includeEmptyPools, ImplementationCollection implementationCollection, IReferenceLoader referenceLoader)
		{
			this.implementationPackage = implementationPackage;
			this.implementationTechnologie = implementationTechnologie;
			this.includeEmptyPools = includeEmptyPools;
			this.implementationCollection = implementationCollection;

			// load referenced implementations
			if (referenceLoader != null)
				referenceLoader.ImportReferences(this);

			// start analysing the flow of the diagrams
			foreach (BPMNDiagram bpmnDiagram in implementationPackage.Diagrams)
			{
				FlowAnalyser flowAnalyser = new FlowAnalyser();
                                // The non-short-circuit &= means every diagram is still analysed
                                // after one fails.
                                successfulAnalyses &= flowAnalyser.StructureAnalysis(bpmnDiagram.ElementModel,this.implementationPackage.GetPools(bpmnDiagram, this.includeEmptyPools), bpmnDiagram.GetName());
                                diagramFlowAnalysers.Add(bpmnDiagram, flowAnalyser);
			}
		}

		public ImplementationPackage ImplementationPackage
		{
			get { return this.implementationPackage; }
		}

		public FARegistry GetFlowAnalyserRegistry(BPMNElement bpmnElement)
		{
			// Null for a null element or for one whose diagram was not analysed at construction.
			if (bpmnElement != null && diagramFlowAnalysers.Contains(bpmnElement.ElementModel.Diagram))
			{
				return ((FlowAnalyser)diagramFlowAnalysers[bpmnElement.ElementModel.Diagram]).Registry;
			}
			return null;
		}


		public ICollection GetProcesses()
		{
			ArrayList processes = new ArrayList();
			// Order follows Hashtable enumeration, not the diagram order of the package.
			foreach (FlowAnalyser flowAnalyser in diagramFlowAnalysers.Values)
			{
				processes.AddRange(flowAnalyser.Registry.GetProcesses());
			}
			return processes;
		}

		public bool SuccessfulAnalyses
		{
			get { return successfulAnalyses; }
		}

		public ImplementationCollection ImplementationCollection
		{
			get { return implementationCollection; }
		}

		public ImplementationTechnologie ImplementationTechnologie
		{
			get { return implementationTechnologie; }
		}

		public bool IncludeEmptyPools
		{
			get { return includeEmptyPools; }
		}


		public ArrayList ExternalImplementations
		{
			get { return externalImplementations; }
		}
	};
}
