using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using PelvoLin.ProcessModeler.Interchange.WSDL;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Oracle
{
	public class SuitcaseXmlDocument : XmlDocument {
		public SuitcaseXmlDocument(ICollection bpelProcesses, WSDLSuite wsdlSuite) : base() {
            AppendChild(new XmlBPELSuitcase(bpelProcesses, wsdlSuite, this));
        }

		public void Save(string filename, Encoding encoding) {
			// The declaration and comment go in at the first save; saving the same document again
			// sets the encoding of the declaration already there.
			XmlDeclaration existingDeclaration = FirstChild as XmlDeclaration;
			if (existingDeclaration != null)
				existingDeclaration.Encoding = encoding.WebName;
			else {
				InsertBefore(CreateXmlDeclaration("1.0", encoding.WebName, null), DocumentElement);
				InsertBefore(CreateComment(Constants.XML_COMMENT), DocumentElement);
			}
			// The writer overwrites the file and uses the same encoding named in the declaration,
			// keeping the two consistent.
			StreamWriter sw = new StreamWriter(filename, false, encoding);
			base.Save(sw);
			sw.Close();
        }
    }
}
