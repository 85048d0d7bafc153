/*
 * Represents a BPEL while loop, built either from explicit values or from a flow-analysis loop,
 * and converts it into a BPMN exclusive gateway that guards the loop body. The child activities
 * are converted one by one and wired so that each is entered on the loop condition and flows back
 * to the gateway. A default flow from the gateway leaves the loop.
 */
using System.Collections;
using System.Xml;

using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;


namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core.StructureActivity
{
  public class BPELWhile : BPELLoop
  {
    private static string[] WhileChildNameOrder = new string[] { "target", "source" };

    protected override string[] ChildNameOrder
    {
      // Allowed child names are target and source followed by every activity name, so the body can
      // be any activity; the array is rebuilt on each read.
      get
      {
        ArrayList result = new ArrayList();
        result.AddRange(WhileChildNameOrder);
        result.AddRange(BPELActivity.ActivityNames);
        return (string[])result.ToArray(typeof(string));
      }
    }

    public BPELWhile(BPELDocument document, bool isLoading) : base("while", document, isLoading) { }
    
    public BPELWhile(string pmId, string name, string condition, BPELDocument document) 
      : base("while", pmId, name, document)
    {
      ConditionAttr = condition;
    }

    /// <summary>
    /// The id comes from the loop's sequence flow external id and the condition from the inherited
    /// GetLoopCondition. When the loop ends in a split, that split's outgoing flow at LoopIndex is
    /// passed to CreateChild.
    /// </summary>
    public BPELWhile(FALoop faLoop, BPELDocument document) 
      : base("while", faLoop.GetLoopSequenceFlow().GetExternalId(), faLoop.ExportName(true), faLoop, document)
    {
      ConditionAttr = GetLoopCondition();

      if (faLoop.End is FASplit)
      {
        CreateChild((FAObject)((FASplit)faLoop.End).NextFlow[faLoop.LoopIndex]);
      }
    }

    public override void ConvertInto(BPMNPool containingPool, 
				     BPMNSubProcess containingSubProcess, 
				     out BPMNFlowObject startFlowObject, 
				     out BPMNSequenceFlow outgoingSequenceFlow)
    {
      startFlowObject = BPMNElementFactory.GetInstance().CreateGateway();
      BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, startFlowObject, this);

      startFlowObject.GetAttributeByName("GatewayType").SetStringAttributeValue("Exclusive");

      BPMNFlowObject outgoingFlowObject;

      foreach (XmlNode childNode in ChildNodes)
      {
        if (childNode is BPELActivity)
        {
          ((BPELActivity)childNode).ConvertInto(containingPool, 
						containingSubProcess, 
						out outgoingFlowObject,
						out outgoingSequenceFlow);

          if (outgoingFlowObject != null) 
          {
            BPMNSequenceFlow bpelWhileNextSequenceFlow = BPMNElementFactory.GetInstance().CreateSequenceFlow();
            BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, 
							 containingSubProcess, 
							 bpelWhileNextSequenceFlow, 
							 startFlowObject, 
							 outgoingFlowObject);

	          SupportingTypeUtil.Instance.SetExpressionBody(bpelWhileNextSequenceFlow, ConditionAttr);
            if (outgoingSequenceFlow != null)
            {
              outgoingSequenceFlow.SetTarget(startFlowObject);
            }
          }
        }
      }

      // The gateway's final outgoing flow is marked Default, so it is taken when the condition
      // fails and leads out of the loop; it overwrites whatever flow the last child returned.
      outgoingSequenceFlow = AddOutgoingSequenceFlow(startFlowObject);
      outgoingSequenceFlow.GetAttributeByName("ConditionType").SetStringAttributeValue("Default");
    }
  }
}
