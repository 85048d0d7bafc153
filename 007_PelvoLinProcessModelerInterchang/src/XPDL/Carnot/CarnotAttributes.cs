using System;

using PelvoLin.ProcessModeler.Interchange.XPDL.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Carnot
{
	/// <summary>
	/// Carnot element holding the attributes.
	/// </summary>
	public class CarnotAttributes: CarnotElement
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="document">The document this element belongs to.</param>
		/// <param name="isLoading">Specifies is it needed to load attributes and XML contents from the document.</param>
		public CarnotAttributes(XPDLDocument document, bool isLoading)
			: base("Attributes", document, isLoading)
		{
		}

		/// <summary>
		/// Constructor with a first attribute.
		/// </summary>
		/// <param name="carnotAttribute">The CarnotAttribute child of this element.</param>
		/// <param name="document">The document this element belongs to.</param>
		public CarnotAttributes(CarnotAttribute carnotAttribute, XPDLDocument document)
			: base("carnot", "Attributes", "http://www.carnot.ag/xpdl/3.1", document)
		{
			AppendChild(carnotAttribute);
		}

		/// <summary>
		/// Removes any attribute with this name first, so at most one child per name is kept.
		/// </summary>
		public void SetChildAttribute(string attributeName, CarnotAttribute carnotAttribute)
		{
			RemoveChildAttributeByName(attributeName);
			AppendChild(carnotAttribute);
		}

		public bool HasChildAttribute(string attributeName)
		{
			return GetChildAttributeByName(attributeName) != null;
		}

		public CarnotAttribute GetChildAttributeByName(string attributeName)
		{
			CarnotElement child = GetChildElementByName("Attribute", attributeName);

			if (child is CarnotAttribute)
				return (CarnotAttribute)child;

			return null;
		}

		/// <summary>
		/// Returns the removed attribute, or null if no child with this name was a CarnotAttribute.
		/// </summary>
		public CarnotAttribute RemoveChildAttributeByName(string attributeName)
		{
			CarnotElement child = GetChildElementByName("Attribute", attributeName);

			if (child is CarnotAttribute)
				return (CarnotAttribute)RemoveChild(child);

			return null;
		}
	};
}
