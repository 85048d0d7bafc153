/*
 * Shows the repository trash as a fixed tree node whose content list holds documents that no
 * folder references. Its menu offers search, refresh and properties. Only the properties dialog
 * changes data: inside a single global database operation, it takes groups out of the trash or
 * puts them in. FolderId is the fixed value int.MaxValue rather than an id from folder data.
 */
using System;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Transport;
using PelvoLin.ProcessModeler.Addin.Repository.Code;

namespace PelvoLin.ProcessModeler.Addin.Repository.Explorer
{
	public class TrashNode : RepositoryExplorerNode
	{
		public TrashNode(RepositoryFolderTreeControl folderTreeControl)
			: base(CoreResourceHelper.Instance.GetStringValue("pmr.trash"), 
                RepositoryImageList.Instance.GetTrashImageIndex(false), RepositoryImageList.Instance.GetTrashImageIndex(true), folderTreeControl)
		{
		}

		public override bool Refresh()
		{
			// Reports success without reloading anything.
			return true;
		}
		
		#region Document list
		protected override void LoadContentList(RepositoryDocumentListControl repositoryDocumentListControl)
		{
			// The documents come from GetUnreferencedDocuments and are listed under this node's
			// FolderId, int.MaxValue.
			LoadDocuments(repositoryDocumentListControl, new Folder().GetUnreferencedDocuments(), FolderId);
		}
		#endregion
		
		#region Context menu
		public override void AddContextMenuItems(ContextMenu contextMenu)
		{
			FolderAccessPermission folderPermission = GetFolderAccessPermission();
				
			// Search
			MenuItem item = new MenuItem();
			item.Click += new EventHandler(context_Search);
			item.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.search");
			item.Enabled = folderPermission.HasPermission(RepositoryFunction.Search);
			contextMenu.MenuItems.Add(item);
			// Refresh
			item = new MenuItem();
			item.Click += new EventHandler(context_Refresh);
			item.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.refresh");
			contextMenu.MenuItems.Add(item);

			// Properties		
			item = new MenuItem();
			item.Click += new EventHandler(context_Properties);
			item.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.properties");
			item.Enabled = folderPermission.HasPermission(RepositoryFunction.Properties);
			contextMenu.MenuItems.Add(item);
		}
		
		protected void context_Properties(object sender, EventArgs e)
		{
			Properties(false);
		}
		
		public override bool Properties(bool showMessage)
		{
			bool success = false;
			try {
				// The operation begins before the permission check, so the finally block closes it
				// even when permission is refused.
				DBAccess.Instance.BeginGlobalOperation();
				if (HasPermission(RepositoryFunction.Properties)) {
					// Refreshes the selected node before the dialog opens; the finally block
					// refreshes it again on every path.
					FolderTreeControl.RefreshSelectedNode(false);
					FolderData trashFolderData = new TFolder(null, CoreResourceHelper.Instance.GetStringValue("pmr.trash"));
					FolderPropertiesForm properties = new FolderPropertiesForm();
					properties.EditTrash(trashFolderData);
					if (properties.ShowDialog() == DialogResult.OK) {
						// Restorations run before additions: every group in AllGroups is taken out
						// of the trash and saved.
						foreach (GroupData groupData in properties.AllGroups.Values) {
							// Group was in trash and is to be restored
							groupData.RemoveFromTrash();
							new Group().UpdateGroup(groupData);
						}
						// Every group in Groups is then put into the trash and saved.
						foreach (GroupData groupData in properties.Groups.Values) {
							// Group is to be store in trash and is to be removed from all other folders
							groupData.AddToTrash();
							new Group().UpdateGroup(groupData);
						}				
					}
					// The dialog is disposed only when no exception was thrown before this point.
					properties.Dispose();
					success = true;
				}
				else if (showMessage) {
					RepositoryAccessPermission.NoPermissionMessage(RepositoryFunction.Properties, this);
				}
			}
			catch (Exception ex) {
				DBAccess.Instance.RollbackActiveGlobalOperation();
				ExceptionUtil.Instance.ShowException(ex);
			}
			finally {
				DBAccess.Instance.CloseGlobalOperation();
				FolderTreeControl.RefreshSelectedNode(true);	
			}
			
			return success;
		}

		#endregion
		
		public override System.Collections.ArrayList GetPossibleFunctions()
		{
			System.Collections.ArrayList functions = new System.Collections.ArrayList();
			FolderAccessPermission folderPermission = GetFolderAccessPermission();

			if (folderPermission.HasPermission(RepositoryFunction.Properties)) {
				functions.Add(RepositoryFunction.Properties);
			}

			return functions;
		}
		
		public override int FolderId
		{
			get
			{
				// A fixed id, the same value used when this node's documents are loaded.
				return int.MaxValue;
			}
		}
	}
}
