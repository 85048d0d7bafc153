using System;
using System.Collections;

using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Queries;

namespace PelvoLin.ProcessModeler.Database.Transport
{
	/// <summary>
	/// The current document of the repository, stored in the table document. It owns its
	/// folder links and its history and restore copies; it is its own repository document.
	/// </summary>
	[Serializable]
	public class TDocument : DocumentData
	{
		/// <summary>
		/// Without the schema; TableName adds the schema of the active connection.
		/// </summary>
		private static readonly string tableName = "document";

		private IList lazyElementList;
		private IList lazyAttributeList;
		private IList lazyBinaryList;
		private IList lazyElementRefList;
		private IList lazyPackageList;
		private IList lazyPackageProcessList;
		private IList lazyFolderDocumentList;
		private IList lazyHistoryDocumentsList;
		private IList lazyRestoreDocumentsList;

		/// <summary>
		/// Only used while CopyRelations runs, which clears them first, so they are not serialized.
		/// </summary>
		[NonSerialized]
		private readonly Hashtable savedElements = new Hashtable();
		[NonSerialized]
		private readonly Hashtable savedAttributes = new Hashtable();

		#region ctors
		/// <summary>
		/// Every list starts empty, so a new document never has a null collection.
		/// </summary>
		public TDocument()
		{
			lazyElementList = new ArrayList();
			lazyAttributeList = new ArrayList();
			lazyBinaryList = new ArrayList();
			lazyElementRefList = new ArrayList();
			lazyPackageList = new ArrayList();
			lazyPackageProcessList = new ArrayList();
			lazyFolderDocumentList = new ArrayList();
			lazyHistoryDocumentsList = new ArrayList();
			lazyRestoreDocumentsList = new ArrayList();
		}

		/// <summary>
		/// Only the id is set: a reference to a stored document, e.g. as a query parameter.
		/// </summary>
		public TDocument(int id) : this()
		{
			documentId = id;
		}

		/// <summary>
		/// A new current document from another document (a restore or history copy, or another
		/// current document): saved at once, then its elements, attributes and element
		/// references are copied, as for the history and restore copies.
		/// </summary>
		public TDocument(DocumentData sourceDocument) : base(sourceDocument)
		{
			lazyElementList = new ArrayList();
			lazyAttributeList = new ArrayList();
			lazyBinaryList = new ArrayList();
			lazyElementRefList = new ArrayList();
			lazyPackageList = new ArrayList();
			lazyPackageProcessList = new ArrayList();
			lazyFolderDocumentList = new ArrayList();
			lazyHistoryDocumentsList = new ArrayList();
			lazyRestoreDocumentsList = new ArrayList();

			// Saved before CopyRelations, because every copied element, attribute and reference
			// points to this document.
			DBAccess.Instance.Save(this);
			CopyRelations(sourceDocument);
		}
		#endregion

		/// <summary>
		/// Elements first, keyed by guid, so that attributes and references find their copies.
		/// </summary>
		public void CopyRelations(DocumentData sourceDocument)
		{
			// Cleared so that guids and ids from an earlier copy never map to that copy's objects.
			savedElements.Clear();
			savedAttributes.Clear();

			foreach (ElementData sourceElement in sourceDocument.Elements)
			{
				ElementData localElement = new TElement(this, sourceElement.Name, sourceElement.Type, sourceElement.IsReferencable, sourceElement.Guid);
				// Add throws ArgumentException if the source holds two elements with the same
				// guid.
				savedElements.Add(sourceElement.Guid, localElement);
				Elements.Add(localElement);
				DBAccess.Instance.Save(localElement);
			}

			foreach (AttributeData sourceAttribute in sourceDocument.Attributes)
			{
				ElementData refElement = null;
				if (sourceAttribute.LnElementReference != null)
				{
					// A guid without a copied element gives null, and the attribute is made
					// without that reference.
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
					// A parent is only found if it comes earlier in the source's attribute list;
					// otherwise the copy has no parent.
					parent = (AttributeData)savedAttributes[sourceAttribute.LnParent.AttributeId];
				}

				AttributeData localAttribute = new TAttribute(this, refElement, rootElement, parent, sourceAttribute.Category, sourceAttribute.Name, sourceAttribute.Type, sourceAttribute.Format, sourceAttribute.ValueGuid,
					sourceAttribute.ValueType, sourceAttribute.ValueString, sourceAttribute.ValueInteger, sourceAttribute.ValueDate, sourceAttribute.ValueBoolean, sourceAttribute.ValueFloat, sourceAttribute.ValueList);
				// Saved before its hyperlinks, which point to it.
				DBAccess.Instance.Save(localAttribute);
				Attributes.Add(localAttribute);
				// The indexer overwrites, so a repeated source id maps to the later copy instead
				// of throwing.
				savedAttributes[sourceAttribute.AttributeId] = localAttribute;

				foreach (HyperlinkData hyperlink in sourceAttribute.Hyperlinks)
				{
					HyperlinkData localHyperlink = new THyperlink(localAttribute, hyperlink);
					localAttribute.Hyperlinks.Add(localHyperlink);
					DBAccess.Instance.Save(localHyperlink);
				}
			}

			foreach (DocumentElementRefData sourceRef in sourceDocument.ElementReferences)
			{
				ElementData localElement = null;
				if (sourceRef.LnElement != null)
				{
					localElement = (ElementData)savedElements[sourceRef.LnElement.Guid];
				}
				DocumentElementRefData localRef = new TDocumentElementRef(this, localElement, sourceRef);
				ElementReferences.Add(localRef);
				DBAccess.Instance.Save(localRef);
			}
		}

		#region properties
		/// <summary>
		/// A current document is its own repository document.
		/// </summary>
		public override TDocument LnDocument
		{
			get { return this; }
			// A current document cannot point to another repository document.
			set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// LocalId and ForeignId are both the document id, since the document is its own repository
		/// document.
		/// </summary>
		public override int LocalId
		{
			get { return DocumentId; }
		}

		public override int ForeignId
		{
			get { return DocumentId; }
		}

		public override DocumentLocation Location
		{
			get { return DocumentLocation.Repository; }
		}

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

		protected override IList LazyPackageList
		{
			get { return lazyPackageList; }
			set { lazyPackageList = value; }
		}

		protected override IList LazyPackageProcessList
		{
			get { return lazyPackageProcessList; }
			set { lazyPackageProcessList = value; }
		}

		protected override IList LazyFolderDocumentList
		{
			get { return lazyFolderDocumentList; }
			set { lazyFolderDocumentList = value; }
		}

		protected override IList LazyHistoryDocumentsList
		{
			get { return lazyHistoryDocumentsList; }
			set { lazyHistoryDocumentsList = value; }
		}

		protected override IList LazyRestoreDocumentsList
		{
			get { return lazyRestoreDocumentsList; }
			set { lazyRestoreDocumentsList = value; }
		}
		#endregion properties

		public static string TableName
		{
			get
			{
				// The configuration is read on each call, so the name follows whichever connection
				// is active at that moment.
				return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "." + tableName;
			}
		}

		/// <summary>
		/// Element references and attributes go before the elements they point to; the document
		/// id is a parameter of each delete.
		/// </summary>
		public override void RemoveElementRelation()
		{
			try
			{
				DBSession.StartCurrentSession();
				// Order matters: references and attributes point to elements, so the elements are
				// deleted last.
				foreach (string table in new string[] { TDocumentElementRef.TableName, TAttribute.TableName, TElement.TableName })
				{
					// Only the table name is concatenated; the document id is bound as a
					// parameter.
					DBSession.CurrentSession.SessionInstance.CreateSQLQuery("delete from " + table + " where LN_document = :document")
						.SetInt32("document", documentId).ExecuteUpdate();
				}
			}
			catch (Exception e)
			{
				// Errors are logged and flagged, not rethrown; callers learn of a failure only
				// through these flags.
				PelvoLin.ProcessModeler.Common.Logger.PMLogger.Instance.Log(e);
				DBAccess.Instance.ErrorOccuredDuringOperation = true;
				if (DBAccess.Instance.GlobalOperationIsRunning)
				{
					DBAccess.Instance.GlobalOperationErrorOccured = true;
				}
			}
			finally
			{
				// The session is closed on failure too.
				DBSession.CloseCurrentSession();
			}
		}
	}
}
