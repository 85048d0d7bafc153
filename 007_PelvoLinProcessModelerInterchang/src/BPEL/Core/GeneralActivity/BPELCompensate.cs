/*
 * Represents a BPEL compensate activity in two ways: it is built empty while a document loads, or
 * from a BPMN compensation event, where the scope attribute names the activity to compensate.
 * ConvertInto turns it back into one BPMN compensation event.
 */
using System;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core.GeneralActivity
{
	public class BPELCompensate : BPELActivity
	{
		#region ConstructorsAndFinalizers

		protected override String[] ChildNameOrder
		{
			get
			{
				return CompensateChildNameOrder;
			}
		}


		public BPELCompensate(BPELDocument document, bool isLoading) : base("compensate", document, isLoading)
		{
		}


		public BPELCompensate(BPMNElement bpmnActivity, BPMNEvent bpmnEvent, BPELDocument document) : base("compensate", bpmnEvent, document)
		{
			// With no activity given, no scope attribute is written, so the compensate names no
			// scope.
			if(bpmnActivity != null)
			{
				SetAttribute("scope", BpelProcess.FaProcess.Registry.GetNameByExternalId(bpmnActivity.GetExternalId(), true));
			}		
		}

		#endregion

		#region Methods

		public override void ConvertInto(BPMNPool containingPool,
											BPMNSubProcess containingSubProcess,
											out BPMNFlowObject startFlowObject, 
											out BPMNSequenceFlow outgoingSequenceFlow)
		{
			BPMNFlowObject bpmnFlowObject;
			// An activity that ends its flow becomes a compensation end event; any other becomes a
			// compensation intermediate event.
			if(IsEndActivity())
			{
				bpmnFlowObject = BPMNElementFactory.GetInstance().CreateEndEvent();
				((BPMNEndEvent)bpmnFlowObject).SetEventTypeCompensation();
			}
			else
			{
				bpmnFlowObject = BPMNElementFactory.GetInstance().CreateIntermediateEvent();
				((BPMNIntermediateEvent)bpmnFlowObject).SetEventTypeCompensation();
			}			

			BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, bpmnFlowObject, this);
			// The single event is both where the converted flow starts and where its outgoing
			// sequence flow leaves, so callers link neighbours to this one object.
			startFlowObject = bpmnFlowObject;
			outgoingSequenceFlow = this.AddOutgoingSequenceFlow(bpmnFlowObject);
		}

		#endregion

		#region Fields

        private static String[] CompensateChildNameOrder = {
                                                               "target",
                                                               "source"
                                                           };
	    #endregion
	}
}
