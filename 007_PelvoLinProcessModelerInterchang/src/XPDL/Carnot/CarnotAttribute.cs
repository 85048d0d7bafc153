/*
 * Builds Carnot "Attribute" elements: the two-argument constructor leaves the element empty, while
 * the others pre-fill Name and Value and, optionally, Type.
 */
using System;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Carnot
{
    //=========================================================================
    //  Class        - CarnotAttribute
    //  Project      - ProcessModeler
    //  Description  - CarnotAttribute Class of ProcessModeler
    //  Date Written - 2006/02/27
    //=========================================================================
    public class CarnotAttribute : CarnotElement
    {
        //=====================================================================
        // Constructor
        //=====================================================================
        public CarnotAttribute(XPDLDocument document, bool isLoading)
            : base("Attribute", document, isLoading) { }
        //---------------------------------------------------------------------
        public CarnotAttribute(string name, string val, string type, XPDLDocument document)
            : base("Attribute", document, false)
        {
            // Name, Value and Type are written in that order, straight from the arguments, with no
            // check for null or empty strings.
            SetAttribute("Name", name);
            SetAttribute("Value", val);
            SetAttribute("Type", type);
        }
        //---------------------------------------------------------------------
        public CarnotAttribute(string name, string val, XPDLDocument document)
            : base("Attribute", document, false)
        {
            // This overload leaves Type unset, so the element carries only Name and Value; use the
            // four-argument form when a type is needed.
            SetAttribute("Name", name);
            SetAttribute("Value", val);
        }
    }
}
