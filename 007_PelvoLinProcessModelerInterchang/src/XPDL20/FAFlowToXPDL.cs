/*
 * Exports a diagram as a new XPDL document built from flow-analyser graphs rather than from the
 * pools directly. The constructor makes a package, runs the analyser on each graphical elements
 * collection and turns each start it finds into a WorkflowProcess. MakeObject walks the graph
 * recursively. Each flow object gets one Activity, and each edge between two such activities
 * becomes a Transition; the error branches of a split are marked as exception flow. The
 * faObjectToActivity map is shared by all processes of the diagram, so an analyser object that has
 * a flow object is never given two activities.
 */
using System.Collections;

using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;
using PelvoLin.ProcessModeler.Interchange.XPDL20.ConnectionObject;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20
{
    public partial class FAFlowToXPDL
    {
        private XPDLDocument xpdlDocument;
        /// <summary>
        /// Maps analyser objects to the activity made for them. Only objects that carry a BPMN flow
        /// object are entered.
        /// </summary>
        private Hashtable faObjectToActivity = new Hashtable();

        public FAFlowToXPDL(BPMNDiagram bpmnDiagram)
        {
            xpdlDocument = new XPDLDocument();
            XPDLPackage xpdlPackage = new XPDLPackage(bpmnDiagram.GetId(), bpmnDiagram.GetName(), xpdlDocument);
            xpdlDocument.AppendChild(xpdlPackage);
            // Each collection, a process or a sub-process, is cast to BPMNElement so that its id
            // and display text can name the new WorkflowProcess.
            foreach (IBPMNGraphicalElementsCollection gec in bpmnDiagram.ElementModel.GetGraphicalElementsCollections())
            {
                xpdlPackage.MakeOrGetWorkflowProcesses().AppendChild(
                    MakeProcess(new FlowAnalyser().CreateFAFlow(gec), (BPMNElement)gec));
            }
        }

        public XPDLDocument XpdlDocument
        {
            get { return this.xpdlDocument; }
        }

        private XPDLWorkflowProcess MakeProcess(FAStart faStart, BPMNElement processOrSubProcess)
        {
            XPDLWorkflowProcess xpdlWorkflowProcess = null;
            // A null start, where the analyser gave no flow, yields no process. MakeObject returns
            // null for the start itself but still builds everything after it.
            if (faStart != null)
            {
                xpdlWorkflowProcess = new XPDLWorkflowProcess(xpdlDocument, false);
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

          // Example: a split whose NextFlow is [A, end, B] and whose NextError is [C] gives plain
          // transitions to A and B, none for the end, and an exception transition to C.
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
                MakeTransition(xpdlActivity, target, xpdlWorkflowProcess, true);
              }
            }
          }
          else if (faObject is IFASingleOutput)
          {
            XPDLActivity next = MakeSingle((IFASingleOutput)faObject, xpdlWorkflowProcess);
            // Next is null when the successor is an end or has no flow object, and then no
            // transition is drawn.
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

        private ArrayList MakeSplit(FASplit faSplit, XPDLWorkflowProcess xpdlWorkflowProcess)
        {
            ArrayList result = new ArrayList();
            XPDLActivity createdActivity;
            // Null results from ends and objects without a flow object are dropped, so the list
            // holds only activities that can be linked to.
            foreach (FAObject faObject in faSplit.NextFlow)
            {
                createdActivity = MakeObject(faObject, xpdlWorkflowProcess);
                if (createdActivity != null)
                {
                    result.Add(createdActivity);
                }
            }
            return result;
        }

        private ArrayList MakeSplitError(FASplit faSplit, XPDLWorkflowProcess xpdlWorkflowProcess)
        {
            ArrayList result = new ArrayList();
            XPDLActivity createdActivity;
            // Works the same way as MakeSplit but over the error branches; the caller marks these
            // links as exception flow.
            foreach (FAObject faObject in faSplit.NextError)
            {
                createdActivity = MakeObject(faObject, xpdlWorkflowProcess);
                if (createdActivity != null)
                {
                    result.Add(createdActivity);
                }
            }
            return result;
        }

        private void MakeTransition(XPDLActivity source, XPDLActivity target, XPDLWorkflowProcess xpdlWorkflowProcess, bool exceptionFlow)
        {
            XPDLTransition xpdlTransition = new XPDLTransition(xpdlDocument, false);
            // From and To stay unset for a null end. The callers in this class pass only non-null
            // activities.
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
                // An exception link carries an EXCEPTION condition with no expression. A normal
                // link gets no Condition element.
                xpdlTransition.MakeOrGetCondition().Update(XPDLCondition.ConditionType.EXCEPTION, null);
            }
            xpdlWorkflowProcess.MakeOrGetTransitions().AppendChild(xpdlTransition);
        }
    }
}
