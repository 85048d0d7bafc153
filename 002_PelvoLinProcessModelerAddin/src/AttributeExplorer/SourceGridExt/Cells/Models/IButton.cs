/*
 * Model contracts for SourceGrid cells drawn as buttons, covering visibility, style, image,
 * docking, size and border. INode adds expand state and a nesting level.
 */
using System.Drawing;
using DevAge.Drawing;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.VisualElements;
using SourceGrid.Cells.Models;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Models
{
	public interface IButton : IModel
	{
		bool Visible { get; set; }

		ButtonStyle Style { get; set; }

		Image Image { get; set; }

		ButtonDock Dock { get; set; }

		Size Size { get; set; }

		Color Border { get; set; }
	}

	/// <summary>
	/// A cell-model interface, separate from the visual-element INode of the same name in the
	/// VisualElements namespace.
	/// </summary>
	public interface INode : IButton, IModel
	{
		NodeState NodeState { get; set; }

		int Level { get; set; }
	}
}
