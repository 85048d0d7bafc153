using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.OfficeInterface.Import.ExcelImport;
using PelvoLin.ProcessModeler.OfficeInterface.Import.PowerPointImport;
using Xunit;

namespace ProcessModeler.Tests.OfficeImport
{
	/// <summary>
	/// The import as the add-in's import form runs it: an Excel or PowerPoint file is read and drawn
	/// into a new Visio document next to it, which the add-in then opens.
	/// </summary>
	public class OfficeImportTests : IDisposable
	{
		private const string A = "http://schemas.openxmlformats.org/drawingml/2006/main";
		private readonly string folder = Path.Combine(Path.GetTempPath(), "oi_" + Guid.NewGuid().ToString("N"));

		public OfficeImportTests()
		{
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		[Fact]
		public void ExcelSheetWithLanesAndActivitiesIsDrawnIntoANewDocument()
		{
			string xlsx = Path.Combine(folder, "process.xlsx");
			WriteWorkbook(xlsx, "<row r=\"1\">" + TextCell("A1", "Sales") + TextCell("C1", "Service") + "</row>",
				Box(2, "Order", 20, 40, "Order received") + Box(3, "Check", 20, 120, "Check order") + Box(4, "Ship", 150, 120, "Ship goods")
				+ Connector(5, 2, 3) + Connector(6, 3, 4));

			string vsd = Import(() => new ExcelImportDocument(true, xlsx, 1, null, true).Import(), 0);

			Assert.Equal(Path.Combine(folder, "process.vsd"), vsd);
			Page page = OpenDrawing(vsd);
			Assert.Equal("Orders", page.Name);
			Assert.Equal(new[] { "Lane:Sales", "Lane:Service", "Rectangle:Order received", "Rectangle:Check order", "Rectangle:Ship goods" },
				ShapesWithText(page));
			Assert.Equal(new[] { "Straight connector:Order received -> Check order", "Straight connector:Check order -> Ship goods" },
				Connections(page));
			// the lanes reach down to the lowest shape of the sheet
			Assert.Equal(Bottom(page, "Ship goods"), Bottom(page, "Sales"), 3);
			Assert.Equal(Bottom(page, "Ship goods"), Bottom(page, "Service"), 3);
		}

		[Fact]
		public void ExcelShapeTextLongerThanOneReadBlockIsKeptWhole()
		{
			// Excel hands out a shape's text in blocks of 255 characters: 300 are one full block and a part.
			string text = string.Concat(System.Linq.Enumerable.Repeat("0123456789", 30));
			string xlsx = Path.Combine(folder, "long.xlsx");
			WriteWorkbook(xlsx, "", Box(2, "Note", 20, 40, text));

			string vsd = Import(() => new ExcelImportDocument(true, xlsx, 0, null, true).Import(), 0);

			Assert.Equal(new[] { "Rectangle:" + text }, ShapesWithText(OpenDrawing(vsd)));
		}

		[Fact]
		public void ExcelFileThatIsNoWorkbookIsReportedAndGivesNoDrawing()
		{
			string xls = Path.Combine(folder, "notes.xls");
			File.WriteAllText(xls, "Order received;Check order");

			string vsd = Import(() => new ExcelImportDocument(true, xls, 0, null, true).Import(), 1);

			Assert.Null(vsd);
			Assert.False(File.Exists(Path.Combine(folder, "notes.vsd")));
		}

		[Fact]
		public void PowerPointSlideWithShapesAndConnectorsIsDrawnIntoANewDocument()
		{
			string pptx = Path.Combine(folder, "slides.pptx");
			WritePresentation(pptx, "Order process", Box(2, "Start", 20, 40, "Order received", "p", "ellipse")
				+ Box(3, "Decide", 150, 40, "Order complete?", "p", "diamond") + Box(4, "Ship", 280, 40, "Ship goods", "p")
				+ Connector(5, 2, 3, "p") + Connector(6, 3, 4, "p", "bentConnector3"));

			string vsd = Import(() => new PowerPointImportDocument(true, pptx, null, true).Import(), 0);

			Page page = OpenDrawing(vsd);
			Assert.Equal("Order process", page.Name);
			Assert.Equal(new[] { "Ellipse:Order received", "Diamond:Order complete?", "Rectangle:Ship goods" }, ShapesWithText(page));
			Assert.Equal(new[] { "Straight connector:Order received -> Order complete?", "Dynamic connector:Order complete? -> Ship goods" },
				Connections(page));
		}

		[Fact]
		public void ImportCancelledAsSoonAsItsProgressDialogShowsGivesNoFile()
		{
			string pptx = Path.Combine(folder, "slides.pptx");
			WritePresentation(pptx, "Order process", Box(2, "Start", 20, 40, "Order received", "p"));
			string xlsx = Path.Combine(folder, "process.xlsx");
			WriteWorkbook(xlsx, "", Box(2, "Order", 20, 40, "Order received"));

			Assert.Null(Import(() => CancelAtOnce(() => new PowerPointImportDocument(true, pptx, null, true).Import()), 0));
			Assert.Null(Import(() => CancelAtOnce(() => new ExcelImportDocument(true, xlsx, 0, null, true).Import()), 0));
			Assert.Empty(Directory.GetFiles(folder, "*.vsd"));
		}

		/// <summary>Runs the import and closes each message box that it shows, which must be as many as expected.</summary>
		private static string Import(Func<string> import, int expectedMessages)
		{
			string path = null;
			List<string> messages = CloseMessageBoxes(() => path = import());
			Assert.True(expectedMessages == messages.Count, "The import showed: " + string.Join(" | ", messages));
			return path;
		}

		/// <summary>
		/// Runs the import with a click on the progress dialog's Cancel waiting in the queue: the dialog's
		/// job runs as soon as it shows, and its first pump handles the click.
		/// </summary>
		private static string CancelAtOnce(Func<string> import)
		{
			bool clicked = false;
			using (Control queue = new Control())
			{
				queue.CreateControl();
				queue.BeginInvoke(new MethodInvoker(() =>
				{
					Form progress = System.Windows.Forms.Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "AdvancedProgessForm" && f.Visible);
					((Button)progress.Controls["cancelButton"]).PerformClick();
					clicked = true;
				}));
				string path = import();
				Assert.True(clicked, "The progress dialog was not there to be cancelled");
				return path;
			}
		}

		/// <summary>
		/// Closes each message box that comes up while the action runs and gives their texts; a box that
		/// was open before (left by another part of the suite) is not the action's.
		/// </summary>
		private static List<string> CloseMessageBoxes(Action action)
		{
			List<string> messages = new List<string>();
			HashSet<Form> before = new HashSet<Form>(System.Windows.Forms.Application.OpenForms.Cast<Form>());
			ManualResetEvent done = new ManualResetEvent(false);
			Thread watcher = new Thread(() =>
			{
				while (!done.WaitOne(100))
				{
					try
					{
						foreach (Form form in System.Windows.Forms.Application.OpenForms)
						{
							if (form.GetType().Name == "MessageBoxForm" && form.Visible && form.Tag == null && !before.Contains(form))
							{
								form.Tag = "closed";
								// Mono's message box keeps its text in a private field.
								messages.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form));
								form.BeginInvoke(new MethodInvoker(form.Close));
							}
						}
					}
					catch (InvalidOperationException)
					{
						// the list of open forms changed while it was read
					}
				}
			});
			watcher.IsBackground = true;
			watcher.Start();
			try
			{
				action();
			}
			finally
			{
				done.Set();
				watcher.Join();
			}
			return messages;
		}

		private static Page OpenDrawing(string path)
		{
			Document document = new InvisibleAppClass().Documents.Open(path);
			return document.Pages[1];
		}

		/// <summary>"master:text" of the shapes that are no connectors, in the order of the page.</summary>
		private static List<string> ShapesWithText(Page page)
		{
			List<string> shapes = new List<string>();
			foreach (Shape shape in page.Shapes)
				if (shape.OneD == 0)
					shapes.Add(shape.Master.NameU + ":" + shape.Text);
			return shapes;
		}

		/// <summary>The bottom edge in millimetres of the shape with the text.</summary>
		private static double Bottom(Page page, string text)
		{
			foreach (Shape shape in page.Shapes)
				if (shape.Text == text)
					return shape.get_Cells("PinY").get_Result(VisUnitCodes.visMillimeters) - shape.get_Cells("Height").get_Result(VisUnitCodes.visMillimeters) / 2;
			throw new ArgumentException("No shape has the text " + text);
		}

		/// <summary>"begin -> end" of each connector, by the texts of the shapes its ends are glued to.</summary>
		private static List<string> Connections(Page page)
		{
			List<string> connections = new List<string>();
			foreach (Shape shape in page.Shapes)
			{
				if (shape.OneD == 0)
					continue;
				string begin = null, end = null;
				foreach (Connect connect in shape.Connects)
				{
					if (connect.FromCell.Name == "BeginX")
						begin = connect.ToSheet.Text;
					else
						end = connect.ToSheet.Text;
				}
				connections.Add(shape.Master.NameU + ":" + begin + " -> " + end);
			}
			return connections;
		}

		// ---------------------------------------------------------------- the Office files

		internal static string TextCell(string reference, string text)
		{
			return "<c r=\"" + reference + "\" t=\"inlineStr\"><is><t>" + text + "</t></is></c>";
		}

		private static string Emu(double points)
		{
			return ((long)(points * 12700)).ToString();
		}

		private static string Xfrm(double x, double y, double width, double height)
		{
			return "<a:xfrm><a:off x=\"" + Emu(x) + "\" y=\"" + Emu(y) + "\"/><a:ext cx=\"" + Emu(width) + "\" cy=\"" + Emu(height) + "\"/></a:xfrm>";
		}

		/// <summary>A shape with text (the prefix is xdr: on a sheet, p: on a slide).</summary>
		internal static string Box(int id, string name, double x, double y, string text, string prefix = "xdr", string geometry = "rect")
		{
			return "<" + prefix + ":sp><" + prefix + ":nvSpPr><" + prefix + ":cNvPr id=\"" + id + "\" name=\"" + name + "\"/><" + prefix + ":cNvSpPr/>"
				+ (prefix == "p" ? "<p:nvPr/>" : "") + "</" + prefix + ":nvSpPr><" + prefix + ":spPr>" + Xfrm(x, y, 90, 40)
				+ "<a:prstGeom prst=\"" + geometry + "\"><a:avLst/></a:prstGeom><a:solidFill><a:srgbClr val=\"FFFFCC\"/></a:solidFill></" + prefix + ":spPr>"
				+ "<" + prefix + ":txBody><a:bodyPr anchor=\"ctr\"/><a:p><a:pPr algn=\"ctr\"/><a:r><a:rPr sz=\"1000\"/><a:t>" + text + "</a:t></a:r></a:p></" + prefix + ":txBody></" + prefix + ":sp>";
		}

		/// <summary>An arrow glued from the right side of one shape to the left side of another.</summary>
		internal static string Connector(int id, int from, int to, string prefix = "xdr", string geometry = "straightConnector1")
		{
			return "<" + prefix + ":cxnSp><" + prefix + ":nvCxnSpPr><" + prefix + ":cNvPr id=\"" + id + "\" name=\"Connector " + id + "\"/><" + prefix + ":cNvCxnSpPr>"
				+ "<a:stCxn id=\"" + from + "\" idx=\"3\"/><a:endCxn id=\"" + to + "\" idx=\"1\"/></" + prefix + ":cNvCxnSpPr>" + (prefix == "p" ? "<p:nvPr/>" : "") + "</" + prefix + ":nvCxnSpPr>"
				+ "<" + prefix + ":spPr>" + Xfrm(0, 0, 10, 10) + "<a:prstGeom prst=\"" + geometry + "\"><a:avLst/></a:prstGeom>"
				+ "<a:ln w=\"12700\"><a:solidFill><a:srgbClr val=\"000000\"/></a:solidFill><a:tailEnd type=\"triangle\"/></a:ln></" + prefix + ":spPr></" + prefix + ":cxnSp>";
		}

		private static void Feed(OpenXmlPart part, string xml)
		{
			using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
				part.FeedData(stream);
		}

		/// <summary>A workbook of one sheet with the rows given and the shapes given in its drawing (and the column widths given).</summary>
		internal static void WriteWorkbook(string path, string rows, string shapes, string columns = "")
		{
			using (SpreadsheetDocument package = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
			{
				WorkbookPart workbook = package.AddWorkbookPart();
				WorksheetPart sheet = workbook.AddNewPart<WorksheetPart>();
				DrawingsPart drawing = sheet.AddNewPart<DrawingsPart>();
				Feed(workbook, "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">"
					+ "<sheets><sheet name=\"Orders\" sheetId=\"1\" r:id=\"" + workbook.GetIdOfPart(sheet) + "\"/></sheets></workbook>");
				Feed(sheet, "<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">"
					+ (columns == "" ? "" : "<cols>" + columns + "</cols>") + "<sheetData>" + rows + "</sheetData><drawing r:id=\"" + sheet.GetIdOfPart(drawing) + "\"/></worksheet>");
				Feed(drawing, "<xdr:wsDr xmlns:xdr=\"http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing\" xmlns:a=\"" + A + "\">"
					+ shapes.Replace("<xdr:sp>", "<xdr:absoluteAnchor><xdr:pos x=\"0\" y=\"0\"/><xdr:ext cx=\"0\" cy=\"0\"/><xdr:sp>").Replace("</xdr:sp>", "</xdr:sp><xdr:clientData/></xdr:absoluteAnchor>")
						.Replace("<xdr:cxnSp>", "<xdr:absoluteAnchor><xdr:pos x=\"0\" y=\"0\"/><xdr:ext cx=\"0\" cy=\"0\"/><xdr:cxnSp>").Replace("</xdr:cxnSp>", "</xdr:cxnSp><xdr:clientData/></xdr:absoluteAnchor>")
					+ "</xdr:wsDr>");
			}
		}

		/// <summary>A presentation of one slide with the shapes given.</summary>
		internal static void WritePresentation(string path, string slideName, string shapes)
		{
			const string namespaces = " xmlns:a=\"" + A + "\" xmlns:p=\"http://schemas.openxmlformats.org/presentationml/2006/main\""
				+ " xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"";
			using (PresentationDocument package = PresentationDocument.Create(path, PresentationDocumentType.Presentation))
			{
				PresentationPart presentation = package.AddPresentationPart();
				SlidePart slide = presentation.AddNewPart<SlidePart>();
				Feed(slide, "<p:sld" + namespaces + "><p:cSld name=\"" + slideName + "\"><p:spTree><p:nvGrpSpPr><p:cNvPr id=\"1\" name=\"\"/><p:cNvGrpSpPr/><p:nvPr/></p:nvGrpSpPr>"
					+ "<p:grpSpPr/>" + shapes + "</p:spTree></p:cSld></p:sld>");
				Feed(presentation, "<p:presentation" + namespaces + "><p:sldIdLst><p:sldId id=\"256\" r:id=\"" + presentation.GetIdOfPart(slide) + "\"/></p:sldIdLst>"
					+ "<p:sldSz cx=\"9144000\" cy=\"6858000\"/><p:notesSz cx=\"6858000\" cy=\"9144000\"/></p:presentation>");
			}
		}
	}
}
