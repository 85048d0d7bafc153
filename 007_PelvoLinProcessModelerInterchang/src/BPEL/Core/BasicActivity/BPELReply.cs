/*
 * Represents a reply activity on a request-response operation and converts between it and diagram
 * elements. Make either imports an existing reply linked to the flow object, together with its
 * partner link and variable, or builds a new one from the web-service attribute and an optional
 * fault name. The overrides tell the shared basic-activity logic that a reply uses only an output
 * variable, acts in the process's own role and defaults to request-response. ConvertInto maps it
 * back to a message end event or a send task.
 */
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Interchange.WSDL;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core.BasicActivity
{
	public class BPELReply : BPELBasicActivity
	{
        /// <summary>
        /// Order in which child elements are kept, exposed through ChildNameOrder.
        /// </summary>
        private static string[] ReplyChildNameOrder = new string[] { "target", "source", "correlations" };

        protected override string[] ChildNameOrder
        {
            get { return ReplyChildNameOrder; }
        }

		public BPELReply(BPELDocument document, bool isLoading) : base(
			"reply", document, isLoading)
		{
		}
			
		private BPELReply(BPMNFlowObject flowObject, BPMNAttribute webService, string faultName, BPELDocument document) :
			base("reply", flowObject, document)
		{
			this.HandleBPMNWebService(webService);
			// A null or empty fault name adds no faultName attribute; any other name is first
			// turned into a valid qualified name.
			if (faultName != null && faultName.Length > 0)
			{
				this.SetAttribute("faultName", XmlNameUtil.Instance.MakeValidQName(faultName));
			}
		}

		public static BPELReply Make(BPMNFlowObject flowObject, BPMNAttribute webService, string faultName, BPELDocument document)
		{
            var importReply = (BPELReply)document.GetImplementationElement("reply", flowObject);
			// When the imported reply's partner link can be brought over, its variable is imported
			// into the process variables and the reply node itself is imported; otherwise a new
			// reply is built from the flow object.
			if (ImportImplementationPartnerLink(importReply, document))
			{
                document.BpelProcess.MakeOrGetVariables().ImportVariable((BPELVariable)document.GetImplementationElement("variable", importReply.GetAttribute("variable")));
				return (BPELReply)document.ImportNode(importReply, false);
			}
			return new BPELReply(flowObject, webService, faultName, document);
		}

		protected override bool NeedInputVariable
		{
			get { return false; }
		}

		protected override bool NeedOutputVariable
		{
			get { return true; }
		}

        protected override WSDLOperation.OperationType DefaultOperationType
		{
			get { return WSDLOperation.OperationType.RequestResponse; }
		}

		/// <summary>
		/// Left empty because a reply takes no input variable, matching NeedInputVariable.
		/// </summary>
		protected override void SetInputVariable(string inputVariable)
		{
		}

		protected override void SetOutputVariable(string outputVariable)
		{
			this.SetAttribute("variable", outputVariable);
		}

		protected override bool IsMyRole
		{
			get { return true; }
		}

		public override bool ImportTo(BPMNAttribute webServiceAttr)
		{
			return UpdateBPMNWebServiceAttribute(webServiceAttr);
		}
		
		public override void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject, out BPMNSequenceFlow outgoingSequenceFlow)
		{
            BPMNFlowObject flowObject;
			// A reply that ends the flow becomes a message end event; any other becomes a task of
			// type Send.
			if (IsEndActivity())
			{
                flowObject = BPMNElementFactory.GetInstance().CreateEndEvent();
                ((BPMNEndEvent)flowObject).SetEventTypeMessage();
			}
			else
			{
                flowObject = BPMNElementFactory.GetInstance().CreateTask();
                ((BPMNTask)flowObject).GetAttributeByName("TaskType").SetStringAttributeValue("Send");
			}
			BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, flowObject, this);
			
			startFlowObject = flowObject;
			// The flow added after the new element is handed back so the caller can connect the
			// next step.
			outgoingSequenceFlow = this.AddOutgoingSequenceFlow(flowObject);
		}
	}
}
