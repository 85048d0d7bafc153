/*
 * Callback signatures for assignment changes and implementation-item selection changes.
 */
namespace PelvoLin.ProcessModeler.Addin.Interchange
{
	public delegate void AssignmentChangedEventHandler();

	public delegate void SelectedImplementationChangedEventHandler(ImplementationItem implementationItem);
}
