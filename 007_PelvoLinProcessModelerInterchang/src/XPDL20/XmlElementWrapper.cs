using System;
using System.Xml;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20
{
	/// <summary>
	/// Base for every XPDL element; the owner document must be an XPDLDocument, since XpdlDocument
	/// casts to it.
	/// </summary>
	public class XmlElementWrapper : XmlElement
	{
		//
		// GLOBAL VARIABLES
		//
		public const string IndexedIdSeparator = ":";
		public const string IndexedNameSeparator = ":";

		//
		// CONSTRUCTOR
		//
		public XmlElementWrapper(String elementName, String elementLocalName, String namespaceURI, XPDLDocument document) :
			base(elementName, elementLocalName, namespaceURI, document) { }

		//
		// get
		// #XPDLDocument
		//
		public XPDLDocument XpdlDocument
		{
			// Throws InvalidCastException if the element was created by a plain XmlDocument.
			get { return (XPDLDocument)OwnerDocument; }
		}

		/// <summary>
		/// A null child is ignored and null returned instead of the base exception, so builders may
		/// pass optional children.
		/// </summary>
		public override XmlNode AppendChild(XmlNode newChild)
		{
			if (newChild == null)
				return null;
			else
				return base.AppendChild(newChild);
		}

		public XmlNode AppendChild(XmlNode newChild, String innerText)
		{
			if (newChild == null)
				return null;
			else
			{
				// Text is set before attaching, so the node enters the tree already filled.
				newChild.InnerText = innerText;
				return base.AppendChild(newChild);
			}
		}

		public override XmlNode PrependChild(XmlNode newChild)
		{
			if (newChild == null)
				return null;
			else
				return base.PrependChild(newChild);
		}

		#region MakeIndexedId
		/// <summary>
		/// Make Indexed Id
		/// @param id id string
		/// @param index index integer
		/// @return id:index if index >= 0, id otherwise.
		/// </summary>
		public static String MakeIndexedId(String id, int index)
		{
			// A negative index means "not indexed", e.g. ("Task1", -1) gives "Task1" and ("Task1",
			// 2) gives "Task1:2".
			if (index < 0)
				return id;
			else
				return id + IndexedIdSeparator + index;
		}
		#endregion

		#region IsIndexedId
		/// <summary>
		/// Is Indexed Id
		/// @param indexedId indexed id string
		/// @return true if the indexedId contains an indexed id i.e. id:index.
		/// </summary>
		public static Boolean IsIndexedId(String indexedId)
		{
			// Any separator counts, even with no digits after it, so "a:" is treated as indexed.
			return (indexedId != null && !(indexedId.IndexOf(IndexedIdSeparator) < 0));
		}
		#endregion

		#region GetIndexOfIndexedId
		/// <summary>
		/// Get Index Of Indexed Id
		/// @param indexedId indexed id string
		/// @return index if indexed id, -1 otherwise.
		/// </summary>
		public static int GetIndexOfIndexedId(String indexedId)
		{
			if (IsIndexedId(indexedId))
			{
				// Splits at the first separator, so "a:1:2" yields the text "1:2", which fails to
				// convert.
				int index = indexedId.IndexOf(IndexedIdSeparator) + 1;
				try
				{
					return Convert.ToInt32(indexedId.Substring(index, indexedId.Length - index));
				}
				catch (Exception ex)
				{
					// A non-numeric suffix is logged, not thrown, and falls through to -1.
					PMLogger.Instance.ErrorLog(typeof(XmlElementWrapper), ex.Message);
					PMLogger.Instance.DebugLog(ex);
				}
			}
			return -1;
		}
		#endregion

		#region GetIdOfIndexedId
		/// <summary>
		/// Get Id Of Indexed Id
		/// @param indexedId indexed id string
		/// @return id if indexed id, indexedId otherwise.
		/// </summary>
		public static String GetIdOfIndexedId(String indexedId)
		{
			if (IsIndexedId(indexedId))
				return indexedId.Substring(0, indexedId.IndexOf(IndexedIdSeparator));
			else
				return indexedId;
		}
		#endregion
	}
}
