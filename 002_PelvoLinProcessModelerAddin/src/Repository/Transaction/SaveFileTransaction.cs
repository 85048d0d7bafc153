using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Repository.Transaction
{
	/// <summary>
	/// Class SaveFileTransaction.
	/// </summary>
	public class SaveFileTransaction : Transaction
	{
    #region initial data
    private readonly bool newRevision;
    #endregion

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the SaveFileTransaction class.
    /// </summary>
    /// <param name="folderDocumentDataToSave"></param>
    /// <param name="newRevision"></param>
    public SaveFileTransaction( FolderDocumentData folderDocumentDataToSave, bool newRevision )
      : base( folderDocumentDataToSave, null )
    {
      // Kept until DoWork runs and passed to SaveFileToRepository, where it chooses between saving
      // as a new revision and saving without one.
      this.newRevision = newRevision;
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Returns a string that describes this transaction.
    /// </summary>
    /// <returns>Returns a string that describes this transaction.</returns>
    public override string GetDescription()
    {
      return CoreResourceHelper.Instance.GetStringValue( "pmr.transactions.save" );
    }

    /// <summary>
    /// Performs the needed work of this transaction allowing accessing members of base classes.
    /// </summary>
    protected override void DoWork()
    {
      // Checkout has to come before the save, which SaveFile keeps in order.
      SaveFile();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Saving the document to the database and file system.
    /// </summary>
    private void SaveFile()
    {
      // Check out document
      if( folderDocumentDataToSave.DocumentData != null && folderDocumentDataToSave.DocumentData.DocumentId > 0 )
      {
        // Ids of zero or below, and missing document data, are skipped: such a document has no
        // repository record to check out yet, and the save goes ahead without a checkout.
        DocumentData.CheckOutDocumentByCurrentUserBackground( folderDocumentDataToSave.DocumentData.DocumentId );
      }

      // save file
      folderDocumentDataToSave.SaveFileToRepository( newRevision );
    }

    #endregion
	}
}
