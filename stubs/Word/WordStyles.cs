// Stand-in for Word's built-in paragraph styles (Microsoft.Office.Interop.Word): Normal and the heading
// styles that give paragraphs their outline level, written into a saved file when the document has
// no styles of its own.
using System;
using System.Collections.Generic;
using System.Globalization;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Interop.Word
{
	internal static class WordStyles
	{
		/// <summary>The document's style for a heading of the given level (Word's "Heading N" when it has none of its own).</summary>
		public static string HeadingStyleId(DocModel model, int level)
		{
			string candidate = "Heading" + level.ToString(CultureInfo.InvariantCulture);
			int known;
			if (model.StyleOutlineLevels.TryGetValue(candidate, out known) && known == level)
			{
				return candidate;
			}
			foreach (KeyValuePair<string, int> style in model.StyleOutlineLevels)
			{
				if (style.Value == level)
				{
					return style.Key;
				}
			}
			model.StyleOutlineLevels[candidate] = level;
			return candidate;
		}

		/// <summary>Reads the outline level of each paragraph style (following basedOn) from a styles part.</summary>
		public static void ReadOutlineLevels(W.Styles styles, DocModel model)
		{
			Dictionary<string, W.Style> byId = new Dictionary<string, W.Style>(StringComparer.OrdinalIgnoreCase);
			foreach (W.Style style in styles.Elements<W.Style>())
			{
				if (style.StyleId != null && style.StyleId.Value != null)
				{
					byId[style.StyleId.Value] = style;
				}
			}
			foreach (W.Style style in byId.Values)
			{
				int level = LevelOf(style, byId, 0);
				if (level > 0)
				{
					model.StyleOutlineLevels[style.StyleId.Value] = level;
				}
			}
		}

		private static int LevelOf(W.Style style, Dictionary<string, W.Style> byId, int depth)
		{
			if (style == null || depth > 20)
			{
				return 0;
			}
			W.StyleParagraphProperties ppr = style.StyleParagraphProperties;
			if (ppr != null && ppr.OutlineLevel != null && ppr.OutlineLevel.Val != null)
			{
				int level = ppr.OutlineLevel.Val.Value + 1;
				return level >= 1 && level <= 9 ? level : 0;
			}
			string name = style.StyleName != null ? style.StyleName.Val : null;
			int n;
			if (name != null && name.StartsWith("heading ", StringComparison.OrdinalIgnoreCase)
				&& int.TryParse(name.Substring(8), out n) && n >= 1 && n <= 9)
			{
				return n;
			}
			if (style.BasedOn != null && style.BasedOn.Val != null)
			{
				W.Style parent;
				if (byId.TryGetValue(style.BasedOn.Val.Value, out parent))
				{
					return LevelOf(parent, byId, depth + 1);
				}
			}
			return 0;
		}

		/// <summary>Adds Normal and the heading styles the text uses when the styles part lacks them.</summary>
		public static void Complete(W.Styles styles, IEnumerable<string> usedStyleIds)
		{
			HashSet<string> present = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (W.Style style in styles.Elements<W.Style>())
			{
				if (style.StyleId != null) present.Add(style.StyleId.Value);
			}
			if (!present.Contains("Normal"))
			{
				styles.Append(new W.Style(
					new W.StyleName { Val = "Normal" },
					new W.PrimaryStyle())
				{ Type = W.StyleValues.Paragraph, StyleId = "Normal", Default = true });
				present.Add("Normal");
			}
			foreach (string id in usedStyleIds)
			{
				int level;
				if (id == null || present.Contains(id) || !id.StartsWith("Heading", StringComparison.OrdinalIgnoreCase)
					|| !int.TryParse(id.Substring(7), out level) || level < 1 || level > 9)
				{
					continue;
				}
				styles.Append(new W.Style(
					new W.StyleName { Val = "heading " + level },
					new W.BasedOn { Val = "Normal" },
					new W.NextParagraphStyle { Val = "Normal" },
					new W.PrimaryStyle(),
					new W.StyleParagraphProperties(
						new W.KeepNext(),
						new W.SpacingBetweenLines { Before = "240", After = "60" },
						new W.OutlineLevel { Val = level - 1 }),
					new W.StyleRunProperties(
						new W.Bold(),
						new W.FontSize { Val = Math.Max(22, 34 - 2 * level).ToString(CultureInfo.InvariantCulture) }))
				{ Type = W.StyleValues.Paragraph, StyleId = id });
				present.Add(id);
			}
		}
	}
}
