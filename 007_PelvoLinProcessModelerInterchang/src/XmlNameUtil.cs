using System;

namespace PelvoLin.ProcessModeler.Interchange {
	public sealed class XmlNameUtil {
		#region constants

		public const char PrefixNameSeparator = ':';
		public const string XPathDescendantAxis = "descendant::";
		public const string XPathChildAxis = "child::";

		#endregion

		#region static fields

		private static XmlNameUtil instance;

		#endregion

		#region ctor

		private XmlNameUtil() { }

		#endregion

		#region public methods

		/// <summary>
		///   Builds the name
		/// </summary>
		public string Name(string localName, string prefix) {
			// If either part is null the result is "", not a partial name. An empty prefix still
			// yields ":order".
			if (localName != null && prefix != null) return prefix + PrefixNameSeparator + localName;
			else return "";
		}

		/// <summary>
		///   Returns the localname
		/// </summary>
		public string LocalName(string name) {
			if (name != null) {
				// With no separator IndexOf gives -1, so the start is 0 and the whole name comes
				// back. "ns0:order" starts at 4 and gives "order". Only the first separator
				// splits.
				int spaceIndex = name.IndexOf(PrefixNameSeparator) + 1;
				return name.Substring(spaceIndex, name.Length - spaceIndex);
			} else return "";
		}

		/// <summary>
		///   Returns the prefix
		/// </summary>
		public string Prefix(string name) {
			if (name != null) {
				int spaceIndex = name.IndexOf(PrefixNameSeparator);
				// A separator at index 0 yields no prefix, so ":order" has prefix "" while
				// LocalName still returns "order".
				if (spaceIndex > 0) return name.Substring(0, spaceIndex);
			}
			return "";
		}

		/// <summary>
		///    Changes the prefix of the given name
		/// </summary>
		public string ChangePrefix(string name, string newPrefix) {

			return Instance.Name(Instance.LocalName(name), newPrefix);
		}

		/// <summary>
		///   Removes whitespace, parentheses and question marks from a text and encodes the rest as a name token
		/// </summary>
		public string EncodeNmToken(string text) {
			string result = "";
			// The text must not be null, since Length is read without a check.
			for (int i = 0; i < text.Length; i++) 
				if (text[i] != ' ' && text[i] != '\t' && text[i] != '\n' &&
					text[i] != '\r' && text[i] != '(' && text[i] != ')' && text[i] != '?')
					result = result + text[i];

			if (result.Length > 0)
				return System.Xml.XmlConvert.EncodeNmToken(result);
			else return "";
		}

		public string MakeValidQName(string name) {
			string prefix = Prefix(name);
			if (String.IsNullOrEmpty(prefix))
				return System.Xml.XmlConvert.EncodeName(name);
			
			// Only the local part is encoded, and the prefix is kept as it stands.
			string newName = System.Xml.XmlConvert.EncodeName(LocalName(name));
			return Name(newName, prefix);
		}

		#endregion

		#region properties

		/// <summary>
		///   Returns the singleton
		/// </summary>
		public static XmlNameUtil Instance {
			get {
				if (instance == null) instance = new XmlNameUtil();
				return instance;
			}
		}

		#endregion

	}
}
