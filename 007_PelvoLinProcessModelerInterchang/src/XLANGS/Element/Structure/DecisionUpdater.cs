/*
 * Maps a Decision element to and from BPMN exclusive gateways. On export, one DecisionBranch is
 * built for each outgoing sequence flow of the gateway, with the matching flow-analysis child as
 * its content. A branch without a condition always ends up last, as the else branch. The overloads
 * taking a condition build a decision with exactly one conditioned branch and one empty else
 * branch, around either a flow-analysis object or an existing element. On import, ConvertInto
 * turns the decision into a split gateway and a join gateway, with each branch converted in
 * between.
 */
namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Structure
{
	using System.Collections;
	using PelvoLin.ProcessModeler.Core.FlowAnalyser;
	using PelvoLin.ProcessModeler.Core.ObjectModel;
	using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
	using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
	using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
	using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
	using PelvoLin.ProcessModeler.Interchange.XLANGS.Elements;

	public class DecisionUpdater : BranchUpdater
	{
		public DecisionUpdater( XLANGSElement xlangsElement ) : base( xlangsElement )
		{
		}

		public override void Update( FABranch faBranch )
		{
			base.Update( faBranch );

			ArrayList children = faBranch.GetChildren();
			XLANGSElement elseDecisionBranch = null;

			if ( BpmnFlowObject != null )
			{
				// Branches are mapped to children by position, so the counts must agree. If they
				// differ, no flow-based branches are built and only the fallback else branch below
				// is added.
				if ( BpmnFlowObject.CountOutgoingSequenceFlows() == children.Count )
				{
					int i = 0;
					foreach ( BPMNSequenceFlow bpmnSequenceFlow in BpmnFlowObject.GetOutgoingSequenceFlows() )
					{
						XLANGSElement decisionBranch;
						// Once a default branch exists, every later branch is inserted before it.
						// For example, flows A (expression), B (default) and C (expression)
						// produce the order A, C, B.
						if ( elseDecisionBranch == null )
						{
							decisionBranch = ( XLANGSElement ) XlangsElement.AppendChild( new XLANGSElement( "DecisionBranch", bpmnSequenceFlow.GetExternalId(), XlangsDocument ) );
						}
						else
						{
							decisionBranch = ( XLANGSElement ) XlangsElement.InsertBefore( new XLANGSElement( "DecisionBranch", bpmnSequenceFlow.GetExternalId(), XlangsDocument ), elseDecisionBranch );
						}

						( new ElementUpdater( decisionBranch ) ).UpdateElement( bpmnSequenceFlow );

						if ( bpmnSequenceFlow.IsConditionTypeExpression() )
						{
							decisionBranch.SetProperty( "Expression", XLANGSUtil.Instance.GetExpression( bpmnSequenceFlow.GetAttributeByName( "ConditionExpression" ) ) );
						}
						else if ( bpmnSequenceFlow.IsConditionTypeDefault() )
						{
							elseDecisionBranch = decisionBranch;
						}

						// Index i follows the flow enumeration, so child i becomes the content of
						// the i-th branch. An empty flow still gets its branch, just with no
						// content.
						if ( ! IsEmptyFlow( children, i ) )
						{
							decisionBranch.CreateChild( ( FAObject ) children[ i ] );
						}

						i++;
					}
				}
			}

			// Every decision gets an else branch. When none came from a default flow, an empty one
			// is appended here with an ID derived from the gateway.
			if ( elseDecisionBranch == null )
			{
				elseDecisionBranch = ( XLANGSElement ) XlangsElement.AppendChild( new XLANGSElement( "DecisionBranch", XlangsDocument.GetDerivedGuid( BpmnFlowObject ), XlangsDocument ) );
				( new ElementUpdater( elseDecisionBranch ) ).UpdateParentLink();
			}
		}

		/// <summary>
		/// Order matters: the conditioned branch is appended before the else branch, so the else
		/// branch is last.
		/// </summary>
		public void Update( FAObject faObject, string condition, string decisionBranchOid, string elseDecisionBranchOid )
		{
			UpdateParentLink();
			AddDecisionBranch( condition, decisionBranchOid ).CreateChild( faObject );
			AddElseDecisionBranch( elseDecisionBranchOid );
		}

		public void Update( XLANGSElement child, string condition, string decisionBranchOid, string elseDecisionBranchOid )
		{
			UpdateParentLink();
			AddDecisionBranch( condition, decisionBranchOid ).AppendChild( child );
			( new ElementUpdater( child ) ).UpdateParentLink();
			AddElseDecisionBranch( elseDecisionBranchOid );
		}

		/// <summary>
		/// A null condition leaves the branch without an Expression property, which is how
		/// ConvertInto tells an else branch apart and marks it Default.
		/// </summary>
		private XLANGSElement AddDecisionBranch( string condition, string oid )
		{
			XLANGSElement decisionBranch = ( XLANGSElement ) XlangsElement.AppendChild( new XLANGSElement( "DecisionBranch", oid, XlangsDocument ) );
			( new ElementUpdater( decisionBranch ) ).UpdateParentLink();

			if ( condition != null )
			{
				decisionBranch.SetProperty( "Expression", condition );
			}

			return decisionBranch;
		}

		private XLANGSElement AddElseDecisionBranch( string oid )
		{
			return AddDecisionBranch( null, oid );
		}

		/// <summary>
		/// The first gateway stands for this element and becomes startFlowObject. The second
		/// gateway is created without a source element and acts as the join that every branch flows
		/// into.
		/// </summary>
		public void ConvertInto( BPMNPool containingPool, BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject, out BPMNSequenceFlow outgoingSequenceFlow )
		{
			startFlowObject = BPMNElementFactory.GetInstance().CreateGateway();
			XLANGSUtil.Instance.UpdateConvertedBpmnElement( containingPool, containingSubProcess, startFlowObject, XlangsElement );
			startFlowObject.GetAttributeByName( "GatewayType" ).SetStringAttributeValue( "Exclusive" );

			BPMNFlowObject targetFlowObject = BPMNElementFactory.GetInstance().CreateGateway();
			XLANGSUtil.Instance.UpdateConvertedBpmnElement( containingPool, containingSubProcess, targetFlowObject );
			targetFlowObject.GetAttributeByName( "GatewayType" ).SetStringAttributeValue( "Exclusive" );

			foreach ( XLANGSElement decisionBranch in XlangsElement.GetChildElements( "DecisionBranch" ) )
			{
				BPMNFlowObject outgoingFlowObject;
				BPMNSequenceFlow intermediateSequenceFlow;
				( new SequenceUpdater( decisionBranch ) ).ConvertInto( containingPool, containingSubProcess, out outgoingFlowObject, out intermediateSequenceFlow );

				BPMNSequenceFlow bpmnSequenceFlow = BPMNElementFactory.GetInstance().CreateSequenceFlow();
				// An empty branch has no start object, so its conditional flow goes straight from
				// the split to the join.
				if ( outgoingFlowObject != null )
				{
					XLANGSUtil.Instance.UpdateConvertedBpmnElement( containingPool, containingSubProcess, bpmnSequenceFlow, startFlowObject, outgoingFlowObject );
				}
				else
				{
					XLANGSUtil.Instance.UpdateConvertedBpmnElement( containingPool, containingSubProcess, bpmnSequenceFlow, startFlowObject, targetFlowObject );
				}

				if ( decisionBranch.HasProperty( "Expression" ) )
				{
					SupportingTypeUtil.Instance.SetExpressionBody( bpmnSequenceFlow, decisionBranch.GetProperty( "Expression" ).ValueAttr );
				}
				else
				{
					// A branch without an Expression becomes the default flow of the split
					// gateway.
					bpmnSequenceFlow.GetAttributeByName( "ConditionType" ).SetStringAttributeValue( "Default" );
				}

				if ( intermediateSequenceFlow != null )
				{
					// Redirects the branch's trailing open flow onto the join gateway.
					intermediateSequenceFlow.SetTarget( targetFlowObject );
				}
			}

			// Null when this decision is the last element of a Scope or ServiceBody, so no flow
			// leaves the join.
			outgoingSequenceFlow = XlangsElement.AddOutgoingSequenceFlow( targetFlowObject );
		}
	}
}
