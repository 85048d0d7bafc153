/*
 * Restore-table record of a reference from an element of a document to another document. It holds
 * the reference guid and the referenced document guid, revision and guid, next to links to its
 * parent document and element. TableName qualifies the table name with the active connection's
 * schema.
 */
namespace PelvoLin.ProcessModeler.Database.Transport {

using System;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Configuration;

	[Serializable]
	public class TDocumentElementRefRe : DocumentElementRefData {

		private static readonly string tableName = "document_element_ref_re";

		private DocumentData ln_document;
		private ElementData ln_element;

		/// <summary>
		/// Starts with new, empty TDocumentRe and TElementRe objects, so the links are not null
		/// before they are set.
		/// </summary>
		public TDocumentElementRefRe() {
			this.ln_document = new TDocumentRe();
			this.ln_element = new TElementRe();
		}

		/// <summary>
		/// The parents come from the first two arguments, and only the four reference values come
		/// from referenceSourceData, which must not be null; its own parents are not copied.
		/// </summary>
		public TDocumentElementRefRe(DocumentData parentDocument, ElementData parentElement, DocumentElementRefData referenceSourceData) {
			this.ln_document = parentDocument;
			this.ln_element = parentElement;
			this.reference_guid = referenceSourceData.ReferenceGuid;
			this.document_guid_referenced = referenceSourceData.DocumentGuidReferenced;
			this.referenced_revision = referenceSourceData.ReferencedRevision;
			this.referenced_guid = referenceSourceData.ReferencedGuid;
		}
		
		public TDocumentElementRefRe(DocumentData ln_document, ElementData ln_element, string reference_guid, string document_guid_referenced, string referenced_revision, string referenced_guid) {
			this.ln_document = ln_document;
			this.ln_element = ln_element;
			this.reference_guid = reference_guid;
			this.document_guid_referenced = document_guid_referenced;
			this.referenced_revision = referenced_revision;
			this.referenced_guid = referenced_guid;
		}
		
		public override DocumentData LnDocument {
			get { return ln_document; }
			set { ln_document = value; }
		}
		
		public override ElementData LnElement {
			get { return ln_element; }
			set { ln_element = value; }
		}

		/// <summary>
		/// Reads the configuration again on each call; with schema "dbo" this gives
		/// "dbo.document_element_ref_re".
		/// </summary>
		public static string TableName {
			get {
				ConnectionConfigurations connectionConfigurations = new ConnectionConfigurations();
				ConnectionConfig activeConnectionConfig = connectionConfigurations.GetActiveConnectionConfig();
				return activeConnectionConfig.SchemaName + "." + tableName;
			}
		}
	}
}
