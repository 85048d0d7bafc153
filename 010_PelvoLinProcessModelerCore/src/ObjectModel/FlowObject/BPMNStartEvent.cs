/*
 * A start event; its allowed event types are the intermediate event's list without error, cancel
 * and compensation, in the same order.
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject
{
	public class BPMNStartEvent : BPMNEvent
	{
		internal static readonly string[] EventTypes = { TYPE_NONE, TYPE_MESSAGE, TYPE_TIMER, TYPE_CONDITIONAL, TYPE_LINK, TYPE_SIGNAL, TYPE_MULTIPLE };

		public BPMNStartEvent() : base("StartEvent")
		{
		}

		internal override string[] AllowedEventTypes
		{
			get { return EventTypes; }
		}
	}
}
