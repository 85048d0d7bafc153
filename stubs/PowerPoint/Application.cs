// Stand-in for PowerPoint's Application, Presentations, Presentation, Slide and PageSetup objects and
// its application event interface (Microsoft.Office.Interop.PowerPoint): a PowerPoint session without
// a screen that keeps its presentations in memory, reads and writes them as PresentationML (.pptx)
// files, and calls the event sinks advised on its connection point (by dispatch id) as PowerPoint does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Office.Core;
using StandIn.Drawing;

namespace Interop.PowerPoint
{
	public enum PpSaveAsFileType
	{
		ppSaveAsPresentation = 1,
		ppSaveAsDefault = 11,
		ppSaveAsOpenXMLPresentation = 24
	}

	public enum PpParagraphAlignment
	{
		ppAlignLeft = 1,
		ppAlignCenter = 2,
		ppAlignRight = 3,
		ppAlignJustify = 4,
		ppAlignDistribute = 5
	}

	/// <summary>PowerPoint's application events, called on the advised sinks by dispatch id.</summary>
	[Guid("914934C2-5A91-11CF-8700-00AA0060263B")]
	public interface EApplication
	{
		[DispId(2004)]
		void PresentationClose(Presentation Pres);

		[DispId(2007)]
		void NewPresentation(Presentation Pres);
	}

	public class Application : IConnectionPointContainer
	{
		internal const int PresentationCloseId = 2004;
		internal const int NewPresentationId = 2007;

		private readonly Presentations presentations;
		private readonly EventConnectionPoint events;
		private bool quit;
		private MsoTriState visible = MsoTriState.msoFalse;
		internal int NewPresentationCount;

		public Application()
		{
			presentations = new Presentations(this);
			events = new EventConnectionPoint(this);
		}

		public MsoTriState Visible
		{
			get { return visible; }
			set { CheckRunning(); visible = value; }
		}

		/// <summary>PowerPoint 2007 file formats are the ones written (.pptx).</summary>
		public string Version { get { return "12.0"; } }

		public Presentations Presentations { get { CheckRunning(); return presentations; } }

		/// <summary>Closes every presentation without saving and ends the session.</summary>
		public void Quit()
		{
			if (quit) return;
			foreach (Presentation p in presentations.Snapshot())
			{
				p.Close();
			}
			quit = true;
		}

		internal void CheckRunning()
		{
			if (quit) throw new COMException("The PowerPoint application has quit.");
		}

		internal void Raise(int dispId, params object[] args)
		{
			events.Raise(dispId, args);
		}

		public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
		{
			// This stub throws E_NOTIMPL, while PowerPoint's application returns an enumerator of
			// its connection points.
			throw new COMException("Not implemented", unchecked((int)0x80004001));
		}

		public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
		{
			if (riid != typeof(EApplication).GUID)
			{
				throw new COMException("No connection point for this interface.", unchecked((int)0x80040200));
			}
			ppCP = events;
		}
	}

	public class ApplicationClass : Application
	{
	}

	/// <summary>The connection point of the application events: advised sinks get each event's method by its dispatch id.</summary>
	internal sealed class EventConnectionPoint : IConnectionPoint
	{
		private readonly Application application;
		private readonly Dictionary<int, object> sinks = new Dictionary<int, object>();
		private int nextCookie = 1;

		public EventConnectionPoint(Application application)
		{
			this.application = application;
		}

		public void Advise(object pUnkSink, out int pdwCookie)
		{
			pdwCookie = nextCookie++;
			sinks[pdwCookie] = pUnkSink;
		}

		public void Unadvise(int dwCookie)
		{
			if (!sinks.Remove(dwCookie)) throw new COMException("Unknown cookie.", unchecked((int)0x80040200));
		}

		public void GetConnectionInterface(out Guid pIID)
		{
			pIID = typeof(EApplication).GUID;
		}

		public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
		{
			ppCPC = application;
		}

		public void EnumConnections(out IEnumConnections ppEnum)
		{
			// This stub throws E_NOTIMPL, while a COM connection point returns an enumerator of
			// its connections.
			throw new COMException("Not implemented", unchecked((int)0x80004001));
		}

		public void Raise(int dispId, object[] args)
		{
			foreach (object sink in new List<object>(sinks.Values))
			{
				// Sinks are reached by reflection over methods that carry a DispIdAttribute and
				// take the same number of arguments, not through IDispatch as COM does, so a sink
				// without such attributes gets no events, and an exception from a handler comes
				// back wrapped in TargetInvocationException.
				foreach (MethodInfo method in sink.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					DispIdAttribute id = (DispIdAttribute)Attribute.GetCustomAttribute(method, typeof(DispIdAttribute));
					if (id != null && id.Value == dispId && method.GetParameters().Length == args.Length)
					{
						method.Invoke(sink, args);
					}
				}
			}
		}
	}

	public class Presentations : IEnumerable
	{
		private readonly Application application;
		private readonly List<Presentation> open = new List<Presentation>();

		internal Presentations(Application application)
		{
			this.application = application;
		}

		public int Count { get { return open.Count; } }

		internal Presentation[] Snapshot() { return open.ToArray(); }

		internal void Remove(Presentation p) { open.Remove(p); }

		public IEnumerator GetEnumerator() { return Snapshot().GetEnumerator(); }

		/// <summary>A new presentation without slides.</summary>
		public Presentation Add(MsoTriState WithWindow)
		{
			// WithWindow is ignored in this stub, while PowerPoint opens a document window when it
			// is msoTrue.
			application.CheckRunning();
			Presentation p = new Presentation(application, ShowModel.CreateBlank(), null);
			p.SetName(NextName());
			open.Add(p);
			application.Raise(Application.NewPresentationId, p);
			return p;
		}

		/// <summary>Opens a presentation file; Untitled opens it as a new, unnamed copy.</summary>
		public Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow)
		{
			application.CheckRunning();
			if (string.IsNullOrEmpty(FileName) || !File.Exists(FileName)) throw new COMException("PowerPoint can't open " + FileName + ": file not found.");
			string full = Path.GetFullPath(FileName);
			Presentation p;
			if (Untitled == MsoTriState.msoTrue)
			{
				p = new Presentation(application, PowerPointFile.Load(full), null);
				p.SetName(NextName());
			}
			else
			{
				p = new Presentation(application, PowerPointFile.Load(full), full);
			}
			// ReadOnly and WithWindow are ignored and no event is raised, unlike PowerPoint, which
			// raises PresentationOpen when it opens a file.
			open.Add(p);
			return p;
		}

		private string NextName()
		{
			application.NewPresentationCount++;
			return "Presentation" + application.NewPresentationCount;
		}
	}

	public class Presentation
	{
		private readonly Application application;
		internal readonly ShowModel Model;
		private string fullName;
		private string name;
		private int savedAt;

		internal Presentation(Application application, ShowModel model, string path)
		{
			this.application = application;
			Model = model;
			if (path != null)
			{
				fullName = path;
				name = Path.GetFileName(path);
			}
			savedAt = model.Changes;
		}

		internal void SetName(string newName)
		{
			name = newName;
			fullName = newName;
		}

		public Application Application { get { return application; } }

		public string Name { get { return name; } }

		public string FullName { get { return fullName; } }

		public MsoTriState Saved
		{
			get { return savedAt == Model.Changes ? MsoTriState.msoTrue : MsoTriState.msoFalse; }
			set { savedAt = value == MsoTriState.msoFalse ? Model.Changes - 1 : Model.Changes; }
		}

		public Slides Slides { get { return new Slides(this); } }

		public PageSetup PageSetup { get { return new PageSetup(Model); } }

		/// <summary>Writes the presentation and makes that file its own.</summary>
		public void SaveAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts)
		{
			// FileFormat and EmbedTrueTypeFonts are not passed on, while PowerPoint uses them to
			// choose the file format and to embed fonts.
			PowerPointFile.Save(Model, FileName);
			fullName = Path.GetFullPath(FileName);
			name = Path.GetFileName(fullName);
			savedAt = Model.Changes;
		}

		/// <summary>Writes a copy; the presentation keeps its own file and state.</summary>
		public void SaveCopyAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts)
		{
			PowerPointFile.Save(Model, FileName);
		}

		/// <summary>Closes the presentation (unsaved changes are dropped) after telling the event sinks.</summary>
		public void Close()
		{
			application.Raise(Application.PresentationCloseId, this);
			application.Presentations.Remove(this);
		}
	}

	public class Slides : IEnumerable
	{
		private readonly Presentation presentation;

		internal Slides(Presentation presentation)
		{
			this.presentation = presentation;
		}

		public int Count { get { return presentation.Model.Slides.Count; } }

		public IEnumerator GetEnumerator()
		{
			List<Slide> list = new List<Slide>();
			foreach (SlideModel s in presentation.Model.Slides) list.Add(new Slide(presentation, s));
			return list.GetEnumerator();
		}
	}

	public class Slide
	{
		private readonly Presentation presentation;
		internal readonly SlideModel Model;

		internal Slide(Presentation presentation, SlideModel model)
		{
			this.presentation = presentation;
			Model = model;
		}

		public string Name { get { return Model.Name; } }

		public Shapes Shapes { get { return new Shapes(presentation, Model, Model.Shapes); } }
	}

	public class PageSetup
	{
		private readonly ShowModel model;

		internal PageSetup(ShowModel model)
		{
			this.model = model;
		}

		/// <summary>
		/// In this stub the slide size can only be read, while PowerPoint's PageSetup lets
		/// SlideWidth and SlideHeight be set too.
		/// </summary>
		public float SlideWidth { get { return (float)model.SlideWidth; } }

		public float SlideHeight { get { return (float)model.SlideHeight; } }
	}

	internal sealed class SlideModel
	{
		public string Name;
		public List<DrawingShape> Shapes = new List<DrawingShape>();
	}

	internal sealed class ShowModel
	{
		public readonly List<SlideModel> Slides = new List<SlideModel>();
		/// <summary>Slide size in points (4:3 by default, 720 x 540).</summary>
		public double SlideWidth = 720, SlideHeight = 540;
		public int Changes;

		public static ShowModel CreateBlank()
		{
			return new ShowModel();
		}
	}
}
