// Stand-in for the licence-activation web service (PelvoLin.ProcessModeler.WebServices.Activation.Service),
// the SOAP client proxy that the add-in calls to activate a Process Modeler or repository licence.
// No activation server is reachable from here: every activation request is refused with a SOAP fault
// whose message is the resource key of the refusal text, as the callers expect of the service.
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;

namespace PelvoLin.ProcessModeler.WebServices.Activation
{
	[WebServiceBinding(Name = "ServiceSoap", Namespace = "http://www.activation.example/")]
	public class Service : SoapHttpClientProtocol
	{
		/// <summary>
		/// Resource key of the text shown when the service refuses an activation.
		/// </summary>
		public const string ACTIVATION_REFUSED = "pm.license.activation.refused";

		/// <summary>
		/// Resource key of the text shown when the request carries no licence key.
		/// </summary>
		public const string ACTIVATION_NO_LICENSE_KEY = "pm.license.activation.nolicensekey";

		/// <summary>
		/// Requests the activation key of a Process Modeler licence for the given hardware hash.
		/// </summary>
		public string Activate(string licenseKey, string hardwareHash)
		{
			throw Refuse(licenseKey);
		}

		/// <summary>
		/// Requests the activation key of a repository licence for the given database hash.
		/// </summary>
		public string RepositoryActivate(string licenseKey, string dbHash)
		{
			throw Refuse(licenseKey);
		}

		private SoapException Refuse(string licenseKey)
		{
			string reason = (licenseKey == null || licenseKey.Trim().Length == 0) ? ACTIVATION_NO_LICENSE_KEY : ACTIVATION_REFUSED;
			return new SoapException(reason, SoapException.ClientFaultCode, Url ?? string.Empty);
		}
	}
}
