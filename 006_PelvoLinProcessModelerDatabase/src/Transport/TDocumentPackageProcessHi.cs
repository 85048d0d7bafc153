using System;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.Configuration;

namespace PelvoLin.ProcessModeler.Database.Transport
{
	/// <summary>
	/// Summary description for TDocumentPackageProcessHi.
	/// </summary>
	[Serializable]
	public class TDocumentPackageProcessHi : PackageProcessData
	{
		private static readonly string tableName = "document_package_process_hi";

		/// <summary>
		/// Typed as TDocumentHi, so this process can only link to history documents.
		/// </summary>
		private TDocumentHi ln_document;

		public TDocumentPackageProcessHi()
		{
		}

		public TDocumentPackageProcessHi(int id)
		{
			DocumentPackageProcessId = id;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TDocumentPackageProcessHi"/> class.
		/// </summary>
		/// <param name="ln_document">The ln_document.</param>
		/// <param name="document_guid">The document_guid.</param>
		/// <param name="document_revision">The document_revision.</param>
		/// <param name="guid">The GUID.</param>
		public TDocumentPackageProcessHi( TDocumentHi ln_document, string document_guid, string document_revision, string guid ) : this()
		{
			this.ln_document = ln_document;

			ProcessDocumentGuid           = document_guid;
			ProcessDocumentRevisionString = document_revision;
			ProcessGuid                   = guid;
		}

		/// <summary>
		/// Gets the ln_document.
		/// </summary>
		public override DocumentData LnDocument
		{
			get
			{
				return ln_document;
			}
			set
			{
				// The cast throws InvalidCastException for anything that is not a TDocumentHi.
				// Null still passes.
				ln_document = (TDocumentHi) value;
			}
		}

		public static string TableName
		{
			get
			{
				// Rebuilt on each read, so the schema follows the active connection.
				return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + '.' + tableName;
			}
		}
	}
}
