/*
 * Supplies an Implementation for a process or subprocess element, given the diagram
 * implementations that already exist.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Interchange;

namespace PelvoLin.ProcessModeler.Addin.Import
{
	public interface IImplementationProvider
	{
		Implementation GetImplementation(BPMNElement processOrSubProcess, DiagramImplementations existingDiagramImplementations);
	}
}
