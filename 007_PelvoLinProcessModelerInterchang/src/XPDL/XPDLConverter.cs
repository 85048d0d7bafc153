/*
 * Builds, when constructed, one BPMN pool holding a new BPMN process for each workflow process in
 * the given set. It names each pool from its workflow process, adds the pool to the element model
 * and keeps a convert info keyed by the workflow process object. Later lookups read only that
 * table, either directly by object or by scanning its keys for a matching Id.
 */
using System;
using System.Collections;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Interchange.XPDL.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL {
	public class XPDLConverter {
		private XPDLWorkflowProcesses xpdlWorkflowProcesses;
		private bool xorMarkerVisible;
		// convert infos per XPDLWorkflowProcess
		private Hashtable processConvertInfos = new Hashtable();

        public XPDLConverter(XPDLWorkflowProcesses xpdlWorkflowProcesses, 
			bool xorMarkerVisible, BPMNElementModel elementModel) 
		{
			this.xpdlWorkflowProcesses = xpdlWorkflowProcesses;
			this.xorMarkerVisible = xorMarkerVisible;

			// creates all BPMNPools and BPMNProcesses
			foreach (XPDLWorkflowProcess xpdlWorkflowProcess in
				xpdlWorkflowProcesses.GetWorkflowProcesses()) {
				BPMNPool bpmnPool =
					BPMNElementFactory.GetInstance().CreatePool();
				BPMNProcess bpmnProcess =
					BPMNElementFactory.GetInstance().CreateProcess();
				bpmnPool.SetProcess(bpmnProcess);
				XPDLUtil.Instance.UpdateConvertedBpmnObject(elementModel,
					bpmnProcess, xpdlWorkflowProcess);
				bpmnPool.GetAttributeByName("Name").
					SetStringAttributeValue(xpdlWorkflowProcess.NameAttr);
				elementModel.AddElement(bpmnPool);
				// Hashtable.Add throws ArgumentException if the same workflow process object is
				// listed twice.
				processConvertInfos.Add(xpdlWorkflowProcess,
					new XPDLProcessConvertInfo(this, xpdlWorkflowProcess,
					bpmnPool));
			}
		}

		public XPDLWorkflowProcesses XpdlWorkflowProcesses {
			get {
				return xpdlWorkflowProcesses;
			}
		}
		public bool XorMarkerVisible {
			get {
				return xorMarkerVisible;
			}
		}

		// Returns the XPDLProcessConvertInfo for the given XPDLWorkflowProcess.
		public XPDLProcessConvertInfo GetProcessConvertInfo(
			XPDLWorkflowProcess xpdlWorkflowProcess) {
			// Returns null for any workflow process that was not in the set given to the
			// constructor.
			if (processConvertInfos.Contains(xpdlWorkflowProcess))
				return (XPDLProcessConvertInfo)
					processConvertInfos[xpdlWorkflowProcess];
			else
				return null;
		}

		// Returns the converted BPMNProcess for the given XPDLWorkflowProcess.
		public BPMNProcess GetProcess(string xpdlWorkflowProcessId) {
			// Linear scan over the keys in hash order; if two processes share an Id the first one
			// enumerated wins, and null means no match.
			foreach (XPDLWorkflowProcess process in
				processConvertInfos.Keys)
				if (process.Id == xpdlWorkflowProcessId)
					return (((XPDLProcessConvertInfo)
						processConvertInfos[process]).BpmnPool.GetProcess());
			return null;
		}
	}
}
