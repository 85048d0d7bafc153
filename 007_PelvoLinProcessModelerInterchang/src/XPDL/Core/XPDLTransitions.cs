/*
 * Keeps an XPDL Transitions element in step with the sequence flows of a BPMN graph. Update clears
 * the element and adds one Transition for each outgoing sequence flow of each flow object.
 * MakeOrGetChildTransition reuses a child with the same id, otherwise clones one from the import
 * workflow element, and otherwise creates a new one, so transition details stored in the import
 * survive re-export. ConvertInto hands each Transition child to its own conversion.
 */
using System.Xml;

using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
	/// <summary>
	/// Description of XPDLTransitions.
	/// </summary>
	public class XPDLTransitions : XPDLElement
	{
		public XPDLTransitions(XPDLDocument document, bool isLoading) :
			base("Transitions", document, isLoading)
		{
		}

		#region Internal methods

		public void Update(IBPMNGraphicalElementsCollection bpmnGraphicalElements,
			XPDLWorkflowElement importWorkflowElement)
		{
			// Because the children are cleared first, the id lookup in MakeOrGetChildTransition
			// cannot find one during Update; reuse can only come from the import element.
			RemoveAll();
			foreach (BPMNElement bpmnElement in bpmnGraphicalElements.GetGraphicalElements())
				if (bpmnElement as BPMNFlowObject != null)
					foreach (BPMNSequenceFlow bpmnSequenceFlow in
						bpmnElement.GetOutgoingSequenceFlows())
						MakeOrGetChildTransition(
							bpmnSequenceFlow.GetExternalId(), importWorkflowElement).Update(
							bpmnSequenceFlow, importWorkflowElement);
		}
		
		/// <summary>
		/// For a multiple start, links the synthetic start element (indexed id 0) to each start
		/// flow object that is not a start event. The transition id is the flow object's id with
		/// index 0. The unsaved sequence flow only supplies a localized default name, which is made
		/// unique.
		/// </summary>
		public void UpdateForMultipleStartElement(FAStart faStart,
			string multipleStartElementId, XPDLWorkflowElement importWorkflowElement)
		{
			BPMNSequenceFlow sequenceFlow =
				BPMNElementFactory.GetInstance().CreateSequenceFlow();
			foreach (BPMNFlowObject flowObject in faStart.BpmnStartElements)
				if (!(flowObject as BPMNStartEvent != null))
				{
					XPDLTransition newTransition = MakeOrGetChildTransition(
						XmlElementWrapper.MakeIndexedId(flowObject.GetExternalId(), 0),
						importWorkflowElement);
					newTransition.Update(
						XpdlDocument.MakeUniqueName(sequenceFlow.LocalizedName),
						XmlElementWrapper.MakeIndexedId(multipleStartElementId, 0),
						flowObject.GetExternalId());
				}
		}

		public XPDLTransition GetChildTransition(string id)
		{
			XPDLElement element = GetChildElementById("Transition", id);
			if (element as XPDLTransition != null)
				return (XPDLTransition)element;
			return null;
		}

		public XmlNodeList GetTransitions()
		{
			return GetChildElements("Transition");
		}

		public XPDLTransition MakeOrGetChildTransition(string id,
			XPDLWorkflowElement importWorkflowElement)
		{
			XPDLElement element = GetChildElementById("Transition", id);
			if (element as XPDLTransition != null)
				return (XPDLTransition)element;

			//Attempt to import first
			XPDLTransition importTransition = ImportChildTransition(id,
				importWorkflowElement);
			if (importTransition != null)
				return (XPDLTransition)AppendChild(importTransition);

			//Otherwise create new one
			return (XPDLTransition)AppendChild(new XPDLTransition(id, XpdlDocument));
		}

		/// <summary>
		/// Returns a clone so the import workflow's own element is not moved; null when there is no
		/// import element or no Transition with that id.
		/// </summary>
		private XPDLTransition ImportChildTransition(string id,
			XPDLWorkflowElement importWorkflowElement)
		{
			if (importWorkflowElement == null)
				return null;

			XPDLElement element = importWorkflowElement.MakeOrGetTransitions().
				GetChildElementById("Transition", id);
			if (element as XPDLTransition != null)
				return (XPDLTransition)element.Clone();
			return null;
		}

		/// <summary>
		/// Removes by the sequence flow's external id, the same id Update uses for the transition.
		/// </summary>
		public void RemoveTransition(BPMNSequenceFlow bpmnSequenceFlow)
		{
			RemoveChildElementById("Transition", bpmnSequenceFlow.GetExternalId());
		}

		public void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess,
			XPDLProcessConvertInfo processConvertInfo)
		{
			foreach (XPDLTransition xpdlTransition in GetTransitions())
				xpdlTransition.ConvertInto(containingPool, containingSubProcess,
					processConvertInfo);
		}

		#endregion
	}
}
