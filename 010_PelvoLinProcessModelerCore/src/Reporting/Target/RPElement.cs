using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Core.Reporting.Target
{
	/// <summary>
	/// A path from an element type (an element of the type stands for it, or the common object
	/// for any type) into one of its attributes. The elements it knows of (the selected ones of
	/// the type) tell which system- and user-defined attributes a path may go on to.
	/// </summary>
	public abstract class RPElement : RPRootTarget
	{
		private static readonly string[] TypeNames = { "Pool", "Lane", "Task", "Sub-Process", "StartEvent", "IntermediateEvent", "EndEvent", "Gateway", "SequenceFlow", "MessageFlow", "Association", "DataObject", "TextAnnotation", "Group" };
		private static Hashtable prototypes = new Hashtable();

		private BPMNObject bpmnObject;
		private RPTarget attribute;
		private ArrayList examples = new ArrayList();

		protected RPElement(BPMNObject bpmnObject, RPTarget attribute)
		{
			this.bpmnObject = bpmnObject;
			this.attribute = attribute;
		}

		/// <summary>
		/// The object that stands for the element type.
		/// </summary>
		public BPMNObject BpmnObject
		{
			get { return bpmnObject; }
		}

		/// <summary>
		/// "Bpmn", "System" or "User".
		/// </summary>
		public abstract string Kind { get; }

		/// <summary>
		/// The BPMN type name of the elements, "*" for any.
		/// </summary>
		public string TypeName
		{
			get { return bpmnObject is RPCommonBPMNObject ? AnyType : bpmnObject.Name; }
		}

		public override string Name
		{
			get { return TypeName; }
		}

		/// <summary>
		/// The localized name of the leaf attribute, or of the type when the path ends at it.
		/// </summary>
		public override string LocalizedName
		{
			get
			{
				if (attribute != null)
				{
					return LeafTarget.LocalizedName;
				}
				return bpmnObject is RPCommonBPMNObject ? CoreResourceHelper.Instance.GetStringValue("pm.reporting.node.object.common") : bpmnObject.LocalizedName;
			}
		}

		public override RPTarget ChildTarget
		{
			get { return attribute; }
		}

		/// <summary>
		/// The elements of the type the user chose, for the attributes a path may go on to.
		/// </summary>
		internal ArrayList Examples
		{
			get { return examples; }
		}

		public override bool AppliesTo(BPMNObject element)
		{
			return element != null && IsOfType(element) && (attribute == null || GetAttributeValue(element) != null);
		}

		protected bool IsOfType(BPMNObject element)
		{
			return bpmnObject is RPCommonBPMNObject || element.Name == bpmnObject.Name;
		}

		public override string GetFullQualifiedExportName()
		{
			string name = Kind + "." + TypeName;
			for (RPTarget step = attribute; step != null; step = step.ChildTarget)
			{
				name += "." + step.Name;
			}
			return name;
		}

		public override ArrayList GetPossibleChildAttributes()
		{
			if (attribute != null)
			{
				return LeafTarget.GetPossibleChildAttributes();
			}
			return GetTypeAttributes();
		}

		/// <summary>
		/// The attributes a path may go to from the element type.
		/// </summary>
		protected abstract ArrayList GetTypeAttributes();

		/// <summary>
		/// The object that stands for the type of the name (ignoring case; "*" for any type);
		/// null for a name that is no element type.
		/// </summary>
		internal static BPMNObject Prototype(string typeName)
		{
			if (typeName == AnyType)
			{
				return RPCommonBPMNObject.Instance;
			}
			foreach (string name in TypeNames)
			{
				if (SameName(name, typeName))
				{
					lock (prototypes)
					{
						if (!prototypes.Contains(name))
						{
							prototypes[name] = BPMNElementFactory.GetInstance().CreateElementType(name);
						}
						return (BPMNObject) prototypes[name];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The BPMN type names of the elements a report can show.
		/// </summary>
		internal static string[] ElementTypeNames
		{
			get { return TypeNames; }
		}
	}

	/// <summary>
	/// A path into the BPMN attributes of an element type.
	/// </summary>
	public class RPElementBPMN : RPElement
	{
		public RPElementBPMN(BPMNObject bpmnObject) : base(bpmnObject, null)
		{
		}

		public RPElementBPMN(BPMNObject bpmnObject, RPAttribute attribute) : base(bpmnObject, attribute)
		{
		}

		public override string Kind
		{
			get { return KindBpmn; }
		}

		protected override ArrayList GetTypeAttributes()
		{
			ArrayList children = new ArrayList();
			foreach (BPMNAttribute attribute in BpmnObject.GetAttributesCollection())
			{
				children.Add(new RPAttribute(attribute));
			}
			return children;
		}

		// The leaf attributes of the element (one per value of each supporting type on the way).
		private ArrayList LeafAttributes(BPMNObject element)
		{
			ArrayList holders = new ArrayList();
			ArrayList leaves = new ArrayList();
			holders.Add(element);
			for (RPTarget step = ChildTarget; step != null; step = step.ChildTarget)
			{
				ArrayList attributes = new ArrayList();
				foreach (BPMNObject holder in holders)
				{
					BPMNAttribute attribute = holder.GetAttributeByName(step.Name);
					if (attribute != null && attribute.ConditionsFulfilled())
					{
						attributes.Add(attribute);
					}
				}
				if (step.ChildTarget == null)
				{
					leaves = attributes;
					break;
				}
				holders = new ArrayList();
				foreach (BPMNAttribute attribute in attributes)
				{
					foreach (object value in attribute.GetAttributeValuesCollection())
					{
						if (value is BPMNObject && !(value is BPMNElement))
						{
							holders.Add(value);
						}
					}
				}
			}
			return leaves;
		}

		public override object GetAttributeValue(BPMNObject element)
		{
			if (element == null || !IsOfType(element) || ChildTarget == null)
			{
				return null;
			}
			ArrayList leaves = LeafAttributes(element);
			return leaves.Count > 0 ? leaves[0] : null;
		}

		public override ArrayList GetValues(BPMNObject element)
		{
			ArrayList values = new ArrayList();
			if (element == null || !IsOfType(element) || ChildTarget == null)
			{
				return values;
			}
			foreach (BPMNAttribute attribute in LeafAttributes(element))
			{
				foreach (object value in attribute.GetAttributeValuesCollection())
				{
					if (value is BPMNBasicType)
					{
						object basic = ((BPMNBasicType) value).Value;
						if (basic != null && !(basic is string && ((string) basic).Length == 0))
						{
							values.Add(basic);
						}
					}
					else if (value is BPMNObject)
					{
						values.Add(((BPMNObject) value).DisplayText);
					}
					else if (value != null)
					{
						values.Add(value.ToString());
					}
				}
			}
			return values;
		}

		/// <summary>
		/// The attribute path of the names from index start on, through the prototype's
		/// attributes and the attributes of their supporting types; null if a name is unknown.
		/// </summary>
		internal static RPAttribute MakeChain(BPMNObject prototype, string[] names, int start)
		{
			BPMNAttribute attribute = Find(prototype, names[start]);
			if (attribute == null)
			{
				return null;
			}
			if (start == names.Length - 1)
			{
				return new RPAttribute(attribute);
			}
			BPMNObject supporting = RPAttribute.SupportingPrototype(attribute);
			if (supporting == null)
			{
				return null;
			}
			RPAttribute child = MakeChain(supporting, names, start + 1);
			return child == null ? null : new RPAttribute(attribute, child);
		}

		private static BPMNAttribute Find(BPMNObject holder, string name)
		{
			foreach (BPMNAttribute attribute in holder.GetAttributesCollection())
			{
				if (SameName(attribute.Name, name))
				{
					return attribute;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// A path into the system-defined attributes of an element type.
	/// </summary>
	public class RPElementSystem : RPElement
	{
		public RPElementSystem(BPMNObject bpmnObject) : base(bpmnObject, null)
		{
		}

		public RPElementSystem(BPMNObject bpmnObject, RPSystemDefinedAttribute attribute) : base(bpmnObject, attribute)
		{
		}

		public override string Kind
		{
			get { return KindSystem; }
		}

		/// <summary>
		/// The system-defined attributes the elements of the type have (one per kind).
		/// </summary>
		protected override ArrayList GetTypeAttributes()
		{
			ArrayList children = new ArrayList();
			ArrayList names = new ArrayList();
			ArrayList holders = new ArrayList(Examples);
			holders.Add(BpmnObject);
			foreach (BPMNObject holder in holders)
			{
				foreach (SystemDefinedAttribute sda in holder.GetSystemDefinedAttributesCollection())
				{
					if (!names.Contains(sda.Name))
					{
						names.Add(sda.Name);
						children.Add(new RPSystemDefinedAttribute(sda));
					}
				}
			}
			return children;
		}

		private SystemDefinedAttribute Leaf(BPMNObject element)
		{
			if (element == null || !IsOfType(element) || ChildTarget == null)
			{
				return null;
			}
			RPSystemDefinedAttribute step = (RPSystemDefinedAttribute) ChildTarget;
			SystemDefinedAttribute sda = element.GetSystemDefinedAttributeByType(step.SystemDefinedAttribute.AttrType);
			while (sda != null && step.ChildTarget != null)
			{
				step = (RPSystemDefinedAttribute) step.ChildTarget;
				sda = sda.GetChildByName(step.SystemDefinedAttribute.AttrType);
			}
			return sda;
		}

		public override object GetAttributeValue(BPMNObject element)
		{
			return Leaf(element);
		}

		public override ArrayList GetValues(BPMNObject element)
		{
			ArrayList values = new ArrayList();
			SystemDefinedAttribute sda = Leaf(element);
			if (sda != null && sda.Value != null)
			{
				object value = sda.Value;
				if (!(value is string) && !(value is ValueType))
				{
					value = value.ToString();
				}
				if (!(value is string && ((string) value).Length == 0))
				{
					values.Add(value);
				}
			}
			return values;
		}

		public override ICollection GetHyperlinks(BPMNObject element)
		{
			SystemDefinedAttribute sda = Leaf(element);
			return sda == null ? null : sda.GetHyperlinksCollection();
		}

		internal static RPSystemDefinedAttribute MakeChain(string[] names, int start)
		{
			SystemDefinedAttribute.AttributeType type;
			try
			{
				type = SystemDefinedAttribute.NameToType(names[start], true);
			}
			catch (ArgumentException)
			{
				return null;
			}
			RPSystemDefinedAttribute child = null;
			if (start < names.Length - 1)
			{
				child = MakeChain(names, start + 1);
				if (child == null)
				{
					return null;
				}
			}
			return new RPSystemDefinedAttribute(new SystemDefinedAttribute(type), child);
		}
	}

	/// <summary>
	/// A path into the user-defined attributes of an element type.
	/// </summary>
	public class RPElementUser : RPElement
	{
		public RPElementUser(BPMNObject bpmnObject) : base(bpmnObject, null)
		{
		}

		public RPElementUser(BPMNObject bpmnObject, RPUserDefinedAttribute attribute) : base(bpmnObject, attribute)
		{
		}

		public override string Kind
		{
			get { return KindUser; }
		}

		/// <summary>
		/// The user-defined attributes the chosen elements of the type have (one per name).
		/// </summary>
		protected override ArrayList GetTypeAttributes()
		{
			ArrayList children = new ArrayList();
			ArrayList names = new ArrayList();
			foreach (BPMNObject holder in Examples)
			{
				foreach (UserDefinedAttribute uda in holder.GetUserDefinedAttributesCollection())
				{
					if (!names.Contains(uda.Name))
					{
						names.Add(uda.Name);
						children.Add(new RPUserDefinedAttribute(uda));
					}
				}
			}
			return children;
		}

		private UserDefinedAttribute Leaf(BPMNObject element)
		{
			if (element == null || !IsOfType(element) || ChildTarget == null)
			{
				return null;
			}
			RPTarget step = ChildTarget;
			UserDefinedAttribute uda = element.GetUserDefinedAttributeByName(step.Name);
			while (uda != null && step.ChildTarget != null)
			{
				step = step.ChildTarget;
				UserDefinedAttribute next = null;
				foreach (UserDefinedAttribute child in uda.GetChildsCollection())
				{
					if (child.Name == step.Name)
					{
						next = child;
						break;
					}
				}
				uda = next;
			}
			return uda;
		}

		public override object GetAttributeValue(BPMNObject element)
		{
			return Leaf(element);
		}

		public override ArrayList GetValues(BPMNObject element)
		{
			ArrayList values = new ArrayList();
			UserDefinedAttribute uda = Leaf(element);
			if (uda != null && uda.Value != null && !(uda.Value is string && ((string) uda.Value).Length == 0))
			{
				values.Add(uda.Value);
			}
			return values;
		}

		public override ICollection GetHyperlinks(BPMNObject element)
		{
			UserDefinedAttribute uda = Leaf(element);
			return uda == null ? null : uda.GetHyperlinksCollection();
		}

		internal static RPUserDefinedAttribute MakeChain(string[] names, int start)
		{
			RPUserDefinedAttribute child = start < names.Length - 1 ? MakeChain(names, start + 1) : null;
			return new RPUserDefinedAttribute(new UserDefinedAttribute(names[start], null, "String", null, null), child);
		}
	}
}
