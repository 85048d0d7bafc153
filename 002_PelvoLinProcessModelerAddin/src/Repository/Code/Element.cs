/*
 * Finds the elements that reference a document revision, reloads repository-identical elements
 * from the document they were copied from, looks up element names and runs element searches, all
 * through one ElementQuery. Stored documents are looked up in three places: the current
 * repository, restore and history. Lookups visit them in that order, either collecting rows from
 * all three or stopping at the first hit. Query rows arrive as lists of data objects whose
 * positions differ between queries, and each method casts them by position. The two methods that
 * open a DBAccess global operation close it again on every way out, including exceptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Input;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Queries;
using PelvoLin.ProcessModeler.Database.Transport;
using input = PelvoLin.ProcessModeler.Core.Input;

namespace PelvoLin.ProcessModeler.Addin.Repository.Code
{
    /// <summary>
    /// Summary description for Element.
    /// </summary>
	public class Element
	{
		#region Private variables
		/// <summary>
		/// Created once per instance; the queries of this class run through it, and callers can
		/// reach it through GetElementQuery.
		/// </summary>
		private readonly ElementQuery elementQuery;
		#endregion

		#region Constructor and public methods
		/// <summary>
		/// Constructor.
		/// </summary>
		public Element()
		{
			elementQuery = new ElementQuery();
		}

		/// <summary>
		/// Get the element query object.
		/// </summary>
		/// <returns></returns>
		public ElementQuery GetElementQuery()
		{
			return elementQuery;
		}

		/// <summary>
		/// GetReferencingElements.
		/// Query database for all element referencing this element.
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		public ArrayList GetReferencingElements(BPMNElement element)
		{
			// A global operation is opened only if none is running. The flag makes the finally
			// block close only an operation opened here, leaving an outer caller's operation open.
			bool globalOperationStartedManually = false;
			if (!DBAccess.Instance.GlobalOperationIsRunning)
			{
				globalOperationStartedManually = true;
				DBAccess.Instance.BeginGlobalOperation();
			}
			try
			{
				SystemDefinedAttribute systemDefinedAttribute = element.ElementModel.Diagram.GetSystemDefinedAttributeByType(
					SystemDefinedAttribute.AttributeType.ReferenceByElement);
				// The diagram's ReferenceByElement attribute holds the revision string, and a
				// missing, null or empty value gives an empty list. The diagram id is passed as
				// the referenced document and the element's own id as the third argument.
				if (systemDefinedAttribute != null && systemDefinedAttribute.Value != null && systemDefinedAttribute.Value.ToString() != String.Empty)
					return GetReferencingElements(element.ElementModel.Diagram.GetId(), new Revision(systemDefinedAttribute.Value.ToString()), element.GetId());
                else
                    return new ArrayList();
			}
			catch (Exception e)
			{
				// Any exception is logged and reported as an empty list, which looks the same to
				// callers as having no references.
				PMLogger.Instance.Log(e);
                return new ArrayList();
			}
			finally
			{
				if (globalOperationStartedManually)
				{
					DBAccess.Instance.CloseGlobalOperation();
				}
			}
		}

        /// <summary>
        /// Query database for all elements referencing a revision of a document.
        /// </summary>
        /// <param name="documentGuidReferenced">Guid of document being referenced</param>
        /// <param name="referencedRevision">Revision of the referenced document being referenced</param>
        /// <param name="referenceGuid">Guid of document in which the referencing elements is</param>
        /// <returns>list of objects of class ReferencingElement</returns>
		public ArrayList GetReferencingElements(string documentGuidReferenced, Revision referencedRevision, string referenceGuid)
		{
            // Rows from the current, restore and history queries are appended in that order, and
            // no duplicates are removed across the three.
            ArrayList list = new ArrayList();

			//  Get ReferencingElements and add them to the resultList.
            IList results = elementQuery.GetCurrentReferencingElements(documentGuidReferenced, referencedRevision.ToString(), referenceGuid);
			foreach (IList data in results)
			{
				list.Add(CreateReferencingElement(data));
			}
			results = elementQuery.GetRestoreReferencingElements(documentGuidReferenced, referencedRevision.ToString(), referenceGuid);
			foreach (IList data in results)
			{
				list.Add(CreateReferencingElement(data));
			}
			results = elementQuery.GetHistoryReferencingElements(documentGuidReferenced, referencedRevision.ToString(), referenceGuid);
			foreach (IList data in results)
			{
				list.Add(CreateReferencingElement(data));
			}

			return list;
		}

		private static ReferencingElement CreateReferencingElement(IList data)
		{
			bool isOpenRevision = false;
			// Row layout for these queries: reference data, referencing document, its folder link,
			// then the element.
			DocumentElementRefData docElemRefingData = (DocumentElementRefData) data[0];
			DocumentData docReferencingData = (DocumentData) data[1];
			FolderDocumentData docFolderRefingData = (FolderDocumentData) data[2];
			ElementData elementData = (ElementData) data[3];

            // A document outside the repository location is replaced by its LnDocument for guid,
            // name, version, author, file name and date. The revision string still comes from the
            // row's own document and the folder from the row's folder link.
            DocumentData real = docReferencingData.Location == DocumentLocation.Repository ? docReferencingData : docReferencingData.LnDocument;
            switch (real.Location)
            {
                case DocumentLocation.Repository:
                    // Only a resolved document in the repository location can count as open, and
                    // it does when LockedBy is set; in any other location the flag stays false.
                    isOpenRevision = real.LockedBy != null;
                    break;
            }
			return new ReferencingElement(
				elementData.Name,
				docElemRefingData.ReferenceGuid,
				real.Guid,
				docReferencingData.RevisionString,
				isOpenRevision,
				real.Name,
				real.Version,
				real.Author,
				docFolderRefingData.FolderData.FullName,
				real.Filename,
				real.ModifiedOn);
		}

		/// <summary>
		/// GetElementAttributesForIdentical.
		/// Retrieve SystemDefinedAttributesWithGuids
		/// from the connected object. These attributes are
		/// added to the element before the query is run. 
		/// </summary>
		/// <param name="element"></param>
		public void GetElementAttributesForIdentical(ref BPMNElement element)
		{

			// Elements not marked as repository identical are left untouched.
			if( element.IsRepositoryIdentical ) 
			{
				SystemDefinedAttribute systemDefinedAttribute = element.GetSystemDefinedAttributeByType( SystemDefinedAttribute.AttributeType.ReferenceGuidAndRevision );
				// The attribute value holds a document guid and a revision separated by ';', guid
				// first.
				string guidAndRevision = systemDefinedAttribute.Value.ToString();
				String [] returnValue = guidAndRevision.Split(';');

				// The element keeps its own id throughout; only the document and revision to read
				// from change as the chain is followed.
				string guid = element.GetId();
				string referencedGuid = returnValue[0];
				Revision referencedRevision = new Revision(returnValue[1]);

				bool findNewProperty = true;
				// Each pass asks whether the current target was itself taken as identical from
				// another revision. If rows come back, the target moves to the referenced guid and
				// revision of the last row. The loop ends on a pass that finds none, leaving the
				// origin document as the target.
				while ( findNewProperty ) 
				{
                    ArrayList returnData = (ArrayList) this.elementQuery.CheckoutIfIdentical(guid, referencedGuid, referencedRevision.ToString());
					if ( returnData.Count > 0 ) 
					{
						findNewProperty = true;
						// Found new elements -> refingElements
						foreach ( IList row in returnData ) 
						{
							DocumentElementRefData docElemRefIdData = (DocumentElementRefData) row[0];
							referencedGuid = docElemRefIdData.DocumentGuidReferenced;
							referencedRevision = new Revision(docElemRefIdData.ReferencedRevision);
						}
					} 
					else 
					{
						findNewProperty = false;
					}
				}
				// We have found the document to get the attributes from 

				ArrayList ar = (ArrayList) this.elementQuery.LookupRootElement(referencedGuid, referencedRevision.ToString());
				// Only the first row returned for the origin is used. With no row, or a document
				// without diagram XML, the element passed in stays unchanged.
				DocumentData documentData = null;
				if ( ar.Count > 0 )
				{
					documentData = (DocumentData) ar[0];
				}
				if ( documentData != null ) 
				{
					Document document = new Document();
					XmlDocument xmlDoc = null;
					if ( documentData.DocumentBinaryData.XmlBpmnDiagramNode != null ) 
					{
						xmlDoc = document.GetXmlDocumentFromString( documentData.DocumentBinaryData.XmlBpmnDiagramNode );
					}
					
					if ( xmlDoc != null ) 
					{
						// Make the BPMNDiagram.
						input.SimpleXmlInput reader = new input.SimpleXmlInput();
						
						// The origin's XML is searched for the same id the referencing element
						// has.
						BPMNElement  newElement = reader.GetBPMNElementWithAttributesById(xmlDoc, guid);
						// Clear existing attributes
						SystemDefinedAttribute sda = newElement.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.ReferenceGuidAndRevision);
						if( sda != null )
						{
							// The origin's own reference attribute is dropped and a clone of the
							// caller's attribute is added below. This way the reloaded element
							// still points at the document it was copied from, not at whatever the
							// origin referenced.
							newElement.RemoveSystemDefinedAttribute(sda);
						}

						// Add the reference attribute of the original element
						newElement.AddSystemDefinedAttribute( systemDefinedAttribute.Clone());

						// The caller's variable is replaced, through the ref parameter, with the
						// reloaded element.
						element = newElement;

						if ( element is BPMNPool) 
						{
							BPMNPool bpPool= ((BPMNPool)element);
							// A pool's process is also read again from the same XML by its id and
							// attached when found, so the pool carries its process's attributes
							// too.
							BPMNProcess bpp = reader.GetBPMNElementWithAttributesById(xmlDoc,((BPMNPool)element).GetProcess().GetId()) as BPMNProcess;
							if( bpp != null )
							{
								bpPool.SetProcess(bpp);
							}
						}
					}
				} 
			} // Done retrieving from origin.
		}

		/// <summary>
		/// Get Element Name from Binary Data
		/// </summary>
		/// <param name="guid"></param>
		/// <param name="revision"></param>
		/// <returns></returns>
		public string GetElementName(string guid, Revision revision)
		{
			// Tries the repository location first, then restore, then history, and returns the
			// first non-empty name, or an empty string when none has one. The Length checks rely
			// on GetElementName returning a non-null string.
			string elementName=elementQuery.GetElementName(guid,revision,DocumentLocation.Repository);
			if(elementName.Length==0)
			{
				elementName=elementQuery.GetElementName(guid,revision,DocumentLocation.Restore);
			}
			if(elementName.Length==0)
			{
				elementName=elementQuery.GetElementName(guid,revision,DocumentLocation.History);				
			}
			return elementName;
		}

        /// <summary>
        /// SearchForElements.
        /// </summary>
		public ICollection SearchForElements(
			int documentId,
			string searchText,
			bool includeHistory,
			string referencingElementName, 
			string advSearchKeywords,
			string advSearchAuthor,
			string advSearchVersion,
			Revision advFromRevision,
			Revision advToRevision,
			DateTime advSearchModifiedFrom,
			DateTime advSearchModifiedTo,
			string advSearchCategories,
			int advSearchFolderId,
			bool advSearchFolderRecursive
			)
		{
			ArrayList resultList = new ArrayList();
			// One limit is shared by all three stages, so rows from earlier stages use it up
			// before later stages run.
			int maxResults = PelvoLin.ProcessModeler.Database.Configuration.Configuration.MaximumSearchResults;
			// Folder ids are resolved once, recursively if asked, and the same string is passed to
			// each stage's query.
			string advSearchFolderIds = new Folder().GetFolderIdsForSearch(advSearchFolderId, advSearchFolderRecursive);

			// Unlike GetReferencingElements, this opens a global operation even when one is
			// running. It closes it on each early return, at the end, and before rethrowing any
			// exception.
			DBAccess.Instance.BeginGlobalOperation();
			try
			{

			// Get current elements
			IList results = elementQuery.GetCurrentElementSearchResultQuery(documentId,searchText,referencingElementName,
				advSearchKeywords,advSearchAuthor,advSearchVersion,
				advFromRevision,advToRevision,advSearchModifiedFrom,advSearchModifiedTo,
				advSearchCategories,advSearchFolderId,advSearchFolderRecursive,advSearchFolderIds);
			// Row layout for the search queries: element, document, folder link; the same mapping
			// repeats in each stage.
			if ( results != null && results.Count > 0 ) 
			{
				foreach ( IList elementRow in results ) 
				{
					//Make the search result object
					ElementData currentElementData = (ElementData)elementRow[0];
					DocumentData currentDocumentData = (DocumentData)elementRow[1];
					FolderDocumentData currentFolderDocumentData = (FolderDocumentData) elementRow[2];
					
					ElementSearchResult elementSearchResult = new ElementSearchResult();
					elementSearchResult.BpdAuthor = currentDocumentData.Author;
					elementSearchResult.BpdFilename = currentDocumentData.Filename;
					elementSearchResult.BpdGuid = currentDocumentData.Guid;
					elementSearchResult.BpdModifiedBy = currentDocumentData.ModifiedBy;
					elementSearchResult.BpdModifiedOn = currentDocumentData.ModifiedOn;
					elementSearchResult.BpdName = currentDocumentData.Name;
					elementSearchResult.BpdRevision = new Revision(currentDocumentData.RevisionString);
					elementSearchResult.BpdVersion = currentDocumentData.Version;
					elementSearchResult.ElementGuid = currentElementData.Guid;
					elementSearchResult.ElementName = currentElementData.Name;
					elementSearchResult.ElementType = currentElementData.Type;
					elementSearchResult.FolderId = currentFolderDocumentData.FolderData.FolderId;
					elementSearchResult.FolderFullName = currentFolderDocumentData.FolderData.FullName;
					elementSearchResult.Grants = currentFolderDocumentData.Grants;
					// IsReferenced is given the reference table of this stage: TDocumentElementRef
					// for current documents, with the restore and history stages passing their own
					// tables.
					elementSearchResult.IsReferenced = elementQuery.IsReferenced(typeof(TDocumentElementRef), currentDocumentData, elementSearchResult.ElementGuid);

					resultList.Add(elementSearchResult);
					maxResults--;
					// The counter drops after each add and the method returns once it falls below
					// zero, so one row more than the limit comes back. With a limit of 2, the
					// third row takes it to -1 and a list of three is returned.
					if (maxResults < 0)
					{
						DBAccess.Instance.CloseGlobalOperation();
						return resultList;
					}
				}
			}
			
			//If restore revisions should be checked.
			results = elementQuery.GetRestoreElementSearchResultQuery(documentId,searchText,referencingElementName,
				advSearchKeywords,advSearchAuthor,advSearchVersion,
				advFromRevision,advToRevision,advSearchModifiedFrom,advSearchModifiedTo,
				advSearchCategories,advSearchFolderId,advSearchFolderRecursive,advSearchFolderIds);
			// Restore-revision rows are appended after the current ones and draw on the same
			// remaining limit.
			if (results != null && results.Count > 0 ) 
			{
				foreach ( IList elementRow in results ) 
				{
					//Make the search result object
					ElementData currentElementData = (ElementData)elementRow[0];
					DocumentData currentDocumentData = (DocumentData)elementRow[1];
					FolderDocumentData currentFolderDocumentData = (FolderDocumentData) elementRow[2];

					ElementSearchResult elementSearchResult = new ElementSearchResult();
					elementSearchResult.BpdAuthor = currentDocumentData.Author;
					elementSearchResult.BpdFilename = currentDocumentData.Filename;
					elementSearchResult.BpdGuid = currentDocumentData.Guid;
					elementSearchResult.BpdModifiedBy = currentDocumentData.ModifiedBy;
					elementSearchResult.BpdModifiedOn = currentDocumentData.ModifiedOn;
					elementSearchResult.BpdName = currentDocumentData.Name;
					elementSearchResult.BpdRevision = new Revision(currentDocumentData.RevisionString);
					elementSearchResult.BpdVersion = currentDocumentData.Version;
					elementSearchResult.ElementGuid=currentElementData.Guid;
					elementSearchResult.ElementName=currentElementData.Name;
					elementSearchResult.ElementType=currentElementData.Type;
					elementSearchResult.FolderId = currentFolderDocumentData.FolderData.FolderId;
					elementSearchResult.FolderFullName = currentFolderDocumentData.FolderData.FullName;
					elementSearchResult.Grants = currentFolderDocumentData.Grants;
					// Same mapping as the current stage, with the restore reference table passed
					// to IsReferenced.
					elementSearchResult.IsReferenced = elementQuery.IsReferenced(typeof(TDocumentElementRefRe), currentDocumentData, elementSearchResult.ElementGuid);
					resultList.Add(elementSearchResult);
					maxResults--;
					if (maxResults < 0)
					{
						DBAccess.Instance.CloseGlobalOperation();
						return resultList;
					}
				}
			}

			// Check if search should run on history revictions.
			if (includeHistory)
			{
			
				// History documents are searched only when includeHistory is true, and their rows
				// come last.
				results = elementQuery.GetHistoryElementSearchResultQuery(documentId,searchText,referencingElementName,
					advSearchKeywords,advSearchAuthor,advSearchVersion,
					advFromRevision,advToRevision,advSearchModifiedFrom,advSearchModifiedTo,
					advSearchCategories,advSearchFolderId,advSearchFolderRecursive,advSearchFolderIds);
				if (results != null && results.Count > 0 ) 
				{
					foreach ( IList elementRow in results ) 
					{
						//Make the search result object
						ElementData currentElementData = (ElementData)elementRow[0];
						DocumentData currentDocumentData = (DocumentData)elementRow[1];
						FolderDocumentData currentFolderDocumentData = (FolderDocumentData) elementRow[2];
						ElementSearchResult elementSearchResult = new ElementSearchResult();
						elementSearchResult.BpdAuthor = currentDocumentData.Author;
						elementSearchResult.BpdFilename = currentDocumentData.Filename;
						elementSearchResult.BpdGuid = currentDocumentData.Guid;
						elementSearchResult.BpdModifiedBy = currentDocumentData.ModifiedBy;
						elementSearchResult.BpdModifiedOn = currentDocumentData.ModifiedOn;
						elementSearchResult.BpdName = currentDocumentData.Name;
						elementSearchResult.BpdRevision = new Revision(currentDocumentData.RevisionString);
						elementSearchResult.BpdVersion = currentDocumentData.Version;
						elementSearchResult.ElementGuid=currentElementData.Guid;
						elementSearchResult.ElementName=currentElementData.Name;
						elementSearchResult.ElementType=currentElementData.Type;
						elementSearchResult.FolderId = currentFolderDocumentData.FolderData.FolderId;
						elementSearchResult.FolderFullName = currentFolderDocumentData.FolderData.FullName;
						elementSearchResult.Grants = currentFolderDocumentData.Grants;
						// The history reference table is passed here.
						elementSearchResult.IsReferenced = elementQuery.IsReferenced(typeof(TDocumentElementRefHi), currentDocumentData, elementSearchResult.ElementGuid);
						resultList.Add(elementSearchResult);
						maxResults--;
						if (maxResults < 0)
						{
							DBAccess.Instance.CloseGlobalOperation();
							return resultList;
						}
					}
				}
			}
			}
			catch
			{
				// The operation is closed before the exception is rethrown with its original
				// stack.
				DBAccess.Instance.CloseGlobalOperation();
				throw;
			}
			// Reached when all stages ran without exceeding the limit.
			DBAccess.Instance.CloseGlobalOperation();
			return resultList;
		}


		#endregion
	}

}
