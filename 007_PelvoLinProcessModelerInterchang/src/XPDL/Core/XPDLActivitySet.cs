using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
	/// <summary>
	/// The XPDL activity set holding the workflow of a BPMN subprocess.
	/// </summary>
	public class XPDLActivitySet: XPDLWorkflowElement
	{
        //select orderly the children according the order specified by ChildNameOrder
        override protected string[] ChildNameOrder {
            get{return ActivitySetChildNameOrder;}}
        /// <summary>
        /// Children are written in this order: Activities before Transitions.
        /// </summary>
        private static string[] ActivitySetChildNameOrder = {"Activities", "Transitions"};

		//Constructor
		public XPDLActivitySet(XPDLDocument document, bool isLoading)
			: base("ActivitySet", document, isLoading)
		{
		}

		public void Update(BPMNSubProcess bpmnSubProcess)
		{
			// The Id attribute is set before the workflow update so the set carries the
			// subprocess's external id.
			SetAttribute("Id", bpmnSubProcess.GetExternalId());
			UpdateWorkflow(bpmnSubProcess);
		}
	};
}
