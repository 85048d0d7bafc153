/*
 * Represents one repository document as an item in the explorer's document list and carries out
 * the document actions a user can pick from its context menu. Every action first builds a
 * DocumentAccessPermission from the current documentData and checks the matching
 * RepositoryFunction. It then calls the Document, Folder or DBAccess layer and notifies
 * DocumentListControl so the list redraws. Actions that change several rows run inside a DBAccess
 * global operation, which is rolled back when an exception is caught. Documents whose folder id
 * equals TrashFolderId get a reduced menu and different delete and copy behaviour.
 */
#region Imports

using System;
using System.Collections;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Addin.Import;
using PelvoLin.ProcessModeler.Addin.Repository.Util;
using PelvoLin.ProcessModeler.Core.Exception;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Addin.Repository.Package;
using PelvoLin.ProcessModeler.Addin.Repository.Filehandling;

using PelvoLin.ProcessModeler.Addin.Util;

#endregion

namespace PelvoLin.ProcessModeler.Addin.Repository.Explorer
{
	public class DocumentItem : DocumentOrFolderItem
	{
		/// <summary>
		/// Folder id that marks a document as lying in the trash; it is compared against
		/// documentData.FolderId or FolderDocumentData.FolderId to choose the trash menu, the full
		/// delete and the move-only transport.
		/// </summary>
		private const int TrashFolderId = int.MaxValue;
		/// <summary>
		/// Value of documentData.Type that enables the Import and Export menu entries and their
		/// actions.
		/// </summary>
		private const int ProcessDocumentType = 2000;

		/// <summary>
		/// Replaced by both Refresh overloads and by Revert, so permission checks always use
		/// whatever document data was stored last.
		/// </summary>
		private DocumentData documentData;
		/// <summary>
		/// Kept only to pick the document icon again in Refresh and UpdateCutState.
		/// </summary>
		private bool shared;


		/// <summary>
		/// The base constructor reads documentData.CheckedOut before the body runs, so documentData
		/// must not be null here even though Refresh itself tolerates null.
		/// </summary>
		public DocumentItem(DocumentData documentData, string groups, bool shared, RepositoryDocumentListControl documentListControl)
			: base(RepositoryImageList.Instance.GetDocumentImageIndex(documentData, false, 
			shared, documentData.CheckedOut),documentListControl)
		{
			this.shared = shared;
			// Fills the column texts and the icon through the same path that later updates use, so
			// construction and refresh show identical values.
			Refresh(documentData, groups, shared);
		}

		#region Override Methods

		/// <summary>
		/// A new permission object is built on each call, so it reflects the current documentData
		/// and is never cached.
		/// </summary>
		public DocumentAccessPermission GetDocumentAccessPermission()
		{
			return new DocumentAccessPermission(documentData);
		}

		public override bool HasPermission(RepositoryFunction repositoryFunction)
		{
			return GetDocumentAccessPermission().HasPermission(repositoryFunction);
		}

        /// <summary>
        /// Tests twelve functions in a fixed order and returns only the granted ones. Export,
        /// Import and UpdateToHeadRevision are never in the result even when granted, because they
        /// are not tested here.
        /// </summary>
        public override ArrayList GetPossibleFunctions()
        {
            ArrayList possibleFunctions = new ArrayList();
            DocumentAccessPermission accessPermission =GetDocumentAccessPermission();

            if (accessPermission.HasPermission(RepositoryFunction.Open))
            {
                possibleFunctions.Add(RepositoryFunction.Open);
            }
            if (accessPermission.HasPermission(RepositoryFunction.OpenRevision))
            {
                possibleFunctions.Add(RepositoryFunction.OpenRevision);
            }
            if (accessPermission.HasPermission(RepositoryFunction.CloseRevision))
            {
                possibleFunctions.Add(RepositoryFunction.CloseRevision);
            }
            if (accessPermission.HasPermission(RepositoryFunction.Revert))
            {
                possibleFunctions.Add(RepositoryFunction.Revert);
            }
            if (accessPermission.HasPermission(RepositoryFunction.Cut))
            {
                possibleFunctions.Add(RepositoryFunction.Cut);
            }
            if (accessPermission.HasPermission(RepositoryFunction.Copy))
            {
                possibleFunctions.Add(RepositoryFunction.Copy);
            }
            if (accessPermission.HasPermission(RepositoryFunction.CopyToFileSystem))
            {
                possibleFunctions.Add(RepositoryFunction.CopyToFileSystem);
            }
            if (accessPermission.HasPermission(RepositoryFunction.Delete))
            {
                possibleFunctions.Add(RepositoryFunction.Delete);
            }
            if (accessPermission.HasPermission(RepositoryFunction.History))
            {
                possibleFunctions.Add(RepositoryFunction.History);
            }
            if (accessPermission.HasPermission(RepositoryFunction.Properties))
            {
                possibleFunctions.Add(RepositoryFunction.Properties);
            }
            if (accessPermission.HasPermission(RepositoryFunction.References))
            {
                possibleFunctions.Add(RepositoryFunction.References);
            }
            if (accessPermission.HasPermission(RepositoryFunction.Referencing))
            {
                possibleFunctions.Add(RepositoryFunction.Referencing);
            }

            return possibleFunctions;
        }

		#endregion

		/// <summary>
		/// The menu depends only on whether the document's folder is the trash; the trash menu
		/// offers just Cut, Delete and Properties.
		/// </summary>
		public void AddContextMenuItems(ContextMenu contextMenu)
		{
			if(documentData.FolderId != TrashFolderId)
			{
				AddFolderContextMenuItems(contextMenu);
			}
			else
			{
				AddTrashContextMenuItems(contextMenu);
			}
		}

		/// <summary>
		/// Most entries are always added and only enabled or disabled by permission, so the menu
		/// layout stays the same. New instance, Delete from, Import, Export and the References
		/// submenu are added only when their conditions hold.
		/// </summary>
		private void AddFolderContextMenuItems(ContextMenu contextMenu)
		{
			DocumentAccessPermission accessPermission = GetDocumentAccessPermission();

			// Open
			MenuItem menuItem = new MenuItem();
			menuItem.Click +=new EventHandler(context_Open);
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.open");
			menuItem.Enabled = accessPermission.HasPermission(RepositoryFunction.Open);
			contextMenu.MenuItems.Add(menuItem);

            //Add new instance for visio or .bpd
            if(Document.IsVisioOrBpdTemplateDocumentType(documentData.Type))
            {
                menuItem = new MenuItem();
                menuItem.Click +=new EventHandler(context_NewInstance);
                menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.newinstance");
                menuItem.Enabled = accessPermission.HasPermission(RepositoryFunction.Open);
                contextMenu.MenuItems.Add(menuItem);
            }

			contextMenu.MenuItems.Add(new MenuItem("-"));

			// OpenRevision
			menuItem = new MenuItem();
			menuItem.Click +=new EventHandler(context_OpenRevision);
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.open.revision");
			menuItem.Enabled = accessPermission.HasPermission(RepositoryFunction.OpenRevision);
			contextMenu.MenuItems.Add(menuItem);

			// CloseRevision
			menuItem = new MenuItem();
			menuItem.Click +=new EventHandler(context_CloseRevision);
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.close.revision");
			menuItem.Enabled = accessPermission.HasPermission(RepositoryFunction.CloseRevision);
			contextMenu.MenuItems.Add(menuItem);

			// Revert
			menuItem = new MenuItem();
			menuItem.Click +=new EventHandler(context_Revert);
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.revert");
			menuItem.Enabled = accessPermission.HasPermission(RepositoryFunction.Revert);
			contextMenu.MenuItems.Add(menuItem);

			contextMenu.MenuItems.Add(new MenuItem("-"));

			// Cut
			menuItem = new MenuItem();
			menuItem.Click +=new EventHandler(context_Cut);
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.cut");
			menuItem.Enabled = accessPermission.HasPermission(RepositoryFunction.Cut);
			contextMenu.MenuItems.Add(menuItem);

			// Copy
			menuItem = new MenuItem();
			menuItem.Click +=new EventHandler(context_Copy);
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.copy");
			menuItem.Enabled = accessPermission.HasPermission(RepositoryFunction.Copy);
			contextMenu.MenuItems.Add(menuItem);

			// Copy to File System
			menuItem = new MenuItem();
			menuItem.Click +=new EventHandler(context_CopyToFileSystem);
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.copy.to.filesystem");
			menuItem.Enabled = accessPermission.HasPermission(RepositoryFunction.CopyToFileSystem);
			contextMenu.MenuItems.Add(menuItem);

			contextMenu.MenuItems.Add(new MenuItem("-"));

			// Delete
			menuItem = new MenuItem();
			menuItem.Click +=new EventHandler(context_Delete);
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.delete");
			menuItem.Enabled = accessPermission.HasPermission(RepositoryFunction.Delete);
			contextMenu.MenuItems.Add(menuItem);

			// Document is referenced by more than one folders
			Folder folder = new Folder();
			// Lists every folder that holds this document; the per-folder submenu is shown only
			// when there is more than one, since with one folder plain Delete already covers it.
			ICollection folderDatas = folder.GetFolderDatas(documentData.DocumentId,true);
			if(folderDatas.Count > 1)
			{
				menuItem = new MenuItem();
				menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.delete.from");
				menuItem.Enabled = accessPermission.HasPermission(RepositoryFunction.Delete);
				contextMenu.MenuItems.Add(menuItem);
				
				foreach(FolderData iterFolderDat in folderDatas)
				{
					DeleteFromMenuItem deleteFromMenuItem = new DeleteFromMenuItem(iterFolderDat);
					deleteFromMenuItem.Click +=new EventHandler(context_DeleteFrom);
					deleteFromMenuItem.Text = iterFolderDat.FullName;
					// Each folder gets its own permission check with that folder id, so a user may
					// be able to remove the document from some folders but not from others.
					deleteFromMenuItem.Enabled =
						(new DocumentAccessPermission(documentData,iterFolderDat.FolderId)).
						HasPermission(RepositoryFunction.Delete);
					menuItem.MenuItems.Add(deleteFromMenuItem);
				}

				// The final entry carries the whole folder collection, so context_DeleteFrom tries
				// to remove the document from every folder and reports those it may not touch.
				DeleteFromMenuItem deleteFromAllMenuItem = new DeleteFromMenuItem(folderDatas);
				deleteFromAllMenuItem.Click +=new EventHandler(context_DeleteFrom);
				deleteFromAllMenuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.delete.all");
				menuItem.MenuItems.Add(deleteFromAllMenuItem);
			}


			// Import & Export
			if(documentData.Type == ProcessDocumentType)
			{
				contextMenu.MenuItems.Add(new MenuItem("-"));

				// Export
				if(LicenseHelper.Instance.IsExportExecutable(true))
				{
					menuItem = new MenuItem();
					menuItem.Click +=new EventHandler(context_Export);
					menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.export");
					menuItem.Enabled = accessPermission.HasPermission(RepositoryFunction.Export);
					contextMenu.MenuItems.Add(menuItem);
				}

				// Import
				if(LicenseHelper.Instance.IsProcessImportExecutable())
				{
					menuItem = new MenuItem();
					menuItem.Click +=new EventHandler(context_Import);
					menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.import");
					menuItem.Enabled = accessPermission.HasPermission(RepositoryFunction.Import);
					contextMenu.MenuItems.Add(menuItem);
				}
			}


			contextMenu.MenuItems.Add(new MenuItem("-"));

			// History
			menuItem = new MenuItem();
			menuItem.Click +=new EventHandler(context_History);
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.history");
			menuItem.Enabled = accessPermission.HasPermission(RepositoryFunction.History);
			contextMenu.MenuItems.Add(menuItem);

			// Properties
			menuItem = new MenuItem();
			menuItem.Click +=new EventHandler(context_Properties);
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.properties");
			menuItem.Enabled = accessPermission.HasPermission(RepositoryFunction.Properties);
			contextMenu.MenuItems.Add(menuItem);

			contextMenu.MenuItems.Add(new MenuItem("-"));
			
			// References
			if(accessPermission.HasPermission(RepositoryFunction.References))
			{
				menuItem = new MenuItem();
				menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.references");
				menuItem.Enabled = accessPermission.HasPermission(RepositoryFunction.References);
				contextMenu.MenuItems.Add(menuItem);

				MenuItem submenuItem = new MenuItem();
				submenuItem.Click +=new EventHandler(context_Hierarchy);
				submenuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.hierarchy");
				submenuItem.Enabled = accessPermission.HasPermission(RepositoryFunction.Open);
				menuItem.MenuItems.Add(submenuItem);

				submenuItem = new MenuItem();
				submenuItem.Click +=new EventHandler(context_UpdateToHeadRevisions);
				submenuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.update.to.head.revisions");
				submenuItem.Enabled = accessPermission.HasPermission(RepositoryFunction.UpdateToHeadRevision);
				menuItem.MenuItems.Add(submenuItem);
			}

			// Referencing
			menuItem = new MenuItem();
			menuItem.Click +=new EventHandler(context_Referencing);
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.referencing");
			menuItem.Enabled = accessPermission.HasPermission(RepositoryFunction.Referencing);
			contextMenu.MenuItems.Add(menuItem);
		}

		/// <summary>
		/// A document in the trash can still be cut out of it (moved), deleted for good, or
		/// inspected.
		/// </summary>
		private void AddTrashContextMenuItems(ContextMenu contextMenu)
		{
			DocumentAccessPermission accessPermission = GetDocumentAccessPermission();

			// Cut
			MenuItem menuItem = new MenuItem();
			menuItem.Click +=new EventHandler(context_Cut);
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.cut");
			menuItem.Enabled = accessPermission.HasPermission(RepositoryFunction.Cut);
			contextMenu.MenuItems.Add(menuItem);

			contextMenu.MenuItems.Add(new MenuItem("-"));

			// Delete
			menuItem = new MenuItem();
			menuItem.Click +=new EventHandler(context_Delete);
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.delete");
			menuItem.Enabled = accessPermission.HasPermission(RepositoryFunction.Delete);
			contextMenu.MenuItems.Add(menuItem);

			contextMenu.MenuItems.Add(new MenuItem("-"));

			// Properties
			menuItem = new MenuItem();
			menuItem.Click +=new EventHandler(context_Properties);
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.properties");
			menuItem.Enabled = accessPermission.HasPermission(RepositoryFunction.Properties);
			contextMenu.MenuItems.Add(menuItem);
		}

		/// <summary>
		/// Stores the new data before the null check, so passing null clears the document while
		/// leaving the displayed texts and icon unchanged.
		/// </summary>
		public void Refresh(DocumentData documentData, string groups, bool shared)
		{
			this.documentData = documentData;
			this.shared = shared;

			if(documentData != null)
			{
				// Hands the display values to the base class Refresh overload that fills the list
				// columns.
				Refresh(documentData.Name,
					documentData.RevisionAsString,
					RepositoryImageList.Instance.GetDocumentTypeAsString(documentData),
					documentData.FolderDocumentData.FolderFullname, 
					documentData.Filename,
					documentData.ModifiedOn, 
					documentData.FolderDocumentData.Grants,
					groups);

				// ImageIndex
				SetItemImageIndex(RepositoryImageList.Instance.GetDocumentImageIndex(
					DocumentData,false,shared,documentData.CheckedOut));
			}
		}

		/// <summary>
		/// Reloads the document and then fetches the head revision data for the same document and
		/// folder, so after an update the item shows the newest revision. The shared flag is then
		/// taken from documentData.IsShared instead of the stored field.
		/// </summary>
		public override void Refresh()
		{
			// Trash doesn't have a document
			if(documentData != null &&
				documentData.FolderId != TrashFolderId)
			{
				documentData.RefreshDocument();				
				
				Refresh(new Document().GetHeadDocumentData(documentData.DocumentId,documentData.FolderId),
					new Group().GetGroupsOfFolderAsString(documentData.FolderId),
					documentData.IsShared);
			}
		}

		/// <summary>
		/// Returns null for a copy request on a trashed document, so callers must expect null. A
		/// move out of the trash still yields a transport item.
		/// </summary>
		public override ExplorerTransportItem GetExplorerTransportItem(bool isMove)
		{
			// Trash can only perform move
			if(!isMove && documentData.FolderId == TrashFolderId)
			{
				return null;
			}

			return new ExplorerTransportItem(documentData.FolderId,documentData.DocumentId);
		}

		/// <summary>
		/// Starts from the normal icon each time, so an item that is no longer in a cut set loses
		/// its gray icon again.
		/// </summary>
		public override void UpdateCutState(ExplorerTransportItemCollection cuttedItems)
		{
			// Reset ImageIndex
			ImageIndex = ItemImageIndex;

			// Set gray icon of cutted item
			if(cuttedItems != null && cuttedItems.IsMove)
			{
				// Only a move set (cut) grays the icon. An item matches when both its folder id
				// and document id equal this document's, so the same document shown in another
				// folder keeps its normal icon.
				foreach(ExplorerTransportItem item in cuttedItems.Items)
				{
					if(item.FolderId == documentData.FolderDocumentData.FolderId &&
						item.DocumentId == documentData.DocumentId)
					{
						ImageIndex = RepositoryImageList.Instance.GetDocumentImageIndex(
							documentData,true,shared,documentData.CheckedOut);
					}
				}
			}
		}

		/// Returns the DocumentData objekt that is encapsulated by this DocumentItem
		public DocumentData DocumentData
		{
			get
			{
				return documentData;
			}
		}


		#region Functions

		/// Opens the document for update. Returns true in case of a successful operation.
		public bool OpenDocument(bool showMessage)
		{
			return OpenDocument(showMessage, false);
		}

		/// Opens the document for update. Returns true in case of a successful operation.
		public bool OpenDocument(bool showMessage, bool createCopy)
		{
			// Stays false when permission is denied or an exception is caught, so the caller can
			// tell whether the document was actually opened.
			bool isSuccess = false;

			try
			{
				if(HasPermission(RepositoryFunction.Open))
				{
					Document document = new Document();
					// The second argument is the negation of the configured OpenForUpdate setting;
					// createCopy is true only when coming from the New instance menu entry.
					document.OpenDocument(documentData,!Configuration.OpenForUpdate, createCopy);
					DocumentListControl.OnItemChanged(this);
					isSuccess = true;
                }
                else if (showMessage)
                {
                    RepositoryAccessPermission.DocumentAccessDeniedMessage(this);
                }
			}
			catch (Exception e)
			{
				PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);

				ExceptionUtil.Instance.ShowException(e);
			}

			return isSuccess;
		}

		/// <summary>
		/// The user must confirm before anything changes. A denied permission shows a message only
		/// when showMessage is true.
		/// </summary>
		public void Revert(bool showMessage)
		{
			try
			{
				if(HasPermission(RepositoryFunction.Revert))
				{
					if(RepositoryAccessPermission.ConfirmRevertDocument())
					{
						// Revert and refresh all member variables.
						documentData = documentData.RevertDocument();
						documentData.RefreshDocument();
						
						// Update UI
						DocumentListControl.OnItemChanged(this);
					}
				}
				else if(showMessage)
				{
					RepositoryAccessPermission.DocumentAccessDeniedMessage(this);
				}
			}
			catch(Exception e)
			{
				PMLogger.Instance.Log(e);
				ExceptionUtil.Instance.ShowException(e);
			}
			finally
			{
				// Ensure latest information in case of refresh failure or any other error
				DBAccess.Instance.Refresh(documentData);
			}
		}

		public bool OpenRevision(bool showMessage)
		{
			bool isSuccess = false;

			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// The document is reloaded before the permission check, so the check uses the
				// latest checkout state and not the state from when the item was built.
				documentData.RefreshDocument();
				
				if(HasPermission(RepositoryFunction.OpenRevision))
				{
					documentData.CheckOutDocumentByCurrentUser();
					DocumentListControl.OnItemChanged(this);
					isSuccess = true;
				}
				else if(showMessage)
				{
					RepositoryAccessPermission.NoPermissionMessage(RepositoryFunction.OpenRevision,this);
				}
			}
			catch(Exception e)
			{
				PMLogger.Instance.Log(e);
				ExceptionUtil.Instance.ShowException(e);
			}
			// Reached in every case because the catch handles every Exception, so the wait cursor
			// never stays on.
			Cursor.Current = Cursors.Default;
			return isSuccess;
		}

		public bool CloseRevision(bool showMessage)
		{
			bool isSuccess = false;

			Cursor.Current = Cursors.WaitCursor;
			try
			{
				if(HasPermission(RepositoryFunction.CloseRevision))
				{
					// CheckIn will mark the file as modified. We need a new revision so we 
					// have to avoid this startwise.
					DBAccess.Instance.BeginGlobalOperation(true);
					documentData.CheckInDocument();
					DBAccess.Instance.CloseGlobalOperation();

					DocumentListControl.OnItemChanged(this);
					isSuccess = true;
				}
				else if(showMessage)
				{
					RepositoryAccessPermission.NoPermissionMessage(RepositoryFunction.CloseRevision,this);
				}
			}
			catch(Exception e)
			{
				PMLogger.Instance.Log(e);
				DBAccess.Instance.RollbackActiveGlobalOperation();
				ExceptionUtil.Instance.ShowException(e);
			}
			
			Cursor.Current = Cursors.Default;
			return isSuccess;
		}

		/// <summary>
		/// Runs inside one global operation that is always closed in finally, after a rollback when
		/// an exception was caught.
		/// </summary>
		public override bool Delete(bool showMessage)
		{
			bool isSuccess = false;

			try
			{
				DBAccess.Instance.BeginGlobalOperation();
				// The document is reloaded inside the operation so the permission check and the
				// trash test use current data.
				DBAccess.Instance.Refresh(documentData);
				if(HasPermission(RepositoryFunction.Delete))
				{
					// In the trash the document is removed completely; in any other folder only
					// the link between that folder and the document is removed, so the document
					// stays in its other folders.
					if(documentData.FolderDocumentData.FolderId == TrashFolderId)
					{
						Document document = new Document();
						document.CompletelyDeleteDocument(documentData);
					}
					else
					{
						Folder folder = new Folder();
						folder.DeleteFolderDocumentRelation(documentData.FolderDocumentData.FolderId,documentData.DocumentId);						
					}

					// Update UI
					DocumentListControl.OnItemDeleted(this);

					isSuccess = true;
				}
                else if (showMessage)
                {
                    RepositoryAccessPermission.DocumentAccessDeniedMessage(this);
                }
			}
			catch(Exception e)
			{
				PMLogger.Instance.Log(e);
				DBAccess.Instance.RollbackActiveGlobalOperation();
				ExceptionUtil.Instance.ShowException(e);
			}
			finally
			{
				DBAccess.Instance.CloseGlobalOperation();
			}

			return isSuccess;
		}

		private void Export()
		{
			try
			{
				// Repeats the checks used to build the menu, so calling Export directly without
				// them does nothing.
				if(HasPermission(RepositoryFunction.Export) && 
					documentData.Type == ProcessDocumentType &&
					LicenseHelper.Instance.IsExportExecutable(true))
				{
					ExportForm exportForm = new ExportForm();
					exportForm.ShowDialog(DocumentListControl.ParentForm,documentData);
					exportForm.Dispose();
					// No explorer update needed
				}
			}
			catch (Exception e)
			{
				PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);

				ExceptionUtil.Instance.ShowException(e);
			}
		}

		/// <summary>
		/// Collects one writable head revision per document holding a process of this package,
		/// checks several preconditions, and only then shows the import dialog. Any failed
		/// precondition or declined confirmation returns before anything is written.
		/// </summary>
		private void Import()
		{
			try
			{
				if(HasPermission(RepositoryFunction.Import) &&
					documentData.Type == ProcessDocumentType &&
					LicenseHelper.Instance.IsProcessImportExecutable())
				{
					Document document = new Document();

					// Go through Processes and collect diagram head revisions
					ICollection processDatas = document.GetProcessDatas(documentData);
					Hashtable diagramHeadRevisions= new Hashtable();
					Hashtable heterogenDocuments= new Hashtable();
					ArrayList diagramsWithoutHeadRevision = new ArrayList();
					ArrayList diagramsWithoutPermissions = new ArrayList();
					ArrayList openRevisionDocuments = new ArrayList();
									
					foreach(ProcessData iterProcessData in processDatas)
					{
						// Check if Process belongs to a .bpm document
						if(iterProcessData.DocumentData.Location == DocumentLocation.Repository && 
							!heterogenDocuments.Contains(iterProcessData.DocumentData.DocumentId))
						{
							// Check if Process is diagram head revision
							if(document.GetElementHeadRevision(iterProcessData.ProcessGuid,
								iterProcessData.DocumentData.DocumentId) == null)
							{
								diagramsWithoutHeadRevision.Add(iterProcessData);
							}
																	
							heterogenDocuments.Add(iterProcessData.DocumentData.DocumentId,iterProcessData.DocumentData);
						}
						
						// Check if Process belongs to a document head revision
						if(!diagramHeadRevisions.Contains(iterProcessData.DocumentData.DocumentId))
						{
							ICollection headRevisionDocuments = document.GetHeadDocumentDatas(iterProcessData.DocumentData.DocumentId);

							bool foundPermittedDocument = false;
							foreach(DocumentData headRevisionDocument in headRevisionDocuments)
							{
								if(new DocumentAccessPermission(headRevisionDocument).HasPermission(RepositoryFunction.Save))
								{
									diagramHeadRevisions.Add(iterProcessData.DocumentData.DocumentId,headRevisionDocument);

									// Head revisions checked out by the current user are gathered
									// so the user can be warned before the import goes ahead.
									if(headRevisionDocument.CheckedOutByCurrentUser)
									{
										openRevisionDocuments.Add(headRevisionDocument);
									}

									foundPermittedDocument = true;
									break;
								}
							}

							// A document with no writable head revision is recorded once, and the
							// import is refused later.
							if(!foundPermittedDocument)
							{
								diagramsWithoutPermissions.Add(iterProcessData.DocumentData);
							}
						}
					}

					// Check requirements

					// Head Revision of Diagram doesn't exist
					if(diagramsWithoutHeadRevision.Count > 0)
					{
						string diagrams = "";
						// Each name is preceded by a line break, so names A and B give
						// "\r\nA\r\nB", which is put in place of {0} in the message.
						foreach(ProcessData iterProcessData in diagramsWithoutHeadRevision)
						{
							diagrams += "\r\n" + iterProcessData.Name;
						}
						
						MessageBox.Show(CoreResourceHelper.Instance.GetStringValueOrEmpty(
							"pmr.error.no.head.revision").Replace("{0}",diagrams),
							CoreResourceHelper.Instance.GetStringValue("pmr.repository"));	
				
						return;
					}

					// Document is not permitted
					if(diagramsWithoutPermissions.Count > 0)
					{
						RepositoryAccessPermission.NoPermissionMessage(RepositoryFunction.Save,
							diagramsWithoutPermissions);
						return;
					}

					// Confirm to abort opend documents
					if(openRevisionDocuments.Count > 0)
					{
						string documents = "";
						foreach(object item in openRevisionDocuments)
						{
							documents += "\r\n" + item.ToString();
						}
								
						if(MessageBox.Show(CoreResourceHelper.Instance.GetStringValueOrEmpty(
							"pmr.confirm.import.open.revision").Replace("{0}",documents), 
							CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.repository"),
							MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
						{
							return;
						}					
					}

					// Confirm to import history revisions
					if(heterogenDocuments.Count > 0)
					{
						if(MessageBox.Show(CoreResourceHelper.Instance.GetStringValueOrEmpty(
							"pmr.confirm.import.history.revision"), 
							CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.repository"),
							MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
						{
							return;
						}	
					}
				
					// Show Import Dialog
					ImportForm importForm = new ImportForm(ImportHelper.ImportType.Package, null);
				
					if(importForm.ShowDialog() == DialogResult.OK)
					{
						try
						{
							// Everything from here to the refresh runs in one global operation, so
							// an empty result or a cancelled summary throws and rolls back all
							// imported changes.
							DBAccess.Instance.BeginGlobalOperation();

							// Import to documents
							PackageImport packageImport = PackageImport.Make(importForm);
							// Only the chosen head revisions are passed, one per document id; the
							// result maps imported items to ImportAction values.
							System.Collections.Hashtable result 
								= packageImport.ImportToDocuments(DocumentListControl.ParentForm,
								diagramHeadRevisions.Values);

							// Show Import summary form
							if(result.Count == 0)
							{
								PMLogger.Instance.ErrorLog(CoreResourceHelper.Instance.
									GetStringValue("pm.import.empty"));
								throw new RepositoryException(CoreResourceHelper.Instance.
									GetStringValue("pm.import.empty"),
									PmException.ExceptionLevel.Warning);
							}
						
							PackageImportForm importSummaryForm = new PackageImportForm();
							importSummaryForm.Init(result);

							if(importSummaryForm.ShowDialog() != DialogResult.OK)
							{
								PMLogger.Instance.InfoLog(CoreResourceHelper.Instance.
									GetStringValue("pmr.import.file.canceledbyuser"));
								throw new RepositoryException(CoreResourceHelper.Instance.
									GetStringValue("pmr.import.file.canceledbyuser"));
							}

							// Update diagram revisions if requested
							bool updateDiagramRevisions = 
								Preferences.Instance.GetBool(Preferences.EntryId.IncDiagramRevisionOnImport);
							
							// Update diagram revisions if diagram is created or
							// implementation updated
							foreach(PackageImport.ImportAction action in result.Values)
							{
								if(action == PackageImport.ImportAction.NewImplementation ||
									action == PackageImport.ImportAction.UpdateImplementation)
								{
									updateDiagramRevisions = true;
									break;
								}
							}
							
							if(updateDiagramRevisions)
							{
								// The second argument, also read from preferences, is passed along
								// with the package document to the update.
								document.UpdatePackageToHeadRevisions(documentData,
									Preferences.Instance.GetBool(Preferences.EntryId.IncPackageRevisionOnImport));
							}

							// Refresh UI
							DocumentListControl.OnRefreshItems();
						}
						catch(Exception e)
						{
							PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
							PMLogger.Instance.DebugLog(e);
							DBAccess.Instance.RollbackActiveGlobalOperation();

							ExceptionUtil.Instance.ShowException(e);
						}
						finally
						{
							DBAccess.Instance.CloseGlobalOperation();
						}
					}
				}
			}
			catch(Exception e)
			{
				PMLogger.Instance.Log(e);
				ExceptionUtil.Instance.ShowException(e);
			}
		}
		
		/// <summary>
		/// The list is reloaded only when the history dialog closes with OK.
		/// </summary>
		public void History(bool showMessage)
		{
			try
			{
				if(HasPermission(RepositoryFunction.History))
				{
					HistoryForm historyForm = new HistoryForm();
					historyForm.InitHistory(documentData.FolderDocumentData);
					if(historyForm.ShowDialog() == DialogResult.OK)
					{
						DocumentListControl.OnRefreshItems();
					}
				}
                else if (showMessage)
                {
                    RepositoryAccessPermission.DocumentAccessDeniedMessage(this);
                }
			}
			catch(Exception e)
			{
				PMLogger.Instance.Log(e);
				ExceptionUtil.Instance.ShowException(e);
			}
		}

		/// <summary>
		/// Returns false only when an exception is caught; a denied permission still returns true.
		/// </summary>
		public override bool Properties(bool showMessage)
		{
			try
			{
				if(HasPermission(RepositoryFunction.Properties))
				{
					// Update shown properties before showing dialog in case of 
					// a shared folder menu.
					DocumentListControl.OnItemChanged(this);

						
					FileInfoForm fileInfoForm = new FileInfoForm(documentData,true);
					if(fileInfoForm.ShowDialog() == DialogResult.OK)
					{
						// Update UI
						DocumentListControl.OnItemChanged(this);
					}
				}
				else if (showMessage)
				{
					RepositoryAccessPermission.DocumentAccessDeniedMessage(this);
				}
			}
			catch(Exception e)
			{
				PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);

				ExceptionUtil.Instance.ShowException(e);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Needs only the Open permission. Exceptions are logged but not shown to the user.
		/// </summary>
		public void Hierarchy(bool showMessage)
		{
			try
			{
				if(HasPermission(RepositoryFunction.Open))
				{
					ReferenceTreeForm hierarchyForm = new ReferenceTreeForm(DocumentData,RepositoryReferenceTree.Type.ViewActualReferences);	
					hierarchyForm.ShowDialog();
				}
			}
			catch(Exception e)
			{
				PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
			}
		}

		public void UpdateToHeadRevisions(bool showMessage)
		{
			try
			{
				if(HasPermission(RepositoryFunction.UpdateToHeadRevision))
				{
					ReferenceTreeForm updateToHeadForm = new ReferenceTreeForm(DocumentData,
						RepositoryReferenceTree.Type.UpdateToHeadRevision);	
			
					// OK means head revisions may have changed, so the parameterless Refresh
					// reloads this item's head document data.
					if(updateToHeadForm.ShowDialog() == DialogResult.OK)
					{
						Refresh();
					}
				}
			}
			catch(Exception e)
			{
				PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
			}
		}

		/// <summary>
		/// Builds the list of documents that reference this one and shows it in a DeleteForm.
		/// </summary>
		public void Referenicng(bool showMessage)
		{
			try
			{
				if(HasPermission(RepositoryFunction.Referencing))
				{
					// Use DeleteForm as we need the same functionality.
					DeleteForm referencingForm = new DeleteForm();
					referencingForm.InitReferencing(documentData.FolderDocumentData,
						new Document().GetReferencingDocuments(documentData));
					referencingForm.ShowDialog();

					// No Refresh needed as referencing doesnt change references
				}
                else if (showMessage)
                {
                    RepositoryAccessPermission.DocumentAccessDeniedMessage(this);
                }
			}
			catch(Exception e)
			{
				PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);

				ExceptionUtil.Instance.ShowException(e);
			}
		}

		public override bool Rename(string name)
		{
			bool isSuccess = false;
			try
			{
				// The UI is notified only when RenameDocument reports success; a false result
				// leaves the item as it was.
				if(new Document().RenameDocument(documentData.DocumentId,name))
				{
					// Update UI
					DocumentListControl.OnItemChanged(this);

					isSuccess = true;
				}			
			}
			catch(Exception e)
			{
				PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);

				ExceptionUtil.Instance.ShowException(e);
			}

			return isSuccess;
		}

		#endregion

		#region Context clicked

		/// <summary>
		/// All context handlers pass showMessage as false, so a denied permission from the menu
		/// shows no message; the menu already disables entries the user lacks.
		/// </summary>
		private void context_Open(object sender, EventArgs e)
		{
			OpenDocument(false);
		}

        private void context_NewInstance(object sender, EventArgs e)
        {
            OpenDocument(false, true);
        }
		private void context_Revert(object sender, EventArgs e)
		{
			Revert(false);
		}

		private void context_OpenRevision(object sender, EventArgs e)
		{
			OpenRevision(false);
		}

		private void context_CloseRevision(object sender, EventArgs e)
		{
			CloseRevision(false);
		}


		/// <summary>
		/// Both the single-folder and the delete-all entries lead here; each folder in the item's
		/// collection is checked and removed on its own inside one global operation.
		/// </summary>
		private void context_DeleteFrom(object sender, EventArgs e)
		{
			// Could be sender is of another type, but better safe than sorry.
			if(sender is DeleteFromMenuItem)
			{
				try
				{
					DBAccess.Instance.BeginGlobalOperation();

					Folder folder = new Folder();

					// We collect the objects without permission so the user just
					// knows that there were objects without the permission to 
					// perform the delete operation.
					ArrayList objectsWithoutPermission = new ArrayList();
					
					foreach(FolderData iterFolderData in 
						((DeleteFromMenuItem)sender).FolderDatas)
					{
						if((new DocumentAccessPermission(documentData,
							iterFolderData.FolderId)).HasPermission(RepositoryFunction.Delete))
						{
							folder.DeleteFolderDocumentRelation(iterFolderData.FolderId,
								documentData.DocumentId);		
					
							// RemoveItem if the document is removed from the selected folder
							if(iterFolderData.FolderId == documentData.FolderDocumentData.FolderId)
							{
								DocumentListControl.OnItemDeleted(this);
							}
						}
						else
						{
							objectsWithoutPermission.Add(iterFolderData.FullName);
						}
					}


					// Folders without the Delete permission are skipped, not treated as errors;
					// their full names are reported together after the others were processed.
					if(objectsWithoutPermission.Count > 0)
					{
						RepositoryAccessPermission.
							NoPermissionMessage(RepositoryFunction.Delete,objectsWithoutPermission);
					}

				}
				catch(Exception exception)
				{
					PMLogger.Instance.ErrorLog(this.GetType(), exception.Message);
					PMLogger.Instance.DebugLog(exception);

					DBAccess.Instance.RollbackActiveGlobalOperation();
					ExceptionUtil.Instance.ShowException(exception);
				}
				finally
				{
					DBAccess.Instance.CloseGlobalOperation();
				}
			}
		}

		private void context_Export(object sender, EventArgs e)
		{
			Export();
		}

		private void context_Import(object sender, EventArgs e)
		{
			Import();
		}

		private void context_History(object sender, EventArgs e)
		{
			History(false);
		}

		private void context_Properties(object sender, EventArgs e)
		{
			Properties(false);
		}

		private void context_Hierarchy(object sender, EventArgs e)
		{
			Hierarchy(false);
		}

		private void context_UpdateToHeadRevisions(object sender, EventArgs e)
		{
			UpdateToHeadRevisions(false);
		}

		private void context_Referencing(object sender, EventArgs e)
		{
			Referenicng(false);
		}

		#endregion

		/// <summary>
		/// Carries the folders a Delete from entry applies to, so the click handler can read them
		/// from the sender.
		/// </summary>
		public class DeleteFromMenuItem : MenuItem
		{
			private ICollection folderDatas;
			
			public DeleteFromMenuItem(ICollection folderDatas)
			{
				this.folderDatas = folderDatas;
			}

			/// <summary>
			/// Wraps a single folder in a one-element list, so the handler loops over both entry
			/// kinds the same way.
			/// </summary>
			public DeleteFromMenuItem(FolderData folderData)
			{
				ArrayList folderDatas = new ArrayList();
				folderDatas.Add(folderData);
				this.folderDatas = folderDatas;
			}
			
			public ICollection FolderDatas
			{
				get
				{
					return folderDatas;
				}
			}
		}
	}
}
