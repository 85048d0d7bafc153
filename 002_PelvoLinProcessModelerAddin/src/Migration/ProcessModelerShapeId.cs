namespace PelvoLin.ProcessModeler.Addin.Migration
{
	/// <summary>
	/// The shape types (Prop.id) of the shapes whose cells and rows the migrator brings up to date:
	/// the BPMN shapes (the index of their master in the BPMN stencil), the risk and control shapes,
	/// the shapes of the value chain and the title block.
	/// </summary>
	public enum ProcessModelerShapeId
	{
		StartEvent = 1,
		IntermediateEvent = 2,
		EndEvent = 3,
		Task = 4,
		CollapsedSubProcess = 5,
		ExpandedSubProcess = 6,
		Gateway = 7,
		SequenceFlow = 8,
		MessageFlow = 9,
		TextAnnotation = 10,
		Association = 11,
		DataObject = 12,
		Group = 13,
		Pool = 14,
		Lane = 15,
		Risk = 20,
		Control = 21,
		Activity = 30,
		Goal = 31,
		Role = 32,
		SimpleTitleBlock = 202
	}
}
