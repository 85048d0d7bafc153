/*
 * Message-list entry pairing a display name with an XmlElement; SubItems builds a new empty list
 * on each call, so an item never has children.
 */
using System.Windows.Forms;
using System.Collections;
using System.Xml;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Interchange
{
	/// <summary>
	/// Summary description for XmlMergeItem.
	/// </summary>
	public class XmlMergeItem : XmlMessageListItem, MessageListItem
	{
    private string name;
    private XmlElement xmlElement;

    public XmlMergeItem (string name, XmlElement xmlElement)
    {
      this.name = name;
      this.xmlElement = xmlElement;
    }

    public string Name
    {
      get { return this.name; }
    }

    public ArrayList SubItems
    {
      get { return new ArrayList (); }
    }

    public XmlElement XmlElement
    {
      get { return this.xmlElement; }
    }
  }
}
