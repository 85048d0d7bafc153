using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject
{
	/// <summary>
	/// An intermediate event: in the flow, or attached to an activity's border (its Target). It
	/// catches or throws; a compensation event names the activity it compensates.
	/// </summary>
	public class BPMNIntermediateEvent : BPMNEvent
	{
		public const string CATCHTHROWTYPE_CATCHING = "Catching";
		public const string CATCHTHROWTYPE_THROWING = "Throwing";

		internal static readonly string[] EventTypes = { TYPE_NONE, TYPE_MESSAGE, TYPE_TIMER, TYPE_ERROR, TYPE_CANCEL, TYPE_COMPENSATION, TYPE_CONDITIONAL, TYPE_LINK, TYPE_SIGNAL, TYPE_MULTIPLE };

		private BPMNActivity target;
		private BPMNActivity activity;
		private bool throwing;

		public BPMNIntermediateEvent() : base("IntermediateEvent")
		{
		}

		internal override string[] AllowedEventTypes
		{
			get { return EventTypes; }
		}

		/// <summary>Intermediate events that are no timers carry KPI values.</summary>
		public override bool CanHaveKPIs
		{
			get { return !IsEventTypeTimer; }
		}

		/// <summary>The activity whose border the event is attached to; null in the flow.</summary>
		public BPMNActivity GetTarget() { return target; }

		public bool HasTarget() { return target != null; }

		/// <summary>Attaches the event to the border of the activity; refused (ArgumentException) for an element that is no activity.</summary>
		public void SetTarget(BPMNElement activity)
		{
			if (activity != null && !(activity is BPMNActivity))
				throw new ArgumentException("An intermediate event can only be attached to an activity.");
			target = (BPMNActivity)activity;
			UpdateCatchThrowType();
			if (ElementModel != null && activity != null)
				ElementModel.EventProvider.OnActivityBoundaryConnectionForEventAdded(this);
		}

		public void RemoveTarget()
		{
			target = null;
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

		/// <summary>Whether the catch/throw type follows from the event (attached, None, timer, conditional and cancel events catch).</summary>
		public bool IsCatchThrowTypeReadOnly
		{
			get
			{
				return HasTarget() || IsEventTypeNone || IsEventTypeTimer || IsEventTypeConditional || IsEventTypeCancel;
			}
		}

		public bool IsCatching
		{
			get { return !throwing; }
			set { SetThrowing(!value); }
		}

		public bool IsThrowing
		{
			get { return throwing; }
			set { SetThrowing(value); }
		}

		/// <summary>Sets whether the event throws; ignored when the type is fixed by the event.</summary>
		public void SetThrowing(bool throwing)
		{
			if (!IsCatchThrowTypeReadOnly)
				this.throwing = throwing;
			UpdateCatchThrowType();
		}

		/// <summary>Brings the catch/throw type in line with the event: attached and timer, conditional, cancel events catch.</summary>
		public void UpdateCatchThrowType()
		{
			if (HasTarget() || IsEventTypeTimer || IsEventTypeConditional || IsEventTypeCancel || IsEventTypeNone)
				throwing = false;
			BPMNAttribute attribute = GetAttributeByName("CatchThrowType");
			if (attribute != null)
				attribute.SetStringAttributeValue(throwing ? CATCHTHROWTYPE_THROWING : CATCHTHROWTYPE_CATCHING);
		}
	}
}
