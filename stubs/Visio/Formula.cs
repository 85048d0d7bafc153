// Stand-in for Visio's ShapeSheet formula engine (part of the Microsoft.Office.Interop.Visio
// stand-in): parses the universal-syntax formulas of the cells (numbers with units, strings,
// booleans, cell references such as Width, Prop.id or Sheet.5!PinX, operators and the functions
// the add-in and its masters write) and computes their results. Lengths are kept in inches and
// angles in radians, as Visio's internal units.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Microsoft.Office.Interop.Visio
{
	internal enum ValueKind { Number, String, Bool, Point, Color, Error }

	internal enum UnitKind { None, Distance, Angle }

	/// <summary>The result of a formula.</summary>
	internal struct FValue
	{
		public ValueKind Kind;
		public double Num;
		public string Str;
		public UnitKind Unit;
		/// <summary>The unit code the value was written in, used to show it.</summary>
		public int DisplayUnit;
		public double X, Y;
		public IVShape PointOwner;

		public static FValue Number(double value)
		{
			return new FValue { Kind = ValueKind.Number, Num = value };
		}

		public static FValue Length(double inches, int displayUnit)
		{
			return new FValue { Kind = ValueKind.Number, Num = inches, Unit = UnitKind.Distance, DisplayUnit = displayUnit };
		}

		public static FValue Text(string value)
		{
			return new FValue { Kind = ValueKind.String, Str = value ?? "" };
		}

		public static FValue Boolean(bool value)
		{
			return new FValue { Kind = ValueKind.Bool, Num = value ? 1 : 0 };
		}

		public static FValue Error(string message)
		{
			return new FValue { Kind = ValueKind.Error, Str = message };
		}

		public static FValue Rgb(int r, int g, int b)
		{
			return new FValue { Kind = ValueKind.Color, Num = (r & 255) | ((g & 255) << 8) | ((b & 255) << 16) };
		}

		/// <summary>The value as a number (strings that hold a number count as that number).</summary>
		public double AsNumber()
		{
			switch (Kind)
			{
				case ValueKind.String:
					double parsed;
					return double.TryParse(Str, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) ? parsed : 0;
				case ValueKind.Point:
					return X;
				case ValueKind.Error:
					return 0;
				default:
					return Num;
			}
		}

		public bool AsBool()
		{
			if (Kind == ValueKind.String)
				return string.Equals(Str, "TRUE", StringComparison.OrdinalIgnoreCase) || AsNumber() != 0;
			return AsNumber() != 0;
		}

		public string AsString()
		{
			switch (Kind)
			{
				case ValueKind.String:
					return Str;
				case ValueKind.Bool:
					return Num != 0 ? "TRUE" : "FALSE";
				case ValueKind.Error:
					return Str;
				case ValueKind.Color:
					int c = (int)Num;
					return "RGB(" + (c & 255) + "," + ((c >> 8) & 255) + "," + ((c >> 16) & 255) + ")";
				default:
					return Units.Format(this, DisplayUnit != 0 ? DisplayUnit : (int)VisUnitCodes.visNoCast);
			}
		}
	}

	/// <summary>Unit codes: conversions between internal units and the codes the callers pass.</summary>
	internal static class Units
	{
		public static bool IsLength(int unit)
		{
			return unit == 65 || unit == 66 || unit == 69 || unit == 70 || unit == 71 || unit == 50 || unit == 51
				|| unit == 63 || unit == 64;
		}

		public static bool IsAngle(int unit)
		{
			return unit == 81 || unit == 83;
		}

		/// <summary>How many internal units (inches, radians) one of the unit is.</summary>
		public static double Factor(int unit)
		{
			// Codes not listed here get factor 1 and so are read as inches or radians, unlike
			// Visio, which converts each of its other unit codes by that unit's own size.
			switch (unit)
			{
				case 50: return 1.0 / 72.0;       // points
				case 51: return 1.0 / 6.0;        // picas
				case 66: return 12.0;             // feet
				case 69: return 1.0 / 2.54;       // centimeters
				case 70: return 1.0 / 25.4;       // millimeters
				case 71: return 1.0 / 0.0254;     // meters
				case 81: return Math.PI / 180.0;  // degrees
				default: return 1.0;              // inches, radians, numbers, no cast
			}
		}

		public static string Abbreviation(int unit)
		{
			switch (unit)
			{
				case 50: return "pt";
				case 51: return "p";
				case 65: return "in";
				case 66: return "ft";
				case 69: return "cm";
				case 70: return "mm";
				case 71: return "m";
				case 81: return "deg";
				case 83: return "rad";
				default: return "";
			}
		}

		/// <summary>The unit code of a unit written after a number, or 0 when the word is no unit.</summary>
		public static int FromAbbreviation(string word)
		{
			switch (word.ToLowerInvariant())
			{
				case "pt": return 50;
				case "p": return 51;
				case "in": case "in.": return 65;
				case "ft": case "ft.": return 66;
				case "cm": return 69;
				case "mm": return 70;
				case "m": return 71;
				case "deg": return 81;
				case "rad": return 83;
				default: return 0;
			}
		}

		/// <summary>Reads a unit argument: a unit code (number or enum), a unit name or "" (no cast).</summary>
		public static int Code(object unitsNameOrCode)
		{
			if (unitsNameOrCode == null)
				return (int)VisUnitCodes.visNoCast;
			string name = unitsNameOrCode as string;
			if (name != null)
			{
				if (name.Length == 0)
					return (int)VisUnitCodes.visNoCast;
				int code = FromAbbreviation(name.Trim());
				if (code != 0)
					return code;
				int parsed;
				return int.TryParse(name, out parsed) ? parsed : (int)VisUnitCodes.visNoCast;
			}
			return Convert.ToInt32(unitsNameOrCode, CultureInfo.InvariantCulture);
		}

		/// <summary>The value in the unit (internal units for number and no-cast codes).</summary>
		public static double To(FValue value, int unit)
		{
			if (value.Kind == ValueKind.Color)
				return value.Num;
			double number = value.AsNumber();
			if (IsLength(unit) || IsAngle(unit))
				return number / Factor(unit);
			return number;
		}

		/// <summary>A value in the unit as it is written in a formula.</summary>
		public static string Formula(double value, int unit)
		{
			string number = FormatNumber(value);
			string abbreviation = Abbreviation(unit);
			return abbreviation.Length == 0 ? number : number + " " + abbreviation;
		}

		public static string Format(FValue value, int unit)
		{
			if (value.Kind != ValueKind.Number)
				return value.AsString();
			if (unit == (int)VisUnitCodes.visNoCast || unit == 0)
			{
				if (value.DisplayUnit != 0 && value.DisplayUnit != (int)VisUnitCodes.visNoCast)
					return Formula(value.Num / Factor(value.DisplayUnit), value.DisplayUnit);
				return FormatNumber(value.Num);
			}
			if (IsLength(unit) || IsAngle(unit))
				return Formula(value.Num / Factor(unit), unit);
			return FormatNumber(value.Num);
		}

		public static string FormatNumber(double value)
		{
			return Math.Round(value, 10).ToString("0.##########", CultureInfo.InvariantCulture);
		}
	}

	/// <summary>A parsed formula.</summary>
	internal abstract class FNode
	{
		public abstract FValue Evaluate(FContext context);
	}

	/// <summary>What a formula is computed in: its shape and the depth of references followed.</summary>
	internal class FContext
	{
		public IVShape Shape;
		public int Depth;
	}

	internal static class FormulaEngine
	{
		private static readonly Dictionary<string, FNode> cache = new Dictionary<string, FNode>();

		/// <summary>Computes a formula in the shape's sheet.</summary>
		public static FValue Evaluate(string formula, IVShape shape, int depth)
		{
			if (string.IsNullOrEmpty(formula))
				return FValue.Number(0);
			if (depth > 64)
				return FValue.Error("#REF!");
			FNode node;
			try
			{
				node = Parse(formula);
			}
			catch (FormatException)
			{
				return FValue.Error("#NAME?");
			}
			return node.Evaluate(new FContext { Shape = shape, Depth = depth });
		}

		public static FNode Parse(string formula)
		{
			FNode node;
			lock (cache)
			{
				if (cache.TryGetValue(formula, out node))
					return node;
			}
			node = new FParser(formula).ParseAll();
			lock (cache)
			{
				cache[formula] = node;
			}
			return node;
		}

		/// <summary>Tells if the formula is valid; Visio refuses a formula that it cannot read.</summary>
		public static bool IsValid(string formula)
		{
			if (string.IsNullOrEmpty(formula))
				return true;
			try
			{
				Parse(formula);
				return true;
			}
			catch (FormatException)
			{
				return false;
			}
		}

		/// <summary>A string as a formula: "abc" becomes "\"abc\"".</summary>
		public static string Quote(string text)
		{
			return "\"" + (text ?? "").Replace("\"", "\"\"") + "\"";
		}
	}

	internal class FConstant : FNode
	{
		private readonly FValue value;

		public FConstant(FValue value)
		{
			this.value = value;
		}

		public override FValue Evaluate(FContext context)
		{
			return value;
		}
	}

	/// <summary>A reference to a cell (Width, Prop.id, Sheet.5!PinX, ThePage!PageWidth) or TheText.</summary>
	internal class FReference : FNode
	{
		private readonly string sheet;
		private readonly string cell;

		public FReference(string sheet, string cell)
		{
			this.sheet = sheet;
			this.cell = cell;
		}

		/// <summary>The shape whose cell is referenced.</summary>
		public IVShape Sheet(FContext context)
		{
			if (sheet == null || context.Shape == null)
				return context.Shape;
			return context.Shape.ResolveSheet(sheet);
		}

		public override FValue Evaluate(FContext context)
		{
			IVShape target = Sheet(context);
			if (target == null)
				return FValue.Error("#REF!");
			if (string.Equals(cell, "TheText", StringComparison.OrdinalIgnoreCase))
				return FValue.Text(target.TextInternal);
			Cell found = target.FindCell(cell, false);
			if (found == null)
				return FValue.Error("#REF!");
			return found.Evaluate(context.Depth + 1);
		}
	}

	internal class FUnary : FNode
	{
		private readonly char op;
		private readonly FNode operand;

		public FUnary(char op, FNode operand)
		{
			this.op = op;
			this.operand = operand;
		}

		public override FValue Evaluate(FContext context)
		{
			FValue value = operand.Evaluate(context);
			if (value.Kind == ValueKind.Error || op == '+')
				return value;
			FValue result = value;
			result.Kind = ValueKind.Number;
			result.Num = -value.AsNumber();
			return result;
		}
	}

	internal class FBinary : FNode
	{
		private readonly string op;
		private readonly FNode left;
		private readonly FNode right;

		public FBinary(string op, FNode left, FNode right)
		{
			this.op = op;
			this.left = left;
			this.right = right;
		}

		public override FValue Evaluate(FContext context)
		{
			FValue a = left.Evaluate(context);
			FValue b = right.Evaluate(context);
			if (a.Kind == ValueKind.Error)
				return a;
			if (b.Kind == ValueKind.Error)
				return b;
			switch (op)
			{
				case "&":
					return FValue.Text(a.AsString() + b.AsString());
				case "=":
					return FValue.Boolean(Compare(a, b) == 0);
				case "<>":
					return FValue.Boolean(Compare(a, b) != 0);
				case "<":
					return FValue.Boolean(Compare(a, b) < 0);
				case ">":
					return FValue.Boolean(Compare(a, b) > 0);
				case "<=":
					return FValue.Boolean(Compare(a, b) <= 0);
				case ">=":
					return FValue.Boolean(Compare(a, b) >= 0);
			}
			double x = a.AsNumber(), y = b.AsNumber();
			FValue result = new FValue { Kind = ValueKind.Number };
			switch (op)
			{
				case "+":
				case "-":
					result.Num = op == "+" ? x + y : x - y;
					TakeUnit(ref result, a.Unit != UnitKind.None ? a : b);
					break;
				case "*":
					result.Num = x * y;
					TakeUnit(ref result, a.Unit != UnitKind.None ? a : b);
					break;
				case "/":
					if (y == 0)
						return FValue.Error("#DIV/0!");
					result.Num = x / y;
					if (a.Unit != UnitKind.None && b.Unit == UnitKind.None)
						TakeUnit(ref result, a);
					break;
				case "^":
					result.Num = Math.Pow(x, y);
					break;
			}
			return result;
		}

		private static void TakeUnit(ref FValue result, FValue from)
		{
			result.Unit = from.Unit;
			result.DisplayUnit = from.DisplayUnit;
		}

		private static int Compare(FValue a, FValue b)
		{
			if (a.Kind == ValueKind.String || b.Kind == ValueKind.String)
				return string.Compare(a.AsString(), b.AsString(), StringComparison.OrdinalIgnoreCase);
			return Math.Abs(a.AsNumber() - b.AsNumber()) < 1e-9 ? 0 : a.AsNumber().CompareTo(b.AsNumber());
		}
	}

	/// <summary>A ShapeSheet function call.</summary>
	internal class FCall : FNode
	{
		private readonly string name;
		private readonly List<FNode> arguments;

		public FCall(string name, List<FNode> arguments)
		{
			this.name = name.ToUpperInvariant();
			this.arguments = arguments;
		}

		public override FValue Evaluate(FContext context)
		{
			switch (name)
			{
				case "IF":
					if (arguments.Count < 2)
						return FValue.Error("#VALUE!");
					FValue condition = arguments[0].Evaluate(context);
					if (condition.AsBool())
						return arguments[1].Evaluate(context);
					return arguments.Count > 2 ? arguments[2].Evaluate(context) : FValue.Boolean(false);
				// GUARD, THEMEGUARD and INTUP only give their first argument here, or 0 without
				// one; Visio's INTUP rounds its number up to a whole number, so INTUP(2.3) gives
				// 2.3 in this stub where Visio gives 3.
				case "GUARD":
				case "THEMEGUARD":
				case "INTUP":
					return arguments.Count > 0 ? arguments[0].Evaluate(context) : FValue.Number(0);
				// functions that act (open a window, run a command) instead of giving a value
				case "OPENTEXTWIN":
				case "OPENSHEETWIN":
				case "DOCMD":
				case "RUNADDON":
				case "RUNADDONWARGS":
				case "CALLTHIS":
				case "SETF":
				case "DEPENDSON":
				case "GOTOPAGE":
				case "HELP":
					// Every one of these gives 0 and carries nothing out. SETF sets no cell,
					// GOTOPAGE turns to no page and DOCMD or RUNADDON runs nothing, whereas Visio
					// performs these actions when the cell that holds them is triggered.
					return FValue.Number(0);
			}
			List<FValue> values = new List<FValue>();
			foreach (FNode argument in arguments)
			{
				FValue value = argument.Evaluate(context);
				if (value.Kind == ValueKind.Error && name != "ISERROR" && name != "ISERR")
					return value;
				values.Add(value);
			}
			switch (name)
			{
				case "RGB":
					if (values.Count != 3)
						return FValue.Error("#VALUE!");
					return FValue.Rgb((int)Math.Round(values[0].AsNumber()), (int)Math.Round(values[1].AsNumber()), (int)Math.Round(values[2].AsNumber()));
				case "MIN":
				case "MAX":
					if (values.Count == 0)
						return FValue.Error("#VALUE!");
					FValue best = values[0];
					foreach (FValue value in values)
						if (name == "MIN" ? value.AsNumber() < best.AsNumber() : value.AsNumber() > best.AsNumber())
							best = value;
					return best;
				case "ABS":
					return Keep(values, Math.Abs(Arg(values, 0)));
				case "SQRT":
					return Keep(values, Math.Sqrt(Arg(values, 0)));
				case "INT":
					return Keep(values, Math.Floor(Arg(values, 0)));
				case "TRUNC":
					return Keep(values, Math.Truncate(Arg(values, 0)));
				case "ROUND":
					return Keep(values, Math.Round(Arg(values, 0), (int)Arg(values, 1), MidpointRounding.AwayFromZero));
				case "MODULUS":
					double divisor = Arg(values, 1);
					if (divisor == 0)
						return FValue.Error("#DIV/0!");
					double modulus = Arg(values, 0) % divisor;
					return Keep(values, modulus < 0 ? modulus + Math.Abs(divisor) : modulus);
				case "SIN":
					return FValue.Number(Math.Sin(Arg(values, 0)));
				case "COS":
					return FValue.Number(Math.Cos(Arg(values, 0)));
				case "ATAN2":
					return new FValue { Kind = ValueKind.Number, Num = Math.Atan2(Arg(values, 0), Arg(values, 1)), Unit = UnitKind.Angle, DisplayUnit = 81 };
				case "PI":
					return FValue.Number(Math.PI);
				case "NOT":
					return FValue.Boolean(!(values.Count > 0 && values[0].AsBool()));
				case "AND":
					foreach (FValue value in values)
						if (!value.AsBool())
							return FValue.Boolean(false);
					return FValue.Boolean(true);
				case "OR":
					foreach (FValue value in values)
						if (value.AsBool())
							return FValue.Boolean(true);
					return FValue.Boolean(false);
				case "TRUE":
					return FValue.Boolean(true);
				case "FALSE":
					return FValue.Boolean(false);
				case "ISERROR":
				case "ISERR":
					return FValue.Boolean(values.Count > 0 && values[0].Kind == ValueKind.Error);
				case "LEN":
					return FValue.Number(values.Count > 0 ? values[0].AsString().Length : 0);
				case "STRSAME":
					bool ignoreCase = values.Count > 2 && values[2].AsBool();
					return FValue.Boolean(values.Count > 1 && string.Compare(values[0].AsString(), values[1].AsString(),
						ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) == 0);
				case "INDEX":
					return Index(values);
				case "LOOKUP":
					return Lookup(values);
				case "FONTTOID":
					return FValue.Number(values.Count > 0 && context.Shape != null ? context.Shape.FontToId(values[0].AsString()) : 0);
				case "TEXTWIDTH":
					return FValue.Length(TextWidth(context, values), 65);
				case "TEXTHEIGHT":
					return FValue.Length(TextHeight(context, values), 65);
				case "PNT":
					return new FValue { Kind = ValueKind.Point, X = Arg(values, 0), Y = Arg(values, 1), PointOwner = PointOwner(context, 0), Unit = UnitKind.Distance };
				case "PNTX":
					return FValue.Length(values.Count > 0 ? values[0].X : 0, 65);
				case "PNTY":
					return FValue.Length(values.Count > 0 ? values[0].Y : 0, 65);
				case "PAR":
					return Par(values);
				case "NOW":
					return FValue.Number(DateTime.Now.ToOADate());
			}
			return FValue.Error("#NAME?");
		}

		private static double Arg(List<FValue> values, int index)
		{
			return index < values.Count ? values[index].AsNumber() : 0;
		}

		private static FValue Keep(List<FValue> values, double number)
		{
			FValue result = values.Count > 0 ? values[0] : FValue.Number(0);
			result.Kind = ValueKind.Number;
			result.Num = number;
			return result;
		}

		/// <summary>The shape whose cells the argument of PNT references: the point is in its coordinates.</summary>
		private IVShape PointOwner(FContext context, int index)
		{
			FReference reference = index < arguments.Count ? arguments[index] as FReference : null;
			return reference == null ? context.Shape : reference.Sheet(context);
		}

		/// <summary>PAR(PNT(x, y)): the point in the coordinates of the parent of the shape that owns it.</summary>
		private FValue Par(List<FValue> values)
		{
			if (values.Count == 0 || values[0].Kind != ValueKind.Point)
				return values.Count > 0 ? values[0] : FValue.Error("#VALUE!");
			FValue point = values[0];
			IVShape owner = point.PointOwner;
			if (owner != null)
			{
				double x, y;
				owner.LocalToParent(point.X, point.Y, out x, out y);
				point.X = x;
				point.Y = y;
				// a further PAR goes on to the coordinates of the group around the owner
				IVShape parent = owner.parentShape;
				point.PointOwner = parent != null && parent.sheetOwner == null ? parent : null;
			}
			return point;
		}

		private static FValue Index(List<FValue> values)
		{
			if (values.Count < 2)
				return FValue.Error("#VALUE!");
			// Only the index, the list and the delimiter are read. A fourth argument, which Visio
			// gives back for an index outside the list, is ignored and "" is given instead, so
			// INDEX(5,"a;b",";","none") gives "" here.
			string delimiter = values.Count > 2 ? values[2].AsString() : ";";
			string[] items = values[1].AsString().Split(new[] { delimiter }, StringSplitOptions.None);
			int index = (int)values[0].AsNumber();
			return FValue.Text(index >= 0 && index < items.Length ? items[index] : "");
		}

		private static FValue Lookup(List<FValue> values)
		{
			if (values.Count < 2)
				return FValue.Error("#VALUE!");
			string delimiter = values.Count > 2 ? values[2].AsString() : ";";
			string[] items = values[1].AsString().Split(new[] { delimiter }, StringSplitOptions.None);
			for (int i = 0; i < items.Length; i++)
				if (string.Equals(items[i], values[0].AsString(), StringComparison.OrdinalIgnoreCase))
					return FValue.Number(i);
			return FValue.Number(-1);
		}

		/// <summary>The width of the text in inches, from the character size (an average glyph is half as wide as high).</summary>
		private static double TextWidth(FContext context, List<FValue> values)
		{
			// Visio measures the text in its actual font. Here each line counts as its length
			// times half the character size, plus 0.1 in, and the longest line wins. For example,
			// 10 characters at 12 pt give 10 * 12 * 0.5 / 72 + 0.1 ≈ 0.933 in, which the optional
			// second argument can lower as a cap.
			string text = values.Count > 0 ? values[0].AsString() : "";
			double points = context.Shape == null ? 12 : context.Shape.CharacterSizePoints();
			double longest = 0;
			foreach (string line in text.Replace("\r\n", "\n").Split('\n'))
				longest = Math.Max(longest, line.Length * points * 0.5 / 72.0);
			double width = longest + 0.1;
			if (values.Count > 1)
				width = Math.Min(width, values[1].AsNumber());
			return width;
		}

		private static double TextHeight(FContext context, List<FValue> values)
		{
			// This is also an estimate rather than Visio's font metrics. Each line is 1.2 times
			// the character size tall, a line longer than a given width counts once per width it
			// fills, and 0.1 in is added. So two unwrapped 12 pt lines give 2 * 12 * 1.2 / 72 +
			// 0.1 = 0.5 in.
			string text = values.Count > 0 ? values[0].AsString() : "";
			double points = context.Shape == null ? 12 : context.Shape.CharacterSizePoints();
			double lineWidth = points * 0.5 / 72.0;
			double maxWidth = values.Count > 1 ? values[1].AsNumber() : 0;
			int lines = 0;
			foreach (string line in text.Replace("\r\n", "\n").Split('\n'))
			{
				double width = line.Length * lineWidth;
				lines += maxWidth > 0 ? Math.Max(1, (int)Math.Ceiling(width / maxWidth)) : 1;
			}
			return lines * points * 1.2 / 72.0 + 0.1;
		}
	}

	/// <summary>Reads a formula into nodes.</summary>
	internal class FParser
	{
		private readonly string text;
		private int position;

		public FParser(string text)
		{
			this.text = text.Trim();
			if (this.text.StartsWith("="))
				this.text = this.text.Substring(1);
		}

		public FNode ParseAll()
		{
			if (text.Trim().Length == 0)
				return new FConstant(FValue.Number(0));
			FNode node = ParseComparison();
			SkipSpaces();
			if (position < text.Length)
				throw new FormatException("Unexpected '" + text.Substring(position) + "' in formula " + text);
			return node;
		}

		private FNode ParseComparison()
		{
			FNode left = ParseConcatenation();
			while (true)
			{
				SkipSpaces();
				string op = null;
				foreach (string candidate in new[] { "<=", ">=", "<>", "=", "<", ">" })
					if (string.CompareOrdinal(text, position, candidate, 0, candidate.Length) == 0)
					{
						op = candidate;
						break;
					}
				if (op == null)
					return left;
				position += op.Length;
				left = new FBinary(op, left, ParseConcatenation());
			}
		}

		private FNode ParseConcatenation()
		{
			FNode left = ParseSum();
			while (Accept('&'))
				left = new FBinary("&", left, ParseSum());
			return left;
		}

		private FNode ParseSum()
		{
			FNode left = ParseProduct();
			while (true)
			{
				if (Accept('+'))
					left = new FBinary("+", left, ParseProduct());
				else if (Accept('-'))
					left = new FBinary("-", left, ParseProduct());
				else
					return left;
			}
		}

		private FNode ParseProduct()
		{
			FNode left = ParsePower();
			while (true)
			{
				if (Accept('*'))
					left = new FBinary("*", left, ParsePower());
				else if (Accept('/'))
					left = new FBinary("/", left, ParsePower());
				else
					return left;
			}
		}

		private FNode ParsePower()
		{
			FNode left = ParseUnary();
			if (Accept('^'))
				return new FBinary("^", left, ParsePower());
			return left;
		}

		private FNode ParseUnary()
		{
			if (Accept('-'))
				return new FUnary('-', ParseUnary());
			if (Accept('+'))
				return new FUnary('+', ParseUnary());
			return ParsePrimary();
		}

		private FNode ParsePrimary()
		{
			SkipSpaces();
			if (position >= text.Length)
				throw new FormatException("Formula ends too early: " + text);
			char c = text[position];
			if (c == '(')
			{
				position++;
				FNode inner = ParseComparison();
				Expect(')');
				return inner;
			}
			if (c == '"')
				return new FConstant(FValue.Text(ReadString()));
			if (char.IsDigit(c) || c == '.')
				return ReadNumber();
			if (c == '\'')
			{
				string quotedSheet = ReadQuotedName();
				Expect('!');
				return new FReference(quotedSheet, ReadName());
			}
			if (char.IsLetter(c) || c == '_')
			{
				string name = ReadName();
				SkipSpaces();
				if (position < text.Length && text[position] == '(')
				{
					position++;
					List<FNode> arguments = new List<FNode>();
					SkipSpaces();
					if (!Accept(')'))
					{
						do
						{
							arguments.Add(ParseComparison());
						}
						while (Accept(','));
						Expect(')');
					}
					return new FCall(name, arguments);
				}
				if (position < text.Length && text[position] == '!')
				{
					position++;
					return new FReference(name, ReadName());
				}
				if (string.Equals(name, "TRUE", StringComparison.OrdinalIgnoreCase))
					return new FConstant(FValue.Boolean(true));
				if (string.Equals(name, "FALSE", StringComparison.OrdinalIgnoreCase))
					return new FConstant(FValue.Boolean(false));
				return new FReference(null, name);
			}
			throw new FormatException("Unexpected '" + c + "' in formula " + text);
		}

		private FNode ReadNumber()
		{
			int start = position;
			while (position < text.Length && (char.IsDigit(text[position]) || text[position] == '.'))
				position++;
			if (position < text.Length && (text[position] == 'E' || text[position] == 'e')
				&& position + 1 < text.Length && (char.IsDigit(text[position + 1]) || text[position + 1] == '-' || text[position + 1] == '+'))
			{
				position += 2;
				while (position < text.Length && char.IsDigit(text[position]))
					position++;
			}
			double number = double.Parse(text.Substring(start, position - start), NumberStyles.Float, CultureInfo.InvariantCulture);
			// a unit may follow, with or without a space
			int afterNumber = position;
			SkipSpaces();
			if (position < text.Length && text[position] == '%')
			{
				position++;
				return new FConstant(FValue.Number(number / 100.0));
			}
			int wordStart = position;
			while (position < text.Length && char.IsLetter(text[position]))
				position++;
			string word = text.Substring(wordStart, position - wordStart);
			if (position < text.Length && text[position] == '.' && (word == "in" || word == "ft"))
				position++;
			int unit = word.Length > 0 ? Units.FromAbbreviation(word) : 0;
			if (unit == 0)
			{
				position = afterNumber;
				return new FConstant(FValue.Number(number));
			}
			FValue value = new FValue { Kind = ValueKind.Number, Num = number * Units.Factor(unit), DisplayUnit = unit };
			value.Unit = Units.IsAngle(unit) ? UnitKind.Angle : UnitKind.Distance;
			return new FConstant(value);
		}

		private string ReadString()
		{
			StringBuilder result = new StringBuilder();
			position++;
			while (position < text.Length)
			{
				char c = text[position++];
				if (c == '"')
				{
					if (position < text.Length && text[position] == '"')
					{
						result.Append('"');
						position++;
						continue;
					}
					return result.ToString();
				}
				result.Append(c);
			}
			throw new FormatException("Unterminated string in formula " + text);
		}

		private string ReadQuotedName()
		{
			int end = text.IndexOf('\'', position + 1);
			if (end < 0)
				throw new FormatException("Unterminated name in formula " + text);
			string name = text.Substring(position + 1, end - position - 1);
			position = end + 1;
			return name;
		}

		/// <summary>A name: letters, digits, '_' and '.' (Prop.id.Label, Sheet.5, Geometry1.X1), with an optional [n].</summary>
		private string ReadName()
		{
			int start = position;
			while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '_' || text[position] == '.'))
				position++;
			if (position < text.Length && text[position] == '[')
			{
				int end = text.IndexOf(']', position);
				if (end > 0)
					position = end + 1;
			}
			if (position == start)
				throw new FormatException("Name expected in formula " + text);
			return text.Substring(start, position - start);
		}

		private void SkipSpaces()
		{
			while (position < text.Length && char.IsWhiteSpace(text[position]))
				position++;
		}

		private bool Accept(char c)
		{
			SkipSpaces();
			if (position < text.Length && text[position] == c)
			{
				position++;
				return true;
			}
			return false;
		}

		private void Expect(char c)
		{
			if (!Accept(c))
				throw new FormatException("'" + c + "' expected in formula " + text);
		}
	}
}
