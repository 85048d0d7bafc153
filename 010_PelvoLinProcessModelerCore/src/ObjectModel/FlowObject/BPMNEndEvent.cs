using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject
{
	/// <summary>An end event; a compensation end event names the activity it compensates.</summary>
	public class BPMNEndEvent : BPMNEvent
	{
		internal static readonly string[] EventTypes = { TYPE_NONE, TYPE_MESSAGE, TYPE_ERROR, TYPE_CANCEL, TYPE_COMPENSATION, TYPE_LINK, TYPE_SIGNAL, TYPE_TERMINATE, TYPE_MULTIPLE };

		private BPMNActivity activity;

		public BPMNEndEvent() : base("EndEvent")
		{
		}

		internal override string[] AllowedEventTypes
		{
			get { return EventTypes; }
		}

		public override BPMNAttribute GetEventDetailAttribute()
		{
			return GetAttributeByName("Result");
		}

		public BPMNActivity GetActivity() { return activity; }
		public bool HasActivity() { return activity != null; }
		/// <summary>Sets the activity the compensation event compensates; refused (ArgumentException) for an element that is no activity.</summary>
		public void SetActivity(BPMNElement activity)
		{
			if (activity != null && !(activity is BPMNActivity))
				throw new ArgumentException("Only an activity can be compensated.");
			this.activity = (BPMNActivity)activity;
		}
		public void RemoveActivity() { activity = null; }
	}
}
