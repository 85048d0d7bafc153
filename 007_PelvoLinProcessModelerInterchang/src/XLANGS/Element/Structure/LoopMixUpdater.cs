/*
 * Turns a loop into one that always runs its body at least once, using a boolean first-cycle flag.
 * After the base loop update, a flag named from the loop sequence flow's id is declared once at
 * the front of the service declaration. The flag is set to true just before the loop, and the loop
 * condition is widened with it. When the loop ends in a split, a conditional child on the
 * loop-back branch clears the flag. When the loop starts at a merge, the merge's successor is
 * added as a child.
 */
using System;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Element.General;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Structure
{
    /// <summary>
    /// Wrapper XLANGS Loop element with variable declaration and variable assignment logic
    /// given a FALoop.
    /// </summary>
    public class LoopMixUpdater : LoopUpdater
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="xlangsElement">The xlangs element</param>
        public LoopMixUpdater(XLANGSElement xlangsElement) 
            : base(xlangsElement)
        {            
        }

        /// <summary>
        /// Updates this element
        /// </summary>
        /// <param name="faLoop">The FALoop</param>
        public override void Update(FALoop faLoop)
        {
            // The base update runs first because the expression set below is built from its loop
            // condition.
            base.Update(faLoop);
            // The loop sequence flow is the single source for both the flag name and every derived
            // GUID below.
            BPMNSequenceFlow loopSequenceFlow = faLoop.GetLoopSequenceFlow();

            // Generate a boolean variable declaration for FALoop
            string firstCycleVariableName =
                "LoopFirstCycle_" + XLANGSUtil.Instance.IdAsName(loopSequenceFlow);

            // Implicitly creates a variable declaration if it does not exist.
            if (XlangsDocument.GetElementByTypeAndName("VariableDeclaration", 
                    firstCycleVariableName) == null)
            {
                // The lookup above is by type and name, so a loop updated again reuses its
                // existing declaration instead of adding a second one.
                XLANGSElement variableDeclarationElement = 
                        (XLANGSElement)XlangsDocument.XlangsMetaModel.ServiceDeclaration.PrependChild(
                        new XLANGSElement("VariableDeclaration", 
                        XlangsDocument.GetDerivedGuid(loopSequenceFlow), XlangsDocument));
                // The declaration is prepended, so it sits before the body elements in the service
                // declaration.
                new VariableDeclarationUpdater(variableDeclarationElement).Update(
                    firstCycleVariableName, "System.Boolean");
            }

            // Generate a variable assignment for the loop
            XLANGSElement variableAssignmentElement = (XLANGSElement)(XlangsElement.ParentNode).InsertBefore(
                    new XLANGSElement("VariableAssignment",
                XlangsDocument.GetDerivedGuid(loopSequenceFlow), XlangsDocument), XlangsElement);
            
            // The flag is assigned just before the loop, so `cond || flag` is true on entry. For
            // example, if `cond` is false at the start, the body still runs once.
            new VariableAssignmentUpdater(variableAssignmentElement).Update(firstCycleVariableName, 
                "true");

            
            // Copy logic.
            this.ExpressionProperty = this.GetLoopCondition(faLoop) + " || " + firstCycleVariableName;
            // The flag-clearing branch exists only when the loop's end is a split, because only
            // then is there an indexed loop-back flow to attach it to.
            if (faLoop.End is FASplit)
            {
                // The child is created for the split's outgoing flow at LoopIndex, which is the
                // loop-back branch, and is guarded by the negated flag.
                XLANGSElement elementIf = XlangsElement.CreateConditionalChild(
                    (FAObject)((FASplit)faLoop.End).NextFlow[faLoop.LoopIndex], "!" + firstCycleVariableName,
                    XlangsDocument.GetDerivedGuid(loopSequenceFlow), XlangsDocument.GetDerivedGuid(loopSequenceFlow),
                    XlangsDocument.GetDerivedGuid(loopSequenceFlow)
                    );
                // The second child node of the created conditional element is taken as the
                // container that receives the branch statements.
                XLANGSElement sequenceElement = (XLANGSElement)elementIf.ChildNodes[1];
                // The new assignment is appended, so it follows anything already in that
                // container.
                XLANGSElement secondAssignmentElement = (XLANGSElement)sequenceElement.AppendChild(new XLANGSElement("VariableAssignment",
                    XlangsDocument.GetDerivedGuid(loopSequenceFlow), XlangsDocument));
                // This clears the flag, so later iterations depend on the original loop condition
                // alone.
                new VariableAssignmentUpdater(secondAssignmentElement).Update(firstCycleVariableName, "false");
            }

            // Copy logic.
            if (faLoop.Start is FAMerge)
            {
                // For a merge start, the element that follows the merge becomes a child of the
                // loop.
                XlangsElement.CreateChild(((FAMerge)faLoop.Start).Next);
            }
        }
    }
}
