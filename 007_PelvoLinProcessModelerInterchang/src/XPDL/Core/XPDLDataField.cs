/*
 * Keeps an XPDL DataField element with an id, a name and a DataType child, placing children in the
 * order given by DataFieldChildNameOrder.
 */
namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
    public class XPDLDataField : XPDLElement
    {
        public XPDLDataField(XPDLDocument /*!*/ document, bool isLoading)
            : base("DataField", document, isLoading)
        {
        }

        protected override string[] /*!*/ ChildNameOrder
        {
            get
            {
                return DataFieldChildNameOrder;
            }
        }

        /// <summary>
        /// A first DataType is inserted in order. A different type empties the element with
        /// RemoveAll and rebuilds it from the id, the name and the new type, so children present
        /// before are not kept. An equal type changes nothing beyond the id and name.
        /// </summary>
        public void Update(string /*!*/ id, string /*!*/ name, XPDLDataType /*!*/ dataType)
        {
            SetIdAndName(id, name);
            if (DataType == null)
            {
                InsertChildOrdered(dataType);
            }
            else
            {
                if (!dataType.Equals(DataType))
                {
                    RemoveAll();
                    SetIdAndName(id, name);
                    InsertChildOrdered(dataType);
                }
            }
        }

        public XPDLDataType DataType
        {
            get
            {
                return (XPDLDataType)GetChildElement("DataType");
            }
        }

        private static string[] /*!*/ DataFieldChildNameOrder = new string[] {
			"DataType", "InitialValue", "Length", "Description", "ExtendedAttributes" };
    }
}
