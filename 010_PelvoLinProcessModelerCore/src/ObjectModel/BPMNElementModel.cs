using System;
using System.Collections;
using System.Collections.Generic;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>
	/// All elements of a diagram (pools, lanes, processes' flow objects, connecting objects and
	/// artifacts), looked up by id, shape or external id, and the events of the diagram.
	/// </summary>
	public class BPMNElementModel
	{
		private BPMNDiagram diagram;
		private ArrayList elements = new ArrayList();
		private ArrayList deletedElements = new ArrayList();
		private EventProvider eventProvider = new EventProvider();

		public BPMNElementModel(BPMNDiagram diagram)
		{
			this.diagram = diagram;
		}

		public BPMNDiagram Diagram
		{
			get { return diagram; }
		}

		public EventProvider EventProvider
		{
			get { return eventProvider; }
		}

		public ArrayList Elements
		{
			get { return elements; }
		}

		public BPMNElement[] GetElements()
		{
			return (BPMNElement[])elements.ToArray(typeof(BPMNElement));
		}

		/// <summary>Adds the element to the model (once) and tells the listeners.</summary>
		public void AddElement(BPMNElement element)
		{
			if (element == null || elements.Contains(element))
				return;
			element.SetElementModel(this);
			elements.Add(element);
			deletedElements.Remove(element);
			eventProvider.OnBpmnObjectsChanged(elements);
		}

		/// <summary>
		/// Removes the element with what hangs on it: its connecting objects, the lanes of a pool
		/// or lane, the elements of a pool's process or a sub-process. The removed elements are
		/// kept for GetDeletedElementById.
		/// </summary>
		public void RemoveElement(BPMNElement element)
		{
			if (element == null || !elements.Contains(element))
				return;
			foreach (BPMNElement dependent in element.GetDependentElements())
				if (dependent != element)
					RemoveElement(dependent);
			element.Detach();
			elements.Remove(element);
			deletedElements.Add(element);
			eventProvider.OnBpmnObjectsChanged(elements);
		}

		public BPMNElement GetElementById(string id)
		{
			if (id == null)
				return null;
			foreach (BPMNElement element in elements)
				if (element.GetId() == id)
					return element;
			return null;
		}

		public BPMNElement GetDeletedElementById(string id)
		{
			for (int i = deletedElements.Count - 1; i >= 0; i--)
				if (((BPMNElement)deletedElements[i]).GetId() == id)
					return (BPMNElement)deletedElements[i];
			return null;
		}

		public BPMNElement GetElementByExternalId(string externalId)
		{
			if (externalId == null)
				return null;
			foreach (BPMNElement element in elements)
				if (element.GetExternalId() == externalId)
					return element;
			return null;
		}

		/// <summary>The element one of whose shapes has the shape id (the Visio shape's unique id).</summary>
		public BPMNElement GetElementByShapeId(string shapeId)
		{
			if (shapeId == null)
				return null;
			foreach (BPMNElement element in elements)
				foreach (PMShape pmShape in element.PMShapes)
					if (pmShape.ShapeId == shapeId)
						return element;
			return null;
		}

		/// <summary>The first element of the name; null when no element has it.</summary>
		public BPMNElement GetElementByName(string name)
		{
			if (name == null)
				return null;
			foreach (BPMNElement element in elements)
				if (element.GetName() == name)
					return element;
			return null;
		}

		/// <summary>
		/// The elements in the order of the flow: each pool with its lanes and process, the
		/// process followed by its elements in the order of the control flow (a sub-process by
		/// its own elements), then the elements that no process holds.
		/// </summary>
		public BPMNElementCollection GetSortedElementsByFlow()
		{
			BPMNElementCollection sorted = new BPMNElementCollection();
			ArrayList pools = new ArrayList();
			foreach (BPMNElement element in elements)
				if (element is BPMNPool && ((BPMNPool)element).MainPool)
					pools.Insert(0, element);
				else if (element is BPMNPool)
					pools.Add(element);
			foreach (BPMNPool pool in pools)
			{
				sorted.Add(pool);
				AddLanes(pool.GetLanes(), sorted);
				if (pool.HasProcess())
				{
					sorted.Add(pool.GetProcess());
					AddSortedByFlow(pool.GetProcess().GetGraphicalElements(), pool.GetProcess().GetGraphicalElementsSortedByControlFlow(), sorted);
				}
			}
			foreach (BPMNElement element in elements)
				sorted.Add(element);
			return sorted;
		}

		private static void AddLanes(ArrayList lanes, BPMNElementCollection sorted)
		{
			foreach (BPMNLane lane in lanes)
			{
				sorted.Add(lane);
				AddLanes(lane.GetLanes(), sorted);
			}
		}

		/// <summary>The flow objects in flow order (each sub-process followed by its own elements), then the other elements.</summary>
		private static void AddSortedByFlow(ArrayList graphicalElements, ArrayList flowObjects, BPMNElementCollection sorted)
		{
			foreach (BPMNElement element in flowObjects)
			{
				sorted.Add(element);
				BPMNSubProcess subProcess = element as BPMNSubProcess;
				if (subProcess != null)
					AddSortedByFlow(subProcess.GetGraphicalElements(), subProcess.GetGraphicalElementsSortedByControlFlow(), sorted);
			}
			foreach (BPMNElement element in graphicalElements)
				sorted.Add(element);
		}

		/// <summary>The sub-processes that the pool's process holds, nested ones included.</summary>
		public ArrayList GetContainedSubProcesses(BPMNPool pool)
		{
			ArrayList result = new ArrayList();
			if (pool == null || !pool.HasProcess())
				return result;
			foreach (BPMNElement element in pool.GetProcess().GetGraphicalElementsIncludingChilds())
				if (element is BPMNSubProcess)
					result.Add(element);
			return result;
		}

		/// <summary>The elements that can have KPIs whose shape lies in the lane.</summary>
		public ArrayList GetAllCanHaveKPIElements(BPMNLane lane)
		{
			ArrayList result = new ArrayList();
			foreach (BPMNElement element in elements)
				if (element.CanHaveKPIs && element is BPMNFlowObject
					&& Array.IndexOf(((BPMNFlowObject)element).GetLanes(), lane) >= 0)
					result.Add(element);
			return result;
		}

		/// <summary>The events whose link id is the given one.</summary>
		public ArrayList GetEventsByLinkId(string linkId)
		{
			ArrayList result = new ArrayList();
			if (string.IsNullOrEmpty(linkId))
				return result;
			foreach (BPMNElement element in elements)
				if (element is BPMNEvent && ((BPMNEvent)element).GetLinkID() == linkId)
					result.Add(element);
			return result;
		}

		public ArrayList GetIntermediateEventsByLinkId(string linkId)
		{
			ArrayList result = new ArrayList();
			foreach (BPMNEvent bpmnEvent in GetEventsByLinkId(linkId))
				if (bpmnEvent is BPMNIntermediateEvent)
					result.Add(bpmnEvent);
			return result;
		}

		/// <summary>The sub-process whose process level has the logical sheet id.</summary>
		public BPMNSubProcess GetSubProcessByLogicalId(string logicalId)
		{
			foreach (BPMNElement element in elements)
				if (element is BPMNSubProcess && ((BPMNSubProcess)element).LogicalSheetId == logicalId)
					return (BPMNSubProcess)element;
			return null;
		}

		/// <summary>The processes and sub-processes of the model: the collections that hold graphical elements.</summary>
		public ArrayList GetGraphicalElementsCollections()
		{
			ArrayList result = new ArrayList();
			foreach (BPMNElement element in elements)
			{
				if (element is BPMNPool && ((BPMNPool)element).HasProcess() && !result.Contains(((BPMNPool)element).GetProcess()))
					result.Add(((BPMNPool)element).GetProcess());
				else if (element is BPMNSubProcess)
					result.Add(element);
			}
			return result;
		}

		/// <summary>Removes every element that no shape shows (the invisible main pool and the processes, which no shape shows, stay).</summary>
		public void RemoveAllElementsWithNoGraphicalShape()
		{
			foreach (BPMNElement element in new ArrayList(elements))
				if (elements.Contains(element) && element.PMShapes.Count == 0 && !(element is BPMNPool && ((BPMNPool)element).MainPool) && !(element is BPMNProcess))
					RemoveElement(element);
		}

		/// <summary>
		/// Brings the connecting objects in line with the shapes: a connector's source and target
		/// become the elements of the shapes that its 1-D shape glues to.
		/// </summary>
		public void UpdateConnections()
		{
			foreach (BPMNElement element in new ArrayList(elements))
			{
				BPMNConnectingObject connector = element as BPMNConnectingObject;
				if (connector == null || connector.PMShapes.Count == 0)
					continue;
				PMShape1D shape = connector.PMShapes[0] as PMShape1D;
				if (shape == null)
					continue;
				BPMNElement source = shape.Source != null ? shape.Source.Element : null;
				BPMNElement target = shape.Target != null ? shape.Target.Element : null;
				if (source != connector.GetSource())
				{
					if (source == null) connector.RemoveSource(); else connector.SetSource(source);
				}
				if (target != connector.GetTarget())
				{
					if (target == null) connector.RemoveTarget(); else connector.SetTarget(target);
				}
			}
		}
	}
}
