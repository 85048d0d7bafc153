namespace PelvoLin.ProcessModeler.Interchange
{
	/// <summary>
	/// Where an implementation comes from: not yet used (None), written by an export (Export) or
	/// read by an import (Import).
	/// </summary>
	public enum ImplementationState
	{
		None,
		Export,
		Import
	}
}
