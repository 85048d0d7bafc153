/*
 * Rebuilds the XPDL Activities element from BPMN flow objects. For each flow object it first
 * reuses activities already recorded for its external id. Failing that, it uses clones of
 * activities from an imported workflow element, or that element's activity with the same id, and
 * creates a fresh activity only as a last resort. Imported transitions are appended to the given
 * Transitions element. Once a flow object's activities exist, a split restriction goes on the last
 * one and a join restriction on the first. Further methods add an AND-split activity for multiple
 * start elements, look up or remove activities, and convert them back to BPMN.
 */
#region

using System.Collections.Generic;
using System.Xml;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Interchange.XPDL20;

#endregion

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	/// <summary>
	/// Summary description for XPDLActivities.
	/// </summary>
	public class XPDLActivities : XPDLElement
	{
		public XPDLActivities(XPDLDocument document, bool isLoading)
			: base("Activities", document, isLoading)
		{
		}

		public void Update(
			IBPMNGraphicalElementsCollection bpmnGraphicalElements, XPDLWorkflowElement importWorkflowElement,
			XPDLTransitions xpdlTransitions)
		{
			// Every child is removed first, so each Update fully regenerates the list from the
			// BPMN elements.
			RemoveAll();

			foreach (BPMNElement bpmnElement in bpmnGraphicalElements.GetGraphicalElements())
			{
				// Only flow objects become activities; other graphical elements are skipped.
				if (bpmnElement is BPMNFlowObject)
				{
					List<XPDLActivity> xpdlActivities = ChildActivity((BPMNFlowObject) bpmnElement, importWorkflowElement,
					                                                  xpdlTransitions);

					if (xpdlActivities != null && xpdlActivities.Count > 0)
					{
						// One flow object may map to several activities. With three activities,
						// two incoming and three outgoing flows, the join goes on index 0 and the
						// split on index 2. With a single activity, both go on the same one.
						if (bpmnElement.CountOutgoingSequenceFlows() > 1)
						{
							xpdlActivities[xpdlActivities.Count - 1].MakeOrGetTransitionRestrictions().UpdateSplit(
								(BPMNFlowObject) bpmnElement);
						}
						if (bpmnElement.CountIncomingSequenceFlows() > 1)
						{
							xpdlActivities[0].MakeOrGetTransitionRestrictions().UpdateJoin((BPMNFlowObject) bpmnElement);
						}
					}
				}
			}
		}

		public void UpdateForMultipleStartElement(
			FAStart faStart, string multipleStartElementBaseId, XPDLWorkflowElement importWorkflowElement)
		{
			List<string> factualStartElementIds = new List<string>();

			foreach (BPMNFlowObject bpmnStartElement in faStart.BpmnStartElements)
			{
				// Each real start element id is turned into its indexed form with index 0, the
				// same form used for the base id below.
				factualStartElementIds.Add(XmlElementWrapper.MakeIndexedId(bpmnStartElement.GetExternalId(), 0));
			}

			List<XPDLActivity> xpdlActivities = MakeOrGetChildActivities(
				XmlElementWrapper.MakeIndexedId(multipleStartElementBaseId, 0),
				importWorkflowElement);
			// The list is never empty, because MakeOrGetChildActivities adds a new activity when
			// nothing is imported. An AND split lists every real start element, and
			// ImplementationId keeps the unindexed base id.
			xpdlActivities[0].MakeOrGetTransitionRestrictions().UpdateSplit("AND", factualStartElementIds);
			xpdlActivities[0].ImplementationId = multipleStartElementBaseId;
		}

		public XPDLActivity GetChildActivity(string id)
		{
			return (XPDLActivity) GetChildElementById("Activity", id);
		}

		public XmlNodeList GetActivities()
		{
			return GetChildElements("Activity");
		}

		private List<XPDLActivity> ChildActivity(
			BPMNFlowObject bpmnFlowObject, XPDLWorkflowElement importWorkflowElement, XPDLTransitions xpdlTransitions)
		{
			// A null flow object yields an empty list, so Update adds no split or join for it.
			if (bpmnFlowObject == null)
			{
				return new List<XPDLActivity>();
			}

			List<XPDLActivity> importChildActivities;
			List<XPDLTransition> importChildTransitions;
			GetImplementationElements(bpmnFlowObject.GetExternalId(), out importChildActivities, out importChildTransitions);

			// Activities already recorded for this id are returned as they are, without Update,
			// restriction removal or re-appending.
			if (importChildActivities.Count > 0)
			{
				return importChildActivities;
			}

			ImportChildElements(bpmnFlowObject.GetExternalId(), importWorkflowElement, out importChildActivities,
			                    out importChildTransitions);

			// Falls back to the import element's activities with exactly the external id; these
			// are the nodes themselves, not clones.
			if (importChildActivities.Count == 0 && importWorkflowElement != null)
			{
				foreach (XPDLActivity activity in importWorkflowElement.MakeOrGetActivities())
				{
					if (activity.Id == bpmnFlowObject.GetExternalId())
					{
						importChildActivities.Add(activity);
					}
				}
			}

			if (importChildActivities.Count > 0)
			{
				foreach (XPDLActivity childActivity in importChildActivities)
				{
					if (childActivity.HasChildElement("TransitionRestrictions"))
					{
						// Imported restrictions are cleared so that the caller's UpdateSplit and
						// UpdateJoin rebuild them from the BPMN flows.
						childActivity.TransitionRestrictions.RemoveAll();
					}

					childActivity.Update(bpmnFlowObject);
					AppendChild(childActivity);
				}

				foreach (XPDLTransition childTransition in importChildTransitions)
				{
					// Transitions go to the caller's Transitions element, not into this Activities
					// element.
					xpdlTransitions.AppendChild(childTransition);
				}
			}
			else
			{
				XPDLActivity xpdlActivity = new XPDLActivity(bpmnFlowObject, XpdlDocument);
				AppendChild(xpdlActivity);
				importChildActivities.Add(xpdlActivity);
			}

			return importChildActivities;
		}

		/// <summary>
		/// Works like ChildActivity, but by id alone: activities are not updated from BPMN,
		/// imported transitions are dropped, and a new activity with a null second argument is
		/// created when nothing is imported. The result always has at least one entry.
		/// </summary>
		public List<XPDLActivity> MakeOrGetChildActivities(string id, XPDLWorkflowElement importWorkflowElement)
		{
			List<XPDLActivity> importChildActivities;
			List<XPDLTransition> importChildTransitions;

			ImportChildElements(id, importWorkflowElement, out importChildActivities, out importChildTransitions);

			if (importChildActivities.Count > 0)
			{
				foreach (XPDLActivity childActivity in importChildActivities)
				{
					if (childActivity.HasChildElement("TransitionRestrictions"))
					{
						childActivity.TransitionRestrictions.RemoveAll();
					}

					AppendChild(childActivity);
				}
			}
			else
			{
				importChildActivities.Add((XPDLActivity) AppendChild(new XPDLActivity(id, null, XpdlDocument)));
			}

			return importChildActivities;
		}

		private static void ImportChildElements(
			string externalId, XPDLWorkflowElement importWorkflowElement, out List<XPDLActivity> importChildActivities,
			out List<XPDLTransition> importChildTransitions)
		{
			// Both lists are always created, so callers get empty lists rather than null when
			// there is no import element.
			importChildActivities = new List<XPDLActivity>();
			importChildTransitions = new List<XPDLTransition>();

			if (importWorkflowElement != null)
			{
				List<XPDLActivity> childActivities;
				List<XPDLTransition> childTransitions;
				importWorkflowElement.GetImplementationElements(externalId, out childActivities, out childTransitions);

				foreach (XPDLActivity childActivity in childActivities)
				{
					// Clones are collected, so appending them later leaves the import element's
					// own activities and transitions in place.
					importChildActivities.Add((XPDLActivity) childActivity.Clone());
				}

				foreach (XPDLTransition childTransition in childTransitions)
				{
					importChildTransitions.Add((XPDLTransition) childTransition.Clone());
				}
			}
		}

		public void RemoveActivity(BPMNFlowObject bpmnFlowObject)
		{
			// Removes the child Activity whose id equals the flow object's external id.
			RemoveChildElementById("Activity", bpmnFlowObject.GetExternalId());
		}

		public void ConvertInto(
			BPMNPool containingPool, BPMNSubProcess containingSubProcess, XPDLTransitions xpdlTransitions,
			XPDLProcessConvertInfo processConvertInfo)
		{
			foreach (XPDLActivity xpdlActivity in GetActivities())
			{
				// Each activity converts itself into the given pool or sub-process; a null
				// sub-process means the pool's main flow.
				xpdlActivity.ConvertInto(containingPool, containingSubProcess, xpdlTransitions, processConvertInfo);
			}
		}
	}
}
