/*
 * Stores a property's name, type and value in the attributes of the same names on the underlying
 * BPMN object when they exist, and in private fields otherwise. The format lives only in a field.
 * Clone builds a new property through the element factory and copies all four values through the
 * public properties.
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType
{
	/// <summary>A property (a process or activity variable): name, type, value and format.</summary>
	public class BPMNProperty : BPMNSupportingType
	{
		private string propertyName;
		private string propertyType;
		private string propertyValue;
		private string propertyFormat;

		public BPMNProperty() : base("Property")
		{
		}

		private string Get(string attributeName, string field)
		{
			BPMNAttribute attribute = GetAttributeByName(attributeName);
			return attribute != null ? attribute.GetStringAttributeValue() : field;
		}

		/// <summary>
		/// Returns false when no attribute of that name exists, telling the setter to keep the
		/// value in its field instead.
		/// </summary>
		private bool Set(string attributeName, string value)
		{
			BPMNAttribute attribute = GetAttributeByName(attributeName);
			if (attribute == null)
				return false;
			attribute.SetStringAttributeValue(value);
			return true;
		}

		public string PropertyName
		{
			get { return Get("Name", propertyName); }
			set { if (!Set("Name", value)) propertyName = value; }
		}

		public string PropertyType
		{
			get { return Get("Type", propertyType); }
			set { if (!Set("Type", value)) propertyType = value; }
		}

		public string PropertyValue
		{
			get { return Get("Value", propertyValue); }
			set { if (!Set("Value", value)) propertyValue = value; }
		}

		/// <summary>The format of the value (kept with the property, not in the BPMN description).</summary>
		public string PropertyFormat
		{
			get { return propertyFormat; }
			set { propertyFormat = value; }
		}

		public BPMNProperty Clone()
		{
			// Each value is read from this property's attribute or field and written through the
			// clone's setters, so it lands in whichever store the clone has.
			BPMNProperty clone = BPMNElementFactory.GetInstance().CreateProperty();
			clone.PropertyName = PropertyName;
			clone.PropertyType = PropertyType;
			clone.PropertyValue = PropertyValue;
			clone.PropertyFormat = PropertyFormat;
			return clone;
		}
	}
}
