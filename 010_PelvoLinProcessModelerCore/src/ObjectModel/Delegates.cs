/*
 * Handler types for the object-model events, each taking the changed shape, page, drawing, element
 * or attribute; EventProvider declares its events with them.
 */
using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	public delegate void ShapeEventHandler(PMShape pmShape);

	public delegate void PageEventHandler(PMPage pmPage);

	public delegate void PageShapeEventHandler(PMPage pmPage, PMShape pmShape);

	public delegate void DrawingEventHandler(PMDrawing pmDrawing);

	public delegate void ElementEventHandler(BPMNElement element);

	public delegate void SystemDefinedAttributeEventHandler(SystemDefinedAttribute systemDefinedAttribute);

	public delegate void BpmnAttributeEventHandler(BPMNAttribute bpmnAttribute);

	/// <summary>
	/// The int is the position of the value removed from the attribute, as EventProvider passes it
	/// on unchanged.
	/// </summary>
	public delegate void BpmnAttributeValueEventHandler(BPMNAttribute bpmnAttribute, int index);

	public delegate void CollectionEventHandler(ICollection collection);

	/// <summary>
	/// Takes no argument; handlers must find out themselves what changed.
	/// </summary>
	public delegate void DocumentEventHandler();

	public delegate void DiagramImplementationChangedEventHandler(SystemDefinedAttribute.Implementation implementation);

	public delegate void CompensationOfActivityChangedEventHandler(BPMNElement element, bool checkAssociationDirection);
}
