using System;

using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Configuration;

namespace PelvoLin.ProcessModeler.Database.Transport
{
  /// <summary>
  /// This class represents a database entity.
  /// </summary>
  [Serializable]
  public class TDocumentBinaryRe : DocumentBinaryData
  {
    private static readonly string tableName = "document_binary_re";
    private TDocumentRe ln_document;

    /// <summary>
    /// Default constructor for TDocumentBinaryRe object
    /// </summary>
    public TDocumentBinaryRe(): base(){}

    /// <summary>
    /// The document must be a TDocumentRe; any other DocumentData throws InvalidCastException.
    /// </summary>
    public TDocumentBinaryRe(DocumentData ln_document) : this()
    {
      this.ln_document = (TDocumentRe)ln_document;
    }

    /// <summary>
    /// Constructor for TDocumentBinaryRe object
    /// </summary>
    /// <param name="ln_document">document Object</param>
    /// <param name="xmlBpmnDiagramNode">bpmnDiagram xml Node</param>
    /// \param xmlBpmnVisioNode Visio XML Node
    /// <param name="xmlBacksyncNode">backsync xml Node</param>
    /// <param name="content">content as sring</param>
    /// <param name="contentChecksum">contentchecksum</param>
    public TDocumentBinaryRe(DocumentData ln_document,
                                        string xml_bpmn_diagram_node,
                                        string xml_bpmn_visio_node,
                                       string xml_backsync, 
                                       String content_checksum,
                                       byte[] content)
      : base(xml_bpmn_diagram_node, xml_bpmn_visio_node, xml_backsync, 
             content, content_checksum)
    {
      // Parameters come checksum first, then content, which is the reverse of the base
      // constructor. The base constructor keeps the checksum exactly as given.
      this.ln_document = (TDocumentRe)ln_document;
    }

    /// <summary>
    /// The source binary may come from any location. Only the document passed in has to be a
    /// TDocumentRe.
    /// </summary>
    public TDocumentBinaryRe(DocumentBinaryData sourceData, DocumentData ln_document)

      : base(sourceData.XmlBpmnDiagramNode, sourceData.XmlBpmnVisioNode, sourceData.XmlBacksyncNode, 
             sourceData.Content, sourceData.ContentChecksum)
    {
      this.ln_document = (TDocumentRe)ln_document;
    }
    
    /// <summary>
    /// The schema is taken from the active connection configuration on every access.
    /// </summary>
    public static string TableName
    {
      get { return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "."
                  + tableName; }
    }

    /// <summary>
    /// Document
    /// </summary>
    public override DocumentData LnDocument
    {
      get
      {
        return this.ln_document;
      }
      set
      {
        // Assigning a document that is not a TDocumentRe throws InvalidCastException.
        ln_document = (TDocumentRe)(value);
      }
    }
  }
}
