namespace PelvoLin.ProcessModeler.Interchange.BPEL
{
	/// <summary>
	/// The import rules of BPEL that an implementation can break.
	/// </summary>
	public enum BPELImportRuleType
	{
		/// <summary>An implementation element that no diagram element takes.</summary>
		UnassignableElement
	}
}
