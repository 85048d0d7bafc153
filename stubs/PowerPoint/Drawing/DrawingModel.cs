// Stand-in for the drawing layer that PowerPoint slides and Excel sheets share (Microsoft.Office.Interop
// PowerPoint/Excel Shape, TextFrame, FillFormat, LineFormat, ConnectorFormat): shapes, text boxes, lines,
// connectors and groups as DrawingML describes them, read from the shape tree of a slide or of a
// worksheet drawing. Compiled into both stand-ins (each keeps its own internal copy).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml;

namespace StandIn.Drawing
{
	internal enum DrawingKind
	{
		AutoShape,
		TextBox,
		Line,
		Connector,
		Group,
		Picture
	}

	internal sealed class DrawingShape
	{
		public const double EmuPerPoint = 12700.0;

		public string Name = "";
		public uint Id;
		public DrawingKind Kind = DrawingKind.AutoShape;
		public string Preset = "rect";
		public double X, Y, Width, Height;
		public double Rotation;
		public bool FlipH, FlipV;

		public bool FillVisible;
		/// <summary>MsoFillType number: 1 solid, 3 gradient.</summary>
		public int FillType = 1;
		public int FillRgb = 0x4472C4;
		public int FillBackRgb = 0xFFFFFF;
		public double FillTransparency;

		public bool LineVisible = true;
		public int LineRgb = 0x2F528F;
		public double LineWeight = 0.75;
		public string Dash = "solid";
		public string HeadType = "none", HeadWidth = "med", HeadLength = "med";
		public string TailType = "none", TailWidth = "med", TailLength = "med";

		public bool HasTextFrame = true;
		public string Text = "";
		public string FontName = "Calibri";
		public double FontSize = 18;
		public int FontRgb;
		public bool Bold, Italic;
		public string Underline = "none";
		public string Align = "l";
		public string Anchor = "t";
		public string Vertical = "horz";
		public double InsetLeft = 7.2, InsetTop = 3.6, InsetRight = 7.2, InsetBottom = 3.6;

		public uint StartId, EndId;
		public int StartSite, EndSite;
		public bool StartConnected, EndConnected;

		public readonly List<DrawingShape> Children = new List<DrawingShape>();

		/// <summary>MsoAutoShapeType number of the preset geometry (138, not primitive, for others).</summary>
		public int AutoShapeType
		{
			get
			{
				int n;
				// Only the presets listed in PresetTypes get their own number; any other preset,
				// such as an arrow or a star, reads as 138 here, whereas Office reports the
				// specific MsoAutoShapeType for those shapes.
				return PresetTypes.TryGetValue(Preset ?? "", out n) ? n : 138;
			}
		}

		/// <summary>MsoShapeType number: 1 auto shape, 6 group, 9 line, 13 picture, 17 text box.</summary>
		public int ShapeType
		{
			get
			{
				switch (Kind)
				{
					case DrawingKind.Group: return 6;
					case DrawingKind.Line: return 9;
					case DrawingKind.Picture: return 13;
					case DrawingKind.TextBox: return 17;
					default: return 1;
				}
			}
		}

		/// <summary>MsoConnectorType number: 1 straight, 2 elbow, 3 curve.</summary>
		public int ConnectorType
		{
			get
			{
				if (Preset != null && Preset.StartsWith("bentConnector", StringComparison.Ordinal)) return 2;
				if (Preset != null && Preset.StartsWith("curvedConnector", StringComparison.Ordinal)) return 3;
				return 1;
			}
		}

		/// <summary>Connection points of the geometry, as Office offers them to connectors.</summary>
		public int ConnectionSiteCount
		{
			get
			{
				if (Kind == DrawingKind.Connector || Kind == DrawingKind.Line) return 2;
				switch (Preset)
				{
					case "ellipse": case "octagon": case "flowChartConnector": return 8;
					case "triangle": case "hexagon": return 6;
					case "pentagon": return 5;
					case "rtTriangle": return 5;
					default: return 4;
				}
			}
		}

		private static readonly Dictionary<string, int> PresetTypes = new Dictionary<string, int>
		{
			{ "rect", 1 }, { "parallelogram", 2 }, { "trapezoid", 3 }, { "diamond", 4 }, { "roundRect", 5 },
			{ "octagon", 6 }, { "triangle", 7 }, { "rtTriangle", 8 }, { "ellipse", 9 }, { "hexagon", 10 },
			{ "plus", 11 }, { "pentagon", 12 }, { "can", 13 }, { "cube", 14 }, { "bevel", 15 }, { "foldedCorner", 16 },
			{ "flowChartProcess", 61 }, { "flowChartAlternateProcess", 62 }, { "flowChartDecision", 63 },
			{ "flowChartInputOutput", 64 }, { "flowChartPredefinedProcess", 65 }, { "flowChartInternalStorage", 66 },
			{ "flowChartDocument", 67 }, { "flowChartMultidocument", 68 }, { "flowChartTerminator", 69 },
			{ "flowChartPreparation", 70 }, { "flowChartManualInput", 71 }, { "flowChartManualOperation", 72 },
			{ "flowChartConnector", 73 }, { "flowChartOffpageConnector", 74 }, { "flowChartPunchedCard", 75 },
			{ "flowChartPunchedTape", 76 }, { "flowChartSummingJunction", 77 }, { "flowChartOr", 78 },
			{ "flowChartCollate", 79 }, { "flowChartSort", 80 }, { "flowChartExtract", 81 }, { "flowChartMerge", 82 },
			{ "flowChartOnlineStorage", 83 }, { "flowChartDelay", 84 }, { "flowChartMagneticTape", 85 },
			{ "flowChartMagneticDisk", 86 }, { "flowChartMagneticDrum", 87 }, { "flowChartDisplay", 88 }
		};

		/// <summary>
		/// A type number missing from the table falls back to "rect", so a shape of any other type
		/// comes out as a rectangle, unlike Office, which builds the requested geometry.
		/// </summary>
		public static string PresetOf(int autoShapeType)
		{
			foreach (KeyValuePair<string, int> p in PresetTypes)
			{
				if (p.Value == autoShapeType) return p.Key;
			}
			return "rect";
		}
	}

	/// <summary>Reads DrawingML shapes (p:sp, xdr:sp and their cxnSp, grpSp and pic) by element name.</summary>
	internal static class DrawingReader
	{
		public static List<DrawingShape> ReadTree(IEnumerable<OpenXmlElement> elements)
		{
			List<DrawingShape> shapes = new List<DrawingShape>();
			foreach (OpenXmlElement e in elements)
			{
				DrawingShape shape = Read(e);
				if (shape != null)
				{
					shapes.Add(shape);
				}
			}
			return shapes;
		}

		public static DrawingShape Read(OpenXmlElement e)
		{
			switch (e.LocalName)
			{
				case "sp": return ReadShape(e);
				case "cxnSp": return ReadConnector(e);
				case "grpSp": return ReadGroup(e);
				case "pic": return ReadPicture(e);
				default: return null;
			}
		}

		private static OpenXmlElement Child(OpenXmlElement e, string localName)
		{
			return e == null ? null : e.ChildElements.FirstOrDefault(c => c.LocalName == localName);
		}

		private static string Attr(OpenXmlElement e, string localName)
		{
			if (e == null) return null;
			foreach (OpenXmlAttribute a in e.GetAttributes())
			{
				if (a.LocalName == localName) return a.Value;
			}
			return null;
		}

		private static long Long(OpenXmlElement e, string localName, long fallback)
		{
			long v;
			return long.TryParse(Attr(e, localName), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : fallback;
		}

		private static void Names(DrawingShape shape, OpenXmlElement nv)
		{
			OpenXmlElement c = Child(nv, "cNvPr");
			shape.Name = Attr(c, "name") ?? "";
			shape.Id = (uint)Long(c, "id", 0);
		}

		private static void Transform(DrawingShape shape, OpenXmlElement spPr)
		{
			OpenXmlElement xfrm = Child(spPr, "xfrm");
			if (xfrm == null) return;
			OpenXmlElement off = Child(xfrm, "off"), ext = Child(xfrm, "ext");
			shape.X = Long(off, "x", 0) / DrawingShape.EmuPerPoint;
			shape.Y = Long(off, "y", 0) / DrawingShape.EmuPerPoint;
			shape.Width = Long(ext, "cx", 0) / DrawingShape.EmuPerPoint;
			shape.Height = Long(ext, "cy", 0) / DrawingShape.EmuPerPoint;
			shape.Rotation = Long(xfrm, "rot", 0) / 60000.0;
			shape.FlipH = Attr(xfrm, "flipH") == "1" || Attr(xfrm, "flipH") == "true";
			shape.FlipV = Attr(xfrm, "flipV") == "1" || Attr(xfrm, "flipV") == "true";
		}

		/// <summary>RGB of a colour choice (srgbClr, sysClr or a scheme colour of the default theme).</summary>
		private static int? Color(OpenXmlElement fill)
		{
			// Scheme colours come from a fixed copy of the default Office palette rather than the
			// file's own theme. Colour modifiers such as lumMod, tint or shade are never applied.
			// Any unknown scheme name, including accent1 and phClr, gives the accent1 blue. Office
			// resolves all of these against the document's theme and modifiers, so themed or
			// tinted colours can differ from what Office reports.
			if (fill == null) return null;
			OpenXmlElement c = Child(fill, "srgbClr");
			int rgb;
			if (c != null && int.TryParse(Attr(c, "val"), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb)) return rgb;
			c = Child(fill, "sysClr");
			if (c != null && int.TryParse(Attr(c, "lastClr"), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb)) return rgb;
			c = Child(fill, "schemeClr");
			if (c != null)
			{
				switch (Attr(c, "val"))
				{
					case "bg1": case "lt1": return 0xFFFFFF;
					case "tx1": case "dk1": return 0x000000;
					case "bg2": case "lt2": return 0xE7E6E6;
					case "tx2": case "dk2": return 0x44546A;
					case "accent2": return 0xED7D31;
					case "accent3": return 0xA5A5A5;
					case "accent4": return 0xFFC000;
					case "accent5": return 0x5B9BD5;
					case "accent6": return 0x70AD47;
					default: return 0x4472C4;
				}
			}
			return null;
		}

		private static double Alpha(OpenXmlElement fill)
		{
			OpenXmlElement c = fill == null ? null : fill.ChildElements.FirstOrDefault();
			OpenXmlElement alpha = Child(c, "alpha");
			return alpha == null ? 0 : 1 - Long(alpha, "val", 100000) / 100000.0;
		}

		private static void Fill(DrawingShape shape, OpenXmlElement spPr, OpenXmlElement style)
		{
			OpenXmlElement solid = Child(spPr, "solidFill");
			if (solid != null)
			{
				shape.FillVisible = true;
				shape.FillRgb = Color(solid) ?? shape.FillRgb;
				shape.FillTransparency = Alpha(solid);
			}
			else if (Child(spPr, "noFill") != null)
			{
				shape.FillVisible = false;
			}
			else if (Child(spPr, "gradFill") != null)
			{
				OpenXmlElement stops = Child(Child(spPr, "gradFill"), "gsLst");
				List<OpenXmlElement> gs = stops == null ? new List<OpenXmlElement>() : stops.ChildElements.ToList();
				shape.FillVisible = true;
				shape.FillType = 3;
				if (gs.Count > 0) shape.FillRgb = Color(gs[0]) ?? shape.FillRgb;
				if (gs.Count > 1) shape.FillBackRgb = Color(gs[gs.Count - 1]) ?? shape.FillBackRgb;
			}
			else
			{
				OpenXmlElement fillRef = Child(style, "fillRef");
				shape.FillVisible = fillRef != null && Long(fillRef, "idx", 0) > 0;
				if (shape.FillVisible) shape.FillRgb = Color(fillRef) ?? shape.FillRgb;
			}
		}

		private static void Line(DrawingShape shape, OpenXmlElement spPr, OpenXmlElement style)
		{
			OpenXmlElement ln = Child(spPr, "ln");
			OpenXmlElement lnRef = Child(style, "lnRef");
			shape.LineVisible = lnRef != null ? Long(lnRef, "idx", 0) > 0 : shape.Kind != DrawingKind.TextBox && shape.Kind != DrawingKind.Picture;
			if (lnRef != null) shape.LineRgb = Color(lnRef) ?? shape.LineRgb;
			if (ln == null) return;
			if (Child(ln, "noFill") != null)
			{
				shape.LineVisible = false;
			}
			OpenXmlElement solid = Child(ln, "solidFill");
			if (solid != null)
			{
				shape.LineVisible = true;
				shape.LineRgb = Color(solid) ?? shape.LineRgb;
			}
			long w = Long(ln, "w", -1);
			if (w >= 0) shape.LineWeight = w / DrawingShape.EmuPerPoint;
			OpenXmlElement dash = Child(ln, "prstDash");
			if (dash != null) shape.Dash = Attr(dash, "val") ?? "solid";
			OpenXmlElement head = Child(ln, "headEnd"), tail = Child(ln, "tailEnd");
			if (head != null)
			{
				shape.HeadType = Attr(head, "type") ?? "none";
				shape.HeadWidth = Attr(head, "w") ?? "med";
				shape.HeadLength = Attr(head, "len") ?? "med";
			}
			if (tail != null)
			{
				shape.TailType = Attr(tail, "type") ?? "none";
				shape.TailWidth = Attr(tail, "w") ?? "med";
				shape.TailLength = Attr(tail, "len") ?? "med";
			}
		}

		private static void TextBody(DrawingShape shape, OpenXmlElement txBody)
		{
			if (txBody == null)
			{
				shape.HasTextFrame = shape.Kind != DrawingKind.Connector && shape.Kind != DrawingKind.Line;
				return;
			}
			OpenXmlElement body = Child(txBody, "bodyPr");
			shape.Anchor = Attr(body, "anchor") ?? "t";
			shape.Vertical = Attr(body, "vert") ?? "horz";
			shape.InsetLeft = Long(body, "lIns", 91440) / DrawingShape.EmuPerPoint;
			shape.InsetTop = Long(body, "tIns", 45720) / DrawingShape.EmuPerPoint;
			shape.InsetRight = Long(body, "rIns", 91440) / DrawingShape.EmuPerPoint;
			shape.InsetBottom = Long(body, "bIns", 45720) / DrawingShape.EmuPerPoint;
			List<string> paragraphs = new List<string>();
			bool first = true;
			foreach (OpenXmlElement p in txBody.ChildElements.Where(c => c.LocalName == "p"))
			{
				OpenXmlElement pPr = Child(p, "pPr");
				// The whole shape keeps only the first paragraph's alignment and the first run's
				// font settings. Office keeps alignment per paragraph and formatting per run, so
				// mixed formatting collapses to whatever the first run has.
				if (first && pPr != null && Attr(pPr, "algn") != null) shape.Align = Attr(pPr, "algn");
				string text = "";
				foreach (OpenXmlElement r in p.ChildElements)
				{
					if (r.LocalName == "r" || r.LocalName == "fld")
					{
						OpenXmlElement rPr = Child(r, "rPr");
						if (first && rPr != null)
						{
							shape.Bold = Attr(rPr, "b") == "1" || Attr(rPr, "b") == "true";
							shape.Italic = Attr(rPr, "i") == "1" || Attr(rPr, "i") == "true";
							shape.Underline = Attr(rPr, "u") ?? "none";
							long sz = Long(rPr, "sz", 0);
							if (sz > 0) shape.FontSize = sz / 100.0;
							int? rgb = Color(Child(rPr, "solidFill"));
							if (rgb.HasValue) shape.FontRgb = rgb.Value;
							OpenXmlElement latin = Child(rPr, "latin");
							if (latin != null && Attr(latin, "typeface") != null) shape.FontName = Attr(latin, "typeface");
							first = false;
						}
						OpenXmlElement t = Child(r, "t");
						if (t != null) text += t.InnerText;
					}
					else if (r.LocalName == "br")
					{
						text += "\v";
					}
				}
				paragraphs.Add(text);
			}
			shape.Text = string.Join("\r", paragraphs);
		}

		private static DrawingShape ReadShape(OpenXmlElement e)
		{
			DrawingShape shape = new DrawingShape();
			OpenXmlElement nv = Child(e, "nvSpPr");
			Names(shape, nv);
			OpenXmlElement cNvSpPr = Child(nv, "cNvSpPr");
			if (Attr(cNvSpPr, "txBox") == "1" || Attr(cNvSpPr, "txBox") == "true") shape.Kind = DrawingKind.TextBox;
			OpenXmlElement spPr = Child(e, "spPr");
			Transform(shape, spPr);
			OpenXmlElement geom = Child(spPr, "prstGeom");
			if (geom != null) shape.Preset = Attr(geom, "prst") ?? "rect";
			if (shape.Preset == "line" || shape.Preset == "straightConnector1") shape.Kind = DrawingKind.Line;
			OpenXmlElement style = Child(e, "style");
			Fill(shape, spPr, style);
			Line(shape, spPr, style);
			TextBody(shape, Child(e, "txBody"));
			return shape;
		}

		private static DrawingShape ReadConnector(OpenXmlElement e)
		{
			DrawingShape shape = new DrawingShape { Kind = DrawingKind.Connector, Preset = "straightConnector1" };
			OpenXmlElement nv = Child(e, "nvCxnSpPr");
			Names(shape, nv);
			OpenXmlElement cnv = Child(nv, "cNvCxnSpPr");
			OpenXmlElement st = Child(cnv, "stCxn"), en = Child(cnv, "endCxn");
			if (st != null)
			{
				shape.StartConnected = true;
				shape.StartId = (uint)Long(st, "id", 0);
				shape.StartSite = (int)Long(st, "idx", 0);
			}
			if (en != null)
			{
				shape.EndConnected = true;
				shape.EndId = (uint)Long(en, "id", 0);
				shape.EndSite = (int)Long(en, "idx", 0);
			}
			OpenXmlElement spPr = Child(e, "spPr");
			Transform(shape, spPr);
			OpenXmlElement geom = Child(spPr, "prstGeom");
			if (geom != null) shape.Preset = Attr(geom, "prst") ?? shape.Preset;
			shape.FillVisible = false;
			Line(shape, spPr, Child(e, "style"));
			shape.HasTextFrame = false;
			return shape;
		}

		private static DrawingShape ReadPicture(OpenXmlElement e)
		{
			// Only the name, id and frame of a picture are read. The image itself is not kept, so
			// this shape carries no picture data, unlike an Office picture.
			DrawingShape shape = new DrawingShape { Kind = DrawingKind.Picture, HasTextFrame = false, LineVisible = false };
			Names(shape, Child(e, "nvPicPr"));
			Transform(shape, Child(e, "spPr"));
			return shape;
		}

		private static DrawingShape ReadGroup(OpenXmlElement e)
		{
			DrawingShape group = new DrawingShape { Kind = DrawingKind.Group, HasTextFrame = false, LineVisible = false };
			Names(group, Child(e, "nvGrpSpPr"));
			OpenXmlElement grpSpPr = Child(e, "grpSpPr");
			Transform(group, grpSpPr);
			OpenXmlElement xfrm = Child(grpSpPr, "xfrm");
			OpenXmlElement chOff = Child(xfrm, "chOff"), chExt = Child(xfrm, "chExt");
			double cx = Long(chOff, "x", 0) / DrawingShape.EmuPerPoint, cy = Long(chOff, "y", 0) / DrawingShape.EmuPerPoint;
			double cw = Long(chExt, "cx", 0) / DrawingShape.EmuPerPoint, ch = Long(chExt, "cy", 0) / DrawingShape.EmuPerPoint;
			double sx = cw > 0 ? group.Width / cw : 1, sy = ch > 0 ? group.Height / ch : 1;
			foreach (DrawingShape child in ReadTree(e.ChildElements))
			{
				Place(child, group.X, group.Y, cx, cy, sx, sy);
				group.Children.Add(child);
			}
			return group;
		}

		/// <summary>Moves a group member from the group's child coordinates to page coordinates.</summary>
		private static void Place(DrawingShape shape, double x, double y, double cx, double cy, double sx, double sy)
		{
			shape.X = x + (shape.X - cx) * sx;
			shape.Y = y + (shape.Y - cy) * sy;
			shape.Width *= sx;
			shape.Height *= sy;
			foreach (DrawingShape child in shape.Children)
			{
				Place(child, x, y, cx, cy, sx, sy);
			}
		}
	}
}

namespace StandIn.Drawing
{
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;

	/// <summary>Copies a shape to the clipboard as a picture of it (its outline, fill, line and text), as Office does.</summary>
	internal static class DrawingClipboard
	{
		/// <summary>
		/// The picture is drawn at 96 dpi using only rectangles, ellipses, diamonds and straight
		/// lines. It has no rotation, dashes, gradients or arrowheads, and its text ignores the
		/// insets. Office's CopyPicture renders the shape's actual geometry and formatting.
		/// </summary>
		public static void CopyPicture(DrawingShape shape)
		{
			int w = Math.Max(1, (int)Math.Ceiling(shape.Width * 96 / 72)), h = Math.Max(1, (int)Math.Ceiling(shape.Height * 96 / 72));
			using (Bitmap bitmap = new Bitmap(w + 2, h + 2))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					g.Clear(System.Drawing.Color.White);
					g.SmoothingMode = SmoothingMode.AntiAlias;
					Draw(g, shape, shape.X, shape.Y);
				}
				Clipboard.SetImage(bitmap);
			}
		}

		private static System.Drawing.Color Rgb(int rgb, double transparency)
		{
			return System.Drawing.Color.FromArgb((int)Math.Round(255 * (1 - transparency)), (rgb >> 16) & 0xFF, (rgb >> 8) & 0xFF, rgb & 0xFF);
		}

		private static void Draw(Graphics g, DrawingShape shape, double originX, double originY)
		{
			RectangleF box = new RectangleF((float)((shape.X - originX) * 96 / 72) + 1, (float)((shape.Y - originY) * 96 / 72) + 1,
				(float)(shape.Width * 96 / 72), (float)(shape.Height * 96 / 72));
			foreach (DrawingShape child in shape.Children)
			{
				Draw(g, child, originX, originY);
			}
			if (shape.Kind == DrawingKind.Group) return;
			using (GraphicsPath path = new GraphicsPath())
			{
				if (shape.Kind == DrawingKind.Line || shape.Kind == DrawingKind.Connector)
				{
					path.AddLine(shape.FlipH ? box.Right : box.Left, shape.FlipV ? box.Bottom : box.Top, shape.FlipH ? box.Left : box.Right, shape.FlipV ? box.Top : box.Bottom);
				}
				else if (shape.Preset == "ellipse" || shape.Preset == "flowChartConnector")
				{
					path.AddEllipse(box);
				}
				else if (shape.Preset == "diamond" || shape.Preset == "flowChartDecision")
				{
					path.AddPolygon(new[] { new PointF(box.Left + box.Width / 2, box.Top), new PointF(box.Right, box.Top + box.Height / 2),
						new PointF(box.Left + box.Width / 2, box.Bottom), new PointF(box.Left, box.Top + box.Height / 2) });
				}
				else
				{
					path.AddRectangle(box);
				}
				if (shape.FillVisible && shape.Kind != DrawingKind.Line && shape.Kind != DrawingKind.Connector)
				{
					using (Brush brush = new SolidBrush(Rgb(shape.FillRgb, shape.FillTransparency))) g.FillPath(brush, path);
				}
				if (shape.LineVisible)
				{
					using (Pen pen = new Pen(Rgb(shape.LineRgb, 0), (float)Math.Max(1, shape.LineWeight * 96 / 72))) g.DrawPath(pen, path);
				}
			}
			if (!string.IsNullOrEmpty(shape.Text))
			{
				using (System.Drawing.Font font = new System.Drawing.Font(shape.FontName ?? "Arial", (float)Math.Max(1, shape.FontSize)))
				using (Brush brush = new SolidBrush(Rgb(shape.FontRgb, 0)))
				using (StringFormat format = new StringFormat())
				{
					format.Alignment = shape.Align == "ctr" ? StringAlignment.Center : shape.Align == "r" ? StringAlignment.Far : StringAlignment.Near;
					format.LineAlignment = shape.Anchor == "ctr" ? StringAlignment.Center : shape.Anchor == "b" ? StringAlignment.Far : StringAlignment.Near;
					g.DrawString(shape.Text.Replace('\r', '\n').Replace('\v', '\n'), font, brush, box, format);
				}
			}
		}
	}

	/// <summary>Conversions between DrawingML values and the Office (Mso) numbers of the object model.</summary>
	internal static class MsoValues
	{
		public static int Bgr(int rgb) { return ((rgb & 0xFF) << 16) | (rgb & 0xFF00) | ((rgb >> 16) & 0xFF); }

		public static int DashStyle(string dash)
		{
			switch (dash)
			{
				case "sysDash": return 2;
				case "sysDot": case "dot": return 3;
				case "dash": return 4;
				case "dashDot": case "sysDashDot": return 5;
				case "sysDashDotDot": case "lgDashDotDot": return 6;
				case "lgDash": return 7;
				case "lgDashDot": return 8;
				default: return 1;
			}
		}

		public static int ArrowheadStyle(string type)
		{
			switch (type)
			{
				case "triangle": return 2;
				case "arrow": return 3;
				case "stealth": return 4;
				case "diamond": return 5;
				case "oval": return 6;
				default: return 1;
			}
		}

		public static int ArrowheadSize(string size)
		{
			return size == "sm" ? 1 : size == "lg" ? 3 : 2;
		}

		public static int TextOrientation(string vert)
		{
			switch (vert)
			{
				case "vert270": return 2;
				case "vert": return 3;
				case "eaVert": case "mongolianVert": return 4;
				case "wordArtVert": case "wordArtVertRtl": return 5;
				default: return 1;
			}
		}
	}
}
