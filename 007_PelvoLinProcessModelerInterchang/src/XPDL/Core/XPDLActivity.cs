/*
 * Maps a BPMN flow object to an XPDL Activity element and back. Update rebuilds the element from a
 * flow object. It first strips the children that mark the activity's kind, then adds exactly one
 * of Route, Implementation or BlockActivity based on the object's type and Carnot support, and
 * then adds deadlines, performer, documentation and extended attributes. ConvertInto goes the
 * other way: it checks which kind child the element holds, creates the matching BPMN task, gateway
 * or subprocess, and registers it with the convert info so transitions can later be attached.
 * Transition lookups search the grandparent XML node with XPath on the From and To attributes.
 */
using System;
using System.Collections;
using System.Xml;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Interchange.XPDL.Carnot;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
    {
        /// <summary>
        /// XML element for one XPDL Activity. It keeps the flow object it was last updated from,
        /// and it orders its children by ActivityChildNameOrder.
        /// </summary>
        public class XPDLActivity : XPDLElement
        {
            /// <summary>
            /// Used while reading a file: the element is built empty and its content comes from the
            /// parsed XML.
            /// </summary>
            public XPDLActivity(XPDLDocument document, bool isLoading) : base("Activity", document, isLoading)
            {
            }

            /// <summary>
            /// A new activity starts as a Route, so it is valid before any flow object is applied;
            /// Update later removes this Route if the object needs another kind.
            /// </summary>
            public XPDLActivity(string id, string name, XPDLDocument document) : base("Activity", document, false)
            {
                SetIdAndName(id, name);
                MakeOrGet("Route");                    
            }

            /// <summary>
            /// Overwrites this element's content from the given flow object, so calling it again on
            /// the same element replaces rather than accumulates the kind child, deadlines and
            /// performer.
            /// </summary>
            public void Update(BPMNFlowObject bpmnFlowObject)
            {
                this.bpmnFlowObject = bpmnFlowObject;

                // The kind children and the Performer attribute are removed first, because the
                // branches below only add. Without this step, a task that became a subprocess
                // would keep its old Implementation beside the new BlockActivity.
                RemoveChildElement("Implementation");
                RemoveChildElement("BlockActivity");
                RemoveChildElement("Route");
                // All Deadline elements go, since they are rebuilt below from the object's current
                // timer border events.
                RemoveChildElementsByName("Deadline");
                if(HasAttribute("Performer"))
                {
                    RemoveAttribute("Performer");
                }

                SetIdAndName(bpmnFlowObject);
                SetDescription(bpmnFlowObject);
				if(bpmnFlowObject is BPMNTask)
				{
					// A task of type "None" carries no implementation and is written as a plain
					// route. Any other task type gets an Implementation and a Performer text.
					if(((BPMNTask) bpmnFlowObject).GetTaskType().Equals("None"))
					{
						MakeOrGet("Route");
					}
					else
					{
						MakeOrGetImplementation().Update((BPMNTask) bpmnFlowObject);
						MakeOrGet("Performer").SetInnerText(GetPerformers((BPMNTask) bpmnFlowObject));
					}
				}
                else if(bpmnFlowObject is BPMNSubProcess)
                {
                    // Under Carnot every subprocess, and otherwise only a reusable one, is written
                    // as an Implementation. A non-reusable subprocess without Carnot becomes an
                    // inline BlockActivity instead.
                    if(XpdlDocument.CarnotSupport || ((BPMNSubProcess) bpmnFlowObject).IsReusable())
                    {
                        MakeOrGetImplementation().Update((BPMNSubProcess) bpmnFlowObject);
                    }
                    else
                    {
                        MakeOrGetBlockActivity().Update((BPMNSubProcess) bpmnFlowObject);
                    }
                }
                else if(XpdlDocument.CarnotSupport)
				{
					if(bpmnFlowObject is BPMNEndEvent && ((BPMNEvent) bpmnFlowObject).IsEventTypeMessage)
					{
						MakeOrGetImplementation().Update(bpmnFlowObject.GetExternalId());
					}
					else if(bpmnFlowObject is BPMNIntermediateEvent && ((BPMNEvent) bpmnFlowObject).IsEventTypeMessage && !((BPMNIntermediateEvent) bpmnFlowObject).HasTarget() && !XPDLUtil.Instance.HasXOREventGatewaySource(bpmnFlowObject))
					{
						MakeOrGetImplementation().Update(bpmnFlowObject.GetExternalId());
					}
					else if(bpmnFlowObject is BPMNGateway && ((BPMNGateway) bpmnFlowObject).IsXOREventGateway() && XPDLUtil.Instance.HasMessageIntermediateEventTarget(bpmnFlowObject))
					{
						MakeOrGetImplementation().Update(XPDLUtil.Instance.GetMessageIntermediateEventTarget(bpmnFlowObject).GetExternalId());
					}
					else
					{
                        MakeOrGet("Route");
					}					
				}
                else
                {
                    MakeOrGet("Route");
                }
                // Timer events on an activity's border become Deadline children, but only when
                // Carnot support is off.
                if(bpmnFlowObject is BPMNActivity && !XpdlDocument.CarnotSupport)
                {                    
                    foreach(BPMNEvent e in ((BPMNActivity) bpmnFlowObject).GetBorderIntermediateEvents(false))
					{
						if(e is BPMNIntermediateEvent && ((BPMNEvent) e).IsEventTypeTimer)
						{
							InsertChildOrdered(new XPDLDeadline((BPMNIntermediateEvent) e, XpdlDocument));
						}
					}
                }
                SetDocumentation(bpmnFlowObject);
                
                ImplementationId = bpmnFlowObject.GetExternalId();
                // Extended attributes are filled in every case; the three flags from the document
                // choose which attribute groups are written.
                MakeOrGetExtendedAttributes().CreatePmAttributes(bpmnFlowObject, XpdlDocument.ExtAttrBPMN, XpdlDocument.ExtAttrSDA, XpdlDocument.ExtAttrUDA);
                if(XpdlDocument.CarnotSupport)
                {
                    // The Carnot activity data is updated last, after the XPDL children are in
                    // place.
                    MakeOrGetExtendedAttributes().CarnotExt.MakeOrGetCarnotActivity().Update(bpmnFlowObject);
                }
            }

            /// <summary>
            /// With Carnot support, updates the Carnot activity data with null in place of a flow
            /// object; without it, this does nothing.
            /// </summary>
            public void UpdateForMultipleStartElement()
            {
                if(XpdlDocument.CarnotSupport)
				{
					MakeOrGetExtendedAttributes().CarnotExt.MakeOrGetCarnotActivity().Update(null);
				}
            }

            /// <summary>
            /// Supplies this element type's child order to the base class.
            /// </summary>
            protected override string[] ChildNameOrder => ActivityChildNameOrder;

            /// <summary>
            /// Returns null when the activity has no Implementation child; otherwise it asks the
            /// Implementation.
            /// </summary>
            public XPDLApplication GetApplication()
            {
                XPDLImplementation xpdlImplementation = (XPDLImplementation) GetChildElement("Implementation");
                if(xpdlImplementation != null)
                {
                    return xpdlImplementation.GetApplication();
                }
                else
                {
                    return null;
                }
            }

            /// <summary>
            /// Returns the existing child or inserts a new one at its ordered position, so repeated
            /// calls return the same element. The same pattern holds for the two MakeOrGet methods
            /// below.
            /// </summary>
            public XPDLTransitionRestrictions MakeOrGetTransitionRestrictions()
            {
                if(HasChildElement("TransitionRestrictions"))
                {
                    return (XPDLTransitionRestrictions) GetChildElement("TransitionRestrictions");
                }
                else
                {
                    return (XPDLTransitionRestrictions) InsertChildOrdered(new XPDLTransitionRestrictions(XpdlDocument, false));
                }
            }
            
            public XPDLImplementation MakeOrGetImplementation()
            {
                if(HasChildElement("Implementation"))
                {
                    return (XPDLImplementation) GetChildElement("Implementation");
                }
                else
                {
                    return (XPDLImplementation) InsertChildOrdered(new XPDLImplementation(XpdlDocument, false));
                }
            }

            private XPDLBlockActivity MakeOrGetBlockActivity()
            {
                if(HasChildElement("BlockActivity"))
                {
                    return (XPDLBlockActivity) GetChildElement("BlockActivity");
                }
                else
                {
                    return (XPDLBlockActivity) InsertChildOrdered(new XPDLBlockActivity(XpdlDocument, false));
                }
            }

            public CarnotActivity MakeOrGetCarnotActivity()
            {
                return MakeOrGetExtendedAttributes().CarnotExt.MakeOrGetCarnotActivity();
            }

            /// <summary>
            /// Unlike MakeOrGetTransitionRestrictions, this only reads the child and does not
            /// create one when it is absent.
            /// </summary>
            public XPDLTransitionRestrictions TransitionRestrictions => (XPDLTransitionRestrictions) GetChildElement("TransitionRestrictions");

            /// <summary>
            /// Builds the Performer text. With Carnot support, the first task performer wins if
            /// there is one. Otherwise the task's lane performers are used: without Carnot they are
            /// joined by " and ", so lanes "A" and "B" give "A and B". With Carnot the loop stops
            /// after the first lane, giving "A". If there are no performers the result is an empty
            /// string.
            /// </summary>
            private string GetPerformers(BPMNTask bpmnTask)
            {
                ArrayList taskPerformers = XPDLParticipants.GetTaskPerformers(bpmnTask);
                if(XpdlDocument.CarnotSupport && taskPerformers.Count > 0)
                {
                    return (string) taskPerformers[0];
                }
                string s = "";
                foreach(string lanePerformer in XPDLParticipants.GetLanePerformers(bpmnTask, XpdlDocument.CarnotSupport))
                {
                    if(s.Length > 0)
                    {
                        if(XpdlDocument.CarnotSupport)
                        {
                            break;
                        }
                        else
                        {
                            s = s + " and ";
                        }
                    }
                    s = s + lanePerformer;
                }
                return s;	
            }

            public BPMNFlowObject BpmnFlowObject => bpmnFlowObject;

            /// <summary>
            /// Finds transitions whose To equals this activity's Id among all descendants of the
            /// grandparent node. It returns null when the element is not attached two levels deep.
            /// </summary>
            public XmlNodeList GetIncomingTransitions()
            {
                if(ParentNode != null && ParentNode.ParentNode != null)
                {
                    string nodePath = "descendant::" + XmlNameUtil.Instance.Name("Transition", "xpdl") + 
                        "[@To='" + Id + "']";
                    return ParentNode.ParentNode.SelectNodes(nodePath, XpdlDocument.XpdlNamespaceManager);
                }
                else
                {
                    return null;
                }			
            }

            /// <summary>
            /// Same search as GetIncomingTransitions, but matching the From attribute.
            /// </summary>
            public XmlNodeList GetOutgoingTransitions()
            {
                if(ParentNode != null && ParentNode.ParentNode != null)
                {
                    string nodePath = "descendant::" + XmlNameUtil.Instance.Name("Transition", "xpdl") + 
                        "[@From='" + Id + "']";
                    return ParentNode.ParentNode.SelectNodes(nodePath, XpdlDocument.XpdlNamespaceManager);
                }
                else
                {
                    return null;
                }			
            }

            /// <summary>
            /// Gives the source activity only when exactly one transition comes in; with zero or
            /// several incoming transitions the result is null.
            /// </summary>
            public XPDLActivity GetPrevActivity()
            {
                XmlNodeList transitions = GetIncomingTransitions();
                if(transitions != null && transitions.Count == 1)
                {
                    return ((XPDLTransition) transitions[0]).GetSourceActivity();
                }
                return null;
            }

            /// <summary>
            /// Gives the target only when exactly one transition goes out; otherwise null.
            /// </summary>
            public XPDLActivity GetNextActivity()
            {
                XmlNodeList transitions = GetOutgoingTransitions();
                if(transitions != null && transitions.Count == 1)
                {
                    return ((XPDLTransition) transitions[0]).GetTargetActivity();
                }
                return null;
            }

            /// <summary>
            /// Creates the BPMN element for this activity inside the given pool or subprocess. The
            /// kind child decides its type, and the element is registered so transitions can find
            /// it as source, target or both.
            /// </summary>
            public void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, XPDLTransitions xpdlTransitions, XPDLProcessConvertInfo processConvertInfo)
            {
                if(HasChildElement("BlockActivity"))
                {
                    // The BlockActivity's BlockId names a subprocess collected earlier. If the
                    // lookup fails, nothing is created for this activity.
                    BPMNSubProcess bpmnSubProcess = processConvertInfo.GetSubProcess(MakeOrGetBlockActivity().GetAttribute("BlockId"));
                    if(bpmnSubProcess != null)
                    {
                        // A null ElementModel means the subprocess has not been placed yet, so
                        // this activity places it directly. A second reference to the same block
                        // gets a new subprocess that points at the first.
                        if(((BPMNObject) bpmnSubProcess).ElementModel == null)
                        {
                            XPDLUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, bpmnSubProcess, this);
                            processConvertInfo.RegisterSourceAndTargetActivity(this, bpmnSubProcess);
                            return;
                        }
                        else
                        {
                            BPMNSubProcess newBpmnSubProcess = BPMNElementFactory.GetInstance().CreateSubProcess();
                            newBpmnSubProcess.SetSubProcessRef(bpmnSubProcess);
                            XPDLUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, newBpmnSubProcess, this);
                            processConvertInfo.RegisterSourceAndTargetActivity(this, newBpmnSubProcess);
                            return;
                        }
                    }
                }
                else if(HasChildElement("Route"))
                {
                    // Reading the restrictions through MakeOrGet inserts an empty
                    // TransitionRestrictions child if none exists, so this step can change the
                    // XML.
                    XPDLTransitionRestrictions xpdlTransitionRestrictions = MakeOrGetTransitionRestrictions();
                    bool exceptionConditionSplit = xpdlTransitionRestrictions.Split != null && HasExceptionConditions(xpdlTransitionRestrictions.Split, xpdlTransitions);
                    string splitType = xpdlTransitionRestrictions.Split == null ? null : xpdlTransitionRestrictions.Split.GetAttribute("Type");
                    string joinType = xpdlTransitionRestrictions.Join == null ? null : xpdlTransitionRestrictions.Join.GetAttribute("Type");
                    // A split with any exception condition becomes a None task, not a gateway.
                    if(exceptionConditionSplit)
                    {
                        BPMNTask bpmnTask = BPMNElementFactory.GetInstance().CreateTask();
                        bpmnTask.GetAttributeByName("TaskType").SetStringAttributeValue("None");
                        XPDLUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, bpmnTask, this);
                        processConvertInfo.RegisterSourceAndTargetActivity(this, bpmnTask);
                        return;
                    }
                    else if(joinType != null && splitType != null && joinType != splitType)
                    {             
                        BPMNGateway joinGateway;         
                        if(joinType == "XOR")
                        {
                            joinGateway = MakeXorGateway(processConvertInfo);
                        }
                        else
                        {
                            joinGateway = MakeAndGateway();
                        }
                        // The join gateway gets null as its source element, while the split
                        // gateway below is tied to this activity.
                        XPDLUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, joinGateway, null);
                        processConvertInfo.RegisterTargetActivity(this, joinGateway);
                        
                        BPMNGateway splitGateway;                        
                        if(splitType == "XOR")
                        {
                            splitGateway = MakeXorGateway(processConvertInfo);
                        }
                        else
                        {
                            splitGateway = MakeAndGateway();
                        }
                        XPDLUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, splitGateway, this);
                        processConvertInfo.RegisterSourceActivity(this, splitGateway);
                        
                        BPMNSequenceFlow bpmnSequenceFlow = BPMNElementFactory.GetInstance().CreateSequenceFlow();
                        XPDLUtil.Instance.UpdateConvertedBpmnSequenceFlow(containingPool, containingSubProcess, bpmnSequenceFlow, joinGateway, splitGateway, null);
                        return;
                    }
                    else
                    {
                        // XOR is checked before AND, so a route with split "XOR" and no join
                        // becomes one exclusive gateway.
                        if(splitType == "XOR" || joinType == "XOR")
                        {
                            BPMNGateway xorGateway = MakeXorGateway(processConvertInfo);
                            XPDLUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, xorGateway, this);
                            processConvertInfo.RegisterSourceAndTargetActivity(this, xorGateway);
                            return;
                        }
                        else if(splitType == "AND" || joinType == "AND")
                        {
                            BPMNGateway andGateway = MakeAndGateway();
                            XPDLUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, andGateway, this);
                            processConvertInfo.RegisterSourceAndTargetActivity(this, andGateway);
                            return;
                        }
                        else
                        {
                            // A route with neither split nor join, or with types other than XOR
                            // and AND, becomes a None task.
                            BPMNTask bpmnTask = BPMNElementFactory.GetInstance().CreateTask();
                            bpmnTask.GetAttributeByName("TaskType").SetStringAttributeValue("None");
                            XPDLUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, bpmnTask, this);
                            processConvertInfo.RegisterSourceAndTargetActivity(this, bpmnTask);
                            return;
                        }
                    }
                }
                else if(HasChildElement("Implementation") && MakeOrGetImplementation().HasChildElement("SubFlow"))
                {
                    // The SubFlow Id names a process already known to the converter. If none
                    // matches, nothing is created.
                    BPMNProcess bpmnProcess = processConvertInfo.XpdlConverter.GetProcess(MakeOrGetImplementation().MakeOrGetSubFlow().GetAttribute("Id"));
                    if(bpmnProcess != null)
                    {
                        BPMNSubProcess newBpmnSubProcess = BPMNElementFactory.GetInstance().CreateSubProcess();
                        newBpmnSubProcess.SetProcessRef(bpmnProcess);
                        XPDLUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, newBpmnSubProcess, this);
                        processConvertInfo.RegisterSourceAndTargetActivity(this, newBpmnSubProcess);
                        return;
                    }
                }
                else
                {
                    BPMNTask bpmnTask = BPMNElementFactory.GetInstance().CreateTask();
                    // An Implementation with a "No" child means a manual task. Every other case
                    // here, including an activity with no Implementation at all, becomes a service
                    // task.
                    if(HasChildElement("Implementation") && MakeOrGetImplementation().HasChildElement("No"))
                    {
                        bpmnTask.GetAttributeByName("TaskType").SetStringAttributeValue("Manual");
                    }
                    else
                    {
                        bpmnTask.GetAttributeByName("TaskType").SetStringAttributeValue("Service");
                    }
                    XPDLUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, bpmnTask, this);
                    processConvertInfo.RegisterSourceAndTargetActivity(this, bpmnTask);
                }
            }

            /// <summary>
            /// The exclusive gateway shows its marker only when the converter's XorMarkerVisible
            /// flag is set.
            /// </summary>
            private BPMNGateway MakeXorGateway(XPDLProcessConvertInfo processConvertInfo)
            {
                BPMNGateway gateway = BPMNElementFactory.GetInstance().CreateGateway();
                gateway.GetAttributeByName("GatewayType").SetStringAttributeValue("Exclusive");
                if(processConvertInfo.XpdlConverter.XorMarkerVisible)
                {
                    gateway.GetAttributeByName("MarkerVisible").SetBasicTypeAttributeValue(true);
                }
                return gateway;
            }

            private BPMNGateway MakeAndGateway()
            {
                BPMNGateway gateway = BPMNElementFactory.GetInstance().CreateGateway();
                gateway.GetAttributeByName("GatewayType").SetStringAttributeValue("Parallel");
                return gateway;
            }

            /// <summary>
            /// Returns true on the first transition reference whose transition has an exception or
            /// default exception condition. References with no matching transition, or with no
            /// condition, are skipped.
            /// </summary>
            private bool HasExceptionConditions(XPDLSplit xpdlSplit, XPDLTransitions xpdlTransitions)
            {
                foreach(XPDLTransitionRef transitionRef in xpdlSplit.MakeOrGetTransitionRefs().GetTransitionRefs())
                {
                    XPDLTransition transition = xpdlTransitions.GetChildTransition(transitionRef.Id);
                    if(transition != null && transition.Condition != null)
                    {
                        if(transition.Condition.IsException || transition.Condition.IsDefaultException)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }

            /// <summary>
            /// Set only by Update. For an activity read from a file it stays null until Update is
            /// called.
            /// </summary>
            private BPMNFlowObject bpmnFlowObject = null;

            /// <summary>
            /// The sequence in which child elements must appear inside an Activity; ordered inserts
            /// place each new child by this list.
            /// </summary>
            private static string[] ActivityChildNameOrder = {
            "Description",
            "Limit",
            "Route",
            "Implementation",
            "BlockActivity",
            "Performer",
            "StartMode",
            "FinishMode",
            "Priority",
            "Deadline",
            "SimulationInformation",
            "Icon",
            "Documentation",
            "TransitionRestrictions",
            "ExtendedAttributes"};
        }
    }
