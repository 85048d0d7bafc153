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
        /// <summary>
        /// Output document built once in the constructor; the constructor is the only place that
        /// fills it.
        /// </summary>
        private XPDLDocument xpdlDocument;
        private Hashtable faObjectToActivity = new Hashtable();

        public FAFlowToXPDL(BPMNDiagram bpmnDiagram)
        {
            xpdlDocument = new XPDLDocument();
            XPDLPackage xpdlPackage = new XPDLPackage(bpmnDiagram.GetId(), bpmnDiagram.GetName(), xpdlDocument);
            xpdlDocument.AppendChild(xpdlPackage);
            // One workflow process is made for each graphical element collection, each from a
            // fresh analyser flow.
            foreach (IBPMNGraphicalElementsCollection gec in bpmnDiagram.ElementModel.GetGraphicalElementsCollections())
            {
                // MakeProcess returns null when the flow has no start, and that null is still
                // passed to AppendChild.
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
            if (faStart != null)
            {
                xpdlWorkflowProcess = new XPDLWorkflowProcess(xpdlDocument, false);
                xpdlWorkflowProcess.SetIdAndName(processOrSubProcess.GetId(), processOrSubProcess.DisplayText);
                MakeObject(faStart, xpdlWorkflowProcess);
            }
            return xpdlWorkflowProcess;
        }


        private XPDLActivity MakeSingle(IFASingleOutput faSingleOutput, XPDLWorkflowProcess xpdlWorkflowProcess)
        {
            return MakeObject(faSingleOutput.Next, xpdlWorkflowProcess);
        }

        /// <summary>
        /// Normal outgoing branches of a split; branches that produce no activity are left out of
        /// the result.
        /// </summary>
        private ArrayList MakeSplit(FASplit faSplit, XPDLWorkflowProcess xpdlWorkflowProcess)
        {
            ArrayList result = new ArrayList();
            XPDLActivity createdActivity;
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

        /// <summary>
        /// Same as MakeSplit but for the split's error branches.
        /// </summary>
        private ArrayList MakeSplitError(FASplit faSplit, XPDLWorkflowProcess xpdlWorkflowProcess)
        {
            ArrayList result = new ArrayList();
            XPDLActivity createdActivity;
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

        /// <summary>
        /// A missing source or target leaves From or To unset; exception flows carry an EXCEPTION
        /// condition.
        /// </summary>
        private void MakeTransition(XPDLActivity source, XPDLActivity target, XPDLWorkflowProcess xpdlWorkflowProcess, bool exceptionFlow)
        {
            XPDLTransition xpdlTransition = new XPDLTransition(xpdlDocument, false);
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
                xpdlTransition.MakeOrGetCondition().Update(XPDLCondition.ConditionType.EXCEPTION, null);
            }
            xpdlWorkflowProcess.MakeOrGetTransitions().AppendChild(xpdlTransition);
        }
    }
}
