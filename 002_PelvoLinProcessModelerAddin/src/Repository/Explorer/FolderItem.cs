/*
 * Wraps one repository folder as an item in the explorer list and routes the list's commands
 * (search, properties, rename, delete, cut/copy transport) to the folder's data and permission
 * objects. The item keeps one FolderData record, and its id, columns and commands all read that
 * record. Every command first asks a new FolderAccessPermission for the folder. Database work for
 * delete and property changes runs inside a global operation on DBAccess: it is rolled back when
 * an exception is caught and closed in a finally block. The list control is notified afterwards.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Addin.Repository.Explorer;

namespace PelvoLin.ProcessModeler.Addin.Repository.Explorer
{
	/// <summary>
	/// This item represents a folder in the explorer list.
	/// </summary>
	public class FolderItem : DocumentOrFolderItem
	{
		/// <summary>
		/// Current folder record. FolderId reads through it, so it must be set before anything else
		/// runs; the constructor sets it through Refresh.
		/// </summary>
		private FolderData folderData;

		/// <summary>
		/// Creates a new folder item.
		/// </summary>
		/// <param name="folderData">The (initial) data for the item.</param>
		public FolderItem(FolderData folderData, RepositoryDocumentListControl documentListControl)
			: base(RepositoryImageList.Instance.GetFolderImageIndex(false, false), documentListControl)
		{
			// Fills folderData and the list columns right away, so that FolderId and the other
			// members work as soon as construction ends.
			Refresh(folderData);
		}

		/// <summary>
		/// Gets the access control information object for the current folder.
		/// </summary>
		public FolderAccessPermission GetFolderAccessPermission()
		{
			// A new permission object is built on each call, so every check reads the folder's
			// permissions as they stand at that moment.
			return new FolderAccessPermission(FolderId);
		}

		/// <summary>
		/// Checks if the current user is allowed to execute the selected repositoyr function.
		/// </summary>
		public override bool HasPermission(RepositoryFunction repositoryFunction)
		{
			return GetFolderAccessPermission().HasPermission(repositoryFunction);
		}

		/// <summary>
		/// Gets all possible repository functions.
		/// </summary>
		public override ArrayList GetPossibleFunctions()
		{
			// Checks six functions against one permission object and adds only those that are
			// allowed, in a fixed order. If none is allowed, the list is empty.
			ArrayList functions = new ArrayList();
			FolderAccessPermission folderAccessPermission = GetFolderAccessPermission();
			if (folderAccessPermission.HasPermission(RepositoryFunction.Search))
				functions.Add(RepositoryFunction.Search);
			if (folderAccessPermission.HasPermission(RepositoryFunction.Cut))
				functions.Add(RepositoryFunction.Cut);
			if (folderAccessPermission.HasPermission(RepositoryFunction.Copy))
				functions.Add(RepositoryFunction.Copy);
			if (folderAccessPermission.HasPermission(RepositoryFunction.CopyToFileSystem))
				functions.Add(RepositoryFunction.CopyToFileSystem);
			if (folderAccessPermission.HasPermission(RepositoryFunction.Delete))
				functions.Add(RepositoryFunction.Delete);
			if (folderAccessPermission.HasPermission(RepositoryFunction.Properties))
				functions.Add(RepositoryFunction.Properties);
			return functions;
		}

		/// <summary>
		/// Adds the item specific menu entries to the given context menu.
		/// </summary>
		public void AddContextMenuItems(ContextMenu contextMenu)
		{
			// One permission object serves every entry below. Entries are always added, and those
			// the user may not run are only disabled, so the menu layout never changes.
			FolderAccessPermission folderAccessPermission = GetFolderAccessPermission();

			MenuItem contextSearch = new MenuItem();
			contextSearch.Click += new EventHandler(context_Search);
			contextSearch.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.search");
			contextSearch.Enabled = folderAccessPermission.HasPermission(RepositoryFunction.Search);
			contextMenu.MenuItems.Add(contextSearch);

			// A MenuItem whose text is "-" is drawn by Windows Forms as a separator line.
			contextMenu.MenuItems.Add(new MenuItem("-"));

			MenuItem contextCut = new MenuItem();
			contextCut.Click += new EventHandler(context_Cut);
			contextCut.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.cut");
			contextCut.Enabled = folderAccessPermission.HasPermission(RepositoryFunction.Cut);
			contextMenu.MenuItems.Add(contextCut);

			MenuItem contextCopy = new MenuItem();
			contextCopy.Click += new EventHandler(context_Copy);
			contextCopy.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.copy");
			contextCopy.Enabled = folderAccessPermission.HasPermission(RepositoryFunction.Copy);
			contextMenu.MenuItems.Add(contextCopy);

			MenuItem contextCopyToFileSystem = new MenuItem();
			contextCopyToFileSystem.Click += new EventHandler(context_CopyToFileSystem);
			contextCopyToFileSystem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.copy.to.filesystem");
			contextCopyToFileSystem.Enabled = folderAccessPermission.HasPermission(RepositoryFunction.CopyToFileSystem);
			contextMenu.MenuItems.Add(contextCopyToFileSystem);

			contextMenu.MenuItems.Add(new MenuItem("-"));

			MenuItem contextDelete = new MenuItem();
			contextDelete.Click += new EventHandler(context_Delete);
			contextDelete.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.delete");
			contextDelete.Enabled = folderAccessPermission.HasPermission(RepositoryFunction.Delete);
			contextMenu.MenuItems.Add(contextDelete);
			
			contextMenu.MenuItems.Add(new MenuItem("-"));

			MenuItem contextProperties = new MenuItem();
			contextProperties.Click += new EventHandler(context_Properties);
			contextProperties.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.properties");
			contextProperties.Enabled = folderAccessPermission.HasPermission(RepositoryFunction.Properties);
			contextMenu.MenuItems.Add(contextProperties);
		}

		/// <summary>
		/// Updates the item with refreshed data.
		/// </summary>
		/// <param name="folder">The new data.</param>
		public void Refresh(FolderData folder)
		{
			// The record is stored before the columns are filled, so a later parameterless Refresh
			// shows the same data again.
			this.folderData = folder;
			base.Refresh
			(
				folder.Name,
				null,
				CoreResourceHelper.Instance.GetStringValue("pmr.folder"),
				null,
				null,
				((CommonMembers)folder).ModifiedOn,
				folder.Grants,
				new Group().GetGroupsOfFolderAsString(folder.FolderId)
			);
		}

		/// <summary>
		/// Updates the item with its current data.
		/// </summary>
		public override void Refresh()
		{
			this.Refresh(this.folderData);
		}

		/// <summary>
		/// Updates the cut state.
		/// </summary>
		public override void UpdateCutState(ExplorerTransportItemCollection cuttedItems)
		{
			// Resets to the normal folder image first, so a folder that is no longer in the cut
			// set loses its cut look.
			this.ImageIndex = ItemImageIndex;
			// Only a move marks the item. For a copy, or when the collection is null, the normal
			// image stays.
			if (cuttedItems != null && cuttedItems.IsMove)
			{
				foreach (ExplorerTransportItem explorerTransportItem in cuttedItems.Items)
				{
					// Matches an entry with this folder's id whose DocumentId is int.MaxValue. If
					// such an entry exists, the cut-state folder image is shown.
					if (explorerTransportItem.FolderId == this.FolderId && explorerTransportItem.DocumentId == int.MaxValue)
						ImageIndex = RepositoryImageList.Instance.GetFolderImageIndex(false, true);
				}
			}
		}

		public override ExplorerTransportItem  GetExplorerTransportItem(bool isMove)
		{
			// The isMove flag is not used here. The transport item is built from the folder id
			// only.
			return new ExplorerTransportItem(FolderId);
		}

		/// <summary>
		/// The id of the folder.
		/// </summary>
		public int FolderId
		{
			get { return folderData.FolderId; }
		}

		/// <summary>
		/// Deletes this item.
		/// </summary>
		/// <param name="showMessage">If true, a message is shown to the user if no deletion is allowed.</param>
		/// <returns>True if successfully deleted.</returns>
		public override bool Delete(bool showMessage)
		{
			bool successfullyDeleted = false;
			try
			{
				// If permission is denied, no global operation is begun. The method returns false
				// and shows the denial message only when showMessage is true.
				if (HasPermission(RepositoryFunction.Delete))
				{
					Database.DBAccess.Instance.BeginGlobalOperation();

					// The record is reloaded from the database before it is deleted, so the delete
					// works on current data rather than on what the list last showed.
					folderData.RefreshFolderData();
					folderData.Delete();
					successfullyDeleted = true;
				}
				else
				{
					if (showMessage)
						RepositoryAccessPermission.FolderAccessDeniedMessage(this);
				}
			}
			catch (Exception x)
			{
				PelvoLin.ProcessModeler.Common.Logger.PMLogger.Instance.Log(x);
				// Undoes any database work done within the global operation begun above, then
				// shows the error. The method returns false.
				Database.DBAccess.Instance.RollbackActiveGlobalOperation();
				ExceptionUtil.Instance.ShowException(x);
			}
			finally
			{
				// Runs on every path. The list control is told of the deletion only when the
				// delete itself finished without an exception.
				Database.DBAccess.Instance.CloseGlobalOperation();
				if (successfullyDeleted)
					DocumentListControl.OnItemDeleted(this);
			}
			return successfullyDeleted;
		}

		#region Menu

		private void Search()
		{
			try
			{
				if (HasPermission(RepositoryFunction.Search))
				{
					// Opens a non-modal search form limited to this folder. Without the Search
					// permission, nothing happens and no message is shown.
					RepositorySearchForm searchForm = new RepositorySearchForm();
					searchForm.Init(FolderId);
					searchForm.Show();
				}
			}
			catch (Exception x)
			{
				PelvoLin.ProcessModeler.Common.Logger.PMLogger.Instance.ErrorLog(this.GetType(), x.Message);
				PelvoLin.ProcessModeler.Common.Logger.PMLogger.Instance.DebugLog(x);
				ExceptionUtil.Instance.ShowException(x);
			}
		}

		/// <summary>
		/// Displays the property dialog for the item.
		/// </summary>
		/// <param name="showMessage">If true, a message is displayed to the user if no properties are available.</param>
		/// <returns>True if the properties are available.</returns>
		public override bool Properties(bool showMessage)
		{			
			// Becomes false only when an exception is caught. So the method also returns true when
			// permission is denied or the dialog is cancelled.
			bool showExceptionMessage = true;
			try
			{
				if (HasPermission(RepositoryFunction.Properties))
				{
					// The list is notified here and again in finally, so it is told about the item
					// both before the dialog opens and after any changes.
					DocumentListControl.OnItemChanged(this);
					FolderPropertiesForm folderPropertiesForm = new FolderPropertiesForm();
					// Edit the folder existing folder.
					folderPropertiesForm.Edit(this.folderData);

					if (folderPropertiesForm.ShowDialog() == DialogResult.OK)
					{
						FolderAccessPermission folderAccessPermission = new FolderAccessPermission(folderData.FolderId);
						// The dialog can be confirmed without ChangeProperties. In that case the
						// folder's own data is left unchanged, but group relations are still
						// processed with the flag set to false.
						bool hasPermission = folderAccessPermission.HasPermission(RepositoryFunction.ChangeProperties);

                        Database.DBAccess.Instance.BeginGlobalOperation();

                        if (hasPermission)
                        {
                            Code.Folder folder = new Folder();
                            folder.UpdateFolder(folderPropertiesForm.FolderData);
                        }

						// Update groups
						Group groupOperator = new Group();
						ArrayList noPermissionFolders = new ArrayList();
						// Folders where recursive group changes could not be applied are collected
						// through the ref list. For example, two such subfolders give a count of 2
						// and one combined message.
						groupOperator.ChangeFolderGroupRelations(folderPropertiesForm.FolderData, folderPropertiesForm.Groups, folderPropertiesForm.RecursiveGroupChanges, ref noPermissionFolders, hasPermission);

						// Display error message with information about not applyable recursive changes
						if (noPermissionFolders.Count > 0)
							RepositoryAccessPermission.NoPermissionMessage(RepositoryFunction.ChangeProperties, noPermissionFolders);
					}
					folderPropertiesForm.Dispose();
				}
				else
				{
					if (showMessage)
						RepositoryAccessPermission.FolderAccessDeniedMessage(this);
				}
			}
			catch (Exception x)
			{
				PelvoLin.ProcessModeler.Common.Logger.PMLogger.Instance.ErrorLog(this.GetType(), x.Message);
				PelvoLin.ProcessModeler.Common.Logger.PMLogger.Instance.DebugLog(x);
				Database.DBAccess.Instance.RollbackActiveGlobalOperation();
				ExceptionUtil.Instance.ShowException(x);
				showExceptionMessage = false;
			}
			finally
			{
				Database.DBAccess.Instance.CloseGlobalOperation();
				DocumentListControl.OnItemChanged(this);
			}
			// For example, an exception thrown while updating the folder rolls back the operation,
			// shows the error and returns false.
			return showExceptionMessage;
		}

		public override bool Rename(string name)
		{
			bool renamed = false;
			try
			{
				// Renaming needs ChangeProperties, the same right that guards property edits. A
				// denial always shows a message, because this method has no showMessage flag.
				if (HasPermission(RepositoryFunction.ChangeProperties))
				{
					Folder folder = new Folder();
					// The list is told of a change only when RenameFolder reports success.
					// Otherwise the method returns false with no message.
					if (folder.RenameFolder(folderData, name))
					{
						this.DocumentListControl.OnItemChanged(this);
						renamed = true;
					}
				}
				else
				{
					RepositoryAccessPermission.FolderAccessDeniedMessage(this);
				}
			}
			catch (Exception x)
			{
				PMLogger.Instance.ErrorLog(this.GetType(), x.Message);
				PMLogger.Instance.DebugLog(x);
				ExceptionUtil.Instance.ShowException(x);
			}
			return renamed;
		}
		
		private void context_Search(object sender, EventArgs e)
		{
			Search();
		}

		private void context_Properties(object sender, EventArgs e)
		{
			// Passes false, so no denial message is shown from the menu. The menu entry is already
			// disabled when the permission is missing.
			Properties(false);
		}
		#endregion
	}
}
