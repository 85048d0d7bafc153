/*
 * Turns a BPMN end event into an XLANGS terminate element, and turns a terminate element back into
 * a BPMN end event. UpdateElement runs the base update first and then sets the ErrorMessage
 * property from the event's text. ConvertInto builds a new end event, lets the shared XLANGS
 * utility fill it from this element and its containing pool or subprocess, and then sets its type
 * to terminate.
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Element;



namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.General
{
	public class TerminateUpdater : PelvoLin.ProcessModeler.Interchange.XLANGS.Elements.ElementUpdater
	{
		// constructor ===========================================
		
		public TerminateUpdater(XLANGSElement xlangsElement) : base(xlangsElement){}
		
		// updater services ======================================
		
		public XLANGSElement UpdateElement(BPMNEndEvent bpmnEndEvent)
		{
			base.UpdateElement(bpmnEndEvent);
			// The event's text is wrapped in double quotes and followed by a semicolon. An event
			// showing Done is stored as "Done"; with the quotes and semicolon included. Unnamed
			// events use LocalizedName instead of DisplayText.
			String message = "\"";
			if (bpmnEndEvent.IsUnnamed())
			{
				message += bpmnEndEvent.LocalizedName;
			}
			else
			{
				message += bpmnEndEvent.DisplayText;
			}
			message += "\";";
			XlangsElement.SetProperty("ErrorMessage", message);
			return XlangsElement;
		}

		// converter services ====================================
		
		public void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject, out BPMNSequenceFlow outgoingSequenceFlow)
		{
			BPMNEndEvent bpmnEndEvent = BPMNElementFactory.GetInstance().CreateEndEvent();
			XLANGSUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, bpmnEndEvent, XlangsElement);
			// Runs after UpdateConvertedBpmnElement, so the terminate type is set last.
			bpmnEndEvent.SetEventTypeTerminate();
			startFlowObject = bpmnEndEvent;
			// No sequence flow follows a terminate end, so the caller gets nothing to chain the
			// next converted element from.
			outgoingSequenceFlow = null;
		}
	}
}
