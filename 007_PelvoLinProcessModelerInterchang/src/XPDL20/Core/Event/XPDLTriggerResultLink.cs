using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Event
{
    /// <summary>
    /// The XPDL dom imlementation of the TriggerResultLink element 
    /// </summary>	
    public class XPDLTriggerResultLink : XPDLElement
    {
        /// <summary>
        /// Prevent instantiation without specifying the XPDLDocument.
        /// </summary>
        /// <param name="document">XPDLDocument node</param>
        /// <param name="isLoading">True if loading from a file, false if instanciating a new element</param>
        public XPDLTriggerResultLink(XPDLDocument document, bool isLoading) :
            base(XPDLConstants.ELEMENT_TRIGGER_RESULT_LINK, document, isLoading) { }
        
        /// <summary>
        /// Updates the this element based on the event detail
        /// </summary>
        /// <param name="eventDetail">The event detail</param>
        public void Update(BPMNEventDetail eventDetail)
        {
            // The link id is read from the detail's Name attribute. The event is reached through
            // the detail's owner attribute, so the detail must already be attached to an event.
            this.Update(eventDetail.GetAttributeByName(
                "Name").GetStringAttributeValue(), (BPMNEvent)eventDetail.OwnerBPMNAttribute.OwnerBPMNObject);
        }

        /// <summary>
        /// Updates the this element based on the event
        /// </summary>
        /// <param name="linkId">The link id</param>
        /// <param name="bpmnEvent">The event</param>
        public void Update(string linkId, BPMNEvent bpmnEvent)
        {
            // When the link id is null or empty, the event's own external id is used, so LinkId is
            // never written empty.
            if (string.IsNullOrEmpty(linkId))
            {
                linkId = bpmnEvent.GetExternalId();
            }
            this.SetAttribute(XPDLConstants.ATTRIBUTE_LINK_ID, linkId);
            // The ProcessRef value requires the event to belong to a pool that has a process.
            this.SetAttribute(XPDLConstants.ATTRIBUTE_PROCESS_REF, 
                    bpmnEvent.GetPool().GetProcess().GetExternalId());            
        }

        /// <summary>
        /// Converts this element into an event detail
        /// </summary>
        /// <param name="bpmnEvent">The event</param>
        public void ImportTo(BPMNEvent bpmnEvent)
        {
            // The event is switched to a link type only when it is not one already, so an existing
            // link detail is kept and not replaced.
            if (!bpmnEvent.IsEventTypeLink)
            {
                bpmnEvent.SetEventTypeLink();
            }
            
            this.ImportTo(bpmnEvent.GetEventDetail());
        }

        /// <summary>
        /// Converts this element into an event detail
        /// </summary>
        /// <param name="bpmnEventDetail">The event detail</param>
        public void ImportTo(BPMNEventDetail bpmnEventDetail)
        {            
            // The detail is set to link type again here because this overload can be called
            // directly, without the event-level check above.
            bpmnEventDetail.SetEventTypeLink();
            bpmnEventDetail.GetAttributeByName("Name").SetStringAttributeValue(
                this.GetAttribute(XPDLConstants.ATTRIBUTE_LINK_ID));            
        }
    }
}
