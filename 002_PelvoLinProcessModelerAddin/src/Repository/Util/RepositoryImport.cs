/*
 * Imports files and folders from disk into the repository, all inside one database global
 * operation, while a progress form and a result dialog are shown. Import calls ImportFiles, which
 * splits the paths into folders and documents. ImportFiles brings in documents oldest first
 * through a hidden Visio instance via ImportDocument, then recurses into subfolders through
 * ImportFolder. Each failure is logged, shown on both forms and kept in importFailures as "path
 * [message]", and only a whole-import cancellation escapes the per-item catch blocks. The two
 * "always" flags are shared by every file, so an "all" choice made for one conflict decides the
 * later ones without asking again.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Addin.Repository.Explorer;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Core.Exception;
using PelvoLin.ProcessModeler.Core.Output;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Addin.Repository.License;
using PelvoLin.ProcessModeler.Database.Transport;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer;
using Visio = Microsoft.Office.Interop.Visio;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
	/// <summary>
	/// Holds per-run state (forms, failure list, "always" flags, Visio instance). With the first
	/// constructor, the forms used by the private methods exist only after Import has created them.
	/// </summary>
	public class RepositoryImport
    {
        /// <summary>
        /// Brought to front when Import ends; stays null for unattended use.
        /// </summary>
        private readonly Control callingControl;
        /// <summary>
        /// Entries have the form "path [message]", and CountTopLevelFailures depends on exactly
        /// that prefix.
        /// </summary>
        private readonly ArrayList importFailures = new ArrayList();
        private ListedImportForm listedImportForm;
        private ImportResultForm  importResultForm;
        private readonly string progressInfoBase;
        /// <summary>
        /// Set to true when the user picks an "all" revision choice, and never reset on this
        /// instance, so it also applies to later Import calls.
        /// </summary>
        private bool alwaysCreateNewRevision;
        /// <summary>
        /// Takes precedence over alwaysCreateNewRevision when both are set: IDs are regenerated and
        /// the related-document action becomes NewDocumentAll.
        /// </summary>
        private bool alwaysCreateNewDocument;
        /// <summary>
        /// Reset at the start of each ImportDocument and set in its catch, so the success status is
        /// reported only for files that reached the end.
        /// </summary>
        private bool singleImportFailed;
        /// <summary>
        /// Overwritten on each ImportFiles call, including the nested calls made for subfolders;
        /// KillInvisibleApplication checks only that it is non-null.
        /// </summary>
        private Visio.InvisibleAppClass visApp = null;
        private readonly bool autoCommit = false;

        #region constructor

        /// <summary>
        /// Interactive use: the "always" flags start from configuration, so conflicts may raise
        /// dialogs, and the result dialog decides commit or rollback.
        /// </summary>
        public RepositoryImport(Control callingControl)
		{
            this.callingControl = callingControl;
            progressInfoBase = CoreResourceHelper.Instance.GetStringValue("pmr.importing");
            alwaysCreateNewRevision = Database.Configuration.Configuration.AlwaysCreateNewRevision;
            alwaysCreateNewDocument = Database.Configuration.Configuration.AlwaysCreateNewDocument;
		}

        /// <summary>
        /// The constructor for unattended use: no caller to refocus, no prompts, since both
        /// "always" flags start true, and the global operation is committed, unless the import
        /// failed, without showing the result dialog.
        /// </summary>
        public RepositoryImport(bool autoCommit)
        {
            this.autoCommit = autoCommit;
            this.callingControl = null;
            progressInfoBase = CoreResourceHelper.Instance.GetStringValue("pmr.importing");
            alwaysCreateNewRevision = true;
            alwaysCreateNewDocument = true;

            listedImportForm = new ListedImportForm();
            importResultForm = new ImportResultForm();
        }

	    #endregion

        #region public methods

        /// <summary>
        /// Runs one import of the given top-level paths into folderId and always ends the global
        /// operation, either committing or rolling back. The result text and the OK button are
        /// chosen in priority order: a database error, then all top-level paths failed, then some
        /// failures, then full success. Example: with files {A.vpd, B.pdf}, where only B fails, the
        /// text is the partial message and OK is enabled. An empty array gives 0 == 0 in the second
        /// test, so it is reported as all failed and rolled back.
        /// </summary>
        public void Import(string [] files, int folderId)
        {
            listedImportForm = ListedImportForm.ShowProgressForm(null, CoreResourceHelper.Instance.GetStringValue("pmr.import"),"", CoreResourceHelper.Instance.GetStringValue("pmr.import.cancel"));
            // Fresh forms and a cleared failure list keep statuses from an earlier run on this
            // instance out of this one.
            importResultForm = new ImportResultForm();
            importFailures.Clear();
            // Read only on the autoCommit path, where it mirrors whether OK would have been
            // enabled.
            bool canCommit = false;
            try
            {
        		
                // Every write from this import runs inside one global operation. Only the OK
                // button of the result dialog (or autoCommit, where OK would be enabled) commits
                // it; any other close rolls it back.
                DBAccess.Instance.BeginGlobalOperation();
                // Cancellation arrives here as ImportCanceledByUserException; other per-file
                // errors are recorded in importFailures instead of being thrown.
                ImportFiles(files, folderId);
                
                // Set before the result dialog is shown with this form as its owner.
                listedImportForm.Hold = true;

                if (DBAccess.Instance.GlobalOperationErrorOccured)
                {
                    importResultForm.setInfo(CoreResourceHelper.Instance.GetStringValue("pmr.error.import.failed"));
                    importResultForm.SetOkButtonEnabled(false);
                }
                else if (CountTopLevelFailures(files) == files.Length)
                {
                    importResultForm.setInfo(CoreResourceHelper.Instance.GetStringValue("pmr.import.failed.all"));
                    importResultForm.SetOkButtonEnabled(false);
                }
                else if (importFailures.Count > 0)
                {
                    importResultForm.setInfo(CoreResourceHelper.Instance.GetStringValue("pmr.import.failed.part"));
                    importResultForm.SetOkButtonEnabled(true);
                    canCommit = true;
                }
                else
                {
                    importResultForm.setInfo(CoreResourceHelper.Instance.GetStringValue("pmr.import.successful"));
                    importResultForm.SetOkButtonEnabled(true);
                    canCommit = true;
                }
            }
            catch(Exception ex)
            {
                // Both exception branches leave OK disabled, so the user can only roll back.
                listedImportForm.Hold = true;

                if (ex is ImportCanceledByUserException)
                {
                    importResultForm.setInfo(CoreResourceHelper.Instance.GetStringValue("pmr.import.failed.canceledbyuser"));
                    importResultForm.SetOkButtonEnabled(false);
                }
                else
                {
                    PMLogger.Instance.ErrorLog(GetType(), ex.Message);
                    PMLogger.Instance.DebugLog(ex);

                    importResultForm.setInfo(ex.Message + "\n\n" + CoreResourceHelper.Instance.GetStringValue("pmr.error.import.failed"));
                    importResultForm.SetOkButtonEnabled(false);
                }
            }
            finally
            {
                // The form may be owned by another thread; BeginInvoke runs UpdateState on that
                // thread without waiting, while the else branch does the same work directly.
                if (listedImportForm.InvokeRequired)
                {
                    listedImportForm.BeginInvoke(new UpdateStateDelegate(UpdateState));
                }
                else
                {
                    listedImportForm.Hold = true;
                    listedImportForm.Visible = false;
                    listedImportForm.Cursor = Cursors.Default;
                }

                // Pending session writes are flushed before the global operation is closed or
                // rolled back, so they belong to that decision.
                DBAccess.Instance.FlushSession();
                System.Threading.Thread.Sleep(50);

                if (autoCommit)
                {
                    if (canCommit)
                    {
                        DBAccess.Instance.CloseGlobalOperation();
                    }
                    else
                    {
                        DBAccess.Instance.RollbackActiveGlobalOperation();
                    }
                }
                else
                {
                    // Only DialogResult.OK commits; closing the dialog any other way rolls back
                    // every write of this import.
                    if (importResultForm.ShowDialog(listedImportForm) == DialogResult.OK)
                    {
                        DBAccess.Instance.CloseGlobalOperation();
                    }
                    else
                    {
                        DBAccess.Instance.RollbackActiveGlobalOperation();
                    }
                }
                
                // Closed after commit or rollback, since it served as owner of the result dialog.
                listedImportForm.CloseProgressForm();
            }

            // Reached after the finally block only if nothing escaped it.
            BringCallerToFront();
        }

        private delegate void UpdateStateDelegate();

        /// <summary>
        /// Same steps as the direct branch in Import's finally block, meant to run through
        /// BeginInvoke on the form's thread.
        /// </summary>
        private void UpdateState()
        {
            listedImportForm.Hold = true;
            listedImportForm.Visible = false;
            listedImportForm.Cursor = Cursors.Default;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Imports one directory level into folderId, documents first and then folders. A path
        /// counts as a folder when Directory.Exists is true, and anything else is treated as a
        /// file. The Hashtable is keyed by bare folder name, so two folder paths with the same name
        /// throw on Add.
        /// </summary>
        public void ImportFiles(string [] files, int folderId)
        {
            Hashtable folders = new Hashtable();
            ArrayList vpdFiles = new ArrayList();

            foreach (string strFile in files)
            {
                string strName = Path.GetFileName(strFile);
                if (Directory.Exists(strFile))
                {
                    folders.Add(strName, strFile);
                }
                else
                {
                    // The last write time is stored for sorting, and entries stay as full paths so
                    // ImportDocument can copy the original file.
                    vpdFiles.Add(new FileDateCompare(strFile, File.GetLastWriteTime(strFile)));
                }
            }

            //kick all related folders...
            foreach (FileDateCompare fileDate in vpdFiles)
            {
				// A folder named after a document plus "_related" is not imported as a folder.
				// Example: "Order.vpd" removes the key "Order_related".
				folders.Remove(Path.GetFileNameWithoutExtension(fileDate.filePath) + "_related");
            }

            // Sorts by last write time ascending, so the oldest file is imported first.
            vpdFiles.Sort();

            //import documents
            ArrayList sorted = (ArrayList)vpdFiles.Clone();

            try
            {
                // One hidden Visio instance serves every document of this level and is quit in the
                // finally block.
                visApp = new Visio.InvisibleAppClass();

                foreach (FileDateCompare fileDate in sorted)
                {
                    ImportDocument(visApp, fileDate.filePath, fileDate.fileName, folderId);
                }
            }
            catch (Exception ex)
            {
                // Only a whole-import cancellation leaves from here. Other exceptions stop the
                // document loop, and folder import still follows.
                if (ex is ImportCanceledByUserException)
                {
                    throw;
                }
            }
            finally
            {
                DBAccess.Instance.FlushSession();

                //  close visio
                if (visApp != null)
                {
                    visApp.Quit();
                }
            }

            DBAccess.Instance.FlushSession();

            //import folders
            sorted.Clear();
            // Only folder names whose paths survived the "_related" filter remain.
            sorted.AddRange(folders.Keys);
            // Folders are imported in alphabetical name order, looked up through the Hashtable for
            // their full path.
            sorted.Sort();

            foreach (string strFolderName in sorted)
            {
                ImportFolder((string)folders[strFolderName], strFolderName, folderId);
            }
        }

        /// <summary>
        /// Maps a disk folder onto a repository folder under parentId. It reuses a child with the
        /// same name, or creates one that inherits the parent's group rights, and recurses into its
        /// entries only with Save permission. Errors are recorded against this folder's path; a
        /// whole-import cancellation is rethrown.
        /// </summary>
        public void ImportFolder(string file, string foldername, int parentId)
        {
            ShowProgress(file);

            try
            {
                //is the folder already existing on the repository?
                int folderId;
                Folder myFolder = new Folder();
                FolderData childFolder = myFolder.GetChildFolderDataByName(parentId, foldername);
                
                //if that folder doesn't exist...
                if (childFolder == null)
                {
                    //create the folder
                    var data = new TFolder();
                    data.LnParent = new TFolder(parentId);
                    data.Name = foldername;

                    folderId = myFolder.InsertFolder(data).FolderId;

                    //copy group rights from parent folder
                    var myGroup = new Group();
                    // A new folder starts with the same group relations as its parent, so the
                    // permission check below sees the parent's rights.
                    myGroup.InsertFolderGroupRelations(folderId, myGroup.GetGroupDatasOfFolder(parentId));
                }
                else
                {
                    folderId = childFolder.FolderId;
                }

                if (new FolderAccessPermission(folderId).HasPermission(RepositoryFunction.Save))
                {
                    // Recursion: each entry of the folder goes through the same file/folder split
                    // and ordering.
                    ImportFiles(Directory.GetFileSystemEntries(file), folderId);    
                }
                else
                {
                    PMLogger.Instance.ErrorLog(CoreResourceHelper.Instance.GetStringValue("pmr.error.permission.write"));
                    // Caught below and recorded as a failure of this folder path, so none of its
                    // contents are imported.
                    throw new RepositoryException(CoreResourceHelper.Instance.GetStringValue("pmr.error.permission.write"));
                }

                
            }
            catch (Exception ex)
            {
                // A failure here is listed under the folder path. Failures of files inside it are
                // listed under their own paths and do not count as top-level failures in Import.
                PMLogger.Instance.Log(ex);

                AddImportFailure(file, ex);
                listedImportForm.SetImportStatus(false, Path.GetFileName(file), ex.Message) ;
                importResultForm.SetImportStatus(false, Path.GetFileName(file), ex.Message);

                if (ex is ImportCanceledByUserException)
                {
                    throw;
                }
            }
            
            // Reached after success or a recorded failure, so the user can still cancel between
            // folders.
            CheckProgressCanceledWithMessage();
        }

        /// <summary>
        /// Imports one file and advances validation steps 0 to 6 on the progress form. A Visio/BPD
        /// file is opened from a temporary copy, and its diagram gets IDs, revision, embedded data
        /// and transport XML before it is saved. Then an existing document to revise is chosen: by
        /// GUID for diagrams, or by filename for types IsBpdDocumentType rejects. The record and
        /// binary are stored. A single-file cancellation or error is recorded and the import goes
        /// on; a whole-import cancellation is rethrown.
        /// </summary>
        private void ImportDocument(Visio.IVInvisibleApp visioApplication, string file, string filename, int folderId)
        {
            System.Threading.Thread.Sleep(50);
            ShowProgress(file);
            listedImportForm.resetValidationSteps();
            singleImportFailed = false;

            //opened document
            Visio.Document visDoc = null;
            InvisibleVisioDocument visDiagramDoc = null;

            // The same instance serves the GUID and filename lookups and the XML formatting below.
            var docCode = new Document();
            // Non-null means this file becomes a new revision of that document; null means a new
            // document.
            DocumentData relatedDocumentData = null;

            try
            {
                // new metadata
                var newDocumentGuid = Guid.NewGuid().ToString();
                var newDocumentRevision = new Revision();
                var newDocumentName = Path.GetFileNameWithoutExtension(file);
                // Example: for a file named ".vpd" the name without extension is empty, so ".vpd"
                // itself becomes the name.
                if(newDocumentName.Equals(string.Empty))
                {
                    newDocumentName = Path.GetFileName(file);
                }

                int newType = RelatedDocumentHelper.GetDocumentTypeByFilename(file);
                
                string newAuthor = License.License.Username;
                string newDescription = string.Empty;
                string version = string.Empty;
                string keywords = string.Empty;
                string newXmlDiagram = null;
                string newXmlVisio = null;
                string newXmlBacksync = null;

                //  this is a temporary copy of the file
                var temporaryFilename = FileManagement.GetTemporaryFile(filename, true);
                // All later work, including Visio edits and the bytes that are stored, uses this
                // copy, so the source file on disk is left unchanged.
                File.Copy(file, temporaryFilename);

                listedImportForm.validateStep(0, true);

                //  check each file, files with *.vpd or *.vpds extensions need some
                //  special switchboard features
                if (Document.IsVisioOrBpdDocumentType(newType) && visioApplication != null)
                {
                    //open the file in visio
                    visDoc = visioApplication.Documents.OpenEx(temporaryFilename, (short)Visio.VisOpenSaveArgs.visOpenRW
                        + (short)Visio.VisOpenSaveArgs.visOpenHidden + (short)Visio.VisOpenSaveArgs.visOpenMacrosDisabled);

                    listedImportForm.validateStep(1, true);

                    CheckProgressCanceledWithMessage();
                    
                    // Diagram may come back null, and then the file is closed unchanged and stored
                    // through SaveFileToRepository.
                    visDiagramDoc = InvisibleVisioDocument.Make(visDoc);

                    listedImportForm.validateStep(2, true);

                    CheckProgressCanceledWithMessage();

                    if (visDiagramDoc.Diagram != null)
                    {
                        // get type
                        if (newType == 1021)
                        {
                            newType = 1001;
                        }
                        else
                        {
                            newType = 1000;
                        }

                        // get id for new document, generate new one if always new
                        if (alwaysCreateNewDocument)
                        {
                            //  we neet to generate a new id and update the shapegeometries
                            //  global for the whole diagram...
                            UniqueCopyHelper.Instance.CreateUniqueIDsForAllElements(visDiagramDoc);
                        }

                        // Read after any ID regeneration, so it reflects the new IDs when a new
                        // document is forced.
                        newDocumentGuid = ((BPMNObject)visDiagramDoc.Diagram).GetId();
                        newDocumentName = ((BPMNObject)visDiagramDoc.Diagram).GetName();
                        if(newDocumentName.Equals(string.Empty))
                        {
                            // Falls back to the file name when the diagram has no name.
                            newDocumentName = Path.GetFileNameWithoutExtension(filename);
                        }
                        newAuthor = ((BPMNObject) visDiagramDoc.Diagram).GetAttributeByName("Author").ToString();
                        version = ((BPMNObject)visDiagramDoc.Diagram).GetAttributeByName("Version").ToString();

                        // if it is new or copied document, check if a document of this guid exists
                        ArrayList documentDatas = docCode.GetHeadDocumentDatasByGuid(newDocumentGuid);

                        // check for identical resource id's
                        if (documentDatas.Count > 0)
                        {
                            if (alwaysCreateNewRevision)
                            {
                                // No dialog here: a default candidate is picked for this folder.
                                relatedDocumentData = RepositoryImportForm.GetDefaultSelection(documentDatas, folderId, true);
                            }
                            else
                            {
                                CheckProgressCanceled();

                                // Hold is raised while a modal dialog owned by the progress form
                                // is open and lowered after it.
                                listedImportForm.Hold = true;
                                RepositoryImportForm resourceForm = new RepositoryImportForm();
                                resourceForm.Init(documentDatas, folderId, true);
                                resourceForm.ShowDialog(listedImportForm);

                                if (resourceForm.Action == Explorer.Actions.NewRevision
                                    || resourceForm.Action == Explorer.Actions.NewRevisionAll)
                                {
                                    relatedDocumentData = resourceForm.DocumentData;
                                    if (resourceForm.Action == Explorer.Actions.NewRevisionAll)
                                    {
                                        alwaysCreateNewRevision = true;
                                    }
                                }
                                else if (resourceForm.Action == Explorer.Actions.NewDocument
                                    || resourceForm.Action == Explorer.Actions.NewDocumentAll)
                                {
                                    // Choosing a new document needs fresh IDs, so the diagram no
                                    // longer carries an existing document's GUID.
                                    UniqueCopyHelper.Instance.CreateUniqueIDsForAllElements(visDiagramDoc);
                                    newDocumentGuid = ((BPMNObject)visDiagramDoc.Diagram).GetId();

                                    if (resourceForm.Action == Explorer.Actions.NewDocumentAll)
                                    {
                                        alwaysCreateNewDocument = true;
                                    }
                                }
                                else if (resourceForm.Action == Explorer.Actions.CancelAll)
                                {
                                    throw new ImportCanceledByUserException();
                                }
                                else if (resourceForm.Action == Explorer.Actions.Cancel)
                                {
                                    // Unlike ImportCanceledByUserException, this type is not
                                    // rethrown by the catch below: only this file is recorded as
                                    // failed and the import continues.
                                    throw new ImportSingleFileCanceledByUserException();
                                }

                                resourceForm.Hide();

                                listedImportForm.Hold = false; 
                            }
                        }

                        // load related documents information
                        visDiagramDoc.RelatedDocumentHelper.LoadRelatedDocumentsInformation(visDiagramDoc.Diagram,
                            RepositoryDocument.Make(visDoc), file, false);

                        listedImportForm.validateStep(3, true);

                        CheckProgressCanceledWithMessage();
                        
                        // save related documents to the repository
                        Actions action = Explorer.Actions.Ask;
                        if (alwaysCreateNewDocument)
                        {
                            action = Explorer.Actions.NewDocumentAll;
                        }
                        else if (alwaysCreateNewRevision)
                        {
                            action = Explorer.Actions.NewRevisionAll;
                        }
                        
                        visDiagramDoc.RelatedDocumentHelper.SaveRelatedDocumentsToRepository(true,
                            FolderData.GetFolder(folderId), ref action, listedImportForm, importResultForm, false);

                        if (action == Explorer.Actions.NewDocumentAll)
                        {
                            alwaysCreateNewDocument = true;
                        }
                        else if (action == Explorer.Actions.NewRevisionAll)
                        {
                            alwaysCreateNewRevision = true;
                        }
                        else if (action == Explorer.Actions.CancelAll)
                        {
                            throw new ImportCanceledByUserException();
                        }

                        // Shapes and formulas added for editing are stripped before the diagram is
                        // serialized.
                        CheckProgressCanceledWithMessage();

                        // remove additional shapes and formulas for export
                        RepositoryDocument.Remove(visDoc);
                        
                        //  if a revision could be found, increment revision
                        if (relatedDocumentData != null)
                        {
                            newDocumentRevision = relatedDocumentData.Revision.CreateIncrement();
                        }

                        // set revision number to document properties
                        visDiagramDoc.Diagram.SetSDARevision(newDocumentRevision.DisplayRevision);

                        var output = new SimpleXmlOutput();
                        Visio.Shape shape1;
                        // Visio's Pages collection is 1-based, so this is the first page's sheet,
                        // and the encoded diagram is stored in its Prop.data property.
                        shape1 = visDoc.Pages[1].PageSheet;
                        string base64Encoded = output.GetXmlDiagramBase64Encoded(visDiagramDoc.Diagram, true, false);
                        ShapeUpdater.UpdateCustomProperty(shape1, "Prop.data", base64Encoded);

                        //  create transport xml
                        newXmlDiagram = docCode.GetFormatedXmlString(output.GetXmlDiagramNode(
                            visDiagramDoc.Diagram, true, true));
                        newXmlVisio = docCode.GetFormatedXmlString(output.GetXmlVisioNode(
                            visDiagramDoc.Diagram));
                        newXmlBacksync = docCode.GetFormatedXmlString(visDiagramDoc.DiagramImplementations.CreateDocument().DocumentElement);

                        //  finally save changes to visio file
                        visDoc.Save();
                    }

                    // Marking the document as saved lets Close skip a save prompt. Clearing visDoc
                    // stops the catch block from closing it a second time.
                    visDoc.Saved = true;
                    visDoc.Close();
                    visDoc = null;
                }

                // if it is a pdf try to find another document with the same filename 
                if (!Document.IsBpdDocumentType(newType))
                {
                    // Other types are matched by filename rather than GUID.
                    var documentDatas = docCode.GetHeadDocumentDatasByFilename(filename);

                    // check for identical resource id's
                    if (documentDatas.Count > 0)
                    {
                        // get or generate new id
                        if (alwaysCreateNewRevision)
                        {
                            // With the flag set, the default candidate is taken without asking;
                            // with only alwaysCreateNewDocument set, nothing is matched and a new
                            // document results.
                            relatedDocumentData = RepositoryImportForm.GetDefaultSelection(documentDatas, folderId, false);
                        }
                        else if (!alwaysCreateNewDocument)
                        {
                            CheckProgressCanceled();
                            listedImportForm.Hold = true;
                            RepositoryImportForm resourceForm = new RepositoryImportForm();
                            resourceForm.Init(documentDatas, folderId, false, true);
                            // Init may already settle the action, in which case the dialog is not
                            // shown at all.
                            if(resourceForm.Action == Explorer.Actions.Ask)
                            {
                                resourceForm.ShowDialog(listedImportForm);
                            }

                            if (resourceForm.Action == Explorer.Actions.NewRevision)
                            {
                                relatedDocumentData = resourceForm.DocumentData;
                                if(resourceForm.ForAllDocuments)
                                {
                                    alwaysCreateNewRevision = true;
                                }
                            }
                            else if (resourceForm.Action == Explorer.Actions.NewDocument)
                            {
                                if (resourceForm.ForAllDocuments)
                                {
                                    alwaysCreateNewDocument = true;
                                }
                            }
                            else if (resourceForm.Action == Explorer.Actions.Cancel)
                            {
                                // Here one Cancel action covers both cases: ForAllDocuments turns
                                // it into a whole-import cancellation.
                                if (resourceForm.ForAllDocuments)
                                {
                                    throw new ImportCanceledByUserException();
                                }

                                throw new ImportSingleFileCanceledByUserException();
                            }

                            resourceForm.Hide();
                            listedImportForm.Hold = false;
                        }
                    }
                }

                // fill document data
                DocumentData documentData = DocumentData.CreateEmptyDocumentData();
                if (relatedDocumentData != null)
                {
                    // A document checked out by someone else cannot take a new revision, so this
                    // file fails with the filename put into the message's {0}.
                    if (!relatedDocumentData.CheckedOutByAnotherUser)
                    {
                        // Reusing the DocumentId makes the save a new revision of that document,
                        // and the description and keywords are carried over.
                        documentData.DocumentId = relatedDocumentData.DocumentId;
                        newDocumentRevision = relatedDocumentData.Revision.CreateIncrement();
                        newDescription = relatedDocumentData.Description;
                        keywords = relatedDocumentData.Keywords;
                    }
                    else
                    {
                        String errormessage = CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.error.import.file.locked");
                        PMLogger.Instance.ErrorLog(errormessage.Replace("{0}", filename));
                        throw new RepositoryException(errormessage.Replace("{0}", filename));
                    }
                }

                listedImportForm.validateStep(4, true);

                CheckProgressCanceledWithMessage();

                //  create new icon for document
                int iconId = new DocumentIcon().GetOrMakeIconId(temporaryFilename, newType);

                // Types 1000 to 1999 with no version get "1.0". Example: a diagram remapped to
                // 1000 whose Version attribute is empty is stored with version "1.0".
                if(newType >= 1000 
                    && newType <= 1999
                    && version == string.Empty)
                {
                    version = "1.0";
                }
                
                documentData.Name = newDocumentName;
                documentData.Author = newAuthor;
                documentData.Description = newDescription;
                documentData.Type = newType;
                documentData.Guid = newDocumentGuid;
                documentData.Filename = filename;
                documentData.RevisionString = newDocumentRevision.ToString();	
                documentData.Keywords = keywords;
                documentData.LnIcon = new DocumentIcon().GetIconData(iconId);
                documentData.Version = version;

                var documentBinaryXmlData = (DocumentBinaryXmlData)DocumentBinaryData.CreateDocumentBinaryData(null, null, null, null);

                // set old document binary id if there is one to update existing binary
                if (relatedDocumentData != null && relatedDocumentData.DocumentBinaryData != null)
                {
                    // Reusing the related binary's ID lets the save update that binary instead of
                    // creating a new one.
                    documentBinaryXmlData.DocumentBinaryId = ((DocumentBinaryXmlData)relatedDocumentData.DocumentBinaryData).DocumentBinaryId;
                }

                documentData.DocumentBinaryData = (DocumentBinaryData)documentBinaryXmlData;

                //  read document content
                documentData.DocumentBinaryData.Content = VisioDocumentHelper.ReadFileToByteArray(temporaryFilename);
                documentBinaryXmlData.XmlBacksyncNode = newXmlBacksync;
                documentBinaryXmlData.XmlBpmnDiagramNode = newXmlDiagram;
                documentBinaryXmlData.XmlBpmnVisioNode = newXmlVisio;

                FolderData folderData = FolderData.GetFolder(folderId);
                FolderDocumentData folderDocumentData = FolderDocumentData.CreateEmptyFolderDocumentData();

                // An existing folder-document record is loaded only when both IDs are positive;
                // otherwise the empty record created above is used.
                if (documentData.DocumentId > 0 && folderData.FolderId > 0)
                {
                    folderDocumentData = FolderDocumentData.LoadFromDB(documentData.DocumentId, folderData.FolderId);
                }

                folderDocumentData.DocumentData = documentData;
                folderDocumentData.FolderData = folderData; 

                // Files with a parsed diagram are saved together with it, and all others are saved
                // as plain files.
                if (visDiagramDoc != null && visDiagramDoc.Diagram != null)
                {
                    folderDocumentData.SaveBPDToRepository(visDiagramDoc.Diagram, true);
                }
                else
                {
                    folderDocumentData.SaveFileToRepository(true);
                }

                CheckProgressCanceledWithMessage();
                listedImportForm.validateStep(5, true);

                CheckProgressCanceledWithMessage();
                listedImportForm.validateStep(6, true);
            }
            catch (Exception ex)
            {
                PMLogger.Instance.Log(ex);

                // Closes without saving, so a half-processed diagram is not written back.
                if (visDoc != null)
                {
                    visDoc.Saved = true;
                    visDoc.Close();
                }
                
                AddImportFailure(file, ex);
                listedImportForm.SetImportStatus(false, Path.GetFileName(file), ex.Message) ;
                importResultForm.SetImportStatus(false, Path.GetFileName(file), ex.Message);
                // Stops the success status below; the failure is already on both forms.
                singleImportFailed = true;

                // Only the whole-import cancellation propagates, to ImportFiles and then Import; a
                // single-file cancellation ends here.
                if (ex is ImportCanceledByUserException)
                {
                    throw;
                }
            }

            // Runs after failures too, giving the user a chance to stop between files.
            CheckProgressCanceledWithMessage();

            if (!singleImportFailed)
            {
                listedImportForm.SetImportStatus(true, Path.GetFileName(file), string.Empty) ;
                importResultForm.SetImportStatus(true, Path.GetFileName(file), string.Empty);
            }
        }

        #region InfoForm and Thread Methods

        /// <summary>
        /// The localized progress text has {0} replaced by the full path.
        /// </summary>
        private void ShowProgress(string info)
        {
            if (listedImportForm != null)
            {
                listedImportForm.SetInfo(progressInfoBase.Replace("{0}", info), true);
            }
        }

        /// <summary>
        /// Checked just before a conflict dialog: a pressed cancel button ends the whole import
        /// without a confirmation prompt.
        /// </summary>
        private void CheckProgressCanceled()
        {
            if (listedImportForm.Button1Pressed)
            {
                PMLogger.Instance.ErrorLog("Import canceled by user");
                throw new ImportCanceledByUserException();
            }
        }

        /// <summary>
        /// Asks the user to confirm. Yes ends the whole import, and No clears the pressed state so
        /// the import continues and the next check does not ask again.
        /// </summary>
        private void CheckProgressCanceledWithMessage()
        {
            if (listedImportForm.Button1Pressed)
            {
                if (MessageBox.Show(listedImportForm,
                    CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.confirm.import.cancel"),
                    CoreResourceHelper.Instance.GetStringValue("pmr.repository"),
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Exclamation)
                    ==
                    DialogResult.Yes)
                {
                    PMLogger.Instance.ErrorLog("Import canceled by user");
                    throw new ImportCanceledByUserException();
                }
                else
                {
                    listedImportForm.Button1Pressed = false;
                }

            }
        }

        private void BringCallerToFront()
        {
            if (callingControl != null)
            {
                callingControl.BringToFront();
            }
        }

        /// <summary>
        /// This format is what CountTopLevelFailures matches on.
        /// </summary>
        private void AddImportFailure(string file, Exception ex)
        {
            importFailures.Add(file + " [" + ex.Message + "]");
        }

        /// <summary>
        /// Counts the given paths that have at least one failure entry, matched by the exact prefix
        /// "path [". Example: for files {A.vpd, Dir}, the entry "Dir\x.vpd [msg]" does not match
        /// "Dir [", so failures inside a folder do not count for the folder. The break keeps each
        /// path counted at most once.
        /// </summary>
        private int CountTopLevelFailures(string[] files)
        {
            int count = 0;
            foreach (string file in files)
            {
                foreach (string failure in importFailures)
                {
                    if (failure.StartsWith(file + " [", StringComparison.Ordinal))
                    {
                        count++;
                        break;
                    }
                }
            }
            return count;
        }

        #endregion

        #region import/export setup methods

        public static void Export(DocumentData documentData, string fileName)
        {
            
        }

        /// <summary>
        /// Acts only if this instance has created a Visio instance. It kills the first process
        /// named "VISIO" and logs any error, including the case where no such process is found.
        /// </summary>
        public void KillInvisibleApplication()
        {
            //  close visio
            if (visApp != null)
            {
                System.Diagnostics.Process[] procVisio;
                procVisio = System.Diagnostics.Process.GetProcessesByName("VISIO");
                
                try
                {
                    procVisio[0].Kill();
                }
                catch(Exception ex)
                {
                    PMLogger.Instance.DevelopLog(ex);
                }
            }
        }

        #endregion

        #region private inner class import canceled by user exception

        /// <summary>
        /// Thrown for a whole-import cancellation and rethrown by every per-item catch, so it
        /// reaches Import.
        /// </summary>
        private class ImportCanceledByUserException : RepositoryException
        {
            public ImportCanceledByUserException()
                : base(CoreResourceHelper.Instance.GetStringValue("pmr.import.file.canceledbyuser"))
            {
            }
        }

        /// <summary>
        /// Carries the same message as the whole-import exception; only its type differs, and that
        /// type is not rethrown, so a single file is skipped.
        /// </summary>
        private class ImportSingleFileCanceledByUserException : RepositoryException
        {
            public ImportSingleFileCanceledByUserException()
                : base(CoreResourceHelper.Instance.GetStringValue("pmr.import.file.canceledbyuser"))
            {
            }
        }

        #endregion

        #endregion
	}

        #region helper class for file date comparison


    /// <summary>
    /// Orders file paths by last write time for ImportFiles. CompareTo casts its argument, so it
    /// works only against other FileDateCompare instances.
    /// </summary>
    public class FileDateCompare : IComparable
	{
		public string fileName;
		public string filePath;
		public DateTime fileDate;
        
		public FileDateCompare(string filePath, DateTime fileDate)
		{
		    this.filePath = filePath;
		    // Kept separately because ImportDocument uses the bare name for the temporary copy,
		    // the filename lookup and the record.
		    fileName = Path.GetFileName(filePath);
		    this.fileDate = fileDate;
		}

		public int CompareTo(object obj)
		{
			// Ascending by date; files with equal dates have no defined relative order under
			// ArrayList.Sort.
			return fileDate.CompareTo(((FileDateCompare)obj).fileDate);
		}
	}

    #endregion
}
