// Stand-in for Visio's file formats (part of the Microsoft.Office.Interop.Visio stand-in): drawings
// (.vsd), templates (.vst) and stencils (.vss) are plain XML files of this stand-in's own format:
//
// <VisioDocument Type="Drawing|Template|Stencil" Title="" Subject="" Creator="" Manager="" Company=""
//                Category="" Keywords="" Description="" HyperlinkBase="" Protection="0" SnapSettings="295"
//                GlueEnabled="1" DynamicGridEnabled="1" PaperSize="0" PrintLandscape="0">
//   <Stencils><Stencil Name="BPMN.vss"/></Stencils>        stencils a drawing made from a template opens
//   <Colors><Color Index="16" RGB="#RRGGBB"/></Colors>      palette entries after the 16 standard colors
//   <Fonts><Font ID="1" Name="Tahoma"/></Fonts>             fonts after Arial (ID 0)
//   <DocumentSheet> cells and sections </DocumentSheet>
//   <Masters>
//     <Master ID="2" Name="Task" NameU="Task" BaseID="{..}" UniqueID="{..}" Prompt="" Hidden="0" Type="1">
//       <PageSheet> cells, sections, <Shapes>, <Connects> </PageSheet>
//     </Master>
//   </Masters>
//   <Pages>
//     <Page ID="0" Name="Page-1" NameU="Page-1" Background="0" BackPage="" ThemeColors="0" ThemeEffects="0">  (the IDs of the theme masters, 0: none)
//       <PageSheet> cells (PageWidth ...), sections (Layers ...), <Shapes>, <Connects> </PageSheet>
//     </Page>
//   </Pages>
// </VisioDocument>
//
// A sheet (PageSheet, DocumentSheet, Shape) holds:
//   <Cell N="PinX" F="10 mm"/>                                cells of the object section by name
//   <Cell R="11" C="11" F="1"/>                               object section cells without a name
//   <Section N="Prop|User|Actions|Hyperlink|Layers|Connections|Scratch|Char|Para|Geometry1|Section7">
//     <Row N="id" T="0"> <Cell N="Value" F="&quot;x&quot;"/> <Cell C="9" F="0"/> </Row>
//   </Section>
// and a shape also <Text>..</Text>, <ForeignData Type=".png">base64</ForeignData> (an imported
// picture) and <Shapes>..</Shapes>, with the attributes
//   <Shape ID="5" Type="Shape|Group|Foreign" OneD="0|1" Name="Task.5" NameU="Task.5" Master="2" UniqueID="{..}">
// (ID may be left out: the shape gets the next free ID; Master is a master's ID or NameU).
// Connections: <Connect FromSheet="7" FromCell="BeginX" FromPart="9" ToSheet="5" ToCell="Connections.X1" ToPart="100"/>.
// Formulas (F) are in Visio's universal syntax; a number without a unit is in inches for lengths and
// radians for angles ("10 mm", "45 deg", "Width*0.5", "GUARD(Sheet.5!Height)", ""text"", "TRUE").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace Microsoft.Office.Interop.Visio
{
	internal static class DocumentStore
	{
		/// <summary>A path as this machine writes it: Visio takes '\' as a separator too.</summary>
		internal static string LocalPath(string path)
		{
			if (string.IsNullOrEmpty(path))
				return path;
			if (System.IO.Path.DirectorySeparatorChar == '/')
				path = path.Replace('\\', '/');
			return path;
		}

		/// <summary>The full path of a file: as given, or found in one of the ';'-separated folders.</summary>
		internal static string Find(string fileName, string searchPaths)
		{
			string local = LocalPath(fileName);
			if (File.Exists(local))
				return System.IO.Path.GetFullPath(local);
			string name = System.IO.Path.GetFileName(local);
			foreach (string folder in (searchPaths ?? "").Split(';'))
			{
				if (folder.Trim().Length == 0)
					continue;
				string candidate = System.IO.Path.Combine(LocalPath(folder.Trim()), name);
				if (File.Exists(candidate))
					return System.IO.Path.GetFullPath(candidate);
			}
			throw new COMException("File not found: " + fileName);
		}

		// ------------------------------------------------------------------ saving

		internal static void Save(Document document, string path)
		{
			XmlDocument xml = new XmlDocument();
			XmlElement root = xml.CreateElement("VisioDocument");
			xml.AppendChild(root);
			root.SetAttribute("Type", document.documentType == (short)VisDocumentTypes.visTypeStencil ? "Stencil"
				: document.documentType == (short)VisDocumentTypes.visTypeTemplate ? "Template" : "Drawing");
			root.SetAttribute("Title", document.title);
			root.SetAttribute("Subject", document.subject);
			root.SetAttribute("Creator", document.creator);
			root.SetAttribute("Manager", document.manager);
			root.SetAttribute("Company", document.company);
			root.SetAttribute("Category", document.category);
			root.SetAttribute("Keywords", document.keywords);
			root.SetAttribute("Description", document.description);
			root.SetAttribute("HyperlinkBase", document.hyperlinkBase);
			root.SetAttribute("Protection", document.protection.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("TimeCreated", document.timeCreated.ToString("o", CultureInfo.InvariantCulture));
			root.SetAttribute("TimeSaved", document.timeSaved.ToString("o", CultureInfo.InvariantCulture));
			root.SetAttribute("SnapSettings", document.snapSettings.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("PaperSize", document.paperSize.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("PrintLandscape", document.printLandscape != 0 ? "1" : "0");
			root.SetAttribute("GlueEnabled", document.glueEnabled ? "1" : "0");
			root.SetAttribute("DynamicGridEnabled", document.dynamicGridEnabled ? "1" : "0");

			if (document.stencilNames.Count > 0)
			{
				XmlElement stencils = Child(root, "Stencils");
				foreach (string stencil in document.stencilNames)
					Child(stencils, "Stencil").SetAttribute("Name", stencil);
			}
			ColorTable standard = new ColorTable();
			if (document.colors.Entries.Count > standard.Entries.Count)
			{
				XmlElement colors = Child(root, "Colors");
				for (int i = standard.Entries.Count; i < document.colors.Entries.Count; i++)
				{
					int rgb = document.colors.Entries[i];
					XmlElement color = Child(colors, "Color");
					color.SetAttribute("Index", i.ToString(CultureInfo.InvariantCulture));
					color.SetAttribute("RGB", string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}", rgb & 255, (rgb >> 8) & 255, (rgb >> 16) & 255));
				}
			}
			if (document.fonts.Count > 1)
			{
				XmlElement fonts = Child(root, "Fonts");
				for (int i = 1; i < document.fonts.Count; i++)
				{
					XmlElement font = Child(fonts, "Font");
					font.SetAttribute("ID", i.ToString(CultureInfo.InvariantCulture));
					font.SetAttribute("Name", document.fonts[i]);
				}
			}
			WriteSheet(Child(root, "DocumentSheet"), document.documentSheet);

			XmlElement masters = Child(root, "Masters");
			foreach (Master master in document.masters)
			{
				XmlElement element = Child(masters, "Master");
				element.SetAttribute("ID", master.id.ToString(CultureInfo.InvariantCulture));
				element.SetAttribute("Name", master.name);
				element.SetAttribute("NameU", master.NameU);
				element.SetAttribute("BaseID", master.baseId ?? "");
				element.SetAttribute("UniqueID", master.uniqueId ?? "");
				element.SetAttribute("Prompt", master.prompt);
				element.SetAttribute("Hidden", master.hidden ? "1" : "0");
				element.SetAttribute("Type", master.masterType.ToString(CultureInfo.InvariantCulture));
				WriteSheet(Child(element, "PageSheet"), master.pageSheet);
			}

			XmlElement pages = Child(root, "Pages");
			foreach (Page page in document.pages)
			{
				XmlElement element = Child(pages, "Page");
				element.SetAttribute("ID", page.id.ToString(CultureInfo.InvariantCulture));
				element.SetAttribute("Name", page.name);
				element.SetAttribute("NameU", page.NameU);
				element.SetAttribute("Background", page.background ? "1" : "0");
				element.SetAttribute("BackPage", page.backPage == null ? "" : page.backPage.Name);
				element.SetAttribute("ThemeColors", page.themeColors == null ? "0" : page.themeColors.id.ToString(CultureInfo.InvariantCulture));
				element.SetAttribute("ThemeEffects", page.themeEffects == null ? "0" : page.themeEffects.id.ToString(CultureInfo.InvariantCulture));
				WriteSheet(Child(element, "PageSheet"), page.pageSheet);
			}

			string folder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path));
			if (!Directory.Exists(folder))
				Directory.CreateDirectory(folder);
			XmlWriterSettings settings = new XmlWriterSettings { Indent = true, IndentChars = "\t" };
			// Writes this XML format whatever the extension of path is, unlike Visio, whose SaveAs
			// chooses the file format (for example a binary .vsd or a .vsdx package) from the
			// extension.
			using (XmlWriter writer = XmlWriter.Create(path, settings))
				xml.Save(writer);
		}

		private static XmlElement Child(XmlElement parent, string name)
		{
			XmlElement child = parent.OwnerDocument.CreateElement(name);
			parent.AppendChild(child);
			return child;
		}

		private static void WriteSheet(XmlElement element, IVShape sheet)
		{
			if (sheet.sheetOwner != null)
				element.SetAttribute("NextID", sheet.nextId.ToString(CultureInfo.InvariantCulture));
			if (sheet.uniqueId != null)
				element.SetAttribute("UniqueID", sheet.uniqueId);
			WriteCells(element, sheet);
			if (sheet.children.Count > 0)
			{
				XmlElement shapes = Child(element, "Shapes");
				foreach (Shape shape in sheet.children)
					WriteShape(shapes, shape);
			}
			if (sheet.connectList.Count > 0)
			{
				XmlElement connects = Child(element, "Connects");
				foreach (Connect connect in sheet.connectList)
				{
					XmlElement item = Child(connects, "Connect");
					item.SetAttribute("FromSheet", connect.from.id.ToString(CultureInfo.InvariantCulture));
					item.SetAttribute("FromCell", connect.fromCell.Name);
					item.SetAttribute("FromPart", connect.FromPart.ToString(CultureInfo.InvariantCulture));
					item.SetAttribute("ToSheet", connect.to.id.ToString(CultureInfo.InvariantCulture));
					item.SetAttribute("ToCell", connect.toCell.Name);
					item.SetAttribute("ToPart", connect.toPart.ToString(CultureInfo.InvariantCulture));
				}
			}
		}

		private static void WriteShape(XmlElement parent, Shape shape)
		{
			XmlElement element = Child(parent, "Shape");
			element.SetAttribute("ID", shape.id.ToString(CultureInfo.InvariantCulture));
			element.SetAttribute("Type", shape.type == (short)VisShapeTypes.visTypeGroup ? "Group"
				: shape.type == (short)VisShapeTypes.visTypeForeignObject ? "Foreign" : "Shape");
			if (shape.oneD)
				element.SetAttribute("OneD", "1");
			if (shape.name != null)
			{
				element.SetAttribute("Name", shape.name);
				element.SetAttribute("NameU", shape.NameU);
			}
			if (shape.master != null)
				element.SetAttribute("Master", shape.master.id.ToString(CultureInfo.InvariantCulture));
			if (shape.uniqueId != null)
				element.SetAttribute("UniqueID", shape.uniqueId);
			if (shape.text.Length > 0)
				Child(element, "Text").InnerText = shape.text;
			if (shape.foreignData != null)
			{
				XmlElement foreign = Child(element, "ForeignData");
				foreign.SetAttribute("Type", shape.foreignType ?? "");
				foreign.InnerText = Convert.ToBase64String(shape.foreignData);
			}
			WriteCells(element, shape);
			if (shape.children.Count > 0)
			{
				XmlElement shapes = Child(element, "Shapes");
				foreach (Shape child in shape.children)
					WriteShape(shapes, child);
			}
		}

		private static void WriteCells(XmlElement element, IVShape sheet)
		{
			foreach (KeyValuePair<short, SheetSection> entry in sheet.sections)
			{
				SheetSection section = entry.Value;
				if (section.Index == CellNames.Object)
				{
					for (int row = 0; row < section.Rows.Count; row++)
						foreach (KeyValuePair<short, Cell> cell in section.Rows[row].Cells)
						{
							if (!cell.Value.local)
								continue;
							XmlElement item = Child(element, "Cell");
							string name = cell.Value.Name;
							if (CellNames.IsObjectCell(name))
								item.SetAttribute("N", name);
							else
							{
								item.SetAttribute("R", row.ToString(CultureInfo.InvariantCulture));
								item.SetAttribute("C", cell.Key.ToString(CultureInfo.InvariantCulture));
							}
							item.SetAttribute("F", cell.Value.formula);
						}
					continue;
				}
				XmlElement sectionElement = Child(element, "Section");
				sectionElement.SetAttribute("N", CellNames.SectionName(section.Index));
				foreach (SheetRow row in section.Rows)
				{
					XmlElement rowElement = Child(sectionElement, "Row");
					if (row.Name.Length > 0)
						rowElement.SetAttribute("N", row.Name);
					if (row.Tag != 0)
						rowElement.SetAttribute("T", row.Tag.ToString(CultureInfo.InvariantCulture));
					foreach (KeyValuePair<short, Cell> cell in row.Cells)
					{
						if (!cell.Value.local)
							continue;
						XmlElement item = Child(rowElement, "Cell");
						string column = CellNames.ColumnName(section.Index, row, cell.Key);
						if (column.StartsWith("Cell"))
							item.SetAttribute("C", cell.Key.ToString(CultureInfo.InvariantCulture));
						else
							item.SetAttribute("N", column);
						item.SetAttribute("F", cell.Value.formula);
					}
				}
			}
		}

		// ------------------------------------------------------------------ loading

		internal static Document Load(string path)
		{
			XmlDocument xml = new XmlDocument();
			try
			{
				// Only this XML format can be read, so a binary .vsd or a .vsdx package saved by
				// Visio is rejected here as not a drawing, template or stencil, while Visio opens
				// both.
				xml.Load(path);
			}
			catch (XmlException e)
			{
				throw new COMException("The file " + path + " is not a drawing, template or stencil: " + e.Message);
			}
			XmlElement root = xml.DocumentElement;
			if (root == null || root.Name != "VisioDocument")
				throw new COMException("The file " + path + " is not a drawing, template or stencil.");
			Document document = new Document();
			string type = Attribute(root, "Type", "Drawing");
			document.documentType = (short)(type == "Stencil" ? VisDocumentTypes.visTypeStencil
				: type == "Template" ? VisDocumentTypes.visTypeTemplate : VisDocumentTypes.visTypeDrawing);
			document.title = Attribute(root, "Title", "");
			document.subject = Attribute(root, "Subject", "");
			document.creator = Attribute(root, "Creator", "");
			document.manager = Attribute(root, "Manager", "");
			document.company = Attribute(root, "Company", "");
			document.category = Attribute(root, "Category", "");
			document.keywords = Attribute(root, "Keywords", "");
			document.description = Attribute(root, "Description", "");
			document.hyperlinkBase = Attribute(root, "HyperlinkBase", "");
			document.protection = short.Parse(Attribute(root, "Protection", "0"), CultureInfo.InvariantCulture);
			DateTime time;
			if (DateTime.TryParse(Attribute(root, "TimeCreated", ""), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out time))
				document.timeCreated = time;
			if (DateTime.TryParse(Attribute(root, "TimeSaved", ""), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out time))
				document.timeSaved = time;
			document.snapSettings = int.Parse(Attribute(root, "SnapSettings", "295"), CultureInfo.InvariantCulture);
			document.paperSize = int.Parse(Attribute(root, "PaperSize", "0"), CultureInfo.InvariantCulture);
			document.printLandscape = (short)(Attribute(root, "PrintLandscape", "0") == "1" ? -1 : 0);
			document.glueEnabled = Attribute(root, "GlueEnabled", "1") != "0";
			document.dynamicGridEnabled = Attribute(root, "DynamicGridEnabled", "1") != "0";

			foreach (XmlElement stencil in Elements(root, "Stencils", "Stencil"))
				document.stencilNames.Add(stencil.GetAttribute("Name"));
			foreach (XmlElement color in Elements(root, "Colors", "Color"))
			{
				string rgb = color.GetAttribute("RGB").TrimStart('#');
				int value = int.Parse(rgb, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
				document.colors.Entries.Add(((value >> 16) & 255) | (value & 0xFF00) | ((value & 255) << 16));
			}
			foreach (XmlElement font in Elements(root, "Fonts", "Font"))
				document.fonts.Add(font.GetAttribute("Name"));
			XmlElement documentSheet = root["DocumentSheet"];
			if (documentSheet != null)
				ReadCells(documentSheet, document.documentSheet);

			List<KeyValuePair<XmlElement, IVShape>> sheets = new List<KeyValuePair<XmlElement, IVShape>>();
			foreach (XmlElement element in Elements(root, "Masters", "Master"))
			{
				Master master = new Master();
				master.document = document;
				master.id = int.Parse(Attribute(element, "ID", document.nextMasterId.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
				document.nextMasterId = Math.Max(document.nextMasterId, master.id + 1);
				master.name = Attribute(element, "Name", "Master." + master.id);
				master.nameU = Attribute(element, "NameU", master.name);
				master.baseId = Attribute(element, "BaseID", Guid.NewGuid().ToString("B").ToUpperInvariant());
				master.uniqueId = Attribute(element, "UniqueID", Guid.NewGuid().ToString("B").ToUpperInvariant());
				master.prompt = Attribute(element, "Prompt", "");
				master.hidden = Attribute(element, "Hidden", "0") == "1";
				master.masterType = short.Parse(Attribute(element, "Type", "1"), CultureInfo.InvariantCulture);
				document.masters.Add(master);
				XmlElement sheet = element["PageSheet"];
				if (sheet != null)
					sheets.Add(new KeyValuePair<XmlElement, IVShape>(sheet, master.pageSheet));
			}
			Dictionary<Page, string> backPages = new Dictionary<Page, string>();
			foreach (XmlElement element in Elements(root, "Pages", "Page"))
			{
				Page page = new Page();
				page.document = document;
				page.id = int.Parse(Attribute(element, "ID", document.nextPageId.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
				document.nextPageId = Math.Max(document.nextPageId, page.id + 1);
				page.name = Attribute(element, "Name", "Page-" + (document.pages.Count + 1));
				page.nameU = Attribute(element, "NameU", page.name);
				page.background = Attribute(element, "Background", "0") == "1";
				page.themeColors = document.masters.Find(m => m.id.ToString(CultureInfo.InvariantCulture) == Attribute(element, "ThemeColors", "0"));
				page.themeEffects = document.masters.Find(m => m.id.ToString(CultureInfo.InvariantCulture) == Attribute(element, "ThemeEffects", "0"));
				string backPage = Attribute(element, "BackPage", "");
				if (backPage.Length > 0)
					backPages[page] = backPage;
				document.pages.Add(page);
				XmlElement sheet = element["PageSheet"];
				if (sheet != null)
					sheets.Add(new KeyValuePair<XmlElement, IVShape>(sheet, page.pageSheet));
			}
			foreach (KeyValuePair<Page, string> entry in backPages)
				entry.Key.backPage = document.pages.Find(p => p.name == entry.Value);
			foreach (KeyValuePair<XmlElement, IVShape> sheet in sheets)
				ReadSheet(sheet.Key, sheet.Value, document);
			return document;
		}

		private static IEnumerable<XmlElement> Elements(XmlElement parent, string listName, string itemName)
		{
			XmlElement list = parent[listName];
			if (list == null)
				yield break;
			foreach (XmlNode node in list.ChildNodes)
				if (node is XmlElement && node.Name == itemName)
					yield return (XmlElement)node;
		}

		private static string Attribute(XmlElement element, string name, string fallback)
		{
			return element.HasAttribute(name) ? element.GetAttribute(name) : fallback;
		}

		private static void ReadSheet(XmlElement element, IVShape sheet, Document document)
		{
			if (element.HasAttribute("UniqueID"))
				sheet.uniqueId = element.GetAttribute("UniqueID");
			ReadCells(element, sheet);
			XmlElement shapes = element["Shapes"];
			if (shapes != null)
			{
				foreach (XmlElement child in ChildElements(shapes, "Shape"))
					ReadShapeIds(child, sheet);
				foreach (XmlElement child in ChildElements(shapes, "Shape"))
					ReadShape(child, sheet, document);
			}
			int nextId = 1;
			foreach (Shape shape in sheet.AllShapes())
				nextId = Math.Max(nextId, shape.id + 1);
			sheet.nextId = Math.Max(nextId, int.Parse(Attribute(element, "NextID", "1"), CultureInfo.InvariantCulture));
			foreach (XmlElement item in Elements(element, "Connects", "Connect"))
			{
				Shape from = sheet.FindById(int.Parse(item.GetAttribute("FromSheet"), CultureInfo.InvariantCulture));
				Shape to = sheet.FindById(int.Parse(item.GetAttribute("ToSheet"), CultureInfo.InvariantCulture));
				if (from == null || to == null)
					throw new COMException("A connection names a shape that is not on the page.");
				Cell fromCell = from.FindCell(Attribute(item, "FromCell", "BeginX"), true);
				Cell toCell = to.FindCell(Attribute(item, "ToCell", "PinX"), true);
				sheet.connectList.Add(new Connect(from, fromCell, short.Parse(item.GetAttribute("FromPart"), CultureInfo.InvariantCulture),
					to, toCell, short.Parse(item.GetAttribute("ToPart"), CultureInfo.InvariantCulture)));
			}
		}

		private static IEnumerable<XmlElement> ChildElements(XmlElement parent, string name)
		{
			foreach (XmlNode node in parent.ChildNodes)
				if (node is XmlElement && node.Name == name)
					yield return (XmlElement)node;
		}

		/// <summary>Shapes given with an ID keep it; the others get the next free one (see ReadShape).</summary>
		private static void ReadShapeIds(XmlElement element, IVShape top)
		{
			int id;
			if (int.TryParse(element.GetAttribute("ID"), out id))
				top.TopSheet.nextId = Math.Max(top.TopSheet.nextId, id + 1);
			XmlElement shapes = element["Shapes"];
			if (shapes != null)
				foreach (XmlElement child in ChildElements(shapes, "Shape"))
					ReadShapeIds(child, top);
		}

		private static void ReadShape(XmlElement element, IVShape parent, Document document)
		{
			Shape shape = new Shape();
			int id;
			shape.id = int.TryParse(element.GetAttribute("ID"), out id) ? id : parent.NextShapeId();
			shape.parentShape = parent;
			parent.children.Add(shape);
			shape.type = (short)(Attribute(element, "Type", "Shape") == "Group" ? VisShapeTypes.visTypeGroup : VisShapeTypes.visTypeShape);
			shape.oneD = Attribute(element, "OneD", "0") == "1";
			if (element.HasAttribute("Name"))
			{
				shape.name = element.GetAttribute("Name");
				shape.nameU = Attribute(element, "NameU", shape.name);
			}
			if (element.HasAttribute("Master"))
			{
				string master = element.GetAttribute("Master");
				int masterId;
				shape.master = int.TryParse(master, out masterId)
					? document.masters.Find(m => m.id == masterId)
					: document.masters.Find(m => string.Equals(m.NameU, master, StringComparison.OrdinalIgnoreCase));
			}
			if (element.HasAttribute("UniqueID"))
				shape.uniqueId = element.GetAttribute("UniqueID");
			XmlElement text = element["Text"];
			if (text != null)
				shape.text = text.InnerText;
			XmlElement foreign = element["ForeignData"];
			if (foreign != null)
			{
				shape.foreignType = foreign.GetAttribute("Type");
				shape.foreignData = Convert.FromBase64String(foreign.InnerText);
				shape.type = (short)VisShapeTypes.visTypeForeignObject;
			}
			ReadCells(element, shape);
			XmlElement shapes = element["Shapes"];
			if (shapes != null)
			{
				if (shape.type != (short)VisShapeTypes.visTypeGroup)
					shape.type = (short)VisShapeTypes.visTypeGroup;
				foreach (XmlElement child in ChildElements(shapes, "Shape"))
					ReadShape(child, shape, document);
			}
		}

		private static void ReadCells(XmlElement element, IVShape sheet)
		{
			foreach (XmlNode node in element.ChildNodes)
			{
				XmlElement item = node as XmlElement;
				if (item == null)
					continue;
				if (item.Name == "Cell")
				{
					Cell cell;
					if (item.HasAttribute("N"))
					{
						short[] place = CellNames.ObjectPlace(item.GetAttribute("N"));
						if (place == null)
							throw new COMException("Unknown cell " + item.GetAttribute("N") + " in " + sheet.NameID);
						cell = sheet.CellAt(CellNames.Object, place[0], place[1], true);
					}
					else
						cell = sheet.CellAt(CellNames.Object, short.Parse(item.GetAttribute("R"), CultureInfo.InvariantCulture),
							short.Parse(item.GetAttribute("C"), CultureInfo.InvariantCulture), true);
					if (cell == null)
						throw new COMException("The cell " + item.OuterXml + " does not exist in " + sheet.NameID);
					Load(cell, item);
				}
				else if (item.Name == "Section")
				{
					short index = CellNames.SectionIndex(item.GetAttribute("N"));
					if (index < 0)
						throw new COMException("Unknown section " + item.GetAttribute("N") + " in " + sheet.NameID);
					SheetSection section = sheet.SectionFor(index);
					foreach (XmlElement rowElement in ChildElements(item, "Row"))
					{
						short tag = short.Parse(Attribute(rowElement, "T", "0"), CultureInfo.InvariantCulture);
						short row = sheet.AddRowInternal(index, (short)VisRowIndices.visRowLast, tag, rowElement.HasAttribute("N") ? rowElement.GetAttribute("N") : null);
						SheetRow sheetRow = section.Rows[row];
						foreach (XmlElement cellElement in ChildElements(rowElement, "Cell"))
						{
							short column = cellElement.HasAttribute("N")
								? CellNames.ColumnOf(index, sheetRow, cellElement.GetAttribute("N"))
								: short.Parse(cellElement.GetAttribute("C"), CultureInfo.InvariantCulture);
							if (column < 0)
								throw new COMException("Unknown cell " + cellElement.GetAttribute("N") + " in section " + item.GetAttribute("N"));
							Load(sheet.CellOf(section, sheetRow, column, true), cellElement);
						}
					}
				}
			}
		}

		private static void Load(Cell cell, XmlElement item)
		{
			string formula = item.GetAttribute("F").Trim();
			if (!FormulaEngine.IsValid(formula))
				throw new COMException("The formula " + formula + " cannot be read.");
			cell.formula = formula;
			cell.local = true;
		}
	}
}
