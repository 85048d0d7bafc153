/*
 * Models a BPEL eventHandlers element whose onMessage children are kept ahead of its onAlarm
 * children, and converts it into BPMN. The public ConvertInto walks the children and hands each
 * onMessage or onAlarm to the private overload. That overload builds an intermediate event
 * attached to the target sub-process and lets the handler fill in its details. It then converts
 * the handler's activity and links the event to that activity's first flow object with a new
 * sequence flow. The activity's outgoing sequence flows are collected and returned to the caller.
 */
using System.Xml;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core
{
	public class BPELEventHandlers : BPELElement
	{
		/// <summary>
		/// Used by InsertChildOrdered, so an onMessage added later is still placed before any
		/// existing onAlarm.
		/// </summary>
		private static string[] EventHandlersChildNameOrder =  new string[]{"onMessage", "onAlarm"};
		
		override protected string[] ChildNameOrder
		{
			get{return EventHandlersChildNameOrder;}
		}
		
		public BPELEventHandlers(BPELDocument document, bool isLoading) : 
			base ("eventHandlers", document, isLoading)
		{}

		public void AddOnMessage(BPELOnMessage onMessage)
		{
			this.InsertChildOrdered (onMessage);
		}

		public void AddOnAlarm(BPELOnAlarm onAlarm)
		{
			this.InsertChildOrdered (onAlarm);
		}

		public ArrayList ConvertInto (BPMNPool containingPool, BPMNSubProcess containingSubProcess, 
			BPMNSubProcess target)
		{
			ArrayList outgoingSequenceFlows = new ArrayList ();
			foreach(XmlNode child in ChildNodes)
			{
				// Text nodes and any other element kinds are skipped, so they add nothing to the
				// returned list.
				if (child is BPELOnMessage || child is BPELOnAlarm)
					ConvertInto ((BPELElement)child, containingPool, containingSubProcess, ref outgoingSequenceFlows, target);
			}
			return outgoingSequenceFlows;
		}

		private static void ConvertInto (BPELElement bpelChild, BPMNPool containingPool, BPMNSubProcess containingSubProcess, 
			ref ArrayList outgoingSequenceFlows, BPMNSubProcess target)
		{
			// Each handler becomes one intermediate event, and SetTarget attaches it to the target
			// sub-process.
			BPMNIntermediateEvent startEvent = BPMNElementFactory.GetInstance().CreateIntermediateEvent();
			
			BPELUtil.Instance.UpdateConvertedBpmnElement (containingPool, containingSubProcess, startEvent, bpelChild);
			startEvent.SetTarget (target);
				
			if (bpelChild is BPELOnMessage)
				((BPELOnMessage)bpelChild).UpdateBPMNElement (startEvent);				
			else if (bpelChild is BPELOnAlarm)
				((BPELOnAlarm)bpelChild).UpdateBPMNElement (startEvent);				
			
			// A handler without an activity yields only the event, with no sequence flow and
			// nothing added to the list.
			BPELActivity onMessageChild = bpelChild.GetActivity();
			if (onMessageChild != null)
			{
				BPMNFlowObject targetStartFlow;
				BPMNSequenceFlow targetOutgoingSequenceFlow;
				onMessageChild.ConvertInto (containingPool, containingSubProcess, 
					out targetStartFlow, out targetOutgoingSequenceFlow);
				
				// The connecting flow runs from the event to the first converted flow object and
				// is only created when the activity produced one. The activity's outgoing flow is
				// collected so the caller can wire the handler's exit.
				if (targetStartFlow != null)
				{
					BPELUtil.Instance.UpdateConvertedBpmnElement (containingPool, containingSubProcess, 
						BPMNElementFactory.GetInstance ().CreateSequenceFlow(),
						startEvent, targetStartFlow);
					if (targetOutgoingSequenceFlow != null)
						outgoingSequenceFlows.Add (targetOutgoingSequenceFlow);
				}
			}
	
		}
	}
}
