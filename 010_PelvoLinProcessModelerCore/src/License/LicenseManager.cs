using System;
using System.Globalization;
using System.Net;
using System.Web.Services.Protocols;

using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.WebServices.Activation;

namespace PelvoLin.ProcessModeler.Core.License
{
	/// <summary>
	/// Holds the licence of this computer: the one stored in the settings (License\Licensee,
	/// License\LicenseKey), the evaluation licence, or the one just registered. It tells which
	/// features may run, activates the licence through the vendor's activation service and
	/// counts the starts left before an activation is required.
	/// </summary>
	public class LicenseManager
	{
		public const string ACTIVATION_SERVICE_URL = "http://www.activation.example/processmodeler/activation";

		/// <summary>
		/// Starts allowed with a registered but not activated licence.
		/// </summary>
		public const int MAX_GRACE_COUNT = 10;

		internal const string REGISTRY_LICENSEE = @"License\Licensee";
		internal const string REGISTRY_LICENSE_KEY = @"License\LicenseKey";
		internal const string REGISTRY_ACTIVATION_KEY = @"License\ActivationKey";
		internal const string REGISTRY_GRACE_COUNT = @"License\GraceCount";

		private static LicenseManager instance;
		private static readonly object instanceLock = new object();

		private License license;

		private LicenseManager()
		{
			license = new License(RegistryHelper.GetStringValueDataOrEmpty(REGISTRY_LICENSEE), RegistryHelper.GetStringValueDataOrEmpty(REGISTRY_LICENSE_KEY));
		}

		public static LicenseManager GetInstance()
		{
			lock (instanceLock)
			{
				if (instance == null)
				{
					instance = new LicenseManager();
				}
				return instance;
			}
		}

		public License GetLicense()
		{
			return license;
		}

		/// <summary>
		/// Makes the licence the current one and stores it in the settings.
		/// </summary>
		public void SetLicense(License license)
		{
			RegistryHelper.SetValue(REGISTRY_LICENSEE, license.GetLicensee());
			RegistryHelper.SetValue(REGISTRY_LICENSE_KEY, license.GetKey());
			this.license = license;
		}

		/// <summary>
		/// Makes the evaluation licence of this computer the current one (and starts the
		/// evaluation if it had not started).
		/// </summary>
		public void InitEvaluationLicense()
		{
			license = License.CreateEvaluation(new EvalGraceCounter());
		}

		public bool IsExecutable(Feature feature)
		{
			return license.IsExecutable(feature);
		}

		/// <summary>
		/// Whether the current licence is valid and the stored activation key activates it on
		/// this computer.
		/// </summary>
		public bool IsActivated()
		{
			if (!license.IsValid() || license.IsEvaluationPeriod())
			{
				return false;
			}
			return IsActivationKeyValid(RegistryHelper.GetStringValueDataOrEmpty(REGISTRY_ACTIVATION_KEY), true);
		}

		/// <summary>
		/// Whether the activation key was issued by the vendor for the current licence key. An
		/// activation key reads "hardwarehash.signature", the signature being the vendor's of
		/// licence key + "\n" + hardware hash; with forThisComputer the hash must be this
		/// computer's.
		/// </summary>
		public bool IsActivationKeyValid(string activationKey, bool forThisComputer)
		{
			if (string.IsNullOrEmpty(activationKey))
			{
				return false;
			}
			activationKey = activationKey.Trim();
			int dot = activationKey.LastIndexOf('.');
			if (dot <= 0 || dot == activationKey.Length - 1)
			{
				return false;
			}
			string hardwareHash = activationKey.Substring(0, dot);
			if (forThisComputer)
			{
				try
				{
					if (!hardwareHash.Equals(HardwareInfo.GetInstance().GetHardwareHash(), StringComparison.OrdinalIgnoreCase))
					{
						return false;
					}
				}
				catch (LicenseException ex)
				{
					PMLogger.Instance.ErrorLog(typeof(LicenseManager), ex.Message);
					return false;
				}
			}
			return LicenseSignature.Verify(license.GetKey() + "\n" + hardwareHash.ToUpperInvariant(), activationKey.Substring(dot + 1));
		}

		/// <summary>
		/// Asks the vendor's activation service for the activation key of the current licence on
		/// this computer and stores it. proxy is "host:port" or empty for a direct connection.
		/// Throws LicenseException with the reason when the licence is not activated.
		/// </summary>
		public void Activate(string proxy)
		{
			string hardwareHash = HardwareInfo.GetInstance().GetHardwareHash();

			string activationKey;
			using (Service service = new Service())
			{
				service.Url = ACTIVATION_SERVICE_URL;
				if (!string.IsNullOrEmpty(proxy))
				{
					service.Proxy = new WebProxy("http://" + proxy, true);
				}
				try
				{
					activationKey = service.Activate(license.GetKey(), hardwareHash);
				}
				catch (SoapException ex)
				{
					// The service's fault message is the resource key of its reason.
					throw new LicenseException(CoreResourceHelper.Instance.GetStringValue(ex.Message), ex);
				}
				catch (WebException ex)
				{
					throw new LicenseException(CoreResourceHelper.Instance.GetStringValue("pm.license.activation.noconnection") + " " + ex.Message, ex);
				}
			}

			if (!IsActivationKeyValid(activationKey, true))
			{
				throw new LicenseException(CoreResourceHelper.Instance.GetStringValue("pm.license.form.messagebox.activationnotvalid.text"));
			}
			RegistryHelper.SetValue(REGISTRY_ACTIVATION_KEY, activationKey);
		}

		/// <summary>
		/// The starts left before the licence must be activated.
		/// </summary>
		public int GetGraceCount()
		{
			object data = RegistryHelper.GetValueData(REGISTRY_GRACE_COUNT);
			int count;
			if (data == null || !int.TryParse(data.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out count))
			{
				return MAX_GRACE_COUNT;
			}
			return Math.Max(0, Math.Min(count, MAX_GRACE_COUNT));
		}

		/// <summary>
		/// Uses up one start without activation.
		/// </summary>
		public void DecrementGraceCount()
		{
			RegistryHelper.SetValue(REGISTRY_GRACE_COUNT, Math.Max(0, GetGraceCount() - 1));
		}

		/// <summary>
		/// Forgets the used starts (after an activation), so the full count applies again.
		/// </summary>
		public void RemoveGraceCount()
		{
			RegistryHelper.ResetValue(REGISTRY_GRACE_COUNT);
		}

		/// <summary>
		/// Removes licensee, licence key and activation key from the settings.
		/// </summary>
		internal static void RemoveStoredLicense()
		{
			RegistryHelper.ResetValue(REGISTRY_LICENSEE);
			RegistryHelper.ResetValue(REGISTRY_LICENSE_KEY);
			RegistryHelper.ResetValue(REGISTRY_ACTIVATION_KEY);
		}
	}
}
