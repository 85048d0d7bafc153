using System;
using System.Text;

namespace PelvoLin.ProcessModeler.Core.Util
{
	public sealed class StringHelper
	{
		private StringHelper()
		{
		}

		/// <summary>
		/// The text without control characters (line breaks and tabs become spaces), so it can
		/// serve as a name.
		/// </summary>
		public static string CleanControlCharacters(string text)
		{
			if (text == null)
			{
				return null;
			}
			StringBuilder clean = new StringBuilder(text.Length);
			foreach (char c in text)
			{
				if (c == '\r' || c == '\n' || c == '\t')
				{
					clean.Append(' ');
				}
				else if (!char.IsControl(c))
				{
					clean.Append(c);
				}
			}
			return clean.ToString();
		}

		/// <summary>
		/// Whether the text is a GUID.
		/// </summary>
		public static bool IsGuid(string text)
		{
			Guid guid;
			return IsGuid(text, out guid);
		}

		public static bool IsGuid(string text, out Guid guid)
		{
			guid = Guid.Empty;
			return text != null && Guid.TryParse(text.Trim(), out guid);
		}

		/// <summary>
		/// Null, empty and whitespace-only text count as the same.
		/// </summary>
		public static bool IsEmptyOrVoid(string text)
		{
			return text == null || text.Trim().Length == 0;
		}

		/// <summary>
		/// Whether the texts are equal, an empty text being equal to null.
		/// </summary>
		public static bool IsEqual(string a, string b)
		{
			if (IsEmptyOrVoid(a))
			{
				return IsEmptyOrVoid(b);
			}
			return a.Equals(b);
		}
	}
}
