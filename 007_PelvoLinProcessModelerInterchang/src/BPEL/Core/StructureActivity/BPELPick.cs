/*
 * Builds a BPEL pick element from a flow-analysis branch and turns a pick back into BPMN. On
 * export, each outgoing sequence flow of the branch's flow object is paired by position with a
 * branch child. A receive task or a message event becomes onMessage, and a timer event becomes
 * onAlarm. On conversion back, the pick becomes an event-based exclusive split gateway with one
 * branch per onMessage or onAlarm child. Every branch ends at a matching event-based exclusive
 * join gateway, and that gateway's outgoing flow is returned.
 */
using System;
using System.Collections;
using System.Xml;

using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core.StructureActivity
{
	public class BPELPick : BPELBranch
	{
		/// <summary>
		/// This pick-specific child element order (target, source, onMessage, onAlarm) is returned
		/// through ChildNameOrder in place of the base order.
		/// </summary>
		private static string[] PickChildNameOrder = { "target", "source", "onMessage", "onAlarm" };
		protected override string[] ChildNameOrder
		{
			get { return PickChildNameOrder; }
		}
		

		public BPELPick(BPELDocument document, bool isLoading) : base("pick", document, isLoading)
		{
		}

		public BPELPick(FABranch faBranch, BPELDocument document) : base("pick", faBranch.ExportName(true), faBranch, document)
		{
			// createInstance is written only for a gateway that reports IsXOREventGateway, and its
			// value is copied from the gateway's Instantiate attribute.
			if (flowObject is BPMNGateway && ((BPMNGateway) flowObject).IsXOREventGateway())
			{
				SetBoolAttribute("createInstance", ((BPMNObject)flowObject).GetAttributeByName("Instantiate").GetBoolAttributeValue());
			}
			CreateChildren();
		}
		
		
		private void CreateChildren()
		{
			
			ArrayList AFObjectlist = this.faBranch.GetChildren();
			FASplit faSplit = this.faBranch.GetSplit();

			// Pairing flows with children by index needs equal counts, so on a count mismatch, a
			// missing split or a missing flow object no children are created.
			if (faSplit != null && this.flowObject != null && this.flowObject.CountOutgoingSequenceFlows() == AFObjectlist.Count)
			{
				
				
				int counter = 0;
				foreach(BPMNSequenceFlow seqflow in this.flowObject.GetOutgoingSequenceFlows())
				{
					BPELActivity activity = null;
						
						// The start object of the branch child at the same index as this flow
						// decides which event handler, if any, is built.
						FAObject afobject = ((FAObject)(AFObjectlist[counter])).GetStartObject();
						if (afobject is FAFlowObject)
						{
							BPMNFlowObject BPMNobj = ((FAFlowObject)afobject).GetBPMNFlowObject();
							if (BPMNobj is BPMNTask)
							{
								if (((BPMNTask)BPMNobj).GetTaskType().Equals("Receive"))
								{
									activity = new BPELOnMessage((BPMNFlowObject)BPMNobj, (FAObject)AFObjectlist[counter], ((BPMNObject)BPMNobj).GetAttributeByNameIfConditionsFulfilled("WebService"), this.BpelDocument);
								}
                            }
							else if (BPMNobj is BPMNIntermediateEvent)
							{
								BPMNIntermediateEvent BPMNIEobj = (BPMNIntermediateEvent)BPMNobj;
								if (BPMNIEobj.IsEventTypeMessage)
								{
									activity = new BPELOnMessage((BPMNFlowObject)BPMNIEobj, (FAObject)AFObjectlist[counter], ((BPMNSupportingType)BPMNIEobj.GetEventDetail()).GetAttributeByName("WebService"), this.BpelDocument);
								}
								else if (BPMNIEobj.IsEventTypeTimer)
								{
                                    // TimeCycle and TimeDate are both read from the event detail
                                    // and passed on as strings.
                                    activity = new BPELOnAlarm(BPMNIEobj, (FAObject)AFObjectlist[counter], ((BPMNSupportingType)BPMNIEobj.GetEventDetail()).GetAttributeByName("TimeCycle").GetStringAttributeValue(), ((BPMNSupportingType)BPMNIEobj.GetEventDetail()).GetAttributeByName("TimeDate").GetStringAttributeValue(), this.BpelDocument);
								}
							}
						}
                    // A branch whose start is neither a receive task nor a message or timer event
                    // adds nothing, but counter still advances so that flows and children stay
                    // aligned.
                    if (activity != null)
					{
						// activity is passed by ref, so this call may replace it before it is
						// inserted.
						GateAssignmentsHandling(ref activity, this.flowObject, seqflow);
						InsertChildOrdered(activity);
					}
					counter++;
				}
			}
		}
		
		public override void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject, out BPMNSequenceFlow outgoingSequenceFlow)
		{
			startFlowObject = BPMNElementFactory.GetInstance().CreateGateway();
			BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, startFlowObject, this);
			startFlowObject.GetAttributeByName("GatewayType").SetStringAttributeValue("Exclusive");
			startFlowObject.GetAttributeByName("ExclusiveType").SetStringAttributeValue("Event");
			// Instantiate is set only when createInstance is present and true; otherwise the
			// gateway keeps its default.
			if (HasAttribute("createInstance") &&  GetBoolAttribute("createInstance"))
			{
				startFlowObject.GetAttributeByName("Instantiate").SetBasicTypeAttributeValue(true);
			}

			BPMNFlowObject joinGatewayFlowObject = BPMNElementFactory.GetInstance().CreateGateway();
			BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, joinGatewayFlowObject);
			joinGatewayFlowObject.GetAttributeByName("GatewayType").SetStringAttributeValue("Exclusive");
			joinGatewayFlowObject.GetAttributeByName("ExclusiveType").SetStringAttributeValue("Event");
			
	        
			// Children other than onMessage and onAlarm, such as target or source, leave
			// eventFlowObject null and are skipped.
			foreach (XmlNode childNode in ChildNodes)
			{
				BPMNFlowObject eventFlowObject = null;	
				BPMNSequenceFlow outgoingSeqFlow = null;	    
	    
				if (childNode is BPELOnMessage)
				{
					BPELOnMessage onMessage = (BPELOnMessage)childNode;
					onMessage.ConvertInto(containingPool, containingSubProcess, out eventFlowObject, out outgoingSeqFlow);
				}
				else if (childNode is BPELOnAlarm)
				{
					BPELOnAlarm onAlarm = (BPELOnAlarm)childNode;
					onAlarm.ConvertInto(containingPool, containingSubProcess, out eventFlowObject, out outgoingSeqFlow);
				}

				if (eventFlowObject != null)
				{
					BPMNSequenceFlow sequenceFlow = BPMNElementFactory.GetInstance().CreateSequenceFlow();
					BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, sequenceFlow, startFlowObject, eventFlowObject);
					if (outgoingSeqFlow != null)
					{   
						// An event branch without an outgoing flow stays connected from the split
						// but never reaches the join gateway.
						outgoingSeqFlow.SetTarget(joinGatewayFlowObject);
					}
				}
			}
			outgoingSequenceFlow = AddOutgoingSequenceFlow(joinGatewayFlowObject);
		}
	}
}
