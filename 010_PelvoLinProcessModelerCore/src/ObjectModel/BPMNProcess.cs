/*
 * Keeps a process's graphical elements in a GraphicalElements collection that is created with the
 * process as its owner. The list, count, add, remove, flow-object test, child-inclusive and
 * control-flow-sorted queries are all passed on to that collection. The pool is linked from inside
 * the assembly through SetPool. An unnamed process shows its pool's name, and a process without
 * its own element model uses the pool's model.
 */
using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>A process: the flow objects, connecting objects and artifacts of a pool.</summary>
	public class BPMNProcess : BPMNElement, IBPMNGraphicalElementsCollection
	{
		private GraphicalElements graphicalElements;
		private BPMNPool pool;

		public BPMNProcess() : base("Process")
		{
			graphicalElements = new GraphicalElements(this);
		}

		/// <summary>The pool whose process this is; null while no pool has it.</summary>
		public BPMNPool Pool
		{
			get { return pool; }
		}

		internal void SetPool(BPMNPool pool)
		{
			this.pool = pool;
		}

		/// <summary>The name of the process, or of its pool when the process is unnamed.</summary>
		public string ProcessOrPoolName
		{
			// An unnamed process that has no pool still shows its own DisplayText, so this never
			// yields null just because the pool is missing.
			get { return IsUnnamed() && pool != null ? pool.DisplayText : DisplayText; }
		}

		public override BPMNElementModel ElementModel
		{
			// The process's own model wins; with neither an own model nor a pool the result is
			// null.
			get { return base.ElementModel ?? (pool != null ? pool.ElementModel : null); }
		}

		public ArrayList GetGraphicalElements()
		{
			return graphicalElements.List;
		}

		public int GraphicalElementsCount
		{
			get { return graphicalElements.List.Count; }
		}

		public void AddGraphicalElement(BPMNElement element)
		{
			graphicalElements.Add(element);
		}

		public void RemoveGraphicalElement(BPMNElement element)
		{
			graphicalElements.Remove(element);
		}

		public bool ContainsFlowObjects()
		{
			return graphicalElements.ContainsFlowObjects();
		}

		public ArrayList GetGraphicalElementsIncludingChilds()
		{
			return graphicalElements.IncludingChilds();
		}

		public ArrayList GetGraphicalElementsSortedByControlFlow()
		{
			return graphicalElements.SortedByControlFlow();
		}

		internal override ArrayList GetDependentElements()
		{
			ArrayList result = base.GetDependentElements();
			// The graphical elements come after the base's dependents, and any already listed is
			// skipped, so each element appears once.
			foreach (BPMNElement element in graphicalElements.List)
				if (!result.Contains(element))
					result.Add(element);
			return result;
		}

		internal override void Detach()
		{
			base.Detach();
			// The check keeps Detach from removing a different process that the pool holds by now.
			if (pool != null && pool.GetProcess() == this)
				pool.RemoveProcess();
		}
	}
}
