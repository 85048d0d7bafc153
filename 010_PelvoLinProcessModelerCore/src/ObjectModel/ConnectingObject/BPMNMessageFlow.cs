using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject
{
	/// <summary>A message flow between pools or flow objects of different pools.</summary>
	public class BPMNMessageFlow : BPMNConnectingObject
	{
		public BPMNMessageFlow() : base("MessageFlow")
		{
		}

		protected override bool CanConnect(BPMNElement element)
		{
			return element is BPMNPool || element is BPMNFlowObject;
		}
	}
}
