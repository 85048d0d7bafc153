/*
 * Reads and writes document records that exist in three parallel locations, current, restore and
 * history, each with its own entity types for the document, its binaries, its package data and its
 * package-process links. Most read methods build an HQL string, put named parameters in a
 * Hashtable and pass both to DBAccess.Instance.ExecuteParametarizedQuery; a few concatenate ids
 * into the query or run raw SQL. Multi-row writers open a DBAccess global operation only when none
 * is running and close only the one they opened, so they can run inside a caller's operation.
 * Inserts pass a license check first and can link the new document to a folder through
 * InsertFolderRelationQuery, which skips existing links. The four search methods share one
 * pattern: escape wildcards, append the filters that are set, merge the caller's prepared
 * parameters and where-fragments, and forward maxSearchNumbers.
 */
#region Using

using System;
using System.Collections;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Exception;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Transport;
using PelvoLin.ProcessModeler.Database.Util;
using Document = PelvoLin.ProcessModeler.Database.ObjectData.DocumentData;
#endregion

namespace PelvoLin.ProcessModeler.Database.Queries
{
	/// <summary>
	/// Summary description for DocumentQuery.
	/// The class contains all DB-queryies which operate on the document table
	/// Operations for modification: Do not change any method signature.
	/// </summary>
	public class DocumentQuery
	{
		/// <summary>
		/// Returns every current-table document row whose Guid matches, copied into a new ArrayList
		/// so the caller gets a list it can modify. A null or empty query result gives an empty
		/// list rather than null.
		/// </summary>
		public ICollection GetCurrentDocumentRevisionsQuery(string guid)
		{
			string hqlQuery = "from " + typeof(TDocument)
				+ " d where d.Guid = :guid";

			IDictionary parameters = new Hashtable();
			parameters.Add("guid", guid);

			IList resultList = DBAccess.Instance.ExecuteParametarizedQuery(hqlQuery, parameters);

			ArrayList resultArrayList = new ArrayList();
			if (resultList != null && resultList.Count > 0)
			{
				// Each row is cast to DocumentData, so a result row of any other type throws
				// InvalidCastException here.
				foreach(DocumentData documentData in resultList)
				{
					resultArrayList.Add(documentData);
				}
			}

			return resultArrayList;
		}

		/// <summary>
		/// Gets the current document data query.
		/// </summary>
		/// <param name="documentId">the sql id of document</param>
		/// <param name="needFolder"></param>
		/// <returns></returns>
		public IList GetDocumentDataQuery(int documentId, bool needFolder)
		{

			// Without needFolder only the document rows are selected. With it, the inner joins
			// through LazyFolderDocumentList to the folder drop any document that has no folder
			// relation and give one row per relation, so callers then receive joined rows instead
			// of plain documents.
			string select_q = "from " + typeof(TDocument) + " d";
			if(needFolder)
				select_q+=" inner join d.LazyFolderDocumentList fd inner join fd.LnFolder f";

			select_q+=" where d.DocumentId = :id_document";


			IDictionary parameters = new Hashtable();
			parameters.Add("id_document", documentId);

			return DBAccess.Instance.ExecuteParametarizedQuery(select_q, parameters);
		}

		/// <summary>
		/// Gets the document restored data query.
		/// </summary>
		/// <param name="documentRestoreId">the sql id of document restored</param>
		/// <param name="needFolder"></param>
		/// <returns></returns>
		public IList GetDocumentRestoreDataQuery(int documentRestoreId, bool needFolder)
		{

			// The folder joins go through dre.LnDocument, the current document this restore row
			// points to, because the folder relations are reached from that document and not from
			// the restore row.
			string select_q = "from " + typeof(TDocumentRe) + " dre";
			if(needFolder)
				select_q+=" inner join dre.LnDocument.LazyFolderDocumentList fd inner join fd.LnFolder f";

			// dre.DocumentId is the restore row's own id, so documentRestoreId must be a
			// restore-table id and not the id of the current document.
			select_q+=" where dre.DocumentId = :id_document";

			IDictionary parameters = new Hashtable();
			parameters.Add("id_document", documentRestoreId);

			return DBAccess.Instance.ExecuteParametarizedQuery(select_q, parameters);		
		}

		/// <summary>
		/// Gets the document history data query.
		/// </summary>
		/// <param name="documentHistoryId">the sql id of document history</param>
		/// <param name="needFolder"></param>
		/// <returns></returns>
		public IList GetDocumentHistoryDataQuery(int documentHistoryId, bool needFolder)
		{

			// Same shape as the restore query: the folder joins run through the parent current
			// document, and dhi.DocumentId must be a history-table id.
			string select_q = "from " + typeof(TDocumentHi) + " dhi";		
			if(needFolder)		
				select_q+="  inner join dhi.LnDocument.LazyFolderDocumentList fd inner join fd.LnFolder f";

			select_q+=" where dhi.DocumentId = :id_document";


			IDictionary parameters = new Hashtable();
			parameters.Add("id_document", documentHistoryId);
		
			return DBAccess.Instance.ExecuteParametarizedQuery(select_q, parameters);
		}

		/// <summary>
		/// Gets the document package data query.
		/// </summary>
		/// <param name="documentId">The document id.</param>
		/// <returns></returns>
		public IList GetDocumentPackageDataQuery(int documentId)
		{
			// The :doc parameter is bound to a TDocument built from the id, so LnDocument is
			// compared against that document's identity without the caller supplying a loaded
			// entity.
			string select_q = "from " + typeof(TDocumentPackage) + " dp where dp.LnDocument = :doc";

			IDictionary parameters = new Hashtable();
			parameters.Add("doc", new TDocument(documentId));

			return DBAccess.Instance.ExecuteParametarizedQuery(select_q, parameters);
		}

		/// <summary>
		/// Gets the document restore package data query.
		/// </summary>
		/// <param name="documentRestoreId">the sql id of the restore document</param>
		/// <returns></returns>
		public IList GetDocumentRestorePackageDataQuery(int documentRestoreId)
		{
			// For restore packages the comparison entity is a TDocumentRe built from the restore
			// id, because restore package rows point to the restore document.
			string select_q = "from " + typeof(TDocumentPackageRe) + " dp where dp.LnDocument = :doc";

			IDictionary parameters = new Hashtable();
			parameters.Add("doc", new TDocumentRe(documentRestoreId));

			return DBAccess.Instance.ExecuteParametarizedQuery(select_q, parameters);
		}

		/// <summary>
		/// Gets the document history package data query.
		/// </summary>
		/// <param name="documentHistoryId">the sql id of the history document</param>
		/// <returns></returns>
		public IList GetDocumentHistoryPackageDataQuery(int documentHistoryId)
		{
			// History packages point to history documents, so a TDocumentHi is built from the
			// history id for the :doc comparison.
			string select_q = "from " + typeof(TDocumentPackageHi) + " dp where dp.LnDocument = :doc";

			IDictionary parameters = new Hashtable();
			parameters.Add("doc", new TDocumentHi(documentHistoryId));

			return DBAccess.Instance.ExecuteParametarizedQuery(select_q, parameters);	
		}

		/// <summary>
		/// Finds the element-reference rows in the current table whose DocumentGuidReferenced
		/// equals this document's guid and wraps each one in a ReferencingDocumentData. A null
		/// result gives an empty list; each row must be a DocumentElementRefData or the cast in the
		/// loop throws.
		/// </summary>
		public ArrayList GetCurrentDocumentsOfReferencingElementsQuery(DocumentData documentData)
		{
			//search for all references of the documents
			string hqlQuery = "from " + typeof(TDocumentElementRef) +
				" elref " +
				" where elref.DocumentGuidReferenced = :guid";

            IDictionary parameters = new Hashtable();
            parameters.Add("guid", documentData.Guid);

			IList referenceList = DBAccess.Instance.ExecuteParametarizedQuery(hqlQuery, parameters);

			ArrayList documentList = new ArrayList();
			if (referenceList != null) 
			{
				foreach(DocumentElementRefData reference in referenceList) 
				{
					documentList.Add(new ReferencingDocumentData(reference));
				}
			}
			return documentList;
		}

		/// <summary>
		/// Restore variant of the element-reference lookup: it reads TDocumentElementRefRe rows,
		/// yet each row is still cast to DocumentElementRefData and wrapped the same way.
		/// </summary>
		public ArrayList GetRestoreDocumentsOfReferencingElementsQuery(DocumentData documentData)
		{
			//search for all references of the documents
			string hqlQuery = "from " + typeof(TDocumentElementRefRe) +
				" elrefre " +
				" where elrefre.DocumentGuidReferenced = :guid";

            IDictionary parameters = new Hashtable();
            parameters.Add("guid", documentData.Guid);

            IList referenceList = DBAccess.Instance.ExecuteParametarizedQuery(hqlQuery, parameters);

			ArrayList documentList = new ArrayList();
			if (referenceList != null) 
			{
				foreach(DocumentElementRefData reference in referenceList) 
				{
					documentList.Add(new ReferencingDocumentData(reference));
				}
			}
			return documentList;
		}

		/// <summary>
		/// History variant of the element-reference lookup, reading TDocumentElementRefHi rows and
		/// wrapping them exactly as the current variant does.
		/// </summary>
		public ArrayList GetHistoryDocumentsOfReferencingElementsQuery(DocumentData documentData)
		{
			//search for all references of the documents
			string hqlQuery = "from " + typeof(TDocumentElementRefHi) +
				" elrefhi " +
				" where elrefhi.DocumentGuidReferenced = :guid";

            IDictionary parameters = new Hashtable();
            parameters.Add("guid", documentData.Guid);

            IList referenceList = DBAccess.Instance.ExecuteParametarizedQuery(hqlQuery, parameters);

			ArrayList documentList = new ArrayList();
			if (referenceList != null) 
			{
				foreach(DocumentElementRefData reference in referenceList) 
				{
					documentList.Add(new ReferencingDocumentData(reference));
				}
			}
			return documentList;
		}

		/// <summary>
		/// Finds other current documents that carry an attribute whose ValueGuid is this document's
		/// guid; the d.Guid != :guid condition excludes the document itself. The shared helper
		/// binds the parameters and turns each row into a ReferencingDocumentData.
		/// </summary>
		public ArrayList GetCurrentReferencingDocumentsOfRelatedDocumentQuery(DocumentData documentData)
		{
			string hqlQuery = "from " + typeof(TDocument) +
				" d inner join d.LazyAttributeList a" +
				" where a.ValueGuid = :valguid and a.ValueType = :type and d.Guid != :guid";

			return GetReferencingDocumentsOfRelatedDocumentQuery(documentData, hqlQuery);
		}

		public ArrayList GetRestoreReferencingDocumentsOfRelatedDocumentQuery(DocumentData documentData)
		{
			// Restore rows have no guid of their own in this query, so self-exclusion compares
			// re.LnDocument.Guid, the guid of the current document the restore row belongs to.
			string hqlQuery = "from " + typeof(TDocumentRe) +
				" re inner join re.LazyAttributeList a" +
				" where a.ValueGuid = :valguid and a.ValueType = :type and re.LnDocument.Guid != :guid";

			return GetReferencingDocumentsOfRelatedDocumentQuery(documentData, hqlQuery);
		}

		public ArrayList GetHistoryReferencingDocumentsOfRelatedDocumentQuery(DocumentData documentData)
		{
			// As in the restore variant, self-exclusion goes through hi.LnDocument.Guid so history
			// revisions of the same document are not returned.
			string hqlQuery = "from " + typeof(TDocumentHi) +
				" hi inner join hi.LazyAttributeList a" +
				" where a.ValueGuid = :valguid and a.ValueType = :type and hi.LnDocument.Guid != :guid";

			return GetReferencingDocumentsOfRelatedDocumentQuery(documentData, hqlQuery);
		}

		/// <summary>
		/// Runs one of the three attribute-join queries. valguid and guid are both bound to
		/// documentData.Guid: one matches the attribute value, the other removes the document
		/// itself from the result.
		/// </summary>
		private static ArrayList GetReferencingDocumentsOfRelatedDocumentQuery(DocumentData documentData, string hqlQuery)
		{
			IDictionary parameters = new Hashtable();
			parameters.Add("valguid", documentData.Guid);
			// The attribute type filter is the integer value of XmlOutputQuery.ValueType.String,
			// so only attributes stored with that type count as references.
			parameters.Add("type", Convert.ToInt32(XmlOutputQuery.ValueType.String));
			parameters.Add("guid", documentData.Guid);

			IList resultList = DBAccess.Instance.ExecuteParametarizedQuery(hqlQuery, parameters);

			ArrayList referencingDocumentList = new ArrayList();

			if (resultList != null)
			{
				// Because the query joins the attribute list, each row is a list whose element 0
				// is the document and whose element 1 is the matching attribute.
				if (resultList.Count > 0)
				{
					foreach(IList documentDataAndAttributeData in resultList)
					{
						DocumentData d = (DocumentData) documentDataAndAttributeData[0];
						AttributeData a = (AttributeData) documentDataAndAttributeData[1];

						// The revision the referencing document points to is read from the
						// attribute's string value; a value that cannot be parsed gives a default
						// Revision instead of an exception.
						Revision r = GetRevisionFromAttributeValue(a.ValueString);

						ReferencingDocumentData doc = new ReferencingDocumentData(d, r);
						referencingDocumentList.Add(doc);
					}
				}
			}

			return referencingDocumentList;

		}

		/// <summary>
		/// Extracts the revision part from a related-document attribute value. Worked example:
		/// "&lt;RelatedDoc;G;R&gt;" loses "&lt;RelatedDoc;" to give "G;R&gt;", then every "&gt;" to
		/// give "G;R"; the first semicolon is at an index above 0, so the text after it, "R", is
		/// parsed into a Revision.
		/// </summary>
		private static Revision GetRevisionFromAttributeValue(string attributeValue)
		{
			Revision documentRevision = new Revision();
			try
			{
				// Values that BPMNObject.IsRelatedDocument rejects skip parsing and keep the
				// default Revision created above.
				if (BPMNObject.IsRelatedDocument(attributeValue))
				{
					string documentRevisionString = attributeValue.Replace("<RelatedDoc;", "");
					documentRevisionString = documentRevisionString.Replace(">", "");

					// The test is > 0, not >= 0, so a value with an empty part before the first
					// semicolon, such as ";R", also keeps the default Revision.
					if (documentRevisionString.IndexOf(";") > 0 )
					{
						documentRevisionString = documentRevisionString.Substring(documentRevisionString.IndexOf(";")+1);

						documentRevision = new Revision(documentRevisionString);
					}
				}
			}
			catch (Exception ex)
			{
				// A parse failure inside the Revision constructor is logged and swallowed, and the
				// default Revision is returned.
				PMLogger.Instance.Log(ex);
			}

			return documentRevision;
		}


		/// <summary>
		/// Updates the binary document query.
		/// </summary>
		/// <param name="documentData">The document data.</param>
		/// <param name="content">The content.</param>
		/// <param name="xml_bpmn_diagram_node">Represents the implemented daigramElements, collaborations, participants. reference attribute of BPMN-Objects in Repository</param>
		/// <param name="xml_bpmn_visio_node">Represents pendants of diagramElements in Visio file, visio property attributes</param>
		/// <param name="xml_backsync">Represents back syncronization node</param>
		public void UpdateBinaryDocumentQuery(
			DocumentData documentData,
			byte[] content,
			string xml_bpmn_diagram_node,
			string xml_bpmn_visio_node,
			string xml_backsync)
		{
			// Records whether this call opened the global operation, so the finally block closes
			// only an operation this method started and leaves a caller's outer operation open.
			bool globalOperationStarted = false;

			if (!DBAccess.Instance.GlobalOperationIsRunning)
			{
				globalOperationStarted = true;
				DBAccess.Instance.BeginGlobalOperation();
			}

			try
			{

				// Every binary row of the document gets the same content and XML nodes; a document
				// with no binaries leaves the database unchanged.
				foreach(DocumentBinaryData data in documentData.Binaries)
				{

					data.Content = content;
					data.XmlBpmnDiagramNode = xml_bpmn_diagram_node;
					data.XmlBpmnVisioNode = xml_bpmn_visio_node;
					data.XmlBacksyncNode = xml_backsync;
					// The checksum is recomputed from the new content on each pass, so the stored
					// checksum always matches the content written with it.
					data.ContentChecksum = ChecksumHelper.GetSHA1CheckSum(content);

					DBAccess.Instance.Update(data);
				}

			}
			catch (Exception ex)
			{
				// Exceptions are logged and not rethrown, so the caller is not told when an update
				// fails; the finally block still runs.
				PMLogger.Instance.Log(ex);
			}
			finally 
			{
				// Closing only when this call opened the operation keeps nested calls from ending
				// the outer caller's global operation early.
				if (globalOperationStarted) 
				{
					DBAccess.Instance.CloseGlobalOperation();
				}
			}
		}

		/// <summary>
		/// Updates the binary document for import query.
		/// </summary>
		/// <param name="documentData">The document data.</param>
		/// <param name="content">The content.</param>
		/// <param name="xml_bpmn_diagram_node">Represents the implemented daigramElements, collaborations, participants. reference attribute of BPMN-Objects in Repository</param>
		/// <param name="xml_backsync">Represents back syncronization node</param>
		public void UpdateBinaryDocumentForImportQuery(
			DocumentData documentData,
			byte[] content,
			string xml_bpmn_diagram_node,
			string xml_backsync)
		{
			// Same global-operation pattern as UpdateBinaryDocumentQuery; the caller's operation,
			// if one is running, is reused.
			bool globalOperationStarted = false;

			if (!DBAccess.Instance.GlobalOperationIsRunning)
			{
				globalOperationStarted = true;
				DBAccess.Instance.BeginGlobalOperation();
			}

			try
			{

				// Unlike UpdateBinaryDocumentQuery, this import variant never assigns
				// XmlBpmnVisioNode, so each binary keeps whatever visio node it already had.
				foreach(DocumentBinaryData data in documentData.Binaries)
				{
					data.Content = content;
					data.ContentChecksum = ChecksumHelper.GetSHA1CheckSum(content);
					data.XmlBpmnDiagramNode = xml_bpmn_diagram_node;
					data.XmlBacksyncNode = xml_backsync;

					DBAccess.Instance.Update(data);
				}

			}
			catch (Exception ex)
			{
				PMLogger.Instance.Log(ex);
			}
			finally 
			{
				if (globalOperationStarted) 
				{
					DBAccess.Instance.CloseGlobalOperation();
				}
			}
		}

		/// <summary>
		/// Updates the binary document implementations query.
		/// </summary>
		/// <param name="documentId">The document id.</param>
		/// <param name="content">The content.</param>
		/// <param name="xml_backsync">The XML_backsync.</param>
		public void UpdateBinaryDocumentImplementationsQuery(int documentId, byte[] content, string xml_backsync)
		{
			// Opens a global operation only when none is running, so the load and the updates
			// below share one operation.
			bool globalOperationStarted = false;

			if (!DBAccess.Instance.GlobalOperationIsRunning)
			{
				globalOperationStarted = true;
				DBAccess.Instance.BeginGlobalOperation();
			}

			try
			{
				// The document is loaded by id inside the operation, so the Binaries collection
				// read next belongs to that load.
				DocumentData documentData = (DocumentData) DBAccess.Instance.Get(typeof(TDocument), documentId);

				// Only content, checksum and the backsync node change; the diagram and visio nodes
				// of each binary are left as stored.
				foreach(DocumentBinaryData data in documentData.Binaries)
				{
					data.Content = content;
					data.ContentChecksum = ChecksumHelper.GetSHA1CheckSum(content);
					data.XmlBacksyncNode = xml_backsync;

					DBAccess.Instance.Update(data);
				}

			}
			catch (Exception ex)
			{
				// Any failure, including one raised while loading the document, is logged and not
				// passed to the caller.
				PMLogger.Instance.Log(ex);
			}
			finally 
			{
				if (globalOperationStarted) 
				{
					DBAccess.Instance.CloseGlobalOperation();
				}
			}
		}

		/// <summary>
		/// Looks up one document revision by guid and revision string, trying the current table
		/// first, then the restore table, then the history table, and returns the first match found
		/// or null when none of the three has it.
		/// </summary>
		public DocumentData GetDocumentDataQuery(string documentGuid, string revision) 
		{
			// The current-table query also requires LockedBy to be null, so a locked current row
			// is skipped and the lookup falls through to the restore and history tables.
			string hqlQuery = "from " + typeof(TDocument) + 
				" d where d.Guid = :guid and d.RevisionString = :rev" + 
				" and d.LockedBy is null";

			// Restore and history rows are matched on the guid of their parent current document,
			// reached through LnDocument.
			string hqlQueryRe = "from " + typeof(TDocumentRe) + 
				" dr where dr.LnDocument.Guid = :guid and dr.RevisionString = :rev";

			string hqlQueryHi = "from " + typeof(TDocumentHi) + 
				" dh where dh.LnDocument.Guid = :guid and dh.RevisionString = :rev";

			// The same guid and rev parameters serve all three queries, since each query uses
			// exactly these two names.
			IDictionary parameters = new Hashtable();
			parameters.Add("guid", documentGuid);
			parameters.Add("rev", revision);

			IList resultList = DBAccess.Instance.ExecuteParametarizedQuery(hqlQuery, parameters);
			// The loop returns its first element at once, so it acts as "first row or continue";
			// an empty list falls through to the next table.
			foreach(DocumentData resultData in resultList) 
			{
				return resultData;
			}
			// if not found, check restore documents
			
			resultList = DBAccess.Instance.ExecuteParametarizedQuery(hqlQueryRe, parameters);
			// Reached only when no unlocked current row matched; the restore table is checked
			// before history.
			foreach(DocumentData resultData in resultList) 
			{
				return resultData;
			}

			resultList = DBAccess.Instance.ExecuteParametarizedQuery(hqlQueryHi, parameters);
			// History is the last fallback; when it is empty too the method returns null.
			foreach(DocumentData resultData in resultList) 
			{
				return resultData;
			}

			return null;
		}

		/// <summary>
		/// The left outer join keeps documents that have no folder relation, and a document linked
		/// to several folders appears once per relation.
		/// </summary>
		public IList GetDocumentShortcutDatasByGuidQuery(string documentGuid) 
		{
			//query
			string hqlQuery = "from " + typeof(TDocument) +
				" d left outer join d.LazyFolderDocumentList fd" +
				" where d.Guid = :guid";

			IDictionary parameters = new Hashtable();
			parameters.Add("guid", documentGuid);
			
			return DBAccess.Instance.ExecuteParametarizedQuery(hqlQuery, parameters);
		}

		/// <summary>
		/// Same shape as the guid lookup but matched on Filename, so documents with different guids
		/// that share a filename all appear.
		/// </summary>
		public IList GetDocumentShortcutDatasByFilenameQuery(string filename) 
		{
			//query
			string hqlQuery = "from " + typeof(TDocument) +
				" d left outer join d.LazyFolderDocumentList fd" +
				" where d.Filename = :name";

			IDictionary parameters = new Hashtable();
			parameters.Add("name", filename);

			IList resultList = DBAccess.Instance.ExecuteParametarizedQuery(hqlQuery, parameters);
			return resultList;
			
		}

		/// <summary>
		/// Loads the current document by id and deletes it through DBAccess.Delete.
		/// </summary>
		public void DeleteDocumentQuery(int documentId) 
		{
			DocumentData data = (DocumentData) DBAccess.Instance.Get(typeof(TDocument), documentId);
			DBAccess.Instance.Delete(data);
		}

		/// <summary>
		/// Deletes every history row reachable through the current document's HistoryDocuments
		/// collection; the current document itself is not deleted here.
		/// </summary>
		public void DeleteDocumentHistoryQuery(int documentId) 
		{
			TDocument data = (TDocument) DBAccess.Instance.Get(typeof(TDocument), documentId);
			foreach(DocumentData historyData in data.HistoryDocuments)
				DBAccess.Instance.Delete(historyData);
		}

		/// <summary>
		/// Replaces a package document's process links inside one global operation: it updates the
		/// backsync XML of each package row, deletes all existing package-process rows and inserts
		/// one new row per entry of processDatas.
		/// </summary>
		public void UpdatePackageDocumentQuery(DocumentData documentData, ICollection processDatas, string xml_backsync)
		{
			bool globalOperationStarted = false;

			if (!DBAccess.Instance.GlobalOperationIsRunning) 
			{
				globalOperationStarted = true;
				DBAccess.Instance.BeginGlobalOperation();
			}

			try 
			{
				// Every package row of the document receives the same backsync XML.
				foreach(DocumentPackageData data in documentData.Packages)
				{
					data.XmlBacksync = xml_backsync;

					DBAccess.Instance.Update(data);
				}

				// Existing links are deleted before the new ones are inserted, so the result is
				// the new set and not a merge; an empty processDatas leaves the package with no
				// links.
				foreach(PackageProcessData oldData in documentData.PackageProcesses)
					DBAccess.Instance.Delete(oldData);
				foreach(ProcessData processData in processDatas) 
				{
					// Each link stores the guid and revision string of the process's own document
					// together with the process guid, so the link names one process in one
					// document revision.
					PackageProcessData pData = new TDocumentPackageProcess(documentData, 
						processData.DocumentData.Guid, 
						processData.DocumentData.Revision.ToString(), 
						processData.ProcessGuid);
									
					DBAccess.Instance.Insert(pData);
				}
			}
			catch (Exception ex) 
			{
				// A failure part way through is logged and not rethrown; the caller is not told
				// which deletes or inserts ran.
				PMLogger.Instance.Log(ex);
			}
			finally 
			{
				if (globalOperationStarted) 
				{
					DBAccess.Instance.CloseGlobalOperation();
				}
			}
		}

		/// <summary>
		/// Overwrites the editable metadata of a document and flushes the session at once, so the
		/// change is written when this method returns.
		/// </summary>
		public void UpdateDocumentQuery(DocumentData documentData,
			string name, string filename, string author, string version,
			Revision revision, string description, string keywords, int iconId)
		{

			IconData iconData = null;

			// Int32.MaxValue means "no icon"; the icon is then set to null below, which removes
			// any icon the document had.
			if (iconId != Int32.MaxValue) 
			{
				iconData = new DocumentIcon().GetIconData(iconId);
			}

			// The document is refreshed before the fields are assigned, so the new values are
			// applied to the state read back through DBAccess.
			DBAccess.Instance.Refresh(documentData);

			documentData.Name = name;
			documentData.Filename = filename;
			documentData.Author = author;
			documentData.Version = version;
			documentData.RevisionString = revision.ToString();
			documentData.Description = description;
			documentData.Keywords = keywords;
			documentData.LnIcon = iconData;
			
			// SaveOrUpdate followed by FlushSession pushes the change to the database at once
			// instead of waiting for a later flush.
			DBAccess.Instance.SaveOrUpdate(documentData);
			DBAccess.Instance.FlushSession();
		}

		/// <summary>
		/// Stores only the revision string and calls Update without flushing, so the write timing
		/// depends on the surrounding DBAccess session.
		/// </summary>
		public void UpdateDocumentRevisionQuery(DocumentData documentData, Revision revision)
		{
			documentData.RevisionString = revision.ToString();
			
			DBAccess.Instance.Update(documentData);
		}

		public bool RenameDocumentQuery(int documentId, string newDocumentName) 
		{
			// A null or empty name returns false before any database access; every other name is
			// stored and the method returns true.
			if(newDocumentName == null || newDocumentName.Length == 0) 
				return false;

			DocumentData documentData = (DocumentData) DBAccess.Instance.Get(typeof(TDocument), documentId);

			documentData.Name = newDocumentName;
			DBAccess.Instance.Update(documentData);

			return true;
		}

		///<summary>
		/// Inserts a new document to the repository. 
		/// </summary>
		/// <param name="documentData"></param>
		/// <param name="content">The file content to be imported. </param>
		/// <param name="xml_bpmn_diagram_node">Represents the implemented daigramElements, collaborations, participants. reference attribute of BPMN-Objects in Repository</param>
		/// <param name="xml_bpmn_visio_node">Represents pendants of diagramElements in Visio file, visio property attributes</param>
		/// <param name="xml_backsync">Represents back syncronization node</param>
		/// <param name="iconId">Represents the image type of the document. Values defined in class DocumentIcon.</param>
		/// <param name="createFolderDocumentRelation">Create a File Document relation to the specified folder.</param>
		/// <param name="folderId">Folder ID to which you document will be refered if "createFolderDocumentRelation" parameter is set to true.</param>
		/// <returns>The inserted document data</returns>
		public DocumentData InsertDocumentToRepositoryQuery(
			DocumentData documentData,
			byte[] content,
			string xml_bpmn_diagram_node,
			string xml_bpmn_visio_node,
			string xml_backsync,
			int iconId,
			bool createFolderDocumentRelation,
			int folderId) 
		{	
			
			// The license check runs before anything is saved, so a refused insert leaves no
			// document, binary or folder link behind.
			if (!AccessQuery.CanInsertDocument()) 
			{
				throw new RepositoryException(string.Format(CoreResourceHelper.Instance.GetStringValue("repository.error.license.max.docs"), AccessQuery.GetMaxDocs()));
			}

			// The document is saved first, so the binary row created next refers to a persisted
			// document.
			DBAccess.Instance.SaveOrUpdate(documentData);

			// The checksum is computed from the same content that is stored in the binary row.
			TDocumentBinary binary = new TDocumentBinary(documentData, xml_bpmn_diagram_node, xml_bpmn_visio_node, xml_backsync, ChecksumHelper.GetSHA1CheckSum(content), content);

			DBAccess.Instance.Insert(binary);

			// When createFolderDocumentRelation is false, folderId is not used at all.
			if (createFolderDocumentRelation) 
			{
				// There should be a folder specified. If not, you don't need to call this method :-)
				InsertFolderRelationQuery(documentData, new TFolder(folderId));
			}

			return documentData;
		}

		/// <summary>
		/// Creates a package document with a fresh guid, one package row and one process link per
		/// entry of processDatas, then returns the new document's LocalId.
		/// </summary>
		public int InsertPackageDocumentQuery(string name, string author, string version, Revision revision, string description, string keywords, 
			ICollection processDatas, int folderId) 
		{
			// 2000 = doctype for process packages
			Document doc = InsertDocumentQuery(2000, System.Guid.NewGuid().ToString(), name, String.Empty, author, version, revision, description, keywords, Int32.MaxValue);
			// LocalId is read right after the document insert and is the value returned at the
			// end.
			int result = doc.LocalId;

			TDocumentPackage package = new TDocumentPackage();
			package.LnDocument = doc;
			// The package row is inserted after the document so it can point to it through
			// LnDocument.
			DBAccess.Instance.Insert(package);

			foreach(ProcessData processData in processDatas) 
			{
				TDocumentPackageProcess link = new TDocumentPackageProcess();
				link.LnDocument = doc;
				link.ProcessDocumentGuid = processData.DocumentData.Guid;
				link.ProcessDocumentRevisionString = processData.DocumentData.Revision.ToString();
				link.ProcessGuid = processData.ProcessGuid;
				DBAccess.Instance.Insert(link);
			}

			// A folderId of -1 means no folder; any other value links the package to that folder,
			// and an existing link is not duplicated.
			if (folderId != -1) 
			{
				InsertFolderRelationQuery(doc, new TFolder(folderId));
			}

			return result;
		}

		/// <summary>
		/// Inserts a new current document after the same license check as
		/// InsertDocumentToRepositoryQuery, and fills in the created, modified and lock fields that
		/// callers do not pass.
		/// </summary>
		private static Document InsertDocumentQuery(int type, string guid, string name, string filename, string author, string version,
			Revision revision, string description, string keywords, int iconId) 
		{
			if (!AccessQuery.CanInsertDocument()) 
			{
				throw new RepositoryException(string.Format(CoreResourceHelper.Instance.GetStringValue("repository.error.license.max.docs"), AccessQuery.GetMaxDocs()));
			}

			TDocument doc = new TDocument();
			doc.Type = type;
			doc.Guid = guid;
			doc.Name = name;
			doc.Filename = filename;
			doc.Author = author;
			doc.Version = version;
			doc.RevisionString = revision.ToString();
			doc.Description = description;
			doc.Keywords = keywords;			
			// Int32.MaxValue again means no icon; every other iconId is resolved through
			// DocumentIcon.GetIconData.
			if (iconId != Int32.MaxValue) 
			{
				doc.LnIcon = new DocumentIcon().GetIconData(iconId);
			}
			else 
			{
				doc.LnIcon = null;
			}
			
			// new added values
			doc.CreatedBy = License.License.Username;
			// Creation time is taken from the database clock and the creator from the licensed
			// user name.
			doc.CreatedOn = DBAccess.Instance.GetDBTime();
			// A new document starts with its modified fields equal to its created fields and with
			// no lock time.
			doc.ModifiedBy = doc.CreatedBy;
			doc.ModifiedOn = doc.CreatedOn;
			doc.LockedOn = null;

			DBAccess.Instance.Insert(doc);

			return doc;
		}

		/// <summary>
		/// Links a document to a folder unless the same pair is already linked, so repeated calls
		/// create at most one relation row.
		/// </summary>
		public void InsertFolderRelationQuery(Document documentData, FolderData folderData)
		{
			// check if relation already exists
			string hqlQuery = "from " + typeof(TFolderDocument) +
				" fd where fd.LnDocument = :document and fd.LnFolder = :folder";

			IDictionary parameters = new Hashtable();
			parameters.Add("document", documentData);
			parameters.Add("folder", folderData);

			IList resultList = DBAccess.Instance.ExecuteParametarizedQuery(hqlQuery, parameters);

			// An existing relation ends the call without changing its grants or modified fields.
			if (resultList != null && resultList.Count > 0) 
			{
				return;
			}

			FolderDocumentData folderDocumentData = new TFolderDocument();

			folderDocumentData.DocumentData = documentData;
			folderDocumentData.FolderData = folderData;
			// New relations always get the grants value "RWD" and are stamped with the current
			// user and the database time.
			folderDocumentData.Grants = "RWD";
			folderDocumentData.ModifiedBy = License.License.Username;
			folderDocumentData.ModifiedOn = DBAccess.Instance.GetDBTime();

			DBAccess.Instance.Insert(folderDocumentData);
		}

		/// <summary>
		/// Joins documents to attributes by a theta join on the document id and returns the rows
		/// for one document, one row per attribute; documentId is an int, so only its digits are
		/// placed in the query text.
		/// </summary>
		public IList GetAllRelatedDocumentIdentifiersQuery(int documentId)
		{
			string hqlQuery = "from " + typeof(TDocument) + " d, " + typeof(TAttribute) + 
				" a where d.DocumentId = a.LnDocument and d.DocumentId = " + documentId;

			return DBAccess.Instance.ExecuteHibernateQuery(hqlQuery);
		}

		/// <summary>
		/// Marks the document as checked out by the current licensed user at the database time and
		/// saves it.
		/// </summary>
		public void CheckoutDocumentQuery(DocumentData documentData)
		{
			documentData.LockedBy = License.License.Username;
			documentData.LockedOn = DBAccess.Instance.GetDBTime();

			DBAccess.Instance.Save(documentData);
		}

		/// <summary>
		/// Check-in first removes every restore copy of the document, then releases the lock when
		/// the current user holds it or forceChecking is true.
		/// </summary>
		public void CheckinDocumentQuery(DocumentData documentData, bool forceChecking)
		{
			// Restore rows are deleted even when the lock is not released, because this call comes
			// before the lock test.
			DeleteDocumentRestoreQuery(documentData);

			// The lock is cleared only for its holder unless forceChecking is set; otherwise the
			// document stays locked and is not saved.
			if (documentData.LockedBy == License.License.Username || forceChecking)
			{
				documentData.LockedOn = null;
				documentData.LockedBy = null;
				
				DBAccess.Instance.Save(documentData);
			}
		}

		/// <summary>
		/// Deletes every entry of the document's RestoreDocuments collection; a document without
		/// restore copies is left unchanged.
		/// </summary>
		public void DeleteDocumentRestoreQuery(DocumentData documentData)
		{
			foreach(DocumentData data in documentData.RestoreDocuments)
				DBAccess.Instance.Delete(data);
		}

		/// <summary>
		/// Copies a binary's XML nodes, checksum and content into a new binary row of the table
		/// that matches targetLocation, attached to targetDocument.
		/// </summary>
		public void CopyBinaryDocumentQuery(DocumentData targetDocument, DocumentLocation targetLocation, DocumentBinaryData documentBinaryData) 
		{
			DocumentBinaryXmlData binaryXml = null;

			// Only Current, History and Restore are mapped to a binary type here.
			switch(targetLocation)
			{
				case DocumentLocation.Current:
					binaryXml = new TDocumentBinary(targetDocument, documentBinaryData.XmlBpmnDiagramNode,
						documentBinaryData.XmlBpmnVisioNode, documentBinaryData.XmlBacksyncNode, 
						documentBinaryData.ContentChecksum, documentBinaryData.Content);
					break;

				case DocumentLocation.History:
					binaryXml = new TDocumentBinaryHi(targetDocument, documentBinaryData.XmlBpmnDiagramNode,
						documentBinaryData.XmlBpmnVisioNode, documentBinaryData.XmlBacksyncNode, 
						documentBinaryData.ContentChecksum, documentBinaryData.Content);
					break;

				case DocumentLocation.Restore:
					binaryXml = new TDocumentBinaryRe(targetDocument, documentBinaryData.XmlBpmnDiagramNode,
						documentBinaryData.XmlBpmnVisioNode, documentBinaryData.XmlBacksyncNode, 
						documentBinaryData.ContentChecksum, documentBinaryData.Content);
					break;
			}

			DBAccess.Instance.Insert(binaryXml);
		}

		public void CopyPackageDocumentQuery(DocumentData sourceDocumentData, DocumentData targetDocumentData)
		{
			// Create either DocumentPackageData, DocumentPackageHistoryData or DocumentPackageRestoreData depending on requested target document location

			string backsync = sourceDocumentData.DocumentPackageData.XmlBacksync==null ? string.Empty : sourceDocumentData.DocumentPackageData.XmlBacksync;

			DocumentPackageData targetDocumentPackageData;

			// The package row type follows the target's location; any location other than Current
			// or History gets a restore package row. A null backsync in the source has already
			// been turned into an empty string.
			if (targetDocumentData.Location == DocumentLocation.Current) 
			{
				targetDocumentPackageData = new TDocumentPackage(targetDocumentData, backsync);
			} 
			else if (targetDocumentData.Location == DocumentLocation.History) 
			{
				targetDocumentPackageData = new TDocumentPackageHi(targetDocumentData, backsync);
			}
			else 
			{
				targetDocumentPackageData = new TDocumentPackageRe(targetDocumentData, backsync);
			}
			DBAccess.Instance.Insert(targetDocumentPackageData);

			// The process links are copied after the package row is inserted, using the same
			// target document.
			CopyPackageProcessDataQuery(sourceDocumentData, targetDocumentData);
		}

		/// <summary>
		/// Copies each package-process link of the source into the link table that matches the
		/// target's location and points it at the target document.
		/// </summary>
		public void CopyPackageProcessDataQuery(DocumentData sourceData, DocumentData targetData) 
		{
			foreach(PackageProcessData package in sourceData.PackageProcesses) 
			{
				PackageProcessData targetPackageData;
				// Current and Restore are tested explicitly; any other location falls through to
				// the history link type, unlike CopyPackageDocumentQuery, where the fallback is
				// restore.
				if (targetData.Location == DocumentLocation.Current) 
				{
					targetPackageData = new TDocumentPackageProcess();
				} 
				else if (targetData.Location == DocumentLocation.Restore) 
				{
					targetPackageData = new TDocumentPackageProcessRe();
				} 
				else 
				{
					targetPackageData = new TDocumentPackageProcessHi();
				}

				targetPackageData.LnDocument = targetData;
				targetPackageData.ProcessDocumentGuid = package.ProcessDocumentGuid;
				targetPackageData.ProcessDocumentRevisionString = package.ProcessDocumentRevisionString;
				targetPackageData.ProcessGuid = package.ProcessGuid;
				DBAccess.Instance.Insert(targetPackageData);
			}
		}

		/// <summary>
		/// Collects the keywords of a current document and of all its history revisions by
		/// splitting each semicolon-separated keyword string.
		/// </summary>
		public ArrayList GetDocumentKeywordsCompleteQuery(int documentId)
		{
			ArrayList keywordsList = new ArrayList();

			bool globalOperationStarted = false;
			
			if (!DBAccess.Instance.GlobalOperationIsRunning) 
			{
				globalOperationStarted = true;
				DBAccess.Instance.BeginGlobalOperation();
			}

			try 
			{
				DocumentData documentData = (DocumentData) DBAccess.Instance.Get(typeof(TDocument), documentId);

				// Split keeps empty parts and duplicates: "a;;b" gives "a", "" and "b", and a
				// keyword found in several revisions is added once per revision.
				string[] array = documentData.Keywords.Split(';');
				foreach(string keyword in array)
				{
					keywordsList.Add(keyword);
				}

				// History keywords are appended after the current ones, in the order of the
				// HistoryDocuments collection.
				foreach(DocumentData history in documentData.HistoryDocuments)
				{
					array = history.Keywords.Split(';');
					foreach(string keyword in array)
					{
						keywordsList.Add(keyword);
					}
				}
			} 
			catch (Exception ex) 
			{
				// On failure the exception is logged and the keywords gathered so far are still
				// returned.
				PMLogger.Instance.Log(ex);
			}
			finally 
			{
				if (globalOperationStarted) 
				{
					DBAccess.Instance.CloseGlobalOperation();
				}
			}

			return keywordsList;
		}

		/// <summary>
		/// Returns all current rows for the guid as a new ArrayList; the ArrayList constructor
		/// throws ArgumentNullException if the query returns null.
		/// </summary>
		public ArrayList GetCurrentDocumentDatasByGuidQuery(string documentGuid)
		{
			//query
			string hqlQuery = "from " + typeof(TDocument) + " d " +								
				"where d.Guid = :guid";

			IDictionary parameters = new Hashtable();
			parameters.Add("guid", documentGuid);

			IList resultList = DBAccess.Instance.ExecuteParametarizedQuery(hqlQuery, parameters);

			return new ArrayList(resultList);
		}

		/// <summary>
		/// Picks the binary-XML entity type for the location and binds the int id directly to :doc,
		/// unlike the package queries, which bind an entity.
		/// </summary>
		public IList GetDocumentBinaryXmlDataQuery(int documentIdLoc, DocumentLocation documentLocation) 
		{
			Type tableType = null;
			
			if(documentLocation.Equals(DocumentLocation.Current))
				tableType = typeof(TDocumentBinaryXml);
			if(documentLocation.Equals(DocumentLocation.Restore))
				tableType = typeof(TDocumentBinaryXmlRe);
			if(documentLocation.Equals(DocumentLocation.History))
				tableType = typeof(TDocumentBinaryXmlHi);

			string hqlQuery = "from " + tableType +
				" db where db.LnDocument = :doc";

			IDictionary parameters = new Hashtable();
			parameters.Add("doc", documentIdLoc);

			return DBAccess.Instance.ExecuteParametarizedQuery(hqlQuery, parameters);
		}

		/// <summary>
		/// The caller chooses the binary entity type; the id is concatenated into the HQL text
		/// instead of being bound as a parameter.
		/// </summary>
		public IList GetDocumentBinaryDataQuery(int documentIdLoc, DocumentLocation documentLocation, System.Type binaryTableType) 
		{
			string hqlQuery = "from " + binaryTableType + " b where b.LnDocument = " + documentIdLoc;

			return DBAccess.Instance.ExecuteHibernateQuery(hqlQuery);
		}

		public string GetDocumentBinaryContentChecksumQuery(DocumentData documentData, string binaryTableName) 
		{
			// The binary entity type comes from TableNames.GetDocumentBinaryTableType for the
			// document's own location.
			string query = "from " + TableNames.GetDocumentBinaryTableType(documentData.Location) + " db where db.LnDocument = " + documentData.DocumentId;
			IList result = DBAccess.Instance.ExecuteHibernateQuery(query);
			// Returns the checksum of the first binary row only, or null when the document has no
			// binary row.
			if (result.Count > 0) 
			{
				return ((DocumentBinaryXmlData) result[0]).ContentChecksum;
			}

			return null;
		}

		/// <summary>
		/// Lists the revision string of every current row that has the given guid, in the order the
		/// query returns them.
		/// </summary>
		public ArrayList GetHeadRevisions(string documentGuid)
		{
			ArrayList revisionList = new ArrayList();
			string hqlQuery = "from " + typeof(TDocument) + " d where d.Guid = :guid";
			IDictionary parameters = new Hashtable();
			parameters.Add("guid", documentGuid);

			IList docDatas = DBAccess.Instance.ExecuteParametarizedQuery(hqlQuery, parameters);
			foreach(DocumentData documentData in docDatas)
			{
				revisionList.Add(documentData.RevisionString);
			}

			return revisionList;
		}

		/// <summary>
		/// Gets the package process datas.
		/// </summary>
		/// <param name="packageDocumentData">The package document data.</param>
		/// <returns></returns>
		public ICollection GetPackageProcessDatas(DocumentData packageDocumentData) 
		{
			string hqlQuery;
			// Current and Restore are explicit cases; any other location, including History, uses
			// the history link type.
			switch(packageDocumentData.Location)
			{
				case DocumentLocation.Current:
					hqlQuery = "from " + typeof(TDocumentPackageProcess) + " pp where pp.LnDocument = :document";
					break;
				case DocumentLocation.Restore:
					hqlQuery = "from " + typeof(TDocumentPackageProcessRe) + " pp where pp.LnDocument = :document";
					break;
				default:
					hqlQuery = "from " + typeof(TDocumentPackageProcessHi) + " pp where pp.LnDocument = :document";
					break;
			}

			IDictionary parameters = new Hashtable();
			// The integer DocumentId is bound to :document and compared with LnDocument.
			parameters.Add("document", packageDocumentData.DocumentId);

			IList resultList = DBAccess.Instance.ExecuteParametarizedQuery(hqlQuery, parameters);

			ArrayList retList = new ArrayList();
			if (resultList!=null) 
			{
				foreach(PackageProcessData p in resultList)
					retList.Add(p);
			}

			return retList;
		}

		/// <summary>
		/// Gets the document restore id.
		/// </summary>
		/// <param name="documentId">The document id.</param>
		/// <returns></returns>
		public int GetDocumentRestoreId(int documentId) 
		{
			// The parent TDocument is built from the id only so that it can be bound as the
			// :parent entity parameter.
			TDocument document = new TDocument(documentId);

			string hqlQuery = "from " + typeof(TDocumentRe) + " dre where dre.LnDocument = :parent";
			IDictionary parameters = new Hashtable();
			parameters.Add("parent", document);

			IList resultList = DBAccess.Instance.ExecuteParametarizedQuery(hqlQuery, parameters);

			// Only the first restore row is used, so the method expects at least one; with none,
			// reading element 0 fails.
			TDocumentRe documentRestoreData = (TDocumentRe) resultList[0];

			return documentRestoreData.DocumentId;

		}

		public static string GetCurrentDocumentRevision(DocumentData data) 
		{
			// Raw SQL on the current table rather than HQL, so it uses the table and column names;
			// Convert.ToString turns a null scalar into an empty string.
			return Convert.ToString(DBAccess.Instance.ExecuteSimpleQuery("select revision from " + TDocument.TableName + " where id_document = " + data.DocumentId));
		}

		/// <summary>
		/// Copied the document query.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="guid">The guid.</param>
		/// <param name="hasIcon">if set to <c>true</c> [has icon].</param>
		/// <param name="iconValue">The icon value.</param>
		/// <param name="docId">The doc id.</param>
		/// <param name="name">The name.</param>
		/// <param name="filename">The filename.</param>
		/// <param name="author">The author.</param>
		/// <param name="version">The version.</param>
		/// <param name="revision">The revision.</param>
		/// <param name="description">The description.</param>
		/// <param name="keywords">The keywords.</param>
		/// <param name="tableName">Name of the table.</param>
		/// <param name="targetLocation">Location of the target.</param>
		/// <returns></returns>
		public DocumentData CopyDocumentQuery(int type, string guid, bool hasIcon, int iconValue, int docId, string name, string filename, string author, string version, 
			string revision, string description, string keywords, string tableName, DocumentLocation targetLocation) 
		{

			DocumentData data;
			// Only a current copy can receive an icon, and only when hasIcon is true; restore and
			// history copies never set LnIcon here.
			if(targetLocation.Equals(DocumentLocation.Current))
			{
				data = new TDocument();
				if(hasIcon)
				{
					DocumentIcon documentIcons = new DocumentIcon();										
					data.LnIcon = documentIcons.GetIconData(iconValue);
				}
			} else if (targetLocation.Equals(DocumentLocation.Restore)) 
			{
				data = new TDocumentRe();
			} else 
			{
				data = new TDocumentHi();
			}

			// Restore and history copies are attached to their current document through
			// LnDocument, built from docId.
			if(!targetLocation.Equals(DocumentLocation.Current))
			{
				data.LnDocument = new TDocument(docId);
			}

			data.Type = type;
			data.Guid = guid;
			data.Name = name;
			data.Filename = filename;
			data.Author = author;
			data.Version = version;
			data.RevisionString = revision;
			data.Description = description;
			data.Keywords = keywords;
			
			// Unlike InsertDocumentQuery, this copy sets no created, modified or lock fields, so
			// those keep whatever the new entity holds by default.
			DBAccess.Instance.Insert(data);

			return data;
		}

		/// <summary>
		/// Searches current documents that have no folder relation; the left outer join plus
		/// fd.LnFolder is null keeps only documents without a link.
		/// </summary>
		public IList GetUnreferencedDocuments(string name, Hashtable prepared, string author, string filename, string version, 
			DateTime created, DateTime modified, Revision fromRevision, Revision toRevision, int id, ICollection documentTypes,
			string foldersWhere, string keywordsWhere, int maxSearchNumbers) 
		{
			
			// Wildcards are translated for LIKE: "_" and "%" are bracketed so they match
			// literally, then "*" and "?" both become "%". Example: "50%_a*" becomes "50[%][_]a%".
			// Bracketing "%" before mapping "*" keeps the new "%" from being bracketed too.
			name = name.Replace("_", "[_]").Replace("%", "[%]").Replace("*", "%").Replace("?", "%");
			author = author.Replace("_", "[_]").Replace("%", "[%]").Replace("*", "%").Replace("?", "%");
			filename = filename.Replace("_", "[_]").Replace("%", "[%]").Replace("*", "%").Replace("?", "%");
			version = version.Replace("_", "[_]").Replace("%", "[%]").Replace("*", "%").Replace("?", "%");
			
			// Unlike the other three searches, the name, filename, author and version filters are
			// always part of the query, even when the value is empty.
			string query = "from " + typeof(TDocument) +
				" d left outer join d.LazyFolderDocumentList fd where fd.LnFolder is null and d.Name like :name and d.Filename like :filename and d.Author like :author " +
				" and d.Version like :version";
			if(fromRevision!=null)			
				query += " and d.RevisionString >= :from";			
			if(toRevision!=null)			
				query += " and d.RevisionString <= :to";
			// DateTime.MaxValue means "no date filter". Any other value matches the whole calendar
			// day: from midnight of that date up to, but excluding, the next midnight.
			if (created != DateTime.MaxValue) 
			{
				query += " and (d.CreatedOn >= :created1 and d.CreatedOn < :created2)";
			}
			if (modified != DateTime.MaxValue) 
			{
				query += " and (d.ModifiedOn >= :modified1 and d.ModifiedOn < :modified2)";
			}

			// Types are concatenated as integers into an OR group; a set of 1 and 5 gives " and
			// (d.Type = 1 or d.Type = 5)". Each element is unboxed to int, so non-int entries
			// throw.
			if (documentTypes.Count > 0) 
			{
				int i = 1;
				query += " and (";
				foreach(int type in documentTypes)
				{
					query += ((i > 1) ? " or " : "") + "d.Type = " + type;
					i++;
				}
				query += ")";
			}

			// foldersWhere and keywordsWhere are appended verbatim after the filters, so they must
			// be HQL fragments that continue the where clause, with any named parameters they use
			// supplied through prepared.
			query += foldersWhere + keywordsWhere;

			IDictionary parameters = new Hashtable();
			// Prepared parameters go in first; Hashtable.Add throws ArgumentException on a
			// duplicate key, so prepared must not use any of the names added below.
			foreach(DictionaryEntry parameter in prepared)
				parameters.Add(parameter.Key, parameter.Value);
			parameters.Add("name", name);
			parameters.Add("filename", filename);
			parameters.Add("author", author);
			parameters.Add("version", version);
			if(fromRevision!=null)
				parameters.Add("from", fromRevision.ToString());
			if(toRevision!=null)	
				parameters.Add("to", toRevision.ToString());
			if (created != DateTime.MaxValue) 
			{
				// created1 and created2 bound the one-day range; for a time of 15:30 they are that
				// day's midnight and the following midnight.
				parameters.Add("created1", created.Date);
				parameters.Add("created2", created.Date.AddDays(1));
			}

			if (modified != DateTime.MaxValue) 
			{
				parameters.Add("modified1", modified.Date);
				parameters.Add("modified2", modified.Date.AddDays(1));
			}

			// maxSearchNumbers is forwarded to the three-argument overload of
			// ExecuteParametarizedQuery.
			return DBAccess.Instance.ExecuteParametarizedQuery(query, parameters, maxSearchNumbers);
		}

		/// <summary>
		/// Searches restore documents whose parent current document has at least one folder
		/// relation; the inner joins run through dre.LnDocument.
		/// </summary>
		public IList GetRestoreDocuments( string name, Hashtable prepared, string author, string filename, string version, DateTime created, DateTime modified, Revision fromRevision, Revision toRevision, int id, ICollection documentTypes, string foldersWhere, string keywordsWhere, int maxSearchNumbers) 
		{
			IDictionary parameters = new Hashtable();

			name = name.Replace("_", "[_]").Replace("%", "[%]").Replace("*", "%").Replace("?", "%");
			author = author.Replace("_", "[_]").Replace("%", "[%]").Replace("*", "%").Replace("?", "%");
			filename = filename.Replace("_", "[_]").Replace("%", "[%]").Replace("*", "%").Replace("?", "%");
			version = version.Replace("_", "[_]").Replace("%", "[%]").Replace("*", "%").Replace("?", "%");

			// The "(1=1)" start lets every optional filter begin with " and" whether or not an
			// earlier filter was added.
			string query = 
				"from " + typeof(TDocumentRe) + " dre inner join dre.LnDocument.LazyFolderDocumentList fd inner join fd.LnFolder f where (1=1)";

			// Empty text filters are skipped entirely, so an empty name does not restrict the
			// result.
			if (name != string.Empty)
			{
				query = query + " and dre.Name like :name";
				parameters.Add("name", name);
			}
			
			if (filename != string.Empty)
			{
				query = query + " and dre.Filename like :filename";
				parameters.Add("filename", filename);
			}

			if (author != string.Empty)
			{
				query = query + " and dre.Author like :author";
				parameters.Add("author", author);
			}
			
			if (version != string.Empty)
			{
				query = query + " and dre.Version like :version";
				parameters.Add("version", version);
			}

			if (fromRevision != null)		
				query = query + " and dre.RevisionString >= :from";			
			if (toRevision != null)			
				query = query + " and dre.RevisionString <= :to";
			if (created != DateTime.MaxValue) 
			{
				// The created-date filter uses the parent document's CreatedOn, while the modified
				// filter below uses the restore row's own ModifiedOn.
				query = query + " and (dre.LnDocument.CreatedOn >= :created1 and dre.LnDocument.CreatedOn < :created2)";
			}
			if (modified != DateTime.MaxValue) 
			{
				query = query + " and (dre.ModifiedOn >= :modified1 and dre.ModifiedOn < :modified2)";
			}
			if (documentTypes.Count > 0) 
			{
				int i = 1;
				query = query + " and (";
				foreach(int type in documentTypes)
				{
					// The type filter also reads the parent document's Type through
					// dre.LnDocument.
					query = query + ((i > 1) ? " or " : "") + "dre.LnDocument.Type = " + type;
					i++;
				}
				query = query + ")";
			}				

			// Prepared entries are added after the text filters, so a prepared key equal to name,
			// filename, author or version makes Hashtable.Add throw.
			foreach(DictionaryEntry parameter in prepared)
				parameters.Add(parameter.Key, parameter.Value);
				
			query = query + foldersWhere + keywordsWhere;

			// As in GetUnreferencedDocuments, the revision bounds are bound here as strings
			// produced by Revision.ToString().
			if (fromRevision != null)		
				parameters.Add("from", fromRevision.ToString());			
			if (toRevision != null)			
				parameters.Add("to", toRevision.ToString());
			if (created != DateTime.MaxValue) 
			{
				parameters.Add("created1", created.Date);
				parameters.Add("created2", created.Date.AddDays(1));
			}

			if (modified != DateTime.MaxValue) 
			{
				parameters.Add("modified1", modified.Date);
				parameters.Add("modified2", modified.Date.AddDays(1));
			}

			return DBAccess.Instance.ExecuteParametarizedQuery(query, parameters, maxSearchNumbers);
		}

		/// <summary>
		/// History counterpart of GetRestoreDocuments: the same escaping, optional filters and
		/// parameter merging, applied to history rows joined to folders through their parent
		/// document.
		/// </summary>
		public IList GetHistoryDocuments( string name, Hashtable prepared, string author, string filename, string version, DateTime created, DateTime modified, Revision fromRevision, Revision toRevision, int id, ICollection documentTypes, string foldersWhere, string keywordsWhere, int maxSearchNumbers) 
		{
			IDictionary parameters = new Hashtable();

			name = name.Replace("_", "[_]").Replace("%", "[%]").Replace("*", "%").Replace("?", "%");
			author = author.Replace("_", "[_]").Replace("%", "[%]").Replace("*", "%").Replace("?", "%");
			filename = filename.Replace("_", "[_]").Replace("%", "[%]").Replace("*", "%").Replace("?", "%");
			version = version.Replace("_", "[_]").Replace("%", "[%]").Replace("*", "%").Replace("?", "%");

			// The inner joins keep only history rows whose parent current document has a folder
			// relation, once per relation.
			string query = "from " + typeof(TDocumentHi) + " dh inner join dh.LnDocument.LazyFolderDocumentList fd inner join fd.LnFolder f where (1=1)";

			if (name != string.Empty)
			{
				query = query + " and dh.Name like :name";
				parameters.Add("name", name);
			}
			
			if (filename != string.Empty)
			{
				query = query + " and dh.Filename like :filename";
				parameters.Add("filename", filename);
			}

			if (author != string.Empty)
			{
				query = query + " and dh.Author like :author";
				parameters.Add("author", author);
			}
			
			if (version != string.Empty)
			{
				query = query + " and dh.Version like :version";
				parameters.Add("version", version);
			}

			if (fromRevision != null)		
				query = query + " and dh.RevisionString >= :from";			
			if (toRevision != null)			
				query = query + " and dh.RevisionString <= :to";
			if (created != DateTime.MaxValue) 
			{
				// As in the restore search, the created date is the parent document's and the
				// modified date is the history row's own.
				query = query + " and (dh.LnDocument.CreatedOn >= :created1 and dh.LnDocument.CreatedOn < :created2)";
			}
			if (modified != DateTime.MaxValue) 
			{
				query = query + " and (dh.ModifiedOn >= :modified1 and dh.ModifiedOn < :modified2)";
			}
			if (documentTypes.Count > 0) 
			{
				int i = 1;
				query = query + " and (";
				foreach(int type in documentTypes)
				{
					// The document type is read from the parent document, not from the history
					// row.
					query = query + ((i > 1) ? " or " : "") + "dh.LnDocument.Type = " + type;
					i++;
				}
				query = query + ")";
			}				

			// Same ordering rule as the other searches: prepared keys must not collide with the
			// names this method adds, or Hashtable.Add throws.
			foreach(DictionaryEntry parameter in prepared)
				parameters.Add(parameter.Key, parameter.Value);
				
			query = query + foldersWhere + keywordsWhere;

			if (fromRevision != null)		
				parameters.Add("from", fromRevision.ToString());			
			if (toRevision != null)			
				parameters.Add("to", toRevision.ToString());
			if (created != DateTime.MaxValue) 
			{
				parameters.Add("created1", created.Date);
				parameters.Add("created2", created.Date.AddDays(1));
			}

			if (modified != DateTime.MaxValue) 
			{
				parameters.Add("modified1", modified.Date);
				parameters.Add("modified2", modified.Date.AddDays(1));
			}

			return DBAccess.Instance.ExecuteParametarizedQuery(query, parameters, maxSearchNumbers);
		}

		/// <summary>
		/// Searches current documents that have at least one folder relation, with the same
		/// optional filters and parameter merging as the restore and history searches.
		/// </summary>
		public IList GetCurrentDocuments(string name, Hashtable prepared, string author, string filename, string version, DateTime created, 
			DateTime modified, Revision fromRevision, Revision toRevision, int id, 
			ICollection documentTypes, string foldersWhere, string keywordsWhere, int maxSearchNumbers) 
		{
			IDictionary parameters = new Hashtable();

			name = name.Replace("_", "[_]").Replace("%", "[%]").Replace("*", "%").Replace("?", "%");
			author = author.Replace("_", "[_]").Replace("%", "[%]").Replace("*", "%").Replace("?", "%");
			filename = filename.Replace("_", "[_]").Replace("%", "[%]").Replace("*", "%").Replace("?", "%");
			version = version.Replace("_", "[_]").Replace("%", "[%]").Replace("*", "%").Replace("?", "%");

			// start query
			string query = 
				"from " + typeof(TDocument) + " d inner join d.LazyFolderDocumentList fd inner join fd.LnFolder f where (1=1)";
			// Empty filters are skipped here, in contrast to GetUnreferencedDocuments, which
			// always applies all four text filters.
			if (name != string.Empty)
			{
				query = query + " and d.Name like :name";
				parameters.Add("name", name);
			}
			
			if (filename != string.Empty)
			{
				query = query + " and d.Filename like :filename";
				parameters.Add("filename", filename);
			}

			if (author != string.Empty)
			{
				query = query + " and d.Author like :author ";
				parameters.Add("author", author);
			}

			if (version != string.Empty)
			{
				query = query + " and d.Version like :version";
				parameters.Add("version", version);
			}

			if (fromRevision != null)		
				query = query + " and d.RevisionString >= :from";			
			if (toRevision != null)			
				query = query + " and d.RevisionString <= :to";
	
			// The created and modified filters both apply to the current document's own
			// timestamps, each limited to one calendar day.
			if (created != DateTime.MaxValue) 
			{
				query = query + " and (d.CreatedOn >= :created1 and d.CreatedOn < :created2)";
			}
			if (modified != DateTime.MaxValue) 
			{
				query = query + " and (d.ModifiedOn >= :modified1 and d.ModifiedOn < :modified2)";
			}
			// An empty documentTypes collection adds no type restriction; otherwise the types are
			// combined with OR inside one parenthesised group.
			if (documentTypes.Count > 0) 
			{
				int i = 1;
				query = query + " and (";
				foreach(int type in documentTypes)
				{
					query = query + ((i > 1) ? " or " : "") + "d.Type = " + type;
					i++;
				}
				query = query + ")";
			}

			// Caller-prepared parameters are copied first, so any of their keys that repeat a name
			// added by this method make Hashtable.Add throw.
			foreach(DictionaryEntry parameter in prepared)
				parameters.Add(parameter.Key, parameter.Value);

			query = query + foldersWhere + keywordsWhere;

			if (fromRevision != null)		
				parameters.Add("from", fromRevision.ToString());			
			if (toRevision != null)			
				parameters.Add("to", toRevision.ToString());
			if (created != DateTime.MaxValue) 
			{
				parameters.Add("created1", created.Date);
				parameters.Add("created2", created.Date.AddDays(1));
			}

			if (modified != DateTime.MaxValue) 
			{
				parameters.Add("modified1", modified.Date);
				parameters.Add("modified2", modified.Date.AddDays(1));
			}

			return DBAccess.Instance.ExecuteParametarizedQuery(query, parameters, maxSearchNumbers);
		}
	}
}
