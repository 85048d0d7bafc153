/*
 * Turns BPMN flow objects (events, gateways, tasks and subprocesses) into BPEL activities for a
 * BPELDocument. The public Make overloads check the runtime type and pass the object to a private
 * overload for that kind. Most of these first look up an activity already stored in the document
 * under the object's external id, and only build a new one when that lookup returns null. Results
 * then go through ActivityFactory's AssignmentsHandling. For BPMN activities, the result is also
 * registered with the process, wrapped in a compensation scope, and then wrapped in a while loop
 * when the loop attributes call for it. Compensation handling calls back into Make, so
 * compensating activities are built the same way.
 */
using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Validation;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Interchange;
using PelvoLin.ProcessModeler.Interchange.BPEL;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.BasicActivity;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.StructureActivity;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.GeneralActivity;
using PelvoLin.ProcessModeler.Interchange.WSDL;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core.BasicActivity
{
	public sealed class BasicActivityFactory
	{
		/// <summary>
		/// Created on the first read of Instance and returned on every later read.
		/// </summary>
		private static BasicActivityFactory instance;

		/// <summary>
		/// Private, so the only way to get an instance is through the Instance property.
		/// </summary>
		private BasicActivityFactory()
		{}

		/// <summary>
		/// Unwraps the flow-analyser object to its BPMN flow object and delegates to the overload
		/// below.
		/// </summary>
		public BPELActivity Make(BPELElement parent, FAFlowObject faFlowObject, BPELDocument document)
		{
			return Make(parent, faFlowObject.GetBPMNFlowObject(), document);
		}

		/// <summary>
		/// Returns null for a null flow object and for any type other than event, gateway or
		/// activity; only the activity path receives parent, because compensation handling passes
		/// it on when it builds nested activities.
		/// </summary>
		public BPELActivity Make(BPELElement parent, BPMNFlowObject flowObject, BPELDocument document)
		{
			if (flowObject != null)
			{
				if (flowObject is BPMNEvent)
					return Make((BPMNEvent)flowObject, document);
				else if (flowObject is BPMNGateway)
					return Make((BPMNGateway)flowObject, document);
				else if (flowObject is BPMNActivity)
					return Make(parent, (BPMNActivity)flowObject, document);
			}

			return null;
		}

		/// <summary>
		/// The subtype overloads may return null, for example for a none-type event;
		/// AssignmentsHandling still runs on that null value.
		/// </summary>
		private BPELActivity Make(BPMNEvent bpmnEvent, BPELDocument document)
		{
			BPELActivity bpelActivity = null;
			
			if (bpmnEvent is BPMNStartEvent)
			{
				bpelActivity = Make((BPMNStartEvent)bpmnEvent, document);
			}
            else if (bpmnEvent is BPMNEndEvent)
			{
                bpelActivity = Make((BPMNEndEvent)bpmnEvent, document);
			}
            else if (bpmnEvent is BPMNIntermediateEvent)
			{
                bpelActivity = Make((BPMNIntermediateEvent)bpmnEvent, document);
			}
			// bpelActivity is passed by reference, so AssignmentsHandling can replace or set the
			// result.
			ActivityFactory.Instance.AssignmentsHandling(ref bpelActivity, bpmnEvent, document);			

			return bpelActivity;
		}

		private BPELActivity Make(BPMNStartEvent bpmnStartEvent, BPELDocument document)
		{
			// An activity already stored in the document under this event's external id takes
			// precedence; the branches below build a new one only when this lookup returned null.
			BPELActivity bpelActivity = document.GetImplementationActivityByPmId(bpmnStartEvent.GetExternalId());

			// A none-type start event yields no activity, even when the lookup found one.
			if (bpmnStartEvent.IsEventTypeNone)
			{
				bpelActivity = null;
			}
			else if (bpmnStartEvent.IsEventTypeMessage)
			{
				if (bpelActivity == null)
				{
					// A message start event becomes a receive built from the WebService attribute
					// with the flag true; the intermediate catch path passes false in the same
					// position.
					bpelActivity = BPELReceive.Make(bpmnStartEvent, true, bpmnStartEvent.GetEventDetail().GetAttributeByNameIfConditionsFulfilled("WebService"), document);
				}
			}

			//start empty!
			else
			{
				if (bpelActivity == null)
				{
					bpelActivity = new BPELEmpty(bpmnStartEvent, document);
				}
			}

			return bpelActivity;
		}

		private BPELActivity Make(BPMNEndEvent bpmnEndEvent, BPELDocument document)
		{
			BPELActivity bpelActivity = document.GetImplementationActivityByPmId(bpmnEndEvent.GetExternalId());

			if (bpmnEndEvent.IsEventTypeNone)
			{
				bpelActivity = null;
			}
			else if (bpmnEndEvent.IsEventTypeMessage)
			{
				if (bpelActivity == null)
				{
					// A message end event chooses its activity by a fault looked up from the
					// WebService and MessageRef attributes: with a fault it becomes a reply that
					// names the fault; without one it becomes a reply or an invoke, as below.
					WSDLFault fault = document.BpelProcess.WsdlSuite.GetFault(bpmnEndEvent.GetEventDetail().GetAttributeByNameIfConditionsFulfilled("WebService"), bpmnEndEvent.GetEventDetail().GetAttributeByNameIfConditionsFulfilled("MessageRef"));

					if (fault == null)
					{
						BPELReceive receive = document.BpelProcess.GetMatchingReceive(bpmnEndEvent.GetEventDetail().GetAttributeByNameIfConditionsFulfilled("WebService"));

						if (receive != null)
						{
							// The matching receive is switched from its default one-way form to
							// request-response before the reply is built; when no receive matches,
							// the message is sent with an invoke instead.
							receive.ConvertDefaultOneWayToDefaultRequestResponse();
							bpelActivity = BPELReply.Make(bpmnEndEvent, bpmnEndEvent.GetEventDetail().GetAttributeByNameIfConditionsFulfilled("WebService"), null, document);
						}
						else
						{
							bpelActivity = BPELInvoke.Make(bpmnEndEvent, bpmnEndEvent.GetEventDetail().GetAttributeByNameIfConditionsFulfilled("WebService"), false, document);
						}
					}
					else
					{
						bpelActivity = BPELReply.Make(bpmnEndEvent, bpmnEndEvent.GetEventDetail().GetAttributeByNameIfConditionsFulfilled("WebService"), fault.GetAttrNameWithBpelPrefix(), document);
					}
				}
			}
				// Error event
			else if ( bpmnEndEvent.IsEventTypeError )
			{
				if ( bpelActivity == null )
					bpelActivity = new BPELThrow( bpmnEndEvent, document );
			}
				// Compensation event
            else if ( bpmnEndEvent.IsEventTypeCompensation )
			{
                if ( bpelActivity == null )
                {
                    // The compensation target is set only when the event names an activity;
                    // otherwise BPELCompensate receives null.
                    BPMNElement compensateActivity = null;
                    if ( bpmnEndEvent.HasActivity() )
                    {
                        compensateActivity = bpmnEndEvent.GetActivity();
                    }
                    bpelActivity = new BPELCompensate(compensateActivity, bpmnEndEvent, document);
                }
			}
				// Terminate event
			else if (bpmnEndEvent.IsEventTypeTerminate )
			{
				if ( bpelActivity == null )
					bpelActivity = new BPELTerminate( bpmnEndEvent, document );
			}
			else
			{
				// Any other end-event type with no stored activity becomes an empty activity.
				if ( bpelActivity == null )
					bpelActivity = new BPELEmpty( bpmnEndEvent, document );
			}

			return bpelActivity;
		}

        private BPELActivity Make(BPMNIntermediateEvent bpmnIntermediateEvent,BPELDocument document)
		{
            // Returns null, before any lookup, for an event attached to a target, for one with an
            // incoming event-based XOR flow, and for one with no incoming sequence flow.
            if (bpmnIntermediateEvent.HasTarget() || ValidationUtil.HasIncomingFlowWithEventXOR(bpmnIntermediateEvent) || bpmnIntermediateEvent.CountIncomingSequenceFlows() == 0)
			{
				return null;
			}

            BPELActivity bpelActivity = document.GetImplementationActivityByPmId(bpmnIntermediateEvent.GetExternalId());

            // None and link intermediate events yield no activity, even when the lookup found one.
            if (bpmnIntermediateEvent.IsEventTypeNone || bpmnIntermediateEvent.IsEventTypeLink)
            {
                bpelActivity = null;
            }
            else if (bpmnIntermediateEvent.IsEventTypeMessage)
            {
                if (bpelActivity == null)
                {
                    BPMNAttribute webService = bpmnIntermediateEvent.GetEventDetail().GetAttributeByNameIfConditionsFulfilled("WebService");
                    BPMNAttribute messageRef = bpmnIntermediateEvent.GetEventDetail().GetAttributeByNameIfConditionsFulfilled("MessageRef");

                    // The MessageRef value is cast to a supporting type, so that the sending
                    // participant can be read from its FromRef attribute.
                    BPMNSupportingType from = (BPMNSupportingType)messageRef.GetAttributeValue();

                    // The event's pool participant is compared with the message's sender. For
                    // example, pool "Buyer" and FromRef "Buyer" give an invoke; FromRef "Seller"
                    // or an empty name gives a receive with the flag false.
                    string currentParticipant = SupportingTypeUtil.Instance.GetParticipantName(bpmnIntermediateEvent.GetPool().GetAttributeByName("ParticipantRef"));
                    string fromParticipant = SupportingTypeUtil.Instance.GetParticipantName(from.GetAttributeByName("FromRef"));

                    //throw message -> invoke
                    if (fromParticipant != string.Empty && currentParticipant.Equals(fromParticipant))
                    {
                        bpelActivity = BPELInvoke.Make(bpmnIntermediateEvent, webService, false, document);
                    }
                        //catch message-> receive
                    else
                    {
                        bpelActivity = BPELReceive.Make(bpmnIntermediateEvent, false, webService, document);
                    }
                }
            }
            else if (bpmnIntermediateEvent.IsEventTypeTimer)
            {
                if (bpelActivity == null)
                {
                    // A timer intermediate event becomes a wait activity.
                    bpelActivity = new BPELWait(bpmnIntermediateEvent, document);
                }
            }
                // Error event
            else if (bpmnIntermediateEvent.IsEventTypeError)
            {
                if (bpelActivity == null)
                    bpelActivity = new BPELThrow(bpmnIntermediateEvent, document);
            }
                // Compensation event
            else if (bpmnIntermediateEvent.IsEventTypeCompensation)
            {
                if (bpelActivity == null)
                {
                    // Built the same way as for compensation end events: the target is null unless
                    // the event names an activity.
                    BPMNElement compensateActivity = null;
                    if (bpmnIntermediateEvent.HasActivity())
                    {
                        compensateActivity = bpmnIntermediateEvent.GetActivity();
                    }
                    bpelActivity = new BPELCompensate(compensateActivity, bpmnIntermediateEvent, document);
                }
            }
                // Default empty
            else
            {
                if (bpelActivity == null)
                {
                    bpelActivity = new BPELEmpty(bpmnIntermediateEvent, document);
                }
            }
            return bpelActivity;            
		}

		/// <summary>
		/// A gateway produces no activity of its own, so the result starts as null and only
		/// AssignmentsHandling can set it.
		/// </summary>
		private BPELActivity Make(BPMNGateway bpmnGateway, BPELDocument document)
		{
			BPELActivity bpelActivity = null;
			ActivityFactory.Instance.AssignmentsHandling(ref bpelActivity, bpmnGateway, document);

			return bpelActivity;
		}

		/// <summary>
		/// Runs these steps in order: build, assignments, registration, compensation, loop. Because
		/// compensation runs before the loop, a while loop encloses the compensation scope and not
		/// the other way round.
		/// </summary>
		private BPELActivity Make(BPELElement parent, BPMNActivity bmpnActivity, BPELDocument document)
		{
			BPELActivity bpelActivity = null;

			if (bmpnActivity is BPMNSubProcess)
			{
                bpelActivity = Make((BPMNSubProcess)bmpnActivity, document);
			}
			else if (bmpnActivity is BPMNTask)
			{
                bpelActivity = Make((BPMNTask)bmpnActivity, document);
			}
			ActivityFactory.Instance.AssignmentsHandling(ref bpelActivity, bmpnActivity, document);
			// Registers the activity as it stands after assignments, even when it is null; the
			// wrapping steps below reassign only the local variable.
			document.BpelProcess.RegisterActivity(bmpnActivity, bpelActivity);

			if (bpelActivity != null)
			{
				CompensationHandling(ref bpelActivity, parent, bmpnActivity, document);
				LoopHandling(ref bpelActivity, bmpnActivity, document);
			}
			return bpelActivity;
		}

		/// <summary>
		/// Only the LoopType values "Standard" and "MultiInstance" change the activity; for any
		/// other value it is returned unchanged.
		/// </summary>
		private void LoopHandling(ref BPELActivity bpelActivity, BPMNActivity bpmnActivity, BPELDocument document)
		{
			string loopType = bpmnActivity.GetAttributeByName("LoopType").GetStringAttributeValue();
			bool isLoopTypeStandard = loopType.Equals("Standard");
			bool isLoopTypeMultiInstance = loopType.Equals("MultiInstance");

			if (isLoopTypeStandard || isLoopTypeMultiInstance)
			{
				string loopCounter = null;
				string loopFirstCycle = null;
				string loopForEach = null;
				string loopCondition;
				if (isLoopTypeStandard)
				{
					// For a standard loop, the condition starts from the LoopCondition expression
					// and is extended below by a counter limit and a first-cycle flag.
					loopCondition = BPELUtil.Instance.GetExpression(bpmnActivity.GetAttributeByName("LoopCondition"));
					BPMNAttribute loopMaximum = bpmnActivity.GetAttributeByName("LoopMaximum");
                    if (loopMaximum.GetAttributeValue() != null && loopMaximum.GetIntAttributeValue() > 0)
                    {
                        loopCounter = "LoopCounter_" + bpmnActivity.GetExternalId();
                        // For example, condition c, external id A1 and maximum 3 give "(c) and
                        // (<data of LoopCounter_A1> < 3)". A missing or non-positive maximum adds
                        // no counter.
                        loopCondition = "(" + loopCondition + ") and (" + BPELUtil.Instance.GetVariableData(loopCounter) + " < " + loopMaximum.GetIntAttributeValue() + ")";
                    }
					if (bpmnActivity.GetAttributeByName("TestTime").GetStringAttributeValue().Equals("After"))
					{
						loopFirstCycle = "LoopFirstCycle_" + bpmnActivity.GetExternalId();
                        // When TestTime is "After", the condition is joined by OR to the
                        // first-cycle flag. The flag is set to true before the loop and to false
                        // after each pass, so the body runs at least once.
                        loopCondition = "(" + loopCondition + ") or " + BPELUtil.Instance.GetVariableData(loopFirstCycle);
					}
				}
				else
				{
					// A multi-instance loop repeats while the counter is below a for-each count.
					loopCounter = "LoopCounter_" + bpmnActivity.GetExternalId();
					loopForEach = "LoopForEachCount_" + bpmnActivity.GetExternalId();
					// For example, id A1 gives the condition "<data of LoopCounter_A1> < <data of
					// LoopForEachCount_A1>".
					loopCondition = BPELUtil.Instance.GetVariableData(loopCounter) + " < " + BPELUtil.Instance.GetVariableData(loopForEach);
				}
                BPELWhile bpelWhile = new BPELWhile(document.GetDerivedGuid(bpmnActivity), (string)null, loopCondition, document);

				// When helper variables exist, the result is seq1, which holds the initial assigns
				// followed by the while. The while body is seq2, which holds the activity followed
				// by the update assigns.
				if (loopCounter != null || loopFirstCycle != null || loopForEach != null)
				{
					BPELSequence seq1 = new BPELSequence(document.GetDerivedGuid(bpmnActivity), document);
					BPELSequence seq2 = new BPELSequence(document.GetDerivedGuid(bpmnActivity), document);
					// For a counter, the trace is: LoopCounter_A1 := 0, then while(cond) {
					// activity; LoopCounter_A1 := LoopCounter_A1 + 1 }.
					seq2.AppendChild(bpelActivity);
					if (loopCounter != null)
					{
						// Each helper variable is declared on the process. Its name ends with the
						// activity's external id, so every looped activity gets its own variables.
						document.BpelProcess.MakeOrGetVariables().AddVariable(new BPELVariable(loopCounter, (string)null, "xsd:integer", null, document));
                        seq1.AppendChild(new BPELAssign(document.GetDerivedGuid(bpmnActivity), loopCounter, "0", loopCounter, document));
                        seq2.AppendChild(new BPELAssign(document.GetDerivedGuid(bpmnActivity), loopCounter, BPELUtil.Instance.GetVariableData(loopCounter) + " + 1", loopCounter, document));
					}
					if (loopFirstCycle != null)
					{
                        document.BpelProcess.MakeOrGetVariables().AddVariable(new BPELVariable(loopFirstCycle, (string)null, "xsd:boolean", null, document));
                        seq1.AppendChild(new BPELAssign(document.GetDerivedGuid(bpmnActivity), loopFirstCycle, "true()", loopFirstCycle, document));
                        seq2.AppendChild(new BPELAssign(document.GetDerivedGuid(bpmnActivity), loopFirstCycle, "false()", loopFirstCycle, document));
					}
					if (loopForEach != null)
					{
						document.BpelProcess.MakeOrGetVariables().AddVariable(new BPELVariable(loopForEach, (string)null, "xsd:integer", null, document));
                        // The for-each count is assigned once, before the loop, from the
                        // MI_Condition expression; it is not changed inside the loop.
                        seq1.AppendChild(new BPELAssign(document.GetDerivedGuid(bpmnActivity), loopForEach, BPELUtil.Instance.GetExpression(bpmnActivity.GetAttributeByName("MI_Condition")), loopForEach, document));
					}
					bpelWhile.AppendChild(seq2);

					seq1.AppendChild(bpelWhile);
					bpelActivity= seq1;
				}
				else
				{
					// With no helper variables (standard loop, no maximum, TestTime not "After"),
					// the activity is wrapped directly in the while.
					bpelWhile.AppendChild(bpelActivity);
					bpelActivity = bpelWhile;
				}	
			}
		}

		/// <summary>
		/// If the activity has compensating activities, they are attached to it. An existing scope
		/// receives them in its compensation handler; any other activity is wrapped in a new scope
		/// that holds them.
		/// </summary>
		private void CompensationHandling(ref BPELActivity bpelActivity, BPELElement parent, BPMNActivity bmpnActivity, BPELDocument document)
		{
			BPELActivity compensationActivity = MakeCompensationActivity(parent, bmpnActivity, document);
			if (compensationActivity != null)
			{
				if (bpelActivity is BPELScope)
				{
					((BPELScope)bpelActivity).MakeOrGetCompensationHandler().SetCompensationActivity(compensationActivity);
				}
				else
				{
					bpelActivity = new BPELScope(bmpnActivity, bpelActivity, compensationActivity, document);
				}
			}
		}

		/// <summary>
		/// GetCompensationActivities fills two lists that run side by side: iaEvents holds
		/// intermediate events, and availableActivities holds one list of activities per event, at
		/// the same index.
		/// </summary>
		private BPELActivity MakeCompensationActivity(BPELElement parent, BPMNActivity bpmnActivity, BPELDocument document)
		{
			ArrayList iaEvents;
			ArrayList availableActivities;
			bpmnActivity.GetCompensationActivities(out iaEvents, out availableActivities);

			int countActivities = 0;
			foreach (ArrayList arraylist in availableActivities)
				countActivities = countActivities + arraylist.Count;

			BPELActivity activity;
			// With exactly one activity in total, the first entry of the first list is built and
			// given the assignments of the first event.
			if (countActivities == 1)
			{
				// Built through the full activity Make, so a compensating activity gets its own
				// registration, compensation and loop handling.
				activity = Make(parent, (BPMNActivity)((ArrayList)availableActivities[0])[0], document);
				ActivityFactory.Instance.AssignmentsHandling(ref activity, ((BPMNIntermediateEvent)iaEvents[0]), document);
				return activity;
			}
			else if (countActivities > 1)
			{
				BPELFlow flow = new BPELFlow(document.GetDerivedGuid(bpmnActivity), "", document);

				// i keeps each event aligned with its activity list. For example, lists [a] and
				// [b, c] give a flow holding a, b and c: a gets the assignments of event 0, and b
				// and c get those of event 1.
				int i = 0;
				foreach (BPMNIntermediateEvent ie in iaEvents)
				{
					foreach (BPMNActivity act in (ArrayList)availableActivities[i])
					{
						activity = Make(parent, act, document);
						ActivityFactory.Instance.AssignmentsHandling(ref activity, ie, document);
						flow.AppendChild(activity);
					}
					i++;
				}

				return flow;
			}

			
			// No compensating activities means no compensation scope is added.
			return null;
		}

        private BPELActivity Make(BPMNSubProcess bpmnSubProcess, BPELDocument document)
		{
			BPMNSubProcess originSubprocess = null;
			if (bpmnSubProcess.HasSubProcessRef() && bpmnSubProcess.GetSubProcessRef() is BPMNSubProcess)
			{
				originSubprocess = (BPMNSubProcess)bpmnSubProcess.GetSubProcessRef();
			}

            // True when the process already holds a scope for this subprocess or for the
            // subprocess it references.
            bool hasMultiInstance = document.BpelProcess.GetScope(bpmnSubProcess) != null || document.BpelProcess.GetScope(originSubprocess) != null;

            BPELActivity bpelActivity;
            BPELActivity activity = document.GetImplementationActivityByPmId(bpmnSubProcess.GetExternalId());

            BPELScope scope;
            if (activity is BPELScope)
            {
                scope = (BPELScope)activity;
                // MakeOrGet returns the handlers, creating them if absent, and removing them
                // leaves the reused scope without event and fault handlers before Update runs.
                scope.RemoveChild(scope.MakeOrGetEventHandlers());
                scope.RemoveChild(scope.MakeOrGetFaultHandlers());
            }
            else
            {
                scope = new BPELScope(bpmnSubProcess, document);
            }

            scope.Update(bpmnSubProcess);
            bpelActivity = scope;

			if (hasMultiInstance)
			{
				// Rewrites the PM ids of the children with this subprocess's external id. This
				// happens only when the process already held a scope for this subprocess or its
				// origin.
				bpelActivity.ReplaceChildPmIds(bpmnSubProcess.GetExternalId(), true);
			}

			return bpelActivity;
		}

        private BPELActivity Make(BPMNTask bpmnTask, BPELDocument document)
		{
            // A task with an incoming event-based XOR flow yields no activity.
            if (ValidationUtil.HasIncomingFlowWithEventXOR(bpmnTask))
			{
				return null;
			}

            BPELActivity bpelActivity = document.GetImplementationActivityByPmId(bpmnTask.GetExternalId());
            string taskType = bpmnTask.GetTaskType();
            // None and Script tasks, like Manual tasks below, become empty activities; a task type
            // not listed here returns whatever the lookup found, possibly null.
            if (taskType.Equals("None") || taskType.Equals("Script"))
            {
                if (bpelActivity == null)
                {
                    bpelActivity = new BPELEmpty(bpmnTask, document);
                }
            }
            else if (taskType.Equals("Service"))
            {
                if (bpelActivity == null)
                {
                    // Service tasks and User tasks both become an invoke with the flag true; Send
                    // tasks use false.
                    bpelActivity = BPELInvoke.Make(bpmnTask, bpmnTask.GetAttributeByNameIfConditionsFulfilled("WebService"), true, document);
                }
            }
            else if (taskType.Equals("Receive"))
            {
                if (bpelActivity == null)
                {
                    // The receive's flag comes from the task's Instantiate attribute, not from a
                    // constant as in the event paths.
                    bpelActivity = BPELReceive.Make(bpmnTask, bpmnTask.GetAttributeByNameIfConditionsFulfilled("Instantiate").GetBoolAttributeValue(), bpmnTask.GetAttributeByNameIfConditionsFulfilled("WebService"), document);
                }
            }
            else if (taskType.Equals("Send"))
            {
                if (bpelActivity == null)
                {
                    // Same choice as for message end events without a fault: a reply when a
                    // matching receive exists, an invoke otherwise.
                    BPELReceive receive = document.BpelProcess.GetMatchingReceive(bpmnTask.GetAttributeByNameIfConditionsFulfilled("WebService"));

                    if (receive != null)
                    {
                        receive.ConvertDefaultOneWayToDefaultRequestResponse();
                        bpelActivity = BPELReply.Make(bpmnTask, bpmnTask.GetAttributeByNameIfConditionsFulfilled("WebService"), null, document);
                    }
                    else
                    {
                        bpelActivity = BPELInvoke.Make(bpmnTask, bpmnTask.GetAttributeByNameIfConditionsFulfilled("WebService"), false, document);
                    }
                }
            }
            else if (taskType.Equals("User"))
            {
                if (bpelActivity == null)
                {
                    bpelActivity = BPELInvoke.Make(bpmnTask, bpmnTask.GetAttributeByNameIfConditionsFulfilled("WebService"), true, document);
                }
            }
            else if (taskType.Equals("Reference"))
            {
                // Follows the TaskRef chain to its last task. For example, T1 -> T2 -> T3 resolves
                // to T3, and T3's stored or newly built activity is used.
                BPMNTask referencedTask = bpmnTask.GetTaskRef();
                while (referencedTask.HasTaskRef())
                {
                    referencedTask = referencedTask.GetTaskRef();
                }

                bpelActivity = document.GetImplementationActivityByPmId(referencedTask.GetExternalId());
                if (bpelActivity == null)
                {
                    // Built from the referenced task, then renamed through SetNameAndId with the
                    // referencing task, so it carries the name and id of the task that refers to
                    // it.
                    bpelActivity = Make(referencedTask, document);
                    bpelActivity.SetNameAndId(bpmnTask);
                }
                // If the document already holds an element with the activity's PM id, the PM ids
                // are replaced with this task's external id.
                if (document.GetElementByPmId(bpelActivity.PmId) != null)
                {
                    bpelActivity.ReplacePmIds(bpmnTask.GetExternalId(), true);
                }
            }
            else if (bpmnTask.GetTaskType() == "Manual")
            {
                if (bpelActivity == null)
                {
                    bpelActivity = new BPELEmpty(bpmnTask, document);
                }
            }
            return bpelActivity;
        }

		/// <summary>
		/// Creates the single factory on first access and returns that same object on every later
		/// access.
		/// </summary>
		public static BasicActivityFactory Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new BasicActivityFactory();
				}
				return instance;
			}
		}
	}
}
