/*
 * Binds an implementation to one diagram by fetching that diagram's direct implementation elements
 * once, in the constructor. Later queries for pre- and post-assignable elements are answered
 * against that stored table and the implementation's GUID registry.
 */
namespace PelvoLin.ProcessModeler.Interchange
{
	using System.Collections;
	using PelvoLin.ProcessModeler.Core.ObjectModel;

	public class ImplementationElementRegistry
	{
		private Implementation implementation;
		private Hashtable directImplementationElements;

		public ImplementationElementRegistry( Implementation implementation, BPMNDiagram bpmnDiagram )
		{
			this.implementation = implementation;
			// Computed only here, so later queries use the table as it was when the registry was
			// built.
			this.directImplementationElements = implementation.GetDirectImplementationElements( bpmnDiagram );
		}

		public Implementation Implementation
		{
			get
			{
				return implementation;
			}
		}

		public ICollection DirectImplementationElements
		{
			get
			{
				return directImplementationElements.Values;
			}
		}

		public bool HasAssignableElements( ImplementationElement implementationElement )
		{
			// Builds the pre list first and builds the post list only when the pre list is empty.
			return GetPreAssignableElements( implementationElement ).Count > 0 || GetPostAssignableElements( implementationElement ).Count > 0;
		}

		public ArrayList GetPreAssignableElements( ImplementationElement implementationElement )
		{
			// Wrapping the result in a new ArrayList gives the caller its own list, which it can
			// change without touching the source collection.
			return new ArrayList( implementationElement.GetPreAssignableElements( directImplementationElements, implementation.ImplementationGuidRegistry ) );
		}

		public ArrayList GetPostAssignableElements( ImplementationElement implementationElement )
		{
			return new ArrayList( implementationElement.GetPostAssignableElements( directImplementationElements, implementation.ImplementationGuidRegistry ) );
		}
	}
}
