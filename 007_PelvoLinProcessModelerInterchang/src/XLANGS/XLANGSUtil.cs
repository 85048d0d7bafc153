/*
 * Helpers for the XLANGS-to-BPMN conversion, reached through one lazily created Instance. They
 * normalise expression text read from BPMN attributes and turn external ids into names by
 * replacing hyphens with underscores. They also test whether an element is fed directly by an XOR
 * event gateway, and they register a converted element with its pool's element model and its
 * graphical container. The three UpdateConvertedBpmnElement overloads build on one another: the
 * larger ones first run the basic registration, then either copy the XLANGS id and name or connect
 * a connecting object's source and target.
 */
using System;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Validation;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Validation;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS
{
    public class XLANGSUtil
    {
        #region Private Fields

        private static XLANGSUtil instance;

        #endregion

        #region Construnctor

        private XLANGSUtil()
        {
        }

        #endregion

        #region Public Methods

        public string GetExpression(BPMNAttribute expressionAttr)
        {
            string result;

            result = SupportingTypeUtil.Instance.GetExpressionBody(expressionAttr);

            // True and false are matched without regard to case and rewritten in lowercase, so
            // "True" becomes "true". Any other expression body is returned unchanged.
            if (result.ToLower().Equals(Boolean.TrueString.ToLower()))
            {
                result = "true";
            }
            else if (result.ToLower().Equals(Boolean.FalseString.ToLower()))
            {
                result = "false";
            }

            return result;
        }

        public string GetExpressionOrTrue(BPMNSequenceFlow sequenceFlow)
        {
            // The default is true, so a null flow, or a flow whose condition is not an expression,
            // counts as always taken.
            string result = "true";

            if ((sequenceFlow != null) && (sequenceFlow.IsConditionTypeExpression()))
            {
                result = GetExpression(sequenceFlow.GetAttributeByName("ConditionExpression"));
            }

            return result;
        }

        public string IdAsName(BPMNObject bpmnObject)
        {
            if (bpmnObject != null)
            {
                return IdAsName(bpmnObject.GetExternalId());
            }

            return String.Empty;
        }

        public string IdAsName(string oid)
        {
            if (oid != null)
            {
                // For example, an id "a-b-c" becomes "a_b_c", and a null id gives an empty string.
                return oid.Replace('-', '_');
            }

            return String.Empty;
        }

        public bool FollowsEventXOR(BPMNElement bpmnElement)
        {
            BPMNElement bpmnSourceElement;

            if (bpmnElement != null)
            {
                // Only the direct sources of incoming sequence flows are checked, and the first
                // gateway that matches ends the loop.
                foreach (BPMNSequenceFlow bpmnIncomingSequenceFlow in bpmnElement.GetIncomingSequenceFlows())
                {
                    bpmnSourceElement = bpmnIncomingSequenceFlow.GetSource();
                    if ((bpmnSourceElement is BPMNGateway) && (((BPMNGateway)bpmnSourceElement).IsXOREventGateway()))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public bool FollowsInstantiateEventXOR(BPMNElement bpmnElement)
        {
            BPMNElement bpmnSourceElement;

            if (bpmnElement != null)
            {
                foreach (BPMNSequenceFlow bpmnIncomingSequenceFlow in bpmnElement.GetIncomingSequenceFlows())
                {
                    bpmnSourceElement = bpmnIncomingSequenceFlow.GetSource();
                    // This is the same test as FollowsEventXOR, but the gateway's Instantiate
                    // attribute must also be true.
                    if ((bpmnSourceElement is BPMNGateway) && (((BPMNGateway)bpmnSourceElement).IsXOREventGateway()) && (bpmnSourceElement.GetAttributeByName("Instantiate").GetBoolAttributeValue()))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public void UpdateConvertedBpmnElement(BPMNPool bpmnPool, BPMNSubProcess bpmnSubProcess, BPMNElement bpmnElement)
        {
            // The element is always added to the pool's element model. Graphically it belongs to
            // the subprocess when one is given, and otherwise to the pool's process.
            bpmnPool.ElementModel.AddElement(bpmnElement);

            if (bpmnSubProcess != null)
            {
                bpmnSubProcess.AddGraphicalElement(bpmnElement);
            }
            else
            {
                bpmnPool.GetProcess().AddGraphicalElement(bpmnElement);
            }

            // Only flow objects record which pool owns them.
            if (bpmnElement is BPMNFlowObject)
            {
                ((BPMNFlowObject)bpmnElement).SetPool(bpmnPool);
            }
        }

        public void UpdateConvertedBpmnElement(BPMNPool containingPool, BPMNSubProcess containingSubProcess, BPMNElement bpmnElement, XLANGSElement xlangsElement)
        {
            UpdateConvertedBpmnElement(containingPool, containingSubProcess, bpmnElement);

            // This runs after the base registration and overwrites Id and Name with the XLANGS
            // element's oid and name.
            bpmnElement.GetAttributeByName("Id").SetStringAttributeValue(xlangsElement.OidAttr);
            bpmnElement.GetAttributeByName("Name").SetStringAttributeValue(xlangsElement.NameProperty);
        }

        public void UpdateConvertedBpmnElement(BPMNPool containingPool, BPMNSubProcess containingSubProcess, BPMNConnectingObject bpmnConnectingObject, BPMNElement bpmnSourceElement, BPMNElement bpmnTargetElement)
        {
            UpdateConvertedBpmnElement(containingPool, containingSubProcess, bpmnConnectingObject);

            // The connecting object is registered first and then linked to its two endpoints.
            bpmnConnectingObject.SetSource(bpmnSourceElement);
            bpmnConnectingObject.SetTarget(bpmnTargetElement);
        }

        public static XLANGSUtil Instance
        {
            get
            {
                // For initialization
                if (instance == null)
                {
                    instance = new XLANGSUtil();
                }
                return instance;
            }
        }

        #endregion
    }
}
