using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Collections;

using PelvoLin.ProcessModeler.Addin.Repository;
using PelvoLin.ProcessModeler.Addin.Repository.Transaction;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Addin.Repository.Explorer;
using PelvoLin.ProcessModeler.Addin.Repository.Util;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.Exception;

using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Common.Logger;

using PelvoLin.ProcessModeler.Database.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;

using Visio = Microsoft.Office.Interop.Visio;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
    /// <summary>
    /// RelatedDocumentHelper
    /// </summary>
    public class RelatedDocumentHelper
    {
        //-------------------------- CONSTANTS -------------------------------------

        /// <summary>
        /// File extension of the description file.
        /// </summary>
        public const string RELATEDDOC_DESC_FILEEXTENSTION = "_desc.txt";

        /// <summary>
        /// Directory postfix.
        /// </summary>
        public const string RELATEDDOC_DIRECTORY_POSTFIX = "_related";

        /// <summary>
        /// Hyperlink prefix used to manage related document. That is because to avoid deleting
        /// wrong hyperlinks.
        /// </summary>
        public const string RELATEDDOC_HYPERLINK_PREFIX = "RelatedDocHyperlink";

        //--------------------------- MEMBER VARIABLES -----------------------------

        /// <summary>
        /// The corresponding visio document.
        /// </summary>
        private readonly VisioDocument visioDocument;

        /// <summary>
        /// Related documents hash table. Key is GUID and value are related documents.
        /// </summary>
        private readonly Hashtable relatedDocuments = new Hashtable();

        /// <summary>
        /// Temporary related documents which will be added.
        /// It will be added to the hash table when the related documents are loaded.
        /// </summary>
        private static readonly Hashtable tempRelatedDocuments = new Hashtable();

        /// <summary>
        /// Constructor.
        /// </summary>
        public RelatedDocumentHelper(VisioDocument visioDocument)
        {
            this.visioDocument = visioDocument;
        }

        //--------------------------------- METHODS -----------------------------------

        /// <summary>
        /// Adds the related document.
        /// </summary>
        public void AddRelatedDocument(RelatedDocumentDO relatedDocumentDO)
        {
            // make sure that no duplicates will be added
            if (relatedDocuments.ContainsKey(relatedDocumentDO.GUID))
            {
                RemoveRelatedDocument(relatedDocumentDO.GUID);
            }

            relatedDocuments.Add(relatedDocumentDO.GUID, relatedDocumentDO);
        }

        /// <summary>
        /// Gets the related document by GUID.
        /// </summary>
        /// <returns>Related document corresponding the GUID, or 'null' if does not exist.</returns>
        public RelatedDocumentDO GetRelatedDocument(string guid)
        {
            return (RelatedDocumentDO)relatedDocuments[guid];
        }

        /// <summary>
        /// Gets all related documents.
        /// </summary>
        /// <returns>All related documents in the diagram.</returns>
        public ArrayList GetAllRelatedDocuments(BPMNDiagram bpmnDiagram)
        {
            ArrayList allRelatedDocuments = new ArrayList();

            // get the related documents attributes from diagram and all its elements
            Hashtable attributes = GetAllRelatedDocumentAttributesForWholeDiagram(bpmnDiagram);
            // Several attributes can point to the same GUID. Contains compares the returned
            // objects, so each document appears once. An unknown GUID adds a null entry once, so
            // callers skip nulls.
            foreach (string attribute in attributes.Values)
            {
                string guid = RelatedDocumentHelper.GetGUIDFromAttributeValue(attribute);
                // This returns null when the GUID was never loaded into the table.
                RelatedDocumentDO relatedDocumentDO = GetRelatedDocument(guid);

                // add to list if the related document was not loaded
                if (!allRelatedDocuments.Contains(relatedDocumentDO))
                {
                    allRelatedDocuments.Add(relatedDocumentDO);
                }
            }

            return allRelatedDocuments;
        }

        /// <summary>
        /// Gets the all related document attributes for whole diagram.
        /// </summary>
        public static Hashtable GetAllRelatedDocumentAttributesForWholeDiagram(BPMNDiagram bpmnDiagram)
        {
            Hashtable attributes = new Hashtable();

            GetAllRelatedDocumentAttributes(bpmnDiagram, ref attributes);
            foreach (BPMNElement bpmnElement in bpmnDiagram.ElementModel.Elements)
            {
                GetAllRelatedDocumentAttributes(bpmnElement, ref attributes);
            }

            return attributes;
        }

        /// <summary>
        /// Gets the all related document attributes in hashtable for element/diagram.
        /// </summary>
        /// <returns>string attributes.</returns>
        public static Hashtable GetAllRelatedDocumentAttributes(BPMNObject bpmnObject)
        {
            Hashtable attributes = new Hashtable();

            GetAllRelatedDocumentAttributes(bpmnObject, ref attributes);

            return attributes;
        }

        /// <summary>
        /// Gets all related document attributes for element or diagram.
        /// </summary>
        /// <param name="bpmnObject">Diagram or Element.</param>
        /// <param name="attributes">Attributes.</param>
        private static void GetAllRelatedDocumentAttributes(BPMNObject bpmnObject, ref Hashtable attributes)
        {
            // get the attributes of the element
            foreach (BPMNAttribute attribute in bpmnObject.GetAttributesCollection())
            {
                // Only string attributes whose value has the related-document form are collected.
                // The attribute object itself is the key, so two attributes with the same value
                // are both kept.
                if (attribute.TypeRefName == "String" &&
                    BPMNObject.IsRelatedDocument(attribute.GetStringAttributeValue()))
                {
                    // attribute is handled by the element
                    attributes.Add(attribute, attribute.GetStringAttributeValue());
                }
            }

            // get user defined attributes value of the element
            foreach (UserDefinedAttribute uda in bpmnObject.GetUserDefinedAttributesCollection())
            {
                // User-defined attributes can be nested, so this walks through all of their
                // children recursively.
                GetAllRelatedDocumentAttributes(uda, ref attributes);
            }
        }

        /// <summary>
        /// Gets all related document attributes for element or diagram.
        /// </summary>
        /// <param name="uda">User defined attribute.</param>
        /// <param name="attributes">Attributes.</param>
        private static void GetAllRelatedDocumentAttributes(UserDefinedAttribute uda, ref Hashtable attributes)
        {
            // user defined attribute has string value and value is not default, is_related_document
            if (uda.Type == "String" &&
                uda.ToString() != string.Empty && BPMNObject.IsRelatedDocument(uda.ToString()))
            {
                // uda is not handled by any element/diagram
                attributes.Add(uda, uda.ToString());
            }

            foreach (UserDefinedAttribute childUda in uda.GetChildsCollection())
            {
                GetAllRelatedDocumentAttributes(childUda, ref attributes);
            }
        }

        /// <summary>
        /// Loads the related document file from the repository and stores it in a temporary file.
        /// </summary>
        public void LoadRelatedDocumentFromRepository(BPMNElement bpmnElement)
        {
            Document document = new Document();
            // The document fetched for each attribute replaces any entry with the same GUID in the
            // table.
            foreach (DictionaryEntry objs in GetAllRelatedDocumentAttributes(bpmnElement))
            {
                string guid = RelatedDocumentHelper.GetGUIDFromAttributeValue(objs.Value.ToString());
                Revision revision = RelatedDocumentHelper.GetRevisionFromAttributeValue(objs.Value.ToString());

                // Null is returned when the repository has no such document, and that attribute is
                // then skipped.
                DocumentData documentData = document.GetDocumentData(
                    guid, revision, false);
                if (documentData != null)
                {
                    RelatedDocumentDO relatedDocumentDO = new RelatedDocumentDO();
                    relatedDocumentDO.GetTemporaryFileFromRepository(documentData);

                    UpdateRelatedDocument(relatedDocumentDO);
                }
            }
        }

        /// <summary>
        /// Updates the related document attributes value.
        /// </summary>
        /// <param name="bpmnDiagram">Diagram.</param>
        /// <param name="oldGuid">Old GUID.</param>
        /// <param name="newGuid">New GUID.</param>
        /// <param name="revision">Revision number.</param>
        public void UpdateRelatedDocumentAttributeValues(BPMNDiagram bpmnDiagram, string oldGuid, string newGuid, Revision revision)
        {
            // update values for diagram
            foreach (BPMNAttribute attribute in bpmnDiagram.GetAttributesCollection())
            {
                if (attribute.TypeRefName == "String" && 
                    BPMNObject.IsRelatedDocument(attribute.GetStringAttributeValue()) &&
                    RelatedDocumentHelper.GetGUIDFromAttributeValue(attribute.GetStringAttributeValue()) == oldGuid)
                {
                    // set attribute value again to update it
                    attribute.SetStringAttributeValue(GetAttributeValueFromGUID(newGuid, revision));
                }
            }

            foreach (UserDefinedAttribute uda in bpmnDiagram.GetUserDefinedAttributesCollection())
            {
                UpdateRelatedDocumentAttributeValues(uda, oldGuid, newGuid, revision);
            }

            // update values for elements 
            foreach (BPMNElement bpmnElement in bpmnDiagram.ElementModel.Elements)
            {
                foreach (BPMNAttribute attribute in bpmnElement.GetAttributesCollection())
                {
                    if (attribute.TypeRefName == "String" && 
                        BPMNObject.IsRelatedDocument(attribute.GetStringAttributeValue()) &&
                        RelatedDocumentHelper.GetGUIDFromAttributeValue(attribute.GetStringAttributeValue()) == oldGuid)
                    {
                        // set attribute value again to update it
                        attribute.SetStringAttributeValue(GetAttributeValueFromGUID(newGuid, revision));
                    }
                }

                foreach (UserDefinedAttribute uda in bpmnElement.GetUserDefinedAttributesCollection())
                {
                    UpdateRelatedDocumentAttributeValues(uda, oldGuid, newGuid, revision);
                }
            }
        }

        /// <summary>
        /// Updates the related document attributes for user defined attribute.
        /// </summary>
        private void UpdateRelatedDocumentAttributeValues(UserDefinedAttribute uda, string oldGuid, string newGuid, Revision revision)
        {
            // user defined attribute has string value and value is not default, is_related_document and equals to the source GUID
            if (uda.Type == "String" &&
                uda.ToString() != string.Empty && BPMNObject.IsRelatedDocument(uda.ToString()) &&
                RelatedDocumentHelper.GetGUIDFromAttributeValue(uda.ToString()) == oldGuid)
            {
                uda.ChangeValue(GetAttributeValueFromGUID(newGuid, revision));
            }

            foreach (UserDefinedAttribute childUda in uda.GetChildsCollection())
            {
                UpdateRelatedDocumentAttributeValues(childUda, oldGuid, newGuid, revision);
            }
        }

        /// <summary>
        /// Removes the related document.
        /// </summary>
        /// <param name="guid">GUID to be removed.</param>
        public void RemoveRelatedDocument(string guid)
        {
            try
            {
                // Hashtable.Remove ignores a key that is absent. A null key throws, and that is
                // only logged here.
                relatedDocuments.Remove(guid);
            }
            catch (Exception ex)
            {
                PMLogger.Instance.Log(ex);
            }
        }

        /// <summary>
        /// First removes existing then adds the related document.
        /// </summary>
        /// <param name="relatedDocumentDO">Related Document.</param>
        public void UpdateRelatedDocument(RelatedDocumentDO relatedDocumentDO)
        {
            RemoveRelatedDocument(relatedDocumentDO.GUID);
            AddRelatedDocument(relatedDocumentDO);
        }

        /// <summary>
        /// Gets the GUID from the attribute value.
        /// </summary>
        /// <param name="attributeValue">Attribute value.</param>
        /// <returns></returns>
        public static string GetGUIDFromAttributeValue(string attributeValue)
        {
            string guid = null;

            try
            {
                if (BPMNObject.IsRelatedDocument(attributeValue))
                {
                    guid = attributeValue.Replace("<RelatedDoc;", "");
                    guid = guid.Replace(">", "");
                    // Only a semicolon after the first character counts as the separator. Example:
                    // "<RelatedDoc;abc;1.2>" becomes "abc;1.2" and then "abc". A value with no
                    // revision, "<RelatedDoc;abc>", keeps the whole text "abc" as the GUID.
                    if (guid.IndexOf(";") > 0)
                    {
                        guid = guid.Substring(0, guid.IndexOf(";"));
                    }
                }
            }
            catch (Exception ex)
            {
                PMLogger.Instance.Log(ex);
            }

            return guid;
        }

        /// <summary>
        /// Gets the revision from the attribute value.
        /// </summary>
        /// <param name="attributeValue">Attribute value.</param>
        /// <returns></returns>
        public static Revision GetRevisionFromAttributeValue(string attributeValue)
        {
            Revision revision = null;

            try
            {
                if (BPMNObject.IsRelatedDocument(attributeValue))
                {
                    string revisionString = attributeValue.Replace("<RelatedDoc;", "");
                    revisionString = revisionString.Replace(">", "");
                    // A revision exists only when a semicolon follows the GUID.
                    // "<RelatedDoc;abc;1.2>" gives the text "1.2". "<RelatedDoc;abc>" leaves the
                    // revision null, and callers must handle that.
                    if (revisionString.IndexOf(";") > 0)
                    {
                        revisionString = revisionString.Substring(revisionString.IndexOf(";") + 1);
                        // If Revision rejects the text, the exception is logged below and null is
                        // returned. A malformed revision therefore looks the same as a missing
                        // one.
                        revision = new Revision(revisionString);
                    }
                }
            }
            catch (Exception ex)
            {
                PMLogger.Instance.Log(ex);
            }

            return revision;
        }

        /// <summary>
        /// Gets the attribute value of the guid.
        /// </summary>
        /// <param name="guid">GUID.</param>
        /// <returns></returns>
        public static string GetAttributeValueFromGUID(string guid)
        {
            return GetAttributeValueFromGUID(guid, null);
        }

        /// <summary>
        /// Gets the attribute value of the guid.
        /// </summary>
        /// <param name="guid">GUID.</param>
        /// <returns></returns>
        public static string GetAttributeValueFromGUID(string guid, Revision revision)
        {
            string attributeValue = null;

            if (guid == null)
            {
                return attributeValue;
            }

            // This builds the same format that GetGUIDFromAttributeValue and
            // GetRevisionFromAttributeValue parse. Example: guid "abc" with revision 1.2 gives
            // "<RelatedDoc;abc;1.2>", and a null revision gives "<RelatedDoc;abc>". If the format
            // changes here, both parsers must change too.
            attributeValue = "<RelatedDoc;" + guid;
            if (revision != null)
            {
                attributeValue += ";" + revision;
            }
            attributeValue += ">";

            return attributeValue;
        }

        /// <summary>
        /// Saves the related documents (used at save as).
        /// </summary>
        public void SaveRelatedDocumentsToLocal()
        {
            string path = visioDocument.Document.Path;
            // Any trailing backslash is trimmed before one is added, so exactly one separator
            // comes before the folder name. Example: "C:\\d\\" with diagram "p.vsd" gives
            // "C:\\d\\p_related".
            path = path.TrimEnd("\\".ToCharArray());
            path = path + "\\";
            path = path + Path.GetFileNameWithoutExtension(visioDocument.Document.FullName) + RELATEDDOC_DIRECTORY_POSTFIX;

            // True marks a regular save, so each document is switched to its new local file and
            // its attribute is rewritten.
            SaveRelatedDocumentsToLocal(path, true);
        }

        /// <summary>
        /// Saves the related documents to the specified directory.
        /// </summary>
        /// <param name="path">Directory.</param>
        /// <param name="isRegularSave">Flag indicating that this function is called for regular save (local or repository). It updates the filenames accordingly.</param>
        private void SaveRelatedDocumentsToLocal(string path, bool isRegularSave)
        {
            ArrayList allRelatedDocuments = GetAllRelatedDocuments(visioDocument.Diagram);
            // When there are no related documents, no folder is created.
            if (allRelatedDocuments.Count == 0)
            {
                return;
            }

            // for exception reasoning
            string problemFileNames = "";

            try
            {
                // make directory if not exist
                if (!Directory.Exists(path))
                {
                    try
                    {
                        Directory.CreateDirectory(path);
                    }
                    catch (Exception ex)
                    {
                        // If creating the folder fails, the user is told, and the loop still runs.
                        // Each copy then fails and is listed in the problem report.
                        PMLogger.Instance.ErrorLog(GetType(), ex.Message);
                        PMLogger.Instance.DebugLog(ex);

                        PMLogger.Instance.InfoLog(CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.error.relateddocument.createdir.title"));
                        MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.error.relateddocument.createdir").Replace("{0}", path),
                            CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.error.relateddocument.createdir.title"),
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }

                // store them one by one
                foreach (RelatedDocumentDO relatedDocumentDO in allRelatedDocuments)
                {
                    if (relatedDocumentDO != null)
                    {
                        // first store the document itself
                        string guidFilename = path.TrimEnd("\\".ToCharArray());
                        guidFilename = guidFilename + "\\";
                        // The "<GUID>_<filename>" naming must match the prefix search and the
                        // substring in LoadRelatedDocumentsInformation.
                        guidFilename = guidFilename + relatedDocumentDO.GUID + "_" + relatedDocumentDO.Filename;

                        // the file shall be saved, fetch it from repository
                        try
                        {
                            // A file that has not been fetched yet is first copied to a temporary
                            // file, either from its local file or from the repository.
                            if (relatedDocumentDO.TemporaryFilename == null)
                            {
                                if (relatedDocumentDO.LocalFilename != null)
                                {
                                    relatedDocumentDO.GetTemporaryFileFromLocal(); 
                                }
                                else
                                {
                                    relatedDocumentDO.GetTemporaryFileFromRepository(RepositoryDocument.Get(visioDocument.Document));
                                }
                            }

                            // store
                            if (File.Exists(guidFilename))
                            {
                                try
                                {
                                    File.Delete(guidFilename);
                                }
                                catch
                                {
                                    problemFileNames = problemFileNames + guidFilename + "\n";
                                }

                                // very problematic if can not delete, skip.
                                if (File.Exists(guidFilename))
                                {
                                    continue;
                                }
                            }

                            // store file
                            File.Copy(relatedDocumentDO.TemporaryFilename, guidFilename);

                            // then store its description
                            string descFilename = path + "\\" + Path.GetFileNameWithoutExtension(guidFilename) +
                                RELATEDDOC_DESC_FILEEXTENSTION;
                            try
                            {
                                if (File.Exists(descFilename))
                                {
                                    File.Delete(descFilename);
                                }
                            }
                            catch (Exception ex)
                            {
                                PMLogger.Instance.ErrorLog(GetType(), ex.Message);
                                PMLogger.Instance.DebugLog(ex);
                            }
                            try
                            {
                                // No description file is written for an empty description. Any old
                                // one was already deleted above, so the folder matches the
                                // document.
                                if (relatedDocumentDO.Description != null && relatedDocumentDO.Description != "")
                                {
                                    FileInfo fi = new FileInfo(descFilename);
                                    StreamWriter sw = fi.CreateText();
                                    sw.Write(relatedDocumentDO.Description);
                                    sw.Close();
                                }
                            }
                            catch (Exception ex)
                            {
                                PMLogger.Instance.ErrorLog(GetType(), ex.Message);
                                PMLogger.Instance.DebugLog(ex);
                            }

                            // only update for regular save
                            if (isRegularSave)
                            {
                                // update related document and attributes and clear temporary file
                                relatedDocumentDO.LocalFilename = guidFilename;
                                // Clearing the temporary file makes later reads use the new local
                                // copy.
                                relatedDocumentDO.TemporaryFilename = null;
                                UpdateRelatedDocument(relatedDocumentDO);
                                // The GUID stays the same. Only the revision part of each
                                // referencing attribute is rewritten.
                                UpdateRelatedDocumentAttributeValues(visioDocument.Diagram,
                                    relatedDocumentDO.GUID, relatedDocumentDO.GUID, relatedDocumentDO.Revision);
                            }
                        }
                        catch (Exception ex)
                        {
                            problemFileNames = problemFileNames + guidFilename + "\n";
                            
                            PMLogger.Instance.ErrorLog(GetType(), ex.Message);
                            PMLogger.Instance.DebugLog(ex);

                            // shall continue
                            PMLogger.Instance.InfoLog(problemFileNames);
                        }
                    }
                }

                if (problemFileNames.Length > 0)
                {
                    MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.error.relateddocument.writefile") + "\n\n" + problemFileNames,
                        CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.error.relateddocument.writefile.title"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex) // never shall reach here
            {
                PMLogger.Instance.ErrorLog(GetType(), ex.Message);
                PMLogger.Instance.DebugLog(ex);

                ExceptionUtil.Instance.ShowException(ex);
            }
        }

        /// <summary>
        /// Saves the related documents due to saveas web.
        /// </summary>
        public void SaveRelatedDocumentsDueToSaveAsWeb(string path)
        {
            ArrayList allRelatedDocuments = GetAllRelatedDocuments(visioDocument.Diagram);
            if (allRelatedDocuments.Count == 0)
            {
                return;
            }

            try
            {
                // make directory if not exist
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // store them one by one
                foreach (RelatedDocumentDO relatedDocumentDO in allRelatedDocuments)
                {
                    if (relatedDocumentDO != null)
                    {
                        // For the web export, each document goes in its own GUID subfolder under
                        // its original filename. AddTemporaryRelatedDocumentsHyperlinks builds
                        // links to that same layout.
                        string guidPath = path.TrimEnd("\\".ToCharArray());
                        guidPath = guidPath + "\\";
                        guidPath = guidPath + relatedDocumentDO.GUID;

                        if (!Directory.Exists(guidPath))
                        {
                            Directory.CreateDirectory(guidPath);
                        }

                        string guidFilename = guidPath.TrimEnd("\\".ToCharArray());
                        guidFilename = guidFilename + "\\";
                        guidFilename = guidFilename + relatedDocumentDO.Filename;

                        // the file shall be saved, fetch it from repository
                        if (relatedDocumentDO.TemporaryFilename == null)
                        {
                            if (relatedDocumentDO.LocalFilename != null)
                            {
                                relatedDocumentDO.GetTemporaryFileFromLocal();
                            }
                            else
                            {
                                relatedDocumentDO.GetTemporaryFileFromRepository(RepositoryDocument.Get(visioDocument.Document));
                            }
                        }

                        // store
                        if (File.Exists(guidFilename))
                        {
                            File.Delete(guidFilename);

                            // very problematic if can not delete, skip.
                            if (File.Exists(guidFilename))
                            {
                                continue;
                            }
                        }

                        // store file
                        File.Copy(relatedDocumentDO.TemporaryFilename, guidFilename);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure here ends the whole export loop, and it is only logged. Documents
                // not copied yet are left out.
                PMLogger.Instance.ErrorLog(GetType(), ex.Message);
                PMLogger.Instance.DebugLog(ex);
            }
        }

        /// <summary>
        /// Adds the temporary related documents HYPERLINKS (used at save as web).
        /// </summary>
        public void AddTemporaryRelatedDocumentsHyperlinks(string path)
        {
            Hashtable attributes = GetAllRelatedDocumentAttributesForWholeDiagram(visioDocument.Diagram);

            // The numbering continues across all attributes and shapes, so every hyperlink name is
            // unique.
            int hyperlinkNo = 1;
            foreach (DictionaryEntry entry in attributes)
            {
                string guid = RelatedDocumentHelper.GetGUIDFromAttributeValue(entry.Value.ToString());
                RelatedDocumentDO relatedDocumentDO = GetRelatedDocument(guid);

                BPMNElement bpmnElement = null;
                string attributeName = string.Empty;

                // Only attributes whose holder is an element get links, because shapes exist only
                // for elements. Attributes of the diagram itself are skipped.
                if (entry.Key is UserDefinedAttribute &&
                    ((UserDefinedAttribute)entry.Key).AttributeHolder is BPMNElement)
                {
                    bpmnElement = (BPMNElement)((UserDefinedAttribute)entry.Key).AttributeHolder;
                    attributeName = ((UserDefinedAttribute)entry.Key).Name;
                }
                else if (entry.Key is BPMNAttribute &&
                         ((BPMNAttribute)entry.Key).AttributeHandler is BPMNElement)
                {
                    bpmnElement = (BPMNElement)((BPMNAttribute)entry.Key).AttributeHandler;
                    attributeName = ((BPMNAttribute)entry.Key).Name;
                }
                else if (entry.Key is SystemDefinedAttribute &&
                         ((SystemDefinedAttribute)entry.Key).AttributeHolder is BPMNElement)
                {
                    bpmnElement = (BPMNElement)((SystemDefinedAttribute)entry.Key).AttributeHolder;
                    attributeName = ((SystemDefinedAttribute)entry.Key).Name;
                }

                // save only if user defined attribute
                if (bpmnElement != null && relatedDocumentDO != null)
                {
                    foreach (Visio.Shape shape in bpmnElement.Shapes)
                    {
                        Visio.Hyperlink hyperlink = shape.Hyperlinks.Add();
                        string linkPath;
                        // Visio 2007 and later get an absolute path under the export folder. Older
                        // versions get a path relative to it.
                        if (VisioApplication.IsVisio2007OrHigher())
                        {
                            linkPath = path.TrimEnd("\\".ToCharArray()) + "\\" +
                                relatedDocumentDO.GUID.TrimEnd("\\".ToCharArray()) + "\\" + relatedDocumentDO.Filename;
                        }
                        else
                        {
                            linkPath = relatedDocumentDO.GUID.TrimEnd("\\".ToCharArray()) + "\\" + relatedDocumentDO.Filename;
                        }
                        hyperlink.Address = linkPath;

                        // update export templates according to this name. do not change
                        hyperlink.Name = RELATEDDOC_HYPERLINK_PREFIX + hyperlinkNo++;
                        hyperlink.Description = attributeName + " : " + relatedDocumentDO.Filename;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the temporary related documents HYPERLINKS (used at save as web).
        /// </summary>
        public void RemoveTemporaryRelatedDocumentsHyperlinks()
        {
            Hashtable attributes = RelatedDocumentHelper.GetAllRelatedDocumentAttributesForWholeDiagram(visioDocument.Diagram);

            foreach (DictionaryEntry entry in attributes)
            {
                BPMNElement bpmnElement = null;
                if (entry.Key is UserDefinedAttribute &&
                    ((UserDefinedAttribute)entry.Key).AttributeHolder is BPMNElement)
                {
                    bpmnElement = (BPMNElement)((UserDefinedAttribute)entry.Key).AttributeHolder;
                }
                else if (entry.Key is BPMNAttribute &&
                         ((BPMNAttribute)entry.Key).AttributeHandler is BPMNElement)
                {
                    bpmnElement = (BPMNElement)((BPMNAttribute)entry.Key).AttributeHandler;
                }
                else if (entry.Key is SystemDefinedAttribute &&
                         ((SystemDefinedAttribute)entry.Key).AttributeHolder is BPMNElement)
                {
                    bpmnElement = (BPMNElement)((SystemDefinedAttribute)entry.Key).AttributeHolder;
                }

                // remove the hyperlink
                if (bpmnElement != null)
                {
                    // Deleting is done after the loop so the Hyperlinks collection is not changed
                    // while it is being enumerated.
                    ArrayList hyperlinksToBeRemoved = new ArrayList();
                    foreach (Visio.Shape shape in bpmnElement.Shapes)
                    {
                        foreach (Visio.Hyperlink hyperlink in shape.Hyperlinks)
                        {
                            // Only links carrying the prefix are removed, so hyperlinks the user
                            // added to the same shapes stay.
                            if (hyperlink.Name.StartsWith(RELATEDDOC_HYPERLINK_PREFIX))
                            {
                                hyperlinksToBeRemoved.Add(hyperlink);
                            }
                        }
                    }
                    foreach (Visio.Hyperlink hyperlinkToBeRemoved in hyperlinksToBeRemoved)
                    {
                        hyperlinkToBeRemoved.Delete();
                    }
                }
            }
        }

        /// <summary>
        /// Saves the all related documents to repository using asynchronous import result form.
        /// </summary>
        public void SaveRelatedDocumentsToRepository(bool newRevision, FolderData folderData)
        {
            // The background overload starts with NewRevisionAll, so no dialog is shown when an
            // existing document changed, and a new revision is saved instead.
            Actions action = Actions.NewRevisionAll;

            SaveRelatedDocumentsToRepository(newRevision, folderData, ref action, null, null, true);
        }

        /// <summary>
        /// Saves the related documents to repository.
        /// </summary>
        public void SaveRelatedDocumentsToRepository(bool newRevision, FolderData folderData, ref Actions action,
            ListedImportForm listedImportForm, ImportResultForm importResultForm, bool startInBackground)
        {
            Document tempRepositoryDocument = new Document();

            string author = visioDocument.Diagram.GetAttributeByName("Author").ToString();
            string version = visioDocument.Diagram.GetAttributeByName("Version").ToString();

            foreach (RelatedDocumentDO relatedDocument in GetAllRelatedDocuments(visioDocument.Diagram))
            {
		if (relatedDocument != null)
		{
			// The GUID is kept before preparing, because preparing may assign a new GUID. The
			// attributes still holding the old GUID are then pointed at the new one.
			String oldrelguid = relatedDocument.GUID;
			FolderDocumentData folderDocumentData = PrepareFolderDocumentData(relatedDocument, tempRepositoryDocument,
				author, version, folderData, ref action, listedImportForm, importResultForm);

			if (folderDocumentData != null)
			{
				// Creates a Transaction for saving the file.
				SaveFileTransaction transaction = new SaveFileTransaction(folderDocumentData, newRevision);

				PMLogger.Instance.DebugLog("reldoc.update->id:" + folderDocumentData.DocumentData.DocumentId );

				// A background transaction may still be running when the attributes below are
				// already rewritten.
				if (startInBackground)
				{
					// save it on different thread to make it faster
					TransactionManager.Instance.StartNewTransaction(transaction);
				}
				else
				{
					// synchronous and simulation reasons
					transaction.StartTransactionSynchronous();
				}

				// update repository information
				relatedDocument.LocalFilename = null;
				relatedDocument.TemporaryFilename = null;
				UpdateRelatedDocument(relatedDocument);
				UpdateRelatedDocumentAttributeValues(visioDocument.Diagram,
					oldrelguid, relatedDocument.GUID, relatedDocument.Revision);

				// update the status of the import forms
				if (listedImportForm != null)
				{
					listedImportForm.SetImportStatus(true,
						Path.GetFileName(relatedDocument.Filename), string.Empty);
				}
				if (importResultForm != null)
				{
					importResultForm.SetImportStatus(true,
						Path.GetFileName(relatedDocument.Filename), string.Empty);
				}
			}
		}
            }
        }

        /// <summary>
        /// Prepares the FolderDocumentData.
        /// </summary>
        /// <param name="relatedDoc">The RelatedDocument to create the FolderDocumentData from.</param>
        /// <param name="document">The Document that contains a method to find a document by its Guid (to see if a specific version of a document already exists).</param>
        /// <param name="author">The author to store with the file. Will be overwritten if the document already exists.</param>
        /// <param name="version">The version to store with the file. Will be overwritten if the document already exists.</param>
        /// <param name="folderData">The destination folder.</param>
        /// <param name="action">The preferred action.</param>
        /// <param name="listedImportForm">The form containing the list of imported files.</param>
        /// <param name="importResultForm">The form containing the list of import results.</param>
        /// <returns>Returns null if the file should not be saved, a FolderDocumentData otherwise.</returns>
        private static FolderDocumentData PrepareFolderDocumentData(RelatedDocumentDO relatedDoc, Document document,
                                                       string author, string version, FolderData folderData,
                                                       ref Actions action, ListedImportForm listedImportForm,
                                                       ImportResultForm importResultForm)
        {
            FolderDocumentData fdd = null;
            DocumentData doc = null;
            doc = DocumentData.CreateEmptyDocumentData();
            doc.DocumentBinaryData = DocumentBinaryData.CreateDocumentBinaryData(null, null, null, null);
            // The icon is taken from the temporary file, which may still be null here because the
            // local file is only fetched further down.
            int documentIconIndex = new DocumentIcon().GetOrMakeIconId(relatedDoc.TemporaryFilename, relatedDoc.DocumentType);

            // check if the document compressed with the specified Guid and revision exists in the repository
            DocumentData existingDoc = document.GetBranchHeadDocumentDataByGuidAndRevision(relatedDoc.GUID, relatedDoc.Revision);
            if (existingDoc != null)
            {
                doc.DocumentId = existingDoc.DocumentId;
                doc.Type = existingDoc.Type;
                doc.Guid = existingDoc.Guid;

                // add the existing binary data id for the new document,
                // the actually file wont be imported but resolved in the SaveTransaction
                if (existingDoc.DocumentBinaryData != null)
                {
                    ((DocumentBinaryXmlData)doc.DocumentBinaryData).DocumentBinaryId =
                        ((DocumentBinaryXmlData)existingDoc.DocumentBinaryData).DocumentBinaryId;
                }
            }

            if (relatedDoc.LocalFilename != null && relatedDoc.TemporaryFilename == null)
            {
                relatedDoc.GetTemporaryFileFromLocal();
            }

            byte[] buffer = null;
            if (relatedDoc.TemporaryFilename != null)
            {
                // Fresh file content takes precedence. Without it, the stored content is reused,
                // and without both, buffer stays null.
                buffer = VisioDocumentHelper.ReadFileToByteArray(relatedDoc.TemporaryFilename);
            }
            else if (existingDoc != null && existingDoc.DocumentBinaryData != null)
            {
                buffer = existingDoc.DocumentBinaryData.Content;
            }

            bool documentUpdated = false;
            if (existingDoc != null)
            {
                // determine if this is actually a new document, because the Filename changed.
                // also a version check shall be done because .doc file SHA1 actually changes
                documentUpdated = (relatedDoc.TemporaryFilename != null && 
                    relatedDoc.SHA1Checksum != ((DocumentBinaryXmlData) existingDoc.DocumentBinaryData).ContentChecksum);
                // check if any other values are changed too.
                documentUpdated = documentUpdated ||
                    !StringHelper.IsEqual(relatedDoc.Description, existingDoc.Description);
            }

            bool documentIsNew = false;
            if (existingDoc == null)
            {
                // if document does not exist in repository, create a new one
                documentIsNew = true;
            }
            else
            {
                relatedDoc.Revision = (Revision)existingDoc.Revision.Clone();

                // if current user does not have an exclusive lock or there is an exclusive lock by another user 
                // to the document, create a new document
                if (documentUpdated && (existingDoc.CheckedOutByAnotherUser || action == Actions.NewDocumentAll))
                {
                    documentIsNew = true;
                }
                // same document, is it checked-out? 
                else if (documentUpdated || existingDoc.CheckedOut)
                {
                    // The dialog appears only while no choice for all documents has been made.
                    // NewRevisionAll, NewDocumentAll and CancelAll are stored in the ref action
                    // for the later documents.
                    if (action == Actions.Ask)
                    {
                        ArrayList existingDocuments = document.GetHeadDocumentDatasByGuid(relatedDoc.GUID);

                        // query repository to see what will be done
                        RepositoryImportForm form = new RepositoryImportForm();
                        form.Init(existingDocuments, folderData.FolderId, true);
                        form.ShowDialog();

                        if (form.Action == Actions.NewRevisionAll)
                        {
                            // store this info for all the other actions
                            action = Actions.NewRevisionAll;
                        }
                        else if (form.Action == Actions.NewDocument || form.Action == Actions.NewDocumentAll)
                        {
                            documentIsNew = true;
                            if (form.Action == Actions.NewDocumentAll)
                            {
                                // store this info for all the other actions
                                action = Actions.NewDocumentAll;
                            }
                        }
                        else if (form.Action == Actions.CancelAll)
                        {
                            // store this info for all the other actions
                            action = Actions.CancelAll;
                            // CancelAll stops only this document. The caller's loop still calls
                            // again for the later documents, and with action CancelAll their
                            // dialog no longer appears.
                            return null;
                        }
                        else if (form.Action == Actions.Cancel)
                        {
                            // update the status of the import forms
                            if (listedImportForm != null)
                            {
                                listedImportForm.SetImportStatus(false,
                                    Path.GetFileName(relatedDoc.Filename), CoreResourceHelper.Instance.GetStringValue("pmr.import.file.canceledbyuser"));
                            }
                            if (importResultForm != null)
                            {
                                importResultForm.SetImportStatus(false,
                                    Path.GetFileName(relatedDoc.Filename), CoreResourceHelper.Instance.GetStringValue("pmr.import.file.canceledbyuser"));
                            }

                            return null;
                        }

                        form.Hide();
                    }
                }
            }

            if (documentIsNew)
            {
                // create new guid
                if (StringHelper.IsEmptyOrVoid(relatedDoc.GUID))
                {
                    relatedDoc.NewGUID();
                }

                // set fresh new revision
                relatedDoc.Revision = new Revision();

                doc.Name = Path.GetFileNameWithoutExtension(relatedDoc.Filename);
                doc.Filename = relatedDoc.Filename;
                doc.Type = relatedDoc.DocumentType;
                doc.Guid = relatedDoc.GUID;
                doc.Author = author;
                doc.Version = version;
                doc.RevisionString = relatedDoc.Revision.ToString();
                doc.Description = relatedDoc.Description;
                doc.Keywords = string.Empty;
                doc.LnIcon = new DocumentIcon().GetIconData(documentIconIndex);
                doc.DocumentBinaryData.Content = buffer;
                fdd = FolderDocumentData.CreateEmptyFolderDocumentData();
                fdd.DocumentData = doc;
                fdd.FolderData = folderData;
            }
            else if (documentUpdated || existingDoc.CheckedOutByCurrentUserOrBackground)
            {
                // The new revision is one higher than the stored one. The related document and the
                // record share this same Revision object.
                relatedDoc.Revision = (Revision) existingDoc.Revision.Clone();
                relatedDoc.Revision.Increment();

                doc.Name = Path.GetFileNameWithoutExtension(relatedDoc.Filename);
                doc.Filename = relatedDoc.Filename;
                doc.Author = author;
                doc.Version = version;
                doc.Description = relatedDoc.Description;
                doc.Keywords = string.Empty;
                doc.Revision = relatedDoc.Revision;
                doc.LnIcon = new DocumentIcon().GetIconData(documentIconIndex);
                doc.DocumentBinaryData.Content = buffer;

                fdd = FolderDocumentData.CreateEmptyFolderDocumentData();
                fdd.DocumentData = doc;
            }
            else
            {
                // When nothing changed and it is not checked out by the current user, null means
                // that nothing is saved.
                return null;
            }

            return fdd;
        }

        /// <summary>
        /// Loads the related documents information from local file or COSE repository.
        /// </summary>
        public void LoadRelatedDocumentsInformation(bool silent)
        {
            try
            {
                // RepositoryDocument.Get is called twice, once for the document and once for its
                // file path.
                LoadRelatedDocumentsInformation(visioDocument.Diagram, RepositoryDocument.Get(visioDocument.Document),
                    RepositoryDocument.Get(visioDocument.Document).Document.FullName, visioDocument.IsOpenedAsCopy);
            }
            catch (Exception ex)
            {
                PMLogger.Instance.ErrorLog(GetType(), ex.Message);
                PMLogger.Instance.DebugLog(ex);

                // With silent set, load errors are only logged, and the user sees no message.
                if (!silent)
                {
                    ExceptionUtil.Instance.ShowException(ex);
                }
            }
        }

        /// <summary>
        /// Loads the related documents information from local file or COSE repository.
        /// </summary>
        /// <param name="bpmnDiagram">Diagram.</param>
        /// <param name="repositoryDocument">Repository document.</param>
        /// <param name="file">Document name.</param>
        /// <param name="isDiagramOpenedAsCopy">Flag that indicates the diagram is opened as copy.</param>
        public void LoadRelatedDocumentsInformation(BPMNDiagram bpmnDiagram, RepositoryDocument repositoryDocument, string file, bool isDiagramOpenedAsCopy)
        {
            Hashtable allAttributes = GetAllRelatedDocumentAttributesForWholeDiagram(bpmnDiagram);

            // return if no related document stuff.
            if (allAttributes == null || allAttributes.Count == 0)
            {
                return;
            }

            // for exception reasoning
            string problemFileNames = "";

            // find physical related documents path
            string path = null;
            // The local "_related" folder is used only when the diagram was opened neither from
            // the repository nor as a copy. If that folder is missing, loading stops here before
            // any attribute is processed.
            if (!isDiagramOpenedAsCopy && repositoryDocument.FolderDocumentData == null) // not opened via COSE and not opened as copy
            {
                path = Directory.GetParent(file).FullName;
                path = path.TrimEnd("\\".ToCharArray());
                path = path + "\\";
                path = path + Path.GetFileNameWithoutExtension(file) + RELATEDDOC_DIRECTORY_POSTFIX;

                if (!Directory.Exists(path))
                {
                    PMLogger.Instance.ErrorLog(CoreResourceHelper.Instance.GetStringValue(
                        "pm.attributeexplorer.error.relateddocument.readdir").Replace("{0}", path));
                    throw new RepositoryException(CoreResourceHelper.Instance.GetStringValue(
                        "pm.attributeexplorer.error.relateddocument.readdir").Replace("{0}", path),
                        CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.error.relateddocument.readdir.title"));
                }
            }

            // go trough all found attributes
            foreach (DictionaryEntry entry in allAttributes)
            {
                string guid = RelatedDocumentHelper.GetGUIDFromAttributeValue(entry.Value.ToString());
                Revision revision = RelatedDocumentHelper.GetRevisionFromAttributeValue(entry.Value.ToString());

                RelatedDocumentDO relatedDocumentDO = new RelatedDocumentDO();
                relatedDocumentDO.GUID = guid;
                if (revision != null)
                {
                    relatedDocumentDO.Revision = revision;
                }
                else if (repositoryDocument.FolderDocumentData != null)
                {
                    // no information stored in the diagram so get the revision number for the latest version of 
                    // the diagram
                    string outputValue = new XmlOutputHelper().GetRelatedDocumentAttributeValue(
                        repositoryDocument.DocumentData.DocumentId, entry.Key);
                    revision = RelatedDocumentHelper.GetRevisionFromAttributeValue(outputValue);
                    if (revision == null)
                    {
                        // this shall never happen
                        revision = new Revision();
                    }
                    relatedDocumentDO.Revision = revision;
                }

                // we got a new file, get the info
                if (isDiagramOpenedAsCopy)
                {
                    // For a diagram opened as a copy, the document object built above, with its
                    // revision, is replaced by the one queued through AddTempRelatedDocument. If
                    // none was queued for this GUID, relatedDocumentDO is null at the next line.
                    // The queued entry is removed once it has been taken.
                    relatedDocumentDO = GetTempRelatedDocument(guid);
                    // Setting LocalFilename to empty rather than null keeps later saves on the
                    // local-file path instead of fetching from the repository.
                    relatedDocumentDO.LocalFilename = string.Empty;
                    AddRelatedDocument(relatedDocumentDO);
                    RemoveTempRelatedDocument(guid);
                }
                // get related document information from local path
                else if (repositoryDocument.FolderDocumentData == null)
                {
                    DirectoryInfo di = new DirectoryInfo(path);
                    // The wildcard matches the document file and its "_desc.txt" description,
                    // because both start with the GUID. Any other file whose name begins with the
                    // same GUID would also match.
                    FileInfo[] fis = di.GetFiles(guid + "*");

                    if (fis.Length == 0)
                    {
                        // Missing files are collected so that one exception can report all of them
                        // after every attribute has been processed.
                        problemFileNames = problemFileNames + guid + "_*\n";
                    }
                    else // there's either a file or a file with description file
                    {
                        string localFilename = null;
                        string descriptionFilename = null;

                        if (fis.Length == 1)
                        {
                            localFilename = fis[0].FullName;
                        }

                        else if (fis.Length > 1)
                        {
                            // Of the two matches, the one ending in the description extension is
                            // the description. Only the first two matches are examined.
                            if (fis[0].FullName.EndsWith(RELATEDDOC_DESC_FILEEXTENSTION) &&
                                !fis[1].FullName.EndsWith(RELATEDDOC_DESC_FILEEXTENSTION))
                            {
                                localFilename = fis[1].FullName;
                                descriptionFilename = fis[0].FullName;
                            }
                            else if (fis[1].FullName.EndsWith(RELATEDDOC_DESC_FILEEXTENSTION) &&
                                !fis[0].FullName.EndsWith(RELATEDDOC_DESC_FILEEXTENSTION))
                            {
                                localFilename = fis[0].FullName;
                                descriptionFilename = fis[1].FullName;
                            }
                            else if (fis[1].FullName.EndsWith(RELATEDDOC_DESC_FILEEXTENSTION) &&
                                fis[0].FullName.EndsWith(RELATEDDOC_DESC_FILEEXTENSTION))
                            {
                                // which one is file, which one is description?
                                // the file length shall be longer
                                bool fi0IsFile = fis[0].FullName.Length > fis[1].FullName.Length;
                                localFilename = fi0IsFile ? fis[1].FullName : fis[0].FullName;
                                descriptionFilename = fi0IsFile ? fis[0].FullName : fis[1].FullName;
                            }
                            else
                            {
                                localFilename = fis[0].FullName;
                            }
                        }

                        // GUID was 37 chars. cut file name after it.
                        string filename = Path.GetFileName(localFilename);
                        // The stored file is named "<GUID>_<filename>", as
                        // SaveRelatedDocumentsToLocal writes it. Skipping guid.Length plus one
                        // character for the underscore recovers the original filename. For guid
                        // "abc" and file "abc_plan.doc", the result is "plan.doc".
                        filename = filename.Substring(guid.Length + 1);

                        relatedDocumentDO.DocumentType = GetDocumentTypeByFilename(filename);
                        relatedDocumentDO.Filename = filename;
                        relatedDocumentDO.LocalFilename = localFilename;
                        relatedDocumentDO.SHA1Checksum = GetSHA1CheckSum(relatedDocumentDO.LocalFilename);

                        // load description if exists
                        if (descriptionFilename != null && File.Exists(descriptionFilename))
                        {
                            try
                            {
                                TextReader tr = new StreamReader(descriptionFilename);
                                relatedDocumentDO.Description = tr.ReadToEnd();
                                tr.Close();
                            }
                            catch (Exception ex)
                            {
                                PMLogger.Instance.ErrorLog(GetType(), ex.Message);
                                PMLogger.Instance.DebugLog(ex);
                            }
                        }

                        AddRelatedDocument(relatedDocumentDO);
                    }
                }
                // get related document information from COSE repository.
                else
                {
                    Document document = new Document();
                    DocumentData documentData = document.GetDocumentDataByGuidAndRevision(
                        relatedDocumentDO.GUID, relatedDocumentDO.Revision, true);

                    // A document the repository does not return is skipped without any report.
                    // That is unlike the local case, which collects problem names.
                    if (documentData != null)
                    {
                        relatedDocumentDO.DocumentType = documentData.Type;
                        relatedDocumentDO.Filename = documentData.Filename;
                        relatedDocumentDO.Description = documentData.Description;

                        // there is no local file, but the document data will be fetched to a 
                        // temporary file in LoadRelatedDocumentsToTemporaryFile function
                        AddRelatedDocument(relatedDocumentDO);
                    }
                }
            }

            if (problemFileNames.Length > 0)
            {
                PMLogger.Instance.ErrorLog(CoreResourceHelper.Instance.GetStringValue(
                    "pm.attributeexplorer.error.relateddocument.readfile") + "\n\n" + problemFileNames);
                // This is thrown only after all found documents have been added to the table, so
                // the documents that did load are already available to the caller.
                throw new RepositoryException(CoreResourceHelper.Instance.GetStringValue(
                    "pm.attributeexplorer.error.relateddocument.readfile") + "\n\n" + problemFileNames,
                    CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.error.relateddocument.readfile.title"));
            }
        }

        /// <summary>
        /// Loads the related documents to temporary file in order to show its details in the sidebar.
        /// </summary>
        public void LoadRelatedDocumentsToTemporaryFile(BPMNDiagram bpmnDiagram)
        {
            foreach (RelatedDocumentDO relatedDocumentDO in GetAllRelatedDocuments(bpmnDiagram))
            {
                // Only documents with neither a temporary nor a local file are fetched, which
                // means documents known only from the repository.
                if (relatedDocumentDO != null && relatedDocumentDO.TemporaryFilename == null &&
                    relatedDocumentDO.LocalFilename == null)
                {
                    relatedDocumentDO.GetTemporaryFileFromRepository(RepositoryDocument.Get(visioDocument.Document));
                    UpdateRelatedDocument(relatedDocumentDO);
                }
            }
        }

        /// <summary>
        /// Gets the type of the document by filename.
        /// </summary>
        /// <param name="filename">Filename.</param>
        public static int GetDocumentTypeByFilename(string filename)
        {
            int documentType = -1;

            if (filename == null)
            {
                return documentType;
            }

            // A fixed culture keeps lower-casing the same for every user locale. Trailing spaces
            // are trimmed so the extension check still matches.
            filename = filename.ToLower(CultureInfo.CreateSpecificCulture("en")).TrimEnd();
            if (filename.EndsWith(".doc") || filename.EndsWith(".docx"))
            {
                documentType = 1030;
            }
            else if (filename.EndsWith(".dot") || filename.EndsWith(".dotx"))
            {
                documentType = 1031;
            }
            else if (filename.EndsWith(".xls") || filename.EndsWith(".xlsx"))
            {
                documentType = 1040;
            }
            else if (filename.EndsWith(".xlt") || filename.EndsWith(".xltx"))
            {
                documentType = 1041;
            }
            else if (filename.EndsWith(".ppt") || filename.EndsWith(".pptx"))
            {
                documentType = 1050;
            }
            else if (filename.EndsWith(".pot") || filename.EndsWith(".potx"))
            {
                documentType = 1051;
            }
            else if (filename.EndsWith(".vst") || filename.EndsWith(".vtx"))
            {
                documentType = 1021;
            }
            else if (filename.EndsWith(".vsd") || filename.EndsWith(".vdx"))
            {
                documentType = 1020;
            }
            else
            {
                // Any unknown extension gets 1999. A null name gets -1.
                documentType = 1999;
            }

            return documentType;
        }

        /// <summary>
        /// Determines whether [is word document] [the specified document data].
        /// </summary>
        public static bool IsWordDocument(string filename)
        {
            return Document.IsWordDocumentType(GetDocumentTypeByFilename(filename));
        }

        /// <summary>
        /// Determines whether [is excel document] [the specified document data].
        /// </summary>
        public static bool IsExcelDocument(string filename)
        {
            return Document.IsExcelDocumentType(GetDocumentTypeByFilename(filename));
        }

        /// <summary>
        /// Determines whether [is power point document] [the specified document data].
        /// </summary>
        public static bool IsPowerPointDocument(string filename)
        {
            return Document.IsPowerPointDocumentType(GetDocumentTypeByFilename(filename));
        }

        /// <summary>
        /// Gets the SHA1 checksum of the specified file.
        /// </summary>
        public static string GetSHA1CheckSum(string filename)
        {
            try
            {
                // call the internal function directly
                return ChecksumHelper.GetSHA1CheckSumInternal(filename);
            }
            catch
            {
                // if exception, maybe word or PowerPoint is using the file?
                // first copy the file to a temporary folder
                try
                {
                    string tempFile = FileManagement.GetTemporaryFile(
                        Path.GetFileName(filename), true);
                    File.Copy(filename, tempFile);

                    // get the checksum for the copied file
                    return ChecksumHelper.GetSHA1CheckSumInternal(tempFile);
                }
                catch (Exception ex)
                {
                    PMLogger.Instance.ErrorLog(ex.Message);
                    PMLogger.Instance.DebugLog(ex);
                }
            }

            return null;
        }

        /// <summary>
        /// Add the related document.
        /// </summary>
        /// <param name="relatedDocumentDO">RelatedDocument to be added.</param>
        public static void AddTempRelatedDocument(RelatedDocumentDO relatedDocumentDO)
        {
            // make sure that no duplicates will be added
            if (tempRelatedDocuments.ContainsKey(relatedDocumentDO.GUID))
            {
                // Hashtable.Add throws on a duplicate key, so an earlier queued entry for the same
                // GUID is replaced.
                RemoveTempRelatedDocument(relatedDocumentDO.GUID);
            }

            tempRelatedDocuments.Add(relatedDocumentDO.GUID, relatedDocumentDO);
        }

        /// <summary>
        /// Gets the related document.
        /// </summary>
        /// <param name="guid">GUID of the related document.</param>
        public static RelatedDocumentDO GetTempRelatedDocument(string guid)
        {
            return (RelatedDocumentDO)tempRelatedDocuments[guid];
        }

        /// <summary>
        /// Remove the related document.
        /// </summary>
        /// <param name="guid">Related document to be removed.</param>
        public static void RemoveTempRelatedDocument(string guid)
        {
            tempRelatedDocuments.Remove(guid);
        }
    }
}
