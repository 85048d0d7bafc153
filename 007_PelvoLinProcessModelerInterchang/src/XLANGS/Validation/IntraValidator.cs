/*
 * Applies fixed modeling-practice rules to BPMN elements, with one Validate override per element
 * kind. Each breach is recorded by calling AddViolation on the checked element with a
 * TViolationCode. The class keeps no state, so the overrides can run in any order and any number
 * of times. An element that breaks no rule is left untouched.
 */
using System;
using System.Text.RegularExpressions;

using PelvoLin.ProcessModeler.Core.Constants;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.Validation.Violations;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Validation
{
    public class IntraValidator: XLANGSValidator
    {
        public IntraValidator()
        {
        }

        /// <summary>
        /// Timer, link, conditional and multiple start events are flagged; any other start event
        /// type passes.
        /// </summary>
        public override void Validate(BPMNStartEvent startEvent)
        {
            if (startEvent.IsEventTypeTimer ||
                startEvent.IsEventTypeLink ||
                startEvent.IsEventTypeConditional ||
                startEvent.IsEventTypeMultiple)
            {
                startEvent.AddViolation (TViolationCode.PRACTICE_START_EVENT_TYPE_XLANGS);
            }
        }

        /// <summary>
        /// Cancel, link and multiple end events all get the same code, whichever of the three
        /// matched.
        /// </summary>
        public override void Validate(BPMNEndEvent endEvent)
        {
            if (endEvent.IsEventTypeCancel ||
                endEvent.IsEventTypeLink ||
                endEvent.IsEventTypeMultiple)
            {
                endEvent.AddViolation (TViolationCode.PRACTICE_END_EVENT_TYPE_XLANGS);
            }
        }

        /// <summary>
        /// Intermediate events typed none, cancel, conditional or multiple are flagged; other types
        /// pass.
        /// </summary>
        public override void Validate(BPMNIntermediateEvent intermediateEvent)
        {
            if (intermediateEvent.IsEventTypeNone ||
                intermediateEvent.IsEventTypeCancel ||
                intermediateEvent.IsEventTypeConditional ||
                intermediateEvent.IsEventTypeMultiple)
            {
                intermediateEvent.AddViolation (TViolationCode.PRACTICE_INTERMEDIATE_EVENT_TYPE_XLANGS);
            }
        }

        public override void Validate(BPMNActivity activity)
        {

            // Only the combination is rejected. A multi-instance activity with any other ordering
            // passes, and so does a parallel ordering on an activity whose loop type is not
            // MultiInstance. Both comparisons are exact and case-sensitive.
            if (activity.GetAttributeByName ("LoopType").GetStringAttributeValue ().Equals ("MultiInstance") &&
                activity.GetAttributeByName ("MI_Ordering").GetStringAttributeValue ().Equals ("Parallel") )
            {
                activity.AddViolation (TViolationCode.PRACTICE_ACTIVITY_MULTIINSTANCE_PARALLEL_XLANGS);
            }
        }

        public override void Validate (BPMNSubProcess subProcess)
        {
            // Ad hoc is flagged only on embedded sub-processes; a sub-process that is not embedded
            // passes whatever its AdHoc value.
            if (subProcess.IsEmbedded() &&
                subProcess.GetAttributeByName ("AdHoc").GetBoolAttributeValue ())
            {
                subProcess.AddViolation (TViolationCode.PRACTICE_SUBPROCESS_ADHOC_XLANGS);
            }
        }

        public override void Validate (BPMNTask task)
        {

            string taskType = task.GetTaskType();
            // Manual, None and Script are matched case-sensitively against the string GetTaskType
            // returns.
            if (taskType.Equals("Manual") ||
                taskType.Equals("None") ||
                taskType.Equals("Script"))
            {
                task.AddViolation (TViolationCode.PRACTICE_TASK_TYPE_XLANGS);
            }
        }

        public override void Validate (BPMNGateway gateway)
        {
            if (gateway.IsComplexGateway())
            {
                gateway.AddViolation (TViolationCode.PRACTICE_COMPLEX_GATEWAY_XLANGS);
            }
        }

		public override void Validate (BPMNDiagram diagram)
		{
			// The name must start with an ASCII letter or underscore and continue with word
			// characters only; in .NET, \w also matches Unicode letters and digits. "Order_1"
			// passes, while "1Order" and "My Order" fail.
			Regex rx = new Regex ("\\A[A-Za-z_]\\w*\\Z");
			if (rx.IsMatch (diagram.GetName())==false)
			{
				diagram.AddViolation (TViolationCode.PRACTICE_DIAGRAMNAME_XLANGS);
			}
		}

        public override void Validate (BPMNProcess process)
        {
            // A process with no graphical elements skips both the name check and the ad hoc check.
            if (process.GraphicalElementsCount > 0)
            {
                //is still checked by schema lexical space
                Regex rx = new Regex("\\A[A-Za-z_]\\w*\\Z");
                if (rx.IsMatch(process.GetName()) == false)
                {
                    process.AddViolation(TViolationCode.PRACTICE_PROCESSNAME_XLANGS);
                }

                if (process.GetAttributeByName("AdHoc").GetBoolAttributeValue())
                {
                    process.AddViolation(TViolationCode.PRACTICE_PROCESS_ADHOC_XLANGS);
                }
            }
        }

        public override void Validate (BPMNObject bpmnObject)
        {
            // The token id is checked only when the attribute exists and its text is non-empty.
            // The text must parse as a Guid, and a FormatException from the constructor becomes a
            // violation instead of escaping.
            SystemDefinedAttribute sda = bpmnObject.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Drd_Token_Id);
            if (sda != null && sda.Value != null && sda.ToString() != string.Empty)
            {
                try
                {
                    new Guid(sda.ToString());
                }
                catch (FormatException)
                {
                    bpmnObject.AddViolation(TViolationCode.PRACTICE_TOKEN_ID_XLANGS);
                }
            }
        }

    }
}
