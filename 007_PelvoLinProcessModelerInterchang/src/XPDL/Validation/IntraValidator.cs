/*
 * Checks model elements one at a time and attaches violation codes to them. Each Validate overload
 * inspects the attributes or event type of one element kind. Every EX_ code is added only when the
 * CarnotSupport flag inherited from XPDLValidator is set, while most W_ warnings are added
 * regardless of it. Several overloads return early once a case is settled, so the later checks for
 * that element are skipped. The flow object, pool and process overloads add nothing.
 */
using System;
using System.Collections;

using PelvoLin.ProcessModeler.Core.Validation.Violations;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

using PelvoLin.ProcessModeler.Interchange.XPDL.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Validation
{
    public class IntraValidator : XPDLValidator
    {
        public IntraValidator() { }

        /*
         * BPMNObject
        */
        public override void Validate(BPMNObject bpmnObject)
        {
            if(base.CarnotSupport)
            {
                SystemDefinedAttribute idAttribute = bpmnObject.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.ID);
                // The ID value's string form may be at most 48 characters long. A missing
                // attribute or a null value skips the check.
                if(idAttribute != null && idAttribute.Value != null && idAttribute.Value.ToString().Length > 48)
                {
                    bpmnObject.AddViolation(TViolationCode.EX_ID_48);
                }
            }
        }

        /*
        * BPMNFlowObject
        */
        public override void Validate(BPMNFlowObject flowObject)
        {
        }

        /*
        * BPMNStartEvent
        */
        public override void Validate(BPMNStartEvent startEvent)
        {
            // Every start event gets W_EV_101 first, whatever its event type and whatever the
            // flag.
            startEvent.AddViolation(TViolationCode.W_EV_101);

            if(base.CarnotSupport)
            {
                // None, Message and Timer start events are accepted and Multiple is checked
                // trigger by trigger. Any other type falls through to EX_EV_101.
                if(startEvent.IsEventTypeNone)
                    return;

                if(startEvent.IsEventTypeMessage)
                    return;

                if(startEvent.IsEventTypeTimer)
                    return;

                if(startEvent.IsEventTypeMultiple)
                {
                    BPMNAttribute triggerAttribute = startEvent.GetAttributeByName("Trigger");

                    // Example: trigger details Message then Error add one EX_EV_102 at Error. The
                    // break keeps it to at most one EX_EV_102 per event, however many triggers are
                    // disallowed.
                    foreach(BPMNEventDetail eventDetail in triggerAttribute.GetAttributeValuesCollection())
                    {
                        string eventType = eventDetail.GetAttributeByName("EventDetailType").GetStringAttributeValue();

                        if(!eventType.Equals("Message") && !eventType.Equals("Timer"))
                        {
                            startEvent.AddViolation(TViolationCode.EX_EV_102);
                            break;
                        }
                    }

                    // Returning here means a Multiple event never also receives EX_EV_101.
                    return;
                }
                    
                startEvent.AddViolation(TViolationCode.EX_EV_101);
            }
        }

        /*
        * BPMNEndEvent
        */
        public override void Validate(BPMNEndEvent endEvent)
        {
            // Each end event gets exactly one of W_EE_102 (compensation) or W_EE_101 (all other
            // types).
            if(endEvent.IsEventTypeCompensation)
                endEvent.AddViolation(TViolationCode.W_EE_102);
            else
                endEvent.AddViolation(TViolationCode.W_EE_101);

            // When the flag is set, any end event type other than None also gets EX_EE_101.
            if(base.CarnotSupport && !endEvent.IsEventTypeNone)
            {
                endEvent.AddViolation(TViolationCode.EX_EE_101);
            }
        }

        /*
         * BPMNIntermediateEvent
        */
        public override void Validate(BPMNIntermediateEvent intermediateEvent)
        {
            // The compensation warning is added independently of the flag and of the checks below.
            if(intermediateEvent.IsEventTypeCompensation)
            {
                intermediateEvent.AddViolation(TViolationCode.W_IE_101);
            }

            if(base.CarnotSupport)
            {
                // Timer is accepted outright, and Multiple needs every trigger detail to be Timer
                // or Error. Otherwise only Message, Error and Link are accepted, so a compensation
                // event gets both W_IE_101 and EX_IE_101.
                if(intermediateEvent.IsEventTypeTimer)
                    return;

                if(intermediateEvent.IsEventTypeMultiple)
                {
                    BPMNAttribute triggerAttribute = intermediateEvent.GetAttributeByName("Trigger");

                    foreach(BPMNEventDetail eventDetail in triggerAttribute.GetAttributeValuesCollection())
                    {
                        string eventType = eventDetail.GetAttributeByName("EventDetailType").GetStringAttributeValue();

                        if(!eventType.Equals("Timer") && !eventType.Equals("Error"))
                        {
                            intermediateEvent.AddViolation(TViolationCode.EX_IE_102);
                            break;
                        }
                    }

                    return;
                }

                if(!intermediateEvent.IsEventTypeMessage && !intermediateEvent.IsEventTypeError && !intermediateEvent.IsEventTypeLink)
                {
                    intermediateEvent.AddViolation(TViolationCode.EX_IE_101);
                }
            }
        }

        /*
        * BPMNActivity
        */
        public override void Validate(BPMNActivity activity)
        {
            if(base.CarnotSupport)
            {
                // A Standard loop is flagged only when LoopMaximum has a value greater than 0: 5
                // gives EX_SQ_101, while an unset value or 0 passes. MultiInstance loops always
                // get EX_SQ_102 when the flag is set.
                string loopType = activity.GetAttributeByName("LoopType").GetStringAttributeValue();
                if(loopType.Equals("Standard"))
                {
                    BPMNAttribute loopMaximumAttribute = activity.GetAttributeByName("LoopMaximum");
                    if(loopMaximumAttribute.GetAttributeValue() != null && loopMaximumAttribute.GetIntAttributeValue() > 0)
                    {
                        activity.AddViolation(TViolationCode.EX_SQ_101);

                        return;
                    }
                }
                else if(loopType.Equals("MultiInstance"))
                {
                    activity.AddViolation(TViolationCode.EX_SQ_102);
                }
            }
        }

        /*
        * BPMNSubProcess
        */
        public override void Validate(BPMNSubProcess subProcess)
        {
            // Transaction subprocesses get W_SP_102 whatever the CarnotSupport flag is.
            if(subProcess.GetAttributeByName("IsATransaction").GetBoolAttributeValue())
            {
                subProcess.AddViolation(TViolationCode.W_SP_102);
            }
        }

        /*
        * BPMNTask
        */
        public override void Validate(BPMNTask task)
        {

            if(base.CarnotSupport)
            {
                // The task type checks are independent ifs, so one task can collect several codes.
                // For example, a Receive task with Instantiate set gets EX_TK_102 and can still
                // get the performer codes below.
                string nativeType = task.GetTaskType();

                if(nativeType.Equals("Script"))
                {
                    task.AddViolation(TViolationCode.EX_TK_101);
                }
            
                if(nativeType.Equals("Receive") && task.GetAttributeByName("Instantiate").GetBoolAttributeValue())
                {
                    task.AddViolation(TViolationCode.EX_TK_102);
                }

                // Task and lane performers together may number at most one, so one of each gives a
                // total of 2 and EX_TK_103. Only the first task performer's string form is checked
                // against the 48-character limit.
                if(XPDLParticipants.NeedPerformers(task))
                {
                    ArrayList taskPerformers = XPDLParticipants.GetTaskPerformers(task);
                    ArrayList lanePerformers = XPDLParticipants.GetLanePerformers(task, false);

                    if(taskPerformers.Count + lanePerformers.Count > 1)
                    {
                        task.AddViolation(TViolationCode.EX_TK_103);
                    }
                    if(taskPerformers.Count > 0 && taskPerformers[0].ToString().Length > 48)
                    {
                        task.AddViolation(TViolationCode.EX_TK_105);
                    }
                }

                if(nativeType.Equals("None"))
                {
                    task.AddViolation(TViolationCode.EX_TK_104);
                }

                // A Reference task that carries an IMPLEMENTATION system-defined attribute gets
                // EX_TK_106.
                if(nativeType.Equals("Reference"))
                {
                    if(task.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.IMPLEMENTATION) != null)
                    {
                        task.AddViolation(TViolationCode.EX_TK_106);
                    }
                }
            }
        }

        /*
        * BPMNGateway
        */
        public override void Validate(BPMNGateway gateway)
        {
            // Without the flag, event-based XOR gateways get W_GW_101. With the flag, only those
            // whose Instantiate attribute is true get EX_GW_101. Complex gateways always get
            // W_GW_103.
            if(gateway.IsXOREventGateway())
            {
                if(base.CarnotSupport)
                {
                    if(gateway.GetAttributeByName("Instantiate").GetBoolAttributeValue())
                    {
                        gateway.AddViolation(TViolationCode.EX_GW_101);
                        return;
                    }
                }
                else
                {
                    gateway.AddViolation(TViolationCode.W_GW_101);
                    return;
                }
            }
            else if(gateway.IsComplexGateway())
            {
                gateway.AddViolation(TViolationCode.W_GW_103);
            }
        }

        /*
        * BPMNPool
        */
        public override void Validate(BPMNPool pool)
        {
        }

        /*
        * BPMNProcess
        */
        public override void Validate(BPMNProcess process)
        {
        }
    }
}
