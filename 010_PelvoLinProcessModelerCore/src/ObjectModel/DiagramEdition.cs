using System;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>The edition of the program a diagram is made for (kept encoded in the diagram).</summary>
	public enum DiagramEdition
	{
		Generic,
		Standard,
		PROCESS,
		BusinessProcessModeling,
		Extended,
		XLANGS
	}
}
