using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Core.FlowAnalyser
{
	/// <summary>
	/// A key figure of an element: one of its user- or system-defined attributes whose format
	/// marks it as a KPI.
	/// </summary>
	public class KpiAttribute
	{
		private readonly AttributeNode attribute;

		public KpiAttribute(AttributeNode attribute)
		{
			this.attribute = attribute;
		}

		public AttributeNode Attribute
		{
			get { return attribute; }
		}

		/// <summary>
		/// The attribute's full qualified name (its parents' names and its own, joined by dots).
		/// </summary>
		public string FullQualifiedName
		{
			get
			{
				if (attribute is UserDefinedAttribute)
					return ((UserDefinedAttribute)attribute).FullQualifiedName;
				if (attribute is SystemDefinedAttribute)
					return ((SystemDefinedAttribute)attribute).FullQualifiedName;
				return attribute.ANName;
			}
		}
	}
}
