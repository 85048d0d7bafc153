/*
 * Builds a BPELSuitcase XML element in the given document's namespace. It appends one
 * XmlBPELProcess child for each process in the collection, in enumeration order, and every child
 * is built against the same WSDL suite.
 */
using System.Xml;
using System.Windows.Forms;
using System.Collections;

using PelvoLin.ProcessModeler.Interchange.BPEL.Core;
using PelvoLin.ProcessModeler.Interchange.WSDL;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Oracle
{
    public class XmlBPELSuitcase : XmlElement
    {
        public XmlBPELSuitcase(ICollection bpelProcesses, WSDLSuite wsdlSuite, XmlDocument document)
            : base("BPELSuitcase", "BPELSuitcase", document.NamespaceURI, document)
        {
            // Write XML for BPELProcess.
            foreach (BPELProcess bpelProcess in bpelProcesses)
            {
                AppendChild(new XmlBPELProcess(bpelProcess, wsdlSuite, document));
            }
        }

    }

}
