/*
 * Holds the value a filter condition compares with, in one of three forms: typed text, an item
 * chosen from a list, or a date and time. Each form writes itself as a "filter" element, and its
 * "type" attribute picks the subclass when FromXml reads it back. When reading, a list filter gets
 * its items again from the target through RPFilterFactory.ListItems. Its choice is then found by
 * matching the stored text, so a value that is no longer among the items reads back as no
 * selection.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Xml;
using PelvoLin.ProcessModeler.Core.Reporting.Target;

namespace PelvoLin.ProcessModeler.Core.Reporting.Filter
{
	/// <summary>
	/// The value a filter condition compares with, as the user gives it: typed in, chosen from a
	/// list, or picked as date and time.
	/// </summary>
	public abstract class RPFilter
	{
		public abstract bool HasValue();

		/// <summary>
		/// The value to compare with, typed as the target's values are.
		/// </summary>
		public abstract object Value { get; }

		public override string ToString()
		{
			// Uses the current culture, so a list item's text here may differ from the invariant
			// text that ToXml stores.
			return Value == null ? string.Empty : Convert.ToString(Value, CultureInfo.CurrentCulture);
		}

		public abstract XmlElement ToXml(XmlDocument document);

		/// <summary>
		/// Reads a filter written by ToXml, for the given target.
		/// </summary>
		public static RPFilter FromXml(XmlElement element, RPTarget target)
		{
			if (element == null)
			{
				return null;
			}
			string value = element.GetAttribute("value");
			// Any other type, including "edit" or a missing attribute, reads back as an edit
			// filter.
			switch (element.GetAttribute("type"))
			{
				case "list":
					RPListFilter listFilter = new RPListFilter(RPFilterFactory.ListItems(target));
					// IndexOfText returns -1 when no item's invariant text equals the stored
					// value, which leaves the filter without a value.
					listFilter.SelectedIndex = listFilter.IndexOfText(value);
					return listFilter;
				case "datetime":
					RPDateTimeFilter dateTimeFilter = new RPDateTimeFilter();
					RPDateTime dateTime = new RPDateTime();
					dateTime.Date = element.GetAttribute("date");
					dateTime.Time = element.GetAttribute("time");
					dateTimeFilter.DateTime = dateTime;
					return dateTimeFilter;
				default:
					// Without a target, the text is kept as a string.
					RPEditFilter editFilter = new RPEditFilter(target == null ? RPTarget.TypeString : target.ValueTypeName);
					editFilter.EditValue = value;
					return editFilter;
			}
		}
	}

	/// <summary>
	/// A typed-in value; for number targets only numbers are valid.
	/// </summary>
	public class RPEditFilter : RPFilter
	{
		private string valueTypeName;
		private string editValue = string.Empty;

		public RPEditFilter(string valueTypeName)
		{
			this.valueTypeName = valueTypeName;
		}

		public string EditValue
		{
			get { return editValue; }
			set { editValue = value == null ? string.Empty : value; }
		}

		/// <summary>
		/// Whether the text may be (the beginning of) a value of the target's type.
		/// </summary>
		public bool IsValid(string text)
		{
			// Empty text counts as valid so the user can clear the field.
			if (text == null || text.Length == 0)
			{
				return true;
			}
			if (valueTypeName == RPTarget.TypeInteger)
			{
				long l;
				// A lone "-" passes because it may begin a negative number: "-" is valid, "-5"
				// parses, and "5a" fails.
				return text == "-" || long.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out l);
			}
			if (valueTypeName == RPTarget.TypeFloat)
			{
				double d;
				NumberFormatInfo nfi = CultureInfo.CurrentCulture.NumberFormat;
				// Partial input is accepted: the bare negative sign, the sign followed by the
				// decimal separator, or a number ending in the separator. In that last case "0" is
				// appended before parsing, so with "," as the separator "3," is tested as "3,0".
				return text == nfi.NegativeSign || text == nfi.NegativeSign + nfi.NumberDecimalSeparator
					|| double.TryParse(text + (text.EndsWith(nfi.NumberDecimalSeparator) ? "0" : string.Empty), NumberStyles.Float, CultureInfo.CurrentCulture, out d);
			}
			return true;
		}

		public override bool HasValue()
		{
			if (editValue.Length == 0)
			{
				return false;
			}
			return Value != null;
		}

		public override object Value
		{
			get
			{
				// Both number types parse as double, so an integer target takes a fractional value
				// here. Text that does not parse gives null, and HasValue is then false.
				if (valueTypeName == RPTarget.TypeInteger || valueTypeName == RPTarget.TypeFloat)
				{
					double d;
					if (double.TryParse(editValue, NumberStyles.Float, CultureInfo.CurrentCulture, out d))
					{
						return d;
					}
					return null;
				}
				return editValue;
			}
		}

		public override XmlElement ToXml(XmlDocument document)
		{
			XmlElement element = document.CreateElement("filter");
			element.SetAttribute("type", "edit");
			element.SetAttribute("value", editValue);
			return element;
		}
	}

	/// <summary>
	/// A value chosen from the allowed values of the target.
	/// </summary>
	public class RPListFilter : RPFilter
	{
		private ArrayList items;
		private int selectedIndex = -1;

		public RPListFilter(ICollection items)
		{
			// Copies the items into a list of its own, so later changes to the passed collection
			// do not change the choices.
			this.items = new ArrayList(items);
		}

		public ICollection Items
		{
			get { return items; }
		}

		public int SelectedIndex
		{
			get { return selectedIndex; }
			set { selectedIndex = value; }
		}

		public override bool HasValue()
		{
			// Any index outside the items, such as the initial -1, means no value.
			return selectedIndex >= 0 && selectedIndex < items.Count;
		}

		public override object Value
		{
			get { return HasValue() ? items[selectedIndex] : null; }
		}

		internal int IndexOfText(string text)
		{
			for (int i = 0; i < items.Count; i++)
			{
				if (Convert.ToString(items[i], CultureInfo.InvariantCulture) == text)
				{
					return i;
				}
			}
			return -1;
		}

		public override XmlElement ToXml(XmlDocument document)
		{
			XmlElement element = document.CreateElement("filter");
			element.SetAttribute("type", "list");
			// Written as invariant text, the same form IndexOfText compares against when the
			// filter is read back.
			element.SetAttribute("value", HasValue() ? Convert.ToString(Value, CultureInfo.InvariantCulture) : string.Empty);
			return element;
		}
	}

	/// <summary>
	/// A date, a time of day, or both.
	/// </summary>
	public class RPDateTimeFilter : RPFilter
	{
		private RPDateTime dateTime = new RPDateTime();

		public RPDateTime DateTime
		{
			get { return dateTime; }
			// Null is replaced by an empty value, so dateTime is never null.
			set { dateTime = value == null ? new RPDateTime() : value; }
		}

		public override bool HasValue()
		{
			// Only parts that parse in the current culture count, so unparsable text leaves the
			// filter without a value.
			return dateTime.HasDate || dateTime.HasTime;
		}

		public override object Value
		{
			get { return HasValue() ? dateTime : null; }
		}

		public override XmlElement ToXml(XmlDocument document)
		{
			XmlElement element = document.CreateElement("filter");
			element.SetAttribute("type", "datetime");
			element.SetAttribute("date", dateTime.Date == null ? string.Empty : dateTime.Date);
			element.SetAttribute("time", dateTime.Time == null ? string.Empty : dateTime.Time);
			return element;
		}
	}
}
