/*
 * Maps a BPMN flow object's splitting behaviour to an XPDL Split element. Update derives Type from
 * the flow object's kind, lists the external ids of its outgoing sequence flows in a
 * TransitionRefs child, and keeps OutgoingCondition only for complex gateways. The second Update
 * sets the type and ids directly. GetSplitType and GetSplitJoinType hold the mapping rules.
 */
using System;
using System.Collections.Generic;

using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
    public class XPDLSplit : XPDLElement
    {
        #region Methods

        public XPDLSplit(XPDLDocument document, bool isLoading)
            : base("Split", document, isLoading)
        {
        }


        public void Update(BPMNFlowObject bpmnFlowObject)
        {
            // A null flow object gets type "XOR", no TransitionRefs change and no
            // OutgoingCondition, since every type test fails on null.
            SetAttribute("Type", GetSplitType(bpmnFlowObject));

            if(bpmnFlowObject != null)
            {
                List<String> targetIds = new List<String>();
                // Ids are taken in the order GetOutgoingSequenceFlows returns the flows.
                foreach(BPMNSequenceFlow bpmnSequenceFlow in bpmnFlowObject.GetOutgoingSequenceFlows())
                {
                    targetIds.Add(bpmnSequenceFlow.GetExternalId());
                }
                MakeOrGetTransitionRefs().Update(targetIds);
            }

            if(bpmnFlowObject is BPMNGateway && ((BPMNGateway)bpmnFlowObject).IsComplexGateway())
            {
                SetAttribute("OutgoingCondition", SupportingTypeUtil.Instance.GetExpressionBody(bpmnFlowObject.GetAttributeByName("OutgoingCondition")));
            }
            else
            {
                // Removing the attribute drops a condition written by an earlier update when the
                // object is no longer a complex gateway.
                RemoveAttribute("OutgoingCondition");
            }
        }


        public void Update(String splitType, List<String> ids)
        {
            SetAttribute("Type", splitType);
            MakeOrGetTransitionRefs().Update(ids);
        }


        public XPDLTransitionRefs MakeOrGetTransitionRefs()
        {
            // Reuses an existing TransitionRefs child, or otherwise inserts a new one at its
            // ordered place, so repeated calls share one child.
            if(HasChildElement("TransitionRefs"))
            {
                return (XPDLTransitionRefs)GetChildElement("TransitionRefs");
            }
            else
            {
                return (XPDLTransitionRefs)InsertChildOrdered(new XPDLTransitionRefs(XpdlDocument, false));
            }
        }


        private static string GetSplitType(BPMNFlowObject bpmnFlowObject)
        {
            if(bpmnFlowObject is BPMNGateway)
            {
                return GetSplitJoinType((BPMNGateway)bpmnFlowObject);
            }

            if(bpmnFlowObject is BPMNStartEvent)
            {
                return "AND";
            }

            // Example: an activity with two outgoing flows, one of them with an expression
            // condition, gives "OR"; with no conditioned flow, or no outgoing flow, it gives
            // "AND".
            if(bpmnFlowObject is BPMNActivity)
            {
                foreach(BPMNSequenceFlow bpmnSequenceFlow in bpmnFlowObject.GetOutgoingSequenceFlows())
                {
                    if(bpmnSequenceFlow.IsConditionTypeExpression())
                    {
                        return "OR";
                    }
                }
                return "AND";
            }

            // Any flow object that is not a gateway, start event or activity falls back to "XOR".
            return "XOR";
        }


        public static string GetSplitJoinType(BPMNGateway bpmnGateway)
        {
            // The tests run in this order and the first true one wins; a gateway matching none of
            // them yields "XOR".
            if(bpmnGateway.IsANDGateway())
            {
                return "AND";
            }

            if(bpmnGateway.IsORGateway())
            {
                return "OR";
            }

            if(bpmnGateway.IsXORDataGateway())
            {
                return "XOR";
            }

            if(bpmnGateway.IsXOREventGateway())
            {
                return "XOREVENT";
            }

            if(bpmnGateway.IsComplexGateway())
            {
                return "COMPLEX";
            }

            return "XOR";
        }

        #endregion Methods
    }


    #region Comments

    // Schema Fragment(XPDL 1.0 schema line 1152):
    //<xsd:element name="Split">
    //	<xsd:complexType>
    //		<xsd:attribute name="Type" use="required">
    //			<xsd:simpleType>
    //				<xsd:restriction base="xsd:NMTOKEN">
    //					<xsd:enumeration value="AND"/>
    //					<xsd:enumeration value="XOR"/>
    //					<xsd:enumeration value="OR"/>
    //				</xsd:restriction>
    //			</xsd:simpleType>
    //		</xsd:attribute>
    //	</xsd:complexType>
    //</xsd:element>

    #endregion Comments
}
