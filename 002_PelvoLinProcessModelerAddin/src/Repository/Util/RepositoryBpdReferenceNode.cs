/*
 * Builds one node of a reference tree for a BPMN diagram stored in the repository. The constructor
 * reads the diagram from the document's binary XML data and collects the "guid;revision"
 * references its elements carry, one entry per distinct key. It then creates one child node per
 * reference, recursing into referenced diagrams, and substitutes error nodes for missing, cyclic
 * or forbidden targets. UpdateToHeadRevisions works depth-first: it updates the children before
 * this diagram, then rewrites this diagram's references in a hidden Visio drawing and stores the
 * result as a new repository revision. ContainsNoneHeadRevisionReferences decides whether any of
 * that work runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.Output;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.BackgroundProgress;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Database.Util;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
    /// <summary>
    /// Represents a BPMN document (diagram in a Visio .vdx file).
    /// It contains its references and a set of list of child nodes, each child node corresponds to one reference.
    /// Via a BPMN document's child nodes, a tree can be build.
    /// </summary>
    public class RepositoryBpdReferenceNode : RepositoryReferenceNode
    {
        /// <summary>
        /// Local variable containing the deserialized BPMN diagram.
        /// </summary>
        private readonly BPMNDiagram bpmnDiagram;

        /// <summary>
        /// Local variable containing all references mapped by their guid.
        /// </summary>
        private readonly Hashtable repositoryReferences = new Hashtable();

        /// <summary>
        /// Local variable containing all child nodes corresponding to the references of this node.
        /// </summary>
        private readonly List<RepositoryReferenceNode> childNodes = new List<RepositoryReferenceNode>();

        /// <summary>
        /// Local variable containing a reference to the parent node (bpd document node containing this diagram).
        /// If this node is the root node, parentNode is null.
        /// </summary>
        private readonly RepositoryBpdReferenceNode parentNode;

        /// <summary>
        /// Creates a BPD reference node.
        /// </summary>
        /// <param name="repositoryReferenceTree"></param>
        /// <param name="repositoryDocumentReference"></param>
        public RepositoryBpdReferenceNode(RepositoryReferenceTree repositoryReferenceTree, RepositoryDocumentReference repositoryDocumentReference):this(repositoryReferenceTree, repositoryDocumentReference, null)
        {

        }

        /// <summary>
        /// Creates a BPD reference node with a given parenNode.
        /// </summary>
        /// <param name="repositoryReferenceTree"></param>
        /// <param name="repositoryDocumentReference"></param>
        /// <param name="parentNode"></param>
        public RepositoryBpdReferenceNode(RepositoryReferenceTree repositoryReferenceTree, RepositoryDocumentReference repositoryDocumentReference, RepositoryBpdReferenceNode parentNode)
            : base(repositoryReferenceTree, repositoryDocumentReference)
        {
            // Must be assigned before LoadChildNodes runs, because HasAncestorDocument walks up
            // through ParentNode to detect cycles while the children are built.
            this.parentNode = parentNode;

            // DocumentData comes from the base node. If no binary XML data is returned,
            // bpmnDiagram stays null and the node has no references and no children, so
            // ContainsNoneHeadRevisionReferences is false for it.
            DocumentBinaryXmlData documentBinaryXmlData = RepositoryReferenceTree.Document.GetDocumentBinaryXmlData(DocumentData);

            if (documentBinaryXmlData != null)
            {
                bpmnDiagram = documentBinaryXmlData.CreateDiagram();

                // The order matters: LoadChildNodes creates exactly one child for each entry that
                // LoadReferences put into repositoryReferences.
                LoadReferences();
                LoadChildNodes();
            }
        }

        /// <summary>
        /// Call this to update all references to the Head.
        /// </summary>
        public void UpdateToHeadRevisions(InvisibleApp visApp, AdvancedProgessForm progress)
        {
            // If no child can move to head and no descendant holds such a reference, nothing
            // happens: there is no checkout and no new revision.
            if (ContainsNoneHeadRevisionReferences)
            {
                // Progress is advanced between steps, and UserCanceled is checked between them. A
                // cancel raises an Exception carrying CancelText, which also aborts every caller
                // up the recursion.
                progress.SetProgress();
                // update all children
                foreach (RepositoryReferenceNode repositoryReferenceNode in childNodes)
                {
                    if (progress.UserCanceled)
                    {
                        throw new Exception(progress.CancelText);
                    }

                    // Only BPD children recurse. Leaf and error nodes have no children, and their
                    // references are rewritten later in this diagram's own child loop.
                    if (repositoryReferenceNode is RepositoryBpdReferenceNode)
                    {
                        ((RepositoryBpdReferenceNode)repositoryReferenceNode).UpdateToHeadRevisions(visApp, progress);
                    }
                }

                progress.SetProgress();
                if (progress.UserCanceled)
                {
                    throw new Exception(progress.CancelText);
                }

                String tempFilename = null;

                InvisibleVisioDocument invisibleVisioDocument;
                ReferencesForm referencesForm;
                // Starts as null so the finally block closes the drawing only when OpenEx
                // succeeded and the normal Save/Close path was not reached.
                Document vdxDrawing=null;

                try
                {
                    if (progress.UserCanceled)
                    {
                        throw new Exception(progress.CancelText);
                    }

                    DocumentData documentData = RepositoryDocumentReference.DocumentData;
                    progress.SetProgress();
                    progress.SetInfo(string.Format(CoreResourceHelper.Instance.GetStringValue("pmr.update.document.references"), documentData.Name));
                    progress.SetProgress();

                    // The stored bytes are written to a temporary file named after the document's
                    // filename, because Visio opens drawings from a path.
                    Byte[] documentContent = documentData.DocumentBinaryData.Content;
                    tempFilename = FileManagement.GetTemporaryFile(documentData.Filename, true);
                    progress.SetProgress();
                    FileInfo file = new FileInfo(tempFilename);
                    var filestream = file.Open(FileMode.OpenOrCreate);
                    var bw = new BinaryWriter(filestream);
                    bw.Write(documentContent);
                    bw.Close();
                    filestream.Close();
                    progress.SetProgress();

                    if (progress.UserCanceled)
                    {
                        throw new Exception(progress.CancelText);
                    }

                    // The drawing is opened read-write, hidden and with macros disabled; the flags
                    // are combined into the short that OpenEx expects.
                    vdxDrawing =
                        visApp.Documents.OpenEx(tempFilename, (short)(VisOpenSaveArgs.visOpenRW | VisOpenSaveArgs.visOpenHidden | VisOpenSaveArgs.visOpenMacrosDisabled));

                    progress.SetProgress();
                    if (progress.UserCanceled)
                    {
                        throw new Exception(progress.CancelText);
                    }

                    // The wrapper's Diagram is the model that every following step edits and
                    // serializes.
                    invisibleVisioDocument = InvisibleVisioDocument.Make(vdxDrawing);

                    referencesForm = new ReferencesForm(true, invisibleVisioDocument);
                    referencesForm.UpdateReferences();

                    // set diagram modification date
                    invisibleVisioDocument.Diagram.GetAttributeByName("ModificationDate").SetBasicTypeAttributeValue(DateTime.Now);

                    progress.SetProgress();
                    if (progress.UserCanceled)
                    {
                        throw new Exception(progress.CancelText);
                    }

                    // update references with Head-Revision where desired
                    foreach (var repositoryReferenceNode in childNodes)
                    {
                        // Each child's reference attributes in the element model are updated. The
                        // second argument is that child's own ContainsNoneHeadRevisionReferences
                        // flag.
                        repositoryReferenceNode.RepositoryDocumentReference.UpdateToHeadRevision(invisibleVisioDocument.Diagram.ElementModel,
                            repositoryReferenceNode.ContainsNoneHeadRevisionReferences);
                    }

                    // increment diagram revision
                    Revision diagramRevision = new Revision(documentData.Revision);
                    diagramRevision.Increment();

                    progress.SetProgress();
                    if (progress.UserCanceled)
                    {
                        throw new Exception(progress.CancelText);
                    }

                    invisibleVisioDocument.Diagram.SetSDARevision(diagramRevision.DisplayRevision);

                    progress.SetProgress();

                    SimpleXmlOutput simpleXmlOutput = new SimpleXmlOutput();
                    // The three XML strings are built after the revision was set, so they reflect
                    // the updated references and the new revision.
                    String xmlTokenValue = RepositoryReferenceTree.Document.GetFormatedXmlString(simpleXmlOutput.GetXmlDiagramNode(invisibleVisioDocument.Diagram, true, true));
                    String vdxTokenValue = RepositoryReferenceTree.Document.GetFormatedXmlString(simpleXmlOutput.GetXmlVisioNode(invisibleVisioDocument.Diagram));
                    String diagramImplementations = RepositoryReferenceTree.Document.GetFormatedXmlString(invisibleVisioDocument.DiagramImplementations.CreateDocument().DocumentElement);

                    progress.SetProgress();

                    // Visio page collections are 1-based, so this is the first page. Prop.data
                    // gets the base64-encoded diagram and must be written before Save so it lands
                    // in the stored bytes.
                    Shape shape = vdxDrawing.Pages[1].PageSheet;
                    String value = simpleXmlOutput.GetXmlDiagramBase64Encoded(invisibleVisioDocument.Diagram, true, false);                   
                    ShapeUpdater.UpdateCustomProperty(shape, "Prop.data", value);

                    progress.SetProgress();
                    if (progress.UserCanceled)
                    {
                        throw new Exception(progress.CancelText);
                    }

                    // The drawing is saved and closed before the temp file is read back. Setting
                    // the variable to null stops the finally block from closing it a second time.
                    vdxDrawing.Save();
                    vdxDrawing.Close();
                    vdxDrawing = null;

                    Byte[] newDocumentContent = VisioDocumentHelper.ReadFileToByteArray(tempFilename);

                    progress.SetProgress();

                    if (progress.UserCanceled)
                    {
                        throw new Exception(progress.CancelText);
                    }

                    // The document is checked out before the new content, revision and XML strings
                    // are stored under its existing folder.
                    RepositoryReferenceTree.Document.CheckoutDocument(documentData);
                    RepositoryReferenceTree.Document.UpdateBinaryDocumentRevision(
                        documentData,
                        documentData.Name,
                        Path.GetFileName(tempFilename),
                        documentData.Author,
                        documentData.Version,
                        diagramRevision,
                        documentData.Description,
                        documentData.Keywords,
                        newDocumentContent,
                        xmlTokenValue,
                        vdxTokenValue,
                        diagramImplementations,
                        documentData.FolderDocumentData.FolderId, 
                        Int32.MaxValue);

                    progress.SetProgress();

                    // The extra XML output is written only when the wrapper produced a diagram.
                    if (invisibleVisioDocument.Diagram != null)
                    {
                        XmlOutputHelper xmlHelper = new XmlOutputHelper();
                        xmlHelper.SaveXmlOutput(documentData, invisibleVisioDocument.Diagram);
                    }
                }
                finally
                {
                    // Reached on cancel or on any exception after opening; the drawing is then
                    // closed without being saved.
                    if (vdxDrawing != null)
                    {
                        vdxDrawing.Close();
                    }
                }
            }
        }

        /// <summary>
        /// The parent node.
        /// </summary>
        public RepositoryBpdReferenceNode ParentNode
        {
            get
            {
                return parentNode;
            }
        }

        /// <summary>
        /// The child nodes.
        /// </summary>
        public List<RepositoryReferenceNode> ChildNodes
        {
            get { return childNodes; }
        }

        /// <summary>
        /// call this function only, if bpd document has been saved, because this can lead to inconsistencies
        /// </summary>
        public override bool IsUpdateToHeadRevisionPossible
        {
            get
            {
                // Depends only on this node's own reference, not on its descendants.
                return RepositoryDocumentReference.IsUpdateToHeadRevisionPossible;
            }
        }

        /// <summary>
        /// true if this document's children have none head revision references
        /// (double references on different revisions of the document will be counted only once)
        /// </summary>
        public override bool ContainsNoneHeadRevisionReferences
        {
            get
            {
                // Recursive through the whole subtree. For example, if root A references diagram
                // B, and B references C at an older revision that can move to head, then B is true
                // and therefore A is true.
                foreach (RepositoryReferenceNode repositoryReferenceNode in childNodes)
                {
                    if (repositoryReferenceNode.IsUpdateToHeadRevisionPossible || repositoryReferenceNode.ContainsNoneHeadRevisionReferences)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        private void LoadReferences()
        {
            if(bpmnDiagram!=null)
            {
                // The branches are exclusive: a subprocess contributes only its DiagramRef and a
                // task only its swimlane attribute. Other elements contribute a resource reference
                // only when IsRepositoryIdentical.
                foreach (BPMNElement bpmnElement in bpmnDiagram.ElementModel.Elements)
                {
                    if(bpmnElement is BPMNSubProcess)
                    {
                        BPMNAttribute attribute = bpmnElement.GetAttributeByNameIfConditionsFulfilled("DiagramRef");
                        if (attribute != null)
                        {
                            AddReference(attribute.GetStringAttributeValue(), attribute);
                        }
                    }
                    else if (bpmnElement is BPMNTask)
                    {
                        SystemDefinedAttribute swimlaneAttribute =
                            bpmnElement.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.SwimlaneTaskType);
                        if (swimlaneAttribute != null)
                        {
                            AddReference(swimlaneAttribute.ValueAsString, swimlaneAttribute);
                        }
                    }
                    else if (bpmnElement.IsRepositoryIdentical)
                    {
                        SystemDefinedAttribute referenceAttribute =
                            bpmnElement.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.ResourceReference);
                        if (referenceAttribute != null)
                        {
                            AddReference(referenceAttribute.ValueAsString, referenceAttribute);
                        }
                    }
                }

                // Related-document attributes map attribute object to value. The guid and revision
                // are extracted from the value and joined into the same "guid;revision" form, for
                // example "abc" and "3" give "abc;3", so they merge with the other references to
                // the same revision.
                Hashtable relatedDocumentAttributesGUID =
                    RelatedDocumentHelper.GetAllRelatedDocumentAttributesForWholeDiagram(bpmnDiagram);
                foreach (DictionaryEntry entry in relatedDocumentAttributesGUID)
                {
                    String attributeValue = entry.Value.ToString();
                    String key = RelatedDocumentHelper.GetGUIDFromAttributeValue(attributeValue) + ";" + 
                        RelatedDocumentHelper.GetRevisionFromAttributeValue(attributeValue);
                    AddReference(key, entry.Key);
                }
            }
        }

        /// <summary>
        /// Check if reference is contained, if so the specified referenced attribute is added to the repository reference.
        /// </summary>
        /// <param name="reference">The reference that should be added.</param>
        /// <param name="referenceAttribute">The referenced attribute.</param>
        private void AddReference(String reference, Object referenceAttribute)
        {
            // The key is "guid;revision", so one document referenced at two revisions gives two
            // entries and two child nodes. The first attribute creates the entry, and every
            // attribute, including that first one, is then attached to it.
            if (!repositoryReferences.Contains(reference))
            {
                // The part before the first ';' becomes the guid and the second part the revision;
                // any further parts are ignored.
                string[] val = reference.Split(';');
                repositoryReferences.Add(reference, new RepositoryDocumentReference(val[0], new Revision(val[1])));
            }
            ((RepositoryDocumentReference)repositoryReferences[reference]).AddReferenceAttribute(referenceAttribute);
        }

        /// <summary>
        /// Creates child nodes to the references; missing, cyclic and not permitted references get an error node instead.
        /// </summary>
        private void LoadChildNodes()
        {
            // Cleared so that calling this again does not duplicate children.
            childNodes.Clear();
            foreach (RepositoryDocumentReference reference in repositoryReferences.Values)
            {
                // Fills reference.DocumentData; a null value there means the referenced document
                // no longer exists in the repository.
                RepositoryReferenceTree.LoadDocumentData(reference);
                // when documentData==null the file has been deleted from the repo
                if (reference.DocumentData == null)
                {
                    childNodes.Add(new RepositoryMissingDocumentErrorNode(RepositoryReferenceTree, reference));
                }
                else if (HasAncestorDocument(reference.DocumentData.Guid))
                {
                    childNodes.Add(new RepositoryCyclicReferenceErrorNode(RepositoryReferenceTree, reference));
                }
                else if (!new DocumentAccessPermission(reference.DocumentData).HasPermission(RepositoryReferenceTree.PermissionFunction))
                {
                    childNodes.Add(new RepositoryNoPermissionErrorNode(RepositoryReferenceTree, reference));
                }
                else if (Repository.Code.Document.IsBpdDocumentType(reference.DocumentData.Type))
                {                   
                    childNodes.Add(new RepositoryBpdReferenceNode(RepositoryReferenceTree, reference, this));
                }
                else
                {
                    childNodes.Add(new RepositoryLeafReferenceNode(RepositoryReferenceTree, reference));
                }
            }
        }

        /// <summary>
        /// Indicates whether the document with the given guid is this node's document or the document of one of its ancestors.
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        private bool HasAncestorDocument(string guid)
        {
            // The node's own document counts, so a diagram referencing itself is cyclic. For
            // example, if root R has child C and C references R, then C fails its own check, asks
            // R, and gets true.
            if (guid == DocumentData.Guid)
            {
                return true;
            }
            if (ParentNode != null)
            {
                return ParentNode.HasAncestorDocument(guid);
            }
            return false;
        }
    }
}
