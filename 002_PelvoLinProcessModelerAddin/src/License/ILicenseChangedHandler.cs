/*
 * Callbacks for a license change or continuation, each taking a force flag.
 */
namespace PelvoLin.ProcessModeler.Addin.License
{
	public interface ILicenseChangedHandler
	{
		void LicenseChanged(bool force);

		void LicenseContinue(bool force);
	}
}
