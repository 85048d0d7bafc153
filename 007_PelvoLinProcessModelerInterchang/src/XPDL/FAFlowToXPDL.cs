/*
 * Builds a whole XPDL document from a BPMN diagram inside the constructor. The document holds one
 * package for the diagram and one workflow process for each graphical elements collection in which
 * the flow analyser finds a start. Each process is built by walking the analyser graph recursively
 * from its start. Every flow object gets one activity, and transitions join it to the activities
 * that follow. The object-to-activity table lives for the whole instance, so it is shared by all
 * the processes of the diagram.
 */
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Interchange.XPDL.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL
{
  public partial class FAFlowToXPDL
  {
    private XPDLDocument xpdlDocument;
    /// <summary>
    /// Maps each analyser object to the activity made for it. It ends loops and merges, and it is
    /// never cleared between processes.
    /// </summary>
    System.Collections.Hashtable faObjectToActivity = new Hashtable();

    public FAFlowToXPDL(BPMNDiagram bpmnDiagram)
    {
      xpdlDocument = new XPDLDocument();
      XPDLPackage xpdlPackage =
        new XPDLPackage(bpmnDiagram.GetId(), bpmnDiagram.GetName(), xpdlDocument);
      xpdlDocument.AppendChild(xpdlPackage);

      foreach (IBPMNGraphicalElementsCollection collection
        in bpmnDiagram.ElementModel.GetGraphicalElementsCollections())
      {
        // MakeProcess returns null when the flow analyser finds no start, and that collection is
        // skipped here.
        XPDLWorkflowProcess xpdlWorkflowProcess =
          MakeProcess(new FlowAnalyser().CreateFAFlow(collection), (BPMNElement)collection);
        if (xpdlWorkflowProcess != null)
        {
          xpdlPackage.MakeOrGetWorkflowProcesses().AppendChild(xpdlWorkflowProcess);
        }
      }
    }

    public XPDLDocument XpdlDocument
    {
      get { return xpdlDocument; }
    }

    private XPDLWorkflowProcess MakeProcess(FAStart faStart , BPMNElement processOrSubProcess)
    {
      XPDLWorkflowProcess xpdlWorkflowProcess = null;
      // A null start gives no process; the constructor skips the collection.
      if (faStart != null)
      {
        xpdlWorkflowProcess = new XPDLWorkflowProcess(xpdlDocument, false);
        // The process takes the id and display text of the pool or subprocess that the collection
        // belongs to.
        xpdlWorkflowProcess.SetIdAndName(processOrSubProcess.GetId(), processOrSubProcess.DisplayText);
        MakeObject(faStart, xpdlWorkflowProcess);
      }
      return xpdlWorkflowProcess;
    }

    /// <summary>
    /// Makes the activity of an analyser object once (a merge reached again, or the head of a
    /// loop, gives the activity made first) and then the activities that follow it, joined to it
    /// by transitions. An end gives null; a start, or a split without flow object, gives null too,
    /// but the flow behind it is made all the same.
    /// </summary>
    private XPDLActivity MakeObject(FAObject faObject, XPDLWorkflowProcess xpdlWorkflowProcess)
    {
      if (faObject == null || faObject is FAEnd)
      {
        return null;
      }
      if (faObjectToActivity.Contains(faObject))
      {
        return (XPDLActivity)faObjectToActivity[faObject];
      }

      XPDLActivity xpdlActivity = null;
      if (faObject is FAFlowObject && ((FAFlowObject)faObject).GetBPMNFlowObject() != null)
      {
        BPMNFlowObject bpmnFlowObject = ((FAFlowObject)faObject).GetBPMNFlowObject();
        xpdlActivity = new XPDLActivity(bpmnFlowObject.GetId(), bpmnFlowObject.DisplayText, xpdlDocument);
        xpdlWorkflowProcess.MakeOrGetActivities().AppendChild(xpdlActivity);
        // Registered before the successors are made, so a loop back to it ends here.
        faObjectToActivity[faObject] = xpdlActivity;
      }

      // Both normal and error branches are made first, even if the split has no activity of its
      // own, so the flow behind it still exists. Transitions are only added when this split has an
      // activity.
      if (faObject is FASplit)
      {
        ArrayList targets = MakeSplit((FASplit)faObject, xpdlWorkflowProcess);
        ArrayList errorTargets = MakeSplitError((FASplit)faObject, xpdlWorkflowProcess);
        if (xpdlActivity != null)
        {
          foreach (XPDLActivity target in targets)
          {
            MakeTransition(xpdlActivity, target, xpdlWorkflowProcess, false);
          }
          foreach (XPDLActivity target in errorTargets)
          {
            // Error branches get transitions marked with an EXCEPTION condition; normal branches
            // get transitions with no condition.
            MakeTransition(xpdlActivity, target, xpdlWorkflowProcess, true);
          }
        }
      }
      else if (faObject is IFASingleOutput)
      {
        XPDLActivity next = MakeSingle((IFASingleOutput)faObject, xpdlWorkflowProcess);
        // An end or a missing successor gives null, so no transition is made toward it.
        if (xpdlActivity != null && next != null)
        {
          MakeTransition(xpdlActivity, next, xpdlWorkflowProcess, false);
        }
      }
      return xpdlActivity;
    }

    private XPDLActivity MakeSingle(IFASingleOutput faSingleOutput, XPDLWorkflowProcess xpdlWorkflowProcess)
    {
      return MakeObject(faSingleOutput.Next, xpdlWorkflowProcess);
    }

    private System.Collections.ArrayList MakeSplit(FASplit faSplit, XPDLWorkflowProcess xpdlWorkflowProcess)
    {
      System.Collections.ArrayList retValue = new System.Collections.ArrayList();
      XPDLActivity xpdlActivity;
      // Branches that give no activity, such as one leading straight to an end, are dropped, so
      // the list can be shorter than NextFlow.
      foreach (FAObject faObjectInSplit in faSplit.NextFlow)
      {
        xpdlActivity = MakeObject(faObjectInSplit, xpdlWorkflowProcess);
        if (xpdlActivity != null)
        {
          retValue.Add(xpdlActivity);
        }
      }
      return retValue;
    }

    private System.Collections.ArrayList MakeSplitError(FASplit faSplit, XPDLWorkflowProcess xpdlWorkflowProcess)
    {
      System.Collections.ArrayList retValue = new System.Collections.ArrayList();
      XPDLActivity xpdlActivity;
      foreach (FAObject faObjectInSplit in faSplit.NextError)
      {
        xpdlActivity = MakeObject(faObjectInSplit, xpdlWorkflowProcess);
        if (xpdlActivity != null)
        {
          retValue.Add(xpdlActivity);
        }
      }
      return retValue;
    }

    private void MakeTransition(XPDLActivity source, XPDLActivity target, XPDLWorkflowProcess xpdlWorkflowProcess, bool exceptionFlow)
    {
      XPDLTransition xpdlTransition = new XPDLTransition(xpdlDocument, false);
      // A null source or target leaves From or To unset; the transition is still appended.
      if (source != null)
      {
        xpdlTransition.From = source.Id;
      }
      if (target != null)
      {
        xpdlTransition.To = target.Id;
      }
      if (exceptionFlow)
      {
        // Passing null text marks the condition empty, so the transition only carries Type
        // EXCEPTION.
        xpdlTransition.MakeOrGetCondition().Update(XPDLCondition.ConditionType.EXCEPTION , null);
      }
      xpdlWorkflowProcess.MakeOrGetTransitions().AppendChild(xpdlTransition);
    }
  }
}
