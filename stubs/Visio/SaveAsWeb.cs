// Stand-in for Visio's Save as Web add-on (Microsoft.Office.Interop.Visio.SaveAsWeb:
// VisSaveAsWebClass, IVisWebPageSettings, VisWebPageSettings, VISWEB_DISP_RES): writes a drawing
// as a web page, TargetPath, with one page file and one picture for each drawing page in a folder
// beside it, a page list to go to the pages (NavBar) and a table of each shape's data (PropControl).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;

namespace Microsoft.Office.Interop.Visio.SaveAsWeb
{
	/// <summary>The screen resolutions that the pages are made for, in the order of the Save as Web dialog.</summary>
	public enum VISWEB_DISP_RES
	{
		res_544x376 = 0,
		res_640x480 = 1,
		res_720x512 = 2,
		res_800x600 = 3,
		res_1024x768 = 4,
		res_1152x864 = 5,
		res_1152x882 = 6,
		res_1152x900 = 7,
		res_1280x1024 = 8,
		res_1600x1200 = 9,
		res_1800x1440 = 10,
		res_1920x1200 = 11,
		res_1920x1440 = 12,
		res_2048x1536 = 13
	}

	/// <summary>The settings of a Save as Web run.</summary>
	public interface IVisWebPageSettings
	{
		/// <summary>
		/// Kept but never read here; this stub shows no progress or message boxes whatever its
		/// value.
		/// </summary>
		int SilentMode { get; set; }
		string TargetPath { get; set; }
		string PriFormat { get; set; }
		/// <summary>
		/// AltFormat and SecFormat are kept but never read, so no alternate picture format is
		/// written, unlike Visio's add-on.
		/// </summary>
		int AltFormat { get; set; }
		string SecFormat { get; set; }
		/// <summary>
		/// Never read in this stub: the pictures come out the same size whatever resolution is
		/// chosen, while Visio's Save as Web sizes the pages for it.
		/// </summary>
		VISWEB_DISP_RES DispScreenRes { get; set; }
		int StartPage { get; set; }
		int EndPage { get; set; }
		int NavBar { get; set; }
		/// <summary>
		/// PanAndZoom and Search are kept but not read; the pages here get no pan-and-zoom or
		/// search pane, which Visio's add-on adds when they are set.
		/// </summary>
		int PanAndZoom { get; set; }
		int PropControl { get; set; }
		int Search { get; set; }
		string Stylesheet { get; set; }
		int StoreInFolder { get; set; }
		int OpenBrowser { get; set; }
	}

	public class VisWebPageSettings : IVisWebPageSettings
	{
		public int SilentMode { get; set; }
		public string TargetPath { get; set; }
		/// <summary>The picture format of the pages (PNG, JPG, GIF; others are written as PNG).</summary>
		public string PriFormat { get; set; } = "PNG";
		public int AltFormat { get; set; }
		public string SecFormat { get; set; } = "";
		public VISWEB_DISP_RES DispScreenRes { get; set; }
		/// <summary>The first and last page to write (1-based); 0 and 0 write all pages.</summary>
		public int StartPage { get; set; }
		public int EndPage { get; set; }
		public int NavBar { get; set; } = 1;
		public int PanAndZoom { get; set; }
		public int PropControl { get; set; } = 1;
		public int Search { get; set; }
		/// <summary>A style sheet file that the pages link to.</summary>
		public string Stylesheet { get; set; } = "";
		/// <summary>1: the page files go into a folder "name_files" beside the target; 0: next to it.</summary>
		public int StoreInFolder { get; set; } = 1;
		public int OpenBrowser { get; set; }
	}

	public class VisSaveAsWebClass
	{
		private readonly VisWebPageSettings settings = new VisWebPageSettings();
		private Document document;

		public IVisWebPageSettings WebPageSettings
		{
			get { return settings; }
		}

		/// <summary>The drawing that CreatePages writes.</summary>
		public void AttachToVisioDoc(object pDoc)
		{
			document = pDoc as Document;
			if (document == null)
				throw new COMException("Save as Web needs a Visio document.");
		}

		/// <summary>Writes the web page, its page files and pictures.</summary>
		public void CreatePages()
		{
			if (document == null)
				throw new COMException("No document is attached.");
			if (string.IsNullOrEmpty(settings.TargetPath))
				throw new COMException("No target path is set.");
			string target = Path.GetFullPath(DocumentStore.LocalPath(settings.TargetPath));
			string baseName = Path.GetFileNameWithoutExtension(target);
			string folder = Path.GetDirectoryName(target);
			string filesFolder = settings.StoreInFolder != 0 ? Path.Combine(folder, baseName + "_files") : folder;
			Directory.CreateDirectory(filesFolder);
			string linkPrefix = settings.StoreInFolder != 0 ? baseName + "_files/" : "";
			if (!string.IsNullOrEmpty(settings.Stylesheet) && File.Exists(DocumentStore.LocalPath(settings.Stylesheet)))
			{
				string sheet = Path.GetFileName(DocumentStore.LocalPath(settings.Stylesheet));
				File.Copy(DocumentStore.LocalPath(settings.Stylesheet), Path.Combine(filesFolder, sheet), true);
				if (filesFolder != folder)
					File.Copy(DocumentStore.LocalPath(settings.Stylesheet), Path.Combine(folder, sheet), true);
			}

			List<Page> pages = new List<Page>();
			for (int i = 0; i < document.pages.Count; i++)
			{
				int number = i + 1;
				if (settings.StartPage > 0 && number < settings.StartPage)
					continue;
				if (settings.EndPage > 0 && number > settings.EndPage)
					continue;
				if (!document.pages[i].background)
					pages.Add(document.pages[i]);
			}
			string extension = PictureExtension();
			for (int i = 0; i < pages.Count; i++)
			{
				Page page = pages[i];
				string picture = "page" + (i + 1) + extension;
				pages[i].Export(Path.Combine(filesFolder, picture));
				File.WriteAllText(Path.Combine(filesFolder, "page" + (i + 1) + ".htm"), PageHtml(page, picture, pages, ""), Encoding.UTF8);
			}
			string first = pages.Count > 0 ? linkPrefix + "page1.htm" : "";
			StringBuilder index = new StringBuilder();
			index.Append("<html>\n<head>\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">\n<title>")
				.Append(Encode(Title())).Append("</title>\n").Append(StyleLink(linkPrefix)).Append("</head>\n<body>\n<h1>")
				.Append(Encode(Title())).Append("</h1>\n");
			if (settings.NavBar != 0)
				index.Append(PageList(pages, linkPrefix));
			if (first.Length > 0)
				index.Append("<iframe name=\"page\" src=\"").Append(first).Append("\" width=\"100%\" height=\"800\"></iframe>\n");
			index.Append("</body>\n</html>\n");
			File.WriteAllText(target, index.ToString(), Encoding.UTF8);
			if (settings.OpenBrowser != 0)
			{
				try
				{
					Process.Start(target);
				}
				catch (Exception)
				{
					// no browser on this machine
				}
			}
		}

		private string Title()
		{
			return document.Title.Length > 0 ? document.Title : Path.GetFileNameWithoutExtension(document.Name);
		}

		private string PictureExtension()
		{
			switch ((settings.PriFormat ?? "").ToUpperInvariant())
			{
				case "JPG": case "JPEG": return ".jpg";
				case "GIF": return ".gif";
				// Any other format name, such as SVG or VML, gives PNG pictures in this stub,
				// while Visio's Save as Web writes those formats.
				default: return ".png";
			}
		}

		private string StyleLink(string prefix)
		{
			if (string.IsNullOrEmpty(settings.Stylesheet))
				return "";
			return "<link rel=\"stylesheet\" type=\"text/css\" href=\"" + Encode(Path.GetFileName(settings.Stylesheet)) + "\">\n";
		}

		private static string PageList(List<Page> pages, string prefix)
		{
			StringBuilder list = new StringBuilder("<ul class=\"pages\">\n");
			for (int i = 0; i < pages.Count; i++)
				list.Append("<li><a href=\"").Append(prefix).Append("page").Append(i + 1).Append(".htm\" target=\"page\">")
					.Append(Encode(pages[i].Name)).Append("</a></li>\n");
			return list.Append("</ul>\n").ToString();
		}

		private string PageHtml(Page page, string picture, List<Page> pages, string prefix)
		{
			StringBuilder html = new StringBuilder();
			html.Append("<html>\n<head>\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">\n<title>")
				.Append(Encode(page.Name)).Append("</title>\n").Append(StyleLink(prefix)).Append("</head>\n<body>\n<h2>").Append(Encode(page.Name)).Append("</h2>\n")
				.Append("<img src=\"").Append(picture).Append("\" alt=\"").Append(Encode(page.Name)).Append("\">\n");
			if (settings.PropControl != 0)
			{
				html.Append("<table class=\"shapes\">\n");
				foreach (Shape shape in page.PageSheet.AllShapes())
				{
					SheetSection data;
					if (!shape.sections.TryGetValue(CellNames.Prop, out data) && shape.text.Length == 0)
						continue;
					html.Append("<tr><th colspan=\"2\">").Append(Encode(shape.text.Length > 0 ? shape.text : shape.Name)).Append("</th></tr>\n");
					if (data != null)
						foreach (SheetRow row in data.Rows)
						{
							Cell label = shape.CellOf(data, row, 2, true);
							Cell value = shape.CellOf(data, row, 0, true);
							Cell invisible = shape.CellOf(data, row, 6, true);
							if (invisible.Evaluate(0).AsBool())
								continue;
							string caption = label.Evaluate(0).AsString();
							html.Append("<tr><td>").Append(Encode(caption.Length > 0 ? caption : row.Name)).Append("</td><td>")
								.Append(Encode(value.Evaluate(0).AsString())).Append("</td></tr>\n");
						}
					foreach (Hyperlink link in shape.Hyperlinks)
						html.Append("<tr><td colspan=\"2\"><a href=\"").Append(Encode(link.Address + (link.SubAddress.Length > 0 ? "#" + link.SubAddress : "")))
							.Append("\">").Append(Encode(link.Description.Length > 0 ? link.Description : link.Address)).Append("</a></td></tr>\n");
				}
				html.Append("</table>\n");
			}
			return html.Append("</body>\n</html>\n").ToString();
		}

		private static string Encode(string text)
		{
			return HttpUtility.HtmlEncode(text ?? "");
		}
	}
}
