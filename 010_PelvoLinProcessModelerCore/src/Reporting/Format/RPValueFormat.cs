using System;
using System.Globalization;
using System.Xml;

namespace PelvoLin.ProcessModeler.Core.Reporting.Format
{
	/// <summary>
	/// The format of the values of a report column: a prefix and a postfix around the value's text
	/// and the alignment of the cell. The plain format writes a value as its text; the subclasses
	/// format booleans, numbers and dates.
	/// </summary>
	public class RPValueFormat : ICloneable
	{
		public enum TextAlign
		{
			Left = 0,
			Center = 1,
			Right = 2
		}

		private string prefix = string.Empty;
		private string postfix = string.Empty;
		private TextAlign alignment = TextAlign.Left;

		public string Prefix
		{
			get { return prefix; }
			set { prefix = value == null ? string.Empty : value; }
		}

		public string Postfix
		{
			get { return postfix; }
			set { postfix = value == null ? string.Empty : value; }
		}

		public TextAlign Alignment
		{
			get { return alignment; }
			set { alignment = value; }
		}

		/// <summary>
		/// The cell value of the given attribute value: null stays null, anything else becomes the
		/// text between prefix and postfix.
		/// </summary>
		public virtual object Format(object value)
		{
			if (value == null)
			{
				return null;
			}
			string text = ValueText(value);
			if (text == null || text.Length == 0)
			{
				return text;
			}
			return prefix + text + postfix;
		}

		protected virtual string ValueText(object value)
		{
			return Convert.ToString(value, CultureInfo.CurrentCulture);
		}

		public virtual object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>
		/// The format that suits an attribute of the given type name (the BPMN basic types and
		/// the user-defined attribute formats).
		/// </summary>
		public static RPValueFormat MakeFormat(string typeName)
		{
			switch (typeName)
			{
				case "Boolean":
					return new RPBoolFormat();
				case "Integer":
					return new RPIntegerFormat();
				case "Float":
				case "Double":
				case "Number":
				case "Currency":
				case "Percent":
					return new RPDoubleFormat();
				case "Date":
				case "DateTime":
				case "Time":
					return new RPDateTimeFormat();
				default:
					return new RPValueFormat();
			}
		}

		/// <summary>
		/// Writes the format as an element named "format"; its "type" attribute names the kind.
		/// </summary>
		public XmlElement ToXml(XmlDocument document)
		{
			XmlElement element = document.CreateElement("format");
			element.SetAttribute("type", TypeName);
			element.SetAttribute("prefix", prefix);
			element.SetAttribute("postfix", postfix);
			element.SetAttribute("align", alignment.ToString());
			WriteXml(element);
			return element;
		}

		/// <summary>
		/// Reads a format written by ToXml; null when the element is missing.
		/// </summary>
		public static RPValueFormat FromXml(XmlElement element)
		{
			if (element == null)
			{
				return null;
			}
			RPValueFormat format;
			switch (element.GetAttribute("type"))
			{
				case "bool":
					format = new RPBoolFormat();
					break;
				case "integer":
					format = new RPIntegerFormat();
					break;
				case "double":
					format = new RPDoubleFormat();
					break;
				case "datetime":
					format = new RPDateTimeFormat();
					break;
				default:
					format = new RPValueFormat();
					break;
			}
			format.Prefix = element.GetAttribute("prefix");
			format.Postfix = element.GetAttribute("postfix");
			string align = element.GetAttribute("align");
			if (align.Length > 0)
			{
				format.Alignment = (TextAlign) Enum.Parse(typeof(TextAlign), align, true);
			}
			format.ReadXml(element);
			return format;
		}

		protected virtual string TypeName
		{
			get { return "string"; }
		}

		protected virtual void WriteXml(XmlElement element)
		{
		}

		protected virtual void ReadXml(XmlElement element)
		{
		}
	}
}
