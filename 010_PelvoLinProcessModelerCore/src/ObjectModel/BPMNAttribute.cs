using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>
	/// A BPMN attribute of an object as the BPMN description gives it: a name, the type of its
	/// values, a cardinality, defaults, allowed values and conditions. The values are basic values
	/// (BPMNBasicType), supporting types or BPMN objects.
	/// </summary>
	public class BPMNAttribute : AttributeNode
	{
		private BPMNObject owner;
		private AttributeDefinition definition;
		private ArrayList values = new ArrayList();

		internal BPMNAttribute(BPMNObject owner, AttributeDefinition definition)
		{
			this.owner = owner;
			this.definition = definition;
			DefinitionKind kind = definition.Kind;
			if (kind == DefinitionKind.Basic)
			{
				foreach (string defaultValue in definition.DefaultValues)
				{
					values.Add(new BPMNBasicType(definition.TypeRefName, defaultValue));
					if (values.Count >= definition.Max)
						break;
				}
				if (values.Count == 0 && definition.Min > 0)
					values.Add(new BPMNBasicType(definition.TypeRefName));
			}
			else if (kind == DefinitionKind.Supporting && definition.Min > 0)
			{
				for (int i = 0; i < definition.Min; i++)
				{
					BPMNSupportingType value = BPMNElementFactory.GetInstance().CreateSupporingType(definition.TypeRefName);
					value.OwnerBPMNAttribute = this;
					values.Add(value);
				}
			}
		}

		internal AttributeDefinition Definition
		{
			get { return definition; }
		}

		/// <summary>The simple name of the attribute (e.g. "Name", "TaskType").</summary>
		public string Name
		{
			get { return definition.Name; }
		}

		public string LocalizedName
		{
			get { return definition.Name; }
		}

		public string LocalizedSpecDesc
		{
			get { return definition.SpecDescription; }
		}

		/// <summary>The name of the type of the values ("String", "Integer", a supporting type, ...).</summary>
		public string TypeRefName
		{
			get { return definition.TypeRefName; }
		}

		/// <summary>The kind of the values' type: basic, supporting or element type.</summary>
		public PelvoLin.ProcessModeler.BPMNSpecification.BPMNType Type
		{
			get
			{
				switch (definition.Kind)
				{
					case DefinitionKind.Basic: return PelvoLin.ProcessModeler.BPMNSpecification.BPMNType.BasicType;
					case DefinitionKind.Supporting: return PelvoLin.ProcessModeler.BPMNSpecification.BPMNType.SupportingType;
					default: return PelvoLin.ProcessModeler.BPMNSpecification.BPMNType.ElementType;
				}
			}
		}

		public AttributeCardinality Cardinality
		{
			get { return new AttributeCardinality(definition.Min, definition.Max); }
		}

		/// <summary>The object that holds this attribute.</summary>
		public BPMNObject OwnerBPMNObject
		{
			get { return owner; }
		}

		/// <summary>
		/// The object that handles the attribute: the one that holds it, for an attribute of a
		/// supporting type (an event detail, a web service, ...) that supporting type; the callers
		/// walk up through its OwnerBPMNAttribute to the element.
		/// </summary>
		public BPMNObject AttributeHandler
		{
			get { return owner; }
		}

		/// <summary>
		/// Whether the conditions of the description hold: each named attribute of the owner has
		/// one of the required values (an attribute not applicable itself fails the condition).
		/// </summary>
		public bool ConditionsFulfilled()
		{
			if (definition.Conditions.Count == 0)
				return true;
			Dictionary<string, bool> fulfilled = new Dictionary<string, bool>();
			foreach (KeyValuePair<string, string> condition in definition.Conditions)
			{
				if (!fulfilled.ContainsKey(condition.Key))
					fulfilled[condition.Key] = false;
				BPMNAttribute other = owner.GetAttributeByName(condition.Key);
				if (other != null && other != this && other.ConditionsFulfilled()
					&& other.GetStringAttributeValue() == condition.Value)
					fulfilled[condition.Key] = true;
			}
			foreach (bool ok in fulfilled.Values)
				if (!ok)
					return false;
			return true;
		}

		#region Values

		public IBPMNAttributeValue GetAttributeValue()
		{
			return values.Count > 0 ? (IBPMNAttributeValue)values[0] : null;
		}

		public IBPMNAttributeValue GetAttributeValue(int index)
		{
			return index >= 0 && index < values.Count ? (IBPMNAttributeValue)values[index] : null;
		}

		public IBPMNAttributeValue[] GetAttributeValues()
		{
			return (IBPMNAttributeValue[])values.ToArray(typeof(IBPMNAttributeValue));
		}

		public ArrayList GetAttributeValuesCollection()
		{
			return values;
		}

		private void CheckValue(IBPMNAttributeValue value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			if (definition.Kind == DefinitionKind.Basic && !(value is BPMNBasicType))
				throw new ArgumentException("Attribute " + Name + " takes basic values of type " + TypeRefName + ".");
			if (definition.Kind == DefinitionKind.Supporting && !(value is BPMNSupportingType))
				throw new ArgumentException("Attribute " + Name + " takes values of the supporting type " + TypeRefName + ".");
			if (value is BPMNBasicType)
				CheckAllowed(((BPMNBasicType)value).ToString());
		}

		private void CheckAllowed(string value)
		{
			if (definition.AllowedValues.Count > 0 && !definition.AllowedValues.Contains(value))
				throw new ArgumentException("'" + value + "' is not an allowed value of attribute " + Name + ".");
		}

		private void Adopt(IBPMNAttributeValue value)
		{
			if (value is BPMNSupportingType)
				((BPMNSupportingType)value).OwnerBPMNAttribute = this;
		}

		/// <summary>Adds a value; refused (InvalidOperationException) when the attribute holds its maximum already.</summary>
		public void AddAttributeValue(IBPMNAttributeValue value)
		{
			CheckValue(value);
			if (values.Count >= definition.Max)
				throw new InvalidOperationException("Attribute " + Name + " takes at most " + definition.Max + " value(s).");
			Adopt(value);
			values.Add(value);
			OnChanged();
		}

		/// <summary>Replaces all values by this one.</summary>
		public void SetAttributeValue(IBPMNAttributeValue value)
		{
			CheckValue(value);
			values.Clear();
			Adopt(value);
			values.Add(value);
			OnChanged();
		}

		public void ClearAttributeValues()
		{
			ClearAttributeValues(true);
		}

		public void ClearAttributeValues(bool raiseEvent)
		{
			if (values.Count == 0)
				return;
			values.Clear();
			if (raiseEvent)
				OnChanged();
		}

		/// <summary>Removes the value at the index and tells the listeners.</summary>
		public void RemoveAttributeValue(int index)
		{
			values.RemoveAt(index);
			BPMNElementModel model = owner != null ? owner.ElementModel : null;
			if (model != null)
				model.EventProvider.OnBpmnAttributeValueRemoved(this, index);
			OnChanged();
		}

		/// <summary>Sets a single basic value (converted to the attribute's type).</summary>
		public void SetBasicTypeAttributeValue(object value)
		{
			if (definition.Kind != DefinitionKind.Basic)
				throw new InvalidOperationException("Attribute " + Name + " does not take basic values.");
			BPMNBasicType basic = new BPMNBasicType(definition.TypeRefName, value);
			CheckAllowed(basic.ToString());
			if (values.Count == 1 && values[0] is BPMNBasicType && object.Equals(((BPMNBasicType)values[0]).Value, basic.Value))
				return;
			values.Clear();
			values.Add(basic);
			OnChanged();
		}

		/// <summary>Sets a single basic value from its text; refused when not an allowed value.</summary>
		public void SetStringAttributeValue(string value)
		{
			SetBasicTypeAttributeValue(value);
		}

		/// <summary>The text of the first value; empty when there is none.</summary>
		public string GetStringAttributeValue()
		{
			if (values.Count == 0 || values[0] == null)
				return string.Empty;
			object value = values[0];
			if (value is BPMNObject && !(value is BPMNSupportingType))
				return ((BPMNObject)value).GetId();
			return value.ToString();
		}

		public string GetLocalizedStringAttributeValue()
		{
			return GetStringAttributeValue();
		}

		public int GetIntAttributeValue()
		{
			BPMNBasicType basic = GetAttributeValue() as BPMNBasicType;
			if (basic == null || basic.Value == null)
				return 0;
			return System.Convert.ToInt32(basic.Value, CultureInfo.InvariantCulture);
		}

		public bool GetBoolAttributeValue()
		{
			BPMNBasicType basic = GetAttributeValue() as BPMNBasicType;
			if (basic == null || basic.Value == null)
				return false;
			if (basic.Value is bool)
				return (bool)basic.Value;
			bool result;
			return bool.TryParse(basic.ToString(), out result) && result;
		}

		public string GetDateAttributeValueAsString()
		{
			BPMNBasicType basic = GetAttributeValue() as BPMNBasicType;
			if (basic == null || basic.Value == null)
				return string.Empty;
			if (basic.Value is DateTime)
				return ((DateTime)basic.Value).ToString(CultureInfo.CurrentCulture);
			return basic.ToString();
		}

		/// <summary>The value of a basic attribute, or its first default when it holds none.</summary>
		public object GetValueOrDefaultValue()
		{
			BPMNBasicType basic = GetAttributeValue() as BPMNBasicType;
			if (basic != null)
				return basic.ToString();
			if (values.Count > 0)
				return values[0];
			return definition.DefaultValues.Count > 0 ? definition.DefaultValues[0] : string.Empty;
		}

		#endregion

		#region Allowed values

		public string[] GetAllowedValues()
		{
			return definition.AllowedValues.ToArray();
		}

		public ArrayList GetAllowedValuesCollection()
		{
			return new ArrayList(definition.AllowedValues);
		}

		public ArrayList GetLocalizedAllowedValues()
		{
			return new ArrayList(definition.AllowedValues);
		}

		#endregion

		/// <summary>
		/// The name qualified by the names of the supporting types above it, joined by the
		/// separator; with the element prefix "bpmn" leads (the prefix of the fully qualified names
		/// of BPMN attributes, beside "system" and "user").
		/// </summary>
		public string GetFullQualifiedName(char separator, bool withElementPrefix)
		{
			string name = Name;
			BPMNObject current = owner;
			while (current is BPMNSupportingType && ((BPMNSupportingType)current).OwnerBPMNAttribute != null)
			{
				BPMNAttribute parent = ((BPMNSupportingType)current).OwnerBPMNAttribute;
				name = parent.Name + separator + name;
				current = parent.OwnerBPMNObject;
			}
			if (withElementPrefix)
				name = "bpmn" + separator + name;
			return name;
		}

		private void OnChanged()
		{
			BPMNElementModel model = owner != null ? owner.ElementModel : null;
			if (model != null)
				model.EventProvider.OnBpmnAttributeChanged(this);
		}

		public override string ToString()
		{
			return GetStringAttributeValue();
		}

		/// <summary>
		/// The values as text, several values on lines of their own; the lines of nested values
		/// (supporting types) are indented indentLevel times by the indent text.
		/// </summary>
		public string ToString(int indentLevel, string indent)
		{
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			foreach (IBPMNAttributeValue value in values)
			{
				if (value == null)
					continue;
				string valueText = value.ToString(indentLevel, indent);
				if (text.Length > 0)
					text.Append("\r\n");
				text.Append(valueText);
			}
			return text.ToString();
		}

		/// <summary>The text of the value at the index; empty when there is none.</summary>
		public string GetStringAttributeValue(int index)
		{
			if (index < 0 || index >= values.Count || values[index] == null)
				return string.Empty;
			object value = values[index];
			if (value is BPMNObject && !(value is BPMNSupportingType))
				return ((BPMNObject)value).GetId();
			return value.ToString();
		}

		/// <summary>The date of a Date attribute; DateTime.MinValue when it holds none.</summary>
		public DateTime GetDateAttributeValue()
		{
			BPMNBasicType basic = GetAttributeValue() as BPMNBasicType;
			if (basic == null || basic.Value == null)
				return DateTime.MinValue;
			if (basic.Value is DateTime)
				return (DateTime)basic.Value;
			DateTime result;
			return DateTime.TryParse(basic.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out result) ? result : DateTime.MinValue;
		}

		#region AttributeNode

		public override string ANName
		{
			get { return Name; }
		}

		public override string ANDisplayName
		{
			get { return LocalizedName; }
		}

		public override string ANDescription
		{
			get { return LocalizedSpecDesc; }
		}

		public override object ANValue
		{
			get
			{
				BPMNBasicType basic = GetAttributeValue() as BPMNBasicType;
				return basic != null ? basic.Value : null;
			}
			set { SetBasicTypeAttributeValue(value); }
		}

		/// <summary>The kind of value the attribute explorer edits: dates, documentation texts, other basic values.</summary>
		public override Type ANType
		{
			get
			{
				if (definition.Kind != DefinitionKind.Basic)
					return typeof(object);
				Type clrType = BPMNBasicType.ClrType(TypeRefName);
				if (clrType == typeof(DateTime))
					return typeof(PelvoLin.ProcessModeler.Core.Util.PMDateTime);
				if (clrType == typeof(string))
					return typeof(StringDoc);
				return clrType;
			}
		}

		public override bool ANVisible
		{
			get { return ConditionsFulfilled(); }
		}

		public override bool ANUserView
		{
			get { return true; }
		}

		/// <summary>Whether an attribute of the owner applies only for some values of this one.</summary>
		public override bool ANIsConditional
		{
			get
			{
				if (owner == null)
					return false;
				foreach (BPMNAttribute other in owner.GetAttributesCollection())
					foreach (KeyValuePair<string, string> condition in other.definition.Conditions)
						if (condition.Key == Name)
							return true;
				return false;
			}
		}

		public override bool ANIsCollection
		{
			get { return definition.Max > 1 || definition.Kind != DefinitionKind.Basic; }
		}

		public override IList ANAllowedValues
		{
			get { return definition.AllowedValues.Count > 0 ? GetAllowedValuesCollection() : null; }
		}

		public override IList ANLocalizedAllowedValues
		{
			get { return definition.AllowedValues.Count > 0 ? GetLocalizedAllowedValues() : null; }
		}

		public override List<AttributeNode> ANNodes
		{
			get
			{
				if (!ANIsCollection)
					return null;
				List<AttributeNode> nodes = new List<AttributeNode>();
				foreach (object value in values)
					if (value is AttributeNode)
						nodes.Add((AttributeNode)value);
				return nodes;
			}
		}

		public override bool ANCanAddNodes
		{
			get { return ANIsCollection && values.Count < definition.Max; }
		}

		public override bool ANAddNode(AttributeNode attributeNode)
		{
			if (!(attributeNode is IBPMNAttributeValue) || values.Count >= definition.Max)
				return false;
			try
			{
				AddAttributeValue((IBPMNAttributeValue)attributeNode);
				return true;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		public override bool ANRemoveNode(AttributeNode attributeNode)
		{
			int index = values.IndexOf(attributeNode);
			if (index < 0 || values.Count <= definition.Min)
				return false;
			RemoveAttributeValue(index);
			return true;
		}

		#endregion
	}
}
