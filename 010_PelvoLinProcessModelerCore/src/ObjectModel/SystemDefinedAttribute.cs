using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.Simulation.Scenario;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>
	/// An attribute that the program itself keeps on an object (numbering, revision, references,
	/// simulation and KPI values, ...). Its type fixes its name and the type of its value; it may
	/// hold child attributes (e.g. the KPI durations below a KPI).
	/// </summary>
	public class SystemDefinedAttribute : AttributeNode
	{
		/// <summary>
		/// The kinds of system-defined attributes. Some kinds are known to the callers under
		/// several names; those names are one kind (the first name is the one written).
		/// </summary>
		public enum AttributeType
		{
			/// <summary>The number that element numbering gives an element ("1.2", "a", "iv", ...).</summary>
			NUMBER,
			Number = NUMBER,
			SystemNumber = NUMBER,
			ID = NUMBER,
			IdCounter = NUMBER,
			Identifier = NUMBER,
			ExtendedIdentifier,
			OrganisatorialIdentifier,
			RepositoryIdentifier,
			/// <summary>The id by which an import or export maps the object.</summary>
			ExternalId,
			/// <summary>The revision the diagram has in the repository.</summary>
			Revision,
			REVISION_NUMBER = Revision,
			Author,
			CreationDate,
			Date,
			Time,
			Integer,
			Float,
			Currency,
			/// <summary>The hyperlinks of the object.</summary>
			Hyperlink,
			HYPERLINK = Hyperlink,
			Link = Hyperlink,
			TargetNamespace,
			DocumentReference,
			DIAGRAM_REFERENCE,
			PROCESS_REF,
			STEP_REFERENCE,
			/// <summary>"guid;revision" of the repository element this element is identical to.</summary>
			REPOSITORY_REFERENCE,
			ReferenceGuidAndRevision = REPOSITORY_REFERENCE,
			REF,
			BPMN_REF,
			BpdRef,
			/// <summary>"guid;revision" of the repository diagram of the task a task refers to.</summary>
			TaskRef,
			TASK_LINK = TaskRef,
			IDENTICAL_ELEMENT,
			ReferenceByElement,
			TwinIds,
			/// <summary>The performer assignments of an activity (one per simulation scenario).</summary>
			Resource,
			ResourceReference,
			SwimlaneTaskType,
			RCMatrix,
			RequestedByNY,
			IS_RPC,
			IMPLEMENTATION,
			Simulation_Probability,
			ProcessInstanceTimestamp,
			Drd_Token_Id,
			/// <summary>The duration of an element: the sum of its children active and wait time.</summary>
			KPIDuration,
			Duration = KPIDuration,
			KPIDurationActiveTime,
			KPIDurationWaitTime,
			KPIActiveTime,
			KPIWaitTime,
			KPICost,
			TotalCost,
			OPERATION_COST,
			UNIT_COST,
			QUEUE_TIME,
			PROCESSING_TIME
		}

		/// <summary>
		/// The value of the IMPLEMENTATION attribute: the technology a diagram is made for
		/// ("XPDL10", "XPDL20", "BPEL", "XLANGS" or empty). A change is told to the model's listeners.
		/// </summary>
		public class Implementation
		{
			private string value = string.Empty;
			private SystemDefinedAttribute owner;

			/// <summary>The values an implementation may take: none (empty) and the technologies.</summary>
			private static readonly string[] allowedValues = { "", "XPDL10", "XPDL20", "BPEL", "XLANGS" };

			public Implementation()
			{
			}

			/// <summary>The implementation of a value or of its localized text (an unknown text gives none).</summary>
			public Implementation(string valueOrLocalizedValue)
			{
				string text = valueOrLocalizedValue ?? string.Empty;
				foreach (string allowed in allowedValues)
					if (allowed == text || Localize(allowed) == text)
						value = allowed;
			}

			private static string Localize(string allowedValue)
			{
				string key = "pm.diagram.implementation." + (allowedValue.Length == 0 ? "none" : allowedValue.ToLower(CultureInfo.InvariantCulture));
				return CoreResourceHelper.Instance.GetStringValue(key);
			}

			/// <summary>The localized texts of the values an implementation may take.</summary>
			public ArrayList LocalizedAllowedValues
			{
				get
				{
					ArrayList result = new ArrayList();
					foreach (string allowed in allowedValues)
						result.Add(Localize(allowed));
					return result;
				}
			}

			public string LocalizedValue
			{
				get { return Localize(value); }
			}

			internal Implementation(SystemDefinedAttribute owner)
			{
				this.owner = owner;
			}

			public string Value
			{
				get { return value; }
				set
				{
					string newValue = value ?? string.Empty;
					if (newValue == this.value)
						return;
					this.value = newValue;
					BPMNObject holder = owner != null ? owner.AttributeHolder : null;
					if (holder != null && holder.ElementModel != null)
						holder.ElementModel.EventProvider.OnDiagramImplementationChanged(this);
				}
			}

			public bool IsXPDL10 { get { return value == "XPDL10"; } }
			public bool IsXPDL20 { get { return value == "XPDL20"; } }
			public bool IsBPEL { get { return value == "BPEL"; } }
			public bool IsXLANGS { get { return value == "XLANGS"; } }

			public void SetXPDL() { Value = "XPDL10"; }
			public void SetXPDL20() { Value = "XPDL20"; }
			public void SetBPEL() { Value = "BPEL"; }
			public void SetXLANGS() { Value = "XLANGS"; }

			public override string ToString()
			{
				return value;
			}
		}

		/// <summary>
		/// The value of the Currency attribute of a diagram: the culture whose currency the
		/// diagram's amounts are in (kept by the culture's name, e.g. "de-DE").
		/// </summary>
		public class Currency
		{
			private static ArrayList cultureNames;
			private CultureInfo cultureInfo;

			/// <summary>The currency of the culture of the name; the current culture's for an unknown or empty name.</summary>
			public Currency(string cultureName)
			{
				cultureInfo = CultureInfo.CurrentCulture;
				if (cultureName != null && cultureName.Length > 0)
				{
					try
					{
						cultureInfo = CultureInfo.GetCultureInfo(cultureName);
					}
					catch (ArgumentException)
					{
					}
				}
			}

			public CultureInfo CultureInfo
			{
				get { return cultureInfo; }
			}

			/// <summary>The names of the cultures (with a country, so with a currency) a currency may be chosen from.</summary>
			internal static ArrayList CultureNames
			{
				get
				{
					if (cultureNames == null)
					{
						ArrayList names = new ArrayList();
						foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
							if (culture.Name.Length > 0)
								names.Add(culture.Name);
						names.Sort(StringComparer.Ordinal);
						cultureNames = names;
					}
					return cultureNames;
				}
			}

			/// <summary>The text that shows a culture's currency: its symbol and the culture's name.</summary>
			internal static string DisplayText(string cultureName)
			{
				CultureInfo culture = new Currency(cultureName).CultureInfo;
				return culture.NumberFormat.CurrencySymbol + " (" + culture.DisplayName + ")";
			}

			public override string ToString()
			{
				return cultureInfo.Name;
			}
		}

		/// <summary>The value of a timestamp attribute: whether the time is taken before, after or before and after the element.</summary>
		public class Timestamp
		{
			public enum Kind
			{
				Before,
				After,
				Both
			}

			private Kind kind;

			public Timestamp(Kind kind)
			{
				this.kind = kind;
			}

			public bool IsBefore { get { return kind == Kind.Before; } }
			public bool IsAfter { get { return kind == Kind.After; } }
			public bool IsBoth { get { return kind == Kind.Both; } }

			public override string ToString()
			{
				return kind.ToString();
			}
		}

		private AttributeType attrType;
		private object value;
		private BPMNObject attributeHolder;
		private SystemDefinedAttribute parent;
		private ArrayList childs = new ArrayList();
		private AttributeFormat format;
		private ArrayList hyperlinks = new ArrayList();

		public SystemDefinedAttribute(AttributeType attrType)
		{
			this.attrType = attrType;
			this.value = attrType == AttributeType.IMPLEMENTATION ? (object)new Implementation(this) : DefaultValue(ValType);
		}

		public SystemDefinedAttribute(AttributeType attrType, object value) : this(attrType)
		{
			Value = value;
		}

		/// <summary>A new attribute of the type with the children and format its type has.</summary>
		private static SystemDefinedAttribute Make(AttributeType attrType)
		{
			SystemDefinedAttribute sda = new SystemDefinedAttribute(attrType);
			switch (attrType)
			{
				case AttributeType.KPIDuration:
					sda.format = new AttributeFormat(sda, AttributeFormat.FormatType.Duration);
					sda.AddChild(Make(AttributeType.KPIDurationActiveTime));
					sda.AddChild(Make(AttributeType.KPIDurationWaitTime));
					break;
				case AttributeType.KPICost:
				case AttributeType.TotalCost:
				case AttributeType.OPERATION_COST:
				case AttributeType.UNIT_COST:
					sda.format = new AttributeFormat(sda, AttributeFormat.FormatType.Currency);
					break;
				case AttributeType.Time:
				case AttributeType.KPIActiveTime:
				case AttributeType.KPIWaitTime:
				case AttributeType.KPIDurationActiveTime:
				case AttributeType.KPIDurationWaitTime:
				case AttributeType.QUEUE_TIME:
				case AttributeType.PROCESSING_TIME:
					sda.format = new AttributeFormat(sda, AttributeFormat.FormatType.Duration);
					break;
				case AttributeType.Simulation_Probability:
					sda.format = new AttributeFormat(sda, AttributeFormat.FormatType.Percent);
					break;
				case AttributeType.Integer:
				case AttributeType.Float:
				case AttributeType.Date:
					sda.format = new AttributeFormat(sda, AttributeFormat.FormatType.None);
					break;
			}
			return sda;
		}

		/// <summary>
		/// A new attribute of the type (with the children and format of its type), added to the
		/// element; one of the type that the element has already is replaced. With no element the
		/// attribute is held by none.
		/// </summary>
		public static SystemDefinedAttribute CreateByType(AttributeType attrType, BPMNObject element)
		{
			SystemDefinedAttribute sda = Make(attrType);
			if (element != null)
				element.AddSystemDefinedAttribute(sda);
			return sda;
		}

		/// <summary>A new attribute of the type with the value, added to the element (see CreateByType).</summary>
		public static SystemDefinedAttribute CreateByType(AttributeType attrType, BPMNObject element, object value)
		{
			SystemDefinedAttribute sda = Make(attrType);
			sda.Value = value;
			if (element != null)
				element.AddSystemDefinedAttribute(sda);
			return sda;
		}

		public AttributeType AttrType
		{
			get { return attrType; }
		}

		/// <summary>The name of the attribute: its type's (first) name.</summary>
		public string Name
		{
			get { return NameOf(attrType); }
		}

		private static string NameOf(AttributeType attrType)
		{
			switch (attrType)
			{
				case AttributeType.NUMBER: return "NUMBER";
				case AttributeType.Revision: return "Revision";
				case AttributeType.Hyperlink: return "Hyperlink";
				case AttributeType.REPOSITORY_REFERENCE: return "REPOSITORY_REFERENCE";
				case AttributeType.TaskRef: return "TaskRef";
				case AttributeType.KPIDuration: return "KPIDuration";
				default: return attrType.ToString();
			}
		}

		public string LocalizedName
		{
			get { return LocalizedNameByType(attrType); }
		}

		public string LocalizedDescription
		{
			get { return null; }
		}

		public static string LocalizedNameByType(AttributeType attrType)
		{
			return NameOf(attrType);
		}

		/// <summary>The type of a name (any of a type's names); an unknown name throws ArgumentException.</summary>
		public static AttributeType NameToType(string name, bool ignoreCase)
		{
			return (AttributeType)Enum.Parse(typeof(AttributeType), name, ignoreCase);
		}

		/// <summary>The type name of the value: "String", "Integer", "Float", "Boolean" or "DateTime".</summary>
		public string ValType
		{
			get
			{
				switch (attrType)
				{
					case AttributeType.Integer:
						return "Integer";
					case AttributeType.Float:
					case AttributeType.Date:
					case AttributeType.Time:
					case AttributeType.Simulation_Probability:
					case AttributeType.KPIDuration:
					case AttributeType.KPIActiveTime:
					case AttributeType.KPIWaitTime:
					case AttributeType.KPICost:
					case AttributeType.TotalCost:
					case AttributeType.KPIDurationActiveTime:
					case AttributeType.KPIDurationWaitTime:
					case AttributeType.OPERATION_COST:
					case AttributeType.UNIT_COST:
					case AttributeType.QUEUE_TIME:
					case AttributeType.PROCESSING_TIME:
						return "Float";
					case AttributeType.IS_RPC:
					case AttributeType.RequestedByNY:
						return "Boolean";
					case AttributeType.CreationDate:
						return "DateTime";
					default:
						return "String";
				}
			}
		}

		private static object DefaultValue(string valType)
		{
			switch (valType)
			{
				case "Integer": return 0;
				case "Float": return 0.0;
				case "Boolean": return false;
				case "DateTime": return DateTime.MinValue;
				default: return string.Empty;
			}
		}

		/// <summary>The value, converted to the value type when set; a change is told to the model's listeners.</summary>
		public object Value
		{
			get { return value; }
			set
			{
				if (attrType == AttributeType.IMPLEMENTATION)
				{
					((Implementation)this.value).Value = value is Implementation ? ((Implementation)value).Value : Convert.ToString(value);
					return;
				}
				object newValue;
				if (value is Timestamp)
					newValue = value;
				else if (attrType == AttributeType.Currency)
					newValue = value is Currency ? value : new Currency(Convert.ToString(value, CultureInfo.InvariantCulture));
				else if (attrType == AttributeType.ProcessInstanceTimestamp && value is string && ((string)value).Length > 0)
					newValue = new Timestamp((Timestamp.Kind)Enum.Parse(typeof(Timestamp.Kind), (string)value, true));
				else
					newValue = BPMNBasicType.Convert(ValType == "Integer" ? "Integer" : ValType == "Float" ? "Double" : ValType, value);
				if (object.Equals(newValue, this.value) || (newValue is Currency && this.value is Currency && newValue.ToString() == this.value.ToString()))
					return;
				BPMNElementModel model = AttributeHolder != null ? AttributeHolder.ElementModel : null;
				if (model != null)
					model.EventProvider.OnSystemDefinedAttributeBeforeValueChange(this);
				this.value = newValue;
				if (model != null)
					model.EventProvider.OnSystemDefinedAttributeValueChanged(this);
			}
		}

		/// <summary>The value as plain text (numbers in the invariant culture).</summary>
		public string ValueAsString
		{
			get
			{
				if (value == null)
					return string.Empty;
				if (value is DateTime)
					return ((DateTime)value).ToString(CultureInfo.CurrentCulture);
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
		}

		/// <summary>The object that holds the attribute (for a child, the holder of its parent).</summary>
		public BPMNObject AttributeHolder
		{
			get { return attributeHolder ?? (parent != null ? parent.AttributeHolder : null); }
			set { attributeHolder = value; }
		}

		public SystemDefinedAttribute Parent
		{
			get { return parent; }
		}

		/// <summary>How the value is shown and computed; null for a plain value.</summary>
		public AttributeFormat Format
		{
			get { return format; }
			set
			{
				format = value;
				if (format != null)
					format.Owner = this;
			}
		}

		/// <summary>Gives the attribute another format (a format's text form converts, e.g. the numbering style "a").</summary>
		public void ChangeFormat(AttributeFormat format)
		{
			Format = format;
		}

		/// <summary>The duration (KPIDuration) becomes the sum of its children, the active and the wait time.</summary>
		public void RecalculateKPIDuration()
		{
			if (attrType != AttributeType.KPIDuration)
			{
				if (parent != null)
					parent.RecalculateKPIDuration();
				return;
			}
			double sum = 0;
			foreach (SystemDefinedAttribute child in childs)
				if (child.value is double || child.value is int)
					sum += Convert.ToDouble(child.value, CultureInfo.InvariantCulture);
			Value = sum;
		}

		#region Children

		public ArrayList GetChildsCollection()
		{
			return childs;
		}

		public SystemDefinedAttribute GetChildByName(AttributeType attrType)
		{
			foreach (SystemDefinedAttribute child in childs)
				if (child.attrType == attrType)
					return child;
			return null;
		}

		public void AddChild(SystemDefinedAttribute child)
		{
			child.parent = this;
			childs.Add(child);
		}

		public void ClearChilds()
		{
			foreach (SystemDefinedAttribute child in childs)
				child.parent = null;
			childs.Clear();
		}

		#endregion

		#region Names

		/// <summary>The names from the top attribute down, joined by the separator; with the element prefix "system" leads.</summary>
		public string GetFullQualifiedName(char separator, bool withElementPrefix)
		{
			string name = Name;
			for (SystemDefinedAttribute p = parent; p != null; p = p.parent)
				name = p.Name + separator + name;
			if (withElementPrefix)
				name = "system" + separator + name;
			return name;
		}

		public string FullQualifiedName
		{
			get { return GetFullQualifiedName('.', false); }
		}

		/// <summary>The full name led by the holder's type name (the key of the user view and templates).</summary>
		public string FullQualifiedNameWithElementPrefix
		{
			get { return AttributeHolder != null ? AttributeHolder.Name + "." + FullQualifiedName : FullQualifiedName; }
		}

		/// <summary>The full name with only letters, digits and '_' (for cell and variable names).</summary>
		public string SimpleFullQualifiedName
		{
			get { return UserDefinedAttribute.Simplify(GetFullQualifiedName('_', false)); }
		}

		/// <summary>The reference by which a formula names the attribute (see AttributeFormula).</summary>
		public string ReferenceAsString
		{
			get { return AttributeFormula.MakeReference(AttributeHolder, AttributeFormula.KIND_SYSTEM_DEFINED, FullQualifiedName); }
		}

		#endregion

		#region Hyperlinks

		public ArrayList GetHyperlinksCollection()
		{
			return hyperlinks;
		}

		public void SetHyperlinks(ICollection hyperlinks)
		{
			this.hyperlinks = hyperlinks != null ? new ArrayList(hyperlinks) : new ArrayList();
		}

		#endregion

		/// <summary>A copy with the value, format, hyperlinks and copies of the children; not held by any object.</summary>
		public SystemDefinedAttribute Clone()
		{
			SystemDefinedAttribute clone = new SystemDefinedAttribute(attrType);
			if (value is Implementation)
				((Implementation)clone.value).Value = ((Implementation)value).Value;
			else
				clone.value = value;
			clone.Format = format != null ? format.Clone() : null;
			clone.hyperlinks = new ArrayList(hyperlinks);
			foreach (SystemDefinedAttribute child in childs)
				clone.AddChild(child.Clone());
			return clone;
		}

		/// <summary>
		/// The value as it is shown: numbers in their format, hyperlinks by their texts, performer
		/// assignments as "scenario: performer".
		/// </summary>
		public override string ToString()
		{
			if (attrType == AttributeType.Hyperlink)
			{
				StringBuilder text = new StringBuilder();
				foreach (object hyperlink in hyperlinks)
				{
					if (text.Length > 0)
						text.Append("; ");
					text.Append(hyperlink);
				}
				return text.ToString();
			}
			if (value is Currency)
				return Currency.DisplayText(value.ToString());
			if (attrType == AttributeType.Resource && AttributeHolder is BPMNFlowObject)
				return ((BPMNFlowObject)AttributeHolder).GetPerformerAssignmentsAsText();
			if (format != null && !(value is string))
				return format.ValueToString(value);
			return ValueAsString;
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

		public override object ANValue
		{
			get
			{
				if (attrType == AttributeType.Hyperlink || attrType == AttributeType.Resource)
					return ToString();
				if (value is Currency)
					return value.ToString();
				return value;
			}
			set { Value = value; }
		}

		/// <summary>The kind of value the attribute explorer edits (numbers with their format, hyperlinks, performer assignments).</summary>
		public override Type ANType
		{
			get
			{
				switch (attrType)
				{
					case AttributeType.Resource:
						return typeof(PerformerAssignment);
					case AttributeType.Hyperlink:
						return typeof(Hyperlink);
					case AttributeType.Integer:
					case AttributeType.Float:
					case AttributeType.Date:
					case AttributeType.Time:
						return typeof(Number);
					default:
						return BPMNBasicType.ClrType(ValType == "Float" ? "Double" : ValType);
				}
			}
		}

		public override bool ANUserView
		{
			get { return true; }
		}

		/// <summary>The currency of a diagram is chosen from the cultures' currencies.</summary>
		public override IList ANAllowedValues
		{
			get { return attrType == AttributeType.Currency ? Currency.CultureNames : null; }
		}

		public override IList ANLocalizedAllowedValues
		{
			get
			{
				if (attrType != AttributeType.Currency)
					return null;
				ArrayList texts = new ArrayList();
				foreach (string name in Currency.CultureNames)
					texts.Add(Currency.DisplayText(name));
				return texts;
			}
		}

		public override bool ANReadOnly
		{
			get { return attrType == AttributeType.NUMBER || attrType == AttributeType.Revision; }
		}

		public override List<AttributeNode> ANNodes
		{
			get
			{
				if (childs.Count == 0)
					return null;
				List<AttributeNode> nodes = new List<AttributeNode>();
				foreach (SystemDefinedAttribute child in childs)
					nodes.Add(child);
				return nodes;
			}
		}

		#endregion
	}
}
