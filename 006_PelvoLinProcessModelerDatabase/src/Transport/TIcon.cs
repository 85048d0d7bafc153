/*
 * A serializable row of the "icon" table. It extends IconData with a DocumentList that starts as
 * an empty ArrayList. The value constructor chains to the default one, so the list exists before
 * the document type number, name, extension and icon bytes are set. TableName prefixes the active
 * connection's schema, giving for example "pmrep.icon".
 */
namespace   PelvoLin.ProcessModeler.Database.Transport
{
    using System;
    using System.Collections;
    using PelvoLin.ProcessModeler.Database.Configuration;
    using PelvoLin.ProcessModeler.Database.ObjectData;

    /// <summary>
    /// Description of DataIcon.
    /// </summary>
    [Serializable]
    public  class   TIcon : IconData
    {
        private static readonly string tableName = "icon";

        private IList documentList;

        public TIcon()
        {
            // The list is created here so DocumentList is not null unless a caller assigns null.
            this.documentList = new ArrayList();
        }

        public TIcon (int document_type, 
                       string document_type_name,
                       string document_type_extension, 
                       System.Byte[] iconname
                      ) : this()
        {
            this.DocumentType = document_type;
            this.DocumentTypeName = document_type_name;
            this.DocumentTypeExtension = document_type_extension;
            this.IconName = iconname;
        }

        public virtual IList DocumentList
        {
            get
            {
                return (this.documentList);
            }
            set
            {
                // The setter stores the given list reference as it is and does not copy it.
                this.documentList = value;
            }
        }

        /// <summary>
        /// TableName
        /// </summary>
        public static string TableName
        {
            get
            {
                // append the schema Name
                return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "." + tableName;
            }
        }
    }
}
