/*
 * Wraps one BPEL element as the implementation of a BPMN element and edits the BPEL XML tree when
 * neighbouring activities are assigned to it. GetPreAssignableElements and
 * GetPostAssignableElements collect unclaimed BPEL siblings before or after the element inside a
 * sequence. AddPreAssignable and AddPostAssignable then pull those siblings into a sequence that
 * stands for this element, building that sequence when needed. The MoveTo methods place assigned
 * elements beside the element inside an enclosing sequence. Building a sequence repoints the
 * wrapped-element field at the new sequence, so later calls act on the sequence.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Xml;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.GeneralActivity;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.StructureActivity;


namespace PelvoLin.ProcessModeler.Interchange.BPEL
{
  public class BPELImplementationElement : ImplementationElement
  {
    /// <summary>
    /// CreateNewSequence replaces this with the sequence it builds, so the wrapped element can
    /// change after construction.
    /// </summary>
    private BPELElement bpelElement;
  
    /// <summary>
    /// IsDirectImplementationElement is true only for instances made here, because the protected
    /// constructor passes no BPMN element.
    /// </summary>
    public BPELImplementationElement(BPMNElement bpmnElement, BPELElement bpelElement)
      : base(bpmnElement, Interchange.AssignState.AssignedFix)
    {
      this.bpelElement = bpelElement;
    }

    protected BPELImplementationElement(BPELElement bpelElement, AssignState assignState)
      : base(null, assignState)
    {
      this.bpelElement = bpelElement;
    }

    public BPELElement BpelElement
    {
      get { return bpelElement; }
    }

    public override XmlElement XmlElement
    {
      get { return bpelElement; }
    }

    public override string Name
    {
      get { return bpelElement.NameAttr; }
    }

    public override string Id
    {
      get { return bpelElement.PmId; }
    }

    public override Image Image
    {
      get { return BPELImageList.Instance.GetImage(this); }
    }

    public override string Type
    {
      get { return BPELImageList.Instance.GetType(this); }
    }

    public override bool IsVisible
    {
      // Only BPMN flow objects are shown, and never when the BPEL side is a scope.
      get { return BpmnElement is BPMNFlowObject && !(BpelElement is BPELScope); }
    }

    public override bool IsDirectImplementationElement
    {
      get { return BpmnElement != null; }
    }

    public override ICollection GetAssignedElements()
    {
      ArrayList result = new ArrayList();

      // A sequence reports each BPEL child as an Assigned element owned by this one, skipping
      // non-BPEL nodes such as text or comments; any other element reports only itself as
      // AssignedFix.
      if (bpelElement is BPELSequence)
      {
  XmlNodeList childNodes = bpelElement.ChildNodes;
  BPELImplementationElement implEl;
  foreach (XmlNode childNode in childNodes)
  {
    if (childNode is BPELElement)
    {
      implEl = new BPELImplementationElement((BPELElement)childNode, AssignState.Assigned);
      implEl.AssignedTo = this;
      result.Add(implEl);
    }
  }
      }
      else
      {
  result.Add(new BPELImplementationElement(bpelElement, AssignState.AssignedFix));
      }

      return result;
    }

    public override ICollection GetPreAssignableElements(Hashtable directImplementationElements, 
							 ImplementationGuidRegistry implementationGuidRegistry)
    {
      ArrayList result = new ArrayList();

      // Only siblings inside a sequence can be claimed; the walk stops at the first non-BPEL node
      // or at the first sibling already used as a direct implementation or registered GUID.
      if (bpelElement.ParentNode is BPELSequence)
      {
	XmlNode preSibling = bpelElement.PreviousSibling;
	while (preSibling is BPELElement && IsAssignable(((BPELElement)preSibling), directImplementationElements, implementationGuidRegistry))
	{
	  // Siblings without an id get a fresh GUID, so each returned element carries a non-empty
	  // PmId.
	  if (((BPELElement)preSibling).PmId == string.Empty)
	  {
	    ((BPELElement)preSibling).PmId = Guid.NewGuid().ToString();
	  }
	  // Inserting at the front while walking backwards keeps the result in document order: with
	  // siblings a, b, this the list is [a, b].
	  result.Insert(0, new BPELImplementationElement((BPELElement)preSibling, AssignState.Unassigned));
	  preSibling = preSibling.PreviousSibling;
	}
      }

      return result;
    }

    public override ICollection GetPostAssignableElements(Hashtable directImplementationElements, ImplementationGuidRegistry implementationGuidRegistry)
    {
      ArrayList result = new ArrayList();

      if (bpelElement.ParentNode is BPELSequence)
      {
	XmlNode postSibling = bpelElement.NextSibling;
	while (postSibling is BPELElement && IsAssignable(((BPELElement)postSibling), directImplementationElements, implementationGuidRegistry))
	{
	  if (((BPELElement)postSibling).PmId == string.Empty)
	  {
	    ((BPELElement)postSibling).PmId = Guid.NewGuid().ToString();
	  }
	  result.Add(new BPELImplementationElement((BPELElement)postSibling, AssignState.Unassigned));
	  postSibling = postSibling.NextSibling;
	}
      }

      return result;
    }

    private bool IsAssignable(BPELElement sibling,
      Hashtable directImplementationElements,
      ImplementationGuidRegistry implementationGuidRegistry)
    {
      // Hashtable.Contains tests keys, so a sibling is excluded when its PmId is a key of the
      // table or a GUID in the registry.
      return !directImplementationElements.Contains(sibling.PmId) && !implementationGuidRegistry.ContainsGuid(sibling.PmId);
    }

    public override bool AddPreAssignable(ArrayList preAssignableElements)
    {
      // An existing sequence just takes the elements at its front and false is returned; otherwise
      // the element is first wrapped in a new sequence and true is returned.
      if (bpelElement is BPELSequence)
      {
	AddPreAssign(preAssignableElements);
	return false;
      }

      CreateNewSequence();
      AddPreAssign(preAssignableElements);

      // Example: parent sequence [a, b, X] with a and b pre-assigned becomes [S], where S holds
      // [a, b, X]; as S is then the only child, S replaces that parent sequence in the
      // grandparent, dropping a redundant level.
      if (bpelElement.ParentNode is BPELSequence && bpelElement.ParentNode.ChildNodes.Count == 1)
      {
	bpelElement.ParentNode.ParentNode.ReplaceChild(bpelElement, bpelElement.ParentNode);
      }

      return true;
    }

    public override void MoveToPreAssignable(ArrayList assignedElements)
    {
      // If the element has no enclosing sequence, it is first wrapped in a new sequence, so the
      // assigned elements can sit beside it.
      if (!(bpelElement.ParentNode is BPELSequence))
      {
	BPELSequence newSeq = new BPELSequence(bpelElement.BpelDocument, false);
	bpelElement.ParentNode.ReplaceChild(newSeq, bpelElement);
	newSeq.AppendChild(bpelElement);
      }

      foreach (BPELImplementationElement implEl in assignedElements)
      {
	// Each insertion goes directly before this element, so [a, b] ends as a, b, this.
	bpelElement.ParentNode.InsertBefore(implEl.bpelElement, bpelElement);
      }
    }

    public override bool AddPostAssignable(ArrayList postAssignableElements)
    {
      // Mirrors AddPreAssignable but appends at the end; the same collapse of a single-child
      // parent sequence follows.
      if (bpelElement is BPELSequence)
      {
	AddPostAssign(postAssignableElements);
	return false;
      }

      CreateNewSequence();
      AddPostAssign(postAssignableElements);

      if (bpelElement.ParentNode is BPELSequence && bpelElement.ParentNode.ChildNodes.Count == 1)
      {
	bpelElement.ParentNode.ParentNode.ReplaceChild(bpelElement, bpelElement.ParentNode);
      }

      return true;
    }

    public override void MoveToPostAssignable(ArrayList assignedElements)
    {
      if (!(bpelElement.ParentNode is BPELSequence))
      {
	BPELSequence newSeq = new BPELSequence(bpelElement.BpelDocument, false);
	bpelElement.ParentNode.ReplaceChild(newSeq, bpelElement);
	newSeq.AppendChild(bpelElement);
      }

      XmlNode refNode = bpelElement;
      foreach (BPELImplementationElement implEl in assignedElements)
      {
	// Each InsertAfter places the element after the previously placed one, so [a, b] ends as this, a, b.
	refNode = bpelElement.ParentNode.InsertAfter(implEl.bpelElement, refNode);
      }
    }

    /// <summary>
    /// The new sequence takes over the element's PmId and name, which are then cleared on the
    /// element. ReplaceChild must run before AppendChild, because appending first would detach the
    /// element and ReplaceChild would no longer find it under the parent.
    /// </summary>
    private void CreateNewSequence()
    {
      BPELSequence newSeq = new BPELSequence(bpelElement.PmId, bpelElement.BpelDocument);
      newSeq.NameAttr = bpelElement.NameAttr;
      bpelElement.ParentNode.ReplaceChild(newSeq, bpelElement);
      newSeq.AppendChild(bpelElement);
      bpelElement.PmId = null;
      bpelElement.NameAttr = null;
      AssigneTo(null);
      bpelElement = newSeq;
    }

    private void AddPreAssign(ArrayList preAssignableElements)
    {
      // Prepending from the last item backwards keeps list order: [a, b] prepends b, then a,
      // giving a, b, followed by the existing children. Moving a node that is already in the tree
      // detaches it from its old parent.
      for (int i = preAssignableElements.Count - 1; i >= 0; i--)
      {
	BPELElement assElement = ((BPELImplementationElement)preAssignableElements[i]).bpelElement;
	bpelElement.PrependChild(assElement);
      }
    }
    
    private void AddPostAssign(ArrayList postAssignableElements)
    {
      // Appending in list order puts [a, b] after the existing children as a, b.
      for (int i = 0; i < postAssignableElements.Count; i++)
      {
	BPELElement assElement = ((BPELImplementationElement)postAssignableElements[i]).bpelElement;
	bpelElement.AppendChild(assElement);
      }
    }
  }
}
