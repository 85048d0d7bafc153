/*
 * Represents a BPEL empty activity, which may carry only link targets and sources as children.
 * ConvertInto turns it into a BPMN task of type None that has one outgoing sequence flow.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;


namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core.GeneralActivity
{
  public class BPELEmpty : BPELActivity
  {
    private static string[] EmptyChildNameOrder = new string[] { "target", "source" };

    protected override string[] ChildNameOrder
    {
      get { return EmptyChildNameOrder; }
    }

    public BPELEmpty(BPELDocument document, bool isLoading) : base("empty", document, isLoading) { }
  
    public BPELEmpty(string pmId, BPELDocument document)
      : base("empty", pmId, document)
    {
    }

    public BPELEmpty(BPMNElement bpmnElement, BPELDocument document)
      : base("empty", bpmnElement, document)
    {
    }

    public override void ConvertInto(BPMNPool containingPool, 
				     BPMNSubProcess containingSubProcess, 
				     out BPMNFlowObject startFlowObject, 
				     out BPMNSequenceFlow outgoingSequenceFlow)
    {
      // The task is both the returned start object and the source of the returned outgoing flow,
      // so a caller such as BPELWhile can link into and out of this single node.
      BPMNTask bpelEmptyTask = BPMNElementFactory.GetInstance().CreateTask();
 
      BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, bpelEmptyTask, this);
      bpelEmptyTask.GetAttributeByName("TaskType").SetStringAttributeValue("None");

      startFlowObject = bpelEmptyTask;

      outgoingSequenceFlow = AddOutgoingSequenceFlow(bpelEmptyTask);
    }
  }
}
