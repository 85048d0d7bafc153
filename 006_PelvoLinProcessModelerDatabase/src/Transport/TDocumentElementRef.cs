/*
 * Links an element of a document to a referenced target through four strings: reference_guid,
 * document_guid_referenced, referenced_revision and referenced_guid. The parent document and
 * element are held as plain DocumentData and ElementData. The table name is built from the active
 * schema.
 */
using System;

using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Database.Transport
{
    [Serializable]
    public class TDocumentElementRef : DocumentElementRefData
    {
        #region Fields
        private DocumentData ln_document;
        private ElementData ln_element;
        #endregion

        #region Constructors
        /// <summary>
        /// Starts with a fresh TDocument and TElement, so LnDocument and LnElement are not null
        /// after default construction.
        /// </summary>
        public TDocumentElementRef()
        {
            ln_document = new TDocument();
            ln_element = new TElement();
        }

        public TDocumentElementRef(DocumentData ln_document,
            ElementData ln_element,
            string reference_guid,
            string document_guid_referenced,
            string referenced_revision,
            string referenced_guid)
        {
            this.ln_document = ln_document;
            this.ln_element = ln_element;
            // These four fields are not declared in this class, so they are inherited.
            this.reference_guid = reference_guid;
            this.document_guid_referenced = document_guid_referenced;
            this.referenced_revision = referenced_revision;
            this.referenced_guid = referenced_guid;
        }


        public TDocumentElementRef(
            DocumentData parentDocument,
            ElementData parentElement,
            DocumentElementRefData referenceSourceData
            )
        {
            // The parents come from the arguments, and only the four strings are copied from
            // referenceSourceData, so the copy can sit under another document and element.
            ln_document = parentDocument;
            ln_element = parentElement;

            reference_guid = referenceSourceData.ReferenceGuid;
            document_guid_referenced = referenceSourceData.DocumentGuidReferenced;
            referenced_revision = referenceSourceData.ReferencedRevision;
            referenced_guid = referenceSourceData.ReferencedGuid;

        }

        #endregion

        #region Properties
        public override DocumentData LnDocument
        {
            get { return ln_document; }
            // No cast is applied here, unlike in the binary classes, so any DocumentData subtype,
            // or null, is accepted.
            set { ln_document = value; }
        }

        public override ElementData LnElement
        {
            get { return ln_element; }
            set { ln_element = value; }
        }
        #endregion

        #region TableName
        public static string TableName
        {
            // The active configuration is read again on each get; a schema named pm gives
            // pm.document_element_ref.
            get { return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "." + tableName; }
        }
        #endregion
        #region Constants
        private static readonly string tableName = "document_element_ref";
        #endregion
    }
}
