/*
 * Defines error nodes that LoadChildNodes places in the tree instead of a normal child when a
 * reference cannot be followed. The missing and cyclic variants prefix a localized message to
 * their display text.
 */
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
    public class RepositoryReferenceErrorNode : RepositoryReferenceNode
    {
        public RepositoryReferenceErrorNode(RepositoryReferenceTree repositoryReferenceTree, RepositoryDocumentReference repositoryDocumentReference):base(repositoryReferenceTree, repositoryDocumentReference)
        {
        }
    }

    public class RepositoryMissingDocumentErrorNode : RepositoryReferenceErrorNode
    {
        public RepositoryMissingDocumentErrorNode(RepositoryReferenceTree repositoryReferenceTree, RepositoryDocumentReference documentReference)
            : base(repositoryReferenceTree, documentReference)
        {
        }

        public override string DisplayText
        {
            get
            {
                // Built only from the reference's guid and revision, because this node is created
                // when the referenced document's data could not be loaded.
                return CoreResourceHelper.Instance.GetStringValue("pmr.error.reference.missing") +
                       ": " + RepositoryDocumentReference.Guid + ";" + RepositoryDocumentReference.Revision.DisplayRevision;
            }
        }
    }

    public class RepositoryCyclicReferenceErrorNode : RepositoryReferenceErrorNode
    {
        public RepositoryCyclicReferenceErrorNode(RepositoryReferenceTree repositoryReferenceTree, RepositoryDocumentReference documentReference)
            : base(repositoryReferenceTree, documentReference)
        {
        }

        public override string DisplayText
        {
            get
            {
                // The document data exists for a cyclic reference, so the base display text is
                // kept and prefixed.
                return CoreResourceHelper.Instance.GetStringValue("pmr.error.cyclic.reference") + ": " + base.DisplayText;
            }
        }
    }
}
