/*
 * Maps analysed BPMN structures and flow objects to BPEL activities, then wraps those activities
 * with BPEL assign steps built from BPMN "Assignments" attributes. Make passes structures to the
 * structure factory and flow objects to the basic factory. The AssignmentsHandling overloads take
 * the resulting activity by ref and may replace it with a sequence that holds assigns plus the
 * activity. The gate and flow-object overloads decide which assigns go where and in what order,
 * and the last overload builds them.
 */
using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.BasicActivity;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.GeneralActivity;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.StructureActivity;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core {

	/// <summary><p>Title: ActivityFactory</p>
	/// 
	/// <p>Description: Die Klasse ist ein Singelton, ActivityFactory bildet BPMN Elemente auf BPEL Elemente ab.</p>
	/// 
	/// </summary>
	public sealed class ActivityFactory {
		
		private static ActivityFactory instance;
		
		private ActivityFactory() { }

		/// <summary>
		/// Structures are tested before flow objects; any other analyser object yields null.
		/// </summary>
		public BPELActivity Make(BPELElement parent, FAObject faObject, BPELDocument document) 
		{
			if (faObject is FAStructure) 
			{
				return StructureActivityFactory.Instance.Make(parent, (FAStructure)faObject, document);
			} 
			if (faObject is FAFlowObject) 
			{
				return BasicActivityFactory.Instance.Make(parent, ((FAFlowObject)faObject), document);	
			}
			return null;
		}

		/// <summary>
		/// Uses the id of the gate's outgoing sequence flow as the base id. The first call places
		/// end assigns ahead of the activity. Because the ref result is then a sequence, the second
		/// call prepends start assigns in front, giving start, end, activity.
		/// </summary>
		public void AssignmentsHandling(ref BPELActivity bpelActivity, BPMNGate gate, BPELDocument document) {
			if (bpelActivity != null  &&  gate != null) {
				AssignmentsHandling(ref bpelActivity, 
					gate.GetOutgoingSequenceFlow().GetExternalId(), 
					gate.GetAttributeByName("Assignments"), false, true, true, document);
				AssignmentsHandling(ref bpelActivity, 
					gate.GetOutgoingSequenceFlow().GetExternalId(), 
					gate.GetAttributeByName("Assignments"), true, false, false, document);
			}
		}

		public void AssignmentsHandling(ref BPELActivity bpelActivity, BPMNFlowObject flowObject, BPELDocument document) {
			if (bpelActivity != null  &&  flowObject != null) {
				// An instance-creating activity stays first in the sequence. The first call
				// appends start assigns behind it, the second appends end assigns, and the third
				// appends the process-level start assigns, giving activity, start, end, process
				// start.
				if (bpelActivity.GetAttribute("createInstance").Equals("yes")) {
					AssignmentsHandling(ref bpelActivity, 
						flowObject.GetExternalId(), 
						flowObject.GetAttributeByName("Assignments"), true, false, true, document);
					AssignmentsHandling(ref bpelActivity, 
						flowObject.GetExternalId(), 
						flowObject.GetAttributeByName("Assignments"), false, true, false, document);
					AssignmentsHandling(ref bpelActivity, 
						flowObject.GetExternalId(), 
						bpelActivity.BpelProcess.FaProcess.Process.GetAttributeByName("Assignments"), true, false, true, document);
				} else {
					// An intermediate event with a target is ordered like a gate: start assigns,
					// end assigns, then the event.
					if (flowObject is BPMNIntermediateEvent 
						&& ((BPMNIntermediateEvent)flowObject).GetTarget() != null) {
						AssignmentsHandling(ref bpelActivity, 
							flowObject.GetExternalId(),
							flowObject.GetAttributeByName("Assignments"), false, true, true, document);
						AssignmentsHandling(ref bpelActivity, 
							flowObject.GetExternalId(), 
							flowObject.GetAttributeByName("Assignments"), true, false, false, document);
					} else {
						// Any other flow object gets start assigns before it and end assigns after
						// it.
						AssignmentsHandling(ref bpelActivity, 
							flowObject.GetExternalId(), 
							flowObject.GetAttributeByName("Assignments"), true, true, false, document);
					}
				}
			}
		}

		/// <summary>
		/// Merges the selected assign lists with bpelActivity and writes the result back through
		/// the ref parameter. With invertOrder a fresh sequence becomes end, activity, start;
		/// without it, start, activity, end. Nothing happens when the attribute is null or has no
		/// values, and copies that Make returns null for are dropped.
		/// </summary>
		public void AssignmentsHandling(ref BPELActivity bpelActivity, string baseId, BPMNAttribute assignmentsAttr, bool useStartAssigns, bool useEndAssigns, bool invertOrder, BPELDocument document) {
			if (assignmentsAttr != null  &&  assignmentsAttr.GetAttributeValuesCollection().Count > 0) {
				ArrayList startAssigns = new ArrayList();
				ArrayList endAssigns = new ArrayList();
				// Bring IBPMNAttributeValues to BPELAssign.Copy
				foreach (IBPMNAttributeValue item in assignmentsAttr.GetAttributeValuesCollection()) {
					if (item is BPMNSupportingType) {
						BPMNSupportingType supportingType = (BPMNSupportingType)item;
						BPELAssign.Copy newCopy = BPELAssign.Copy.Make(supportingType, bpelActivity.BpelDocument);
						if (newCopy != null) {
							// AssignTime "End" sends a copy to the end list; any other value sends
							// it to the start list.
							if (supportingType.GetAttributeByName("AssignTime").GetStringAttributeValue().Equals("End")) {
								endAssigns.Add(newCopy);
							} else {
								startAssigns.Add(newCopy);
							}
						}
					}
				}
				// An existing sequence is reused, so the assigns join its children instead of
				// nesting inside another sequence.
				BPELSequence sequence;
				if (bpelActivity is BPELSequence) {
					sequence = (BPELSequence)bpelActivity;
				} else if (!(useStartAssigns && startAssigns.Count > 0) && !(useEndAssigns && endAssigns.Count > 0)) {
					return;
				} else if (bpelActivity.PmId == baseId) {
					sequence = new BPELSequence(baseId, bpelActivity.BpelDocument);
					bpelActivity.PmId = document.GetDerivedGuid(baseId);
					sequence.NameAttr = bpelActivity.NameAttr;
					bpelActivity.NameAttr = null;
				} else {
					sequence = new BPELSequence(document.GetDerivedGuid(baseId), bpelActivity.BpelDocument);
				}
				if (invertOrder) {
					if (useEndAssigns  &&  endAssigns.Count > 0) {
						sequence.PrependChild(new BPELAssign(document.GetDerivedGuid(baseId), null, endAssigns, bpelActivity.BpelDocument));
					}
					if (bpelActivity != null && sequence != bpelActivity) {
						sequence.AppendChild(bpelActivity);
					}
					if (useStartAssigns  &&  startAssigns.Count > 0) {
						sequence.AppendChild(new BPELAssign(document.GetDerivedGuid(baseId), null, startAssigns, bpelActivity.BpelDocument));
					}
				} else {
					if (useStartAssigns  &&  startAssigns.Count > 0) {
						sequence.PrependChild(new BPELAssign(document.GetDerivedGuid(baseId), null, startAssigns, bpelActivity.BpelDocument));
					}
					if (bpelActivity != null && sequence != bpelActivity) {
						sequence.AppendChild(bpelActivity);
					}
					if (useEndAssigns  &&  endAssigns.Count > 0) {
						sequence.AppendChild(new BPELAssign(document.GetDerivedGuid(baseId), null, endAssigns, bpelActivity.BpelDocument));
					}
				}
				// A sequence left with one child is replaced by that child, for example a reused
				// sequence holding only the activity. With zero children the ref value stays as it
				// was.
				switch (sequence.ChildNodes.Count) {
					case 0:
						break;
					case 1:
						bpelActivity = (BPELActivity) sequence.ChildNodes[0];
						break;
					default:
						bpelActivity = sequence;
						break;
				}
			}
		}

		/// <summary>
		/// Created on first access and reused afterwards.
		/// </summary>
		public static ActivityFactory Instance {
			get {
				if (instance == null) {
					instance = new ActivityFactory();
				}
				return instance;
			}
		}
	}
}
