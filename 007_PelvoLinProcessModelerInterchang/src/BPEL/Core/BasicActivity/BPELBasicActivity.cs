/*
 * Turns a BPMN web-service attribute into BPEL settings for a basic activity, and reads those
 * settings back into BPMN. On export, it writes the partnerLink, portType and operation attributes
 * and, when needed, input and output variables. Subclasses decide which variables are needed, how
 * they are stored, and whether the activity plays its own role; this choice steers the default
 * operation type and which role slot the partner link fills. A missing interface or operation
 * falls back to a process default, and a missing partner link type is created in the internal WSDL
 * document. Partner link types from the internal WSDL namespace count as defaults and are skipped
 * when copying back or importing.
 */
using PelvoLin.ProcessModeler.Interchange.WSDL;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core.BasicActivity {
    public abstract class BPELBasicActivity : BPELActivity {
        protected BPELBasicActivity(string elementName, BPELDocument document, bool isLoading)
            : base(elementName, document, isLoading) {
        }
        protected BPELBasicActivity(string elementName, BPELDocument document)
            : base(elementName, document) {
        }
        protected BPELBasicActivity(string elementName, string pmId, BPELDocument document)
            : base(elementName, pmId, document) {
        }
        protected BPELBasicActivity(string elementName, BPMNFlowObject flowObject, BPELDocument document)
            : base(elementName, flowObject, document) {
        }

        public string OperationAttr {
            get { return GetAttribute("operation"); }
        }
        public string PortTypeAttr {
            get { return GetAttribute("portType"); }
        }

        /// <summary>
        /// this utility method is to deal with partner link issue for bpel generation
        /// </summary>
        /// <param name="webService"></param>
        protected void HandleBPMNWebService(BPMNAttribute webService) {
            // The default operation type comes from DefaultOperationType, so it is one-way unless
            // the subclass needs both variables.
            HandleBPMNWebService(webService, DefaultOperationType);
        }
        /// <summary>
        /// Defaults for the interface and operation are settled first, because the generated
        /// participant and partner link names are built from the interface's local name.
        /// </summary>
        protected void HandleBPMNWebService(BPMNAttribute webService, WSDLOperation.OperationType defaultOperationType) {
            string participant = SupportingTypeUtil.Instance.GetWebServiceParticipant(webService);
            string webServiceInterface = SupportingTypeUtil.Instance.GetWebServiceInterface(webService);
            string webServiceOperation = SupportingTypeUtil.Instance.GetWebServiceOperation(webService);
            if (webServiceInterface == null || webServiceInterface.Length == 0) {
                webServiceInterface = BpelProcess.CreateDefaultPortType(defaultOperationType);
            }
            if (webServiceOperation == null || webServiceOperation.Length == 0) {
                webServiceOperation = BpelProcess.GetDefaultOperationName(defaultOperationType);
            }
            string partnerLinkName;
            // The lookup uses the participant as given, which may be empty; when nothing is found,
            // a partner link type is created below.
            WSDLPartnerLinkType partnerLinkType = BpelProcess.WsdlSuite.GetPartnerLinkType(participant);
            if (partnerLinkType == null) {
                if (participant == null || participant.Length == 0) {
                    // For an interface whose local name is OrderPT, the participant becomes
                    // OrderPT_LT and the partner link becomes OrderPT_PL.
                    participant = XmlNameUtil.Instance.LocalName(webServiceInterface) + "_LT";
                }
                partnerLinkName = XmlNameUtil.Instance.LocalName(webServiceInterface) + "_PL";
                //not found participant
                partnerLinkType = BpelProcess.InternalWsdlDocument.Definitions.CreatePartnerLinkType(participant, IsMyRole, webServiceInterface);
                // The type is created under the bare participant name, and only then is the name
                // qualified with the internal document's BPEL prefix, which is the form the
                // partner link refers to.
                participant = XmlNameUtil.Instance.Name(participant, BpelProcess.InternalWsdlDocument.PrefixForBpel);
            } else {
                // With an existing type, the name joins the participant's prefix and local name
                // directly, then adds _PL.
                partnerLinkName = XmlNameUtil.Instance.Prefix(participant) + XmlNameUtil.Instance.LocalName(participant) + "_PL";
            }
            // The role matching the port type goes in the myRole slot when IsMyRole is true and in
            // the partnerRole slot otherwise; the other slot gets null.
            string myRole = partnerLinkType.GetRoleByPortType(webServiceInterface);
            BpelProcess.MakeOrGetPartnerLinks().AddPartnerLink(
                partnerLinkName, participant, IsMyRole ? myRole : null, IsMyRole ? null : myRole
                );
            // If the port type or its operation is not found in the WSDL suite, operation stays
            // null, the raw operation name is written, and both variables use a default message.
            WSDLPortType portType = BpelProcess.WsdlSuite.GetPortType(webServiceInterface);
            WSDLOperation operation = null;
            if (portType != null) {
                operation = portType.GetOperationByName(webServiceOperation);
            }
            //partnerLink    participant name for bpel
            SetAttribute("partnerLink", partnerLinkName);
            //portType      The portType is used in ‘receive’ and ‘reply’ and ‘pick’ activities that can define service entry points.
            SetAttribute("portType", webServiceInterface);
            //operation     The operation refers to the operation supported by the portType above and must be specified
            SetAttribute("operation", operation == null ? webServiceOperation : operation.GetAttrName());
            //inputVariable  inputVariable can be used in the ‘invoke’ activity and refers to a variable defined in the Process’ variables section,
            //declared either in this BPEL process document or in an imported WSDL document, of type WSDL message.
            if (NeedInputVariable) {
                // The variable name is derived from the operation's input message name with the
                // BPEL prefix, or from a default message when no operation was found.
                SetInputVariable(
                    BpelProcess.GetVariableNameOfMessageName(
                    operation != null ? operation.GetInputMessageNameWithBpelPrefix() : BpelProcess.CreateDefaultMessage()
                    ));
            }
            //outputVariable outputVariable can be used in the ‘invoke’ and ‘receive’ activities, and refers to the requested operation output variable
            if (NeedOutputVariable) {
                SetOutputVariable(
                    BpelProcess.GetVariableNameOfMessageName(
                        operation != null ? operation.GetOutputMessageNameWithBpelPrefix() : BpelProcess.CreateDefaultMessage()
                    ));
            }
        }

        /// <summary>
        /// Request-response is returned only when both variables are needed; if either is missing,
        /// the result is one-way.
        /// </summary>
        protected virtual WSDLOperation.OperationType DefaultOperationType {
            get {
                if (!NeedInputVariable || !NeedOutputVariable) {
                    return WSDLOperation.OperationType.OneWay;
                } else {
                    return WSDLOperation.OperationType.RequestResponse;
                }
            }
        }

        /// <summary>
        /// These members are read by HandleBPMNWebService and DefaultOperationType, so changing
        /// them changes the generated attributes and operation type.
        /// </summary>
        protected abstract bool NeedInputVariable { get; }
        protected abstract bool NeedOutputVariable { get; }
        protected abstract void SetInputVariable(string inputVariable);
        protected abstract void SetOutputVariable(string outputVariable);
        /// <summary>
        /// IsMyRole is passed into partner link type creation and decides which role slot the found
        /// role fills.
        /// </summary>
        protected abstract bool IsMyRole { get; }

        /// <summary>
        /// Returns true whenever the attribute holds a supporting type, even if nothing was copied;
        /// false only for null or another value type.
        /// </summary>
        public bool UpdateBPMNWebServiceAttribute(BPMNAttribute webServiceAttr) {
            if (webServiceAttr != null && webServiceAttr.GetAttributeValue() is BPMNSupportingType) {
                BPMNSupportingType supportingType = (BPMNSupportingType)webServiceAttr.GetAttributeValue();
                // Resolves the partner link element named by this activity's own partnerLink
                // attribute.
                BPELPartnerLink partnerLink = (BPELPartnerLink)BpelDocument.GetElementByName("partnerLink", GetAttribute("partnerLink"));
                if (partnerLink != null) {
                    string partnerLinkTypeName = partnerLink.GetAttribute("partnerLinkType");
                    // Internal default partner link types are not copied, so the Participant,
                    // Interface and Operation fields keep their existing values.
                    if (!IsDefaultPartnerLinkType(partnerLinkTypeName)) {
                        SupportingTypeUtil.Instance.SetParticipantName(
                            supportingType.GetAttributeByName("Participant"), partnerLinkTypeName);
                        supportingType.GetAttributeByName("Interface").SetStringAttributeValue(GetAttribute("portType"));
                        supportingType.GetAttributeByName("Operation").SetStringAttributeValue(GetAttribute("operation"));
                    }
                }
                return true;
            }
            return false;
        }

        public abstract bool ImportTo(BPMNAttribute webServiceAttr);

        protected bool IsDefaultPartnerLinkType(string partnerLinkTypeName) {
            // Resolves the name's prefix to a namespace URI in this element's scope, then compares
            // it with the internal WSDL namespace constant.
            return GetNamespaceOfPrefix(XmlNameUtil.Instance.Prefix(partnerLinkTypeName)) == PelvoLin.ProcessModeler.Interchange.Constants.NAMESPACE_INTERNAL_WSDL;
        }

        #region import from bpel basic activity
        /// <summary>
        /// Looks up the partner link in the implementation document and imports it into this
        /// document's process. Returns true only when a non-default partner link was imported.
        /// </summary>
        protected static bool ImportImplementationPartnerLink(BPELBasicActivity implementationBpelBasicActivity, BPELDocument document) {
            if (implementationBpelBasicActivity != null) {
                BPELPartnerLink partnerLink = (BPELPartnerLink)document.GetImplementationElement(
                    "partnerLink", implementationBpelBasicActivity.GetAttribute("partnerLink"));
                if (partnerLink != null) {
                    string partnerLinkTypeName = partnerLink.GetAttribute("partnerLinkType");
                    // The default check runs on the implementation activity, so the prefix
                    // resolves in that activity's namespace scope.
                    if (!implementationBpelBasicActivity.IsDefaultPartnerLinkType(partnerLinkTypeName)) {
                        document.BpelProcess.MakeOrGetPartnerLinks().ImportPartnerLink(partnerLink);
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion
    }
}
