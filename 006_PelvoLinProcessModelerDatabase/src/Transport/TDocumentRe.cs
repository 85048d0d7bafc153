/*
 * Represents a document in the restore location, tied to an underlying TDocument. The copying
 * constructor saves the new document first. It then calls CopyRelations, which saves Re copies of
 * the source's elements, attributes, hyperlinks and element references. CopyRelations maps source
 * element Guids and source AttributeIds to the new objects, so elements are copied before the
 * attributes and references that look them up. The lazy relation lists are plain in-memory
 * ArrayLists. The folder, history and restore lists are fresh empty lists whose setters throw.
 * RemoveElementRelation deletes this document's rows with plain SQL.
 */
using System;
using System.Collections;

using PelvoLin.ProcessModeler.Database.Configuration;

using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Queries;

namespace PelvoLin.ProcessModeler.Database.Transport
{
	/// <summary>
	/// Summary description for TDocumentRe.
	/// </summary>
	[Serializable]
	public class TDocumentRe : DocumentData
	{
		/// <summary>
		/// Underlying document; ForeignId reads its DocumentId and throws if it is null.
		/// </summary>
		private TDocument ln_document;
		private System.Collections.IList lazyElementList;
		private System.Collections.IList lazyAttributeList;
		private System.Collections.IList lazyBinaryList;
		private System.Collections.IList lazyElementRefList;
		private System.Collections.IList lazyPackageList;
		private System.Collections.IList lazyPackageProcessList;
		
		/// <summary>
		/// Keyed by source element Guid (savedElements) and source AttributeId (savedAttributes);
		/// filled by CopyRelations so later objects can find their copied counterparts.
		/// </summary>
		private readonly Hashtable savedElements = new Hashtable();
		private readonly Hashtable savedAttributes = new Hashtable();

		#region ctors
		public TDocumentRe(DocumentData sourceDocument) : base(sourceDocument)
		{
			// check if sourceDocument is already of type TDocument.
			// important if event is fired twice. we want no target=target duplicate. 
			if (sourceDocument is TDocument)
				ln_document = (TDocument)sourceDocument;
			else
				ln_document = sourceDocument.LnDocument;

			lazyElementList = new System.Collections.ArrayList();
			lazyAttributeList = new System.Collections.ArrayList();
			lazyBinaryList = new System.Collections.ArrayList();
			lazyElementRefList = new System.Collections.ArrayList();
			lazyPackageList = new System.Collections.ArrayList();
			lazyPackageProcessList = new System.Collections.ArrayList();
			savedElements = new Hashtable();
			savedAttributes = new Hashtable();

			// Saved before CopyRelations, which creates and saves children that refer to this
			// document.
			DBAccess.Instance.Save(this);
			CopyRelations( sourceDocument );
		}

		/// <summary>
		/// Hashtable.Add throws ArgumentException on a repeated key, so a source holding two
		/// elements with the same Guid fails, as does a second call on the same instance.
		/// </summary>
		public void CopyRelations( DocumentData sourceDocument )
		{
			foreach (ElementData sourceElement in sourceDocument.Elements)
			{
				ElementData localElement = new TElementRe(this, sourceElement.Name, sourceElement.Type, sourceElement.IsReferencable, sourceElement.Guid);
				savedElements.Add(sourceElement.Guid, localElement);
				lazyElementList.Add( localElement );
				DBAccess.Instance.Save(localElement);
			}

			foreach (AttributeData sourceAttribute in sourceDocument.Attributes)
			{
				ElementData refElement = null;
				if (sourceAttribute.LnElementReference != null)
				{
					// Null when the referenced element was not among sourceDocument.Elements.
					refElement = (ElementData)savedElements[sourceAttribute.LnElementReference.Guid];
				}

				ElementData rootElement = null;
				if (sourceAttribute.LnRootElement != null)
				{
					rootElement = (ElementData)savedElements[sourceAttribute.LnRootElement.Guid];
				}
				AttributeData parent = null;
				if (sourceAttribute.LnParent != null)
				{
					// Resolves only when the parent attribute was already copied earlier in this
					// loop; a child listed before its parent gets a null parent.
					parent = (AttributeData)savedAttributes[sourceAttribute.LnParent.AttributeId];
				}

				AttributeData localAttribute = new TAttributeRe( this, refElement, rootElement, parent, sourceAttribute.Category, sourceAttribute.Name, sourceAttribute.Type, sourceAttribute.Format, sourceAttribute.ValueGuid,
					sourceAttribute.ValueType, sourceAttribute.ValueString, sourceAttribute.ValueInteger, sourceAttribute.ValueDate, sourceAttribute.ValueBoolean, sourceAttribute.ValueFloat, sourceAttribute.ValueList);

				// Saved before its hyperlinks are created, because each hyperlink refers to it.
				DBAccess.Instance.Save( localAttribute );
				lazyAttributeList.Add( localAttribute );
				// Registered here so that attributes later in the list can use it as their parent.
				savedAttributes.Add(sourceAttribute.AttributeId, localAttribute);
				foreach (HyperlinkData hyperlink in sourceAttribute.Hyperlinks)
				{
					HyperlinkData hlink = new THyperlinkRe( localAttribute, hyperlink.Category, hyperlink.Address, hyperlink.Description);
					localAttribute.Hyperlinks.Add( hlink );
					DBAccess.Instance.Save( hlink );
				}
			}

			foreach (DocumentElementRefData sourceRef in sourceDocument.ElementReferences)
			{
				ElementData localElement = null;
				if (sourceRef.LnElement != null)
				{
					// Resolved by the element's Guid; null when the element was not copied above.
					localElement = (ElementData)savedElements[sourceRef.LnElement.Guid];
				}
    
				DocumentElementRefData localRef = new TDocumentElementRefRe(this, localElement, sourceRef.ReferenceGuid, sourceRef.DocumentGuidReferenced, sourceRef.ReferencedRevision, sourceRef.ReferencedGuid);
				lazyElementRefList.Add(localRef);
				DBAccess.Instance.Save(localRef);
			}
		}
		/// <summary>
		/// Sets only documentId; unlike the parameterless constructor, it leaves the lazy lists
		/// unassigned.
		/// </summary>
		public TDocumentRe(int id)
		{
			documentId = id;
		}

		public TDocumentRe()
		{
			lazyElementList = new System.Collections.ArrayList();
			lazyAttributeList = new System.Collections.ArrayList();
			lazyBinaryList = new System.Collections.ArrayList();
			lazyElementRefList = new System.Collections.ArrayList();
			lazyPackageList = new System.Collections.ArrayList();
			lazyPackageProcessList = new System.Collections.ArrayList();
		}

		/// <summary>
		/// Uses empty strings for the text fields that are not passed in.
		/// </summary>
		public TDocumentRe(	TDocument ln_document,	string name, string revision)
			: this()
		{
			this.ln_document = ln_document;
			this.name = name;
			filename = string.Empty;
			author = string.Empty;
			version = string.Empty;
			revision_string = revision;
			description = string.Empty;
			keywords = string.Empty;
		}
		#endregion

		#region properties
		public override TDocument LnDocument
		{
			get { return ln_document; }
			set { ln_document = value; }
		}

		public override int LocalId
		{
			// Id of this restore row, whereas ForeignId gives the underlying document's id.
			get { return DocumentId; }
		}

		public override int ForeignId
		{
			get { return ln_document.DocumentId; } // underlying -> this
		}

		public override DocumentLocation Location
		{
			get { return DocumentLocation.Restore; }
		}
		
		#region lazy load relations
		protected override System.Collections.IList LazyElementList
		{
			get { return lazyElementList; }
			set { lazyElementList = value; }
		}

		protected override System.Collections.IList LazyAttributeList
		{
			get { return lazyAttributeList; }
			set { lazyAttributeList = value; }
		}

		protected override System.Collections.IList LazyBinaryList 
		{
			get { return lazyBinaryList; }
			set { lazyBinaryList = value; }
		}

		protected override System.Collections.IList LazyElementRefList
		{
			get { return lazyElementRefList; }
			set { lazyElementRefList = value; }
		}

		protected override System.Collections.IList LazyPackageProcessList
		{
			get { return lazyPackageProcessList; }
			set { lazyPackageProcessList = value; }
		}

		protected override System.Collections.IList LazyPackageList
		{
			get { return lazyPackageList; }
			set { lazyPackageList = value; }
		}
		#endregion lazy load relations

		#endregion properties

		private static readonly string tableName = "document_re";
		public static string TableName
		{
			get
			{
				// Rebuilt on every read from the active connection's schema; with schema PM it
				// yields "PM.document_re".
				return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "." + tableName;
			}
		}

		#region Lazy load relations
		/// <summary>
		/// Each read returns a new empty list, so items added to it are lost; assigning throws
		/// NotSupportedException.
		/// </summary>
		protected override System.Collections.IList LazyFolderDocumentList
		{
			get { return new ArrayList(); }
			set { throw new NotSupportedException(); }
		}

		protected override System.Collections.IList LazyHistoryDocumentsList
		{
			get { return new ArrayList(); }
			set { throw new NotSupportedException(); }
		}

		protected override System.Collections.IList LazyRestoreDocumentsList
		{
			get { return new ArrayList(); }
			set { throw new NotSupportedException(); }
		}
		#endregion Lazy load relations

		public override void RemoveElementRelation()
		{
			// documentId is concatenated into the SQL as an integer; the in-memory lazy lists are
			// not cleared.
			string sqlDocRef = "delete from " + TDocumentElementRefRe.TableName + " where LN_document = " + documentId;
			string sqlAttr = "delete from " + TAttributeRe.TableName + " where LN_document = " + documentId;
			string sqlElement = "delete from " + TElementRe.TableName + " where LN_document = " + documentId;

			// Deletes references first, then attributes, then elements.
			DBAccess.Instance.ExecutePlainSql(sqlDocRef, typeof(TDocumentElementRefRe));
			DBAccess.Instance.ExecutePlainSql(sqlAttr, typeof(TAttributeRe));
			DBAccess.Instance.ExecutePlainSql(sqlElement, typeof(TElementRe));
		}
	}
}
