/*
 * Converts a BPMN activity's multi-instance loop settings to and from the attributes of an XPDL
 * LoopMultiInstance element. Update and ImportTo follow the same branching. The condition, loop
 * counter and ordering are always copied, the flow condition only for Parallel ordering, and the
 * complex flow-condition expression only when that flow condition is Complex.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Loop
{
    public class XPDLLoopMultiInstance : XPDLElement
    {
        public XPDLLoopMultiInstance(XPDLDocument document, bool isLoading)
            : base("LoopMultiInstance", document, isLoading)
        {
        }

        public void Update(BPMNActivity bpmnActivity)
        {
            SetAttribute("MI_Condition", SupportingTypeUtil.Instance.GetExpressionBody(bpmnActivity.GetAttributeByName("MI_Condition")));
            SetAttribute("LoopCounter", bpmnActivity.GetAttributeByNameIfConditionsFulfilled("LoopCounter").GetIntAttributeValue().ToString());

            string miOrdering = bpmnActivity.GetAttributeByName("MI_Ordering").GetStringAttributeValue();
            SetAttribute("MI_Ordering", miOrdering);
            // Attributes that do not apply are removed so a value from an earlier update does not
            // linger. Non-parallel ordering drops both flow-condition attributes, and a parallel
            // ordering whose flow condition is not Complex drops only ComplexMI_FlowCondition.
            if (miOrdering == "Parallel")
            {
                string miFlowCondition = bpmnActivity.GetAttributeByName("MI_FlowCondition").GetStringAttributeValue();
                SetAttribute("MI_FlowCondition", miFlowCondition);
                if (miFlowCondition == "Complex")
                {
                    SetAttribute("ComplexMI_FlowCondition", SupportingTypeUtil.Instance.GetExpressionBody(bpmnActivity.GetAttributeByName("ComplexMI_FlowCondition")));
                }
                else
                {
                    RemoveAttribute("ComplexMI_FlowCondition");
                }
            }
            else
            {
                RemoveAttribute("MI_FlowCondition");
                RemoveAttribute("ComplexMI_FlowCondition");
            }
        }

        public bool ImportTo(BPMNActivity bpmnActivity)
        {
            SupportingTypeUtil.Instance.SetExpressionBody(bpmnActivity.GetAttributeByName("MI_Condition"), GetAttribute("MI_Condition"));
            bpmnActivity.GetAttributeByNameIfConditionsFulfilled("LoopCounter").SetBasicTypeAttributeValue(GetAttribute("LoopCounter"));

            string miOrdering = GetAttribute("MI_Ordering");
            bpmnActivity.GetAttributeByName("MI_Ordering").SetStringAttributeValue(miOrdering);
            // Import only sets values. When the ordering is not Parallel, or the flow condition is
            // not Complex, the activity's matching attributes keep whatever values they already
            // had.
            if (miOrdering == "Parallel")
            {
                string miFlowCondition = GetAttribute("MI_FlowCondition");
                bpmnActivity.GetAttributeByName("MI_FlowCondition").SetStringAttributeValue(miFlowCondition);
                if (miFlowCondition == "Complex")
                {
                    SupportingTypeUtil.Instance.SetExpressionBody(bpmnActivity.GetAttributeByName("ComplexMI_FlowCondition"), GetAttribute("ComplexMI_FlowCondition"));
                }
            }

            // Always true; no path here reports failure.
            return true;
        }
    }
}
