using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

using PelvoLin.ProcessModeler.Core.FlowAnalyser;

using PelvoLin.ProcessModeler.Interchange.BPEL.Core.StructureActivity;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.GeneralActivity;


namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core
{
	/// <summary>
	/// Base for every BPEL activity. Subclasses override ConvertInto to produce the matching BPMN
	/// objects.
	/// </summary>
	public abstract class BPELActivity : BPELElement
	{
		/// <summary>
		/// Local names of all activity elements.
		/// </summary>
		public static string[] ActivityNames = { "receive", "reply", "invoke", "assign", "throw", "terminate", "wait", "empty", "sequence", "switch", "while", "pick", "flow", "scope", "compensate" };

		public BPELActivity (string elementName, BPELDocument document, bool isLoading)
			: base (elementName, document, isLoading)
		{
		}

		public BPELActivity (string elementName, BPELDocument document)
			: base (elementName, document, false)
		{
		}

		public BPELActivity (string elementName, string pmId, BPELDocument document)
			: base (elementName, pmId, document)
		{
		}
        
		public BPELActivity (string elementName, string pmId, string name, BPELDocument document)
			: base (elementName, pmId, name, document)
		{
		}

		/// <summary>
		/// Name, id and KPIs come from the BPMN element; a null element leaves all of them unset.
		/// </summary>
		public BPELActivity (string elementName, BPMNElement bpmnElement, BPELDocument document)
			: base (elementName, document, false)
		{
			this.SetNameAndId (bpmnElement);
			this.SetKPIs (bpmnElement);
		}

		#region BPEL Creation

		/// <summary>
		/// If the factory returns null, the appended child is skipped by the null-tolerant
		/// AppendChild.
		/// </summary>
		public void CreateChild (FAObject faObject)
		{
			this.AppendChild (ActivityFactory.Instance.Make (this, faObject, this.BpelDocument));
		}

		public static BPELActivity CreateChildActivityOrEmpty (BPELElement parent, FAObject faObject)
		{
			BPELActivity newActivity = ActivityFactory.Instance.Make (parent, faObject, parent.BpelDocument);

			// in case a non supported bpel activity appears, an empty will be created
			if (newActivity == null) newActivity = new BPELEmpty (parent.BpelDocument.GetDerivedGuid (parent.BpelDocument.ProcessPmId), parent.BpelDocument);

			parent.AppendChild (newActivity);
			return newActivity;
		}
		#endregion

		#region BPMN Conversion

		/// <summary>
		/// The default produces nothing; both out values are null.
		/// </summary>
		public virtual void ConvertInto (BPMNPool containingPool, BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject, out BPMNSequenceFlow outgoingSequenceFlow)
		{
			startFlowObject = null;
			outgoingSequenceFlow = null;
		}

		/// <summary>
		/// Add an outgoing sequence flow to the given BPMN flow object. This flow will be with an 
		/// undefined target.
		/// </summary>
		/// <param name="bpmnFlowObject">The BPMN flow object on which an outgoing sequence flow will be added.</param>
		/// <returns>The added BPMN sequence flow.</returns>
		protected BPMNSequenceFlow AddOutgoingSequenceFlow (BPMNFlowObject bpmnFlowObject)
		{
			BPMNSequenceFlow bpmnSequenceFlow = null;

			// There is no outgoing SequenceFlow for EndEvent!
			if (!this.IsEndActivity ())
			{
				bpmnSequenceFlow = BPMNElementFactory.GetInstance ().CreateSequenceFlow ();
				BPELUtil.Instance.UpdateConvertedBpmnElement (bpmnFlowObject.GetPool (), bpmnFlowObject.GetContainingSubProcess (), bpmnSequenceFlow);
				bpmnSequenceFlow.SetSource (bpmnFlowObject);
			}

			return bpmnSequenceFlow;
		}

		/// <summary>
		/// Used to determin whether activity or one of its parents is end in the Process context.
		/// </summary>
		/// <returns>Whether activity is end activity.</returns>
		protected bool IsEndActivity ()
		{
			if (this.NextSibling == null)
			{
				// The last activity in a sequence is an end only if the sequence itself is one.
				// The last child of a scope or process is always an end. Any other parent, or
				// having a next sibling, means it is not an end.
				if (this.ParentNode is BPELSequence) return ((BPELSequence) this.ParentNode).IsEndActivity ();
				else if (this.ParentNode is BPELScope || this.ParentNode is BPELProcess) return true;
			}
			return false;
		}
		#endregion
	}
}
