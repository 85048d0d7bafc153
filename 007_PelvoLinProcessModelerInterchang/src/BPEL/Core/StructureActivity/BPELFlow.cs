/*
 * Builds the BPEL flow element, which runs its child activities in parallel. The export
 * constructor builds the children from an FABranch. When the split's start flow object has no more
 * outgoing sequence flows than the branch has children, it adds one child per outgoing sequence
 * flow, matched to the children by position, and routes error flows through scopes and catches.
 * Otherwise it adds one child per normal flow of the split and turns error flows into event
 * handlers. On import, ConvertInto turns the flow into a pair of parallel gateways, a fork and a
 * join, with each child activity converted between them.
 */
using System;
using System.Collections;
using System.Xml;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.GeneralActivity;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.StructureActivity;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core.StructureActivity 
{
	/// <summary>
	/// Summary description for BPELFlow.
	/// </summary>
	public class BPELFlow : BPELBranch
	{
        /// <summary>
        /// InsertChildOrdered uses this order of target, source and links. Activities are appended
        /// with AppendChild after those elements.
        /// </summary>
        private static string[] FlowChildNameOrder = new string[] { "target", "source", "links" };
        protected override string[] ChildNameOrder { get { return BPELFlow.FlowChildNameOrder; } }

		public BPELFlow(BPELDocument document, bool isLoading)
			: base("flow", document, isLoading)
		{
		}

        public BPELFlow(string pmId, string name, BPELDocument document)
            : base("flow", pmId, name, document)
		{
		}

        public BPELFlow(FABranch faBranch, BPELDocument document)
            : base("flow", faBranch.ExportName(true), faBranch, document)
		{
			// Children are built here, after the base constructor has set faBranch and flowObject.
			CreateChildren();
		}

        private void CreateChildren()
        {
            ArrayList children = this.faBranch.GetChildren();
            FASplit split = this.faBranch.GetSplit();

            // Without a split, no children are added.
            if (split != null)
            {
                // For example, a gateway with 3 outgoing flows and 3 children takes this path,
                // while a null flow object, or one with 4 outgoing flows and 3 children, takes the
                // else path.
                if (this.flowObject != null && this.flowObject.CountOutgoingSequenceFlows() <= children.Count)
                {
                    HandleErrorFlow(split);

                    int i = 0;

                    foreach (BPMNSequenceFlow bpmnSequenceFlow in this.flowObject.GetOutgoingSequenceFlows())
                    {
                        BPELActivity bpelActivity = null;

                        if (!IsEmptyFlow(children, i))
                            bpelActivity = ActivityFactory.Instance.Make(this, (FAObject)children[i], this.BpelDocument);

                        // When there is more than one outgoing flow, an empty branch gets an empty
                        // activity, with an id derived from its sequence flow, so that every
                        // parallel path keeps a child.
                        if (bpelActivity == null && this.flowObject.CountOutgoingSequenceFlows() > 1)
                            bpelActivity = new BPELEmpty(this.BpelDocument.GetDerivedGuid(bpmnSequenceFlow), this.BpelDocument);
			
                        GateAssignmentsHandling(ref bpelActivity, this.flowObject, bpmnSequenceFlow);

                        this.AppendChild(bpelActivity);
                        // i keeps the children list in step with the order of the outgoing
                        // sequence flows.
                        i++;
                    }
                }
                else
                {
                    HandleProcessErrorFlow(split);
    
                    foreach (FAObject faObject in split.NextFlow)
                    {
                        BPELActivity bpelActivity = null;

                        if (!IsEmptyFlow(faObject))
                            bpelActivity = ActivityFactory.Instance.Make(this, faObject, this.BpelDocument);

                        // Every normal flow yields a child here, and empty ones get an empty
                        // activity whose id derives from the process pm id.
                        if (bpelActivity == null)
                            bpelActivity = new BPELEmpty(this.BpelDocument.GetDerivedGuid(this.BpelDocument.ProcessPmId), this.BpelDocument);

                        this.AppendChild(bpelActivity);
                    }
                }
            }
        }

        public override void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject, out BPMNSequenceFlow outgoingSequenceFlow)
        {
            // The fork gateway is the flow's start object and is tied to this element. The join
            // gateway is converted without a source element.
            startFlowObject = BPMNElementFactory.GetInstance().CreateGateway();
            BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, startFlowObject, this);
            startFlowObject.GetAttributeByName("GatewayType").SetStringAttributeValue("Parallel");

            BPMNFlowObject joinBpmnGateway = BPMNElementFactory.GetInstance().CreateGateway();
            BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, joinBpmnGateway);
            joinBpmnGateway.GetAttributeByName("GatewayType").SetStringAttributeValue("Parallel");

            BPMNFlowObject branchStartFlowObject;
            BPMNSequenceFlow branchOutgoingSequenceFlow;

            foreach (XmlNode xmlNode in this.ChildNodes)
            {
                if (xmlNode is BPELActivity)
                {
                    ((BPELActivity)xmlNode).ConvertInto(containingPool, containingSubProcess, out branchStartFlowObject, out branchOutgoingSequenceFlow);

                    // Each converted child's start object gets a sequence flow from the fork, and
                    // its trailing sequence flow is retargeted to the join. Children that produce
                    // no start object are not connected.
                    if (branchStartFlowObject != null)
                    {
                        BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, BPMNElementFactory.GetInstance().CreateSequenceFlow(), startFlowObject, branchStartFlowObject);

                        if (branchOutgoingSequenceFlow != null)
                            branchOutgoingSequenceFlow.SetTarget(joinBpmnGateway);
                    }
                }
            }

            // The flow's single outgoing sequence flow leaves from the join gateway.
            outgoingSequenceFlow = AddOutgoingSequenceFlow(joinBpmnGateway);
        }
	}
}
