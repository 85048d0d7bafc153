using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Core.Validation
{
	/// <summary>
	/// A set of rules. An object passes itself to the overload of its own type and of each of its
	/// base types (BPMNObject.Validate), and a rule that fails adds a violation to the object.
	/// </summary>
	public interface IValidator
	{
		void Validate(BPMNObject bpmnObject);
		void Validate(BPMNDiagram diagram);
		void Validate(BPMNProcess process);
		void Validate(BPMNPool pool);
		void Validate(BPMNFlowObject flowObject);
		void Validate(BPMNActivity activity);
		void Validate(BPMNTask task);
		void Validate(BPMNSubProcess subProcess);
		void Validate(BPMNGateway gateway);
		void Validate(BPMNStartEvent startEvent);
		void Validate(BPMNIntermediateEvent intermediateEvent);
		void Validate(BPMNEndEvent endEvent);
		void Validate(BPMNSequenceFlow sequenceFlow);
		void Validate(BPMNMessageFlow messageFlow);
	}
}
