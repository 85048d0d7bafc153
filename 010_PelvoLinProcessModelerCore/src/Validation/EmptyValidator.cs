/*
 * Implements every IValidator overload as an empty method, so a derived validator overrides only
 * the object types it checks and passes all others without adding a violation.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Core.Validation
{
	/// <summary>
	/// A validator without rules; validators derive from it and override the types they check.
	/// </summary>
	public class EmptyValidator : IValidator
	{
		public virtual void Validate(BPMNObject bpmnObject) { }
		public virtual void Validate(BPMNDiagram diagram) { }
		/// <summary>
		/// BPMNDeepValidator overrides this and the sub-process overload to run its reachability
		/// search over the whole flow.
		/// </summary>
		public virtual void Validate(BPMNProcess process) { }
		public virtual void Validate(BPMNPool pool) { }
		/// <summary>
		/// BPMNInterValidator overrides this to flag missing incoming or outgoing sequence flows.
		/// </summary>
		public virtual void Validate(BPMNFlowObject flowObject) { }
		public virtual void Validate(BPMNActivity activity) { }
		public virtual void Validate(BPMNTask task) { }
		public virtual void Validate(BPMNSubProcess subProcess) { }
		public virtual void Validate(BPMNGateway gateway) { }
		public virtual void Validate(BPMNStartEvent startEvent) { }
		public virtual void Validate(BPMNIntermediateEvent intermediateEvent) { }
		public virtual void Validate(BPMNEndEvent endEvent) { }
		public virtual void Validate(BPMNSequenceFlow sequenceFlow) { }
		public virtual void Validate(BPMNMessageFlow messageFlow) { }
	}
}
