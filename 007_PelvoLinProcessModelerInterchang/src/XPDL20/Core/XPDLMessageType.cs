using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	/// <summary>
	/// Wraps an XML element of the type xpdl:XPDLMessage.
	/// </summary>
	public abstract class XPDLMessageType : XPDLElement
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="isLoading"></param>
		/// <param name="xpdlElementName">one of these: Message, MessageIn, MessageOut</param>
        public XPDLMessageType(string xpdlElementName, XPDLDocument document, bool isLoading)
			: base(xpdlElementName, document, isLoading)
		{
		}

		/// <summary>
		/// Sets the specified message.
		/// </summary>
		public void Update(BPMNAttribute bpmnMessage, string id)
		{
			// Name and participants come from the message's supporting type, so bpmnMessage must
			// hold a BPMNSupportingType value or the cast throws.
			SetId(id);
			SetName(SupportingTypeUtil.Instance.GetMessageName(bpmnMessage));

			BPMNSupportingType bpmnSupportingType = (BPMNSupportingType)bpmnMessage.GetAttributeValue();
			// SetOrRemoveAttribute is used so a message without a participant does not keep a
			// stale From or To from an earlier export.
			SetOrRemoveAttribute("From", SupportingTypeUtil.Instance.GetParticipantName(bpmnSupportingType.GetAttributeByName("FromRef")));
			SetOrRemoveAttribute("To", SupportingTypeUtil.Instance.GetParticipantName(bpmnSupportingType.GetAttributeByName("ToRef")));
        }

		/// <summary>
		/// Imports the specified message.
		/// </summary>
		public bool ImportTo(BPMNAttribute bpmnMessage)
		{
			// NameAttr and the From/To values are passed through as read, so missing attributes go
			// to the setters unchanged.
			SupportingTypeUtil.Instance.SetMessageName(bpmnMessage, NameAttr);

			BPMNSupportingType bpmnSupportingType = (BPMNSupportingType)bpmnMessage.GetAttributeValue();
			SupportingTypeUtil.Instance.SetParticipantName(bpmnSupportingType.GetAttributeByName("FromRef"), GetAttribute("From"));
			SupportingTypeUtil.Instance.SetParticipantName(bpmnSupportingType.GetAttributeByName("ToRef"), GetAttribute("To"));
			return true;
		}
	}
}
