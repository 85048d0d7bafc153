/*
 * History-table record that keeps a document's XML parts and links them to a TDocumentHi; the XML
 * itself is held by the base class. TableName prefixes the table name with the schema of the
 * active connection.
 */
namespace PelvoLin.ProcessModeler.Database.Transport {

	using System;
	using PelvoLin.ProcessModeler.Database.ObjectData;
	using PelvoLin.ProcessModeler.Database.Configuration;

	[Serializable]
	public class TDocumentBinaryXmlHi : DocumentBinaryXmlData {

		private static readonly string tableName = "document_binary_hi";

		private TDocumentHi ln_document;

		public TDocumentBinaryXmlHi() {
		}

		public TDocumentBinaryXmlHi(TDocumentHi ln_document) : this() {
			this.ln_document = ln_document;
		}

		public TDocumentBinaryXmlHi(TDocumentHi ln_document, string xml_bpmn_diagram_node, string xml_bpmn_visio_node, string xml_backsync) 
			 : base(xml_bpmn_diagram_node, xml_bpmn_visio_node, xml_backsync) {
			this.ln_document = ln_document;
		}

		public override DocumentData LnDocument {
			get { return ln_document; }
			// Because of the cast, a DocumentData of any other class throws InvalidCastException,
			// while null passes through.
			set { ln_document = (TDocumentHi) value; }
		}

		/// <summary>
		/// Reads the active configuration again on every call; with schema "dbo" the result is
		/// "dbo.document_binary_hi".
		/// </summary>
		public static string TableName {
			get {
				ConnectionConfigurations connectionConfigurations = new ConnectionConfigurations();
				ConnectionConfig activeConnectionConfig = connectionConfigurations.GetActiveConnectionConfig();
				return activeConnectionConfig.SchemaName + "." + tableName;
			}
		}
	}
}
