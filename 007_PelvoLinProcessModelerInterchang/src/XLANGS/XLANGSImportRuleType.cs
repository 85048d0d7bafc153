namespace PelvoLin.ProcessModeler.Interchange.XLANGS
{
	/// <summary>
	/// The import rules of XLANG/s that an implementation can break.
	/// </summary>
	public enum XLANGSImportRuleType
	{
		/// <summary>An implementation element that no diagram element takes.</summary>
		UnassignableElement
	}
}
