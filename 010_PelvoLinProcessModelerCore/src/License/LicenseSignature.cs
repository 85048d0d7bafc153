using System;
using System.Security.Cryptography;
using System.Text;

namespace PelvoLin.ProcessModeler.Core.License
{
	/// <summary>
	/// Checks the vendor's signature on licence and activation keys. Keys are signed with the
	/// vendor's private RSA key, which is not part of the product; the product holds only the
	/// public key and can check a key but never make one.
	/// </summary>
	internal static class LicenseSignature
	{
		private const string VENDOR_MODULUS =
			"sMVsz0pAr+avkGDfXdCtWFX+QtT/tjomaPwzm7BMuQXZFDb1mIR5l54PpkimAhHf1S/+vxNXJomE+r8+NxlzewJPeMWQI3WCVBowEBWFo3+fGSKr+cmS8Y3jIhUk61Ag9eh8ok9AbXtfvAq/u0NSpun4x7DDHZvQ5Cw7BsKs4N2XFpRZbVhz54M1FN0bSRGRfYeIp93CPFeYKGkNMp0ZenKI0Se1FF3Ak4c/oPPgu2xa+F68HEnJFRJk0+RsCO+xVZFke+rOJXZyoNKqg31y4V3XbPqCnkhDvG3Pm/uR6V89IiH4q/0uQudf/jh3JkYIKSian5jwwWojcDgGffPLYQ==";
		private const string VENDOR_EXPONENT = "AQAB";

		/// <summary>
		/// Whether signature (base64url) is the vendor's signature of text.
		/// </summary>
		public static bool Verify(string text, string signature)
		{
			byte[] signatureBytes = FromBase64Url(signature);
			if (text == null || signatureBytes == null)
			{
				return false;
			}

			try
			{
				using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
				{
					RSAParameters parameters = new RSAParameters();
					parameters.Modulus = Convert.FromBase64String(VENDOR_MODULUS);
					parameters.Exponent = Convert.FromBase64String(VENDOR_EXPONENT);
					rsa.ImportParameters(parameters);
					using (SHA256 sha = SHA256.Create())
					{
						return rsa.VerifyData(Encoding.UTF8.GetBytes(text), sha, signatureBytes);
					}
				}
			}
			catch (CryptographicException)
			{
				return false;
			}
		}

		/// <summary>
		/// Decodes base64url (RFC 4648, without padding); null when the text is not base64url.
		/// </summary>
		public static byte[] FromBase64Url(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			string base64 = text.Trim().Replace('-', '+').Replace('_', '/');
			switch (base64.Length % 4)
			{
				case 2: base64 += "=="; break;
				case 3: base64 += "="; break;
				case 1: return null;
			}
			try
			{
				return Convert.FromBase64String(base64);
			}
			catch (FormatException)
			{
				return null;
			}
		}
	}
}
