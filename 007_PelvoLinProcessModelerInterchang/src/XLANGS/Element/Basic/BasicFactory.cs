/*
 * Converts BPMN flow objects from the flow analyser into XLANG/s elements appended under a given
 * parent element. Make dispatches on the object's kind to the event, gateway or activity builders.
 * Most builders first look up an existing implementation element in the parent's document by the
 * object's external id and reuse it when its type fits; otherwise they create a fresh element,
 * append it and hand it to a type-specific updater. Built activities may then be wrapped in a
 * compensation Scope and, outside that, in a While loop. Apart from the lazily created shared
 * instance returned by Instance, the class keeps no state.
 */
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Interchange.BPEL;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Element.General;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Structure;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Elements;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Basic
{
    public sealed class BasicFactory
    {
        /// <summary>
        /// Lazily created shared instance behind the Instance property.
        /// </summary>
        private static BasicFactory instance;

        /// <summary>
        /// Private so that callers go through Instance.
        /// </summary>
        private BasicFactory()
        {
        }

        /// <summary>
        /// Entry point for one analysed flow object. Events, gateways and activities are tested in
        /// that order. A flow object of any other kind adds nothing to parent.
        /// </summary>
        public void Make(XLANGSElement parent, FAFlowObject faFlowObject)
        {
            var flowObject = faFlowObject.GetBPMNFlowObject();
            // A flow object without a BPMN counterpart adds nothing.
            if (flowObject != null)
            {
                if (flowObject is BPMNEvent)
                {
                    MakeEvent(parent, (BPMNEvent)flowObject);
                }
                else if (flowObject is BPMNGateway)
                {
                    MakeGateway();
                }
                else if (flowObject is BPMNActivity)
                {
                    MakeActivity(parent, (BPMNActivity)flowObject);
                }
            }
        }

        /// <summary>
        /// Goes straight to activity conversion without the flow-object dispatch, so the
        /// compensation Scope and While loop wrapping still apply.
        /// </summary>
        public void MakeCompensationActivity(XLANGSElement parent, BPMNActivity bmpnActivity)
        {
            MakeActivity(parent, bmpnActivity);
        }

        #region Event

        /// <summary>
        /// Dispatches on the concrete event subtype; an event matching none of the three subtypes
        /// is ignored.
        /// </summary>
        private void MakeEvent(XLANGSElement parent, BPMNEvent bpmnEvent)
        {
            if (bpmnEvent is BPMNStartEvent)
            {
                MakeStartEvent(parent, (BPMNStartEvent)bpmnEvent);
            }
            else if (bpmnEvent is BPMNEndEvent)
            {
                MakeEndEvent(parent, (BPMNEndEvent)bpmnEvent);
            }
            else if (bpmnEvent is BPMNIntermediateEvent)
            {
                MakeIntermediateEvent(parent, (BPMNIntermediateEvent)bpmnEvent);
            }
        }

        /// <summary>
        /// Only message start events produce an element. Types listed by IsUnmappedStartEvent
        /// return at once, and any other type falls through every branch and adds nothing.
        /// </summary>
        private void MakeStartEvent(XLANGSElement parent, BPMNStartEvent bpmnStartEvent)
        {
            if (IsUnmappedStartEvent(bpmnStartEvent))
            {
                return;
            }

            // May be null when the document holds no implementation element for this id; the
            // branches below then build a new one.
            var xlangsElement = parent.XlangsDocument.GetImplementationElementByOid(bpmnStartEvent.GetExternalId());

            if (bpmnStartEvent.IsEventTypeMessage)
            {
                // An existing Receive or Task element is reused as is. Anything else, or nothing,
                // is replaced by a new Receive element carrying the event's external id.
                if (xlangsElement == null || (xlangsElement.TypeAttr != "Receive" && xlangsElement.TypeAttr != "Task"))
                {
                    xlangsElement = new XLANGSElement("Receive", bpmnStartEvent.GetExternalId(), parent.XlangsDocument);
                }

                // The element is appended first and the cast result of AppendChild is what the
                // updater fills in.
                new ReceiveUpdater((XLANGSElement)parent.AppendChild(xlangsElement)).UpdateElement(bpmnStartEvent);
            }
        }

        /// <summary>
        /// True for start event types that have no XLANG/s counterpart here (None, Timer, Link,
        /// Conditional, Multiple). Public so that other code can ask the same question without
        /// building anything.
        /// </summary>
        public bool IsUnmappedStartEvent(BPMNStartEvent bpmnStartEvent)
        {
            return bpmnStartEvent.IsEventTypeNone || bpmnStartEvent.IsEventTypeTimer || bpmnStartEvent.IsEventTypeLink || bpmnStartEvent.IsEventTypeConditional || bpmnStartEvent.IsEventTypeMultiple;
        }

        /// <summary>
        /// Maps end events by type: Message to Send, Error to Throw, Compensation to Compensate,
        /// Terminate to Terminate. Types listed by IsUnmappedEndEvent, or matching no branch, add
        /// nothing.
        /// </summary>
        private void MakeEndEvent(XLANGSElement parent, BPMNEndEvent bpmnEndEvent)
        {
            if (IsUnmappedEndEvent(bpmnEndEvent))
            {
                return;
            }

            var xlangsElement = parent.XlangsDocument.GetImplementationElementByOid(bpmnEndEvent.GetExternalId());
            if (bpmnEndEvent.IsEventTypeMessage)
            {
                // Send also accepts an existing Task, matching how message starts accept Task for
                // Receive.
                if (xlangsElement == null || (xlangsElement.TypeAttr != "Send" && xlangsElement.TypeAttr != "Task"))
                {
                    xlangsElement = new XLANGSElement("Send", bpmnEndEvent.GetExternalId(), parent.XlangsDocument);
                }

                new SendUpdater((XLANGSElement)parent.AppendChild(xlangsElement)).UpdateElement(bpmnEndEvent);
            }
            else if (bpmnEndEvent.IsEventTypeError)
            {
                // Throw, Compensate and Terminate accept only an element of exactly their own
                // type; any other reused element is discarded.
                if (xlangsElement == null || xlangsElement.TypeAttr != "Throw")
                {
                    xlangsElement = new XLANGSElement("Throw", bpmnEndEvent.GetExternalId(), parent.XlangsDocument);
                }

                new ThrowUpdater((XLANGSElement)parent.AppendChild(xlangsElement)).UpdateElement(bpmnEndEvent);
            }
            else if (bpmnEndEvent.IsEventTypeCompensation)
            {
                if (xlangsElement == null || xlangsElement.TypeAttr != "Compensate")
                {
                    xlangsElement = new XLANGSElement("Compensate", bpmnEndEvent.GetExternalId(), parent.XlangsDocument);
                }

                new CompensateUpdater((XLANGSElement)parent.AppendChild(xlangsElement)).UpdateElement(bpmnEndEvent);
            }
            else if (bpmnEndEvent.IsEventTypeTerminate)
            {
                if (xlangsElement == null || xlangsElement.TypeAttr != "Terminate")
                {
                    xlangsElement = new XLANGSElement("Terminate", bpmnEndEvent.GetExternalId(), parent.XlangsDocument);
                }

                new TerminateUpdater((XLANGSElement)parent.AppendChild(xlangsElement)).UpdateElement(bpmnEndEvent);
            }
        }

        /// <summary>
        /// End event types that produce no element (None, Cancel, Link, Multiple).
        /// </summary>
        public bool IsUnmappedEndEvent(BPMNEndEvent bpmnEndEvent)
        {
            return bpmnEndEvent.IsEventTypeNone || bpmnEndEvent.IsEventTypeCancel || bpmnEndEvent.IsEventTypeLink || bpmnEndEvent.IsEventTypeMultiple;
        }

        /// <summary>
        /// Maps intermediate events: Message to Receive, Timer to Delay, Error to Throw,
        /// Compensation to Compensate.
        /// </summary>
        private void MakeIntermediateEvent(XLANGSElement parent, BPMNIntermediateEvent bpmnIntermediateEvent)
        {
            // Intermediate events for which HasTarget is true are skipped entirely here, before
            // the unmapped check.
            if (bpmnIntermediateEvent.HasTarget())
            {
                return;
            }

            if (IsUnmappedIntermediateEvent(bpmnIntermediateEvent))
            {
                return;
            }

            var xlangsElement = parent.XlangsDocument.GetImplementationElementByOid(bpmnIntermediateEvent.GetExternalId());

            if (bpmnIntermediateEvent.IsEventTypeMessage)
            {
                if (xlangsElement == null || (xlangsElement.TypeAttr != "Receive" && xlangsElement.TypeAttr != "Task"))
                {
                    xlangsElement = new XLANGSElement("Receive", bpmnIntermediateEvent.GetExternalId(), parent.XlangsDocument);
                }

                new ReceiveUpdater((XLANGSElement)parent.AppendChild(xlangsElement)).UpdateElement(bpmnIntermediateEvent);
            }
            else if (bpmnIntermediateEvent.IsEventTypeTimer)
            {
                // A timer only reuses an existing Delay; for example an existing Receive with the
                // same id is replaced by a new Delay element.
                if (xlangsElement == null || xlangsElement.TypeAttr != "Delay")
                {
                    xlangsElement = new XLANGSElement("Delay", bpmnIntermediateEvent.GetExternalId(), parent.XlangsDocument);
                }

                new DelayUpdater((XLANGSElement)parent.AppendChild(xlangsElement)).UpdateElement(bpmnIntermediateEvent);
            }
            else if (bpmnIntermediateEvent.IsEventTypeError)
            {
                if (xlangsElement == null || xlangsElement.TypeAttr != "Throw")
                {
                    xlangsElement = new XLANGSElement("Throw", bpmnIntermediateEvent.GetExternalId(), parent.XlangsDocument);
                }

                new ThrowUpdater((XLANGSElement)parent.AppendChild(xlangsElement)).UpdateElement(bpmnIntermediateEvent);
            }
            else if (bpmnIntermediateEvent.IsEventTypeCompensation)
            {
                if (xlangsElement == null || xlangsElement.TypeAttr != "Compensate")
                {
                    xlangsElement = new XLANGSElement("Compensate", bpmnIntermediateEvent.GetExternalId(), parent.XlangsDocument);
                }

                new CompensateUpdater((XLANGSElement)parent.AppendChild(xlangsElement)).UpdateElement(bpmnIntermediateEvent);
            }
        }

        /// <summary>
        /// Intermediate event types that produce no element (None, Link, Cancel, Conditional,
        /// Multiple).
        /// </summary>
        public bool IsUnmappedIntermediateEvent(BPMNIntermediateEvent bpmnIntermediateEvent)
        {
            return bpmnIntermediateEvent.IsEventTypeNone || bpmnIntermediateEvent.IsEventTypeLink || bpmnIntermediateEvent.IsEventTypeCancel || bpmnIntermediateEvent.IsEventTypeConditional || bpmnIntermediateEvent.IsEventTypeMultiple;
        }

        #endregion

        #region Gateway

        private void MakeGateway()
        {
        }

        #endregion

        #region Activity

        /// <summary>
        /// Builds the activity element, then wraps it. Compensation runs before loop handling, so
        /// when both apply the While ends up outside the Scope. The While then repeats the whole
        /// Scope, compensation handler included.
        /// </summary>
        private void MakeActivity(XLANGSElement parent, BPMNActivity bmpnActivity)
        {
            XLANGSElement xlangsActivityElement = null;

            if (bmpnActivity is BPMNSubProcess)
            {
                xlangsActivityElement = MakeSubProcess(parent, (BPMNSubProcess)bmpnActivity);
            }
            else if (bmpnActivity is BPMNTask)
            {
                xlangsActivityElement = MakeTask(parent, (BPMNTask)bmpnActivity);
            }

            // Null when the activity is neither a sub-process nor a task; no wrapping is
            // attempted.
            if (xlangsActivityElement != null)
            {
                // The returned element may be a new Scope. It replaces the activity's own element
                // so that LoopHandling wraps the outermost element.
                xlangsActivityElement = CompensationHandling(xlangsActivityElement, bmpnActivity);
                LoopHandling(xlangsActivityElement, bmpnActivity);
            }
        }

        /// <summary>
        /// Wraps the element in a While when LoopType is Standard or MultiInstance. The helper
        /// variables the loop condition needs are declared, initialised before the loop and updated
        /// inside it.
        /// </summary>
        private void LoopHandling(XLANGSElement xlangsActivityElement, BPMNActivity bmpnActivity)
        {
            var xlangsDocument = xlangsActivityElement.XlangsDocument;

            // LoopType values other than Standard and MultiInstance leave the element unwrapped.
            var loopType = bmpnActivity.GetAttributeByName("LoopType").GetStringAttributeValue();
            var loopTypeIsStandard = loopType.Equals("Standard");
            var loopTypeIsForEach = loopType.Equals("MultiInstance");
            if (loopTypeIsStandard || loopTypeIsForEach)
            {
                string loopCounterIdentifier = null;
                string loopFirstCycleIdentifier = null;
                string loopForEachCountIdentifier = null;

                string xlangsCondition;

                if (loopTypeIsStandard)
                {
                    // Standard loops start from the translated LoopCondition expression.
                    xlangsCondition = XLANGSUtil.Instance.GetExpression(bmpnActivity.GetAttributeByName("LoopCondition"));
                    var loopMaximum = bmpnActivity.GetAttributeByName("LoopMaximum");
                    // A LoopMaximum above zero adds a counter bound. For example, a condition c
                    // with maximum 5 becomes "(c) && (LoopCounter_<name> < 5)". A missing or
                    // non-positive maximum leaves the condition unbounded.
                    if (loopMaximum.GetAttributeValue() != null && loopMaximum.GetIntAttributeValue() > 0)
                    {
                        loopCounterIdentifier = "LoopCounter_" + XLANGSUtil.Instance.IdAsName(bmpnActivity);
                        xlangsCondition = "(" + xlangsCondition + ") && (" + loopCounterIdentifier + " < " + loopMaximum.GetIntAttributeValue() + ")";
                    }

                    var testTime = bmpnActivity.GetAttributeByName("TestTime").GetStringAttributeValue();
                    // Test-after semantics are emulated with a first-cycle flag ORed onto the
                    // condition. The flag starts true and is set false inside the loop, so the
                    // body runs at least once. For example, "(c) && (LoopCounter_<name> < 5) ||
                    // LoopFirstCycle_<name>".
                    if (testTime.Equals("After"))
                    {
                        loopFirstCycleIdentifier = "LoopFirstCycle_" + XLANGSUtil.Instance.IdAsName(bmpnActivity);
                        xlangsCondition = xlangsCondition + " || " + loopFirstCycleIdentifier;
                    }
                }
                else // loopTypeIsForEach
                {
                    // MultiInstance loops count from 0 up to a count variable, giving
                    // "LoopCounter_<name> < LoopForEachCount_<name>".
                    loopCounterIdentifier = "LoopCounter_" + XLANGSUtil.Instance.IdAsName(bmpnActivity);
                    loopForEachCountIdentifier = "LoopForEachCount_" + XLANGSUtil.Instance.IdAsName(bmpnActivity);
                    xlangsCondition = loopCounterIdentifier + " < " + loopForEachCountIdentifier;
                }

                // The While takes the activity's place in its parent before the activity is moved
                // inside it, so the position in the flow is kept.
                var loopWhileElement = new XLANGSElement("While", xlangsActivityElement.XlangsDocument.GetDerivedGuid(bmpnActivity), xlangsDocument);
                xlangsActivityElement.ParentNode.ReplaceChild(loopWhileElement, xlangsActivityElement);
                new LoopWhileUpdater(loopWhileElement).Update(xlangsCondition);
                loopWhileElement.AppendChild(xlangsActivityElement);
                // Called after the move so the activity's parent link is refreshed against the
                // While rather than its old parent.
                new ElementUpdater(xlangsActivityElement).UpdateParentLink();

                if (loopCounterIdentifier != null || loopFirstCycleIdentifier != null || loopForEachCountIdentifier != null)
                {
                    // Counter handling: declared once as System.Int32, set to 0 just before the
                    // While, and incremented by an assignment appended after the activity inside
                    // the loop body.
                    if (loopCounterIdentifier != null)
                    {
                        XLANGSElement variableDeclarationElement;
                        // The declaration is looked up by name, so processing a second activity
                        // with the same derived name does not declare it twice. The assignments
                        // below are added every time.
                        if (xlangsDocument.GetElementByTypeAndName("VariableDeclaration", loopCounterIdentifier) == null)
                        {
                            variableDeclarationElement = (XLANGSElement)xlangsDocument.XlangsMetaModel.ServiceDeclaration.PrependChild(new XLANGSElement("VariableDeclaration", xlangsActivityElement.XlangsDocument.GetDerivedGuid(bmpnActivity), xlangsDocument));
                            new VariableDeclarationUpdater(variableDeclarationElement).Update(loopCounterIdentifier, "System.Int32");
                        }
                        // InsertBefore the While keeps initialisations in the order they are
                        // added: counter, then first-cycle flag, then for-each count, all directly
                        // ahead of the loop.
                        var variableAssignmentElement = (XLANGSElement)loopWhileElement.ParentNode.InsertBefore(new XLANGSElement("VariableAssignment", xlangsActivityElement.XlangsDocument.GetDerivedGuid(bmpnActivity), xlangsDocument), loopWhileElement);
                        new VariableAssignmentUpdater(variableAssignmentElement).Update(loopCounterIdentifier, "0");
                        var variableAssignmentLoopElement = (XLANGSElement)loopWhileElement.AppendChild(new XLANGSElement("VariableAssignment", xlangsActivityElement.XlangsDocument.GetDerivedGuid(bmpnActivity), xlangsDocument));
                        new VariableAssignmentUpdater(variableAssignmentLoopElement).Update(loopCounterIdentifier, loopCounterIdentifier + " + 1");
                    }
                    // First-cycle flag handling: declared as System.Boolean, true before the loop,
                    // false after the activity inside it.
                    if (loopFirstCycleIdentifier != null)
                    {
                        XLANGSElement variableDeclarationElement;
                        if (xlangsDocument.GetElementByTypeAndName("VariableDeclaration", loopFirstCycleIdentifier) == null)
                        {
                            variableDeclarationElement = (XLANGSElement)xlangsDocument.XlangsMetaModel.ServiceDeclaration.PrependChild(new XLANGSElement("VariableDeclaration", xlangsActivityElement.XlangsDocument.GetDerivedGuid(bmpnActivity), xlangsDocument));
                            new VariableDeclarationUpdater(variableDeclarationElement).Update(loopFirstCycleIdentifier, "System.Boolean");
                        }
                        var variableAssignmentElement = (XLANGSElement)loopWhileElement.ParentNode.InsertBefore(new XLANGSElement("VariableAssignment", xlangsActivityElement.XlangsDocument.GetDerivedGuid(bmpnActivity), xlangsDocument), loopWhileElement);
                        new VariableAssignmentUpdater(variableAssignmentElement).Update(loopFirstCycleIdentifier, "true");
                        var variableAssignmentLoopElement = (XLANGSElement)loopWhileElement.AppendChild(new XLANGSElement("VariableAssignment", xlangsActivityElement.XlangsDocument.GetDerivedGuid(bmpnActivity), xlangsDocument));
                        new VariableAssignmentUpdater(variableAssignmentLoopElement).Update(loopFirstCycleIdentifier, "false");
                    }
                    // For-each count handling: declared as System.Int32 and assigned once before
                    // the loop from the MI_Condition expression. It has no update inside the loop.
                    if (loopForEachCountIdentifier != null)
                    {
                        XLANGSElement variableDeclarationElement;
                        if (xlangsDocument.GetElementByTypeAndName("VariableDeclaration", loopForEachCountIdentifier) == null)
                        {
                            variableDeclarationElement = (XLANGSElement)xlangsDocument.XlangsMetaModel.ServiceDeclaration.PrependChild(new XLANGSElement("VariableDeclaration", xlangsActivityElement.XlangsDocument.GetDerivedGuid(bmpnActivity), xlangsDocument));
                            new VariableDeclarationUpdater(variableDeclarationElement).Update(loopForEachCountIdentifier, "System.Int32");
                        }
                        var variableAssignmentElement = (XLANGSElement)loopWhileElement.ParentNode.InsertBefore(new XLANGSElement("VariableAssignment", xlangsActivityElement.XlangsDocument.GetDerivedGuid(bmpnActivity), xlangsDocument), loopWhileElement);
                        // The count comes from BPELUtil rather than XLANGSUtil.
                        new VariableAssignmentUpdater(variableAssignmentElement).Update(loopForEachCountIdentifier, BPELUtil.Instance.GetExpression(bmpnActivity.GetAttributeByName("MI_Condition")));
                    }
                }
            }
        }

        #region CompensationHandling

        /// <summary>
        /// Returns the element that now represents the activity. That is the activity itself when
        /// it has no compensation border events; otherwise it is a Scope holding it, which
        /// ScopeUpdater prepares for compensation.
        /// </summary>
        private XLANGSElement CompensationHandling(XLANGSElement xlangsActivityElement, BPMNActivity bpmnActivity)
        {
            if (!bpmnActivity.HasCompensationBorderIntermediateEvents())
            {
                return xlangsActivityElement;
            }

            XLANGSElement scopeElement;
            // Sub-processes already come back as a Scope, so that Scope is reused instead of
            // nesting a second one.
            if (xlangsActivityElement.TypeAttr == "Scope")
            {
                scopeElement = xlangsActivityElement;
            }
            else
            {
                // The new Scope gets a GUID derived from the activity, not the activity's external
                // id, which stays on the wrapped element.
                scopeElement = new XLANGSElement("Scope", xlangsActivityElement.XlangsDocument.GetDerivedGuid(bpmnActivity), xlangsActivityElement.XlangsDocument);
                xlangsActivityElement.ParentNode.ReplaceChild(scopeElement, xlangsActivityElement);
                scopeElement.AppendChild(xlangsActivityElement);
                new ElementUpdater(xlangsActivityElement).UpdateParentLink();
            }

            new ScopeUpdater(scopeElement).UpdateForCompensation(bpmnActivity);
            return scopeElement;
        }

        #endregion

        #region SubProcess

        /// <summary>
        /// Always appends a new Scope carrying the sub-process's external id and lets ScopeUpdater
        /// fill it from the sub-process.
        /// </summary>
        private XLANGSElement MakeSubProcess(XLANGSElement parent, BPMNSubProcess bpmnSubProcess)
        {
            // Evaluated before the new Scope is appended, since that Scope carries the same
            // external id and could otherwise satisfy the lookup itself. The sub-process counts as
            // referenced when its own id, or the id of a sub-process it refers to, is already in
            // the document.
            var referenced = parent.XlangsDocument.GetElementByOid(bpmnSubProcess.GetExternalId()) != null
                || (bpmnSubProcess.HasSubProcessRef() && bpmnSubProcess.GetSubProcessRef() is BPMNSubProcess
                    && parent.XlangsDocument.GetElementByOid(bpmnSubProcess.GetSubProcessRef().GetExternalId()) != null);

            var scopeElement = (XLANGSElement)parent.AppendChild(new XLANGSElement("Scope", bpmnSubProcess.GetExternalId(), parent.XlangsDocument));
            new ScopeUpdater(scopeElement).UpdateElement(bpmnSubProcess);
            if (referenced)
            {
                // Only for referenced sub-processes, the children's oids are rewritten by
                // ReplaceChildOids using this sub-process's external id.
                scopeElement.ReplaceChildOids(bpmnSubProcess.GetExternalId(), true);
            }

            return scopeElement;
        }

        #endregion

        #region Task

        /// <summary>
        /// Builds the task element under parent. When the task has activity boundary connections, a
        /// Scope is inserted first and the task goes inside it. That Scope, not the task element,
        /// is then returned so compensation and loop wrapping apply to it.
        /// </summary>
        private XLANGSElement MakeTask(XLANGSElement parent, BPMNTask bpmnTask)
        {
            if (bpmnTask.HasActivityBoundaryConnections())
            {
                // Reassigning parent redirects every append below into the new Scope, which gets a
                // derived GUID rather than the task's id.
                parent = (XLANGSElement)parent.AppendChild(new XLANGSElement("Scope", parent.XlangsDocument.GetDerivedGuid(bpmnTask), parent.XlangsDocument));
                new ScopeUpdater(parent).Update();
            }

            var xlangsElement = parent.XlangsDocument.GetImplementationElementByOid(bpmnTask.GetExternalId());
            var taskType = bpmnTask.GetTaskType();
            // Service tasks reuse only an existing Task element; otherwise the default Task with
            // Send and Receive children is built.
            if (taskType.Equals("Service"))
            {
                if (xlangsElement == null || xlangsElement.TypeAttr != "Task")
                {
                    xlangsElement = GetDefaultElementForTask(taskType, bpmnTask.GetExternalId(), parent.XlangsDocument);
                }

                new TaskUpdater((XLANGSElement)parent.AppendChild(xlangsElement)).UpdateElement(bpmnTask);
            }
            else if (taskType.Equals("Receive"))
            {
                if (xlangsElement == null || (xlangsElement.TypeAttr != "Receive" && xlangsElement.TypeAttr != "Task"))
                {
                    xlangsElement = GetDefaultElementForTask(taskType, bpmnTask.GetExternalId(), parent.XlangsDocument);
                }

                new ReceiveUpdater((XLANGSElement)parent.AppendChild(xlangsElement)).UpdateElement(bpmnTask);
            }
            else if (taskType.Equals("Send"))
            {
                if (xlangsElement == null || (xlangsElement.TypeAttr != "Send" && xlangsElement.TypeAttr != "Task"))
                {
                    xlangsElement = GetDefaultElementForTask(taskType, bpmnTask.GetExternalId(), parent.XlangsDocument);
                }

                new SendUpdater((XLANGSElement)parent.AppendChild(xlangsElement)).UpdateElement(bpmnTask);
            }
            else if (taskType.Equals("Reference"))
            {
                // Follows the reference chain to its last task. For example, A refers to B and B
                // to C: the implementation element is looked up by C's id and a default is built
                // from C's type. The new element still carries A's external id.
                var taskRef = bpmnTask.GetTaskRef();
                while (taskRef.HasTaskRef())
                {
                    taskRef = taskRef.GetTaskRef();
                }

                xlangsElement = parent.XlangsDocument.GetImplementationElementByOid(taskRef.GetExternalId());
                if (xlangsElement == null || xlangsElement.TypeAttr != "Task")
                {
                    xlangsElement = GetDefaultElementForTask(taskRef.GetTaskType(), bpmnTask.GetExternalId(), parent.XlangsDocument);
                }

                // When the chosen element's oid already exists in the document, for example
                // because C's implementation element is reused, its oids are replaced using this
                // task's id through ReplaceOids.
                if (parent.XlangsDocument.GetElementByOid(xlangsElement.OidAttr) != null)
                {
                    xlangsElement.ReplaceOids(bpmnTask.GetExternalId(), true);
                }

                new TaskUpdater((XLANGSElement)parent.AppendChild(xlangsElement)).UpdateElement(bpmnTask);
            }
            else
            {
                // Any task type other than Service, Receive, Send or Reference reuses only a Task
                // element or gets a plain Task.
                if (xlangsElement == null || xlangsElement.TypeAttr != "Task")
                {
                    xlangsElement = GetDefaultElementForTask(taskType, bpmnTask.GetExternalId(), parent.XlangsDocument);
                }

                new TaskUpdater((XLANGSElement)parent.AppendChild(xlangsElement)).UpdateElement(bpmnTask);
            }

            if (bpmnTask.HasActivityBoundaryConnections())
            {
                return parent;
            }

            return xlangsElement;
        }

        /// <summary>
        /// Builds an unfilled element for a task type. Service gives a Task containing a Send
        /// followed by a Receive, both with GUIDs derived from the external id. Receive and Send
        /// give elements of their own type, and any other type gives a plain Task.
        /// </summary>
        private XLANGSElement GetDefaultElementForTask(string taskType, string externalId, XLANGSDocument xlangsDocument)
        {
            XLANGSElement defaultElement;
            if (taskType.Equals("Service"))
            {
                defaultElement = new XLANGSElement("Task", externalId, xlangsDocument);
                new SendUpdater((XLANGSElement)defaultElement.AppendChild(new XLANGSElement("Send", xlangsDocument.GetDerivedGuid(externalId), xlangsDocument))).Update();
                new ReceiveUpdater((XLANGSElement)defaultElement.AppendChild(new XLANGSElement("Receive", xlangsDocument.GetDerivedGuid(externalId), xlangsDocument))).Update();
            }
            else if (taskType.Equals("Receive"))
            {
                defaultElement = new XLANGSElement("Receive", externalId, xlangsDocument);
            }
            else if (taskType.Equals("Send"))
            {
                defaultElement = new XLANGSElement("Send", externalId, xlangsDocument);
            }
            else
            {
                defaultElement = new XLANGSElement("Task", externalId, xlangsDocument);
            }

            return defaultElement;
        }

        #endregion

        #endregion

        /// <summary>
        /// Creates the instance on first access and returns the same object on later calls.
        /// </summary>
        public static BasicFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BasicFactory();
                }
                return instance;
            }
        }
    }
}
