using System.Xml;

namespace PelvoLin.ProcessModeler.Core.Util
{
	/// <summary>
	/// A message list entry that refers to an XML element, which the list can show.
	/// </summary>
	public interface XmlMessageListItem : MessageListItem
	{
		XmlElement XmlElement { get; }
	}
}
