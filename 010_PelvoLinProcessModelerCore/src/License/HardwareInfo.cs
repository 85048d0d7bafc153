using System;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Core.License
{
	/// <summary>
	/// The hash that identifies this computer for the activation: four groups of six hex digits
	/// from the computer name, the operating system, the processors and the first network
	/// adapter. A computer without a network adapter ends in FFFFFF and can only be activated
	/// offline.
	/// </summary>
	public class HardwareInfo
	{
		public const string UNKNOWN_PART = "FFFFFF";

		private static HardwareInfo instance;

		private string hardwareHash;

		private HardwareInfo()
		{
		}

		public static HardwareInfo GetInstance()
		{
			if (instance == null)
			{
				instance = new HardwareInfo();
			}
			return instance;
		}

		/// <summary>
		/// Throws LicenseException when the computer cannot be identified.
		/// </summary>
		public string GetHardwareHash()
		{
			if (hardwareHash == null)
			{
				string machineName;
				try
				{
					machineName = Environment.MachineName;
				}
				catch (System.Exception ex)
				{
					throw new LicenseException(CoreResourceHelper.Instance.GetStringValue("pm.license.exception.hardwarehash"), ex);
				}

				hardwareHash = Encode(machineName) + "-"
					+ Encode(Environment.OSVersion.Platform + " " + Environment.OSVersion.Version) + "-"
					+ Encode(Environment.ProcessorCount.ToString()) + "-"
					+ EncodeOrUnknown(GetNetworkAddress());
			}
			return hardwareHash;
		}

		private static string GetNetworkAddress()
		{
			try
			{
				foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
				{
					if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Loopback)
					{
						continue;
					}
					byte[] address = networkInterface.GetPhysicalAddress().GetAddressBytes();
					if (address.Length > 0)
					{
						return BitConverter.ToString(address);
					}
				}
			}
			catch (NetworkInformationException)
			{
			}
			return null;
		}

		private static string EncodeOrUnknown(string text)
		{
			return string.IsNullOrEmpty(text) ? UNKNOWN_PART : Encode(text);
		}

		/// <summary>
		/// Six hex digits from the SHA-1 of the text; FFFFFF itself is kept for "unknown".
		/// </summary>
		private static string Encode(string text)
		{
			using (SHA1 sha = SHA1.Create())
			{
				byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
				int value = ((hash[0] << 16) | (hash[1] << 8) | hash[2]) % 0xFFFFFF;
				return value.ToString("X6");
			}
		}
	}
}
