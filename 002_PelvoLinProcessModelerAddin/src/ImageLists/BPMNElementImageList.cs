/*
 * Builds one WinForms ImageList from embedded icon resources and maps modeling objects to
 * positions in it. The constructor loads each icon and passes it to AddIcon, which draws it onto a
 * 32-bit premultiplied-alpha bitmap, appends it and returns its position. Those positions are kept
 * in int fields and exposed through read-only properties. The GetImageIndex overloads pick a
 * position: the BPMNObject overload sends diagrams and elements on, the element overload handles
 * sub-processes and pools by their state and everything else by Name, and the diagram overload
 * checks for repository data. Anything not matched gets the position of the empty icon.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Addin.Repository;

namespace PelvoLin.ProcessModeler.Addin.ImageLists
{
	public class BPMNElementImageList : IDisposable
	{
		/// <summary>
		/// Owned by this object and released in Dispose(true); the indices below refer to this
		/// list, so they only make sense together with this instance.
		/// </summary>
		private ImageList imageList = new ImageList();

		/// <summary>
		/// Each int field holds the position AddIcon returned for one icon; positions follow the
		/// order of the constructor calls, starting at 0.
		/// </summary>
		private int startEvent;
		private int endEvent;
		private int intermediateEvent;
		
		private int subProcessCollapsed;
		private int subProcessExpanded;

		private int task;
		private int gateway;

		private int pool;
		private int invisiblePool;
		
		private int process;
		private int lane;
		
		private int dataObject;
		
		private int textAnnotation;
		
		private int group;

		private int sequenceFlow;
		private int messageFlow;
		private int association;

		private int diagram;
		private int repository;

		/// <summary>
		/// singleShape, multipleShape, risk and control are not returned by any GetImageIndex
		/// overload; callers reach them only through their properties.
		/// </summary>
		private int singleShape;
		private int multipleShape;
		private int unknown;

		private int risk;
		private int control;

		private bool disposed = false;

		/// <summary>
		/// Call order fixes the indices: startEvent is 0, endEvent 1, and so on, so inserting or
		/// moving a call shifts every later position. Icon(Type, string) looks each name up as an
		/// embedded resource relative to this type's namespace.
		/// </summary>
		public BPMNElementImageList()
		{
			startEvent = this.AddIcon(new Icon(this.GetType(), "Icons.start_event.ico"));
			endEvent = this.AddIcon(new Icon(this.GetType(), "Icons.end_event.ico"));
			intermediateEvent = this.AddIcon(new Icon(this.GetType(), "Icons.intermediate_event.ico"));

			subProcessCollapsed = this.AddIcon(new Icon(this.GetType(), "Icons.subprocess_collapsed.ico"));
			subProcessExpanded = this.AddIcon(new Icon(this.GetType(), "Icons.subprocess_expanded.ico"));

			task = this.AddIcon(new Icon(this.GetType(), "Icons.task.ico"));
			gateway = this.AddIcon(new Icon(this.GetType(), "Icons.gateway.ico"));

			pool = this.AddIcon(new Icon(this.GetType(), "Icons.pool.ico"));
			invisiblePool = this.AddIcon(new Icon(this.GetType(), "Icons.invisible_pool.ico"));
			
			process = this.AddIcon(new Icon(this.GetType(), "Icons.process.ico"));
			lane = this.AddIcon(new Icon(this.GetType(), "Icons.lane.ico"));
			
			dataObject = this.AddIcon(new Icon(this.GetType(), "Icons.data_object.ico"));
			
			textAnnotation = this.AddIcon(new Icon(this.GetType(), "Icons.annotation.ico"));
			
			group = this.AddIcon(new Icon(this.GetType(), "Icons.group.ico"));

			sequenceFlow = this.AddIcon(new Icon(this.GetType(), "Icons.sequence_flow.ico"));
			messageFlow = this.AddIcon(new Icon(this.GetType(), "Icons.message_flow.ico"));
			association = this.AddIcon(new Icon(this.GetType(), "Icons.association.ico"));
			
			diagram = this.AddIcon(new Icon(this.GetType(), "Icons.diagram.ico"));
			
			repository = this.AddIcon(new Icon(this.GetType(), "Icons.repository.ico"));
			
			singleShape = this.AddIcon(new Icon(this.GetType(), "Icons.single_shape.ico"));
			multipleShape = this.AddIcon(new Icon(this.GetType(), "Icons.multiple_shape.ico"));
			unknown = this.AddIcon(new Icon(this.GetType(), "Icons.empty.ico"));

			risk = this.AddIcon(new Icon(this.GetType(), "Icons.risk.ico"));
			control = this.AddIcon(new Icon(this.GetType(), "Icons.control.ico"));
		}

		/// <summary>
		/// Finalizer path: Dispose(false) leaves imageList alone, because other managed objects may
		/// already have been finalized; it only sets the flag.
		/// </summary>
		~BPMNElementImageList()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			// Dispose(true) has already released the list, so the finalizer no longer needs to
			// run.
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				if (disposing)
				{
					this.imageList.Dispose();
				}
			}

			// Set on every call, including repeat calls; the guard above turns a second Dispose
			// into a no-op.
			disposed = true;
		}

		public ImageList ImageList
		{
			get { return this.imageList; }
		}

		public int StartEvent
		{
			get { return this.startEvent; }
		}

		public int EndEvent
		{
			get { return this.endEvent; }
		}

		public int IntermediateEvent
		{
			get { return this.intermediateEvent; }
		}

		public int SubProcessCollapsed
		{
			get { return this.subProcessCollapsed; }
		}

		public int SubProcessExpanded
		{
			get { return this.subProcessExpanded; }
		}

		public int Task
		{
			get { return this.task; }
		}

		public int Gateway
		{
			get { return this.gateway; }
		}

		public int Pool
		{
			get { return this.pool; }
		}

		public int InvisiblePool
		{
			get { return this.invisiblePool; }
		}

		public int Process
		{
			get { return this.process; }
		}

		public int Lane
		{
			get { return this.lane; }
		}

		public int DataObject
		{
			get { return this.dataObject; }
		}

		public int TextAnnotation
		{
			get { return this.textAnnotation; }
		}

		public int Group
		{
			get { return this.group; }
		}

		public int SequenceFlow
		{
			get { return this.sequenceFlow; }
		}

		public int MessageFlow
		{
			get { return this.messageFlow; }
		}

		public int Association
		{
			get { return this.association; }
		}

		public int Diagram
		{
			get { return this.diagram; }
		}

		public int Repository
		{
			get { return this.repository; }
		}

		public int SingleShape
		{
			get { return this.singleShape; }
		}

		public int MultipleShape
		{
			get { return this.multipleShape; }
		}

		public int Unknown
		{
			get { return this.unknown; }
		}

		public int Risk
		{
			get { return this.risk; }
		}

		public int Control
		{
			get { return this.control; }
		}

		/// <summary>
		/// Null, or any BPMNObject that is neither a diagram nor an element, falls through to
		/// unknown, because is returns false for null.
		/// </summary>
		public int GetImageIndex(BPMNObject bpmnObject, VisioDocument visioDocument)
		{
			if(bpmnObject is BPMNDiagram)
			{
				return this.GetImageIndex((BPMNDiagram)bpmnObject, visioDocument);
			}
			else if (bpmnObject is BPMNElement)
			{
				return this.GetImageIndex((BPMNElement)bpmnObject);
			}

			return this.unknown;
		}

		/// <summary>
		/// The type checks run before the Name lookup, so sub-processes get an icon from
		/// IsCollapsed and pools one from MainPool, rather than the single icon the name switch
		/// gives them. A null element returns unknown.
		/// </summary>
		public int GetImageIndex(BPMNElement bpmnElement)
		{
			if (bpmnElement is BPMNSubProcess)
			{
				if (((BPMNSubProcess)bpmnElement).IsCollapsed)
				{
					return this.subProcessCollapsed;
				}
				else
				{
					return this.subProcessExpanded;
				}
			}
			else if (bpmnElement is BPMNPool)
			{
				// A main pool gets the invisible-pool icon; any other pool gets the visible one.
				if (((BPMNPool)bpmnElement).MainPool)
				{
					return this.invisiblePool;
				}
				else
				{
					return this.pool;
				}
			}
			else if (bpmnElement != null)
			{
				return this.GetImageIndex(bpmnElement.Name);
			}

			return this.unknown;
		}

		/// <summary>
		/// visioDocument must be non-null, since its Document is read. The repository icon appears
		/// only when a RepositoryDocument exists and its DocumentData is non-null; either one
		/// missing gives the plain diagram icon.
		/// </summary>
		public int GetImageIndex(BPMNDiagram bpmnDiagram, VisioDocument visioDocument)
		{
			if (RepositoryDocument.Get(visioDocument.Document) == null || RepositoryDocument.Get(visioDocument.Document).DocumentData == null)
			{
				return this.diagram;
			}
			else
			{
				return this.repository;
			}
		}

		/// <summary>
		/// Matching is exact and case-sensitive, so "SubProcess" or "task" go to default and return
		/// unknown. "Sub-Process" always yields the collapsed icon. Unlike the shape-type switch,
		/// this switch maps "Process" and "Diagram", but it has no case for expanded sub-processes
		/// or invisible pools.
		/// </summary>
		public int GetImageIndex(String objectName)
		{
			switch (objectName)
			{
				case "StartEvent": return this.startEvent;
				case "EndEvent": return this.endEvent;
				case "IntermediateEvent": return this.intermediateEvent;
				case "Sub-Process": return this.subProcessCollapsed;
				case "Task": return this.task;
				case "Gateway": return this.gateway;
				case "Pool": return this.pool;
				case "Process": return this.process;
				case "Lane": return this.lane;
				case "DataObject": return this.dataObject;
				case "TextAnnotation": return this.textAnnotation;
				case "Group": return this.group;
				case "SequenceFlow": return this.sequenceFlow;
				case "MessageFlow": return this.messageFlow;
				case "Association": return this.association;
				case "Diagram": return this.diagram;
				default: return this.unknown;
			}
		}

		/// <summary>
		/// Compares against BPMNShapeTypeIDs members cast to int and tells collapsed from expanded
		/// sub-processes by id; any id not listed returns unknown.
		/// </summary>
		public int GetImageIndex(int shapeTypeId)
		{
			switch (shapeTypeId)
			{
				case (int)BPMNShapeTypeIDs.StartEvent: return this.startEvent;
				case (int)BPMNShapeTypeIDs.EndEvent: return this.endEvent;
				case (int)BPMNShapeTypeIDs.IntermediateEvent: return this.intermediateEvent;
				case (int)BPMNShapeTypeIDs.SubProcessCollapsed: return this.subProcessCollapsed;
				case (int)BPMNShapeTypeIDs.SubProcessExpanded: return this.subProcessExpanded;
				case (int)BPMNShapeTypeIDs.Task: return this.task;
				case (int)BPMNShapeTypeIDs.Gateway: return this.gateway;
				case (int)BPMNShapeTypeIDs.Pool: return this.pool;
				case (int)BPMNShapeTypeIDs.Lane: return this.lane;
				case (int)BPMNShapeTypeIDs.DataObject: return this.dataObject;
				case (int)BPMNShapeTypeIDs.TextAnnotation: return this.textAnnotation;
				case (int)BPMNShapeTypeIDs.Group: return this.group;
				case (int)BPMNShapeTypeIDs.SequenceFlow: return this.sequenceFlow;
				case (int)BPMNShapeTypeIDs.MessageFlow: return this.messageFlow;
				case (int)BPMNShapeTypeIDs.Association: return this.association;
				default: return this.unknown;
			}
		}

		/// <summary>
		/// Public, so images can be appended after construction. The returned index is the count
		/// before the add: the constructor adds 24 icons (0 to 23), so the next call returns 24.
		/// </summary>
		public int AddIcon(Icon icon)
		{
			// Premultiplied 32-bit ARGB keeps the icon's alpha channel. The bitmap takes the
			// icon's own size, and the list may rescale it to its ImageSize.
			Bitmap bmp = new Bitmap(icon.Width, icon.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
			Graphics g = Graphics.FromImage(bmp);

			// Color.Empty has all ARGB components at zero, so the area around the drawn icon stays
			// fully transparent.
			Brush brush = new SolidBrush(Color.Empty);
			g.FillRectangle(brush, new Rectangle(0, 0, bmp.Width, bmp.Height));
			brush.Dispose();
			
			g.DrawIcon(icon, 0, 0);
			g.Dispose();

			// Read before the add, so the value equals the new image's position.
			int index = imageList.Images.Count;
			imageList.Images.Add(bmp);
			return index;
		}
	}
}
