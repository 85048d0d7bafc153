/*
 * Binds package process data to a restore document: it stores a TDocumentRe link and maps to a
 * schema-qualified table name. Constructors fill the base guid and revision properties; the
 * package document passed to the base stays null because only the parameterless base constructor
 * runs.
 */
using System;

using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Database.Transport
{
	/// <summary>
	/// Summary description for TDocumentPackageProcessRe.
	/// </summary>
	[Serializable]
	public class TDocumentPackageProcessRe : PackageProcessData
	{
		#region Public static constants
		public static string TableName
		{
			get
			{
				// Reads the active connection's schema on every call, so a connection change takes
				// effect at once.
				return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "." + tableName;
			}
		}
		#endregion

		#region Private static constants
		private static readonly string tableName="document_package_process_re";
		#endregion
		
		#region Ctors
		public TDocumentPackageProcessRe() { }
		
		public TDocumentPackageProcessRe(int id)
		{
			this.DocumentPackageProcessId = id;
		}

		public TDocumentPackageProcessRe(TDocumentRe ln_document, string document_guid, string document_revision, string guid):this()
		{
			this.ln_document = ln_document;
			this.ProcessDocumentGuid = document_guid;
			this.ProcessDocumentRevisionString = document_revision;
			this.ProcessGuid = guid;
		}
		#endregion

		#region Private members
		private TDocumentRe ln_document;
		#endregion

		#region Public properties
		public override DocumentData LnDocument
		{
			get 
			{
				return ln_document;
			}
			set 
			{ 
				// Any document that is not a TDocumentRe throws InvalidCastException; null is
				// accepted.
				ln_document = (TDocumentRe)value;
			}
		}
		#endregion
	}
}
