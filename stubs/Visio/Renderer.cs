// Stand-in for Visio's drawing of shapes (part of the Microsoft.Office.Interop.Visio stand-in): draws
// shapes from their ShapeSheet (geometry rows, fill, line, text, imported pictures, sub-shapes) with
// System.Drawing, for Page.Export and Shape.Export, for the picture that Copy puts on the system
// clipboard, and for the pictures of the Save as Web pages.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace Microsoft.Office.Interop.Visio
{
	internal static class Renderer
	{
		/// <summary>
		/// Pictures are always drawn at 96 pixels an inch; the raster export resolution and size
		/// settings that Visio's Application.Settings offer have no effect in this stub.
		/// </summary>
		private const double Dpi = 96.0;

		/// <summary>Writes a picture of the shapes (or of the whole page) to the file; the extension picks the format.</summary>
		internal static void Export(List<IVShape> shapes, Page page, string fileName, bool wholePage)
		{
			string path = DocumentStore.LocalPath(fileName);
			using (Bitmap bitmap = Render(shapes, page, wholePage))
				bitmap.Save(path, FormatOf(path));
		}

		/// <summary>
		/// Puts a picture of the shapes on the system clipboard, when there is one: as a bitmap and as
		/// a "PNG" stream (the form that Mono's X11 clipboard carries; it drops the bitmap).
		/// </summary>
		internal static void CopyPicture(List<IVShape> shapes, Page page)
		{
			try
			{
				using (Bitmap bitmap = Render(shapes, page, false))
				{
					MemoryStream png = new MemoryStream();
					bitmap.Save(png, ImageFormat.Png);
					png.Position = 0;
					System.Windows.Forms.DataObject data = new System.Windows.Forms.DataObject();
					data.SetData(System.Windows.Forms.DataFormats.Bitmap, true, new Bitmap(bitmap));
					data.SetData("PNG", false, png);
					System.Windows.Forms.Clipboard.SetDataObject(data, true);
				}
			}
			catch (Exception)
			{
				// no system clipboard (no display, or not on a thread that may use it)
			}
		}

		/// <summary>Draws the shapes on a white bitmap at 96 pixels an inch, cut to their bounds or to the page.</summary>
		internal static Bitmap Render(List<IVShape> shapes, Page page, bool wholePage)
		{
			double left, bottom, right, top;
			if (wholePage && page != null)
			{
				left = 0;
				bottom = 0;
				right = Math.Max(page.PageSheet.CellValue("PageWidth"), 0.1);
				top = Math.Max(page.PageSheet.CellValue("PageHeight"), 0.1);
			}
			else
			{
				left = bottom = double.MaxValue;
				right = top = double.MinValue;
				foreach (IVShape shape in shapes)
				{
					double l, b, r, t;
					PageBounds(shape, out l, out b, out r, out t);
					left = Math.Min(left, l);
					bottom = Math.Min(bottom, b);
					right = Math.Max(right, r);
					top = Math.Max(top, t);
				}
				if (shapes.Count == 0)
					left = bottom = right = top = 0;
				double margin = 0.1;
				left -= margin;
				bottom -= margin;
				right += margin;
				top += margin;
			}
			int width = Math.Max(1, Math.Min(8000, (int)Math.Ceiling((right - left) * Dpi)));
			int height = Math.Max(1, Math.Min(8000, (int)Math.Ceiling((top - bottom) * Dpi)));
			Bitmap bitmap = new Bitmap(width, height);
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				graphics.Clear(System.Drawing.Color.White);
				graphics.SmoothingMode = SmoothingMode.AntiAlias;
				Func<double, double, PointF> toPixel = (x, y) => new PointF((float)((x - left) * Dpi), (float)((top - y) * Dpi));
				foreach (IVShape shape in shapes)
					Draw(graphics, shape, toPixel);
			}
			return bitmap;
		}

		private static ImageFormat FormatOf(string path)
		{
			switch (Path.GetExtension(path).ToLowerInvariant())
			{
				case ".bmp": return ImageFormat.Bmp;
				case ".jpg": case ".jpeg": return ImageFormat.Jpeg;
				case ".gif": return ImageFormat.Gif;
				case ".tif": case ".tiff": return ImageFormat.Tiff;
				// Any other extension, such as .emf, .wmf or .svg, gets PNG data under the name
				// given in this stub, whereas Visio's Export writes those in their own formats.
				default: return ImageFormat.Png;
			}
		}

		/// <summary>The bounds of a shape on the page.</summary>
		internal static void PageBounds(IVShape shape, out double left, out double bottom, out double right, out double top)
		{
			double width = shape.CellValue("Width"), height = shape.CellValue("Height");
			left = bottom = double.MaxValue;
			right = top = double.MinValue;
			foreach (double[] corner in new[] { new[] { 0.0, 0.0 }, new[] { width, 0.0 }, new[] { width, height }, new[] { 0.0, height } })
			{
				double x, y;
				shape.LocalToPage(corner[0], corner[1], out x, out y);
				left = Math.Min(left, x);
				right = Math.Max(right, x);
				bottom = Math.Min(bottom, y);
				top = Math.Max(top, y);
			}
		}

		private static void Draw(Graphics graphics, IVShape shape, Func<double, double, PointF> toPage)
		{
			Func<double, double, PointF> toPixel = (x, y) =>
			{
				double pageX, pageY;
				shape.LocalToPage(x, y, out pageX, out pageY);
				return toPage(pageX, pageY);
			};
			if (shape.foreignData != null)
				DrawPicture(graphics, shape, toPixel);
			foreach (KeyValuePair<short, SheetSection> entry in shape.sections)
				if (CellNames.IsGeometry(entry.Key))
					DrawGeometry(graphics, shape, entry.Value, toPixel);
			foreach (Shape child in shape.children)
				Draw(graphics, child, toPage);
			DrawText(graphics, shape, toPixel);
		}

		private static void DrawGeometry(Graphics graphics, IVShape shape, SheetSection section, Func<double, double, PointF> toPixel)
		{
			bool noFill = false, noLine = false;
			using (GraphicsPath path = new GraphicsPath())
			{
				PointF current = PointF.Empty;
				bool closed = false;
				PointF start = PointF.Empty;
				foreach (SheetRow row in section.Rows)
				{
					Func<short, double> value = column => shape.CellOf(section, row, column, true).Evaluate(1).AsNumber();
					switch (row.Tag)
					{
						case (short)VisRowTags.visTagComponent:
							noFill = value(0) != 0;
							noLine = value(1) != 0;
							if (value(2) != 0)
								return;
							break;
						case (short)VisRowTags.visTagMoveTo:
							path.StartFigure();
							current = start = toPixel(value(0), value(1));
							break;
						case (short)VisRowTags.visTagEllipse:
							double cx = value(0), cy = value(1), ax = value(2) - cx, ay = value(3) - cy, bx = value(4) - cx, by = value(5) - cy;
							PointF[] points = new PointF[48];
							for (int i = 0; i < points.Length; i++)
							{
								double t = 2 * Math.PI * i / points.Length;
								points[i] = toPixel(cx + ax * Math.Cos(t) + bx * Math.Sin(t), cy + ay * Math.Cos(t) + by * Math.Sin(t));
							}
							path.AddPolygon(points);
							closed = true;
							break;
						default:
							PointF next = toPixel(value(0), value(1));
							path.AddLine(current, next);
							current = next;
							if (Math.Abs(next.X - start.X) < 0.5 && Math.Abs(next.Y - start.Y) < 0.5)
								closed = true;
							break;
					}
				}
				if (!noFill && closed && shape.CellValue("FillPattern") != 0)
					using (Brush brush = new SolidBrush(ColorOf(shape, "FillForegnd", shape.CellValue("FillForegndTrans"))))
						graphics.FillPath(brush, path);
				if (!noLine && shape.CellValue("LinePattern") != 0)
				{
					float width = (float)Math.Max(1.0, shape.CellValue("LineWeight") * Dpi);
					using (Pen pen = new Pen(ColorOf(shape, "LineColor", shape.CellValue("LineColorTrans")), width))
						graphics.DrawPath(pen, path);
				}
			}
		}

		private static void DrawPicture(Graphics graphics, IVShape shape, Func<double, double, PointF> toPixel)
		{
			try
			{
				using (MemoryStream stream = new MemoryStream(shape.foreignData))
				using (Image image = Image.FromStream(stream))
				{
					PointF topLeft = toPixel(0, shape.CellValue("Height"));
					PointF bottomRight = toPixel(shape.CellValue("Width"), 0);
					graphics.DrawImage(image, RectangleF.FromLTRB(Math.Min(topLeft.X, bottomRight.X), Math.Min(topLeft.Y, bottomRight.Y),
						Math.Max(topLeft.X, bottomRight.X), Math.Max(topLeft.Y, bottomRight.Y)));
				}
			}
			catch (Exception)
			{
				// a picture that System.Drawing cannot read is left out
			}
		}

		private static void DrawText(Graphics graphics, IVShape shape, Func<double, double, PointF> toPixel)
		{
			if (shape.text.Length == 0 || shape.CellValue("HideText") != 0)
				return;
			double textX = shape.CellValue("TxtPinX"), textY = shape.CellValue("TxtPinY");
			double textWidth = Math.Max(shape.CellValue("TxtWidth"), 0.2), textHeight = Math.Max(shape.CellValue("TxtHeight"), 0.2);
			PointF center = toPixel(textX, textY);
			float size = (float)Math.Max(4, shape.CharacterSizePoints() * Dpi / 72.0);
			RectangleF box = new RectangleF(center.X - (float)(textWidth * Dpi / 2), center.Y - (float)(textHeight * Dpi / 2),
				(float)(textWidth * Dpi), (float)(textHeight * Dpi));
			using (System.Drawing.Font font = new System.Drawing.Font(FontName(shape), size, GraphicsUnit.Pixel))
			using (Brush brush = new SolidBrush(ColorOf(shape, "Char.Color", 0)))
			using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
				graphics.DrawString(shape.text, font, brush, box, format);
		}

		private static string FontName(IVShape shape)
		{
			Document document = shape.Document;
			int id = (int)shape.CellValue("Char.Font");
			return document != null && id >= 0 && id < document.fonts.Count ? document.fonts[id] : "Arial";
		}

		/// <summary>The color of a color cell: RGB(...) or an index into the document's palette.</summary>
		private static System.Drawing.Color ColorOf(IVShape shape, string cellName, double transparency)
		{
			Cell cell = shape.FindCell(cellName, true);
			FValue value = cell == null ? FValue.Number(0) : cell.Evaluate(0);
			int rgb;
			if (value.Kind == ValueKind.Color)
				rgb = (int)value.Num;
			else
			{
				Document document = shape.Document;
				int index = (int)Math.Round(value.AsNumber());
				ColorTable table = document == null ? new ColorTable() : document.colors;
				rgb = index >= 0 && index < table.Entries.Count ? table.Entries[index] : 0;
			}
			int alpha = (int)Math.Round(255 * (1 - Math.Max(0, Math.Min(1, transparency))));
			return System.Drawing.Color.FromArgb(alpha, rgb & 255, (rgb >> 8) & 255, (rgb >> 16) & 255);
		}
	}
}
