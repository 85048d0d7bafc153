/*
 * Wraps an implementation package in a manager with no implementation technology and an empty
 * implementation collection, and exposes the package's first diagram.
 */
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Interchange
{
	/// <summary>
	///	To resolve references including implementations for a BPMNProcess read from disk.
	/// </summary>
	public class EmptyImplementationManager : ImplementationManager
	{
		
		public EmptyImplementationManager(ImplementationPackage implementationPackage, IReferenceLoader referenceLoader) : base(implementationPackage, ImplementationTechnologie.None, false, new ImplementationCollection(), referenceLoader)
		{
		}

		public BPMNDiagram Diagram
		{
			get
			{
				// Returns the first diagram the package enumerates, or null when it has none; any
				// later diagrams are never reached.
				foreach (BPMNDiagram bpmnDiagram in ImplementationPackage.Diagrams)
				{
					return bpmnDiagram;
				}
				return null;
			}
		}
	}
}
