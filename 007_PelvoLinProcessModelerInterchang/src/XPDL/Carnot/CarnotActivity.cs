/*
 * Converts a BPMN flow object into Carnot activity settings and reads loop settings back. Update
 * picks Implementation, IsHibernatedOnCreation, LoopType and LoopCondition from the kind of flow
 * object. The UpdateEventHandler overloads register intermediate events in an EventHandlers child,
 * which is created on first use and then reused. Import runs the other way but restores only the
 * loop type, test time and loop condition onto a BPMN activity.
 */
namespace PelvoLin.ProcessModeler.Interchange.XPDL.Carnot
{
    using System.Collections;

    using PelvoLin.ProcessModeler.Core.ObjectModel;
    using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
    using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
    using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
    using PelvoLin.ProcessModeler.Interchange.XPDL.Core;

    public class CarnotActivity : CarnotElement
    {
        public CarnotActivity(XPDLDocument document, bool isLoading)
            : base("Activity", document, isLoading)
        {
        }

        /// <summary>
        /// Starts from the defaults of a plain route with no loop and no hibernation, then
        /// overrides them per kind. Tasks and sub-processes set Implementation, activities may set
        /// a loop, and intermediate events and gateways may turn on hibernation. Start and end
        /// events, and any other flow object, keep the defaults. For example, a Manual task with
        /// LoopType Standard and TestTime Before yields Implementation Manual, LoopType While and
        /// its condition body.
        /// </summary>
        public void Update(BPMNFlowObject /*!*/ bpmnFlowObject)
        {
            string implementationType = "Route";
            bool isHibernatedOnCreation = false;
            string loopType = "No Loop";
            string loopCondition = null;

            if (bpmnFlowObject is BPMNActivity)
            {
                if (bpmnFlowObject is BPMNTask)
                {
                    implementationType = CarnotActivity.GetImplementation((BPMNTask)bpmnFlowObject);
                }
                else if (bpmnFlowObject is BPMNSubProcess)
                {
                    implementationType = "SubProcess";
                }

                // Registers the border events attached to the activity; for activities this call
                // always yields false.
                isHibernatedOnCreation = this.UpdateEventHandler((BPMNActivity)bpmnFlowObject); // for events
                // Only the Standard loop type is mapped; any other BPMN value leaves LoopType at
                // No Loop and the condition null.
                if (bpmnFlowObject.GetAttributeByName("LoopType").GetStringAttributeValue().Equals("Standard"))
                {
                    // A test after the body maps to Repeat; every other test time, including
                    // Before, maps to While.
                    if (bpmnFlowObject.GetAttributeByName("TestTime").GetStringAttributeValue().Equals("After"))
                    {
                        loopType = "Repeat";
                    }
                    else
                    {
                        loopType = "While";
                    }
                    loopCondition = SupportingTypeUtil.Instance.GetExpressionBody(bpmnFlowObject.GetAttributeByName("LoopCondition"));
                        // Not stored in XPDL attribute extension
                }
            }
            else
            {
                // Start and end events get no handlers and are never hibernated.
                if (!(bpmnFlowObject is BPMNStartEvent || bpmnFlowObject is BPMNEndEvent))
                {
                    if (bpmnFlowObject is BPMNIntermediateEvent)
                    {
                        isHibernatedOnCreation = this.UpdateEventHandler((BPMNIntermediateEvent)bpmnFlowObject); // for events
                    }
                    else if (bpmnFlowObject is BPMNGateway)
                    {
                        isHibernatedOnCreation = this.UpdateEventHandler((BPMNGateway)bpmnFlowObject); // for events
                    }
                }
            }

            this.SetAttribute("Implementation", implementationType);
            this.SetAttribute("IsHibernatedOnCreation", isHibernatedOnCreation);
            this.SetAttribute("LoopType", loopType);
            if (loopCondition != null)
            {
                this.SetAttribute("LoopCondition", loopCondition);
            }
            else if (this.HasAttribute("LoopCondition"))
            {
                this.RemoveAttribute("LoopCondition");
            }
        }

        /// <summary>
        /// Maps the task type: None becomes Route, Manual stays Manual, and every other type, such
        /// as Send, becomes Application.
        /// </summary>
        public static string GetImplementation(BPMNTask /*!*/ bpmnTask)
        {
            if (bpmnTask.GetTaskType().Equals("None"))
            {
                return "Route";
            }
            else if (bpmnTask.GetTaskType().Equals("Manual"))
            {
                return "Manual";
            }
            else
            {
                return "Application";
            }
        }

        #region Helper Methods

        /// <summary>
        /// Reuses the existing EventHandlers child or appends a new one, so repeated calls within
        /// one update all write into the same container.
        /// </summary>
        private CarnotEventHandlers MakeOrGetEventHandlers()
        {
            if (this.HasChildElement("EventHandlers"))
            {
                return (CarnotEventHandlers)this.GetChildElement("EventHandlers");
            }
            return (CarnotEventHandlers)this.AppendChild(new CarnotEventHandlers(this.XpdlDocument, false));
        }

        /// <summary>
        /// Updates the activity (a task) to which the BPMN intermediate event is attached to as border event.
        /// </summary>
        private bool UpdateEventHandler(BPMNIntermediateEvent bpmnIntermediateEvent)
        {
            // A handler is added only when the event is neither a message nor a link event, has no
            // target, and is not reached from an XOR event gateway. The true result becomes
            // IsHibernatedOnCreation. Unlike border and gateway events, this event is passed false
            // as the second argument.
            if (!bpmnIntermediateEvent.IsEventTypeMessage && !bpmnIntermediateEvent.IsEventTypeLink && !bpmnIntermediateEvent.HasTarget()
                && !XPDLUtil.Instance.HasXOREventGatewaySource(bpmnIntermediateEvent))
            {
                this.MakeOrGetEventHandlers().UpdateEventHandler(bpmnIntermediateEvent, false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Updates the activity (a task) to which BPMN intermediate events are attached to as border events.
        /// </summary>
        /// <returns>returns false</returns>
        private bool UpdateEventHandler(BPMNActivity bpmnActivity)
        {
            UpdateEventHandler(bpmnActivity.GetBorderIntermediateEvents(false));
            // Activities are not hibernated on creation
            return false;
        }

        /// <summary>
        /// Updates the event-based XOR gateway  to which BPMN intermediate events are attached to as consecutive events.
        /// </summary>
        /// <returns>returns whether this event-based gateway has no message intermediate event targets</returns>
        private bool UpdateEventHandler(BPMNGateway bpmnGateway)
        {
            // Gateways other than XOR event gateways add no handlers and return false.
            if (bpmnGateway.IsXOREventGateway())
            {
                ArrayList list = new ArrayList();
                // Only outgoing flows whose target is an intermediate event contribute; other
                // targets are skipped.
                foreach (BPMNSequenceFlow sequenceFlow in bpmnGateway.GetOutgoingSequenceFlows())
                {
                    if (sequenceFlow.GetTarget() is BPMNIntermediateEvent)
                    {
                        list.Add(sequenceFlow.GetTarget());
                    }
                }
                UpdateEventHandler(list);

                // Hibernation is requested only when none of the gateway's targets is a message
                // intermediate event.
                if (!XPDLUtil.Instance.HasMessageIntermediateEventTarget(bpmnGateway))
                {
                    return true;
                }
            }
            return false;
        }

        private void UpdateEventHandler(ICollection bpmnIntermediateEvents)
        {
            // MakeOrGetEventHandlers is reached only inside the loop, so an empty collection
            // leaves no EventHandlers child behind. The foreach casts each item to
            // BPMNIntermediateEvent and passes true for it.
            if (bpmnIntermediateEvents.Count > 0)
            {
                foreach (BPMNIntermediateEvent bpmnIntermediateEvent in bpmnIntermediateEvents)
                {
                    this.MakeOrGetEventHandlers().UpdateEventHandler(bpmnIntermediateEvent, true);
                }
            }
        }

        #endregion Helper Methods

        #region Import

        /// <summary>
        /// Reverses the loop mapping of Update. Repeat becomes Standard with TestTime After, While
        /// becomes Standard with TestTime Before, and any other stored value, such as No Loop, sets
        /// LoopType None. Without a LoopType attribute the BPMN activity is left untouched. The
        /// result is always true.
        /// </summary>
        public bool Import(BPMNActivity /*!*/ bpmnActivity)
        {
            bool imported = true;
            if (this.HasAttribute("LoopType"))
            {
                string loopType = this.GetAttribute("LoopType");
                if (loopType.Equals("Repeat") || loopType.Equals("While"))
                {
                    bpmnActivity.GetAttributeByName("LoopType").SetStringAttributeValue("Standard");
                    if (loopType.Equals("Repeat"))
                    {
                        bpmnActivity.GetAttributeByName("TestTime").SetStringAttributeValue("After");
                    }
                    else
                    {
                        bpmnActivity.GetAttributeByName("TestTime").SetStringAttributeValue("Before");
                    }

                    // A missing LoopCondition writes an empty expression body, so any condition
                    // already on the BPMN side is cleared.
                    string condition = string.Empty;
                    if (this.HasAttribute("LoopCondition"))
                    {
                        condition = this.GetAttribute("LoopCondition");
                    }
                    SupportingTypeUtil.Instance.SetExpressionBody(bpmnActivity.GetAttributeByName("LoopCondition"), condition);
                }
                else
                {
                    bpmnActivity.GetAttributeByName("LoopType").SetStringAttributeValue("None");
                }
            }
            return imported;
        }

        #endregion Import
    }
}
