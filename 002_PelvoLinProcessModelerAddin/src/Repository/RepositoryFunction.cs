/*
 * Enumerates the repository operations that can be requested or checked. Values are explicit and
 * run from 0 to 35 without gaps; Any is zero and so the default.
 */
namespace PelvoLin.ProcessModeler.Addin.Repository
{
	public enum RepositoryFunction
	{
		Any = 0,
		Import = 1,
		ChangeGrants = 2,
		ChangeLicense = 3,
		ChangeProperties = 4,
		CloseRevision = 5,
		Copy = 6,
		CopyToFileSystem = 7,
		Cut = 8,
		Delete = 9,
		Explore = 10,
		Export = 11,
		History = 12,
		New = 13,
		NewBranch = 14,
		Open = 15,
		OpenRevision = 16,
		Options = 17,
		Paste = 18,
		PasteUniqueCopy = 19,
		Properties = 20,
		References = 21,
		Release = 22,
		Revert = 23,
		Save = 24,
		Search = 25,
		CreateUniqueCopy = 26,
		UseAsHeadRevision = 27,
		Referencing = 28,
		CanSeeTrash = 29,
		ImportRiskControl = 30,
		ExportRiskControl = 31,
		ExportRcm = 32,
		ExportWorkDescription = 33,
		AssigneRiskControl = 34,
		UpdateToHeadRevision = 35
	}
}
