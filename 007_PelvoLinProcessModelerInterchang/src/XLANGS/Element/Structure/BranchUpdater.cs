/*
 * Base for XLANG/s updaters driven by a flow-analyser branch. Update records the branch and the
 * flow object that starts its split, sets the parent link, and copies name and documentation only
 * when that object is a gateway. For an activity with error flows, HandleErrorFlow finds the
 * activity's Scope and adds a Catch for each intermediate-event error flow. When some normal flow
 * is not empty, it also sets up a Boolean completion variable that is assigned true before the
 * Scope and false inside each Catch. Update must run first, because HandleErrorFlow and the
 * instance IsEmptyFlow overloads read the fields it sets.
 */
using System;
using System.Collections;
using System.Xml.XPath;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Elements;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Element.General;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Structure
{
	/// <summary>
	/// Summary description for BranchUpdater.
	/// </summary>
	public abstract partial class BranchUpdater : StructureUpdater
	{
    /// <summary>
    /// Set by Update and read by the instance IsEmptyFlow overloads; it is null until Update runs.
    /// </summary>
    private FABranch faBranch;
    private BPMNFlowObject bpmnFlowObject;

    protected BranchUpdater    (XLANGSElement xlangsElement) : base (xlangsElement)
    {
    }    

    public virtual void Update (FABranch faBranch)
    {
      // Writes a Normal parent link from the element's current parent; if the parent is not an
      // XLANGSElement, nothing is written.
      this.UpdateParentLink ();
      this.faBranch = faBranch;
      this.bpmnFlowObject = faBranch.GetStartSplitBPMNFlowObject ();

      if (this.bpmnFlowObject is BPMNGateway)
      {
        this.UpdateNameAndDescription (bpmnFlowObject);
      }
    }

    protected BPMNFlowObject BpmnFlowObject
    {
      get { return this.bpmnFlowObject; }
    }

    /// <summary>
    /// Gives a name only when the split has at least one error flow, the start object is an
    /// activity, and at least one normal flow is not empty; otherwise it gives null. Example: one
    /// error flow plus one normal flow that goes straight to the branch End gives null.
    /// </summary>
    public static string CompletionTracking (FABranch faBranch)
    {
      FASplit split = faBranch.GetSplit ();
      BPMNFlowObject bpmnStartFlowObject = faBranch.GetStartSplitBPMNFlowObject ();
      string completionTrackingVariableName = null;

      if (split != null && split.NextError.Count > 0 && bpmnStartFlowObject is BPMNActivity)
      {
        foreach (FAObject o in split.NextFlow)
        {
          if (!IsEmptyFlow (faBranch, o))
          {
            completionTrackingVariableName = "NormalCompletion_" + XLANGSUtil.Instance.IdAsName (bpmnStartFlowObject);
            break;
          }
        }
      }

      return completionTrackingVariableName;
    }

    protected string HandleErrorFlow (FABranch faBranch)
    {
      string completionTrackingVariableName = null;
      FASplit split = faBranch.GetSplit ();

      if (split != null && split.NextError.Count > 0)
      {
        XLANGSElement xlangsScopeSource = null;

        if (bpmnFlowObject is BPMNActivity)
        {
          // First looks for a Scope whose oid is the activity's external id. Failing that, it uses
          // the parent of the "Element" with that oid, but only if that parent is a Scope.
          xlangsScopeSource = this.XlangsDocument.GetElementByOidAndType (bpmnFlowObject.GetExternalId(), "Scope");

          if (xlangsScopeSource == null)
          {
            XLANGSXmlElement xlangsScopeSourceChild = this.XlangsDocument.GetElementByOid
              ("Element", bpmnFlowObject.GetExternalId());

            if (xlangsScopeSourceChild != null && xlangsScopeSourceChild.ParentNode is XLANGSElement &&
              ((XLANGSElement) xlangsScopeSourceChild.ParentNode).TypeAttr == "Scope")
            {
              xlangsScopeSource = (XLANGSElement) xlangsScopeSourceChild.ParentNode;
            }
          }
        }

        if (xlangsScopeSource != null)
        {
          // Catches are built below even when no tracking variable is needed.
          completionTrackingVariableName = CompletionTracking (faBranch);

          if (completionTrackingVariableName != null)
          {
            // Declared only once per name, prepended to ServiceDeclaration with initial value
            // "true", so repeated calls do not duplicate it.
            if (xlangsScopeSource.XlangsDocument.GetElementByTypeAndName ("VariableDeclaration", completionTrackingVariableName) == null)
            {
              XLANGSElement xlangsVariableDeclaration = (XLANGSElement) xlangsScopeSource.XlangsDocument.
                XlangsMetaModel.ServiceDeclaration.PrependChild (new XLANGSElement ("VariableDeclaration",
                  this.XlangsDocument.GetDerivedGuid (bpmnFlowObject), xlangsScopeSource.XlangsDocument));

              new XLANGS.Element.General.VariableDeclarationUpdater (xlangsVariableDeclaration).
                Update (completionTrackingVariableName, "true", "System.Boolean");
            }

            // The true assignment becomes a sibling placed directly before the Scope.
            XLANGSElement xlangsCompletionVariableAssignment = (XLANGSElement)
              xlangsScopeSource.ParentNode.InsertBefore (new XLANGSElement ("VariableAssignment", this.XlangsDocument.GetDerivedGuid (bpmnFlowObject), 
                xlangsScopeSource.XlangsDocument), xlangsScopeSource); 

            new XLANGS.Element.General.VariableAssignmentUpdater (xlangsCompletionVariableAssignment).Update (completionTrackingVariableName, "true");
          }

          foreach (FAObject child in split.NextError)
          {
            // Only error flows that start at an intermediate event get a Catch; any other error
            // flow is skipped.
            if (child.GetStartObject () is FAFlowObject && 
              ((FAFlowObject) child.GetStartObject ()).GetBPMNFlowObject () is BPMNIntermediateEvent)
            {
              BPMNIntermediateEvent bpmnChildIntermediateEvent = (BPMNIntermediateEvent)
                ((FAFlowObject) child.GetStartObject ()).GetBPMNFlowObject ();

              XLANGSElement xlangsCatch = (XLANGSElement) xlangsScopeSource.AppendChild 
                (new XLANGSElement ("Catch", bpmnChildIntermediateEvent.GetExternalId(), xlangsScopeSource.XlangsDocument));

              new XLANGS.Element.General.CatchUpdater (xlangsCatch).UpdateElement 
                (bpmnChildIntermediateEvent, child);

              if (completionTrackingVariableName != null)
              {
                // Setting the variable to false inside the Catch makes it read false once an error
                // path has been taken.
                XLANGSElement xlangsCompletionVariableAssignment = (XLANGSElement) 
                  xlangsCatch.AppendChild (new XLANGSElement ("VariableAssignment", this.XlangsDocument.GetDerivedGuid
                   (bpmnChildIntermediateEvent), xlangsScopeSource.XlangsDocument));

                new XLANGS.Element.General.VariableAssignmentUpdater (xlangsCompletionVariableAssignment).Update 
                  (completionTrackingVariableName, "false");
              }
            }
          }
        }
      }

      return completionTrackingVariableName;
    }

    public static bool IsEmptyFlow (FABranch faBranch, FAObject faObject)
    {
      // && binds tighter than ||. So the object is empty when it is the branch End, or when it
      // wraps an end event whose IsEventTypeNone is true.
      return faObject == faBranch.End
        || faObject is FAFlowObject && ((FAFlowObject) faObject).GetBPMNFlowObject () is BPMNEndEvent
          && ((BPMNEndEvent) ((FAFlowObject) faObject).GetBPMNFlowObject ()).IsEventTypeNone;
    }

    protected bool IsEmptyFlow (FAObject faObject)
    {
      return IsEmptyFlow (faBranch, faObject);
    }

    protected bool IsEmptyFlow (ArrayList children, int index)
    {
      // An entry that is not an FAObject counts as not empty.
      return children [index] is FAObject && IsEmptyFlow (faBranch, ((FAObject) children [index]));
    }
	}
}
