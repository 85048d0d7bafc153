using System;

using PelvoLin.ProcessModeler.Core.Input;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Database.Transport;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Database.ObjectData
{
  /// <summary>
  /// Datastructure for storing documentbinaries
  /// </summary>
  public abstract class DocumentBinaryXmlData : CommonMembers
  {
    /// <summary>
    /// Member variables
    /// </summary>
    private int id_document_binary;
    private string xmlBpmnDiagramNode = null;
    private string xmlBpmnVisioNode = null;
    private string xmlBacksyncNode = null;
    protected string contentChecksum = null;
    private DateTime modified_on;
    private string modified_by;

    /// <summary>
    /// Default constructor for DocumentBinaryData object
    /// </summary>
    public DocumentBinaryXmlData()
    {
    }

    /// <summary>
    /// Constructor for DocumentBinaryData object
    /// </summary>
    /// <param name="xmlBpmnDiagramNode">bpmnDiagram xml Node</param>
    /// \param xmlBpmnVisioNode Visio XML Node
    /// <param name="xmlBacksyncNode">backsync xml Node</param>
    public DocumentBinaryXmlData(string xml_bpmn_diagram_node,
                                        string xml_bpmn_visio_node,
                                       string xml_backsync)
    {
      this.xmlBpmnDiagramNode = xml_bpmn_diagram_node;
      this.xmlBpmnVisioNode = xml_bpmn_visio_node;
      this.xmlBacksyncNode = xml_backsync;
    }

    /// <summary>
    /// DocumentBinary-Id
    /// </summary>
    public virtual int DocumentBinaryId
    {
      get { return id_document_binary; }
      set
      {
        id_document_binary = value;
      }
    }

    /// <summary>
    /// abstract Method for Document
    /// </summary>
    public virtual DocumentData LnDocument
    {
      // The base type has no document: the getter returns null and the setter ignores the value.
      // Subclasses override both with a typed document.
      get { return null; }
      set { ;}
    }

    /// <summary>
    /// This property is for storing the editor's activity data
    /// </summary>
    public virtual string XmlBpmnDiagramNode
    {
      get { return xmlBpmnDiagramNode; }
      set
      {
        xmlBpmnDiagramNode = value;
      }
    }

    /// <summary>
    /// Visio XMl Node
    /// </summary>
    public virtual string XmlBpmnVisioNode
    {
      get { return xmlBpmnVisioNode; }
      set
      {
        xmlBpmnVisioNode = value;
      }
    }

    /// <summary>
    /// This property contains backsync informations
    /// </summary>
    public virtual string XmlBacksyncNode
    {
      get { return xmlBacksyncNode; }
      set
      {
        xmlBacksyncNode = value;
      }
    }

    /// <summary>
    /// Setting the checksum directly does not check it against any content. DocumentBinaryData
    /// recomputes it whenever Content is set.
    /// </summary>
    public virtual string ContentChecksum
    {
      get
      {
        return contentChecksum;
      }
      set
      {
        contentChecksum = value;
      }
    }

    //////////////////////////////////////////////////////////////////////////
    // IGenericTransport Implementation
    //////////////////////////////////////////////////////////////////////////

    public override DateTime ModifiedOn
    {
      get
      {
        return modified_on;
      }
      set { modified_on = value; }
    }

    public override string ModifiedBy
    {
      get
      {
        return modified_by;
      }
      set { modified_by = value; }
    }

    /// <summary>
    /// Persists through the shared DBAccess instance, under whatever session is current for the
    /// calling thread.
    /// </summary>
    public virtual void Save()
    {
      DBAccess.Instance.Save(this);
    }

    /// <summary>
    /// Both the diagram node and the Visio node are required. If either is null the result is null,
    /// not an empty diagram.
    /// </summary>
    public virtual BPMNDiagram CreateDiagram()
    {
      if (xmlBpmnDiagramNode != null && xmlBpmnVisioNode != null)
      {
        return new SimpleXmlInput().GetBPMNDiagram(xmlBpmnDiagramNode, xmlBpmnVisioNode);
      }
      return null;
    }
  }
}
