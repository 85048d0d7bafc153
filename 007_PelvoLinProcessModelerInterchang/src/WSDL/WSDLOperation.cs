using System;
using System.Xml;
using PelvoLin.ProcessModeler.Interchange.XLANGS;
using PelvoLin.ProcessModeler.Interchange.WSDL;

namespace PelvoLin.ProcessModeler.Interchange.WSDL
{
    /// <summary>
    /// this class represents an WSDLOperation Element
    /// a WSDLOperation defines a message that is exchanged between partners.
    /// a WSDLOperation can be nested in an XLANGPort.
    /// </summary>
    public class WSDLOperation : WSDLElement
    {
        #region Enum-Operation

        /// <summary>
        /// The numbers follow the four WSDL operation forms, with 0 used when no form can be
        /// recognized.
        /// </summary>
        public enum OperationType : int
        {
            Empty= 0,
            OneWay= 1,
            RequestResponse = 2,
            SolicitResponse = 3,
            Notification = 4
        }

        #endregion

        #region Constructors

        public WSDLOperation(WSDLDocument wsdlDocument)
            : base(wsdlDocument, "wsdl", "operation", WSDLConstants.NAMESPACE_WSDL)
        {
        }

        public WSDLOperation(WSDLDocument wsdlDocument, String attrName, String inputMessage, String outputMessage)
            : base(wsdlDocument, "wsdl", "operation", WSDLConstants.NAMESPACE_WSDL, attrName)
        {
            // A null or empty message name leaves out that child, so the resulting type can be
            // OneWay, Notification or Empty.
            if (inputMessage != null && inputMessage.Length > 0)
            {
                XmlElement inputElm = wsdlDocument.CreateWSDLElement("input");
                inputElm.SetAttribute("message", inputMessage);
                this.AppendChild(inputElm);
            }
            if (outputMessage != null && outputMessage.Length > 0)
            {
                XmlElement outputElm = wsdlDocument.CreateWSDLElement("output");
                outputElm.SetAttribute("message", outputMessage);
                this.AppendChild(outputElm);
            }
        }

        #region Propterties

        /// <summary>
        /// returns the faults of this WSDLOperation regardless of the WSDLDocuments
        /// which have been included using an wsdl:import Element.
        /// </summary>
        public XmlNodeList Faults
        {
            get { return GetChildElements("wsdl", "fault"); }
        }

        /// <summary>
        /// returns the WSDLPortType of this WSDLOperation.
        /// </summary>
        public WSDLPortType PortType
        {
            // The cast assumes the parent node is a WSDLPortType; any other parent throws an
            // InvalidCastException.
            get { return (WSDLPortType)this.ParentNode; }
        }

        /// <summary>
        /// returns the Type of this WSDLOperation.
        /// </summary>
        public OperationType Type
        {
            get {
                // Only the first two child nodes are looked at, and by position. A leading
                // comment, whitespace or documentation node means the operation is not recognized.
                XmlNode n1 = (this.ChildNodes.Count >= 1)
                                ? this.FirstChild
                                : null;
                XmlNode n2 = (this.ChildNodes.Count >= 2)
                                ? n1.NextSibling
                                : null;
                OperationType type = OperationType.Empty;
                if (n1 != null && n2 != null)
                {
                    if (n1.LocalName.Equals("input") && n2.LocalName.Equals("output")) type = OperationType.RequestResponse;
                    else if (n1.LocalName.Equals("output") && n2.LocalName.Equals("input")) type = OperationType.SolicitResponse;
                }
                else if (n1 != null)
                {
                    if (n1.LocalName.Equals("input")) type = OperationType.OneWay;
                    else if (n1.LocalName.Equals("output")) type = OperationType.Notification;
                }
                return type;
            }
        }
        
        #endregion
        #endregion

        #region Object-Operations
        /// <summary>
        /// returns a unique identifier of this WSDLOperation (name & parameterOrder) or String.Empty
        /// </summary>
        /// <returns></returns>
        public override String GetIdentifier()
        {
            String identifier = String.Empty;
            if (HasAttrName())
            {
                identifier = this.GetAttrName();
            }
            if (HasAttrParameterOrder())
            {
                // Example: name "op" with parameterOrder "a b" gives "op(a b)". If there is no
                // name, only "(a b)" is returned.
                identifier = identifier + "(" + GetAttrParameterOrder() + ")";
            }
            return identifier;
        }

        /// <summary>
        /// returns true if this WSDLOperation has a parameterOrder attribute, otherwise false.
        /// </summary>
        /// <returns>true if this WSDLOperation has a parameterOrder attribute, otherwise false.</returns>
        public bool HasAttrParameterOrder()
        {
            return this.HasAttribute("parameterOrder");
        }

        /// <summary>
        /// returns the parameterOrder of this WSDLOperation or null
        /// </summary>
        /// <returns>the parameterOrder of this WSDLOperation or null</returns>
        public string GetAttrParameterOrder()
        {
            if (HasAttrParameterOrder())
            {
                return this.GetAttribute("parameterOrder");
            }
            return null;
        }

        /// <summary>
        /// returns true if the given Message-Name exist in the input/output element of this portType.
        /// </summary>
        public bool ContainsMessage(String messageName)
        {
            XmlNode message = SelectSingleElement("child::*[@message='" + messageName + "']");
            return message != null;
        }

        /// <summary>
        /// returns the input message name.
        /// </summary>
        /// <returns></returns>
        public string GetInputMessageName()
        {
            return this.GetMessageName("input");
        }

        /// <summary>
        /// returns the input message name with bpel prefix.
        /// </summary>
        /// <returns></returns>
        public string GetInputMessageNameWithBpelPrefix()
        {
            return this.GetMessageNameWithBpelPrefix("input");
        }

        /// <summary>
        /// returns the output message name.
        /// </summary>
        /// <returns></returns>
        public string GetOutputMessageName()
        {
            return this.GetMessageName("output");
        }

        /// <summary>
        /// returns the output message name with bpel prefix.
        /// </summary>
        /// <returns></returns>
        public string GetOutputMessageNameWithBpelPrefix()
        {
            return this.GetMessageNameWithBpelPrefix("output");
        }

        /// <summary>
        /// returns the message name or null.
        /// </summary>
        /// <returns></returns>
        private string GetMessageName(String elementName)
        {
            XmlNodeList result = GetElements(elementName, WSDLConstants.NAMESPACE_WSDL);
            // Returns null when the element is missing or repeated, and drops any prefix from the
            // message attribute.
            if (result.Count == 1)
            {
                return XmlNameUtil.Instance.LocalName(((XmlElement)result[0]).GetAttribute("message"));
            }
            return null;
        }

        /// <summary>
        /// returns the message name prefixed with the bpelprefix or null.
        /// </summary>
        /// <returns></returns>
        public string GetMessageNameWithBpelPrefix(String elementName)
        {
            // If no message is found, the result is still the prefix followed by ':'.
            return WsdlDocument.PrefixForBpel + ':' + GetMessageName(elementName);
        }

        #endregion
    }
}
