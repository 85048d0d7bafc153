namespace PelvoLin.ProcessModeler.Interchange
{
	/// <summary>
	/// Whether an implementation element is assigned to a diagram element: Unassigned, Assigned
	/// (may be released again) or AssignedFix (stays assigned).
	/// </summary>
	public enum AssignState
	{
		Unassigned,
		Assigned,
		AssignedFix
	}
}
