/*
 * Maps a catch element both ways between the BPMN model and the XLANGS tree. On export,
 * UpdateElement copies an error event's error code into the element's ExceptionType property and
 * builds the catch body from the flow-analysis child. On import, ConvertInto rebuilds an error
 * intermediate event from that property, converts the body as a sequence, and links the event to
 * the body's first flow object.
 */
namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.General
{
	using PelvoLin.ProcessModeler.Core.FlowAnalyser;
	using PelvoLin.ProcessModeler.Core.ObjectModel;
	using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
	using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
	using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
	using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
	using PelvoLin.ProcessModeler.Interchange.XLANGS.Elements;
	using PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Structure;

	public class CatchUpdater : ElementUpdater
	{
		public CatchUpdater( XLANGSElement xlangsElement ) : base( xlangsElement )
		{
		}

		public void UpdateElement( BPMNIntermediateEvent bpmnIntermediateEvent, FAObject faChild )
		{
			base.UpdateElement( bpmnIntermediateEvent );

			if ( bpmnIntermediateEvent.IsEventTypeError )
			{
				// Only error events carry an ErrorCode detail, which is why this lookup sits
				// inside the type check.
				string errorCode = ( ( BPMNSupportingType ) bpmnIntermediateEvent.GetEventDetail() ).GetAttributeByName( "ErrorCode" ).GetStringAttributeValue();

				// A null or empty code leaves ExceptionType unset, and ConvertInto then leaves the
				// rebuilt event's ErrorCode untouched.
				if ( errorCode != null && errorCode != string.Empty )
				{
					XlangsElement.SetProperty( "ExceptionType", errorCode );
				}
			}

			XlangsElement.CreateChild( faChild );
		}

		public void ConvertInto( BPMNPool containingPool, BPMNSubProcess containingSubProcess, out BPMNSequenceFlow outgoingSequenceFlow, BPMNSubProcess target )
		{
			// The event is set to the error type before the ExceptionType copy below, because that
			// copy reads the ErrorCode attribute from the event's detail.
			BPMNIntermediateEvent bpmnIntermediateEvent = BPMNElementFactory.GetInstance().CreateIntermediateEvent();
			bpmnIntermediateEvent.SetEventTypeError();
			XLANGSUtil.Instance.UpdateConvertedBpmnElement( containingPool, containingSubProcess, bpmnIntermediateEvent, XlangsElement );
			bpmnIntermediateEvent.SetTarget( target );

			if ( XlangsElement.HasProperty( "ExceptionType" ) )
			{
				( ( BPMNSupportingType ) bpmnIntermediateEvent.GetEventDetail() ).GetAttributeByName( "ErrorCode" ).SetStringAttributeValue( XlangsElement.GetProperty( "ExceptionType" ).ValueAttr );
			}

			BPMNFlowObject outgoingFlowObject;
			( new SequenceUpdater( XlangsElement ) ).ConvertInto( containingPool, containingSubProcess, out outgoingFlowObject, out outgoingSequenceFlow );

			// An empty body yields no start object, so the event gets no outgoing sequence flow.
			if ( outgoingFlowObject != null )
			{
				XLANGSUtil.Instance.UpdateConvertedBpmnElement( containingPool, containingSubProcess, BPMNElementFactory.GetInstance().CreateSequenceFlow(), bpmnIntermediateEvent, outgoingFlowObject );
			}
		}
	}
}
