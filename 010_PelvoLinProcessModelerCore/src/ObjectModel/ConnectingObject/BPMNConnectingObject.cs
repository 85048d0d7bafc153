using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject
{
	/// <summary>A connecting object (sequence flow, message flow, association) from a source to a target element.</summary>
	public abstract class BPMNConnectingObject : BPMNElement
	{
		private BPMNElement source;
		private BPMNElement target;

		protected BPMNConnectingObject(string typeName) : base(typeName)
		{
		}

		/// <summary>Whether the element may be the source; the kinds of connecting object narrow it.</summary>
		protected virtual bool CanConnect(BPMNElement element)
		{
			return element != this;
		}

		public BPMNElement GetSource()
		{
			return source;
		}

		public BPMNElement GetTarget()
		{
			return target;
		}

		public bool HasSource()
		{
			return source != null;
		}

		public bool HasTarget()
		{
			return target != null;
		}

		/// <summary>Sets the source (also the value of SourceRef); the element then counts it among its outgoing flows. Refused (ArgumentException) for an element it can not start at.</summary>
		public void SetSource(BPMNElement element)
		{
			if (element != null && !CanConnect(element))
				throw new ArgumentException(Name + " can not start at " + element.Name + ".");
			if (source != null)
				source.RemoveOutgoing(this);
			source = element;
			if (element != null)
				element.AddOutgoing(this);
			SetEndAttribute("SourceRef", element);
		}

		/// <summary>Sets the target (also the value of TargetRef); the element then counts it among its incoming flows. Refused (ArgumentException) for an element it can not end at.</summary>
		public void SetTarget(BPMNElement element)
		{
			if (element != null && !CanConnect(element))
				throw new ArgumentException(Name + " can not end at " + element.Name + ".");
			if (target != null)
				target.RemoveIncoming(this);
			target = element;
			if (element != null)
				element.AddIncoming(this);
			SetEndAttribute("TargetRef", element);
		}

		// The attribute of the BPMN description that names the end (SourceRef, TargetRef) holds it too.
		private void SetEndAttribute(string name, BPMNElement element)
		{
			BPMNAttribute attribute = GetAttributeByName(name);
			if (element == null)
				attribute.ClearAttributeValues();
			else
				attribute.SetAttributeValue(element);
		}

		public void RemoveSource()
		{
			SetSource(null);
		}

		public void RemoveTarget()
		{
			SetTarget(null);
		}

		internal override void Detach()
		{
			base.Detach();
			RemoveSource();
			RemoveTarget();
		}
	}
}
