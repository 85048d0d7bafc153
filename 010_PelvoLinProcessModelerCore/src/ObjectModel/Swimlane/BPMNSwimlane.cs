using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane
{
	/// <summary>A swimlane: a pool or a lane.</summary>
	public abstract class BPMNSwimlane : BPMNElement
	{
		protected BPMNSwimlane(string typeName) : base(typeName)
		{
		}
	}
}
