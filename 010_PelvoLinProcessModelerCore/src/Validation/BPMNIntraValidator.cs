using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.Validation.Violations;

namespace PelvoLin.ProcessModeler.Core.Validation
{
	/// <summary>
	/// The BPMN rules on the attributes of one element.
	/// </summary>
	public class BPMNIntraValidator : EmptyValidator
	{
		/// <summary>
		/// A sequence flow with the condition type Expression needs an expression.
		/// </summary>
		public override void Validate(BPMNSequenceFlow sequenceFlow)
		{
			if (sequenceFlow.IsConditionTypeExpression())
			{
				BPMNAttribute condition = sequenceFlow.GetAttributeByName("ConditionExpression");
				object expression = condition == null ? null : condition.GetAttributeValue();
				BPMNAttribute body = expression is BPMNSupportingType ? ((BPMNSupportingType)expression).GetAttributeByName("ExpressionBody") : null;
				string text = body == null ? null : body.GetStringAttributeValue();
				if (text == null || text.Trim().Length == 0)
				{
					sequenceFlow.AddViolation(TViolationCode.BPMN_CONDITION_EXPRESSION_MISSING);
				}
			}
		}
	}
}
