using System;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>
	/// A value of a BPMN attribute: a basic value (BPMNBasicType), a supporting type or a BPMN
	/// object that the attribute refers to.
	/// </summary>
	public interface IBPMNAttributeValue
	{
		/// <summary>The value as text; nested lines are indented indentLevel times by the indent text.</summary>
		string ToString(int indentLevel, string indent);
	}
}
