namespace PelvoLin.ProcessModeler.Core.FlowAnalyser
{
	/// <summary>
	/// An object of the flow that is left to exactly one object.
	/// </summary>
	public interface IFASingleOutput
	{
		FAObject Next { get; }
	}
}
