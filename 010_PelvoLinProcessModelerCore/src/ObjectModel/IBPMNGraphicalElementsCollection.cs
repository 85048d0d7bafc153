using System;
using System.Collections;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>What holds graphical elements: a process or a sub-process.</summary>
	public interface IBPMNGraphicalElementsCollection
	{
		ArrayList GetGraphicalElements();

		void AddGraphicalElement(BPMNElement element);

		void RemoveGraphicalElement(BPMNElement element);

		bool ContainsFlowObjects();
	}
}
