/*
 * Translates compensation between BPMN activities and XLANGS elements in both directions. Update
 * writes the compensation activities found for a BPMN activity into the wrapped XLANGS element,
 * either directly or as parallel branches. ConvertInto goes the other way. It turns the wrapped
 * element into a compensation intermediate event aimed at a sub-process, builds the compensating
 * code as a single task or a collapsed sub-process, and joins the two with a one-way association.
 */
using System.Collections;
using System.Xml;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Elements;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Basic;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Structure;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.General
{
	public class CompensationUpdater : ElementUpdater
	{
		public CompensationUpdater(XLANGSElement xlangsElement) : base(xlangsElement) {}

		public void Update(BPMNActivity bpmnActivity)
		{
			// The parent link is set before any branch is added, and it is set even when there is
			// no compensation activity at all.
			UpdateParentLink();

			ArrayList intermediateEvents;
			ArrayList activityCollection;
			// The two lists run in step: activityCollection[i] holds the activities for
			// intermediateEvents[i].
			bpmnActivity.GetCompensationActivities(out intermediateEvents, out activityCollection);

			int compensationsCounter = 0;
			foreach (ArrayList activities in activityCollection)
			{
				compensationsCounter += activities.Count;
			}
		
			// Example: two events with 1 and 2 activities give a count of 3, so one Parallel
			// element with three ParallelBranch children is built. A count of 1 writes the single
			// activity straight into this element, and a count of 0 writes nothing.
			if (compensationsCounter == 1)
			{
				BasicFactory.Instance.MakeCompensationActivity(this.XlangsElement, (BPMNActivity)((ArrayList)activityCollection[0])[0]);
			}
			else if (compensationsCounter > 1)
			{
				XLANGSElement parallel = (XLANGSElement)this.XlangsElement.AppendChild(new XLANGSElement("Parallel", this.XlangsDocument.GetDerivedGuid(bpmnActivity), this.XlangsDocument));
				new ParallelUpdater(parallel).UpdateParentLink();

				int intEventCounter = 0;
				foreach (BPMNIntermediateEvent intEvent in intermediateEvents)
				{
					foreach(BPMNActivity compensationActivity in (ArrayList)activityCollection[intEventCounter])
					{
						// Each branch takes the external id of its event, so all activities under
						// the same event get branches with the same id.
						XLANGSElement parallelBranch = (XLANGSElement)parallel.AppendChild(new XLANGSElement("ParallelBranch", intEvent.GetExternalId(), this.XlangsDocument));
						new ElementUpdater(parallelBranch).UpdateParentLink();
						BasicFactory.Instance.MakeCompensationActivity(parallelBranch, compensationActivity);
					}

					intEventCounter++;
				}
			}
		}

		/// <summary>
		/// Only XLANGS Task or Activity (Send or Receive) in BPMN Process Model will be converted in to a 
		/// compensation BPMN ActivityWithBoundaryEvent element.
		/// </summary>
		/// <param name="containingPool">The BPMN containing Pool which will contain the source xlangsElement.</param>
		/// <param name="containingSubProcess">The BPMN containing SubProcess to which the source xlangsElement belongs. Can be null.</param>
		/// <param name="target">The target object of the compensation activity.</param>
		public void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, BPMNSubProcess target)
		{
			BPMNIntermediateEvent compensationIntermediateEvent = BPMNElementFactory.GetInstance().CreateIntermediateEvent();
			compensationIntermediateEvent.SetEventTypeCompensation();
			XLANGSUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, compensationIntermediateEvent, this.XlangsElement);
			
			compensationIntermediateEvent.SetTarget(target);

			BPMNFlowObject newContainingOrStartElement;
			BPMNSequenceFlow newConnectingElement;

			XmlNodeList childCodeSnippets = this.XlangsElement.GetChildElements();
			// Only a lone Send, Receive or Task child is converted on its own. Any other content,
			// whether several children or none, is converted as a sequence inside a new collapsed
			// sub-process.
			if (childCodeSnippets.Count == 1 && (((XLANGSElement)childCodeSnippets[0]).TypeAttr == "Send" ||
				((XLANGSElement)childCodeSnippets[0]).TypeAttr == "Receive" ||
				((XLANGSElement)childCodeSnippets[0]).TypeAttr == "Task"))
			{
				((XLANGSElement)childCodeSnippets[0]).ConvertInto(containingPool, containingSubProcess, out newContainingOrStartElement, out newConnectingElement);
			}
			else
			{
				BPMNSubProcess subProcess = BPMNElementFactory.GetInstance().CreateCollapsedSubProcess();
				XLANGSUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, subProcess);

				new SequenceUpdater(this.XlangsElement).ConvertInto(containingPool, subProcess, out newContainingOrStartElement, out newConnectingElement);

				// The association must point at the sub-process itself, not at the first element
				// built inside it.
				newContainingOrStartElement = subProcess;
			}

			// If the lone child produced no element, no association is made.
			if (newContainingOrStartElement != null)
			{
				BPMNAssociation associationBetweenCodeSnippetAndCompensationEvent = BPMNElementFactory.GetInstance().CreateAssociation();
				XLANGSUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, associationBetweenCodeSnippetAndCompensationEvent, compensationIntermediateEvent, newContainingOrStartElement);
				associationBetweenCodeSnippetAndCompensationEvent.GetAttributeByName("Direction").SetStringAttributeValue("One");

				// we remove the new sequence flow because since we use an association we don't need it anymore
				if (newConnectingElement != null)
				{
					((BPMNObject)newContainingOrStartElement).ElementModel.RemoveElement(newConnectingElement);
				}
			}
		}
	}
}
