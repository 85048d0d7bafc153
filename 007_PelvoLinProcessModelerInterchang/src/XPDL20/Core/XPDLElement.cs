/*
 * Wraps DOM elements in the XPDL 2.0 namespace and gives subclasses shared helpers for reading and
 * writing Id, Name, boolean and implementation-id attributes, and for finding, creating and
 * removing child elements by XPDL name. Lookups build XPath strings through XmlNameUtil with the
 * "xpdl" prefix and run them against the owning document's XpdlNamespaceManager. New children are
 * placed by InsertChildOrdered, which follows the ChildNameOrder a subclass declares. The static
 * CreateElement factory turns an element name into its matching subclass and falls back to a plain
 * XPDLElement. Implementation ids are stored in pm.implementationId ExtendedAttribute entries and
 * tie generated activities and transitions back to a model object's external id.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Task;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Artifact;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Event;
using PelvoLin.ProcessModeler.Interchange.XPDL20.ConnectionObject;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Loop;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Swimlane;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Graphics;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
    public class XPDLElement : XmlElementWrapper
	{
		//
		// CONSTRUCTORS
		//
		public XPDLElement(String xpdlElementName, XPDLDocument document, Boolean isLoading)
			: base(String.Empty,
			xpdlElementName,
			"http://www.wfmc.org/2004/XPDL2.0alpha", 
			document) { }

		/// <summary>
		/// Builds the element, then sets Id and Name. An id that encodes to empty leaves no Id
		/// attribute, and an empty name leaves no Name attribute.
		/// </summary>
		public XPDLElement(String id, String name, String xpdlElementName, XPDLDocument document)
			: base("",
			xpdlElementName,
			"http://www.wfmc.org/2004/XPDL2.0alpha",
			document)
		{
			SetId(id);
			SetName(name);
		}

		//
		// get
		// #XPDL Child Element Name Order
		//
		protected virtual String[] ChildNameOrder
		{
			// The base class declares no order, so InsertChildOrdered on a plain XPDLElement
			// always appends. Subclasses override this with the sequence their children must
			// follow.
			get { return new String[] { }; }
		}

		//
		// InsertChildOrdered
		//
		protected XPDLElement InsertChildOrdered(XPDLElement newXpdlElement)
		{
			// A null element returns null and nothing is inserted.
			if (newXpdlElement == null)
				return null;

			// insertNow becomes true once the loop reaches the new element's own name. From then
			// on, the first later name that already exists as a child becomes the insertion point.
			// Example: with order {"A","B","C"}, inserting B while C is present puts B before C.
			// If there is no C, or if B is not in the order at all, B is appended.
			bool insertNow = false;
			for (int i = 0; i < ChildNameOrder.Length; i ++)
			{
				if (!insertNow)
				{
					if (ChildNameOrder[i].Equals(newXpdlElement.Name))
						insertNow = true;
					continue;
				}

				if (HasChildElement(ChildNameOrder[i]))
					return (XPDLElement)this.InsertBefore(newXpdlElement, GetChildElement(ChildNameOrder[i]));
			}

			return (XPDLElement)AppendChild(newXpdlElement);
		}

		//
		// #SetIdAndName
		//
		public void SetIdAndName(String id, String name)
		{
			SetId(id);
			SetName(name);
		}

		//
		// #SetIdAndName
		//
		protected void SetIdAndName(BPMNObject bpmnObject)
		{
			// The model object's external id becomes the XPDL Id, after SetId's NmToken encoding.
			SetId(bpmnObject.GetExternalId());
			SetName(bpmnObject);
		}

		//
		// #SetName
		//
		protected void SetName(BPMNObject bpmnObject)
		{
			// An unnamed process borrows the name of its pool, so the written Name comes from the
			// pool.
			if ((bpmnObject is BPMNProcess) && bpmnObject.IsUnnamed())
				bpmnObject = ((BPMNProcess)bpmnObject).Pool;
			SetName(bpmnObject.GetName());
		}

		protected void SetName(String name)
		{
			// A null or empty name removes any existing Name attribute instead of writing an empty
			// one.
			if (name==null || name.Length==0)
				RemoveAttribute("Name");
			else
			{
				SetAttribute("Name", name); 
			}
		}


		//
		// #SetId
		//
		protected void SetId(String id)
		{
			// The id is NmToken-encoded first. If that yields null or empty, any existing Id
			// attribute is left as it was, unlike SetName, which removes.
			id = XmlNameUtil.Instance.EncodeNmToken(id);
			if (id != null && id.Length > 0)
				SetAttribute("Id", id);
		}

		//
		// get
		// #Id
		//
		public String Id
		{
			get
			{
				// Returns null when the attribute is absent, so callers can tell that apart from
				// an empty value. The overridden GetAttribute below reports both cases as
				// String.Empty.
				if (HasAttribute("Id"))
					return GetAttribute("Id");
				else
					return null;
			}
		}
		//
		// get
		// #NameAttr
		//
		public String NameAttr
		{
			get
			{
				if (HasAttribute("Name"))
					return GetAttribute("Name");
				else
					return null;
			}
		}

		//
		// get, set
		// #Implementation ID
		//
		public String ImplementationId
		{
			get
			{
				XPDLExtendedAttribute implIdNode = GetImplementationIdNode();

				// Without a pm.implementationId entry, the element's own Id serves as its
				// implementation id. The getter therefore returns null only when Id is also
				// missing.
				if (implIdNode != null)
					return implIdNode.GetAttribute("Value");
				else
				{
					// else, just return the ID....
					return Id;
				}
			}
			set
			{
				XPDLExtendedAttribute implIdNode = GetImplementationIdNode();

				// A null or empty value removes the existing entry from its parent, and does
				// nothing if there is none.
				if (value == null || value == String.Empty)
				{
					if (implIdNode != null)
						implIdNode.ParentNode.RemoveChild(implIdNode);
				}
				else
				{
					// When no entry exists, ExtendedAttributes is found or created in its ordered
					// position, and a new pm.implementationId entry is appended to it.
					if (implIdNode == null)
						MakeOrGetExtendedAttributes().AppendChild(new XPDLExtendedAttribute("pm.implementationId", value, XpdlDocument));
					else
					{
						// An existing entry is cleared of every attribute and given only Name and
						// Value again, so any other attributes it carried are dropped.
						implIdNode.RemoveAllAttributes();
						implIdNode.SetAttribute("Name", "pm.implementationId");
						implIdNode.SetAttribute("Value", value);
					}

				}

			}
		}

		//
		// get
		// #HasImplementationId
		//
		public Boolean HasImplementationId
		{
			get{ return GetImplementationIdNode() != null; }
		}

		//
		// #GetImplementationIdNode
		//
		private XPDLExtendedAttribute GetImplementationIdNode()
		{
			// The descendant axis returns the first match anywhere below this element in document
			// order, not only one under its own ExtendedAttributes child.
			String xpathImplId = "descendant::" + XmlNameUtil.Instance.Name("ExtendedAttribute", "xpdl") + "[@Name='pm.implementationId']";
			return (XPDLExtendedAttribute)SelectSingleNode( xpathImplId, XpdlDocument.XpdlNamespaceManager);
		}

		//
		// #MakeOrGetExtendedAttributes
		//
		protected XPDLExtendedAttributes MakeOrGetExtendedAttributes()
		{
			// Reuses the existing ExtendedAttributes child. Otherwise it creates one with loading
			// false and places it by ChildNameOrder.
			if (HasChildElement("ExtendedAttributes"))
				return (XPDLExtendedAttributes)GetChildElement("ExtendedAttributes");
			else
				return (XPDLExtendedAttributes)InsertChildOrdered(new XPDLExtendedAttributes(XpdlDocument, false));
		}


		//
		// #HasExtendedAttribute
		//
		public Boolean HasExtendedAttribute(String name)
		{
			if (HasChildElement("ExtendedAttributes"))
				return ((XPDLExtendedAttributes)GetChildElement("ExtendedAttributes")).HasChildExtendedAttribute(name);
			else
				return false;
		}

		//
		// SetInnerText
		//
		public void SetInnerText(String innerText)
		{
			// Null or empty text sets IsEmpty, which on an XmlElement removes all child nodes so
			// the element is written as an empty tag.
			if (innerText == null || innerText.Length == 0)
				IsEmpty=true;
			else
				InnerText = innerText;
		}

		//
		// #HasChildElement
		//
		public Boolean HasChildElement(String xpdlChildElementName)
		{
			return GetChildElement(xpdlChildElementName) != null;
		}

		//
		// #GetChildElement
		//
		public XPDLElement GetChildElement(String xpdlChildElementName)
		{
			// Only direct children are searched, and SelectSingleElement returns a match only if
			// it is an XPDLElement, so the first such child in document order wins.
			return SelectSingleElement("child::" + XmlNameUtil.Instance.Name(xpdlChildElementName, "xpdl"));
		}

		//
		// #GetChildElements
		//
		public XmlNodeList GetChildElements(String xpdlChildElementName)
		{
			return SelectNodes("child::" + XmlNameUtil.Instance.Name(xpdlChildElementName, "xpdl"), XpdlDocument.XpdlNamespaceManager);
		}

		//
		// #RemoveChildElement
		//
		public XPDLElement RemoveChildElement(String xpdlChildElementName)
		{
			XPDLElement child = GetChildElement(xpdlChildElementName);
			if (child != null)
				RemoveChild(child);
			return child;
		}

		//
		// #RemoveChildElementById
		//
		public XPDLElement RemoveChildElementById(String xpdlChildElementName, String id)
		{
			XPDLElement child = GetChildElementById(xpdlChildElementName, id);
			if (child != null)
				RemoveChild(child);
			return child;
		}

		//
		// #RemoveChildElementsByName
		//
		public void RemoveChildElementsByName(String xpdlChildElementName)
		{
			// The matches are copied into a List first, so removing nodes does not alter the
			// collection being enumerated.
			foreach(XmlNode child in ToNodeList(GetChildElements(xpdlChildElementName)))
				RemoveChild(child);

		}

		//
		// #ToNodeList
		//
		private static List<XmlNode> ToNodeList(XmlNodeList nodes)
		{
			List<XmlNode> result = new List<XmlNode>();
			foreach(XmlNode node in nodes)
				result.Add(node);
			return result;
		}

		//
		// #RemoveChildNodes
		//
		public void RemoveChildNodes(String xPath)
		{
			// xPath is evaluated as given, relative to this element and with the document's
			// namespace manager, so it must carry the xpdl prefix itself.
			foreach(XmlNode child in ToNodeList(SelectNodes(xPath,XpdlDocument.XpdlNamespaceManager)))
				RemoveChild(child);
		}

		//
		// #HasChildElementWithId
		//
		public Boolean HasChildElementWithId(String xpdlChildElementName, String id)
		{
			return GetChildElementById(xpdlChildElementName, id) != null;
		}

		//
		// #GetChildElementById
		//
		public XPDLElement GetChildElementById(String xpdlChildElementName, String id)
		{
			// The id is placed inside single quotes in the predicate, and only the first direct
			// child whose Id equals it exactly is returned.
			return SelectSingleElement
				("child::" + 
				XmlNameUtil.Instance.Name(xpdlChildElementName, "xpdl") + "[@Id='" + id + "']");
		}

		//
		// #GetDescendantElementById
		//
		public XPDLElement GetDescendantElementById(String xpdlDescendantElementName, String id)
		{
			// Same lookup as by id but on the descendant axis, so the match can sit at any depth
			// below this element.
			return SelectSingleElement
				("descendant::" + 
				XmlNameUtil.Instance.Name(xpdlDescendantElementName, "xpdl") + "[@Id='" + id + "']");
		}

		//
		// #GetChildElementByName
		//
		public XPDLElement GetChildElementByName(String xpdlChildElementName, String name)
		{
			return SelectSingleElement
				("child::" + 
				XmlNameUtil.Instance.Name(xpdlChildElementName, "xpdl") + "[@Name=" + XPDL.Core.XPDLElement.XPathLiteral(name) + "]");
		}

		//
		// #GetChildElementsInnerText
		//
		public String GetChildElementsInnerText(String xpdlChildElementName)
		{
			if (HasChildElement(xpdlChildElementName))
				return GetChildElement(xpdlChildElementName).InnerText;
			else
				return null;
		}

		//
		// #SetChildElementsInnerText
		//
		public void SetChildElementsInnerText(String xpdlChildElementName, String innerText)
		{
			// A missing child is created through AppendChild, not InsertChildOrdered, so it lands
			// after all existing children regardless of ChildNameOrder.
			if (!HasChildElement(xpdlChildElementName))
				AppendChild(new XPDLElement(xpdlChildElementName, XpdlDocument, false), innerText);
			else 
				GetChildElement(xpdlChildElementName).InnerText = innerText;
		}

		//
		// SelectSingleElement
		//
		public XPDLElement SelectSingleElement(String xPath)
		{
			XmlNode node = SelectSingleNode(xPath, XpdlDocument.XpdlNamespaceManager);
			// A result that is not an XPDLElement, such as a plain XmlElement or no node at all,
			// yields null.
			if (node is XPDLElement) return (XPDLElement)node;
			return null;
		}

		//
		// #MakeOrGet
		//
		protected XPDLElement MakeOrGet(String xpdlElementName)
		{
			// An existing child is reused. A new one comes from CreateElement with loading false
			// and is placed by ChildNameOrder.
			if (HasChildElement(xpdlElementName))
				return GetChildElement(xpdlElementName);
			else
				return InsertChildOrdered(CreateElement(xpdlElementName, XpdlDocument, false));
		}

		//
		// #GetImplementationElements
		//
		public void GetImplementationElements(String externalId, out List<XPDLActivity> implementationActivities, out List<XPDLTransition> implementationTransitions)
		{
			// The trailing /../.. climbs from each matching ExtendedAttribute through
			// ExtendedAttributes to the element that owns the implementation id.
			string xpathImpl = "descendant::" + XmlNameUtil.Instance.Name("ExtendedAttribute", "xpdl") + 
								"[@Name='pm.implementationId' and @Value='" + 
								externalId + "']/../..";

			implementationActivities = new List<XPDLActivity>();
			implementationTransitions = new List<XPDLTransition>();

			// Each owner is sorted by type, and nodes that are neither activities nor transitions
			// are ignored.
			foreach(XmlNode node in this.SelectNodes(xpathImpl, XpdlDocument.XpdlNamespaceManager))
			{
				if (node is XPDLActivity)
					implementationActivities.Add((XPDLActivity)node);
				else if (node is XPDLTransition)
					implementationTransitions.Add((XPDLTransition)node);
			}

			// With no activities, the transitions are returned as collected, in document order.
			if (implementationActivities.Count == 0)
				return;

			List<XPDLActivity> sortedImplementationTransitions = new List<XPDLActivity>();
			XPDLActivity implementationActivity = null;

			foreach(XPDLActivity node in implementationActivities)
			{
				// The anchor is the activity whose own Id equals externalId. Without one, both
				// lists are emptied, even if transitions were found.
				if (node.Id == externalId)
				{
					implementationActivity = node;
					break;
				}
			}


			if (implementationActivity == null)
			{
				implementationActivities.Clear();
				implementationTransitions.Clear();
				return;
			}

			sortedImplementationTransitions.Add(implementationActivity);

			// get the next
			XPDLActivity unknownActivity = implementationActivity.GetNextActivity();
			// Walks forward from the anchor while the next activity also belongs to the collected
			// set. The Contains check on the sorted list stops the walk on a cycle. Example:
			// anchor A with A→B→C all in the set gives A, B, C.
			while (unknownActivity != null && implementationActivities.Contains(unknownActivity) && !sortedImplementationTransitions.Contains(unknownActivity))
			{
				sortedImplementationTransitions.Add(unknownActivity);
				unknownActivity = unknownActivity.GetNextActivity();
			}

			// get the parent(s)
			unknownActivity = implementationActivity.GetPrevActivity();
			while (unknownActivity != null && implementationActivities.Contains(unknownActivity) && !sortedImplementationTransitions.Contains(unknownActivity))
			{
				sortedImplementationTransitions.Insert(0, unknownActivity);
				unknownActivity = unknownActivity.GetPrevActivity();
			}

			// Only activities reachable from the anchor along this chain remain; others collected
			// above are dropped. Transitions keep their document order.
			implementationActivities = sortedImplementationTransitions;
		}
		//
		// #GetImplementationTransition
		//
		public XPDLTransition GetImplementationTransition(BPMNSequenceFlow bpmnSequenceFlow)
		{
			String xpathImpl = "descendant::" + XmlNameUtil.Instance.Name("ExtendedAttribute", "xpdl") + 
								"[@Name='pm.implementationId' and @Value='" + 
								bpmnSequenceFlow.GetExternalId() + "']/../..";

			// Returns the first transition in document order whose pm.implementationId equals the
			// flow's external id, or null if none matches.
			foreach(XmlNode node in this.SelectNodes(xpathImpl, XpdlDocument.XpdlNamespaceManager))
				if (node is XPDLTransition)
					return ((XPDLTransition)node);

			return null;
		}


		//
		// #SetBoolAttribute
		//
		public void SetBoolAttribute(String attributeName, Boolean boolValue)
		{
			// Writes lowercase "true" or "false".
			SetAttribute(attributeName, boolValue?"true":"false");
		}

		//
		// #GetBoolAttribute
		//
		public Boolean GetBoolAttribute(String attributeName)
		{
			// A missing attribute reads as an empty string and gives false. "TRUE" and "1" give
			// true, while "yes" or "0" give false.
			return "true".Equals(GetAttribute(attributeName).ToLower()) || "1".Equals(GetAttribute(attributeName));
		}

		//
		// #SetOrRemoveAttribute
		//
		public void SetOrRemoveAttribute(String attributeName, String attributeValue)
		{
			// A null or empty value removes the attribute if present, instead of writing an empty
			// value.
			if (attributeValue != null && attributeValue!=String.Empty)
				SetAttribute(attributeName, attributeValue);
			else if (HasAttribute(attributeName))
				RemoveAttribute(attributeName);
		}

		//
		// #GetAttribute
		//
		public override String GetAttribute(String attributeName)
		{
			// An absent attribute yields String.Empty rather than null, which GetBoolAttribute
			// relies on when it calls ToLower.
			if (HasAttribute(attributeName))
				return base.GetAttribute(attributeName);
			else
				return String.Empty;
		}

				//
		// #GetAttribute
		//
		public override String GetAttribute(String localName, String namespaceURI)
		{
			if (HasAttribute(localName, namespaceURI))
				return base.GetAttribute(localName, namespaceURI);
			else
				return String.Empty;
		}

		public static XPDLElement CreateElement(String localName, XPDLDocument xpdlDocument)
		{
			// This overload treats the element as being loaded.
			return CreateElement(localName, xpdlDocument, true);
		}

		public static XPDLElement CreateElement(String localName, XPDLDocument xpdlDocument, Boolean loading)
		{
			// Names are compared exactly and case-sensitively. Each known XPDL name maps to its
			// wrapper subclass, and the loading flag is passed through unchanged.
			if (localName.Equals("Activities"))
				return new XPDLActivities(xpdlDocument, loading);
			else if (localName.Equals("Activity"))
				return new XPDLActivity(xpdlDocument, loading);
			else if (localName.Equals("ActivitySet"))
				return new XPDLActivitySet(xpdlDocument, loading);
			else if (localName.Equals("ActivitySets"))
				return new XPDLActivitySets(xpdlDocument, loading);
			else if (localName.Equals("Association"))
				return new XPDLAssociation(xpdlDocument, loading);
			else if (localName.Equals("Associations"))
				return new XPDLAssociations(xpdlDocument, loading);
			else if (localName.Equals("Artifact"))
				return new XPDLArtifact(xpdlDocument, loading);
			else if (localName.Equals("Artifacts"))
				return new XPDLArtifacts(xpdlDocument, loading);
			else if (localName.Equals("BasicType"))
				return new XPDLBasicType(xpdlDocument, loading);
			else if (localName.Equals("BlockActivity"))
				return new XPDLBlockActivity(xpdlDocument, loading);
			else if (localName.Equals("Category"))
				return new XPDLCategory(xpdlDocument, loading);
			else if (localName.Equals("Categories"))
				return new XPDLCategories(xpdlDocument, loading);
			else if (localName.Equals("Condition"))
				return new XPDLCondition(xpdlDocument, loading);
			else if (localName.Equals("ConnectorGraphicsInfo"))
				return new XPDLConnectorGraphicsInfo(xpdlDocument, loading);
			else if (localName.Equals("ConnectorGraphicsInfos"))
				return new XPDLConnectorGraphicsInfos(xpdlDocument, loading);
			else if (localName.Equals("Coordinates"))
				return new XPDLCoordinates(xpdlDocument, loading);
			else if (localName.Equals("DataField"))
				return new XPDLDataField(xpdlDocument, loading);
			else if (localName.Equals("DataFields"))
				return new XPDLDataFields(xpdlDocument, loading);
			else if (localName.Equals("DataObject"))
				return new XPDLDataObject(xpdlDocument, loading);
			else if (localName.Equals("DataType"))
				return new XPDLDataType(xpdlDocument, loading);
			else if (localName.Equals("EndEvent"))
				return new XPDLEndEvent(xpdlDocument, loading);
			else if (localName.Equals("Event"))
				return new XPDLEvent(xpdlDocument, loading);
			else if (localName.Equals("ExtendedAttribute"))
				return new XPDLExtendedAttribute(xpdlDocument, loading);
			else if (localName.Equals("ExtendedAttributes"))
				return new XPDLExtendedAttributes(xpdlDocument, loading);
			else if (localName.Equals("Implementation"))
				return new XPDLImplementation(xpdlDocument, loading);
			else if (localName.Equals("IntermediateEvent"))
				return new XPDLIntermediateEvent(xpdlDocument, loading);
			else if (localName.Equals("Join"))
				return new XPDLJoin(xpdlDocument, loading);
			else if (localName.Equals("Lane"))
				return new XPDLLane(xpdlDocument, loading);
			else if (localName.Equals("Lanes"))
				return new XPDLLanes(xpdlDocument, loading);
			else if (localName.Equals("Loop"))
				return new XPDLLoop(xpdlDocument, loading);
			else if (localName.Equals("LoopStandard"))
				return new XPDLLoopStandard(xpdlDocument, loading);
			else if (localName.Equals("LoopMultiInstance"))
				return new XPDLLoopMultiInstance(xpdlDocument, loading);
			else if (localName.Equals("Message"))
				return new XPDLMessage(xpdlDocument, loading);
			else if (localName.Equals("MessageFlow"))
				return new XPDLMessageFlow(xpdlDocument, loading);
			else if (localName.Equals("MessageFlows"))
				return new XPDLMessageFlows(xpdlDocument, loading);
			else if (localName.Equals("MessageIn"))
				return new XPDLMessageIn(xpdlDocument, loading);
			else if (localName.Equals("MessageOut"))
				return new XPDLMessageOut(xpdlDocument, loading);
			else if (localName.Equals("NodeGraphicsInfo"))
				return new XPDLNodeGraphicsInfo(xpdlDocument, loading);
			else if (localName.Equals("NodeGraphicsInfos"))
				return new XPDLNodeGraphicsInfos(xpdlDocument, loading);
			else if (localName.Equals("Object"))
				return new XPDLObject(xpdlDocument, loading);
			else if (localName.Equals("Package"))
				return new XPDLPackage(xpdlDocument, loading);
			else if (localName.Equals("PackageHeader"))
				return new XPDLPackageHeader(xpdlDocument, loading);
			else if (localName.Equals("Participant"))
				return new XPDLParticipant(xpdlDocument, loading);
			else if (localName.Equals("Participants"))
				return new XPDLParticipants(xpdlDocument, loading);
			else if (localName.Equals("ParticipantType"))
				return new XPDLParticipantType(xpdlDocument, loading);
			else if (localName.Equals("Performers"))
				return new XPDLPerformers(xpdlDocument, loading);
			else if (localName.Equals("Pool"))
				return new XPDLPool(xpdlDocument, loading);
			else if (localName.Equals("Pools"))
				return new XPDLPools(xpdlDocument, loading);
			else if (localName.Equals("ProcessHeader"))
				return new XPDLProcessHeader(xpdlDocument, loading);
			else if (localName.Equals("RedefinableHeader"))
				return new XPDLRedefinableHeader(xpdlDocument, loading);
			else if (localName.Equals("Reference"))
				return new XPDLReference(xpdlDocument, loading);
			else if (localName.Equals("ResultCompensation"))
				return new XPDLResultCompensation(xpdlDocument, loading);
			else if (localName.Equals("ResultError"))
				return new XPDLResultError(xpdlDocument, loading);
			else if (localName.Equals("ResultMultiple"))
				return new XPDLResultMultiple(xpdlDocument, loading);
			else if (localName.Equals("Route"))
				return new XPDLRoute(xpdlDocument, loading);
			else if (localName.Equals("Split"))
				return new XPDLSplit(xpdlDocument, loading);
			else if (localName.Equals("StartEvent"))
				return new XPDLStartEvent(xpdlDocument, loading);
			else if (localName.Equals("SubFlow"))
				return new XPDLSubFlow(xpdlDocument, loading);
			else if (localName.Equals("Task"))
				return new XPDLTask(xpdlDocument, loading);
			else if (localName.Equals("TaskManual"))
				return new XPDLTaskManual(xpdlDocument, loading);
			else if (localName.Equals("TaskReceive"))
				return new XPDLTaskReceive(xpdlDocument, loading);
			else if (localName.Equals("TaskReference"))
				return new XPDLTaskReference(xpdlDocument, loading);
			else if (localName.Equals("TaskSend"))
				return new XPDLTaskSend(xpdlDocument, loading);
			else if (localName.Equals("TaskService"))
				return new XPDLTaskService(xpdlDocument, loading);
			else if (localName.Equals("TaskScript"))
				return new XPDLTaskScript(xpdlDocument, loading);
			else if (localName.Equals("TaskUser"))
				return new XPDLTaskUser(xpdlDocument, loading);
			else if (localName.Equals("Transaction"))
				return new XPDLTransaction(xpdlDocument, loading);
			else if (localName.Equals("Transition"))
				return new XPDLTransition(xpdlDocument, loading);
			else if (localName.Equals("TransitionRef"))
				return new XPDLTransitionRef(xpdlDocument, loading);
			else if (localName.Equals("TransitionRefs"))
				return new XPDLTransitionRefs(xpdlDocument, loading);
			else if (localName.Equals("TransitionRestriction"))
				return new XPDLTransitionRestriction(xpdlDocument, loading);
			else if (localName.Equals("TransitionRestrictions"))
				return new XPDLTransitionRestrictions(xpdlDocument, loading);
			else if (localName.Equals("Transitions"))
				return new XPDLTransitions(xpdlDocument, loading);
			else if (localName.Equals("TriggerIntermediateMultiple"))
				return new XPDLTriggerIntermediateMultiple(xpdlDocument, loading);
			else if (localName.Equals("TriggerMultiple"))
				return new XPDLTriggerMultiple(xpdlDocument, loading);
			else if (localName.Equals("TriggerResultLink"))
				return new XPDLTriggerResultLink(xpdlDocument, loading);
			else if (localName.Equals("TriggerResultMessage"))
				return new XPDLTriggerResultMessage(xpdlDocument, loading);
			else if (localName.Equals("TriggerRule"))
				return new XPDLTriggerRule(xpdlDocument, loading);
			else if (localName.Equals("TriggerTimer"))
				return new XPDLTriggerTimer(xpdlDocument, loading);
			else if (localName.Equals("WorkflowProcess"))
				return new XPDLWorkflowProcess(xpdlDocument, loading);
			else if (localName.Equals("WorkflowProcesses"))
				return new XPDLWorkflowProcesses(xpdlDocument, loading);

			// Any other name, including a known one in a different case, becomes a plain
			// XPDLElement with the empty default ChildNameOrder.
			return new XPDLElement(localName, xpdlDocument, loading);
		}

	}
}
