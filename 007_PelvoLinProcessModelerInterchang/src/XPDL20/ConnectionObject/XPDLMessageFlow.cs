/*
 * Maps a BPMN message flow to an XPDL MessageFlow element and back. Update writes source and
 * target as external ids, an optional Message child taken from the MessageRef attribute, and the
 * connector graphics. ImportTo reads the element into a BPMN message flow but does not link its
 * ends. Instead it registers the flow with the relation updater, whose later UpdateRelations call
 * resolves the stored Source and Target ids against the model's elements. ConvertInto creates a
 * fresh flow, runs that import and hands the result to the converter.
 */
namespace PelvoLin.ProcessModeler.Interchange.XPDL20.ConnectionObject
{
    using System;

    using PelvoLin.ProcessModeler.Core.ObjectModel;
    using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
    using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
    using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
    using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
    using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;

    public class XPDLMessageFlow : XPDLConnectingObject, IRelationUpdatable
    {

        /// <summary>
        /// Child element names that ChildNameOrder returns for this element.
        /// </summary>
        private static string[] MessageFlowChildOrder = new string[]
        {
            "Message",
            "Object",
            "ConnectorGraphicsInfo"
        };


        public XPDLMessageFlow(XPDLDocument document, bool isLoading) :
            base("MessageFlow", document, isLoading)
        { }


        protected override string[] ChildNameOrder
        {
            get { return MessageFlowChildOrder; }
        }


        public void Update(BPMNMessageFlow bpmnMessageFlow)
        {
            UpdateBPMNObject(bpmnMessageFlow);

            // A missing source or target is written as an empty string instead of being left out.
            SetAttribute("Source", bpmnMessageFlow.HasSource() ?
                    ((BPMNObject)bpmnMessageFlow.GetSource()).GetExternalId() : "");
            SetAttribute("Target", bpmnMessageFlow.HasTarget() ?
                    ((BPMNObject)bpmnMessageFlow.GetTarget()).GetExternalId() : "");

            BPMNAttribute messageRefAttribute =
                bpmnMessageFlow.GetAttributeByName("MessageRef");

            // The Message child takes its data from the MessageRef value and its id from the
            // flow's id with index 0. With no MessageRef attribute or no value, the child is
            // removed, so a flow whose message was cleared keeps no stale Message.
            if (messageRefAttribute != null 
                && messageRefAttribute.GetAttributeValue() != null)
            {
                MakeOrGetMessage().Update(messageRefAttribute,
                    XmlElementWrapper.MakeIndexedId(
                    bpmnMessageFlow.GetId(), 0));
            }
            else
            {
                RemoveChildElement("Message");
            }
            MakeOrGetConnectorGraphicsInfos().Update(
                bpmnMessageFlow.PMShapes);
        }


        public XPDLMessage MakeOrGetMessage()
        {
            return (XPDLMessage)MakeOrGet("Message");
        }


        /// <summary>
        /// Registration happens first and does not depend on the import result. The return value is
        /// true only if the object import succeeds and, when a Message child exists, the message
        /// import succeeds too.
        /// </summary>
        public bool ImportTo(BPMNMessageFlow bpmnMessageFlow,
            XPDLRelationUpdater xpdlRelationUpdater)
        {
            // Registriert zu späterem Update der Relations.
            xpdlRelationUpdater.RegisterForRelationUpdate(this, bpmnMessageFlow);

            bool retVal = ImportBPMNObjectTo(bpmnMessageFlow);

            if (HasChildElement("Message"))
            {
                // The MessageRef value is replaced by a new Message supporting type only when it
                // is not already a supporting type, so an existing one is kept and imported into.
                // Both this branch and the else branch need the flow to have a MessageRef
                // attribute.
                if (!(bpmnMessageFlow.GetAttributeByName("MessageRef").
                        GetAttributeValue() is BPMNSupportingType)) {
                
                    bpmnMessageFlow.GetAttributeByName("MessageRef").
                            SetAttributeValue(BPMNElementFactory.GetInstance().
                                CreateSupporingType("Message"));
                    
                }

                retVal &= MakeOrGetMessage().ImportTo(
                    bpmnMessageFlow.GetAttributeByName("MessageRef"));

            }
            else
            {
                bpmnMessageFlow.GetAttributeByName("MessageRef").
                    ClearAttributeValues();
            }

            return retVal;
        }


        public void UpdateRelations(IBPMNAttributeValue bpmnAttrValue,
            BPMNElementModel bpmnElementModel)
        {
            // Only message flows are handled; any other value passes through unchanged.
            if (bpmnAttrValue is BPMNMessageFlow)
            {
                BPMNMessageFlow bpmnMessageFlow = (BPMNMessageFlow)bpmnAttrValue;

                string strXpdlSource = GetAttribute("Source");
                string strXpdlTarget = GetAttribute("Target");

                // Every flow object and pool is compared with the stored ids, and the loop does
                // not stop at a match. If several elements share an external id, the last one in
                // Elements becomes the source or target.
                foreach (BPMNElement bpmnElement in
                    bpmnElementModel.Elements)
                {
                    if (bpmnElement is BPMNFlowObject ||
                        bpmnElement is BPMNPool)
                    {
                        if (((BPMNObject)bpmnElement).
                            GetExternalId() == strXpdlSource)
                        {
                            bpmnMessageFlow.SetSource(bpmnElement);
                        }
                    }

                    if (bpmnElement is BPMNFlowObject ||
                        bpmnElement is BPMNPool)
                    {
                        if (((BPMNObject)bpmnElement).
                            GetExternalId() == strXpdlTarget)
                        {
                            bpmnMessageFlow.SetTarget(bpmnElement);
                        }
                    }
                }
            }
        }


        public void ConvertInto(XPDLConverter xpdlConverter) {
            BPMNMessageFlow bpmnMessageFlow =
                BPMNElementFactory.GetInstance().CreateMessageFlow();

            // Source and target stay unset until the relation updater later calls UpdateRelations.
            ImportTo(bpmnMessageFlow, xpdlConverter.XpdlRelationUpdater);

            xpdlConverter.UpdateConvertedBpmnElement(bpmnMessageFlow, this);
        }
    }
}
