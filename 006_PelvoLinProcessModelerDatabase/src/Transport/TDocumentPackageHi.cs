/*
 * Links a document, held as DocumentData, to its backsync XML and gives the schema-qualified name
 * of its table. Which constructor is used decides whether a placeholder document exists from the
 * start.
 */
using System;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.Configuration;


namespace PelvoLin.ProcessModeler.Database.Transport
{
    [Serializable]
    public class TDocumentPackageHi : DocumentPackageData
    {
        DocumentData ln_document;

        /// <summary>
        /// Chains to base() and not this(), so ln_document stays null until LnDocument is set.
        /// </summary>
        public TDocumentPackageHi(int id): base()
        {
            this.DocumentPackageId = id;
        }

        public TDocumentPackageHi()
        {
            // A fresh TDocumentHi serves as the placeholder owner until one is assigned.
            ln_document = new TDocumentHi();
        }

        public TDocumentPackageHi(DocumentData ln_document, string xml_backsync)
            : this()
        {
            this.ln_document = ln_document;
            this.xml_backsync = xml_backsync;
        }  
      
        public static String TableName
        {
            get
            {
                // Works out the schema from the currently active connection on each read, such as
                // "pm.document_package_hi".
                return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "." + tableName;
            }
        }

       //'ve to hide this tableName, because of Nant/NDoc BUG
       private readonly static String tableName = "document_package_hi";

       public override DocumentData LnDocument
       {
            get { return ln_document; }
            set { ln_document = value; }
        }

    }//TDocumentPackageHi
}
