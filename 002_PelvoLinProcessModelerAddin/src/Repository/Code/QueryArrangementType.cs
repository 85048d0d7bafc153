namespace PelvoLin.ProcessModeler.Addin.Repository.Code
{
	/// <summary>
	/// Slots of a row that the document queries return when they join the folder link and the
	/// folder: "from TDocument d join d.LazyFolderDocumentList fd join fd.LnFolder f" gives
	/// [document, folder link, folder].
	/// </summary>
	public enum QueryArrangementType
	{
		DOCUMENT_DATA = 0,
		FOLDER_DOCUMENT_DATA = 1,
		FOLDER_DATA = 2
	}
}
