/*
 * Turns flow-analysis structures (sequences, loops and branches) into XLANGS elements under a
 * given parent element. The public Make checks the runtime type of the structure and passes it to
 * a typed overload. The branch and loop overloads first classify the structure. They then create a
 * child element with a derived or external id and hand it to a matching updater, which fills in
 * its content. Sequences skip the wrapper element and are written straight into the parent. One
 * lazily created instance is shared through Instance.
 */
using System;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Structure
{
    public sealed class StructureFactory
    {
        // singleton instance
        private static StructureFactory instance;

        /// <summary>
        /// Private, so the only instance is the one handed out by Instance.
        /// </summary>
        private StructureFactory()
        {
        }

        /// <summary>
        /// Make XLANGS structure and add to the parent. Call the corresponding 
        /// "make" method based on the structure given.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="faStructure"></param>
        public void Make(XLANGSElement parent, FAStructure faStructure)
        {
            // The checks run in this order, and a structure that is none of the three types is
            // ignored without error. The casts pick the typed overload; the loop and branch
            // overloads are private, so outside callers reach them only through this method.
            if (faStructure is FASequence)
            {
                Make(parent, (FASequence)faStructure);
            }
            else if (faStructure is FALoop)
            {
                Make(parent, (FALoop)faStructure);
            }
            else if (faStructure is FABranch)
            {
                Make(parent, (FABranch)faStructure);
            }
        }

        /// <summary>
        /// Make XLANGS Sequence structure
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="faSequence"></param>
        public void Make(XLANGSElement parent, FASequence faSequence)
        {
            // No wrapper element is created here; SequenceUpdater writes the sequence's content
            // under the parent itself.
            new SequenceUpdater(parent).Update(faSequence);
        }

        private void Make(XLANGSElement parent, FABranch faBranch)
        {
            // The id is derived from the branch's starting split flow object when there is one;
            // otherwise it falls back to a guid derived from the process oid.
            string derivedId = null;
            if (faBranch.GetStartSplitBPMNFlowObject() != null)
            {
                derivedId = parent.XlangsDocument.GetDerivedGuid(faBranch.GetStartSplitBPMNFlowObject());
            }
            else
            {
                derivedId = parent.XlangsDocument.GetDerivedGuid(parent.XlangsDocument.ProcessOid);
            }

            XLANGSElement childElement;

            // A null start split object makes GetBranchType return Flow, so such a branch becomes
            // a Parallel element.
            switch (GetBranchType(faBranch.GetStartSplitBPMNFlowObject()))
            {
                case BranchType.Flow:
                    // A non-null completion-tracking condition changes placement. The Parallel
                    // element is not appended directly; it is passed to CreateConditionalChild
                    // together with the condition and the split object's external id.
                    String condition = BranchUpdater.CompletionTracking(faBranch);
                    if (condition != null)
                    {
                        childElement = new XLANGSElement(
                            "Parallel", derivedId, parent.XlangsDocument);
                        parent.CreateConditionalChild(childElement, condition,
                            faBranch.GetStartSplitBPMNFlowObject().GetExternalId());

                        new ParallelUpdater(childElement).Update(faBranch);
                    }
                    else
                    {
                        childElement = (XLANGSElement)parent.AppendChild(new XLANGSElement(
                            "Parallel", derivedId, parent.XlangsDocument));
                        new ParallelUpdater(childElement).Update(faBranch);
                    }
                    break;
                case BranchType.FlowOR:
                    // This case has the same shape as Flow and also produces a "Parallel" element.
                    // Only the updater differs: ParallelORUpdater fills it instead of
                    // ParallelUpdater.
                    String conditionOR = BranchUpdater.CompletionTracking(faBranch);
                    if (conditionOR != null)
                    {
                        childElement = new XLANGSElement(
                            "Parallel", derivedId, parent.XlangsDocument);
                        parent.CreateConditionalChild(childElement, conditionOR,
                            faBranch.GetStartSplitBPMNFlowObject().GetExternalId());

                        new ParallelORUpdater(childElement).Update(faBranch);
                    }
                    else
                    {
                        childElement = (XLANGSElement)parent.AppendChild(new XLANGSElement(
                            "Parallel", derivedId, parent.XlangsDocument));
                        new ParallelORUpdater(childElement).Update(faBranch);
                    }
                    break;
                // Event-based choice becomes a Listen element, with no completion-tracking check.
                case BranchType.Pick:
                    childElement = (XLANGSElement)parent.AppendChild(new XLANGSElement(
                        "Listen", derivedId, parent.XlangsDocument));
                    new ListenUpdater(childElement).Update(faBranch);
                    break;
                // Data-based choice becomes a Decision element, filled by DecisionUpdater.
                case BranchType.Switch:
                    childElement = (XLANGSElement)parent.AppendChild(new XLANGSElement(
                        "Decision", derivedId, parent.XlangsDocument));
                    new DecisionUpdater(childElement).Update(faBranch);
                    break;
            }
        }

        /// <summary>
        /// Get BranchType base on the flowObject given
        /// </summary>
        /// <param name="flowObject"></param>
        /// <returns></returns>
        private BranchType GetBranchType(BPMNFlowObject flowObject)
        {
            // Flow is the default. It covers a null object, gateways that are not XOR-data,
            // XOR-event or OR, activities whose outgoing flows all have no condition, and any
            // other flow object.
            BranchType type = BranchType.Flow;
            if (flowObject != null)
            {
                if (flowObject is BPMNGateway)
                {
                    BPMNGateway gateway = (BPMNGateway)flowObject;
                    if (gateway.IsXORDataGateway())
                    {
                        type = BranchType.Switch;
                    }
                    else if (gateway.IsXOREventGateway())
                    {
                        type = BranchType.Pick;
                    }
                    else if (gateway.IsORGateway())
                    {
                        type = BranchType.FlowOR;
                    }
                }
                else if (flowObject is BPMNActivity)
                {
                    BPMNActivity activity = (BPMNActivity)flowObject;
                    // For example, an activity with two outgoing flows where only the second has a
                    // condition gives FlowOR. The loop stops at the first conditional flow found.
                    foreach (BPMNSequenceFlow sequenceFlow in activity.GetOutgoingSequenceFlows())
                    {
                        if (!sequenceFlow.IsConditionTypeNone())
                        {
                            type = BranchType.FlowOR;
                            break;
                        }
                    }
                }
            }

            return type;
        }

        private void Make(XLANGSElement parent, FALoop faLoop)
        {
            // Every loop kind is emitted as a "While" element keyed by the loop sequence flow's
            // external id. The chosen updater decides how the loop condition is expressed.
            XLANGSElement childElement = (XLANGSElement)parent.AppendChild(new XLANGSElement(
                "While",
                faLoop.GetLoopSequenceFlow().GetExternalId(),
                parent.XlangsDocument));

            switch (GetLoopType(faLoop))
            {
                case LoopType.While:
                    new LoopWhileUpdater(childElement).Update(faLoop);
                    break;
                case LoopType.Until:
                    new LoopUntilUpdater(childElement).Update(faLoop);
                    break;
                case LoopType.Mix:
                    new LoopMixUpdater(childElement).Update(faLoop);
                    break;
                case LoopType.Infinite:
                    new LoopInfiniteUpdater(childElement).Update(faLoop);
                    break;
            }
        }

        private LoopType GetLoopType(FALoop faLoop)
        {
            // While is also the fallback for any start/end shape that neither branch below
            // matches.
            LoopType type = LoopType.While;

            if (faLoop.Start is FAMerge && faLoop.End is FASplit)
            {
                FAMerge faMerge = (FAMerge)faLoop.Start;
                FASplit faSplit = (FASplit)faLoop.End;

                // The loop opens and closes on the same gateway object (a reference comparison),
                // so the condition is tested before the body.
                if (faMerge.GetBPMNFlowObject() == faSplit.GetBPMNFlowObject() &&
                    faMerge.GetBPMNFlowObject() is BPMNGateway)
                {
                    type = LoopType.While;
                }
                // if this condition is true, the loop should be while loop where the condition is false,
                // BPEL does not contain this type of while loop, therefore we assume that loop as until loop
                else if (faSplit.NextFlow[faLoop.LoopIndex] == faMerge)
                {
                    type = LoopType.Until;
                }
                else type = LoopType.Mix;
            }
            else if (faLoop.Start is FAMerge && faLoop.Next is FAEnd)
            {
                type = LoopType.Infinite;
            }
            return type;
        }

        public static StructureFactory Instance
        {
            get
            {
                // Created on first access; the null check and assignment are not locked.
                if (instance == null)
                {
                    instance = new StructureFactory();
                }

                return instance;
            }
        }

        /// <summary>
        /// Used only inside this class to pick the element name and updater for a branch.
        /// </summary>
        private enum BranchType
        {
            Flow, FlowOR, Pick, Switch
        }

        /// <summary>
        /// Used only inside this class to pick the loop updater; every kind shares the "While"
        /// element name.
        /// </summary>
        private enum LoopType
        {
            While, Until, Mix, Infinite
        }
    }
}
