/*
 * Maps an event-based branch to an XLANG/s Listen and back. Update adds one ListenBranch per
 * outgoing sequence flow and pairs each, by position, with a child of the flow-analyser branch.
 * ConvertInto works the other way. It builds a split gateway and a merge gateway, both Exclusive
 * with ExclusiveType Event, and turns each ListenBranch into a chain. Each chain gets a flow from
 * the split, and its last flow is pointed at the merge. The merge gateway's outgoing flow is
 * returned as the construct's exit.
 */
using System;
using System.Collections;
using System.Xml.XPath;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Elements;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Element.General;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Structure
{
	/// <summary>
	/// Summary description for ListenUpdater.
	/// </summary>
	public class ListenUpdater : BranchUpdater
	{
    public ListenUpdater   (XLANGSElement xlangsElement) : base (xlangsElement)
    {
    }    

    public override void Update (FABranch faBranch)
    {
      base.Update (faBranch);
      ArrayList children = faBranch.GetChildren ();

      // When the flow count and child count differ, no ListenBranch is emitted at all. The pairing
      // relies on GetOutgoingSequenceFlows and GetChildren listing items in matching order.
      if (this.BpmnFlowObject != null && this.BpmnFlowObject.CountOutgoingSequenceFlows() == children.Count)
      {
        int n = 0;
        XLANGSElement xlangsListenBranch;

        foreach (BPMNSequenceFlow bpmnOutgoingSequenceFlow in this.BpmnFlowObject.GetOutgoingSequenceFlows())
        {
          xlangsListenBranch = (XLANGSElement) this.XlangsElement.AppendChild 
            (new XLANGSElement ("ListenBranch", bpmnOutgoingSequenceFlow.GetExternalId(), this.XlangsDocument));

          // Copies the sequence flow's name and documentation onto the ListenBranch and sets its
          // parent link.
          new global::PelvoLin.ProcessModeler.Interchange.XLANGS.Elements.ElementUpdater 
            (xlangsListenBranch).UpdateElement (bpmnOutgoingSequenceFlow);

          xlangsListenBranch.CreateChild ((FAObject) children [n]);
          n++;
        }
      }
    }

    public void ConvertInto (BPMNPool containingPool, BPMNSubProcess containingSubProcess,
      out BPMNFlowObject startFlowObject, out BPMNSequenceFlow outgoingSequenceFlow)
    {
      startFlowObject = BPMNElementFactory.GetInstance ().CreateGateway ();
      // Only the split gateway is passed this XLANGS element; the merge gateway is built without
      // it.
      XLANGSUtil.Instance.UpdateConvertedBpmnElement (containingPool, containingSubProcess, startFlowObject, this.XlangsElement);
      startFlowObject.GetAttributeByName ("GatewayType").SetStringAttributeValue ("Exclusive");
      startFlowObject.GetAttributeByName ("ExclusiveType").SetStringAttributeValue ("Event");
      BPMNFlowObject bpmnMergeGateway = BPMNElementFactory.GetInstance ().CreateGateway ();
      XLANGSUtil.Instance.UpdateConvertedBpmnElement (containingPool, containingSubProcess, bpmnMergeGateway);
      bpmnMergeGateway.GetAttributeByName ("GatewayType").SetStringAttributeValue ("Exclusive");
      bpmnMergeGateway.GetAttributeByName ("ExclusiveType").SetStringAttributeValue ("Event");
      BPMNFlowObject bpmnChildFlowObject;
      BPMNSequenceFlow bpmnLastChildOutgoingSequenceFlow, bpmnSequenceFlow;

      foreach (XLANGSElement xlangsListenBranch in this.XlangsElement.GetChildElements ("ListenBranch"))
      {
        ConvertListenBranchInto (xlangsListenBranch, containingPool, containingSubProcess,
          out bpmnChildFlowObject, out bpmnLastChildOutgoingSequenceFlow);

        // A branch that yields no start object gets no flow from the split. A branch whose last
        // flow is null is not connected to the merge.
        if (bpmnChildFlowObject != null)
        {
          bpmnSequenceFlow = BPMNElementFactory.GetInstance ().CreateSequenceFlow ();
          XLANGSUtil.Instance.UpdateConvertedBpmnElement (containingPool, containingSubProcess, bpmnSequenceFlow, startFlowObject,
            bpmnChildFlowObject);
         
          if (bpmnLastChildOutgoingSequenceFlow != null)
          {
            bpmnLastChildOutgoingSequenceFlow.SetTarget (bpmnMergeGateway);
          }
        }
      }

      outgoingSequenceFlow = this.XlangsElement.AddOutgoingSequenceFlow (bpmnMergeGateway);
    }

    private static void ConvertListenBranchInto (XLANGSElement xlangsListenBranch, BPMNPool containingPool,
      BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject,
      out BPMNSequenceFlow outgoingSequenceFlow)
    {
      startFlowObject = null;
      BPMNSequenceFlow bpmnLastChildOutgoingSequenceFlow = null;
      BPMNFlowObject bpmnChildStartFlowObject;
      BPMNSequenceFlow bpmnChildOutgoingSequenceFlow;

      foreach (XLANGSElement child in xlangsListenBranch.GetChildElements ())
      {
        // The first child whose parent link starts with "ListenBranch" (for example
        // "ListenBranch_Statement") is converted first, wherever it sits, and becomes the chain
        // start.
        if (child.ParentLinkAttr.StartsWith ("ListenBranch"))
        {
          child.ConvertInto (containingPool, containingSubProcess, out bpmnChildStartFlowObject,
            out bpmnChildOutgoingSequenceFlow);
          startFlowObject = bpmnChildStartFlowObject;
          bpmnLastChildOutgoingSequenceFlow = bpmnChildOutgoingSequenceFlow;
          break;
        }
      }

      foreach (XLANGSElement child in xlangsListenBranch.GetChildElements ())
      {
        // The remaining children are chained in document order, each new start becoming the target
        // of the previous outgoing flow. Example: [Receive with ListenBranch link, Task] makes the
        // Receive's flow target the Task, and the Task's flow is returned.
        if (!child.ParentLinkAttr.StartsWith ("ListenBranch"))
        {
          child.ConvertInto (containingPool, containingSubProcess, out bpmnChildStartFlowObject,
            out bpmnChildOutgoingSequenceFlow);

          // A child that converts to no start object is skipped, and the previous outgoing flow
          // stays open.
          if (bpmnChildStartFlowObject != null)
          {
            if (startFlowObject == null)
            {
              startFlowObject = bpmnChildStartFlowObject;
            }
            else if (bpmnLastChildOutgoingSequenceFlow != null)
            {
              bpmnLastChildOutgoingSequenceFlow.SetTarget (bpmnChildStartFlowObject);
            }

            bpmnLastChildOutgoingSequenceFlow = bpmnChildOutgoingSequenceFlow;
          }
        }
      }

      outgoingSequenceFlow = bpmnLastChildOutgoingSequenceFlow;
    }
	}
}
