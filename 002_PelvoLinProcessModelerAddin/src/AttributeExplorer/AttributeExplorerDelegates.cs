/*
 * Signatures for attribute explorer callbacks: going to a BPMN element, row-count changes, escape,
 * and opening or closing an external dialog.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
	public delegate void AfterGoToElementEventHandler(BPMNElement bpmnElement);

	public delegate void AfterRowsCountChangedEventHandler();

	public delegate void EscapeEventHandler();

	public delegate void ExternalDialogCloseEventHandler(bool restoreCursorX, bool restoreCursorY);

	public delegate void ExternalDialogOpenEventHandler();
}
