/*
 * Keeps an XPDL DataField's Id, Name and single DataType child in step with the values given to
 * Update.
 */
using System;
using PelvoLin.ProcessModeler.Interchange.XPDL.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core {
  public class XPDLDataField : XPDLElement {
    private static string[] DataFieldChildNameOrder = new String[] { "DataType", "InitialValue", "Length", "Description", "ExtendedAttributes" };

    public XPDLDataField(XPDLDocument document, bool isLoading)
      : base("DataField", document, isLoading) { }

    protected override string[] ChildNameOrder {
      get { return DataFieldChildNameOrder; }
    }

    /// <summary>
    /// The given type is inserted when the field has none, and replaces the current one only when
    /// Equals reports a difference. When the two are equal, the passed object is not inserted and
    /// the existing child stays.
    /// </summary>
    public void Update(string id, string name, XPDLDataType dataType) {
      SetIdAndName(id, name);
      if (DataType == null) {
        InsertChildOrdered(dataType);
      } else {
        if (!dataType.Equals(DataType)) {
          // Only the current DataType child is removed; Id, Name, InitialValue and
          // Description are kept before the new type is inserted.
          RemoveChild(DataType);
          InsertChildOrdered(dataType);
        }
      }
    }

    public XPDLDataType DataType {
      get { return (XPDLDataType)GetChildElement("DataType"); }
    }
  }
}
