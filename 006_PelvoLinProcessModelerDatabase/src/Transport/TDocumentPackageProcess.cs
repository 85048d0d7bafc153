/*
 * Ties a process, identified by its GUID, to the GUID and revision of its document and to a
 * TDocument owner, and gives the schema-qualified table name. The owner can be any DocumentData at
 * the interface but is kept as a TDocument.
 */
using System;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Configuration;

namespace PelvoLin.ProcessModeler.Database.Transport
{
    [Serializable]
    public class TDocumentPackageProcess : PackageProcessData
    {
        TDocument lnDocument;

        public TDocumentPackageProcess() { }

        public TDocumentPackageProcess(DocumentData ln_document, string document_guid, string document_revision, string guid)
            : this()
        {
            // Assigns through the LnDocument property so that the TDocument cast is applied here
            // as well.
            this.LnDocument = ln_document;
            this.ProcessDocumentGuid = document_guid;
            this.ProcessDocumentRevisionString = document_revision;
            this.ProcessGuid = guid;
        }

        //'ve to hide this tableName, because of Nant/NDoc BUG
        private readonly static String tableName = "document_package_process";

        public override DocumentData LnDocument
        {
            get { return lnDocument; }
            // The cast throws InvalidCastException for any DocumentData that is not a TDocument;
            // null is accepted.
            set { lnDocument = (TDocument)value; }
        }


        public static String TableName
        {
            get
            {
                // With an active SchemaName of "pm", this gives "pm.document_package_process".
                return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "." + tableName;
            }
        }

    }//TDocumentPackageProcess
}
