namespace PelvoLin.ProcessModeler.Core.License
{
	/// <summary>
	/// The functions of the product that a licence grants or refuses (see Edition for which
	/// edition grants which).
	/// </summary>
	public enum Feature
	{
		AttributeExplorer,
		PE,
		Navigation,
		ElementFinder,
		Hyperlinks,
		Logging,
		ReadAPI,
		WriteAPI,
		Convenience,
		User,
		Validator,
		ElementNumbering,
		TitleBlock,
		RelatedDocuments,
		DiagramConversion,
		KPIEditor,
		Reporting,
		ProcessDoc,
		XMLExport,
		XMLImport,
		OfficeImport,
		XPDLExport,
		XPDLImport,
		BPELExport,
		BPELImport,
		XLANGSExport,
		XLANGSImport,
		Planning,
		Simulation,
		SimulationProcessEngine,
		Repository,
		Package,
		RiskControl,
		ITIL,
		CarnotIntegration,
		OracleIntegration,
		FujitsuIntegration
	}
}
