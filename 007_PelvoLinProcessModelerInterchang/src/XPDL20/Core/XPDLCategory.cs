/*
 * Wraps an XPDL Category element. The loading constructor leaves the element for parsing, while
 * the id and name constructor builds a new one and sets both through SetIdAndName.
 */
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
    /// <summary>
    /// this class represents a Category Element
    /// </summary>
    public class XPDLCategory : XPDLElement
    {
        public XPDLCategory(XPDLDocument document, bool isLoading)
            : base(XPDLConstants.ELEMENT_CATEGORY, document,isLoading)
        {
        }
        public XPDLCategory(string id, string name, XPDLDocument document)
            : base(XPDLConstants.ELEMENT_CATEGORY, document,false)
        {
            SetIdAndName(id, name);

        }

    }
}
