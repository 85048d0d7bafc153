using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>
	/// Base of every BPMN object (diagram, process, elements, supporting types): the BPMN
	/// attributes that the BPMN description gives its type, the system- and user-defined
	/// attributes, and the external id that an import or export maps it by.
	/// </summary>
	public abstract partial class BPMNObject : AttributeNode, IBPMNAttributeValue
	{
		private string typeName;
		private ArrayList attributes = new ArrayList();
		private ArrayList systemDefinedAttributes = new ArrayList();
		private ArrayList userDefinedAttributes = new ArrayList();
		private string id;

		protected BPMNObject(string typeName)
		{
			this.typeName = typeName;
			TypeDefinition definition = LookupDefinition(typeName);
			if (definition != null)
				foreach (AttributeDefinition attributeDefinition in definition.Attributes)
					attributes.Add(new BPMNAttribute(this, attributeDefinition));
		}

		internal virtual TypeDefinition LookupDefinition(string typeName)
		{
			return BPMNDefinitions.GetElementType(typeName);
		}

		/// <summary>The BPMN type name of the object ("Task", "Pool", "Diagram", ...).</summary>
		public string Name
		{
			get { return typeName; }
		}

		/// <summary>The name of the object's type in the user's language.</summary>
		public virtual string LocalizedName
		{
			get { return LocalizedTypeName(typeName); }
		}

		/// <summary>
		/// The localized name of a type of the BPMN description: the resource "spec.xml." + the
		/// type name in lower case without '_', '-' and blanks (e.g. "spec.xml.subprocess"); the
		/// type name itself when there is none.
		/// </summary>
		internal static string LocalizedTypeName(string typeName)
		{
			if (typeName == null)
				return string.Empty;
			string key = "spec.xml." + typeName.ToLower(CultureInfo.InvariantCulture).Replace("_", "").Replace("-", "").Replace(" ", "");
			string text = CoreResourceHelper.Instance.GetStringValueOrEmpty(key, false);
			return text != null && text.Length > 0 ? text : typeName;
		}

		/// <summary>The model the object belongs to; null while it is in none.</summary>
		public virtual BPMNElementModel ElementModel
		{
			get { return null; }
		}

		#region Id and name

		public string GetId()
		{
			BPMNAttribute idAttribute = GetAttributeByName("Id");
			if (idAttribute != null)
				return idAttribute.GetStringAttributeValue();
			return id ?? string.Empty;
		}

		/// <summary>Gives the object a new unique id.</summary>
		public void CreateNewID()
		{
			string newId = Guid.NewGuid().ToString();
			BPMNAttribute idAttribute = GetAttributeByName("Id");
			if (idAttribute != null)
				idAttribute.SetStringAttributeValue(newId);
			else
				id = newId;
		}

		public string GetName()
		{
			BPMNAttribute nameAttribute = GetAttributeByName("Name");
			return nameAttribute != null ? nameAttribute.GetStringAttributeValue() : string.Empty;
		}

		/// <summary>The attribute whose value the shape shows: the name.</summary>
		public virtual BPMNAttribute GetDisplayAttribute()
		{
			return GetAttributeByName("Name");
		}

		public bool IsUnnamed()
		{
			BPMNAttribute display = GetDisplayAttribute();
			return display == null || display.GetStringAttributeValue().Trim().Length == 0;
		}

		/// <summary>The name to show: the display attribute's value, or the localized type name when unnamed.</summary>
		public virtual string DisplayText
		{
			get { return IsUnnamed() ? LocalizedName : GetDisplayAttribute().GetStringAttributeValue(); }
		}

		/// <summary>The id by which an import or export maps the object (its ExternalId attribute); null when it has none.</summary>
		public string GetExternalId()
		{
			SystemDefinedAttribute sda = GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.ExternalId);
			return sda != null ? sda.ValueAsString : null;
		}

		/// <summary>Sets the external id (the ExternalId attribute is made when the object has none).</summary>
		public void SetExternalId(string externalId)
		{
			SystemDefinedAttribute sda = GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.ExternalId);
			if (sda == null)
				SystemDefinedAttribute.CreateByType(SystemDefinedAttribute.AttributeType.ExternalId, this, externalId);
			else
				sda.Value = externalId;
		}

		/// <summary>
		/// Whether the object stands for an element of the repository: it is identical to one (its
		/// REPOSITORY_REFERENCE names it). Its attributes then come from the repository.
		/// </summary>
		public virtual bool IsRepositoryElement
		{
			get
			{
				SystemDefinedAttribute sda = GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.REPOSITORY_REFERENCE);
				return sda != null && sda.ValueAsString.Length > 0;
			}
		}

		/// <summary>The hyperlinks of the object (those of its Hyperlink attribute); empty when it has none.</summary>
		public ArrayList GetHyperlinksCollection()
		{
			SystemDefinedAttribute sda = GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Hyperlink);
			return sda != null ? sda.GetHyperlinksCollection() : new ArrayList();
		}

		#endregion

		#region BPMN attributes

		public virtual BPMNAttribute GetAttributeByName(string name)
		{
			foreach (BPMNAttribute attribute in attributes)
				if (attribute.Name == name)
					return attribute;
			return null;
		}

		/// <summary>The attribute when its conditions hold, else null.</summary>
		public BPMNAttribute GetAttributeByNameIfConditionsFulfilled(string name)
		{
			BPMNAttribute attribute = GetAttributeByName(name);
			return attribute != null && attribute.ConditionsFulfilled() ? attribute : null;
		}

		/// <summary>
		/// The attribute when its conditions hold; with searchSupportingTypes also the attributes of
		/// the supporting types that the object's attributes hold are searched.
		/// </summary>
		public BPMNAttribute GetAttributeByNameIfConditionsFulfilled(string name, bool searchSupportingTypes)
		{
			BPMNAttribute attribute = GetAttributeByNameIfConditionsFulfilled(name);
			if (attribute != null || !searchSupportingTypes)
				return attribute;
			foreach (BPMNAttribute own in attributes)
			{
				if (!own.ConditionsFulfilled())
					continue;
				foreach (object value in own.GetAttributeValuesCollection())
				{
					BPMNSupportingType supportingType = value as BPMNSupportingType;
					if (supportingType == null)
						continue;
					attribute = supportingType.GetAttributeByNameIfConditionsFulfilled(name, true);
					if (attribute != null)
						return attribute;
				}
			}
			return null;
		}

		public BPMNAttribute[] GetAttributes()
		{
			return (BPMNAttribute[])attributes.ToArray(typeof(BPMNAttribute));
		}

		public ArrayList GetAttributesCollection()
		{
			return attributes;
		}

		/// <summary>The text of an attribute; empty when the object has no such attribute.</summary>
		internal string GetAttributeText(string name)
		{
			BPMNAttribute attribute = GetAttributeByName(name);
			return attribute != null ? attribute.GetStringAttributeValue() : string.Empty;
		}

		/// <summary>Sets the text of an attribute; refused (InvalidOperationException) when the object has no such attribute.</summary>
		internal void SetAttributeText(string name, string value)
		{
			BPMNAttribute attribute = GetAttributeByName(name);
			if (attribute == null)
				throw new InvalidOperationException(Name + " has no attribute " + name + ".");
			attribute.SetStringAttributeValue(value);
		}

		#endregion

		#region System-defined attributes

		public ArrayList GetSystemDefinedAttributesCollection()
		{
			return systemDefinedAttributes;
		}

		/// <summary>
		/// The system-defined attributes of the object; with copy a list of their own that the
		/// caller may keep or walk while the object's attributes change. The children of an
		/// attribute are not in the list: the callers reach them through GetChildsCollection.
		/// </summary>
		public ArrayList GetSystemDefinedAttributesCollection(bool copy)
		{
			return copy ? new ArrayList(systemDefinedAttributes) : systemDefinedAttributes;
		}

		/// <summary>The system-defined attributes with their children, each child after its parent.</summary>
		internal ArrayList GetSystemDefinedAttributesWithChilds()
		{
			ArrayList result = new ArrayList();
			foreach (SystemDefinedAttribute sda in systemDefinedAttributes)
				AddWithChilds(sda, result);
			return result;
		}

		private static void AddWithChilds(SystemDefinedAttribute sda, ArrayList result)
		{
			result.Add(sda);
			foreach (SystemDefinedAttribute child in sda.GetChildsCollection())
				AddWithChilds(child, result);
		}

		public SystemDefinedAttribute GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType type)
		{
			foreach (SystemDefinedAttribute sda in systemDefinedAttributes)
				if (sda.AttrType == type)
					return sda;
			return null;
		}

		/// <summary>Adds a system-defined attribute; one of a type replaces the one there is.</summary>
		public void AddSystemDefinedAttribute(SystemDefinedAttribute systemDefinedAttribute)
		{
			SystemDefinedAttribute existing = GetSystemDefinedAttributeByType(systemDefinedAttribute.AttrType);
			if (existing != null)
				systemDefinedAttributes.Remove(existing);
			systemDefinedAttribute.AttributeHolder = this;
			systemDefinedAttributes.Add(systemDefinedAttribute);
			BPMNElementModel model = ElementModel;
			if (model != null)
				model.EventProvider.OnSystemDefinedAttributeAdded(systemDefinedAttribute);
		}

		public void RemoveSystemDefinedAttribute(SystemDefinedAttribute systemDefinedAttribute)
		{
			if (!systemDefinedAttributes.Contains(systemDefinedAttribute))
				return;
			BPMNElementModel model = ElementModel;
			if (model != null)
				model.EventProvider.OnSystemDefinedAttributeBeforeRemove(systemDefinedAttribute);
			systemDefinedAttributes.Remove(systemDefinedAttribute);
			if (model != null)
				model.EventProvider.OnSystemDefinedAttributeRemoved(systemDefinedAttribute);
		}

		public void ClearSystemDefinedAttributes()
		{
			foreach (SystemDefinedAttribute sda in new ArrayList(systemDefinedAttributes))
				RemoveSystemDefinedAttribute(sda);
		}

		#endregion

		#region User-defined attributes

		public ArrayList GetUserDefinedAttributesCollection()
		{
			return userDefinedAttributes;
		}

		public UserDefinedAttribute[] GetUserDefinedAttributes()
		{
			return (UserDefinedAttribute[])userDefinedAttributes.ToArray(typeof(UserDefinedAttribute));
		}

		public UserDefinedAttribute GetUserDefinedAttributeByName(string name)
		{
			foreach (UserDefinedAttribute uda in userDefinedAttributes)
				if (uda.Name == name)
					return uda;
			return null;
		}

		/// <summary>Finds a user-defined attribute by its full name (parent names joined by '.'), children included.</summary>
		public UserDefinedAttribute GetUserDefinedAttributeByFullname(string fullQualifiedName)
		{
			foreach (UserDefinedAttribute uda in userDefinedAttributes)
			{
				UserDefinedAttribute found = uda.FindByFullQualifiedName(fullQualifiedName);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>Adds a top-level user-defined attribute; refused (false) when one of the name is there.</summary>
		public bool AddUserDefinedAttribute(UserDefinedAttribute userDefinedAttribute)
		{
			return AddUserDefinedAttribute(userDefinedAttribute, false);
		}

		/// <summary>
		/// Adds a top-level user-defined attribute. When one of the name is there it is refused
		/// (false), or with replace it takes the place of the one there.
		/// </summary>
		public bool AddUserDefinedAttribute(UserDefinedAttribute userDefinedAttribute, bool replace)
		{
			UserDefinedAttribute existing = GetUserDefinedAttributeByName(userDefinedAttribute.Name);
			if (existing != null)
			{
				if (!replace)
					return false;
				int index = userDefinedAttributes.IndexOf(existing);
				userDefinedAttributes[index] = userDefinedAttribute;
			}
			else
				userDefinedAttributes.Add(userDefinedAttribute);
			userDefinedAttribute.SetHolder(this, null);
			OnUserDefinedAttributesChanged();
			return true;
		}

		public void RemoveUserDefinedAttribute(UserDefinedAttribute userDefinedAttribute)
		{
			if (userDefinedAttributes.Contains(userDefinedAttribute))
			{
				userDefinedAttributes.Remove(userDefinedAttribute);
				OnUserDefinedAttributesChanged();
			}
			else if (userDefinedAttribute.Parent != null)
				userDefinedAttribute.Parent.RemoveChild(userDefinedAttribute);
		}

		/// <summary>
		/// Tells the model that the attributes of the object changed: BpmnAttributesChanged with
		/// the object's BPMN attributes, the items its listeners take.
		/// </summary>
		internal void OnUserDefinedAttributesChanged()
		{
			BPMNElementModel model = ElementModel;
			if (model != null)
				model.EventProvider.OnBpmnAttributesChanged(attributes);
		}

		#endregion

		#region Text values

		/// <summary>Whether an attribute text is rich text (RTF).</summary>
		public static bool IsRTFValue(string value)
		{
			return value != null && value.TrimStart().StartsWith(@"{\rtf", StringComparison.Ordinal);
		}

		/// <summary>Prefix of an attribute text that refers to a related document.</summary>
		public const string RELATED_DOCUMENT_PREFIX = "<RelatedDoc;";

		/// <summary>Whether an attribute text refers to a related document.</summary>
		public static bool IsRelatedDocument(string value)
		{
			return value != null && value.StartsWith(RELATED_DOCUMENT_PREFIX, StringComparison.OrdinalIgnoreCase);
		}

		#endregion

		#region AttributeNode

		public override string ANName
		{
			get { return Name; }
		}

		public override string ANDisplayName
		{
			get { return DisplayText; }
		}

		public override List<AttributeNode> ANNodes
		{
			get
			{
				List<AttributeNode> nodes = new List<AttributeNode>();
				foreach (BPMNAttribute attribute in attributes)
					nodes.Add(attribute);
				return nodes;
			}
		}

		public override bool ANIsCollection
		{
			get { return true; }
		}

		#endregion

		public override string ToString()
		{
			return DisplayText;
		}

		/// <summary>
		/// The object as the value of an attribute, as text: an element by its display text; a
		/// supporting type by its attributes that hold values, one "Name: value" line each, the
		/// lines of nested values indented once more by the indent text.
		/// </summary>
		public virtual string ToString(int indentLevel, string indent)
		{
			if (!(this is BPMNSupportingType))
				return DisplayText;
			StringBuilder text = new StringBuilder();
			string prefix = string.Empty;
			for (int i = 0; i < indentLevel; i++)
				prefix += indent;
			foreach (BPMNAttribute attribute in attributes)
			{
				if (!attribute.ConditionsFulfilled() || attribute.GetAttributeValuesCollection().Count == 0)
					continue;
				string value = attribute.ToString(indentLevel + 1, indent);
				if (value.Length == 0)
					continue;
				if (text.Length > 0)
					text.Append("\r\n");
				text.Append(prefix).Append(attribute.LocalizedName).Append(": ");
				text.Append(value.IndexOf('\n') >= 0 ? "\r\n" + value : value);
			}
			return text.ToString();
		}
	}
}
