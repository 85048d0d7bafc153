/*
 * Copies condition and loop expressions from an imported XLANG/s document onto BPMN sequence flows
 * and activities, matching elements by the BPMN object's external id. Each import method finds the
 * XLANG/s element or property that holds the expression. It then strips the terms tied to that
 * object's id: the first-cycle flag, the loop-counter bound or the for-each count assignment. Next
 * it removes one pair of parentheses if that pair wraps the whole string, and writes the result as
 * an expression body. The shared instance holds no state, so the methods can be called in any
 * order.
 */
using System;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element
{
    public class BPMNAttributeImport
    {
        #region members

        private static BPMNAttributeImport instance = null;

        #endregion

        #region constructor

        private BPMNAttributeImport() { }

        #endregion

        #region properties

        public static BPMNAttributeImport Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BPMNAttributeImport();
                }

                return instance;
            }
        }

        #endregion

        #region import methods

        public void ImportDecisionBranch(XLANGSDocument xlangsDocument, BPMNSequenceFlow bpmnSequenceFlow)
        {
            XLANGSElement decisionBranch = xlangsDocument.GetElementByOidAndType(bpmnSequenceFlow.GetExternalId(), "DecisionBranch");
            if (decisionBranch != null)
            {
                // Makes the flow's condition type agree with the branch. An expression flow whose
                // branch has no Expression becomes Default, and a default flow whose branch has
                // one becomes Expression.
                if (bpmnSequenceFlow.IsConditionTypeExpression() && !decisionBranch.HasProperty("Expression"))
                {                 
                    bpmnSequenceFlow.GetAttributeByName("ConditionType").SetStringAttributeValue("Default");                   
                }
                else if (bpmnSequenceFlow.IsConditionTypeDefault() && decisionBranch.HasProperty("Expression"))
                {
                    bpmnSequenceFlow.GetAttributeByName("ConditionType").SetStringAttributeValue("Expression");
                }

                // Checked again after the update above, so a flow just switched to Expression also
                // receives the branch's expression text.
                if (bpmnSequenceFlow.IsConditionTypeExpression())
                {
                    SupportingTypeUtil.Instance.SetExpressionBody(bpmnSequenceFlow.GetAttributeByName("ConditionExpression"), decisionBranch.GetProperty("Expression").ValueAttr);
                }
            }
        }

        public void ImportWhileExpression(XLANGSDocument xlangsDocument, BPMNSequenceFlow bpmnSequenceFlow)
        {
            XLANGSElement whileElement = xlangsDocument.GetElementByOidAndType(bpmnSequenceFlow.GetExternalId(), "While");
            if (whileElement != null && whileElement.HasProperty("Expression"))
            {
                string expression = whileElement.GetProperty("Expression").ValueAttr;

                // The first-cycle term is removed before the type test, so both branches below
                // work on the cleaned text.
                RemoveLoopFirstCirclyPart(ref expression, bpmnSequenceFlow.GetExternalId());
                if (bpmnSequenceFlow.IsConditionTypeExpression())
                {
                    SupportingTypeUtil.Instance.SetExpressionBody(bpmnSequenceFlow.GetAttributeByName("ConditionExpression"), expression);
                }
                else if (bpmnSequenceFlow.IsConditionTypeDefault() && expression.StartsWith("!") && bpmnSequenceFlow.HasSource() && bpmnSequenceFlow.GetSource().CountOutgoingSequenceFlows() == 2)
                {
                    // A default flow out of a two-way split holds the negated loop condition.
                    // Dropping the leading ! gives the sibling's condition, so "!(x > 0)" writes
                    // "(x > 0)" to the other outgoing expression flow.
                    expression = expression.Substring("!".Length);
                    foreach (BPMNSequenceFlow outgoing in bpmnSequenceFlow.GetSource().GetOutgoingSequenceFlows())
                    {
                        if (outgoing != bpmnSequenceFlow && outgoing.IsConditionTypeExpression())
                        {
                            SupportingTypeUtil.Instance.SetExpressionBody(outgoing.GetAttributeByName("ConditionExpression"), expression);
                        }
                    }
                }
            }
        }

        public void ImportWhileExpression(XLANGSDocument xlangsDocument, BPMNActivity bpmnActivity)
        {
            XLANGSElement activityElement = xlangsDocument.GetElementByOid(bpmnActivity.GetExternalId());
            if (activityElement != null)
            {
                XLANGSElement whileElement = null;
                // The While may wrap the activity directly. For a task with more than one border
                // intermediate event, it may instead sit two levels up.
                if (activityElement.ParentNode is XLANGSElement && ((XLANGSElement)activityElement.ParentNode).TypeAttr == "While")
                {
                    whileElement = (XLANGSElement)activityElement.ParentNode;
                }
                else if (bpmnActivity is BPMNTask && bpmnActivity.GetBorderIntermediateEvents(false).Count > 1 && activityElement.ParentNode.ParentNode is XLANGSElement && ((XLANGSElement)activityElement.ParentNode.ParentNode).TypeAttr == "While")
                {
                    whileElement = (XLANGSElement)activityElement.ParentNode.ParentNode;
                }
                
                if (whileElement != null && whileElement.HasProperty("Expression"))
                {
                    string expression = whileElement.GetProperty("Expression").ValueAttr;

                    RemoveLoopFirstCirclyPart(ref expression, bpmnActivity.GetExternalId());
                    // Only Standard loops receive the condition. For them the loop-counter bound
                    // is stripped too, so LoopCondition keeps only the remaining terms.
                    if (bpmnActivity.GetAttributeByName("LoopType").GetStringAttributeValue().Equals("Standard"))
                    {
                        RemoveLoopCounterPart(ref expression, bpmnActivity.GetExternalId());

                        SupportingTypeUtil.Instance.SetExpressionBody(bpmnActivity.GetAttributeByName("LoopCondition"), expression);
                    }
                }
            }
        }

        public void ImportMIExpression(XLANGSDocument xlangsDocument, BPMNActivity bpmnActivity)
        {
            // Finds, by XPath, a property whose Name contains 'Expression' and whose Value starts
            // with LoopForEachCount_ plus the IdAsName result and '='. No spaces are allowed
            // before the '=' here.
            string prefix = "LoopForEachCount_" + XLANGSUtil.Instance.IdAsName(bpmnActivity) + "=";
            System.Xml.XmlNodeList list = xlangsDocument.SelectNodes("//" + XmlNameUtil.Instance.Name("Property", "om") +
                "[contains(@Name, 'Expression') and starts-with(@Value, '" + prefix +
                "')]", xlangsDocument.XlangsNamespaceManager);
            // With zero or several matches, MI_Condition is left untouched; only a single match is
            // imported.
            if (list.Count == 1 && list[0] is XLANGSProperty)
            {
                string expression = ((XLANGSProperty)list[0]).ValueAttr as string;
                RemoveForEachCountPart(ref expression, bpmnActivity.GetExternalId());

                SupportingTypeUtil.Instance.SetExpressionBody(bpmnActivity.GetAttributeByName("MI_Condition"), expression);
            }
        }

        private void RemoveLoopFirstCirclyPart(ref string expression, string id)
        {
            // Matches optional spaces, '||' and this id's first-cycle variable. "(a > 1) ||
            // LoopFirstCycle_N" becomes "(a > 1)", then "a > 1" once the brackets are removed.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(" *\\|\\| *LoopFirstCycle_" + XLANGSUtil.Instance.IdAsName(id));

            expression = regex.Replace(expression, string.Empty);
            RemoveUnnecessaryBracets(ref expression);
        }

        private void RemoveLoopCounterPart(ref string expression, string id)
        {
            // The greedy .* removes everything from the LoopCounter term to the last ')' on the
            // line. "(c) && (LoopCounter_N < 10)" leaves "(c)", then "c".
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(" *&& *\\(LoopCounter_" + XLANGSUtil.Instance.IdAsName(id) + " < .*\\)");

            expression = regex.Replace(expression, string.Empty);
            RemoveUnnecessaryBracets(ref expression);
        }

        private void RemoveForEachCountPart(ref string expression, string id)
        {
            // Replaces the assignment with its captured right-hand side, so "LoopForEachCount_N =
            // (items);" becomes "(items)", then "items". The greedy capture keeps any spaces
            // before the ';'.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("LoopForEachCount_" + XLANGSUtil.Instance.IdAsName(id) + " *= *(.*) *;");

            expression = regex.Replace(expression, "$1");
            RemoveUnnecessaryBracets(ref expression);
        }

        private void RemoveUnnecessaryBracets(ref string expression)
        {
            // Leaves the text unchanged unless it starts with '(' and ends with ')'; empty text
            // also returns here.
            if (expression.Length == 0 || expression[0] != '(' || expression[expression.Length - 1] != ')')
            {
                return;
            }

            // Tracks nesting depth. If depth reaches zero before the last character, as in "(a) ||
            // (b)", the outer brackets are not one pair and nothing is removed.
            int count = 0;
            for (int i = 0; i < expression.Length; i++)
            {
                if (expression[i] == '(')
                {
                    count++;
                }
                else if (expression[i] == ')')
                {
                    count--;
                }

                if (count == 0 && i < expression.Length - 1)
                {
                    return;
                }
            }

            // Reached with zero depth only when the first '(' closes at the final ')', as in "((a)
            // || (b))". Unbalanced text such as "((a)" is left as is, and one call removes only
            // one pair, so "((a))" becomes "(a)".
            if (count == 0)
            {
                expression = expression.Substring(1, expression.Length - 2);
            }
        }

        #endregion
    }
}
