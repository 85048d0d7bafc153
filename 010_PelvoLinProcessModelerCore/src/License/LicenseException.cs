using System;

namespace PelvoLin.ProcessModeler.Core.License
{
	/// <summary>
	/// A licence could not be checked, activated or read; the message is meant for the user.
	/// </summary>
	[Serializable]
	public class LicenseException : System.Exception
	{
		public LicenseException(string message)
			: base(message)
		{
		}

		public LicenseException(string message, System.Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
