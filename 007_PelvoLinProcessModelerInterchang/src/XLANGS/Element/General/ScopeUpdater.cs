/*
 * Maps a subprocess onto an XLANG scope and back. UpdateElement marks the scope's transaction type
 * as initialised and adds a long-running transaction when the subprocess is transactional. It then
 * either fills the scope from the analysed subprocess flow or, for a reference to a whole process,
 * adds a Call child naming it. UpdateForCompensation also makes sure the service declaration holds
 * a long-running transaction before adding a Compensation child. ConvertInto builds a subprocess
 * from the scope, attaches its Catch and Compensation handlers, converts its body inside it and
 * merges the exit flows.
 */
using System.Collections;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Elements;
using PelvoLin.ProcessModeler.Interchange.XLANGS.BAM;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Structure;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.General
{
	public class ScopeUpdater : ElementUpdater
	{
		public ScopeUpdater(XLANGSElement xlangsElement) : base(xlangsElement)
		{
		}

		public void UpdateElement(BPMNSubProcess bpmnSubProcess)
		{
			base.UpdateElement(bpmnSubProcess);

			this.XlangsElement.SetProperty("InitializedTransactionType", true);

			if (bpmnSubProcess.GetAttributeByName("IsATransaction").GetBoolAttributeValue())
			{
				AddLongRunningTransaction(bpmnSubProcess);
			}

			FAProcess faProcess = null;

			// A reference to a subprocess is looked up by the referenced id, and no reference
			// means the subprocess's own id is used; a process reference adds a Call instead and
			// leaves faProcess null, so no body is created.
			if (bpmnSubProcess.HasSubProcessRef())
			{
				if (bpmnSubProcess.GetSubProcessRef() is BPMNSubProcess)
				{
					faProcess = this.XlangsDocument.GetSubProcess(bpmnSubProcess.GetSubProcessRef().GetId());
				}
				else if (bpmnSubProcess.GetSubProcessRef() is BPMNProcess)
				{
					var callXlangsElement = (XLANGSElement)(this.XlangsElement.AppendChild(new XLANGSElement("Call", bpmnSubProcess.GetSubProcessRef().GetId(), this.XlangsDocument)));
					callXlangsElement.SetProperty("Invokee", bpmnSubProcess.GetSubProcessRef().GetName());
					// Links the new Call element to its parent through the base updater.
					new ElementUpdater(callXlangsElement).UpdateParentLink();
				}
			}
			else
			{
				faProcess = this.XlangsDocument.GetSubProcess(bpmnSubProcess.GetId());
			}

			if (faProcess != null)
			{
				this.XlangsElement.CreateChild(faProcess.GetChild());
			}
		}
	
		public void Update()
		{
			this.UpdateParentLink ();
			this.XlangsElement.SetProperty("InitializedTransactionType", true);
		}

		public void UpdateForCompensation(BPMNActivity bpmnActivity)
		{
			this.Update ();
			// The service-level transaction is keyed by the process id and created only when
			// absent, so later calls skip it.
			if (this.XlangsDocument.XlangsMetaModel.ServiceDeclaration.GetChildElement ("LongRunningTransaction") == null) {
				new LongRunningTransactionUpdater ((XLANGSElement)(this.XlangsDocument.XlangsMetaModel.ServiceDeclaration.AppendChild (new XLANGSElement ("LongRunningTransaction", this.XlangsDocument.GetDerivedGuid (this.XlangsDocument.ProcessOid), this.XlangsDocument)))).Update (this.XlangsDocument.ProcessOid);
			}
			// The scope's own transaction is added before the Compensation child is appended.
			AddLongRunningTransaction(bpmnActivity);
			new CompensationUpdater((XLANGSElement)(this.XlangsElement.AppendChild(new XLANGSElement("Compensation", this.XlangsDocument.GetDerivedGuid (bpmnActivity), (this.XlangsDocument)))))
				.Update(bpmnActivity);
		}

		private void AddLongRunningTransaction(BPMNActivity bpmnActivity)
		{
			// The guard means repeated calls from UpdateElement or UpdateForCompensation add at
			// most one LongRunningTransaction child.
			if (this.XlangsElement.GetChildElement("LongRunningTransaction") == null)
			{
				new LongRunningTransactionUpdater((XLANGSElement)(this.XlangsElement.AppendChild(new XLANGSElement("LongRunningTransaction", this.XlangsDocument.GetDerivedGuid (bpmnActivity), (this.XlangsDocument)))))
					.Update(bpmnActivity.GetExternalId());
			}
		}

        public void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject, out BPMNSequenceFlow outgoingSequenceFlow)
		{	
			// Collects every flow that leaves the scope: the normal exit plus each handler's exit.
			ArrayList sequenceFlows = new ArrayList();

			BPMNSubProcess subProcess = BPMNElementFactory.GetInstance().CreateSubProcess();
			XLANGSUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, subProcess, this.XlangsElement);

			BPMNSequenceFlow sequenceFlow = this.XlangsElement.AddOutgoingSequenceFlow(subProcess);
			if (sequenceFlow != null)
			{
				sequenceFlows.Add(sequenceFlow);
			}

			startFlowObject = subProcess;

			// A LongRunningTransaction child marks the new subprocess as a transaction, the
			// inverse of UpdateElement.
			if (this.XlangsElement.GetChildElement("LongRunningTransaction") != null)
			{
				subProcess.GetAttributeByName("IsATransaction").SetBasicTypeAttributeValue(true);
			}

			foreach (XLANGSElement catchElement in this.XlangsElement.GetChildElements("Catch"))
			{
				// Handlers are placed in the containing scope and attached to the new subprocess;
				// sequenceFlow is reused to receive each handler's exit.
				new CatchUpdater(catchElement).ConvertInto(containingPool, containingSubProcess, out sequenceFlow, subProcess);
                if (sequenceFlow != null)
                {
                    sequenceFlows.Add(sequenceFlow);
                }
			}

		    foreach (XLANGSElement compensationElement in this.XlangsElement.GetChildElements("Compensation"))
			{
				new CompensationUpdater(compensationElement).ConvertInto(containingPool, containingSubProcess, subProcess);
			}

			BPMNFlowObject dummyStartFlowObject;
			BPMNSequenceFlow dummyOutgoingSequenceFlow;
            // The scope body is converted inside the subprocess; its own start and exit are
            // discarded because the subprocess itself is the start object.
            new SequenceUpdater(this.XlangsElement).ConvertInto(containingPool, subProcess, out dummyStartFlowObject, out dummyOutgoingSequenceFlow);

			// Example: two Catch handlers that each return an exit, plus the normal exit, give
			// three flows. All three are retargeted to one new exclusive gateway, whose outgoing
			// flow becomes the scope's exit. A single flow is returned as it is, and none gives
			// null.
			if (sequenceFlows.Count == 0)
			{
				outgoingSequenceFlow = null;
			}
			else if (sequenceFlows.Count == 1)
			{
				outgoingSequenceFlow = (BPMNSequenceFlow)sequenceFlows[0];
			}
			else
			{
                var orGateWay = BPMNElementFactory.GetInstance().CreateGateway();
                XLANGSUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, orGateWay);
				orGateWay.GetAttributeByName("GatewayType").SetStringAttributeValue("Exclusive");

				foreach (BPMNSequenceFlow sf in sequenceFlows)
				{
					sf.SetTarget(orGateWay);
				}

				outgoingSequenceFlow = this.XlangsElement.AddOutgoingSequenceFlow(orGateWay);
			}
		}
	}
}
