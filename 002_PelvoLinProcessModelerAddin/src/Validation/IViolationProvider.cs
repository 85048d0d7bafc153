/*
 * Contract for a source of validation violations, queried by scope, together with a context-menu
 * creation callback.
 */
using System.Collections;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin.Validation
{
	public delegate void CreateContextMenuEventHandler(ContextMenu contextMenu);

	public interface IViolationProvider
	{
		/// <summary>
		/// The three queries return violations for the current selection, the current sheet, or the
		/// whole diagram.
		/// </summary>
		ICollection CurrentSelectionViolations();

		ICollection CurrentSheetViolations();

		ICollection DiagramViolations();

		ViolationProviderType Type { get; }

		string Caption { get; }

		string Info { get; }
	}

	public enum ViolationProviderType
	{
		Embedded = 0,
		Export = 1,
		Simulation = 2,
		Shape = 3
	}
}
