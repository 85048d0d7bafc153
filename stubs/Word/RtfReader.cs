// Stand-in for Word's RTF import (Microsoft.Office.Interop.Word Documents.Open of an RTF file): reads
// the text of an RTF document with its paragraphs, tabs, line breaks and bold, italic, underlined and
// hidden character formatting; table rows become paragraphs with the cells separated by tabs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Interop.Word
{
	internal static class RtfReader
	{
		private sealed class State
		{
			public bool Skip;
			public bool Bold, Italic, Underline, Hidden;
			public int UnicodeSkip = 1;

			public State Clone()
			{
				return (State)MemberwiseClone();
			}
		}

		private static readonly HashSet<string> Destinations = new HashSet<string>
		{
			"fonttbl", "colortbl", "stylesheet", "info", "pict", "header", "footer", "headerl", "headerr", "headerf",
			"footerl", "footerr", "footerf", "listtable", "listoverridetable", "rsidtbl", "generator", "themedata",
			"colorschememapping", "latentstyles", "datastore", "xmlnstbl", "object", "fldinst", "filetbl", "revtbl",
			"pgdsctbl", "operator", "author", "title", "comment", "company"
		};

		public static DocModel Read(string rtf)
		{
			DocModel model = new DocModel();
			Stack<State> stack = new Stack<State>();
			State state = new State();
			// Hex escapes are always read as code page 1252, while Word uses the code page that
			// the document names with \ansicpg.
			Encoding ansi = Encoding.GetEncoding(1252);
			int skipChars = 0;
			int i = 0;
			Action<char> emit = c =>
			{
				if (state.Skip) return;
				if (skipChars > 0) { skipChars--; return; }
				CharFormat f = new CharFormat { Bold = state.Bold, Italic = state.Italic, Underline = state.Underline, Hidden = state.Hidden };
				if (c == '\r')
				{
					model.Chars.Add(new Ch { C = '\r', F = f, P = new ParaFormat() });
				}
				else
				{
					model.Chars.Add(new Ch { C = c, F = f });
				}
			};
			while (i < rtf.Length)
			{
				char c = rtf[i];
				if (c == '{')
				{
					stack.Push(state);
					state = state.Clone();
					i++;
					if (i + 1 < rtf.Length && rtf[i] == '\\' && rtf[i + 1] == '*')
					{
						state.Skip = true;
						i += 2;
					}
				}
				else if (c == '}')
				{
					state = stack.Count > 0 ? stack.Pop() : new State();
					i++;
				}
				else if (c == '\\')
				{
					i++;
					if (i >= rtf.Length) break;
					char n = rtf[i];
					if (n == '\'' && i + 2 < rtf.Length)
					{
						byte b = byte.Parse(rtf.Substring(i + 1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
						emit(ansi.GetString(new[] { b })[0]);
						i += 3;
					}
					else if (!char.IsLetter(n))
					{
						// Word keeps an optional hyphen (\-) as character 31 and a non-breaking
						// hyphen (\_) as character 30, while both are dropped here.
						if (n == '~') emit('\u00A0');
						else if (n == '-' || n == '_') { }
						else if (n == '\r' || n == '\n') emit('\r');
						else emit(n);
						i++;
					}
					else
					{
						int s = i;
						while (i < rtf.Length && char.IsLetter(rtf[i])) i++;
						string word = rtf.Substring(s, i - s);
						int? param = null;
						int ps = i;
						if (i < rtf.Length && (rtf[i] == '-' || char.IsDigit(rtf[i])))
						{
							i++;
							while (i < rtf.Length && char.IsDigit(rtf[i])) i++;
							param = int.Parse(rtf.Substring(ps, i - ps), CultureInfo.InvariantCulture);
						}
						if (i < rtf.Length && rtf[i] == ' ') i++;
						bool on = param == null || param.Value != 0;
						switch (word)
						{
							case "par": case "sect": case "row": emit('\r'); break;
							case "line": emit('\v'); break;
							// Word imports \cell and \row as the cells and rows of a table, while
							// here a cell ends in a tab and a row in a paragraph mark, so no table
							// is built.
							case "tab": case "cell": emit('\t'); break;
							case "b": state.Bold = on; break;
							case "i": state.Italic = on; break;
							case "ul": state.Underline = on; break;
							case "ulnone": state.Underline = false; break;
							case "v": state.Hidden = on; break;
							case "plain": state.Bold = state.Italic = state.Underline = state.Hidden = false; break;
							case "uc": state.UnicodeSkip = param ?? 1; break;
							case "u":
								if (param != null)
								{
									int code = param.Value < 0 ? param.Value + 65536 : param.Value;
									emit((char)code);
									skipChars = state.UnicodeSkip;
								}
								break;
							case "emdash": emit('\u2014'); break;
							case "endash": emit('\u2013'); break;
							case "bullet": emit('\u2022'); break;
							case "lquote": emit('\u2018'); break;
							case "rquote": emit('\u2019'); break;
							case "ldblquote": emit('\u201C'); break;
							case "rdblquote": emit('\u201D'); break;
							default:
								if (Destinations.Contains(word)) state.Skip = true;
								break;
						}
					}
				}
				else if (c == '\r' || c == '\n')
				{
					i++;
				}
				else
				{
					emit(c);
					i++;
				}
			}
			// The last paragraph of an RTF file usually ends in \par; the story's own final mark takes its place.
			if (model.Length == 0 || model.Chars[model.Length - 1].C != '\r')
			{
				model.Chars.Add(new Ch { C = '\r', F = CharFormat.Default, P = new ParaFormat() });
			}
			return model;
		}
	}
}
