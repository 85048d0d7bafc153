/*
 * Bundles one or more BPMN diagrams with a chosen subset of each diagram's pools, keyed by diagram
 * id, and answers queries over them. Both constructors pass through AddDiagramAndPools, which
 * creates a PackageDiagram for each new diagram id and merges pools into an existing one, skipping
 * pools whose id is already held. Pool queries read the nested PackageDiagram records, while
 * element queries walk every element of every stored diagram, not only those inside the chosen
 * pools.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Interchange {
	public class ImplementationPackage {
		#region Attributes

		private string id;

		private string name;

		private string description;

		private string author;

		private string version;

		private DateTime creation;

		private DateTime modified;

		/// <summary>
		/// Maps diagram id to PackageDiagram; Hashtable enumeration order is not insertion order,
		/// so Diagrams and GetPools return their items in no set order.
		/// </summary>
		private Hashtable packageDiagrams = new Hashtable();

		#endregion

		#region Operations

		/// <summary>
		/// Each key of bpmnDiagramPools must be a BPMNDiagram and each value an ArrayList of
		/// BPMNPool; the diagrams are stored as passed.
		/// </summary>
		public ImplementationPackage(string id, string name, string description, string author, string version, DateTime creation, DateTime modified, Hashtable bpmnDiagramPools) {
			this.id = id;
			this.name = name;
			this.description = description;
			this.author = author;
			this.version = version;
			this.creation = creation;
			this.modified = modified;

			foreach(DictionaryEntry entry in bpmnDiagramPools)
				AddDiagramAndPools((BPMNDiagram)entry.Key, (ArrayList)entry.Value);
		}

		public ImplementationPackage(BPMNDiagram bpmnDiagram, Hashtable bpmnPools) {
			// Metadata and pools are read from the value returned by Copy, and that value is what
			// gets stored, not the caller's diagram.
			BPMNDiagram internalCopy = bpmnDiagram.Copy();

			id = internalCopy.GetId();
			name = internalCopy.GetName();
			description = internalCopy.GetAttributeByName("Documentation").GetStringAttributeValue();
			author = internalCopy.GetAttributeByName("Author").GetStringAttributeValue();
			version = internalCopy.GetAttributeByName("Version").GetStringAttributeValue();
			creation = internalCopy.GetAttributeByName("CreationDate").GetDateAttributeValue();
			modified = internalCopy.GetAttributeByName("ModificationDate").GetDateAttributeValue();

			ArrayList al = new ArrayList();
			// Only the keys of bpmnPools are used, as pool ids; an element of the copied diagram
			// is kept when its id is one of those keys.
			foreach(BPMNElement element in internalCopy.ElementModel.Elements)
				if(bpmnPools.Contains(element.GetId()))
					al.Add(element);

			AddDiagramAndPools(internalCopy, al);
		}

		#endregion

        #region Accessors

		/// <summary>
		/// Calling this twice with the same diagram id keeps the first PackageDiagram and adds the
		/// new pools to it.
		/// </summary>
		private void AddDiagramAndPools(BPMNDiagram bpmnDiagram, ArrayList bpmnPools) {
			if(!packageDiagrams.Contains(bpmnDiagram.GetId()))
				packageDiagrams.Add(bpmnDiagram.GetId(), new PackageDiagram(bpmnDiagram));

			((PackageDiagram)packageDiagrams[bpmnDiagram.GetId()]).AddBpmnPools(bpmnPools);
		}

		public string Id
		{
			get { return id; }
		}

		public string Name
		{
			get
			{
				// The string properties return String.Empty instead of null when the source value
				// was missing.
				if (name != null)
					return name;
				return String.Empty;
			}
		}

		public string Description
		{
			get
			{
				if (description != null)
					return description;
				return String.Empty;
			}
		}

		public string Author
		{
			get
			{
				if (author != null)
					return author;
				return String.Empty;
			}
		}

		public string Version
		{
			get
			{
				if (version != null)
					return version;
				return String.Empty;
			}
		}

		public DateTime Creation
		{
			get { return creation; }
		}

		public DateTime Modified
		{
			get { return modified; }
		}

		/// <summary>
		/// Builds a new list on each read, so callers can change it without touching the package.
		/// </summary>
		public ICollection Diagrams
		{
			get
			{
				ArrayList bpmnDiagrams = new ArrayList();
				foreach(PackageDiagram packageDiagram in packageDiagrams.Values)
					bpmnDiagrams.Add(packageDiagram.BpmnDiagram);
				return bpmnDiagrams;
			}
		}

		public bool HasPools(bool includeEmptyPools)
		{
			return GetPools(includeEmptyPools).Count > 0;
		}

		/// <summary>
		/// With includeEmptyPools false, pools whose process has no flow objects are left out.
		/// </summary>
		public List<BPMNPool> GetPools(bool includeEmptyPools) {
			List<BPMNPool> l = new List<BPMNPool>();
			foreach(PackageDiagram packageDiagram in packageDiagrams.Values)
				l.AddRange(packageDiagram.GetBpmnPools(includeEmptyPools));
			return l;
		}

		public List<BPMNPool> GetPools(BPMNDiagram bpmnDiagram, bool includeEmptyPools) {
			// An unknown diagram id yields an empty list rather than null.
			return packageDiagrams.Contains(bpmnDiagram.GetId()) ?
				((PackageDiagram)packageDiagrams[bpmnDiagram.GetId()]).GetBpmnPools(includeEmptyPools) :
				new List<BPMNPool>();
		}

		public ICollection GetAllElements() {
			ArrayList bpmnElements = new ArrayList();
			foreach(BPMNDiagram bpmnDiagram in Diagrams)
				bpmnElements.AddRange(bpmnDiagram.ElementModel.Elements);
			return bpmnElements;
		}

		/// <summary>
		/// Linear search over all elements of all diagrams; returns the first id match, or null
		/// when nothing matches.
		/// </summary>
		public BPMNElement GetElementById(string id) {
			foreach(BPMNElement bpmnElement in GetAllElements())
				if(bpmnElement.GetId().Equals(id))
					return bpmnElement;
			return null;
		}

		public ArrayList GetRepositoryReferences(BPMNDiagram bpmnDiagram) {
			ArrayList bpmnRepositoryElements = new ArrayList();

			// Lookup is by diagram id, so the stored diagram's elements are scanned even when the
			// caller passes a different instance with the same id. Only tasks and subprocesses
			// that carry repository references, and whose pool belongs to this package, are
			// returned.
			if(packageDiagrams.Contains(bpmnDiagram.GetId())) {
				PackageDiagram packageDiagram = (PackageDiagram)packageDiagrams[bpmnDiagram.GetId()];

				foreach(BPMNElement bpmnElement in packageDiagram.BpmnDiagram.ElementModel.Elements)
					if(bpmnElement is BPMNTask && ((BPMNTask)bpmnElement).HasRepositoryTaskRef() && packageDiagram.ContainsPool(((BPMNTask)bpmnElement).GetPool()))
						bpmnRepositoryElements.Add(bpmnElement);
					else if(bpmnElement is BPMNSubProcess && ((BPMNSubProcess)bpmnElement).HasRepositoryProcessRef() && packageDiagram.ContainsPool(((BPMNSubProcess)bpmnElement).GetPool()))
						bpmnRepositoryElements.Add(bpmnElement);
			}

			return bpmnRepositoryElements;
		}
        #endregion

        /// <summary>
        /// Pairs one diagram with the package's pools in it, keyed by pool id so each pool is held
        /// once.
        /// </summary>
        private class PackageDiagram {
            #region Attributes

            private BPMNDiagram bpmnDiagram;

            private Hashtable bpmnPools = new Hashtable();

            #endregion

            #region Operations

            public PackageDiagram(BPMNDiagram bpmnDiagram) {
                this.bpmnDiagram = bpmnDiagram;
            }

            public void AddBpmnPools(ArrayList bpmnPools) {
                foreach(BPMNPool bpmnPool in bpmnPools)
                    AddBpmnPool(bpmnPool);
            }

            public void AddBpmnPool(BPMNPool bpmnPool) {
                if(!this.bpmnPools.Contains(bpmnPool.GetId()))
                    this.bpmnPools.Add(bpmnPool.GetId(), bpmnPool);
            }
            #endregion

            #region Accessors

            public BPMNDiagram BpmnDiagram {
                get { return bpmnDiagram; }
            }

            public List<BPMNPool> GetBpmnPools(bool includeEmptyPools) {
                List<BPMNPool> tempPools = new List<BPMNPool>();
                foreach(BPMNPool pool in bpmnPools.Values)
                    if(includeEmptyPools || pool.GetProcess().ContainsFlowObjects())
                        tempPools.Add(pool);
                return tempPools;
            }
            
            public bool ContainsPool(BPMNPool bpmnPool) {
                return bpmnPools.Contains(bpmnPool.GetId());
            }
            #endregion
        }
	}
}
