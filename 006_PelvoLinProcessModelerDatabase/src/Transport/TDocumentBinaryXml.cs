/*
 * Binds binary and XML document data to a TDocument and names its database table. The constructors
 * either leave the payload to the base defaults or pass the three XML strings to the base, and
 * optionally attach the owning document. LnDocument exposes that document through the DocumentData
 * type.
 */
using System;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Configuration;

namespace PelvoLin.ProcessModeler.Database.Transport
{
    #region class TDocumentBinaryXml

    [Serializable]
    public class TDocumentBinaryXml : DocumentBinaryXmlData
    {
        #region (public) Constructors

        public TDocumentBinaryXml()
        {
        }

        public TDocumentBinaryXml(TDocument ln_document)
            : this()
        {
            this.ln_document = ln_document;
        }

        public TDocumentBinaryXml(TDocument ln_document, String xml_bpmn_diagram_node, String xml_bpmn_visio_node, String xml_backsync)
            : base(xml_bpmn_diagram_node, xml_bpmn_visio_node, xml_backsync)
        {
            this.ln_document = ln_document;
        }

        #endregion (public) Constructors

        #region (public) Properties

        public override DocumentData LnDocument
        {
            get
            {
                return ln_document;
            }
            set
            {
                // Only a TDocument or null can be assigned; any other DocumentData throws
                // InvalidCastException.
                ln_document = (TDocument)value;
            }
        }

        #endregion (public) Properties

        #region (public) Properties (Static)

        public static string TableName
        {
            get
            {
                // Resolved on every access from a newly created ConnectionConfigurations, so a
                // change of active connection is picked up; with schema S the result is
                // S.document_binary.
                return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "." + tableName;
            }
        }
        #endregion

        #region Private Fields

        TDocument ln_document = null;

        private static readonly string tableName = "document_binary";

        #endregion Private Fields
    }

    #endregion class TDocumentBinaryXml
}
