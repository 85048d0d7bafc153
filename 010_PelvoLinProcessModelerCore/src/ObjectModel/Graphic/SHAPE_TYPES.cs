namespace PelvoLin.ProcessModeler.Core.ObjectModel.Graphic
{
	/// <summary>
	/// Shape type codes: the value of a BPMN shape's Prop.id cell and the index of its master in
	/// the BPMN stencil.
	/// </summary>
	public enum SHAPE_TYPES
	{
		start_event = 1,
		intermediate_event = 2,
		end_event = 3,
		task = 4,
		sub_process_collapsed = 5,
		sub_process_expanded = 6,
		gateway = 7,
		sequence_flow = 8,
		message_flow = 9,
		text_annotation = 10,
		association = 11,
		data_object = 12,
		group = 13,
		pool = 14,
		lane = 15
	}

	/// <summary>
	/// Shape type codes of the shapes that are no BPMN elements.
	/// </summary>
	public enum PMShapeCategories
	{
		Risk = 20,
		Control = 21
	}
}
