/*
 * Writes a subprocess's reference as an ActivityId attribute holding the referenced subprocess's
 * external id. ImportTo only registers the element for a later pass. In that pass UpdateRelations
 * links the subprocess with that id, or clears the reference when none matches.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	public class XPDLReference : XPDLElement, IRelationUpdatable
	{
		public XPDLReference(XPDLDocument document, bool isLoading) : base("Reference", document, isLoading) { }

		public void Update(BPMNSubProcess bpmnSubProcess)
		{
			SetAttribute("ActivityId", bpmnSubProcess.GetSubProcessRef().GetExternalId());
		}

		public bool ImportTo(BPMNSubProcess bpmnSubProcess, XPDLRelationUpdater xpdlRelationUpdater)
		{
			xpdlRelationUpdater.RegisterForRelationUpdate(this, bpmnSubProcess);
			return true;
		}

		public void UpdateRelations(IBPMNAttributeValue bpmnAttrValue, BPMNElementModel bpmnElementModel)
		{
			if (bpmnAttrValue is BPMNSubProcess)
			{
				BPMNSubProcess bpmnSubProcess = (BPMNSubProcess)bpmnAttrValue;
				string id = GetAttribute("ActivityId");
				foreach (BPMNElement bpmnElement in bpmnElementModel.Elements) 
				{
					// Only subprocesses can match, and the first match wins.
					if (bpmnElement is BPMNSubProcess && bpmnElement.GetExternalId() == id) 
					{
						bpmnSubProcess.SetSubProcessRef((BPMNSubProcess)bpmnElement);
						return;
					}
				}
				// Reached when no subprocess has the id, so a dangling ActivityId results in no
				// reference rather than a stale one.
				bpmnSubProcess.RemoveSubProcessRef();
			}
		}
	}
}
