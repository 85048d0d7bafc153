/*
 * EventProvider keeps one multicast event for each kind of model change and one On... method per
 * event that raises it with the arguments it is given. Every On... method first tests the Disabled
 * flag and then whether any handler is subscribed, so setting Disabled silences all events at once
 * and a call with no subscribers does nothing. Handlers run synchronously in the caller's thread,
 * in the order they subscribed; an exception in one reaches the caller of the On... method and the
 * handlers after it are not run.
 */
using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>
	/// The events of one element model: shapes and pages added, removed or changed, attributes
	/// changed, relations between elements changed. The On... methods raise them.
	/// </summary>
	public class EventProvider
	{
		/// <summary>
		/// Starts false, so a new provider raises events.
		/// </summary>
		private bool disabled;

		/// <summary>While true no event is raised.</summary>
		public bool Disabled
		{
			get { return disabled; }
			// A plain flag, not a counter: nested code that sets and then clears it turns events
			// back on for the outer code as well. Events skipped while disabled are not queued or
			// replayed.
			set { disabled = value; }
		}

		public event DiagramImplementationChangedEventHandler DiagramImplementationChanged;
		public event ShapeEventHandler ShapeAdded;
		public event ShapeEventHandler ShapeRemoved;
		public event ShapeEventHandler ShapeMoved;
		public event ShapeEventHandler ShapeRenamed;
		public event PageEventHandler PageAdded;
		public event PageEventHandler PageRemoved;
		public event PageEventHandler PageChanged;
		/// <summary>
		/// Attach and detach events carry both the page and the shape, so a handler learns which
		/// page a shape's process level belongs to.
		/// </summary>
		public event PageShapeEventHandler ProcessLevelAttached;
		public event PageShapeEventHandler ProcessLevelDetached;
		public event DocumentEventHandler DocumentChanged;
		public event DrawingEventHandler SimulationScenariosChanged;
		public event SystemDefinedAttributeEventHandler SystemDefinedAttributeAdded;
		public event SystemDefinedAttributeEventHandler SystemDefinedAttributeRemoved;
		/// <summary>
		/// The Before... events stand beside their after-counterparts, but the provider does not
		/// link them; the order comes only from callers raising
		/// OnSystemDefinedAttributeBeforeRemove before OnSystemDefinedAttributeRemoved, and
		/// likewise for value changes.
		/// </summary>
		public event SystemDefinedAttributeEventHandler SystemDefinedAttributeBeforeRemove;
		public event SystemDefinedAttributeEventHandler SystemDefinedAttributeValueChanged;
		public event SystemDefinedAttributeEventHandler SystemDefinedAttributeBeforeValueChange;
		public event BpmnAttributeEventHandler BpmnAttributeChanged;
		public event BpmnAttributeValueEventHandler BpmnAttributeValueRemoved;
		public event CollectionEventHandler BpmnAttributesChanged;
		public event CollectionEventHandler BpmnObjectsChanged;
		public event ElementEventHandler LinkIdForEventChanged;
		public event ElementEventHandler GatesOfGatewayChanged;
		public event ElementEventHandler InputsAndOutputsForActivityChanged;
		public event ElementEventHandler ActivityBoundaryConnectionForEventAdded;
		public event CompensationOfActivityChangedEventHandler CompensationForActivityChanged;

		public void OnDiagramImplementationChanged(SystemDefinedAttribute.Implementation implementation)
		{
			// The same pattern holds for every On... method below: the flag is tested before the
			// handler list is read, so a disabled provider never invokes a handler.
			if (!disabled && DiagramImplementationChanged != null) DiagramImplementationChanged(implementation);
		}

		public void OnShapeAdded(PMShape pmShape)
		{
			if (!disabled && ShapeAdded != null) ShapeAdded(pmShape);
		}

		public void OnShapeRemoved(PMShape pmShape)
		{
			if (!disabled && ShapeRemoved != null) ShapeRemoved(pmShape);
		}

		public void OnShapeMoved(PMShape pmShape)
		{
			if (!disabled && ShapeMoved != null) ShapeMoved(pmShape);
		}

		public void OnShapeRenamed(PMShape pmShape)
		{
			if (!disabled && ShapeRenamed != null) ShapeRenamed(pmShape);
		}

		public void OnPageAdded(PMPage pmPage)
		{
			if (!disabled && PageAdded != null) PageAdded(pmPage);
		}

		public void OnPageRemoved(PMPage pmPage)
		{
			if (!disabled && PageRemoved != null) PageRemoved(pmPage);
		}

		public void OnPageChanged(PMPage pmPage)
		{
			if (!disabled && PageChanged != null) PageChanged(pmPage);
		}

		public void OnProcessLevelAttached(PMPage pmPage, PMShape pmShape)
		{
			if (!disabled && ProcessLevelAttached != null) ProcessLevelAttached(pmPage, pmShape);
		}

		public void OnProcessLevelDetached(PMPage pmPage, PMShape pmShape)
		{
			if (!disabled && ProcessLevelDetached != null) ProcessLevelDetached(pmPage, pmShape);
		}

		/// <summary>
		/// Raised with no argument, unlike every other event here.
		/// </summary>
		public void OnDocumentChanged()
		{
			if (!disabled && DocumentChanged != null) DocumentChanged();
		}

		public void OnSimulationScenariosChanged(PMDrawing pmDrawing)
		{
			if (!disabled && SimulationScenariosChanged != null) SimulationScenariosChanged(pmDrawing);
		}

		public void OnSystemDefinedAttributeAdded(SystemDefinedAttribute sda)
		{
			if (!disabled && SystemDefinedAttributeAdded != null) SystemDefinedAttributeAdded(sda);
		}

		public void OnSystemDefinedAttributeRemoved(SystemDefinedAttribute sda)
		{
			if (!disabled && SystemDefinedAttributeRemoved != null) SystemDefinedAttributeRemoved(sda);
		}

		public void OnSystemDefinedAttributeBeforeRemove(SystemDefinedAttribute sda)
		{
			if (!disabled && SystemDefinedAttributeBeforeRemove != null) SystemDefinedAttributeBeforeRemove(sda);
		}

		public void OnSystemDefinedAttributeValueChanged(SystemDefinedAttribute sda)
		{
			if (!disabled && SystemDefinedAttributeValueChanged != null) SystemDefinedAttributeValueChanged(sda);
		}

		public void OnSystemDefinedAttributeBeforeValueChange(SystemDefinedAttribute sda)
		{
			if (!disabled && SystemDefinedAttributeBeforeValueChange != null) SystemDefinedAttributeBeforeValueChange(sda);
		}

		public void OnBpmnAttributeChanged(BPMNAttribute bpmnAttribute)
		{
			if (!disabled && BpmnAttributeChanged != null) BpmnAttributeChanged(bpmnAttribute);
		}

		/// <summary>
		/// The index is handed on unchecked; the provider does not compare it with the attribute's
		/// values.
		/// </summary>
		public void OnBpmnAttributeValueRemoved(BPMNAttribute bpmnAttribute, int index)
		{
			if (!disabled && BpmnAttributeValueRemoved != null) BpmnAttributeValueRemoved(bpmnAttribute, index);
		}

		/// <summary>
		/// Handlers receive the caller's collection itself, since only the reference is passed on.
		/// </summary>
		public void OnBpmnAttributesChanged(ICollection attributes)
		{
			if (!disabled && BpmnAttributesChanged != null) BpmnAttributesChanged(attributes);
		}

		public void OnBpmnObjectsChanged(ICollection bpmnObjects)
		{
			if (!disabled && BpmnObjectsChanged != null) BpmnObjectsChanged(bpmnObjects);
		}

		/// <summary>
		/// BPMNEvent.SetLinkID raises this, including when RemoveLinkID sets the id to null, but
		/// only for an event that has an element model.
		/// </summary>
		public void OnLinkIdForEventChanged(BPMNElement element)
		{
			if (!disabled && LinkIdForEventChanged != null) LinkIdForEventChanged(element);
		}

		public void OnGatesOfGatewayChanged(BPMNElement element)
		{
			if (!disabled && GatesOfGatewayChanged != null) GatesOfGatewayChanged(element);
		}

		public void OnInputsAndOutputsForActivityChanged(BPMNElement element)
		{
			if (!disabled && InputsAndOutputsForActivityChanged != null) InputsAndOutputsForActivityChanged(element);
		}

		public void OnActivityBoundaryConnectionForEventAdded(BPMNElement element)
		{
			if (!disabled && ActivityBoundaryConnectionForEventAdded != null) ActivityBoundaryConnectionForEventAdded(element);
		}

		/// <summary>
		/// The flag is passed through as given; what it changes is up to the handlers.
		/// </summary>
		public void OnCompensationForActivityChanged(BPMNElement element, bool checkAssociationDirection)
		{
			if (!disabled && CompensationForActivityChanged != null) CompensationForActivityChanged(element, checkAssociationDirection);
		}
	}
}
