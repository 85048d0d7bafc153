/*
 * Element record linked to a restore document, with a schema-qualified table name. It narrows
 * LnDocument to TDocumentRe, and its constructors build an element from values, from an id, or by
 * copying another element into a target document.
 */
using System;
using PelvoLin.ProcessModeler.Database.Configuration;

namespace PelvoLin.ProcessModeler.Database.Transport
{
	/// <summary>
	/// Summary description for TElementRe.
	/// </summary>
	[Serializable]
	public class TElementRe : PelvoLin.ProcessModeler.Database.ObjectData.ElementData
	{
		#region Private constants
		private static readonly string tableName="element_re";
		#endregion

		#region Private class members
		private TDocumentRe ln_document;
		#endregion
		
		#region Public properties
		public static string TableName
		{
			get
			{
				// Built from the active connection config on each read.
				return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "." + tableName;
			}
		}

		public override PelvoLin.ProcessModeler.Database.ObjectData.DocumentData LnDocument
        {
			get { return ln_document; }
            // The cast makes any document type other than TDocumentRe fail with
            // InvalidCastException.
            set {ln_document = (TDocumentRe)value;}
		}
		#endregion
		#region Public constructors

        public TElementRe(PelvoLin.ProcessModeler.Database.ObjectData.DocumentData documentData)
            : base(documentData)
		{
		}

		public TElementRe()
		{
		}

		public TElementRe(int id) : this()
		{
			this.ElementId = id;
		}

		/// <summary>
		/// Goes through the property setters, so an empty name becomes null and the document is
		/// cast-checked.
		/// </summary>
		public TElementRe(TDocumentRe ln_document, string name, string type, int is_referencable, string guid)
		{
			this.LnDocument = ln_document;
			this.Name = name;
			this.Type = type;
			this.IsReferencable = is_referencable;
			this.Guid = guid;
		}

		/// <summary>
		/// Writes the fields directly, so the Name setter's empty-to-null rule is skipped and
		/// targetDocument must be a TDocumentRe or null.
		/// </summary>
		public TElementRe(PelvoLin.ProcessModeler.Database.ObjectData.DocumentData targetDocument, PelvoLin.ProcessModeler.Database.ObjectData.ElementData sourceElement)
		{
			this.ln_document =	 (TDocumentRe)targetDocument;
			this.name = sourceElement.Name;
			this.type = sourceElement.Type;
			this.is_referencable = sourceElement.IsReferencable;
			this.guid = sourceElement.Guid;
		}
		#endregion
	}
}
