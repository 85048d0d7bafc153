/*
 * Connects repository document records to the desktop tools that edit them. Opening a record
 * writes its stored bytes to a temporary file and opens that file in Visio, Word, Excel,
 * PowerPoint or the shell's associated application. When a tracked Office document closes, a copy
 * is saved and the user is offered to store it back through SaveForm. Static tables shared by
 * every instance record which Office documents are open and map each open Office object to its
 * DocumentData, so the close handlers can find the record again by Name and FullName. Other
 * methods copy records between the Repository, Restore and History locations, which is how
 * checkout and revision check-in work, and the rest covers queries, search and type codes.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.Queries;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Transport;
using PelvoLin.ProcessModeler.Database.Util;
using PelvoLin.ProcessModeler.Addin;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Addin.Repository;
using PelvoLin.ProcessModeler.Addin.Repository.Package;
using PelvoLin.ProcessModeler.Addin.Repository.Util;
using PelvoLin.ProcessModeler.Addin.Repository.Filehandling;
using PelvoLin.ProcessModeler.Addin.Repository.License;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.Exception;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.OfficeInterface.Util;

namespace PelvoLin.ProcessModeler.Addin.Repository.Code
{
	/// <summary>
	/// Zusammenfassung für Document.
	/// </summary>
	public class Document
	{
        /// <summary>
        /// Static list of the DocumentData of Word, Excel and PowerPoint files opened through
        /// OpenDocument. IsAlreadyOpen scans it to refuse a second open of the same record. Entries
        /// are removed in several cases: when opening fails, when the file opens read-only because
        /// another user holds the lock, and in each close handler once the document closes. The
        /// field is not readonly, so ResetCurrentlyOpenOfficeDocuments can replace the whole list.
        /// </summary>
        private static ArrayList currentlyOpenOfficeDocuments = new ArrayList();

        // Will be loaded from the database if the document will be resaved
        private readonly static Hashtable documentsToSaveToRepository = new Hashtable();
        /// <summary>
        /// Each Office application object that received a close listener, added once per
        /// application. The documentsToSaveToRepository table above maps each listened-to Word
        /// document, Excel workbook or PowerPoint presentation to its DocumentData. All three kinds
        /// share that one table, and each close handler skips keys of the other kinds by type test.
        /// </summary>
        private readonly static ArrayList applications = new ArrayList();

        /// <summary>
        /// Query helpers created per instance and returned by GetDocumentQuery and GetElementQuery.
        /// Every database read and write in this class goes through one of these two objects or
        /// through DBAccess.Instance.
        /// </summary>
        private readonly DocumentQuery documentQuery = new DocumentQuery();
        private readonly ElementQuery elementQuery = new ElementQuery();

        /// <summary>
        /// Only the open-document list is replaced, with a new empty one, so IsAlreadyOpen forgets
        /// every tracked file. The close-listener table is not touched, so documents already open
        /// still reach the save-back prompt when they close.
        /// </summary>
        public static void ResetCurrentlyOpenOfficeDocuments()
        {
            currentlyOpenOfficeDocuments = new ArrayList();
        }

        /// <summary>
        /// Returns the node's OuterXml exactly as stored, with no indentation added; a null node
        /// yields an empty string instead of an exception.
        /// </summary>
        public string GetFormatedXmlString(XmlNode xmlNode)
        {
            if (xmlNode != null)
                return xmlNode.OuterXml;
            return "";
        }

        /// <summary>
        /// An empty string returns null without parsing. Setting XmlResolver to null before LoadXml
        /// keeps the parser from resolving external DTDs or entities named in the text. Malformed
        /// XML makes LoadXml throw XmlException to the caller.
        /// </summary>
        public XmlDocument GetXmlDocumentFromString(string xmlString)
        {
            if (xmlString.Length == 0)
                return null;
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(xmlString);
            return document;
        }

        /// <summary>
        /// XmlDocument.Clone performs a deep copy, so the returned node is a separate copy of the
        /// whole parsed document rather than a child node of it.
        /// </summary>
        public XmlNode GetXmlNodeFromString(string xmlString)
        {
            XmlNode xmlNode = GetXmlDocumentFromString(xmlString).Clone();
            return xmlNode;
        }

        /// <summary>
        /// Delegates with createCopy false, so a Visio drawing is opened as the document itself and
        /// not as an untitled copy.
        /// </summary>
        public void OpenDocument(DocumentData documentData, bool noCheckout)
        {
            OpenDocument(documentData, noCheckout, false);
        }

        /// <summary>
        /// Central open routine, dispatching on the integer type code. Visio and BPD codes go to
        /// OpenVisioDocument. Any other code from 1000 to 1999 is treated as a binary file and
        /// opened through a temporary file. Code 2000 opens the package form. Any other code falls
        /// through every branch and does nothing.
        /// </summary>
        public void OpenDocument(DocumentData documentData, bool noCheckout, bool createCopy)
        {
            // Permission is checked only when a checkout was requested. A user without
            // OpenRevision does not get an error: noCheckout is switched on, and the document
            // opens without being checked out.
            if (!noCheckout)
            {
                // Check during user
                DocumentAccessPermission accessPermission = new DocumentAccessPermission(documentData);
                if (!accessPermission.HasPermission(RepositoryFunction.OpenRevision))
                    noCheckout = true;
            }

            // Drawings use the folder from documentData.FolderDocumentData. Every exception from
            // the Visio path is logged and shown in a message box here, so the caller never sees a
            // failure from this branch.
            if (IsVisioOrBpdDocumentType(documentData.Type))
            {
                try
                {
                    OpenVisioDocument(documentData, noCheckout,
                        documentData.FolderDocumentData.FolderId, createCopy);
                }
                catch (Exception ex)
                {
                    PMLogger.Instance.Log(ex);
                    PMLogger.Instance.InfoLog(CoreResourceHelper.Instance.GetStringValue("pmr.repository"));
                    MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pmr.error.document.unabletoopen") + "\n\n" + ex.Message, CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                } 
            }
                //Binary or compressed documents
            else if (IsBinaryDocumentType(documentData.Type))
            {
                // Write Byte[] from database to temporary file
                // upload via function
                string temporaryFile = FileManagement.GetTemporaryFile(documentData.Filename, true);
                // The stored bytes are written to a temporary file named after the record's
                // Filename. This is the file the editor opens, and for Office files it is also the
                // file the close handlers later save as a fresh temporary copy.
                FileInfo fi = new FileInfo(temporaryFile);
                Stream stream = fi.Open(FileMode.OpenOrCreate);
                BinaryWriter binaryWriter = new BinaryWriter(stream);
                // A record without content still gets a file to open; only the write itself is
                // skipped.
                if (documentData.DocumentBinaryData.Content != null)
                    binaryWriter.Write(documentData.DocumentBinaryData.Content);
                binaryWriter.Close();
                stream.Close();

                //Checkout the document, because the document is now open
                if (!noCheckout)
                    documentQuery.CheckoutDocumentQuery(documentData);

                // Checkout has already happened above, before this test. Only Word, Excel and
                // PowerPoint files are tracked, because only they get close handlers that remove
                // the entry again. Files handed to the shell are never added to the list.
                if (IsWordDocumentType(documentData.Type) || IsExcelDocumentType(documentData.Type) || IsPowerPointDocumentType(documentData.Type))
                {
                    //Check, if the document is already open, if true: return
                    if (IsAlreadyOpen(documentData))
                    {
                        // The file is already open in this session, so the user is told and
                        // nothing else is opened. The temporary file written above is left as it
                        // is.
                        MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pmr.info.document.alreadyopen"), CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }

                    // The entry is added before the open attempt, so the outer catch can remove it
                    // again if opening fails and a later retry is not refused as a duplicate.
                    currentlyOpenOfficeDocuments.Add(documentData);
                }

                try
                {
                    // Open the document with internal functions
                    bool askToSaveWhileClosing = true;
                    // A document locked by another user still opens, but askToSaveWhileClosing
                    // becomes false, so no close listener is attached and the user is never
                    // offered a save-back. Removing it from the tracking list means it can be
                    // opened again, each time read-only.
                    if (documentData.CheckedOutByAnotherUser)
                    {
                        // The localized lock message gets LockedBy in place of {0} and LockedOn in
                        // place of {1}, followed by the message that saving is disabled.
                        MessageBox.Show(
                            CoreResourceHelper.Instance.GetStringValue("pmr.error.document.locked")
                            .Replace("{0}", documentData.LockedBy)
                            .Replace("{1}", documentData.LockedOn.ToString()) + "\n" +
                            CoreResourceHelper.Instance.GetStringValue("pmr.error.document.savedisabled"), 
                            CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        currentlyOpenOfficeDocuments.Remove(documentData);
                        askToSaveWhileClosing = false;
                    }

                    // Each Office opener receives the temporary file path. The Word overload's
                    // returned document object is not needed here and is discarded.
                    if (IsWordDocumentType(documentData.Type))
                    {
                        OpenWordDocument(documentData, temporaryFile, noCheckout, askToSaveWhileClosing);
                    }
                    else if (IsExcelDocumentType(documentData.Type))
                    {
                        OpenExcelWorkbook(documentData, temporaryFile, noCheckout, askToSaveWhileClosing);
                    }
                    else if (IsPowerPointDocumentType(documentData.Type))
                    {
                        OpenPowerPointPresentation(documentData, temporaryFile, noCheckout, askToSaveWhileClosing);
                    }
                    else
                    {
                        try
                        {
                            // Any binary type that is not Word, Excel or PowerPoint is started
                            // through the shell, so the application registered for the file's
                            // extension opens it.
                            System.Diagnostics.Process.Start(temporaryFile);
                        }
                        catch (System.ComponentModel.Win32Exception winEx)
                        {
                            // After logging, only native error 1155 falls back to the system Open
                            // With dialog through rundll32, passing the temporary path. Every
                            // other Win32 error is rethrown to the outer catch, which shows the
                            // unable-to-open message.
                            PMLogger.Instance.Log(winEx);
                            // 1155: shell32 error: No application is associated with the specified file for this operation.
                            if (winEx.NativeErrorCode == 1155)
                                System.Diagnostics.Process.Start("rundll32.exe", "shell32.dll, OpenAs_RunDLL " + temporaryFile);
                            else
                                throw;
                        }
                        catch (Exception ex)
                        {
                            // Non-Win32 failures of the shell start are shown here and not
                            // rethrown, so the outer catch does not run for them.
                            PMLogger.Instance.Log(ex);
                            ExceptionUtil.Instance.ShowException(ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures from the Office openers end up here. The record leaves the tracking
                    // list so a later attempt is allowed. A checkout done earlier is not undone.
                    PMLogger.Instance.Log(ex);
                    PMLogger.Instance.InfoLog(CoreResourceHelper.Instance.GetStringValue("pmr.repository"));
                    MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pmr.error.document.unabletoopen") + "\n\n" + ex.Message, CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    currentlyOpenOfficeDocuments.Remove(documentData);
                }

            }
            else if (documentData.Type == 2000)
            {
                // Code 2000 is the only value GetPackageDocumentTypes returns. Its form is shown
                // modally, so ShowDialog blocks until the user closes it, and only then is the
                // form disposed.
                PackageDefinitionForm packageDefinitionForm = new PackageDefinitionForm();
                packageDefinitionForm.Open(documentData, noCheckout);
                packageDefinitionForm.ShowDialog();
                packageDefinitionForm.Dispose();
            }
        }

        /// <summary>
        /// Linear scan that stops at the first match. A match needs both the same DocumentId and
        /// the same Location. For example, with (id 5, Repository) tracked, asking about (id 5,
        /// History) returns false, so two locations of one id can be open side by side.
        /// </summary>
        private static bool IsAlreadyOpen(DocumentData documentData)
        {
            bool isAlreadyOpen = false;

            foreach (DocumentData openDocument in currentlyOpenOfficeDocuments)
            {
                if (openDocument.DocumentId == documentData.DocumentId && openDocument.Location == documentData.Location)
                {
                    isAlreadyOpen = true;
                    break;
                }
            }
            return isAlreadyOpen;
        }

        /// <summary>
        /// Open the document with document data
        /// </summary>
        /// <param name="folderDocumentData"></param>
        public void OpenDocument(FolderDocumentData folderDocumentData, bool noCheckout)
        {
            // The folder of the shortcut is not passed on. The DocumentData overload takes the
            // Visio folder from documentData.FolderDocumentData instead.
            OpenDocument(folderDocumentData.DocumentData, noCheckout);
        }

        /// <summary>
        /// Opens a Word document
        /// </summary>
        /// <param name="documentData"></param>
        public Interop.Word.Document OpenWordDocument(DocumentData documentData, string tempFilename, bool noCheckout, bool askToSaveWhileClosing, Interop.Word.Application wordApplication)
        {
            // With no application given, OfficeHelper picks the Word instance; otherwise the file
            // opens in the one supplied. A null result means no document was opened, so null is
            // returned and no listener is attached.
            Interop.Word.Document wordDocument;
            if (wordApplication == null)
                wordDocument = OfficeHelper.Instance.OpenWordDocument(tempFilename);
            else
                wordDocument = OfficeHelper.Instance.OpenWordDocument(tempFilename, wordApplication);

            if (wordDocument == null)
                return null;

            // The listener is the only path back to the repository. Without it, closing Word saves
            // nothing and the record stays in the open-document list.
            if (askToSaveWhileClosing)
            {
                // Add DocumentBeforeClose event listener
                AddCloseListenerToWordDocument(wordDocument, documentData);
            }

            return wordDocument;
        }
        /// <summary>
        /// Delegate added to each Word application's DocumentBeforeClose event in
        /// AddCloseListenerToWordDocument; its signature matches
        /// WordApplication_DocumentBeforeClose.
        /// </summary>
        readonly Interop.Word.ApplicationEvents2_DocumentBeforeCloseEventHandler wordBeforeDocumentCloseEventHandler;

        public Interop.Word.Document OpenWordDocument(DocumentData documentData, string tempFilename, bool noCheckout, bool askToSaveWhileClosing)
        {
            // Passes a null application, so OfficeHelper chooses which Word instance opens the
            // file.
            return OpenWordDocument(documentData, tempFilename, noCheckout, askToSaveWhileClosing, null);
        }

        /// <summary>
        /// A null document is ignored. The application is listed only once, but the event handler
        /// is added on every call. Hashtable.Add throws ArgumentException if the same Word document
        /// object is already a key in the table.
        /// </summary>
        public void AddCloseListenerToWordDocument(Interop.Word.Document wordDocument, DocumentData documentData)
        {
            if (wordDocument == null)
                return;

            Interop.Word.Application wordApplication = wordDocument.Application;
            if (!applications.Contains(wordApplication))
                applications.Add(wordApplication);

            wordApplication.DocumentBeforeClose += wordBeforeDocumentCloseEventHandler;
            documentsToSaveToRepository.Add(wordDocument, documentData);
        }

        /// <summary>
        /// Runs when Word is about to close a document. The matching record is looked up, the
        /// document is saved to a new temporary file, and the user is asked whether to store it in
        /// the repository. The cancel flag is never set, so Word always goes on to close the
        /// document.
        /// </summary>
        private void WordApplication_DocumentBeforeClose(Interop.Word.Document wordDocument, ref bool cancel)
        {
            if (wordDocument == null)
                return;

            DocumentData documentData = null;
            object documentKey = null;
            // Keys are compared by Name and FullName rather than by object reference. Only Word
            // keys are considered, because the same table also holds Excel workbooks and
            // PowerPoint presentations.
            foreach (object key in documentsToSaveToRepository.Keys)
            {
                if (key is Interop.Word.Document)
                {
                    Interop.Word.Document openedWordDocument = (Interop.Word.Document)key;
                    if (openedWordDocument.Name == wordDocument.Name && openedWordDocument.FullName == wordDocument.FullName)
                    {
                        documentKey = openedWordDocument;
                        documentData = (DocumentData)documentsToSaveToRepository[openedWordDocument];
                        break;
                    }
                }
            }

            // A document with no matching record (opened outside this class, or locked by another
            // user) is closed by Word without any prompt.
            if (documentData != null)
            {
                //Save the document in the temporary directory
                string newFilename = wordDocument.Name;
                //when the file is not a word file, then it must have the extension
                if (!AttributeExplorer.RelatedDocumentHelper.IsWordDocument(newFilename))
                {
                    // Without a Word extension, ".doc" is appended, so a document named "Report"
                    // becomes "Report.doc" and the temporary file gets a usable extension.
                    newFilename += ".doc";
                }
                string newTemporaryFile = FileManagement.GetTemporaryFile(newFilename, true);
                object missing = System.Reflection.Missing.Value;
                // SaveAs writes the current contents, including unsaved edits, before the question
                // is asked. The ten Missing values fill Word's optional SaveAs parameters, so
                // Word's defaults apply.
                wordDocument.SaveAs(newTemporaryFile, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing);

                // OfficeHWND is passed as the owner window, so the question box is tied to the
                // closing Word application's window rather than appearing ownerless.
                OfficeHWND officeHWND = new OfficeHWND();
                officeHWND.WordApplication = wordDocument.Application;
                DialogResult result = MessageBox.Show(officeHWND, CoreResourceHelper.Instance.GetStringValue("pmr.question.savetorepository"), CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    // A fresh owner is built for SaveForm. SaveForm receives the record and the
                    // saved temporary file. Its errors are only logged, so Word still closes the
                    // document.
                    officeHWND = new OfficeHWND();
                    officeHWND.WordApplication = wordDocument.Application;
                    try
                    {
                        SaveForm saveForm = new SaveForm(documentData, newTemporaryFile, officeHWND);
                        saveForm.ShowDialog(officeHWND);
                    }
                    catch (Exception ex)
                    {
                        PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                        PMLogger.Instance.DebugLog(ex);
                    }
                }

                // The record leaves the open list whatever the user answered, so the same document
                // can be opened again from the repository.
                currentlyOpenOfficeDocuments.Remove(documentData);
            }

            documentsToSaveToRepository.Remove(documentKey);

        }

        /// <summary>
        /// Opens a workbook and optionally attaches a close listener, just as the Word path does.
        /// The thread culture is switched to en-US for the Excel calls, and the finally block
        /// restores CurrentSystemCulture even when opening throws or returns early.
        /// </summary>
        public void OpenExcelWorkbook(DocumentData documentData, string tempFilename, bool noCheckout, bool askToSaveWhileClosing)
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
            try
            {
                Interop.Excel.Workbook excelWorkbook = OfficeHelper.Instance.OpenExcelDocument(tempFilename);
                // A null workbook means nothing opened; returning here still runs the finally
                // block that restores the culture.
                if (excelWorkbook == null)
                    return;

                if (askToSaveWhileClosing)
                {
                    // Add DocumentBeforeClose event listener
                    Interop.Excel.Application excelApplication = excelWorkbook.Application;
                    if (!applications.Contains(excelApplication))
                        applications.Add(excelApplication);

                    // The handler is added for every workbook, even when the application is
                    // already listed. The workbook then becomes a key that maps to its record.
                    excelApplication.WorkbookBeforeClose += excelBeforeDocumentCloseEventHandler;
                    documentsToSaveToRepository.Add(excelWorkbook, documentData);
                }
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = CurrentSystemCulture.Instance.CultureInfo;
            }
        }
        /// <summary>
        /// Delegate added to each Excel application's WorkbookBeforeClose event; its signature
        /// matches ExcelApplication_WorkbookBeforeClose.
        /// </summary>
        readonly Interop.Excel.AppEvents_WorkbookBeforeCloseEventHandler excelBeforeDocumentCloseEventHandler;

        /// <summary>
        /// Excel counterpart of the Word close handler, run under the en-US culture. The workbook
        /// is saved to a temporary file, the user is asked about storing it, and the record is
        /// removed from both tracking structures. Cancel is never set, so the workbook always
        /// closes.
        /// </summary>
        private void ExcelApplication_WorkbookBeforeClose(Interop.Excel.Workbook excelWorkbook, ref bool Cancel)
        {
            if (excelWorkbook == null)
                return;

            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                DocumentData documentData = null;
                object documentKey = null;
                // Only Workbook keys are compared, and a match needs the same Name and FullName.
                foreach (object key in documentsToSaveToRepository.Keys)
                {
                    if (key is Interop.Excel.Workbook)
                    {
                        Interop.Excel.Workbook openedExcelWorkbook = (Interop.Excel.Workbook)key;
                        if (openedExcelWorkbook.Name == excelWorkbook.Name && openedExcelWorkbook.FullName == excelWorkbook.FullName)
                        {
                            documentKey = openedExcelWorkbook;
                            documentData = (DocumentData)documentsToSaveToRepository[openedExcelWorkbook];
                            break;
                        }
                    }
                }

                if (documentData != null)
                {
                    //Save the document in the temporary directory
                    string newFilename = excelWorkbook.Name;
                    //when the file is not a excel file, then it must have the extension
                    if (!AttributeExplorer.RelatedDocumentHelper.IsExcelDocument(newFilename))
                    {
                        // A name that RelatedDocumentHelper does not accept as Excel gets ".xls",
                        // so "Book1" is saved as "Book1.xls".
                        newFilename += ".xls";
                    }
                    string newTemporaryFile = FileManagement.GetTemporaryFile(newFilename, true);
                    // The workbook is saved through ExcelHelper before the question is asked, so
                    // the temporary file exists whichever answer the user gives.
                    ExcelHelper.SaveWorkbook(excelWorkbook, newTemporaryFile);

                    OfficeHWND officeHWND = new OfficeHWND();
                    officeHWND.ExcelApplication = excelWorkbook.Application;
                    DialogResult result = MessageBox.Show(officeHWND, CoreResourceHelper.Instance.GetStringValue("pmr.question.savetorepository"), CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
                    {
                        officeHWND = new OfficeHWND();
                        officeHWND.ExcelApplication = excelWorkbook.Application;
                        try
                        {
                            // SaveForm is shown modally, owned by the Excel window. Its errors are
                            // logged and not rethrown, so closing continues.
                            SaveForm saveForm = new SaveForm(documentData, newTemporaryFile, officeHWND);
                            saveForm.ShowDialog(officeHWND);
                        }
                        catch (Exception ex)
                        {
                            PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                            PMLogger.Instance.DebugLog(ex);
                        }
                    }

                    // The record leaves the open list whatever the answer, so the document can be
                    // opened again.
                    currentlyOpenOfficeDocuments.Remove(documentData);
                }

                documentsToSaveToRepository.Remove(documentKey);

            }
            finally
            {
                // The finally block restores the user's culture even when saving or the dialog
                // throws.
                System.Threading.Thread.CurrentThread.CurrentCulture = CurrentSystemCulture.Instance.CultureInfo;
            }
        }

        /// <summary>
        /// PowerPoint events are received through a COM connection point instead of a .NET event.
        /// The application is cast to IConnectionPointContainer, the point for the EApplication
        /// event interface is looked up by its GUID, and Advise registers this object as the sink.
        /// PowerPoint then calls PresentationClose by dispatch id.
        /// </summary>
        public void OpenPowerPointPresentation(DocumentData documentData, string tempFilename, bool noCheckout, bool askToSaveWhileClosing)
        {
            Interop.PowerPoint.Presentation powerPointPresentation = OfficeHelper.Instance.OpenPowerPointDocument(tempFilename);
            if (powerPointPresentation == null)
                return;

            if (askToSaveWhileClosing)
            {
                // Add DocumentBeforeClose event listener
                Interop.PowerPoint.Application powerPointApplication = powerPointPresentation.Application;
                if (!applications.Contains(powerPointApplication))
                    applications.Add(powerPointApplication);

                // The cast works only because the PowerPoint application object implements the
                // standard COM container interface; otherwise it throws InvalidCastException.
                System.Runtime.InteropServices.ComTypes.IConnectionPointContainer cpc = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)powerPointApplication;

                Guid g = typeof(Interop.PowerPoint.EApplication).GUID;
                cpc.FindConnectionPoint(ref g, out m_oConnectionPoint);
                // The cookie returned by Advise is what PresentationClose later passes to
                // Unadvise. Both values are single fields, so advising again from the same
                // instance replaces the earlier point and cookie.
                m_oConnectionPoint.Advise(this, out m_Cookie);

                // Hashtable.Add throws if this presentation object is already a key in the table.
                documentsToSaveToRepository.Add(powerPointPresentation, documentData);

            }

        }

        /// <summary>
        /// Connection point and Advise cookie from the latest OpenPowerPointPresentation call on
        /// this instance.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_oConnectionPoint;
        private int m_Cookie;

        /// <summary>
        /// The dispatch id binds this method to the matching event of the advised interface, so
        /// PowerPoint reaches it by number and not by name. An unmatched presentation skips saving,
        /// but the finally block still runs for it.
        /// </summary>
        [DispId(2004)]
        public void PresentationClose(Interop.PowerPoint.Presentation powerPointPresentation)
        {
            if (powerPointPresentation == null)
                return;
            Interop.PowerPoint.Presentation presentationKeyToBeRemoved = null;
            DocumentData documentData = null;
            try
            {
                // Each key gets its own try, so a key whose COM properties cannot be read is
                // logged and skipped while the search goes on.
                foreach (object key in documentsToSaveToRepository.Keys)
                {
                    try
                    {
                        if (key is Interop.PowerPoint.Presentation)
                        {
                            Interop.PowerPoint.Presentation openedPowerPointPresentation = (Interop.PowerPoint.Presentation)key;
                            if (openedPowerPointPresentation.Name == powerPointPresentation.Name && openedPowerPointPresentation.FullName == powerPointPresentation.FullName)
                            {
                                presentationKeyToBeRemoved = openedPowerPointPresentation;
                                documentData = (DocumentData)documentsToSaveToRepository[openedPowerPointPresentation];
                                break;
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        PMLogger.Instance.Log(ex);
                    }
                }

                if (documentData != null)
                {
                    //Save the document in the temporary directory
                    string newFilename = powerPointPresentation.Name;
                    //when the file is not a power point file, then it must have the extension
                    if (!AttributeExplorer.RelatedDocumentHelper.IsPowerPointDocument(newFilename))
                    {
                        // A name without a PowerPoint extension gets ".ppt", so "Slides" is saved
                        // as "Slides.ppt".
                        newFilename += ".ppt";
                    }
                    string newTemporaryFile = FileManagement.GetTemporaryFile(newFilename, true);
                    // For a presentation with no unsaved changes, SaveCopyAs writes the temporary
                    // file and the presentation keeps its own path. Otherwise SaveAs writes the
                    // unsaved edits and moves the presentation onto the temporary file. Both calls
                    // embed TrueType fonts.
                    if (powerPointPresentation.Saved == Microsoft.Office.Core.MsoTriState.msoTrue)
                    {
                        powerPointPresentation.SaveCopyAs(newTemporaryFile, Interop.PowerPoint.PpSaveAsFileType.ppSaveAsDefault, Microsoft.Office.Core.MsoTriState.msoTrue);
                    }
                    else
                    {
                        powerPointPresentation.SaveAs(newTemporaryFile, Interop.PowerPoint.PpSaveAsFileType.ppSaveAsDefault, Microsoft.Office.Core.MsoTriState.msoTrue);
                    }

                    OfficeHWND officeHWND = new OfficeHWND();
                    officeHWND.PowerPointApplication = powerPointPresentation.Application;
                    // The question box is owned by the PowerPoint window through OfficeHWND.
                    DialogResult result = MessageBox.Show(officeHWND, CoreResourceHelper.Instance.GetStringValue("pmr.question.savetorepository"), CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
                    {
                        officeHWND = new OfficeHWND();
                        officeHWND.PowerPointApplication = powerPointPresentation.Application;
                        try
                        {
                            // SaveForm runs modally. Its errors are logged here, so the record is
                            // still removed from the open list afterwards.
                            SaveForm saveForm = new SaveForm(documentData, newTemporaryFile, officeHWND);
                            saveForm.ShowDialog(officeHWND);
                        }
                        catch (Exception ex)
                        {
                            PMLogger.Instance.Log(ex);
                        }
                    }

                    currentlyOpenOfficeDocuments.Remove(documentData);
                }
            }
            catch (Exception ex)
            {
                // Any other failure, including failures while saving, is only logged, because the
                // method runs inside a PowerPoint event.
                PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                PMLogger.Instance.DebugLog(ex);
            }
            finally
            {
                // Removal and Unadvise run on every close event, matched or not. After the first
                // close, this instance receives no further PowerPoint events until
                // OpenPowerPointPresentation advises again.
                documentsToSaveToRepository.Remove(presentationKeyToBeRemoved);
                m_oConnectionPoint.Unadvise(m_Cookie);
            }
        }

        /// <summary>
        /// Opens a visio document with a document guid and revision without checking it out.
        /// </summary>
        /// <param name="documentGuid"></param>
        public DocumentData OpenVisioDocument(string documentGuid, Revision revision)
        {
            // The record is looked up by GUID and revision string. If it is found, it opens
            // without checkout in a folder chosen by the private overload. The record is returned,
            // or null when the lookup finds nothing.
            DocumentData lnDocumentData = documentQuery.GetDocumentDataQuery(documentGuid, revision.ToString());
            if (lnDocumentData != null)
            {
                OpenVisioDocument(lnDocumentData, true, true);
            }
            return lnDocumentData;
        }

        /// <summary>
        /// Opens a visio document with a document guid and revision without checking it out.
        /// </summary>
        /// <param name="documentGuid"></param>
        public DocumentData OpenVisioDocument(string documentGuid, Revision revision, bool current)
        {
            // GetDocumentData is used instead, so with current set a Restore hit is replaced by
            // its LnDocument before opening.
            DocumentData documentData = GetDocumentData(documentGuid, revision, current);
            if (documentData != null)
            {
                OpenVisioDocument(documentData, true, true);
            }
            return documentData;
        }

        /// <summary>
        /// Unless getRandomFolder is true, nothing is opened and the record is returned unchanged.
        /// A Repository document that is filed in folders opens in the first folder the collection
        /// enumerates. Any other case uses documentData.FolderId. Both calls open without checkout.
        /// </summary>
        private DocumentData OpenVisioDocument(DocumentData documentData, bool noCheckout, bool getRandomFolder)
        {
            if (getRandomFolder)
            {
                ICollection folderDatas = new Folder().GetFolderDatas(documentData.DocumentId, false);
                if ((documentData.Location == DocumentLocation.Repository) && (folderDatas.Count > 0))
                {
                    IEnumerator folderDataEnumerator = folderDatas.GetEnumerator();
                    folderDataEnumerator.MoveNext();
                    OpenVisioDocument(documentData, true, ((FolderData)folderDataEnumerator.Current).FolderId);
                }
                else
                {
                    OpenVisioDocument(documentData, true);
                }
            }
            return documentData;
        }

        public void OpenVisioDocument(DocumentData documentData, bool noCheckout)
        {
            // The folder comes from documentData.FolderId, which the head and search methods in
            // this class fill in.
            OpenVisioDocument(documentData, noCheckout, documentData.FolderId);
        }

        public void OpenVisioDocument(FolderDocumentData folderDocumentData, bool noCheckout)
        {
            // The shortcut supplies both the record and the folder it was found in.
            OpenVisioDocument(folderDocumentData.DocumentData, noCheckout, folderDocumentData.FolderId);
        }

        private void OpenVisioDocument(DocumentData documentData, bool noCheckout, int folderId)
        {
            // Opens the drawing itself, not an untitled copy, so an already active drawing can be
            // reused.
            OpenVisioDocument(documentData, noCheckout, folderId, false);
        }

        /// <summary>
        /// Opens a drawing from its stored bytes in several steps: reuse an already open drawing,
        /// refresh the record, optionally check out, write the temporary file, write the folder
        /// document's XML beside it, open the file in Visio, and attach the record to the Visio
        /// document.
        /// </summary>
        private void OpenVisioDocument(DocumentData documentData, bool noCheckout, int folderId, bool createCopy)
        {
            // Copies skip the reuse test, so every copy request opens a new untitled document even
            // when the original is already open.
            if (!createCopy)
            {
                //If a document from the database is opened and the 
                //database entry is actually still open here in the plugin
                //we need to check if this document is actually already open
                //and if it is we want to just activate it
                if (RepositoryDocument.ActiveDocumentInstance != null && RepositoryDocument.ActiveDocumentInstance.ActivateDocument(documentData))
                {
                    return;
                }
            }

            // The record is refreshed before its bytes are read, and checkout happens after the
            // refresh, so the written file and the checkout both follow the stored state.
            documentData.RefreshDocument();
            FolderData folderData = FolderData.GetFolder(folderId);

            if (!noCheckout) CheckoutDocument(documentData);

            byte[] documentPackage = documentData.DocumentBinaryData.Content;

            //Build a temporary filename for this document
            string filename = FileManagement.GetTemporaryFile(documentData.Filename, true);

            //Generate temporary file on hard drive
            FileInfo fi = new FileInfo(filename);
            Stream stream = fi.Open(FileMode.OpenOrCreate);
            BinaryWriter binaryWriter = new BinaryWriter(stream);
            binaryWriter.Write(documentPackage);
            binaryWriter.Close();
            stream.Close();

            //Get the related FolderDocument
            // Don't create a FolderDocumentData Object in this case
            FolderDocumentData folderDocumentData = FolderDocumentData.LoadFromDB(documentData.DocumentId, folderId);
            //With the first criterium it is possible that a new folder is be created, when this doc is a template.
            //This task creates this folder, because the HandleFolderPath-function needs a directory.
            if ((folderData == null) || (documentData.Location == DocumentLocation.History) || (documentData.Location == DocumentLocation.Restore))
            {
                // Without a folder, or for History and Restore records, the loaded folder document
                // is given this record and its folder is cleared before its XML is written.
                folderDocumentData.DocumentData = documentData;
                folderDocumentData.FolderData = null;
            }

            //The XML should be written to the filesystem for all drawing documents
            //Also for the resource/background 
            folderDocumentData.WriteToFile(Path.GetDirectoryName(filename));

            // open Visio document
            short openFlags = (short)Microsoft.Office.Interop.Visio.VisOpenSaveArgs.visOpenMacrosDisabled;
            // Macros are always disabled on open. For copies, visOpenCopy is added, so Visio opens
            // an untitled copy of the temporary file instead of the file itself.
            if (createCopy)
                openFlags = (short)(openFlags | (short)Microsoft.Office.Interop.Visio.VisOpenSaveArgs.visOpenCopy);

            // OpenEx uses the flags built above on the shared Visio instance. The returned
            // document is the object the repository wrapper is attached to.
            Microsoft.Office.Interop.Visio.Document tempVisioDoc = VisioApplication.Instance.Documents.OpenEx(filename, openFlags);
            // RepositoryDocument.Make wraps the Visio document and stores the folder document on
            // it, linking the open drawing back to its record and folder.
            RepositoryDocument.Make(tempVisioDoc).FolderDocumentData = folderDocumentData;

        }

        /// <summary>
        /// Reverts the document, then each document referenced by a related-document attribute
        /// value of the reverted data. Each document is reverted once, so two documents that
        /// reference each other end the recursion.
        /// </summary>
        public void RevertDocument(DocumentData documentData)
        {
            // A fresh table keyed by DocumentId is created for each top-level call, so a later
            // call reverts the same documents again.
            RevertDocument(documentData, new Hashtable());
        }

        private void RevertDocument(DocumentData documentData, Hashtable revertedDocuments)
        {
            // The id is checked and recorded before reverting. For example, if A references B and
            // B references A: A is added and reverted, then B, and B's reference back to A finds A
            // already in the table and stops.
            if (revertedDocuments.Contains(documentData.DocumentId))
                return;
            revertedDocuments.Add(documentData.DocumentId, documentData);

            // The returned record replaces the local reference, and its attributes are the ones
            // scanned. The table keeps the object that was passed in, keyed by the same id.
            documentData = documentData.RevertDocument();

            ArrayList relatedDocuments = new ArrayList();
            if (documentData.Attributes.Count != 0)
            {
                foreach (AttributeData attributeData in documentData.Attributes)
                {
                    string value = attributeData.ValueString;
                    if (BPMNObject.IsRelatedDocument(value))
                    {
                        // The GUID and revision are both taken from the attribute value. A
                        // reference that matches no record is skipped without any message.
                        string guid = AttributeExplorer.RelatedDocumentHelper.GetGUIDFromAttributeValue(value);
                        Revision rev = AttributeExplorer.RelatedDocumentHelper.GetRevisionFromAttributeValue(value);
                        DocumentData relDocumentData = documentQuery.GetDocumentDataQuery(guid, rev.ToString());
                        if (relDocumentData != null)
                            relatedDocuments.Add(relDocumentData);
                    }
                }
            }
            
            // All related documents are collected before any recursion starts, so the attribute
            // loop above finishes first.
            foreach (DocumentData relatedDocumentData in relatedDocuments)
            {
                RevertDocument(relatedDocumentData, revertedDocuments);
            }
        }

        /// <summary>
        /// The source is copied into Repository as a new record, given branchRevision, and updated.
        /// It is then filed in the folder unless FolderId is int.MaxValue, which this class uses to
        /// mean no folder. The new record's DocumentId is returned.
        /// </summary>
        public int CreateBranch(DocumentData sourceDocumentData, Revision branchRevision, FolderData folderData)
        {
            DocumentData documentData = CopyDocument(sourceDocumentData, sourceDocumentData.Location, DocumentLocation.Repository);
            documentData.RevisionString = branchRevision.ToString();
            DBAccess.Instance.Update(documentData);
            if (folderData.FolderId != int.MaxValue)
                documentQuery.InsertFolderRelationQuery(documentData, folderData);
            return documentData.DocumentId;
        }

        public void CreateNewHead(DocumentData sourceDocumentData, DocumentData targetDocumentData, Revision newRevision)
        {
            // Nothing happens when source and target are the same record outside History. A
            // History source with the target's id still proceeds.
            if ((sourceDocumentData.DocumentId == targetDocumentData.DocumentId) && (sourceDocumentData.Location != DocumentLocation.History))
                return;

            // The target is checked in and archived to History before UpdateHeadDocument
            // overwrites it, so its previous state stays retrievable.
            targetDocumentData.CheckInDocument();
            CopyDocument(targetDocumentData, DocumentLocation.Repository, DocumentLocation.History);
            UpdateHeadDocument(sourceDocumentData, targetDocumentData, newRevision);
        }

        public ArrayList GetReferencingDocuments(DocumentData documentData)
        {
            // The two result lists are simply appended, so a document found both ways appears
            // twice.
            ArrayList referencingDocuments = GetDocumentsOfReferencingElements(documentData);
            referencingDocuments.AddRange(GetReferencingDocumentsOfRelatedDocument(documentData));
            return referencingDocuments;
        }

        /// <summary>
        /// Begins a global operation only when none is running and closes only one it began itself,
        /// so a caller's operation stays open. Results come in the order current, restore, history.
        /// </summary>
        private ArrayList GetDocumentsOfReferencingElements(DocumentData documentData)
        {
            bool wasInOperation = false;
            if (!DBAccess.Instance.GlobalOperationIsRunning)
            {
                DBAccess.Instance.BeginGlobalOperation();
                wasInOperation = true;
            }

            //current documents containing elements that reference the document
            ArrayList referencingDocuments = documentQuery.GetCurrentDocumentsOfReferencingElementsQuery(documentData);

            referencingDocuments.AddRange(documentQuery.GetRestoreDocumentsOfReferencingElementsQuery(documentData));
            referencingDocuments.AddRange(documentQuery.GetHistoryDocumentsOfReferencingElementsQuery(documentData));

            if (wasInOperation)
                DBAccess.Instance.CloseGlobalOperation();

            return referencingDocuments;
        }

        /// <summary>
        /// The same operation handling as above, with the closing in a finally block. A failure is
        /// only logged, leaving whatever the queries had returned: null if the first query failed,
        /// or a partial list if a later one did.
        /// </summary>
        private ArrayList GetReferencingDocumentsOfRelatedDocument(DocumentData documentData)
        {
            bool wasInOperation = false;
            if (!DBAccess.Instance.GlobalOperationIsRunning)
            {
                wasInOperation = true;
                DBAccess.Instance.BeginGlobalOperation();
            }

            ArrayList referencingDocuments = null;
            try
            {
                referencingDocuments = documentQuery.GetCurrentReferencingDocumentsOfRelatedDocumentQuery(documentData);
                referencingDocuments.AddRange(documentQuery.GetRestoreReferencingDocumentsOfRelatedDocumentQuery(documentData));
                referencingDocuments.AddRange(documentQuery.GetHistoryReferencingDocumentsOfRelatedDocumentQuery(documentData));
            }
            catch (Exception e)
            {
                PMLogger.Instance.Log(e);
            }
            finally
            {
                if (wasInOperation)
                    DBAccess.Instance.CloseGlobalOperation();
            }

            return referencingDocuments;
        }

        /// <summary>
        /// Every current record with this GUID whose revision IsSameBranchOrSubBranch of the given
        /// revision is removed first, then the given record itself.
        /// </summary>
        public void CompletelyDeleteDocument(DocumentData documentData)
        {
            Revision documentRevision = documentData.Revision;

            foreach (DocumentData currentDocumentData in documentQuery.GetCurrentDocumentDatasByGuidQuery(documentData.Guid))
            {
                if (documentRevision.IsSameBranchOrSubBranch(currentDocumentData.Revision))
                    currentDocumentData.RemoveFromRepository();
            }
            documentData.RemoveFromRepository();
        }

        public DocumentData GetHeadDocumentData(int documentId)
        {
            // Only a result with exactly one row counts; both no row and several rows return null.
            IList documentDataList = documentQuery.GetDocumentDataQuery(documentId, false);
            if (documentDataList != null && documentDataList.Count == 1)
                return ((DocumentData)(documentDataList[0]));
            return null;
        }

        /// <summary>
        /// Returns an entry for each folder it is filed in, with FolderId set.
        /// </summary>
        public ICollection GetHeadDocumentDatas(int documentId)
        {
            // Each row is an IList indexed by QueryArrangementType. The folder's id is copied onto
            // the document, so one entry is returned per folder filing.
            ArrayList documentDatas = new ArrayList();
            IList documentShortcutList = documentQuery.GetDocumentDataQuery(documentId, true);
            if (documentShortcutList != null && documentShortcutList.Count > 0)
            {
                DocumentData documentData;
                foreach (IList documentShortcutData in documentShortcutList)
                {
                    documentData = (DocumentData)(documentShortcutData[(int)QueryArrangementType.DOCUMENT_DATA]);
                    documentData.FolderId = ((FolderData)documentShortcutData[(int)QueryArrangementType.FOLDER_DATA]).FolderId;
                    documentDatas.Add(documentData);
                }
            }
            return documentDatas;
        }

        /// <summary>
        /// Rows are scanned in query order, and the first one whose folder matches folderId is
        /// returned with FolderId set. No match returns null.
        /// </summary>
        public DocumentData GetHeadDocumentData(int documentId, int folderId)
        {
            IList documentShortcutList = documentQuery.GetDocumentDataQuery(documentId, true);
            if (documentShortcutList != null && documentShortcutList.Count > 0)
            {
                foreach (IList documentShortcutData in documentShortcutList)
                {
                    FolderData folderData =
                        (FolderData)(documentShortcutData[(int)QueryArrangementType.FOLDER_DATA]);
                    if (folderData.FolderId == folderId)
                    {
                        DocumentData documentData =
                            (DocumentData)(documentShortcutData[(int)QueryArrangementType.DOCUMENT_DATA]);
                        documentData.FolderId = ((FolderData)documentShortcutData[(int)QueryArrangementType.FOLDER_DATA]).FolderId;
                        return documentData;
                    }
                }
            }
            return null;
        }

        public DocumentBinaryXmlData GetDocumentBinaryXmlData(DocumentData documentData)
        {
            // The first row for this id and location is returned; the method does not check
            // whether a row exists.
            IList documentBinaryXmlData =
                documentQuery.GetDocumentBinaryXmlDataQuery(documentData.DocumentId, documentData.Location);
            DocumentBinaryXmlData xmlDocumentBinaryXmlData = ((DocumentBinaryXmlData)(documentBinaryXmlData[0]));
            return xmlDocumentBinaryXmlData;
        }

        public DocumentData GetDocumentDataByGuidAndRevision(string documentGuid, Revision documentRevision)
        {
            return GetDocumentDataByGuidAndRevision(documentGuid, documentRevision, false);
        }

        public DocumentData GetDocumentDataByGuidAndRevision(string documentGuid, Revision documentRevision, bool openRevisionIfExists)
        {
            // A null revision is replaced by a default Revision before the lookup.
            if (documentRevision == null)
                documentRevision = new Revision();

            DocumentData foundDocumentData = GetDocumentData(documentGuid, documentRevision, openRevisionIfExists);
            if (foundDocumentData != null)
                return foundDocumentData;

            return null;
        }

        public DocumentData GetBranchHeadDocumentDataByGuidAndRevision(string documentGuid, Revision documentRevision)
        {
            if (documentRevision == null)
                documentRevision = new Revision();

            // Heads come one per folder filing, and the first whose revision IsSameBranch as the
            // given one wins.
            foreach (DocumentData documentData in GetHeadDocumentDatasByGuid(documentGuid))
            {
                if (documentData.Revision.IsSameBranch(documentRevision))
                {
                    return documentData;
                }
            }
            return null;
        }

        public DocumentData GetDocumentData(string documentGuid, Revision revision, bool openRevisionIfExists)
        {
            // Lookup by GUID and revision string. With openRevisionIfExists set, a Restore hit is
            // replaced by its LnDocument; any other hit is returned as it is.
            DocumentData foundDocumentData = documentQuery.GetDocumentDataQuery(documentGuid, revision.ToString());
            if (openRevisionIfExists && foundDocumentData != null && foundDocumentData.Location == DocumentLocation.Restore)
                return foundDocumentData.LnDocument;
            return foundDocumentData;
        }

        public Revision GetHeadRevision(int documentId)
        {
            //Document and all data references
            IList documentDataList = documentQuery.GetDocumentDataQuery(documentId, false);
            // The first row's RevisionString is parsed into a new Revision; no rows returns null.
            if (documentDataList != null && documentDataList.Count > 0)
            {
                DocumentData documentData = ((DocumentData)(documentDataList[0]));
                return new Revision(documentData.RevisionString);
            }
            return null;
        }

        public Revision GetTrunkHeadRevision(string documentGuid)
        {
            // Returns the first head revision reporting IsTrunk, or null if every head is on a
            // branch.
            foreach (Revision revision in documentQuery.GetHeadRevisions(documentGuid))
            {
                if (revision.IsTrunk)
                    return revision;
            }
            return null;
        }

        public ICollection GetDocumentRevisions(string guid)
        {
            return GetDocumentRevisions(guid, true);
        }

        /// <summary>
        /// Every global operation begun here is closed again. The list starts with the current
        /// revisions. With includeOpenRevision set, each one's Restore documents follow, then its
        /// History documents. With it cleared, the History documents are collected but never added,
        /// so only current revisions are returned.
        /// </summary>
        public ICollection GetDocumentRevisions(string guid, bool includeOpenRevision)
        {
            ArrayList documentDatas = new ArrayList();
            ArrayList operationDocumentDatas = new ArrayList();
            ArrayList openDocumentDatas = new ArrayList();

            bool wasInOperation = false;
            if (!DBAccess.Instance.GlobalOperationIsRunning)
            {
                wasInOperation = true;
                DBAccess.Instance.BeginGlobalOperation();
            }

            //Get all document for the given guid
            documentDatas.AddRange(documentQuery.GetCurrentDocumentRevisionsQuery(guid));

            if (includeOpenRevision)
            {
                foreach (DocumentData documentData in documentDatas)
                {
                    foreach (DocumentData restoreDocument in documentData.RestoreDocuments)
                    {
                        operationDocumentDatas.Add(restoreDocument);
                    }
                }
            }

            foreach (DocumentData documentData in documentDatas)
            {
                foreach (DocumentData historyDocument in documentData.HistoryDocuments)
                {
                    operationDocumentDatas.Add(historyDocument);
                }
            }

            if (includeOpenRevision)
                documentDatas.AddRange(operationDocumentDatas);

            documentDatas.AddRange(openDocumentDatas);

            if (wasInOperation)
                DBAccess.Instance.CloseGlobalOperation();

            return documentDatas;
        }

        /// <summary>
        /// The document of the head version will be updated with the data of another document.
        /// </summary>
        public void UpdateHeadDocument(DocumentData sourceDocumentData, DocumentData targetDocumentData, Revision newRevision)
        {
            // Header fields come from the source and the revision from newRevision. The target
            // keeps its own id and location.
            documentQuery.UpdateDocumentQuery(targetDocumentData,
                                              sourceDocumentData.Name,
                                              sourceDocumentData.Filename,
                                              sourceDocumentData.Author,
                                              sourceDocumentData.Version,
                                              newRevision,
                                              sourceDocumentData.Description,
                                              sourceDocumentData.Keywords,
                                              sourceDocumentData.IconId);

            // Binary codes run from 1000 to 1999. Content and the three XML nodes are copied. For
            // BPD codes the target's element relations are removed before the source's are copied,
            // so old and new relations are not mixed.
            if (sourceDocumentData.Type >= 1000 && sourceDocumentData.Type <= 1999)
            {
                DocumentBinaryData documentBinaryData = sourceDocumentData.DocumentBinaryData;
                documentQuery.UpdateBinaryDocumentQuery(targetDocumentData,
                                                        documentBinaryData.Content,
                                                        documentBinaryData.XmlBpmnDiagramNode,
                                                        documentBinaryData.XmlBpmnVisioNode,
                                                        documentBinaryData.XmlBacksyncNode);
                if (IsBpdDocumentType(sourceDocumentData.Type))
                {
                    //copy XmlRelationTemplates
                    XmlOutputHelper outputHelper = new XmlOutputHelper();
                    targetDocumentData.RemoveElementRelation();
                    outputHelper.GetXmlOutputQuery().CopyXmlRelationQuery(sourceDocumentData, targetDocumentData);
                }
            }
            else if (sourceDocumentData.Type == 2000)
            {
                // The package row is read from the source's own location. GetProcessDatas may show
                // a message listing missing processes, and a null XmlBacksync is stored as an
                // empty string.
                IList documentPackageDataList = GetDocumentPackageData(sourceDocumentData.DocumentId, sourceDocumentData.Location);
                ICollection packageData = GetProcessDatas(sourceDocumentData);
                DocumentPackageData documentPackageData = ((DocumentPackageData)(documentPackageDataList[0]));
                documentQuery.UpdatePackageDocumentQuery(targetDocumentData, packageData, documentPackageData.XmlBacksync != null ? documentPackageData.XmlBacksync : string.Empty);
            }
        }

        public void UpdateBinaryDocument(DocumentData documentData,
            string name,
            string filename,
            string author,
            string version,
            Revision revision,
            string description,
            string keywords,
            byte[] content,
            string xml_bpmn_diagram_node,
            string xml_bpmn_visio_node,
            string xml_backsync,
            int folderId, int iconId)
        {
            // Headdata
            UpdateDocument(documentData, name, filename, author, version, revision, description, keywords, folderId, iconId);
            // The header and folder relation are written first, then the content and the three XML
            // values.
            documentQuery.UpdateBinaryDocumentQuery(documentData,
                                                     content,
                                                     xml_bpmn_diagram_node,
                                                     xml_bpmn_visio_node,
                                                     xml_backsync);
        }

        public void UpdatePackageDocument(DocumentData documentData,
            string name,
            string filename,
            string author,
            string version,
            Revision revision,
            string description,
            string keywords,
            ICollection processDatas,
            string xml_backsync,
            int folderId)
        {
            // Headdata
            UpdateDocument(documentData, name, filename, author, version, revision, description, keywords, folderId, int.MaxValue);
            // Passes int.MaxValue as the icon id, then writes the process list and backsync XML.
            documentQuery.UpdatePackageDocumentQuery(documentData,
                                                     processDatas,
                                                     xml_backsync);
        }

        private void UpdateDocument(DocumentData documentData,
            string name,
            string filename,
            string author,
            string version,
            Revision revision,
            string description,
            string keywords,
            int folderId, int iconId)
        {
            // Headdata
            documentQuery.UpdateDocumentQuery(documentData,
                                              name, filename, author, version, revision,
                                              description, keywords, iconId);
            // int.MaxValue means no folder, so no relation row is added. Any other id gets a
            // relation to a new TFolder with that id.
            if (folderId != int.MaxValue)
                documentQuery.InsertFolderRelationQuery(documentData, new TFolder(folderId));
        }

        public void UpdateBinaryDocumentRevision(DocumentData document,
            string name,
            string filename,
            string author,
            string version,
            Revision revision,
            string description,
            string keywords,
            byte[] content,
            string xml_bpmn_diagram_node,
            string xml_bpmn_visio_node,
            string xml_backsync,
            int folderId, int iconId)
        {
            // Copy... Header Data nach History

            CopyDocument(document.RestoreDocumentData, DocumentLocation.Restore,
                         DocumentLocation.History);

            // Update Header Data
            UpdateBinaryDocument(document, name, filename, author, version,
                                 revision, description, keywords, content, xml_bpmn_diagram_node,
                                 xml_bpmn_visio_node, xml_backsync, folderId, iconId);

            // Step order: copy the Restore row to History, update the header and binary data,
            // delete the Restore row, flush the session, check in. The copy must come before the
            // delete, because the delete removes its source.
            documentQuery.DeleteDocumentRestoreQuery(document);

            DBAccess.Instance.FlushSession();

            document.CheckInDocument();
        }

        public void UpdateBinaryDocumentRevision(DocumentData documentData, Revision revision)
        {
            // Copy... Header Data nach History

            CopyDocument(documentData.RestoreDocumentData, DocumentLocation.Restore,
                         DocumentLocation.History);

            // Update Header Data
            documentQuery.UpdateDocumentRevisionQuery(documentData, revision);

            // Only the revision changes, and the stored content stays. This overload does not
            // flush the session before checking in.
            documentQuery.DeleteDocumentRestoreQuery(documentData);

            documentData.CheckInDocument();
        }

        public void UpdateBinaryDocumentRevisionForImport(DocumentData documentData, Revision revision, byte[] content,
                                                                            string xml_bpmn_diagram_node, 
                                                                            string xml_backsync)
        {
            CopyDocument(documentData.RestoreDocumentData, DocumentLocation.Restore, DocumentLocation.History);

            // Update Header Data
            documentQuery.UpdateDocumentRevisionQuery(documentData, revision);
            // Import variant: along with the revision it writes content, the diagram node and
            // backsync XML through the import query, then deletes the Restore row, flushes and
            // checks in.
            documentQuery.UpdateBinaryDocumentForImportQuery(documentData, content, xml_bpmn_diagram_node, xml_backsync);

            documentQuery.DeleteDocumentRestoreQuery(documentData);

            DBAccess.Instance.FlushSession();

            documentData.CheckInDocument();
        }

        public void UpdatePackageDocumentRevision(DocumentData documentData,
            string name,
            string filename,
            string author,
            string version,
            Revision revision,
            string description,
            string keywords,
            ICollection processDatas,
            string xml_backsync,
            int folderId)
        {
            // Copy... Header Data nach History

            CopyDocument(documentData.RestoreDocumentData, DocumentLocation.Restore,
                         DocumentLocation.History);

            // Update Header Data
            UpdatePackageDocument(documentData, name, filename, author, version,
                                 revision, description, keywords, processDatas, xml_backsync, folderId);

            // Same order as the binary check-in: archive the Restore row, update, delete the
            // Restore row, check in, with no flush before check-in.
            documentQuery.DeleteDocumentRestoreQuery(documentData);

            documentData.CheckInDocument();
        }

        public void UpdatePackageDocumentRevision(DocumentData documentData, Revision revision)
        {
            // Copy... Header Data nach History

            CopyDocument(documentData.RestoreDocumentData, DocumentLocation.Restore,
                         DocumentLocation.History);

            // Update Header Data
            documentQuery.UpdateDocumentRevisionQuery(documentData, revision);

            // Package check-in that changes only the revision; the process list is left as stored.
            documentQuery.DeleteDocumentRestoreQuery(documentData);

            documentData.CheckInDocument();
        }

        public void UpdatePackageDocumentRevision(DocumentData documentData, Revision revision, ICollection processDatas)
        {
            // Copy... Header Data nach History

            CopyDocument(documentData.RestoreDocumentData, DocumentLocation.Restore,
                         DocumentLocation.History);

            // Update Header Data
            documentQuery.UpdateDocumentRevisionQuery(documentData, revision);
            // Writes the new process list with null backsync XML, then deletes the Restore row,
            // flushes and checks in.
            documentQuery.UpdatePackageDocumentQuery(documentData, processDatas, null);

            documentQuery.DeleteDocumentRestoreQuery(documentData);

            DBAccess.Instance.FlushSession();

            documentData.CheckInDocument();
        }

        public void UpdatePackageToHeadRevisions(DocumentData packageDocumentData, bool closeRevision)
        {
            // Any type other than 2000 returns without doing anything.
            if (packageDocumentData.Type == 2000)
            {
                // A package locked by another user is left as it is.
                if (!CheckoutDocument(packageDocumentData))
                    throw new RepositoryException(CoreResourceHelper.Instance.GetStringValue("pmr.error.document.locked")
                        .Replace("{0}", packageDocumentData.LockedBy)
                        .Replace("{1}", packageDocumentData.LockedOn.ToString()));
                ICollection processDatas = GetProcessDatas(packageDocumentData);

                foreach (ProcessData processData in processDatas)
                {
                    DocumentData elementDocumentData =
                        GetElementHeadRevision(processData.ProcessGuid, processData.DocumentData.DocumentId);
                    // A process whose element has no head revision keeps the revision it had.
                    if (elementDocumentData != null)
                        processData.UpdateRevision(elementDocumentData);
                }

                // With closeRevision set, the package is checked in under the incremented
                // revision. Otherwise the new process list is saved and the package stays checked
                // out.
                if (closeRevision)
                {
                    Revision revision = packageDocumentData.Revision.CreateIncrement();
                    UpdatePackageDocumentRevision(packageDocumentData, revision, processDatas);
                    //If the revision has been closed, then the copied entry of the
                    //package should not be removed from the database.
                }
                else
                {
                    documentQuery.UpdatePackageDocumentQuery(packageDocumentData, processDatas, null);
                }
            }
        }

        public ArrayList GetProcessDatas(DocumentData packageData)
        {
            ArrayList processDatas = new ArrayList();
            Hashtable documentGuidsIfProcessNotFound = new Hashtable();

            // Every entry is looked up by GUID and revision string. An entry whose document is
            // missing is skipped and collected, and one whose element is missing is skipped
            // without a message.
            ICollection packageProcessDatas = documentQuery.GetPackageProcessDatas(packageData);
            foreach (PackageProcessData packageProcessData in packageProcessDatas)
            {
                DocumentData lnDocumentData =
                    documentQuery.GetDocumentDataQuery(packageProcessData.ProcessDocumentGuid, packageProcessData.ProcessDocumentRevisionString);
                if (lnDocumentData == null)
                {
                    // Using the GUID as a Hashtable key keeps each missing document once; for
                    // example, two entries that both name missing GUID G list G only once.
                    documentGuidsIfProcessNotFound[packageProcessData.ProcessDocumentGuid] = null;
                    continue;
                }
                //Hier werden die Datensätze zu der Übersicht der verknüpften Dateien hinzugefügt
                ElementData elementData =
                    elementQuery.GetElementData(lnDocumentData, packageProcessData.ProcessGuid);
                if (elementData != null)
                    processDatas.Add(new ProcessData(elementData));
            }

            if (documentGuidsIfProcessNotFound.Count > 0)
            {
                string doccumentGuidsString = string.Empty;
                foreach (string documentGuid in documentGuidsIfProcessNotFound.Keys)
                {
                    // Each GUID is followed by CRLF, so the message shows one GUID per line in
                    // place of {0}.
                    doccumentGuidsString += documentGuid + "\r\n";
                }
                MessageBox.Show(CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.error.package.process.not.found").Replace("{0}", doccumentGuidsString), CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return processDatas;
        }

        public ICollection GetBPDDocumentProcessDatas(DocumentData documentData)
        {
            ArrayList pds = new ArrayList();
            // Every element of type "Process" in the document becomes a ProcessData, in the order
            // the query returns them.
            IList elements = new Element().GetElementQuery().GetElementDatas(documentData, "Process");
            foreach (ElementData elementData in elements)
            {
                pds.Add(new ProcessData(elementData));
            }
            return pds;
        }

        public static ArrayList GetAllBinaryDocumentTypes()
        {
            // Includes the BPD codes.
            return GetAllBinaryDocumentTypes(false);
        }
        /// <summary>
        /// The list holds the BPD codes unless ignoreBpd is set, then the Visio, Word, Excel and
        /// PowerPoint codes, then 1999. That makes eleven codes, or nine with ignoreBpd; for
        /// example, ignoreBpd true yields 1020, 1021, 1030, 1031, 1040, 1041, 1050, 1051, 1999.
        /// </summary>
        public static ArrayList GetAllBinaryDocumentTypes(bool ignoreBpd)
        {
            ArrayList documentTypes = new ArrayList();
            if (!ignoreBpd) 
                documentTypes.AddRange(GetBpdDocumentTypes());
            documentTypes.AddRange(GetVisioDocumentTypes());
            documentTypes.AddRange(GetWordDocumentTypes());
            documentTypes.AddRange(GetExcelDocumentTypes());
            documentTypes.AddRange(GetPowerPointDocumentTypes());
            documentTypes.Add(1999);
            return documentTypes;
        }

        public static ArrayList GetBpdDocumentTypes()
        {
            // Each type-list method builds a new list on every call, so callers can modify the
            // result freely; the Is methods also allocate one per test.
            ArrayList documentTypes = new ArrayList();
            documentTypes.Add(1000);
            documentTypes.Add(1001);
            return documentTypes;
        }

        public static bool IsBpdDocumentType(int documentType)
        {
            // Accepts 1000 or 1001 only.
            return GetBpdDocumentTypes().Contains(documentType);
        }

        public static ArrayList GetVisioDocumentTypes()
        {
            ArrayList documentTypes = new ArrayList();
            documentTypes.Add(1020);
            documentTypes.Add(1021);
            return documentTypes;
        }

        public static bool IsVisioDocumentType(int documentType)
        {
            // Accepts 1020 or 1021 only.
            return GetVisioDocumentTypes().Contains(documentType);
        }

        public static ArrayList GetVisioAndBpdIncludingTemplateDocumentTypes()
        {
            ArrayList documentTypes = new ArrayList();
            documentTypes.AddRange(GetVisioDocumentTypes());
            documentTypes.AddRange(GetBpdDocumentTypes());
            return documentTypes;
        }

        public static bool IsVisioOrBpdDocumentType(int documentType)
        {
            // Accepts 1000, 1001, 1020 and 1021; this is the test OpenDocument uses to send a
            // record to Visio.
            return GetVisioAndBpdIncludingTemplateDocumentTypes().Contains(documentType);
        }

        public static ArrayList GetVisioAndBpdTemplateDocumentTypes()
        {
            // Returns 1001 and 1021, the second code of the BPD pair and of the Visio pair.
            ArrayList documentTypes = new ArrayList();
            documentTypes.Add(1001);
            documentTypes.Add(1021);
            return documentTypes;
        }

        public static bool IsVisioOrBpdTemplateDocumentType(int documentType)
        {
            // True for 1001 or 1021 only.
            return GetVisioAndBpdTemplateDocumentTypes().Contains(documentType);
        }

        public static ArrayList GetPackageDocumentTypes()
        {
            // Code 2000 is the value OpenDocument, UpdateHeadDocument and CopyDocument treat as a
            // package.
            ArrayList documentTypes = new ArrayList();
            documentTypes.Add(2000);
            return documentTypes;
        }

        public static ArrayList GetWordDocumentTypes()
        {
            ArrayList documentTypes = new ArrayList();
            documentTypes.Add(1030);
            documentTypes.Add(1031);
            return documentTypes;
        }

        public static bool IsWordDocumentType(int documentType)
        {
            // Accepts 1030 or 1031 only.
            return GetWordDocumentTypes().Contains(documentType);
        }

        public static ArrayList GetExcelDocumentTypes()
        {
            ArrayList documentTypes = new ArrayList();
            documentTypes.Add(1040);
            documentTypes.Add(1041);
            return documentTypes;
        }

        public static bool IsExcelDocumentType(int documentType)
        {
            // Accepts 1040 or 1041 only.
            return GetExcelDocumentTypes().Contains(documentType);
        }

        public static ArrayList GetPowerPointDocumentTypes()
        {
            ArrayList documentTypes = new ArrayList();
            documentTypes.Add(1050);
            documentTypes.Add(1051);
            return documentTypes;
        }

        public static bool IsPowerPointDocumentType(int documentType)
        {
            // Accepts 1050 or 1051 only.
            return GetPowerPointDocumentTypes().Contains(documentType);
        }

        public static ArrayList GetAllDocumentTypes()
        {
            // All eleven binary codes followed by 2000, twelve in total.
            ArrayList documentTypes = new ArrayList();
            documentTypes.AddRange(GetAllBinaryDocumentTypes());
            documentTypes.AddRange(GetPackageDocumentTypes());
            return documentTypes;
        }

        public static bool IsBinaryDocumentType(int documentType)
        {
            // Tests the whole range 1000 to 1999, which is wider than the listed codes. For
            // example, 1010 is in no list but counts as binary, so OpenDocument hands such a file
            // to the shell.
            return ((documentType >= 1000) && (documentType <= 1999));
        }

        public DocumentData GetElementHeadRevision(string guid, int documentId)
        {
            //first try to get the element in document table
            DocumentData documentData = elementQuery.GetCurrentElementRevision(guid, documentId);
            // Beyond the existing note, the Restore fallback may also return null, and callers
            // such as UpdatePackageToHeadRevisions then leave the process as it is.
            if (documentData == null || documentData.CheckedOut)
            {
                //if it's not visible in document table or is currently checked
                //out then it was probably deleted after checkout. 
                //Getting it from the restore table is the correct fallback.
                documentData = elementQuery.GetRestoreElementRevision(guid, documentId);
            }

            return documentData;
        }

        public DocumentBinaryData GetDocumentBinaryData(int documentIdLoc, DocumentLocation documentLocation)
        {
            // The binary table is chosen from the location. An empty result gives null rather than
            // an exception.
            IList documentBinaryData =
                documentQuery.GetDocumentBinaryDataQuery(documentIdLoc, documentLocation,
                                                         TableNames.GetDocumentBinaryTableType(documentLocation));
            if (documentBinaryData.Count > 0)
                return ((DocumentBinaryData)(documentBinaryData[0]));
            return null;
        }

        public DocumentQuery GetDocumentQuery()
        {
            return documentQuery;
        }

        public ElementQuery GetElementQuery()
        {
            return elementQuery;
        }

        public string GetCheckoutUser(int documentId)
        {
            // Uses the first row's LockedBy. No row, or no lock, returns an empty string, never
            // null.
            IList documentDataList = documentQuery.GetDocumentDataQuery(documentId, false);
            if (documentDataList != null && documentDataList.Count > 0)
            {
                DocumentData documentData = ((DocumentData)(documentDataList[0]));
                if (documentData.LockedBy != null)
                    return documentData.LockedBy;
            }
            return string.Empty;
        }

        public IList GetDocumentPackageData(int documentIdLoc, DocumentLocation documentLocation)
        {
            // Repository and Restore have their own package queries; every other location uses the
            // History query.
            if (documentLocation == DocumentLocation.Repository)
                return documentQuery.GetDocumentPackageDataQuery(documentIdLoc);
            else if (documentLocation == DocumentLocation.Restore)
                return documentQuery.GetDocumentRestorePackageDataQuery(documentIdLoc);

            return documentQuery.GetDocumentHistoryPackageDataQuery(documentIdLoc);
        }

        public bool CheckoutDocument(DocumentData documentData)
        {
            // An existing lock returns true only when it belongs to the licensed user, and then no
            // second Restore copy is made. For example, LockedBy "a" with Username "b" returns
            // false and nothing is written.
            if (documentData.LockedBy != null)
            {
                return (documentData.LockedBy == License.License.Username);
            }
                
            //Build up the restore data
            CopyDocument(documentData, DocumentLocation.Repository, DocumentLocation.Restore);

            //Checkout the document
            documentQuery.CheckoutDocumentQuery(documentData);

            // The session is flushed so the Restore copy and the lock are written before the
            // caller goes on.
            DBAccess.Instance.FlushSession();

            return true;
        }

        /// <summary>
        /// Copies a record's header into the target location's table, then its binary or package
        /// data, and returns the new record. The global operation follows the
        /// begin-only-if-none-running pattern. Any failure is logged, marks the global operation as
        /// failed, and is replaced by a generic localized exception.
        /// </summary>
        public DocumentData CopyDocument(DocumentData sourceDocumentData, DocumentLocation sourceLocation,
            DocumentLocation targetLocation)
        {
            bool wasRan = false;
            if (!DBAccess.Instance.GlobalOperationIsRunning)
            {
                DBAccess.Instance.BeginGlobalOperation();
                wasRan = true;
            }

            DocumentData targetDocumentData;
            try
            {
                //Set the new document
                bool hasIconData = (sourceDocumentData.LnIcon != null);
                // int.MaxValue means no icon; the icon id is used only when LnIcon is present.
                int iconId = int.MaxValue;

                if (hasIconData)
                {
                    iconId = sourceDocumentData.IconId;
                }

                if (targetLocation == DocumentLocation.Repository)
                {
                    // Only a Repository target reloads icon data for the copy. Restore and History
                    // targets are built from the source alone, and the target class depends on the
                    // location.
                    targetDocumentData = new TDocument(sourceDocumentData);
                    if (hasIconData)
                        targetDocumentData.LnIcon = new DocumentIcon().GetIconData(iconId);
                }
                else if (targetLocation == DocumentLocation.Restore)
                {
                    targetDocumentData = new TDocumentRe(sourceDocumentData);
                }
                else
                {
                    targetDocumentData = new TDocumentHi(sourceDocumentData);
                }
                targetDocumentData.SaveDocumentData();

                int documentType;
                // For a Repository source the type is read from the record itself; for any other
                // source it is read from its LnDocument.
                if (sourceLocation == DocumentLocation.Repository)
                    documentType = sourceDocumentData.Type;
                else
                    documentType = sourceDocumentData.LnDocument.Type;

                // Binary codes 1000 to 1999 copy their binary row, code 2000 copies its package
                // rows, and any other type copies only the header.
                if (documentType >= 1000 && documentType <= 1999)
                    //A binary document still has own xml datas
                {
                    CopyBinaryDocument(sourceDocumentData, targetDocumentData, sourceLocation, targetLocation);
                }
                else if (documentType == 2000)
                {
                    CopyPackageDocument(sourceDocumentData, targetDocumentData);
                }
            }
            catch (Exception e)
            {
                PMLogger.Instance.Log(e);
                DBAccess.Instance.GlobalOperationErrorOccured = true;
                throw new Exception(CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.database.global.error"));
            }

            if (wasRan)
                DBAccess.Instance.CloseGlobalOperation();

            return targetDocumentData;
        }

        private void CopyPackageDocument(DocumentData sourceDocumentData, DocumentData destinationDocumentData)
        {
            // A source whose package data is not loaded is refreshed before the package rows are
            // copied.
            if (sourceDocumentData.DocumentPackageData == null)
            {
                DBAccess.Instance.Refresh(sourceDocumentData);
            }
            documentQuery.CopyPackageDocumentQuery(sourceDocumentData, destinationDocumentData);
        }


        private void CopyBinaryDocument(DocumentData sourceDocument, DocumentData targetDocument, DocumentLocation location,
                                        DocumentLocation targetLocation)
        {
            // The binary row is read from the source's location. The target class follows the
            // target location, and any location other than Repository or History gets the Restore
            // class.
            DocumentBinaryData documentBinaryDataSource =
                GetDocumentBinaryData(sourceDocument.DocumentId, location);

            DocumentBinaryData documentBinaryDataTemp;
            if (targetLocation == DocumentLocation.Repository)
            {
                documentBinaryDataTemp =
                    new TDocumentBinary(documentBinaryDataSource, targetDocument);
            }
            else if (targetLocation == DocumentLocation.History)
            {
                documentBinaryDataTemp =
                    new TDocumentBinaryHi(documentBinaryDataSource, targetDocument);
            }
            else
            {
                documentBinaryDataTemp =
                    new TDocumentBinaryRe(documentBinaryDataSource, targetDocument);
            }
            documentBinaryDataTemp.Save();
        }

        public ArrayList GetHeadDocumentDatasByGuid(string documentGuid)
        {
            ArrayList documentDatas = new ArrayList();
            // Each row gives a document and its folder document; the folder document's FolderId is
            // copied onto the document, giving one entry per filing.
            IList documentShortcutList = documentQuery.GetDocumentShortcutDatasByGuidQuery(documentGuid);
            if (documentShortcutList != null && documentShortcutList.Count > 0)
            {
                DocumentData documentData;
                FolderDocumentData folderDocumentData;
                foreach (IList documentShortcutData in documentShortcutList)
                {
                    documentData =
                        (DocumentData)(documentShortcutData[(int)QueryArrangementType.DOCUMENT_DATA]);
                    folderDocumentData =
                        (TFolderDocument)(documentShortcutData[(int)QueryArrangementType.FOLDER_DOCUMENT_DATA]);
                    documentData.FolderId = folderDocumentData.FolderId;
                    documentDatas.Add(documentData);
                }
            }
            return documentDatas;
        }

        public ArrayList GetHeadDocumentDatasByFilename(string filename)
        {
            ArrayList documentDatas = new ArrayList();
            bool wasRan = false;
            try
            {
                // Same global operation pattern as above. Errors are not rethrown: a flag on
                // DBAccess is set and whatever was collected so far is returned.
                if (!DBAccess.Instance.GlobalOperationIsRunning)
                {
                    DBAccess.Instance.BeginGlobalOperation();
                    wasRan = true;
                }
                IList documentShortcutList = documentQuery.GetDocumentShortcutDatasByFilenameQuery(filename);
                if (documentShortcutList != null && documentShortcutList.Count > 0)
                {
                    DocumentData documentData;
                    FolderDocumentData folderDocumentData;
                    foreach (IList documentShortcutData in documentShortcutList)
                    {
                        documentData = (DocumentData)(documentShortcutData[0]);
                        // A row without a folder document gets a new one whose FolderId is
                        // int.MaxValue and whose Grants are null, so such a record's FolderId
                        // reads int.MaxValue, meaning unfiled.
                        if (documentShortcutData[(int)QueryArrangementType.FOLDER_DOCUMENT_DATA] != null)
                        {
                            folderDocumentData =
                                (TFolderDocument)(documentShortcutData[(int)QueryArrangementType.FOLDER_DOCUMENT_DATA]);
                        }
                        else
                        {
                            folderDocumentData = new TFolderDocument();
                            folderDocumentData.FolderData.FolderId = int.MaxValue;
                            folderDocumentData.Grants = null;
                        }
                        documentData.FolderId = folderDocumentData.FolderId;
                        documentDatas.Add(documentData);
                    }
                }
            }
            catch
            {
                DBAccess.Instance.ErrorOccuredDuringOperation = true;
            }

            if (wasRan)
                DBAccess.Instance.CloseGlobalOperation();
            return documentDatas;
        }

        public int UniqueCopyDocument(Microsoft.Office.Interop.Visio.InvisibleAppClass visApp, int documentId)
        {
            // Uses the head record. When the id does not match exactly one row,
            // GetHeadDocumentData returns null and this returns -1.
            return UniqueCopyDocument(visApp, GetHeadDocumentData(documentId));
        }

        public int UniqueCopyDocument(Microsoft.Office.Interop.Visio.InvisibleAppClass visApp, DocumentData documentData)
        {
            if (documentData == null)
                return -1;

            // Codes 1000 and 1001 copy through RepositoryUniqueCopy using the Visio application,
            // 2000 copies a package, and any other code copies the header, plus the binary row for
            // codes 1000 to 1999. Each path returns the new DocumentId, or -1 for a null record.
            switch (documentData.Type)
            {
                case 1000:
                case 1001:
                    return UniqueCopyBPDDocument(visApp, documentData);

                case 2000:
                    return UniqueCopyPackageDocument(documentData);

                default:
                    return UniqueCopyAnyDocument(documentData);
            }
        }

        private static int UniqueCopyBPDDocument(Microsoft.Office.Interop.Visio.InvisibleAppClass visApp,
                                          DocumentData documentData)
        {
            RepositoryUniqueCopy copy = new RepositoryUniqueCopy();
            return copy.UniqueCopyBPD(visApp, documentData);
        }

        private int UniqueCopyPackageDocument(DocumentData sourceDocument)
        {
            if (sourceDocument == null)
                return -1;

            // A new header row is created first, and the package rows are then copied onto it.
            DocumentData documentData = UniqueCopyDocumentTableEntry(sourceDocument);

            if (sourceDocument.Type == 2000)
            {
                CopyPackageDocument(sourceDocument, documentData);
            }
            return documentData.DocumentId;
        }

        private int UniqueCopyAnyDocument(DocumentData documentData)
        {
            if (documentData == null)
                return -1;

            DocumentData channeledDocument = UniqueCopyDocumentTableEntry(documentData);
            if (documentData.Type >= 1000 && documentData.Type <= 1999)
            {
                // The binary row is read from the source's own location and always written into
                // Repository.
                CopyBinaryDocument(documentData, channeledDocument, documentData.Location, DocumentLocation.Repository);
            }

            return channeledDocument.DocumentId;
        }

        private DocumentData UniqueCopyDocumentTableEntry(DocumentData sourceDocument)
        {
            if (sourceDocument == null)
                return null;

            bool hasIconData = (sourceDocument.LnIcon != null);
            int iconId = int.MaxValue;
            if (hasIconData)
            {
                iconId = sourceDocument.LnIcon.IconId;
            }

            // Each copy gets a fresh GUID and revision "1" and is created in the Repository table,
            // so it starts its own history, unrelated to the source's GUID.
            string guid = Guid.NewGuid().ToString();

            return documentQuery.CopyDocumentQuery(sourceDocument.Type, guid,
                                                  hasIconData,
                                                  iconId,
                                                  sourceDocument.ForeignId,
                                                   sourceDocument.Name,
                                                  sourceDocument.Filename,
                                                  sourceDocument.Author,
                                                  sourceDocument.Version,
                                                  Revision.MakeFromDisplayRevision("1").ToString(),
                                                  sourceDocument.Description,
                                                  sourceDocument.Keywords,
                                                  TableNames.GetDocumentTableName(DocumentLocation.Repository),
                                                  DocumentLocation.Repository);
        }

        public DocumentData[] DocumentSearch(string name,
                                              string keywords,
                                              string author,
                                              string filename,
                                              string version,
                                              DateTime created,
                                              DateTime modified,
                                              Revision fromRevision,
                                              Revision toRevision,
                                              bool includeHistory,
                                              int folderId,
                                              bool includeSubfolders,
                                              ICollection documentTypes, string folderIdsForSearch)
        {
            // Begins a global operation without checking for a running one, and closes it at the
            // end.
            DBAccess.Instance.BeginGlobalOperation();

            string sqlInFolder = "";
            string sqlKeywords = "";
            ArrayList paramsValues = new ArrayList();
            Hashtable keywordParams = new Hashtable();

            if (folderId != int.MaxValue)
            {
                // The folder id list is passed through GetSafeFolderIds before it is placed inside
                // the query text.
                sqlInFolder = " and (fd.LnFolder.FolderId in " + GetSafeFolderIds(folderIdsForSearch) + ")";
            }

            int paramCounter = 0;
            if (keywords.Length > 0)
            {
                string[] keywordArray = keywords.Split(';');
                string sqlAnd = "";
                sqlKeywords = " and (";
                foreach (string keyword in keywordArray)
                {
                    // Keywords split on ';'. Each one has * and ? replaced by %, is trimmed and
                    // wrapped in %, and must match, since terms are joined by "and". For example,
                    // "proc*; test" gives k0 "%proc%%" and k1 "%test%", producing " and
                    // (d.Keywords like :k0 and d.Keywords like :k1 )".
                    string paramString = "%" + keyword.Replace("*", "%").Replace("?", "%").Trim() + "%";
                    paramsValues.Add(paramString);
                    sqlKeywords += sqlAnd + "d.Keywords like :k" + paramCounter;
                    sqlAnd = " and ";
                    keywordParams.Add("k" + paramCounter, paramString);
                    paramCounter++;
                }
                sqlKeywords += " )";
            }

            //Now compose all documents
            ArrayList documentsResult = new ArrayList();

            //Get documents from the Database and compose a list of DocumentShortcutDatas
            int maxResults = Configuration.MaximumSearchResults;

            // do current 
            IList resultList;
            DocumentData[] shortcutResult;

            // int.MaxValue as folder searches only unreferenced documents, and includeHistory has
            // no effect then.
            if (folderId == int.MaxValue)
            {
                resultList = documentQuery.GetUnreferencedDocuments(name, keywordParams, author, filename,
                                                                     version, created, modified,
                                                                     fromRevision,
                                                                     toRevision,
                                                                     folderId, documentTypes,
                                                                     sqlInFolder, sqlKeywords, maxResults);
                shortcutResult = GetShortcutDataFromList(resultList);
                if (shortcutResult != null)
                    documentsResult.AddRange(shortcutResult);
            }
            else
            {
                // Any other folder searches current documents first, with the full result cap.
                resultList = documentQuery.GetCurrentDocuments(name, keywordParams, author, filename,
                                                                     version, created, modified,
                                                                     fromRevision,
                                                                     toRevision,
                                                                     folderId, documentTypes,
                                                                     sqlInFolder, sqlKeywords, maxResults);
                shortcutResult = GetShortcutDataFromList(resultList);
                if (shortcutResult != null)
                    documentsResult.AddRange(shortcutResult);

                // do restore 
                if (includeHistory)
                {
                    // Restore and History share whatever the cap leaves. For example, with a
                    // maximum of 100 and 60 current hits, Restore may return up to 40; if it
                    // returns 30, History may return up to 10.
                    maxResults = Configuration.MaximumSearchResults - documentsResult.Count;

                    resultList = documentQuery.GetRestoreDocuments(name, keywordParams, author, filename,
                                                                         version, created, modified,
                                                                         fromRevision,
                                                                         toRevision,
                                                                         folderId, documentTypes,
                                                                         sqlInFolder, sqlKeywords, maxResults);
                    shortcutResult = GetShortcutDataFromList(resultList);
                    if (shortcutResult != null)
                        documentsResult.AddRange(shortcutResult);

                    // do history 
                    maxResults = Configuration.MaximumSearchResults - documentsResult.Count;
                    resultList = documentQuery.GetHistoryDocuments(name, keywordParams, author, filename,
                                                                         version, created, modified,
                                                                         fromRevision,
                                                                         toRevision,
                                                                         folderId, documentTypes,
                                                                         sqlInFolder, sqlKeywords, maxResults);
                    shortcutResult = GetShortcutDataFromList(resultList);
                    if (shortcutResult != null)
                        documentsResult.AddRange(shortcutResult);
                }
            }
            DBAccess.Instance.CloseGlobalOperation();

            // The results are returned as a typed array, in the order current, restore, history.
            return (DocumentData[])documentsResult.ToArray(typeof(DocumentData));
        }

        private static string GetSafeFolderIds(string folderIds)
        {
            if (folderIds == null)
                return string.Empty;

            // only digits, separators and brackets may reach the query
            System.Text.StringBuilder safeFolderIds = new System.Text.StringBuilder();
            foreach (char character in folderIds)
            {
                // For example, "(1, 2);x" becomes "(1, 2)". A null input yields an empty string.
                if ((character >= '0' && character <= '9') || character == ',' || character == '(' || character == ')' || character == '-' || character == ' ')
                    safeFolderIds.Append(character);
            }
            return safeFolderIds.ToString();
        }

        private static DocumentData[] GetShortcutDataFromList(IList resultList)
        {
            ArrayList documentsResult = new ArrayList();

            // Each result row is a list of objects. If a row holds several documents or folders,
            // the last of each wins.
            if (resultList != null && resultList.Count > 0)
            {
                FolderData folderData;
                DocumentData documentData;
                foreach (IList currentResult in resultList)
                {
                    documentData = null;
                    folderData = null;
                    foreach (object currentResultObject in currentResult)
                    {
                        if (currentResultObject is DocumentData)
                        {
                            documentData =
                                ((DocumentData)(currentResultObject));
                        }
                        else if (currentResultObject is FolderData)
                        {
                            folderData =
                                ((FolderData)(currentResultObject));
                        }
                    }
                    if (documentData != null)
                    {
                        // A row without a folder sets FolderId to 0, and a row without a document
                        // is dropped. The method returns an empty array, never null.
                        documentData.FolderId = (folderData != null) ? folderData.FolderId : 0;
                        documentsResult.Add(documentData);
                    } 
                }
            }
            return (DocumentData[])documentsResult.ToArray(typeof(DocumentData));
        }

        public IEnumerable GetDocumentKeywordsComplete(int id)
        {
            // Passes the id straight to the query and returns its result.
            return documentQuery.GetDocumentKeywordsCompleteQuery(id);
        }

        public bool RenameDocument(int id, string name)
        {
            // The query's own boolean result is returned unchanged.
            return documentQuery.RenameDocumentQuery(id, name);
        }

        public void UpdateBinaryDocumentImplementations(int id, byte[] content, string xml_backsync)
        {
            // Writes the content and backsync XML for the id through one query call.
            documentQuery.UpdateBinaryDocumentImplementationsQuery(id, content, xml_backsync);
        }

        public string GetDocumentBinaryContentChecksum(DocumentData data)
        {
            // The checksum is read from the binary table that belongs to the record's location.
            string tableName = TableNames.GetDocumentBinaryTableName(data.Location);
            return documentQuery.GetDocumentBinaryContentChecksumQuery(data, tableName);
        }   
	}
}
