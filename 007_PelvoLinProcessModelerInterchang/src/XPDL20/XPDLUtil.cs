/*
 * Maps between the BPMN object model and XPDL 2.0 elements. It checks a flow object's sequence
 * flows for a message intermediate event target or an XOR event gateway source, and converts the
 * Implementation attribute in both directions. One lazily created instance is shared through
 * Instance.
 */
using PelvoLin.ProcessModeler.Common;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;


namespace PelvoLin.ProcessModeler.Interchange.XPDL20 {
    public sealed class XPDLUtil {
        /// <summary>
        /// Created on the first read of Instance and reused after that.
        /// </summary>
        private static XPDLUtil instance;
        /// <summary>
        /// Private, so callers obtain the object only through Instance.
        /// </summary>
        private XPDLUtil() {
            // nothing to do
        }

        public bool HasMessageIntermediateEventTarget(BPMNFlowObject bpmnFlowObject) {

            return (GetMessageIntermediateEventTarget(bpmnFlowObject) != null);
        }

        /// <summary>
        /// Returns the first matching target in the order GetOutgoingSequenceFlows yields flows, or
        /// null when none matches; HasMessageIntermediateEventTarget relies on that null.
        /// </summary>
        public BPMNIntermediateEvent GetMessageIntermediateEventTarget(BPMNFlowObject bpmnFlowObject) {

            foreach (BPMNSequenceFlow bpmnSequenceFlow in bpmnFlowObject.GetOutgoingSequenceFlows()) {
                if (bpmnSequenceFlow.GetTarget() is BPMNIntermediateEvent && ((BPMNIntermediateEvent)bpmnSequenceFlow.GetTarget()).IsEventTypeMessage) {
                    return (BPMNIntermediateEvent)bpmnSequenceFlow.GetTarget();
                }
            }
            return null;
        }

        /// <summary>
        /// Any one matching incoming flow is enough; a node with no incoming flows gives false.
        /// </summary>
        public bool HasXOREventGatewaySource(BPMNFlowObject bpmnFlowObject) {

            foreach (BPMNSequenceFlow bpmnSequenceFlow in bpmnFlowObject.GetIncomingSequenceFlows()) {
                if (bpmnSequenceFlow.GetSource() is BPMNGateway && ((BPMNGateway)bpmnSequenceFlow.GetSource()).IsXOREventGateway()) {
                    return true;
                }
            }
            return false;
        }

        public void UpdateImplementation(BPMNAttribute bpmnImplementationAttribute, XPDLElement xpdlElement) {

            string value = bpmnImplementationAttribute.GetStringAttributeValue();
            string weValue;
            if (value == "Other") {
                weValue = "Other";
            } else if (value == "Unspecified") {
                weValue = "Unspecified";
            } else {
                // Every other value, null included, is exported as "WebService", so a BPMN "Web
                // Service" becomes "WebService".
                weValue = "WebService";
            }
            xpdlElement.SetAttribute("Implementation", weValue);
        }


        public void ImportImplementation(XPDLElement xpdlElement, BPMNAttribute bpmnImplementationAttribute) {

            string value = xpdlElement.GetAttribute("Implementation");
            string weValue;
            if (value == "Other") {
                weValue = "Other";
            } else if (value == "Unspecified") {
                weValue = "Unspecified";
            } else {
                // Import writes "Web Service" with a space, so an exported "WebService" comes back
                // as "Web Service". Matching is case-sensitive, so "other" also lands here.
                weValue = "Web Service";
            }
            bpmnImplementationAttribute.SetStringAttributeValue(weValue);
        }

        #region Singleton
        public static XPDLUtil Instance {
            get {
                if (instance == null) {
                    instance = new XPDLUtil();
                }
                return instance;
            }
        }
        #endregion

    }
}
