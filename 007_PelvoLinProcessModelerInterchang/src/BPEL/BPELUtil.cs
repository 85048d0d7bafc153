/*
 * Holds one lazily created shared helper for turning BPEL data into BPMN model elements and
 * expression text. The expression helpers turn a BPMN expression body into text, mapping boolean
 * literals to the function calls true() and false(), and fall back to true() when a flow has no
 * expression condition. The UpdateConvertedBpmnElement overloads build on the three-argument one.
 * That one registers an element in its pool and container, and the others then copy the name,
 * store the external id on the BPEL object, or set a connection's ends.
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Interchange.BPEL {
    public sealed class BPELUtil {
        /// <summary>
        /// Set on the first read of Instance and reused after that.
        /// </summary>
        private static BPELUtil instance;

        private BPELUtil() {
        }

        /// <summary>
        /// The match ignores case, so "True" or "TRUE" becomes "true()". Any other body, such as "x
        /// &gt; 1", is returned unchanged.
        /// </summary>
        public string GetExpression(BPMNAttribute expressionAttr) {
            string result = SupportingTypeUtil.Instance.GetExpressionBody(expressionAttr);
            if (result.ToLower().Equals(Boolean.TrueString.ToLower()))
                result = "true()";
            else if (result.ToLower().Equals(Boolean.FalseString.ToLower()))
                result = "false()";
            return result;
        }

        /// <summary>
        /// A null flow, or one whose condition type is not an expression, yields "true()", so that
        /// branch is treated as always taken.
        /// </summary>
        public string GetExpressionOrTrue(BPMNSequenceFlow sequenceFlow) {
            string result = "true()";
            if (sequenceFlow != null && sequenceFlow.IsConditionTypeExpression()) {
                result = GetExpression(sequenceFlow.GetAttributeByName("ConditionExpression"));
            }
            return result;
        }
        /// <summary>
        /// Quotes are added only where missing: abc gives bpws:getVariableData('abc'), and 'abc'
        /// keeps its quotes. An empty string becomes "'" after the first check and "''" after the
        /// second.
        /// </summary>
        public string GetVariableData(string variable) {
            string result = "bpws:getVariableData";
            result += '(';
            if (variable.Length == 0 || variable[0] != '\'') {
                variable = '\'' + variable;
            }
            // The length-1 test makes a lone quote, whether passed in or just added, get a closing
            // quote instead of serving as both ends.
            if (variable.Length == 1 || variable[variable.Length - 1] != '\'') {
                variable += '\'';
            }
            result += variable;
            result += ')';
            return result;
        }
        /// <summary>
        /// Returns false for a null flow object, a missing Assignments attribute, or a value that
        /// is not a supporting type. Otherwise it returns true only if that type has at least one
        /// attribute.
        /// </summary>
        public bool HasAssignements(BPMNFlowObject flowObject) {
            if (flowObject != null) {
                BPMNAttribute attribute = flowObject.GetAttributeByName("Assignments");
                if (attribute != null) {
                    IBPMNAttributeValue value = attribute.GetAttributeValue();
                    if (value is BPMNSupportingType) {
                        return ((BPMNSupportingType)value).GetAttributesCollection().Count > 0;
                    }
                }                
            }

            return false;
        }

        /// <summary>
        /// The element always goes into the pool's element model. It is placed in the subprocess
        /// when one is given, else in the pool's process, and flow objects also get their pool set.
        /// </summary>
        public void UpdateConvertedBpmnElement(BPMNPool bpmnPool, BPMNSubProcess bpmnSubProcess,
                BPMNElement bpmnElement) {            
            bpmnPool.ElementModel.AddElement(bpmnElement);
            if (bpmnSubProcess != null) {
                bpmnSubProcess.AddGraphicalElement(bpmnElement);
            } else {
                bpmnPool.GetProcess().AddGraphicalElement(bpmnElement);
            }
            if (bpmnElement is BPMNFlowObject) {
                ((BPMNFlowObject) bpmnElement).SetPool(bpmnPool);
            }
        }

        /// <summary>
        /// After registering the element, this copies the activity's NameAttr into the Name
        /// attribute and stores the element's external id in the activity's PmId.
        /// </summary>
        public void UpdateConvertedBpmnElement(BPMNPool containingPool,
                BPMNSubProcess containingSubProcess, BPMNElement bpmnElement,
                BPELActivity bpelActivity) {
            UpdateConvertedBpmnElement(containingPool, containingSubProcess, bpmnElement);
            bpmnElement.GetAttributeByName("Name").SetStringAttributeValue(
                bpelActivity.NameAttr);
            bpelActivity.PmId = bpmnElement.GetExternalId();
        }

        /// <summary>
        /// The same as the activity overload, minus the name copy.
        /// </summary>
        public void UpdateConvertedBpmnElement(BPMNPool containingPool,
                BPMNSubProcess containingSubProcess, BPMNElement bpmnElement,
                BPELElement bpelElement) {
            UpdateConvertedBpmnElement(containingPool, containingSubProcess, bpmnElement);
            bpelElement.PmId = bpmnElement.GetExternalId();
        }
        public void UpdateConvertedBpmnElement(BPMNPool containingPool,
                BPMNSubProcess containingSubProcess, BPMNConnectingObject bpmnConnectingObject,
                BPMNElement bpmnSourceElement, BPMNElement bpmnTargetElement) {
            // The object is registered first, then its source and target are set.
            UpdateConvertedBpmnElement(containingPool, containingSubProcess, bpmnConnectingObject);
            bpmnConnectingObject.SetSource(bpmnSourceElement);
            bpmnConnectingObject.SetTarget(bpmnTargetElement);
        }


        public static BPELUtil Instance {
            get {
                if (instance == null) {
                    instance = new BPELUtil();
                }
                return instance;
            }
        }
    }
}
