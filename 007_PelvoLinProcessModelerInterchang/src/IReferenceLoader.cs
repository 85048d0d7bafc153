namespace PelvoLin.ProcessModeler.Interchange
{
	/// <summary>
	/// Loads the elements and implementations that the diagrams of a manager's package reference
	/// from elsewhere (e.g. a repository), before the manager analyses them.
	/// </summary>
	public interface IReferenceLoader
	{
		void ImportReferences(ImplementationManager implementationManager);
	}
}
