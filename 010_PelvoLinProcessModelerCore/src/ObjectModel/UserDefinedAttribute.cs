using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>
	/// An attribute that the user adds to an object: a name, a type ("String", "Integer",
	/// "Float", "Boolean", "Date", ...), a value, a description, a format and child attributes.
	/// </summary>
	public class UserDefinedAttribute : AttributeNode
	{
		private string name;
		private object value;
		private string type;
		private AttributeFormat format;
		private string description;
		private BPMNObject attributeHolder;
		private UserDefinedAttribute parent;
		private ArrayList childs = new ArrayList();
		private ArrayList hyperlinks = new ArrayList();

		/// <summary>A new unnamed String attribute for the object (not yet added to it).</summary>
		public UserDefinedAttribute(BPMNObject attributeHolder) : this("Attribute", null, "String", null, null)
		{
			this.attributeHolder = attributeHolder;
		}

		public UserDefinedAttribute(string name, object value, string type, AttributeFormat format, string description)
		{
			this.name = name;
			this.type = type ?? "String";
			Format = format;
			this.description = description;
			this.value = value == null ? null : BPMNBasicType.Convert(ClrTypeName(this.type), value);
		}

		private static string ClrTypeName(string type)
		{
			return type == "Float" ? "Double" : type;
		}

		public string Name
		{
			get { return name; }
			set
			{
				if (value == null || value.Trim().Length == 0)
					throw new ArgumentException("A user-defined attribute needs a name.");
				name = value;
				OnChanged();
			}
		}

		public string Type
		{
			get { return type; }
		}

		public object Value
		{
			get { return value; }
			set { ChangeValue(value); }
		}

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

		public string Description
		{
			get { return description; }
			set { description = value; }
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

		public BPMNObject AttributeHolder
		{
			get { return attributeHolder ?? (parent != null ? parent.AttributeHolder : null); }
		}

		public UserDefinedAttribute Parent
		{
			get { return parent; }
		}

		internal void SetHolder(BPMNObject holder, UserDefinedAttribute parent)
		{
			this.attributeHolder = holder;
			this.parent = parent;
		}

		/// <summary>Sets the value, converted to the attribute's type; refused (FormatException) when it does not fit.</summary>
		public void ChangeValue(object newValue)
		{
			value = newValue == null ? null : BPMNBasicType.Convert(ClrTypeName(type), newValue);
			OnChanged();
		}

		/// <summary>Changes the type; the value is kept when it converts, else it is cleared.</summary>
		public void ChangeType(string newType)
		{
			object converted = null;
			if (value != null)
			{
				try
				{
					converted = BPMNBasicType.Convert(ClrTypeName(newType), value is string ? value : ValueAsString);
				}
				catch (FormatException)
				{
				}
				catch (InvalidCastException)
				{
				}
				catch (OverflowException)
				{
				}
			}
			type = newType;
			value = converted;
			OnChanged();
		}

		/// <summary>Gives the attribute another format (a format's text form converts, e.g. a date pattern).</summary>
		public void ChangeFormat(AttributeFormat newFormat)
		{
			Format = newFormat;
			OnChanged();
		}

		private void OnChanged()
		{
			BPMNObject holder = AttributeHolder;
			if (holder != null)
				holder.OnUserDefinedAttributesChanged();
		}

		#region Children

		public ArrayList GetChildsCollection()
		{
			return childs;
		}

		/// <summary>Adds a child; refused (false) when a child of the name is there.</summary>
		public bool AddChild(UserDefinedAttribute child)
		{
			foreach (UserDefinedAttribute existing in childs)
				if (existing.name == child.name)
					return false;
			child.SetHolder(null, this);
			childs.Add(child);
			OnChanged();
			return true;
		}

		public void RemoveChild(UserDefinedAttribute child)
		{
			if (childs.Contains(child))
			{
				childs.Remove(child);
				OnChanged();
			}
		}

		private ArrayList Siblings
		{
			get
			{
				if (parent != null)
					return parent.childs;
				return attributeHolder != null ? attributeHolder.GetUserDefinedAttributesCollection() : null;
			}
		}

		public bool CanMoveUp
		{
			get { return Siblings != null && Siblings.IndexOf(this) > 0; }
		}

		public bool CanMoveDown
		{
			get { return Siblings != null && Siblings.IndexOf(this) >= 0 && Siblings.IndexOf(this) < Siblings.Count - 1; }
		}

		/// <summary>Moves the attribute one place up among its siblings; false when it is first.</summary>
		public bool MoveUp()
		{
			if (!CanMoveUp)
				return false;
			ArrayList siblings = Siblings;
			int index = siblings.IndexOf(this);
			siblings.RemoveAt(index);
			siblings.Insert(index - 1, this);
			OnChanged();
			return true;
		}

		/// <summary>Moves the attribute one place down among its siblings; false when it is last.</summary>
		public bool MoveDown()
		{
			if (!CanMoveDown)
				return false;
			ArrayList siblings = Siblings;
			int index = siblings.IndexOf(this);
			siblings.RemoveAt(index);
			siblings.Insert(index + 1, this);
			OnChanged();
			return true;
		}

		internal UserDefinedAttribute FindByFullQualifiedName(string fullQualifiedName)
		{
			if (FullQualifiedName == fullQualifiedName)
				return this;
			foreach (UserDefinedAttribute child in childs)
			{
				UserDefinedAttribute found = child.FindByFullQualifiedName(fullQualifiedName);
				if (found != null)
					return found;
			}
			return null;
		}

		#endregion

		#region Names and references

		public string GetFullQualifiedName(char separator, bool withElementPrefix)
		{
			string fullName = name;
			for (UserDefinedAttribute p = parent; p != null; p = p.parent)
				fullName = p.name + separator + fullName;
			if (withElementPrefix)
				fullName = "user" + separator + fullName;
			return fullName;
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

		public string SimpleFullQualifiedName
		{
			get { return Simplify(GetFullQualifiedName('_', false)); }
		}

		internal static string Simplify(string text)
		{
			StringBuilder result = new StringBuilder();
			foreach (char c in text)
				result.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
			return result.ToString();
		}

		/// <summary>The reference by which a formula names the attribute (see AttributeFormula).</summary>
		public string ReferenceAsString
		{
			get { return AttributeFormula.MakeReference(AttributeHolder, AttributeFormula.KIND_USER_DEFINED, FullQualifiedName); }
		}

		/// <summary>
		/// Makes the formula of the attribute (and with recursive those of its children) refer to
		/// the user-defined attribute newPath of newElement where it referred to oldPath of
		/// oldElement or to a child of it: the attribute moved there.
		/// </summary>
		public void ReplaceReference(BPMNElement oldElement, string oldPath, BPMNElement newElement, string newPath, bool recursive)
		{
			if (format != null && format.Formula != null)
				format.Formula.ReplaceReference(AttributeFormula.KIND_USER_DEFINED, oldElement, oldPath, newElement, newPath);
			if (recursive)
				foreach (UserDefinedAttribute child in childs)
					child.ReplaceReference(oldElement, oldPath, newElement, newPath, true);
		}

		#endregion

		#region Hyperlinks

		public ArrayList GetHyperlinksCollection()
		{
			return hyperlinks;
		}

		public void SetHyperlinks(ICollection hyperlinks)
		{
			this.hyperlinks = new ArrayList(hyperlinks);
		}

		#endregion

		/// <summary>A deep copy (children, format, hyperlinks) that no object holds yet.</summary>
		public UserDefinedAttribute Clone()
		{
			UserDefinedAttribute clone = new UserDefinedAttribute(name, value, type, format != null ? format.Clone() : null, description);
			clone.hyperlinks = new ArrayList(hyperlinks);
			foreach (UserDefinedAttribute child in childs)
			{
				UserDefinedAttribute childClone = child.Clone();
				childClone.SetHolder(null, clone);
				clone.childs.Add(childClone);
			}
			return clone;
		}

		/// <summary>The value as it is shown: numbers and dates in the attribute's format.</summary>
		public override string ToString()
		{
			if (format != null && value != null && !(value is string))
				return format.ValueToString(value);
			return ValueAsString;
		}

		#region AttributeNode

		public override string ANName
		{
			get { return name; }
			set { Name = value; }
		}

		public override object ANValue
		{
			get { return value; }
			set { ChangeValue(value); }
		}

		/// <summary>The kind of value the attribute explorer edits: numbers with their format, dates, documentation texts.</summary>
		public override Type ANType
		{
			get
			{
				Type clrType = BPMNBasicType.ClrType(ClrTypeName(type));
				if (clrType == typeof(int) || clrType == typeof(double))
					return typeof(Number);
				if (clrType == typeof(DateTime))
					return typeof(PelvoLin.ProcessModeler.Core.Util.PMDateTime);
				if (clrType == typeof(string))
					return typeof(StringDoc);
				return clrType;
			}
		}

		public override string ANDescription
		{
			get { return description; }
		}

		public override List<AttributeNode> ANNodes
		{
			get
			{
				List<AttributeNode> nodes = new List<AttributeNode>();
				foreach (UserDefinedAttribute child in childs)
					nodes.Add(child);
				return nodes;
			}
		}

		public override bool ANCanAddNodes
		{
			get { return true; }
		}

		public override bool ANCanRemove
		{
			get { return true; }
		}

		public override bool ANCanRename
		{
			get { return true; }
		}

		/// <summary>Renames the attribute; refused (false) when a sibling has the name or the name is empty.</summary>
		public override bool ANRename(string newName)
		{
			if (newName == null || newName.Trim().Length == 0)
				return false;
			ArrayList siblings = Siblings;
			if (siblings != null)
				foreach (UserDefinedAttribute sibling in siblings)
					if (sibling != this && sibling.name == newName)
						return false;
			Name = newName;
			return true;
		}

		public override bool ANUserView
		{
			get { return true; }
		}

		public override bool ANAddNode(AttributeNode attributeNode)
		{
			UserDefinedAttribute child = attributeNode as UserDefinedAttribute;
			return child != null && AddChild(child);
		}

		public override bool ANRemoveNode(AttributeNode attributeNode)
		{
			UserDefinedAttribute child = attributeNode as UserDefinedAttribute;
			if (child == null || !childs.Contains(child))
				return false;
			RemoveChild(child);
			return true;
		}

		#endregion
	}
}
