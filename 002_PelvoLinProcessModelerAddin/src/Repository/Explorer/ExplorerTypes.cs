/*
 * Action choices and event signatures used by the repository explorer for refresh, cut state,
 * opening documents, selection changes, item changes and deletions, context menus, and status-bar
 * updates.
 */
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Addin.Repository.Explorer
{
	/// <summary>
	/// Ask is zero and so the enum default; NewRevision, NewDocument and Cancel each have an All
	/// variant.
	/// </summary>
	public enum Actions
	{
		Ask = 0,
		NewRevision = 1,
		NewRevisionAll = 2,
		NewDocument = 3,
		NewDocumentAll = 4,
		Cancel = 5,
		CancelAll = 6
	}

	public delegate void AfterRefreshEventHandler();

	public delegate void CutStateChangedEventHandler();

	public delegate void DocumentOpenedEventHandler();

	public delegate void DocumentSelectionChangedEventHandler(DocumentData selectedDocumentData);

	public delegate void FolderSelectionChangedEventHandler(RepositoryExplorerNode repositoryExplorerNode);

	public delegate void ItemChangedEventHandler(RepositoryExplorerItem repositoryExplorerItem);

	public delegate void ItemDeletedEventHandler(RepositoryExplorerItem repositoryExplorerItem);

	public delegate void RefreshItemsEventHandler();

	public delegate void SelectionChangedEventHandler(ListView.SelectedListViewItemCollection selectedItems);

	public delegate void ShowDocumentListContextEventHandler(Control control, Point p, ListView.SelectedListViewItemCollection selectedItems);

	public delegate void ShowFolderTreeContextEventHandler(Control control, Point p, TreeNode treeNode);

	public delegate void UpdateStatusBarEventHandler();
}
