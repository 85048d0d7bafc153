/*
 * Holds a document's binary content and BPMN, Visio and backsync XML, tied to the document it
 * belongs to, and gives the schema-qualified name of its table. The owner document is kept as a
 * TDocumentHi: both the constructors and the LnDocument setter cast the DocumentData they are
 * given to that type.
 */
using System;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Configuration;


namespace PelvoLin.ProcessModeler.Database.Transport
{
    [Serializable]
    public class TDocumentBinaryHi : DocumentBinaryData
    {
        TDocumentHi ln_document;

        public TDocumentBinaryHi() : base()
        {
        }

        public TDocumentBinaryHi(DocumentBinaryData sourceData, DocumentData ln_document)
            : base(sourceData.XmlBpmnDiagramNode, sourceData.XmlBpmnVisioNode,
                    sourceData.XmlBacksyncNode,
                    sourceData.Content, sourceData.ContentChecksum)
        {
            // The cast throws InvalidCastException if a DocumentData that is not a TDocumentHi is
            // passed; null goes through.
            this.ln_document = (TDocumentHi)ln_document;
        }

        public static String TableName
        {
            get
            {
                // A new ConnectionConfigurations is created on each read, so the name follows
                // whichever connection is active at that moment; with SchemaName "pm" it gives
                // "pm.document_binary_hi".
                return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "." + tableName;
            }
        }

        public TDocumentBinaryHi(DocumentData ln_document) : this()
        {
            this.ln_document = (TDocumentHi)ln_document;
        }

       /// <summary>
       /// This takes content_checksum before content, but hands them to the base in the order
       /// content, content_checksum.
       /// </summary>
       public TDocumentBinaryHi(DocumentData ln_document, string xml_bpmn_diagram_node,
            string xml_bpmn_visio_node,
            string xml_backsync, string content_checksum, byte[] content)
            :base(xml_bpmn_diagram_node, 
            xml_bpmn_visio_node,
                    xml_backsync, content, content_checksum)
        {
            this.ln_document = (TDocumentHi)ln_document;
        }

       //'ve to hide this tableName, because of Nant/NDoc BUG
       private readonly static String tableName = "document_binary_hi";

       public override DocumentData LnDocument
       {
           get
           {
               return ln_document;
           }
           set
           {
               this.ln_document = (TDocumentHi)value;
           }
       }

    }//TDocumentBinaryHi
}
