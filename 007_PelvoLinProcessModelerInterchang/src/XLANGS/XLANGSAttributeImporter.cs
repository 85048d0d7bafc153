/*
 * Copies condition expressions and names from an XLANG/s document onto BPMN model objects. Each
 * public method finds the XLANG/s element that matches a BPMN object's external id, or for
 * multi-instance activities runs an XPath search over Property values. It then reads an Expression
 * or name value and writes it into a BPMN attribute. Loop expressions first pass through private
 * regex helpers that strip the loop bookkeeping terms named after the object's id. The methods
 * share no state apart from the lazily created single instance.
 */
using System;
using System.Xml;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS
{
    /// <summary>
    /// Stateless importer reached only through Instance.
    /// </summary>
    public class XLANGSAttributeImporter
    {
        /// <summary>
        /// Stays null until Instance is first read.
        /// </summary>
        private static XLANGSAttributeImporter instance = null;

        /// <summary>
        /// Private so that the Instance property is the only way to get an object.
        /// </summary>
        private XLANGSAttributeImporter()
        {
        }

        public static XLANGSAttributeImporter Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new XLANGSAttributeImporter();
                }

                return instance;
            }
        }

        /// <summary>
        /// Makes the flow's ConditionType agree with the DecisionBranch first. An Expression flow
        /// without an Expression property becomes Default, and a Default flow with one becomes
        /// Expression. Only after that is the expression body copied. Because the third check sees
        /// the type set by the first two, the Expression property is always present when it is
        /// read.
        /// </summary>
        public void ImportDecisionBranch(XLANGSDocument xlangsDocument, BPMNSequenceFlow bpmnSequenceFlow)
        {
            XLANGSElement xlangsDecisionBranch = xlangsDocument.GetElementByOidAndType(bpmnSequenceFlow.GetExternalId(), "DecisionBranch");
            if (xlangsDecisionBranch != null)
            {
                if (bpmnSequenceFlow.IsConditionTypeExpression()
                    && !xlangsDecisionBranch.HasProperty("Expression"))
                {
                    bpmnSequenceFlow.GetAttributeByName("ConditionType").SetStringAttributeValue(
                        "Default");
                }
                if (bpmnSequenceFlow.IsConditionTypeDefault()
                    && xlangsDecisionBranch.HasProperty("Expression"))
                {
                    bpmnSequenceFlow.GetAttributeByName("ConditionType").SetStringAttributeValue(
                        "Expression");
                }
                if (bpmnSequenceFlow.IsConditionTypeExpression())
                {
                    SupportingTypeUtil.Instance.SetExpressionBody(bpmnSequenceFlow.GetAttributeByName("ConditionExpression"),
                        xlangsDecisionBranch.GetProperty("Expression").ValueAttr);
                } 
            }
        }

        /// <summary>
        /// Sets a sequence flow's condition from the While element that shares its external id,
        /// once the first-cycle term has been removed.
        /// </summary>
        public void ImportWhileExpression(XLANGSDocument xlangsDocument, BPMNSequenceFlow bpmnSequenceFlow)
        {
            XLANGSElement xlangsWhile = xlangsDocument.GetElementByOidAndType(bpmnSequenceFlow.GetExternalId(), "While");
            if (xlangsWhile != null && xlangsWhile.HasProperty("Expression"))
            {
                string expression = xlangsWhile.GetProperty("Expression").ValueAttr;

                // For example, "(x < 3) || LoopFirstCycle_T1" becomes "(x < 3)" before
                // RemoveUnnecessaryBracets runs.
                this.RemoveLoopFirstCirclyPart(ref expression, bpmnSequenceFlow.GetExternalId());
                
                if (bpmnSequenceFlow.IsConditionTypeExpression())
                {
                    SupportingTypeUtil.Instance.SetExpressionBody(bpmnSequenceFlow.GetAttributeByName("ConditionExpression"), expression);
                }
                else if (bpmnSequenceFlow.IsConditionTypeDefault() && expression.StartsWith("!") && bpmnSequenceFlow.HasSource() && bpmnSequenceFlow.GetSource().CountOutgoingSequenceFlows() == 2)
                {
                    // Only the one leading "!" is dropped. "!(x < 3)" becomes "(x < 3)", and that
                    // is written to every other outgoing flow whose type is Expression.
                    expression = expression.Substring("!".Length);
                    foreach (BPMNSequenceFlow bpmnSequenceFlow0 in bpmnSequenceFlow.GetSource().GetOutgoingSequenceFlows())
                    {
                        if (bpmnSequenceFlow0 != bpmnSequenceFlow
                            && bpmnSequenceFlow0.IsConditionTypeExpression())
                        {
                            SupportingTypeUtil.Instance.SetExpressionBody(bpmnSequenceFlow0.GetAttributeByName("ConditionExpression"), expression);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills an activity's LoopCondition from the nearest enclosing While element.
        /// </summary>
        public void ImportWhileExpression(XLANGSDocument xlangsDocument, BPMNActivity bpmnActivity)
        {
            XLANGSElement xlangsElement = xlangsDocument.GetElementByOid(bpmnActivity.GetExternalId());
            if (xlangsElement != null)
            {
                //Search the first ancestor of xlangsActivity, which is a while
                XLANGSElement xlangsWhile = null;
                // A While parent is tried first.
                if (xlangsElement.ParentNode is XLANGSElement && ((XLANGSElement)xlangsElement.ParentNode).TypeAttr == "While")
                {
                    xlangsWhile = (XLANGSElement)xlangsElement.ParentNode;
                }//The BPMNTask has a bounderyEvent (intermediate signal)
                else if (bpmnActivity is BPMNTask 
                    && bpmnActivity.GetBorderIntermediateEvents(false).Count > 0
                    && xlangsElement.ParentNode.ParentNode is XLANGSElement
                    && ((XLANGSElement)xlangsElement.ParentNode.ParentNode).TypeAttr == "While")
                {
                    xlangsWhile = (XLANGSElement)xlangsElement.ParentNode.ParentNode;
                }

                if (xlangsWhile != null && xlangsWhile.HasProperty("Expression"))
                {
                    string expression = xlangsWhile.GetProperty("Expression").ValueAttr;
                    this.RemoveLoopFirstCirclyPart(ref expression, bpmnActivity.GetExternalId());
                    // Only Standard loops receive the condition, and they also lose the loop
                    // counter term. Other loop types leave LoopCondition unchanged.
                    if (bpmnActivity.GetAttributeByName("LoopType").GetStringAttributeValue().Equals("Standard"))
                    {
                        this.RemoveLoopCounterPart(ref expression, bpmnActivity.GetExternalId());
                        SupportingTypeUtil.Instance.SetExpressionBody(bpmnActivity.GetAttributeByName("LoopCondition"), expression);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the single Expression property that assigns this activity's for-each counter and
        /// stores its right-hand side as MI_Condition.
        /// </summary>
        public void ImportMIExpression(XLANGSDocument xlangsDocument, BPMNActivity bpmnActivity)
        {
            // The prefix has no spaces around "=", so only values written exactly as
            // "LoopForEachCount_<name>=" match.
            string beginningString = "LoopForEachCount_" + XLANGSUtil.Instance.IdAsName(bpmnActivity) + "=";

            XmlNodeList xmlNodeList = xlangsDocument.SelectNodes("//" + XmlNameUtil.Instance.Name("Property", "om")
                    + "[contains(@Name, 'Expression') and starts-with(@Value, '" + beginningString + "')]", xlangsDocument.XlangsNamespaceManager);

            // Zero matches, or more than one, leave MI_Condition untouched.
            if (xmlNodeList.Count == 1 && xmlNodeList[0] is XLANGSProperty)
            {
                XLANGSProperty xlangsProperty = (XLANGSProperty)xmlNodeList[0];
                string expression = xlangsProperty.ValueAttr;

                this.RemoveForEachCountPart(ref expression, bpmnActivity.GetExternalId());

                SupportingTypeUtil.Instance.SetExpressionBody(bpmnActivity.GetAttributeByName("MI_Condition"), expression);
            }
        }

        private void RemoveLoopFirstCirclyPart(ref string expression, string id)
        {
            // The name is escaped so that characters in the id cannot act as regex syntax.
            string name = ImplementationUtil.Instance.EscapeReservedRegexCharacters("LoopFirstCycle_" + XLANGSUtil.Instance.IdAsName(id));
            string orOperator = ImplementationUtil.Instance.EscapeReservedRegexCharacters("||");
            // Matches every "|| LoopFirstCycle_<name>" term together with any spaces before and
            // after the operator.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(" *" + orOperator + " *" + name);
            expression = regex.Replace(expression, string.Empty);

            ImplementationUtil.Instance.RemoveUnnecessaryBracets(ref expression);
        }

        private void RemoveLoopCounterPart(ref string expression, string id)
        {
            string name = ImplementationUtil.Instance.EscapeReservedRegexCharacters("LoopCounter_" + XLANGSUtil.Instance.IdAsName(id));
            string andOperator = ImplementationUtil.Instance.EscapeReservedRegexCharacters("&&");
            // The greedy ".*" runs to the last ")" in the string. For example, "a &&
            // (LoopCounter_T1 < 5)" becomes "a".
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(" *" + andOperator + " *\\( *" + name + " *<.*\\)");
            expression = regex.Replace(expression, string.Empty);

            ImplementationUtil.Instance.RemoveUnnecessaryBracets(ref expression);
        }

        private void RemoveForEachCountPart(ref string expression, string id)
        {
            string name = ImplementationUtil.Instance.EscapeReservedRegexCharacters("LoopForEachCount_" + XLANGSUtil.Instance.IdAsName(id));
            // Keeps only the captured right-hand side. For example, "LoopForEachCount_T1 =
            // items.Count;" becomes "items.Count".
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(name + " *= *(.*) *;");
            expression = regex.Replace(expression, "$1");

            ImplementationUtil.Instance.RemoveUnnecessaryBracets(ref expression);
        }

        /// <summary>
        /// Copies the process name only when the matching element is a ServiceDeclaration.
        /// Otherwise the BPMN name is left as it was.
        /// </summary>
        public void ImportProcessName(XLANGSDocument xlangsDocument, BPMNProcess bpmnProcess)
        {
            XLANGSElement xlangsProcess = xlangsDocument.GetElementByOid(bpmnProcess.GetExternalId());
            if (xlangsProcess != null && xlangsProcess.TypeAttr == "ServiceDeclaration")
            {
                bpmnProcess.GetAttributeByName("Name").SetStringAttributeValue(xlangsProcess.NameProperty);
            }
        }

        /// <summary>
        /// Copies the diagram name only when the matching element is a Module.
        /// </summary>
        public void ImportDiagramName(XLANGSDocument xlangsDocument, BPMNDiagram bpmnDiagram)
        {
            XLANGSElement xlangsModule = xlangsDocument.GetElementByOid(bpmnDiagram.GetExternalId());
            if (xlangsModule != null && xlangsModule.TypeAttr == "Module")
            {
                bpmnDiagram.GetAttributeByName("Name").SetStringAttributeValue(xlangsModule.NameProperty);
            }
        }
    }
}
