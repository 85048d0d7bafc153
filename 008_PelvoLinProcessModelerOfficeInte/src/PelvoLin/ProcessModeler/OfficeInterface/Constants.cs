/*
 * Collects, as string constants, the resource keys used for import messages and progress text; the
 * sealed class holds nothing else. The keys are dotted names grouped by application and import
 * step.
 */
namespace PelvoLin.ProcessModeler.OfficeInterface
{
	/// <summary>
	/// Summary description for Constants.
	/// </summary>
	public sealed class Constants
	{
		#region Constants
		public const string KEYS_IMPORT_IMPORT = "import.import";
		public const string KEYS_IMPORT_EXCEL = "import.excel";
		public const string KEYS_IMPORT_POWERPOINT = "import.powerpoint";
		public const string KEYS_IMPORT_WORD = "import.word";
		public const string KEYS_IMPORT_VISIO_CREATE_DOCUMENT = "import.visio.create.document";
		public const string KEYS_IMPORT_VISIO_SAVE_DOCUMENT = "import.visio.save.document";
		public const string KEYS_IMPORT_OPEN_DOCUMENT = "import.open.document";
		public const string KEYS_IMPORT_IMPORT_SHAPES = "import.import.shapes";
		public const string KEYS_IMPORT_EXCEL_IMPORT_CELLS = "import.excel.import.cells";
		public const string KEYS_IMPORT_VISIO_CREATE_SHAPES = "import.visio.create.shapes";
		public const string KEYS_IMPORT_EXCEL_WORKSHEET = "import.excel.worksheet";
    public const string KEYS_IMPORT_POWERPOINT_SLIDE = "import.powerpoint.slide";
		public const string KEYS_IMPORT_VISIO_PAGE = "import.visio.page";
		public const string KEYS_IMPORT_IMPORTED = "import.imported";
		public const string KEYS_IMPORT_CREATED = "import.created";
		public const string KEYS_IMPORT_TOTAL = "import.total";
		/// <summary>
		/// Equal to the literal that ImportCanceledException passes to the resource helper;
		/// changing one without the other makes them name different entries.
		/// </summary>
		public const string KEYS_IMPORT_CANCELED = "import.canceled";
		#endregion
	}
}
