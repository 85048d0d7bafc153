/*
 * Turns a timer intermediate event into a BPEL onAlarm element, and turns it back. Construction
 * stores the duration and deadline expressions as the "for" and "until" attributes, then attaches
 * one child activity, either built from a flow-analysis object or passed in ready-made.
 * ConvertInto creates a timer intermediate event and copies the two attributes into its TimeCycle
 * and TimeDate details. It then converts the child and places the event in front of the child's
 * flow objects.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core
{
    /*
    <onAlarm for="duration-expr"? until="deadline-expr"?>
       activity
    </onAlarm>
    */

    /// <summary>
    /// for converting Intermediate Event of type "Timer" to activity
    /// </summary>
    public class BPELOnAlarm : BPELActivity
    {
        public BPELOnAlarm(BPELDocument document, bool isLoading)
            : base("onAlarm", document, isLoading)
        {
        }

        public BPELOnAlarm(BPMNIntermediateEvent bpmnIntermediateEvent, FAObject faObject, string durationExpr, string deadlineExpr, BPELDocument document)
            : base("onAlarm", bpmnIntermediateEvent.GetExternalId(), document)
        {
            // The attributes are set before the child is attached; an onAlarm given neither
            // expression gets no timing attribute at all.
            Init(durationExpr, deadlineExpr);
            CreateChildActivityOrEmpty(this, faObject);
        }

        public BPELOnAlarm(BPMNIntermediateEvent bpmnIntermediateEvent, BPELActivity activity, string durationExpr, string deadlineExpr, BPELDocument document)
            : base("onAlarm", bpmnIntermediateEvent.GetExternalId(), document)
        {
            Init(durationExpr, deadlineExpr);
            AppendChild(activity);
        }

        public BPELOnAlarm(string pmId, BPELActivity activity, string durationExpr, string deadlineExpr, BPELDocument document)
            : base("onAlarm", pmId, document)
        {
            Init(durationExpr, deadlineExpr);
            AppendChild(activity);
        }

        private void Init(string durationExpr, string deadlineExpr)
        {
            // Null and empty strings are treated alike and leave the attribute absent, so
            // HasAttribute in UpdateBPMNElement later reports false for it.
            if (null != durationExpr && durationExpr.Length > 0)
            {
                SetAttribute("for", durationExpr);
            }
            if (null != deadlineExpr && deadlineExpr.Length > 0)
            {
                SetAttribute("until", deadlineExpr);
            }
        }

        public void UpdateBPMNElement(BPMNIntermediateEvent bpmnIntermediateEvent)
        {
            // The type is set before the event detail is read; a missing "for" or "until" leaves
            // the matching detail untouched.
            bpmnIntermediateEvent.SetEventTypeTimer();
            if (HasAttribute("for"))
            {
                // The duration goes to TimeCycle; for example, for="PT1H" gives TimeCycle "PT1H".
                bpmnIntermediateEvent.GetEventDetail().
                    GetAttributeByName("TimeCycle").
                    SetStringAttributeValue(GetAttribute("for"));
            }
            if (HasAttribute("until"))
            {
                // The deadline expression is copied unchanged into TimeDate.
                bpmnIntermediateEvent.GetEventDetail().
                    GetAttributeByName("TimeDate").
                    SetStringAttributeValue(GetAttribute("until"));
            }
        }

        public override void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject, out BPMNSequenceFlow outgoingSequenceFlow)
        {
            // each "onAlarm" will be changed to an Intermediate Event "Timer"
            startFlowObject = BPMNElementFactory.GetInstance().CreateIntermediateEvent();
            BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, startFlowObject, this);
            UpdateBPMNElement((BPMNIntermediateEvent)startFlowObject);

            outgoingSequenceFlow = null;
            BPMNFlowObject endFlowObject = null;

            BPELActivity activity = GetActivity();
            if (null != activity)
            {
                // The child's first flow object comes back in endFlowObject and its trailing flow
                // in outgoingSequenceFlow, which this method hands to its caller unchanged when
                // the child produced an object.
                activity.ConvertInto(containingPool, containingSubProcess, out endFlowObject, out outgoingSequenceFlow);
            }

            if (null != endFlowObject)
            {
                // Example: an onAlarm wrapping an invoke gives timer event → service task, and the
                // caller receives the task's outgoing flow.
                AddOutgoingSequenceFlow(startFlowObject).SetTarget(endFlowObject);
            }
            else
            {
                // When there is no child, or the child produced no flow object, the event's own
                // new flow is returned with no target, for the caller to connect.
                outgoingSequenceFlow = AddOutgoingSequenceFlow(startFlowObject);
            }
        }
    }
}
