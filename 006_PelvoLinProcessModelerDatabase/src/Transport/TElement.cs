using System;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Configuration;

namespace PelvoLin.ProcessModeler.Database.Transport
{
  /// <summary>
  /// This class represents a database element for transport.
  /// </summary>
  [Serializable]
  public class TElement : ElementData 
  {
     private static readonly string tableName = "element";
     /// <summary>
     /// Public and mutable, so changing it affects every caller that checks name lengths against
     /// it.
     /// </summary>
     public static int NameMaxLength = 255;
     private TDocument ln_document;

     public TElement() : base()
    {
    }
     /// <summary>
     /// Passes the document to the ElementData constructor; the ln_document field of this class is
     /// not set here.
     /// </summary>
     public TElement(DocumentData documentData)
       : base(documentData)
     {
     }

     /// <summary>
     /// default constructor with element id
     /// </summary>
     /// <param name="id"></param>
     public TElement(int id) : base()
     {
         // Only the id is set; the document and the other fields stay at their defaults.
         base.ElementId = id;
     }

    /// <summary>
    /// Constructor for TElement object. File path is not set set separately 
    /// because it must be new for every element.
    /// </summary>
    /// <param name="ln_document"></param>
    /// <param name="name"></param>
    /// <param name="type"></param>
    /// <param name="is_referencable"></param>
    /// <param name="guid"></param>
    public TElement(DocumentData ln_document,
                    String name,
                    String type,
                    int is_referencable,
                    String guid) : base()
    {
      // The document must be a TDocument; any other DocumentData throws InvalidCastException.
      this.ln_document = (TDocument)ln_document;
      this.name = name;
      this.type = type;
      this.is_referencable = is_referencable;
      this.guid = guid;
    }

    /// <summary>
    /// Constructor for a new TElement from a existing element.
    /// </summary>
    /// <param name="targetDocument">The document to add the element to.</param>
    /// <param name="sourceElement">The source element.</param>
    public TElement(DocumentData targetDocument, ElementData sourceElement) : base()
    {
      // The guid is copied, so the new element keeps the source element's identity within the
      // target document.
      this.ln_document = (TDocument) targetDocument;
      this.name = sourceElement.Name;
      this.type = sourceElement.Type;
      this.is_referencable = sourceElement.IsReferencable;
      this.guid = sourceElement.Guid;
    }

    public static string TableName
    {
      get
      {
        // The schema comes from the active connection configuration and is read on every access.
        return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "."
                    + tableName;
      }
    }

    /// <summary>
    /// Document
    /// </summary>
    public override DocumentData LnDocument
     {
       get { return this.ln_document; }
       set
       {
         // Assigning a document that is not a TDocument throws InvalidCastException.
         this.ln_document = (TDocument)value;
       }
     }
  }
}
