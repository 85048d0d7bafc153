using System;
using System.Globalization;
using System.Xml;

namespace PelvoLin.ProcessModeler.Core.Util
{
	/// <summary>
	/// Reads settings from XML elements. Each Read method sets value (and returns true) only when
	/// the element has the attribute and its text is of the right kind; otherwise value keeps what
	/// it held (the default).
	/// </summary>
	public class XmlHelper
	{
		private static XmlHelper instance;

		private XmlHelper()
		{
		}

		public static XmlHelper Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new XmlHelper();
				}
				return instance;
			}
		}

		public bool ReadStringAttribute(XmlElement element, string name, ref string value)
		{
			if (element != null && element.HasAttribute(name))
			{
				value = element.GetAttribute(name);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Accepts true/false in any case and 1/0.
		/// </summary>
		public bool ReadBoolAttribute(XmlElement element, string name, ref bool value)
		{
			if (element == null || !element.HasAttribute(name))
			{
				return false;
			}
			string text = element.GetAttribute(name).Trim();
			bool result;
			if (bool.TryParse(text, out result))
			{
				value = result;
				return true;
			}
			if (text == "1" || text == "0")
			{
				value = text == "1";
				return true;
			}
			return false;
		}

		public bool ReadIntAttribute(XmlElement element, string name, ref int value)
		{
			int result;
			if (element != null && element.HasAttribute(name)
				&& int.TryParse(element.GetAttribute(name).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
			{
				value = result;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reads a date written in the PM format (PMDateTime).
		/// </summary>
		public bool ReadDateTimeAttribute(XmlElement element, string name, ref PMDateTime value)
		{
			if (element == null || !element.HasAttribute(name))
			{
				return false;
			}
			PMDateTime result = PMDateTime.MakeFromPMDateTimeString(element.GetAttribute(name));
			if (result == null)
			{
				return false;
			}
			value = result;
			return true;
		}

		/// <summary>
		/// The first child element of parent with the tag name, or null.
		/// </summary>
		public XmlElement GetElementByTagName(XmlElement parent, string tagName)
		{
			if (parent == null)
			{
				return null;
			}
			foreach (XmlNode child in parent.ChildNodes)
			{
				XmlElement element = child as XmlElement;
				if (element != null && element.Name == tagName)
				{
					return element;
				}
			}
			return null;
		}
	}
}
