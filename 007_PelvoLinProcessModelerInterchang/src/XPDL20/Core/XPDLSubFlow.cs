/*
 * Links a SubFlow element to a BPMN sub-process reference in both directions. On export, Update
 * writes the referenced sub-process's external id into the Id attribute. On import, ImportTo only
 * registers the element with the relation updater. UpdateRelations then matches that Id against
 * the sub-processes in the element model, setting the reference on a match and removing it
 * otherwise.
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	public class XPDLSubFlow : XPDLElement, IRelationUpdatable
	{
		// CONSTRUCTOR
		public XPDLSubFlow(XPDLDocument document, Boolean isLoading) : base("SubFlow", document, isLoading)
		{ }

		// #Update
		public void Update(BPMNSubProcess bpmnSubProcess) {
			// SetAttribute is called directly, so unlike SetId this value is not NmToken-encoded
			// and is written even when empty.
			SetAttribute("Id", bpmnSubProcess.GetSubProcessRef().GetExternalId());
		}

		//
		// ImportTo
		//
		public Boolean ImportTo(BPMNSubProcess bpmnSubProcess, XPDLRelationUpdater xpdlRelationUpdater) {
			// Always reports success, because the reference itself is resolved later in
			// UpdateRelations.
			xpdlRelationUpdater.RegisterForRelationUpdate(this, bpmnSubProcess);
			return true;
		}

		//
		// UpdateRelations
		//
		public void UpdateRelations(IBPMNAttributeValue bpmnAttrValue, BPMNElementModel bpmnElementModel) {


			// Values that are not a BPMNSubProcess are ignored.
			if (bpmnAttrValue is BPMNSubProcess) {
				BPMNSubProcess bpmnSubProcess = (BPMNSubProcess)bpmnAttrValue;

				// Matches the Id attribute (written by Update) against element external ids; with
				// no match the reference is removed.
				String actId = GetAttribute("Id");
				foreach (BPMNElement elem in bpmnElementModel.Elements) {
					// The first sub-process whose external id equals the stored Id is used, and
					// the search stops there.
					if (elem is BPMNSubProcess && ((BPMNObject)elem).GetExternalId() == actId) {
						bpmnSubProcess.SetSubProcessRef((BPMNSubProcess)elem);
						return;
					}
				}
				bpmnSubProcess.RemoveSubProcessRef();
			}

		}
	}
}
