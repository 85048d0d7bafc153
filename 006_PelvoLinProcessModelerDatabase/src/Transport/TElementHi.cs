/*
 * Represents an element in the history location, linked to a TDocumentHi. Its LnDocument setter
 * and copying constructor cast the document to TDocumentHi. A document of another type therefore
 * throws InvalidCastException, while null passes. TableName prefixes the active connection's
 * schema onto element_hi.
 */
using System;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Queries;

namespace PelvoLin.ProcessModeler.Database.Transport
{
	/// <summary>
	/// Summary description for TElementHi.
	/// </summary>
	[Serializable]
	public class TElementHi : ElementData
	{
		private TDocumentHi ln_document;

		public TElementHi(DocumentData documentData) : base(documentData)
		{
		}

		public TElementHi()
		{
		}

		public TElementHi(int id)
		{
			ElementId = id;
		}

		/// <summary>
		/// Assigns through the property setters, so LnDocument's cast applies here.
		/// </summary>
		public TElementHi(
			TDocumentHi ln_document, 
			string name,
			string type,
			int is_referencable,
			string guid)
		{
			LnDocument = ln_document;
			Name = name;
			Type = type;
			IsReferencable = is_referencable;
			Guid = guid;
		}

		/// <summary>
		/// Used by DatabaseHelper.CopyXmlRelationQuery for targets that are neither Current nor
		/// Restore; it writes the fields directly and copies name, type, referencable flag and Guid
		/// from the source.
		/// </summary>
		public TElementHi(DocumentData targetDocument, ElementData sourceElement)

		{
			ln_document = (TDocumentHi)targetDocument;
			name = sourceElement.Name;
			type = sourceElement.Type;
			is_referencable = sourceElement.IsReferencable;
			guid = sourceElement.Guid;
		}

		#region properties
		public override DocumentData LnDocument
		{
			get { return ln_document; }
			// Throws InvalidCastException for any document that is not a TDocumentHi.
			set { ln_document = (TDocumentHi)value; }
		}
		#endregion properties

		private static readonly string tableName = "element_hi";
		public static string TableName
		{
			get
			{
				return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "." + tableName;
			}
		}
	}
}
