using System;
using System.Collections;
using System.Collections.Generic;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject
{
	/// <summary>
	/// An event. Its type follows from its event details (Trigger or Result): none gives None,
	/// one gives that detail's type, several give Multiple. Link events pair by their link id.
	/// </summary>
	public abstract class BPMNEvent : BPMNFlowObject
	{
		// Codes of the event types (kept in the shapes).
		public const int EVENTTYPE_NONE = 0;
		public const int EVENTTYPE_MULTIPLE = 1;
		public const int EVENTTYPE_MESSAGE = 2;
		public const int EVENTTYPE_TIMER = 3;
		public const int EVENTTYPE_ERROR = 4;
		public const int EVENTTYPE_CONDITIONAL = 5;
		public const int EVENTTYPE_LINK = 6;
		public const int EVENTTYPE_SIGNAL = 7;
		public const int EVENTTYPE_COMPENSATION = 8;
		public const int EVENTTYPE_CANCEL = 9;
		public const int EVENTTYPE_TERMINATE = 10;

		// Names of the event types (the EventDetailType values; None and Multiple for no and several details).
		internal const string TYPE_NONE = "None";
		internal const string TYPE_MULTIPLE = "Multiple";
		internal const string TYPE_MESSAGE = "Message";
		internal const string TYPE_TIMER = "Timer";
		internal const string TYPE_ERROR = "Error";
		internal const string TYPE_CONDITIONAL = "Conditional";
		internal const string TYPE_LINK = "Link";
		internal const string TYPE_SIGNAL = "Signal";
		internal const string TYPE_COMPENSATION = "Compensation";
		internal const string TYPE_CANCEL = "Cancel";
		internal const string TYPE_TERMINATE = "Terminate";

		private string linkId;

		protected BPMNEvent(string typeName) : base(typeName)
		{
		}

		/// <summary>The attribute that holds the event details: Trigger (start, intermediate) or Result (end).</summary>
		public virtual BPMNAttribute GetEventDetailAttribute()
		{
			return GetAttributeByName("Trigger");
		}

		/// <summary>The event types this kind of event may take, None and Multiple included.</summary>
		internal abstract string[] AllowedEventTypes { get; }

		public List<BPMNEventDetail> GetEventDetails()
		{
			List<BPMNEventDetail> details = new List<BPMNEventDetail>();
			BPMNAttribute attribute = GetEventDetailAttribute();
			if (attribute != null)
				foreach (object value in attribute.GetAttributeValuesCollection())
					if (value is BPMNEventDetail)
						details.Add((BPMNEventDetail)value);
			return details;
		}

		/// <summary>The first event detail; null for an event of type None.</summary>
		public BPMNEventDetail GetEventDetail()
		{
			List<BPMNEventDetail> details = GetEventDetails();
			return details.Count > 0 ? details[0] : null;
		}

		/// <summary>None, Multiple or the type of the single event detail.</summary>
		public string GetSimpleEventDetailType()
		{
			List<BPMNEventDetail> details = GetEventDetails();
			if (details.Count == 0)
				return TYPE_NONE;
			if (details.Count > 1)
				return TYPE_MULTIPLE;
			return details[0].EventDetailType;
		}

		/// <summary>
		/// Sets the event type: None clears the details, Multiple gives the event more than one
		/// detail (the details it has are kept; details of the description's default type are
		/// added up to two), any other type makes one detail of that type. Refused
		/// (ArgumentException) when this kind of event does not take the type.
		/// </summary>
		public void SetEventType(string eventType)
		{
			if (Array.IndexOf(AllowedEventTypes, eventType) < 0)
				throw new ArgumentException(Name + " can not be of type " + eventType + ".");
			BPMNAttribute attribute = GetEventDetailAttribute();
			if (attribute == null)
				throw new InvalidOperationException(Name + " has no event detail attribute.");
			if (eventType == TYPE_NONE)
			{
				attribute.ClearAttributeValues();
				return;
			}
			if (eventType == TYPE_MULTIPLE)
			{
				while (attribute.GetAttributeValuesCollection().Count < 2)
					attribute.AddAttributeValue(BPMNElementFactory.GetInstance().CreateEventDetail());
				return;
			}
			if (GetSimpleEventDetailType() == eventType)
				return;
			BPMNEventDetail detail = BPMNElementFactory.GetInstance().CreateEventDetail();
			detail.EventDetailType = eventType;
			attribute.SetAttributeValue(detail);
		}

		public bool IsEventTypeNone { get { return GetSimpleEventDetailType() == TYPE_NONE; } }
		public bool IsEventTypeMultiple { get { return GetSimpleEventDetailType() == TYPE_MULTIPLE; } }
		public bool IsEventTypeMessage { get { return GetSimpleEventDetailType() == TYPE_MESSAGE; } }
		public bool IsEventTypeTimer { get { return GetSimpleEventDetailType() == TYPE_TIMER; } }
		public bool IsEventTypeError { get { return GetSimpleEventDetailType() == TYPE_ERROR; } }
		public bool IsEventTypeConditional { get { return GetSimpleEventDetailType() == TYPE_CONDITIONAL; } }
		public bool IsEventTypeLink { get { return GetSimpleEventDetailType() == TYPE_LINK; } }
		public bool IsEventTypeSignal { get { return GetSimpleEventDetailType() == TYPE_SIGNAL; } }
		public bool IsEventTypeCompensation { get { return GetSimpleEventDetailType() == TYPE_COMPENSATION; } }
		public bool IsEventTypeCancel { get { return GetSimpleEventDetailType() == TYPE_CANCEL; } }
		public bool IsEventTypeTerminate { get { return GetSimpleEventDetailType() == TYPE_TERMINATE; } }

		public void SetEventTypeNone() { SetEventType(TYPE_NONE); }
		public void SetEventTypeMessage() { SetEventType(TYPE_MESSAGE); }
		public void SetEventTypeTimer() { SetEventType(TYPE_TIMER); }
		public void SetEventTypeError() { SetEventType(TYPE_ERROR); }
		public void SetEventTypeConditional() { SetEventType(TYPE_CONDITIONAL); }
		public void SetEventTypeLink() { SetEventType(TYPE_LINK); }
		public void SetEventTypeSignal() { SetEventType(TYPE_SIGNAL); }
		public void SetEventTypeCompensation() { SetEventType(TYPE_COMPENSATION); }
		public void SetEventTypeCancel() { SetEventType(TYPE_CANCEL); }
		public void SetEventTypeTerminate() { SetEventType(TYPE_TERMINATE); }

		#region Activity boundary

		/// <summary>The activities whose border the event is attached to (an intermediate event's target).</summary>
		public ArrayList GetActivityBoundaryConnectionsCollection()
		{
			ArrayList result = new ArrayList();
			BPMNIntermediateEvent intermediate = this as BPMNIntermediateEvent;
			if (intermediate != null && intermediate.HasTarget())
				result.Add(intermediate.GetTarget());
			return result;
		}

		public bool HasActivityBoundaryConnections()
		{
			return GetActivityBoundaryConnectionsCollection().Count > 0;
		}

		#endregion

		#region Link

		/// <summary>The id that pairs a link event with its partners; null when it has none.</summary>
		public string GetLinkID()
		{
			return linkId;
		}

		public void SetLinkID(string linkId)
		{
			this.linkId = linkId;
			if (ElementModel != null)
				ElementModel.EventProvider.OnLinkIdForEventChanged(this);
		}

		public void RemoveLinkID()
		{
			SetLinkID(null);
		}

		/// <summary>A link event that the flow leaves the process by (it has incoming sequence flow).</summary>
		public bool IsSourceLink()
		{
			return IsEventTypeLink && (this is BPMNEndEvent || (this is BPMNIntermediateEvent && CountIncomingSequenceFlows() > 0));
		}

		/// <summary>A link event that the flow comes back by (it has outgoing sequence flow).</summary>
		public bool IsTargetLink()
		{
			return IsEventTypeLink && (this is BPMNStartEvent || (this is BPMNIntermediateEvent && CountIncomingSequenceFlows() == 0));
		}

		#endregion
	}
}
