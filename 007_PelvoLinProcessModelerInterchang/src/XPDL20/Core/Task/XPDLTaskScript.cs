/*
 * Copies a task's Script attribute into the text of a Script child and back; on import the task
 * type is first set to "Script", and the result is always true.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Task
{
	public class XPDLTaskScript : XPDLElement
	{
		public XPDLTaskScript(XPDLDocument document, bool isLoading) : base("TaskScript", document, isLoading) { }

		public void Update(BPMNTask bpmnTask)
		{
			MakeOrGet("Script").InnerText = bpmnTask.GetAttributeByName("Script").GetStringAttributeValue();
		}

        public bool ImportTo(BPMNTask bpmnTask)
		{
			bool isImported = true;
            bpmnTask.GetAttributeByName("TaskType").SetStringAttributeValue("Script");

            bpmnTask.GetAttributeByName( "Script" ).SetStringAttributeValue( MakeOrGet( "Script" ).InnerText );
            return isImported;
		}
	}
}
