using System;

using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Core.Util
{
	/// <summary>
	/// A link of an attribute or element: its address (URI) and a description to show. In the
	/// attribute explorer it is a node named by its text whose value is its address.
	/// </summary>
	[Serializable]
	public class Hyperlink : AttributeNode
	{
		private string uri = string.Empty;
		private string description = string.Empty;

		public Hyperlink()
		{
		}

		public Hyperlink(string uri, string description)
		{
			URI = uri;
			Description = description;
		}

		public string URI
		{
			get { return uri; }
			set { uri = value ?? string.Empty; }
		}

		public string Description
		{
			get { return description; }
			set { description = value ?? string.Empty; }
		}

		public override string ANName
		{
			get { return ToString(); }
			set { Description = value; }
		}

		public override string ANDescription
		{
			get { return uri; }
		}

		public override object ANValue
		{
			get { return uri; }
			set { URI = value == null ? null : value.ToString(); }
		}

		/// <summary>
		/// The text to show for the link: its description, or its address when it has none.
		/// </summary>
		public override string ToString()
		{
			return description.Trim().Length > 0 ? description : uri;
		}
	}
}
