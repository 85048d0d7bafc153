using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PelvoLin.ProcessModeler.Core.Util
{
	/// <summary>
	/// SHA-1 checksums of contents and files, as hex strings.
	/// </summary>
	public sealed class ChecksumHelper
	{
		private ChecksumHelper()
		{
		}

		/// <summary>
		/// The SHA-1 of the bytes as 40 upper-case hex digits.
		/// </summary>
		public static string GetSHA1CheckSum(byte[] content)
		{
			using (SHA1 sha = SHA1.Create())
			{
				return ToHex(sha.ComputeHash(content ?? new byte[0]));
			}
		}

		/// <summary>
		/// The SHA-1 of the file's content as 40 upper-case hex digits; empty when the file cannot
		/// be read.
		/// </summary>
		public static string GetSHA1CheckSumInternal(string fileName)
		{
			try
			{
				using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				using (SHA1 sha = SHA1.Create())
				{
					return ToHex(sha.ComputeHash(stream));
				}
			}
			catch (IOException)
			{
				return string.Empty;
			}
			catch (UnauthorizedAccessException)
			{
				return string.Empty;
			}
		}

		private static string ToHex(byte[] hash)
		{
			StringBuilder hex = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash)
			{
				hex.Append(b.ToString("X2"));
			}
			return hex.ToString();
		}
	}
}
