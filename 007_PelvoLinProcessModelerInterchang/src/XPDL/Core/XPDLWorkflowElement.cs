/*
 * Fills an XPDL workflow (a process or an activity set) with activities and transitions from a
 * BPMN element collection, and converts such a workflow back into BPMN. On export it clones itself
 * before any change and passes that clone down as the earlier state. It builds a fresh flow graph
 * and updates transitions before activities. With Carnot support on, it also handles multiple
 * start elements and rewrites OR splits. Each OR path gets a pair of XOR routing activities joined
 * by an otherwise link, so the path can be bypassed. On import it converts activities and
 * transitions, then replaces plain dead-end objects with start or end events.
 */
using System.Collections.Generic;
using System.Collections;

using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
	/// <summary>
	/// An XPDL element holding the activities and transitions of a workflow.
	/// </summary>
	public class XPDLWorkflowElement: XPDLElement
	{
		/// <summary>
		/// Set on each UpdateWorkflow call and null until the first one.
		/// </summary>
		private IBPMNGraphicalElementsCollection bpmnGraphicalElementsCollection;

		public XPDLWorkflowElement(string xpdlElementName, XPDLDocument document, bool isLoading)
			: base(xpdlElementName, document, isLoading)
		{
		}

		/// <summary>
		/// Updates the XPDLWorkflowElement based on the given BPMN process.
		/// </summary>
		/// <param name="bpmnProcess">The BPMN process.</param>
		public void UpdateWorkflow(BPMNProcess bpmnProcess)
		{
			// The process's own external id is used as the id for the multiple-start handling.
			UpdateWorkflow(bpmnProcess, bpmnProcess.GetExternalId());
		}

		/// <summary>
		/// Updates the XPDLWorkflowElement based on the given BPMN subprocess.
		/// </summary>
		/// <param name="bpmnSubProcess">The BPMN subprocess.</param>
		public void UpdateWorkflow(BPMNSubProcess bpmnSubProcess)
		{
			UpdateWorkflow(bpmnSubProcess, bpmnSubProcess.GetExternalId());
		}

		private void UpdateWorkflow(IBPMNGraphicalElementsCollection bpmnGraphicalElementsCollection, string multipleStartElementId)
		{
			this.bpmnGraphicalElementsCollection = bpmnGraphicalElementsCollection;

			// Cloned before Transitions and Activities change, so it holds the prior state that
			// the update calls receive.
			XPDLWorkflowElement importWorkflowElement = (XPDLWorkflowElement)this.Clone();

			FlowAnalyser flowAnalyser = new FlowAnalyser();

			FAStart faStart = flowAnalyser.CreateFAFlow(bpmnGraphicalElementsCollection);

			// Transitions are made first and handed to the activity update; the second
			// MakeOrGetTransitions call returns the same child.
			MakeOrGetTransitions().Update(bpmnGraphicalElementsCollection, importWorkflowElement);
			MakeOrGetActivities().Update(faStart, importWorkflowElement, MakeOrGetTransitions());

			if (XpdlDocument.CarnotSupport)
			{
				// CreateFAFlow may yield null, and then only the OR remapping runs.
				if (faStart != null && faStart.HasMultipleStartElements)
				{
					Activities.UpdateForMultipleStartElement(faStart, multipleStartElementId, importWorkflowElement);
					Transitions.UpdateForMultipleStartElement(faStart, multipleStartElementId, importWorkflowElement);
				}
				// Runs after activities and transitions exist, since RemapOR looks both up by
				// external id.
				RemapORs(bpmnGraphicalElementsCollection, importWorkflowElement);
			}
		}

		public XPDLActivities Activities
		{
			get { return (XPDLActivities)GetChildElement("Activities"); }
		}

		public XPDLTransitions Transitions
		{
			get { return (XPDLTransitions)GetChildElement("Transitions"); }
		}

		/// <summary>
		/// The BPMN graphical element collection.
		/// </summary>
		public IBPMNGraphicalElementsCollection BpmnGraphicalElementsCollection
		{
			get { return bpmnGraphicalElementsCollection; }
		}

		public XPDLActivities MakeOrGetActivities()
		{
			if (HasChildElement("Activities"))
				return (XPDLActivities)GetChildElement("Activities");

			// InsertChildOrdered places the new child by ChildNameOrder; an activity set, for
			// example, puts Activities before Transitions.
			return (XPDLActivities)InsertChildOrdered(new XPDLActivities(XpdlDocument, false));
		}

		public XPDLTransitions MakeOrGetTransitions()
		{
			if (HasChildElement("Transitions"))
				return (XPDLTransitions)GetChildElement("Transitions");

			return (XPDLTransitions)InsertChildOrdered(new XPDLTransitions(XpdlDocument, false));
		}

		private void RemapORs(IBPMNGraphicalElementsCollection bpmnGraphicalElementsCollection, XPDLWorkflowElement importWorkflowElement)
		{
			foreach (BPMNElement orSplit in bpmnGraphicalElementsCollection.GetGraphicalElements())
			{
				if (IsOrSplit(orSplit))
				{
					// The registry comes from the document's own flow analysis, not from the local
					// FlowAnalyser; a split with no registry is left as is.
					FARegistry registry = XpdlDocument.GetFlowAnalyserRegistry(orSplit);
					if (registry != null)
						RemapOR(registry.GetSplittingBranch((BPMNFlowObject)orSplit), importWorkflowElement);
				}
			}
		}

		private void RemapOR(FABranch faORBranch, XPDLWorkflowElement importWorkflowElement)
		{
			// Only a branch with both a split object and a merge object is rewritten.
			if (faORBranch == null || faORBranch.GetStartSplitBPMNFlowObject() == null || faORBranch.GetEndMergeBPMNFlowObject() == null)
				return;

			XPDLActivity xpdlORSplit = Activities.GetChildActivity(faORBranch.GetStartSplitBPMNFlowObject().GetExternalId());
			XPDLActivity xpdlORJoin = Activities.GetChildActivity(faORBranch.GetEndMergeBPMNFlowObject().GetExternalId());

			if (xpdlORSplit == null || xpdlORJoin == null)
				return;

			string baseName = faORBranch.GetStartSplitBPMNFlowObject().DisplayText;

			int number = 0;
			string defaultCondition = CreateORDefaultCondition(faORBranch.GetStartSplitBPMNFlowObject());

			// Each outgoing path gets its own base name: a split shown as "Check" gives Check0,
			// Check1, and so on.
			foreach (FAObject faORChild in ((FASplit)faORBranch.Start).Next)
			{
				RemapSingleOrPath(xpdlORSplit, xpdlORJoin, baseName + number, defaultCondition,
					GetStartFlow(faORChild.GetStartObject()),
					GetEndFlow(faORChild.GetEndObject()),
					importWorkflowElement);
				++number;
			}
		}

		/// <summary>
		/// Gives the only incoming flow of the path's first object, or null if it has none or
		/// several; RemapSingleOrPath then skips that path.
		/// </summary>
		private BPMNSequenceFlow GetStartFlow(FAObject faStartObject)
		{
			if (faStartObject is FAFlowObject)
			{
				BPMNFlowObject bpmnFlowObject = ((FAFlowObject)faStartObject).GetBPMNFlowObject();
				if (bpmnFlowObject != null && bpmnFlowObject.CountIncomingSequenceFlows() == 1)
				{
					foreach (BPMNSequenceFlow flow in bpmnFlowObject.GetIncomingSequenceFlows())
						return flow;
				}
			}
			return null;
		}

		/// <summary>
		/// Same rule for the path's last object and its single outgoing flow.
		/// </summary>
		private BPMNSequenceFlow GetEndFlow(FAObject faEndObject)
		{
			if (faEndObject is FAFlowObject)
			{
				BPMNFlowObject bpmnFlowObject = ((FAFlowObject)faEndObject).GetBPMNFlowObject();
				if (bpmnFlowObject != null && bpmnFlowObject.CountOutgoingSequenceFlows() == 1)
				{
					foreach (BPMNSequenceFlow flow in bpmnFlowObject.GetOutgoingSequenceFlows())
						return flow;
				}
			}
			return null;
		}

		/// <summary>
		/// Builds the condition that holds when none of the expression flows holds: conditions a
		/// and b give "!(a OR b)", and with no expression flow the result is "true".
		/// </summary>
		private string CreateORDefaultCondition(BPMNFlowObject bpmnFlowObject)
		{
			string result = null;

			foreach (BPMNSequenceFlow flow in bpmnFlowObject.GetOutgoingSequenceFlows())
			{
				if (flow.IsConditionTypeExpression())
				{
					if (result == null)
						result = "!(";
					else
						result += " OR ";

					result += SupportingTypeUtil.Instance.GetExpressionBody(flow.GetAttributeByName("ConditionExpression"));
				}
			}

			return (result == null) ? "true" : (result + ")");
		}

		/// <summary>
		/// Rewrites one path as: split, first XOR activity, then either the original path or an
		/// otherwise link, second XOR activity, join. New ids extend the original flow ids with
		/// indices 0 to 4.
		/// </summary>
		private void RemapSingleOrPath(XPDLActivity xpdlORSplit, XPDLActivity xpdlORJoin, string baseName, string defaultCondition,
			BPMNSequenceFlow origStartFlow, BPMNSequenceFlow origEndFlow,
			XPDLWorkflowElement importWorkflowElement)
		{
			if (origStartFlow == null || origEndFlow == null)
				return;

			string origStartFlowId = origStartFlow.GetExternalId();
			string origEndFlowId = origEndFlow.GetExternalId();

			int numberId = 0;

			XPDLTransition origStartFlowTransition = Transitions.GetChildTransition(origStartFlow.GetExternalId());
			XPDLTransition origEndFlowTransition = Transitions.GetChildTransition(origEndFlow.GetExternalId());

			// Create first activity for OR
			List<XPDLActivity> listOneActivity = Activities.MakeOrGetChildActivities(XmlElementWrapper.MakeIndexedId(origStartFlowId, numberId), XmlElementWrapper.MakeIndexedName(baseName, numberId), importWorkflowElement);
			XPDLActivity xpdlOneActivity = listOneActivity[listOneActivity.Count - 1];

			// This activity chooses by XOR between the original start transition and the otherwise
			// link added below.
			xpdlOneActivity.MakeOrGetTransitionRestrictions().UpdateSplit("XOR");
			++numberId;

			// Create second activity for OR
			List<XPDLActivity> listTwoActivity = Activities.MakeOrGetChildActivities(XmlElementWrapper.MakeIndexedId(origEndFlowId, numberId), XmlElementWrapper.MakeIndexedName(baseName, numberId), importWorkflowElement);
			XPDLActivity xpdlTwoActivity = listTwoActivity[0];
			// The joining activity takes whichever of the path's end transition and the otherwise
			// link arrives.
			xpdlTwoActivity.MakeOrGetTransitionRestrictions().UpdateJoin("XOR");
			++numberId;

			// Create Transition from first to second activity
			XPDLTransition fromOneToTwoTransition = Transitions.MakeOrGetChildTransition(XmlElementWrapper.MakeIndexedId(origStartFlowId, numberId), importWorkflowElement);
			fromOneToTwoTransition.Update(XmlElementWrapper.MakeIndexedName(baseName, numberId), xpdlOneActivity.Id, xpdlTwoActivity.Id);
			// The otherwise link is the route taken when the path's own condition does not hold.
			fromOneToTwoTransition.MakeOrGetCondition().Update(XPDLCondition.ConditionType.OTHERWISE, null);
			++numberId;

			// Let the original start transition leave from the first activity
			origStartFlowTransition.From = xpdlOneActivity.Id;
			xpdlOneActivity.MakeOrGetTransitionRestrictions().Split.AddId(origStartFlowTransition.Id);
			xpdlOneActivity.MakeOrGetTransitionRestrictions().Split.AddId(fromOneToTwoTransition.Id);

			// Let the original end transition lead to the second activity
			origEndFlowTransition.To = xpdlTwoActivity.Id;

			// Create Transition from the OR split to the first member
			XPDLTransition fromSplitToOneTransition = Transitions.MakeOrGetChildTransition(XmlElementWrapper.MakeIndexedId(origStartFlowId, numberId), importWorkflowElement);
			fromSplitToOneTransition.Update(XmlElementWrapper.MakeIndexedName(baseName, numberId), xpdlORSplit.Id, xpdlOneActivity.Id);
			++numberId;

			// Create Transition from the second member to the OR join
			XPDLTransition fromTwoToJoinTransition = Transitions.MakeOrGetChildTransition(XmlElementWrapper.MakeIndexedId(origEndFlowId, numberId), importWorkflowElement);
			fromTwoToJoinTransition.Update(XmlElementWrapper.MakeIndexedName(baseName, numberId), xpdlTwoActivity.Id, xpdlORJoin.Id);
			++numberId;

			// Replace the the outgoing transition from the split to the transition from the split to the first activity
			xpdlORSplit.MakeOrGetTransitionRestrictions().Split.ReplaceId(origStartFlowTransition.Id, fromSplitToOneTransition.Id);

			// A default flow has no expression of its own, so it gets the negated condition of its
			// sibling flows.
			if (origStartFlow.IsConditionTypeDefault())
				origStartFlowTransition.MakeOrGetCondition().Update(XPDLCondition.ConditionType.CONDITION, defaultCondition);
		}

		private bool IsOrSplit(BPMNElement bpmnElement)
		{
			// An OR split needs more than one outgoing flow and is either an OR gateway or an
			// activity with at least one conditional outgoing flow.
			if (bpmnElement.CountOutgoingSequenceFlows() > 1)
			{
				if (bpmnElement is BPMNGateway && ((BPMNGateway)bpmnElement).IsORGateway())
					return true;
				if (bpmnElement is BPMNActivity)
				{
					foreach (BPMNSequenceFlow flow in bpmnElement.GetOutgoingSequenceFlows())
					{
						if (!flow.IsConditionTypeNone())
							return true;
					}
				}
			}
			return false;
		}

		public void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, XPDLProcessConvertInfo processConvertInfo)
		{
			// Activities are converted before transitions and receive the transitions element for
			// their own use.
			MakeOrGetActivities().ConvertInto(containingPool, containingSubProcess, MakeOrGetTransitions(), processConvertInfo);
			MakeOrGetTransitions().ConvertInto(containingPool, containingSubProcess, processConvertInfo);

			// The flow objects of this pool and subprocess are collected first, because the loop
			// below removes elements from the model.
			ArrayList suspiciousFlowObjects = new ArrayList();
			foreach (BPMNElement bpmnElement in containingPool.ElementModel.Elements)
			{
				if (bpmnElement is BPMNFlowObject &&
					bpmnElement.GetContainingSubProcess() == containingSubProcess &&
					((BPMNFlowObject)bpmnElement).GetPool() == containingPool)
				{
					suspiciousFlowObjects.Add(bpmnElement);
				}
			}

			foreach (BPMNFlowObject flowObject in suspiciousFlowObjects)
			{
				bool hasAddedStartEvent = false;
				bool hasAddedEndEvent = false;

				// A gateway with no outgoing flow becomes an end event. A None task becomes an end
				// event with no outgoing flow, otherwise a start event with no incoming flow; a
				// task with neither counts as an end.
				if (flowObject is BPMNGateway && flowObject.CountOutgoingSequenceFlows() == 0)
				{
					hasAddedEndEvent = true;
				}
				else
				{
					if (flowObject is BPMNTask && ((BPMNTask)flowObject).GetTaskType() == "None")
					{
						if (flowObject.CountOutgoingSequenceFlows() == 0)
						{
							hasAddedEndEvent = true;
						}
						else if (flowObject.CountIncomingSequenceFlows() == 0)
						{
							hasAddedStartEvent = true;
						}
					}
				}

				if (hasAddedStartEvent || hasAddedEndEvent)
				{
					XPDLActivity registeredActivity = processConvertInfo.GetRegisteredActivity(flowObject);
					// An object with no registered activity is kept unchanged.
					if (registeredActivity != null)
					{
						BPMNFlowObject addedEvent;
						if (hasAddedStartEvent)
						{
							addedEvent = BPMNElementFactory.GetInstance().CreateStartEvent();
							// Outgoing flows move to the new start event; in the end case, the
							// incoming flows move to the new end event.
							foreach (BPMNSequenceFlow flow in flowObject.GetOutgoingSequenceFlows())
								flow.SetSource(addedEvent);
						}
						else
						{
							addedEvent = BPMNElementFactory.GetInstance().CreateEndEvent();
							foreach (BPMNSequenceFlow flow in flowObject.GetIncomingSequenceFlows())
								flow.SetTarget(addedEvent);
						}

						XPDLUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, addedEvent, registeredActivity);
						processConvertInfo.RegisterSourceAndTargetActivity(registeredActivity, addedEvent);

						// The object is removed only after the new event is registered against the
						// same activity.
						flowObject.ElementModel.RemoveElement(flowObject);
					}
				}
			}
		}
	};
}
