/*
 * Shows one repository folder as a node in the explorer tree and carries out the folder's
 * clipboard, export and delete actions. Each action first checks the folder's permission for the
 * matching function, catches and displays any exception, and returns whether it ran. Cut and Copy
 * place a transport collection holding only this folder on the clipboard, and the tree then
 * redraws cut marks through UpdateCutState. The context menu and GetPossibleFunctions both offer
 * or enable functions from the same folder permission, and paste also depends on what the
 * clipboard holds.
 */
using System;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Transport;
using PelvoLin.ProcessModeler.Database.Util;
using System.Security.Principal;

namespace PelvoLin.ProcessModeler.Addin.Repository.Explorer
{
	public class ChildFolderNode : FolderNode
	{
		/// <summary>
		/// Normal image index saved at construction, so that UpdateCutState can undo a cut image
		/// later.
		/// </summary>
		private readonly int nodeImageIndex;
		private readonly int nodeSelectedImageIndex;
        
		public ChildFolderNode(FolderData folderData, RepositoryFolderTreeControl folderTreeControl)
			:base(folderData, RepositoryImageList.Instance.GetFolderImageIndex(false, false), 
            RepositoryImageList.Instance.GetFolderImageIndex(true, false), folderTreeControl)
		{
			// Reads back the indexes the base constructor set, which are the not-cut folder
			// images.
			nodeImageIndex = ImageIndex;
			nodeSelectedImageIndex = SelectedImageIndex;
		}
      
		public override void UpdateCutState(ExplorerTransportItemCollection cuttedItems)
		{
			// Resets to the normal images first, so a folder that is no longer part of a pending
			// move loses its cut look.
			ImageIndex = nodeImageIndex;
			SelectedImageIndex = nodeSelectedImageIndex;
            
			// Only a move (cut) marks the folder; a copy leaves its normal images in place.
			if ((cuttedItems != null) && (cuttedItems.IsMove)) {
				foreach (ExplorerTransportItem cuttedItem in cuttedItems.Items) {
					// Matches entries with this folder's id whose DocumentId is int.MaxValue; an
					// entry with any other DocumentId does not change this node.
					if ((cuttedItem.FolderId == FolderId) && (cuttedItem.DocumentId == int.MaxValue)) {
						ImageIndex = RepositoryImageList.Instance.GetFolderImageIndex(false, true);
						SelectedImageIndex = RepositoryImageList.Instance.GetFolderImageIndex(true, true);
					}
				}
			}

			base.UpdateCutState(cuttedItems);
		}
        
        #region Context menu
		
		/// <summary>
		/// Executes a cut operation
		/// </summary>
		/// <param name="showMessage">Defines whether the method shall show a message if no permission is given</param>
		/// <returns>True, if the cut operation was performed</returns>
		public bool Cut(bool showMessage)
		{
			bool success = false;
			
			try {
				if (HasPermission(RepositoryFunction.Cut)) {
					// The transport object is built with isMove true; the second argument keeps
					// the data on the clipboard after the application exits.
					Clipboard.SetDataObject(GetTransportDataObject(true), true);
					FolderTreeControl.UpdateCutState(true);
					success = true;
				}
				else if (showMessage) {
					RepositoryAccessPermission.NoPermissionMessage(RepositoryFunction.Cut, this);	
				}
			}
			catch (Exception ex) {
				ExceptionUtil.Instance.ShowException(ex);	
			}
			
			// Stays false when permission is missing or an exception was shown.
			return success;
		}
		
		/// <summary>
		/// Executes a copy operation
		/// </summary>
		/// <param name="showMessage">Defines whether the method shall show a message if no permission is given</param>
		/// <returns>True, if the copy operation was performed</returns>
		public bool Copy(bool showMessage)
		{
			bool success = false;
			
			try {
				if (HasPermission(RepositoryFunction.Copy)) {
					// Same as Cut, but the collection is built with isMove false, so
					// UpdateCutState will not mark this folder.
					Clipboard.SetDataObject(GetTransportDataObject(false), true);
					FolderTreeControl.UpdateCutState(true);
					success = true;
				}
				else if (showMessage) {
					RepositoryAccessPermission.NoPermissionMessage(RepositoryFunction.Copy, this);	
				}
			}
			catch (Exception ex) {
				ExceptionUtil.Instance.ShowException(ex);	
			}
			
			return success;
		}
		
		/// <summary>
		/// Executes a copy to file system operation
		/// </summary>
		/// <param name="showMessage">Defines whether the method shall show a message if no permission is given</param>
		/// <returns>True, if the copy to file system operation was performed</returns>
		public bool CopyToFileSystem(bool showMessage)
		{
			bool success = false;
			
			try {
				if (HasPermission(RepositoryFunction.CopyToFileSystem)) {
					Util.RepositoryExport export = new PelvoLin.ProcessModeler.Addin.Repository.Util.RepositoryExport();
					// The result is whatever Export returns for a non-move collection of this
					// folder, so a failed export returns false even with permission.
					success = export.Export(GetTransportItemCollection(false));
				}
				else if (showMessage) {
					RepositoryAccessPermission.NoPermissionMessage(RepositoryFunction.CopyToFileSystem, this);	
				}
			}
			catch (Exception ex) {
				ExceptionUtil.Instance.ShowException(ex);	
			}
			
			return success;
		}
        
		/// <summary>
		/// Deletes (moves to trash) the folder and all its subfolders and documents
		/// </summary>
		/// <param name="showMessage">Defines whether the method shall show a message if no permission is given</param>
		/// <returns>True, if the operation was performed</returns>
		public bool Delete(bool showMessage)
		{
			bool success = false;
			
			try {
				if (HasPermission(RepositoryFunction.Delete)) {
					// If the user declines, nothing is deleted, but success is still set to true
					// and the selected node is refreshed.
					if (RepositoryAccessPermission.ConfirmDeleteFolder()) {
						// The global operation is only begun after confirmation; the finally block
						// closes it on every path, and a failure rolls it back first.
						DBAccess.Instance.BeginGlobalOperation();
						// Reloads the folder's data immediately before deleting it, inside the
						// same global operation.
						FolderData.RefreshFolderData();
						FolderData.Delete();
					}
					success = true;
				}
				else if (showMessage) {
					RepositoryAccessPermission.NoPermissionMessage(RepositoryFunction.Delete, this);	
				}
			}
			catch (Exception ex) {
				DBAccess.Instance.RollbackActiveGlobalOperation();
				ExceptionUtil.Instance.ShowException(ex);	
			}
			finally {
				DBAccess.Instance.CloseGlobalOperation();	
				if (success) {
					// The tree is refreshed only after a permitted delete, not after an error or a
					// refused permission.
					FolderTreeControl.RefreshSelectedNode(true);
				}
			}
			
			return success;
		}

		public override void AddContextMenuItems(ContextMenu contextMenu)
		{
			// Permission is fetched once and used to enable every item in the menu.
			FolderAccessPermission folderPermission = GetFolderAccessPermission();

			// Collapse, expand
			MenuItem item;
			// Collapse is always enabled; Expand needs child nodes and Open permission, so an
			// empty folder shows a disabled Expand.
			if (IsExpanded) {
				item = new MenuItem();
				item.Click += new EventHandler(context_Collapse);
				item.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.collapse");
				contextMenu.MenuItems.Add(item);
			}
			else {
				item = new MenuItem();
				item.Click += new EventHandler(context_Expand);
				item.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.expand");
				item.Enabled = ((Nodes.Count > 0) && (folderPermission.HasPermission(RepositoryFunction.Open)));
				contextMenu.MenuItems.Add(item);
			}
			// Search
			contextMenu.MenuItems.Add(new MenuItem("-"));
			item = new MenuItem();
			item.Click += new EventHandler(context_Search);
			item.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.search");
			item.Enabled = folderPermission.HasPermission(RepositoryFunction.Search);
			contextMenu.MenuItems.Add(item);
			// Refresh
			item = new MenuItem();
			item.Click += new EventHandler(context_Refresh);
			item.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.refresh");
			// Refresh is added without any permission check.
			contextMenu.MenuItems.Add(item);

			// Cut, copy, paste
			contextMenu.MenuItems.Add(new MenuItem("-"));
			item = new MenuItem();
			item.Click += new EventHandler(context_Cut);
			item.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.cut");
			item.Enabled = folderPermission.HasPermission(RepositoryFunction.Cut);
			contextMenu.MenuItems.Add(item);
			item = new MenuItem();
			item.Click += new EventHandler(context_Copy);
			item.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.copy");
			item.Enabled = folderPermission.HasPermission(RepositoryFunction.Copy);
			contextMenu.MenuItems.Add(item);
			item = new MenuItem();
			item.Click += new EventHandler(context_CopyToFileSystem);
			item.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.copy.to.filesystem");
			item.Enabled = folderPermission.HasPermission(RepositoryFunction.CopyToFileSystem);
			contextMenu.MenuItems.Add(item);
			item = new MenuItem();
			item.Click += new EventHandler(context_Paste);
			item.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.paste");
			// Paste needs Paste permission and either a transport collection or a file-drop list
			// on the clipboard.
			item.Enabled = (folderPermission.HasPermission(RepositoryFunction.Paste) &&
			                ((ExplorerTransportItemCollection.MakeFromClipboard() != null) ||
			                 (Clipboard.GetDataObject().GetDataPresent(DataFormats.FileDrop))));
			contextMenu.MenuItems.Add(item);
			
			// Delete
			contextMenu.MenuItems.Add(new MenuItem("-"));
			item = new MenuItem();
			item.Click += new EventHandler(context_Delete);
			item.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.delete");
			item.Enabled = folderPermission.HasPermission(RepositoryFunction.Delete);
			contextMenu.MenuItems.Add(item);

			// Properties
			contextMenu.MenuItems.Add(new MenuItem("-"));
			item = new MenuItem();
			item.Click += new EventHandler(context_Properties);
			item.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.properties");
			item.Enabled = folderPermission.HasPermission(RepositoryFunction.Properties);
			contextMenu.MenuItems.Add(item);
		}
        #endregion
        
        public override System.Collections.ArrayList GetPossibleFunctions()
        {
            System.Collections.ArrayList functions = new System.Collections.ArrayList();
            FolderAccessPermission folderPermission = GetFolderAccessPermission();
			// The clipboard is read once and that one result is used for both Paste and
			// PasteUniqueCopy.
			ExplorerTransportItemCollection clipboardItems = ExplorerTransportItemCollection.MakeFromClipboard();
            
			if (folderPermission.HasPermission(RepositoryFunction.New)) {
				functions.Add(RepositoryFunction.New);
			}
			if (folderPermission.HasPermission(RepositoryFunction.Cut)) {
				functions.Add(RepositoryFunction.Cut);
			}
			if (folderPermission.HasPermission(RepositoryFunction.Copy)) {
				functions.Add(RepositoryFunction.Copy);
			}
			if (folderPermission.HasPermission(RepositoryFunction.CopyToFileSystem)) {
				functions.Add(RepositoryFunction.CopyToFileSystem);
			}
			if (folderPermission.HasPermission(RepositoryFunction.Paste)) {
				if ((clipboardItems != null) ||
				    (Clipboard.GetDataObject().GetDataPresent(DataFormats.FileDrop))) {
					functions.Add(RepositoryFunction.Paste);
				}
			}
			// PasteUniqueCopy is offered only for a copied collection; after a Cut, IsMove is true
			// and it is left out.
			if (folderPermission.HasPermission(RepositoryFunction.PasteUniqueCopy) && (clipboardItems != null) && (!clipboardItems.IsMove)) {
				functions.Add(RepositoryFunction.PasteUniqueCopy);
			}
			if (folderPermission.HasPermission(RepositoryFunction.Delete)) {
				functions.Add(RepositoryFunction.Delete);
			}
			if (folderPermission.HasPermission(RepositoryFunction.Properties)) {
				functions.Add(RepositoryFunction.Properties);
			}

            return functions;
        }
		
		/// <summary>
		/// Gets a data object for sending a cut or copy
		/// </summary>
		/// <param name="isMove">True if move shall be perfomed</param>
		/// <returns>Data object</returns>
		public DataObject GetTransportDataObject(bool isMove)
		{
			// Stores the collection under the full type name as the clipboard format.
			return new DataObject("PelvoLin.ProcessModeler.Addin.Repository.Explorer.ExplorerTransportItemCollection", GetTransportItemCollection(isMove));
		}
		
		/// <summary>
		/// Gets a TransportItemCollection for all selected items
		/// </summary>
		/// <param name="isMove">True, if move shall be performed</param>
		/// <returns>Transport items</returns>
		public ExplorerTransportItemCollection GetTransportItemCollection(bool isMove)
		{
			// The collection always holds one item, this folder's id, even if other nodes are
			// selected.
			return new ExplorerTransportItemCollection(isMove, new ExplorerTransportItem(FolderId));
		}
		
		private void context_Cut(object sender, EventArgs e)
		{
			// The menu handlers pass false, so no permission message is shown; the menu item is
			// already disabled without permission.
			Cut(false);
		}
		
		private void context_Copy(object sender, EventArgs e)
		{
			Copy(false);
		}
		
		private void context_CopyToFileSystem(object sender, EventArgs e)
		{
			CopyToFileSystem(false);
		}
		
		private void context_Delete(object sender, EventArgs e)
		{
			Delete(false);
		}
	}
}
