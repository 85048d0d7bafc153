/*
 * XML node for a generic "Element" in an XLANGS document. It is typed by its Type attribute,
 * identified by OID, and carries named Property children. It offers property access, child
 * creation through the element factory, wrapping of content in Decision elements, and recursive
 * OID regeneration. It also drives conversion back to BPMN: ConvertInto hands the element to the
 * updater for its type, and those updaters use AddOutgoingSequenceFlow to leave a trailing flow
 * open unless the element ends its Scope or ServiceBody.
 */
namespace PelvoLin.ProcessModeler.Interchange.XLANGS
{
	using System;
	using System.Xml;
	using PelvoLin.ProcessModeler.Core.FlowAnalyser;
	using PelvoLin.ProcessModeler.Core.ObjectModel;
	using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
	using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
	using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

	public class XLANGSElement : XLANGSXmlElement
	{
		public XLANGSElement( XLANGSDocument document, bool isLoading ) : base( "Element", document, isLoading )
		{
		}

		public XLANGSElement( string typeAttr, string oidAttr, XLANGSDocument document ) : base( "Element", document, false )
		{
			Init( typeAttr, oidAttr );
		}

		protected void Init( string typeAttr, string oidAttr )
		{
			TypeAttr = typeAttr;
			OidAttr = oidAttr;
		}

		public string TypeAttr
		{
			get
			{
				return GetAttribute( "Type" );
			}

			set
			{
				SetAttribute( "Type", value );
			}
		}

		public string OidAttr
		{
			get
			{
				return GetAttribute( "OID" );
			}

			set
			{
				SetAttribute( "OID", value );
			}
		}

		public string ParentLinkAttr
		{
			get
			{
				return GetAttribute( "ParentLink" );
			}

			set
			{
				SetAttribute( "ParentLink", value );
			}
		}

		public string NameProperty
		{
			get
			{
				XLANGSProperty property = GetProperty( "Name" );
				if( property != null )
				{
					return property.ValueAttr;
				}

				return string.Empty;
			}

			set
			{
				// A null or empty name removes the property instead of storing an empty value, so
				// the getter then returns an empty string.
				if ( value == null || value == string.Empty )
				{
					RemoveProperty( "Name" );
					return;
				}

				// Only the platform's newline sequence is replaced, so a name "a" + NewLine + "b"
				// is stored as "a b".
				SetProperty( "Name", value.Replace( Environment.NewLine, " " ) );
			}
		}

		public XLANGSProperty GetProperty( string nameAttr )
		{
			// The child axis matches only direct Property children whose Name attribute equals the
			// argument. HasProperty treats a null result as absent.
			return ( XLANGSProperty ) SelectSingleElement( "child::" + XmlNameUtil.Instance.Name( "Property", "om" ) + "[@Name='" + nameAttr + "']" );
		}

		public bool HasProperty( string nameAttr )
		{
			return GetProperty( nameAttr ) != null;
		}

		public void SetProperty( string nameAttr, string val )
		{
			XLANGSProperty property = MakeOrGetProperty( nameAttr );
			property.ValueAttr = val;
		}

		/// <summary>
		/// Booleans are stored as the strings "True" and "False".
		/// </summary>
		public void SetProperty( string nameAttr, bool val )
		{
			XLANGSProperty property = MakeOrGetProperty( nameAttr );
			property.ValueAttr = val ? "True" : "False";
		}

		public void RemoveProperty( string nameAttr )
		{
			if ( HasProperty( nameAttr ) )
			{
				RemoveChild( GetProperty( nameAttr ) );
			}
		}

		/// <summary>
		/// Reusing an existing property keeps setters from adding a second Property with the same
		/// name.
		/// </summary>
		public XLANGSProperty MakeOrGetProperty( string nameAttr )
		{
			if ( HasProperty( nameAttr ) )
			{
				return GetProperty( nameAttr );
			}

			return( XLANGSProperty) AppendChild( new XLANGSProperty( nameAttr, XlangsDocument ) );
		}

		public static XLANGSElement CreateElement( XLANGSDocument xlangsDocument, bool isLoading )
		{
			return new XLANGSElement( xlangsDocument, isLoading );
		}

		public void CreateChild( FAObject faObject )
		{
			Element.ElementFactory.Instance.Make( this, faObject );
		}

		public XLANGSElement CreateConditionalChild( FAObject faObject, string condition, string baseOid )
		{
			// All three IDs are derived from the same base, for the decision, its conditioned
			// branch and its else branch.
			return CreateConditionalChild( faObject, condition, XlangsDocument.GetDerivedGuid( baseOid ), XlangsDocument.GetDerivedGuid( baseOid ), XlangsDocument.GetDerivedGuid( baseOid ) );
		}

		public XLANGSElement CreateConditionalChild( FAObject faObject, string condition, string decisionOid, string decisionBranchOid, string elseDecisionBranchOid )
		{
			// The Decision is appended to this element and then filled. The conditioned branch
			// holds the content, and the else branch stays empty.
			XLANGSElement decision = ( XLANGSElement ) AppendChild( new XLANGSElement( "Decision", decisionOid, XlangsDocument ) );
			( new Element.Structure.DecisionUpdater( decision ) ).Update( faObject, condition, decisionBranchOid, elseDecisionBranchOid );

			return decision;
		}

		public XLANGSElement CreateConditionalChild( XLANGSElement child, string condition, string baseOid )
		{
			return CreateConditionalChild( child, condition, XlangsDocument.GetDerivedGuid( baseOid ), XlangsDocument.GetDerivedGuid( baseOid ), XlangsDocument.GetDerivedGuid( baseOid ) );
		}

		public XLANGSElement CreateConditionalChild( XLANGSElement child, string condition, string decisionOid, string decisionBranchOid, string elseDecisionBranchOid )
		{
			XLANGSElement decision = ( XLANGSElement ) AppendChild( new XLANGSElement( "Decision", decisionOid, XlangsDocument ) );
			( new Element.Structure.DecisionUpdater( decision ) ).Update( child, condition, decisionBranchOid, elseDecisionBranchOid );

			return decision;
		}

		/// <summary>
		/// With recursive set, every descendant element also gets an OID derived from the same
		/// base.
		/// </summary>
		public void ReplaceOids( string baseGuid, bool recursive )
		{
			OidAttr = XlangsDocument.GetDerivedGuid( baseGuid );

			if ( recursive )
			{
				ReplaceChildOids( baseGuid, recursive );
			}
		}

		public void ReplaceChildOids( string baseGuid, bool recursive )
		{
			// Only XLANGSElement children are visited, so Property nodes keep their contents.
			foreach ( XmlNode xn in ChildNodes )
			{
				if ( xn is XLANGSElement )
				{
					( ( XLANGSElement ) xn ).ReplaceOids( baseGuid, recursive );
				}
			}
		}

		/// <summary>
		/// Each supported type is handed to its own updater. Any other type, for example a
		/// DecisionBranch, yields null outputs, which callers must handle.
		/// </summary>
		public void ConvertInto( BPMNPool containingPool, BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject, out BPMNSequenceFlow outgoingSequenceFlow )
		{
			switch ( TypeAttr )
			{
				case "Compensate":
					( new Element.General.CompensateUpdater( this ) ).ConvertInto( containingPool, containingSubProcess, out startFlowObject, out outgoingSequenceFlow );
					break;

				case "Decision":
					( new Element.Structure.DecisionUpdater( this ) ).ConvertInto( containingPool, containingSubProcess, out startFlowObject, out outgoingSequenceFlow );
					break;

				case "Delay":
					( new Element.General.DelayUpdater( this ) ).ConvertInto( containingPool, containingSubProcess, out startFlowObject, out outgoingSequenceFlow );
					break;

				case "Listen":
					( new Element.Structure.ListenUpdater( this ) ).ConvertInto( containingPool, containingSubProcess, out startFlowObject, out outgoingSequenceFlow );
					break;

				case "Parallel":
					( new Element.Structure.ParallelUpdater( this ) ).ConvertInto( containingPool, containingSubProcess, out startFlowObject, out outgoingSequenceFlow );
					break;

				case "Receive":
					( new Element.Basic.ReceiveUpdater( this ) ).ConvertInto( containingPool, containingSubProcess, out startFlowObject, out outgoingSequenceFlow );
					break;

				case "Scope":
					( new Element.General.ScopeUpdater( this ) ).ConvertInto( containingPool, containingSubProcess, out startFlowObject, out outgoingSequenceFlow );
					break;

				case "Send":
					( new Element.Basic.SendUpdater( this ) ).ConvertInto( containingPool, containingSubProcess, out startFlowObject, out outgoingSequenceFlow );
					break;

				case "Task":
					( new Element.Basic.TaskUpdater( this ) ).ConvertInto( containingPool, containingSubProcess, out startFlowObject, out outgoingSequenceFlow );
					break;

				case "Terminate":
					( new Element.General.TerminateUpdater( this ) ).ConvertInto( containingPool, containingSubProcess, out startFlowObject, out outgoingSequenceFlow );
					break;

				case "Throw":
					( new Element.General.ThrowUpdater( this ) ).ConvertInto( containingPool, containingSubProcess, out startFlowObject, out outgoingSequenceFlow );
					break;

				case "While":
					( new Element.Structure.LoopWhileUpdater( this ) ).ConvertInto( containingPool, containingSubProcess, out startFlowObject, out outgoingSequenceFlow );
					break;

				default:
					startFlowObject = null;
					outgoingSequenceFlow = null;
					break;
			}
		}

		public BPMNSequenceFlow AddOutgoingSequenceFlow( BPMNFlowObject bpmnFlowObject )
		{
			BPMNSequenceFlow bpmnSequenceFlow = null;

			// The last element of a Scope or ServiceBody returns null, so no dangling flow is
			// created. Otherwise the new flow has its source set here and its target left for the
			// caller.
			if ( ! IsEndActivity() )
			{
				bpmnSequenceFlow = BPMNElementFactory.GetInstance().CreateSequenceFlow();
				XLANGSUtil.Instance.UpdateConvertedBpmnElement( bpmnFlowObject.GetPool(), bpmnFlowObject.GetContainingSubProcess(), bpmnSequenceFlow );

				bpmnSequenceFlow.SetSource( bpmnFlowObject );
			}

			return bpmnSequenceFlow;
		}

		public bool IsEndActivity()
		{
			// An element counts as the end only when it has no next sibling and its parent is a
			// Scope or ServiceBody element. The last element inside a DecisionBranch therefore
			// still gets a flow, which DecisionUpdater redirects to its join.
			if ( NextSibling == null && ParentNode is XLANGSElement )
			{
				if ( ( ( XLANGSElement ) ParentNode ).TypeAttr == "Scope" || ( ( XLANGSElement ) ParentNode ).TypeAttr == "ServiceBody" )
				{
					return true;
				}
			}

			return false;
		}
	}
}
