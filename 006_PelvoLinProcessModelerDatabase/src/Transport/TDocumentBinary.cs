/*
 * Holds a document's binary content, its checksum and three XML nodes, tied to a parent TDocument.
 * It builds its schema-qualified table name from the active connection configuration.
 */
using System;

using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Database.Transport
{
    [Serializable]
    public class TDocumentBinary : DocumentBinaryData
    {
        #region Fields
        private TDocument ln_document;
        #endregion
        #region Constructors
        public TDocumentBinary() : base()
        {
        }

        /// <summary>
        /// Copies the XML nodes, content and checksum from another record but takes the parent from
        /// the second argument, so the copy can belong to a different document.
        /// </summary>
        public TDocumentBinary(DocumentBinaryData sourceData, DocumentData parentDocument)
            : base(sourceData.XmlBpmnDiagramNode, sourceData.XmlBpmnVisioNode, sourceData.XmlBacksyncNode, sourceData.Content, sourceData.ContentChecksum)
        {
            ln_document = (TDocument)parentDocument;
        }

        public TDocumentBinary(DocumentData ln_document) : this()
        {
            this.ln_document = (TDocument)ln_document;
        }

        /// <summary>
        /// The parameters list the checksum before the content, while the base constructor takes
        /// the content first.
        /// </summary>
        public TDocumentBinary(
            DocumentData ln_document,
            string xml_bpmn_diagram_node,
            string xml_bpmn_visio_node,
            string xml_backsync,
            string content_checksum,
            byte[] content) : base(xml_bpmn_diagram_node, xml_bpmn_visio_node, xml_backsync, content, content_checksum)
        {
            this.ln_document = (TDocument)ln_document;
        }
        #endregion
        #region Properties
        public override DocumentData LnDocument
        {
            get
            {
                return ln_document;
            }
            set
            {
                // Any DocumentData other than a TDocument throws InvalidCastException, here and in
                // the constructors; null is stored as null.
                ln_document = (TDocument)value;
            }
        }
        #endregion

        #region  TableName
        public static string TableName
        {
            get
            {
                // Reads the active configuration anew on each get; a schema named pm gives
                // pm.document_binary.
                return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "." + tableName;
            }
        }
        #endregion
        #region Constants
        private static readonly String tableName = "document_binary";
        #endregion

    }
}
