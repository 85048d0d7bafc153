/*
 * Turns flow-analysis structures (sequences, loops and branches) into BPEL activities. The public
 * structure overload of Make checks the structure's runtime type and hands it to one of three
 * specialised overloads. Sequences are merged into a parent sequence, or collapsed when they have
 * zero or one child. Branches are typed from the flow object at their start split, and loops from
 * the kinds of their start and end nodes. Structured activities that end up with no child
 * activities are discarded as null, and callers reach the single shared factory through Instance.
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Common;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core.StructureActivity
{

    #region StructureActivityFactory

    #region Class StructureActivityFactory

    /// <summary>
    /// Sealed, with a private constructor, so the only instance is the one handed out by Instance.
    /// </summary>
    public sealed class StructureActivityFactory
    {

        #region Fields

        /// <summary>
        /// Created on the first read of Instance and reused on every later read.
        /// </summary>
        private static StructureActivityFactory instance;

        /// <summary>
        /// Switch is never named in Make's switch; it reaches BPELSwitch through the default case.
        /// </summary>
        private enum BranchType { Flow, FlowOR, Pick, Switch };
        /// <summary>
        /// Infinite is likewise produced through the default case of the loop switch.
        /// </summary>
        private enum LoopType { While, Until, Mix, Infinite };

        #endregion

        #region Constructors (1)

        private StructureActivityFactory()
        {
        }

        #endregion

        #region Methods (7)

        // Public Methods (2) 

        public BPELActivity Make(BPELElement parent, FAStructure faStructure, BPELDocument document)
        {
            // Stays null when faStructure is not a sequence, loop or branch, so such structures
            // yield no activity.
            BPELActivity bpelActivity = null;

            if (faStructure is FASequence)
            {
                bpelActivity = Make(parent, (FASequence)faStructure, document);
            }
            else if (faStructure is FALoop)
            {
                bpelActivity = Make((FALoop)faStructure, document);
            }
            else if (faStructure is FABranch)
            {
                bpelActivity = Make((FABranch)faStructure, document);
            }

            // A structured activity with no child activities is dropped, so an empty loop or
            // branch body produces nothing instead of an empty BPEL element.
            if (bpelActivity is BPELStructureActivity &&
                !((BPELStructureActivity)bpelActivity).HasChildActivities())
            {
                bpelActivity = null;
            }

            return bpelActivity;
        }

        public BPELActivity Make(BPELElement parent, FASequence faSequence, BPELDocument document)
        {
            // Appending to an existing parent sequence avoids nesting one sequence inside another;
            // null tells the caller there is nothing further to add.
            if (parent is BPELSequence)
            {
                ((BPELSequence)parent).AddChildren(faSequence.GetChildren());
                return null;
            }
            else
            {
                BPELSequence bpelSequence = new BPELSequence(faSequence, document);
                // For example, a sequence holding one child returns that child unwrapped, and a
                // sequence holding three children is returned as is.
                switch (bpelSequence.ChildNodes.Count)
                {
                    case 0: return null;
                    case 1: return (BPELActivity)bpelSequence.ChildNodes[0];
                    default: return bpelSequence;
                }
            }
        }

        private BPELActivity Make(FABranch faBranch, BPELDocument document)
        {
			// Seed for the GUIDs of the assignment handling and completion switch below; falls
			// back to the process id when the branch has no start split object.
			string derivedGuid;
			if (faBranch.GetStartSplitBPMNFlowObject() != null)
			{
				derivedGuid = faBranch.GetStartSplitBPMNFlowObject().GetExternalId();
			}
			else
			{
				derivedGuid = document.ProcessPmId;
			}
			BPELBranch bpelBranch;
            // A null start object is classified as Flow.
            switch (GetBranchType(faBranch.GetStartSplitBPMNFlowObject()))
            {
                case BranchType.Flow: bpelBranch = new BPELFlow(faBranch, document); break;
                case BranchType.FlowOR: bpelBranch = new BPELFlowOR(faBranch, document); break;
                case BranchType.Pick: bpelBranch = new BPELPick(faBranch, document); break;
				default: bpelBranch = new BPELSwitch(faBranch, document); break;
            }

            BPELActivity bpelActivity;
            // Only flows are collapsed; a switch or pick with a single case keeps its wrapper.
            if (bpelBranch is BPELFlow && bpelBranch.ChildNodes.Count == 0)
            {
                bpelActivity = null;
            }
            else if (bpelBranch is BPELFlow && bpelBranch.ChildNodes.Count == 1)
            {
                bpelActivity = (BPELActivity)bpelBranch.ChildNodes[0];
            }
            else
            {
                bpelActivity = bpelBranch;
            }

			// A pick that creates the process instance receives the process-level Assignments; the
			// ref argument lets AssignmentsHandling replace bpelActivity.
			if(bpelBranch is BPELPick && 
				bpelBranch.GetAttribute("createInstance").Equals("yes"))
			{
				ActivityFactory.Instance.AssignmentsHandling(ref bpelActivity,
					document.GetDerivedGuid(derivedGuid),
					document.BpelProcess.FaProcess.Process.GetAttributeByName("Assignments"),
					true, false, true, document);
			}

			// When the branch tracks completion in a variable, the result is wrapped in a switch
			// whose single case uses that variable's data as its condition.
			if (bpelBranch.CompletionTrackingVarName != null)
			{
				BPELSwitch bpelSwitch =
				    new BPELSwitch(document.GetDerivedGuid(derivedGuid), "", document);
				bpelSwitch.AddCase(document.GetDerivedGuid(derivedGuid),
					bpelActivity, BPELUtil.Instance.GetVariableData(bpelBranch.CompletionTrackingVarName));
				return bpelSwitch;
			}
			else
			{
				return bpelActivity;
			}
        }

        /// <summary>
        /// XOR data gateways map to Switch, XOR event gateways to Pick and OR gateways to FlowOR;
        /// other gateways and null stay Flow. An activity with any conditional outgoing sequence
        /// flow becomes FlowOR.
        /// </summary>
        private BranchType GetBranchType(BPMNFlowObject flowObject)
        {
            BranchType branchType = BranchType.Flow;
            if (flowObject != null)
            {
                if (flowObject is BPMNGateway)
                {
                    BPMNGateway gateway = (BPMNGateway)flowObject;

                    if (gateway.IsXORDataGateway())
                    {
                        branchType = BranchType.Switch;
                    }
                    else if (gateway.IsXOREventGateway())
                    {
                        branchType = BranchType.Pick;
                    }
                    else if (gateway.IsORGateway())
                    {
                        branchType = BranchType.FlowOR;
                    }
                }
                else if (flowObject is BPMNActivity)
                {
                    foreach (BPMNSequenceFlow bpmnSequenceFlow in flowObject.GetOutgoingSequenceFlows())
                    {
                        if (!bpmnSequenceFlow.IsConditionTypeNone())
                        {
                            branchType = BranchType.FlowOR;
                            break;
                        }
                    }
                }
            }

            return branchType;
        }


        private BPELActivity Make(FALoop faLoop, BPELDocument document)
        {
            BPELLoop bpelLoop;
            switch (GetLoopType(faLoop))
            {
                case LoopType.While: bpelLoop = new BPELWhile(faLoop, document); break;
                case LoopType.Until: bpelLoop = new BPELUntil(faLoop, document); break;
                case LoopType.Mix: bpelLoop = new BPELLoopMix(faLoop, document); break;
                default: bpelLoop = new BPELLoopInfinite(faLoop, document); break;
            }

            return bpelLoop;
        }


        private LoopType GetLoopType(FALoop faLoop)
        {
            LoopType loopType = LoopType.While;
            // A merge at the start and a split at the end form a standard loop. When both wrap the
            // same gateway and it carries no assignments, the loop is While.
            if (faLoop.Start is FAMerge && faLoop.End is FASplit)
            {
                FAMerge merge = (FAMerge)faLoop.Start;
                FASplit split = (FASplit)faLoop.End;

                if ((merge.GetBPMNFlowObject() == split.GetBPMNFlowObject()) &&
                    (merge.GetBPMNFlowObject() is BPMNGateway) &&
                    !BPELUtil.Instance.HasAssignements(merge.GetBPMNFlowObject()))
                {
                    loopType = LoopType.While;
                }
                else if (split.NextFlow[faLoop.LoopIndex] == (object)merge)
                {
                    // When the split's outgoing flow at LoopIndex leads straight back to the
                    // merge, the test comes after the body, so the loop is Until.
                    loopType = LoopType.Until;
                }
                else
                {
                    loopType = LoopType.Mix;
                }
            }
            else if (faLoop.Start is FAMerge && faLoop.Next is FAEnd)
            {
                loopType = LoopType.Infinite;
            }
            return loopType;
        }

        #endregion

        #region Properties (1)

        /// <summary>
        /// Lazily creates the shared factory on first access.
        /// </summary>
        public static StructureActivityFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new StructureActivityFactory();
                }
                return instance;
            }
        }

        #endregion
    }

    #endregion

    #endregion

}
