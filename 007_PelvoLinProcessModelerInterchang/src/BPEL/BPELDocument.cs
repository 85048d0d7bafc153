/*
 * Represents a BPEL process as an XmlDocument whose BPEL-namespace elements are built as
 * BPELElement subclasses through the overridden CreateElement. Update either deep-imports the
 * process of a stored implementation document or creates a fresh BPELProcess, and then has that
 * process update itself from the flow-analysis process and the WSDL suite. The lookup helpers
 * delegate to the root BPELElement. The implementation document and the external implementations
 * are searched so that earlier activities can be reused by pm id. ImportTo copies web-service,
 * loop and branch details from BPEL back onto a BPMN diagram, and ConvertInto builds a new diagram
 * from the process. FaProcess, GetSubProcess, ProcessPmId and GetDerivedGuid return only null or
 * empty values until Update has run.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;

using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

using PelvoLin.ProcessModeler.Interchange.BPEL.Core;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.BasicActivity;
using PelvoLin.ProcessModeler.Interchange.WSDL;

namespace PelvoLin.ProcessModeler.Interchange.BPEL
{
    /// <summary>
    /// Description of BPELDocument.
    /// </summary>
    public class BPELDocument : XmlDocument
    {
        #region Private data members

        /// <summary>
        /// Created on first use by BpelNamespaceManager and reused after that.
        /// </summary>
        private XmlNamespaceManager bpelNamespaceManager = null;

        /// <summary>
        /// Set by Update only when the supplied implementation has a process root; while it is
        /// null, every implementation lookup returns null.
        /// </summary>
        private BPELDocument implementationBpelDocument = null;

        /// <summary>
        /// Null until Update; GetSubProcess and ProcessPmId fall back to null or empty while it is
        /// null.
        /// </summary>
        private FAProcess faProcess = null;

        ///<summary>Enables support for Oracle specific elements.</summary>
        private bool oracleSupport = false;

        ///<summary>Specifies whether a BPM does exist or not.
        /// The latter is true if export or import of Activities and BPMN KPIs
        /// shall contain certain conventions (such as error mail for 
        /// audit trail).</summary>
        private bool exportKPIs = false;

        ///<summary>Shall make sure that implementation BPELDocument is not
        /// changed due to the fact of incremental export</summary>
        private ImplementationGuidRegistry implementationGuidRegistry = null;
        /// <summary>
        /// Replaced by Update with the caller's list; GetImplementationActivityByPmId skips entries
        /// that are not BPELImplementation or have no document.
        /// </summary>
        private ArrayList externalImplementations = new ArrayList();

        #endregion

        #region Constructors and Destructor

        public BPELDocument()
        {
        }

        #endregion

        #region Public methods

        ///
		///Write to specified file.
		///
		public void Save(string filename, Encoding encoding)
        {
            //Insert Bpel xml declaration and comment
            XmlDeclaration existingDeclaration = this.FirstChild as XmlDeclaration;
            if (existingDeclaration != null)
                existingDeclaration.Encoding = encoding.WebName;
            else
            {
                // Both nodes are inserted before the root, so the resulting order is declaration,
                // comment, root.
                this.InsertBefore(CreateXmlDeclaration("1.0",
                        encoding.WebName, null), this.DocumentElement);
                // Save adds the declaration and comment only once; a later Save updates the
                // encoding of the existing declaration.
                this.InsertBefore(CreateComment(Constants.XML_COMMENT), this.DocumentElement);
            }

            // Overwrites any existing file (append is false); the declaration written above names
            // the same encoding the writer uses.
            StreamWriter streamWriter = new StreamWriter(filename, false, encoding);
            Save(streamWriter);
            streamWriter.Close();
        }

        #endregion

        #region Attribute accessor methods

        /// <summary>
        /// Provides prefixes for XPath queries: "bpws" resolves to the overridden NamespaceURI and
        /// "pm" to the process-modeler namespace. It is bound to this document's NameTable.
        /// </summary>
        public XmlNamespaceManager BpelNamespaceManager
        {
            get
            {
                if (bpelNamespaceManager == null)
                {
                    bpelNamespaceManager = new XmlNamespaceManager(this.NameTable);
                    bpelNamespaceManager.AddNamespace("bpws", NamespaceURI);
                    bpelNamespaceManager.AddNamespace("pm",
                        BPELConstants.NAMESPACE_PROCESS_MODELER);
                }
                return bpelNamespaceManager;
            }
        }

        /// <summary>
        /// The getter returns null when there is no root or the root is not a BPELProcess. The
        /// setter clears every child, including a declaration and comment added by Save, before
        /// appending the new process.
        /// </summary>
        public BPELProcess BpelProcess
        {
            get
            {
                if (this.DocumentElement as BPELProcess != null)
                    return (BPELProcess)this.DocumentElement;
                else
                    return null;
            }
            set
            {
                this.RemoveAll();
                this.AppendChild(value);
            }
        }

        public BPELDocument ImplementationBpelDocument
        {
            get
            {
                return implementationBpelDocument;
            }
        }

        /// <summary>
        /// Turns the flow object's external id into its registered name through the process
        /// registry and then searches by element name and that name; BpelProcess and its FaProcess
        /// must already exist.
        /// </summary>
        public BPELElement GetImplementationElement(string bpelElementName,
            BPMNFlowObject bpmnFlowObject)
        {
            return GetImplementationElement(bpelElementName, BpelProcess.FaProcess.
                Registry.GetNameByExternalId(bpmnFlowObject.GetExternalId(), true));
        }

        public BPELElement GetImplementationElement(string bpelElementName,
            string name)
        {
            if (ImplementationBpelDocument != null)
                return ImplementationBpelDocument.GetElementByName(bpelElementName, name);
            return null;
        }

        public bool OracleSupport
        {
            get { return oracleSupport; }
        }

        public bool ExportKpIs
        {
            get { return exportKPIs; }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Update appends a new root, and XmlDocument allows only one element child, so it expects
        /// a document without a root. The implementation reference is set before the process is
        /// chosen so that the process can be imported from it. The flags are stored before
        /// BpelProcess.Update runs, so the accessors already return them during that call.
        /// </summary>
        public void Update(FAProcess faProcess, BPELImplementation bpelImplementation,
            ArrayList externalImplementations, WSDLSuite wsdlSuite,
            bool oracleSupport, bool exportKPIs)
        {
            //Add relevant information and create xml structure
            this.externalImplementations = externalImplementations;

            implementationGuidRegistry = bpelImplementation.ImplementationGuidRegistry;
            if (bpelImplementation.BpelDocument != null &&
                bpelImplementation.BpelDocument.BpelProcess != null)
                implementationBpelDocument = bpelImplementation.BpelDocument;
            this.faProcess = faProcess;
            this.oracleSupport = oracleSupport;
            this.exportKPIs = exportKPIs;

            BPELProcess newBpelProcess;
            //Update BPEL process
            if (implementationBpelDocument != null &&
                implementationBpelDocument.BpelProcess != null)
                newBpelProcess = (BPELProcess)
                    ImportNode(implementationBpelDocument.BpelProcess, true);
            else
                newBpelProcess = new BPELProcess(this, false);
            AppendChild(newBpelProcess);

            // BpelProcess now returns the root appended just above.
            BpelProcess.Update(faProcess, wsdlSuite);
        }

        /// <summary>
        /// Searches the own implementation document first, then the external implementations in
        /// list order, and stops at the first hit. A hit that is not a BPELActivity gives null; an
        /// activity is deep-imported so it can be inserted into this document.
        /// </summary>
        public BPELActivity GetImplementationActivityByPmId(string pmId)
        {
            BPELElement implementationBpelElement = null;
            if (implementationBpelDocument != null)
                implementationBpelElement = implementationBpelDocument.GetElementByPmId(pmId);
            for (int i = 0; (implementationBpelElement == null) &&
                i < externalImplementations.Count; i++)
                if (externalImplementations[i] is BPELImplementation &&
                    ((BPELImplementation)externalImplementations[i]).BpelDocument != null)
                    implementationBpelElement = ((BPELImplementation)
                        externalImplementations[i]).BpelDocument.GetElementByPmId(pmId);
            if (implementationBpelElement as BPELActivity != null)
                return (BPELActivity)ImportNode(implementationBpelElement, true);
            return null;
        }

        /// <summary>
        /// Derive a GUID within the scope of the process registry
        /// </summary>
        /// <param name="baseGuid"></param>
        /// <returns></returns>
        public string GetDerivedGuid(string baseGuid)
        {
            if (implementationGuidRegistry != null)
            {
                string derivedGuid = implementationGuidRegistry.GetDerivedGuid(baseGuid);
                while (GetElementByPmId(derivedGuid) != null)
                {
                    derivedGuid = implementationGuidRegistry.GetDerivedGuid(baseGuid);
                }
                return derivedGuid;
            }
            return string.Empty;
        }

        /// <summary>
        /// Derive a special GUID which is derived from the given one
        /// 1. The BPMN Object must not be null
        /// 2. The ImpelmentationGuidRegistry must be present
        /// </summary>
        /// <param name="bpmnObject"></param>
        /// <returns></returns>
        public string GetDerivedGuid(BPMNObject bpmnObject)
        {
            if (implementationGuidRegistry != null)
            {
                return implementationGuidRegistry.GetDerivedGuid(bpmnObject);
            }
            return string.Empty;
        }

        /// <summary>
        /// Null before Update has supplied a process.
        /// </summary>
        public FAProcess GetSubProcess(string id)
        {
            if (faProcess != null)
                return faProcess.Registry.GetSubProcess(id);
            return null;
        }

        public FAProcess FaProcess
        {
            get { return faProcess; }
        }

        /// <summary>
        /// The external id of the analysed process or sub-process; empty before Update.
        /// </summary>
        public string ProcessPmId
        {
            get
            {
                if (faProcess != null)
                    return faProcess.ProcessOrSubProcess.GetExternalId();
                return string.Empty;
            }
        }
        #endregion

        #region XmlNode methods

        /// <summary>
        /// The fixed BPEL4WS business-process namespace; CreateElement compares against the same
        /// literal.
        /// </summary>
        public override string NamespaceURI
        {
            get
            {
                return "http://schemas.xmlsoap.org/ws/2003/03/business-process/";
            }
        }

        /// <summary>
        /// For the BPEL namespace, BPELElement.CreateElement chooses a typed element; if it returns
        /// null, a plain XmlElement is created instead. Any other namespace always yields a plain
        /// XmlElement.
        /// </summary>
        public override System.Xml.XmlElement CreateElement(string prefix,
            string localName, string namespaceURI)
        {
            XmlElement xmlElement = null;
            if (namespaceURI.Equals("http://schemas.xmlsoap.org/ws/2003/03/business-process/"))
                xmlElement = BPELElement.CreateElement(localName, this);
            if (xmlElement == null)
                xmlElement = base.CreateElement(prefix, localName, namespaceURI);
            return xmlElement;
        }

        ///<summary>Returns complete copy of this node.</summary>
        ///
        public override System.Xml.XmlNode Clone()
        {
            // Only the root is copied: the declaration, comment, implementation links, registry
            // and flags are not carried into the clone.
            BPELDocument bpelDocument = new BPELDocument();
            bpelDocument.AppendChild(bpelDocument.ImportNode(this.DocumentElement, true));
            return bpelDocument;
        }

        /// <summary>
        /// Check if given BPELDocument is equal to this implementation
        /// </summary>
        /// <param name="bpelDocument"></param>
        /// <returns></returns>
        public bool ImplementationChanged(BPELDocument bpelDocument)
        {
            if (bpelDocument == null) return true;
            if ((this.BpelProcess == null) && (bpelDocument.BpelProcess == null)) return false;
            if (this.BpelProcess == null) return true;
            if (bpelDocument.BpelProcess == null) return true;
            return !this.BpelProcess.OuterXml.Equals(bpelDocument.BpelProcess.OuterXml);
        }
        #endregion

        #region Import methods
        /// <summary>
        /// Check standard BPEL Import rule
        /// </summary>
        /// <param name="bpmnDiagram"></param>
        /// <returns></returns>
        public ArrayList CheckImportRules(BPMNDiagram bpmnDiagram)
        {
            ArrayList errorMessages = new ArrayList();

            return errorMessages;
        }

        /// <summary>
        /// Visits every diagram element. For flow objects, the web-service attribute is imported
        /// only when both it and a matching receive, reply or invoke exist. The &amp;= keeps later
        /// imports running after one fails while still making the result false. Activities also get
        /// their loop condition imported for Standard or MultiInstance loops; any other LoopType is
        /// ignored. Sequence flows get both their switch branch and their while condition imported.
        /// </summary>
        public bool ImportTo(BPMNDiagram bpmnDiagram)
        {
            bool noErrors = true;

            //Search for BPEL conform elements in the BPELDocument and check them for
            //attributes which shall be imported into the diagram
            foreach (BPMNElement bpmnElement in bpmnDiagram.ElementModel.Elements)
                if (bpmnElement as BPMNFlowObject != null)
                {
                    BPELBasicActivity bpelBasicActivity = GetBasicActivityById(
                        bpmnElement.GetExternalId());
                    BPMNAttribute webServiceAttr = bpmnElement.
                        GetAttributeByNameIfConditionsFulfilled("WebService");
                    if ((bpelBasicActivity != null) && (webServiceAttr != null))
                        noErrors &= bpelBasicActivity.ImportTo(webServiceAttr);

                    //Deal with loops if of type standard or multi-instance
                    if (bpmnElement as BPMNActivity != null)
                        switch (bpmnElement.GetAttributeByName(
                            "LoopType").GetStringAttributeValue())
                        {
                            case "Standard":
                                BPELAttributeImporter.Instance.ImportWhileCondition(this,
                                    (BPMNActivity)bpmnElement);
                                break;
                            case "MultiInstance":
                                BPELAttributeImporter.Instance.ImportMIExpression(this,
                                    (BPMNActivity)bpmnElement);
                                break;
                        }
                }
                else if (bpmnElement as BPMNSequenceFlow != null)
                {
                    BPELAttributeImporter.Instance.ImportSwitchBranch(this,
                        (BPMNSequenceFlow)bpmnElement);
                    BPELAttributeImporter.Instance.ImportWhileCondition(this,
                        (BPMNSequenceFlow)bpmnElement);
                }

            return noErrors;
        }

        /// <summary>
        /// Find BasicActivities by their ID in different BPEL processes.
        /// </summary>
        /// <param name="id">NCName of both XML Element and BPMNElement</param>
        /// <returns>Found BPEL Receive Element</returns>
        private BPELBasicActivity GetBasicActivityById(string id)
        {
            BPELElement bpelElement = GetElementByPmId("receive", id);
            if (bpelElement is BPELBasicActivity)
                return (BPELBasicActivity)bpelElement;
            bpelElement = GetElementByPmId("reply", id);
            if (bpelElement is BPELBasicActivity)
                return (BPELBasicActivity)bpelElement;
            bpelElement = GetElementByPmId("invoke", id);
            if (bpelElement is BPELBasicActivity)
                return (BPELBasicActivity)bpelElement;
            return null;
        }

        /// <summary>
        /// Delegates to the root; null when the root is missing or is not a BPELElement.
        /// </summary>
        public BPELElement GetElementByPmId(string id)
        {
            if (DocumentElement as BPELElement != null)
                return ((BPELElement)DocumentElement).GetElementByPmId(id);
            return null;
        }

        public BPELElement GetElementByPmId(string bpelElementName, string id)
        {
            if (DocumentElement as BPELElement != null)
                return ((BPELElement)DocumentElement).
                    GetElementByPmId(bpelElementName, id);
            return null;
        }

        public BPELElement GetElementByName(string bpelElementName, string name)
        {
            if (DocumentElement as BPELElement != null)
                return ((BPELElement)DocumentElement).
                    GetElementByName(bpelElementName, name);
            return null;
        }

        /// <summary>
        /// A match that is not a BPELPartnerLink makes the cast throw InvalidCastException; no
        /// match returns null.
        /// </summary>
        public BPELPartnerLink GetPartnerLinkByName(string partnerLinkName)
        {
            return (BPELPartnerLink)GetElementByName(
                "partnerLink", partnerLinkName);
        }

        #endregion

        #region Conversion methods (BPEL -> BPMN)

        /// <summary>
        /// Always returns a process-edition diagram marked as a BPEL implementation; it stays empty
        /// when there is no process root.
        /// </summary>
        public BPMNDiagram ConvertInto(bool xorMarkerVisible)
        {
            BPMNDiagram newBpmnDiagram = BPMNElementFactory.GetInstance().CreateDiagram(
                DiagramEdition.PROCESS);
            newBpmnDiagram.UpdateImplementation().SetBPEL();

            if (this.BpelProcess != null)
                BpelProcess.ConvertInto(newBpmnDiagram, xorMarkerVisible);

            return newBpmnDiagram;
        }

        #endregion
    }
}
