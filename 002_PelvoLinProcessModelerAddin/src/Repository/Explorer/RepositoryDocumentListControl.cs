/*
 * Shows the items of one repository folder in a details list view and carries out the user's
 * actions on them. Actions can come from keys, double clicks, context menus, label edits and drag
 * and drop. Each action checks the read-only flag and the item's own permissions, then calls the
 * selected items or the linked RepositoryFolderTreeControl, which does the navigation, pasting and
 * refreshing. Cut, copy and drag all pass the selection as the text form of an
 * ExplorerTransportItemCollection under one custom data format. Deletion runs as an IProgressJob:
 * DeleteSelection opens the progress dialog and hands it this control, and RunJob does the
 * checking, confirming and deleting.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Data;
using PelvoLin.ProcessModeler.Common.BackgroundProgress;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Addin.Repository.Explorer
{
	/// <summary>
	/// Shows and modifies the content of the selected repository folder.
	/// </summary>
	public class RepositoryDocumentListControl : System.Windows.Forms.UserControl, ILocalizableForm, PelvoLin.ProcessModeler.Common.BackgroundProgress.IProgressJob
	{
		/// <summary>
		/// Custom data format name used for both clipboard and drag-and-drop payloads. Because cut,
		/// copy, paste, drag and drop all share it, a payload put there by one path is recognised
		/// by the others. The payload is the collection's ToString() text, which MakeFromString and
		/// MakeFromStringAndPasteTo read back.
		/// </summary>
		private const string ExplorerTransportItemCollectionFormat
			= "PelvoLin.ProcessModeler.Addin.Repository.Explorer.ExplorerTransportItemCollection";

		private System.Windows.Forms.ListView listViewFolderContent;
		private System.Windows.Forms.ColumnHeader columnHeaderName;
		private System.Windows.Forms.ColumnHeader columnHeaderRevision;
		private System.Windows.Forms.ColumnHeader columnHeaderType;
		private System.Windows.Forms.ColumnHeader columnHeaderModified;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// List item currently highlighted as a drop target, or null. While it is set,
		/// dropTargetBackColor holds its original colour so RestoreDropTarget can put it back.
		/// </summary>
		private ListViewItem dropTarget;
		#region DocumentListContextEvents
		/// <summary>
		/// Raised when the user right-clicks the list, so the host can build and show a context
		/// menu for the current selection.
		/// </summary>
		public event ShowDocumentListContextEventHandler ShowDocumentListContext;
		public event ItemChangedEventHandler ItemChanged;
		public event ItemDeletedEventHandler ItemDeleted;
		public event RefreshItemsEventHandler RefreshItems;
		public event SelectionChangedEventHandler SelectionChanged;
		public event CutStateChangedEventHandler CutStateChanged;
		#endregion
		/// <summary>
		/// Back colour of dropTarget before it was highlighted. It is only meaningful while
		/// dropTarget is not null.
		/// </summary>
		private Color dropTargetBackColor = Color.White;
		private System.Windows.Forms.ColumnHeader columnHeaderFolder;
		/// <summary>
		/// Tree control linked through the RepositoryFolderTreeControl setter. Most methods check
		/// it for null, but AddFolderContextMenuItems and RunJob's direct refresh call use it
		/// without a check.
		/// </summary>
		private RepositoryFolderTreeControl repositoryFolderTreeControl;
		private System.Windows.Forms.ColumnHeader columnHeaderGrants;
		private System.Windows.Forms.ColumnHeader columnHeaderGroups;
		private System.Windows.Forms.ColumnHeader columnHeaderFilename;
		/// <summary>
		/// Debounces SelectionChanged. Each SelectedIndexChanged restarts this 10 ms timer, so a
		/// burst of selection changes produces one event.
		/// </summary>
		private System.Windows.Forms.Timer timerSelectionChangedEvent;
		private bool readOnly = false;
		/// <summary>
		/// Carries DeleteSelection's flag into RunJob, which receives only the progress form as a
		/// parameter.
		/// </summary>
		private bool showPermissionMessage;
		/// <summary>
		/// Backs the IProgressJob.Successful property. It starts true and is not assigned anywhere
		/// else in this class.
		/// </summary>
		private bool successful = true;

		/// <summary>
		/// Column indexes of the list view, in the order the headers are added in
		/// InitializeComponent. Count is the number of columns, 8.
		/// </summary>
		public enum Columns
		{
			Name = 0,
			Revision,
			Type,
			Folder,
			Filename,
			ModifiedOn,
			Grants,
			Groups,
			Count
		}

		/// <summary>
		/// Localizes the control, attaches the shared repository icons and installs a sorter. The
		/// sorter has special comparers for columns 0, 1 and 5 (Name, Revision, ModifiedOn); the
		/// other columns use its default comparison.
		/// </summary>
		public RepositoryDocumentListControl()
		{
			InitializeComponent();
			FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());

			ListViewFolderContent.SmallImageList = RepositoryImageList.Instance.ImageList;
			ListViewItemSorter listViewItemSorter = new ListViewItemSorter(ListViewFolderContent);
			listViewItemSorter.AddSpecialSortingColumn(0,ListViewItemSorter.SpecialSorter.RepositoryExplorerItem);
			listViewItemSorter.AddSpecialSortingColumn(1,ListViewItemSorter.SpecialSorter.String);
			listViewItemSorter.AddSpecialSortingColumn(5,ListViewItemSorter.SpecialSorter.Date);
			ListViewFolderContent.ListViewItemSorter = listViewItemSorter;
		}

		#region Public Properties/Methods
		public string ResourceManagerBaseName
		{
			get { return "PelvoLin.ProcessModeler.Addin.Repository.Explorer.Resources.RepositoryDocumentListControl"; }
		}

		public System.ComponentModel.IContainer Components
		{
			get { return this.components; }
		}

		/// <summary>
		/// Setting this also turns dropping onto the list off or on. Most user actions return early
		/// while it is true.
		/// </summary>
		public bool ReadOnly
		{
			get { return readOnly; }
			set
			{
				readOnly = value;
				ListViewFolderContent.AllowDrop = !readOnly;
			}
		}

		/// <summary>
		/// ClearItems, BeginUpdate, EndUpdate and AddItem forward straight to the list view.
		/// Callers can bracket a bulk reload in BeginUpdate/EndUpdate so the list repaints once.
		/// </summary>
		public void ClearItems()
		{
			ListViewFolderContent.Items.Clear();
		}

		public void BeginUpdate()
		{
			ListViewFolderContent.BeginUpdate();
		}

		public void EndUpdate()
		{
			ListViewFolderContent.EndUpdate();
		}

		public void AddItem(RepositoryExplorerItem repositoryExplorerItem)
		{
			ListViewFolderContent.Items.Add(repositoryExplorerItem);
		}

		public ListView.ListViewItemCollection Items
		{
			get { return ListViewFolderContent.Items; }
		}

		public ListView.SelectedListViewItemCollection SelectedItems
		{
			get { return ListViewFolderContent.SelectedItems; }
		}

		/// <summary>
		/// Makes the first list item the only selected one. It does nothing on an empty list.
		/// </summary>
		public void SelectFirstItem()
		{
			if (ListViewFolderContent.Items.Count > 0)
			{
				ListViewFolderContent.SelectedItems.Clear();
				ListViewFolderContent.Items[0].Selected = true;
			}
		}

		/// <summary>
		/// Opens the document only when exactly one item is selected and it is a DocumentItem. Any
		/// other selection is ignored silently, and exceptions are shown rather than thrown.
		/// </summary>
		public void OpenSelection(bool showMessage)
		{
			if (readOnly)
				return;
			try
			{
				if (ListViewFolderContent.SelectedItems.Count == 1 && ListViewFolderContent.SelectedItems[0] is DocumentItem)
					((DocumentItem)ListViewFolderContent.SelectedItems[0]).OpenDocument(showMessage);
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			} 
		}

		/// <summary>
		/// Opens a revision for every selected DocumentItem and skips other item types. An
		/// exception stops the remaining items and is shown to the user.
		/// </summary>
		public void OpenRevisionSelection(bool showMessage)
		{
			if (readOnly)
				return;
			try
			{
				foreach (ListViewItem listViewItem in ListViewFolderContent.SelectedItems)
					if (listViewItem is DocumentItem)
						((DocumentItem)listViewItem).OpenRevision(showMessage);
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			} 
		}

		/// <summary>
		/// Closes the revision of every selected DocumentItem in turn. An exception stops the loop
		/// at the failing item.
		/// </summary>
		public void CloseRevisionSelection(bool showMessage)
		{
			if (readOnly)
				return;
			try
			{
				foreach(ListViewItem listViewItem in ListViewFolderContent.SelectedItems)
					if(listViewItem is DocumentItem)
						((DocumentItem)listViewItem).CloseRevision(showMessage);
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			} 
		}

		/// <summary>
		/// Reverts every selected DocumentItem in turn. Non-document items are skipped, and an
		/// exception ends the loop.
		/// </summary>
		public void RevertSelection(bool showMessage)
		{
			if (readOnly)
				return;
			try
			{
				foreach(ListViewItem listViewItem in ListViewFolderContent.SelectedItems)
					if(listViewItem is DocumentItem)
						((DocumentItem)listViewItem).Revert(showMessage);
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			} 
		}

		/// <summary>
		/// Puts the selection on the clipboard as a move. If any selected item lacks the Cut
		/// permission, GetSelectedTransportItems returns null and the clipboard is left unchanged.
		/// After a successful cut, the tree and then this list re-read the clipboard so cut items
		/// can be marked.
		/// </summary>
		public void CutSelection(bool showMessage)
		{
			if (readOnly)
				return;
			try
			{
				if (ListViewFolderContent.Items.Count > 0)
				{
					ExplorerTransportItemCollection explorerTransportItemCollection
						= GetSelectedTransportItems(true, RepositoryFunction.Cut, showMessage);
					if (explorerTransportItemCollection != null)
					{
						Clipboard.SetDataObject(new DataObject(
							ExplorerTransportItemCollectionFormat,
							explorerTransportItemCollection.ToString()), true);

						if (repositoryFolderTreeControl != null)
							repositoryFolderTreeControl.UpdateCutState(false);
						UpdateCutState();
					}
				}
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			} 
		}

		/// <summary>
		/// Same flow as CutSelection, but the collection is marked as a copy and each item must
		/// have the Copy permission.
		/// </summary>
		public void CopySelection(bool showMessage)
		{
			if (readOnly)
				return;
			try
			{
				if (ListViewFolderContent.Items.Count > 0)
				{
					ExplorerTransportItemCollection explorerTransportItemCollection
						= GetSelectedTransportItems(false, RepositoryFunction.Copy, showMessage);
					if (explorerTransportItemCollection != null)
					{
						Clipboard.SetDataObject(new DataObject(
							ExplorerTransportItemCollectionFormat,
							explorerTransportItemCollection.ToString()), true);

						if (repositoryFolderTreeControl != null)
							repositoryFolderTreeControl.UpdateCutState(false);
						UpdateCutState();
					}
				}
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			} 
		}

		/// <summary>
		/// Exports the selected items to the file system through RepositoryExport, checking the
		/// CopyToFileSystem permission for each item. An empty list does nothing.
		/// </summary>
		public void CopySelectionToFileSystem(bool showMessage)
		{
			if (readOnly)
				return;
			try
			{
				if (ListViewFolderContent.Items.Count > 0)
				{
					PelvoLin.ProcessModeler.Addin.Repository.Util.RepositoryExport repositoryExport
						= new PelvoLin.ProcessModeler.Addin.Repository.Util.RepositoryExport();
					repositoryExport.Export(GetSelectedTransportItems(false,
						RepositoryFunction.CopyToFileSystem, showMessage));
				}
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			} 
		}

		/// <summary>
		/// Runs RunJob inside a modal progress dialog, with this control as the job, and disposes
		/// the dialog once it closes.
		/// </summary>
		public void DeleteSelection(bool showPermissionMessage)
		{
			if (readOnly)
				return;
			this.showPermissionMessage = showPermissionMessage;
			AdvancedProgessForm progress
				= new AdvancedProgessForm(this, CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.delete"), VisioApplication.IsVisio2007OrHigher());
			progress.ShowDialog(this);
			progress.Dispose();
		}

		/// <summary>
		/// Pairs a document that other documents still reference with the list of those referencing
		/// documents. Its ToString returns the document item's text, so the pair prints like the
		/// document item itself.
		/// </summary>
		private class DocumentItemAndArrayList
		{
			private readonly DocumentItem documentItem;
			private readonly ArrayList arrayList;

			public DocumentItemAndArrayList(DocumentItem documentItem, ArrayList arrayList)
			{
				this.documentItem = documentItem;
				this.arrayList = arrayList;
			}

			public DocumentItem DocumentItem
			{
				get { return documentItem; }
			}

			public FolderDocumentData FolderDocumentData
			{
				get { return documentItem.DocumentData.FolderDocumentData; }
			}

			public ArrayList ArrayList
			{
				get { return arrayList; }
			}

			public override string ToString()
			{
				return documentItem.ToString();
			}
		}

		/// <summary>
		/// Deletes the selection in three phases: check, confirm, delete. Every selected item must
		/// have Delete permission; if any does not, nothing is deleted. Documents whose folder id
		/// is int.MaxValue (the id a TrashItem maps to) are checked for references; other documents
		/// go to trashItems with no reference check. Cancelling throws the progress form's
		/// CancelText, and that exception, like any other, is caught and shown.
		/// </summary>
		public void RunJob(AdvancedProgessForm progress)
		{
			try
			{
				if (ListViewFolderContent.SelectedItems.Count > 0)
				{
					ArrayList noPermissions = new ArrayList();
					ArrayList folderItems = new ArrayList();
					ArrayList referencedDocumentItems = new ArrayList();
					ArrayList nonReferencedDocumentItems = new ArrayList();
					ArrayList trashItems = new ArrayList();
					Hashtable deletedDocuments = new Hashtable();
					PelvoLin.ProcessModeler.Addin.Repository.Code.Document documentCode = new PelvoLin.ProcessModeler.Addin.Repository.Code.Document();

					// Each UserCanceled check between steps lets a cancel stop the job before the
					// next database call or deletion.
					if (progress.UserCanceled) throw new Exception(progress.CancelText);
					// Check
					foreach (ListViewItem listViewItem in ListViewFolderContent.SelectedItems)
					{
						progress.SetInfo(CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.delete.check").Replace("{0}", listViewItem.Text));
						if (progress.UserCanceled) throw new Exception(progress.CancelText);

						if (listViewItem is RepositoryExplorerItem)
						{
							if (((RepositoryExplorerItem)listViewItem).HasPermission(RepositoryFunction.Delete))
							{
								if (listViewItem is FolderItem)
									folderItems.Add(listViewItem);
								else if (listViewItem is DocumentItem)
								{
									DocumentData documentData = ((DocumentItem)listViewItem).DocumentData;
									// Folder id int.MaxValue is the id this control gives a
									// TrashItem drop target. Only documents in that folder get the
									// reference check below and are recorded in deletedDocuments.
									if (documentData.FolderDocumentData.FolderId == int.MaxValue)
									{
										progress.SetInfo(CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.checking.for.references").Replace("{0}", listViewItem.Text));
										if (progress.UserCanceled) throw new Exception(progress.CancelText);
										ArrayList referencingDocuments = documentCode.GetReferencingDocuments(documentData);
										if (referencingDocuments.Count > 0)
											referencedDocumentItems.Add(new DocumentItemAndArrayList((DocumentItem)listViewItem,referencingDocuments));
										else
											nonReferencedDocumentItems.Add(listViewItem);
										deletedDocuments.Add(documentData.DocumentId, documentData);
									}
									else
										trashItems.Add(listViewItem);
								}
							}
							else
								noPermissions.Add(listViewItem);
						}
					}

					// One item without permission aborts the whole delete, after an optional
					// message. This happens before any dialog is shown or anything is deleted.
					if (noPermissions.Count > 0)
					{
						if(showPermissionMessage)
							RepositoryAccessPermission.NoPermissionMessage(progress, RepositoryFunction.Delete, noPermissions);
						return;
					}

					if (progress.UserCanceled) throw new Exception(progress.CancelText);
					//Check all referenced documets in the list can be deleted
					for(int i=referencedDocumentItems.Count-1;i>=0;i--)
					{
						DocumentItemAndArrayList documentItemAndArrayList = (DocumentItemAndArrayList)referencedDocumentItems[i];
						if (progress.UserCanceled) throw new Exception(progress.CancelText);
						bool deleteDocument = true;
						foreach(ReferencingDocumentData referencingDocumentData in documentItemAndArrayList.ArrayList)
							if (!deletedDocuments.Contains(referencingDocumentData.DocumentId))
							{
								deleteDocument = false;
								break;
							}
						if (deleteDocument)
						{
							nonReferencedDocumentItems.Add(documentItemAndArrayList.DocumentItem);
							referencedDocumentItems.RemoveAt(i);
						}
					}

					// Documents that are still referenced by something outside the selection are
					// listed for the user. Anything other than OK ends the job with nothing
					// deleted.
					if (referencedDocumentItems.Count > 0)
					{
						//Show Info for referenced documents
						PelvoLin.ProcessModeler.Addin.Repository.Util.DetailInfoListForm detailInfoListForm
							= new PelvoLin.ProcessModeler.Addin.Repository.Util.DetailInfoListForm(
							CoreResourceHelper.Instance.GetStringValue("pmr.delete"),
							CoreResourceHelper.Instance.GetStringValue("pmr.infolist.ref.documents.labelTop"),
							CoreResourceHelper.Instance.GetStringValue("pmr.infolist.ref.documents.labeBottom"),
							referencedDocumentItems);
						detailInfoListForm.ShowItemDetail
							+= new PelvoLin.ProcessModeler.Addin.Repository.Util.ShowItemDetailEventHandler(ShowReferencedTrashDocumentItemDetail);
						if (detailInfoListForm.ShowDialog(progress) != DialogResult.OK)
							return;
					}
					if (progress.UserCanceled) throw new Exception(progress.CancelText);
					// Folders need a separate confirmation. Declining it cancels the whole job,
					// including the document deletions.
					if (folderItems.Count > 0)
						if (!RepositoryAccessPermission.ConfirmDeleteFolder(progress))
							return;
					// Lists the documents that will be deleted for a final confirmation. A
					// referenced document the user accepted in the earlier dialog is not added
					// here and is not deleted below.
					if (nonReferencedDocumentItems.Count > 0)
					{
						//Show the nonreferenced documents
						PelvoLin.ProcessModeler.Addin.Repository.Util.DetailInfoListForm detailInfoListForm
							= new PelvoLin.ProcessModeler.Addin.Repository.Util.DetailInfoListForm(
							CoreResourceHelper.Instance.GetStringValue("pmr.delete"),
							CoreResourceHelper.Instance.GetStringValue("pmr.infolist.delete.documents.labelTop"),
							CoreResourceHelper.Instance.GetStringValue("pmr.infolist.delete.documents.labeBottom"),
							nonReferencedDocumentItems);
						detailInfoListForm.ShowItemDetail
							+= new PelvoLin.ProcessModeler.Addin.Repository.Util.ShowItemDetailEventHandler(ShowUnreferencedTrashDocumentItemDetail);
						if (detailInfoListForm.ShowDialog(progress) != DialogResult.OK)
							return;
					}

					// Delete
					progress.SetInfo(CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.delete"), string.Empty);
					if (progress.UserCanceled) throw new Exception(progress.CancelText);
					// Deletion order is folders, then documents outside the trash folder id, then
					// unreferenced trash-folder documents. Each call passes false.
					foreach (FolderItem folderItem in folderItems)
					{
						progress.SetInfo(CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.deleting").Replace("{0}", folderItem.Text));
						folderItem.Delete(false);
					}
					foreach (DocumentItem documentItem in trashItems)
					{
						progress.SetInfo(CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.deleting").Replace("{0}", documentItem.Text));
						documentItem.Delete(false);
					}
					if (progress.UserCanceled) throw new Exception(progress.CancelText);
					foreach (DocumentItem documentItem in nonReferencedDocumentItems)
					{
						progress.SetInfo(CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.deleting").Replace("{0}", documentItem.Text));
						documentItem.Delete(false);
					}
					// The tree is refreshed on the control's UI thread. If RunJob runs on another
					// thread, the refresh is marshalled through Invoke.
					if (this.InvokeRequired)
						this.Invoke(new RefreshDelegate(RefreshTree));
					else
						repositoryFolderTreeControl.RefreshFolderTreeView(true);
				}
			}
			catch(Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);				
			}
		}

		private delegate void RefreshDelegate();

		/// <summary>
		/// Invoke target used by RunJob when it is not on the UI thread.
		/// </summary>
		private void RefreshTree()
		{
			repositoryFolderTreeControl.RefreshFolderTreeView(true);
		}

		/// <summary>
		/// Shows the history of a single selected DocumentItem. Any other selection does nothing.
		/// </summary>
		public void ShowSelectionHistory(bool showMessage)
		{
			if (readOnly)
				return;
			try
			{
				if (ListViewFolderContent.SelectedItems.Count == 1 && ListViewFolderContent.SelectedItems[0] is DocumentItem)
					((DocumentItem)ListViewFolderContent.SelectedItems[0]).History(showMessage);
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			} 
		}

		/// <summary>
		/// Shows properties only for a single selected explorer item, which may be a folder or a
		/// document.
		/// </summary>
		public void ShowSelectionProperties(bool showMessage)
		{
			if (readOnly)
				return;
			try
			{
				if (ListViewFolderContent.SelectedItems.Count == 1 && ListViewFolderContent.SelectedItems[0] is RepositoryExplorerItem)
					((RepositoryExplorerItem)ListViewFolderContent.SelectedItems[0]).Properties(showMessage);
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			} 
		}

		/// <summary>
		/// Detail handler for the referenced-documents dialog. It opens a DeleteForm that shows the
		/// document and the documents that reference it, and ignores items of any other type.
		/// </summary>
		private void ShowReferencedTrashDocumentItemDetail(object item)
		{
			if (item is DocumentItemAndArrayList)
			{
				PelvoLin.ProcessModeler.Addin.Repository.Filehandling.DeleteForm deleteForm
					= new PelvoLin.ProcessModeler.Addin.Repository.Filehandling.DeleteForm();
				deleteForm.InitRefNoDelete(((DocumentItemAndArrayList)item).FolderDocumentData,((DocumentItemAndArrayList)item).ArrayList);
				deleteForm.ShowDialog();
			}
		}

		/// <summary>
		/// Detail handler for the delete-confirmation dialog. It opens a DeleteForm for the
		/// selected document item.
		/// </summary>
		private void ShowUnreferencedTrashDocumentItemDetail(object item)
		{
			if (item is DocumentItem)
			{
				PelvoLin.ProcessModeler.Addin.Repository.Filehandling.DeleteForm deleteForm
					= new PelvoLin.ProcessModeler.Addin.Repository.Filehandling.DeleteForm();
				deleteForm.InitDelete(((DocumentItem)item).DocumentData.FolderDocumentData);
				deleteForm.ShowDialog();
			}
		}


		/// <summary>
		/// Builds a transport collection from the selected explorer items, all marked as a move or
		/// all as a copy. The first item lacking the given permission makes the result null, with
		/// an optional message. An empty result is also returned as null, so callers only need one
		/// null check.
		/// </summary>
		private ExplorerTransportItemCollection GetSelectedTransportItems(bool isMove, 
			RepositoryFunction permissionRepositoryFunction, bool showMessage)
		{
			ExplorerTransportItemCollection explorerTransportItemCollection
				= new ExplorerTransportItemCollection(isMove);
			foreach (ListViewItem listViewItem in ListViewFolderContent.SelectedItems)
				if (listViewItem is RepositoryExplorerItem)
				{
					if (!((RepositoryExplorerItem)listViewItem).HasPermission(permissionRepositoryFunction))
					{
						if (showMessage)
							RepositoryAccessPermission.NoPermissionMessage(permissionRepositoryFunction, listViewItem);
						return null;
					}
					explorerTransportItemCollection.AddItem(((RepositoryExplorerItem)listViewItem).GetExplorerTransportItem(isMove));
				}
			if(explorerTransportItemCollection.Items.Count <= 0)
				return null;
			return explorerTransportItemCollection;
		}

		/// <summary>
		/// Builds the drag payload, always marked as a move, and ORs into dragDropEffects the
		/// effects every selected item allows. Example: two items that both allow Copy but one of
		/// which lacks Cut give Copy|Link without Move. An empty selection leaves the effects
		/// unchanged.
		/// </summary>
		private ExplorerTransportItemCollection GetSelectedTransportItemsForDrag(ref DragDropEffects dragDropEffects)
		{
			ExplorerTransportItemCollection explorerTransportItemCollection
				= new ExplorerTransportItemCollection(true);
			bool allowMove = true;
			bool allowCopy = true;
			foreach (ListViewItem listViewItem in ListViewFolderContent.SelectedItems)
				if (listViewItem is RepositoryExplorerItem)
				{
					if (!((RepositoryExplorerItem)listViewItem).HasPermission(RepositoryFunction.Cut))
						allowMove = false;
					if (!((RepositoryExplorerItem)listViewItem).HasPermission(RepositoryFunction.Copy))
						allowCopy = false;
					explorerTransportItemCollection.AddItem(((RepositoryExplorerItem)listViewItem).GetExplorerTransportItem(true));
				}
			if (allowMove && explorerTransportItemCollection.Items.Count > 0)
			{
				dragDropEffects |= DragDropEffects.Move;
			}
			if (allowCopy && explorerTransportItemCollection.Items.Count > 0)
			{
				dragDropEffects |= DragDropEffects.Copy | DragDropEffects.Link;
			}
			return explorerTransportItemCollection;
		}

		/// <summary>
		/// Links the tree control this list works with and hides the Folder column by setting its
		/// width to 0.
		/// </summary>
		public RepositoryFolderTreeControl RepositoryFolderTreeControl
		{
			set
			{
				repositoryFolderTreeControl = value;
				// This is a little bit dirty But otherwise the user could something change that shouldn't changed
				this.ListViewFolderContent.Columns[(int) Columns.Folder].Width = 0;
			}
		}

		/// <summary>
		/// Returns one selected item's own function list, the intersection over a multiple
		/// selection, or an empty list when nothing usable is selected.
		/// </summary>
		public ArrayList GetPossibleFunctions()
		{
			if(ListViewFolderContent.SelectedItems.Count == 1 && ListViewFolderContent.SelectedItems[0] is RepositoryExplorerItem)
				return ((RepositoryExplorerItem)ListViewFolderContent.SelectedItems[0]).GetPossibleFunctions();
			else if(ListViewFolderContent.SelectedItems.Count > 1)
				return GetPossibleMultipleSeletionFunctions();

			return new ArrayList();
		}

		/// <summary>
		/// Combines permissions over the whole selection with AND. Any item that is neither a
		/// folder nor a document clears every flag, and the loop stops early once all flags are
		/// false. The result lists the granted functions in a fixed order: Cut, Copy,
		/// CopyToFileSystem, Delete, OpenRevision, CloseRevision. The finally block restores the
		/// wait cursor even if a permission lookup throws.
		/// </summary>
		private ArrayList GetPossibleMultipleSeletionFunctions()
		{
			Cursor.Current = Cursors.WaitCursor;
			ArrayList arrayList = new ArrayList();
			try
			{
				bool hasCutPermission = true;
				bool hasCopyPermission = true;
				bool hasCopyToFileSystemPermission = true;
				bool hasDeletePermission = true;
				bool hasCanOpenRevision = true;
				bool hasCanCloseRevision = true;
				foreach (ListViewItem listViewItem in ListViewFolderContent.SelectedItems)
				{
					if(listViewItem is FolderItem)
					{
						FolderAccessPermission folderAccessPermission
							= ((FolderItem)listViewItem).GetFolderAccessPermission();
						hasCutPermission &= folderAccessPermission.HasPermission(RepositoryFunction.Cut);
						hasCopyPermission &= folderAccessPermission.HasPermission(RepositoryFunction.Copy);
						hasCopyToFileSystemPermission &= folderAccessPermission.HasPermission(RepositoryFunction.CopyToFileSystem);
						hasDeletePermission &= folderAccessPermission.HasPermission(RepositoryFunction.Delete);
						hasCanOpenRevision &= folderAccessPermission.HasPermission(RepositoryFunction.OpenRevision);
						hasCanCloseRevision &= folderAccessPermission.HasPermission(RepositoryFunction.CloseRevision);
					}
					else if (listViewItem is DocumentItem)
					{
						DocumentAccessPermission documentAccessPermission
							= ((DocumentItem)listViewItem).GetDocumentAccessPermission();
						hasCutPermission &= documentAccessPermission.HasPermission(RepositoryFunction.Cut);
						hasCopyPermission &= documentAccessPermission.HasPermission(RepositoryFunction.Copy);
						hasCopyToFileSystemPermission &= documentAccessPermission.HasPermission(RepositoryFunction.CopyToFileSystem);
						hasDeletePermission &= documentAccessPermission.HasPermission(RepositoryFunction.Delete);
						hasCanOpenRevision &= documentAccessPermission.HasPermission(RepositoryFunction.OpenRevision);
						hasCanCloseRevision &= documentAccessPermission.HasPermission(RepositoryFunction.CloseRevision);
					}
					else
					{
						hasCutPermission = false;
						hasCopyPermission = false;
						hasCopyToFileSystemPermission = false;
						hasDeletePermission = false;
						hasCanOpenRevision = false;
						hasCanCloseRevision = false;
					}

					if (!hasCutPermission && !hasCopyPermission && !hasCopyToFileSystemPermission
					    && !hasDeletePermission && !hasCanOpenRevision && !hasCanCloseRevision)
						break;
				}
				if (hasCutPermission)
					arrayList.Add(RepositoryFunction.Cut);
				if (hasCopyPermission)
					arrayList.Add(RepositoryFunction.Copy);
				if (hasCopyToFileSystemPermission)
					arrayList.Add(RepositoryFunction.CopyToFileSystem);
				if (hasDeletePermission)
					arrayList.Add(RepositoryFunction.Delete);
				if (hasCanOpenRevision)
					arrayList.Add(RepositoryFunction.OpenRevision);
				if (hasCanCloseRevision)
					arrayList.Add(RepositoryFunction.CloseRevision);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
			return arrayList;
		}

		/// <summary>
		/// Builds the context menu for a multiple selection: revision items, a separator, clipboard
		/// items, a separator, then delete. Each item is enabled only if its function appears in
		/// the combined permission list.
		/// </summary>
		public void AddMultipleSelectionContextMenuItems(ContextMenu contextMenu)
		{
			ArrayList arrayList = GetPossibleMultipleSeletionFunctions();

			MenuItem menuItem = new MenuItem();
			menuItem.Click += new EventHandler(multipleContext_OpenRevision);
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.open.revision");
			menuItem.Enabled = arrayList.Contains(RepositoryFunction.OpenRevision);
			contextMenu.MenuItems.Add(menuItem);

			menuItem = new MenuItem();
			menuItem.Click += new EventHandler(multipleContext_CloseRevision);
			menuItem.Text= CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.close.revision");
			menuItem.Enabled = arrayList.Contains(RepositoryFunction.CloseRevision);
			contextMenu.MenuItems.Add(menuItem);

			contextMenu.MenuItems.Add(new MenuItem("-"));

			menuItem = new MenuItem();
			menuItem.Click += new EventHandler(multipleContext_Cut);
			menuItem.Text= CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.cut");
			menuItem.Enabled = arrayList.Contains(RepositoryFunction.Cut);
			contextMenu.MenuItems.Add(menuItem);
			menuItem = new MenuItem();
			menuItem.Click += new EventHandler(multipleContext_Copy);
			menuItem.Text= CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.copy");
			menuItem.Enabled = arrayList.Contains(RepositoryFunction.Copy);
			contextMenu.MenuItems.Add(menuItem);
			menuItem = new MenuItem();
			menuItem.Click += new EventHandler(multipleContext_CopyToFileSystem);
			menuItem.Text= CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.copy.to.filesystem");
			menuItem.Enabled = arrayList.Contains(RepositoryFunction.CopyToFileSystem);
			contextMenu.MenuItems.Add(menuItem);

			contextMenu.MenuItems.Add(new MenuItem("-"));

			menuItem = new MenuItem();
			menuItem.Click += new EventHandler(multipleContext_Delete);
			menuItem.Text= CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.delete");
			menuItem.Enabled = arrayList.Contains(RepositoryFunction.Delete);
			contextMenu.MenuItems.Add(menuItem);
		}

		/// <summary>
		/// Builds the menu shown for the empty area of a folder view. It requires the linked tree's
		/// selected node to be a FolderNode, since it casts the node without checking.
		/// </summary>
		public void AddFolderContextMenuItems(ContextMenu contextMenu)
		{
			FolderAccessPermission folderAccessPermission
				= new FolderAccessPermission(((FolderNode)repositoryFolderTreeControl.SelectedNode).FolderId);

			MenuItem menuItem;
			// MakeFromClipboard gives null when the clipboard holds no usable collection, which
			// disables both paste entries.
			ExplorerTransportItemCollection explorerTransportItemCollection
				= ExplorerTransportItemCollection.MakeFromClipboard();

			menuItem = new MenuItem();
			menuItem.Click += new EventHandler(emptyContext_Paste);
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.paste");
			menuItem.Enabled = folderAccessPermission.HasPermission(RepositoryFunction.Paste)
				&& explorerTransportItemCollection != null;
			contextMenu.MenuItems.Add(menuItem);
			menuItem = new MenuItem();
			menuItem.Click += new EventHandler(emptyContext_PasteUniqueCopy);
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.paste.unique.copy");
			// Paste as unique copy is offered only for copied items, not cut ones.
			menuItem.Enabled = folderAccessPermission.HasPermission(RepositoryFunction.PasteUniqueCopy)
				&& explorerTransportItemCollection != null && !explorerTransportItemCollection.IsMove;
			contextMenu.MenuItems.Add(menuItem);

			contextMenu.MenuItems.Add(new MenuItem("-"));

			menuItem = new MenuItem();
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.new");
			menuItem.Enabled = folderAccessPermission.HasPermission(RepositoryFunction.New);
			contextMenu.MenuItems.Add(menuItem);

			// Add submenu
			MenuItem subMenuItem;
			subMenuItem = new MenuItem();
			subMenuItem.Click += new EventHandler(emptyContext_NewFolder);
			subMenuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.new.folder");
			menuItem.MenuItems.Add(subMenuItem);
			subMenuItem = new MenuItem();
			subMenuItem.Click += new EventHandler(emptyContext_NewBPMN);
			subMenuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.new.bpmn");
			menuItem.MenuItems.Add(subMenuItem);
			// The New Package entry is added only when the licence allows the Package feature.
			if (PelvoLin.ProcessModeler.Core.License.LicenseManager.GetInstance().IsExecutable(
				PelvoLin.ProcessModeler.Core.License.Feature.Package))
			{
				subMenuItem = new MenuItem();
				subMenuItem.Click += new EventHandler(emptyContext_NewPackage);
				subMenuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.new.package");
				menuItem.MenuItems.Add(subMenuItem);
			}

			contextMenu.MenuItems.Add(new MenuItem("-"));

			menuItem = new MenuItem();
			menuItem.Click += new EventHandler(emptyContext_Refresh);
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.refresh");
			contextMenu.MenuItems.Add(menuItem);


			contextMenu.MenuItems.Add(new MenuItem("-"));

			menuItem = new MenuItem();
			menuItem.Click += new EventHandler(emptyContext_Properties);
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.properties");
			menuItem.Enabled = folderAccessPermission.HasPermission(RepositoryFunction.Properties);
			contextMenu.MenuItems.Add(menuItem);
		} // AddFolderContextMenuItems


		/// <summary>
		/// Menu for the trash view: refresh, plus properties checked against the same int.MaxValue
		/// folder id a TrashItem maps to.
		/// </summary>
		public void AddTrashContextMenuItems(ContextMenu contextMenu)
		{
			MenuItem menuItem;

			menuItem = new MenuItem();
			menuItem.Click += new EventHandler(emptyContext_Refresh);
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.refresh");
			contextMenu.MenuItems.Add(menuItem);

			menuItem = new MenuItem();
			menuItem.Click += new EventHandler(emptyContext_Properties);
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.properties");
			menuItem.Enabled = new FolderAccessPermission(int.MaxValue).HasPermission(RepositoryFunction.Properties);
			contextMenu.MenuItems.Add(menuItem);
		}

		/// <summary>
		/// Reads the clipboard once and lets each explorer item update its own cut marking from it,
		/// then raises CutStateChanged.
		/// </summary>
		public void UpdateCutState()
		{
			ExplorerTransportItemCollection explorerTransportItemCollection
				= ExplorerTransportItemCollection.MakeFromClipboard();
			foreach (ListViewItem listViewItem in ListViewFolderContent.Items)
				if (listViewItem is RepositoryExplorerItem)
					((RepositoryExplorerItem)listViewItem).UpdateCutState(explorerTransportItemCollection);
			OnCutStateChanged();
		}
		#endregion

		/// <summary>
		/// Disposes the designer container, which owns the selection timer, before the base control
		/// cleans up.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RepositoryDocumentListControl));
			this.listViewFolderContent = new System.Windows.Forms.ListView();
			this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderRevision = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderType = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderFolder = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderFilename = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderModified = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderGrants = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderGroups = new System.Windows.Forms.ColumnHeader();
			this.timerSelectionChangedEvent = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// listViewFolderContent
			// 
			this.listViewFolderContent.AccessibleDescription = null;
			this.listViewFolderContent.AccessibleName = null;
			resources.ApplyResources(this.listViewFolderContent, "listViewFolderContent");
			this.listViewFolderContent.AllowDrop = true;
			this.listViewFolderContent.BackgroundImage = null;
			this.listViewFolderContent.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																									this.columnHeaderName,
																									this.columnHeaderRevision,
																									this.columnHeaderType,
																									this.columnHeaderFolder,
																									this.columnHeaderFilename,
																									this.columnHeaderModified,
																									this.columnHeaderGrants,
																									this.columnHeaderGroups});
			this.listViewFolderContent.Font = null;
			this.listViewFolderContent.HideSelection = false;
			this.listViewFolderContent.LabelEdit = true;
			this.listViewFolderContent.Name = "listViewFolderContent";
			this.listViewFolderContent.UseCompatibleStateImageBehavior = false;
			this.listViewFolderContent.View = System.Windows.Forms.View.Details;
			this.listViewFolderContent.DragEnter += new System.Windows.Forms.DragEventHandler(this.listViewFolderContent_DragEnter);
			this.listViewFolderContent.DragDrop += new System.Windows.Forms.DragEventHandler(this.listViewFolderContent_DragDrop);
			this.listViewFolderContent.DoubleClick += new System.EventHandler(this.listViewFolderContent_DoubleClick);
			this.listViewFolderContent.DragOver += new System.Windows.Forms.DragEventHandler(this.listViewFolderContent_DragOver);
			this.listViewFolderContent.SelectedIndexChanged += new System.EventHandler(this.listViewFolderContent_SelectedIndexChanged);
			this.listViewFolderContent.DragLeave += new System.EventHandler(this.listViewFolderContent_DragLeave);
			this.listViewFolderContent.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listViewFolderContent_MouseUp);
			this.listViewFolderContent.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listViewFolderContent_AfterLabelEdit);
			this.listViewFolderContent.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listViewFolderContent_KeyUp);
			this.listViewFolderContent.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.listViewFolderContent_ItemDrag);
			this.listViewFolderContent.BeforeLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listViewFolderContent_BeforeLabelEdit);
			// 
			// columnHeaderName
			// 
			resources.ApplyResources(this.columnHeaderName, "columnHeaderName");
			// 
			// columnHeaderRevision
			// 
			resources.ApplyResources(this.columnHeaderRevision, "columnHeaderRevision");
			// 
			// columnHeaderType
			// 
			resources.ApplyResources(this.columnHeaderType, "columnHeaderType");
			// 
			// columnHeaderFolder
			// 
			resources.ApplyResources(this.columnHeaderFolder, "columnHeaderFolder");
			// 
			// columnHeaderFilename
			// 
			resources.ApplyResources(this.columnHeaderFilename, "columnHeaderFilename");
			// 
			// columnHeaderModified
			// 
			resources.ApplyResources(this.columnHeaderModified, "columnHeaderModified");
			// 
			// columnHeaderGrants
			// 
			resources.ApplyResources(this.columnHeaderGrants, "columnHeaderGrants");
			// 
			// columnHeaderGroups
			// 
			resources.ApplyResources(this.columnHeaderGroups, "columnHeaderGroups");
			// 
			// timerSelectionChangedEvent
			// 
			this.timerSelectionChangedEvent.Interval = 10;
			this.timerSelectionChangedEvent.Tick += new System.EventHandler(this.timerSelectionChangedEvent_Tick);
			// 
			// RepositoryDocumentListControl
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.listViewFolderContent);
			this.Font = null;
			this.Name = "RepositoryDocumentListControl";
			this.ResumeLayout(false);

		}
		#endregion

		#region Events
		/// <summary>
		/// Each On... raiser checks for subscribers before invoking, so raising an event with no
		/// listeners does nothing.
		/// </summary>
		private void OnShowDocumentListContext(Control control, Point p, ListView.SelectedListViewItemCollection selectedItems)
		{
			if (ShowDocumentListContext != null)
				ShowDocumentListContext(control, p, selectedItems);
		}

		/// <summary>
		/// Refreshes the item from its data before listeners are told it changed.
		/// </summary>
		public void OnItemChanged(RepositoryExplorerItem repositoryExplorerItem)
		{
			repositoryExplorerItem.Refresh();
			if (ItemChanged != null)
				ItemChanged(repositoryExplorerItem);
		}

		/// <summary>
		/// Removes the item from the list first, so listeners see the list without it.
		/// </summary>
		public void OnItemDeleted(RepositoryExplorerItem repositoryExplorerItem)
		{
			ListViewFolderContent.Items.Remove(repositoryExplorerItem);
			if (ItemDeleted != null)
				ItemDeleted(repositoryExplorerItem);
		}

		public void OnRefreshItems()
		{
			if (RefreshItems != null)
				RefreshItems();
		}

		void OnSelectionChanged(ListView.SelectedListViewItemCollection selectedItems)
		{
			if (SelectionChanged != null)
				SelectionChanged(selectedItems);
		}

		private void OnCutStateChanged()
		{
			if (CutStateChanged != null)
				CutStateChanged();
		}


		/// <summary>
		/// Only a single right click asks the host for a context menu. The point is in list-view
		/// client coordinates.
		/// </summary>
		private void listViewFolderContent_MouseUp(object sender, MouseEventArgs e)
		{
			try
			{
				if (e.Clicks == 1 && e.Button == MouseButtons.Right)
					OnShowDocumentListContext(listViewFolderContent, 
						new Point(e.X, e.Y), ListViewFolderContent.SelectedItems);
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			} 
		}

		/// <summary>
		/// Double click navigates or opens. For a folder item, it checks Open permission and then
		/// selects the matching child node of the tree's current FolderNode. For a trash item, it
		/// selects the trash node under the current RepositoryNode. For a document, it opens it
		/// when the control is not read-only.
		/// </summary>
		private void listViewFolderContent_DoubleClick(object sender, EventArgs e)
		{
			try
			{
				if (ListViewFolderContent.SelectedItems.Count == 1)
				{
					if (ListViewFolderContent.SelectedItems[0] is FolderItem
					    && repositoryFolderTreeControl != null
					    && repositoryFolderTreeControl.SelectedNode is FolderNode)
					{
						if (!((FolderItem)ListViewFolderContent.SelectedItems[0]).HasPermission(RepositoryFunction.Open))
						{
							RepositoryAccessPermission.FolderAccessDeniedMessage(ListViewFolderContent.SelectedItems[0]);
							return;
						}
						FolderNode folderNode = ((FolderNode)repositoryFolderTreeControl.SelectedNode).GetChildFolderNode(
							((FolderItem)ListViewFolderContent.SelectedItems[0]).FolderId);
						if (folderNode != null)
							repositoryFolderTreeControl.SelectedNode = folderNode;
					}
					else if (ListViewFolderContent.SelectedItems[0] is TrashItem
					    && repositoryFolderTreeControl != null
						&& repositoryFolderTreeControl.SelectedNode is RepositoryNode)
					{
						TrashNode trashNode = ((RepositoryNode)repositoryFolderTreeControl.SelectedNode).GetTrashNode();
						if (trashNode != null)
							repositoryFolderTreeControl.SelectedNode = trashNode;
					}
					else if (ListViewFolderContent.SelectedItems[0] is DocumentItem && !readOnly)
						((DocumentItem)ListViewFolderContent.SelectedItems[0]).OpenDocument(true);
				}
			}
			catch(Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			}
		}

		/// <summary>
		/// Editing is cancelled by default. It is allowed only for a single selected folder or
		/// document with ChangeProperties permission while the control is writable; a missing
		/// permission shows a message. Focus returns to the control afterwards.
		/// </summary>
		private void listViewFolderContent_BeforeLabelEdit(object sender, LabelEditEventArgs e)
		{
			e.CancelEdit = true;
			try
			{
				if (!readOnly && ListViewFolderContent.SelectedItems.Count == 1
					&& ListViewFolderContent.SelectedItems[0] is DocumentOrFolderItem)
				{
					if(((DocumentOrFolderItem)ListViewFolderContent.SelectedItems[0]).HasPermission(RepositoryFunction.ChangeProperties))
						e.CancelEdit = false;
					else
						RepositoryAccessPermission.NoPermissionMessage(
							RepositoryFunction.ChangeProperties, ListViewFolderContent.SelectedItems[0]);
				}
			}
			catch(Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			}
			this.Focus();
		}

		/// <summary>
		/// A null label means the user cancelled the edit, and an empty label is rejected as well.
		/// If Rename returns false, the duplicate-name message is shown and the edit stays
		/// cancelled, so the old text remains.
		/// </summary>
		private void listViewFolderContent_AfterLabelEdit(object sender, LabelEditEventArgs e)
		{
			e.CancelEdit = true;
			try
			{
				if (!readOnly && ListViewFolderContent.SelectedItems.Count == 1
					&& ListViewFolderContent.SelectedItems[0] is DocumentOrFolderItem
					&& e.Label != null && e.Label.Length > 0)
				{
					DocumentOrFolderItem documentOrFolderItem = ((DocumentOrFolderItem)ListViewFolderContent.SelectedItems[0]);
					if(documentOrFolderItem.HasPermission(RepositoryFunction.ChangeProperties))
					{
						if(documentOrFolderItem.Rename(e.Label))
							e.CancelEdit = false;
						else
							System.Windows.Forms.MessageBox.Show(
								CoreResourceHelper.Instance.GetStringValue("pmr.error.folder.duplicate.name"), 
								CoreResourceHelper.Instance.GetStringValue("pmr.repository"),
								MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
				}
			}
			catch(Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			}
			this.Focus();
		}

		/// <summary>
		/// Keyboard shortcuts are ignored while read-only. Escape, Delete, F2, F5 and F6 must be
		/// pressed with no modifiers. Ctrl+X/C/V test KeyCode with Control, so extra modifiers such
		/// as Shift still match.
		/// </summary>
		private void listViewFolderContent_KeyUp(object sender, KeyEventArgs e)
		{
			if (readOnly)
				return;
			try
			{
				if (e.KeyData == Keys.Escape)
				{
					// Escape drops a pending cut or copy by overwriting the clipboard, then makes
					// the tree and the list re-read the cut state.
					if (Clipboard.GetDataObject().GetDataPresent(
						ExplorerTransportItemCollectionFormat))
					{
						Clipboard.SetDataObject("",true);
						if (repositoryFolderTreeControl != null)
							repositoryFolderTreeControl.UpdateCutState(false);
						UpdateCutState();
					}
				}
				else if (e.KeyData == Keys.Delete)
					DeleteSelection(true);
				else if (e.KeyData == Keys.F2)
				{
					if (ListViewFolderContent.SelectedItems.Count == 1)
						ListViewFolderContent.SelectedItems[0].BeginEdit();
				}
				else if (e.KeyData == Keys.F5)
					OnRefreshItems();
				else if (e.KeyData == Keys.F6)
				{
					if (repositoryFolderTreeControl != null)
						repositoryFolderTreeControl.Focus();
				}
				else if (e.KeyCode == Keys.X && e.Control)
					CutSelection(true);
				else if (e.KeyCode == Keys.C && e.Control)
					CopySelection(true);
				else if (e.KeyCode == Keys.V && e.Control)
				{
					if (repositoryFolderTreeControl != null)
						repositoryFolderTreeControl.PasteToSelectedNode(true);
				}
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			}
		}

		/// <summary>
		/// Restarting the timer on each change means SelectionChanged fires once, 10 ms after the
		/// last change in a burst.
		/// </summary>
		private void listViewFolderContent_SelectedIndexChanged(object sender, EventArgs e)
		{
			timerSelectionChangedEvent.Stop();
			timerSelectionChangedEvent.Start();
		}

		/// <summary>
		/// Stops the timer first so each burst produces exactly one event.
		/// </summary>
		private void timerSelectionChangedEvent_Tick(object sender, EventArgs e)
		{
			timerSelectionChangedEvent.Stop();
			try
			{
				OnSelectionChanged(ListViewFolderContent.SelectedItems);
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			}
		}
		#endregion

		/// <summary>
		/// Every member reads the list view through this property.
		/// </summary>
		private ListView ListViewFolderContent
		{
			get { return listViewFolderContent; }
		}

		#region IProgressJob Member

		/// <summary>
		/// Deletion does not report step progress to the progress form.
		/// </summary>
		public bool ReportsProgress
		{
			get { return false; }
		}

		public bool Successful
		{
			get { return successful; }
		}
		#endregion

		#region listViewFolderContent DragAndDrop
		/// <summary>
		/// Highlights the item under the cursor in light blue after restoring the previous one.
		/// Passing null only restores, and hovering over the same item changes nothing.
		/// </summary>
		private void SetDropTarget(ListViewItem listViewItem)
		{
			if (listViewItem != dropTarget)
			{
				RestoreDropTarget();
				if (listViewItem != null)
				{
					dropTargetBackColor = listViewItem.BackColor;
					dropTarget = listViewItem;
					dropTarget.BackColor = Color.LightBlue;
				}
			}
		}

		/// <summary>
		/// Puts back the saved colour and forgets the target. It is safe to call when nothing is
		/// highlighted.
		/// </summary>
		private void RestoreDropTarget()
		{
			if (dropTarget != null)
			{
				dropTarget.BackColor = dropTargetBackColor;
				dropTarget = null;
			}
		}

		/// <summary>
		/// Works out the folder a drop lands in. A folder item gives its own id, and a trash item
		/// gives int.MaxValue. Empty space gives the tree's selected FolderNode. A document item,
		/// or empty space when no FolderNode is selected, gives null, meaning no valid target.
		/// </summary>
		private TransportTargetFolder GetTransportTargetFolder(ListViewItem listViewItem)
		{
			if (listViewItem is FolderItem)
				return new TransportTargetFolder(
					((FolderItem) listViewItem).FolderId, listViewItem);
			if (listViewItem is TrashItem)
				return new TransportTargetFolder(int.MaxValue, listViewItem);
			if (listViewItem == null
				 && repositoryFolderTreeControl != null
				 && repositoryFolderTreeControl.SelectedNode is FolderNode)
				 return new TransportTargetFolder(
					 ((FolderNode)repositoryFolderTreeControl.SelectedNode).FolderId, 
					 repositoryFolderTreeControl.SelectedNode);
			return null;
		}


		/// <summary>
		/// Starts a drag of the selection, offering only the effects every selected item allows.
		/// </summary>
		private void listViewFolderContent_ItemDrag(object sender, ItemDragEventArgs e)
		{
			if (readOnly)
				return;
			try
			{
				DragDropEffects dragDropEffects = DragDropEffects.None;
				ExplorerTransportItemCollection explorerTransportItemCollection
					= GetSelectedTransportItemsForDrag(ref dragDropEffects);
				ListViewFolderContent.DoDragDrop(
					new DataObject(ExplorerTransportItemCollectionFormat,
					explorerTransportItemCollection.ToString()), dragDropEffects);
			}
			catch(Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			}
		}

		/// <summary>
		/// Clears the highlight, then pastes a transport collection with the effect the drag ended
		/// with, or imports dropped files into the target folder. The tree is refreshed after
		/// either. Without Paste permission on the target, only a message is shown.
		/// </summary>
		private void listViewFolderContent_DragDrop(object sender, DragEventArgs e)
		{
			RestoreDropTarget();
			try
			{
				if (e.Data.GetDataPresent(ExplorerTransportItemCollectionFormat) 
					|| e.Data.GetDataPresent(DataFormats.FileDrop))
				{
					Point p = ListViewFolderContent.PointToClient(new Point(e.X, e.Y));
					ListViewItem listViewItem = ListViewFolderContent.GetItemAt(p.X, p.Y);
					TransportTargetFolder transportTargetFolder
						= GetTransportTargetFolder(listViewItem);
					if (transportTargetFolder != null)
					{
						if (transportTargetFolder.HasPermission(RepositoryFunction.Paste))
						{
							ParentForm.BringToFront();
							if (e.Data.GetDataPresent(ExplorerTransportItemCollectionFormat))
								ExplorerTransportItemCollection.MakeFromStringAndPasteTo(
									e.Data.GetData(ExplorerTransportItemCollectionFormat).ToString(),
									e.Effect, transportTargetFolder);
							else if (e.Data.GetDataPresent(DataFormats.FileDrop))
								new PelvoLin.ProcessModeler.Addin.Repository.Util.RepositoryImport(this.ParentForm).Import(
									(string[])e.Data.GetData(DataFormats.FileDrop), transportTargetFolder.FolderId);
							if (repositoryFolderTreeControl != null)
								repositoryFolderTreeControl.RefreshFolderTreeView(true);
						}
						else
							RepositoryAccessPermission.NoPermissionMessage(RepositoryFunction.Paste, transportTargetFolder);
					}
				}
			}
			catch(Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			}
		}

		private void listViewFolderContent_DragEnter(object sender, DragEventArgs e)
		{
			e.Effect = GetDragDropEffect(e);
		}

		private void listViewFolderContent_DragOver(object sender, DragEventArgs e)
		{
			e.Effect = GetDragDropEffect(e);
		}

		private void listViewFolderContent_DragLeave(object sender, EventArgs e)
		{
			RestoreDropTarget();
		}

		/// <summary>
		/// Chooses the effect for DragEnter and DragOver and keeps the highlight in step with it.
		/// Collections use the DragEventArgs.KeyState bits: 8 is Ctrl and 4 is Shift. Ctrl+Shift
		/// gives Copy, Ctrl alone gives Link, and no Ctrl gives Move; each effect is given only if
		/// CanCopy or CanMove accepts the target. Dropped files always copy. Any other case ends at
		/// RestoreDropTarget and gives None.
		/// </summary>
		private DragDropEffects GetDragDropEffect(DragEventArgs e)
		{
			try
			{
				if (!readOnly && repositoryFolderTreeControl != null)
				{
					if (e.Data.GetDataPresent(ExplorerTransportItemCollectionFormat)
					    || e.Data.GetDataPresent(DataFormats.FileDrop))
					{
						Point p = ListViewFolderContent.PointToClient(new Point(e.X, e.Y));
						ListViewItem listViewItem = ListViewFolderContent.GetItemAt(p.X, p.Y);
						TransportTargetFolder transportTargetFolder = GetTransportTargetFolder(listViewItem);
						if (transportTargetFolder != null)
						{
							SetDropTarget(listViewItem);
							if (e.Data.GetDataPresent(ExplorerTransportItemCollectionFormat))
							{
								ExplorerTransportItemCollection explorerTransportItemCollection
									= ExplorerTransportItemCollection.MakeFromString(
									e.Data.GetData(ExplorerTransportItemCollectionFormat).ToString());
								if (explorerTransportItemCollection != null)
								{
									if ((e.KeyState & 8) == 8)
									{
										if (explorerTransportItemCollection.CanCopy(transportTargetFolder))
										{
											if ((e.KeyState & 4) == 4)
												return DragDropEffects.Copy;
											return DragDropEffects.Link;
										}
									}
									else if (explorerTransportItemCollection.CanMove(transportTargetFolder))
										return DragDropEffects.Move;
								}
							}
							else if (e.Data.GetDataPresent(DataFormats.FileDrop))
								return DragDropEffects.Copy;
						}
					}
				}
				RestoreDropTarget();
			}
			catch(Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			}
			return DragDropEffects.None;
		}
		#endregion


		#region multipleContextMenuEvents
		/// <summary>
		/// Menu handlers pass false, so no permission message is shown. The menu items were already
		/// enabled only for granted functions.
		/// </summary>
		private void multipleContext_OpenRevision(object sender, EventArgs e)
		{
			OpenRevisionSelection(false);
		}

		private void multipleContext_CloseRevision(object sender, EventArgs e)
		{
			CloseRevisionSelection(false);
		}

		private void multipleContext_Cut(object sender, EventArgs e)
		{
			CutSelection(false);
		}

		private void multipleContext_Copy(object sender, EventArgs e)
		{
			CopySelection(false);
		}

		private void multipleContext_CopyToFileSystem(object sender, EventArgs e)
		{
			CopySelectionToFileSystem(false);
		}

		private void multipleContext_Delete(object sender, EventArgs e)
		{
			DeleteSelection(false);
		}
		#endregion

		#region emptyContextMenuEvents
		/// <summary>
		/// Empty-area menu handlers act on the tree's selected node and do nothing without a linked
		/// tree.
		/// </summary>
		private void emptyContext_Paste(object sender, EventArgs e)
		{
			if (repositoryFolderTreeControl != null)
				repositoryFolderTreeControl.PasteToSelectedNode(false);
		}

		private void emptyContext_PasteUniqueCopy(object sender, EventArgs e)
		{
			if (repositoryFolderTreeControl != null)
				repositoryFolderTreeControl.PasteUniqueCopyToSelectedNode(false);
		}

		private void emptyContext_NewFolder(object sender, EventArgs e)
		{
			if (repositoryFolderTreeControl != null)
				repositoryFolderTreeControl.NewFolder(false);
		}

		private void emptyContext_NewBPMN(object sender, EventArgs e)
		{
			if (repositoryFolderTreeControl != null)
				repositoryFolderTreeControl.NewBPMN();
		}

		private void emptyContext_NewPackage(object sender, EventArgs e)
		{
			if (repositoryFolderTreeControl != null)
				repositoryFolderTreeControl.NewPackage();
		}

		/// <summary>
		/// Asks the host to reload the list through the RefreshItems event.
		/// </summary>
		private void emptyContext_Refresh(object sender, EventArgs e)
		{
			OnRefreshItems();
		}

		private void emptyContext_Properties(object sender, EventArgs e)
		{
			if (repositoryFolderTreeControl != null)
				repositoryFolderTreeControl.Properties(false);
		}
		#endregion
	}
}
