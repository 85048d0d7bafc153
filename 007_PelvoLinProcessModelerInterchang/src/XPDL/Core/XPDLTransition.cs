/*
 * Represents an XPDL "Transition" element and moves sequence-flow data between it and the BPMN
 * model in both directions. Update exports a BPMN flow: it keeps From and To when they already
 * name an implementation activity of the BPMN ends. It reroutes flows leaving a boundary event
 * onto the activity the event sits on, and picks a Condition type and text from the event, gateway
 * or flow condition. Import and ConvertInto read the Condition back and turn exception conditions
 * into error or timer intermediate events on the source activity. The last flow passed to Update
 * is kept for CarnotConnection to read anchors from.
 */
using System;
using System.Collections.Generic;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Interchange.XPDL.Carnot;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
    //=========================================================================
    //  Class        - XPDLTransition
    //  Project      - ProcessModeler
    //  Description  - XPDLTransition Class of ProcessModeler
    //  Date Written - 2006/01/24
    //=========================================================================
    public class XPDLTransition : XPDLElement
    {
        //=====================================================================
        // Constructor
        //=====================================================================
        public XPDLTransition(XPDLDocument document, bool isLoading)
            : base("Transition", document, isLoading)
        {
        }

        /// <summary>
        /// Sets only the Id; From, To and any Condition are left for an Update call to fill.
        /// </summary>
        public XPDLTransition(string id, XPDLDocument document)
            : base("Transition", document, false)
        {
            SetId(id);
        }
        //---------------------------------------------------------------------
        protected override string[] ChildNameOrder
        {
            // Children are kept in the order Condition, Description, ExtendedAttributes;
            // MakeOrGetCondition inserts through this order so a new Condition lands first.
            get { return TransitionChildNameOrder; }
        }

        //=====================================================================
        // Property and its Method : BpmnSequenceFlow
        //=====================================================================
        private BPMNSequenceFlow bpmnSequenceFlow = null;
        //---------------------------------------------------------------------
        public void Update(BPMNSequenceFlow bpmnSequenceFlow, XPDLWorkflowElement importWorkflowElement)
        {
            // Stored first so BpmnSequenceFlow returns this flow; it stays null for transitions
            // that were only loaded or were filled by the string overload of Update.
            this.bpmnSequenceFlow = bpmnSequenceFlow;

            SetIdAndName(bpmnSequenceFlow);

            // Carnot Content or other vendors may not keep From and To values unchanged
            // Update From and To only when the BPMN connections has changed
            BPMNElement bpmnFromElement = bpmnSequenceFlow.GetSource();
            BPMNElement bpmnToElement = bpmnSequenceFlow.GetTarget();
            bool updateFrom = true;
            bool updateTo = true;
            List<XPDLActivity> implActivitiesList;
            List<XPDLTransition> implTransitionsList;
            // Lists the XPDL activities that implement the BPMN source. If the current From is one
            // of them, it is kept. For example, with From "A2" and implementation activities A1
            // and A2, updateFrom becomes false and From is not reset to the source's external id.
            importWorkflowElement.GetImplementationElements(bpmnFromElement.GetExternalId(), out implActivitiesList, out implTransitionsList);
            foreach (XPDLActivity implActivity in implActivitiesList)
            {
                if (implActivity.Id == From)
                {
                    updateFrom = false;
                }
            }
            // Same check for the target; the out lists are reused, and the transition list is
            // never consulted.
            importWorkflowElement.GetImplementationElements(bpmnToElement.GetExternalId(), out implActivitiesList, out implTransitionsList);
            foreach (XPDLActivity implActivity in implActivitiesList)
            {
                if (implActivity.Id == To)
                {
                    updateTo = false;
                }
            }
            if (updateFrom)
            {
                From = bpmnFromElement.GetExternalId();
            }
            if (updateTo)
            {
                To = bpmnToElement.GetExternalId();
            }

            string conditionInnerText = null;
            XPDLCondition.ConditionType conditionType = XPDLCondition.ConditionType.CONDITION;
                        
            // when "From" is Exception
            if (bpmnFromElement is BPMNIntermediateEvent && ((BPMNIntermediateEvent)bpmnFromElement).HasTarget())
            {
                // A flow leaving an intermediate event that has a target, such as a boundary event
                // on an activity, is exported as leaving that target activity. This overrides
                // whatever From was set above.
                BPMNIntermediateEvent from = (BPMNIntermediateEvent)bpmnFromElement;
                From = from.GetTarget().GetExternalId();

                if (XpdlDocument.CarnotSupport)
                {
                    // With Carnot support the condition checks that the event's flow-control
                    // helper data field is neither empty nor null. For helper id H the text reads
                    // H!="" AND H!=null, and the type stays CONDITION.
                    conditionInnerText = XPDLDataFields.MakeFlowControlHelperId(from) + "!=\"\" AND " + XPDLDataFields.MakeFlowControlHelperId(from) + "!=null";
                }
                else
                {
                    // Without Carnot support the text starts as "FALSE". Error events replace it
                    // with their ErrorCode and timer events with their external id; any other
                    // event type keeps "FALSE".
                    conditionInnerText = "FALSE";
                    if (from.IsEventTypeError)
                    {
                        conditionInnerText = ((BPMNSupportingType)from.GetEventDetail()).GetAttributeByName("ErrorCode").GetStringAttributeValue();
                    }
                    else if (from.IsEventTypeTimer)
                    {
                        conditionInnerText = from.GetExternalId();
                    }

                    // Only a null or empty text, such as an error event with no code, gives
                    // DEFAULTEXCEPTION; any other text, including the "FALSE" fallback, gives
                    // EXCEPTION.
                    if (conditionInnerText == null || conditionInnerText == string.Empty)
                    {
                        conditionType = XPDLCondition.ConditionType.DEFAULTEXCEPTION;
                    }
                    else
                    {
                        conditionType = XPDLCondition.ConditionType.EXCEPTION;
                    }
                }
            }
            else
            {
                // when "From" is an Activity with Boundary Events,
                // the topmost SequenceFlow (that is a SequenceFlow pointing to an IntermediateEvent) 
                // become unconditional one and give "OTHERWISE" condition type
                if (XpdlDocument.CarnotSupport && bpmnFromElement is BPMNActivity && ((BPMNActivity)bpmnFromElement).HasActivityBoundaryConnections())
                {
                    // The branches are tried in order, so a source activity with boundary
                    // connections gives OTHERWISE even when the flow itself carries an expression.
                    conditionType = XPDLCondition.ConditionType.OTHERWISE;
                }
                else if (XpdlDocument.CarnotSupport && bpmnFromElement is BPMNGateway && ((BPMNGateway)bpmnFromElement).IsXOREventGateway()
                    && bpmnToElement is BPMNIntermediateEvent)
                {
                    // For a flow from an exclusive event gateway to an intermediate event, a
                    // message event gives OTHERWISE. Any other event type gets the same
                    // helper-field test as boundary events, with the type left at CONDITION.
                    BPMNIntermediateEvent to = (BPMNIntermediateEvent) bpmnToElement;
                    if (to.IsEventTypeMessage)
                    {
                        conditionType = XPDLCondition.ConditionType.OTHERWISE;
                    }
                    else
                    {
                        conditionInnerText = XPDLDataFields.MakeFlowControlHelperId(to) + "!=\"\" AND " + XPDLDataFields.MakeFlowControlHelperId(to) + "!=null";
                    }
                }
                else if (bpmnSequenceFlow.IsConditionTypeExpression())
                {
                    // The text is the body of the flow's ConditionExpression attribute, and the
                    // type remains CONDITION.
                    conditionInnerText = SupportingTypeUtil.Instance.GetExpressionBody(bpmnSequenceFlow.GetAttributeByName("ConditionExpression"));
                }
                else if (bpmnSequenceFlow.IsConditionTypeDefault())
                {
                    conditionType = XPDLCondition.ConditionType.OTHERWISE;
                }
                else
                {
                    // NONE means the transition should have no Condition child; it is removed
                    // further down.
                    conditionType = XPDLCondition.ConditionType.NONE;
                }
                // Description is refreshed only on this branch; flows leaving a boundary event
                // keep whatever Description they already had.
                SetDescription(bpmnSequenceFlow);
            }

            // intermediateEvent Target Link may have been moved
            if (bpmnToElement is BPMNIntermediateEvent && ((BPMNIntermediateEvent)bpmnToElement).IsSourceLink())
            {
                // When the target is a source link event, To is moved to a target link event with
                // the same link id. If several match, the last one in the returned list wins.
                string linkId = ((BPMNIntermediateEvent)bpmnToElement).GetLinkID();
                foreach (BPMNIntermediateEvent bpmnIntermediateEvent in bpmnSequenceFlow.ElementModel.GetIntermediateEventsByLinkId(linkId))
                {
                    if (bpmnIntermediateEvent.IsTargetLink())
                    {
                        To = bpmnIntermediateEvent.GetExternalId();
                    }
                }
            }

            if (conditionType == XPDLCondition.ConditionType.NONE)
            {
                RemoveChildElement("Condition");
            }
            else
            {
                // MakeOrGetCondition reuses any existing Condition, so repeated updates overwrite
                // one Condition's type and text instead of adding more.
                MakeOrGetCondition().Update(conditionType, conditionInnerText);
            }

            ImplementationId = bpmnSequenceFlow.GetExternalId();

            // Extended attributes are built from the flow using the document's BPMN, SDA and UDA
            // attribute settings.
            MakeOrGetExtendedAttributes().CreatePmAttributes(bpmnSequenceFlow, XpdlDocument.ExtAttrBPMN, XpdlDocument.ExtAttrSDA, XpdlDocument.ExtAttrUDA);

            // need ExtendedAttributes to be updated the first
            if (XpdlDocument.CarnotSupport)
            {
                MakeOrGetExtendedAttributes().CarnotExt.MakeOrGetCarnotTransition();
            }
        }
        //---------------------------------------------------------------------
        public void Update(string name, string fromId, string toId)
        {
            // Used where no BPMN flow exists. Name and both ends are written verbatim, and the
            // Condition and the stored BpmnSequenceFlow are left untouched.
            SetName(name);
            From = fromId;
            To = toId;

            if (XpdlDocument.CarnotSupport)
            {
                // needed by Carnot to be the vaild XPDL
                MakeOrGetExtendedAttributes().CarnotExt.MakeOrGetCarnotTransition();
            }
        }
        //---------------------------------------------------------------------
        public bool Import(BPMNSequenceFlow bpmnSequenceFlow)
        {
            // bSuccess is never changed, so this method always returns true.
            bool bSuccess = true;

            // Supplement SequenceFlow ConditionType
            XPDLCondition xpdlCondition = Condition;
            if (xpdlCondition != null)
            {
                // Reconciles the BPMN condition type with the XPDL one. An XPDL otherwise
                // condition turns an Expression flow into Default, and an XPDL condition-type
                // condition turns a Default flow into Expression.
                if (bpmnSequenceFlow.IsConditionTypeExpression() && xpdlCondition.IsConditionTypeOtherwise)
                {
                    ((BPMNObject)bpmnSequenceFlow).GetAttributeByName("ConditionType").SetStringAttributeValue("Default");
                }
                if (bpmnSequenceFlow.IsConditionTypeDefault() && xpdlCondition.IsConditionTypeCondition)
                {
                    ((BPMNObject)bpmnSequenceFlow).GetAttributeByName("ConditionType").SetStringAttributeValue("Expression");
                }
            }

            // Import XPDL to BPMN
            if (xpdlCondition != null && bpmnSequenceFlow.IsConditionTypeExpression())
            {
                // This runs after the reconciliation above, so a flow just switched to Expression
                // receives the XPDL condition text as its body, and one switched to Default gets
                // none.
                SupportingTypeUtil.Instance.SetExpressionBody(((BPMNObject)bpmnSequenceFlow).GetAttributeByName("ConditionExpression"), xpdlCondition.InnerText);
            }

            // Flows leaving an intermediate event also carry the error code back to that event.
            if (bpmnSequenceFlow.GetSource() is BPMNIntermediateEvent)
            {
                Import((BPMNIntermediateEvent)bpmnSequenceFlow.GetSource());
            }
            return bSuccess;
        }
        //---------------------------------------------------------------------
        private bool Import(BPMNIntermediateEvent bpmnIntermediateEvent)
        {
            // Only error events attached to an activity are changed. ErrorCode becomes the
            // condition text when the condition is an exception; otherwise it is set to the empty
            // string, clearing any earlier code.
            if (bpmnIntermediateEvent.IsEventTypeError
                && bpmnIntermediateEvent.HasTarget())
            {
                string errorCode = string.Empty;
                XPDLCondition xpdlCondition = Condition;
                if (xpdlCondition != null && xpdlCondition.IsException)
                {
                    errorCode = xpdlCondition.InnerText;
                }

                ((BPMNSupportingType)bpmnIntermediateEvent.GetEventDetail()).GetAttributeByName("ErrorCode").SetStringAttributeValue(errorCode);
            }
            return true;
        }

        //=====================================================================
        // Property and its Method : From
        //=====================================================================
        public string From
        {
            get
            {
                // Returns null rather than an empty string when the attribute is absent, so a
                // missing From can be told apart from an empty one.
                if (HasAttribute("From"))
                {
                    return GetAttribute("From");
                }
                return null;
            }
            set
            {
                SetAttribute("From", value);
            }
        }

        //=====================================================================
        // Property and its Method : To
        //=====================================================================
        public string To
        {
            get
            {
                // Same null-when-absent rule as From.
                if (HasAttribute("To"))
                {
                    return GetAttribute("To");
                }
                return null;
            }
            set
            {
                SetAttribute("To", value);
            }
        }
        // ---------------------------------------------------------------------
        public BPMNSequenceFlow BpmnSequenceFlow
        {
            get { return bpmnSequenceFlow; }
        }

        //=====================================================================
        // Property and its Method : Condition
        //=====================================================================
        public XPDLCondition Condition
        {
            // Null when there is no Condition child; call MakeOrGetCondition to have one created.
            get { return (XPDLCondition)GetChildElement("Condition"); }
        }
        //---------------------------------------------------------------------
        public XPDLCondition MakeOrGetCondition()
        {
            if (HasChildElement("Condition"))
            {
                return (XPDLCondition)GetChildElement("Condition");
            }

            // The new Condition is inserted by ChildNameOrder, ahead of Description and
            // ExtendedAttributes.
            return (XPDLCondition)InsertChildOrdered(new XPDLCondition(this.XpdlDocument, false));
        }

        //=====================================================================
        // Sequence Flow may contain activity ids as from and to
        // but Carnot XPDL file does not
        //=====================================================================
        //---------------------------------------------------------------------
        public XPDLActivity GetSourceActivity()
        {
            // Both parents must exist, so a transition not yet placed two levels deep in the tree
            // yields null.
            if (this.ParentNode != null && this.ParentNode.ParentNode != null)
            {
                // The XPath matches From against the Id of any descendant Activity of the
                // grandparent, so nested activities are found too. SelectSingleNode gives null
                // when nothing matches.
                string xpath = "descendant::" + XmlNameUtil.Instance.Name("Activity","xpdl") + "[@Id='" + From + "']";
                return (XPDLActivity)this.ParentNode.ParentNode.SelectSingleNode(xpath, this.XpdlDocument.XpdlNamespaceManager);
            }
            return null;
        }
        //---------------------------------------------------------------------
        public XPDLActivity GetTargetActivity()
        {
            if (this.ParentNode != null && this.ParentNode.ParentNode != null)
            {
                // Same lookup as GetSourceActivity, keyed on To.
                string xpath = "descendant::" + XmlNameUtil.Instance.Name("Activity","xpdl") + "[@Id='" + To + "']";
                return (XPDLActivity)this.ParentNode.ParentNode.SelectSingleNode(xpath, this.XpdlDocument.XpdlNamespaceManager);
            }
            return null;
        }

        //=====================================================================
        // Method : ConvertInto() for PMT (XPDL Importin)
        //=====================================================================
        public void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, XPDLProcessConvertInfo processConvertInfo)
        {
            // A new sequence flow is created on every call; which elements it connects depends on
            // the condition below.
            BPMNSequenceFlow bpmnSequenceFlow = BPMNElementFactory.GetInstance().CreateSequenceFlow();
            
            // Both ends are looked up in processConvertInfo by the XPDL From and To ids.
            BPMNElement fromElement = processConvertInfo.GetSourceActivity(From);
            BPMNElement toElement = processConvertInfo.GetTargetActivity(To);
            XPDLCondition xpdlCondition = Condition;
            if (xpdlCondition != null)
            {
                // EXCEPTION and DEFAULTEXCEPTION conditions become an intermediate event on the
                // source activity, with the new flow running from that event to the target.
                if (xpdlCondition.IsException || xpdlCondition.IsDefaultException)
                {
                    BPMNIntermediateEvent bpmnIntermediateEvent = BPMNElementFactory.GetInstance().CreateIntermediateEvent();

                    // The source activity is needed to tell a deadline exception from an error: it
                    // is a timer only when the activity's Deadline has an ExceptionName whose text
                    // equals the condition text.
                    XPDLActivity sourceActivity = GetSourceActivity();
                    // If the Exception is a timer event
                    if (sourceActivity != null &&
                        sourceActivity.HasChildElement("Deadline") &&
                        sourceActivity.GetChildElement("Deadline").HasChildElement("ExceptionName") &&
                        sourceActivity.GetChildElement("Deadline").GetChildElement("ExceptionName").InnerText == xpdlCondition.InnerText)
                    {
                        bpmnIntermediateEvent.SetEventTypeTimer();

                        XPDLDeadline xpdlDeadline = (XPDLDeadline)sourceActivity.GetChildElement("Deadline");
                        if (xpdlDeadline.HasChildElement("DeadlineCondition"))
                        {
                            string DeadlineTime = xpdlDeadline.GetChildElement("DeadlineCondition").InnerText;
                            try
                            {
                                // Text that Convert.ToDateTime accepts as a date or time is stored
                                // as TimeDate. Anything it rejects, such as "P1D", throws into the
                                // bare catch and is stored as TimeCycle.
                                Convert.ToDateTime(DeadlineTime);  // this could be Date or Time
                                bpmnIntermediateEvent.GetEventDetail().GetAttributeByName("TimeDate").SetStringAttributeValue(DeadlineTime);
                            }
                            catch
                            {
                                bpmnIntermediateEvent.GetEventDetail().GetAttributeByName("TimeCycle").SetStringAttributeValue(DeadlineTime);
                            }
                        }
                    }
                    else
                    {
                        // Every other exception condition becomes an error event. Only EXCEPTION
                        // copies its text into ErrorCode, so DEFAULTEXCEPTION gives an error event
                        // with no code set here.
                        bpmnIntermediateEvent.SetEventTypeError();
                        if (xpdlCondition.IsException)
                        {
                            bpmnIntermediateEvent.GetEventDetail().GetAttributeByName("ErrorCode").SetStringAttributeValue(xpdlCondition.InnerText);
                        }
                    }

                    // A Direct Copy (these calls will also calls Create and Set for containingSubProcess 
                    XPDLUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, bpmnIntermediateEvent, (XPDLElement)null);

                    // The event is attached only when the source is an activity; otherwise it is
                    // left without a target.
                    if (fromElement is BPMNActivity)
                    {
                        bpmnIntermediateEvent.SetTarget(fromElement);
                    }

                    // A Direct Copy (these calls will also calls Create and Set for containingSubProcess 
                    XPDLUtil.Instance.UpdateConvertedBpmnSequenceFlow(containingPool, containingSubProcess, bpmnSequenceFlow, bpmnIntermediateEvent, toElement, this);
                    // Returning here skips the plain copy below, so the source element itself is
                    // never linked by this flow.
                    return;
                }
            }

            // Copy to an empty bpmnSequenceFlow
            if (xpdlCondition != null)
            {
                // A condition-type condition with empty text does not become an expression; the
                // flow keeps the condition type it was created with.
                if (xpdlCondition.IsConditionTypeCondition && xpdlCondition.InnerText != string.Empty)
                {
                    ((BPMNObject)bpmnSequenceFlow).GetAttributeByName("ConditionType").SetStringAttributeValue("Expression");
                    SupportingTypeUtil.Instance.SetExpressionBody(((BPMNObject)bpmnSequenceFlow).GetAttributeByName("ConditionExpression"), xpdlCondition.InnerText);
                }
                else if (xpdlCondition.IsConditionTypeOtherwise)
                {
                    ((BPMNObject)bpmnSequenceFlow).GetAttributeByName("ConditionType").SetStringAttributeValue("Default");
                }
            }
            // A Direct Copy (these calls will also calls Create and Set for containingSubProcess 
            XPDLUtil.Instance.UpdateConvertedBpmnSequenceFlow(containingPool, containingSubProcess, bpmnSequenceFlow, fromElement, toElement, this);
        }

        /// <summary>
        /// One static order array shared by every transition and returned through ChildNameOrder.
        /// </summary>
        private static string[] TransitionChildNameOrder = { "Condition", "Description", "ExtendedAttributes" };
    }
}
