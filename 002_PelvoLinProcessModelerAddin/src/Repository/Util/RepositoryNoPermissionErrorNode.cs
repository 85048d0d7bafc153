using PelvoLin.ProcessModeler.Addin.Repository;
using PelvoLin.ProcessModeler.Common.Localization;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
    ///<summary>Needed in order to treat references to documents with no access permission as errors that have
    /// to be corrected. The methods overridden contain the behavior to traet errors as reference structure nodes
    ///that display the error, as nodes whose actions are disabled in the context menu, and as nodes that should
    ///be excluded from document saving.</summary>
    public class RepositoryNoPermissionErrorNode : RepositoryReferenceErrorNode
    {
          
        ///<summary>Coonstructor.</summary>
        ///<param name="repositoryReferenceTree">The reference tree this node is rooted in.</param>
        ///<param name="documentReference">The refererence which caused this error.</param>
        public RepositoryNoPermissionErrorNode(RepositoryReferenceTree repositoryReferenceTree, RepositoryDocumentReference documentReference) :
            base(repositoryReferenceTree, documentReference) { }

        ///<cref>AbstractRepositoryStructureNode.DisplayText</cref>
        public override string DisplayText
        {
            get
            {
                // The node's label is the no-permission message built from the tree's permission
                // function and this document's data, so the tree shows the reason in place of the
                // referenced document.
                return RepositoryAccessPermission.GetNoPermissionMessage(this.RepositoryReferenceTree.PermissionFunction, this.DocumentData);
            }
        }
    }
}
