/*
 * An XmlDocument whose nodes are XPDL element classes, holding the export options and the link to
 * the implementation model that those elements read as they update, import, export and merge. The
 * CreateElement override turns created or loaded nodes into typed XPDL elements, and the root
 * package is reached through XpdlPackage. Until Update runs, the options are false, and
 * BpmnElement and GetFlowAnalyserRegistry give null. Import copies the package into a diagram,
 * then matches each diagram element to the XPDL element with its external id. Incremental export
 * removes the XPDL elements whose BPMN source was deleted or changed kind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Text;

using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Swimlane;
using PelvoLin.ProcessModeler.Interchange.XPDL20.ConnectionObject;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Artifact;

using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20
{
	public class XPDLDocument : XmlDocument
	{
        /// <summary>
        /// Set only by Update. It is null until then, which makes GetFlowAnalyserRegistry and
        /// BpmnElement return null.
        /// </summary>
        private ImplementationManager implementationManager;
        /// <summary>
        /// The export options below are set together by Update and read back through the
        /// properties; they stay false until Update runs.
        /// </summary>
        private bool extAttrBPMN;
        private bool extAttrSDA;
        private bool extAttrUDA;
        private bool fujitsuSupport;
        private bool vanillaCoordinateInfo;
        private PositionHelperRegistry positionHelperRegistry;
        private XmlNamespaceManager xpdlNamespaceManager;

        public void Update(ImplementationManager implementationManager, bool extAttrBPMN, bool extAttrSDA, bool extAttrUDA, bool fujitsuSupport, bool vanillaCoordinateInfo)
        {
            this.implementationManager = implementationManager;
            this.extAttrBPMN = extAttrBPMN;
            this.extAttrSDA = extAttrSDA;
            this.extAttrUDA = extAttrUDA;
            this.fujitsuSupport = fujitsuSupport;
            this.vanillaCoordinateInfo = vanillaCoordinateInfo;

            // The position registry is rebuilt from the implementation package on each Update.
            // implementationManager is dereferenced here, so it may not be null.
            this.positionHelperRegistry = new PositionHelperRegistry(implementationManager.ImplementationPackage, false);

            XPDLPackage package = XpdlPackage;
            // A document with no package root, such as a fresh one, gets a new package appended
            // before the update. An existing package is updated in place.
            if (package == null)
            {
                package = new XPDLPackage(this, false);
                AppendChild(package);
            }
            package.Update(implementationManager.ImplementationPackage, implementationManager.IncludeEmptyPools);
        }

        public bool ExtAttrBPMN
        {
            get { return this.extAttrBPMN; }
        }

        public bool ExtAttrSDA
        {
            get { return this.extAttrSDA; }
        }

        public bool ExtAttrUDA
        {
            get { return this.extAttrUDA; }
        }

        public bool FujitsuSupport
        {
            get { return this.fujitsuSupport; }
        }

        public bool VanillaCoordinateInfo
        {
            get { return this.vanillaCoordinateInfo; }
        }

        public PositionHelperRegistry PositionHelperRegistry
        {
            get { return this.positionHelperRegistry; }
        }

        public XmlNamespaceManager XpdlNamespaceManager
        {
            get
            {
                // Made once on first use. It binds the prefix xpdl to this document's namespace so
                // the XPath queries below can name XPDL elements.
                if (xpdlNamespaceManager == null)
                {
                    xpdlNamespaceManager = new XmlNamespaceManager(NameTable);
                    xpdlNamespaceManager.AddNamespace("xpdl", NamespaceURI);
                }
                return xpdlNamespaceManager;
            }
        }

        public XPDLPackage XpdlPackage
        {
            get
            {
                // A root of any other element type, or no root at all, gives null. The public
                // methods below treat null as a document with nothing to work on.
                if (DocumentElement is XPDLPackage)
                {
                    return (XPDLPackage)DocumentElement;
                }
                return null;
            }
            set
            {
                // RemoveAll() drops every child, including any XML declaration and comments, so
                // the new package becomes the only node.
                RemoveAll();
                AppendChild(value);
            }
        }

        public FARegistry GetFlowAnalyserRegistry(BPMNElement bpmnElement)
        {
            // Gives null until Update has supplied an implementation manager.
            return implementationManager == null ? null : this.implementationManager.GetFlowAnalyserRegistry(bpmnElement);
        }

        public override string NamespaceURI
        {
            // The same value for every instance, so a loaded document reports this namespace
            // whatever its file declared. CreateElement and the namespace manager both rely on it.
            get { return "http://www.wfmc.org/2004/XPDL2.0alpha"; }
        }

        public override System.Xml.XmlElement CreateElement(string prefix, string localName, string namespaceURI)
        {
            XmlElement createdElement = null;
            // Elements in the XPDL namespace, or with neither prefix nor namespace, go to the
            // XPDLElement factory, so loading yields the typed nodes that the casts elsewhere rely
            // on. A foreign namespace, or a null result from the factory, falls back to a plain
            // XmlElement.
            if (namespaceURI.Equals("http://www.wfmc.org/2004/XPDL2.0alpha") || (prefix == string.Empty && namespaceURI == string.Empty))
            {
                createdElement = XPDLElement.CreateElement(localName, this);
            }
            if (createdElement == null)
            {
                createdElement = base.CreateElement(prefix, localName, namespaceURI);
            }
            return createdElement;
        }

        public override XmlNode Clone()
        {
            // Only the root is deep-imported. The declaration, comments, export options,
            // implementation manager and name counters are not carried to the copy.
            XPDLDocument clonedDocument = new XPDLDocument();
            clonedDocument.AppendChild(clonedDocument.ImportNode((XmlNode)DocumentElement, true));
            return clonedDocument;
        }

        public BPMNElement BpmnElement(string id)
        {
            return implementationManager == null ? null : implementationManager.ImplementationPackage.GetElementById(id);
        }

        public void Save(string filename, Encoding encoding)
        {
            XPDLPackage xpdlPackage = this.XpdlPackage;
            // The document is cut back to the package alone before saving, so a declaration or
            // comment left from an earlier save or load is not written twice.
            RemoveAll();
            if (xpdlPackage != null)
            {
                AppendChild(xpdlPackage);
            }
            // Both nodes are inserted before the package, giving the order declaration, comment,
            // package. The declaration names the same encoding that writes the file. With no
            // package, DocumentElement is null and both nodes are appended in that same order.
            InsertBefore(CreateXmlDeclaration("1.0", encoding.WebName, null), DocumentElement);
            InsertBefore(CreateComment(Constants.XML_COMMENT), DocumentElement);

            // The writer overwrites any existing file, because append is false.
            StreamWriter writer = new StreamWriter(filename, false, encoding);
            base.Save(writer);
            writer.Close();
        }

		private Hashtable CreateIdToXpdlRegistry(String xpdlElementName)
		{
			Hashtable result = new Hashtable();

            // Searches the whole tree at any depth and keys each element by its Id attribute.
            // Hashtable.Add throws ArgumentException when two such elements share an Id.
            XmlNodeList xpdlElements = this.DocumentElement.SelectNodes("//" + XmlNameUtil.Instance.Name(xpdlElementName, "xpdl"), XpdlNamespaceManager);

			for (int i = 0; i < xpdlElements.Count; ++i)
			{
				// Nodes that are not XPDLElement, or that have no Id attribute, are left out.
				if (xpdlElements[i] is XPDLElement && ((XPDLElement)xpdlElements[i]).HasAttribute("Id"))
				{
					result.Add(((XPDLElement)xpdlElements[i]).Id, xpdlElements[i]);
				}
			}
			return result;
        }

        private XmlNodeList GetXpdlElements(String xpdlElementName)
        {
            return this.DocumentElement.SelectNodes("//" + XmlNameUtil.Instance.Name(xpdlElementName, "xpdl"), XpdlNamespaceManager);
        }

        public XPDLElement GetXpdlElementById(string xpdlElementName, string id)
        {
            // The id is placed inside a single-quoted XPath literal. The first match in document
            // order is returned, or null when nothing matches.
            string xpath = "descendant::" + XmlNameUtil.Instance.Name(xpdlElementName, "xpdl") + "[@Id='" + id + "']";
            return (XPDLElement)this.DocumentElement.SelectSingleNode(xpath, XpdlNamespaceManager);
        }
        #region IMPORT XPDL

        private Hashtable nameIndexRegistry = new Hashtable();

        /// <summary>
        /// Keeps a separate count for each base name. For example, "Task" gives "Task1" and then
        /// "Task2", while "Gateway" starts at "Gateway1". Names already present in the diagram are
        /// not checked.
        /// </summary>
        public string MakeUniqueName(string name)
        {
            int nameIndex = 0;
            if (this.nameIndexRegistry.Contains(name))
            {
                nameIndex = (int)nameIndexRegistry[name];
            }
            ++nameIndex;
            nameIndexRegistry[name] = nameIndex;
            return name + nameIndex;
        }

        /// <summary>
        /// Restarts every count at 1, so names made after this call can repeat earlier ones.
        /// </summary>
        public void ResetNameRegistry()
        {
            this.nameIndexRegistry.Clear();
        }

        public ArrayList CheckImportRules(BPMNDiagram bpmnDiagram)
        {
            ArrayList result = new ArrayList();
            return result;
        }

		public bool ImportTo(BPMNDiagram bpmnDiagram)
		{
            bool result = true;

            // With no XPDL package root there is nothing to import, and the method returns false.
            if (XpdlPackage == null)
            {
                return false;
            }
            // The package is imported into the diagram first. The registries below are built
            // afterwards and index the document's XPDL elements by Id.
            result &= XpdlPackage.ImportTo(bpmnDiagram);

            // Handed to each element import and run once after the loop, when every matching
            // element has been visited.
            XPDLRelationUpdater relationUpdater = new XPDLRelationUpdater();
            Hashtable xpdlWorkflowProcessRegistry = CreateIdToXpdlRegistry("WorkflowProcess");
            Hashtable xpdlActivityRegistry = CreateIdToXpdlRegistry("Activity");
            Hashtable xpdlTransitionRegistry = CreateIdToXpdlRegistry("Transition");
            Hashtable xpdlMessageFlowRegistry = CreateIdToXpdlRegistry("MessageFlow");
            Hashtable xpdlAssociationRegistry = CreateIdToXpdlRegistry("Association");
            Hashtable xpdlPoolRegistry = CreateIdToXpdlRegistry("Pool");
            Hashtable xpdlLaneRegistry = CreateIdToXpdlRegistry("Lane");
            Hashtable xpdlArtifactRegistry = CreateIdToXpdlRegistry("Artifact");

            // update all elements to reflect the imported xpdldocument
            foreach (BPMNElement bpmnElement in bpmnDiagram.ElementModel.Elements)
            {
                // Each diagram element takes the first branch whose type matches and whose
                // registry holds its external id; elements with no match are skipped. `&=` on bool
                // still evaluates its right side after a failure, so every element is imported and
                // a single false makes the whole import return false.
                if (bpmnElement is BPMNProcess && xpdlWorkflowProcessRegistry.Contains(bpmnElement.GetExternalId()))
                {
                    result &= ((XPDLWorkflowProcess)xpdlWorkflowProcessRegistry[bpmnElement.GetExternalId()]).ImportTo((BPMNProcess)bpmnElement);
                }
                else
                    if (bpmnElement is BPMNFlowObject && xpdlActivityRegistry.Contains(bpmnElement.GetExternalId()))
                    {
                        result &= ((XPDLActivity)xpdlActivityRegistry[bpmnElement.GetExternalId()]).ImportTo((BPMNFlowObject)bpmnElement, relationUpdater);
                    }
                    else
                        if (bpmnElement is BPMNSequenceFlow && xpdlTransitionRegistry.Contains(bpmnElement.GetExternalId()))
                        {
                            result &= ((XPDLTransition)xpdlTransitionRegistry[bpmnElement.GetExternalId()]).ImportTo((BPMNSequenceFlow)bpmnElement, relationUpdater);
                        }
                        else
                            if (bpmnElement is BPMNMessageFlow && xpdlMessageFlowRegistry.Contains(bpmnElement.GetExternalId()))
                            {
                                result &= ((XPDLMessageFlow)xpdlMessageFlowRegistry[bpmnElement.GetExternalId()]).ImportTo((BPMNMessageFlow)bpmnElement, relationUpdater);
                            }
                            else
                                if (bpmnElement is BPMNAssociation && xpdlAssociationRegistry.Contains(bpmnElement.GetExternalId()))
                                {
                                    result &= ((XPDLAssociation)xpdlAssociationRegistry[bpmnElement.GetExternalId()]).ImportTo((BPMNAssociation)bpmnElement, relationUpdater);
                                }
                                else
                                    if (bpmnElement is BPMNPool && xpdlPoolRegistry.Contains(bpmnElement.GetExternalId()))
                                    {
                                        result &= ((XPDLPool)xpdlPoolRegistry[bpmnElement.GetExternalId()]).ImportTo((BPMNPool)bpmnElement);
                                    }
                                    else
                                        if (bpmnElement is BPMNLane && xpdlLaneRegistry.Contains(bpmnElement.GetExternalId()))
                                        {
                                            result &= ((XPDLLane)xpdlLaneRegistry[bpmnElement.GetExternalId()]).ImportTo((BPMNLane)bpmnElement);
                                        }
                                        else
                                            if (bpmnElement is BPMNArtifact && xpdlArtifactRegistry.Contains(bpmnElement.GetExternalId()))
                                            {
                                                result &= ((XPDLArtifact)xpdlArtifactRegistry[bpmnElement.GetExternalId()]).ImportTo((BPMNArtifact)bpmnElement);
                                            }
            }
            relationUpdater.UpdateRelations(bpmnDiagram.ElementModel);
            return result;
		}
        #endregion IMPORT XPDL

        #region EXPORT XPDL
        #region Incremental changes

        /// <summary>
        /// An overload of XmlNode.RemoveAll that takes a BPMN element. Sequence flows are tested
        /// before flow objects, and a lane maps to participants; any other element type changes
        /// nothing. Each removal visits every matching container anywhere in the document.
        /// </summary>
        public void RemoveAll(BPMNElement bpmnElement)
        {
            if (XpdlPackage == null)
            {
                return;
            }
            if (bpmnElement is BPMNSequenceFlow)
            {
                RemoveTransitions((BPMNSequenceFlow)bpmnElement);
            }
            else if (bpmnElement is BPMNFlowObject)
            {
                RemoveActivity((BPMNFlowObject)bpmnElement);
            }
            else if (bpmnElement is BPMNLane)
            {
                RemoveParticipant((BPMNLane)bpmnElement);
            }
        }

        private void RemoveTransitions(BPMNSequenceFlow bpmnSequenceFlow)
        {
            XmlNodeList xpdlTransitions = GetXpdlElements("Transitions");

            for (int i = 0; i < xpdlTransitions.Count; ++i)
            {
                ((XPDLTransitions)xpdlTransitions[i]).RemoveTransition(bpmnSequenceFlow);
            }
        }

        private void RemoveActivity(BPMNFlowObject bpmnFlowObject)
        {
            XmlNodeList xpdlActivities = GetXpdlElements("Activities");

            for (int i = 0; i < xpdlActivities.Count; ++i)
            {
                ((XPDLActivities)xpdlActivities[i]).RemoveActivity(bpmnFlowObject);
            }
        }

        private void RemoveParticipant(BPMNLane bpmnLane)
        {
            XmlNodeList xpdlParticipants = GetXpdlElements("Participants");

            for (int i = 0; i < xpdlParticipants.Count; ++i)
            {
                ((XPDLParticipants)xpdlParticipants[i]).RemoveParticipant(bpmnLane);
            }
        }


        /// <summary>
        /// A change to an attribute that fixes an element's kind drops that element's activity from
        /// the document. Those attributes are an event's trigger, a gateway's type or exclusive
        /// type, and a task's type. Other attribute changes are ignored. For events, the change
        /// counts only when the event itself is the attribute handler.
        /// </summary>
        public void BpmnAttributeChanged(BPMNAttribute bpmnAttribute)
        {
            if (XpdlPackage == null || bpmnAttribute == null)
            {
                return;
            }
            if (bpmnAttribute.OwnerBPMNObject is BPMNStartEvent)
            {
                if (bpmnAttribute.AttributeHandler is BPMNStartEvent && bpmnAttribute.Name.Equals("Trigger"))
                {
                    RemoveAll((BPMNStartEvent)bpmnAttribute.OwnerBPMNObject);
                }
            }
            else if (bpmnAttribute.OwnerBPMNObject is BPMNIntermediateEvent)
            {
                if (bpmnAttribute.AttributeHandler is BPMNIntermediateEvent && bpmnAttribute.Name.Equals("Trigger"))
                {
                    RemoveAll((BPMNIntermediateEvent)bpmnAttribute.OwnerBPMNObject);
                }
            }
            else if (bpmnAttribute.OwnerBPMNObject is BPMNGateway)
            {
                if (bpmnAttribute.Name.Equals("GatewayType") || bpmnAttribute.Name.Equals("ExclusiveType"))
                {
                    RemoveAll((BPMNGateway)bpmnAttribute.OwnerBPMNObject);
                }
            }
            else if (bpmnAttribute.OwnerBPMNObject is BPMNTask)
            {
                if (bpmnAttribute.Name.Equals("TaskType"))
                {
                    RemoveAll((BPMNTask)bpmnAttribute.OwnerBPMNObject);
                }
            }
        }

        public void BpmnAttributeValueRemoved(BPMNAttribute bpmnAttribute, int index)
        {
            if (XpdlPackage == null || bpmnAttribute == null)
            {
                return;
            }
            if (!(bpmnAttribute.OwnerBPMNObject is BPMNElement))
            {
            }
        }
        #endregion Incremental changes
        #region Merge/split utility

        /// <summary>
        /// Without a package the result is an empty list, not null.
        /// </summary>
        public ICollection Split()
        {
            if (XpdlPackage != null)
            {
                return XpdlPackage.Split();
            }
            else
            {
                return new ArrayList();
            }
        }

        public void Merge(ICollection xpdlDocuments, IManualXmlMergeHandler manualXmlMergeHandler)
        {
            // The setter clears the document, so any current package is replaced by the one merged
            // from the given documents.
            this.XpdlPackage = new XPDLPackage(xpdlDocuments, manualXmlMergeHandler, this);
        }

        public void MergeTemplate(XPDLDocument template, IManualXmlMergeHandler manualXmlMergeHandler)
        {
            // Merging a template into a document that has no package does nothing.
            if (XpdlPackage != null)
            {
                XpdlPackage.MergeTemplate(template, manualXmlMergeHandler);
            }
        }

        public bool ImplementationChanged(XPDLDocument xpdlDocument)
        {
            // A missing document counts as changed, and two documents without packages count as
            // equal. Example: this document with a package against another without one gives true.
            if (xpdlDocument == null)
            {
                return true;
            }

            if (XpdlPackage == null && xpdlDocument.XpdlPackage == null)
            {
                return false;
            }
            if (XpdlPackage == null || xpdlDocument.XpdlPackage == null)
            {
                return true;
            }
            return XpdlPackage.ImplementationChanged(xpdlDocument.XpdlPackage);
        }
        #endregion Merge/split utility
        public XPDLConverter ConvertInto(bool xorMarkerVisible)
        {
            if (XpdlPackage != null)
            {
                // Null means there was no package to convert.
                return XpdlPackage.ConvertInto(xorMarkerVisible);
            }
            return null;
        }
        #endregion EXPORT XPDL
    }
}
