namespace PelvoLin.ProcessModeler.Addin.Menu
{
	/// <summary>
	/// Tags of the repository menu entries and repository toolbar buttons (3000 to 3999). A menu
	/// entry and the toolbar button of the same action have tags of their own, so that each control
	/// can be found by its tag.
	/// </summary>
	public enum RepositoryMenuItemTagValue
	{
		OptionsMenu = 3001,
		MenuRepositoryExplorer = 3003,
		RepositoryExplorerAsNew = 3004,
		HelpTopicRepository = 3005,
		MenuOpen = 3101,
		MenuSave = 3102,
		Info = 3103,
		References = 3104,
		Revert = 3105,
		Delete = 3201,

		RepositoryExplorer = 3301,
		Open = 3302,
		Save = 3303,
		FileTransactionProgress = 3304,

		ImportRiskControl = 3502,
		ImportVersionedRiskControl = 3503,
		ExportRiskControl = 3512,
		ExportVersionedRiskControl = 3513
	}
}
