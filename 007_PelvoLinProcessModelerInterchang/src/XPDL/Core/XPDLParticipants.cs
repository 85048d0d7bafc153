/*
 * Maintains the XPDL Participants element from BPMN pools. Lanes become participants keyed by
 * their external id; with Carnot support on, an Administrator participant and each task's first
 * performer are added too. Nested graphical collections are walked recursively. The static helpers
 * decide which flow objects need performers and collect performer names from task attributes or
 * lanes, following task references to their targets.
 */
using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core {
	public class XPDLParticipants : XPDLElement {
		
		public XPDLParticipants(XPDLDocument document, bool isLoading) : 
				base("Participants", document, isLoading) {
		}
		
		public void Udpate(ICollection bpmnPools) {
			if (XpdlDocument.CarnotSupport) {
				this.MakeOrGetParticipant("Administrator").UpdateCarnotAdministrator();
			}
			foreach (BPMNPool bpmnPool in bpmnPools) {
				this.Update(bpmnPool.GetProcess());
			}
		}
		
		public void Update(IBPMNGraphicalElementsCollection bpmnGraphicalElementsCollection) {
			foreach (BPMNElement bpmnElement in bpmnGraphicalElementsCollection.GetGraphicalElements()) {
				if (bpmnElement is BPMNLane) {
					this.MakeOrGetParticipant(((BPMNObject)(bpmnElement)).GetExternalId()).Update(((BPMNLane)(bpmnElement)));
				}
				else if (bpmnElement is BPMNTask) {
					// Only the first listed performer becomes a participant, with that string used
					// as both its first and second Update argument.
					ArrayList performers = XPDLParticipants.GetTaskPerformers(((BPMNTask)(bpmnElement)));
					if ((XpdlDocument.CarnotSupport && (performers.Count > 0))) {
						string name = ((string)(performers[0]));
						this.MakeOrGetParticipant(name).Update(name, name);
					}
				}
				else if (bpmnElement is IBPMNGraphicalElementsCollection) {
					this.Update(((IBPMNGraphicalElementsCollection)(bpmnElement)));
				}
			}
		}
		
		/// <summary>
		/// Looks up a Participant child by id and appends a new participant when none exists. No id
		/// is set here; each caller passes an id to Update on the result straight away.
		/// </summary>
		private XPDLParticipant MakeOrGetParticipant(string id) {
			XPDLParticipant result = ((XPDLParticipant)(GetChildElementById("Participant", id)));
			if ((result == null)) {
				result = ((XPDLParticipant)(this.AppendChild(new XPDLParticipant(XpdlDocument, false))));
			}
			return result;
		}
		
		public void RemoveParticipant(BPMNLane bpmnLane) {
			RemoveChildElementById("Participant", ((BPMNObject)(bpmnLane)).GetExternalId());
		}
		
		public static ArrayList GetTaskPerformers(BPMNTask bpmnTask) {
			ArrayList result = new ArrayList();
			BPMNTask taskTemp;
			if ((bpmnTask.IsReference() && bpmnTask.HasTaskRef())) {
				taskTemp = bpmnTask.GetTaskRef();
			}
			else {
				taskTemp = bpmnTask;
			}
			// A missing Performers attribute gives an empty list.
			BPMNAttribute performers = ((BPMNAttribute)(taskTemp.GetAttributeByName("Performers")));
			if ((performers != null)) {
				for (int i = 0; (i < performers.GetAttributeValuesCollection().Count); i = (i + 1)) {
					result.Add(performers.GetStringAttributeValue(i));
				}
			}
			return result;
		}
		
		/// <summary>
		/// A named lane that graphically holds the object's first shape wins; otherwise the first
		/// lane from GetLanes is used. With needOnlyOnePerformer the list shrinks to that one id,
		/// e.g. lanes A and B with named parent lane B gives [B]. Otherwise every lane from
		/// GetLanes is returned. Objects needing no performers get an empty list.
		/// </summary>
		public static ArrayList GetLanePerformers(BPMNFlowObject bpmnFlowObject, bool needOnlyOnePerformer) {
			ArrayList performers = new ArrayList();
			if (XPDLParticipants.NeedPerformers(bpmnFlowObject)) {
				string firstLaneId = null;
				BPMNLane parentLane = null;
				if ((bpmnFlowObject.PMShapes.Count > 0)) {
					parentLane = AttributeUpdater.Instance.GetParentLane(bpmnFlowObject.PMShapes[0]);
				}
				if (((parentLane != null) 
							&& !(parentLane.IsUnnamed()))) {
					firstLaneId = parentLane.GetExternalId();
				}
				foreach (BPMNLane bpmnLane in bpmnFlowObject.GetLanes()) {
					performers.Add(bpmnLane.GetExternalId());
					if ((firstLaneId == null)) {
						firstLaneId = bpmnLane.GetExternalId();
					}
				}
				if ((needOnlyOnePerformer && (firstLaneId != null))) {
					performers.Clear();
					performers.Add(firstLaneId);
				}
			}
			return performers;
		}
		
		public static bool NeedPerformers(BPMNFlowObject bpmnFlowObject) {
			if (bpmnFlowObject is BPMNTask) {
				return XPDLParticipants.NeedPerformers(((BPMNTask)(bpmnFlowObject)));
			}
			else if (((bpmnFlowObject is BPMNStartEvent) 
						&& ((BPMNStartEvent)(bpmnFlowObject)).IsEventTypeNone)) {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Only Manual and User tasks need performers, compared case-sensitively; a resolved
		/// reference is judged by its target's type.
		/// </summary>
		private static bool NeedPerformers(BPMNTask bpmnTask) {
			string taskType;
			if ((bpmnTask.IsReference() && bpmnTask.HasTaskRef())) {
				taskType = bpmnTask.GetTaskRef().GetTaskType();
			}
			else {
				taskType = bpmnTask.GetTaskType();
			}
			return (taskType.Equals("Manual") || taskType.Equals("User"));
		}
	}
}
