using System;
using System.Collections;

using PelvoLin.ProcessModeler.Database.Queries;
using PelvoLin.ProcessModeler.Database.Transport;

namespace PelvoLin.ProcessModeler.Database.ObjectData
{
  /// <summary>
  /// Helper class to reference documents 
  /// </summary>
  public class ReferencingDocumentData : DocumentData
  {
    private readonly string referencingObjectGuid;
    private readonly Revision referencingObjectRevision;
    protected string referencingObjectName;

    /// <summary>
    /// Constructor for a document beeing referenced by the element reference data
    /// </summary>
    /// <param name="documentData">the document which shall be named as the referencing document 
    ///   when listing references</param>
    /// <param name="referencingRevision">This is the revision of the document that is about to
    ///   reference the element on this referenced document. (I.e. the second document referencing 
    ///   the first document.)</param>
    public ReferencingDocumentData(DocumentData documentData, Revision referencingRevision) : base(documentData)
    {
      // Takes the guid and name from the referenced document itself and the revision from the
      // separate argument.
      this.referencingObjectGuid = documentData.Guid;
      this.referencingObjectRevision = referencingRevision;
      this.referencingObjectName = documentData.Name;
    }

    /// <summary>
    /// Constructor for an element referenced by the element reference data
    /// </summary>
    /// <param name="referencingDocumentData">the document which shall be named as the referencing 
    ///   bpmn element when listing references</param>
    public ReferencingDocumentData(DocumentElementRefData referencingDocumentData) : base(referencingDocumentData.LnDocument)
    {
      // The element name is looked up in Current first, then Restore, then History. An empty name
      // means it was not found in that location.
      this.referencingObjectGuid = referencingDocumentData.ReferencedGuid;
      this.referencingObjectRevision = new Revision(referencingDocumentData.ReferencedRevision);
      this.referencingObjectName = new ElementQuery().GetElementName(referencingObjectGuid, referencingObjectRevision, DocumentLocation.Current);
      if (referencingObjectName.Length == 0)
        this.referencingObjectName = new ElementQuery().GetElementName(referencingObjectGuid, referencingObjectRevision, DocumentLocation.Restore);
      if (referencingObjectName.Length == 0)
        this.referencingObjectName = new ElementQuery().GetElementName(referencingObjectGuid, referencingObjectRevision, DocumentLocation.History);
    }

    /// <summary>
    /// Gets the referencing object's guid.
    /// </summary>
    public string ReferencingObjectGuid
    {
      get { return referencingObjectGuid; }
    }

    /// <summary>
    /// Gets the referencing object's revision.
    /// </summary>
    public Revision ReferencingObjectRevision
    {
      get { return referencingObjectRevision; }
    }

    /// <summary>
    /// Gets the referencing object's name i.e. the name to display.
    /// </summary>
    public string ReferencingObjectName
    {
      get { return Convert.ToString(referencingObjectName); }
    }


    /// <summary>
    /// These members throw because this object only carries names for listing references. It must
    /// not be used as a persistent document.
    /// </summary>
    public override int LocalId
    {
      get { throw new NotSupportedException(); }
    }

    public override int ForeignId
    {
      get { throw new NotSupportedException(); }
    }

    public override DocumentLocation Location
    {
      get { throw new NotSupportedException(); }
    }

    public override PelvoLin.ProcessModeler.Database.Transport.TDocument LnDocument
    {
      get { throw new NotSupportedException(); }
      set { throw new NotSupportedException(); }
    }

    protected override IList LazyElementList
    {
      get { throw new NotSupportedException(); }
      set { throw new NotSupportedException(); }
    }

    protected override IList LazyAttributeList
    {
      get { throw new NotSupportedException(); }
      set { throw new NotSupportedException(); }
    }

    protected override IList LazyBinaryList
    {
      get { throw new NotSupportedException(); }
      set { throw new NotSupportedException(); }
    }

    protected override IList LazyElementRefList
    {
      get { throw new NotSupportedException(); }
      set { throw new NotSupportedException(); }
    }

    protected override IList LazyPackageList
    {
      get { throw new NotSupportedException(); }
      set { throw new NotSupportedException(); }
    }

    protected override IList LazyPackageProcessList
    {
      get { throw new NotSupportedException(); }
      set { throw new NotSupportedException(); }
    }

    protected override IList LazyFolderDocumentList
    {
      get { throw new NotSupportedException(); }
      set { throw new NotSupportedException(); }
    }

    protected override IList LazyHistoryDocumentsList
    {
      get { throw new NotSupportedException(); }
      set { throw new NotSupportedException(); }
    }

    protected override IList LazyRestoreDocumentsList
    {
      get { throw new NotSupportedException(); }
      set { throw new NotSupportedException(); }
    }

    /// <summary>
    /// Intentionally a no-op, so callers may invoke it without an exception.
    /// </summary>
    public override void RemoveElementRelation()
    {
    }
  }
}
