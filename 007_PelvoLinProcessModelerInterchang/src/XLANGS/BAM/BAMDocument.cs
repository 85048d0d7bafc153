namespace PelvoLin.ProcessModeler.Interchange.XLANGS.BAM
{
	using System.IO;
	using System.Text;
	using System.Xml;
	using PelvoLin.ProcessModeler.Core.ObjectModel;

	public class BAMDocument : XmlDocument
	{
		private XmlNamespaceManager bamNamespaceManager = null;
		
		public BAMDocument() : base ()
		{
		}

		public void Save( string filename, Encoding encoding )
		{
			// The declaration and the comment are each inserted before the root, which leaves the
			// comment between the declaration and the root; a later Save only sets the encoding of
			// the declaration already there.
			XmlDeclaration declaration = this.FirstChild as XmlDeclaration;
			if ( declaration != null )
			{
				declaration.Encoding = encoding.WebName;
			}
			else
			{
				this.InsertBefore( this.CreateXmlDeclaration( "1.0", encoding.WebName, null ), this.DocumentElement );
				this.InsertBefore( this.CreateComment( Constants.XML_COMMENT ), this.DocumentElement );
			}

			StreamWriter streamWriter = new StreamWriter( filename, false, encoding );
			base.Save( streamWriter );
			streamWriter.Close();
		}

		public BAMDefinition BamDefinition
		{
			get
			{
				// Reading the property when the root is not a BAMDefinition clears the whole
				// document and creates a new root.
				if ( ! ( DocumentElement is BAMDefinition ) )
				{
					BamDefinition = new BAMDefinition( this );
				}

				return ( BAMDefinition ) DocumentElement;
			}

			set
			{
				RemoveAll();
				AppendChild( value );
			}
		}

		public void Update( BPMNProcess bpmnProcess )
		{
			BamDefinition.Update( bpmnProcess );
		}

		public XmlNamespaceManager BamNamespaceManager
		{
			get
			{
				if ( bamNamespaceManager == null )
				{
					bamNamespaceManager = new XmlNamespaceManager( NameTable );
					bamNamespaceManager.AddNamespace( "bam", NamespaceURI );
				}

				return bamNamespaceManager;
			}
		}

		public override string NamespaceURI
		{
			get
			{
				return "http://schemas.microsoft.com/BizTalkServer/2004/10/BAM";
			}
		}

		public override XmlElement CreateElement( string prefix, string localName, string namespaceURI )
		{
			XmlElement element = null;
			// Only elements in the BAM namespace get typed wrappers; all other namespaces, and
			// names the factory does not know, get plain XmlElements.
			if ( namespaceURI.Equals( "http://schemas.microsoft.com/BizTalkServer/2004/10/BAM" ) )
			{
				element = BAMXmlElement.CreateElement( localName, this );
			}

			// If we weren't able to create an element based on our namespaceURI
			// use the default behavior
			if ( element == null )
			{
				element = base.CreateElement( prefix, localName, namespaceURI );
			}

			return element;
		}

		public override XmlNode Clone()
		{
			// Only the root is imported into the clone, so prolog nodes such as the declaration
			// and comments are not copied.
			BAMDocument document = new BAMDocument();
			document.AppendChild( document.ImportNode( DocumentElement, true ) );

			return document;
		}
	}
}
