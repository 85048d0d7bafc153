/*
 * Repository transaction that saves a Visio diagram. The base Transaction runs DoWork either on
 * its background worker or directly through StartTransactionSynchronous. DoWork checks the
 * document out, saves the diagram, and then points the repository document at the saved folder
 * data.
 */
using System.Timers;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Addin.Repository.Transaction
{
	/// <summary>
	/// Summary description for SaveBPDTransaction.
	/// </summary>
	public class SaveBPDTransaction : Transaction
	{
		#region Attributes
		
		private readonly VisioDocument visioDocument;
		private readonly bool newRevision;

		#endregion

		#region Constructor

		public SaveBPDTransaction( FolderDocumentData folderDocumentDataToSave, VisioDocument visioDocument, RepositoryDocument repositoryDocument, bool newRevision )
			: base( folderDocumentDataToSave, repositoryDocument  )
		{
			this.visioDocument = visioDocument;
			this.newRevision = newRevision;
		}

		#endregion

		#region Properties

		public VisioDocument VisioDocument
		{
			get{ return visioDocument; }
		}

		#endregion

		#region Methods

		public override string GetDescription()
		{
			return CoreResourceHelper.Instance.GetStringValue( "pmr.transactions.save" );
		}

		#endregion
        
		#region Overridden Methods

		protected override void DoWork()
		{
			SaveBPD();
		}

		#endregion

		#region Private Methods

		private void SaveBPD()
		{
			// Only a document already stored in the repository (id above zero) is checked out for
			// the current user first; data without a document, or with id 0, skips the checkout.
			if ( folderDocumentDataToSave.DocumentData != null  &&  folderDocumentDataToSave.DocumentData.DocumentId > 0 )
			{
				DocumentData.CheckOutDocumentByCurrentUserBackground( folderDocumentDataToSave.DocumentData.DocumentId );
			}

			// The newRevision flag from the constructor is passed through unchanged, and the
			// repository document is updated only after the save returns without an exception.
			folderDocumentDataToSave.SaveBPDToRepository( visioDocument.Diagram, newRevision );
			repositoryDocument.FolderDocumentData = folderDocumentDataToSave;
		}

		#endregion
	}
}
