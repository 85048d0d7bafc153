/*
 * Translates an inclusive (OR) split into a BPEL sequence. The sequence holds an assign setting a
 * boolean DefaultRequired_<gateway id> variable to true, then a flow with one switch per
 * conditional outgoing sequence flow, and then, if there is a default flow, a switch that runs the
 * default branch only while the variable is still true. Each conditional case that fires sets the
 * variable to false. Example: with two conditional flows and one default, if neither condition
 * holds, both switches take their empty otherwise, the variable stays true and the default
 * activity runs.
 */
using System;
using System.Collections;

using PelvoLin.ProcessModeler.Core;

using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

using PelvoLin.ProcessModeler.Interchange.BPEL.Core.BasicActivity;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.GeneralActivity;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core.StructureActivity
{
	/// <summary>
	/// Description of OrGateway.
	/// </summary>
	public class BPELFlowOR : BPELBranch
	{
		public BPELFlowOR(FABranch faBranch, BPELDocument document) :
			base("sequence", null, faBranch, document)
		{
			CreateChildren();
		}

		private void CreateChildren()
		{
			ArrayList faBranches = faBranch.GetChildren();

			//In case that a gateway has more outgoing SequenceFlows than
			//analysed branches the gateway analysis is yet not completed.
			//Its elements are not transformed
			FASplit faSplit = faBranch.GetSplit();

			// When there is no split, no flow object, or more outgoing flows than analysed
			// branches, the sequence is left empty.
			if ((faSplit == null) || (flowObject == null) ||
				(flowObject.CountOutgoingSequenceFlows() > faBranches.Count))
			{
				return;
			}

			HandleErrorFlow(faSplit);

			string defaultRequiredVarName = "DefaultRequired_" +
				flowObject.GetExternalId();

			// AddVariable skips a name that is already declared, so converting the same gateway
			// again adds no second declaration.
			BpelProcess.MakeOrGetVariables().AddVariable(new BPELVariable(
				defaultRequiredVarName, null, "xsd:boolean", null, BpelDocument));
			this.AppendChild(new BPELAssign(BpelDocument.GetDerivedGuid(flowObject),
				defaultRequiredVarName, "true()", defaultRequiredVarName, BpelDocument));

			BPELFlow orBehaviourFlowElement = new BPELFlow(
				BpelDocument.GetDerivedGuid(flowObject), faBranch.ExportName(true),
				BpelDocument);
			this.AppendChild(orBehaviourFlowElement);

			BPELSwitch orDefaultSwitchElement = null;

			// Indexes faBranches in the same order in which the outgoing sequence flows are
			// enumerated.
			int branchNumber = 0;
			BPELActivity bpelActivity;
			foreach (BPMNSequenceFlow bpmnSequenceFlow in
				flowObject.GetOutgoingSequenceFlows())
			{
				bpelActivity = null;
				if (!IsEmptyFlow(faBranches, branchNumber))
				{
					bpelActivity = ActivityFactory.Instance.Make(this,
						(FAObject)faBranches[branchNumber], BpelDocument);
				}
				// An empty placeholder is used when the branch is empty or the factory returns
				// null, so every case holds an activity.
				if (bpelActivity == null)
				{
					bpelActivity = new BPELEmpty(
						BpelDocument.GetDerivedGuid(bpmnSequenceFlow), BpelDocument);
				}
				GateAssignmentsHandling(ref bpelActivity, flowObject, bpmnSequenceFlow);

				if (bpmnSequenceFlow.IsConditionTypeExpression())
				{
					BPELSwitch switchElement = new BPELSwitch(
						BpelDocument.GetDerivedGuid(flowObject), "", BpelDocument);

					orBehaviourFlowElement.AppendChild(switchElement);

					BPELSequence sequenceBranch = new BPELSequence(
						BpelDocument.GetDerivedGuid(flowObject), BpelDocument);
					switchElement.AddCase(bpmnSequenceFlow.GetExternalId(),
						sequenceBranch, BPELUtil.Instance.GetExpressionOrTrue(
							bpmnSequenceFlow));

					sequenceBranch.AppendChild(bpelActivity);
					sequenceBranch.AppendChild(new BPELAssign(
						BpelDocument.GetDerivedGuid(flowObject),
						defaultRequiredVarName, "false()", defaultRequiredVarName,
						BpelDocument));

					switchElement.AddOtherwise(
						BpelDocument.GetDerivedGuid(flowObject), new BPELEmpty(
							BpelDocument.GetDerivedGuid(flowObject), BpelDocument));
				}
				else if (bpmnSequenceFlow.IsConditionTypeDefault())
				{
					orDefaultSwitchElement = new BPELSwitch(
						BpelDocument.GetDerivedGuid(flowObject), "", BpelDocument);
					orDefaultSwitchElement.AddCase(
						BpelDocument.GetDerivedGuid(flowObject), bpelActivity,
						BPELUtil.Instance.GetVariableData(defaultRequiredVarName));
					orDefaultSwitchElement.AddOtherwise(
						BpelDocument.GetDerivedGuid(flowObject), new BPELEmpty(
							BpelDocument.GetDerivedGuid(flowObject), BpelDocument));
				}

				branchNumber++;
			}

			// Placed after the flow, so the default switch reads the variable only once all
			// conditional branches in the flow have completed.
			if (orDefaultSwitchElement != null)
			{
				this.AppendChild(orDefaultSwitchElement);
			}
		}
	}
}
