/*
 * Contract for a repository transaction that can be started or cancelled and exposes its worker,
 * document, folder data and description.
 */
using System.ComponentModel;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Addin.Repository.Transaction
{
	public interface ITransaction
	{
		void StartTransaction();

		void CancelTransaction();

		BackgroundWorker GetBackgroundWorker();

		RepositoryDocument GetRepositoryDocument();

		FolderDocumentData GetFolderDocumentData();

		string GetDescription();
	}
}
