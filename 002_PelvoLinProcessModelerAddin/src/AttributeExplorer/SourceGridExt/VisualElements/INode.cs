/*
 * Docking and expand-state enums, plus a cloneable visual-element interface that carries node
 * state, nesting level and image background color.
 */
using System;
using System.Drawing;
using DevAge.Drawing.VisualElements;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.VisualElements
{
	public enum ButtonDock
	{
		Left = 0,
		Center = 1,
		Right = 2,
		Fill = 3
	}

	public enum NodeState
	{
		Empty = 0,
		Collapsed = 1,
		Expanded = 2
	}

	public interface INode : IVisualElement, ICloneable
	{
		NodeState NodeState { get; set; }

		int Level { get; set; }

		Color ImageBackColor { get; set; }
	}
}
