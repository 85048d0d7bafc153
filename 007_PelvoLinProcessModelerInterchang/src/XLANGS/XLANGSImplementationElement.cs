/*
 * Wraps one XLANGS XML element as an implementation element tied to a BPMN element, and regroups
 * neighbouring XLANGS elements under Task elements. Callers first collect the unbroken run of
 * sibling elements before or after this one with GetPreAssignableElements or
 * GetPostAssignableElements. They then either pull those elements inside with AddPreAssignable or
 * AddPostAssignable, which first wraps a non-Task element in a new Task, or place given elements
 * beside this one with MoveToPreAssignable or MoveToPostAssignable. Every moved element then gets
 * ElementUpdater.UpdateParentLink. The xlangsElement field is the shared state, and it is replaced
 * when a Task is created.
 */
using System;
using System.Collections;
using System.Xml;
using System.Drawing;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Elements;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS
{
	public class XLANGSImplementationElement : ImplementationElement
	{  	
		/// <summary>
		/// Current XML element; CreateNewTask swaps it for the enclosing Task, so every later call
		/// works on the Task.
		/// </summary>
		private XLANGSElement xlangsElement;
        public XLANGSImplementationElement(PelvoLin.ProcessModeler.Core.ObjectModel.BPMNElement bpmnElement, XLANGSElement xlangsElement)
            : base(bpmnElement, AssignState.AssignedFix)
		{
			this.xlangsElement = xlangsElement;
		}

		/// <summary>
		/// Builds wrappers without a BPMN element, so IsDirectImplementationElement is false for
		/// them; the methods below use it for children and siblings.
		/// </summary>
		protected XLANGSImplementationElement(XLANGSElement xlangsElement, AssignState assignState)
			:base(null, assignState)
		{
			this.xlangsElement = xlangsElement;
		}

		public XLANGSElement XlangsElement
		{
			get { return xlangsElement; }
		}

		public override XmlElement XmlElement
		{
			get { return xlangsElement; }
		}

		public override string Name
		{
			get {
				return xlangsElement.NameProperty; 
			}
		}

		public override string Id
		{
			get {
				return xlangsElement.OidAttr; 
			}			
		}

		public override Image Image
		{
			get 
			{
				return XLANGSImageList.Instance.GetImage(this);
			}
		}

		public override string Type
		{
			get 
			{
				return XLANGSImageList.Instance.GetType(this);
			}
		}
		
		public override bool IsVisible
		{
            // Shown only for BPMN flow objects, and never for an element whose Type attribute is
            // "Scope".
            get { return BpmnElement is PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject.BPMNFlowObject && XlangsElement.TypeAttr != "Scope"; }
		}

		public override bool IsDirectImplementationElement
		{
			get { return BpmnElement != null; }
		}

		public override ICollection GetAssignedElements()
		{
			ArrayList assignedElements = new ArrayList();
			// A Task yields one Assigned wrapper per XLANGSElement child, each linked back through
			// AssignedTo, and other child nodes are skipped; any other type yields a single
			// AssignedFix wrapper of its own element with no BPMN element.
			if(xlangsElement.TypeAttr == "Task") 
			{
				foreach(XmlNode xmlNode in xlangsElement.ChildNodes)
				{
					if(xmlNode is XLANGSElement)
					{					
						XLANGSImplementationElement assignedXlangsImplementationElement =
							new XLANGSImplementationElement((XLANGSElement)xmlNode, AssignState.Assigned);
						assignedXlangsImplementationElement.AssignedTo = this;
						assignedElements.Add(assignedXlangsImplementationElement);
					}
				}
			} 
			else
			{
				assignedElements.Add(new XLANGSImplementationElement(xlangsElement, AssignState.AssignedFix));
			}
			return assignedElements;
		}

		public override ICollection GetPreAssignableElements(Hashtable directImplementationElements, ImplementationGuidRegistry implementationGuidRegistry)
		{
			ArrayList assignableElements = new ArrayList();
			
			// Walks backwards and stops at the first sibling that is not an XLANGSElement or not
			// assignable, so only an unbroken run is returned; inserting at index 0 keeps document
			// order, e.g. siblings P1, P2, this give [P1, P2].
			for (XmlNode prevSibl = xlangsElement.PreviousSibling; prevSibl is XLANGSElement && IsAssignable((XLANGSElement) prevSibl, directImplementationElements, implementationGuidRegistry);	prevSibl = prevSibl.PreviousSibling)
			{	
				assignableElements.Insert(0,	new XLANGSImplementationElement((XLANGSElement)prevSibl, AssignState.Unassigned));
			}
			return assignableElements;
		}

		public override ICollection GetPostAssignableElements(Hashtable directImplementationElements, ImplementationGuidRegistry implementationGuidRegistry)
		{
			ArrayList assignableElements = new ArrayList();
			
			// Same walk forward; Add already keeps document order.
			for (XmlNode nextSibl = xlangsElement.NextSibling; nextSibl is XLANGSElement && IsAssignable((XLANGSElement) nextSibl, directImplementationElements, implementationGuidRegistry);	nextSibl = nextSibl.NextSibling)
			{	
				assignableElements.Add(new XLANGSImplementationElement((XLANGSElement)nextSibl, AssignState.Unassigned));
			}
			return assignableElements;
		}

        private bool IsAssignable(XLANGSElement sibling, Hashtable directImplementationElements, ImplementationGuidRegistry implementationGuidRegistry)
		{
			// A sibling is free when no direct implementation element holds its Oid and the
			// registry does not know its Oid, unless it is a Send or Receive the registry records
			// as derived from this Task.
			return !directImplementationElements.Contains(sibling.OidAttr)
				&& (!implementationGuidRegistry.ContainsGuid(sibling.OidAttr) 
					|| IsStandardDerivedElementOfTask(sibling, implementationGuidRegistry));
		}

		private bool IsStandardDerivedElementOfTask(XLANGSElement sibling, ImplementationGuidRegistry implementationGuidRegistry)
		{
			if(xlangsElement.TypeAttr == "Task")
			{
				if(sibling.TypeAttr == "Receive"
					|| sibling.TypeAttr == "Send" )
				{
					return implementationGuidRegistry.IsDerivedFrom(xlangsElement.OidAttr,
						sibling.OidAttr);
				}
			}
			return false;
		}

		public override bool AddPreAssignable(ArrayList preAssignableElements)
		{
			// Returns false when this element was already a Task, and true when a new Task had to
			// be created around it.
			if(xlangsElement.TypeAttr == "Task") 
			{
				AddPreAssign(preAssignableElements);
				return false;
			}
			else 
			{
				// Must run first so the prepended elements land inside the new Task rather than
				// inside the original element.
				CreateNewTask();
				AddPreAssign(preAssignableElements);
			}
			return true;
		}

		public override void MoveToPreAssignable(ArrayList assignedElements)
		{
			// Each item goes directly before this element, so list order is kept: [A, B] gives A,
			// B, this.
			foreach(XLANGSImplementationElement xlangsImplementationElement in assignedElements)
			{
				xlangsElement.ParentNode.InsertBefore(xlangsImplementationElement.xlangsElement, xlangsElement);
				new ElementUpdater(xlangsImplementationElement.xlangsElement).UpdateParentLink();
			} 
		}

		public override bool AddPostAssignable(ArrayList postAssignableElements)
		{
			if(xlangsElement.TypeAttr == "Task") 
			{
				AddPostAssign(postAssignableElements);
				return false;
			}
			else 
			{
				CreateNewTask();
				AddPostAssign(postAssignableElements);
			}
			return true;
		}

		public override void MoveToPostAssignable(ArrayList assignedElements)
		{
			XmlNode insertAfterNode = xlangsElement;
			foreach(XLANGSImplementationElement xlangsImplementationElement in assignedElements)
			{
				// InsertAfter places each item directly after the previously moved one, so the
				// list keeps its order.
				xlangsElement.ParentNode.InsertAfter(xlangsImplementationElement.xlangsElement, insertAfterNode);
				insertAfterNode = xlangsImplementationElement.xlangsElement;
				new ElementUpdater(xlangsImplementationElement.xlangsElement).UpdateParentLink();
			} 
		}

		private void CreateNewTask()
		{
			//Create new Task with old contents
			XLANGSElement newTask = new XLANGSElement("Task", xlangsElement.OidAttr, xlangsElement.XlangsDocument);
			// The Task takes the old element's place and Oid before the old element is appended to
			// it, because ReplaceChild needs the old element to still be a child of the parent.
			xlangsElement.ParentNode.ReplaceChild(newTask, xlangsElement);
			new ElementUpdater(newTask).UpdateElement(BpmnElement);
			newTask.AppendChild(xlangsElement);
			//... and update to new Guid
			xlangsElement.OidAttr = System.Guid.NewGuid().ToString();
			new ElementUpdater(xlangsElement).UpdateParentLink();

			AssigneTo(null);
			xlangsElement = newTask;
		}

		private void AddPreAssign(ArrayList preAssignableElements)
		{
			// Prepending from the last item to the first leaves the items in list order ahead of
			// existing children: [A, B] prepends B, then A, giving A, B, then the old children.
			for (int i = preAssignableElements.Count - 1; i >= 0; --i)
			{
				XLANGSElement preAssignableElement = ((XLANGSImplementationElement) preAssignableElements[i]).xlangsElement;
				xlangsElement.PrependChild(preAssignableElement);
				new ElementUpdater(preAssignableElement).UpdateParentLink();
			}
		}

		private void AddPostAssign(ArrayList postAssignableElements)
		{
			// Appending from the first item keeps list order after the existing children.
			for (int i = 0; i < postAssignableElements.Count; ++i)
			{
				XLANGSElement postAssignableElement = ((XLANGSImplementationElement) postAssignableElements[i]).xlangsElement;
				xlangsElement.AppendChild(postAssignableElement);
				new ElementUpdater(postAssignableElement).UpdateParentLink();
			}
		}
	}
}
