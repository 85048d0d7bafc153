using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Interchange.XPDL20;

using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Event
{
    /// <summary>
    /// this class represents a ResultError Element
    /// a ResultError carries the error code of an error event
    /// </summary>
    public class XPDLResultError : XPDLElement
    {
        public XPDLResultError(XPDLDocument document, bool isLoading)
            : base(XPDLConstants.ELEMENT_RESULT_ERROR, document, isLoading)
        {
        }

        #region BPMNEvent

        /// <summary>
        /// updates this XPDLResultError to represent the given eventDetail
        /// </summary>
        public void Update(BPMNEventDetail eventDetail)
        {
            // The error code is copied from the event detail's ErrorCode attribute unchanged.
            Update(eventDetail.GetAttributeByName("ErrorCode").GetStringAttributeValue());
        }

        public void Update(string errorCode)
        {
            SetAttribute(XPDLConstants.ATTRIBUTE_ERROR_CODE, errorCode);
        }

        public void ImportTo(BPMNEvent bpmnEvent)
        {
            // The event type is set to error only when it is not already error, and the detail is
            // imported from that event.
            if (!bpmnEvent.IsEventTypeError)
            {
                bpmnEvent.SetEventTypeError();
            }
            ImportTo(bpmnEvent.GetEventDetail());
        }

        /// <summary>
        /// imports this XPDLResultError to the given eventDetail
        /// </summary>
        public void ImportTo(BPMNEventDetail bpmnEventDetail)
        {
            // Both the detail type and the error code are always overwritten, even on a detail
            // that is already of error type.
            bpmnEventDetail.SetEventTypeError();
            bpmnEventDetail.GetAttributeByName("ErrorCode").SetStringAttributeValue(GetAttribute(XPDLConstants.ATTRIBUTE_ERROR_CODE));
        }

        #endregion
    }
}
