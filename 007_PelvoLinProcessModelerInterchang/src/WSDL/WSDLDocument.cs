/*
 * Holds a WSDL definitions tree as an XmlDocument, together with its source location, a prefix
 * used on the BPEL side, a display name and a loaded flag. A document is built empty with a target
 * namespace, bound to a location for later loading, or copied from another instance; Clone goes
 * through the copying constructor so the extra fields travel with the copy. CreateElement is
 * overridden so that elements made through this document first go to WSDLElement.CreateElement,
 * which may return a specialized type. The loaded flag is set by CreateEmpty, both initialize
 * methods and Save, and is cleared by Reset.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace PelvoLin.ProcessModeler.Interchange.WSDL
{
	public class WSDLDocument : XmlDocument
	{
		/// <summary>
		/// Stays null until the document is saved to a file or built with a location; CreateEmpty
		/// sets it back to null.
		/// </summary>
		private WSDLLocation location;
		private string prefixForBpel;
		private bool loaded;

		private string displayName = String.Empty;

		public WSDLDocument(string prefixForBpel, string targetNamespace)
		{
			this.prefixForBpel = prefixForBpel;

			CreateEmpty(targetNamespace);
		}

		/// <summary>
		/// Loads nothing; Loaded stays false until InitializeFromXml, Initialize or Save is called.
		/// </summary>
		public WSDLDocument(WSDLLocation location, string prefixForBpel, string displayName)
		{
			this.location = location;
			this.prefixForBpel = prefixForBpel;
			this.displayName = displayName;
		}

		/// <summary>
		/// Only a WSDLDefinitions root is deep-imported, so a declaration or comment outside the
		/// root is not copied. ImportNode creates the nodes through this document's CreateElement,
		/// so the copy gets the same specialized element types.
		/// </summary>
		public WSDLDocument(WSDLDocument other)
		{
			this.location = other.location;
			this.prefixForBpel = other.prefixForBpel;

			this.displayName = other.displayName;
			this.loaded = other.loaded;

			if (other.DocumentElement is WSDLDefinitions)
			{
				this.AppendChild(this.ImportNode(other.DocumentElement, true));
			}
		}

		public override XmlNode Clone()
		{
			return new WSDLDocument(this);
		}

		public WSDLDefinitions Definitions
		{
			// When the root is not a WSDLDefinitions, the getter creates one and installs it
			// through the setter. Reading it on an unloaded document therefore adds an empty root.
			// The setter's RemoveAll also drops any declaration and comments.
			get { return ((this.DocumentElement is WSDLDefinitions) ? (WSDLDefinitions)this.DocumentElement : (this.Definitions = new WSDLDefinitions(this))); }
			set
			{
				this.RemoveAll();
				this.AppendChild(value);
			}
		}

		public XmlNamespaceManager WsdlNamespaceManager
		{
			get
			{
				// A new manager is built on every read, so prefixes added to one instance are not
				// seen by the next.
				XmlNamespaceManager nsmgr = new XmlNamespaceManager(this.NameTable);
				nsmgr.AddNamespace("wsdl", "http://schemas.xmlsoap.org/wsdl/");
				nsmgr.AddNamespace("plnk", "http://schemas.xmlsoap.org/ws/2003/05/partner-link/");
				return nsmgr;
			}
		}

		public XmlElement CreateWSDLElement(string localName)
		{
			return this.CreateElement("wsdl", localName, "http://schemas.xmlsoap.org/wsdl/");
		}

		public XmlElement CreatePartnerLinkElement(string localName)
		{
			return this.CreateElement("plnk", localName, "http://schemas.xmlsoap.org/ws/2003/05/partner-link/");
		}

		public override XmlElement CreateElement(string prefix, string localName, string namespaceURI)
		{
			// A null result means no specialized type exists for the name, and a plain XmlElement
			// is created instead.
			XmlElement createdElement = WSDLElement.CreateElement(prefix, localName, namespaceURI, this);

			if (createdElement == null)
			{
				createdElement = base.CreateElement (prefix, localName, namespaceURI);
			}
			return createdElement;
		}

		public WSDLLocation Location
		{
			get {return this.location;}
		}

		public string PrefixForBpel
		{
			get {return this.prefixForBpel;}
		}

		public string DisplayName
		{
			get{ return this.displayName;}
			set{ this.displayName = value;}
		}

		public string DisplayLocation
		{
			get {return (this.location != null) ? this.location.DisplayLocation : null;}
		}

		public bool Loaded
		{
			get {return this.loaded;}
		}

		public void Reset()
		{
			// Clears all nodes and marks the document as not loaded; Location is kept.
			this.RemoveAll();
			this.loaded = false;
		}

		public void CreateEmpty(string targetNamespace)
		{
			// Assigning Definitions replaces all existing content with a new root for the given
			// namespace.
			this.Definitions = new WSDLDefinitions(this, targetNamespace);
            this.location = null;
			this.loaded = true;
		}

		public void InitializeFromXml(string xmlWsdlDocument)
		{
			// A null resolver means external resources such as DTDs are not fetched while parsing.
			this.XmlResolver = null;
			this.LoadXml(xmlWsdlDocument);
			this.loaded = true;
		}

		public void Initialize(XmlTextReader xmlTextReader)
		{
			if (xmlTextReader != null)
			{
				xmlTextReader.XmlResolver = null;
			}
			this.Load(xmlTextReader);
			this.loaded = true;
		}

		public bool HasElements()
		{
			// Definitions never yields null because its getter creates a root, so this is true
			// only when the root has at least one child.
			return (this.Definitions != null) && (this.Definitions.ChildNodes.Count > 0);
		}

		public void Save(string filename, Encoding encoding)
		{
			// Any existing declaration is replaced, and the comment is inserted before the root
			// only when it is not already there.
			if (this.FirstChild is XmlDeclaration)
			{
				this.RemoveChild(this.FirstChild);
			}
			// The declaration takes its encoding from WebName; for UTF-8 this writes "utf-8".
			this.PrependChild(this.CreateXmlDeclaration("1.0", encoding.WebName, null));
			XmlNode previous = (this.DocumentElement != null) ? this.DocumentElement.PreviousSibling : null;
			if (!(previous is XmlComment) || previous.Value != Constants.XML_COMMENT)
			{
				this.InsertBefore(this.CreateComment(Constants.XML_COMMENT), this.DocumentElement);
			}

			StreamWriter streamWriter = new StreamWriter(filename, false, encoding);
			this.Save(streamWriter);
			streamWriter.Close();
			
			// After writing, the document points at the saved file, so later calls to Location and
			// DisplayLocation report that path.
			this.location = WSDLLocation.MakeFromString(filename);
			this.loaded = true;
		}

		public static string DefaultDisplayNameFromLocation(string location)
		{
			// Greedy matching keeps only the part after the last separator. For example,
			// "C:\wsdl\order.wsdl" yields "order"; input with no separator or no ".wsdl" yields an
			// empty string.
			Regex regexWsdlFile = new Regex(@".*[\\|/](.*)\.wsdl");
			return regexWsdlFile.IsMatch(location) ? regexWsdlFile.Replace(location, "$1") : String.Empty;
		}
	}
}
