namespace PelvoLin.ProcessModeler.BPMNSpecification
{
	/// <summary>
	/// Byte-backed kinds of notation type; zero is not a named member.
	/// </summary>
	public enum BPMNType : byte
	{
		BasicType = 1,
		SupportingType = 2,
		ElementType = 3,
  }
}
