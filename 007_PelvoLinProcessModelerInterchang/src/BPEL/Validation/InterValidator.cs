/*
 * Adds BPEL-specific rules on top of BPELValidator for intermediate events and activities. Each
 * rule records a violation on the offending element through AddViolation rather than throwing, so
 * one pass can collect several findings. The constructor only hands the WSDL suite to the base
 * class.
 */
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Interchange.WSDL;
using PelvoLin.ProcessModeler.Core.Validation.Violations;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Validation {
	public class InterValidator : BPELValidator {
		public InterValidator(WSDLSuite wsdlSuite)
			: base(wsdlSuite) {
		}

        #region Accessors

		public override void Validate(BPMNIntermediateEvent intermediateEvent) {
			// A link event may have incoming or outgoing sequence flows, but not both at once.
			if(intermediateEvent.IsEventTypeLink) {
				if(intermediateEvent.CountIncomingSequenceFlows() > 0 && intermediateEvent.CountOutgoingSequenceFlows() > 0)
					intermediateEvent.AddViolation(TViolationCode.E213_201);
			}
			if(intermediateEvent.IsEventTypeCompensation)
				if(!intermediateEvent.HasTarget())
                    intermediateEvent.AddViolation(TViolationCode.E213_202);
		}

		public override void Validate(BPMNActivity activity) {
            // Sorts the outgoing flows into three counts by condition type: none, expression, and
            // any other type.
            int noOfExpressionTypeNoneSequenceFlows = 0;
            int noOfExpressionTypeExpressionSequenceFlows = 0;
            int noOfExpressionTypeOthersSequenceFlows = 0;
            foreach(BPMNSequenceFlow sequenceFlow in activity.GetOutgoingSequenceFlows())
                if(sequenceFlow.IsConditionTypeNone())
                    noOfExpressionTypeNoneSequenceFlows++;
                else if(sequenceFlow.IsConditionTypeExpression())
                    noOfExpressionTypeExpressionSequenceFlows++;
                else
                    noOfExpressionTypeOthersSequenceFlows++;

            // Flagged when more than one flow has another condition type, or when unconditional
            // and expression flows are mixed; for example, two unconditional flows plus one
            // expression flow give counts 2, 1, 0 and are flagged.
            if(noOfExpressionTypeOthersSequenceFlows > 1 || (noOfExpressionTypeNoneSequenceFlows > 0 && noOfExpressionTypeExpressionSequenceFlows > 0))
                activity.AddViolation(TViolationCode.E220_201);

            Hashtable errorCodes = new Hashtable();
            // Error codes already seen on this activity's error border events; the first repeat
            // adds one violation and stops the scan.
            foreach(BPMNIntermediateEvent borderIntermediateEvent in activity.GetBorderIntermediateEvents(true))
                if(borderIntermediateEvent.IsEventTypeError) {
                    string errorCode = borderIntermediateEvent.GetEventDetail().GetAttributeByName("ErrorCode").GetStringAttributeValue();
                    if(errorCodes.ContainsKey(errorCode)) {
                        activity.AddViolation(TViolationCode.E220_202);
                        break;
                    }
                    errorCodes.Add(errorCode, borderIntermediateEvent);
                }
		}
		#endregion
	}
}
