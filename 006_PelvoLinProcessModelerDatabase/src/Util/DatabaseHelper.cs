/*
 * Holds static helpers for the database layer. GetCuttedString trims a string until its UTF-16
 * byte count fits a limit. HasDocumentChanged chooses a comparison from the document Type: binary
 * checksums for one range, package processes for another. CopyXmlRelationQuery copies elements,
 * attributes, hyperlinks, parent links and element references from a source document to a target.
 * For each object it picks the Current, Restore or history class according to the target's
 * Location. Parent links are set in a separate pass after every attribute exists.
 */
using System;
using System.Text;
using System.Collections;

using PelvoLin.ProcessModeler.Common.Logger;

using PelvoLin.ProcessModeler.Database.Transport;
using PelvoLin.ProcessModeler.Database.Configuration;

using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Database.Util
{
	public class DatabaseHelper
	{
	    /// <summary>
		/// Cuts the string so that its Unicode byte count
		/// does not exceed the given size.
		/// </summary>
		/// <param name="str">string which needs to be cutted</param>
		/// <param name="size">length of string to be cutted</param>
		public static string GetCuttedString( string str, int size )
		{
			try 
			{
				// First cuts to size characters, then drops characters until the UTF-16 byte count
				// fits; for "abcdef" and size 4 the steps give "abcd" (8 bytes), "abc" (6), then
				// "ab" (4), which is returned.
				if ( str.Length > size )
					str = str.Substring(0,size);

                int index = str.Length;
				while (Encoding.Unicode.GetByteCount(str) > size)
				{
					str = str.Substring(0, index);
					index--;
				}

                return str;
			}
			catch (Exception ex)
			{
				// A null str or a negative size below the string's length throws here; the
				// exception is logged and null is returned.
				PMLogger.Instance.Log( ex );
			}
			return null;
		}
        #region database queries

        ///<summary>
        /// Is the document data different from restore document
        ///</summary>
        public static bool HasDocumentChanged(DocumentData currentDocumentData, DocumentData restoreDocumentData)
        {
            // Type 1000 through 1999 inclusive compares checksums, 2000 compares package
            // processes, and any other type is reported as unchanged.
            if (currentDocumentData.Type >= 1000 && currentDocumentData.Type <= 1999)
            {
                return HasBinaryDocumentChanged(currentDocumentData, restoreDocumentData);
            }
            if (currentDocumentData.Type == 2000)
            {
                return HasPackageDocumentChanged(currentDocumentData, restoreDocumentData);
            }

            return false;
        }

        private static bool HasBinaryDocumentChanged(DocumentData currentDocumentData, DocumentData restoreDocumentData)
        {
            // Throws if either document has no DocumentBinaryData.
            return currentDocumentData.DocumentBinaryData.ContentChecksum != restoreDocumentData.DocumentBinaryData.ContentChecksum;
        }

		private static bool HasPackageDocumentChanged(DocumentData currentDocument, DocumentData restoreDocument)
		{
			// A missing list on either side or differing counts is treated as changed.
			if (currentDocument.PackageProcesses == null || restoreDocument.PackageProcesses == null || currentDocument.PackageProcesses.Count != restoreDocument.PackageProcesses.Count)
			{
				return true;
			}

			Hashtable htGuidProcesses = new Hashtable();
			foreach (PackageProcessData currentPackageProcessData in currentDocument.PackageProcesses)
			{
				// Indexed by ProcessGuid; a repeated Guid overwrites, keeping the last entry.
				htGuidProcesses[currentPackageProcessData.ProcessGuid] = currentPackageProcessData;
			}

			foreach (PackageProcessData restorePackageProcessData in restoreDocument.PackageProcesses)
			{
				PackageProcessData currentPPD = (PackageProcessData)htGuidProcesses[ restorePackageProcessData.ProcessGuid];
				// Every restore entry needs a current entry with the same Guid that
				// PackageProcessData.Equals accepts; current {A, B} against restore {A, C} returns
				// true at C.
				if (currentPPD == null || !currentPPD.Equals(restorePackageProcessData))
				{
					return true;
				}
			}

			return false;
		}

        /// <summary>
        /// Copies Relations from source to target.
        /// </summary>
        /// <param name="sourceDocument">The document to copy relations from</param>
        /// <param name="targetDocument">The document to copy relations to.</param>
        public static void CopyXmlRelationQuery(DocumentData sourceDocument, DocumentData targetDocument)
        {
            // Maps source element Guid to new element, source AttributeId to new attribute, and
            // source AttributeId to the source attribute itself when it has a parent (null
            // otherwise).
            Hashtable localElements = new Hashtable();
            Hashtable localAttributes = new Hashtable();
            Hashtable localAttributeParents = new Hashtable();

            foreach (ElementData sourceElement in sourceDocument.Elements)
            {
                ElementData localElement;
                // Location selects the class family; anything other than Current or Restore gets
                // the history classes.
                if (targetDocument.Location == DocumentLocation.Current)
                {
                    localElement = new TElement(targetDocument, sourceElement);
                }
                else if (targetDocument.Location == DocumentLocation.Restore)
                {
                    localElement = new TElementRe(targetDocument, sourceElement);
                }
                else
                {
                    localElement = new TElementHi(targetDocument, sourceElement);
                }

                DBAccess.Instance.Insert(localElement);
                // Add throws on a repeated Guid, after that element has already been inserted.
                localElements.Add(sourceElement.Guid, localElement);
            }

            foreach (AttributeData sourceAttribute in sourceDocument.Attributes)
            {
                try
                {

                    // Null when the reference is absent or its element was not copied above.
                    ElementData refElement = sourceAttribute.LnElementReference == null ? null : (ElementData)localElements[sourceAttribute.LnElementReference.Guid];
                    ElementData rootElement = sourceAttribute.LnRootElement == null ? null : (ElementData)localElements[sourceAttribute.LnRootElement.Guid];

                    AttributeData localAttribute;
                    if (targetDocument.Location == DocumentLocation.Current)
                    {
                        localAttribute = new TAttribute(targetDocument,
                                                        refElement,
                                                        rootElement,
                                                        sourceAttribute);
                    }
                    else if (targetDocument.Location == DocumentLocation.Restore)
                    {
                        localAttribute = new TAttributeRe(targetDocument,
                                                          refElement,
                                                          rootElement,
                                                          sourceAttribute );
                    }
                    else
                    {
                        localAttribute = new TAttributeHi(targetDocument,
                                                          refElement,
                                                          rootElement,
                                                          sourceAttribute);
                    }

                    DBAccess.Instance.Insert( localAttribute );
                    localAttributes.Add(sourceAttribute.AttributeId, localAttribute);
                    // Stores the source attribute, not its parent, so the pass below can read its
                    // LnParent.
                    localAttributeParents.Add(sourceAttribute.AttributeId, sourceAttribute.LnParent == null ? null : sourceAttribute);

                    foreach (Queries.HyperlinkData hyperlink in sourceAttribute.Hyperlinks)
                    {
                        // Looks up the attribute just registered, which is the same object as
                        // localAttribute.
                        AttributeData attribute = (AttributeData)localAttributes[sourceAttribute.AttributeId];
                        Queries.HyperlinkData hlink;
                        if (targetDocument.Location == DocumentLocation.Current)
                        {
                            hlink = new THyperlink(attribute, hyperlink);
                        }
                        else if (targetDocument.Location == DocumentLocation.Restore)
                        {
                            hlink = new THyperlinkRe(attribute, hyperlink);
                        }
                        else
                        {
                            hlink = new THyperlinkHi(attribute, hyperlink);
                        }
                        DBAccess.Instance.Insert( hlink );
                    }
                }
                catch( Exception e )
                {
                    // Callers receive a plain Exception carrying only the message; the caught
                    // exception is not attached as its inner exception.
                    throw new Exception( e.Message );
                }

            }

            // Runs after all attributes are inserted, so a parent listed after its child is still
            // found; a parent that was not copied leaves LnParent null.
            foreach (int attributeId in localAttributeParents.Keys)
            {
                AttributeData parent = (AttributeData)localAttributeParents[attributeId];
                if (parent != null)
                {
                    AttributeData local = (AttributeData)localAttributes[attributeId];
                    // The parent is found by the AttributeId of the stored source attribute's
                    // LnParent.
                    local.LnParent = (AttributeData)localAttributes[parent.LnParent.AttributeId];
                    DBAccess.Instance.Update(local);
                }
            }

            foreach (DocumentElementRefData  sourceRef in sourceDocument.ElementReferences)
            {
                // Looks up the element whose source Guid equals ReferenceGuid; null when no copied
                // element has it.
                ElementData refElement = (ElementData)localElements[sourceRef.ReferenceGuid];
                DocumentElementRefData localRef;
                if (targetDocument.Location == DocumentLocation.Current)
                {
                    localRef = new TDocumentElementRef( targetDocument, refElement, sourceRef );
                }
                else if (targetDocument.Location == DocumentLocation.Restore)
                {
                    localRef = new TDocumentElementRefRe( targetDocument, refElement, sourceRef );
                }
                else
                {
                    localRef = new TDocumentElementRefHi( targetDocument, refElement, sourceRef );
                }
                
                DBAccess.Instance.Insert( localRef );
            }
        }

        #endregion database queries
	}
}
