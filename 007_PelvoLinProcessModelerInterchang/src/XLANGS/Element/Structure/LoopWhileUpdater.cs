/*
 * Builds the XLANG/s side of a while loop from a flow-analysis loop and converts that element back
 * into BPMN. Update(FALoop) runs the base loop update first, then stores the loop condition as the
 * element's expression and, for a loop ending in a split, adds a child for the loop's branch.
 * ConvertInto turns the element into an exclusive gateway with the loop body converted as a
 * sequence, a conditional flow into the body and the body's returned flow pointed back at the
 * gateway.
 */
using System;
using System.Resources;

using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Structure
{
	/// <summary>
	/// Description of LoopWhileUpdater.
	/// </summary>
	public class LoopWhileUpdater : LoopUpdater
	{
		public LoopWhileUpdater(XLANGSElement xlangsElement) : base(xlangsElement)
		{
		}
		
		/// <summary>
		/// Update update-method.
		/// </summary>
		/// <param name="faLoop"></param>
		public override void Update(FALoop faLoop)
		{
			base.Update(faLoop);
			ExpressionProperty = GetLoopCondition(faLoop);
			if (faLoop.End is FASplit)
			{
				// Only the split's branch at LoopIndex becomes the child; other branches of the
				// split are not added here.
				XlangsElement.CreateChild((FAObject)((FASplit) faLoop.End).NextFlow[faLoop.LoopIndex]);
			}
		}
		
		/// <summary>
		/// Update update-method.
		/// </summary>
		/// <param name="expression"></param>
		public void Update(string expression)
		{
			UpdateParentLink();
			this.ExpressionProperty = expression;
		}
		
		/// <summary>
		/// Converter convert-method.
		/// </summary>
		/// <param name="containingPool"></param>
		/// <param name="containingSubProcess"></param>
		/// <param name="startFlowObject"></param>
		/// <param name="outgoingSequenceFlow"></param>
		public void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject, out BPMNSequenceFlow outgoingSequenceFlow)
		{
			startFlowObject = BPMNElementFactory.GetInstance().CreateGateway();
			XLANGSUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, startFlowObject, XlangsElement);
			startFlowObject.GetAttributeByName("GatewayType").SetStringAttributeValue("Exclusive");
			
			BPMNFlowObject endFlowObject;
			BPMNSequenceFlow incomingSequenceFlow;
			new SequenceUpdater(XlangsElement).ConvertInto(containingPool, containingSubProcess, out endFlowObject, out incomingSequenceFlow);
			// Without both ends the body adds no conditional flow, and the gateway keeps only its
			// default outgoing flow.
			if ((endFlowObject != null) && (incomingSequenceFlow != null))
			{
				BPMNSequenceFlow newSequenceFlow = BPMNElementFactory.GetInstance().CreateSequenceFlow();
				XLANGSUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, newSequenceFlow, startFlowObject, endFlowObject);
				// The loop condition guards the entry into the body.
				SupportingTypeUtil.Instance.SetExpressionBody(newSequenceFlow, ExpressionProperty);
				// Retargeting this flow to the gateway closes the cycle, so each pass through the
				// body returns to the condition.
				incomingSequenceFlow.SetTarget(startFlowObject);
			}
			outgoingSequenceFlow = XlangsElement.AddOutgoingSequenceFlow(startFlowObject);
			// As the default flow of an exclusive gateway, this flow is taken when the loop
			// condition does not hold, which makes it the loop's exit.
			outgoingSequenceFlow.GetAttributeByName("ConditionType").SetStringAttributeValue("Default");
		}
	}
}
