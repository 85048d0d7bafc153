// Stand-in for PowerPoint's file handling (Microsoft.Office.Interop.PowerPoint Presentations.Open,
// Presentation.SaveAs/SaveCopyAs): presentations are read from and written as PresentationML packages
// (.pptx, also under the .ppt name) through DocumentFormat.OpenXml: the slide size and each slide's
// shapes, text boxes, lines, connectors and groups.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using StandIn.Drawing;
using P = DocumentFormat.OpenXml.Presentation;

namespace Interop.PowerPoint
{
	internal static class PowerPointFile
	{
		private const string NsA = "http://schemas.openxmlformats.org/drawingml/2006/main";
		private const string NsP = "http://schemas.openxmlformats.org/presentationml/2006/main";
		private const string NsR = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

		public static ShowModel Load(string path)
		{
			ShowModel model = new ShowModel();
			// Only Open XML packages load here, and a binary 97-2003 presentation that PowerPoint
			// would open makes PresentationDocument.Open throw. Only the slide size, slide names
			// and each slide's shape tree are read, while notes, masters, layouts and theme are
			// dropped.
			using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(path)))
			using (PresentationDocument package = PresentationDocument.Open(ms, false))
			{
				PresentationPart part = package.PresentationPart;
				P.Presentation presentation = part.Presentation;
				if (presentation.SlideSize != null)
				{
					model.SlideWidth = presentation.SlideSize.Cx.Value / DrawingShape.EmuPerPoint;
					model.SlideHeight = presentation.SlideSize.Cy.Value / DrawingShape.EmuPerPoint;
				}
				if (presentation.SlideIdList != null)
				{
					int n = 1;
					foreach (P.SlideId id in presentation.SlideIdList.Elements<P.SlideId>())
					{
						SlidePart slidePart = part.GetPartById(id.RelationshipId) as SlidePart;
						if (slidePart == null) continue;
						SlideModel slide = new SlideModel { Name = "Slide" + n++ };
						P.CommonSlideData data = slidePart.Slide.CommonSlideData;
						if (data != null && data.Name != null && data.Name.Value.Length > 0) slide.Name = data.Name.Value;
						if (data != null && data.ShapeTree != null) slide.Shapes = DrawingReader.ReadTree(data.ShapeTree.ChildElements);
						model.Slides.Add(slide);
					}
				}
			}
			return model;
		}

		public static void Save(ShowModel model, string path)
		{
			string directory = Path.GetDirectoryName(Path.GetFullPath(path));
			if (!Directory.Exists(directory)) throw new System.Runtime.InteropServices.COMException("The folder of " + path + " does not exist.");
			using (MemoryStream ms = new MemoryStream())
			{
				using (PresentationDocument package = PresentationDocument.Create(ms, PresentationDocumentType.Presentation))
				{
					PresentationPart part = package.AddPresentationPart();
					// Every save writes a new package with one blank layout, one master and a
					// fixed default theme. The loaded file's own masters, layouts and theme are
					// not carried over, as PowerPoint's SaveAs would do.
					SlideMasterPart master = part.AddNewPart<SlideMasterPart>("rId1");
					SlideLayoutPart layout = master.AddNewPart<SlideLayoutPart>("rId1");
					layout.AddPart(master, "rId1");
					ThemePart theme = master.AddNewPart<ThemePart>("rId2");
					part.AddPart(theme, "rId2");
					Feed(theme, ThemeXml);
					Feed(layout, "<p:sldLayout xmlns:a=\"" + NsA + "\" xmlns:p=\"" + NsP + "\" xmlns:r=\"" + NsR + "\" type=\"blank\" preserve=\"1\"><p:cSld name=\"Blank\">" + EmptyTree + "</p:cSld><p:clrMapOvr><a:masterClrMapping/></p:clrMapOvr></p:sldLayout>");
					Feed(master, "<p:sldMaster xmlns:a=\"" + NsA + "\" xmlns:p=\"" + NsP + "\" xmlns:r=\"" + NsR + "\"><p:cSld>" + EmptyTree + "</p:cSld>"
						+ "<p:clrMap bg1=\"lt1\" tx1=\"dk1\" bg2=\"lt2\" tx2=\"dk2\" accent1=\"accent1\" accent2=\"accent2\" accent3=\"accent3\" accent4=\"accent4\" accent5=\"accent5\" accent6=\"accent6\" hlink=\"hlink\" folHlink=\"folHlink\"/>"
						+ "<p:sldLayoutIdLst><p:sldLayoutId id=\"2147483649\" r:id=\"rId1\"/></p:sldLayoutIdLst></p:sldMaster>");
					StringBuilder slideIds = new StringBuilder();
					// Slide ids are renumbered from 256 in list order on every save, whereas
					// PowerPoint keeps each slide's SlideID.
					uint slideId = 256;
					int rel = 3;
					foreach (SlideModel slide in model.Slides)
					{
						string relId = "rId" + rel++;
						SlidePart slidePart = part.AddNewPart<SlidePart>(relId);
						slidePart.AddPart(layout, "rId1");
						Feed(slidePart, "<p:sld xmlns:a=\"" + NsA + "\" xmlns:p=\"" + NsP + "\" xmlns:r=\"" + NsR + "\"><p:cSld name=\"" + SecurityElement.Escape(slide.Name) + "\">"
							+ "<p:spTree><p:nvGrpSpPr><p:cNvPr id=\"1\" name=\"\"/><p:cNvGrpSpPr/><p:nvPr/></p:nvGrpSpPr><p:grpSpPr/>"
							+ string.Concat(slide.Shapes.Select(ShapeXml)) + "</p:spTree></p:cSld><p:clrMapOvr><a:masterClrMapping/></p:clrMapOvr></p:sld>");
						slideIds.Append("<p:sldId id=\"" + slideId++ + "\" r:id=\"" + relId + "\"/>");
					}
					Feed(part, "<p:presentation xmlns:a=\"" + NsA + "\" xmlns:p=\"" + NsP + "\" xmlns:r=\"" + NsR + "\">"
						+ "<p:sldMasterIdLst><p:sldMasterId id=\"2147483648\" r:id=\"rId1\"/></p:sldMasterIdLst>"
						+ (slideIds.Length > 0 ? "<p:sldIdLst>" + slideIds + "</p:sldIdLst>" : "")
						+ "<p:sldSz cx=\"" + Emu(model.SlideWidth) + "\" cy=\"" + Emu(model.SlideHeight) + "\"/><p:notesSz cx=\"6858000\" cy=\"9144000\"/></p:presentation>");
				}
				File.WriteAllBytes(path, ms.ToArray());
			}
		}

		private const string EmptyTree = "<p:spTree><p:nvGrpSpPr><p:cNvPr id=\"1\" name=\"\"/><p:cNvGrpSpPr/><p:nvPr/></p:nvGrpSpPr><p:grpSpPr/></p:spTree>";

		private static void Feed(OpenXmlPart part, string xml)
		{
			using (MemoryStream ms = new MemoryStream(new UTF8Encoding(false).GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" + xml)))
			{
				part.FeedData(ms);
			}
		}

		private static string Emu(double points)
		{
			return ((long)Math.Round(points * DrawingShape.EmuPerPoint)).ToString(CultureInfo.InvariantCulture);
		}

		private static string Hex(int rgb)
		{
			return (rgb & 0xFFFFFF).ToString("X6", CultureInfo.InvariantCulture);
		}

		private static string Xfrm(DrawingShape s, string element, bool group)
		{
			StringBuilder x = new StringBuilder("<a:" + element);
			if (s.Rotation != 0) x.Append(" rot=\"" + ((long)Math.Round(s.Rotation * 60000)).ToString(CultureInfo.InvariantCulture) + "\"");
			if (s.FlipH) x.Append(" flipH=\"1\"");
			if (s.FlipV) x.Append(" flipV=\"1\"");
			x.Append("><a:off x=\"" + Emu(s.X) + "\" y=\"" + Emu(s.Y) + "\"/><a:ext cx=\"" + Emu(s.Width) + "\" cy=\"" + Emu(s.Height) + "\"/>");
			if (group) x.Append("<a:chOff x=\"" + Emu(s.X) + "\" y=\"" + Emu(s.Y) + "\"/><a:chExt cx=\"" + Emu(s.Width) + "\" cy=\"" + Emu(s.Height) + "\"/>");
			x.Append("</a:" + element + ">");
			return x.ToString();
		}

		private static string Properties(DrawingShape s)
		{
			StringBuilder x = new StringBuilder(Xfrm(s, "xfrm", false));
			x.Append("<a:prstGeom prst=\"" + SecurityElement.Escape(s.Preset ?? "rect") + "\"><a:avLst/></a:prstGeom>");
			if (s.Kind == DrawingKind.Connector || s.Kind == DrawingKind.Line || !s.FillVisible)
			{
				x.Append("<a:noFill/>");
			}
			else
			{
				x.Append("<a:solidFill><a:srgbClr val=\"" + Hex(s.FillRgb) + "\">");
				if (s.FillTransparency > 0) x.Append("<a:alpha val=\"" + ((int)Math.Round((1 - s.FillTransparency) * 100000)).ToString(CultureInfo.InvariantCulture) + "\"/>");
				x.Append("</a:srgbClr></a:solidFill>");
			}
			x.Append("<a:ln w=\"" + Emu(s.LineWeight) + "\">");
			if (s.LineVisible)
			{
				x.Append("<a:solidFill><a:srgbClr val=\"" + Hex(s.LineRgb) + "\"/></a:solidFill><a:prstDash val=\"" + SecurityElement.Escape(s.Dash ?? "solid") + "\"/>");
				x.Append("<a:headEnd type=\"" + s.HeadType + "\" w=\"" + s.HeadWidth + "\" len=\"" + s.HeadLength + "\"/>");
				x.Append("<a:tailEnd type=\"" + s.TailType + "\" w=\"" + s.TailWidth + "\" len=\"" + s.TailLength + "\"/>");
			}
			else
			{
				x.Append("<a:noFill/>");
			}
			x.Append("</a:ln>");
			return x.ToString();
		}

		private static string TextBody(DrawingShape s)
		{
			StringBuilder x = new StringBuilder("<p:txBody><a:bodyPr");
			x.Append(" vert=\"" + s.Vertical + "\" anchor=\"" + s.Anchor + "\"");
			x.Append(" lIns=\"" + Emu(s.InsetLeft) + "\" tIns=\"" + Emu(s.InsetTop) + "\" rIns=\"" + Emu(s.InsetRight) + "\" bIns=\"" + Emu(s.InsetBottom) + "\"/><a:lstStyle/>");
			// Every run is written with the shape-wide font settings, so per-run formatting that
			// PowerPoint would save is lost.
			foreach (string paragraph in (s.Text ?? "").Split('\r'))
			{
				x.Append("<a:p><a:pPr algn=\"" + s.Align + "\"/>");
				string[] lines = paragraph.Split('\v');
				for (int i = 0; i < lines.Length; i++)
				{
					if (i > 0) x.Append("<a:br/>");
					if (lines[i].Length == 0) continue;
					x.Append("<a:r><a:rPr lang=\"en-US\" sz=\"" + ((int)Math.Round(s.FontSize * 100)).ToString(CultureInfo.InvariantCulture) + "\" b=\"" + (s.Bold ? "1" : "0")
						+ "\" i=\"" + (s.Italic ? "1" : "0") + "\" u=\"" + s.Underline + "\"><a:solidFill><a:srgbClr val=\"" + Hex(s.FontRgb) + "\"/></a:solidFill>"
						+ "<a:latin typeface=\"" + SecurityElement.Escape(s.FontName ?? "Calibri") + "\"/></a:rPr><a:t>" + SecurityElement.Escape(lines[i]) + "</a:t></a:r>");
				}
				x.Append("</a:p>");
			}
			x.Append("</p:txBody>");
			return x.ToString();
		}

		private static string ShapeXml(DrawingShape s)
		{
			string name = SecurityElement.Escape(s.Name ?? "");
			switch (s.Kind)
			{
				case DrawingKind.Group:
					return "<p:grpSp><p:nvGrpSpPr><p:cNvPr id=\"" + s.Id + "\" name=\"" + name + "\"/><p:cNvGrpSpPr/><p:nvPr/></p:nvGrpSpPr><p:grpSpPr>"
						+ Xfrm(s, "xfrm", true) + "</p:grpSpPr>" + string.Concat(s.Children.Select(ShapeXml)) + "</p:grpSp>";
				case DrawingKind.Connector:
					return "<p:cxnSp><p:nvCxnSpPr><p:cNvPr id=\"" + s.Id + "\" name=\"" + name + "\"/><p:cNvCxnSpPr>"
						+ (s.StartConnected ? "<a:stCxn id=\"" + s.StartId + "\" idx=\"" + s.StartSite + "\"/>" : "")
						+ (s.EndConnected ? "<a:endCxn id=\"" + s.EndId + "\" idx=\"" + s.EndSite + "\"/>" : "")
						+ "</p:cNvCxnSpPr><p:nvPr/></p:nvCxnSpPr><p:spPr>" + Properties(s) + "</p:spPr></p:cxnSp>";
				case DrawingKind.Picture:
					// Pictures are kept as their frame: an empty rectangle of the same size and name.
					return "<p:sp><p:nvSpPr><p:cNvPr id=\"" + s.Id + "\" name=\"" + name + "\"/><p:cNvSpPr/><p:nvPr/></p:nvSpPr><p:spPr>" + Properties(s) + "</p:spPr></p:sp>";
				default:
					return "<p:sp><p:nvSpPr><p:cNvPr id=\"" + s.Id + "\" name=\"" + name + "\"/><p:cNvSpPr" + (s.Kind == DrawingKind.TextBox ? " txBox=\"1\"" : "") + "/><p:nvPr/></p:nvSpPr><p:spPr>"
						+ Properties(s) + "</p:spPr>" + (s.HasTextFrame ? TextBody(s) : "") + "</p:sp>";
			}
		}

		private const string ThemeXml = "<a:theme xmlns:a=\"" + NsA + "\" name=\"Office Theme\"><a:themeElements>"
			+ "<a:clrScheme name=\"Office\"><a:dk1><a:srgbClr val=\"000000\"/></a:dk1><a:lt1><a:srgbClr val=\"FFFFFF\"/></a:lt1>"
			+ "<a:dk2><a:srgbClr val=\"44546A\"/></a:dk2><a:lt2><a:srgbClr val=\"E7E6E6\"/></a:lt2><a:accent1><a:srgbClr val=\"4472C4\"/></a:accent1>"
			+ "<a:accent2><a:srgbClr val=\"ED7D31\"/></a:accent2><a:accent3><a:srgbClr val=\"A5A5A5\"/></a:accent3><a:accent4><a:srgbClr val=\"FFC000\"/></a:accent4>"
			+ "<a:accent5><a:srgbClr val=\"5B9BD5\"/></a:accent5><a:accent6><a:srgbClr val=\"70AD47\"/></a:accent6><a:hlink><a:srgbClr val=\"0563C1\"/></a:hlink>"
			+ "<a:folHlink><a:srgbClr val=\"954F72\"/></a:folHlink></a:clrScheme>"
			+ "<a:fontScheme name=\"Office\"><a:majorFont><a:latin typeface=\"Calibri Light\"/><a:ea typeface=\"\"/><a:cs typeface=\"\"/></a:majorFont>"
			+ "<a:minorFont><a:latin typeface=\"Calibri\"/><a:ea typeface=\"\"/><a:cs typeface=\"\"/></a:minorFont></a:fontScheme>"
			+ "<a:fmtScheme name=\"Office\"><a:fillStyleLst><a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill><a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill>"
			+ "<a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill></a:fillStyleLst><a:lnStyleLst><a:ln w=\"6350\"><a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill></a:ln>"
			+ "<a:ln w=\"12700\"><a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill></a:ln><a:ln w=\"19050\"><a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill></a:ln></a:lnStyleLst>"
			+ "<a:effectStyleLst><a:effectStyle><a:effectLst/></a:effectStyle><a:effectStyle><a:effectLst/></a:effectStyle><a:effectStyle><a:effectLst/></a:effectStyle></a:effectStyleLst>"
			+ "<a:bgFillStyleLst><a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill><a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill><a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill></a:bgFillStyleLst>"
			+ "</a:fmtScheme></a:themeElements></a:theme>";
	}
}
