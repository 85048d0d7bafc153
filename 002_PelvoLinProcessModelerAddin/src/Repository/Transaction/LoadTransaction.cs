/*
 * Abstract Transaction subtype for loading; its constructor only forwards the folder document data
 * and repository document to the base.
 */
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.ObjectData;


namespace PelvoLin.ProcessModeler.Addin.Repository.Transaction
{
	public abstract class LoadTransaction : Transaction
	{
		public LoadTransaction(FolderDocumentData fdd, RepositoryDocument repDoc) : base(fdd, repDoc)
		{
		}
	}
}
