/*
 * Represents the XPDL TriggerResultMessage element, whose children are kept in the order Message,
 * then WebServiceOperation. Export writes the event detail's MessageRef into a Message child.
 * Import marks the event as a message event and reads the Message child back into MessageRef.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Event
{
	/// <summary>
	///  represent a element <TriggerResultMessage>.
	/// </summary>
	public class XPDLTriggerResultMessage : XPDLElement
	{
		public XPDLTriggerResultMessage(XPDLDocument document, bool isLoading) : base("TriggerResultMessage", document, isLoading)
		{
		}
		private static string[] TriggerResultMessageNameOrder = new string[] {"Message","WebServiceOperation"};

		protected override string[] ChildNameOrder
		{
			get { return TriggerResultMessageNameOrder; }
		}

		/// <summary>
		///  update an object from existing ObjectModel object.
		/// </summary>
		public void Update(BPMNEventDetail eventDetail)
		{
			// The message id is built from the owning BPMN object's id with index 0.
			MakeOrGetMessageType().Update(eventDetail.GetAttributeByName("MessageRef"), XmlElementWrapper.MakeIndexedId(eventDetail.OwnerBPMNAttribute.OwnerBPMNObject.GetId(), 0));
		}

		public XPDLMessage MakeOrGetMessageType()
		{
			return (XPDLMessage)this.MakeOrGet("Message");
		}
		
		public void ImportTo(BPMNEvent bpmnEvent)
		{
			// The event is switched to the message type only when it is not one already; the
			// detail overload below then sets the message type on the detail in every case.
			if (!bpmnEvent.IsEventTypeMessage)
			{
				bpmnEvent.SetEventTypeMessage();
			}

			ImportTo(bpmnEvent.GetEventDetail());
		}

		public void ImportTo(BPMNEventDetail bpmnEventDetail)
		{
			bpmnEventDetail.SetEventTypeMessage();
			MakeOrGetMessageType().ImportTo(bpmnEventDetail.GetAttributeByName("MessageRef"));
		}
	}
}
