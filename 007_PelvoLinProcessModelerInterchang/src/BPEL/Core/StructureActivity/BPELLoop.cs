/*
 * Builds BPEL loop constructs from a flow-analyser loop. BPELLoop holds the FALoop and derives a
 * continue condition from the split that closes it. BPELLoopMix emits a sequence containing a
 * boolean first-cycle variable, an assign that initialises it, and a while whose body first
 * switches on that flag. BPELLoopInfinite emits a while whose condition is always true(). Both
 * subclasses fill the loop body from the object that follows the loop's start merge.
 */
using System.Collections;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.GeneralActivity;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core.StructureActivity
{
	public abstract class BPELLoop : BPELStructureActivity
	{
		/// <summary>
		/// The pmId/name constructor sets this to null, and GetLoopCondition dereferences it, so it
		/// must be set before a condition is derived.
		/// </summary>
		protected FALoop faLoop;
		
		protected BPELLoop(string elementName, BPELDocument document, bool isLoading) 
			: base(elementName, document, isLoading)
		{}

		protected BPELLoop(string elementName, string pmId, string name, BPELDocument document)
			: base(elementName, pmId, name, document)
		{
			this.faLoop = null;
		}

		protected BPELLoop(string elementName, string pmId, string name, FALoop faLoop, BPELDocument document) 
			: base(elementName, pmId, name, document)
		{
			this.faLoop = faLoop;
		}

		/// <summary>
		/// Reading gives null when the attribute is absent. Setting null or an empty string removes
		/// the attribute instead of storing an empty value.
		/// </summary>
		public string ConditionAttr
		{
			get
			{
				if (HasAttribute("condition"))
					return GetAttribute("condition");
				else
					return null;
			}
			set
			{
				if (value != null && value != string.Empty)
					SetAttribute("condition", value);
				else
				{
					if (HasAttribute("condition"))
						RemoveAttribute("condition");
				}

			}
		}

		/// <summary>
		/// Reads the outgoing flows of the split at the loop's end and returns an empty string if
		/// the end is not a split. If the branch at LoopIndex has a condition, that branch's
		/// expression is returned. If it is the default branch, the result negates every other
		/// branch. For example, with branches A, default and C and LoopIndex 1, the result is
		/// "not(A) and not(C)".
		/// </summary>
		protected string GetLoopCondition()
		{
			string condition = string.Empty;
			if (faLoop.End is PelvoLin.ProcessModeler.Core.FlowAnalyser.FASplit)
			{
				IEnumerable outgoingSequenceFlows = ((FASplit)faLoop.End).GetBPMNFlowObject().GetOutgoingSequenceFlows();

				int indexOfLoopCase = faLoop.LoopIndex;
				bool structuralCondition = false;

				// i counts flows in enumeration order, which must match the indexing LoopIndex
				// uses.
				int i = 0;
				foreach(BPMNSequenceFlow outgoingSequenceFlow in outgoingSequenceFlows)
				{
					if (i == indexOfLoopCase)
					{
						// The break happens before any assignment, so condition is still empty
						// when the second pass starts.
						if (outgoingSequenceFlow.IsConditionTypeDefault())
						{
							structuralCondition = true;
                            break;
						}
						else
							condition = BPELUtil.Instance.GetExpressionOrTrue(outgoingSequenceFlow);
						break;
					}
					++i;
				}

				if (structuralCondition)
				{
					i = 0;
					foreach(BPMNSequenceFlow outgoingSequenceFlow in outgoingSequenceFlows)
					{
						if (i != indexOfLoopCase)
						{
							// " and " only goes between terms, never before the first one.
							if (condition != string.Empty) 
								condition += ' ' + "and" + ' ';
							condition += "not" + "(" + BPELUtil.Instance.GetExpressionOrTrue(outgoingSequenceFlow) + ")";
						}
						++i;
					}
				}
			}
			return condition;
		}
	}

	/// <summary>
	/// Loop whose body must run once before its condition is tested.
	/// </summary>
	public class BPELLoopMix : BPELLoop
	{
		public BPELLoopMix(FALoop faLoop, BPELDocument document) 
			: base("sequence", document.GetDerivedGuid(faLoop.GetLoopSequenceFlow()), null, faLoop, document)
		{
			//create first cycle var and init assign
			BPMNSequenceFlow incomingSequenceFlow = faLoop.GetLoopSequenceFlow();
			// The external id of the loop's sequence flow keeps the flag variable's name unique
			// for each loop.
			string firstCycleVarName = "LoopFirstCycle_" + incomingSequenceFlow.GetExternalId ();
			BpelProcess.MakeOrGetVariables().AddVariable (new BPELVariable (firstCycleVarName, null, "xsd:boolean", null, document));
			// The flag starts false before the while.
			AppendChild (new BPELAssign(document.GetDerivedGuid(incomingSequenceFlow), firstCycleVarName, "false()", firstCycleVarName, document));

			// The while continues while the loop condition holds or the flag is still false, so
			// the first pass always runs. For example, condition x>3 gives "(x>3) or not(flag)".
			string condition = "(" + GetLoopCondition() + ") or not(" + BPELUtil.Instance.GetVariableData (firstCycleVarName) + ")";

			//create while
			BPELWhile bpelWhile = new BPELWhile (incomingSequenceFlow.GetExternalId (), faLoop.ExportName(true),condition, document);
			AppendChild(bpelWhile);

			//create sequence with contents of while
			BPELSequence bpelSequenceFirstCycle = new BPELSequence (document.GetDerivedGuid(incomingSequenceFlow), document);
			bpelWhile.AppendChild(bpelSequenceFirstCycle);
		
			// On the first pass the flag is false, so the otherwise branch sets it true. On later
			// passes the case runs the split's loop branch, NextFlow[LoopIndex], before the body
			// below.
			if (faLoop.End is PelvoLin.ProcessModeler.Core.FlowAnalyser.FASplit )
			{
				BPELSwitch bpelSwitch = new BPELSwitch (document.GetDerivedGuid(incomingSequenceFlow), "", document);
				bpelSwitch.AddCase (document.GetDerivedGuid(incomingSequenceFlow), (FAObject)((FASplit)faLoop.End).NextFlow[faLoop.LoopIndex],BPELUtil.Instance.GetVariableData (firstCycleVarName));
				bpelSwitch.AddOtherwise (document.GetDerivedGuid(incomingSequenceFlow), new BPELAssign (document.GetDerivedGuid(incomingSequenceFlow), firstCycleVarName, "true()",firstCycleVarName, document));
				bpelSequenceFirstCycle.AppendChild(bpelSwitch);
			}

			// The body itself starts at the object after the merge that opens the loop.
			if (faLoop.Start is FAMerge)
			{
				bpelSequenceFirstCycle.CreateChild (((FAMerge)faLoop.Start).Next);
			}
		}
	}

	/// <summary>
	/// A while with condition true(), named after the loop; no exit condition is derived.
	/// </summary>
	public class BPELLoopInfinite : BPELLoop
	{
		public BPELLoopInfinite(FALoop faLoop, BPELDocument document) 
			: base("while", faLoop.GetLoopSequenceFlow().GetExternalId (), faLoop.ExportName(true), faLoop, document)
		{
			//create while
			ConditionAttr = "true()";

			if (faLoop.Start is FAMerge)
			{
				CreateChild (((FAMerge)faLoop.Start).Next);
			}
		}
	}

}
