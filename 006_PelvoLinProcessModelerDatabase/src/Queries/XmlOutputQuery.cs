/*
 * Writes process-model data into the repository through the DBAccess singleton and reads single
 * attribute values back by a path of names. The save and insert methods each build one transport
 * object from their arguments and insert it. CopyXmlRelationQuery clones a document's elements,
 * attributes, hyperlinks and element references into a target document. It picks the plain, Re or
 * Hi transport classes from the target's Location and uses maps from source keys to new objects to
 * reconnect the links. GetRelatedDocumentAttributeValueQuery walks a chain of attribute names
 * downward from a root element using HQL queries.
 */
using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Transport;

namespace PelvoLin.ProcessModeler.Database.Queries
{
	/// <summary>
	/// XmlOutputQuery.
	/// </summary>
	public class XmlOutputQuery
	{
		/// <summary>
		/// Category.
		/// </summary>
		public enum Category
		{
			/// <summary>
			/// Cast to int and matched against the attribute Category column, so DiagramBPMN is 0
			/// and Unknown is 4.
			/// </summary>
			DiagramBPMN,
			ElementBPMN,
			User,
			System,
			Unknown
		}

		/// <summary>
		/// ValueType.
		/// </summary>
		public enum ValueType
		{
			/// <summary>
			/// Numbering starts at 1, and Unknown is set apart at 999.
			/// </summary>
			String = 1,
			Integer,
			Date,
			Boolean,
			Float,
			Currency,
			Unknown = 999
		}		

		/// <summary>
		/// SaveElementToDatabaseQuery.
		/// </summary>
		public TElement SaveElementToDatabaseQuery(DocumentData document,
            string name, string type, bool referencable, string guid)
		{			
			// Convert.ToInt32 stores the flag as 1 for true and 0 for false.
			TElement element = new TElement(document, name, type, Convert.ToInt32(referencable), guid);

			// The inserted object is returned so that callers can link attributes and references
			// to it.
			DBAccess.Instance.Insert(element);

			return element;
		}

		/// <summary>
		/// InsertDocumentElementReferenceQuery.
		/// </summary>
		public void InsertDocumentElementReferenceQuery(DocumentData document, ElementData element,
			string referencingGuid, string referencedDocumentGuid, string referencedDocumentRevision, string referencedGuid)
		{			
			TDocumentElementRef documentElementRef = new TDocumentElementRef(document, element,
				referencingGuid, referencedDocumentGuid, referencedDocumentRevision, referencedGuid);

			DBAccess.Instance.Insert(documentElementRef);
		}
       
		/// <summary>
		/// InsertAttributeToDatabaseQuery.
		/// </summary>
		public TAttribute InsertAttributeToDatabaseQuery(DocumentData document, ElementData elementReference, ElementData rootElement, TAttribute parentAttribute,
			int category, string attributeName, string attributeType, string attributeFormat, string valueGuid, int valueType, string valueString,
			bool specialValue, int valueInteger, DateTime valueDate, int valueBool, decimal valueFloat, int valueList)
		{			
			// valueInteger, valueFloat and valueList widen to nullable constructor parameters, so
			// they are never null here.
			TAttribute attribute = new TAttribute(document, elementReference, rootElement, parentAttribute, category, attributeName, attributeType, attributeFormat,
				valueGuid, valueType, valueString, valueInteger, valueDate, valueBool, valueFloat, valueList);

			DBAccess.Instance.Insert(attribute);

			attribute.ToString();

			return attribute;
		}

		/// <summary>
		/// InsertHyperlinkToDatabaseQuery.
		/// </summary>
		public void InsertHyperlinkToDatabaseQuery(AttributeData attribute, int category, string address, string description)
		{			
			THyperlink hyperlink = new THyperlink(attribute, category, address, description);

			DBAccess.Instance.Insert(hyperlink);
		}

		/// <summary>
		/// CopyXmlRelationQuery.
		/// </summary>
		public void CopyXmlRelationQuery(DocumentData sourceDocument, DocumentData targetDocument)
		{
			// guidMap maps a source element Guid to its new element. attributeMap maps a source
			// AttributeId to its new attribute. parentRelationMap maps a source AttributeId to the
			// source attribute when it has a parent, and to null otherwise.
			Hashtable       guidMap = new Hashtable();
			Hashtable       attributeMap = new Hashtable();
			Hashtable       parentRelationMap = new Hashtable();

			// copy element		
			foreach(ElementData sourceElement in sourceDocument.Elements)
			{
				ElementData targetElement;

				// Location User selects the plain T classes, Restore selects the Re classes, and
				// any other location selects the Hi classes. The same choice is repeated for
				// attributes, hyperlinks and references.
				if(targetDocument.Location == DocumentLocation.User)
				{
					targetElement = new TElement(targetDocument, sourceElement);
				}
				else if(targetDocument.Location == DocumentLocation.Restore)
				{
					targetElement = new TElementRe(targetDocument, sourceElement);
				}
				else
				{
					targetElement = new TElementHi(targetDocument, sourceElement);
				}

				DBAccess.Instance.Insert(targetElement);	
		
				// Hashtable.Add throws on a duplicate Guid, which ends the copy.
				guidMap.Add(sourceElement.Guid, targetElement);
			}

			// copy attribute
			foreach(AttributeData sourceAttribute in sourceDocument.Attributes)
			{
				try
				{					
					// The indexer yields null for a Guid that was not copied, and the new
					// attribute then has no element link.
					ElementData sourceElementReference = sourceAttribute.LnElementReference == null ? null : (ElementData) guidMap[sourceAttribute.LnElementReference.Guid];
					ElementData sourceRootElement = sourceAttribute.LnRootElement == null ? null : (ElementData) guidMap[sourceAttribute.LnRootElement.Guid];

					AttributeData targetAttribute;
					
					if(targetDocument.Location == DocumentLocation.User)
					{
						// The copy constructors leave LnParent null. Parents are linked in a later
						// pass, after every attribute exists, because a parent may be copied after
						// its child.
						targetAttribute = new TAttribute(targetDocument, sourceElementReference, sourceRootElement, sourceAttribute);
					}
					else if(targetDocument.Location == DocumentLocation.Restore)
					{
						targetAttribute = new TAttributeRe(targetDocument, sourceElementReference, sourceRootElement, sourceAttribute);
					}
					else
					{
						targetAttribute = new TAttributeHi(targetDocument, sourceElementReference, sourceRootElement, sourceAttribute);
					}

					DBAccess.Instance.Insert(targetAttribute);
				
					attributeMap.Add(sourceAttribute.AttributeId, targetAttribute);
					// Stores the source attribute itself, not its parent, so that the later pass
					// can read its LnParent.
					parentRelationMap.Add(sourceAttribute.AttributeId, sourceAttribute.LnParent == null ? null : sourceAttribute);
					
					foreach(HyperlinkData hyperlink in sourceAttribute.Hyperlinks)
					{												
						// Looks up the attribute inserted just above, which is the same object as
						// targetAttribute.
						AttributeData targetAttribute2 = (AttributeData) attributeMap[sourceAttribute.AttributeId];

						HyperlinkData targetHyperlink;
						
						if(targetDocument.Location == DocumentLocation.User)
						{
							targetHyperlink = new THyperlink(targetAttribute2, hyperlink);
						}
						else if(targetDocument.Location == DocumentLocation.Restore)
						{
							targetHyperlink = new THyperlinkRe(targetAttribute2, hyperlink);
						}
						else
						{
							targetHyperlink = new THyperlinkHi(targetAttribute2, hyperlink);
						}
						
						DBAccess.Instance.Insert(targetHyperlink);
					}		
				}
				catch(Exception e)
				{			
					// Rethrows as a plain Exception that carries only the original message, which
					// stops the copy.
					throw new Exception(e.Message);
				}
			}		

			foreach(int sourceAttributeId in parentRelationMap.Keys)
			{
				AttributeData sourceParent = (AttributeData) parentRelationMap[sourceAttributeId];

				if(sourceParent != null)
				{
					AttributeData targetAttribute = (AttributeData) attributeMap[sourceAttributeId];

					// Maps the source parent's AttributeId to its copy. If that parent was not
					// among the copied attributes, the indexer gives null.
					targetAttribute.LnParent = (AttributeData) attributeMap[sourceParent.LnParent.AttributeId];

					// The attribute was already inserted, so setting the parent link needs an
					// update.
					DBAccess.Instance.Update(targetAttribute);
				}
			}

			// copy refs
            foreach (DocumentElementRefData sourceRef in sourceDocument.ElementReferences)
			{								
				// Null when the reference's Guid matches no copied element.
				ElementData targetElement = (ElementData) guidMap[sourceRef.ReferenceGuid];
				
				DocumentElementRefData targetRef;

				if(targetDocument.Location == DocumentLocation.User)
				{
					targetRef = new TDocumentElementRef(targetDocument, targetElement, sourceRef);
				}
				else if(targetDocument.Location == DocumentLocation.Restore)
				{
					targetRef = new TDocumentElementRefRe(targetDocument, targetElement, sourceRef);
				}
				else
				{
					targetRef = new TDocumentElementRefHi(targetDocument, targetElement, sourceRef);
				}

				DBAccess.Instance.Insert(targetRef);
			}
        }

		/// <summary>
		/// GetRelatedDocumentAttributeValueQuery.
		/// </summary>
		public string GetRelatedDocumentAttributeValueQuery(int documentId,  string elementGuid, Category category, ArrayList names)
		{
			// Returns null for an Unknown category or an empty name list.
			if(category != Category.Unknown &&
				names.Count > 0)
			{
				ElementData element = null;

				if(elementGuid != null)
				{
					// Finds the root element by document id and Guid. The result is used only when
					// exactly one row matches.
					string elementHql = "from " + typeof(TElement) + " e where e.LnDocument = :doc and e.Guid = :guid";

					IDictionary elementParams = new Hashtable();

					elementParams.Add("doc", documentId);
					elementParams.Add("guid", elementGuid);

					IList result = DBAccess.Instance.ExecuteParametarizedQuery(elementHql, elementParams);
					
					// If no single element matches, element stays null and the search runs over
					// attributes that have no root element, just as it does for a null
					// elementGuid.
					if(result != null && result.Count == 1)
					{
						element = (ElementData) result[0];
					}
				}

				AttributeData parent = null;

				// Each name is looked up under the attribute found for the previous name. Example:
				// for names A and B with one match each, A becomes the parent, then B is found
				// under A and its ValueString is returned.
				for(int i=0; i<names.Count; ++i)
				{				
					string attributeHql = "from " + typeof(TAttribute) + " a where a.Category = :cat and a.Name = :name";
									
					attributeHql += " and a.LnRootElement";

					attributeHql += element == null ? " is null" : " = :element";

					attributeHql += " and a.LnParent";

					attributeHql += parent == null ? " is null" : " = :parent";

					IDictionary attributeParams = new Hashtable();

					attributeParams.Add("cat", (int) category);
					attributeParams.Add("name", names[i]);
					attributeParams.Add("element", element);
					attributeParams.Add("parent", parent);
					
					IList result = DBAccess.Instance.ExecuteParametarizedQuery(attributeHql, attributeParams);

					// When a level yields zero rows or several rows, parent is left unchanged, so
					// the next name is searched under the same parent. A miss on the last name
					// returns null.
					if(result != null && result.Count == 1)
					{
						if(i < names.Count - 1)
						{
							parent = (AttributeData) result[0];
						}
						else
						{
							return ((AttributeData) result[0]).ValueString;
						}
					}
				}
			}

			return null;
		}
	}
}
