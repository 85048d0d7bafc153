/*
 * Concrete current-location document package for the document_package table, keeping its owning
 * document in a field. TableName prefixes the table with the schema of the active connection
 * configuration.
 */
using System;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Database.Transport
{
	/// <summary>
	/// <para>Purpose    : Package class for Document Objects</para>
	/// </summary>
	[Serializable]
	public class TDocumentPackage : DocumentPackageData
	{
		/// <summary>
		/// tablename 
		/// </summary>
		private static readonly string tableName = "document_package";
		/// <summary>
		/// super object
		/// </summary>
		private DocumentData ln_document;

		/// <summary>
		/// Sets only the id; the document and XML stay null.
		/// </summary>
		public TDocumentPackage( int id )
		{
			id_document_package = id;
		}

		/// <summary>
		/// Starts with a new empty TDocument and empty XML; CreateNewPackageData uses this
		/// constructor.
		/// </summary>
		public TDocumentPackage()
		{
			ln_document = new TDocument();
			xml_backsync = string.Empty;
		}

		public TDocumentPackage( DocumentData ln_document, string xml_backsync )
		{
			this.ln_document = ln_document;
			this.xml_backsync = xml_backsync;
		}

		public static string TableName
		{
			get
			{
				// A new ConnectionConfigurations is created on each read, so the schema comes from
				// whichever connection is active at that moment.
				return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + '.' + tableName;
			}
		}

		public override DocumentData LnDocument
		{
			get
			{
				return ln_document;
			}
			set
			{
				ln_document = value;
			}
		}
	}
}
