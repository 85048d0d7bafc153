/*
 * Holds lookup state shared while one XPDL workflow process is converted into one BPMN pool. The
 * constructor creates an empty BPMN sub-process for each activity set in the process, and
 * GetSubProcess later finds it by set id. Converted activities are registered by XPDL id in a
 * source map and a target map, which may point at different BPMN elements. Each registration also
 * records the reverse BPMN-to-XPDL mapping.
 */
using System;
using System.Collections;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

using PelvoLin.ProcessModeler.Interchange.XPDL.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL
{
	public class XPDLProcessConvertInfo
	{
		// package level data
		private XPDLConverter xpdlConverter;

		// process level data
		private XPDLWorkflowProcess xpdlWorkflowProcess;
		private BPMNPool bpmnPool;

		// activitystruct level data
		private Hashtable activitySetRegistry   = new Hashtable();
		private Hashtable sourceActivityRegistry = new Hashtable();
		private Hashtable targetActivityRegistry = new Hashtable();
        private Hashtable bpmnToXpdlRegistry = new Hashtable();

		public XPDLProcessConvertInfo (XPDLConverter xpdlConverter, XPDLWorkflowProcess xpdlWorkflowProcess, BPMNPool bpmnPool)
		{
			this.xpdlConverter         = xpdlConverter;
			this.xpdlWorkflowProcess   = xpdlWorkflowProcess;
			this.bpmnPool              = bpmnPool;

			foreach (XPDLActivitySet xpdlActivitySet in xpdlWorkflowProcess.MakeOrGetActivitySets().GetActivitiySets())
			{
				// Sub-processes are keyed by activity set id; a repeated id keeps only the last
				// sub-process created.
				activitySetRegistry [xpdlActivitySet.Id] = BPMNElementFactory.GetInstance().CreateSubProcess();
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

		public BPMNSubProcess GetSubProcess (string activitySetId)
		{
			if (activitySetRegistry.Contains (activitySetId) == true)
			{
				return (BPMNSubProcess)activitySetRegistry [activitySetId];
			}

			return null;
		}

		public void RegisterSourceAndTargetActivity (XPDLActivity xpdlActivity, BPMNElement bpmnElement)
		{
			// Stores the same element as both the source and the target of the activity.
			RegisterSourceActivity (xpdlActivity, bpmnElement);
			RegisterTargetActivity (xpdlActivity, bpmnElement);
		}

		public void RegisterSourceActivity (XPDLActivity xpdlActivity, BPMNElement bpmnElement)
		{
			// A later registration for the same activity id replaces the earlier element.
			sourceActivityRegistry [xpdlActivity.Id] = bpmnElement;
            // The reverse map is keyed by the BPMN element, so when several XPDL activities
            // register one element, GetRegisteredActivity returns the last of them.
            bpmnToXpdlRegistry [bpmnElement] = xpdlActivity;
		}

		public void RegisterTargetActivity (XPDLActivity xpdlActivity, BPMNElement bpmnElement)
		{
			targetActivityRegistry [xpdlActivity.Id] = bpmnElement;
            bpmnToXpdlRegistry [bpmnElement] = xpdlActivity;
		}

		public BPMNElement GetSourceActivity (string activityId)
		{
			// An unregistered id gives null rather than an exception; the target and reverse
			// lookups below behave the same way.
			if (sourceActivityRegistry.Contains (activityId) == true)
			{
				return (BPMNElement)sourceActivityRegistry [activityId];
			}

			return null;
		}

		public BPMNElement GetTargetActivity (string activityId)
		{
			if (targetActivityRegistry.Contains (activityId) == true)
			{
				return (BPMNElement)targetActivityRegistry [activityId];
			}

			return null;
        }

        public XPDLActivity GetRegisteredActivity(BPMNElement bpmnElement)
        {
            if (bpmnToXpdlRegistry.Contains(bpmnElement) == true)
            {
                return (XPDLActivity)bpmnToXpdlRegistry[bpmnElement];
            }

            return null;
        }
    }
}
