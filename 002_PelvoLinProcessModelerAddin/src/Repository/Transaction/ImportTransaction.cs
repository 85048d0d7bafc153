/*
 * Abstract base that only forwards its folder document data and repository document to
 * Transaction.
 */
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Addin.Repository.Transaction
{
    public abstract class ImportTransaction : Transaction
    {
        public ImportTransaction(FolderDocumentData fdd, RepositoryDocument repDoc) : base(fdd, repDoc)
        {
        }
    }
}
