/*
 * Builds a workflow's Transitions section from the outgoing sequence flows of diagram elements,
 * and converts it back. Update clears all transitions, then creates one for each outgoing flow of
 * every flow object. It prefers a copy of the matching transition from an imported workflow
 * element; MakeOrGetChildTransition does this lookup, reuse and import. ConvertInto hands each
 * transition to its own conversion.
 */
using System;
using System.Xml;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Interchange.XLANGS.BAM;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	public class XPDLTransitions : XPDLElement
	{
		public XPDLTransitions(XPDLDocument document, bool isLoading) : base(
			"Transitions", document, isLoading)
		{
		}

		public void Update(IBPMNGraphicalElementsCollection bpmnGraphicalElements, XPDLWorkflowElement importWorkflowElement)
		{
			// Clearing first means transitions for flows that no longer exist disappear; every
			// remaining one is rebuilt, possibly from the import.
			this.RemoveAll();
			foreach (BPMNElement child in bpmnGraphicalElements.GetGraphicalElements())
			{
                // Only flow objects contribute; outgoing flows of other elements are skipped.
                if (child is BPMNFlowObject)
                {
					foreach (BPMNSequenceFlow sequenceFlow in child.GetOutgoingSequenceFlows())
					{
						this.MakeOrGetChildTransition (sequenceFlow.GetExternalId (), importWorkflowElement).Update (sequenceFlow, importWorkflowElement);
					}
				}
			}
		}

        public void UpdateForMultipleStartElement(FAStart faStart, String multipleStartElementBaseId, XPDLWorkflowElement importWorkflowElement)
		{
			foreach (BPMNFlowObject bpmnStartElement in faStart.BpmnStartElements)
			{
                // Each start element gets a transition keyed by its own id indexed with 0, updated
                // with the multiple-start id indexed with 0 and the start element's id.
                var startElementBaseId = XmlElementWrapper.MakeIndexedId(bpmnStartElement.GetExternalId(), 0);
				MakeOrGetChildTransition(startElementBaseId, importWorkflowElement)
					.Update(XmlElementWrapper.MakeIndexedId(multipleStartElementBaseId, 0), bpmnStartElement.GetExternalId());
			}
		}
		
		public XPDLTransition GetChildTransition(string id)
		{
			XPDLElement element = this.GetChildElementById("Transition", id);
			// Returns null both for a missing child and for a child of another type.
			return element is XPDLTransition ? (XPDLTransition)element:null;
		}

		public XmlNodeList GetTransitions()
		{
			return this.GetChildElements("Transition");
		}

		public XPDLTransition MakeOrGetChildTransition(string id, XPDLWorkflowElement importWorkflowElement)
		{
            // Lookup order: an existing child, then a copy from the import element, then a new
            // empty transition with this id.
            var element = this.GetChildElementById("Transition", id);
            if (element is XPDLTransition)
				return (XPDLTransition)element;
			var r = this.ImportChildTransition (id, importWorkflowElement);
			if (r != null)
				return (XPDLTransition)this.AppendChild (r);
			return (XPDLTransition)this.AppendChild(new XPDLTransition(id, this.XpdlDocument));
		}
		
		private XPDLTransition ImportChildTransition(String id, XPDLWorkflowElement importWorkflowElement)
		{
			// Without an import element, nothing is imported and the caller creates a new
			// transition.
			if (importWorkflowElement == null)
				return null;
            var element = importWorkflowElement.MakeOrGetTransitions().GetChildElementById("Transition", id);
            if (element is XPDLTransition)
                return (XPDLTransition)element.Clone();
			return null;
		}

        public void RemoveTransition(BPMNSequenceFlow bpmnSequenceFlow)
		{
			this.RemoveChildElementById("Transition", bpmnSequenceFlow.GetExternalId());
		}

        public void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, XPDLProcessConvertInfo processConvertInfo)
		{
			foreach (XPDLTransition transition in this.GetTransitions())
			{
				transition.ConvertInto(containingPool, containingSubProcess, processConvertInfo);
			}
		}
	}
}
