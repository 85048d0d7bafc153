/*
 * Wizard navigation contract; each move reports a boolean outcome.
 */
namespace PelvoLin.ProcessModeler.Addin.DocumentationWizard
{
	public interface INavigation
	{
		bool Next();

		bool Prev();

		bool Current();

		bool Close();
	}
}
