using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType
{
	/// <summary>A gate of a gateway: the outgoing sequence flow it leads to and its assignments.</summary>
	public class BPMNGate : BPMNSupportingType
	{
		private BPMNSequenceFlow outgoingSequenceFlow;

		public BPMNGate() : base("Gate")
		{
		}

		public BPMNSequenceFlow GetOutgoingSequenceFlow()
		{
			return outgoingSequenceFlow;
		}

		public bool HasOutgoingSequenceFlow()
		{
			return outgoingSequenceFlow != null;
		}

		public void SetOutgoingSequenceFlow(BPMNSequenceFlow sequenceFlow)
		{
			outgoingSequenceFlow = sequenceFlow;
		}
	}
}
