using System;
using System.Collections;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Transport;

namespace PelvoLin.ProcessModeler.Addin.Repository.Explorer
{
  /// <summary>
  /// Represents Trash in Repository TreeList.
  /// </summary>
  public class TrashItem : RepositoryExplorerItem
  {
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the TrashItem class.
    /// </summary>
    /// <param name="documentListControl">Refers to the RepositoryDocumentListControl where this RepositoryExplorerItem should be added.</param>
    public TrashItem( RepositoryDocumentListControl documentListControl )
      : base( RepositoryImageList.Instance.GetTrashImageIndex( false ), documentListControl )
    {
      RefreshTrash();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Refreshes Trash.
    /// </summary>
    public override void Refresh()
    {
      RefreshTrash();
    }

    /// <overloads>Checks if the current user has permission to perform a specified repository function.</overloads>
    /// <summary>
    /// Checks if the current user has permission to perform a specified repository function.
    /// </summary>
    /// <param name="repositoryFunction">Function, to which the user allowance should be checked, see RepositoryFunction.</param>
    /// <returns>True if the user is allowed to perform this function, otherwise false.</returns>
    public override bool HasPermission( RepositoryFunction repositoryFunction )
    {
      // Permission is evaluated for an access level of int.MaxValue, so the outcome depends only
      // on the function asked for, not on any per-folder level of the current user.
      FolderAccessPermission accessPermission = new FolderAccessPermission( int.MaxValue );
      return accessPermission.HasPermission( repositoryFunction );
    }

    /// <summary>
    /// Shows the properties (DocumentListControl) of Trash.
    /// </summary>
    /// <returns>True if the item's properties were successfully updated, otherwise false.</returns>
    public override bool Properties( bool showMessage )
    {
      bool propertiesUpdated = false;

      // BeginGlobalOperation sits inside the try so that the finally block closes the global
      // operation whichever branch is taken or throws.
      try
      {
        // Lock for all typs of transactions
        DBAccess.Instance.BeginGlobalOperation();

        if( HasPermission( RepositoryFunction.Properties ) )
        {
          // Signals the item before the dialog opens; the finally block signals it again once the
          // operation ends.
          DocumentListControl.OnItemChanged( this );

          // Show folder properties dialog.
          FolderData folder = new TFolder( null, CoreResourceHelper.Instance.GetStringValue( "pmr.trash" ) );

          FolderPropertiesForm folderPropertiesForm = new FolderPropertiesForm();
          folderPropertiesForm.EditTrash( folder );

          // Should the new properties be saved?
          if( folderPropertiesForm.ShowDialog() == System.Windows.Forms.DialogResult.OK )
          {
            // remove old groups from trash.
            foreach( GroupData pair in folderPropertiesForm.AllGroups.Values )
            {
              ( (GroupData) pair ).RemoveFromTrash();
              // Every group shown in the dialog is first taken out of the trash and saved, so a
              // group left unselected loses its access.
              new Group().UpdateGroup( ( (GroupData) pair ) );
            }

            // Update/Add new groups.
            foreach( GroupData pair in folderPropertiesForm.Groups.Values )
            {
              ( (GroupData) pair ).AddToTrash();
              // Only the groups selected in the dialog are added back; a group in both lists ends
              // with trash access because this loop runs second.
              new Group().UpdateGroup( ( (GroupData) pair ) );
            }
          }
          folderPropertiesForm.Dispose();

          // Also true when the dialog is cancelled, so the result reports that the permission
          // check passed, not that anything was saved.
          propertiesUpdated = true;
        }
        else if( showMessage )
        {
          RepositoryAccessPermission.NoPermissionMessage( RepositoryFunction.Properties, this );
        }
      }
      catch( Exception ex )
      {
        // Group updates already written in the loops above are rolled back here, so a failure
        // midway leaves no partial mix of removed and re-added groups.
        DBAccess.Instance.RollbackActiveGlobalOperation();
        ExceptionUtil.Instance.ShowException( ex );
        propertiesUpdated = false;
      }
      finally
      {
        // Always release the locks.
        DBAccess.Instance.CloseGlobalOperation();
        // Raised again after the locks are released, mirroring the call made before the dialog
        // opened, so the list can redraw the item.
        DocumentListControl.OnItemChanged( this );
      }

      return propertiesUpdated;
    }

    /// <summary>
    /// Gets a collection of possible repository functions for this repository explorer item.
    /// </summary>
    /// <returns>A list (see RepositoryFunctions), that are possible for this RepositoryExplorerItem.</returns>
    public override ArrayList GetPossibleFunctions()
    {
      ArrayList repositoryFunctions = new ArrayList();

      // Uses the same fixed access level as HasPermission, so the offered functions always match
      // what Properties will allow.
      FolderAccessPermission accessPermission = new FolderAccessPermission( int.MaxValue );
      if( accessPermission.HasPermission( RepositoryFunction.Properties ) )
      {
        repositoryFunctions.Add( RepositoryFunction.Properties );
      }

      return repositoryFunctions;
    }

    /// <summary>
    /// Gets the ExplorerTransportItem which includes the selected explorer item
    /// and its descendants.
    /// </summary>
    /// <param name="isMove">True if the invoking repository function was "Move"; False if it was "Copy".</param>
    /// <returns>ExplorerTransportItem</returns>
    public override ExplorerTransportItem GetExplorerTransportItem( bool isMove )
    {
      // The trash cannot be moved or copied, so no transport item exists for it.
      return null;
    }

    /// <summary>
    /// Updates the cut state of the item and all its descendants.
    /// </summary>
    /// <param name="cuttedItems">List of cutted items.</param>
    public override void UpdateCutState( ExplorerTransportItemCollection cuttedItems )
    {
      // do nothing
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Refreshes the displayed values of Trash.
    /// </summary>
    private void RefreshTrash()
    {
      string trashName = CoreResourceHelper.Instance.GetStringValue( "pmr.trash" );
      // DateTime.MaxValue fills the date column, as the trash has no real date.
      Refresh( trashName, null, trashName, null, null, DateTime.MaxValue, null, null );
    }

    #endregion
  }
}
