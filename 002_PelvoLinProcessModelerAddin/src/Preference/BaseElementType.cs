using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Addin.Preference
{
	/// <summary>
	/// Kinds of BPMN elements as masks of a BPMNElementTypeSelector choice (bit n-1 for element
	/// type n), to be combined into the element types that a setting names.
	/// </summary>
	[Flags]
	public enum BaseElementType
	{
		/// <summary>Tasks and sub-processes, collapsed or expanded.</summary>
		Activity = (1 << ((int)BPMNElementTypeSelector.ElementTypeNumber.Task - 1))
			| (1 << ((int)BPMNElementTypeSelector.ElementTypeNumber.Subprocess - 1))
			| (1 << ((int)BPMNElementTypeSelector.ElementTypeNumber.SubprocessExpanded - 1)),
		SequenceFlow = 1 << ((int)BPMNElementTypeSelector.ElementTypeNumber.Sequence - 1),
		Message = 1 << ((int)BPMNElementTypeSelector.ElementTypeNumber.Message - 1)
	}
}
