using System;
using System.Collections.Generic;
using System.Xml;
using System.Collections;
using PelvoLin.ProcessModeler.Interchange.BPEL;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.StructureActivity;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.Validation.Violations;

namespace PelvoLin.ProcessModeler.Interchange.BPEL
{
    /// <summary>
    /// Class contains bpel implementation and checks, if element of bpmndiagram is in bpel.
    /// </summary>
    public class BPELImplementation : Implementation
    {
        /// <summary>
        /// Contains bpel Code.
        /// </summary>
        private BPELDocument bpelDocument;

        /// <summary>
        /// Contains BPEL activities, which are checked onImport.
        /// </summary>
        private ArrayList CheckOnImport = new ArrayList(new string[] {"receive","reply","invoke","assign","throw","terminate","wait","empty",
                                                                      "switch","while","pick","flow","scope","compensate","case","otherwise",
                                                                      "onMessage","onAlarm","catch","catchAll"});

        /// <summary>
        /// Contains BPEL activities, which children are checked onImport.
        /// </summary>
        private ArrayList CheckChildrenOnImport = new ArrayList(new string[] { "sequence","faultHandlers","eventHandlers","compensationHandler"});

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="implementationElement">(XmlElement).</param>
        public BPELImplementation(XmlElement implementationElement)
            : base(ImplementationTechnologie.BPEL, implementationElement)
        {
            // Only an element whose first child node is a "process" element is taken as BPEL;
            // otherwise bpelDocument stays null and every member below treats the implementation
            // as empty.
            if (implementationElement.FirstChild != null
            && implementationElement.FirstChild.LocalName.Equals("process"))
            {
                this.bpelDocument = new BPELDocument();
                // The process node is imported deep into a new document, so later edits to the
                // BPEL code do not touch the XML tree the implementation element came from.
                this.bpelDocument.AppendChild(bpelDocument.ImportNode(implementationElement.FirstChild, true));             
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="state">(ImplementationState).</param>
        /// <param name="bpelDocument">(BPELDocument).</param>
        public BPELImplementation(ImplementationState state, BPELDocument bpelDocument)
            : base(ImplementationTechnologie.BPEL, state, "1.1", bpelDocument.BpelProcess.PmId == String.Empty ? bpelDocument.BpelProcess.NameAttr : bpelDocument.BpelProcess.PmId)
        {   
            this.bpelDocument = bpelDocument;
        }

       /// <summary>
        /// Constructor.
       /// </summary>
       /// <param name="state">(ImplementationState).</param>
       /// <param name="processId">(string).</param>
        public BPELImplementation(ImplementationState state, string processId)    
            : base(ImplementationTechnologie.BPEL, state, "1.1", processId)
        {
        }

        /// <summary>
        /// Copyconstructor.
        /// </summary>
        /// <param name="other">Object of BPELImplementation.</param>
        public BPELImplementation(BPELImplementation other)
            : base(other)
        {
            // The document is cloned rather than shared, so changing the copy's BPEL code leaves
            // the source implementation unchanged.
            this.bpelDocument = other.bpelDocument == null ? null : (BPELDocument)other.bpelDocument.Clone();
        }

        /// <summary>
        /// Clone method.
        /// </summary>
        /// <returns>BPELImplementation.</returns>
        public override Implementation Clone()
        {
            return new BPELImplementation(this);
        }

        /// <summary>
        /// Gets the name of the BPEL implementation.
        /// </summary>
        /// <value>Returns NameAttr of BPELProcess or the default value, if BPEL is not set.</value>
        public override string Name
        {
            get
            {
                if (bpelDocument != null && bpelDocument.BpelProcess != null)
                {
                    return bpelDocument.BpelProcess.NameAttr;
                }
                // With no document or no process the name falls back to the localized "unnamed"
                // display text, so this getter never returns null for that case.
                return PelvoLin.ProcessModeler.Core.Util.CoreResourceHelper.Instance.GetStringValue("pm.element.displaytext.unnamed");
            }
        }

        #region implementation of abstract methods

        /// <summary>
        /// Gets the implementation content.
        /// </summary>
        protected override XmlElement ImplementationContent
        {
            get
            {
                if (bpelDocument != null)
                {
                    return bpelDocument.DocumentElement;
                }
                return null;
            }
        }

        /// <summary>
        /// Deletes the BPEL code in implementation with setting the bpelDocument to null.
        /// </summary>
        protected override void DeleteContent()
        {
            this.bpelDocument = null;
        }

        /// <summary>
        /// Gets the BPEL implementation bpelDocument.
        /// </summary>
        /// <value>The bpel document.</value>
        public BPELDocument BpelDocument
        {
            get
            {
                return this.bpelDocument;
            }
        }

        /// <summary>
        /// Checks, if the implementation changed.
        /// </summary>
        /// <param name="implementation">Implementation.</param>
        /// <returns>True, if something changed.</returns>
        public override bool ImplementationChanged(Implementation implementation)
        {
            // An implementation of another technology always counts as changed.
            if (!(implementation is BPELImplementation))
            {
                return true;
            }

            BPELDocument doc = ((BPELImplementation)implementation).bpelDocument;
            // Two empty implementations count as unchanged; exactly one empty counts as changed.
            if (this.bpelDocument == null && doc == null)
            {
                return false;
            }

            if (this.bpelDocument == null || doc == null)
            {
                return true;
            }

            return this.bpelDocument.ImplementationChanged(doc);
        }

        /// <summary>
        /// Checks for unassignable implementation elements and structure activity rules.
        /// </summary>
        /// <param name="bpmnDiagram">(BPMNDiagram).</param>
        /// <returns>List of BPEL importRule violations.</returns>
        public override ArrayList CheckImportRules(BPMNDiagram bpmnDiagram)
        {
            ArrayList unassignableImplementationElements = new ArrayList();
            if (bpelDocument != null)
            {
                // Unassignable elements are reported first, followed by the structure rules of the
                // BPEL document itself.
                foreach (BPELImplementationElement unassignableImplementationElement in GetUnassignableImplementationElements(bpmnDiagram))
                {
                    unassignableImplementationElements.Add(new BPELImportRuleViolation(unassignableImplementationElement, BPELImportRuleType.UnassignableElement));
                }

                unassignableImplementationElements.AddRange(bpelDocument.CheckImportRules(bpmnDiagram));
            }

            return unassignableImplementationElements;
        }

        /// <summary>
        /// Validates implementation for violations.
        /// </summary>     
        /// <param name="bpmnProcess">(BPMNProcess).</param>
        public override void Validate(BPMNProcess bpmnProcess)
        {
            if (bpelDocument != null
                && GetAssignableImplementationElements(GetDirectImplementationElements(bpmnProcess.ElementModel.Diagram)).Count > 0)
            {
                bpmnProcess.AddViolation(TViolationCode.BPELImplementationNoMatchingElements);
            }
        }

        /// <summary>
        /// Builds the BPMN elements for the given bpmnDiagram.
        /// </summary>
        /// <param name="bpmnDiagram">(BPMNDiagram).</param>
        /// <returns>True, if the building succeed.</returns>
        public override bool ImportTo(BPMNDiagram bpmnDiagram)
        {
            // Without a BPEL document nothing is built and the result is false.
            return bpelDocument != null && bpelDocument.ImportTo(bpmnDiagram);
        }

        /// <summary>
        /// Implement method GetDirectImplementationElements.
        /// Returns the direct Implementation Elements in a Hashtable connected with the elements Id in a bpmnDiagram.
        /// </summary>
        /// <param name="bpmnDiagram">(BPMNDiagram).</param>
        /// <returns>List of direct implementation elements from bpmn diagram.</returns>
        public override System.Collections.Hashtable GetDirectImplementationElements(BPMNDiagram bpmnDiagram)
        {
            System.Collections.Hashtable directImplementationElements = new System.Collections.Hashtable();
            if (bpelDocument != null)
            {
                BPELImplementationElement implementationElement;
                BPELElement bpelElement;
                foreach (BPMNElement bpmnElement in bpmnDiagram.ElementModel.Elements)
                {
                    // Diagram elements are matched to BPEL elements through the external id, which
                    // holds the BPEL PmId.
                    bpelElement = bpelDocument.GetElementByPmId(bpmnElement.GetExternalId());
                    if (bpelElement != null)
                    {
                        implementationElement = new BPELImplementationElement(bpmnElement, bpelElement);
                        if (implementationElement.IsDirectImplementationElement)
                        {
                            // Hashtable.Add throws on a duplicate key, so two diagram elements
                            // with the same external id that both match a direct element make this
                            // method throw.
                            directImplementationElements.Add(bpmnElement.GetExternalId(), implementationElement);
                        }
                    }
                }
            }

    return directImplementationElements;
    }

        /// <summary>
        /// Implement method GetUnassignableImplementationElements.
        /// Returns all unassignable implementation elements in a BPMN diagram.
        /// </summary>
        /// <param name="bpmnDiagram">(BPMNDiagram)</param>
        /// <returns>Collection of {BPELImplementationElements}.</returns>
        public override ArrayList GetUnassignableImplementationElements(BPMNDiagram bpmnDiagram)
        {
            ArrayList unassignableImplementationElements = new ArrayList();
            // Without a process activity there is nothing to walk, and the result is an empty
            // list.
            if (bpelDocument != null && bpelDocument.BpelProcess != null && bpelDocument.BpelProcess.GetActivity() != null)
            {
                Hashtable bpmnElementRegistry = new Hashtable();
                foreach (BPMNElement bpmnElement in bpmnDiagram.ElementModel.Elements)
                {
                    // The indexer is used instead of Add, so for a duplicate external id the last
                    // element wins and no exception is raised.
                    bpmnElementRegistry[bpmnElement.GetExternalId()] = bpmnElement;
                }

                Hashtable assignableElements = GetAssignableImplementationElements(GetDirectImplementationElements(bpmnDiagram));
                // The walk starts at the children of the process activity, not at the activity
                // itself.
                GetUnassignableElements(bpelDocument.BpelProcess.GetActivity().ChildNodes, bpmnElementRegistry, assignableElements, ref unassignableImplementationElements);
            }

            return unassignableImplementationElements;
        }       

        /// <summary>
        /// Returns all unassignable implementation elements in a list of xml nodes.
        /// </summary>
        /// <param name="xmlNodeList">List of xmlnodes from BPEL.</param>
        /// <param name="elementRegistry">Content of all elements from a certain bpmndiagram with ExternalId as key.</param>
        /// <param name="assignableElements">A hashtable with the assignable elementIds as keys and the implementationElements as values.</param>
        /// <param name="unassignableImplementationElements">List of all unassignable implementation elements.</param>
        private void GetUnassignableElements(XmlNodeList xmlNodeList, Hashtable elementRegistry, Hashtable assignableElements, ref ArrayList unassignableImplementationElements)
        {
            // Walks the BPEL tree recursively. A node is reported when it matches no diagram
            // element, is not assignable, is not registered as a guid, and has one of the names in
            // CheckOnImport. A node descends when it is matched and is neither a sequence nor
            // backed by a repository reference, when its PmId is a derived guid, or when it is a
            // container named in CheckChildrenOnImport.
            foreach (XmlNode bpelChildNode in xmlNodeList)
            {
                // Non-BPEL nodes such as text or comments are skipped together with their
                // subtrees.
                if (bpelChildNode is BPELElement)
                {
                    BPELElement bpelChildElement = (BPELElement)bpelChildNode;
                    BPMNElement bpmnElement = null;
                    bool hasRepositoryRef = false;
                    if (elementRegistry.Contains(bpelChildElement.PmId))
                    {
                        bpmnElement = (BPMNElement)elementRegistry[bpelChildElement.PmId];
                        // A matched task or subprocess that refers to a repository element is not
                        // descended into, so the steps inside it are never reported.
                        hasRepositoryRef = bpmnElement is BPMNTask && ((BPMNTask)bpmnElement).HasRepositoryTaskRef()
                                         || bpmnElement is BPMNSubProcess && ((BPMNSubProcess) bpmnElement).HasRepositoryProcessRef();
                    }
                    
                    if (bpmnElement == null && 
                        !assignableElements.Contains(bpelChildElement.PmId) && 
                        !ImplementationGuidRegistry.ContainsGuid(bpelChildElement.PmId) &&
                        CheckOnImport.Contains(bpelChildElement.Name))
                    {
                        // A reported node is not descended into, so only the topmost unmatched
                        // activity of a subtree appears in the list.
                        unassignableImplementationElements.Add(new BPELImplementationElement(null, bpelChildElement));
                    }
                    else if ((bpmnElement != null && !(bpelChildElement is BPELSequence) && !hasRepositoryRef)
                             || ImplementationGuidRegistry.ContainsDerivedGuid(bpelChildElement.PmId) 
                             || CheckChildrenOnImport.Contains(bpelChildElement.Name))
                    {
                        GetUnassignableElements(bpelChildNode.ChildNodes, elementRegistry, assignableElements, ref unassignableImplementationElements);
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether the specified bpmn element is implemented.
        /// </summary>
        /// <param name="bpmnElement">(BPMNElement).</param>
        /// <returns>
        /// True, if bpmn element is implemented.
        /// </returns>
        public override bool IsImplemented(BPMNElement bpmnElement)
        {
            return bpelDocument != null && bpelDocument.GetElementByPmId(bpmnElement.GetExternalId()) != null;
        }

        #endregion

        /// <summary>
        /// Makes a bpel implementation from the given file name.
        /// </summary>
        /// <param name="filename">(string).</param>
        /// <returns>BPELImplementation.</returns>
        public static BPELImplementation MakeBpelImplementation(string filename)
        {
            BPELDocument bpelDocument = new BPELDocument();
            // XmlDocument.Load throws on a missing file or malformed XML; the exception reaches
            // the caller unchanged.
            bpelDocument.Load(filename);
            // Built with the Import state, and the process id comes from PmId, or from the name
            // attribute when PmId is empty.
            return new BPELImplementation(ImplementationState.Import, bpelDocument);
        }
    }
}
