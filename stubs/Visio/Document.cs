// Stand-in for the Visio document (Microsoft.Office.Interop.Visio IVDocument/Document,
// IVDocuments/Documents, Colors/Color): a drawing, template or stencil with its pages, masters,
// document sheet, properties and color palette. Documents are created from templates, opened,
// saved and closed as XML files of this stand-in's own format (see DocumentStore), and raise the
// Application's document events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Visio
{
	public class IVDocument
	{
		internal Application application;
		internal readonly List<Page> pages = new List<Page>();
		internal readonly List<Master> masters = new List<Master>();
		internal readonly Shape documentSheet;
		internal readonly ColorTable colors = new ColorTable();
		internal readonly List<string> fonts = new List<string> { "Arial" };
		internal readonly List<string> stencilNames = new List<string>();
		internal string name = "";
		internal string fullName = "";
		internal string templateName = "";
		internal short documentType = (short)VisDocumentTypes.visTypeDrawing;
		internal bool saved = true;
		internal bool readOnly;
		internal bool hidden;
		internal bool closed;
		internal int nextPageId;
		internal int nextMasterId = 2;
		internal short protection;
		internal DateTime timeCreated = DateTime.Now;
		internal DateTime timeSaved = DateTime.MinValue;
		internal DateTime timeEdited = DateTime.Now;
		internal string title = "", subject = "", creator = "", manager = "", company = "", category = "",
			keywords = "", description = "", hyperlinkBase = "";
		internal int snapSettings = 295;
		internal int paperSize;
		internal short printLandscape;
		internal bool glueEnabled = true;
		internal bool dynamicGridEnabled = true;

		internal IVDocument()
		{
			documentSheet = new Shape();
			documentSheet.sheetOwner = this;
			documentSheet.type = (short)VisShapeTypes.visTypeDoc;
			documentSheet.name = documentSheet.nameU = "TheDoc";
		}

		public Application Application
		{
			get { return application; }
		}

		/// <summary>The file name (Drawing1 until the document is saved).</summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>The path and file name (the name alone until the document is saved).</summary>
		public string FullName
		{
			get { return fullName; }
		}

		/// <summary>The folder of the file with a separator at the end, or "" before the first save.</summary>
		public string Path
		{
			get
			{
				string folder = System.IO.Path.GetDirectoryName(fullName);
				return string.IsNullOrEmpty(folder) ? "" : folder + System.IO.Path.DirectorySeparatorChar;
			}
		}

		public string Template
		{
			get { return templateName; }
		}

		public short Type
		{
			get { return documentType; }
		}

		public int ID
		{
			// This stub derives ID from the document's position in the open list, so it shifts
			// when an earlier document closes, unlike Visio, where a document keeps its ID while
			// it is open.
			get { return application == null ? 0 : application.documents.IndexOf((Document)this) + 1; }
		}

		public short Index
		{
			get { return (short)ID; }
		}

		public Pages Pages
		{
			get { return new Pages((Document)this); }
		}

		public Masters Masters
		{
			get { return new Masters((Document)this); }
		}

		/// <summary>The ShapeSheet of the document (its User and Prop rows).</summary>
		public Shape DocumentSheet
		{
			get { return documentSheet; }
		}

		public Colors Colors
		{
			get { return new Colors(colors); }
		}

		/// <summary>True when nothing changed since the document was opened or last saved.</summary>
		public bool Saved
		{
			get { return saved; }
			set { saved = value; }
		}

		public short ReadOnly
		{
			get { return (short)(readOnly ? -1 : 0); }
		}

		public string Title { get { return title; } set { title = value ?? ""; } }
		public string Subject { get { return subject; } set { subject = value ?? ""; } }
		public string Creator { get { return creator; } set { creator = value ?? ""; } }
		public string Manager { get { return manager; } set { manager = value ?? ""; } }
		public string Company { get { return company; } set { company = value ?? ""; } }
		public string Category { get { return category; } set { category = value ?? ""; } }
		public string Keywords { get { return keywords; } set { keywords = value ?? ""; } }
		public string Description { get { return description; } set { description = value ?? ""; } }
		public string HyperlinkBase { get { return hyperlinkBase; } set { hyperlinkBase = value ?? ""; } }

		public DateTime TimeCreated
		{
			get { return timeCreated; }
		}

		public DateTime TimeEdited
		{
			get { return timeEdited; }
		}

		/// <summary>The snap settings (a sum of visSnapTo flags).</summary>
		public VisSnapSettings SnapSettings
		{
			get { return (VisSnapSettings)snapSettings; }
			set { snapSettings = (int)value; }
		}

		public VisPaperSizes PaperSize
		{
			get { return (VisPaperSizes)paperSize; }
			set { paperSize = (int)value; }
		}

		/// <summary>-1 when the drawing prints in landscape.</summary>
		public short PrintLandscape
		{
			get { return printLandscape; }
			set { printLandscape = value; }
		}

		/// <summary>The fonts of the document, by ID (0: Arial) or name.</summary>
		public Fonts Fonts
		{
			get { return new Fonts(this); }
		}

		public bool GlueEnabled
		{
			get { return glueEnabled; }
			set { glueEnabled = value; }
		}

		public bool DynamicGridEnabled
		{
			get { return dynamicGridEnabled; }
			set { dynamicGridEnabled = value; }
		}

		/// <summary>The document's protection (VisProtection flags); the password is not checked.</summary>
		public VisProtection get_Protection(string bstrPassword)
		{
			return (VisProtection)protection;
		}

		public void set_Protection(string bstrPassword, VisProtection lProtection)
		{
			protection = (short)lProtection;
		}

		/// <summary>Saves the document to its file.</summary>
		public void Save()
		{
			if (string.IsNullOrEmpty(System.IO.Path.GetDirectoryName(fullName)))
				throw new COMException("The document has not been saved before; use SaveAs.");
			if (readOnly)
				throw new COMException("The document is read-only.");
			if (application != null)
				application.OnBeforeDocumentSave((Document)this);
			Write(fullName);
			if (application != null)
				application.OnDocumentSaved((Document)this);
		}

		public short SaveAs(string FileName)
		{
			return SaveAsEx(FileName, 0);
		}

		/// <summary>Saves the document under a new name (visSaveAsRO: read-only afterwards).</summary>
		public short SaveAsEx(string NewFileName, short SaveFlags)
		{
			string path = DocumentStore.LocalPath(NewFileName);
			if (application != null)
				application.OnBeforeDocumentSaveAs((Document)this);
			string extension = System.IO.Path.GetExtension(path).ToLowerInvariant();
			if (extension == ".vst" || extension == ".vtx")
				documentType = (short)VisDocumentTypes.visTypeTemplate;
			else if (extension == ".vss" || extension == ".vsx")
				documentType = (short)VisDocumentTypes.visTypeStencil;
			else if (extension == ".vsd" || extension == ".vdx")
				documentType = (short)VisDocumentTypes.visTypeDrawing;
			fullName = System.IO.Path.GetFullPath(path);
			name = System.IO.Path.GetFileName(fullName);
			readOnly = (SaveFlags & (short)VisSaveAsArgs.visSaveAsRO) != 0;
			Write(fullName);
			if (application != null)
				application.OnDocumentSavedAs((Document)this);
			return 0;
		}

		/// <summary>Closes the document and its windows.</summary>
		public void Close()
		{
			if (closed)
				return;
			if (application != null)
				application.CloseDocument((Document)this);
			closed = true;
		}

		private void Write(string path)
		{
			timeSaved = DateTime.Now;
			DocumentStore.Save((Document)this, path);
			saved = true;
		}

		internal Page NewPage(string pageName)
		{
			Page page = new Page();
			page.document = (Document)this;
			page.id = nextPageId++;
			if (pageName == null)
			{
				int number = pages.Count + 1;
				do
				{
					pageName = "Page-" + number++;
				}
				while (pages.Exists(p => string.Equals(p.name, pageName, StringComparison.OrdinalIgnoreCase)));
			}
			page.name = page.nameU = pageName;
			pages.Add(page);
			saved = false;
			return page;
		}

		internal Master NewMaster(string masterName)
		{
			Master master = new Master();
			master.document = (Document)this;
			master.id = nextMasterId++;
			master.baseId = Guid.NewGuid().ToString("B").ToUpperInvariant();
			master.uniqueId = Guid.NewGuid().ToString("B").ToUpperInvariant();
			string baseName = masterName ?? "Master";
			string newName = masterName ?? "Master." + master.id;
			int number = 2;
			while (masters.Exists(m => string.Equals(m.name, newName, StringComparison.OrdinalIgnoreCase)))
				newName = baseName + "." + number++;
			master.name = master.nameU = newName;
			masters.Add(master);
			saved = false;
			return master;
		}

		internal ColorTable ColorsInternal
		{
			get { return colors; }
		}

		internal int FontId(string fontName)
		{
			int index = fonts.FindIndex(f => string.Equals(f, fontName, StringComparison.OrdinalIgnoreCase));
			if (index < 0)
			{
				fonts.Add(fontName);
				index = fonts.Count - 1;
			}
			return index;
		}
	}

	public class Document : IVDocument
	{
		internal Document()
		{
		}
	}

	/// <summary>The open documents of an application (1-based, or by name).</summary>
	public class IVDocuments : IEnumerable
	{
		internal readonly Application application;

		internal IVDocuments(Application application)
		{
			this.application = application;
		}

		public Application Application
		{
			get { return application; }
		}

		public short Count
		{
			get { return (short)application.documents.Count; }
		}

		[IndexerName("DocumentItem")]
		public Document this[object Index]
		{
			get { return get_Item(Index); }
		}

		public Document get_Item(object Index)
		{
			if (Index is string)
			{
				string wanted = (string)Index;
				foreach (Document document in application.documents)
					if (string.Equals(document.Name, wanted, StringComparison.OrdinalIgnoreCase)
						|| string.Equals(document.FullName, DocumentStore.LocalPath(wanted), StringComparison.OrdinalIgnoreCase))
						return document;
				throw new COMException("Object name not found.");
			}
			int position = Convert.ToInt32(Index);
			if (position < 1 || position > application.documents.Count)
				throw new COMException("Invalid document index.");
			return application.documents[position - 1];
		}

		/// <summary>
		/// Creates a document: from a template or stencil file (searched in the template and stencil
		/// paths too), or an empty drawing for "".
		/// </summary>
		public Document Add(string FileName)
		{
			return application.AddDocument(FileName ?? "");
		}

		public Document Open(string FileName)
		{
			return OpenEx(FileName, 0);
		}

		/// <summary>Opens a file (visOpenCopy: as a new untitled copy, visOpenRO: read-only, visOpenHidden: without a window).</summary>
		public Document OpenEx(string FileName, short Flags)
		{
			return application.OpenDocument(FileName, Flags);
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Document>(application.documents).GetEnumerator();
		}
	}

	public class Documents : IVDocuments
	{
		internal Documents(Application application)
			: base(application)
		{
		}
	}

	/// <summary>A font of a document.</summary>
	public class IVFont
	{
		internal readonly IVDocument document;
		internal readonly int id;

		internal IVFont(IVDocument document, int id)
		{
			this.document = document;
			this.id = id;
		}

		public short ID
		{
			get { return (short)id; }
		}

		public string Name
		{
			get { return document.fonts[id]; }
		}
	}

	public class Font : IVFont
	{
		internal Font(IVDocument document, int id)
			: base(document, id)
		{
		}
	}

	/// <summary>The fonts of a document: Fonts[name] or Fonts[ID].</summary>
	public class Fonts : IEnumerable
	{
		private readonly IVDocument document;

		internal Fonts(IVDocument document)
		{
			this.document = document;
		}

		public short Count
		{
			get { return (short)document.fonts.Count; }
		}

		[IndexerName("FontItem")]
		public Font this[object NameOrIndex]
		{
			get
			{
				if (NameOrIndex is string)
				{
					int index = document.fonts.FindIndex(f => string.Equals(f, (string)NameOrIndex, StringComparison.OrdinalIgnoreCase));
					if (index < 0)
						throw new COMException("Object name not found.");
					return new Font(document, index);
				}
				int id = Convert.ToInt32(NameOrIndex);
				if (id < 0 || id >= document.fonts.Count)
					throw new COMException("Invalid font identifier.");
				return new Font(document, id);
			}
		}

		public IEnumerator GetEnumerator()
		{
			List<Font> items = new List<Font>();
			for (int i = 0; i < document.fonts.Count; i++)
				items.Add(new Font(document, i));
			return items.GetEnumerator();
		}
	}

	/// <summary>The color palette of a document: the standard colors and those the document added.</summary>
	internal class ColorTable
	{
		internal readonly List<int> Entries = new List<int>();

		public ColorTable()
		{
			int[][] standard =
			{
				new[] { 0, 0, 0 }, new[] { 255, 255, 255 }, new[] { 255, 0, 0 }, new[] { 0, 255, 0 },
				new[] { 0, 0, 255 }, new[] { 255, 255, 0 }, new[] { 255, 0, 255 }, new[] { 0, 255, 255 },
				new[] { 128, 0, 0 }, new[] { 0, 128, 0 }, new[] { 0, 0, 128 }, new[] { 128, 128, 0 },
				new[] { 128, 0, 128 }, new[] { 0, 128, 128 }, new[] { 192, 192, 192 }, new[] { 128, 128, 128 }
			};
			foreach (int[] color in standard)
				Entries.Add(color[0] | (color[1] << 8) | (color[2] << 16));
		}

		/// <summary>The index of the color (r | g &lt;&lt; 8 | b &lt;&lt; 16), added when new.</summary>
		public int IndexOf(int rgb)
		{
			int index = Entries.IndexOf(rgb);
			if (index < 0)
			{
				Entries.Add(rgb);
				index = Entries.Count - 1;
			}
			return index;
		}
	}

	/// <summary>A color of the palette.</summary>
	public class Color
	{
		private readonly ColorTable table;
		private readonly int index;

		internal Color(ColorTable table, int index)
		{
			this.table = table;
			this.index = index;
		}

		public short Red
		{
			get { return (short)(table.Entries[index] & 255); }
			set { table.Entries[index] = (table.Entries[index] & ~255) | (value & 255); }
		}

		public short Green
		{
			get { return (short)((table.Entries[index] >> 8) & 255); }
			set { table.Entries[index] = (table.Entries[index] & ~(255 << 8)) | ((value & 255) << 8); }
		}

		public short Blue
		{
			get { return (short)((table.Entries[index] >> 16) & 255); }
			set { table.Entries[index] = (table.Entries[index] & ~(255 << 16)) | ((value & 255) << 16); }
		}

		public int Index
		{
			get { return index; }
		}
	}

	/// <summary>The palette of a document, 0-based as Visio's color indices.</summary>
	public class Colors : IEnumerable
	{
		private readonly ColorTable table;

		internal Colors(ColorTable table)
		{
			this.table = table;
		}

		public short Count
		{
			get { return (short)table.Entries.Count; }
		}

		[IndexerName("ColorItem")]
		public Color this[int Index]
		{
			get { return get_Item(Index); }
		}

		public Color get_Item(int Index)
		{
			if (Index < 0 || Index >= table.Entries.Count)
				throw new COMException("Invalid color index.");
			return new Color(table, Index);
		}

		public IEnumerator GetEnumerator()
		{
			List<Color> items = new List<Color>();
			for (int i = 0; i < table.Entries.Count; i++)
				items.Add(new Color(table, i));
			return items.GetEnumerator();
		}
	}
}
