/*
 * Holds an event's detail type. It prefers the EventDetailType attribute of the underlying BPMN
 * object and falls back to a private field when no such attribute exists. Shortcut setters write
 * fixed BPMNEvent type names through that property, and static helpers return fresh copies of the
 * type lists of start, intermediate and end events.
 */
using System;
using System.Collections.Generic;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType
{
	/// <summary>The detail of an event (its trigger or result): its EventDetailType and what belongs to that type.</summary>
	public class BPMNEventDetail : BPMNSupportingType
	{
		public const string EVENTDETAILTYPE_NONE_NAME = "None";
		public const string EVENTDETAILTYPE_MULTIPLE_NAME = "Multiple";

		private string eventDetailType;

		public BPMNEventDetail() : base("EventDetail")
		{
		}

		public string EventDetailType
		{
			get
			{
				BPMNAttribute attribute = GetAttributeByName("EventDetailType");
				// When the attribute exists, the field is neither read nor written, so a value
				// stored while the attribute was missing is no longer seen once it appears.
				return attribute != null ? attribute.GetStringAttributeValue() : eventDetailType;
			}
			set
			{
				BPMNAttribute attribute = GetAttributeByName("EventDetailType");
				if (attribute != null)
					attribute.SetStringAttributeValue(value);
				else
					eventDetailType = value;
			}
		}

		public void SetEventTypeMessage() { EventDetailType = BPMNEvent.TYPE_MESSAGE; }
		public void SetEventTypeTimer() { EventDetailType = BPMNEvent.TYPE_TIMER; }
		public void SetEventTypeError() { EventDetailType = BPMNEvent.TYPE_ERROR; }
		public void SetEventTypeConditional() { EventDetailType = BPMNEvent.TYPE_CONDITIONAL; }
		public void SetEventTypeLink() { EventDetailType = BPMNEvent.TYPE_LINK; }
		public void SetEventTypeCompensation() { EventDetailType = BPMNEvent.TYPE_COMPENSATION; }

		public static List<string> GetAllStartEventDetailTypesIncludingMultipleAndNone()
		{
			// Copies the collection so callers may change the returned list without touching
			// BPMNStartEvent.EventTypes.
			return new List<string>(BPMNStartEvent.EventTypes);
		}

		public static List<string> GetAllIntermediateEventDetailTypesIncludingMultipleAndNone()
		{
			return new List<string>(BPMNIntermediateEvent.EventTypes);
		}

		public static List<string> GetAllEndEventDetailTypesIncludingMultipleAndNone()
		{
			return new List<string>(BPMNEndEvent.EventTypes);
		}

		/// <summary>The event types the kind of the event may take.</summary>
		public static List<string> GetAllEventDetailTypesIncludingMultipleAndNone(BPMNEvent bpmnEvent)
		{
			if (bpmnEvent is BPMNStartEvent)
				return GetAllStartEventDetailTypesIncludingMultipleAndNone();
			if (bpmnEvent is BPMNEndEvent)
				return GetAllEndEventDetailTypesIncludingMultipleAndNone();
			// Any other event, a null one included, falls through to the intermediate types.
			return GetAllIntermediateEventDetailTypesIncludingMultipleAndNone();
		}
	}
}
