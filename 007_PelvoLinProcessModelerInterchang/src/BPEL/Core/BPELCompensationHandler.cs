/*
 * Converts the single activity held by a compensation handler into diagram form. It creates a
 * compensation intermediate event attached to the target subprocess and links it by a one-way
 * association to whatever the body converts into. SetCompensationActivity fills the handler, and
 * ConvertInto reads the body back through GetActivity.
 */
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.BasicActivity;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core
{
	public class BPELCompensationHandler : BPELElement
	{
		public BPELCompensationHandler(BPELDocument document, bool isLoading) : base("compensationHandler", document, isLoading)
		{
		}

		public void SetCompensationActivity(BPELActivity bpelActivity)
		{
			if (bpelActivity != null)
			{
				// Existing content is cleared first so the handler holds just the supplied
				// activity; a null argument leaves the current content untouched.
				this.RemoveAll();
				this.AppendChild(bpelActivity);
			}
		}

        public void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, BPMNSubProcess target)
		{
			BPMNIntermediateEvent compensationEvent = BPMNElementFactory.GetInstance().CreateIntermediateEvent();
			compensationEvent.SetEventTypeCompensation();
			BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, compensationEvent, this);
			compensationEvent.SetTarget(target);

            var compensationActivity = this.GetActivity();
			BPMNFlowObject startFlowObject = null;
			BPMNSequenceFlow outgoingSequenceFlow = null;

            // Basic activities and empty convert straight into the containing scope; any other
            // non-null activity goes through the collapsed-subprocess wrapper below, and a null
            // body produces no association at all.
            if (compensationActivity is BPELBasicActivity || compensationActivity is BPEL.Core.GeneralActivity.BPELEmpty)
			{
				compensationActivity.ConvertInto(containingPool, containingSubProcess, out startFlowObject, out outgoingSequenceFlow);
			}
			else if (compensationActivity != null)
			{
				BPMNSubProcess subProcess = BPMNElementFactory.GetInstance().CreateCollapsedSubProcess();
				BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, subProcess);

				compensationActivity.ConvertInto(containingPool, subProcess, out startFlowObject, out outgoingSequenceFlow);
				// The association must reach the wrapper, so the inner start object returned by
				// the conversion is replaced by the subprocess.
				startFlowObject = subProcess;
			}

			if (startFlowObject != null)
			{
				BPMNAssociation association = BPMNElementFactory.GetInstance().CreateAssociation();
				BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, association, compensationEvent, startFlowObject);
				// Marks the association as directed one way.
				association.GetAttributeByName("Direction").SetStringAttributeValue("One");
				if (outgoingSequenceFlow != null)
				{
					// The conversion's returned outgoing sequence flow is removed from the start
					// object's element model, so the compensation body is reached only through the
					// association.
					startFlowObject.ElementModel.RemoveElement(outgoingSequenceFlow);
				}
			}
		}
	}
}
