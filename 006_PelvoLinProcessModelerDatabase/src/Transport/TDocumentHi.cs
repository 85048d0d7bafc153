/*
 * History copy of a document, whose Location is always History and whose rows live in the
 * "document_hi" table of the active schema. The copy constructor links the copy to a live
 * TDocument, saves it, and then CopyRelations duplicates the source's elements, attributes with
 * their hyperlinks, and element references as history rows. References between the copied rows are
 * remapped through two hashtables. For this type the folder, history and restore lists are always
 * empty. RemoveElementRelation deletes the copied rows with plain SQL.
 */
using System;
using System.Collections;

using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Queries;
using PelvoLin.ProcessModeler.Database.Configuration;

namespace PelvoLin.ProcessModeler.Database.Transport
{
	[Serializable]
	public class TDocumentHi : DocumentData
	{
		/// <summary>
		/// These hashtables are filled only by CopyRelations. One maps an element Guid to the
		/// copied element, and the other maps a source attribute id to the copied attribute.
		/// </summary>
		[NonSerialized()]
		private readonly Hashtable savedElements = new Hashtable();
		[NonSerialized()]
		private readonly Hashtable savedAttributes = new Hashtable();
		
		public TDocumentHi( DocumentData sourceDocument ) : base (sourceDocument)
		{
			// A live TDocument source becomes the parent. For any other source, such as another
			// history document, its LnDocument is used instead.
			if (sourceDocument is TDocument)
            {
				ln_document = (TDocument) sourceDocument;
			} else {
				ln_document = sourceDocument.LnDocument;
			}
			lazyElementList = new ArrayList();
			lazyAttributeList = new ArrayList();
			lazyBinaryList = new ArrayList();
			lazyElementRefList = new ArrayList();
			lazyPackageList = new ArrayList();
			lazyPackageProcessList = new ArrayList();
			
			savedElements = new Hashtable();
			savedAttributes = new Hashtable();
			
			// This document is saved before CopyRelations saves any rows that point to it.
			DBAccess.Instance.Save( this );
			CopyRelations( sourceDocument );
		}
		
		public TDocumentHi()
		{
			lazyElementList = new ArrayList();
			lazyAttributeList = new ArrayList();
			lazyBinaryList = new ArrayList();
			lazyElementRefList = new ArrayList();
			lazyPackageList = new ArrayList();
			lazyPackageProcessList = new ArrayList();
		}
		
		/// <summary>
		/// This constructor and the id constructor below leave the lazy lists and the hashtables
		/// null.
		/// </summary>
		public TDocumentHi( TDocument ln_document, string name, string revision )
		{
			this.ln_document = ln_document;
			this.name = name;
			revision_string = revision;
		}
		
		public TDocumentHi( int id )
		{
			documentId = id;
		}
		
		
		private TDocument ln_document;
		
		public override TDocument LnDocument
		{
			get { return ln_document; }
			set { ln_document = value; }
		}
		
		public override int LocalId
		{
			get { return DocumentId; }
		}
		
		public override int ForeignId
		{
			// Throws if no parent document is set, as with instances built from an id alone.
			get { return ln_document.DocumentId; }
		}
		
		public override DocumentLocation Location
		{
			get { return DocumentLocation.History; }
		}		
		

		private System.Collections.IList lazyElementList;

		private System.Collections.IList lazyAttributeList;

		private System.Collections.IList lazyBinaryList;
		
		private System.Collections.IList lazyElementRefList;
		
		private System.Collections.IList lazyPackageList;
		
		private System.Collections.IList lazyPackageProcessList;
		
		

		protected override IList LazyElementList
		{
			get { return lazyElementList; }
			set { lazyElementList = value; }
		}

		protected override IList LazyAttributeList
		{
			get { return lazyAttributeList; }
			set { lazyAttributeList = value; }
		}

		protected override IList LazyBinaryList
		{
			get { return lazyBinaryList; }
			set { lazyBinaryList = value; }
		}
		
		protected override IList LazyElementRefList
		{
			get { return lazyElementRefList; }
			set { lazyElementRefList = value; }
		}

		protected override IList LazyPackageProcessList
		{
			get { return lazyPackageProcessList; }
			set { lazyPackageProcessList = value; }
		}

		protected override IList LazyPackageList
		{
			get { return lazyPackageList; }
			set { lazyPackageList = value; }
		}
		
		
		public static string TableName {
            get { return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "." + tableName; }
		}
		
		private static readonly string tableName = "document_hi";


		/// <summary>
		/// Each read returns a new empty list, and anything assigned is discarded.
		/// </summary>
		protected override IList LazyFolderDocumentList
		{
			get { return new ArrayList();  }
			set { }
		}

		protected override IList LazyHistoryDocumentsList
		{
			get { return new ArrayList(); }
			set { }
		}

		protected override IList LazyRestoreDocumentsList
		{
			get { return new ArrayList(); }
			set { }
		}

		/// <summary>
		/// Deletes this document's element references, then its attributes, then its elements. The
		/// document id is appended to each statement as an integer.
		/// </summary>
		public override void RemoveElementRelation()
		{
			string deleteElementRefSql = "delete from " + PelvoLin.ProcessModeler.Database.Transport.TDocumentElementRefHi.TableName + " where LN_document = " + documentId;
			string deleteAttributeSql = "delete from " + TAttributeHi.TableName + " where LN_document = " + documentId;
			string deleteElementSql = "delete from " + TElementHi.TableName + " where LN_document = " + documentId;

			DBAccess.Instance.ExecutePlainSql( deleteElementRefSql, typeof(PelvoLin.ProcessModeler.Database.Transport.TDocumentElementRefHi) );
			DBAccess.Instance.ExecutePlainSql( deleteAttributeSql, typeof(TAttributeHi) );
			DBAccess.Instance.ExecutePlainSql( deleteElementSql, typeof(TElementHi) );
		}

		/// <summary>
		/// Elements are copied first so that the attribute and reference passes can find the copies
		/// by Guid. Attributes are copied in source order, so a parent that comes later in the list
		/// is not yet available (see the lookup below).
		/// </summary>
		public void CopyRelations( DocumentData sourceDocument )
		{
			//alle Elemente kopieren
			TElementHi tempElement;
			foreach( ElementData element in sourceDocument.Elements) {
				tempElement = new TElementHi( this, element.Name, element.Type, element.IsReferencable, element.Guid );
				// A duplicate or null element Guid makes Hashtable.Add throw, which stops the copy
				// after the earlier rows have already been saved.
				savedElements.Add( element.Guid, tempElement );
				LazyElementList.Add( tempElement );
				DBAccess.Instance.Save( tempElement );
			}

			//alle Attribute kopieren
			foreach( AttributeData attribute in sourceDocument.Attributes)
			{
				ElementData elementRef = null;
				ElementData rootElement = null;
				AttributeData superAttribute = null;
				
				if(attribute.LnElementReference != null)
					elementRef = (ElementData) savedElements[ attribute.LnElementReference.Guid ];
				if(attribute.LnRootElement != null)
					rootElement = (ElementData) savedElements[ attribute.LnRootElement.Guid ];
				// Looked up by the parent's id, so a parent is found only if it has already been
				// copied; otherwise it is null.
				if(attribute.LnParent != null)
					superAttribute = (AttributeData) savedAttributes[ attribute.LnParent.AttributeId ];

				AttributeData tempAttribute = new TAttributeHi( this, elementRef, rootElement, superAttribute, attribute.Category
				                                                , attribute.Name, attribute.Type, attribute.Format, attribute.ValueGuid, attribute.ValueType, attribute.ValueString
				                                                , attribute.ValueInteger, attribute.ValueDate, attribute.ValueBoolean, attribute.ValueFloat, attribute.ValueList );
				LazyAttributeList.Add( tempAttribute );
				// The key is the source attribute id, matching the parent lookup above.
				savedAttributes.Add( attribute.AttributeId, tempAttribute );
				DBAccess.Instance.Save( tempAttribute );

				//alle Hyperlinks auf Hyperlink-Attributen kopieren
				foreach(HyperlinkData hyperlink in attribute.Hyperlinks){
					// Each hyperlink is attached to the new attribute and saved after that
					// attribute.
					HyperlinkData tempHyperlink = new THyperlinkHi( tempAttribute, hyperlink.Category,
					                                               hyperlink.Address, hyperlink.Description );
					tempAttribute.Hyperlinks.Add( tempHyperlink );
					DBAccess.Instance.Save( tempHyperlink );
				}
			}
			
			//alle ElementRefs kopieren
			ElementData refElement;
			foreach(DocumentElementRefData refs in sourceDocument.ElementReferences)
			{
				refElement = null;
				// A reference without an element, or whose element was not copied, keeps a null
				// element.
				if(refs.LnElement != null)
					refElement = (ElementData) savedElements[ refs.LnElement.Guid ];
				
				DocumentElementRefData tempRef = new TDocumentElementRefHi( this, refElement, refs.ReferenceGuid,
				                                                           refs.DocumentGuidReferenced, refs.ReferencedRevision, refs.ReferencedGuid );
				LazyElementRefList.Add( tempRef );
				DBAccess.Instance.Save( tempRef );
			}
		}
	}
}
