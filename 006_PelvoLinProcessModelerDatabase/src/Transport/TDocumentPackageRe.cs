/*
 * Maps a package row of the restore location, holding its backsync XML and a link to a
 * restore-location document. TableName prefixes the table name with the schema of the active
 * connection configuration.
 */
using System;

using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Configuration;

namespace PelvoLin.ProcessModeler.Database.Transport
{
    /// <summary>
    /// This class represents a database entity.
    /// </summary>
    [Serializable]
    public class TDocumentPackageRe : DocumentPackageData
    {
        private static readonly string tableName = "document_package_re";
        private DocumentData ln_document;

        /// <summary>
        /// Only the id is set; unlike the other constructors, no placeholder document is linked
        /// here.
        /// </summary>
        public TDocumentPackageRe(int id)
        {
            this.DocumentPackageId = id;
        }
        public TDocumentPackageRe()
        {
            LnDocument = new TDocumentRe();
        }

        public TDocumentPackageRe(DocumentData ln_document, String xml_backsync)
            : this()
        {
            // Replaces the placeholder from this() and, being a direct field write, skips the
            // setter's cast to TDocumentRe.
            this.ln_document = ln_document;
            this.xml_backsync = xml_backsync;
        }
        public static string TableName
        {
            get
            {
                return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "."
                            + tableName;
            }
        }
        public override DocumentData LnDocument
        {
            get
            {
                return this.ln_document;
            }
            set
            {
                ln_document = (TDocumentRe)(value);
            }
        }
    }
}
