using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Core.Reporting.Target
{
	/// <summary>
	/// A BPMN attribute on a path (the attribute given is one of its kind, for its name and
	/// type); below it the path may go on into the attributes of its supporting type.
	/// </summary>
	public class RPAttribute : RPTarget
	{
		private BPMNAttribute bpmnAttribute;
		private RPAttribute child;

		public RPAttribute(BPMNAttribute bpmnAttribute) : this(bpmnAttribute, null)
		{
		}

		/// <summary>
		/// The attribute with the path going on to child.
		/// </summary>
		public RPAttribute(BPMNAttribute bpmnAttribute, RPAttribute child)
		{
			this.bpmnAttribute = bpmnAttribute;
			this.child = child;
		}

		public BPMNAttribute BpmnAttribute
		{
			get { return bpmnAttribute; }
		}

		public override string Name
		{
			get { return bpmnAttribute.Name; }
		}

		public override string LocalizedName
		{
			get { return bpmnAttribute.LocalizedName; }
		}

		public override RPTarget ChildTarget
		{
			get { return child; }
		}

		public override string ValueTypeName
		{
			get { return NormalizeType(bpmnAttribute.TypeRefName); }
		}

		public override ICollection AllowedValues
		{
			get
			{
				ArrayList allowed = bpmnAttribute.GetAllowedValuesCollection();
				return allowed == null || allowed.Count == 0 ? null : allowed;
			}
		}

		/// <summary>
		/// The attributes of the attribute's supporting type (of its first value, or of a new one).
		/// </summary>
		public override ArrayList GetPossibleChildAttributes()
		{
			ArrayList children = new ArrayList();
			BPMNObject prototype = SupportingPrototype(bpmnAttribute);
			if (prototype != null)
			{
				foreach (BPMNAttribute attribute in prototype.GetAttributesCollection())
				{
					children.Add(new RPAttribute(attribute));
				}
			}
			return children;
		}

		internal static BPMNObject SupportingPrototype(BPMNAttribute attribute)
		{
			if (attribute.Type != PelvoLin.ProcessModeler.BPMNSpecification.BPMNType.SupportingType)
			{
				return null;
			}
			foreach (object value in attribute.GetAttributeValuesCollection())
			{
				if (value is BPMNSupportingType)
				{
					return (BPMNObject) value;
				}
			}
			return BPMNElementFactory.GetInstance().CreateSupporingType(attribute.TypeRefName);
		}
	}

	/// <summary>
	/// A system-defined attribute on a path; below it the path may go on into its children.
	/// </summary>
	public class RPSystemDefinedAttribute : RPTarget
	{
		private SystemDefinedAttribute systemDefinedAttribute;
		private RPSystemDefinedAttribute child;

		public RPSystemDefinedAttribute(SystemDefinedAttribute systemDefinedAttribute) : this(systemDefinedAttribute, null)
		{
		}

		public RPSystemDefinedAttribute(SystemDefinedAttribute systemDefinedAttribute, RPSystemDefinedAttribute child)
		{
			this.systemDefinedAttribute = systemDefinedAttribute;
			this.child = child;
		}

		public SystemDefinedAttribute SystemDefinedAttribute
		{
			get { return systemDefinedAttribute; }
		}

		public override string Name
		{
			get { return systemDefinedAttribute.Name; }
		}

		public override string LocalizedName
		{
			get { return systemDefinedAttribute.LocalizedName; }
		}

		public override RPTarget ChildTarget
		{
			get { return child; }
		}

		public override string ValueTypeName
		{
			get { return NormalizeType(systemDefinedAttribute.ValType); }
		}

		public ArrayList GetPossibleChildren()
		{
			ArrayList children = new ArrayList();
			foreach (SystemDefinedAttribute sda in systemDefinedAttribute.GetChildsCollection())
			{
				children.Add(new RPSystemDefinedAttribute(sda));
			}
			return children;
		}

		public override ArrayList GetPossibleChildAttributes()
		{
			return GetPossibleChildren();
		}
	}

	/// <summary>
	/// A user-defined attribute on a path; below it the path may go on into its children.
	/// </summary>
	public class RPUserDefinedAttribute : RPTarget
	{
		private UserDefinedAttribute userDefinedAttribute;
		private RPUserDefinedAttribute child;

		public RPUserDefinedAttribute(UserDefinedAttribute userDefinedAttribute) : this(userDefinedAttribute, null)
		{
		}

		public RPUserDefinedAttribute(UserDefinedAttribute userDefinedAttribute, RPUserDefinedAttribute child)
		{
			this.userDefinedAttribute = userDefinedAttribute;
			this.child = child;
		}

		public UserDefinedAttribute UserDefinedAttribute
		{
			get { return userDefinedAttribute; }
		}

		public override string Name
		{
			get { return userDefinedAttribute.Name; }
		}

		public override string LocalizedName
		{
			get { return userDefinedAttribute.Name; }
		}

		public override RPTarget ChildTarget
		{
			get { return child; }
		}

		public override string ValueTypeName
		{
			get { return NormalizeType(userDefinedAttribute.Type); }
		}

		public ArrayList GetPossibleChildren()
		{
			ArrayList children = new ArrayList();
			foreach (UserDefinedAttribute uda in userDefinedAttribute.GetChildsCollection())
			{
				children.Add(new RPUserDefinedAttribute(uda));
			}
			return children;
		}

		public override ArrayList GetPossibleChildAttributes()
		{
			return GetPossibleChildren();
		}
	}
}
