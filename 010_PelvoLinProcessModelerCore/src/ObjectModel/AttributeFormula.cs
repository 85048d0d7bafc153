using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>
	/// A formula that computes the value of a user- or system-defined attribute from numbers
	/// (+ - * / ^ and parentheses) and the values of other attributes. The user writes an
	/// attribute as a variable in braces ("{Task1.Cost}*2"); the stored formula binds each
	/// variable to the attribute it stands for by writing the attribute's reference after it:
	/// "{Task1.Cost}@{id|U|Cost}*2". A reference names the element by its id, the kind of
	/// attribute (U user-, S system-defined) and the attribute's full name.
	/// </summary>
	public class AttributeFormula
	{
		internal const string KIND_USER_DEFINED = "U";
		internal const string KIND_SYSTEM_DEFINED = "S";
		private const char REFERENCE_SEPARATOR = '|';

		private string formula;
		private AttributeFormat format;

		public AttributeFormula(string formula)
		{
			this.formula = formula ?? string.Empty;
		}

		/// <summary>The format that holds the formula; through it the formula finds its element model.</summary>
		internal AttributeFormat Format
		{
			get { return format; }
			set { format = value; }
		}

		/// <summary>The stored formula (variables with their bindings).</summary>
		public override string ToString()
		{
			return formula;
		}

		public static implicit operator AttributeFormula(string formula)
		{
			return formula == null ? null : new AttributeFormula(formula);
		}

		public static implicit operator string(AttributeFormula formula)
		{
			return formula == null ? null : formula.formula;
		}

		#region References

		/// <summary>The reference of an attribute of the object: "{id|kind|fullName}".</summary>
		internal static string MakeReference(BPMNObject holder, string kind, string fullQualifiedName)
		{
			string id = holder != null ? holder.GetId() : string.Empty;
			return "{" + id + REFERENCE_SEPARATOR + kind + REFERENCE_SEPARATOR + fullQualifiedName + "}";
		}

		/// <summary>Splits a reference into element id, kind and full name; false when it is none.</summary>
		private static bool SplitReference(string attrRef, out string id, out string kind, out string fullName)
		{
			id = kind = fullName = null;
			if (attrRef == null || attrRef.Length < 2 || attrRef[0] != '{' || attrRef[attrRef.Length - 1] != '}')
				return false;
			string[] parts = attrRef.Substring(1, attrRef.Length - 2).Split(new char[] { REFERENCE_SEPARATOR }, 3);
			if (parts.Length != 3)
				return false;
			id = parts[0];
			kind = parts[1];
			fullName = parts[2];
			return true;
		}

		/// <summary>The id of the element a reference names (empty when it is no reference).</summary>
		public static string GetElementIdByRef(string attrRef, BPMNElementModel elementModel)
		{
			string id, kind, fullName;
			return SplitReference(attrRef, out id, out kind, out fullName) ? id : string.Empty;
		}

		/// <summary>The full name of the attribute a reference names (empty when it is no reference).</summary>
		public static string GetAttributeFullnameByRef(string attrRef, BPMNElementModel elementModel)
		{
			string id, kind, fullName;
			return SplitReference(attrRef, out id, out kind, out fullName) ? fullName : string.Empty;
		}

		/// <summary>The element of the model a reference names; null when the model has none of its id.</summary>
		public static BPMNElement GetElementByRef(string attrRef, BPMNElementModel elementModel)
		{
			string id, kind, fullName;
			if (elementModel == null || !SplitReference(attrRef, out id, out kind, out fullName))
				return null;
			return elementModel.GetElementById(id);
		}

		/// <summary>
		/// The attribute (UserDefinedAttribute or SystemDefinedAttribute) a reference names, of an
		/// element or of the diagram; null when it is not found.
		/// </summary>
		public static object GetAttributeByRef(string attrRef, BPMNElementModel elementModel)
		{
			string id, kind, fullName;
			if (elementModel == null || !SplitReference(attrRef, out id, out kind, out fullName))
				return null;
			BPMNObject holder = elementModel.GetElementById(id);
			if (holder == null && elementModel.Diagram != null && elementModel.Diagram.GetId() == id)
				holder = elementModel.Diagram;
			if (holder == null)
				return null;
			if (kind == KIND_USER_DEFINED)
				return holder.GetUserDefinedAttributeByFullname(fullName);
			if (kind == KIND_SYSTEM_DEFINED)
				foreach (SystemDefinedAttribute sda in holder.GetSystemDefinedAttributesWithChilds())
					if (sda.FullQualifiedName == fullName)
						return sda;
			return null;
		}

		/// <summary>Whether the formula refers to the attribute of the reference.</summary>
		internal bool RefersTo(string attrRef)
		{
			return formula.IndexOf("@" + attrRef, StringComparison.Ordinal) >= 0;
		}

		/// <summary>
		/// Replaces the references to the attribute oldPath of oldElement, and to its children,
		/// by references to newPath of newElement.
		/// </summary>
		internal void ReplaceReference(string kind, BPMNObject oldElement, string oldPath, BPMNObject newElement, string newPath)
		{
			string oldReference = MakeReference(oldElement, kind, oldPath);
			string newReference = MakeReference(newElement, kind, newPath);
			formula = formula.Replace(oldReference, newReference);
			string oldPrefix = oldReference.Substring(0, oldReference.Length - 1) + ".";
			string newPrefix = newReference.Substring(0, newReference.Length - 1) + ".";
			formula = formula.Replace(oldPrefix, newPrefix);
		}

		#endregion

		#region Variables

		/// <summary>
		/// The formula as the user writes it (without the bindings); attributeRefs gets each bound
		/// variable with its reference.
		/// </summary>
		public static string Init(string formula, out Hashtable attributeRefs)
		{
			attributeRefs = new Hashtable();
			if (formula == null)
				return string.Empty;
			StringBuilder text = new StringBuilder();
			int i = 0;
			while (i < formula.Length)
			{
				int begin = formula.IndexOf('{', i);
				if (begin < 0)
				{
					text.Append(formula, i, formula.Length - i);
					break;
				}
				int end = formula.IndexOf('}', begin);
				if (end < 0)
				{
					text.Append(formula, i, formula.Length - i);
					break;
				}
				text.Append(formula, i, end + 1 - i);
				string variable = formula.Substring(begin, end + 1 - begin);
				i = end + 1;
				string reference;
				int next = ReadBinding(formula, i, out reference);
				if (next > i)
				{
					attributeRefs[variable] = reference;
					i = next;
				}
			}
			return text.ToString();
		}

		/// <summary>Reads a binding "@{...}" at the position; returns the position after it, or the position itself when there is none.</summary>
		private static int ReadBinding(string formula, int position, out string reference)
		{
			reference = null;
			if (position + 1 >= formula.Length || formula[position] != '@' || formula[position + 1] != '{')
				return position;
			int end = formula.IndexOf('}', position + 1);
			if (end < 0)
				return position;
			reference = formula.Substring(position + 1, end - position);
			return end + 1;
		}

		#endregion

		#region Evaluation

		/// <summary>
		/// The value of the formula. Throws FormatException for a formula that is no expression,
		/// for a variable without binding and for an attribute that is not found or holds no number.
		/// </summary>
		public double Parse()
		{
			Evaluator evaluator = new Evaluator(formula, ElementModel);
			return evaluator.Evaluate();
		}

		private BPMNElementModel ElementModel
		{
			get
			{
				object owner = format != null ? format.Owner : null;
				BPMNObject holder = null;
				if (owner is UserDefinedAttribute)
					holder = ((UserDefinedAttribute)owner).AttributeHolder;
				else if (owner is SystemDefinedAttribute)
					holder = ((SystemDefinedAttribute)owner).AttributeHolder;
				return holder != null ? holder.ElementModel : null;
			}
		}

		/// <summary>Evaluates a formula by recursive descent: sum, product, power, unary sign, operand.</summary>
		private class Evaluator
		{
			private string text;
			private int position;
			private BPMNElementModel elementModel;

			public Evaluator(string text, BPMNElementModel elementModel)
			{
				this.text = text;
				this.elementModel = elementModel;
			}

			public double Evaluate()
			{
				double value = Sum();
				SkipBlanks();
				if (position < text.Length)
					throw new FormatException("Unexpected '" + text[position] + "' at position " + (position + 1) + " of the formula.");
				return value;
			}

			private void SkipBlanks()
			{
				while (position < text.Length && char.IsWhiteSpace(text[position]))
					position++;
			}

			private bool Next(char c)
			{
				SkipBlanks();
				if (position < text.Length && text[position] == c)
				{
					position++;
					return true;
				}
				return false;
			}

			private double Sum()
			{
				double value = Product();
				while (true)
				{
					if (Next('+'))
						value += Product();
					else if (Next('-'))
						value -= Product();
					else
						return value;
				}
			}

			private double Product()
			{
				double value = Power();
				while (true)
				{
					if (Next('*'))
						value *= Power();
					else if (Next('/'))
					{
						double divisor = Power();
						if (divisor == 0)
							throw new DivideByZeroException("The formula divides by zero.");
						value /= divisor;
					}
					else
						return value;
				}
			}

			private double Power()
			{
				double value = Unary();
				if (Next('^'))
					return Math.Pow(value, Power());
				return value;
			}

			private double Unary()
			{
				if (Next('-'))
					return -Unary();
				if (Next('+'))
					return Unary();
				return Operand();
			}

			private double Operand()
			{
				SkipBlanks();
				if (position >= text.Length)
					throw new FormatException("The formula ends where a value is expected.");
				if (Next('('))
				{
					double value = Sum();
					if (!Next(')'))
						throw new FormatException("A ')' is missing in the formula.");
					return value;
				}
				if (text[position] == '{')
					return Variable();
				int start = position;
				while (position < text.Length && (char.IsDigit(text[position]) || text[position] == '.' || text[position] == ','))
					position++;
				if (position == start)
					throw new FormatException("Unexpected '" + text[position] + "' at position " + (position + 1) + " of the formula.");
				string number = text.Substring(start, position - start).Replace(',', '.');
				double result;
				if (!double.TryParse(number, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out result))
					throw new FormatException("'" + number + "' is no number.");
				return result;
			}

			private double Variable()
			{
				int end = text.IndexOf('}', position);
				if (end < 0)
					throw new FormatException("A '}' is missing in the formula.");
				string variable = text.Substring(position, end + 1 - position);
				position = end + 1;
				string reference;
				int next = ReadBinding(text, position, out reference);
				if (next == position)
					throw new FormatException("The variable " + variable + " is not bound to an attribute.");
				position = next;
				object attribute = GetAttributeByRef(reference, elementModel);
				object value = null;
				if (attribute is UserDefinedAttribute)
					value = ((UserDefinedAttribute)attribute).Value;
				else if (attribute is SystemDefinedAttribute)
					value = ((SystemDefinedAttribute)attribute).Value;
				else
					throw new FormatException("The attribute of the variable " + variable + " is not found.");
				if (value is double || value is int || value is float || value is decimal || value is long)
					return Convert.ToDouble(value, CultureInfo.InvariantCulture);
				double number;
				if (value is string && double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
					return number;
				throw new FormatException("The attribute of the variable " + variable + " holds no number.");
			}
		}

		#endregion
	}
}
