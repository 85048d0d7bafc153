/*
 * Copies details of a WSDL operation, fault and message into the attributes of a BPMN flow object,
 * and clears them again. Both InitFlowObject overloads first clear the object. They then fill its
 * "WebService" supporting type with a participant name, an interface and an operation. For end or
 * intermediate events they also set the "MessageRef" name from the fault's message. Error-typed
 * intermediate events get only the fault's BPEL-prefixed name as their error code. One shared
 * instance is reached through the Instance property.
 */
namespace PelvoLin.ProcessModeler.Interchange.WSDL {
    using PelvoLin.ProcessModeler.Core.ObjectModel;
    using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
    using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

    public sealed class WSDL2BPMN {

        /// <summary>
        /// Shared instance, created on the first read of Instance and returned on every later read.
        /// </summary>
        private static WSDL2BPMN instance;

        /// <summary>
        /// Private, so Instance is the only way to get an object.
        /// </summary>
        private WSDL2BPMN() {
        }

        public void InitFlowObject(WSDLSuite wsdlSuite, BPMNFlowObject bpmnFlowObject, WSDLOperation operation) {
            // Clearing first means a null operation leaves empty web service fields rather than
            // stale ones from an earlier call.
            this.ClearFlowObject(bpmnFlowObject);

            if (operation != null) {
                this.InitWebService(wsdlSuite, bpmnFlowObject.GetAttributeByNameIfConditionsFulfilled("WebService"), operation);
            }
        }

        public void InitFlowObject(WSDLSuite wsdlSuite, BPMNFlowObject bpmnFlowObject, WSDLOperation operation, WSDLFault fault) {
            this.ClearFlowObject(bpmnFlowObject);

            // An error-typed intermediate event takes only the error code, which is null when no
            // fault is given. Its WebService stays cleared and its MessageRef is not filled.
            if (bpmnFlowObject is BPMNIntermediateEvent && ((BPMNEvent) ((BPMNIntermediateEvent)bpmnFlowObject)).IsEventTypeError) {
                ((BPMNSupportingType) ((BPMNEvent) ((BPMNIntermediateEvent)bpmnFlowObject)).GetEventDetail()).GetAttributeByName("ErrorCode").SetStringAttributeValue(fault != null ? fault.GetAttrNameWithBpelPrefix() : null);
            } else {
                // Both operation and fault are needed. Without either, the object stays as
                // ClearFlowObject left it.
                if (operation != null && fault != null) {
                    this.InitWebService(wsdlSuite, bpmnFlowObject.GetAttributeByNameIfConditionsFulfilled("WebService"), operation);
                    // The message is looked up in the operation's own WSDL definitions, using the
                    // local part of the fault's message reference.
                    WSDLMessage message = operation.WsdlDocument.Definitions.GetMessage(XmlNameUtil.Instance.LocalName(fault.GetAttrMessage()));

                    if (bpmnFlowObject is PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject.BPMNEndEvent) {
                        InitMessage(((BPMNSupportingType) ((BPMNEvent) ((BPMNEndEvent)bpmnFlowObject)).GetEventDetail()).GetAttributeByNameIfConditionsFulfilled("MessageRef"), message);
                    } else {
                        if (bpmnFlowObject is PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject.BPMNIntermediateEvent) {
                            InitMessage(((BPMNSupportingType) ((BPMNEvent) ((BPMNIntermediateEvent)bpmnFlowObject)).GetEventDetail()).GetAttributeByNameIfConditionsFulfilled("MessageRef"), message);
                        }
                    }
                }
            }
        }

        private void InitMessage(BPMNAttribute bpmnMessage, WSDLMessage message) {
            // Does nothing when the attribute is missing or its value is not a supporting type.
            if (bpmnMessage != null && bpmnMessage.GetAttributeValue() is BPMNSupportingType) {
                BPMNSupportingType bpmnMessageRefDetail = (BPMNSupportingType) bpmnMessage.GetAttributeValue();
                InitNameWithBpelPrefix(bpmnMessageRefDetail.GetAttributeByName("Name"), message);
            }
        }

        public void ClearFlowObject(BPMNFlowObject bpmnFlowObject) {
            this.ClearWebService(bpmnFlowObject.GetAttributeByNameIfConditionsFulfilled("WebService"));

            // Only end and intermediate events have a MessageRef to clear. Both are cast to
            // BPMNEvent to reach the event detail.
            if (bpmnFlowObject is BPMNEndEvent || bpmnFlowObject is BPMNIntermediateEvent) {
                this.ClearMessage(((BPMNSupportingType) ((BPMNEvent)bpmnFlowObject).GetEventDetail()).GetAttributeByNameIfConditionsFulfilled("MessageRef"));
            }
        }

        private void InitWebService(WSDLSuite wsdlSuite, BPMNAttribute bpmnWebService, WSDLOperation operation) {
            // Does nothing when the attribute is absent, its value is not a supporting type, or
            // there is no operation.
            if (bpmnWebService != null && bpmnWebService.GetAttributeValue() is BPMNSupportingType && operation != null) {
                BPMNSupportingType bpmnWebServiceDetail = (BPMNSupportingType) bpmnWebService.GetAttributeValue();

                WSDLPartnerLinkType pl = wsdlSuite.GetPartnerLinkType(operation);
                string plName = null;

                // The partner link type's BPEL-prefixed name is preferred as the participant name.
                if (pl != null) {
                    plName = pl.GetAttrNameWithBpelPrefix();
                }
                // The fallback is used when no partner link type is found or its name is null. For
                // example, port type "Order" gives "Order_LT".
                if (plName == null) {
                    plName = operation.PortType.GetAttrName() + "_LT";
                }
                SupportingTypeUtil.Instance.SetParticipantName(bpmnWebServiceDetail.GetAttributeByName("Participant"), plName);
                InitNameWithBpelPrefix(bpmnWebServiceDetail.GetAttributeByName("Interface"), operation.PortType);
                InitOperation(bpmnWebServiceDetail.GetAttributeByName("Operation"), operation);
            }
        }

        /// <summary>
        /// Public, so callers can clear the web service part alone. Unlike the Init path, it writes
        /// null to every field.
        /// </summary>
        public void ClearWebService(BPMNAttribute bpmnWebService) {
            if (bpmnWebService != null && bpmnWebService.GetAttributeValue() is BPMNSupportingType) {
                BPMNSupportingType bpmnWebServiceDetail = (BPMNSupportingType) bpmnWebService.GetAttributeValue();
                // The participant is cleared through the same helper that sets it, not by writing
                // a string directly.
                SupportingTypeUtil.Instance.SetParticipantName(bpmnWebServiceDetail.GetAttributeByName("Participant"), null);
                bpmnWebServiceDetail.GetAttributeByName("Interface").SetStringAttributeValue(null);
                bpmnWebServiceDetail.GetAttributeByName("Operation").SetStringAttributeValue(null);
            }
        }

        private void ClearMessage(BPMNAttribute bpmnMessage) {
            if (bpmnMessage != null && bpmnMessage.GetAttributeValue() is BPMNSupportingType) {
                BPMNSupportingType bpmnMessageDetail = (BPMNSupportingType) bpmnMessage.GetAttributeValue();
                bpmnMessageDetail.GetAttributeByName("Name").SetStringAttributeValue(null);
            }
        }

        /// <summary>
        /// The operation's identifier is written. A null operation writes an empty string, not the
        /// null that ClearWebService uses.
        /// </summary>
        private void InitOperation(BPMNAttribute bpmnName, WSDLOperation operation) {
            if (bpmnName != null) {
                string name = "";
                if (operation != null) {
                    name = operation.GetIdentifier();
                }
                bpmnName.SetStringAttributeValue(name);
            }
        }

        /// <summary>
        /// Writes the element's BPEL-prefixed name, or an empty string when the element is null.
        /// Serves both the interface and the message name.
        /// </summary>
        private void InitNameWithBpelPrefix(BPMNAttribute bpmnName, WSDLElement element) {
            if (bpmnName != null) {
                string name = "";
                if (element != null) {
                    name = element.GetAttrNameWithBpelPrefix();
                }
                bpmnName.SetStringAttributeValue(name);
            }
        }

        public static WSDL2BPMN Instance {
            get {
                if (instance == null) {
                    instance = new WSDL2BPMN();
                }
                return instance;
            }
        }
    }
}
