/*
 * Looks up process-model elements, the documents holding them and the references between them,
 * across three parallel table sets: current, restore (the Re types) and history (the Hi types).
 * Most methods build an NHibernate HQL string and a Hashtable of named parameters, then pass both
 * to DBAccess.Instance.ExecuteParametarizedQuery. No state is kept between calls. Queries with
 * joins and no select clause return one object array per row, so the code takes index 0 to reach
 * the first entity. Element rows loaded by document get their DocumentData set, and
 * GetRootElementData reads that value to choose the table. The three search methods build filters
 * from optional criteria. They treat Int32.MaxValue, DateTime.MaxValue, null and empty strings as
 * "not set".
 */
using System;
using System.Collections;
using System.Text;

using NHibernate;

using PelvoLin.ProcessModeler.Database;

namespace PelvoLin.ProcessModeler.Database.Queries
{
	/// <summary>
	/// Has no fields, so an instance can be created per call or shared without affecting results.
	/// </summary>
	public class ElementQuery
	{
		/// <summary>
		/// Gets the name of the element.
		/// </summary>
		/// <param name="guid">The GUID.</param>
		/// <param name="revision">The revision.</param>
		/// <param name="documentLocation">The document location.</param>
		/// <returns></returns>
		public string GetElementName(string guid, PelvoLin.ProcessModeler.Database.ObjectData.Revision revision, PelvoLin.ProcessModeler.Database.ObjectData.DocumentLocation documentLocation)
		{
			// The element table is chosen from the document location, so the same guid can resolve
			// differently depending on where the document lives. The query has no join, so each
			// row is an ElementData entity rather than an object array.
			string query = "from " + PelvoLin.ProcessModeler.Database.Util.TableNames.GetElementTableName(documentLocation) + " e where e.Guid = :guid and e.LnDocument.RevisionString = :revision";

			IDictionary parameters = new Hashtable();
			parameters.Add("guid", guid);
			// The revision is compared through its string form against RevisionString, so
			// Revision.ToString must produce the stored format.
			parameters.Add("revision", revision.ToString());
	
			IList result = DBAccess.Instance.ExecuteParametarizedQuery(query, parameters);

			// Returns the name from the first row only; any further matches are ignored.
			foreach (PelvoLin.ProcessModeler.Database.ObjectData.ElementData data in result)
			{
				return data.Name;
			}
			// default
			return string.Empty;
		}

		/// <summary>
		/// Gets the element data.
		/// </summary>
		/// <param name="documentData">The document data.</param>
		/// <param name="guid">The GUID.</param>
		/// <returns></returns>
		public PelvoLin.ProcessModeler.Database.ObjectData.ElementData GetElementData(PelvoLin.ProcessModeler.Database.ObjectData.DocumentData documentData, string guid)
		{
			// The join to LnDocument makes each row an object array whose first slot is the
			// element and whose second slot is the document.
			string query = "from " + PelvoLin.ProcessModeler.Database.Util.TableNames.GetElementTableName(documentData.Location) + " e inner join e.LnDocument d where e.LnDocument = :doc and e.Guid = :guid";

			IDictionary parameters = new Hashtable();
			// The document is bound as an entity built only from its id, so NHibernate compares by
			// identifier and no loaded document is needed.
			parameters.Add("doc", new PelvoLin.ProcessModeler.Database.Transport.TDocument(documentData.DocumentId));
			parameters.Add("guid", guid);

			
			IList result = DBAccess.Instance.ExecuteParametarizedQuery(query, parameters);

			// Exactly one match is required; zero rows or several rows with the same guid both
			// yield null.
			if (result != null && result.Count == 1)
			{
				IList list = result[0] as IList;
				PelvoLin.ProcessModeler.Database.ObjectData.ElementData elementData = (PelvoLin.ProcessModeler.Database.ObjectData.ElementData) list[0];
				// Attaching the caller's DocumentData lets later calls such as GetRootElementData
				// read the document location from the element.
				elementData.DocumentData = documentData;

				return elementData;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the element datas.
		/// </summary>
		/// <param name="documentData">The document data.</param>
		/// <param name="type">The type.</param>
		/// <returns></returns>
		public ArrayList GetElementDatas(PelvoLin.ProcessModeler.Database.ObjectData.DocumentData documentData, string type)
		{
			// Always returns a list, never null; it is empty when nothing matches the document and
			// type.
			ArrayList elementList = new ArrayList();

			string query =
				"from " + PelvoLin.ProcessModeler.Database.Util.TableNames.GetElementTableName(documentData.Location) + " as e " +
				"inner join e.LnDocument as d " +
				"where e.LnDocument = :doc and e.Type = :type";

			IDictionary parameters = new Hashtable();
			parameters.Add("doc", new PelvoLin.ProcessModeler.Database.Transport.TDocument(documentData.DocumentId));
			
			parameters.Add("type", type);

			IList result = DBAccess.Instance.ExecuteParametarizedQuery(query, parameters);
			
			if (result != null && result.Count > 0)
			{
				// Each row is an object array from the LnDocument join; slot 0 is the element.
				// Every element gets the same DocumentData instance.
				foreach (IList list in result)
				{
					PelvoLin.ProcessModeler.Database.ObjectData.ElementData elementData = (PelvoLin.ProcessModeler.Database.ObjectData.ElementData) list[0];
					elementData.DocumentData = documentData;

					elementList.Add(elementData);
				}
			}
			
			return elementList;
		}

		/// <summary>
		/// Gets the root element data.
		/// </summary>
		/// <param name="elementData">The element data.</param>
		/// <returns></returns>
		public PelvoLin.ProcessModeler.Database.ObjectData.ElementData GetRootElementData(PelvoLin.ProcessModeler.Database.ObjectData.ElementData elementData)
		{
			// Finds the element whose LazyRootElementList contains an entry referencing the given
			// element id. elementData.DocumentData must already be set, as GetElementData and
			// GetElementDatas do, because its Location selects the table.
			string query = "from " +
				PelvoLin.ProcessModeler.Database.Util.TableNames.GetElementTableName(elementData.DocumentData.Location) +
				" eRoot inner join eRoot.LazyRootElementList a inner join a.LnElementReference eref where eref.ElementId = :id";
			
			IDictionary parameters = new Hashtable();
			parameters.Add("id", elementData.ElementId);

			IList list = DBAccess.Instance.ExecuteParametarizedQuery(query, parameters);

			// Takes the first row's first slot, the eRoot element. The caller must make sure a
			// matching row exists, since the list is indexed directly without a count check.
			return (PelvoLin.ProcessModeler.Database.ObjectData.ElementData)((IList)list[0])[0];
		}

		/// <summary>
		/// Gets the current referencing elements.
		/// </summary>
		/// <param name="documentGuidReferenced">The document GUID referenced.</param>
		/// <param name="referencedRevision">The referenced revision.</param>
		/// <param name="referenceGuid">The reference GUID.</param>
		/// <returns></returns>
		public IList GetCurrentReferencingElements(string documentGuidReferenced, string referencedRevision, string referenceGuid)
		{
			// Inner joins on the document, its folder-document list and the referencing element. A
			// reference whose document has no folder entry is therefore excluded, and a document
			// listed in several folders yields one row per entry.
			string query =
				"from " +  typeof(PelvoLin.ProcessModeler.Database.Transport.TDocumentElementRef) + " r " +
				"inner join r.LnDocument d " +
				"inner join d.LazyFolderDocumentList fd " +
				"inner join r.LnElement e " +
				"where r.DocumentGuidReferenced = :doc_guid_ref and r.ReferencedRevision = :ref_rev and r.ReferencedGuid = :ref_guid";

			IDictionary parameters = new Hashtable();

			parameters.Add("doc_guid_ref", documentGuidReferenced);
			parameters.Add("ref_rev", referencedRevision);
			parameters.Add("ref_guid", referenceGuid);

			IList result = DBAccess.Instance.ExecuteParametarizedQuery(query, parameters);

			// Returns the raw rows: each is an object array holding the reference, document,
			// folder-document entry and element, in join order.
			return result;
		}

		/// <summary>
		/// Gets the restore referencing elements.
		/// </summary>
		/// <param name="documentGuidReferenced">The document GUID referenced.</param>
		/// <param name="referencedRevision">The referenced revision.</param>
		/// <param name="referenceGuid">The reference GUID.</param>
		/// <returns></returns>
		public IList GetRestoreReferencingElements(string documentGuidReferenced, string referencedRevision, string referenceGuid)
		{
			// Same lookup as the current variant, but over restore references. The folder list is
			// reached through the restore document's LnDocument, the current document it belongs
			// to.
			string query =
				"from " + typeof(PelvoLin.ProcessModeler.Database.Transport.TDocumentElementRefRe) + " r " +
				"inner join r.LnDocument d " +
				"inner join d.LnDocument.LazyFolderDocumentList fd " +
				"inner join r.LnElement e " +
				"where r.DocumentGuidReferenced = :doc_guid_ref and r.ReferencedRevision = :ref_rev and r.ReferencedGuid = :ref_guid";

			IDictionary parameters = new Hashtable();

			parameters.Add("doc_guid_ref", documentGuidReferenced);
			parameters.Add("ref_rev", referencedRevision);
			parameters.Add("ref_guid", referenceGuid);

			IList result = DBAccess.Instance.ExecuteParametarizedQuery(query, parameters);

			return result;
		}

		/// <summary>
		/// Gets the history referencing elements.
		/// </summary>
		/// <param name="documentGuidReferenced">The document GUID referenced.</param>
		/// <param name="referencedRevision">The referenced revision.</param>
		/// <param name="referenceGuid">The reference GUID.</param>
		/// <returns></returns>
		public IList GetHistoryReferencingElements(string documentGuidReferenced, string referencedRevision, string referenceGuid)
		{
			// History variant of the reference lookup. As with restore, folders are reached
			// through dh.LnDocument.
			string query =
				"from " + typeof(PelvoLin.ProcessModeler.Database.Transport.TDocumentElementRefHi) + " rh " +
				"inner join rh.LnDocument dh " +
				"inner join dh.LnDocument.LazyFolderDocumentList fd " +
				"inner join rh.LnElement e " +
				"where rh.DocumentGuidReferenced = :doc_guid_ref and rh.ReferencedRevision = :ref_rev and rh.ReferencedGuid = :ref_guid";

			IDictionary parameters = new Hashtable();

			parameters.Add("doc_guid_ref", documentGuidReferenced);
			parameters.Add("ref_rev", referencedRevision);
			parameters.Add("ref_guid", referenceGuid);

			IList result = DBAccess.Instance.ExecuteParametarizedQuery(query, parameters);

			return result;
		}

		/// <summary>
		/// Gets the current element revision.
		/// </summary>
		/// <param name="guid">The GUID.</param>
		/// <param name="documentId">The document id.</param>
		/// <returns></returns>
		public PelvoLin.ProcessModeler.Database.ObjectData.DocumentData GetCurrentElementRevision(string guid, int documentId)
		{
			// Matches the current document with this id that contains an element with the given
			// guid; slot 0 of each row is the document.
			string query =
				"from " + typeof(PelvoLin.ProcessModeler.Database.Transport.TDocument) + " d " +
				"inner join d.LazyElementList e " +
				"where d.DocumentId = :id and e.Guid = :guid";

			IDictionary parameters = new Hashtable();

			parameters.Add("id", documentId);
			parameters.Add("guid", guid);

			IList result = DBAccess.Instance.ExecuteParametarizedQuery(query, parameters);

			// Only a single match counts. If the element guid appears more than once in the
			// document, the join yields several rows and the result is null.
			if (result != null && result.Count == 1)
			{
				IList list = result[0] as IList;

				return (PelvoLin.ProcessModeler.Database.ObjectData.DocumentData) list[0];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the restore element revision.
		/// </summary>
		/// <param name="guid">The GUID.</param>
		/// <param name="documentId">The document id.</param>
		/// <returns></returns>
		public PelvoLin.ProcessModeler.Database.ObjectData.DocumentData GetRestoreElementRevision(string guid, int documentId)
		{
			// The id is compared against the restore row's parent document
			// (dr.LnDocument.DocumentId), not against the restore row's own key.
			string query =
				"from " + typeof(PelvoLin.ProcessModeler.Database.Transport.TDocumentRe) + " dr " +
				"inner join dr.LazyElementList er " +
				"where dr.LnDocument.DocumentId = :id and er.Guid = :guid";

			IDictionary parameters = new Hashtable();

			parameters.Add("id", documentId);
			parameters.Add("guid", guid);

			IList result = DBAccess.Instance.ExecuteParametarizedQuery(query, parameters);

			if (result != null && result.Count == 1)
			{
				IList list = result[0] as IList;

				return (PelvoLin.ProcessModeler.Database.ObjectData.DocumentData) list[0];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the history element revisions.
		/// </summary>
		/// <param name="guid">The GUID.</param>
		/// <param name="documentId">The document id.</param>
		/// <returns></returns>
		public IList GetHistoryElementRevisions(string guid, int documentId)
		{
			// Unlike the current and restore lookups, several history documents may match. Every
			// one is returned, in query order.
			string query =
				"from " + typeof(PelvoLin.ProcessModeler.Database.Transport.TDocumentHi) + " dh " +
				"inner join dh.LazyElementList eh " +
				"where dh.LnDocument.DocumentId = :id and eh.Guid = :guid";

			IDictionary parameters = new Hashtable();

			parameters.Add("id", documentId);
			parameters.Add("guid", guid);

			IList result = DBAccess.Instance.ExecuteParametarizedQuery(query, parameters);

			// Always returns a list; it is empty when there is no result or the result is null.
			ArrayList list = new ArrayList();

			if (result != null && result.Count > 0)
			{
				foreach (IList list2 in result)
				{
					PelvoLin.ProcessModeler.Database.ObjectData.DocumentData documentData = (PelvoLin.ProcessModeler.Database.ObjectData.DocumentData) list2[0];
					list.Add(documentData);
				}
			}

			return list;
		}
	
		/// <summary>
		/// Gets the element head revision.
		/// </summary>
		/// <param name="guid">The GUID.</param>
		/// <param name="documentId">The document id.</param>
		/// <returns></returns>
		public PelvoLin.ProcessModeler.Database.ObjectData.DocumentData GetElementHeadRevision(string guid, int documentId)
		{
			// Prefers the current revision. If the element is missing there, or the document is
			// checked out, the restore copy is used instead. Null comes back when neither lookup
			// finds a single match.
			PelvoLin.ProcessModeler.Database.ObjectData.DocumentData documentData = GetCurrentElementRevision(guid, documentId);

			if (documentData == null || documentData.CheckedOut)
			{
				documentData = GetRestoreElementRevision(guid, documentId);
			}

			return documentData;
		}

		/// <summary>
		/// Lookups the root element.
		/// </summary>
		/// <param name="guid">The GUID.</param>
		/// <param name="revision">The revision.</param>
		/// <returns></returns>
		public IList LookupRootElement(string guid, string revision)
		{
			// Gathers every document revision matching guid and revision from all three table
			// sets, in the order current, restore, history.
			ArrayList list = new ArrayList();

			// A current document counts only while it is unlocked.
			string queryCurrent =
				"from " + typeof(PelvoLin.ProcessModeler.Database.Transport.TDocument) + " d " +
				"where d.Guid = :current_guid and d.RevisionString = :current_revision and d.LockedBy is null";

			// A restore copy counts only while its current document is locked. Together with the
			// current query, this means a locked or unlocked document contributes at most from one
			// of the two tables.
			string queryRestore =
				"from " + typeof(PelvoLin.ProcessModeler.Database.Transport.TDocumentRe) + " dr " +
				"where dr.RevisionString = :restore_revision and dr.LnDocument.Guid = :restore_guid and dr.LnDocument.LockedBy is not null";

			// History rows have no lock condition and are always included when guid and revision
			// match.
			string queryHistory =
				"from " + typeof(PelvoLin.ProcessModeler.Database.Transport.TDocumentHi) + " dh " +
				"where dh.RevisionString = :history_revision and dh.LnDocument.Guid = :history_guid";

			IDictionary parameters = new Hashtable();

			parameters.Add("current_guid", guid);
			parameters.Add("current_revision", revision);

			IList resultCurrent = DBAccess.Instance.ExecuteParametarizedQuery(queryCurrent, parameters);

			foreach (PelvoLin.ProcessModeler.Database.ObjectData.DocumentData documentData in resultCurrent)
			{
				list.Add(documentData);
			}

			// The same dictionary is reused. Clearing it makes each query receive only the
			// parameter names it declares.
			parameters.Clear();
			parameters.Add("restore_revision", revision);
			parameters.Add("restore_guid", guid);

			IList resultRestore = DBAccess.Instance.ExecuteParametarizedQuery(queryRestore, parameters);

			foreach (PelvoLin.ProcessModeler.Database.ObjectData.DocumentData documentData in resultRestore)
			{
				list.Add(documentData);
			}

			parameters.Clear();
			parameters.Add("history_revision", revision);
			parameters.Add("history_guid", guid);

			IList resultHistory = DBAccess.Instance.ExecuteParametarizedQuery(queryHistory, parameters);

			foreach (PelvoLin.ProcessModeler.Database.ObjectData.DocumentData documentData in resultHistory)
			{
				list.Add(documentData);
			}

			return list;
		}


		/// <summary>
		/// Checkouts if identical.
		/// </summary>
		/// <param name="elementGuid">The element GUID.</param>
		/// <param name="documentGuid">The document GUID.</param>
		/// <param name="documentRevision">The document revision.</param>
		/// <returns></returns>
		public ICollection CheckoutIfIdentical(string elementGuid, string documentGuid, string documentRevision)
		{
			// Collects raw reference rows (reference, document) from all three reference tables
			// whose ReferenceGuid equals the element guid and whose document has the given guid
			// and revision. The rows are appended in current, restore, history order.
			ArrayList list = new ArrayList();

			string queryCurrentJoint =
				"from " + typeof(PelvoLin.ProcessModeler.Database.Transport.TDocumentElementRef) + " rc " +
				"inner join rc.LnDocument d " +
				"where rc.ReferenceGuid = :current_element_guid and d.Guid = :current_document_guid and d.RevisionString = :current_document_revision and d.LockedBy is null";

			string queryRestoreJoint =
				"from " + typeof(PelvoLin.ProcessModeler.Database.Transport.TDocumentElementRefRe) + " rr " +
				"inner join rr.LnDocument d " +
				"where rr.ReferenceGuid = :restore_element_guid and d.LnDocument.Guid = :restore_document_guid and d.LnDocument.RevisionString = :restore_document_revision";

			string queryHistoryJoint =
				"from " + typeof(PelvoLin.ProcessModeler.Database.Transport.TDocumentElementRefHi) + " rh " +
				"inner join rh.LnDocument d " +
				"where rh.ReferenceGuid = :history_element_guid and d.LnDocument.Guid = :history_document_guid and d.LnDocument.RevisionString = :history_document_revision";

			IDictionary parameters = new Hashtable();

			parameters.Add("current_element_guid", elementGuid);
			parameters.Add("current_document_guid", documentGuid);
			parameters.Add("current_document_revision", documentRevision);

			IList resultCurrent = DBAccess.Instance.ExecuteParametarizedQuery(queryCurrentJoint, parameters);

			foreach (IList elementReferenced in resultCurrent)
			{
				list.Add(elementReferenced);
			}

			parameters.Clear();
			parameters.Add("restore_element_guid", elementGuid);
			parameters.Add("restore_document_guid", documentGuid);
			parameters.Add("restore_document_revision", documentRevision);

			IList resultRestore = DBAccess.Instance.ExecuteParametarizedQuery(queryRestoreJoint, parameters);

			foreach (IList elementReferenced in resultRestore)
			{
				list.Add(elementReferenced);
			}

			parameters.Clear();
			parameters.Add("history_element_guid", elementGuid);
			parameters.Add("history_document_guid", documentGuid);
			parameters.Add("history_document_revision", documentRevision);

			IList resultHistory = DBAccess.Instance.ExecuteParametarizedQuery(queryHistoryJoint, parameters);

			foreach (IList elementReferenced in resultHistory)
			{
				list.Add(elementReferenced);
			}

			return list;
		}

		/// <summary>
		/// Returns true when the given reference table has at least one row for this element guid
		/// in this document. The table's type name is inserted into the query text, so it must be a
		/// mapped entity with ReferenceGuid and LnDocument.
		/// </summary>
		public bool IsReferenced(Type table, PelvoLin.ProcessModeler.Database.ObjectData.DocumentData document, string elementGuid)
		{
			// Concatenating a Type calls its ToString, which gives the full type name that HQL
			// accepts as an entity name.
			string query = "from " + table + " ref where ref.ReferenceGuid = :guid and ref.LnDocument = :doc";
			
			IDictionary parameters = new Hashtable();

			parameters.Add("guid", elementGuid);
			parameters.Add("doc", document);

			IList result = DBAccess.Instance.ExecuteParametarizedQuery(query, parameters);

			return result.Count > 0;
		}

		/// <summary>
		/// Gets the element search result query.
		/// </summary>
		/// <param name="documentId">The document id.</param>
		/// <param name="searchString">The search string.</param>
		/// <param name="elementType">Type of the element.</param>
		/// <param name="keywords">The keywords.</param>
		/// <param name="author">The author.</param>
		/// <param name="version">The version.</param>
		/// <param name="fromRevision">From revision.</param>
		/// <param name="toRevision">To revision.</param>
		/// <param name="modifiedFrom">The modified from.</param>
		/// <param name="modifiedTo">The modified to.</param>
		/// <param name="categories">The categories.</param>
		/// <param name="folderId">The folder id.</param>
		/// <param name="recursive">if set to <c>true</c> [recursive].</param>
		/// <param name="folderIdsToSearch">The folder ids to search.</param>
		/// <returns></returns>
		public IList GetCurrentElementSearchResultQuery(int documentId, string searchString, string elementType, string keywords, string author, string version, PelvoLin.ProcessModeler.Database.ObjectData.Revision fromRevision, PelvoLin.ProcessModeler.Database.ObjectData.Revision toRevision, DateTime modifiedFrom, DateTime modifiedTo, string categories, int folderId, bool recursive, string folderIdsToSearch)
		{
			IDictionary parameters = new Hashtable();
			// Passed to the query as its third argument, so the search is bounded by the
			// configured maximum search results.
			int searchResults = Configuration.Configuration.MaximumSearchResults;
			
			string query = "";
			string folderCondition = "";
			string keywordsCondition = "";
			string categoryJoin = "";
			
			// Literal _ and % are bracketed first, and only then are * and ? turned into %. In the
			// other order, the new % wildcards would be bracketed too. Example: "a_b*" becomes
			// "a[_]b*", then "a[_]b%". Both ? and * become %, so ? also matches any run of
			// characters.
			author = author.Replace("_", "[_]").Replace("%", "[%]").Replace("*", "%").Replace("?", "%");
			searchString = searchString.Replace("_", "[_]").Replace("%", "[%]").Replace("*", "%").Replace("?", "%");

			// Create keyword where part
			ArrayList listKeywords = new ArrayList();
			ArrayList listCategories = new ArrayList();
			int listCounter = 0;
			// Int32.MaxValue means no folder filter. Otherwise only folderIdsToSearch is used,
			// after stripping it to digits, commas, parentheses, minus signs and spaces. That text
			// is pasted into the query, so it must already include its parentheses, for example
			// "(3, 7)".
			if (folderId != Int32.MaxValue)
			{
				folderCondition =
					" and (fdc.LnFolder.FolderId in " + SanitizeIdList(folderIdsToSearch) + ")";
			}

			if (keywords.Length > 0)
			{
				// Keywords are separated by semicolons and combined with "and", so a document must
				// match every keyword. Example: "risk; au*dit" yields the parameters "%risk%" and
				// "%au%dit%" and the condition " and (dc.Keywords like :keywords0 and dc.Keywords
				// like :keywords1)". Keywords keep literal _ and % unescaped.
				string[] arrKeywords = keywords.Split(';');

				string and = "";

				keywordsCondition = " and (";

				foreach (string strKeyword in arrKeywords)
				{
					listKeywords.Add("%" + strKeyword.Replace("*", "%").Replace("?", "%").Trim() + "%");

					keywordsCondition += and + "dc.Keywords like :keywords" + listCounter;

					and = " and ";
					listCounter++;
				}
				
				keywordsCondition += ")";
			}

			// The keyword loop advanced the counter, so it is reset here so that category
			// parameter names also start at 0.
			listCounter = 0;

			// Create category join
			if (categories.Length > 0)
			{
				string[] arrCategories = categories.Split(';');

				foreach (string strCategory in arrCategories)
				{
					// Category values are escaped like the search string but get no surrounding %,
					// so they must match the whole Categories value unless they contain wildcards.
					listCategories.Add(strCategory.Replace("_", "[_]").Replace("%", "[%]").Replace("*", "%").Replace("?", "%"));

					// Each category adds its own join to a root attribute named Categories. The
					// joins come before the conditions, and the first condition opens the where clause.
					categoryJoin = " inner join ec.LazyRootElementList ac" + listCounter + categoryJoin +
						(listCounter == 0 ? " where" : " and") + " ac" + listCounter.ToString() + ".Category = 1 and ac" + listCounter + ".Name = 'Categories' and ac" + listCounter + ".ValueString like :category" + listCounter;

					listCounter++;
				}
			}
			
			// Create query
			query = "from " + typeof(PelvoLin.ProcessModeler.Database.Transport.TElement) + " as ec";
			query += " inner join ec.LnDocument dc";
			query += " inner join dc.LazyFolderDocumentList fdc";
			// When category joins exist, they already opened the where clause, so the lock
			// condition continues with "and"; otherwise it opens the clause itself. Only unlocked
			// current documents are searched.
			query += categoryJoin +
				" " + (categoryJoin != string.Empty ? "and" : "where") + " dc.LockedBy is null";

			// Do not search in document being viewed
			query += " and dc.DocumentId != :document_id";

			// Element type
			if (elementType != null)
			{
				// A given element type also restricts the results to referencable elements. A null
				// type applies neither condition.
				query += " and ec.Type = :element_type";

				// only search referencable elements
				query += " and ec.IsReferencable = 1";
			}

			query += folderCondition + keywordsCondition;

			listCounter = 0;
			// Parameters are added only for names present in the query. Categories and keywords
			// are numbered from 0, as in the query text built above.
			foreach (string cat in listCategories)
			{
				parameters.Add("category" + listCounter, cat);
				listCounter++;
			}

			// Element type
			if (elementType != null)
			{
				parameters.Add("element_type", elementType);
			}

			listCounter = 0;
			foreach (string keyword in listKeywords)
			{
				parameters.Add("keywords" + listCounter, keyword);
				listCounter++;
			}

			string whereClause = "";
			
			// Add search criterias
			if (searchString != string.Empty)
			{
				whereClause +=
					" and (dc.Name like :document_name or ec.Name like :element_name or dc.Version like :document_version or dc.Author like :document_author)";
			}

			if (fromRevision != null)
			{
				// Revisions are compared as strings, so the range follows the ordering of their
				// stored text form.
				whereClause +=
					" and dc.RevisionString >= :from_revision";
			}

			if (toRevision != null)
			{
				whereClause += 
					" and dc.RevisionString <= :to_revision";
			}

			// The optional version, author and date conditions sit in a group that starts with 1 =
			// 1, so each can be appended with a leading " and" whether or not any came before it.
			whereClause +=
				" and (1 = 1";

			if (version != string.Empty)
			{
				whereClause +=
					" and (dc.Version like :version)";

				// The version is escaped here, at binding time, with the same rules as the search
				// string.
				parameters.Add("version", version.Replace("_", "[_]").Replace("%", "[%]").Replace("*", "%").Replace("?", "%"));
			}

			if (author != string.Empty)
			{
				whereClause +=
					" and (dc.Author like :author)";
				
				parameters.Add("author", author);
			}

			if (modifiedFrom != DateTime.MaxValue)
			{
				// Only the date part of modifiedFrom is kept, so the range starts at midnight of
				// that day.
				parameters.Add("modified_from", modifiedFrom.Date);
				whereClause +=
					" and dc.ModifiedOn >= :modified_from";
			}

			if (modifiedTo != DateTime.MaxValue)
			{
				// The upper bound is moved to midnight of the following day, so changes made at
				// any time on the modifiedTo day still match.
				parameters.Add("modified_to", modifiedTo.Date.AddDays(1));
				whereClause +=
					" and dc.ModifiedOn <= :modified_to";
			}

			whereClause +=
				")";

			if (fromRevision != null)
			{
				parameters.Add("from_revision", fromRevision.ToString());
			}

			if (toRevision != null)
			{
				parameters.Add("to_revision", toRevision.ToString());
			}

			parameters.Add("document_id", documentId);

			// This block runs only for a non-empty search string, so the "%" fallback in the
			// ternaries never applies here. The same pattern is bound to all four fields joined by
			// "or".
			if (searchString != string.Empty)
			{
				parameters.Add("document_name", (searchString.Equals(string.Empty) ? "%" : searchString));
				parameters.Add("element_name", (searchString.Equals(string.Empty) ? "%" : searchString));
				parameters.Add("document_version", (searchString.Equals(string.Empty) ? "%" : searchString));
				parameters.Add("document_author", (searchString.Equals(string.Empty) ? "%" : searchString));	
			}
			
			query += whereClause;

			// Each result row is an object array of element, document and folder-document entry,
			// followed by one category entry per category join.
			IList result = DBAccess.Instance.ExecuteParametarizedQuery(query, parameters, searchResults);

			return result;
		}

		/// <summary>
		/// Gets the restore element search result query.
		/// </summary>
		/// <param name="documentId">The document id.</param>
		/// <param name="searchString">The search string.</param>
		/// <param name="elementType">Type of the element.</param>
		/// <param name="keywords">The keywords.</param>
		/// <param name="author">The author.</param>
		/// <param name="version">The version.</param>
		/// <param name="fromRevision">From revision.</param>
		/// <param name="toRevision">To revision.</param>
		/// <param name="modifiedFrom">The modified from.</param>
		/// <param name="modifiedTo">The modified to.</param>
		/// <param name="categories">The categories.</param>
		/// <param name="folderId">The folder id.</param>
		/// <param name="recursive">if set to <c>true</c> [recursive].</param>
		/// <param name="folderIdsToSearch">The folder ids to search.</param>
		/// <returns></returns>
		public IList GetRestoreElementSearchResultQuery(int documentId, string searchString, string elementType, string keywords, string author, string version, PelvoLin.ProcessModeler.Database.ObjectData.Revision fromRevision, PelvoLin.ProcessModeler.Database.ObjectData.Revision toRevision, DateTime modifiedFrom, DateTime modifiedTo, string categories, int folderId, bool recursive, string folderIdsToSearch)
		{
			// Searches restore elements. The structure is the same as the current search, with
			// differences in escaping, categories and the name condition, described below.
			IDictionary parameters = new Hashtable();
			int searchResults = Configuration.Configuration.MaximumSearchResults;
			
			string query = "";
			string folderCondition = "";
			string keywordsCondition = "";
			string categoryJoin = "";

			// Create keyword where part
			ArrayList listKeywords = new ArrayList();
			ArrayList listCategories = new ArrayList();

			if (folderId != Int32.MaxValue)
			{
				// Same folder rule as the current search, applied to the folder list of the
				// restore row's parent document.
				folderCondition =
					" and (fdr.LnFolder.FolderId in " + SanitizeIdList(folderIdsToSearch) + ")";
			}

			if (keywords.Length > 0)
			{
				string[] arrKeywords = keywords.Split(';');

				string and = "";

				keywordsCondition = " and (";

				int keywordCount = 0;
				foreach (string strKeyword in arrKeywords)
				{
					// Keywords become %keyword% with * and ? mapped to %, trimmed, and all of them
					// must match.
					listKeywords.Add("%" + strKeyword.Replace("*", "%").Replace("?", "%").Trim() + "%");

					keywordsCondition += and + "dr.Keywords like :keywords" + keywordCount;

					and = " and ";
					keywordCount++;
				}

				keywordsCondition += ")";
			}

			// Create category join
			if (categories.Length > 0)
			{
				string[] arrCategories = categories.Split(';');
				
				int count = 0;
				foreach (string strCategory in arrCategories)
				{
					// Here categories are trimmed and get a trailing % but no leading one, so they
					// match by prefix. Literal _ and % are not escaped.
					listCategories.Add(strCategory.Replace("*", "%").Replace("?", "%").Trim() + "%");

					categoryJoin = " inner join er.LazyRootElementList ar" + count + categoryJoin +
						(count == 0 ? " where" : " and") + " ar" + count + ".Category = 1 and ar" + count + ".Name = 'Categories' and ar" + count + ".ValueString like :category" + count;

					count++;
				}
			}

			// Create query
			query = 
				"from " + typeof(PelvoLin.ProcessModeler.Database.Transport.TElementRe) + " as er" +
				" inner join er.LnDocument dr" +
				" inner join dr.LnDocument.LazyFolderDocumentList fdr" +
				categoryJoin +
				" " + (categoryJoin != string.Empty ? "and" : "where") + " dr.LnDocument.DocumentId != :document_id";

			// Element type
			if (elementType != null)
			{
				query += " and er.Type = :element_type";

				// only search referencable elements
				query += " and er.IsReferencable = 1";
			}

			query += folderCondition + keywordsCondition;

			if (categoryJoin != string.Empty)
			{
				int counter = 0;
				foreach (string cat in listCategories)
				{
					parameters.Add("category" + counter, cat);
					counter++;
				}
			}

			if (elementType != null)
			{
				parameters.Add("element_type", elementType);
			}

			if (keywordsCondition != string.Empty)
			{
				int counter = 0;
				foreach (string keyword in listKeywords)
				{
					parameters.Add("keywords" + counter, keyword);
					counter++;
				}
			}

			// The name condition is always added. An empty search string is bound as "%", which
			// matches any row where at least one of the four fields is non-null.
			query = query + " and (dr.Name like :document_name or er.Name like :element_name or dr.Version like :document_version or dr.Author like :document_author)";

			if (fromRevision != null)
			{
				// Here the range compares the Revision property, not RevisionString.
				query = query + " and dr.Revision >= :from_revision";
			}

			if (toRevision != null)
			{
				query = query + " and dr.Revision <= :to_revision";
			}
			
			query = query + " and (1 = 1";

			if (version != string.Empty)
			{
				query = query + " and (dr.Version like :version)";
				
				// Version and author are bound as given. Only * or ? typed by the caller would not
				// act as wildcards here, because no mapping is applied to these values in this
				// method.
				parameters.Add("version", version);
			}

			if (author != string.Empty)
			{
				query = query + " and (dr.Author like :author)";
				
				parameters.Add("author", author);
			}
			
			if (modifiedFrom != DateTime.MaxValue)
			{
				parameters.Add("modified_from", modifiedFrom.Date);
				query = query + " and dr.ModifiedOn >= :modified_from";
			}

			if (modifiedTo != DateTime.MaxValue)
			{
				// As in the current search, the upper bound is midnight after the modifiedTo day.
				parameters.Add("modified_to", modifiedTo.Date.AddDays(1));
				query = query + " and dr.ModifiedOn <= :modified_to";
			}

			query = query + ")";

			if (fromRevision != null)
			{
				parameters.Add("from_revision", fromRevision.ToString());
			}

			if (toRevision != null)
			{
				parameters.Add("to_revision", toRevision.ToString());
			}

			parameters.Add("document_id", documentId);

			parameters.Add("document_name", (searchString.Equals(string.Empty) ? "%" : searchString));
			parameters.Add("element_name", (searchString.Equals(string.Empty) ? "%" : searchString));
			parameters.Add("document_version", (searchString.Equals(string.Empty) ? "%" : searchString));
			parameters.Add("document_author", (searchString.Equals(string.Empty) ? "%" : searchString));


			IList result = DBAccess.Instance.ExecuteParametarizedQuery(query, parameters, searchResults);

			return result;
		}

		/// <summary>
		/// Gets the history element search result query.
		/// </summary>
		/// <param name="documentId">The document id.</param>
		/// <param name="searchString">The search string.</param>
		/// <param name="elementType">Type of the element.</param>
		/// <param name="keywords">The keywords.</param>
		/// <param name="author">The author.</param>
		/// <param name="version">The version.</param>
		/// <param name="fromRevision">From revision.</param>
		/// <param name="toRevision">To revision.</param>
		/// <param name="modifiedFrom">The modified from.</param>
		/// <param name="modifiedTo">The modified to.</param>
		/// <param name="categories">The categories.</param>
		/// <param name="folderId">The folder id.</param>
		/// <param name="recursive">if set to <c>true</c> [recursive].</param>
		/// <param name="folderIdsToSearch">The folder ids to search.</param>
		/// <returns></returns>
		public IList GetHistoryElementSearchResultQuery(int documentId, string searchString, string elementType, string keywords, string author, string version, PelvoLin.ProcessModeler.Database.ObjectData.Revision fromRevision, PelvoLin.ProcessModeler.Database.ObjectData.Revision toRevision, DateTime modifiedFrom, DateTime modifiedTo, string categories, int folderId, bool recursive, string folderIdsToSearch)
		{
			// Searches history elements with the same structure as the restore search. The name
			// condition is added only when a search string is given.
			IDictionary parameters = new Hashtable();
			int searchResults = Configuration.Configuration.MaximumSearchResults;
			
			string query = "";
			string folderCondition = "";
			string keywordsCondition = "";
			string categoryJoin = "";

			// Create keyword where part
			ArrayList listKeywords = new ArrayList();
			ArrayList listCategories = new ArrayList();

			if (folderId != Int32.MaxValue)
			{
				folderCondition =
					" and (fdh.LnFolder.FolderId in " + SanitizeIdList(folderIdsToSearch) + ")";
			}

			if (keywords.Length > 0)
			{
				string[] arrKeywords = keywords.Split(';');

				string and = "";

				keywordsCondition = " and (";

				int keywordCount = 0;
				foreach (string strKeyword in arrKeywords)
				{
					listKeywords.Add("%" + strKeyword.Replace("*", "%").Replace("?", "%").Trim() + "%");

					keywordsCondition += and + "dh.Keywords like :keywords" + keywordCount;

					and = " and ";
					keywordCount++;
				}

				keywordsCondition += ")";
			}

			// Create category join
			if (categories.Length > 0)
			{
				string[] arrCategories = categories.Split(';');

				int count = 0;
				foreach (string strCategory in arrCategories)
				{
					// Categories match by prefix: trimmed, with * and ? mapped to % and a trailing
					// % added.
					listCategories.Add(strCategory.Replace("*", "%").Replace("?", "%").Trim() + "%");

					categoryJoin = " inner join eh.LazyRootElementList ah" + count + categoryJoin +
						(count == 0 ? " where" : " and") + " ah" + count + ".Category = 1 and ah" + count + ".Name = 'Categories' and ah" + count + ".ValueString like :category" + count;

					count++;
				}
			}
			
			// Create query
			query = 
				"from " + typeof(PelvoLin.ProcessModeler.Database.Transport.TElementHi) + " as eh" +
				" inner join eh.LnDocument dh" +
				" inner join dh.LnDocument.LazyFolderDocumentList fdh" +
				categoryJoin +
				" " + (categoryJoin != string.Empty ? "and" : "where") + " dh.LnDocument.DocumentId != :document_id";

			// Element type
			if (elementType != null)
			{
				query += " and eh.Type = :element_type";

				// only search referencable elements
				query += " and eh.IsReferencable = 1";
			}

			query += folderCondition + keywordsCondition;

			if (categoryJoin != string.Empty)
			{
				int counter = 0;
				foreach (string cat in listCategories)
				{
					parameters.Add("category" + counter, cat);
					counter++;
				}
			}

			if (elementType != null)
			{
				parameters.Add("element_type", elementType);
			}

			if (keywordsCondition != string.Empty)
			{
				int counter = 0;
				foreach (string keyword in listKeywords)
				{
					parameters.Add("keywords" + counter, keyword);
					counter++;
				}
			}

			// An empty search string adds no condition, so no name parameters are bound below
			// either. These two checks must stay in step.
			if (searchString != string.Empty)
			{
				query +=
					" and (dh.Name like :document_name or eh.Name like :element_name or dh.Version like :document_version or dh.Author like :document_author)";
			}

			if (fromRevision != null)
			{
				query = query + " and dh.Revision >= :from_revision";
			}

			if (toRevision != null)
			{
				query = query + " and dh.Revision <= :to_revision";
			}
			
			query = query + " and (1 = 1";

			if (version != string.Empty)
			{
				query = query + " and (dh.Version like :version)";
				
				parameters.Add("version", version);
			}

			if (author != string.Empty)
			{
				query = query + " and (dh.Author like :author)";
				
				parameters.Add("author", author);
			}
			
			if (modifiedFrom != DateTime.MaxValue)
			{
				parameters.Add("modified_from", modifiedFrom.Date);
				query = query + " and dh.ModifiedOn >= :modified_from";
			}

			if (modifiedTo != DateTime.MaxValue)
			{
				// Midnight after the modifiedTo day, so the whole day is included.
				parameters.Add("modified_to", modifiedTo.Date.AddDays(1));
				query = query + " and dh.ModifiedOn <= :modified_to";
			}

			query = query + ")";

			if (fromRevision != null)
			{
				parameters.Add("from_revision", fromRevision.ToString());
			}

			if (toRevision != null)
			{
				parameters.Add("to_revision", toRevision.ToString());
			}

			parameters.Add("document_id", documentId);

			if (searchString != string.Empty)
			{
				parameters.Add("document_name", searchString);
				parameters.Add("element_name", searchString);
				parameters.Add("document_version", searchString);
				parameters.Add("document_author", searchString);
			}

			IList result = DBAccess.Instance.ExecuteParametarizedQuery(query, parameters, searchResults);

			return result;
		}

		/// <summary>
		/// Keeps only the characters of a parenthesized list of numeric ids.
		/// </summary>
		/// <param name="ids">The id list.</param>
		/// <returns></returns>
		private static string SanitizeIdList(string ids)
		{
			// A null list becomes an empty string, which leaves nothing between "in" and the
			// closing parenthesis of the folder condition.
			if (ids == null)
			{
				return string.Empty;
			}

			StringBuilder builder = new StringBuilder(ids.Length);

			foreach (char c in ids)
			{
				// Every other character is dropped rather than rejected. For example, "(3;7)"
				// becomes "(37)" and "(1, 2)" stays as it is.
				if ((c >= '0' && c <= '9') || c == ',' || c == '(' || c == ')' || c == '-' || c == ' ')
				{
					builder.Append(c);
				}
			}

			return builder.ToString();
		}
	}
}
