/*
 * Builds an XLANGS parallel structure from a flow-analyser branch and converts it back into BPMN
 * gateways. Update appends ParallelBranch children for the branch's paths and then tidies up: with
 * no branches the element removes itself, and with exactly one branch that branch's contents
 * replace the element in its parent. ConvertInto creates a parallel split gateway and converts
 * each ParallelBranch through SequenceUpdater. It then connects the split to each branch start and
 * each branch end to a parallel merge gateway, and hands the merge's new outgoing flow back to the
 * caller.
 */
using System;
using System.Collections;
using System.Xml;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Elements;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Structure
{
	/// <summary>
	///  updates XLANGS element for spliting activities.
	/// </summary>
	public class ParallelUpdater : BranchUpdater
	{
		public ParallelUpdater(XLANGSElement xlangsElement) : base(xlangsElement)
		{
		}


		public override void Update(FABranch faBranch)
		{
			base.Update(faBranch);

			ArrayList splitedFaObjects = faBranch.GetChildren();
			FASplit faSplit = faBranch.GetSplit();
			if (faSplit != null)
			{
				// When the BPMN object has no more outgoing flows than the analyser has paths,
				// flows and paths are matched by position. Example: 3 flows and 3 paths with path
				// 1 empty gives branches only for flows 0 and 2, each named by its flow's external
				// id.
				if (this.BpmnFlowObject != null && this.BpmnFlowObject.CountOutgoingSequenceFlows() <= splitedFaObjects.Count)
				{
					// more or as many empty paths as paths ==> there is a path for each direction
					HandleErrorFlow(faBranch);
					
					int i = 0;
					foreach (BPMNSequenceFlow outgoingSequenceFlow in this.BpmnFlowObject.GetOutgoingSequenceFlows())
					{
						if (!this.IsEmptyFlow(splitedFaObjects, i))
						{
							XLANGSElement xlangsParallelBranch = new XLANGSElement("ParallelBranch", outgoingSequenceFlow.GetExternalId(), this.XlangsDocument);
							// AppendChild returns the appended branch, which the updater then ties
							// to the outgoing sequence flow.
							new XLANGS.Elements.ElementUpdater((XLANGSElement)this.XlangsElement.AppendChild(xlangsParallelBranch)).UpdateElement(outgoingSequenceFlow);
							
							xlangsParallelBranch.CreateChild((FAObject)splitedFaObjects[i]);
						}
						// The index advances for empty paths too, so the i-th flow stays paired
						// with the i-th path.
						i++;
					}
				}
				else
				{
					// there is less empty paths than existing paths ==> some paths are missing because they contain no activities
					// create already created paths
					foreach (FAObject nextFaObject in faSplit.NextFlow)
					{
						// In this case a branch is appended for every path, empty or not. Its id
						// is derived from the path's first flow object, or from the process oid
						// when the path does not start with a flow object.
						string sourceGuid;
						if (nextFaObject.GetStartObject() is FAFlowObject)
						{
							sourceGuid = ((FAFlowObject)nextFaObject.GetStartObject()).GetBPMNFlowObject().GetExternalId();
						}
						else
						{
							sourceGuid = this.XlangsDocument.ProcessOid;
						}
						
						XLANGSElement xlangsParallelBranch = (XLANGSElement)this.XlangsElement.AppendChild(new XLANGSElement("ParallelBranch", this.XlangsDocument.GetDerivedGuid(sourceGuid), this.XlangsDocument));
						new XLANGS.Elements.ElementUpdater(xlangsParallelBranch).UpdateParentLink();

						// Empty paths keep an empty ParallelBranch so the number of branches still
						// matches the split's flows.
						if (!this.IsEmptyFlow(nextFaObject))
						{
							xlangsParallelBranch.CreateChild(nextFaObject);
						}
					}
				}
				
				// if all pathes are empty ==> nothing was created; delete this structure activity
				if (this.XlangsElement.ChildNodes.Count == 0)
				{
					// After this the element is detached, so nothing further may use its
					// ParentNode.
					this.XlangsElement.ParentNode.RemoveChild(this.XlangsElement);
				}
				else if (this.XlangsElement.ChildNodes.Count == 1)
				{
					// there is only one parallel branch => no split ==> dissolve
					for (int i = this.XlangsElement.ChildNodes[0].ChildNodes.Count-1; i >= 0; i--)
					{
						XmlNode insertedChildNode = this.XlangsElement.ParentNode.InsertAfter(this.XlangsElement.ChildNodes[0].ChildNodes[i], this.XlangsElement);
						if (insertedChildNode is XLANGSElement)
						{
							// Moved elements now have a new parent, so their parent link is
							// refreshed.
							new XLANGS.Elements.ElementUpdater((XLANGSElement)insertedChildNode).UpdateParentLink();
						}
					}
					
					this.XlangsElement.ParentNode.RemoveChild(this.XlangsElement);
				}
			}
		}

		public void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject, out BPMNSequenceFlow outgoingSequenceFlow)
		{
			// The split gateway carries this element's data; the merge gateway below is created
			// without it.
			startFlowObject = BPMNElementFactory.GetInstance().CreateGateway();
			XLANGSUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, startFlowObject, this.XlangsElement);
			startFlowObject.GetAttributeByName("GatewayType").SetStringAttributeValue("Parallel");
			
			// mergeBpmnFlowObject
			BPMNFlowObject mergeBpmnFlowObject = BPMNElementFactory.GetInstance().CreateGateway();
			XLANGSUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, mergeBpmnFlowObject);
			mergeBpmnFlowObject.GetAttributeByName("GatewayType").SetStringAttributeValue("Parallel");

			foreach (XLANGSElement parallelBranchXlangsElement in this.XlangsElement.GetChildElements("ParallelBranch"))
			{
				SequenceUpdater sequenceUpdater = new SequenceUpdater(parallelBranchXlangsElement);
				BPMNFlowObject branchFlowObject;
				BPMNSequenceFlow branchOutgoingSequenceFlow;
				sequenceUpdater.ConvertInto(containingPool, containingSubProcess, out branchFlowObject, out branchOutgoingSequenceFlow);
				
				// A branch that yields no flow object is skipped. A branch with a start but no
				// outgoing flow is linked to the split but not to the merge.
				if (branchFlowObject != null)
				{
					// connect start gateway and branch
					XLANGSUtil.Instance.UpdateConvertedBpmnElement(
						containingPool, containingSubProcess,
						BPMNElementFactory.GetInstance().CreateSequenceFlow(),
						startFlowObject, branchFlowObject);
					
					// connect branch and end gateway
					if (branchOutgoingSequenceFlow != null)
					{
						// Setting the target on the branch's open outgoing flow is what connects
						// that branch to the merge gateway.
						branchOutgoingSequenceFlow.SetTarget(mergeBpmnFlowObject);
					}
				}
			}
			
			// The caller attaches what follows the parallel block to this flow leaving the merge.
			outgoingSequenceFlow = this.XlangsElement.AddOutgoingSequenceFlow(mergeBpmnFlowObject);
		}
	}
}
