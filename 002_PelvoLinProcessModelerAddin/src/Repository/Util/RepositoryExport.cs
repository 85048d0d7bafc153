using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Addin.Repository.Explorer;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
    /// <summary>
    /// Exports selected folders and documents of the repository.
    /// </summary>
    public class RepositoryExport
    {
        /// <summary>
        /// Holds the folder
        /// </summary>
        private readonly Folder folder = new Folder();
        /// <summary>
        /// Holds the document
        /// </summary>
        private readonly Document document = new Document();
        /// <summary>
        /// Holds the last used folder
        /// </summary>
        private static string copyToFileSystemFolder;

        /// <summary>
        /// Filesystem folder to which the item should
        /// be exported.
        /// </summary>
        public static string CopyToFileSystemFolder
        {
            // Static, so the last chosen folder is shared by all instances for the life of the
            // process. On the first read it defaults to the process's current directory.
            get
            {
                if (copyToFileSystemFolder == null)
                {
                    copyToFileSystemFolder = Directory.GetCurrentDirectory();
                }
                return copyToFileSystemFolder;
            }
            set {copyToFileSystemFolder = value;}
        }

        /// <summary>
        /// Export a document
        /// </summary>
        /// <param name="fileName">Filename</param>
        /// <param name="documentData">Document data</param>
        public bool Export(string fileName, DocumentData documentData)
        {
            return ExportDocument(fileName, documentData);
        }

        /// <summary>
        /// Export document
        /// </summary>
        /// <param name="transportItemCollection">Transport item collection</param>
        /// <returns>true If successfull</returns>
        public bool Export(ExplorerTransportItemCollection transportItemCollection)
        {
            // A null collection returns false before any dialog is shown.
            if (transportItemCollection == null)
            {
                return false;
            }

            // Make the Dialog box	
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.SelectedPath = CopyToFileSystemFolder;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // The remembered folder changes only when the user confirms the dialog. Cancel
                // leaves it as it was and returns false.
                CopyToFileSystemFolder = dialog.SelectedPath;
                return Export(transportItemCollection, dialog.SelectedPath);
            }

            return false;
        }

        /// <summary>
        /// Export a number of folders and documents
        /// </summary>
        /// <param name="transportItems">Transport items</param>
        /// <param name="path">Path</param>
        /// <returns>true If successfull</returns>
        public bool Export(ExplorerTransportItemCollection transportItems, string path)
        {
            bool result = true;
            // Any exception while collecting items or showing the progress window is logged, and
            // the method returns false.
            try
            {
                // All items are collected first and handed to the step exporter as one ordered
                // list. Each directory item comes before the files placed in it.
                List<ExportItem> exportItems = new List<ExportItem>();
                foreach (ExplorerTransportItem transportItem in transportItems.Items)
                {
                    // A DocumentId of int.MaxValue marks a folder entry; any other value is a
                    // document entry.
                    if (transportItem.DocumentId == int.MaxValue)
                    {
                        // Items chosen directly always include their related documents.
                        GetFolderExportItems(transportItem.FolderId, path, exportItems, true);
                    }
                    else
                    {
                        GetDocumentCopyItem(transportItem.DocumentId, path, exportItems, true);
                    }
                }
                ProgressForm progressForm = ProgressHelper.ShowProgress(
                    new RepositoryStepExporter(this, exportItems), 
                    false, 
                    false, 
                    CoreResourceHelper.Instance.GetStringValue("pmr.export.progress.form.caption"));
                // Blocks until the progress window closes.
                progressForm.ShowDialog();
            }
            catch (Exception ex)
            {
                PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Get export items by folder
        /// </summary>
        /// <param name="folderId">Folder id</param>
        /// <param name="path">Path</param>
        /// <param name="exportItems">Export items</param>
        /// <param name="copyRelatedDocuments">Copy related documents</param>
        private void GetFolderExportItems(int folderId, string path, List<ExportItem> exportItems, bool copyRelatedDocuments)
        {
            // int.MaxValue is treated as "no folder", so nothing is added.
            if (folderId == int.MaxValue)
            {
                return;
            }
            // If GetFolder returns null, nothing is added for this folder.
            GetFolderExportItems(FolderData.GetFolder(folderId), path, exportItems, copyRelatedDocuments);
        }

        /// <summary>
        /// Get export items by folder
        /// </summary>
        /// <param name="folderData">Folder data</param>
        /// <param name="path">Path</param>
        /// <param name="exportItems">Exports items</param>
        /// <param name="copyRelatedDocuments">Copy related documents</param>
        private void GetFolderExportItems(FolderData folderData, string path, List<ExportItem> exportItems, bool copyRelatedDocuments)
        {

            if (folderData != null)
            {
                // Example: path "C:\Export" and folder name "Plans" give "C:\Export\Plans".
                path = path + System.IO.Path.DirectorySeparatorChar + folderData.Name;
                // The directory item is added before the folder's documents and subfolders, so it
                // comes first in the list.
                exportItems.Add(new ExportItem(path));

                this.GetFolderDocumentsExportItems(folderData, path, exportItems, copyRelatedDocuments);

                IList folders = folder.GetChildFolderDatas(folderData.FolderId);
                foreach (FolderData childFolderData in folders)
                {
                    // Each child is fetched again by id. Recursion goes as deep as the folder
                    // tree.
                    this.GetFolderExportItems(childFolderData.FolderId, path, exportItems, copyRelatedDocuments);
                }
            }
        }

        /// <summary>
        /// Get folder documents export items
        /// </summary>
        /// <param name="folderData">Folder data</param>
        /// <param name="path">Path</param>
        /// <param name="exportItems">Export items</param>
        /// <param name="copyRelatedDocuments">Copy related documents?</param>
        private void GetFolderDocumentsExportItems(FolderData folderData, string path, ICollection<ExportItem> exportItems, bool copyRelatedDocuments)
        {
            IList documents = folder.GetReferencedDocuments(folderData);
            foreach (DocumentData documentData in documents)
            {
                this.GetDocumentCopyItem(documentData, path, exportItems, copyRelatedDocuments);
            }
        }

        /// <summary>
        /// Get document copy item
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="path">Path</param>
        /// <param name="exportItems">Export items</param>
        /// <param name="copyRelatedDocuments">Copy related documents</param>
        private void GetDocumentCopyItem(int documentId, string path, ICollection<ExportItem> exportItems, bool copyRelatedDocuments)
        {
            GetDocumentCopyItem(this.document.GetHeadDocumentData(documentId), path, exportItems, copyRelatedDocuments);
        }

        /// <summary>
        /// Get document copy item
        /// </summary>
        /// <param name="documentData">Document data</param>
        /// <param name="path">Path</param>
        /// <param name="exportItems">Export items</param>
        /// <param name="copyRelatedDocuments">Copy related document</param>
        private void GetDocumentCopyItem(DocumentData documentData, string path, ICollection<ExportItem> exportItems, bool copyRelatedDocuments)
        {
            // Related documents are gathered only for BPD document types when the flag is set.
            // They are added before the document itself.
            if (copyRelatedDocuments && Document.IsBpdDocumentType(documentData.Type))
            {
                this.GetRelatedDocumentCopyItem(documentData, path, exportItems);
            }
            // Example: "C:\Export\Plans" and "Order.vsd" give "C:\Export\Plans\Order.vsd".
            exportItems.Add(new ExportItem(path + System.IO.Path.DirectorySeparatorChar + documentData.Filename, documentData));
        }

        /// <summary>
        /// Get documents related to this document.
        /// </summary>
        /// <param name="documentData">Document</param>
        /// <param name="path">Path</param>
        /// <param name="exportItems">Export items</param>
        private void GetRelatedDocumentCopyItem(DocumentData documentData, string path, ICollection<ExportItem> exportItems)
        {
            // Without binary XML data, no related documents are added.
            DocumentBinaryXmlData documentBinaryXmlData = document.GetDocumentBinaryXmlData(documentData);
            if (documentBinaryXmlData != null)
            {
                Hashtable relatedDocuments = RelatedDocumentHelper.GetAllRelatedDocumentAttributesForWholeDiagram(documentBinaryXmlData.CreateDiagram());

                // The "_related" directory item is added once any related attribute exists, even
                // if none of them resolves to a document.
                if (relatedDocuments.Count > 0)
                {
                    // Example: "Order.vsd" in "C:\Export\Plans" gives
                    // "C:\Export\Plans\Order_related".
                    path = path + System.IO.Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(documentData.Filename) + "_related";
                    exportItems.Add(new ExportItem(path));
                    foreach (DictionaryEntry relatedDocument in relatedDocuments)
                    {
                        string guid = RelatedDocumentHelper.GetGUIDFromAttributeValue(relatedDocument.Value.ToString());
                        // Each attribute value carries both the GUID and the revision of the
                        // referenced document.
                        Revision revision = RelatedDocumentHelper.GetRevisionFromAttributeValue(relatedDocument.Value.ToString());
                        DocumentData relatedDocumentData = document.GetDocumentDataByGuidAndRevision(guid, revision);
                        // References that do not resolve to a document are skipped without a
                        // message.
                        if (relatedDocumentData != null)
                        {
                            // The GUID prefix keeps different documents that share a file name
                            // apart within the "_related" directory.
                            exportItems.Add(new ExportItem(
                                path + System.IO.Path.DirectorySeparatorChar + relatedDocumentData.Guid + "_" + relatedDocumentData.Filename,
                                relatedDocumentData));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Export the document
        /// </summary>
        /// <param name="fileName">Filename</param>
        /// <param name="documentData">Document data</param>
        /// <returns>true If successfull</returns>
        public bool ExportDocument(string fileName, DocumentData documentData)
        {
            // Returns false without touching the file system when the name, the data or its binary
            // content is missing.
            if (fileName == null || documentData == null || documentData.DocumentBinaryData == null)
            {
                return false;
            }
            return WriteByteArrayToFile(fileName, documentData.DocumentBinaryData.Content);
        }

        /// <summary>
        /// Write to file
        /// </summary>
        /// <param name="filename">Filename</param>
        /// <param name="content">Content</param>
        /// <returns>true or false</returns>
        private static bool WriteByteArrayToFile(string filename, byte[] content)
        {
            try
            {
                // FileMode.Create replaces any existing file of the same name.
                FileStream streamWrite = new FileStream(filename, FileMode.Create, FileAccess.Write);
                streamWrite.Write(content, 0, content.Length);
                streamWrite.Close();
                return true;
            }
            catch (Exception ex)
            {
                // A failed write is logged and shown to the user, and the method returns false
                // instead of throwing.
                PMLogger.Instance.ErrorLog(typeof(RepositoryExport), ex.Message);
                ExceptionUtil.Instance.ShowException(ex);
            }
            return false;
        }
    }
}
