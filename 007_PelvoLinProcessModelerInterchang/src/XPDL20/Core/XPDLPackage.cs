/*
 * Represents the XPDL Package root element and moves process models between the BPMN object model
 * and XPDL. Update fills the package's child collections from an implementation package's pools,
 * deriving message flows, then associations, then artifacts, each from the previous result.
 * ConvertInto and ImportTo go the other way and build a BPMN diagram. Split produces one
 * single-process document per workflow process, while Merge and MergeTemplate fold other
 * documents' entries back in by Id, asking an optional handler when copies disagree.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

using System.Security.Principal;

using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawingCreator;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Swimlane;
using PelvoLin.ProcessModeler.Interchange.XPDL20.ConnectionObject;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Artifact;


namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	public class XPDLPackage : XPDLElement
	{
		/// <summary>
		/// Package child element names in XPDL schema sequence, exposed to the base class through
		/// ChildNameOrder.
		/// </summary>
		private static string[] PackageChildNameOrder = new string[] {
			"PackageHeader",
			"RedefinableHeader",
			"ConformanceClass",
			"Script",
			"ExternalPackages",
			"TypeDeclarations",
			"Participants",
			"Applications",
			"DataFields",
			"PartnerLinkTypes",
			"Pools",
			"MessageFlows",
			"Associations",
			"Artifacts",
			"WorkflowProcesses",
			"ExtendedAttributes"
		};

		/// <summary>
		/// Namespace attributes are written only when a new package is being built, not when
		/// wrapping one that is being loaded.
		/// </summary>
		public XPDLPackage(XPDLDocument document, bool isLoading) :
			base("Package", document, isLoading)
		{
			if (!isLoading)
				SetStandardAttributes();
		}
    
		public XPDLPackage(string id, string name, XPDLDocument document) :
			base(id, name, "Package", document)
		{
			SetStandardAttributes();
		}

		/// <summary>
		/// Builds a fresh package and immediately merges the given documents into it, so the result
		/// holds their entries keyed by Id.
		/// </summary>
		public XPDLPackage(ICollection xpdlMergeDocuments, IManualXmlMergeHandler manualXmlMergeHandler, XPDLDocument document) :
			base("Package", document, false)
		{
			SetStandardAttributes();
			Merge(xpdlMergeDocuments, manualXmlMergeHandler);
		}

		protected override string[] ChildNameOrder
		{
			get { return PackageChildNameOrder; }
		}

		public void Update(ImplementationPackage implementationPackage, bool includeEmptyPools)
		{
			SetIdAndName(implementationPackage.Id, implementationPackage.Name);

			List<BPMNPool> bpmnPools = implementationPackage.GetPools(includeEmptyPools);
			// Distinct pages on which pool and flow-object shapes appear, handed to the flow,
			// association and artifact updates below.
			List<PageInfo> pageInfoRegistry = GetPageInfoRegistry(bpmnPools);

			// Associations are derived with the message flows as input and artifacts with the
			// associations, so these three lines must stay in this order.
			Hashtable bpmnMessageFlows = XPDLMessageFlows.GetBpmnMessageFlows(bpmnPools);
			Hashtable bpmnAssociations = XPDLAssociations.GetBpmnAssociations(bpmnPools, bpmnMessageFlows.Values);
			Hashtable bpmnArtifacts = XPDLArtifacts.GetBpmnArtifacts(bpmnPools, bpmnAssociations.Values);

			MakeOrGetPackageHeader().Update(implementationPackage);
			MakeOrGetRedefinableHeader().Update(implementationPackage);
			MakeOrGetParticipants().Update(bpmnPools);
			MakeOrGetPools().Update(bpmnPools);
			MakeOrGetMessageFlows().Update(bpmnMessageFlows, pageInfoRegistry);
			MakeOrGetAssociations().Update(bpmnAssociations, pageInfoRegistry);
			// Empty Associations and Artifacts containers are dropped rather than written out
			// empty.
			if (MakeOrGetAssociations().GetChildElements("Association").Count == 0)
				RemoveChildElement("Associations");
			MakeOrGetArtifacts().Update(bpmnArtifacts, pageInfoRegistry);
			if (MakeOrGetArtifacts().GetChildElements("Artifact").Count == 0)
				RemoveChildElement("Artifacts");
			MakeOrGetWorkflowProcesses().Update(bpmnPools);
		}

		private void SetStandardAttributes()
		{
			SetAttribute("xmlns", "http://www.wfmc.org/2004/XPDL2.0alpha");
			SetAttribute("xmlns:xpdl", "http://www.wfmc.org/2004/XPDL2.0alpha");
			SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
			SetAttribute("schemaLocation", "http://www.w3.org/2001/XMLSchema-instance", "http://www.wfmc.org/2004/XPDL2.0alpha http://www.wfmc.org/standards/docs/TC-1025_bpmnxpdl_24.xsd");
		}

		/// <summary>
		/// Walks every pool and every graphical element of its process, nested children included,
		/// registering each distinct page that holds a shape of the pool or of a flow object; other
		/// element kinds are skipped.
		/// </summary>
		private static List<PageInfo> GetPageInfoRegistry(List<BPMNPool> bpmnPools)
		{
			List<PageInfo> registry = new List<PageInfo>();
            
			foreach (BPMNPool bpmnPool in bpmnPools)
			{
				AddPageInfos(bpmnPool, registry);
				foreach (BPMNElement bpmnElement in bpmnPool.GetProcess().GetGraphicalElementsIncludingChilds())
				{
					if (bpmnElement is BPMNFlowObject)
						AddPageInfos(bpmnElement, registry);
				}
			}
			return registry;
		}

		private static void AddPageInfos(BPMNElement bpmnElement, List<PageInfo> pageInfoRegistry)
		{
			PageInfo pageInfo;
			// One PageInfo per shape; List.Contains uses PageInfo's Equals to filter duplicates,
			// so a page reached through several shapes is listed once.
			foreach (PMShape pmShape in bpmnElement.PMShapes)
			{
				pageInfo = new PageInfo(pmShape.PMPage);
				if (!pageInfoRegistry.Contains(pageInfo))
					pageInfoRegistry.Add(pageInfo);
			}
		}

		public XPDLPackageHeader PackageHeader
		{
			get { return (XPDLPackageHeader) GetChildElement("PackageHeader"); }
		}

		public XPDLRedefinableHeader RedefinableHeader
		{
			get { return (XPDLRedefinableHeader) GetChildElement("RedefinableHeader"); }
		}

		public XPDLPackageHeader MakeOrGetPackageHeader()
		{
			return (XPDLPackageHeader) MakeOrGet("PackageHeader");
		}

		public XPDLRedefinableHeader MakeOrGetRedefinableHeader()
		{
			return (XPDLRedefinableHeader) MakeOrGet("RedefinableHeader");
		}

		public XPDLParticipants MakeOrGetParticipants()
		{
			return (XPDLParticipants) MakeOrGet("Participants");
		}

		public XPDLDataFields MakeOrGetDataFields()
		{
			return (XPDLDataFields) MakeOrGet("DataFields");
		}

		public XPDLPools MakeOrGetPools()
		{
			return (XPDLPools) MakeOrGet("Pools");
		}

		public XPDLMessageFlows MakeOrGetMessageFlows()
		{
			return (XPDLMessageFlows) MakeOrGet("MessageFlows");
		}

		public XPDLAssociations MakeOrGetAssociations()
		{
			return (XPDLAssociations) MakeOrGet("Associations");
		}

		public XPDLArtifacts MakeOrGetArtifacts()
		{
			return (XPDLArtifacts) MakeOrGet("Artifacts");
		}

		public XPDLWorkflowProcesses MakeOrGetWorkflowProcesses()
		{
			return (XPDLWorkflowProcesses) MakeOrGet("WorkflowProcesses");
		}

		/// <summary>
		/// Returns one new document per workflow process, its package named and id'd after that
		/// process. Example: with processes A and B and a Participant referenced only by A, A's
		/// document gets the Participant and B's does not. The result comes from Hashtable.Values,
		/// so its order is not the source order.
		/// </summary>
		public ICollection Split()
		{
			Hashtable xpdlPackages = new Hashtable();
            
			foreach (XPDLWorkflowProcess xpdlWorkflowProcess in MakeOrGetWorkflowProcesses().GetWorkflowProcesses())
			{
				XPDLDocument xpdlDocument = new XPDLDocument();
				xpdlDocument.XpdlPackage = new XPDLPackage(xpdlWorkflowProcess.Id, xpdlWorkflowProcess.NameAttr, xpdlDocument);
				// The process node belongs to this document, so it is cloned and imported before
				// appending; XmlDocument rejects nodes owned by another document.
				xpdlDocument.XpdlPackage.MakeOrGetWorkflowProcesses().AppendChild(xpdlDocument.ImportNode(xpdlWorkflowProcess.Clone(), true));
				xpdlPackages.Add(xpdlWorkflowProcess, xpdlDocument);
			}

			// Single header elements are copied whole into every split document.
			CloneElement(xpdlPackages.Values, "PackageHeader");
			CloneElement(xpdlPackages.Values, "RedefinableHeader");
			CloneElement(xpdlPackages.Values, "ConformanceClass");
			CloneElement(xpdlPackages.Values, "Script");
			CloneElement(xpdlPackages.Values, "ExternalPackages");

			SplitElements(xpdlPackages, "TypeDeclarations", "TypeDeclaration");
			SplitElements(xpdlPackages, "Participants", "Participant");
			SplitElements(xpdlPackages, "Applications", "Application");
			SplitElements(xpdlPackages, "DataFields", "DataField");
			SplitElements(xpdlPackages, "PartnerLinkTypes", "PartnerLinkType");
			SplitElements(xpdlPackages, "Pools", "Pool");
			SplitElements(xpdlPackages, "MessageFlows", "MessageFlow");
			SplitElements(xpdlPackages, "Associations", "Association");
			SplitElements(xpdlPackages, "Artifacts", "Artifact");

			// Extended attributes get no reference check: each one is copied into every document.
			CloneElements(xpdlPackages.Values, "ExtendedAttributes", "ExtendedAttribute");

			return xpdlPackages.Values;
		}

		/// <summary>
		/// For each entry of the named collection, appends a copy to the documents whose process
		/// ReferencesElement accepts it; an entry that no process references goes to all documents
		/// so it is not lost.
		/// </summary>
		private void SplitElements(Hashtable xpdlProcessDocuments, string elementCollectionName, string elementName)
		{
			ArrayList documents = new ArrayList();
			foreach (XPDLElement xpdlElement in MakeOrGet(elementCollectionName).GetChildElements(elementName))
			{
				documents.Clear();
				foreach (DictionaryEntry entry in xpdlProcessDocuments)
                {
                    if (((XPDLWorkflowProcess) entry.Key).ReferencesElement(xpdlElement))
                        documents.Add(entry.Value);
                }
				if (documents.Count == 0)
					documents.AddRange(xpdlProcessDocuments.Values);

				foreach(XPDLDocument xpdlDocument in documents)
					xpdlDocument.XpdlPackage.MakeOrGet(elementCollectionName).AppendChild(xpdlDocument.ImportNode(xpdlElement.Clone(), true));
			}
		}

		/// <summary>
		/// Copies one child element, if this package has it, over the matching element of each
		/// target package; the target's MakeOrGet call supplies the node to replace.
		/// </summary>
		private void CloneElement(ICollection xpdlProcessDocuments, string elementName)
		{
			foreach (XPDLDocument xpdlDocument in xpdlProcessDocuments)
			{
				if (HasChildElement(elementName))
					xpdlDocument.XpdlPackage.ReplaceChild(xpdlDocument.ImportNode(MakeOrGet(elementName).Clone(), true), xpdlDocument.XpdlPackage.MakeOrGet(elementName));
			}
		}

		private void CloneElements(ICollection xpdlProcessDocuments, string elementCollectionName, string elementName)
		{
			foreach (XPDLElement xpdlOriginElement in MakeOrGet(elementCollectionName).GetChildElements(elementName))
			{
				foreach (XPDLDocument xpdlTargetDocument in xpdlProcessDocuments)
					xpdlTargetDocument.XpdlPackage.MakeOrGet(elementCollectionName).AppendChild(xpdlTargetDocument.ImportNode(xpdlOriginElement.Clone(), true));
			}
		}

		/// <summary>
		/// Non-process collections are merged before the workflow processes.
		/// </summary>
		public void Merge(ICollection xpdlProcessDocuments, IManualXmlMergeHandler manualXmlMergeHandler)
		{
			MergeCommentElements(xpdlProcessDocuments, manualXmlMergeHandler);
			MergeElements(xpdlProcessDocuments, manualXmlMergeHandler, "WorkflowProcesses", "WorkflowProcess");
		}

		/// <summary>
		/// Merges only the template's non-process collections. The template package is renamed
		/// first because MergeElements tags each source item with its package's NameAttr, which
		/// travels with the items handed to a manual merge handler.
		/// </summary>
		public void MergeTemplate(XPDLDocument template, IManualXmlMergeHandler manualXmlMergeHandler)
		{
			if (template != null && template.XpdlPackage != null)
			{
				template.XpdlPackage.SetName(((ResourceHelper) CoreResourceHelper.Instance).GetStringValueOrEmpty("pm.xpdl.export.template"));
				ArrayList xpdlProcessDocuments = new ArrayList();
				xpdlProcessDocuments.Add(template);
				MergeCommentElements(xpdlProcessDocuments, manualXmlMergeHandler);
			}
		}

		private void MergeCommentElements(ICollection xpdlProcessDocuments, IManualXmlMergeHandler manualXmlMergeHandler)
		{
			MergeElements(xpdlProcessDocuments, manualXmlMergeHandler, "TypeDeclarations", "TypeDeclaration");
			MergeElements(xpdlProcessDocuments, manualXmlMergeHandler, "Participants", "Participant");
			MergeElements(xpdlProcessDocuments, manualXmlMergeHandler, "Applications", "Application");
			MergeElements(xpdlProcessDocuments, manualXmlMergeHandler, "DataFields", "DataField");
			MergeElements(xpdlProcessDocuments, manualXmlMergeHandler, "PartnerLinkTypes", "PartnerLinkType");
			MergeElements(xpdlProcessDocuments, manualXmlMergeHandler, "Pools", "Pool");
			MergeElements(xpdlProcessDocuments, manualXmlMergeHandler, "MessageFlows", "MessageFlow");
			MergeElements(xpdlProcessDocuments, manualXmlMergeHandler, "Associations", "Association");
			MergeElements(xpdlProcessDocuments, manualXmlMergeHandler, "Artifacts", "Artifact");
		}

		/// <summary>
		/// Groups source entries by Id across all documents, skipping documents without a package,
		/// and tags each with its package's NameAttr. It then indexes this package's own entries by
		/// Id, where a repeated target Id keeps the last element seen.
		/// </summary>
		private void MergeElements(ICollection xpdlProcessDocuments, IManualXmlMergeHandler manualXmlMergeHandler, string elementCollectionName, string elementName)
		{
			Hashtable sourceElementRegistry = new Hashtable();
			foreach (XPDLDocument xpdlDocument in xpdlProcessDocuments)
			{
				if (xpdlDocument.XpdlPackage != null)
				{
					foreach (XPDLElement xpdlElement in xpdlDocument.XpdlPackage.MakeOrGet(elementCollectionName).GetChildElements(elementName))
					{
						if (!sourceElementRegistry.Contains(xpdlElement.Id))
							sourceElementRegistry.Add(xpdlElement.Id, new ArrayList());
						((ArrayList) sourceElementRegistry[xpdlElement.Id]).Add(new XmlMergeItem(xpdlDocument.XpdlPackage.NameAttr, xpdlElement));
					}
				}
			}

			Hashtable targetElementRegistry = new Hashtable();
			XPDLElement targetElementCollection = MakeOrGet(elementCollectionName);
			foreach (XPDLElement xpdlElement in targetElementCollection.GetChildElements(elementName))
				targetElementRegistry[xpdlElement.Id] = new XmlMergeItem(NameAttr, xpdlElement);

			MergeElements(sourceElementRegistry, targetElementRegistry, targetElementCollection, manualXmlMergeHandler);
		}

		/// <summary>
		/// For an Id this package already has, the candidates are the target followed by all source
		/// copies, and the pick replaces the target only if it is another item; otherwise a source
		/// copy is appended. Example: target has Pool p1 and two documents supply a differing p1,
		/// so the handler chooses among three items and index 0 leaves the target untouched.
		/// </summary>
		private void MergeElements(Hashtable sourceElementRegistry, Hashtable targetElementRegistry, XmlElement targetElementCollection, IManualXmlMergeHandler manualXmlMergeHandler)
		{
			foreach (string id in sourceElementRegistry.Keys)
			{
				if (targetElementRegistry.Contains(id))
				{
					ArrayList xmlMergeItems = new ArrayList();
					xmlMergeItems.Add(targetElementRegistry[id]);
					xmlMergeItems.AddRange((ICollection) sourceElementRegistry[id]);

					XmlMergeItem xmlMergeItem = CheckManualMerge(xmlMergeItems, manualXmlMergeHandler);
					// A pick other than the target comes from a source document, so it must be
					// imported before it can replace the target node.
					if (xmlMergeItem != null && xmlMergeItem != targetElementRegistry[id])
						targetElementCollection.ReplaceChild(XpdlDocument.ImportNode(xmlMergeItem.XmlElement, true), ((XmlMergeItem) xmlMergeItems[0]).XmlElement);
				}
				else
				{
					XmlMergeItem xmlMergeItem = CheckManualMerge((ArrayList) sourceElementRegistry[id], manualXmlMergeHandler);
					if (xmlMergeItem != null)
						targetElementCollection.AppendChild(XpdlDocument.ImportNode(xmlMergeItem.XmlElement, true));
				}
			}
		}

		/// <summary>
		/// Returns null for an empty list and the only item for one. With more, the first item wins
		/// unless some item's serialized XML differs from the first's; then the handler, if given,
		/// returns an index into the whole list. The description passed along is the NameAttr of an
		/// XPDLElement, else the tag name.
		/// </summary>
		private XmlMergeItem CheckManualMerge(ArrayList xmlMergeItems, IManualXmlMergeHandler manualXmlMergeHandler)
		{
			if (xmlMergeItems.Count > 1)
			{
				XmlElement firstElement = ((XmlMergeItem) xmlMergeItems[0]).XmlElement;
				string xmlElementDesc = firstElement.Name;
				if (firstElement is XPDLElement)
					xmlElementDesc = ((XPDLElement)firstElement).NameAttr;
				string firstOuterXml = GetOuterXmlWithoutOidAttributes((XmlMergeItem) xmlMergeItems[0]);
				for (int i = 1; i < xmlMergeItems.Count; i++)
				{
					string nextOuterXml = GetOuterXmlWithoutOidAttributes((XmlMergeItem) xmlMergeItems[i]);
					if (!firstOuterXml.Equals(nextOuterXml))
					{
						if (manualXmlMergeHandler == null)
							return (XmlMergeItem) xmlMergeItems[0];
						else
							return (XmlMergeItem) xmlMergeItems[manualXmlMergeHandler.OnManualMerge(xmlMergeItems, xmlElementDesc)];
					}
				}
				return (XmlMergeItem) xmlMergeItems[0];
			}
			else if (xmlMergeItems.Count == 1)
				return (XmlMergeItem) xmlMergeItems[0];
			else
				return null;
		}

		private string GetOuterXmlWithoutOidAttributes(XmlMergeItem xmlMergeItem)
		{
			XmlElement xmlElement = (XmlElement)xmlMergeItem.XmlElement.Clone();
			return xmlElement.OuterXml;
		}

		/// <summary>
		/// Compares the serialized XML of participants, pools, message flows, associations,
		/// artifacts and workflow processes; a null package counts as changed. Headers are not
		/// compared, so header-only differences return false.
		/// </summary>
		public bool ImplementationChanged(XPDLPackage xpdlPackage)
		{
			if (xpdlPackage == null)
				return true;
			if (!MakeOrGetParticipants().OuterXml.Equals(xpdlPackage.MakeOrGetParticipants().OuterXml))
				return true;
			if (!MakeOrGetPools().OuterXml.Equals(xpdlPackage.MakeOrGetPools().OuterXml))
				return true;
			if (!MakeOrGetMessageFlows().OuterXml.Equals(xpdlPackage.MakeOrGetMessageFlows().OuterXml))
				return true;
			if (!MakeOrGetAssociations().OuterXml.Equals(xpdlPackage.MakeOrGetAssociations().OuterXml))
				return true;
			if (!MakeOrGetArtifacts().OuterXml.Equals(xpdlPackage.MakeOrGetArtifacts().OuterXml))
				return true;
			if (!MakeOrGetWorkflowProcesses().OuterXml.Equals(xpdlPackage.MakeOrGetWorkflowProcesses().OuterXml))
				return true;
			
			return false;
		}

		/// <summary>
		/// Builds a new BPMN diagram through an XPDLConverter and returns the converter. Pools are
		/// converted first, each with the workflow process named by its Process attribute.
		/// Processes not reached through a pool are converted alone, and every process has its flow
		/// converted. Message flows, associations and artifacts follow, and UpdateRelations runs
		/// once all of these exist.
		/// </summary>
		public XPDLConverter ConvertInto(bool xorMarkerVisible)
		{
			BPMNDiagram bpmnDiagram = BPMNElementFactory.GetInstance().CreateDiagram(DiagramEdition.BusinessProcessModeling);
			ImportTo(bpmnDiagram);
			bpmnDiagram.UpdateImplementation().SetXPDL20();
			
			XPDLConverter xpdlConverter = new XPDLConverter(this, bpmnDiagram, xorMarkerVisible);
			xpdlConverter.UpdateConvertedBpmnObject(bpmnDiagram, this);

			XPDLWorkflowProcess xpdlWorkflowProcess;
			foreach (XPDLPool xpdlPool in MakeOrGetPools())
			{
				xpdlWorkflowProcess = (XPDLWorkflowProcess) MakeOrGetWorkflowProcesses().GetChildElementById("WorkflowProcess", xpdlPool.Process);
				if (xpdlWorkflowProcess != null)
					xpdlWorkflowProcess.ConvertInto(xpdlConverter, xpdlPool.ConvertInto(xpdlConverter));
			}

			// IsConverted keeps processes already handled through their pool from being converted
			// twice.
			foreach (XPDLWorkflowProcess xpdlProcess in MakeOrGetWorkflowProcesses())
			{
				if (!xpdlConverter.IsConverted(xpdlProcess))
					xpdlProcess.ConvertInto(xpdlConverter);
				xpdlProcess.ConvertFlowInto(xpdlConverter, xpdlProcess);
			}

			foreach (XPDLMessageFlow  xpdlMessageFlow in MakeOrGetMessageFlows().GetMessageFlows())
				xpdlMessageFlow.ConvertInto(xpdlConverter);
			foreach (XPDLAssociation xpdlAssociation in MakeOrGetAssociations().GetAssociations())
				xpdlAssociation.ConvertInto(xpdlConverter);
			foreach (XPDLArtifact xpdlArtifact in MakeOrGetArtifacts().GetArtifacts())
				xpdlArtifact.ConvertInto(xpdlConverter);
			
			xpdlConverter.UpdateRelations();

			// Maps external ids to elements (a repeated id keeps the last), then drops each
			// element whose id is an indexed id whose base id also belongs to an element of the
			// diagram.
			Hashtable bpmnElementIds = new Hashtable();
			foreach (BPMNElement bpmnElement in bpmnDiagram.ElementModel.Elements)
				bpmnElementIds[bpmnElement.GetExternalId()] = bpmnElement;
			// Removal goes through a separate list so Elements is not modified while being
			// enumerated.
			List<BPMNElement> removedBpmnElements = new List<BPMNElement>();
			foreach (BPMNElement bpmnElement in bpmnDiagram.ElementModel.Elements)
			{
				if (XmlElementWrapper.IsIndexedId(bpmnElement.GetExternalId()))
				{
					if (bpmnElementIds.Contains(XmlElementWrapper.GetIdOfIndexedId(bpmnElement.GetExternalId())))
						removedBpmnElements.Add(bpmnElement);
				}
			}
			foreach(BPMNElement removedBpmnElement in removedBpmnElements)
				bpmnDiagram.ElementModel.RemoveElement(removedBpmnElement);

			return xpdlConverter;
        }
        
        
        /// <summary>
        /// Copies the package name and, if present, the header into the diagram, then fills only
        /// attributes whose string value is empty: both dates become the current time, version
        /// becomes 1.0 and author the logged-in user.
        /// </summary>
        public bool ImportTo(BPMNDiagram bpmnDiagram)
        {
			bpmnDiagram.GetAttributeByName("Name").SetStringAttributeValue(NameAttr);
			if (PackageHeader != null)
				PackageHeader.ImportTo(bpmnDiagram);

			if (bpmnDiagram.GetAttributeByName("CreationDate").GetStringAttributeValue() == String.Empty)
				bpmnDiagram.GetAttributeByName("CreationDate").SetBasicTypeAttributeValue(DateTime.Now);
			if (bpmnDiagram.GetAttributeByName("ModificationDate").GetStringAttributeValue() == String.Empty)
				bpmnDiagram.GetAttributeByName("ModificationDate").SetBasicTypeAttributeValue(DateTime.Now);

			if (bpmnDiagram.GetAttributeByName("Version").GetStringAttributeValue() == String.Empty)
				bpmnDiagram.GetAttributeByName("Version").SetBasicTypeAttributeValue("1.0");

			if (bpmnDiagram.GetAttributeByName("Author").GetStringAttributeValue() == String.Empty)
				bpmnDiagram.GetAttributeByName("Author").SetBasicTypeAttributeValue(GetLoggedInUser());

			return true;
		}
        
        private string GetLoggedInUser()
        {
			WindowsPrincipal principal =  new WindowsPrincipal(WindowsIdentity.GetCurrent());
			string loggedInUser = principal.Identity.Name;
			int index = loggedInUser.IndexOf('\\');
			if (index != -1)
				loggedInUser = loggedInUser.Substring(index + 1);
			return loggedInUser;
		}
    }
}
