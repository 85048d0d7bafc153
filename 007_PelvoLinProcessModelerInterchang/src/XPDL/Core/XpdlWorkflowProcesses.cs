/*
 * Writes BPMN pools into an XPDL WorkflowProcesses element and reads them back into a diagram,
 * alongside small element classes for transition references and activity implementations. Update
 * maps each pool's process, by external id, to a WorkflowProcess child, reusing one that already
 * exists. With CarnotSupport on, embedded subprocesses found recursively inside the pool get their
 * own WorkflowProcess as well. ConvertInto works the other way, handing one shared XPDLConverter
 * to every WorkflowProcess child.
 */
using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using System.Collections.Generic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core {
    public class XPDLWorkflowProcesses : XPDLElement {
		public XPDLWorkflowProcesses(XPDLDocument document, bool isLoading): base("WorkflowProcesses", document, isLoading) {}

        public void Update(ICollection bpmnPools) {
            foreach(BPMNPool bpmnPool in bpmnPools) {
                GetOrMakeWorkflowProcess(bpmnPool.GetProcess().GetExternalId()).Update(bpmnPool);
                if(XpdlDocument.CarnotSupport) {
                    ArrayList bpmnSubProcessesInPool = new ArrayList();
                    // Collects embedded subprocesses at every nesting depth, then writes only
                    // those that contain flow objects.
                    GetEmbeddedSubProcesses(bpmnPool.GetProcess(), ref bpmnSubProcessesInPool);
                    foreach(BPMNSubProcess bpmnSubProcess in bpmnSubProcessesInPool)
                        if(bpmnSubProcess.ContainsFlowObjects() || !XpdlDocument.CarnotSupport)
                            GetOrMakeWorkflowProcess(bpmnSubProcess.GetExternalId()).Update(bpmnSubProcess);
                }
            }
        }

        private XPDLWorkflowProcess GetOrMakeWorkflowProcess(string id) {
            // Reuses the child whose id matches, so repeated updates overwrite rather than
            // duplicate; otherwise a new child is appended at the end.
            XPDLWorkflowProcess workflowProcess = (XPDLWorkflowProcess)GetChildElementById("WorkflowProcess", id);
            if(workflowProcess == null)
                workflowProcess = (XPDLWorkflowProcess)AppendChild(new XPDLWorkflowProcess(XpdlDocument, false));
            return workflowProcess;
        }

        public System.Xml.XmlNodeList GetWorkflowProcesses() {
            return GetChildElements("WorkflowProcess");
        }

        #region Accessors
        /// <summary>
        /// Pre-order walk that descends only into embedded subprocesses: a pool holding embedded A,
        /// which holds embedded B, yields A then B, while a non-embedded subprocess is neither
        /// added nor entered.
        /// </summary>
        public static void GetEmbeddedSubProcesses(IBPMNGraphicalElementsCollection bpmnGraphicalElementsCollection, ref ArrayList bpmnSubProcesses) {
            foreach(BPMNElement element in bpmnGraphicalElementsCollection.GetGraphicalElements())
                if(element is BPMNSubProcess && ((BPMNSubProcess)element).IsEmbedded()) {
                    bpmnSubProcesses.Add(element);
                    GetEmbeddedSubProcesses((BPMNSubProcess)element, ref bpmnSubProcesses);
                }
        }

        public void ConvertInto(BPMNDiagram bpmnDiagram, bool xorMarkerVisible)
        {
            // A single converter, built from this element and the diagram's element model, is
            // passed to every WorkflowProcess child in document order.
            XPDLConverter xpdlConverter = new XPDLConverter(this, xorMarkerVisible, bpmnDiagram.ElementModel);
            foreach(XPDLWorkflowProcess workflowProcess in GetWorkflowProcesses())
                workflowProcess.ConvertInto(xpdlConverter);
        }
        #endregion
    }

	public class XPDLTransitionRef : XPDLElement {
		public XPDLTransitionRef(XPDLDocument document, bool isLoading): base("TransitionRef", document, isLoading) {}

        public XPDLTransitionRef(string id, XPDLDocument document) : base("TransitionRef", document, false) {
            // The id is encoded as an XML name token before it is stored.
            SetAttribute("Id", XmlNameUtil.Instance.EncodeNmToken(id));
        }
    }

    public class XPDLImplementation : XPDLElement {
        public XPDLImplementation(XPDLDocument document, bool isLoading): base("Implementation", document, isLoading) {}

        public void Update() {
            MakeOrGet("No");
        }

        public void Update(string id) {
            MakeOrGetTool().Update(id, XPDLTool.ToolType.Application);
        }

        /// <summary>
        /// With CarnotSupport on, Receive, Send, Service and User tasks get an Application Tool
        /// updated with the task's external id, and a Reference task with a task ref gets one
        /// updated with that ref. Any other task gets a No child, and with CarnotSupport off every
        /// task gets No.
        /// </summary>
        public void Update(BPMNTask bpmnTask)
        {
            if (XpdlDocument.CarnotSupport) {
                string taskType = bpmnTask.GetTaskType();
                if (taskType.Equals("Receive") || taskType.Equals("Send") || taskType.Equals("Service") || taskType.Equals("User"))
                    Update(bpmnTask.GetExternalId());
                else if (taskType.Equals("Reference") && bpmnTask.HasTaskRef())
                    Update(bpmnTask.GetTaskRef());
                else
                    Update();
            }
            else
                Update();
        }

        public void Update(BPMNSubProcess bpmnSubProcess) {
            MakeOrGetSubFlow().Update(bpmnSubProcess);
        }

        /// <summary>
        /// Returns null when there is no Tool child.
        /// </summary>
        public XPDLApplication GetApplication()
        {
            XPDLTool tool = (XPDLTool) GetChildElement("Tool");
            if (tool != null)
                return tool.GetApplication();

            return null;
        }

        /// <summary>
        /// Reuses an existing Tool; a new one is placed through InsertChildOrdered instead of being
        /// appended.
        /// </summary>
        private XPDLTool MakeOrGetTool() {
            if(HasChildElement("Tool"))
                return (XPDLTool) GetChildElement("Tool");
            return (XPDLTool)InsertChildOrdered(new XPDLTool(XpdlDocument, false));
        }

        public XPDLSubFlow MakeOrGetSubFlow() {
            if(HasChildElement("SubFlow"))
                return (XPDLSubFlow) GetChildElement("SubFlow");
            return (XPDLSubFlow)InsertChildOrdered(new XPDLSubFlow(XpdlDocument, false));
        }
    }
}
