using System;
using System.Text;

namespace PelvoLin.ProcessModeler.Core.Util
{
	/// <summary>
	/// Converts numbers between bases (digits 0-9, A-Z, a-z, so up to base 62), to letters as
	/// spreadsheet columns are named (1 = A, 27 = AA) and to Roman numerals.
	/// </summary>
	public sealed class NumberConverter
	{
		private const string DIGITS = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

		private NumberConverter()
		{
		}

		/// <summary>
		/// The value of number written in the given base (2 to 62). Up to base 36 letters are read
		/// case-insensitively. Throws FormatException for a digit outside the base.
		/// </summary>
		public static ulong ConvertToDecimal(string number, int numberBase)
		{
			if (numberBase < 2 || numberBase > DIGITS.Length)
			{
				throw new ArgumentOutOfRangeException("numberBase");
			}
			if (number == null)
			{
				throw new ArgumentNullException("number");
			}

			ulong value = 0;
			foreach (char c in number)
			{
				int digit = DIGITS.IndexOf(numberBase <= 36 ? char.ToUpperInvariant(c) : c);
				if (digit < 0 || digit >= numberBase)
				{
					throw new FormatException("'" + c + "' is not a digit of base " + numberBase + ".");
				}
				value = unchecked(value * (ulong)numberBase + (ulong)digit);
			}
			return value;
		}

		/// <summary>
		/// The letters naming the number's spreadsheet column: 1 = A, 26 = Z, 27 = AA. 0 gives an
		/// empty string.
		/// </summary>
		public static string ConvertFromDecimalToAlphabetical(ulong number)
		{
			StringBuilder letters = new StringBuilder();
			while (number > 0)
			{
				number--;
				letters.Insert(0, (char)('A' + (int)(number % 26)));
				number /= 26;
			}
			return letters.ToString();
		}

		/// <summary>
		/// The number named by spreadsheet column letters (A = 1, AA = 27, case-insensitive);
		/// 0 when the text holds anything but letters A-Z or is empty.
		/// </summary>
		public static int ConvertFromAlphabeticalToDecimal(string letters)
		{
			if (string.IsNullOrEmpty(letters))
			{
				return 0;
			}
			long number = 0;
			foreach (char c in letters.Trim().ToUpperInvariant())
			{
				if (c < 'A' || c > 'Z')
				{
					return 0;
				}
				number = number * 26 + (c - 'A' + 1);
				if (number > int.MaxValue)
				{
					return 0;
				}
			}
			return (int)number;
		}

		/// <summary>
		/// The value of a Roman numeral (case-insensitive, subtractive forms such as IV and CM);
		/// 0 when the text is not a Roman numeral.
		/// </summary>
		public static int ConvertFromRomanToDecimal(string roman)
		{
			if (string.IsNullOrEmpty(roman))
			{
				return 0;
			}
			string text = roman.Trim().ToUpperInvariant();
			int number = 0;
			for (int i = 0; i < text.Length; i++)
			{
				int value = RomanValue(text[i]);
				if (value == 0)
				{
					return 0;
				}
				int next = i + 1 < text.Length ? RomanValue(text[i + 1]) : 0;
				number += value < next ? -value : value;
			}
			// Only the canonical spelling counts: IIII or IC are not Roman numerals.
			return number > 0 && ConvertFromDecimalToRoman(number) == text ? number : 0;
		}

		private static int RomanValue(char c)
		{
			switch (c)
			{
				case 'I': return 1;
				case 'V': return 5;
				case 'X': return 10;
				case 'L': return 50;
				case 'C': return 100;
				case 'D': return 500;
				case 'M': return 1000;
			}
			return 0;
		}

		/// <summary>
		/// The number in Roman numerals (upper case), e.g. 1994 = MCMXCIV; numbers below 1 give an
		/// empty string.
		/// </summary>
		public static string ConvertFromDecimalToRoman(int number)
		{
			int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
			string[] numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

			StringBuilder roman = new StringBuilder();
			for (int i = 0; i < values.Length && number > 0; i++)
			{
				while (number >= values[i])
				{
					roman.Append(numerals[i]);
					number -= values[i];
				}
			}
			return roman.ToString();
		}
	}
}
