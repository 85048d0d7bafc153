// Replaces the value validators of the DevAge library (DevAge.ComponentModel.Validator): the base that
// turns a cell value into its display text and an edited text back into a value of the cell's type
// (the grid's editors are validators), and the mapping that shows a list of values by a list of texts.
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace DevAge.ComponentModel.Validator
{
	/// <summary>
	/// Converts values of one type to display text and back, and checks null and the range.
	/// </summary>
	public class ValidatorBase
	{
		private readonly Type valueType;
		private ValueMapping mapping;

		public ValidatorBase(Type valueType)
		{
			this.valueType = valueType;
			AllowNull = true;
		}

		internal Type ValueType
		{
			get { return valueType; }
		}

		internal ValueMapping Mapping
		{
			set { mapping = value; }
		}

		public bool AllowNull { get; set; }

		/// <summary>The smallest allowed value (null: no limit).</summary>
		public object MinimumValue { get; set; }

		/// <summary>The largest allowed value (null: no limit).</summary>
		public object MaximumValue { get; set; }

		/// <summary>The text shown for a value: the mapped text if a mapping is bound, else the value's text.</summary>
		public virtual string ValueToDisplayString(object value)
		{
			string display;
			if (mapping != null && mapping.TryGetDisplayString(value, out display))
			{
				return display;
			}
			return value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// The value of the validator's type for an edited object: a mapped text gives its value, an
		/// empty text gives null (for types other than string), other text is parsed.
		/// </summary>
		internal object ObjectToValue(object obj)
		{
			object value;
			if (mapping != null && mapping.TryGetValue(obj, out value))
			{
				return value;
			}
			if (obj == null || valueType == null || valueType.IsInstanceOfType(obj))
			{
				return obj;
			}
			string text = obj as string;
			if (text != null)
			{
				if (text.Length == 0)
				{
					return null;
				}
				return TypeDescriptor.GetConverter(valueType).ConvertFromString(null, CultureInfo.CurrentCulture, text);
			}
			if (valueType == typeof(string))
			{
				return ValueToDisplayString(obj);
			}
			return Convert.ChangeType(obj, valueType, CultureInfo.CurrentCulture);
		}

		/// <summary>True if the value converts to the validator's type and keeps the null rule and the range.</summary>
		internal bool IsValidValue(object value)
		{
			object converted;
			try
			{
				converted = ObjectToValue(value);
			}
			catch (Exception)
			{
				return false;
			}
			if (converted == null)
			{
				return AllowNull;
			}
			IComparable comparable = converted as IComparable;
			if (comparable != null)
			{
				if (MinimumValue != null && comparable.CompareTo(ObjectToValue(MinimumValue)) < 0)
				{
					return false;
				}
				if (MaximumValue != null && comparable.CompareTo(ObjectToValue(MaximumValue)) > 0)
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Shows each value of ValueList by the text at the same index of DisplayStringList, and reads a
	/// text of that list back as its value.
	/// </summary>
	public class ValueMapping
	{
		public IList DisplayStringList { get; set; }

		public IList ValueList { get; set; }

		/// <summary>Makes the validator convert through this mapping.</summary>
		public void BindValidator(ValidatorBase validator)
		{
			validator.Mapping = this;
		}

		internal bool TryGetDisplayString(object value, out string display)
		{
			display = null;
			if (ValueList == null || DisplayStringList == null)
			{
				return false;
			}
			int index = ValueList.IndexOf(value);
			if (index < 0 || index >= DisplayStringList.Count)
			{
				return false;
			}
			display = Convert.ToString(DisplayStringList[index], CultureInfo.CurrentCulture);
			return true;
		}

		internal bool TryGetValue(object display, out object value)
		{
			value = null;
			if (!(display is string) || ValueList == null || DisplayStringList == null)
			{
				return false;
			}
			int index = DisplayStringList.IndexOf(display);
			if (index < 0 || index >= ValueList.Count)
			{
				return false;
			}
			value = ValueList[index];
			return true;
		}
	}
}
