/*
 * Tracks one repository document that other documents refer to by GUID and revision, together with
 * the attribute objects that hold that reference, and rewrites those attributes when a different
 * revision has been loaded. Attributes are gathered with AddReferenceAttribute and the repository
 * data is assigned through DocumentData. IsUpdateToHeadRevisionPossible compares the loaded
 * revision with the referenced one. UpdateToHeadRevision then finds each attribute's element again
 * by id in a supplied element model and writes the new reference into the matching attribute.
 * Nothing is written until DocumentData has been assigned.
 */
using System.Collections;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
    /// <summary>
    /// This class represents relation between a document and its referents
    /// </summary>
    public class RepositoryDocumentReference
    {
        /// <summary>
        /// The guid and revision are the reference as recorded in the referencing attributes, which
        /// need not match the revision of the loaded DocumentData.
        /// </summary>
        private readonly string guid;
        private readonly Revision revision;
        /// <summary>
        /// Stays null until assigned, and while it is null no update is possible.
        /// </summary>
        private DocumentData documentData;
        /// <summary>
        /// Holds SystemDefinedAttribute, BPMNAttribute or UserDefinedAttribute objects; any other
        /// type is accepted here but ignored by UpdateToHeadRevision.
        /// </summary>
        private readonly ArrayList referenceAttributes=new ArrayList();

        public RepositoryDocumentReference(string guid,Revision revision)
        {
            this.guid=guid;
            this.revision=revision;
        }

        #region Properties

        public string Guid
        {
            get
            {
                return guid;
            }
        }

        public Revision Revision
        {
            get
            {
                return revision;
            }
        }

        /// <summary>
        /// There is no duplicate check, so an attribute added twice is rewritten twice with the
        /// same value.
        /// </summary>
        public void AddReferenceAttribute(object referenceAttribute)
        {
            referenceAttributes.Add(referenceAttribute);
        }

        public DocumentData DocumentData
        {
            get
            {
                return documentData;
            }
            set
            {
                documentData=value;
                // When the assigned data has FolderId 0 but lists folder documents, the FolderId
                // of the first folder document is copied onto the passed object itself; with an
                // empty FolderDocuments list FolderId stays 0.
                if(value != null && documentData.FolderId == 0 && documentData.FolderDocuments.Count > 0)
                {
                    documentData.FolderId = ((FolderDocumentData) documentData.FolderDocuments[0]).FolderId;
                }
            }
        }

        public bool IsUpdateToHeadRevisionPossible
        {
            get
            {
                // Uses Equals rather than an ordering. For example, a reference to 1.2 with 1.3
                // loaded gives true, and a loaded 1.2 gives false.
                return documentData!=null&&!documentData.Revision.Equals(revision);
            }
        }

        #endregion

        #region Methods

        public void UpdateToHeadRevision(BPMNElementModel elementModel,bool incrementRevision)
        {
            if(IsUpdateToHeadRevisionPossible)
            {
                // This new Revision, built from the loaded one, hides the field, so every value
                // written below uses the loaded revision (incremented when asked) instead of the
                // old reference.
                Revision revision=new Revision(DocumentData.Revision);
                if(incrementRevision)
                {
                    revision.Increment();
                }

                foreach(object referenceAttrObject in referenceAttributes)
                {
                    if(referenceAttrObject is SystemDefinedAttribute)
                    {
                        SystemDefinedAttribute systemDefinedAttribute=(SystemDefinedAttribute)referenceAttrObject;
                        // The element is looked up by id in the passed model and the attribute of
                        // the same type is written there; the loop skips an attribute when its
                        // element or matching attribute is absent.
                        BPMNElement bpmnElement=elementModel.GetElementById(systemDefinedAttribute.AttributeHolder.GetId());
                        if(bpmnElement!=null)
                        {
                            SystemDefinedAttribute newSysDefAtt=bpmnElement.GetSystemDefinedAttributeByType(systemDefinedAttribute.AttrType);
                            if(newSysDefAtt!=null)
                            {
                                // The value is the GUID, a semicolon, then the revision's string
                                // form.
                                newSysDefAtt.Value=Guid+";"+revision;
                            }
                        }
                    }
                    else if(referenceAttrObject is BPMNAttribute)
                    {
                        BPMNAttribute bpmnAttribute=(BPMNAttribute)referenceAttrObject;
                        BPMNElement bpmnElement=elementModel.GetElementById(bpmnAttribute.OwnerBPMNObject.GetId());
                        if(bpmnElement!=null)
                        {
                            BPMNAttribute newAttrType=bpmnElement.GetAttributeByNameIfConditionsFulfilled(bpmnAttribute.Name);
                            if(newAttrType!=null)
                            {
                                // Keeps the existing value format: related-document values are
                                // rebuilt through RelatedDocumentHelper, and any other value gets
                                // the plain "guid;revision" form.
                                if(BPMNObject.IsRelatedDocument(newAttrType.GetStringAttributeValue()))
                                {
                                    newAttrType.SetStringAttributeValue(RelatedDocumentHelper.GetAttributeValueFromGUID(Guid,revision));
                                }
                                else
                                {
                                    newAttrType.SetStringAttributeValue(Guid+";"+revision);
                                }
                            }
                        }
                    }
                    else if(referenceAttrObject is UserDefinedAttribute)
                    {
                        UserDefinedAttribute uda=(UserDefinedAttribute)referenceAttrObject;
                        BPMNElement bpmnElement=elementModel.GetElementById(uda.AttributeHolder.GetId());
                        if(bpmnElement!=null)
                        {
                            UserDefinedAttribute newUda=bpmnElement.GetUserDefinedAttributeByFullname(uda.FullQualifiedName);
                            // A user-defined attribute changes only when its current value is
                            // already a related-document value.
                            if(newUda!=null&&BPMNObject.IsRelatedDocument(newUda.ValueAsString))
                            {
                                newUda.ChangeValue(RelatedDocumentHelper.GetAttributeValueFromGUID(Guid,revision));
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
