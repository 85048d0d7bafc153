/*
 * Evaluates one filter comparison against all the values an element yields for a target. Eval
 * treats the negated kinds as "no value matches the positive kind", so an empty collection passes
 * NotEqual and NotContains but fails every other kind. Ordering goes through Compare, which uses
 * date, then numeric, then text comparison via RPComparer.
 */
using System;
using System.Collections;
using System.Globalization;
using PelvoLin.ProcessModeler.Core.Reporting.Filter;
using PelvoLin.ProcessModeler.Core.Reporting.Table;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Core.Reporting.Operation
{
	/// <summary>
	/// A comparison of an element's values with a filter value. A multi-valued attribute meets
	/// the comparison when one of its values does (NotEqual and NotContains: when none equals or
	/// contains the filter value).
	/// </summary>
	public class RPOperation
	{
		public enum Kind
		{
			Equal,
			NotEqual,
			Contains,
			NotContains,
			StartsWith,
			Less,
			LessOrEqual,
			Greater,
			GreaterOrEqual
		}

		private Kind kind;

		public RPOperation(Kind kind)
		{
			this.kind = kind;
		}

		public Kind OperationKind
		{
			get { return kind; }
		}

		/// <summary>
		/// The invariant name, as written in report definitions.
		/// </summary>
		public string Name
		{
			get { return kind.ToString(); }
		}

		public string LocalizedName
		{
			get { return CoreResourceHelper.Instance.GetStringValue("pm.reporting.operation." + kind.ToString().ToLower(CultureInfo.InvariantCulture)); }
		}

		public override string ToString()
		{
			return LocalizedName;
		}

		public override bool Equals(object obj)
		{
			return obj is RPOperation && ((RPOperation) obj).kind == kind;
		}

		public override int GetHashCode()
		{
			return kind.GetHashCode();
		}

		/// <summary>
		/// Whether the values meet the comparison with the filter's value.
		/// </summary>
		public bool Eval(ICollection values, RPFilter filter)
		{
			object filterValue = filter.Value;
			// One equal value among several fails the whole set. For example, values {1, 2} with
			// filter value 2 fail NotEqual.
			if (kind == Kind.NotEqual)
			{
				foreach (object value in values)
				{
					if (Matches(Kind.Equal, value, filterValue))
					{
						return false;
					}
				}
				return true;
			}
			if (kind == Kind.NotContains)
			{
				foreach (object value in values)
				{
					if (Matches(Kind.Contains, value, filterValue))
					{
						return false;
					}
				}
				return true;
			}
			foreach (object value in values)
			{
				if (Matches(kind, value, filterValue))
				{
					return true;
				}
			}
			return false;
		}

		private static bool Matches(Kind kind, object value, object filterValue)
		{
			// A null on either side matches no kind. A null value therefore also counts as no
			// match inside NotEqual and NotContains, which then pass.
			if (value == null || filterValue == null)
			{
				return false;
			}
			switch (kind)
			{
				case Kind.Equal:
					// An RPDateTime filter value decides equality through its own Matches. A value
					// that is not a DateTime never equals it.
					if (filterValue is RPDateTime)
					{
						return value is DateTime && ((RPDateTime) filterValue).Matches((DateTime) value);
					}
					// Booleans compare only as booleans, so the text "true" equals a true bool.
					// The value 1 never equals true, because "1" does not parse as a bool.
					if (value is bool || filterValue is bool)
					{
						bool a, b;
						return ToBool(value, out a) && ToBool(filterValue, out b) && a == b;
					}
					return Compare(value, filterValue) == 0;
				case Kind.Contains:
					return Text(value).IndexOf(Text(filterValue), StringComparison.CurrentCultureIgnoreCase) >= 0;
				case Kind.StartsWith:
					return Text(value).StartsWith(Text(filterValue), StringComparison.CurrentCultureIgnoreCase);
				case Kind.Less:
					return Compare(value, filterValue) < 0;
				case Kind.LessOrEqual:
					return Compare(value, filterValue) <= 0;
				case Kind.Greater:
					return Compare(value, filterValue) > 0;
				case Kind.GreaterOrEqual:
					return Compare(value, filterValue) >= 0;
			}
			return false;
		}

		private static int Compare(object value, object filterValue)
		{
			if (filterValue is RPDateTime && value is DateTime)
			{
				// The RPDateTime filter value is turned into a concrete DateTime against the
				// compared value before the two are ordered.
				return ((DateTime) value).CompareTo(((RPDateTime) filterValue).ToDateTime((DateTime) value));
			}
			double a, b;
			// Both sides must convert to numbers, so 9 and "10" compare as 9 < 10. If either side
			// fails to convert, both are compared as text.
			if (ToNumber(value, out a) && ToNumber(filterValue, out b))
			{
				return a.CompareTo(b);
			}
			return RPComparer.CompareValues(Text(value), Text(filterValue));
		}

		private static string Text(object value)
		{
			return Convert.ToString(value, CultureInfo.CurrentCulture);
		}

		private static bool ToNumber(object value, out double number)
		{
			number = 0;
			if (value is bool || value is DateTime)
			{
				return false;
			}
			if (value is string)
			{
				// The current culture is tried first, so "1,5" under a comma-decimal culture reads
				// as 1.5 before the invariant attempt.
				return double.TryParse((string) value, NumberStyles.Float, CultureInfo.CurrentCulture, out number)
					|| double.TryParse((string) value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
			}
			if (value is IConvertible)
			{
				number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
				return true;
			}
			return false;
		}

		private static bool ToBool(object value, out bool b)
		{
			if (value is bool)
			{
				b = (bool) value;
				return true;
			}
			return bool.TryParse(Text(value).Trim(), out b);
		}
	}
}
