/*
 * Holds per-process state while XPDL is converted to BPMN: the converter, the source workflow
 * process, the target pool and three Hashtables keyed by id. The constructor creates one new BPMN
 * sub-process for every activity set up front, so GetSubProcess can return it before or during
 * conversion. Activities are registered in separate source and target maps, and every lookup
 * returns null for an unknown id. Registering an id again overwrites the earlier entry.
 */
#region

using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;

#endregion

namespace PelvoLin.ProcessModeler.Interchange.XPDL20
{
	/// <summary>
	/// Summary description for XPDLProcessConvertInfo.
	/// </summary>
	public class XPDLProcessConvertInfo
	{
		private XPDLConverter xpdlConverter;
		private XPDLWorkflowProcess xpdlWorkflowProcess;
		private BPMNPool bpmnPool;

		/// <summary>
		/// Maps an activity set id to the BPMNSubProcess created for it in the constructor.
		/// </summary>
		private Hashtable activitySetRegistry = new Hashtable();
		private Hashtable sourceActivityRegistry = new Hashtable();
		private Hashtable targetActivityRegistry = new Hashtable();

		public XPDLProcessConvertInfo(
			XPDLConverter xpdlConverter, XPDLWorkflowProcess xpdlWorkflowProcess, BPMNPool bpmnPool)
		{
			this.xpdlConverter = xpdlConverter;
			this.xpdlWorkflowProcess = xpdlWorkflowProcess;
			this.bpmnPool = bpmnPool;

			foreach (XPDLActivitySet xpdlActivitySet in xpdlWorkflowProcess.MakeOrGetActivitySets().GetActivitiySets())
			{
				// A duplicate activity set id replaces the earlier sub-process, because the
				// Hashtable indexer overwrites.
				this.activitySetRegistry[xpdlActivitySet.Id] = BPMNElementFactory.GetInstance().CreateSubProcess();
			}
		}

		public XPDLConverter XpdlConverter
		{
			get { return xpdlConverter; }
		}

		public XPDLWorkflowProcess XpdlWorkflowProcess
		{
			get { return xpdlWorkflowProcess; }
		}

		public BPMNPool BpmnPool
		{
			get { return bpmnPool; }
		}

		public BPMNSubProcess GetSubProcess(string activitySetId)
		{
			// Contains is checked first, so a missing id returns null explicitly; a null id throws
			// from Hashtable.
			if (this.activitySetRegistry.Contains(activitySetId))
			{
				return (BPMNSubProcess) this.activitySetRegistry[activitySetId];
			}
			return null;
		}

		public void RegisterSourceAndTargetActivity(XPDLActivity xpdlActivity, BPMNElement bpmnElement)
		{
			// The same BPMN element is stored under the activity id in both maps, so both lookups
			// return it.
			RegisterSourceActivity(xpdlActivity, bpmnElement);
			RegisterTargetActivity(xpdlActivity, bpmnElement);
		}

		public void RegisterSourceActivity(XPDLActivity xpdlActivity, BPMNElement bpmnElement)
		{
			this.sourceActivityRegistry[xpdlActivity.Id] = bpmnElement;
		}

		public void RegisterTargetActivity(XPDLActivity xpdlActivity, BPMNElement bpmnElement)
		{
			this.targetActivityRegistry[xpdlActivity.Id] = bpmnElement;
		}

		public BPMNElement GetSourceActivity(string activityId)
		{
			if (this.sourceActivityRegistry.Contains(activityId))
			{
				return (BPMNElement) this.sourceActivityRegistry[activityId];
			}
			return null;
		}

		public BPMNElement GetTargetActivity(string activityId)
		{
			if (this.targetActivityRegistry.Contains(activityId))
			{
				return (BPMNElement) this.targetActivityRegistry[activityId];
			}
			return null;
		}
	}
}
