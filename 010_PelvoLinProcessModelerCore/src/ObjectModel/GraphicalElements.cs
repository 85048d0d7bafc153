using System;
using System.Collections;
using System.Collections.Generic;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>The list of graphical elements that a process or sub-process holds.</summary>
	internal class GraphicalElements
	{
		private IBPMNGraphicalElementsCollection owner;
		private ArrayList elements = new ArrayList();

		public GraphicalElements(IBPMNGraphicalElementsCollection owner)
		{
			this.owner = owner;
		}

		public ArrayList List
		{
			get { return elements; }
		}

		/// <summary>Adds the element; it leaves the collection that held it before.</summary>
		public void Add(BPMNElement element)
		{
			if (elements.Contains(element))
				return;
			if (element.GraphicalParent != null && element.GraphicalParent != owner)
				element.GraphicalParent.RemoveGraphicalElement(element);
			elements.Add(element);
			element.SetGraphicalParent(owner);
		}

		public void Remove(BPMNElement element)
		{
			if (!elements.Contains(element))
				return;
			elements.Remove(element);
			if (element.GraphicalParent == owner)
				element.SetGraphicalParent(null);
		}

		public void Clear()
		{
			foreach (BPMNElement element in new ArrayList(elements))
				Remove(element);
		}

		public bool ContainsFlowObjects()
		{
			foreach (object element in elements)
				if (element is BPMNFlowObject)
					return true;
			return false;
		}

		/// <summary>The elements and, for each sub-process among them, its elements (depth first).</summary>
		public ArrayList IncludingChilds()
		{
			ArrayList result = new ArrayList();
			foreach (BPMNElement element in elements)
			{
				result.Add(element);
				if (element is IBPMNGraphicalElementsCollection)
					foreach (object child in ((BPMNSubProcess)element).GetGraphicalElementsIncludingChilds())
						result.Add(child);
			}
			return result;
		}

		/// <summary>
		/// The flow objects in the order of the control flow: from the elements without incoming
		/// sequence flow (start events first) along the outgoing sequence flows, breadth first;
		/// elements not reached follow in their own order.
		/// </summary>
		public ArrayList SortedByControlFlow()
		{
			ArrayList result = new ArrayList();
			Queue<BPMNElement> queue = new Queue<BPMNElement>();
			foreach (BPMNElement element in elements)
				if (element is BPMNStartEvent)
					queue.Enqueue(element);
			foreach (BPMNElement element in elements)
				if (element is BPMNFlowObject && !(element is BPMNStartEvent) && element.CountIncomingSequenceFlows() == 0)
					queue.Enqueue(element);
			while (queue.Count > 0)
			{
				BPMNElement element = queue.Dequeue();
				if (result.Contains(element))
					continue;
				result.Add(element);
				foreach (ConnectingObject.BPMNSequenceFlow flow in element.GetOutgoingSequenceFlows())
				{
					BPMNElement target = flow.GetTarget();
					if (target != null && elements.Contains(target) && !result.Contains(target))
						queue.Enqueue(target);
				}
			}
			foreach (BPMNElement element in elements)
				if (element is BPMNFlowObject && !result.Contains(element))
					result.Add(element);
			return result;
		}
	}
}
