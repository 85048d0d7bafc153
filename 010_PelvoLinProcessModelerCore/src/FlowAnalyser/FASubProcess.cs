using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Core.FlowAnalyser
{
	/// <summary>
	/// A sub-process on the way of the flow. Its own flow is analysed apart (CreateFAFlow of the
	/// sub-process, or the FAProcess of the sub-process in the registry).
	/// </summary>
	public class FASubProcess : FASimple
	{
		public FASubProcess(BPMNSubProcess bpmnSubProcess) : base(bpmnSubProcess)
		{
		}
	}
}
