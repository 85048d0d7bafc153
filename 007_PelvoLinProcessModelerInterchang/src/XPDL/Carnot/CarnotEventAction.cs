/*
 * Builds Carnot EventAction elements. Both public factories produce a setData action named Set
 * FlowControl that targets the flow-control helper data field for a given id. They differ only in
 * the engine access point, one for timers and one for errors.
 */
namespace PelvoLin.ProcessModeler.Interchange.XPDL.Carnot
{
    using System;

    using PelvoLin.ProcessModeler.Interchange.XPDL.Core;

    public class CarnotEventAction : CarnotElement
    {
        public enum EventActionType
        {
            CompleteActivity, SetData
        }

        public CarnotEventAction(XPDLDocument document, bool isLoading)
            : base("EventAction", document, isLoading)
        {
        }

        /// <summary>
        /// Each action gets a fresh GUID as its id, a Type taken from the enum and Kind EVENT. The
        /// attributes container passed in is appended as its child.
        /// </summary>
        public CarnotEventAction(string name, EventActionType eventActionType, CarnotAttributes attributes, XPDLDocument document)
            : base(Guid.NewGuid().ToString(), name, "EventAction", document)
        {
            this.SetAttribute("Type", CarnotEventAction.EventActionTypeToString(eventActionType));
            this.SetAttribute("Kind", "EVENT");
            this.AppendChild(attributes);
        }

        public static CarnotEventAction CreateFlowControlEventActionForTimer(string /*!*/ id, XPDLDocument document)
        {
            return CreateFlowControlEventAction(id, "carnot:engine:targetTime", document);
        }

        public static CarnotEventAction CreateFlowControlEventActionForError(string id, XPDLDocument document)
        {
            return CreateFlowControlEventAction(id, "carnot:engine:exception", document);
        }

        private static CarnotEventAction CreateFlowControlEventAction(string id, string accessPoint, XPDLDocument document)
        {
            CarnotAttributes attributes = new CarnotAttributes(document, false);
            attributes.AppendChild(new CarnotAttribute("carnot:engine:attributeName", accessPoint, document));
            attributes.AppendChild(new CarnotAttribute("carnot:engine:attributePath", "toString()", document));
            // The target data id comes from XPDLDataFields.MakeFlowControlHelperId applied to the
            // given id.
            attributes.AppendChild(new CarnotAttribute("carnot:engine:dataId", XPDLDataFields.MakeFlowControlHelperId(id), document));
            return new CarnotEventAction("Set FlowControl", CarnotEventAction.EventActionType.SetData, attributes, document);
        }

        /// <summary>
        /// Any value outside the two enum members also yields setData.
        /// </summary>
        private static string EventActionTypeToString(EventActionType eventActionType)
        {
            switch (eventActionType)
            {
                case EventActionType.CompleteActivity:
                    return "completeActivity";

                case EventActionType.SetData:
                    return "setData";

                default:
                    return "setData";
            }
        }
    }
}
