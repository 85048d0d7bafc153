/*
 * Maps a BPMN task's Performers attribute to and from a TaskManual element, and on import marks
 * the task as a manual task.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Task {
  public class XPDLTaskManual : XPDLElement {
    public XPDLTaskManual(XPDLDocument document, bool isLoading)
      : base("TaskManual", document, isLoading) { }

    public void Update(BPMNTask bpmnTask) {
      MakeOrGetPerformers().Update(bpmnTask.GetAttributeByNameIfConditionsFulfilled("Performers").GetAttributeValuesCollection());
    }

    public XPDLPerformers MakeOrGetPerformers() {
      return (XPDLPerformers)MakeOrGet("Performers");
    }

    public bool ImportTo(BPMNTask bpmnTask) {
      bool result = true;
      bpmnTask.GetAttributeByName("TaskType").SetStringAttributeValue("Manual");
      // With no Performers child, the task's performer values are cleared and the result stays
      // true; otherwise the result is whatever the performer import reports.
      if (HasChildElement("Performers")) {
        result &= MakeOrGetPerformers().Import(
          bpmnTask.GetAttributeByNameIfConditionsFulfilled("Performers"));
      } else {
        bpmnTask.GetAttributeByNameIfConditionsFulfilled("Performers").ClearAttributeValues();
      }
      return result;
    }
  }
}
