using System.IO;
using System.IO.Compression;
using System.Text;

namespace PelvoLin.ProcessModeler.Core.Util
{
	/// <summary>
	/// Packs a text (its UTF-8 bytes) with the deflate method and unpacks it again; the length of
	/// the original text is kept by the caller.
	/// </summary>
	public static class Compression
	{
		public static byte[] Compress(string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
			using (MemoryStream packed = new MemoryStream())
			{
				using (DeflateStream deflate = new DeflateStream(packed, CompressionMode.Compress, true))
				{
					deflate.Write(bytes, 0, bytes.Length);
				}
				return packed.ToArray();
			}
		}

		/// <summary>
		/// The text of the packed bytes; originalLength is the length of the text that was packed.
		/// </summary>
		public static string Decompress(byte[] compressed, int originalLength)
		{
			using (MemoryStream packed = new MemoryStream(compressed))
			using (DeflateStream deflate = new DeflateStream(packed, CompressionMode.Decompress))
			using (StreamReader reader = new StreamReader(deflate, Encoding.UTF8))
			{
				StringBuilder text = new StringBuilder(originalLength > 0 ? originalLength : 16);
				char[] buffer = new char[4096];
				int read;
				while ((read = reader.Read(buffer, 0, buffer.Length)) > 0)
				{
					text.Append(buffer, 0, read);
				}
				return text.ToString();
			}
		}
	}
}
