using System;
using System.Collections;
using System.Globalization;

namespace PelvoLin.ProcessModeler.Core.Reporting.Target
{
	/// <summary>
	/// A step of the path to a value of an element: an element type (the root), or an attribute
	/// of it (BPMN, system- or user-defined) with the attribute below it that the path goes on to.
	/// The value of a path is that of its last attribute (its leaf).
	/// </summary>
	public abstract class RPTarget
	{
		public const string TypeString = "String";
		public const string TypeInteger = "Integer";
		public const string TypeFloat = "Float";
		public const string TypeBoolean = "Boolean";
		public const string TypeDateTime = "DateTime";

		public const string DefaultCollectionSeparator = ", ";
		public const string DefaultIndentString = "  ";

		private static string collectionSeparator = DefaultCollectionSeparator;
		private static string indentString = DefaultIndentString;

		/// <summary>
		/// What joins the values of a multi-valued attribute in a cell; set for the output in use.
		/// </summary>
		public static string CollectionSeparator
		{
			get { return collectionSeparator; }
			set { collectionSeparator = value == null ? DefaultCollectionSeparator : value; }
		}

		/// <summary>
		/// What indents the lines of nested values in a cell; set for the output in use.
		/// </summary>
		public static string IndentString
		{
			get { return indentString; }
			set { indentString = value == null ? DefaultIndentString : value; }
		}

		/// <summary>
		/// The invariant name of this step as written in a path.
		/// </summary>
		public abstract string Name { get; }

		public abstract string LocalizedName { get; }

		/// <summary>
		/// The step below this one on the path; null for the leaf.
		/// </summary>
		public abstract RPTarget ChildTarget { get; }

		/// <summary>
		/// The last step of the path.
		/// </summary>
		public RPTarget LeafTarget
		{
			get
			{
				RPTarget target = this;
				while (target.ChildTarget != null)
				{
					target = target.ChildTarget;
				}
				return target;
			}
		}

		/// <summary>
		/// The attributes a path may go on to from this step.
		/// </summary>
		public abstract ArrayList GetPossibleChildAttributes();

		/// <summary>
		/// The type of the values of this step's attribute (one of the Type constants).
		/// </summary>
		public virtual string ValueTypeName
		{
			get { return TypeString; }
		}

		/// <summary>
		/// The values this step's attribute allows; null when any value may be given.
		/// </summary>
		public virtual ICollection AllowedValues
		{
			get { return null; }
		}

		public override string ToString()
		{
			return LocalizedName;
		}

		/// <summary>
		/// One of the Type constants for the type name of an attribute.
		/// </summary>
		internal static string NormalizeType(string typeName)
		{
			switch (typeName)
			{
				case "Integer":
				case "Int":
				case "int":
					return TypeInteger;
				case "Float":
				case "Double":
				case "Decimal":
				case "Number":
					return TypeFloat;
				case "Boolean":
				case "Bool":
				case "bool":
					return TypeBoolean;
				case "DateTime":
				case "Date":
				case "Time":
					return TypeDateTime;
				default:
					return TypeString;
			}
		}

		internal static bool SameName(string a, string b)
		{
			return String.Compare(a, b, StringComparison.OrdinalIgnoreCase) == 0;
		}
	}
}
