using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Addin.Common;
using PelvoLin.ProcessModeler.Core.WorkflowObjects;
using PelvoLin.ProcessModeler.Core.WorkflowObjects.DatabaseObjects;


namespace PelvoLin.ProcessModeler.Addin.Repository.Transaction
{
	/// <summary>
	/// Adds no behaviour. Both arguments are handed unchanged to the Transaction constructor.
	/// </summary>
	public class LoadTransaction : Transaction
	{
		public LoadTransaction(FolderDocumentData fdd, RepositoryDocument repDoc) : base(fdd, repDoc)
		{
		}
	}
}
