using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Task;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	/// <summary>
	/// The Implementation element of an activity: a Task for a BPMN task, a SubFlow for a reusable
	/// sub-process, a Reference for a referencing sub-process, and No when nothing implements it.
	/// Exactly one of these children is kept.
	/// </summary>
	public class XPDLImplementation : XPDLElement
	{
		private static string[] ImplementationChildNameOrder = new string[] { "No", "Task", "SubFlow", "Reference" };

		public XPDLImplementation(XPDLDocument document, bool isLoading) : base("Implementation", document, isLoading)
		{
		}

		protected override string[] ChildNameOrder
		{
			get { return ImplementationChildNameOrder; }
		}

		public void Update(BPMNTask bpmnTask)
		{
			MakeOrGetTask().Update(bpmnTask);
			KeepOnly("Task");
		}

		/// <summary>
		/// A sub-process that names no other sub-process is implemented by No.
		/// </summary>
		public void Update(BPMNSubProcess bpmnSubProcess)
		{
			if (bpmnSubProcess.IsReusable() && bpmnSubProcess.HasSubProcessRef())
			{
				((XPDLSubFlow)MakeOrGet("SubFlow")).Update(bpmnSubProcess);
				KeepOnly("SubFlow");
			}
			else if (bpmnSubProcess.IsReference() && bpmnSubProcess.HasSubProcessRef())
			{
				((XPDLReference)MakeOrGet("Reference")).Update(bpmnSubProcess);
				KeepOnly("Reference");
			}
			else
			{
				MakeOrGet("No");
				KeepOnly("No");
			}
		}

		public XPDLTask MakeOrGetTask()
		{
			return (XPDLTask)MakeOrGet("Task");
		}

		private void KeepOnly(string childName)
		{
			foreach (string name in ImplementationChildNameOrder)
			{
				if (name != childName)
				{
					RemoveChildElementsByName(name);
				}
			}
		}

		/// <summary>
		/// The activity that the implementation stands for: a sub-process for SubFlow (reusable)
		/// and Reference (referencing), a task for Task and No. Its details are imported by ImportTo.
		/// </summary>
		public BPMNActivity ConvertInto(XPDLRelationUpdater xpdlRelationUpdater)
		{
			if (HasChildElement("SubFlow"))
			{
				BPMNSubProcess subProcess = BPMNElementFactory.GetInstance().CreateCollapsedSubProcess();
				subProcess.GetAttributeByName("SubProcessType").SetStringAttributeValue(BPMNSubProcess.SUBPROCESSTYPE_REUSABLE);
				return subProcess;
			}
			if (HasChildElement("Reference"))
			{
				BPMNSubProcess subProcess = BPMNElementFactory.GetInstance().CreateCollapsedSubProcess();
				subProcess.GetAttributeByName("SubProcessType").SetStringAttributeValue(BPMNSubProcess.SUBPROCESSTYPE_REFERENCE);
				return subProcess;
			}
			return BPMNElementFactory.GetInstance().CreateTask();
		}

		public bool ImportTo(BPMNTask bpmnTask, XPDLRelationUpdater xpdlRelationUpdater)
		{
			if (HasChildElement("Task"))
			{
				return MakeOrGetTask().ImportTo(bpmnTask, xpdlRelationUpdater);
			}
			return true;
		}

		public bool ImportTo(BPMNSubProcess bpmnSubProcess, XPDLRelationUpdater xpdlRelationUpdater)
		{
			if (HasChildElement("SubFlow"))
			{
				return ((XPDLSubFlow)GetChildElement("SubFlow")).ImportTo(bpmnSubProcess, xpdlRelationUpdater);
			}
			if (HasChildElement("Reference"))
			{
				return ((XPDLReference)GetChildElement("Reference")).ImportTo(bpmnSubProcess, xpdlRelationUpdater);
			}
			return true;
		}
	}
}
