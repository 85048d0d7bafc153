namespace PelvoLin.ProcessModeler.Addin.ImageLists
{
	/// <summary>
	/// Shape type ids of the BPMN masters (the shape's Prop.id), as the stencil numbers them.
	/// </summary>
	public enum BPMNShapeTypeIDs
	{
		StartEvent = 1,
		IntermediateEvent = 2,
		EndEvent = 3,
		Task = 4,
		SubProcessCollapsed = 5,
		SubProcessExpanded = 6,
		Gateway = 7,
		SequenceFlow = 8,
		MessageFlow = 9,
		TextAnnotation = 10,
		Association = 11,
		DataObject = 12,
		Group = 13,
		Pool = 14,
		Lane = 15
	}
}
