/*
 * Holds a document binary's content bytes and a SHA-1 checksum of them, on top of the diagram,
 * Visio and backsync XML text kept by the base class. Setting Content keeps the checksum in step
 * with the bytes, while the full constructor takes both values as given. The factory methods
 * always build a TDocumentBinary. CopyBinaryData loads the stored binary for this object's
 * document location and saves a copy typed for the target document's location.
 */
using PelvoLin.ProcessModeler.Database.Transport;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Database.ObjectData
{
  /// <summary>
  /// Datastructure for storing documentbinaries
  /// </summary>
  public abstract class DocumentBinaryData : DocumentBinaryXmlData
  {
    private byte[] content;

    /// <summary>
    /// Default constructor for DocumentBinaryData object
    /// </summary>
    public DocumentBinaryData() : base(){}

    /// <summary>
    /// Constructor for DocumentBinaryData object
    /// </summary>
    /// <param name="xmlBpmnDiagramNode">bpmnDiagram xml Node</param>
    /// \param xmlBpmnVisioNode Visio XML Node
    /// <param name="xmlBacksyncNode">backsync xml Node</param>
    /// <param name="content">content as string</param>
    /// <param name="contentChecksum">contentchecksum</param>
    public DocumentBinaryData(string xml_bpmn_diagram_node,
                                        string xml_bpmn_visio_node,
                                       string xml_backsync, 
                                       byte[] content,
                                       string content_checksum)
      : base(xml_bpmn_diagram_node, xml_bpmn_visio_node, xml_backsync)
    {
      // The field is set directly, so the checksum passed in is kept as is rather than recomputed
      // from content; the TDocumentBinaryRe copy constructor passes the source's stored checksum
      // here.
      this.content = content;
      contentChecksum = content_checksum;
    }

    public static DocumentBinaryData CreateDocumentBinaryData(string xml_bpmn_diagram_node,
                                        string xml_bpmn_visio_node,
                                       string xml_backsync, 
                                       byte[] binaryContent)
    {
      // Always creates a TDocumentBinary whatever the caller's location; assigning Content below
      // computes the checksum from binaryContent.
      DocumentBinaryData b = new TDocumentBinary();
      b.XmlBpmnDiagramNode = xml_bpmn_diagram_node;
      b.XmlBpmnVisioNode = xml_bpmn_visio_node;
      b.XmlBacksyncNode = xml_backsync;
      b.Content = binaryContent;
      return b;
    }

    public static DocumentBinaryData CreateDocumentBinaryDataFromExisting(DocumentBinaryData existing)
    {
      DocumentBinaryData b = new TDocumentBinary();
      b.XmlBpmnDiagramNode = existing.XmlBpmnDiagramNode;
      b.XmlBpmnVisioNode = existing.XmlBpmnVisioNode;
      b.XmlBacksyncNode = existing.XmlBacksyncNode;
      // Copying through the setter recomputes the checksum from the existing bytes instead of
      // taking existing.ContentChecksum.
      b.Content = existing.Content;
      return b;
    }
    
    /// <summary>
    /// Content of the document
    /// </summary>
    public virtual byte[] Content
    {
      get { return content; }
      set {
        content = value;
        // A null value also clears the checksum, so the checksum never describes bytes that are no
        // longer held.
        if (content != null)
        {
          contentChecksum = ChecksumHelper.GetSHA1CheckSum(content);
        }
        else contentChecksum = null;
      }
    }

    /// <summary>
    /// Copying the document data from one document to another
    /// </summary>
    /// <param name="targetDocumentData"></param>
    public void CopyBinaryData(DocumentData targetDocumentData)
    {
      DocumentBinaryData db;    
   
      //1. reading the source Document(source === this)
      switch (LnDocument.Location)
      {
        case DocumentLocation.Current:
          db = (DocumentBinaryData)DBAccess.Instance.Get(typeof(TDocumentBinary), DocumentBinaryId);
          break;
        case DocumentLocation.Restore:
          db = (DocumentBinaryData)DBAccess.Instance.Get(typeof(TDocumentBinaryRe), DocumentBinaryId);
          break;
        default:
          db = (DocumentBinaryData)DBAccess.Instance.Get(typeof(TDocumentBinaryHi), DocumentBinaryId);
          break;
      }

      // The source is evicted before its values are copied into the new object that is saved
      // below.
      DBAccess.Instance.Evict(db);
      //2. writing the imported Document according to the target type
      DocumentBinaryData newDocumentData;
      // The target's location picks the new entity type with the same three-way split as the load
      // above.
      if (targetDocumentData.Location == DocumentLocation.Current)
      {
        newDocumentData = new TDocumentBinary(db, targetDocumentData);
      }
      else
      if (targetDocumentData.Location == DocumentLocation.Restore)
      {
        newDocumentData = new TDocumentBinaryRe(db, targetDocumentData);
      }
      else
      {
        newDocumentData = new TDocumentBinaryHi(db, targetDocumentData);
      }
      newDocumentData.Save();
    }
  }
}
