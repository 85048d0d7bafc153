/*
 * Shared base for BPEL structured activities that are built from a flow-analyser branch. The
 * derived constructors set faBranch and flowObject, and derived child-building code calls
 * HandleErrorFlow or HandleProcessErrorFlow with the branch's split before it adds the normal
 * branches. HandleErrorFlow wraps the BPEL activity already made for the split's start flow object
 * in a scope, adds event handlers that throw named faults for message and timer events, and adds
 * matching catch handlers. When a non-empty normal flow also leaves the split, a boolean
 * completion-tracking variable is set true before the activity and false inside each handler.
 * HandleProcessErrorFlow instead maps error-flow events straight onto onMessage or onAlarm
 * handlers of the enclosing scope or of the process.
 */
using System.Collections;
using System.Xml;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.GeneralActivity;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.StructureActivity;
using PelvoLin.ProcessModeler.Interchange.WSDL;


namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core.StructureActivity 
{
    /// <summary>
    /// Summary description for BPELBranch.
    /// </summary>
    public abstract class BPELBranch : BPELStructureActivity
    {
        /// <summary>
        /// Null when the element is built by the pmId constructor, and not set by the loading
        /// constructor.
        /// </summary>
        protected FABranch faBranch;
        /// <summary>
        /// Set only by HandleErrorFlow when NeedCompletionTracking holds, and otherwise left null.
        /// CreateScope and the catch-building loop test it for null to decide whether to emit the
        /// tracking assignments.
        /// </summary>
        private string completionTrackingVarName;
        protected BPMNFlowObject flowObject;

        protected BPELBranch(string elementName, BPELDocument document, bool isLoading)
            : base(elementName, document, isLoading)
        {
        }

        protected BPELBranch(string elementName, string pmId, string name, BPELDocument document)
            : base(elementName, pmId, name, document)
        {
            this.faBranch = null;
            this.flowObject = null;
        }

        /// <summary>
        /// The name and id derive from the split's start flow object when there is one, and from
        /// the process pm id otherwise.
        /// </summary>
        protected BPELBranch(string elementName, string name, FABranch faBranch, BPELDocument document)
            : base(elementName, document)
        {
            this.faBranch = faBranch;
            this.flowObject = faBranch.GetStartSplitBPMNFlowObject();

            if (this.flowObject != null)
                this.SetNameAndId(name, document.GetDerivedGuid(this.flowObject));
            else
                this.SetNameAndId(name, document.GetDerivedGuid(document.ProcessPmId));
        }

        public string CompletionTrackingVarName
        {
            get { return this.completionTrackingVarName; }
        }
        
        /// <summary>
        /// True only when the split has at least one error flow and at least one normal flow that
        /// is not empty in IsEmptyFlow's sense. For example, one error flow plus a normal flow that
        /// goes straight to the branch End gives false.
        /// </summary>
        protected bool NeedCompletionTracking(FASplit split)
        {
            if (split.NextError.Count > 0)
            {
                foreach (FAObject faObject in split.NextFlow)
                {
                    if (!IsEmptyFlow(faObject))
                        return true;
                }
            }
            
            return false;
        }

        protected void HandleErrorFlow(FASplit split)
        {
            // Nothing is done when there are no error flows, or when flowObject is not a
            // BPMNActivity whose BPEL activity the process can already return.
            if (split.NextError.Count > 0)
            {
                BPELActivity basicActivity = null;

                if (this.flowObject is BPMNActivity)
                    basicActivity = BpelProcess.GetActivity((BPMNActivity)this.flowObject);

                if (basicActivity != null)
                {
                    if (NeedCompletionTracking(split))
                    {
                        // The variable name comes from the flow object's external id, so id "A1"
                        // gives "NormalCompletion_A1". It is declared as an xsd:boolean among the
                        // process variables.
                        this.completionTrackingVarName = "NormalCompletion_" + this.flowObject.GetExternalId();
                        BpelProcess.MakeOrGetVariables().AddVariable(new BPELVariable(this.completionTrackingVarName, null, "xsd:boolean", null, this.BpelDocument));
                    }

                    // The scope is created once, before the loop, so every catch and event handler
                    // for this split lands on the same scope.
                    BPELScope bpelScope = CreateScope(basicActivity);

                    foreach (FAObject faObject in split.NextError)
                    {
                        // Only error flows that start at an intermediate event are handled, and
                        // others are skipped silently.
                        FAObject faEvent = faObject.GetStartObject();

                        if (faEvent is FAFlowObject && ((FAFlowObject)faEvent).GetBPMNFlowObject() is BPMNIntermediateEvent)
                        {
                            BPMNIntermediateEvent intermediateEvent = (BPMNIntermediateEvent)((FAFlowObject)faEvent).GetBPMNFlowObject();

                            // The default fault name is the event's registry name plus "_Exit",
                            // passed through XmlNameUtil.Name. AddEventHandler may replace it.
                            string faultName = XmlNameUtil.Instance.Name(this.BpelProcess.FaProcess.Registry.GetNameByExternalId(intermediateEvent.GetExternalId(), false) + "_Exit", "xmlns");
                            string faultVariable = null;
                            // AddEventHandler can change both values through ref, and its return
                            // value is assigned back. For message and timer events it also
                            // registers a handler that throws this fault name.
                            faultName = AddEventHandler(bpelScope.MakeOrGetEventHandlers(), intermediateEvent, ref faultName, ref faultVariable);

                            BPELActivity faultHandlerActivity;
                            
                            if (faObject is FASequence)
                            {
                                faultHandlerActivity = StructureActivityFactory.Instance.Make(null, (FASequence)faObject, this.BpelDocument);

                                // With tracking on, the handler body ends by assigning false. A
                                // result that is not a sequence is first wrapped in a new
                                // sequence, so the assign can be appended after it.
                                if (this.completionTrackingVarName != null)
                                {
                                    if (!(faultHandlerActivity is BPELSequence))
                                        faultHandlerActivity = new BPELSequence(this.BpelDocument.GetDerivedGuid(this.flowObject), faultHandlerActivity, this.BpelDocument);
                                    faultHandlerActivity.AppendChild(new BPELAssign(this.BpelDocument.GetDerivedGuid(this.flowObject), this.completionTrackingVarName, "false()", this.completionTrackingVarName, this.BpelDocument));
                                }
                            }
                            else
                            {
                                // An error flow that is not a sequence gives a body that only sets
                                // the tracking variable false, or an empty activity when there is
                                // no tracking.
                                if (this.completionTrackingVarName != null)
                                    faultHandlerActivity = new BPELAssign(this.BpelDocument.GetDerivedGuid(this.flowObject), this.completionTrackingVarName, "false()", this.completionTrackingVarName, this.BpelDocument);
                                else
                                    faultHandlerActivity = new BPELEmpty(this.BpelDocument.GetDerivedGuid(this.flowObject), this.BpelDocument);
                            }

                            // The event's own assignments are applied to the handler body, which
                            // may replace it through ref, before the body is registered as a
                            // catch.
                            ActivityFactory.Instance.AssignmentsHandling(ref faultHandlerActivity, intermediateEvent, this.BpelDocument);
                            // AddChatch makes a catchAll when faultName and faultVariable both end
                            // up null or empty.
                            bpelScope.MakeOrGetFaultHandlers().AddChatch(intermediateEvent, faultName, faultVariable, faultHandlerActivity);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike HandleErrorFlow, this adds no scope wrapping and no faults: each error-flow body
        /// runs directly inside an event handler.
        /// </summary>
        protected void HandleProcessErrorFlow(FASplit split)
        {
            if (split.NextError.Count > 0)
            {
                foreach (FAObject faObject in split.NextError)
                {
                    FAObject faEvent = faObject.GetStartObject();

                    if (faEvent is FAFlowObject && ((FAFlowObject)faEvent).GetBPMNFlowObject() is BPMNIntermediateEvent)
                    {
                        BPMNIntermediateEvent intermediateEvent = (BPMNIntermediateEvent)((FAFlowObject)faEvent).GetBPMNFlowObject();

                        // Handlers go to the scope of the event's containing subprocess when the
                        // process has one, and to the process-level event handlers otherwise.
                        BPELScope scope = BpelProcess.GetScope(intermediateEvent.GetContainingSubProcess());
                        BPELEventHandlers eventHandlers;

                        if (scope != null)
                            eventHandlers = scope.MakeOrGetEventHandlers();
                        else
                            eventHandlers = BpelProcess.MakeOrGetEventHandlers();

                        BPELActivity basicActivity;

                        if (faObject is FASequence)
                            basicActivity = StructureActivityFactory.Instance.Make(null, (FASequence)faObject, this.BpelDocument);
                        else
                            basicActivity = new BPELEmpty(this.BpelDocument.GetDerivedGuid(this.flowObject), this.BpelDocument);

                        ActivityFactory.Instance.AssignmentsHandling(ref basicActivity, intermediateEvent, this.BpelDocument);

                        // Events that are neither message nor timer get a body built but no
                        // handler.
                        if (intermediateEvent.IsEventTypeMessage)
                        {
                            eventHandlers.AddOnMessage(new BPELOnMessage(intermediateEvent, basicActivity, intermediateEvent.GetEventDetail().GetAttributeByName("WebService"), this.BpelDocument));
                        }
                        else if (intermediateEvent.IsEventTypeTimer)
                        {
                            eventHandlers.AddOnAlarm(new BPELOnAlarm(intermediateEvent, basicActivity, intermediateEvent.GetEventDetail().GetAttributeByName("TimeCycle").GetStringAttributeValue(), intermediateEvent.GetEventDetail().GetAttributeByName("TimeDate").GetStringAttributeValue(), this.BpelDocument));
                        }
                    }
                }
            }
        }

        private BPELScope CreateScope(BPELActivity basicActivity)
        {
            // The parent is read before wrapping, because appending basicActivity to a sequence or
            // scope moves it out of its current parent. The new scope is then appended to the end
            // of that parent.
            XmlNode scopeParentNode = basicActivity.ParentNode;
            BPELActivity scopedActivity;

            if (this.completionTrackingVarName != null)
            {
                // With tracking on, the activity is preceded by an assign of true. Catch handlers
                // later set the same variable to false.
                scopedActivity = new BPELSequence(this.BpelDocument.GetDerivedGuid(this.flowObject), this.BpelDocument);
                scopedActivity.AppendChild(new BPELAssign(this.BpelDocument.GetDerivedGuid(this.flowObject), this.completionTrackingVarName, "true()", this.completionTrackingVarName, this.BpelDocument));
                scopedActivity.AppendChild(basicActivity);
            }
            else
                scopedActivity = basicActivity;

            BPELScope scope;

            if (this.flowObject is BPMNSubProcess)
            {
                // When there is no tracking wrapper and the subprocess activity is itself a scope,
                // that scope is reused as it is.
                if (scopedActivity is BPELScope)
                    scope = (BPELScope)scopedActivity;
                else
                {
                    // Otherwise the subprocess's scope is found inside scopedActivity by its pm id
                    // and replaced in place by its own inner activity. It is then updated with
                    // scopedActivity and appended to the original parent.
                    scope = ((BPELScope)scopedActivity.GetElementByPmId("scope", this.flowObject.GetExternalId()));

                    scope.ParentNode.ReplaceChild(scope.GetActivity(), scope);
                    scope.Update(scopedActivity);
                    scopeParentNode.AppendChild(scope);
                }
            }
            else
            {
                // A plain activity gets a new scope, with an id derived from the flow object, that
                // holds scopedActivity.
                scope = new BPELScope(this.BpelDocument.GetDerivedGuid(this.flowObject), this.BpelDocument);
                scope.Update(scopedActivity);
                scopeParentNode.AppendChild(scope);
            }

            return scope;
        }

        /// <summary>
        /// Returns the fault name the catch should use, and sets faultVariable when the fault has a
        /// variable.
        /// </summary>
        private string AddEventHandler(BPELEventHandlers eventHandlers, BPMNIntermediateEvent intermediateEvent, ref string faultName, ref string faultVariable)
        {
            if (intermediateEvent.IsEventTypeMessage)
            {
                WSDLFault wsdlFault = this.BpelProcess.WsdlSuite.GetFault(intermediateEvent.GetEventDetail().GetAttributeByName("WebService"), intermediateEvent.GetEventDetail().GetAttributeByName("MessageRef"));

                // A message with no matching WSDL fault gets an onMessage handler that throws
                // faultName, so the catch keyed by faultName handles it. With a WSDL fault, the
                // catch instead uses the prefixed WSDL fault name and its variable, and no event
                // handler is added.
                if (wsdlFault == null)
                {
                    eventHandlers.AddOnMessage(new BPELOnMessage(this.BpelDocument.GetDerivedGuid(intermediateEvent), new BPELThrow(faultName, this.BpelDocument.GetDerivedGuid(intermediateEvent), this.BpelDocument), intermediateEvent.GetEventDetail().GetAttributeByName("WebService"), this.BpelDocument));
                }
                else
                {                    
                    faultName = wsdlFault.GetAttrNameWithBpelPrefix();
                    faultVariable = this.BpelProcess.GetVariableNameOfFaultName(faultName);
                }
            }
            else if (intermediateEvent.IsEventTypeTimer)
            {
                // A timer event gets an onAlarm handler that throws faultName, using the event's
                // TimeCycle and TimeDate values.
                eventHandlers.AddOnAlarm(new BPELOnAlarm(this.BpelDocument.GetDerivedGuid(intermediateEvent), new BPELThrow(faultName, this.BpelDocument.GetDerivedGuid(intermediateEvent), this.BpelDocument), intermediateEvent.GetEventDetail().GetAttributeByName("TimeCycle").GetStringAttributeValue(), intermediateEvent.GetEventDetail().GetAttributeByName("TimeDate").GetStringAttributeValue(), this.BpelDocument));
            }
            else if (intermediateEvent.IsEventTypeError)
            {
                // An error event uses its ErrorCode directly as the fault name, and no event
                // handler is added.
                faultName = intermediateEvent.GetEventDetail().GetAttributeByName("ErrorCode").GetStringAttributeValue();
                faultVariable = this.BpelProcess.GetVariableNameOfFaultName(faultName);
            }
            else if (intermediateEvent.IsEventTypeCompensation)
            {
            }

            return faultName;
        }

        protected bool IsEmptyFlow(FAObject faObject)
        {
            // A flow is empty when it is the branch's End object, or a flow object whose BPMN
            // element is an end event of type None.
            return (faObject == faBranch.End
                    || faObject is FAFlowObject && ((FAFlowObject)faObject).GetBPMNFlowObject() is BPMNEndEvent && ((BPMNEndEvent)((FAFlowObject)faObject).GetBPMNFlowObject()).IsEventTypeNone
                );
        }

        protected bool IsEmptyFlow(ArrayList children, int index)
        {
            // Out-of-range indexes and entries that are not FAObject count as not empty. For
            // example, index 3 on a two-element list gives false.
            return (index >= 0 && index < children.Count && children[index] is FAObject && IsEmptyFlow((FAObject)children[index]));
        }

        protected void GateAssignmentsHandling(ref BPELActivity bpelActivity, BPMNFlowObject bpmnFlowObejct, BPMNSequenceFlow bpmnSequenceFlow)
        {
            // Gate assignments are applied only when the activity is not null and the flow object
            // is a gateway holding a gate for this sequence flow.
            if (bpelActivity != null && bpmnFlowObejct is BPMNGateway && ((BPMNGateway)bpmnFlowObejct).ContainsGateBySequenceFlow(bpmnSequenceFlow))
                ActivityFactory.Instance.AssignmentsHandling(ref bpelActivity, ((BPMNGateway)bpmnFlowObejct).GetGateBySequenceFlow(bpmnSequenceFlow), 
                    this.BpelDocument);        
        }
    }
}
