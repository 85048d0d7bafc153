/*
 * Builds, splits and merges the root XPDL Package element. Update fills it from an implementation
 * package: namespaces, headers, the Carnot-only sections when CarnotSupport is set, and the
 * workflow processes. Split goes one way, producing one new document per workflow process with the
 * shared definitions that process needs. Merge goes the other way: it first renumbers clashing
 * Carnot OIDs across the input documents, then merges their elements into this package by Id. When
 * copies of an element differ, an IManualXmlMergeHandler is asked which copy to keep.
 * MergeTemplate applies the same merge to one template document, and also merges its first
 * process's triggers, data paths and event handlers into every process here.
 */
using System;
using System.Collections;
using System.Xml;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Interchange.XPDL.Carnot;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
	public class XPDLPackage: XPDLElement
	{
		public XPDLPackage(XPDLDocument document, bool isLoading)
			: base("Package", document, isLoading)
		{
		}

		public XPDLPackage(string id, string name, XPDLDocument document)
			: base(id, name, "Package", document)
		{
		}

		/// <summary>
		/// The merge runs inside the constructor, so the new package holds only what Merge brings
		/// in from the given documents.
		/// </summary>
		public XPDLPackage(ICollection xpdlMergeDocuments, IManualXmlMergeHandler manualXmlMergeHandler, XPDLDocument document)
			: base("Package", document, false)
		{
			Merge(xpdlMergeDocuments, manualXmlMergeHandler);
		}

		/// <summary>
		/// Returns the fixed XPDL child sequence declared in the Constants region at the end of the
		/// class.
		/// </summary>
		protected override string[] ChildNameOrder
		{
			get { return PackageChildNameOrder; }
		}

		public void Update(ImplementationPackage implementationPackage)
		{
			SetIdAndName(implementationPackage.Id, implementationPackage.Name);
			SetAttribute("xmlns", "http://www.wfmc.org/2002/XPDL1.0");
			SetAttribute("xmlns:xpdl", "http://www.wfmc.org/2002/XPDL1.0");
			SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
			// This uses the namespaced SetAttribute form, so schemaLocation is written in the XML
			// Schema instance namespace rather than as a plain attribute.
			SetAttribute("schemaLocation", "http://www.w3.org/2001/XMLSchema-instance",
			             "http://www.wfmc.org/2002/XPDL1.0 http://wfmc.org/standards/docs/TC-1025_schema_10_xpdl.xsd");

			MakeOrGetPackageHeader().Update(implementationPackage);
			MakeOrGetRedefinableHeader().Update(implementationPackage);
			// Without Carnot support, only the headers and workflow processes are written.
			// Participants, applications, data fields and the Carnot package are left untouched.
			if (XpdlDocument.CarnotSupport)
			{
				SetAttribute("xmlns:carnot", "http://www.carnot.ag/xpdl/3.1");
				MakeOrGetParticipants().Udpate(implementationPackage.GetPools(false));
				MakeOrGetApplications().Update(implementationPackage.GetPools(false));
				MakeOrGetDataFields().Update(implementationPackage.GetPools(false));
				MakeOrGetCarnotPackage().Update();
			}
			MakeOrGetWorkflowProcesses().Update(implementationPackage.GetPools(false));
		}

		public XPDLPackageHeader PackageHeader
		{
			get { return (XPDLPackageHeader)GetChildElement("PackageHeader"); }
		}

		public XPDLRedefinableHeader RedefinableHeader
		{
			get { return (XPDLRedefinableHeader)GetChildElement("RedefinableHeader"); }
		}

		private XPDLPackageHeader MakeOrGetPackageHeader()
		{
			return (XPDLPackageHeader)MakeOrGet("PackageHeader");
		}

		private XPDLRedefinableHeader MakeOrGetRedefinableHeader()
		{
			return (XPDLRedefinableHeader)MakeOrGet("RedefinableHeader");
		}

		private XPDLParticipants MakeOrGetParticipants()
		{
			return (XPDLParticipants)MakeOrGet("Participants");
		}

		private XPDLApplications MakeOrGetApplications()
		{
			return (XPDLApplications)MakeOrGet("Applications");
		}

		private XPDLDataFields MakeOrGetDataFields()
		{
			return (XPDLDataFields)MakeOrGet("DataFields");
		}

		public XPDLWorkflowProcesses MakeOrGetWorkflowProcesses()
		{
			return (XPDLWorkflowProcesses)MakeOrGet("WorkflowProcesses");
		}

		private CarnotPackage MakeOrGetCarnotPackage()
		{
			// The Carnot package sits inside this package's ExtendedAttributes, under the Carnot
			// extension, and is reached through it.
			return MakeOrGetExtendedAttributes().CarnotExt.MakeOrGetCarnotPackage();
		}

		/// <summary>
		/// Split keys each new document by its source process element. The returned collection is
		/// the Hashtable's values, so the documents come back in no particular order, not in
		/// process order.
		/// </summary>
		public ICollection Split()
		{
			Hashtable xpdlProcessDocuments = new Hashtable();

			foreach (XPDLWorkflowProcess process in MakeOrGetWorkflowProcesses().GetWorkflowProcesses())
			{
				XPDLDocument xpdlDocument = new XPDLDocument();
				// Each split package takes the process's Id and name as its own.
				xpdlDocument.XpdlPackage = new XPDLPackage(process.Id, process.NameAttr, xpdlDocument);
				// The clone belongs to this document, so it must be imported into the new document
				// before it can be appended there.
				xpdlDocument.XpdlPackage.MakeOrGetWorkflowProcesses().AppendChild(xpdlDocument.ImportNode(process.Clone(), true));

				xpdlProcessDocuments.Add(process, xpdlDocument);
			}

			// In each split document, the header is replaced by an imported copy of this package's
			// header.
			CloneElement(xpdlProcessDocuments.Values, "PackageHeader");
			CloneElement(xpdlProcessDocuments.Values, "RedefinableHeader");
			SplitElements(xpdlProcessDocuments, "Participants", "Participant");
			SplitElements(xpdlProcessDocuments, "Applications", "Application");
			SplitElements(xpdlProcessDocuments, "DataFields", "DataField");

			// Every ExtendedAttribute is copied into every split document, whichever processes it
			// relates to.
			CloneElements(xpdlProcessDocuments.Values, "ExtendedAttributes", "ExtendedAttribute");
			return xpdlProcessDocuments.Values;
		}

		/// <summary>
		/// Each element is copied only into the documents whose process references its Id. For
		/// example, if participant P1 is referenced by processes A and B, it goes into the
		/// documents for A and B only.
		/// </summary>
		private void SplitElements(Hashtable xpdlProcessDocuments, string elementCollectionName, string elementName)
		{
			ArrayList xpdlDocuments = new ArrayList();

			foreach (XPDLElement xpdlElement in MakeOrGet(elementCollectionName).GetChildElements(elementName))
			{
				// The list is reused across elements, so it is cleared before the target documents
				// for the next element are collected.
				xpdlDocuments.Clear();

				foreach (DictionaryEntry dictionaryEntry in xpdlProcessDocuments)
				{
					if (((XPDLWorkflowProcess) dictionaryEntry.Key).ReferencesElement(elementName, xpdlElement.Id))
					{
						xpdlDocuments.Add(dictionaryEntry.Value);
					}
				}

				// An element that no process references is copied into every split document, so it
				// is not dropped.
				if (xpdlDocuments.Count == 0)
				{
					xpdlDocuments.AddRange(xpdlProcessDocuments.Values);
				}

				foreach (XPDLDocument xpdlDocument in xpdlDocuments)
				{
					xpdlDocument.XpdlPackage.MakeOrGet(elementCollectionName)
						.AppendChild(xpdlDocument.ImportNode(xpdlElement.Clone(), true));
				}
			}
		}

		/// <summary>
		/// Replaces the named child of each document's package with an imported copy of this
		/// package's child of the same name.
		/// </summary>
		private void CloneElement(ICollection xpdlProcessDocuments, string elementName)
		{
			foreach (XPDLDocument xpdlDocument in xpdlProcessDocuments)
			{
				xpdlDocument.XpdlPackage.ReplaceChild(
					xpdlDocument.ImportNode(MakeOrGet(elementName).Clone(), true),
					xpdlDocument.XpdlPackage.MakeOrGet(elementName));
			}
		}

		/// <summary>
		/// Unlike CloneElement, this appends each child into the target collection rather than
		/// replacing the collection.
		/// </summary>
		private void CloneElements(ICollection xpdlProcessDocuments, string elementCollectionName, string elementName)
		{
			XPDLElement extendedAttributes = MakeOrGet(elementCollectionName);

			foreach (XPDLElement extendedAttribute in extendedAttributes.GetChildElements(elementName))
			{
				foreach (XPDLDocument xpdlDocument in xpdlProcessDocuments)
				{
					xpdlDocument.XpdlPackage.MakeOrGet(elementCollectionName)
						.AppendChild(xpdlDocument.ImportNode(extendedAttribute.Clone(), true));
				}
			}
		}

		/// <summary>
		/// OIDs are made unique first, so that elements from different documents cannot clash once
		/// they land in this document. Participants, applications and data fields are merged before
		/// the workflow processes. Carnot meta types are merged only with Carnot support.
		/// </summary>
		public void Merge(ICollection xpdlProcessDocuments, IManualXmlMergeHandler manualXmlMergeHandler)
		{
			EnsureUniqueOid(xpdlProcessDocuments);
			MergeCommentElements(xpdlProcessDocuments, manualXmlMergeHandler);
			MergeElements(xpdlProcessDocuments, manualXmlMergeHandler, "WorkflowProcesses", "WorkflowProcess");
			if (XpdlDocument.CarnotSupport)
			{
				MergeCarnotMetaTypes(xpdlProcessDocuments, manualXmlMergeHandler);
			}
		}

		/// <summary>
		/// The template is changed in place: its Carnot OIDs are removed and its package gets the
		/// localized template name. That name then labels the template's copies when the merge
		/// handler is asked to choose. Only the first child of the template's WorkflowProcesses is
		/// used, and only if it is a workflow process.
		/// </summary>
		public void MergeTemplate(XPDLDocument template, IManualXmlMergeHandler manualXmlMergeHandler)
		{
			if (template != null && template.XpdlPackage != null)
			{
				template.XpdlPackage.RemoveCarnotObjectIds();
				template.XpdlPackage.SetName(CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xpdl.export.template"));
				ArrayList xpdlDocuments = new ArrayList();
				xpdlDocuments.Add(template);
				MergeCommentElements(xpdlDocuments, manualXmlMergeHandler);
				if (template.XpdlPackage.MakeOrGetWorkflowProcesses().ChildNodes.Count > 0 &&
				    template.XpdlPackage.MakeOrGetWorkflowProcesses().ChildNodes[0] is XPDLWorkflowProcess)
				{
					MergeTemplateProcess((XPDLWorkflowProcess) template.XpdlPackage.MakeOrGetWorkflowProcesses().ChildNodes[0],
					                     manualXmlMergeHandler);
				}
				if (XpdlDocument.CarnotSupport)
				{
					MergeCarnotMetaTypes(xpdlDocuments, manualXmlMergeHandler);
				}
			}
		}

		/// <summary>
		/// Template triggers, data paths and event handlers are merged into every workflow process
		/// of this package, and only when Carnot support is on.
		/// </summary>
		private void MergeTemplateProcess(XPDLWorkflowProcess templateProcess, IManualXmlMergeHandler manualXmlMergeHandler)
		{
			if (XpdlDocument.CarnotSupport)
			{
				CarnotWorkflowProcess templateCarnotWorkflowProcess = templateProcess.MakeOrGetCarnotWorkflowProcess();
				MergeTemplateCarnotWorkflowProcess(templateCarnotWorkflowProcess, manualXmlMergeHandler, "Triggers", "Trigger");
				MergeTemplateCarnotWorkflowProcess(templateCarnotWorkflowProcess, manualXmlMergeHandler, "DataPaths", "DataPath");
				MergeTemplateCarnotWorkflowProcess(templateCarnotWorkflowProcess, manualXmlMergeHandler, "EventHandlers", "EventHandler");
			}
		}

		/// <summary>
		/// The registry lives on this package's document and is cleared first, so only OIDs seen in
		/// this call count. An OID of -1 is skipped as having none. The first element found with a
		/// given OID keeps it, and each later one, in the same or another document, is queued for
		/// renumbering.
		/// </summary>
		public void EnsureUniqueOid(ICollection xpdlProcessDocuments)
		{
			XpdlDocument.ClearCarnotObjectIdRegistry();

			ArrayList oidConflictElements = new ArrayList();

			foreach (XPDLDocument xpdlDocument in xpdlProcessDocuments)
			{
				foreach (CarnotElement element in xpdlDocument.GetCarnotElements())
				{
					int oid = element.GetOid();
					if (oid != -1)
					{
						if (XpdlDocument.IsCarnotObjectIdRegistered(oid))
						{
							oidConflictElements.Add(element);
						}
						else
						{
							XpdlDocument.RegisterCarnotObjectId(oid);
						}
					}
				}
			}
			// element.Oid still holds the old value until the SetAttribute below, so the
			// connection rewrites must come first. For example, a clashing element with OID 5 that
			// receives new id N gets every Connection in its own document with SourceSymbol or
			// TargetSymbol equal to 5 pointed at N. Connections in other documents are left
			// untouched.
			foreach (CarnotElement element in oidConflictElements)
			{
				string newOid = XpdlDocument.GetNextUniqueCarnotObjectId().ToString();
				ReplaceCarnotAttributeValue(element.XpdlDocument, "Connection", "SourceSymbol", element.Oid, newOid);
				ReplaceCarnotAttributeValue(element.XpdlDocument, "Connection", "TargetSymbol", element.Oid, newOid);
				element.SetAttribute("Oid", newOid);
			}
		}

		/// <summary>
		/// Merges participants, applications and data fields, in that order.
		/// </summary>
		private void MergeCommentElements(ICollection xpdlProcessDocuments, IManualXmlMergeHandler manualXmlMergeHandler)
		{
			MergeElements(xpdlProcessDocuments, manualXmlMergeHandler, "Participants", "Participant");
			MergeElements(xpdlProcessDocuments, manualXmlMergeHandler, "Applications", "Application");
			MergeElements(xpdlProcessDocuments, manualXmlMergeHandler, "DataFields", "DataField");
		}

		/// <summary>
		/// The source registry maps each Id to a list holding one merge item per occurrence,
		/// labelled with its package's name. Documents without a package are skipped. The target
		/// registry holds one item per Id from this package, and if this package has an Id twice,
		/// the later element wins.
		/// </summary>
		private void MergeElements(ICollection xpdlProcessDocuments, IManualXmlMergeHandler manualXmlMergeHandler, string elementCollectionName,
		                           string elementName)
		{
			Hashtable sourceElementRegistry = new Hashtable();

			foreach (XPDLDocument xpdlDocument in xpdlProcessDocuments)
			{
				if (xpdlDocument.XpdlPackage != null)
				{
					foreach (XPDLElement element in xpdlDocument.XpdlPackage.MakeOrGet(elementCollectionName).GetChildElements(elementName))
					{
						if (!sourceElementRegistry.Contains(element.Id))
						{
							sourceElementRegistry.Add(element.Id, new ArrayList());
						}
						((ArrayList) sourceElementRegistry[element.Id]).Add(
							new XmlMergeItem(xpdlDocument.XpdlPackage.NameAttr, element));
					}
				}
			}

			Hashtable targetElementRegistry = new Hashtable();
			XPDLElement targetElementCollection = MakeOrGet(elementCollectionName);
			foreach (XPDLElement element in targetElementCollection.GetChildElements(elementName))
			{
				targetElementRegistry[element.Id] = new XmlMergeItem(NameAttr, element);
			}

			MergeElements(sourceElementRegistry, targetElementRegistry, targetElementCollection, manualXmlMergeHandler);
		}

		/// <summary>
		/// For an Id already in the target, the candidates are the target item first, then every
		/// source item. The target element is replaced only when a different item is chosen. An Id
		/// missing from the target gets its chosen source item appended. Because the keys come from
		/// a Hashtable, new elements are appended in no fixed order.
		/// </summary>
		private void MergeElements(Hashtable sourceElementRegistry, Hashtable targetElementRegistry, XmlElement targetElementCollection,
		                           IManualXmlMergeHandler manualXmlMergeHandler)
		{
			foreach (string elementId in sourceElementRegistry.Keys)
			{
				if (targetElementRegistry.Contains(elementId))
				{
					ArrayList xmlMergeItems = new ArrayList();
					xmlMergeItems.Add(targetElementRegistry[elementId]);
					xmlMergeItems.AddRange((ArrayList) sourceElementRegistry[elementId]);
					XmlMergeItem manualMergeElement = CheckManualMerge(xmlMergeItems, manualXmlMergeHandler);
					if (manualMergeElement != null && manualMergeElement != targetElementRegistry[elementId])
					{
						targetElementCollection.ReplaceChild(
							XpdlDocument.ImportNode(manualMergeElement.XmlElement, true), ((XmlMergeItem) xmlMergeItems[0]).XmlElement);
					}
				}
				else
				{
					XmlMergeItem manualMergeElement = CheckManualMerge((ArrayList) sourceElementRegistry[elementId], manualXmlMergeHandler);
					if (manualMergeElement != null)
					{
						targetElementCollection.AppendChild(XpdlDocument.ImportNode(manualMergeElement.XmlElement, true));
					}
				}
			}
		}

		/// <summary>
		/// Merges each of the seven Carnot meta type collections in turn, through the same Id-based
		/// merge used for the XPDL elements.
		/// </summary>
		private void MergeCarnotMetaTypes(ICollection xpdlProcessDocuments, IManualXmlMergeHandler manualXmlMergeHandler)
		{
			MergeCarnotMetaType(xpdlProcessDocuments, manualXmlMergeHandler, "DataTypes", "DataType");
			MergeCarnotMetaType(xpdlProcessDocuments, manualXmlMergeHandler, "ApplicationTypes", "ApplicationType");
			MergeCarnotMetaType(xpdlProcessDocuments, manualXmlMergeHandler, "ApplicationContextTypes", "ApplicationContextType");
			MergeCarnotMetaType(xpdlProcessDocuments, manualXmlMergeHandler, "TriggerTypes", "TriggerType");
			MergeCarnotMetaType(xpdlProcessDocuments, manualXmlMergeHandler, "EventConditionTypes", "EventConditionType");
			MergeCarnotMetaType(xpdlProcessDocuments, manualXmlMergeHandler, "EventActionTypes", "EventActionType");
			MergeCarnotMetaType(xpdlProcessDocuments, manualXmlMergeHandler, "LinkTypes", "LinkType");
		}

		private void MergeCarnotMetaType(ICollection xpdlProcessDocuments, IManualXmlMergeHandler manualXmlMergeHandler,
		                                 string metaTypeCollectionName,
		                                 string metaTypeName)
		{
			Hashtable sourceElementRegistry = new Hashtable();

			foreach (XPDLDocument xpdlDocument in xpdlProcessDocuments)
			{
				if (xpdlDocument.XpdlPackage != null)
				{
					// Source meta types are read from each document's Carnot package, under
					// MetaTypes and then the named collection.
					CarnotElement sourceMetaTypes = xpdlDocument.XpdlPackage.MakeOrGetCarnotPackage().MakeOrGet("MetaTypes");
					foreach (CarnotElement carnotElement in sourceMetaTypes.MakeOrGet(metaTypeCollectionName).GetChildElements(metaTypeName))
					{
						if (!sourceElementRegistry.Contains(carnotElement.Id))
						{
							sourceElementRegistry.Add(carnotElement.Id, new ArrayList());
						}
						((ArrayList) sourceElementRegistry[carnotElement.Id]).Add(
							new XmlMergeItem(xpdlDocument.XpdlPackage.NameAttr, carnotElement));
					}
				}
			}

			Hashtable targetElementRegistry = new Hashtable();
			CarnotElement metaTypes = MakeOrGetCarnotPackage().MakeOrGet("MetaTypes");
			CarnotElement targetElementCollection = metaTypes.MakeOrGet(metaTypeCollectionName);
			foreach (CarnotElement element in targetElementCollection.GetChildElements(metaTypeName))
			{
				targetElementRegistry[element.Id] = new XmlMergeItem(NameAttr, element);
			}

			MergeElements(sourceElementRegistry, targetElementRegistry, targetElementCollection, manualXmlMergeHandler);
		}

		/// <summary>
		/// The source registry is built once from the template and reused for each process. Each
		/// process's own collection is merged on its own, so a template trigger that a process
		/// lacks is appended to that process.
		/// </summary>
		private void MergeTemplateCarnotWorkflowProcess(CarnotWorkflowProcess templateCarnotWorkflowProcess,
		                                                IManualXmlMergeHandler manualXmlMergeHandler, string processElementCollectionName,
		                                                string processElementTypeName)
		{
			Hashtable sourceElementRegistry = new Hashtable();
			CarnotElement processElements = templateCarnotWorkflowProcess.MakeOrGet(processElementCollectionName);
			foreach (CarnotElement carnotElement in processElements.GetChildElements(processElementTypeName))
			{
				if (!sourceElementRegistry.Contains(carnotElement.Id))
				{
					sourceElementRegistry.Add(carnotElement.Id, new ArrayList());
				}
				((ArrayList) sourceElementRegistry[carnotElement.Id]).Add(
					new XmlMergeItem(CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xpdl.export.template"), carnotElement));
			}

			foreach (XmlElement xmlElement in MakeOrGetWorkflowProcesses().ChildNodes)
			{
				if (xmlElement is XPDLWorkflowProcess)
				{
					Hashtable targetElementRegistry = new Hashtable();
					CarnotElement processElementsTarget = ((XPDLWorkflowProcess) xmlElement).MakeOrGetCarnotWorkflowProcess()
						.MakeOrGet(processElementCollectionName);
					foreach (CarnotElement carnotElement in processElementsTarget.GetChildElements(processElementTypeName))
					{
						targetElementRegistry[carnotElement.Id] = new XmlMergeItem(((XPDLWorkflowProcess) xmlElement).NameAttr,
						                                                           carnotElement);
					}
					MergeElements(sourceElementRegistry, targetElementRegistry, processElementsTarget, manualXmlMergeHandler);
				}
			}
		}

		private void ReplaceCarnotAttributeValue(XPDLDocument xpdlDocument, string carnotElementName, string attributeName,
		                                         string oldValue,
		                                         string newValue)
		{
			// The XPath selects every element of the given Carnot name anywhere in the document
			// whose attribute equals oldValue. It is resolved with the document's namespace
			// manager.
			string path = "//" + XmlNameUtil.Instance.Name(carnotElementName, "carnot") + "[@" + attributeName + "='" + oldValue + "']";

			foreach (CarnotElement carnotElement in xpdlDocument.SelectNodes(path, xpdlDocument.XpdlNamespaceManager))
			{
				carnotElement.SetAttribute(attributeName, newValue);
			}
		}

		/// <summary>
		/// With several items, each later one is compared with the first by its XML with OIDs
		/// removed. At the first difference, the first item is returned if there is no handler.
		/// Otherwise the item at the index the handler returns is used. For example, with a target
		/// and two sources where the second source differs, the handler sees all three items and
		/// picks index 0, 1 or 2. If every copy matches, the first item wins. A single item is
		/// returned as is, and an empty list gives null.
		/// </summary>
		private XmlMergeItem CheckManualMerge(ArrayList xmlMergeItems, IManualXmlMergeHandler manualXmlMergeHandler)
		{
			if (xmlMergeItems.Count > 1)
			{
				XmlElement xmlElement = ((XmlMergeItem) xmlMergeItems[0]).XmlElement;
				// The name shown to the handler is the element's name attribute when one is
				// available, and falls back to the element's tag name.
				String elementName = xmlElement.Name;
				if (xmlElement is XPDLElement)
				{
					elementName = ((XPDLElement) xmlElement).NameAttr;
				}
				else if (xmlElement.HasAttribute("Name"))
				{
					elementName = xmlElement.GetAttribute("Name");
				}

				string outerXml = GetOuterXmlWithoutOidAttributes((XmlMergeItem) xmlMergeItems[0]);
				for (int i = 1; i < xmlMergeItems.Count; i++)
				{
					string compareOuterXml = GetOuterXmlWithoutOidAttributes((XmlMergeItem) xmlMergeItems[i]);
					if (!outerXml.Equals(compareOuterXml))
					{
						if (manualXmlMergeHandler == null)
						{
							return (XmlMergeItem) xmlMergeItems[0];
						}
						return (XmlMergeItem) xmlMergeItems[manualXmlMergeHandler.OnManualMerge(xmlMergeItems, elementName)];
					}
				}
				return (XmlMergeItem) xmlMergeItems[0];
			}
			if (xmlMergeItems.Count == 1)
			{
				return (XmlMergeItem) xmlMergeItems[0];
			}
			return null;
		}

		private string GetOuterXmlWithoutOidAttributes(XmlMergeItem xmlMergeItem)
		{
			// The element is cloned so that removing OIDs does not alter the live element. As a
			// result, copies that differ only in OIDs compare as identical.
			XmlElement cloneXmlElement = (XmlElement) xmlMergeItem.XmlElement.Clone();
			if (cloneXmlElement is XmlElementWrapper)
			{
				((XmlElementWrapper) cloneXmlElement).RemoveCarnotObjectIds();
			}
			return cloneXmlElement.OuterXml;
		}

		/// <summary>
		/// A null package counts as changed. Otherwise the serialized XML of participants,
		/// applications, data fields and workflow processes is compared in that order, stopping at
		/// the first difference. Headers and extended attributes are not compared.
		/// </summary>
		public bool ImplementationChanged(XPDLPackage xpdlPackage)
		{
			if (xpdlPackage == null)
			{
				return true;
			}
			if (!MakeOrGetParticipants().OuterXml.Equals(xpdlPackage.MakeOrGetParticipants().OuterXml))
			{
				return true;
			}
			if (!MakeOrGetApplications().OuterXml.Equals(xpdlPackage.MakeOrGetApplications().OuterXml))
			{
				return true;
			}
			if (!MakeOrGetDataFields().OuterXml.Equals(xpdlPackage.MakeOrGetDataFields().OuterXml))
			{
				return true;
			}
			if (!MakeOrGetWorkflowProcesses().OuterXml.Equals(xpdlPackage.MakeOrGetWorkflowProcesses().OuterXml))
			{
				return true;
			}
			return false;
		}

		public void ConvertInto(BPMNDiagram bpmnDiagram, bool xorMarkerVisible)
		{
			// The package itself is converted onto the diagram's element model before its workflow
			// processes are converted.
			XPDLUtil.Instance.UpdateConvertedBpmnObject(bpmnDiagram.ElementModel, bpmnDiagram, this);
			MakeOrGetWorkflowProcesses().ConvertInto(bpmnDiagram, xorMarkerVisible);
		}
		#region Constants

		/// <summary>
		/// Gives the XPDL order of a Package's child elements, from the headers first to
		/// ExtendedAttributes last.
		/// </summary>
		private static readonly string[] PackageChildNameOrder = new string[]
		                                                         	{
		                                                         		"PackageHeader", 
		                                                         		"RedefinableHeader", 
		                                                         		"ConformanceClass",
		                                                         		"Script", 
		                                                         		"ExternalPackages", 
		                                                         		"TypeDeclarations", 
		                                                         		"Participants",
		                                                         		"Applications", 
		                                                         		"DataFields", 
		                                                         		"WorkflowProcesses", 
		                                                         		"ExtendedAttributes"
		                                                         	};

		#endregion
	}
}
