/*
 * Represents a BPEL sequence that is filled from a flow-analysis sequence and converted back into
 * a chain of BPMN flow objects. Children are built in order through ActivityFactory, and
 * ConvertInto links each converted child to the next through its outgoing sequence flow.
 */
using System.Collections;
using System.Xml;

using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core.StructureActivity
{
	public class BPELSequence : BPELStructureActivity
	{
		private FASequence faSequence;

		private static string[] SequenceChildNameOrder = { "target", "source" };
		protected override string[] ChildNameOrder
		{
			get { return SequenceChildNameOrder; }
		}
			
		
		public BPELSequence(BPELDocument document, bool isLoading) : base("sequence", document, isLoading) {}
		
		public BPELSequence(string pmId, BPELDocument document) : base("sequence", pmId, document)
		{
			this.faSequence = null;
		}

		public BPELSequence(string pmId, BPELActivity activity, BPELDocument document) : base("sequence", pmId, document)
		{
			this.faSequence = null;
			AppendChild(activity);
		}

		/// <summary>
		/// Only this constructor builds children; the others leave faSequence null. The name is set
		/// after the children, and only if it is non-empty.
		/// </summary>
		public BPELSequence(FASequence faSequence, BPELDocument document) : base("sequence", document)
		{
			this.faSequence = faSequence; 
			CreateChildren();

			string name = faSequence.ExportName(true);
			if (name != null && name.Length > 0)
			{
				SetAttribute("name", name);		
			} 
		}
		
		public void AddChildren(ICollection children)
		{
			foreach (FAObject fo in children)
			{
				BPELActivity activity = ActivityFactory.Instance.Make(this, fo, BpelDocument);
            	// A nested sequence without the modeler id attribute is flattened: its children
            	// are moved into this sequence instead of keeping the wrapper.
            	if (activity is BPELSequence && !activity.HasAttribute("id", "http://www.modeler-vendor.example/schemas/bpel/pm/"))
            	{
            		// AppendChild removes the node from its current parent, so index 0 is always
            		// the next child, and the loop ends when the wrapper is empty.
            		while (activity.ChildNodes.Count > 0)
            		{
						AppendChild(activity.ChildNodes[0]);
            		}
            	}
            	else
            	{
					AppendChild(activity);
            	}
			}
		}
		
		private void CreateChildren()
		{
			AddChildren(this.faSequence.GetChildren());
		}
    
		public override void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject, out BPMNSequenceFlow outgoingSequenceFlow)
		{
			startFlowObject = null;
			BPMNSequenceFlow currentSequenceFlow = null;
			
			foreach (XmlNode childNode in ChildNodes)
			{
				if (childNode is BPELActivity)
				{
					BPMNFlowObject bpmnFlowObject;
					BPMNSequenceFlow outgoingConnection; 
					
					((BPELActivity) childNode).ConvertInto(containingPool, containingSubProcess, out bpmnFlowObject, out outgoingConnection);
					// Children that yield no flow object are skipped without breaking the chain.
					if (bpmnFlowObject != null)
					{
						if (startFlowObject == null)
						{
							startFlowObject = bpmnFlowObject;
						}
						else
						{
							if (currentSequenceFlow != null)
							{
								currentSequenceFlow.SetTarget(bpmnFlowObject);
							}
						}
						// If a child returns no outgoing flow, the next converted object is left
						// unconnected.
						currentSequenceFlow = outgoingConnection;
					}
				}
			}
			// For an empty sequence both outputs are null; otherwise the last linked child's
			// outgoing flow is returned.
			outgoingSequenceFlow = currentSequenceFlow;
		}
	}
}
