/*
 * Holds a diagram layout choice (whether to change orientation and whether to stretch, with
 * separate X and Y factors that default to 1.0) and round-trips it through a "layout" XML element.
 * ToXml writes the stretch factors only when stretching is on. FromXml infers stretching back from
 * whether either factor attribute is present, so the two methods must stay in step. Equals and
 * GetHashCode both cover all four fields.
 */
using PelvoLin.ProcessModeler.Common.Logger;
using System;
using System.Xml;

namespace PelvoLin.ProcessModeler.Addin
{
	public class LayoutSetting
	{
		public const float DefaultStretch = 1.0F;

		private bool changeOrientation;

		private bool  stretch;

		private float stretchX = DefaultStretch;

		private float stretchY = DefaultStretch;

		public LayoutSetting()
		{
		}

		public LayoutSetting(bool changeOrientation, bool stretch, float stretchX, float stretchY)
		{
			this.changeOrientation = changeOrientation;
			this.stretch           = stretch;
			this.stretchX          = stretchX;
			this.stretchY          = stretchY;
		}

		public bool ChangeOrientation
		{
			get { return changeOrientation; }
			set { changeOrientation = value; }
		}

		public bool Stretch
		{
			get { return stretch; }
			set { stretch = value; }
		}

		public float StretchX
		{
			get { return stretchX; }
			set { stretchX = value; }
		}

		public float StretchY
		{
			get { return stretchY; }
			set { stretchY = value; }
		}

		/// <summary>
		/// Value equality over all four fields, with the floats compared exactly.
		/// </summary>
		public override bool Equals(object obj)
		{
			return (obj is LayoutSetting) && 
				(changeOrientation == ((LayoutSetting) obj).changeOrientation)  &&
				(stretch           == ((LayoutSetting) obj).stretch)    &&
				(stretchX          == ((LayoutSetting) obj).stretchX)    &&
				(stretchY          == ((LayoutSetting) obj).stretchY);
		}

		/// <summary>
		/// The hash comes from the concatenated text of the four fields, so settings that are equal
		/// under Equals produce the same string and the same hash.
		/// </summary>
		public override int GetHashCode()
		{
			return (
				changeOrientation.ToString() + 
				stretch.ToString() + 
				stretchX.ToString() + 
				stretchY.ToString()).GetHashCode();
		}

		/// <summary>
		/// Returns null when no document is given, and also when CreateElement throws, since that
		/// exception is only logged.
		/// </summary>
		public XmlElement ToXml(XmlDocument xmlDocument)
		{
			XmlElement xmlElement = null;

			if (xmlDocument == null)
				return xmlElement;

			try
			{
				xmlElement = xmlDocument.CreateElement("layout");

				xmlElement.SetAttribute("changeOrientation", changeOrientation.ToString());

				// With stretch off, no factor attributes are written; FromXml reads their absence
				// as stretch off and resets both factors to DefaultStretch.
				if (stretch == true)
				{
					xmlElement.SetAttribute("stretchX", stretchX.ToString());
					xmlElement.SetAttribute("stretchY", stretchY.ToString());
				}
			}
			catch (Exception e)
			{
				PMLogger.Instance.DebugLog(e);
			}

			return xmlElement;
		}

		/// <summary>
		/// A missing attribute leaves its field unchanged. A parse failure is swallowed, and any
		/// fields assigned before it keep their new values.
		/// </summary>
		public void FromXml(XmlElement xmlElement)
		{
			try
			{
				if (xmlElement.HasAttribute("changeOrientation"))
				{
					changeOrientation = Convert.ToBoolean(xmlElement.GetAttribute("changeOrientation"));
				}

				// Example: an element with only stretchX="2" gives stretch true and stretchX 2,
				// while stretchY keeps its current value.
				if (xmlElement.HasAttribute("stretchX") || xmlElement.HasAttribute("stretchY"))
				{
					stretch = true;
					
					if (xmlElement.HasAttribute("stretchX"))
					{
						stretchX = Convert.ToSingle(xmlElement.GetAttribute("stretchX"));
					}
					
					if (xmlElement.HasAttribute("stretchY"))
					{
						stretchY = Convert.ToSingle(xmlElement.GetAttribute("stretchY"));
					}
				}
				else
				{ 
					stretch = false;
					stretchX = LayoutSetting.DefaultStretch;
					stretchY = LayoutSetting.DefaultStretch;
				}
			}
			catch
			{
			}
		}
	}
}
