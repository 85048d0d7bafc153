using System;
using System.Globalization;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>
	/// A basic value (String, Integer, Boolean, DateTime, ...) of a BPMN attribute. The value is
	/// kept in the .NET type that the type name stands for.
	/// </summary>
	public class BPMNBasicType : AttributeNode, IBPMNAttributeValue
	{
		private string typeName;
		private object value;

		public BPMNBasicType(string typeName)
		{
			this.typeName = typeName ?? "String";
			this.value = DefaultOf(this.typeName);
		}

		public BPMNBasicType(string typeName, object value) : this(typeName)
		{
			Value = value;
		}

		public string TypeName
		{
			get { return typeName; }
		}

		/// <summary>The value, converted to the type's .NET type when set (a string is parsed).</summary>
		public object Value
		{
			get { return value; }
			set { this.value = Convert(typeName, value); }
		}

		internal static Type ClrType(string typeName)
		{
			switch (typeName)
			{
				case "Integer":
				case "Int":
				case "int":
					return typeof(int);
				case "Boolean":
				case "Bool":
				case "bool":
					return typeof(bool);
				case "DateTime":
				case "Date":
				case "Time":
					return typeof(DateTime);
				case "Double":
				case "Float":
				case "Decimal":
				case "Number":
					return typeof(double);
				default:
					return typeof(string);
			}
		}

		private static object DefaultOf(string typeName)
		{
			Type t = ClrType(typeName);
			if (t == typeof(string))
				return string.Empty;
			if (t == typeof(DateTime))
				return null;
			return Activator.CreateInstance(t);
		}

		/// <summary>Converts a value to the type's .NET type; throws FormatException when it does not fit.</summary>
		internal static object Convert(string typeName, object value)
		{
			Type t = ClrType(typeName);
			if (value == null)
				return t == typeof(string) ? string.Empty : DefaultOf(typeName);
			if (t.IsInstanceOfType(value))
				return value;
			if (t == typeof(string))
			{
				if (value is DateTime)
					return ((DateTime)value).ToString("s", CultureInfo.InvariantCulture);
				return System.Convert.ToString(value, CultureInfo.InvariantCulture);
			}
			string s = value as string;
			if (s != null)
			{
				if (s.Trim().Length == 0)
					return DefaultOf(typeName);
				if (t == typeof(int))
					return int.Parse(s.Trim(), CultureInfo.InvariantCulture);
				if (t == typeof(bool))
					return bool.Parse(s.Trim());
				if (t == typeof(double))
					return double.Parse(s.Trim(), CultureInfo.InvariantCulture);
				if (t == typeof(DateTime))
					return DateTime.Parse(s.Trim(), CultureInfo.InvariantCulture);
			}
			return System.Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
		}

		public override string ToString()
		{
			if (value == null)
				return string.Empty;
			if (value is DateTime)
				return ((DateTime)value).ToString("s", CultureInfo.InvariantCulture);
			if (value is bool)
				return ((bool)value) ? "True" : "False";
			return System.Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>The value as text (a basic value has no nested lines).</summary>
		public string ToString(int indentLevel, string indent)
		{
			return ToString();
		}

		public override string ANName
		{
			get { return typeName; }
		}

		public override object ANValue
		{
			get { return value; }
			set { Value = value; }
		}

		public override Type ANType
		{
			get { return ClrType(typeName); }
		}

		public override bool ANCanRemove
		{
			get { return true; }
		}
	}
}
