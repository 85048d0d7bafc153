using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.GeneralActivity;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core.StructureActivity
{
	/// <summary>
	///  represents a element <Until>.
	/// </summary>
	public class BPELUntil : BPELLoop
	{
		// always: first cycle control
		public BPELUntil(FALoop faLoop, BPELDocument document) : base("sequence", document.GetDerivedGuid(faLoop.GetLoopSequenceFlow()), null, faLoop, document)
		{
			// 1. init pseudo loop variable
			BPMNSequenceFlow loopSequenceFlow = faLoop.GetLoopSequenceFlow();
			string loopVariable = "LoopFirstCycle_" + loopSequenceFlow.GetExternalId();

			// add variable
			BpelProcess.MakeOrGetVariables().AddVariable(new BPELVariable(loopVariable, null, "xsd:boolean", null, document));
			this.AppendChild(new BPELAssign(document.GetDerivedGuid(loopSequenceFlow), loopVariable, "true()", loopVariable, document));

			// 2. create while condition (interpret and glue structure)
			string whileCondition = "("+GetLoopCondition()+") or "+BPELUtil.Instance.GetVariableData(loopVariable);
			
			// 3. create while activity
			BPELWhile bpelWhile = new BPELWhile(loopSequenceFlow.GetExternalId(), faLoop.ExportName(true), whileCondition, document);
			this.AppendChild(bpelWhile);
			
			// 4. loop sequence while condition should be true
			BPELSequence bpelWhileSequence = new BPELSequence(document.GetDerivedGuid(loopSequenceFlow), document);
			bpelWhile.AppendChild(bpelWhileSequence);

			// The body is generated from the node after the merge only when the loop starts at a
			// merge. Otherwise only the flag reset is emitted.
			if (faLoop.Start is FAMerge)
			{
				bpelWhileSequence.CreateChild(((FAMerge)faLoop.Start).Next);
			}

			// 5. let loop variable false for subsequent cycles
			bpelWhileSequence.AppendChild(new BPELAssign(document.GetDerivedGuid(loopSequenceFlow), loopVariable, "false()", loopVariable, document));
		}
	}
}
