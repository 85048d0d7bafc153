namespace PelvoLin.ProcessModeler.Interchange
{
	/// <summary>
	/// The import rules of XPDL 1.0 and 2.0 that an implementation can break.
	/// </summary>
	public enum XPDLImportRuleType
	{
		/// <summary>An implementation element that no diagram element takes.</summary>
		UnassignableElement,
		/// <summary>An activity whose kind no task type of the diagram can carry.</summary>
		WrongTaskTypeActivity
	}
}
