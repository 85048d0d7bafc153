/*
 * Fixes the Carnot element's local name to Role.
 */
namespace PelvoLin.ProcessModeler.Interchange.XPDL.Carnot
{
	public class CarnotRole : CarnotElement
	{
		public CarnotRole(XPDLDocument document, bool isLoading) : base("Role", document, isLoading)
		{}
	}
}
