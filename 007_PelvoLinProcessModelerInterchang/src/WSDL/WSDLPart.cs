/*
 * Wraps a WSDL part element (wsdl prefix, WSDL namespace) and reads its type or element attribute,
 * giving an empty string when the attribute is absent.
 */
namespace PelvoLin.ProcessModeler.Interchange.WSDL
{
    public class WSDLPart : WSDLElement
    {
        public WSDLPart(WSDLDocument wsdlDocument)
            : base(wsdlDocument, "wsdl", 
                "part", "http://schemas.xmlsoap.org/wsdl/")
        {

        }


        /// <summary>
        /// attrName is handed to the base constructor, and attrType is then written as the type
        /// attribute.
        /// </summary>
        public WSDLPart(WSDLDocument wsdlDocument, string attrName,
            string attrType)
            : base(wsdlDocument, "wsdl",
                "part", 
                "http://schemas.xmlsoap.org/wsdl/", attrName)
        {
            SetAttribute("type", attrType);
        }


        public string GetAttrType()
        {
            if (HasAttribute("type"))
            {
                return GetAttribute("type");
            }

            return "";
        }


        public string GetAttrElement()
        {
            if (HasAttribute("element"))
            {
                return GetAttribute("element");
            }

            return "";
        }


        /// <summary>
        /// Type wins over element. A part with only an element attribute, or with an empty type,
        /// returns the element value.
        /// </summary>
        public string GetAttrTypeOrElement()
        {
            string attrType = GetAttrType();

            if (attrType == null || attrType.Length == 0)
            {
                return GetAttrElement();
            }

            return attrType;
        }
    }
}
