/*
 * Holds the three XML nodes of a TDocumentRe, with no binary content or checksum. It builds its
 * schema-qualified table name from the active connection configuration.
 */
using System;

using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Database.Transport
{
    [Serializable]
    public class TDocumentBinaryXmlRe : DocumentBinaryXmlData
    {
        #region Fields
        private TDocumentRe ln_document;
        #endregion

        #region Constructors
        public TDocumentBinaryXmlRe() : base()
        {

        }

        /// <summary>
        /// The constructors take a TDocumentRe directly, so only the LnDocument setter can fail on
        /// a wrong type.
        /// </summary>
        public TDocumentBinaryXmlRe(TDocumentRe ln_document)
            : this()
        {
            this.ln_document = ln_document;
        }

        public TDocumentBinaryXmlRe(
            TDocumentRe ln_document,
            string xml_bpmn_diagram_node,
            string xml_bpmn_visio_node,
            string xml_backsync) : base(xml_bpmn_diagram_node, xml_bpmn_visio_node, xml_backsync)
        {
            this.ln_document = ln_document;
        }
        #endregion

        #region Properties
        public override DocumentData LnDocument
        {
            get { return ln_document; }
            // A DocumentData that is not a TDocumentRe throws InvalidCastException.
            set { ln_document = (TDocumentRe)value; }
        }
        #endregion

        #region TableName
        public static string TableName
        {
            get
            {
                // The active configuration is read again on each get, so a schema named pm yields
                // pm.document_binary_re.
                return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "." + tableName;
            }
        }
        #endregion
        #region Constants
        private static readonly String tableName = "document_binary_re";
        #endregion
    }
}
