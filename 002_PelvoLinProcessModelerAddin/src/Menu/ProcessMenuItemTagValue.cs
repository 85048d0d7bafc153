namespace PelvoLin.ProcessModeler.Addin.Menu
{
	/// <summary>
	/// Tags of the process menu entries and process toolbar buttons whose pressed state follows a
	/// window or a setting (the numbers that VisioMenu gives these controls when it builds them).
	/// </summary>
	public enum ProcessMenuItemTagValue
	{
		AttributeExplorer = 2005,
		ProcessExplorer = 2006,
		ViolationList = 2007,
		ElementNumberingHelper = 2019,
		ElementFinder = 2022,
		VisioSimulator = 2027,
		ViolationIconHelper = 2035,
		ShowTransactionProgress = 2038,

		ToolbarAttributeExplorer = 2101,
		ToolbarElementFinder = 2102,
		ToolbarProcessExplorer = 2103,
		ToolbarViolationList = 2104,
		ToolbarMoveContainerWithChild = 2110,
		ToolbarVisioSimulator = 2111
	}
}
