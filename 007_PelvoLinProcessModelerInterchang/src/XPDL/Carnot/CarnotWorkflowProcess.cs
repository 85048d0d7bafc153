/*
 * Keeps a Carnot WorkflowProcess extension element in step with a BPMN process, creating its
 * Triggers and Diagrams children the first time each is needed. Update refreshes the triggers
 * first, then sets the XPDL process's AccessLevel from the result, then refreshes the diagrams.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Carnot
{
	public class CarnotWorkflowProcess: CarnotElement
	{
		public CarnotWorkflowProcess(XPDLDocument document, bool isLoading)
			: base("WorkflowProcess", document, isLoading)
		{
		}

		public void Update(BPMNProcess bpmnProcess, XPDL.Core.XPDLWorkflowProcess xpdlWorkflowProcess)
		{
			MakeOrGetTriggers().Update(bpmnProcess);
            // The Triggers child is read here only after MakeOrGetTriggers above has ensured it
            // exists. A process with one or more trigger nodes becomes PUBLIC, and one with none
            // becomes PRIVATE.
            if (Triggers.ChildNodes.Count > 0)
            {
                xpdlWorkflowProcess.SetAttribute("AccessLevel", "PUBLIC");
            }
            else
            {
                xpdlWorkflowProcess.SetAttribute("AccessLevel", "PRIVATE");
            }
            
			UpdateDiagrams(xpdlWorkflowProcess);
		}

		public void UpdateDiagrams(XPDL.Core.XPDLWorkflowProcess xpdlWorkflowProcess)
		{
			MakeOrGetDiagrams().Update(xpdlWorkflowProcess);
		}

		/// <summary>
		/// This getter does not create the child, so callers should read it only after Update has
		/// run.
		/// </summary>
		public CarnotTriggers Triggers
		{
			get { return (CarnotTriggers) GetChildElement("Triggers"); }
		}

		private CarnotTriggers MakeOrGetTriggers()
		{
			if (HasChildElement("Triggers"))
			{
				return (CarnotTriggers) GetChildElement("Triggers");
			}
			return (CarnotTriggers) AppendChild(new CarnotTriggers(XpdlDocument, false));
		}

		private CarnotDiagrams MakeOrGetDiagrams()
		{
			if (HasChildElement("Diagrams"))
			{
				return (CarnotDiagrams) GetChildElement("Diagrams");
			}
			return (CarnotDiagrams) AppendChild(new CarnotDiagrams(XpdlDocument, false));
		}
	}
}
