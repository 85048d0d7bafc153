/*
 * Holds a risk-control attribute's id, name and format, and exposes its values through a list that
 * subclasses supply. Names are kept within MaxValueLength, and the format is stored as a parsed
 * object that is rebuilt into XML on read. Values passes this object and the subclass's
 * LazyValueList to DBAccess.Instance.Initialize and returns whatever that call returns.
 */
using PelvoLin.ProcessModeler.Database.Util;

using System.Collections;

namespace PelvoLin.ProcessModeler.Database.ObjectData
{
	public abstract class RiskControlAttributeData
	{
		protected const int MaxValueLength = 255;

		private int riskAttributeId;
		private string name;
		/// <summary>
		/// Starts as a string format with empty text, so Format and RiskControlAttributeFormat
		/// return a format object even before one is set.
		/// </summary>
		private RiskControlAttributeFormat riskControlAttributeFormat = new AttributeFormatString(string.Empty);

		public RiskControlAttributeData()
		{ }

		/// <summary>
		/// Чтобы не делать лишних пересборок из xml.
		/// </summary>
		/// <param name="name">Имя атрибута.</param>
		/// <param name="format">Формат в xml (сетова один раз).</param>
		public RiskControlAttributeData(string name, string format)
		{
			this.Name = name;
			this.Format = format;
		}

		public virtual int RiskControlAttributeId
		{
			get { return riskAttributeId; }
			set { riskAttributeId = value; }
		}

		public virtual string Name
		{
			get { return name; }
			set
			{
				// A null name is ignored and the previous name is kept, which is null on a new
				// instance.
				if (value == null)
				{
					return;
				}
				// UTF-16 uses at least two bytes per character, so the byte test is the stricter
				// one: a 200-character name passes the length test but has 400 bytes and is cut.
				if (value.Length > MaxValueLength || System.Text.Encoding.Unicode.GetByteCount(value) > MaxValueLength)
				{
					name = DatabaseHelper.GetCuttedString(value, MaxValueLength);
				}
				else
				{
					name = value;
				}
			}
		}

		protected string Format
		{
			get { return riskControlAttributeFormat.GetXmlString(); }
			// Each set parses the XML into a new format object, and each get serialises that
			// object again.
			set { riskControlAttributeFormat = RiskControlAttributeFormat.MakeFromXml(value); }
		}

		public virtual RiskControlAttributeFormat RiskControlAttributeFormat
		{
			get { return riskControlAttributeFormat; }
		}

		public IList Values
		{
			get { return DBAccess.Instance.Initialize(this, LazyValueList); }
		}

		protected abstract IList LazyValueList { get; set; }
	}
}
