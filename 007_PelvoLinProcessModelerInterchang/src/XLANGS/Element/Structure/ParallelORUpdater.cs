/*
 * Turns a BPMN split whose outgoing flows carry conditions into an XLANGS parallel element. A
 * non-empty default flow is guarded by a boolean variable that is set to true before the parallel
 * element. Each non-empty expression flow becomes a ParallelBranch that wraps a conditional child,
 * and when a default exists, each branch resets the variable to false. Afterwards, an empty
 * parallel element is removed and one holding a single branch is unwrapped.
 */
using System;
using System.Collections;
using System.Xml;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Element.General;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Elements;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Structure
{
    public class ParallelORUpdater : BranchUpdater
    {
        public ParallelORUpdater(XLANGSElement xlangsElement)
            : base(xlangsElement)
        {
        }

        #region
        /// <summary>
        /// 
        /// This Method Updates the Element {outgoing Sequence flow}
        /// </summary>
        public override void Update(FABranch faBranch)
        {
            base.Update(faBranch);
            ArrayList children = faBranch.GetChildren();
            FASplit split = faBranch.GetSplit();
            // Children line up by position with the outgoing flows. The work only runs when there
            // are no more flows than children, so children[i] stays in range.
            if (split != null &&
                BpmnFlowObject != null &&
                BpmnFlowObject.CountOutgoingSequenceFlows() <= children.Count)
            {
                //Convert Error Flow First
                HandleErrorFlow(faBranch);
                int i = 0;
                FAObject defaultFlow = null;
                string defaultRequired = "DefaultRequired_" + XLANGSUtil.Instance.IdAsName(BpmnFlowObject);
                foreach (BPMNSequenceFlow sequenceFlow in BpmnFlowObject.GetOutgoingSequenceFlows())
                {
                    // Only the first default flow with a non-empty child is used; i keeps the
                    // position shared with children.
                    if (sequenceFlow.IsConditionTypeDefault() && !IsEmptyFlow(children, i))
                    {
                        defaultFlow = (FAObject)children[i];
                        break;
                    }
                    i++;
                }
                if (defaultFlow != null)
                {
                    // The variable is declared once per document. Its name includes the flow
                    // object's id, so a later pass over the same split reuses the existing
                    // declaration.
                    if (XlangsDocument.GetElementByTypeAndName("VariableDeclaration", defaultRequired) == null)
                    {
                        XLANGSElement newVariableDeclarationElement = (XLANGSElement)XlangsDocument.XlangsMetaModel.ServiceDeclaration.PrependChild(
                            new XLANGSElement("VariableDeclaration", XlangsDocument.GetDerivedGuid(BpmnFlowObject), XlangsDocument));
                        new VariableDeclarationUpdater(newVariableDeclarationElement).Update(defaultRequired, "System.Boolean");
                    }
                    // This is inserted before the parallel element so the variable is true before
                    // any branch runs. The default path then becomes a conditional child of the
                    // parent, guarded by that variable.
                    XLANGSElement newVariableAssignement = (XLANGSElement)XlangsElement.ParentNode.InsertBefore(
                        new XLANGSElement("VariableAssignment", XlangsDocument.GetDerivedGuid(BpmnFlowObject), XlangsDocument), XlangsElement);
                    new VariableAssignmentUpdater(newVariableAssignement).Update(defaultRequired, "true");

                    ((XLANGSElement)XlangsElement.ParentNode).CreateConditionalChild(defaultFlow, defaultRequired, BpmnFlowObject.GetExternalId());
                }
                
                i = 0;
                foreach (BPMNSequenceFlow sequenceFlow in BpmnFlowObject.GetOutgoingSequenceFlows())
                {
                    if (sequenceFlow.IsConditionTypeExpression() && !IsEmptyFlow(children, i))
                    {
                        XLANGSElement parallelBranch = new XLANGSElement("ParallelBranch", XlangsDocument.GetDerivedGuid(sequenceFlow.GetExternalId()), XlangsDocument);
                        XLANGSElement xlangsParent = (XLANGSElement)XlangsElement.AppendChild(parallelBranch);
                        new PelvoLin.ProcessModeler.Interchange.XLANGS.Elements.ElementUpdater(xlangsParent).UpdateElement(sequenceFlow);
                        //Create Conditional FlowObject
                        XLANGSElement xlangsSerialBranch = parallelBranch.CreateConditionalChild((FAObject)children[i],
                            XLANGSUtil.Instance.GetExpressionOrTrue(sequenceFlow),
                            XlangsDocument.GetDerivedGuid(sequenceFlow.GetExternalId()), sequenceFlow.GetExternalId(),
                            XlangsDocument.GetDerivedGuid(sequenceFlow.GetExternalId()));

                        // The assignment is appended to the first child of the branch's
                        // conditional, so the default guard turns false once that expression
                        // branch has run.
                        if (defaultFlow != null)
                        {
                            XLANGSElement flowObject = (XLANGSElement)xlangsSerialBranch.ChildNodes[0];
                            XLANGSElement newVariableAssignementFalse = (XLANGSElement)flowObject.AppendChild(
                                new XLANGSElement("VariableAssignment", XlangsDocument.GetDerivedGuid(sequenceFlow), XlangsDocument));
                            new VariableAssignmentUpdater(newVariableAssignementFalse).Update(defaultRequired, "false");
                        }
                    }
                    i++;
                }

                // Nothing was added, for example when every flow is a default or leads to an empty
                // child, so the parallel element is dropped.
                if (XlangsElement.ChildNodes.Count == 0)
                {
                    XlangsElement.ParentNode.RemoveChild(XlangsElement);
                }
                else if (XlangsElement.ChildNodes.Count == 1)
                {
                    // Walking from the last child backwards and inserting each one right after
                    // this element keeps the original order. The moved nodes get their parent
                    // links refreshed, and the now-empty wrapper is removed.
                    for (int x = XlangsElement.ChildNodes[0].ChildNodes.Count - 1; x >= 0; x--)
                    {
                        XmlNode updatedNode = XlangsElement.ParentNode.InsertAfter(XlangsElement.ChildNodes[0].ChildNodes[x], XlangsElement);
                        if (updatedNode is XLANGSElement)
                        {
                            new PelvoLin.ProcessModeler.Interchange.XLANGS.Elements.ElementUpdater((XLANGSElement)updatedNode).UpdateParentLink();
                        }
                    }
                    XlangsElement.ParentNode.RemoveChild(XlangsElement);
                }
            }

        }
        #endregion
    }
}
