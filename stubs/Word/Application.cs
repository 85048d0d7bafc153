// Stand-in for Word's Application object (Microsoft.Office.Interop.Word: _Application, Application,
// ApplicationClass, Options, Documents, Window): a Word session without a screen that keeps its
// open documents in memory and reads and writes them as files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Interop.Word
{
	public class _Application
	{
		private readonly Documents documents;
		private readonly Options options = new Options();
		private bool visible;
		private bool quit;
		internal int NewDocumentCount;

		public _Application()
		{
			documents = new Documents((Application)this);
			Caption = "Microsoft Word";
		}

		public bool Visible
		{
			get { return visible; }
			set { CheckRunning(); visible = value; }
		}

		public string Caption { get; set; }

		/// <summary>Word 2007 file formats are the ones written (.docx/.dotx).</summary>
		public string Version { get { return "12.0"; } }

		public Options Options { get { CheckRunning(); return options; } }

		public Documents Documents { get { CheckRunning(); return documents; } }

		public Document ActiveDocument
		{
			get
			{
				CheckRunning();
				Document active = documents.Active;
				if (active == null)
				{
					throw new COMException("This command is not available because no document is open.");
				}
				return active;
			}
		}

		public Window ActiveWindow { get { return ActiveDocument.ActiveWindow; } }

		public event ApplicationEvents2_DocumentBeforeCloseEventHandler DocumentBeforeClose;

		public void Activate()
		{
			CheckRunning();
			visible = true;
		}

		/// <summary>Closes every open document (each may save, as SaveChanges says) and ends the session.</summary>
		public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
		{
			CheckRunning();
			foreach (Document doc in documents.Snapshot())
			{
				if (!doc.CloseDocument(SaveChanges))
				{
					return;
				}
			}
			quit = true;
		}

		/// <summary>Raises DocumentBeforeClose; true when no handler cancelled.</summary>
		internal bool RaiseBeforeClose(Document doc)
		{
			bool cancel = false;
			ApplicationEvents2_DocumentBeforeCloseEventHandler handler = DocumentBeforeClose;
			if (handler != null)
			{
				handler(doc, ref cancel);
			}
			return !cancel;
		}

		internal void CheckRunning()
		{
			if (quit)
			{
				throw new COMException("The Word application has quit.");
			}
		}

		internal static bool IsMissing(object o)
		{
			return o == null || o is Missing || o == Type.Missing;
		}

		internal static bool ToBool(object o, bool fallback)
		{
			if (IsMissing(o))
			{
				return fallback;
			}
			if (o is bool)
			{
				return (bool)o;
			}
			return Convert.ToInt32(o) != 0;
		}
	}

	public class Application : _Application
	{
	}

	public class ApplicationClass : Application
	{
	}

	public class Options
	{
		public bool CheckGrammarAsYouType { get; set; }
		public bool CheckSpellingAsYouType { get; set; }

		internal Options()
		{
			CheckGrammarAsYouType = true;
			CheckSpellingAsYouType = true;
		}
	}

	public class Documents : IEnumerable
	{
		private readonly Application application;
		private readonly List<Document> open = new List<Document>();

		internal Documents(Application application)
		{
			this.application = application;
		}

		public int Count { get { return open.Count; } }

		/// <summary>
		/// The active document here is the most recently added or opened one that is still open,
		/// while in Word it is the document whose window is active.
		/// </summary>
		internal Document Active { get { return open.Count == 0 ? null : open[open.Count - 1]; } }

		internal Document[] Snapshot()
		{
			return open.ToArray();
		}

		internal void Remove(Document doc)
		{
			open.Remove(doc);
		}

		public IEnumerator GetEnumerator()
		{
			return Snapshot().GetEnumerator();
		}

		/// <summary>A new document, a copy of the template's content when a template file is named.</summary>
		public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
		{
			application.CheckRunning();
			DocModel model;
			string template = _Application.IsMissing(Template) ? null : Convert.ToString(Template);
			if (!string.IsNullOrEmpty(template))
			{
				if (!File.Exists(template))
				{
					throw new COMException("This file could not be found. (" + template + ")");
				}
				model = WordFile.Load(template);
			}
			else
			{
				model = DocModel.CreateEmpty();
			}
			application.NewDocumentCount++;
			Document doc = new Document(application, model, null, false);
			doc.SetName("Document" + application.NewDocumentCount);
			doc.ActiveWindow.Visible = _Application.ToBool(Visible, true);
			open.Add(doc);
			return doc;
		}

		/// <summary>Opens a file (a document that is already open is returned as it is).</summary>
		public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
			ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
			ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible)
		{
			application.CheckRunning();
			string path = Convert.ToString(FileName);
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
			{
				throw new COMException("This file could not be found. (" + path + ")");
			}
			string full = Path.GetFullPath(path);
			// A match that is already open is returned as it is, whatever Revert says, while Word
			// reopens the file and drops unsaved changes when Revert is true.
			foreach (Document already in open)
			{
				if (string.Equals(already.FullName, full, StringComparison.OrdinalIgnoreCase))
				{
					return already;
				}
			}
			Document doc = new Document(application, WordFile.Load(full), full, _Application.ToBool(ReadOnly, false));
			doc.ActiveWindow.Visible = _Application.ToBool(Visible, true);
			open.Add(doc);
			return doc;
		}
	}

	public class Windows : IEnumerable
	{
		private readonly Window[] windows;

		internal Windows(params Window[] windows)
		{
			this.windows = windows;
		}

		public IEnumerator GetEnumerator()
		{
			return windows.GetEnumerator();
		}
	}

	public class Window
	{
		private readonly Document document;

		internal Window(Document document)
		{
			this.document = document;
		}

		public bool Visible { get; set; }

		/// <summary>Word shows the document's name in the title of its window.</summary>
		public string Caption { get { return document.Name; } }
	}
}
