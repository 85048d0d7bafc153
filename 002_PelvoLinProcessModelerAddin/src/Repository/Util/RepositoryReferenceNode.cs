/*
 * Abstract tree node that wraps one RepositoryDocumentReference and the RepositoryReferenceTree
 * that owns it, and exposes the reference's loaded document data, display text and update state.
 * OpenDocument hands the node back to its tree, which opens the document only when its data is
 * loaded.
 */
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
    /// <summary>
    /// This class represents elements of RepositoryReferenceTree
    /// </summary>
    public abstract class RepositoryReferenceNode
    {
        private readonly RepositoryReferenceTree repositoryReferenceTree;
        private readonly RepositoryDocumentReference repositoryDocumentReference;

        protected RepositoryReferenceNode(RepositoryReferenceTree repositoryReferenceTree,RepositoryDocumentReference repositoryDocumentReference)
        {
            this.repositoryReferenceTree=repositoryReferenceTree;
            this.repositoryDocumentReference=repositoryDocumentReference;
        }

        #region Methods

        public RepositoryReferenceTree RepositoryReferenceTree
        {
            get
            {
                return repositoryReferenceTree;
            }
        }

        public RepositoryDocumentReference RepositoryDocumentReference
        {
            get
            {
                return repositoryDocumentReference;
            }
        }

        public DocumentData DocumentData
        {
            get
            {
                return repositoryDocumentReference.DocumentData;
            }
        }

        public virtual string DisplayText
        {
            get
            {
                // For example, a document named "Order" whose RevisionAsString is "1.3" shows
                // "Order; 1.3"; it shows an empty string while no data is loaded.
                return DocumentData!=null ? DocumentData.Name+"; "+DocumentData.RevisionAsString : string.Empty;
            }
        }

        public virtual bool IsUpdateToHeadRevisionPossible
        {
            get
            {
                return repositoryDocumentReference.IsUpdateToHeadRevisionPossible;
            }
        }

        public virtual bool ContainsNoneHeadRevisionReferences
        {
            get
            {
                // Defaults to false; the tree's update job does nothing unless the root node
                // reports true here.
                return false;
            }
        }

        public void OpenDocument()
        {
            // The tree's shared Document instance does the opening.
            repositoryReferenceTree.OpenDocument(this);
        }

        #endregion
    }
}
