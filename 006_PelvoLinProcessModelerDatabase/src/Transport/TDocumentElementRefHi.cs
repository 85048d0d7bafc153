/*
 * A serializable history row linking a document and an element to a referenced document, revision
 * and GUID. It extends DocumentElementRefData. The default constructor links fresh TDocumentHi and
 * TElementHi objects. The second constructor sets every field from arguments. The third copies the
 * four reference fields from another reference while attaching the parent document and element
 * given. TableName qualifies "document_element_ref_hi" with the schema of the active connection
 * each time it is read.
 */
namespace   PelvoLin.ProcessModeler.Database.Transport
{
    using System;
    using PelvoLin.ProcessModeler.Database.Configuration;
    using PelvoLin.ProcessModeler.Database.ObjectData;

    /// <summary>
    /// Description of DataDocumentElementRef.
    /// </summary>
    [Serializable]
    public  class   TDocumentElementRefHi : DocumentElementRefData 
    {
        private static readonly string tableName = "document_element_ref_hi";

        private DocumentData ln_document;
        private ElementData ln_element;

        public TDocumentElementRefHi()
        {
            // Placeholder objects of the history types, so LnDocument and LnElement are not null
            // after default construction.
            ln_document = new TDocumentHi ();
            ln_element = new TElementHi ();
        }

        public TDocumentElementRefHi (DocumentData ln_document,
                                      ElementData ln_element, 
                                      string reference_guid, 
                                      string document_guid_referenced, 
                                      string referenced_revision, 
                                      string referenced_guid) 
        {
            this.ln_document = ln_document;
            this.ln_element = ln_element;
            this.reference_guid = reference_guid;
            this.document_guid_referenced = document_guid_referenced;
            this.referenced_revision = referenced_revision;
            this.referenced_guid = referenced_guid;
        }

        public TDocumentElementRefHi(DocumentData parentDocument,
                                     ElementData parentElement, 
                                     DocumentElementRefData referenceSourceData)
        {
            this.ln_document = parentDocument;
            this.ln_element = parentElement;
            // Only the reference fields are copied. The source's own document and element links
            // are replaced by the parents passed in.
            this.reference_guid = referenceSourceData.ReferenceGuid;
            this.document_guid_referenced = referenceSourceData.DocumentGuidReferenced;
            this.referenced_revision = referenceSourceData.ReferencedRevision;
            this.referenced_guid = referenceSourceData.ReferencedGuid;
        }

        public override DocumentData LnDocument
        {
            get 
            { 
                return this.ln_document; 
            }
            set
            {
                this.ln_document = value;
            }
        }

        public override ElementData LnElement
        {
            get 
            { 
                return this.ln_element; 
            }
            set
            {
                this.ln_element = value;
            }
        }

        /// <summary>
        /// TableName
        /// </summary>
        public static string TableName
        {
            // A new ConnectionConfigurations is built on every read, so the result follows
            // whichever connection is active at that moment. With schema "pmrep" it is
            // "pmrep.document_element_ref_hi".
            get
            {
                // append the schema Name
                return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "." + tableName;
            }
        }
    }
}
