/*
 * Transport type for the folder-document link, with a schema-qualified table name. Constructors
 * decide which links are preset: the parameterless one fills placeholder folder and document
 * objects, while the id constructor leaves them null so the base getters use the stored ids.
 */
using System;

namespace PelvoLin.ProcessModeler.Database.Transport
{
	/// <summary>
	/// Summary description for TFolderDocument.
	/// </summary>
	[Serializable()]
	public class TFolderDocument : ObjectData.FolderDocumentData
	{
		#region Public constants
		public static string TableName
		{
			get
			{
				return new PelvoLin.ProcessModeler.Database.Configuration.ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "." + tableName;
			}
		}
		#endregion
		#region Private constants
		private static readonly string tableName = "folder_document";
		#endregion

		/// <summary>
		/// Placeholder TFolder and TDocument objects and empty grants replace the base defaults.
		/// </summary>
		public TFolderDocument()
		{
			ln_folder = new TFolder();
			ln_document = new TDocument();
			grants = String.Empty;
			modified_on = DateTime.MinValue;
			modified_by = String.Empty;
		}

		/// <summary>
		/// Takes the folder before the document, the reverse of the base constructors' order, and
		/// then overwrites the placeholders set by this().
		/// </summary>
		public TFolderDocument(ObjectData.FolderData ln_folder, ObjectData.DocumentData ln_document, string grants)
		: this()
		{
			this.ln_folder = ln_folder;
			this.ln_document = ln_document;
			this.grants = grants;
		}

		/// <summary>
		/// Does not call this(), so both links stay null and grants keep the base field default
		/// "RWD".
		/// </summary>
		public TFolderDocument(int documentId, int folderId)
		{
			this.documentId = documentId;
			this.folderId = folderId;
		}
	}
}
