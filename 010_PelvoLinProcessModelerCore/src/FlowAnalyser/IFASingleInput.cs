namespace PelvoLin.ProcessModeler.Core.FlowAnalyser
{
	/// <summary>
	/// An object of the flow that is entered from exactly one object.
	/// </summary>
	public interface IFASingleInput
	{
		FAObject Prev { get; }
	}
}
