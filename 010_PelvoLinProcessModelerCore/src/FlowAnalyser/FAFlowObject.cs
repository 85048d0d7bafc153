using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Core.FlowAnalyser
{
	/// <summary>
	/// An object of the flow made for one flow object of the diagram. A flow object that merges
	/// or splits the flow is made of several: a merge in front, the object itself, a split
	/// behind (a gateway has no object of its own when it merges or splits).
	/// </summary>
	public abstract class FAFlowObject : FAObject
	{
		private readonly BPMNFlowObject bpmnFlowObject;

		protected FAFlowObject(BPMNFlowObject bpmnFlowObject)
		{
			this.bpmnFlowObject = bpmnFlowObject;
		}

		/// <summary>
		/// The flow object, or null for the split of several starts and the merge that the
		/// analysis adds.
		/// </summary>
		public BPMNFlowObject GetBPMNFlowObject()
		{
			return bpmnFlowObject;
		}

		public override string ExportName(bool unique)
		{
			if (bpmnFlowObject == null || Registry == null)
			{
				return string.Empty;
			}
			return Registry.GetNameByExternalId(bpmnFlowObject.GetExternalId(), unique);
		}

		internal override BPMNFlowObject LastFlowObject
		{
			get { return bpmnFlowObject; }
		}
	}
}
