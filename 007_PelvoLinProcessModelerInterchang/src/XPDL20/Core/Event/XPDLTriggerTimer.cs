/*
 * Copies a timer's TimeDate and TimeCycle between a BPMN event detail and the attributes of an
 * XPDL TriggerTimer element.
 */
namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Event
{
    using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
    using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

    public class XPDLTriggerTimer : XPDLElement
    {
        public XPDLTriggerTimer(XPDLDocument document, bool isLoading)
            : base("TriggerTimer", document, isLoading)
        {
        }

        public void Update(BPMNEventDetail eventDetail)
        {
            this.Update(eventDetail.GetAttributeByName("TimeDate").GetStringAttributeValue(),
                eventDetail.GetAttributeByName("TimeCycle").GetStringAttributeValue());
        }

        /// <summary>
        /// SetOrRemoveAttribute handles each value separately, so the two attributes do not depend
        /// on each other.
        /// </summary>
        public void Update(string timeDate, string timeCycle)
        {
            this.SetOrRemoveAttribute("TimeDate", timeDate);
            this.SetOrRemoveAttribute("TimeCycle", timeCycle);
        }

        /// <summary>
        /// Switches the event to a timer before fetching its detail, so the values are written to a
        /// timer detail.
        /// </summary>
        public void ImportTo(BPMNEvent bpmnEvent)
        {
            if (!bpmnEvent.IsEventTypeTimer)
            {
                bpmnEvent.SetEventTypeTimer();
            }
            this.ImportTo(bpmnEvent.GetEventDetail());
        }

        public void ImportTo(BPMNEventDetail bpmnEventDetail)
        {
            // Setting the detail type here lets this overload be used on a detail of any type.
            bpmnEventDetail.SetEventTypeTimer();
            bpmnEventDetail.GetAttributeByName("TimeDate").SetStringAttributeValue(this.GetAttribute("TimeDate"));
            bpmnEventDetail.GetAttributeByName("TimeCycle").SetStringAttributeValue(this.GetAttribute("TimeCycle"));
        }
    }
}
