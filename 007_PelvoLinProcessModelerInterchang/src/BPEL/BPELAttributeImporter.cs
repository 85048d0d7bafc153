using System;
using System.Xml;
using System.Text.RegularExpressions;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.StructureActivity;
using static PelvoLin.ProcessModeler.Interchange.BPEL.Core.StructureActivity.BPELSwitch;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.GeneralActivity;
using PelvoLin.ProcessModeler.Interchange.XPDL;

namespace PelvoLin.ProcessModeler.Interchange.BPEL
{
    /// <summary>
    /// The <see cref="BPELAttributeImporter"/> Class represents a helper class to import additional attributes in the BPEL code.
    /// 
    /// As described in the OMG specification, additional attributes which are used to develop a visual orchestration have to 
    /// be ignored in the import. Additional informations, which are necessary to create a BPMN model are implemented in the PelvoLin namespace.
    /// On export these additional informations are used to generated BPEL code conforming to this visual orchestration.    
    /// Nevertheless, BPEL Code which was generated with other tools will also be imported. For Process Modeler to work properly, additional 
    /// attributes are neccessary. This class encapsulates the methods used for this attribute import. It is implemented as singleton. 
    /// </summary>
    public class BPELAttributeImporter
    {
        /// <summary>
        /// The <see cref="BPELAttributeImporter"/> Constructor.
        /// </summary>
        private BPELAttributeImporter()
        {
        }

        private static BPELAttributeImporter instance;

        /// <summary>
        /// The Singleton Instance of the <see cref="BPELAttributeImporter"/> Class.
        /// </summary> 
        public static BPELAttributeImporter Instance
        {
            get
            {
                // The single instance is created on first access.
                if (instance == null) instance = new BPELAttributeImporter();
                return instance;
            }
        }

        /// <summary>
        /// The <see cref="ImportSwitchBranch"/> Method imports the attribute "ConditionType" for
        /// <see cref="BPMNSequenceFlow"/> which follow a BPMN Gateway Type DataBaseConditional.
        /// </summary>
        /// <param name="bpelDocument">In this BPEL Document the current element is searched by its internal Id.</param>
        /// <param name="bpmnSequenceFlow">The BPMN Element to come from.</param>
        public void ImportSwitchBranch(BPELDocument bpelDocument, BPMNSequenceFlow bpmnSequenceFlow)
        {
            // A null result means the flow has no counterpart in this document, and then nothing
            // is changed.
            BPELElement bpelElement = bpelDocument.GetElementByPmId(bpmnSequenceFlow.GetExternalId());
            if (bpelElement != null)
            {
                // The condition type is corrected before the expression is set. A flow imported as
                // Expression that maps to an otherwise branch becomes Default, and a Default flow
                // that maps to a case becomes Expression.
                if (bpmnSequenceFlow.IsConditionTypeExpression())
                {
                    if (bpelElement is BPELOtherwise) bpmnSequenceFlow.GetAttributeByName("ConditionType").SetStringAttributeValue("Default");
                }

                if (bpmnSequenceFlow.IsConditionTypeDefault())
                {
                    if (bpelElement is BPELCase) bpmnSequenceFlow.GetAttributeByName("ConditionType").SetStringAttributeValue("Expression");
                }

                // This runs after the type correction, so a flow that was just switched to
                // Expression still gets the case condition.
                if (bpelElement is BPELCase && bpmnSequenceFlow.IsConditionTypeExpression())
                {
                    SupportingTypeUtil.Instance.SetExpressionBody(bpmnSequenceFlow.GetAttributeByName("ConditionExpression"), ((BPELCase)bpelElement).ConditionAttr);
                }
            }
        }

        /// <summary>
        /// The <see cref="ImportWhileCondition"/> Method imports the "ConditionExpression" Attribute for <see cref="BPMNSequenceFlow"/>
        /// which follow a BPMN Gateway Type DataBasedExclusive.
        /// </summary>
        /// <param name="bpelDocument">In this BPEL Document the current element is searched by its internal Id.</param>
        /// <param name="bpmnSequenceFlow">The BPMN Element to come from.</param>
        public void ImportWhileCondition(BPELDocument bpelDocument, BPMNSequenceFlow bpmnSequenceFlow)
        {
            // The lookup only searches while elements.
            BPELElement bpelElement = bpelDocument.GetElementByPmId("while", bpmnSequenceFlow.GetExternalId());
            if (bpelElement is BPELWhile && ((BPELWhile)bpelElement).ConditionAttr != null)
            {
                string expression = ((BPELWhile)bpelElement).ConditionAttr;
                // The first-cycle term is removed before the expression is used. Otherwise it
                // would show up in the BPMN condition, and the next export would add it a second
                // time.
                RemoveLoopFirstCirclyPart(ref expression, bpmnSequenceFlow.GetExternalId());

                if (bpmnSequenceFlow.IsConditionTypeExpression())
                {
                    SupportingTypeUtil.Instance.SetExpressionBody(bpmnSequenceFlow.GetAttributeByName("ConditionExpression"), expression);
                }
                else if (bpmnSequenceFlow.IsConditionTypeDefault() && expression.StartsWith("not") && bpmnSequenceFlow.HasSource() && bpmnSequenceFlow.GetSource().CountOutgoingSequenceFlows() == 2)
                {
                    expression = expression.Substring("not".Length);
                    ImplementationUtil.Instance.RemoveUnnecessaryBracets(ref expression);

                    foreach (BPMNSequenceFlow sequenceFlow in bpmnSequenceFlow.GetSource().GetOutgoingSequenceFlows())
                    {
                        if (sequenceFlow != bpmnSequenceFlow && sequenceFlow.IsConditionTypeExpression())
                            SupportingTypeUtil.Instance.SetExpressionBody(sequenceFlow.GetAttributeByName("ConditionExpression"), expression);
                    }
                }
            }
        }

        /// <summary>
        /// The <see cref="ImportWhileCondition"/> Method imports the "LoopCondition" Attribute for <see cref="BPMNActivity"/>
        /// which are part of a Loop. 
        /// </summary>
        /// <param name="bpelDocument">In this BPEL Document the current element is searched by its internal Id.</param>
        /// <param name="bpmnActivity">The BPMN Element to come from.</param>
        public void ImportWhileCondition(BPELDocument bpelDocument, BPMNActivity bpmnActivity)
        {
            BPELElement bpelElement = bpelDocument.GetElementByPmId(bpmnActivity.GetExternalId());
            if (bpelElement != null)
            {
                BPELWhile bpelWhile = null;

                // The while can sit at most four levels above the element. Tasks with attached
                // border events are wrapped in a scope, so only they check the scope patterns. If
                // no pattern matches, LoopCondition is left unchanged.
                if (bpelElement.ParentNode is BPELWhile)
                {
                    bpelWhile = (BPELWhile)bpelElement.ParentNode;
                }
                else if (bpelElement.ParentNode is BPELSequence && bpelElement.ParentNode.ParentNode is BPELWhile)
                {
                    bpelWhile = (BPELWhile)bpelElement.ParentNode.ParentNode;
                }
                else if (bpmnActivity is BPMNTask && bpmnActivity.GetBorderIntermediateEvents(false).Count > 0)
                {
                    if (bpelElement.ParentNode is BPELScope && bpelElement.ParentNode.ParentNode is BPELWhile)
                        bpelWhile = (BPELWhile)bpelElement.ParentNode.ParentNode;
                    else if (bpelElement.ParentNode is BPELScope && bpelElement.ParentNode.ParentNode is BPELSequence && bpelElement.ParentNode.ParentNode.ParentNode is BPELWhile)
                        bpelWhile = (BPELWhile)bpelElement.ParentNode.ParentNode.ParentNode;
                    else if (bpelElement.ParentNode is BPELSequence && bpelElement.ParentNode.ParentNode is BPELScope && bpelElement.ParentNode.ParentNode.ParentNode is BPELWhile)
                        bpelWhile = (BPELWhile)bpelElement.ParentNode.ParentNode.ParentNode;
                    else if (bpelElement.ParentNode is BPELSequence && bpelElement.ParentNode.ParentNode is BPELScope && bpelElement.ParentNode.ParentNode.ParentNode is BPELSequence && bpelElement.ParentNode.ParentNode.ParentNode.ParentNode is BPELWhile)
                        bpelWhile = (BPELWhile)bpelElement.ParentNode.ParentNode.ParentNode.ParentNode;
                }
                if (bpelWhile != null && bpelWhile.ConditionAttr != null)
                {
                    string expression = bpelWhile.ConditionAttr;
                    RemoveLoopFirstCirclyPart(ref expression, bpmnActivity.GetExternalId());

                    // Only Standard loops get the counter term removed and LoopCondition set.
                    // Other loop types are left unchanged even when a while was found.
                    if (bpmnActivity.GetAttributeByName("LoopType").GetStringAttributeValue().Equals("Standard"))
                    {
                        // The counter term is removed after the first-cycle term, on the
                        // expression already cleaned of it.
                        RemoveLoopCounterPart(ref expression, bpmnActivity.GetExternalId());
                        SupportingTypeUtil.Instance.SetExpressionBody(bpmnActivity.GetAttributeByName("LoopCondition"), expression);
                    }
                }
            }
        }

        /// <summary>
        /// The <see cref="ImportMIExpression"/> Method imports the "MI_Condition" Attribute for <see cref="BPMNActivity"/>,
        /// which have Loop Type MultiInstance and are enclosed by a BPELFlow Element.
        /// </summary>
        /// <param name="bpelDocument">In this BPEL Document the current element is searched by its internal Id.</param>
        /// <param name="bpmnActivity">The BPMN Element to come from.</param>
        public void ImportMIExpression(BPELDocument bpelDocument, BPMNActivity bpmnActivity)
        {
            string attrName = "LoopForEachCount_" + bpmnActivity.GetExternalId();
            // This selects the expression attribute of bpws:from inside bpws:copy of the
            // bpws:assign named LoopForEachCount_ plus the external id.
            XmlNodeList nodeList = bpelDocument.SelectNodes("//" + XmlNameUtil.Instance.Name("assign", "bpws") + "[@name='"
                                                        + attrName + "']/" + XmlNameUtil.Instance.Name("copy", "bpws") + "/" + XmlNameUtil.Instance.Name("from", "bpws")
                                                        + "/@expression", bpelDocument.BpelNamespaceManager);
            // The expression is imported only when exactly one matching attribute is found. With
            // zero or several matches, MI_Condition stays unchanged.
            if (nodeList.Count == 1 && nodeList[0] is XmlAttribute)
            {
                // For an attribute node, InnerText is the attribute value.
                SupportingTypeUtil.Instance.SetExpressionBody(bpmnActivity.GetAttributeByName("MI_Condition"), nodeList[0].InnerText);
            }
        }

        /// <summary>
        /// The <see cref="RemoveLoopFirstCirclyPart"/> Method removes the additional expression parts which
        /// were added in the export. It is necesarry to remove them so the reimport will result in the same BPMN Model.
        /// </summary>
        /// <param name="expression">The string which shoul be cleared.</param>
        /// <param name="id">The external id which is used to detect the right WhileCondition class.</param>
        private void RemoveLoopFirstCirclyPart(ref string expression, string id)
        {
            string fristCycleStringEscapedContent = ImplementationUtil.Instance.EscapeReservedRegexCharacters(BPELUtil.Instance.GetVariableData("LoopFirstCycle_" + id));
            string orStringEscapedContent = ImplementationUtil.Instance.EscapeReservedRegexCharacters("or");
            // This removes "or" and the first-cycle data together, with any spaces between them.
            // The data is escaped so it matches literally. If the data were V, "a > 1 or V" would
            // become "a > 1".
            Regex regexFirstCicleString = new Regex(" *" + orStringEscapedContent + " *" + fristCycleStringEscapedContent);

            expression = regexFirstCicleString.Replace(expression, string.Empty);
            ImplementationUtil.Instance.RemoveUnnecessaryBracets(ref expression);
        }

        /// <summary>
        /// The <see cref="RemoveLoopCounterPart"/> Method removes the loop counter expression parts which
        /// were added in the export for <see cref="BPMNActivity"/> Elements having LoopType Standard. It is necesarry to remove them so the 
        /// reimport will result in the same BPMN Model.
        /// </summary>
        /// <param name="expression">The expression which shoul be cleared.</param>
        /// <param name="id">The external id which is used to detect the right WhileCondition class.</param>
        private void RemoveLoopCounterPart(ref string expression, string id)
        {
            string loopCounterStringEscapedContent = ImplementationUtil.Instance.EscapeReservedRegexCharacters(BPELUtil.Instance.GetVariableData("LoopCounter_" + id));
            string andStringEscapedContent = ImplementationUtil.Instance.EscapeReservedRegexCharacters("and");
            // The pattern matches "and", then "(", the counter data and "<". The greedy ".*" then
            // reaches the last closing bracket in the expression, so the counter term has to be
            // the final bracketed term.
            Regex regexLoopCounterString = new Regex(" *" + andStringEscapedContent + " *\\( *" + loopCounterStringEscapedContent + " *<.*\\)");

            expression = regexLoopCounterString.Replace(expression, string.Empty);
            ImplementationUtil.Instance.RemoveUnnecessaryBracets(ref expression);
        }
    }
}
