// Stand-in for Word's Document object and its collections (Microsoft.Office.Interop.Word: _Document,
// Document, Bookmarks, Bookmark, Tables, Fields, Hyperlinks, StoryRanges, TablesOfContents/-Authorities/
// -Figures): one document kept in memory, saved and opened as a WordprocessingML file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Interop.Word
{
	public class _Document
	{
		internal readonly DocModel Model;
		private readonly Application application;
		private readonly Window window;
		private readonly bool readOnly;
		private string fullName;
		private string name;
		private bool hasFile;
		private int savedAt;

		internal _Document(Application application, DocModel model, string fullName, bool readOnly)
		{
			this.application = application;
			Model = model;
			this.readOnly = readOnly;
			window = new Window((Document)this);
			if (fullName != null)
			{
				SetPath(fullName);
			}
			savedAt = model.Changes;
		}

		internal void SetName(string newName)
		{
			name = newName;
			fullName = newName;
		}

		private void SetPath(string path)
		{
			fullName = Path.GetFullPath(path);
			name = Path.GetFileName(fullName);
			hasFile = true;
		}

		public Application Application { get { return application; } }

		public string Name { get { return name; } }

		public string FullName { get { return fullName; } }

		/// <summary>True while nothing changed since the document was opened or last saved.</summary>
		public bool Saved
		{
			get { return savedAt == Model.Changes; }
			set { savedAt = value ? Model.Changes : Model.Changes - 1; }
		}

		internal Window ActiveWindow { get { return window; } }

		public Windows Windows { get { return new Windows(window); } }

		/// <summary>The whole main story, final paragraph mark included.</summary>
		public Range Content { get { return new Range((Document)this, 0, Model.Length); } }

		public Range Range(ref object Start, ref object End)
		{
			int s = _Application.IsMissing(Start) ? 0 : Convert.ToInt32(Start);
			int e = _Application.IsMissing(End) ? Model.Length : Convert.ToInt32(End);
			if (s < 0 || e < 0 || s > Model.Length || e > Model.Length)
			{
				throw new COMException("Value out of range");
			}
			return new Range((Document)this, Math.Min(s, e), Math.Max(s, e));
		}

		public StoryRanges StoryRanges { get { return new StoryRanges((Document)this); } }

		public Bookmarks Bookmarks { get { return new Bookmarks((Document)this); } }

		public Tables Tables { get { return new Tables((Document)this, 0, Model.Length); } }

		public Fields Fields { get { return new Fields(); } }

		public Hyperlinks Hyperlinks { get { return new Hyperlinks((Document)this); } }

		/// <summary>Tables of contents are read as their text, so a document holds none of its own.</summary>
		public TablesOfContents TablesOfContents { get { return new TablesOfContents(); } }

		public TablesOfAuthorities TablesOfAuthorities { get { return new TablesOfAuthorities(); } }

		public TablesOfFigures TablesOfFigures { get { return new TablesOfFigures(); } }

		public void Save()
		{
			// Word asks for a file name with its Save As dialog when the document has never been
			// saved, while this stub throws instead.
			if (readOnly || !hasFile)
			{
				throw new COMException("The document " + name + " has no file to save to (read-only or never saved).");
			}
			WordFile.Save(Model, fullName);
			savedAt = Model.Changes;
		}

		public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
			ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts,
			ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter)
		{
			SaveAs(FileName, FileFormat, LockComments, Password, AddToRecentFiles, WritePassword, ReadOnlyRecommended,
				EmbedTrueTypeFonts, SaveNativePictureFormat, SaveFormsData, SaveAsAOCELetter);
		}

		/// <summary>Writes the document to the file and makes that file the document's own.</summary>
		public void SaveAs(object FileName, object FileFormat, object LockComments, object Password,
			object AddToRecentFiles, object WritePassword, object ReadOnlyRecommended, object EmbedTrueTypeFonts,
			object SaveNativePictureFormat, object SaveFormsData, object SaveAsAOCELetter)
		{
			string path = _Application.IsMissing(FileName) ? fullName : Convert.ToString(FileName);
			// FileFormat and the other options are ignored, so the file is written the same way
			// for any format, while Word writes the format that FileFormat names, such as RTF or
			// PDF.
			WordFile.Save(Model, path);
			SetPath(path);
			savedAt = Model.Changes;
		}

		/// <summary>Closes the document; SaveChanges true (or wdSaveChanges) saves it first.</summary>
		public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
		{
			CloseDocument(SaveChanges);
		}

		internal bool CloseDocument(object saveChanges)
		{
			if (!application.RaiseBeforeClose((Document)this))
			{
				return false;
			}
			// Word prompts the user when SaveChanges is missing or is wdPromptToSaveChanges (-2),
			// while here a missing value discards the changes and -2 saves them without asking.
			if (_Application.ToBool(saveChanges, false) && !Saved)
			{
				Save();
			}
			application.Documents.Remove((Document)this);
			return true;
		}
	}

	public class Document : _Document
	{
		internal Document(Application application, DocModel model, string fullName, bool readOnly)
			: base(application, model, fullName, readOnly)
		{
		}
	}

	public class StoryRanges : IEnumerable
	{
		private readonly Document document;

		internal StoryRanges(Document document)
		{
			this.document = document;
		}

		/// <summary>The document keeps its main text story only.</summary>
		public Range Item(WdStoryType Index)
		{
			// Word also returns footnote, header, comment and other stories that exist, while here
			// any story but the main one throws.
			if (Index != WdStoryType.wdMainTextStory)
			{
				throw new COMException("The requested member of the collection does not exist.");
			}
			return document.Content;
		}

		public IEnumerator GetEnumerator()
		{
			return new Range[] { document.Content }.GetEnumerator();
		}
	}

	public class Bookmarks : IEnumerable
	{
		private readonly Document document;

		internal Bookmarks(Document document)
		{
			this.document = document;
		}

		/// <summary>Marks the range under the name; an existing bookmark of that name moves there.</summary>
		public Bookmark Add(string Name, ref object Range)
		{
			Range range = Range as Range;
			if (range == null)
			{
				throw new COMException("Bookmark " + Name + " needs a range.");
			}
			BookmarkModel model = document.Model.Bookmarks.Find(b => b.Name == Name);
			if (model == null)
			{
				model = new BookmarkModel { Name = Name };
				document.Model.Bookmarks.Add(model);
			}
			model.Start = range.Start;
			model.End = range.End;
			return new Bookmark(document, model);
		}

		public IEnumerator GetEnumerator()
		{
			List<Bookmark> list = new List<Bookmark>();
			foreach (BookmarkModel model in document.Model.Bookmarks)
			{
				list.Add(new Bookmark(document, model));
			}
			return list.GetEnumerator();
		}
	}

	public class Bookmark
	{
		private readonly Document document;
		private readonly BookmarkModel model;

		internal Bookmark(Document document, BookmarkModel model)
		{
			this.document = document;
			this.model = model;
		}

		public string Name { get { return model.Name; } }

		public Range Range
		{
			get
			{
				CheckExists();
				return new Range(document, model.Start, model.End);
			}
		}

		public void Delete()
		{
			CheckExists();
			document.Model.Bookmarks.Remove(model);
		}

		private void CheckExists()
		{
			if (!document.Model.Bookmarks.Contains(model))
			{
				throw new COMException("The object has been deleted.");
			}
		}
	}

	public class Fields
	{
		internal Fields()
		{
		}

		/// <summary>Fields are read as their results, so there is nothing left to update; 0 means no error.</summary>
		public int Update()
		{
			// Word's Fields.Update recalculates each field and returns the index of the first one
			// that fails, or 0 only when none does, while here nothing is updated.
			return 0;
		}
	}

	public class Hyperlinks
	{
		private readonly Document document;

		internal Hyperlinks(Document document)
		{
			this.document = document;
		}

		/// <summary>Makes the anchor's text a link to Address (with TextToDisplay inserted when the anchor is empty).</summary>
		public Hyperlink Add(object Anchor, ref object Address, ref object SubAddress, ref object ScreenTip, ref object TextToDisplay, ref object Target)
		{
			Range range = Anchor as Range;
			if (range == null)
			{
				throw new COMException("The anchor of a hyperlink must be a range.");
			}
			string address = _Application.IsMissing(Address) ? "" : Convert.ToString(Address);
			if (!_Application.IsMissing(SubAddress) && Convert.ToString(SubAddress) != "")
			{
				address += "#" + Convert.ToString(SubAddress);
			}
			// TextToDisplay is used here only when the anchor is empty, while Word replaces the
			// anchor's text with it whenever it is given.
			if (range.Start == range.End)
			{
				range.Text = _Application.IsMissing(TextToDisplay) ? address : Convert.ToString(TextToDisplay);
			}
			range.SetFormat(f => f.Hyperlink = address);
			return new Hyperlink(address);
		}
	}

	public class Hyperlink
	{
		internal Hyperlink(string address)
		{
			Address = address;
		}

		public string Address { get; private set; }
	}

	public class TableOfContents
	{
		public void Update()
		{
		}
	}

	public class TableOfAuthorities
	{
		public void Update()
		{
		}
	}

	public class TableOfFigures
	{
		public void Update()
		{
		}
	}

	public class TablesOfContents : IEnumerable
	{
		public IEnumerator GetEnumerator()
		{
			return new TableOfContents[0].GetEnumerator();
		}
	}

	public class TablesOfAuthorities : IEnumerable
	{
		public IEnumerator GetEnumerator()
		{
			return new TableOfAuthorities[0].GetEnumerator();
		}
	}

	public class TablesOfFigures : IEnumerable
	{
		public IEnumerator GetEnumerator()
		{
			return new TableOfFigures[0].GetEnumerator();
		}
	}
}
