/*
 * Maintains a DataFields element holding one string-typed helper DataField per intermediate event
 * that has a target or an XOR event-gateway source. Update walks every pool's process and recurses
 * into any element that is itself a graphical-elements collection. For each qualifying event it
 * creates or refreshes a field keyed by an id built from the event's external id. Update never
 * deletes a field; one is dropped only through RemoveFlowControlHelperVariable, which rebuilds the
 * same id from the flow object.
 */
using System.Collections;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
    public class XPDLDataFields : XPDLElement
    {
        public XPDLDataFields(XPDLDocument document, bool isLoading)
            : base("DataFields", document, isLoading)
        {
        }

        public void Update(ICollection bpmnPools)
        {
            this.UpdateCarnotFlowControlHelperVariables(bpmnPools);
        }

        public void RemoveFlowControlHelperVariable(BPMNFlowObject bpmnFlowObject)
        {
            this.RemoveChildElementById("DataField", MakeFlowControlHelperId(bpmnFlowObject));
        }

        #region Update Carnot data fields

        private void UpdateCarnotFlowControlHelperVariables(ICollection bpmnPools)
        {
            foreach (BPMNPool bpmnPool in bpmnPools)
            {
                this.UpdateCarnotFlowControlHelperVariables(bpmnPool.GetProcess());
            }
        }

        private void UpdateCarnotFlowControlHelperVariables(IBPMNGraphicalElementsCollection bpmnGraphicalElementsCollection)
        {
            foreach (BPMNElement bpmnElement in bpmnGraphicalElementsCollection.GetGraphicalElements())
            {
                if (bpmnElement is BPMNIntermediateEvent)
                {
                    // Events meeting neither condition get no field here, and any field made for
                    // them earlier is not touched.
                    if (((BPMNIntermediateEvent)bpmnElement).HasTarget() || XPDLUtil.Instance.HasXOREventGatewaySource((BPMNIntermediateEvent)bpmnElement))
                    {
                        this.MakeOrGetDataField(MakeFlowControlHelperId(bpmnElement)).Update(MakeFlowControlHelperId(bpmnElement), MakeFlowControlHelperName(bpmnElement), new XPDLDataType(new XPDLBasicType(XPDLBasicType.BasicType.STRING, XpdlDocument), XpdlDocument));
                    }
                }

                // This is tested separately from the event check, so nested collections such as
                // sub-processes are searched at any depth.
                if (bpmnElement is IBPMNGraphicalElementsCollection)
                {
                    UpdateCarnotFlowControlHelperVariables((IBPMNGraphicalElementsCollection)bpmnElement);
                }
            }
        }

        private XPDLDataField MakeOrGetDataField(string id)
        {
            XPDLDataField xpdlDataField = (XPDLDataField)GetChildElementById("DataField", id);
            // A new field is appended without an id; the caller's Update then writes the id, so
            // the next lookup finds it.
            if (xpdlDataField == null)
            {
                xpdlDataField = (XPDLDataField)AppendChild(new XPDLDataField(XpdlDocument, false));
            }

            return xpdlDataField;
        }

        public static string MakeFlowControlHelperId(BPMNElement bpmnElement)
        {
            return MakeFlowControlHelperId(bpmnElement.GetExternalId());
        }

        /// <summary>
        /// Example: external id "E7" gives "FlowControl_E7". The name helper below uses the element
        /// name instead, so an event named "Wait" is named "FlowControl_Wait".
        /// </summary>
        public static string MakeFlowControlHelperId(string id)
        {
            return "FlowControl_" + id;
        }

        public static string MakeFlowControlHelperName(BPMNElement bpmnElement)
        {
            return "FlowControl_" + bpmnElement.GetName();
        }

        #endregion Update Carnot data fields
    }
}
