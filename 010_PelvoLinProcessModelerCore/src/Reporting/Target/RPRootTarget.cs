using System;
using System.Collections;
using System.Globalization;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Core.Reporting.Target
{
	/// <summary>
	/// A whole path to a value of elements, written as its full qualified export name:
	/// "Bpmn.Type.Attribute[.Attribute...]" for BPMN attributes, "System.Type.Name[...]" for
	/// system-defined and "User.Type.Name[...]" for user-defined attributes, the type "*" for any
	/// element; "ElementType" for the type of the element itself. Two root targets with the same
	/// name are equal.
	/// </summary>
	public abstract class RPRootTarget : RPTarget
	{
		public const string KindBpmn = "Bpmn";
		public const string KindSystem = "System";
		public const string KindUser = "User";
		public const string AnyType = "*";

		/// <summary>
		/// Whether the element is of the path's type and has its attribute.
		/// </summary>
		public abstract bool AppliesTo(BPMNObject element);

		/// <summary>
		/// The values of the path's leaf attribute of the element (empty when the path does not
		/// apply): basic values as they are, elements by their display text.
		/// </summary>
		public abstract ArrayList GetValues(BPMNObject element);

		/// <summary>
		/// The leaf attribute of the element (a BPMNAttribute, SystemDefinedAttribute or
		/// UserDefinedAttribute); null when the path does not apply.
		/// </summary>
		public abstract object GetAttributeValue(BPMNObject element);

		public abstract string GetFullQualifiedExportName();

		/// <summary>
		/// The value of a cell: null without values, the value when there is one, else the
		/// values' texts joined by the collection separator.
		/// </summary>
		public object GetValue(BPMNObject element)
		{
			if (element == null)
			{
				return null;
			}
			ArrayList values = GetValues(element);
			if (values.Count == 0)
			{
				return null;
			}
			if (values.Count == 1)
			{
				return values[0];
			}
			string text = string.Empty;
			foreach (object value in values)
			{
				if (text.Length > 0)
				{
					text += CollectionSeparator;
				}
				text += value is DateTime ? ((DateTime) value).ToString(CultureInfo.CurrentCulture) : Convert.ToString(value, CultureInfo.CurrentCulture);
			}
			return text;
		}

		/// <summary>
		/// The hyperlinks of the leaf attribute of the element; null when it has none.
		/// </summary>
		public virtual ICollection GetHyperlinks(BPMNObject element)
		{
			return null;
		}

		public override string ValueTypeName
		{
			get { return LeafTarget == this ? TypeString : LeafTarget.ValueTypeName; }
		}

		public override ICollection AllowedValues
		{
			get { return LeafTarget == this ? null : LeafTarget.AllowedValues; }
		}

		public override bool Equals(object obj)
		{
			return obj is RPRootTarget && ((RPRootTarget) obj).GetFullQualifiedExportName() == GetFullQualifiedExportName();
		}

		public override int GetHashCode()
		{
			return GetFullQualifiedExportName().GetHashCode();
		}

		/// <summary>
		/// The target of a full qualified export name (kinds, type and names ignore case); null
		/// when the name names no target.
		/// </summary>
		public static RPRootTarget MakeTarget(string name)
		{
			if (name == null)
			{
				return null;
			}
			name = name.Trim();
			if (SameName(name, RPElementType.TargetName))
			{
				return new RPElementType();
			}
			string[] parts = name.Split('.');
			if (parts.Length < 2)
			{
				return null;
			}
			BPMNObject prototype = RPElement.Prototype(parts[1]);
			if (prototype == null)
			{
				return null;
			}
			if (SameName(parts[0], KindBpmn))
			{
				RPAttribute chain = parts.Length > 2 ? RPElementBPMN.MakeChain(prototype, parts, 2) : null;
				if (parts.Length > 2 && chain == null)
				{
					return null;
				}
				return new RPElementBPMN(prototype, chain);
			}
			if (SameName(parts[0], KindSystem))
			{
				RPSystemDefinedAttribute chain = parts.Length > 2 ? RPElementSystem.MakeChain(parts, 2) : null;
				if (parts.Length > 2 && chain == null)
				{
					return null;
				}
				return new RPElementSystem(prototype, chain);
			}
			if (SameName(parts[0], KindUser))
			{
				RPUserDefinedAttribute chain = parts.Length > 2 ? RPElementUser.MakeChain(parts, 2) : null;
				return new RPElementUser(prototype, chain);
			}
			return null;
		}
	}

	/// <summary>
	/// The type of the element itself (its localized type name), for every element.
	/// </summary>
	public class RPElementType : RPRootTarget
	{
		public const string TargetName = "ElementType";

		public override string Name
		{
			get { return TargetName; }
		}

		public override string LocalizedName
		{
			get { return PelvoLin.ProcessModeler.Core.Util.CoreResourceHelper.Instance.GetStringValue("pm.reporting.element.type"); }
		}

		public override RPTarget ChildTarget
		{
			get { return null; }
		}

		public override ArrayList GetPossibleChildAttributes()
		{
			return new ArrayList();
		}

		public override bool AppliesTo(BPMNObject element)
		{
			return element != null;
		}

		public override ArrayList GetValues(BPMNObject element)
		{
			ArrayList values = new ArrayList();
			if (element != null)
			{
				values.Add(element.LocalizedName);
			}
			return values;
		}

		public override object GetAttributeValue(BPMNObject element)
		{
			return null;
		}

		public override string GetFullQualifiedExportName()
		{
			return TargetName;
		}
	}
}
