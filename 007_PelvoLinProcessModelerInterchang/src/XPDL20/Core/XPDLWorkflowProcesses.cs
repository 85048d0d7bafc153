/*
 * Keeps the WorkflowProcess children of a WorkflowProcesses element in step with a list of pools,
 * and passes export conversion down to each child. Update looks up each pool's process by its
 * external id and updates the matching child, appending a new one when none matches. ConvertInto
 * walks the children in document order. A static helper collects embedded sub-processes at every
 * nesting depth.
 */
using System.Collections.Generic;
using System.Xml;
using System.Collections;

using PelvoLin.ProcessModeler.Interchange.XPDL20.ConnectionObject;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Swimlane;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;


namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	public class XPDLWorkflowProcesses : XPDLElement
	{
		public XPDLWorkflowProcesses(XPDLDocument document, bool isLoading)
			: base("WorkflowProcesses", document, isLoading) 
		{
        }

        public void Update(List<BPMNPool> bpmnPools)
        {
            foreach (BPMNPool bpmnPool in bpmnPools)
            {
                GetOrMakeWorkflowProcess(bpmnPool.GetProcess().GetExternalId()).Update(bpmnPool);
            }
        }

        private XPDLWorkflowProcess GetOrMakeWorkflowProcess(string id)
        {
            // The lookup compares the Id attribute with the process's external id. A miss gives
            // null, and then a new child is appended and updated from the pool on the caller's
            // line.
            XPDLWorkflowProcess xpdlWorkflowProcess = (XPDLWorkflowProcess)GetChildElementById("WorkflowProcess", id);
            if (xpdlWorkflowProcess == null)
            {
                xpdlWorkflowProcess = (XPDLWorkflowProcess)AppendChild(new XPDLWorkflowProcess(XpdlDocument, false));
            }
            return xpdlWorkflowProcess;
        }

        public XmlNodeList GetWorkflowProcesses()
        {
            return GetChildElements("WorkflowProcess");
        }

        #region Utility functions

        public static void GetEmbeddedSubProcesses(IBPMNGraphicalElementsCollection bpmnGraphicalElementsCollection, ref ArrayList bpmnSubProcesses)
        {
            foreach (BPMNElement bpmnElement in bpmnGraphicalElementsCollection.GetGraphicalElements())
            {
                if (bpmnElement is BPMNSubProcess && ((BPMNSubProcess)bpmnElement).IsEmbedded())
                {
                    bpmnSubProcesses.Add(bpmnElement);
                    // The search is depth-first: each embedded sub-process is added before those
                    // nested in it. A non-embedded sub-process is neither added nor searched.
                    GetEmbeddedSubProcesses((BPMNSubProcess)bpmnElement, ref bpmnSubProcesses);
                }
            }
        }

        #endregion

        #region EXPORT XPDL

        public void ConvertInto(XPDLConverter converter)
        {
            foreach (XPDLWorkflowProcess xpdlWorkflowProcess in GetWorkflowProcesses())
            {
                xpdlWorkflowProcess.ConvertInto(converter);
            }
        }
        #endregion EXPORT XPDL
    }
}
