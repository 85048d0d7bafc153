namespace PelvoLin.ProcessModeler.Interchange
{
	/// <summary>
	/// The exchange format a process is implemented in; None where there is none.
	/// </summary>
	public enum ImplementationTechnologie
	{
		None,
		BPEL,
		XPDL10,
		XPDL20,
		XLANGS
	}
}
