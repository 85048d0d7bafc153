/*
 * Writes Carnot event handlers for a BPMN intermediate event into this element. Timer and error
 * events each get one handler whose id is the event's external id. A multiple event gets one
 * handler per Trigger detail, with indexed ids and names. Each handler is found by id or appended,
 * so a repeated update rewrites the same handler instead of adding another, and every call builds
 * a fresh action list for it.
 */
using System;

using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;

using PelvoLin.ProcessModeler.Interchange.XPDL.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Carnot
{
	/// <summary>
	/// Carnot element holding the event handlers.
	/// </summary>
	public class CarnotEventHandlers: CarnotElement
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="document">The document this element belongs to.</param>
		/// <param name="isLoading">Specifies is it needed to load attributes and XML contents from the document.</param>
		public CarnotEventHandlers(XPDLDocument document, bool isLoading)
			: base("EventHandlers", document, isLoading)
		{
		}

		public void UpdateEventHandler(BPMNIntermediateEvent bpmnIntermediateEvent, bool needFlowControlEventAction)
		{
			string eventId = bpmnIntermediateEvent.GetExternalId();
			string eventName = bpmnIntermediateEvent.GetName();

			if (bpmnIntermediateEvent.IsEventTypeTimer)
			{

                    // Timer handlers also get a Complete Activity action; error handlers pass
                    // false and do not.
                    ChildEventHandler(eventId).UpdateTimerEventHandler(eventId, eventName, CreateEventActions(needFlowControlEventAction ? CarnotEventAction.CreateFlowControlEventActionForTimer(eventId,XpdlDocument) : null, true));

			}
			else if (bpmnIntermediateEvent.IsEventTypeError)
			{
                    ChildEventHandler(eventId).UpdateExceptionEventHandler(eventId, eventName, CreateEventActions(needFlowControlEventAction ? CarnotEventAction.CreateFlowControlEventActionForError(eventId,XpdlDocument) : null, false));

			}
			else if (bpmnIntermediateEvent.IsEventTypeMultiple)
			{
				// we may have more than one handler; if so, they are numbered in XML
				BPMNAttribute triggerAttribute = bpmnIntermediateEvent.GetAttributeByName("Trigger");
				// Counts every trigger detail, including types other than Timer and Error, so a
				// skipped detail still uses an index: Timer, Message, Error give indices 0 and 2.
				int number = 0;

				foreach (BPMNEventDetail eventDetail in triggerAttribute.GetAttributeValuesCollection())
				{
					string eventHandlerId = XmlElementWrapper.MakeIndexedId(eventId, number);
					string eventDetailType = eventDetail.GetAttributeByName("EventDetailType").GetStringAttributeValue();

					if (eventDetailType.Equals("Timer"))
					{
                            // The flow-control action is built from the event's own id, not from
                            // eventHandlerId.
                            ChildEventHandler(eventHandlerId).UpdateTimerEventHandler (eventHandlerId, XmlElementWrapper.MakeIndexedName(eventName, number), CreateEventActions(needFlowControlEventAction ? CarnotEventAction.CreateFlowControlEventActionForTimer(eventId,XpdlDocument) : null, true));
					}
					else if (eventDetailType.Equals("Error"))
					{

                            ChildEventHandler(eventHandlerId).UpdateExceptionEventHandler(eventHandlerId, XmlElementWrapper.MakeIndexedName(eventName, number), CreateEventActions(needFlowControlEventAction ? CarnotEventAction.CreateFlowControlEventActionForError(eventId,XpdlDocument) : null, false));


					}
					++number;
				}
			}
		}

		/// <summary>
		/// Both actions are added with PrependChild and the flow-control one goes in last, so the
		/// order is flow control first, then Complete Activity.
		/// </summary>
		private CarnotEventActions CreateEventActions(CarnotEventAction flowControlEventAction, bool needCompleteAction)
		{
			CarnotEventActions eventActions = new CarnotEventActions(XpdlDocument, false);

			if (needCompleteAction)
			{
				eventActions.PrependChild(new CarnotEventAction("Complete Activity", CarnotEventAction.EventActionType.CompleteActivity, (CarnotAttributes)null, XpdlDocument));
			}

			if (flowControlEventAction != null)
				{
				eventActions.PrependChild(flowControlEventAction);
				}

			return eventActions;
		}

		private CarnotEventHandler ChildEventHandler(string id)
		{
			// The cast requires any child with this id to be a CarnotEventHandler; if none is
			// found, a new empty handler is appended for the update call to fill in.
			CarnotEventHandler eventHandler = (CarnotEventHandler)GetChildElementById("EventHandler", id);
			if (eventHandler == null)
			{
				eventHandler = (CarnotEventHandler)AppendChild(new CarnotEventHandler(XpdlDocument, false));
			}
			return eventHandler;
		}
	};
}
