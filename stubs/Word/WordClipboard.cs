// Stand-in for Word's use of the clipboard (Microsoft.Office.Interop.Word Range.Copy/Paste/PasteSpecial):
// a copy keeps the formatted text for pasting into another document and puts its plain text on the
// system clipboard; a paste takes Word's own copy while the system clipboard still holds its text,
// else a picture or the text found there.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Interop.Word
{
	internal static class WordClipboard
	{
		private static List<Ch> fragment;
		private static string fragmentText;

		public static void Put(List<Ch> items, string text)
		{
			fragment = items;
			fragmentText = text;
			try
			{
				if (text.Length > 0)
				{
					Clipboard.SetDataObject(text, true);
				}
				else
				{
					Clipboard.Clear();
				}
			}
			catch (Exception)
			{
				// No system clipboard here (no display or no STA thread): Word's own copy stays.
			}
		}

		/// <summary>The positions to paste at position; picture only takes a picture from the clipboard.</summary>
		public static List<Ch> Take(DocModel model, int position, bool picture)
		{
			IDataObject data = null;
			bool systemClipboard = true;
			try
			{
				data = Clipboard.GetDataObject();
			}
			catch (Exception)
			{
				systemClipboard = false;
			}
			Image image = data == null ? null : ImageOf(data);
			if (picture || image != null && !HoldsFragment(data, systemClipboard))
			{
				if (image == null)
				{
					throw new COMException("The specified data type is unavailable.");
				}
				return new List<Ch> { PictureAt(model, position, image) };
			}
			if (HoldsFragment(data, systemClipboard))
			{
				List<Ch> items = DocModel.CloneStructure(fragment);
				object cell = model.CellForInsert(position);
				for (int i = 0; i < items.Count; i++)
				{
					if (items[i].Cell == null && cell != null)
					{
						Ch ch = items[i];
						ch.Cell = cell;
						items[i] = ch;
					}
				}
				return items;
			}
			string text = data != null && data.GetDataPresent(DataFormats.UnicodeText) ? Convert.ToString(data.GetData(DataFormats.UnicodeText))
				: data != null && data.GetDataPresent(DataFormats.Text) ? Convert.ToString(data.GetData(DataFormats.Text)) : "";
			return model.MakeText(text, position);
		}

		private static bool HoldsFragment(IDataObject data, bool systemClipboard)
		{
			if (fragment == null)
			{
				return false;
			}
			if (!systemClipboard)
			{
				return true;
			}
			string text = null;
			if (data != null && data.GetDataPresent(DataFormats.UnicodeText))
			{
				text = Convert.ToString(data.GetData(DataFormats.UnicodeText));
			}
			else if (data != null && data.GetDataPresent(DataFormats.Text))
			{
				text = Convert.ToString(data.GetData(DataFormats.Text));
			}
			return Printable(text) == Printable(fragmentText);
		}

		/// <summary>The text without control characters, which a system clipboard may drop.</summary>
		private static string Printable(string text)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (char c in text ?? "")
			{
				if (c >= ' ') sb.Append(c);
			}
			return sb.ToString();
		}

		private static Image ImageOf(IDataObject data)
		{
			foreach (string format in new[] { DataFormats.EnhancedMetafile, DataFormats.MetafilePict, DataFormats.Bitmap, DataFormats.Dib })
			{
				try
				{
					if (data.GetDataPresent(format))
					{
						Image image = data.GetData(format) as Image;
						if (image != null)
						{
							return image;
						}
					}
				}
				catch (Exception)
				{
				}
			}
			// A "PNG" stream, as drawing programs put it beside the bitmap (and the only picture
			// form that Mono's X11 clipboard carries).
			try
			{
				if (data.GetDataPresent("PNG"))
				{
					object png = data.GetData("PNG");
					Stream stream = png is byte[] ? new MemoryStream((byte[])png) : png as Stream;
					if (stream != null)
					{
						stream.Position = 0;
						return Image.FromStream(stream);
					}
				}
			}
			catch (Exception)
			{
			}
			return null;
		}

		private static Ch PictureAt(DocModel model, int position, Image image)
		{
			byte[] png;
			using (Bitmap bitmap = new Bitmap(image.Width, image.Height))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					g.Clear(Color.White);
					g.DrawImage(image, 0, 0, image.Width, image.Height);
				}
				using (MemoryStream ms = new MemoryStream())
				{
					bitmap.Save(ms, ImageFormat.Png);
					png = ms.ToArray();
				}
			}
			float dpiX = image.HorizontalResolution > 0 ? image.HorizontalResolution : 96f;
			float dpiY = image.VerticalResolution > 0 ? image.VerticalResolution : 96f;
			ShapeData shape = new ShapeData
			{
				Data = png,
				ContentType = "image/png",
				Width = image.Width * 72.0 / dpiX,
				Height = image.Height * 72.0 / dpiY
			};
			return new Ch { C = '\u0001', F = model.FormatForInsert(position), Shape = shape, Cell = model.CellForInsert(position) };
		}
	}
}
