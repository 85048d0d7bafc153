/*
 * Child node for a referenced document that is not a BPD diagram; it adds nothing to the base
 * node.
 */
namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
    public class RepositoryLeafReferenceNode : RepositoryReferenceNode
    {
        public RepositoryLeafReferenceNode(RepositoryReferenceTree repositoryReferenceTree, RepositoryDocumentReference documentReference):base(repositoryReferenceTree, documentReference)
        {
        }
    }
}
