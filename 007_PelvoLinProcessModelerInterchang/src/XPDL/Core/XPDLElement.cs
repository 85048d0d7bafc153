/*
 * Base wrapper for XPDL elements, written with no prefix, providing Id and Name attributes, child
 * lookup and removal, ordered insertion, and conversion of BPMN object data into XPDL children.
 * Subclasses override ChildNameOrder, which InsertChildOrdered and MakeOrGet use to place a new
 * child before any later-ordered sibling. Implementation ids are stored in an ExtendedAttribute
 * named pm.implementationId. GetImplementationElements finds the activities and transitions
 * carrying a given id and arranges the activities into a next/previous chain. The static
 * CreateElement factory maps local names to subclasses and otherwise returns a plain XPDLElement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
	public class XPDLElement : XmlElementWrapper
	{
		public XPDLElement(string xpdlElementName, XPDLDocument document, bool isLoading) : 
				base(string.Empty, xpdlElementName, "http://www.wfmc.org/2002/XPDL1.0", document)
		{
		}
	
		/// <summary>
		/// SetId encodes the id, and a null or empty id or name leaves that attribute off.
		/// </summary>
		public XPDLElement(string id, string name, string xpdlElementName, XPDLDocument document) : 
				base(string.Empty, xpdlElementName, "http://www.wfmc.org/2002/XPDL1.0", document)
		{
			this.SetId(id);
			this.SetName(name);
		}
	
        protected virtual string[] ChildNameOrder
        {
			// The empty default order means InsertChildOrdered simply appends for classes that do
			// not override it.
			get { return new string[]{}; }
        }

		/// <summary>
		/// Walks ChildNameOrder until the new element's name appears, then inserts before the first
		/// existing child whose name comes later in the order. If the name is not listed, or no
		/// later sibling exists, the element is appended. Example: with order {XPDLVersion, Vendor,
		/// Created, Description} and existing XPDLVersion and Description children, inserting
		/// Vendor skips the missing Created and lands before Description. A null element yields
		/// null without any change.
		/// </summary>
		protected XPDLElement InsertChildOrdered(XPDLElement newXpdlElement)
		{
			if (newXpdlElement == null)
			{
				return null;
			}
	
			bool foundNewXpdlElement = false;
			for (int i = 0; i < ChildNameOrder.Length; i++)
			{
				// Name is the qualified name, which equals the local name here because these
				// elements are built with an empty prefix.
				if (!foundNewXpdlElement && ChildNameOrder[i].Equals(newXpdlElement.Name))
				{
					foundNewXpdlElement = true;
				}
				else if (foundNewXpdlElement && HasChildElement(ChildNameOrder[i]))
				{
					return (XPDLElement)InsertBefore(newXpdlElement, GetChildElement(ChildNameOrder[i]));
				}
			}
	
			return (XPDLElement)AppendChild(newXpdlElement);
		}
	
		public void SetIdAndName(string id, string name)
		{
			SetId(id);
			SetName(name);
		}
	
		protected void SetIdAndName(BPMNObject bpmnObject)
		{
			// The Id comes from the BPMN object's external id and passes through the same encoding
			// as SetId.
			SetId(bpmnObject.GetExternalId());
			SetName(bpmnObject);
		}
	
		protected void SetName(BPMNObject bpmnObject)
		{
			string name;
			// With Carnot support on, an unnamed object gets a generated name from
			// XpdlDocument.MakeUniqueName based on its LocalizedName. Otherwise GetName is used,
			// and an empty result writes no Name attribute.
			if (XpdlDocument.CarnotSupport && bpmnObject.IsUnnamed())
			{
				name = XpdlDocument.MakeUniqueName(bpmnObject.LocalizedName);
			}
			else
			{
				name = bpmnObject.GetName();
			}
			SetName(name);
		}
	
		protected void SetName(string name)
		{
			if (name != null && name.Length > 0)
			{
				SetAttribute("Name", name);
			}
		}

		protected void SetId(string id)
		{
			id = XmlNameUtil.Instance.EncodeNmToken(id);
			if (id != null && id.Length > 0)
			{
				SetAttribute("Id", id);
			}
		}

		public string Id
		{
			get 
			{
				if (HasAttribute("Id"))
				{
					return GetAttribute("Id");
				}
				return null;
			}
		}

		public string NameAttr
		{
			get
			{
				if (HasAttribute("Name"))
				{
					return GetAttribute("Name");
				}
				return null;
			}
		}

		public string ImplementationId
		{
			get
			{
				XPDLExtendedAttribute xpdlExtendedAttribute = GetImplementationIdNode();
				if (xpdlExtendedAttribute != null)
				{
					return xpdlExtendedAttribute.GetAttribute("Value");
				}
				// Falls back to the element's own Id, which may be null, when no
				// pm.implementationId extended attribute exists.
				return Id;
			}
			set
			{
				XPDLExtendedAttribute xpdlExtendedAttribute = GetImplementationIdNode();
				// A null or empty value removes the extended attribute. Otherwise one is created
				// under ExtendedAttributes, which is itself made in ordered position if missing.
				// An existing one is instead cleared of all attributes and rewritten with just
				// Name and Value.
				if (value == null || value == string.Empty)
				{
					if (xpdlExtendedAttribute != null)
					{
						xpdlExtendedAttribute.ParentNode.RemoveChild(xpdlExtendedAttribute);
					}
				}
				else
				{
					if (xpdlExtendedAttribute == null)
					{
						MakeOrGetExtendedAttributes().AppendChild(new XPDLExtendedAttribute("pm.implementationId", value, XpdlDocument));
					}
					else
					{
						xpdlExtendedAttribute.RemoveAllAttributes();
						xpdlExtendedAttribute.SetAttribute("Name", "pm.implementationId");
						xpdlExtendedAttribute.SetAttribute("Value", value);
					}
				}
			}
		}

		public bool HasImplementationId
		{ get { return GetImplementationIdNode() != null; } }

		private XPDLExtendedAttribute GetImplementationIdNode()
		{
			// The descendant axis means an ancestor also finds a pm.implementationId set on a
			// nested element, taking the first one in document order.
			string xPath = "descendant::" + XmlNameUtil.Instance.Name("ExtendedAttribute", "xpdl") + "[@Name='pm.implementationId']";
			return (XPDLExtendedAttribute)SelectSingleNode(xPath, XpdlDocument.XpdlNamespaceManager);
		}

		protected void SetDescription(BPMNElement bpmnElement)
		{
			// Builds the description in steps. An RTF value is dropped when Carnot support is on;
			// otherwise only its trailing NUL characters are trimmed. A related-document value is
			// dropped. The text of each associated text annotation is then appended with a CRLF
			// separator. Example: "Check order" plus annotations "A" and "" gives "Check
			// order\r\nA".
			string description = bpmnElement.GetAttributeByName("Documentation").GetStringAttributeValue();
			if (BPMNObject.IsRTFValue(description))
			{
				if (XpdlDocument.CarnotSupport)
				{
					description = string.Empty;
				}
				else
				{
					description = description.TrimEnd(Convert.ToChar(0));
				}
			}
			else if (BPMNObject.IsRelatedDocument(description))
			{
				description = string.Empty;
			}
	
			ArrayList textAnnotations = new ArrayList();
			// A text annotation may sit at either end of an association. The source is checked
			// first, so an association between two annotations adds only its source, and an
			// annotation reached through two associations is added twice.
			foreach (BPMNAssociation bpmnAssociation in bpmnElement.GetAllAssociations())
			{
				if (bpmnAssociation.GetSource() is BPMNTextAnnotation)
				{
					textAnnotations.Add(bpmnAssociation.GetSource());
				}
				else if (bpmnAssociation.GetTarget() is BPMNTextAnnotation)
				{
					textAnnotations.Add(bpmnAssociation.GetTarget());
				}
			}
			foreach (BPMNTextAnnotation bpmnTextAnnotation in textAnnotations)
			{
				string text = bpmnTextAnnotation.GetAttributeByName("Text").GetStringAttributeValue();
				if (text.Length > 0)
				{
					if (description.Length > 0)
					{
						description += "\r\n";
					}
					description += text;
				}
			}	
			
			// An empty result removes the Description child instead of leaving an empty element.
			if (description.Length == 0)
			{
				RemoveChildElement("Description");
			}
			else
			{
				MakeOrGet("Description").SetInnerText(description);
			}
		}
	
		protected void SetDocumentation(BPMNElement bpmnElement)
		{
			string documentation = string.Empty;
			// Hyperlink URIs are joined with "; ". For example, links a and b give "a; b", and no
			// links removes the Documentation child.
			foreach (Hyperlink hyperlink in bpmnElement.GetHyperlinksCollection())
			{
				if (documentation.Length > 0)
				{
					documentation += "; ";
				}
				documentation += hyperlink.URI;	
			}
			
			if (documentation.Length == 0)
			{
				RemoveChildElement("Documentation");
			}
			else
			{
				MakeOrGet("Documentation").SetInnerText(documentation);
			}
		}

		protected XPDLExtendedAttributes MakeOrGetExtendedAttributes()
		{
			if (HasChildElement("ExtendedAttributes"))
			{
				return (XPDLExtendedAttributes)GetChildElement("ExtendedAttributes");
			}
	
			// A new ExtendedAttributes container is inserted in ChildNameOrder position, not
			// appended.
			return (XPDLExtendedAttributes)InsertChildOrdered(new XPDLExtendedAttributes(XpdlDocument, false));
		}

		public bool HasExtendedAttribute(string name)
		{
			if (HasChildElement("ExtendedAttributes"))
			{
				XPDLExtendedAttributes xpdlExtendedAttributes = (XPDLExtendedAttributes)GetChildElement("ExtendedAttributes");
				return xpdlExtendedAttributes.HasChildExtendedAttribute(name);
			}
			return false;
		}

		public void SetInnerText(string innerText)
		{
			// A null or empty text sets IsEmpty, which removes all child nodes and makes the
			// element self-closing. Otherwise InnerText replaces the content with a single text
			// node.
			if (innerText == null || innerText.Length == 0)
			{
				IsEmpty = true;
			}
			else
			{
				InnerText = innerText;
			}
		}

		public bool HasChildElement(string xpdlChildElementName)
		{
			return (GetChildElement(xpdlChildElementName) != null);
		}

		public XPDLElement GetChildElement(string xpdlChildElementName)
		{
			return SelectSingleElement("child::" + XmlNameUtil.Instance.Name(xpdlChildElementName, "xpdl"));
		}

		public XmlNodeList GetChildElements(string xpdlChildElementName)
		{
			return SelectNodes("child::" + XmlNameUtil.Instance.Name(xpdlChildElementName, "xpdl"), XpdlDocument.XpdlNamespaceManager);
		}

		public XPDLElement RemoveChildElement(string xpdlChildElementName)
		{
			XPDLElement childXpdlElement = GetChildElement(xpdlChildElementName);
			if (childXpdlElement != null)
			{
				RemoveChild(childXpdlElement);
			}
			return childXpdlElement;
		}
	
		public XPDLElement RemoveChildElementById(string xpdlChildElementName, string id)
		{
			XPDLElement childXpdlElement = GetChildElementById(xpdlChildElementName, id);
			if (childXpdlElement != null)
			{
				RemoveChild(childXpdlElement);
			}
			return childXpdlElement;
		}
	
		public void RemoveChildElementsByName(string xpdlChildElementName)
		{
			// Removes every direct child with that local name in the xpdl namespace.
			XmlNodeList xpdlElements = GetChildElements(xpdlChildElementName);
			for (int i = 0; i < xpdlElements.Count; i++)
			{
				RemoveChild(xpdlElements[i]);
			}
		}
	
		public void RemoveChildNodes(string xPath)
		{
			// Each node selected by xPath must be a direct child, since XmlNode.RemoveChild throws
			// ArgumentException for a node that is not a child of this element.
			XmlNodeList xpdlElements = SelectNodes(xPath,
					XpdlDocument.XpdlNamespaceManager);
			for (int i = 0; i < xpdlElements.Count; i++)
			{
				RemoveChild(xpdlElements[i]);
			}
		}
	
		public bool HasChildElementWithId(string xpdlChildElementName, string id)
		{
			return (GetChildElementById(xpdlChildElementName, id) != null);
		}
	
		public XPDLElement GetChildElementById(string xpdlChildElementName, string id)
		{
			return SelectSingleElement("child::" + 
					XmlNameUtil.Instance.Name(xpdlChildElementName, "xpdl") +
					"[@Id='" + id + "']");
		}
	
		public XPDLElement GetChildElementByName(string xpdlChildElementName, string name)
		{
			// The name is quoted through XPathLiteral so that names containing quote characters
			// form a valid predicate.
			return SelectSingleElement("child::" + 
					XmlNameUtil.Instance.Name(xpdlChildElementName, "xpdl") +
					"[@Name=" + XPathLiteral(name) + "]");
		}

		/// <summary>
		/// XPath 1.0 string literals have no escape character, so the quoting is chosen by content.
		/// Single quotes are used when there is no apostrophe, double quotes when there is no
		/// double quote, and concat otherwise. Example: it's "x" becomes concat('it',"'",'s "x"').
		/// A null value gives '' because null concatenates as empty.
		/// </summary>
		internal static string XPathLiteral(string value)
		{
			if (value == null || value.IndexOf('\'') < 0)
			{
				return "'" + value + "'";
			}
			if (value.IndexOf('"') < 0)
			{
				return "\"" + value + "\"";
			}
			return "concat('" + value.Replace("'", "',\"'\",'") + "')";
		}
	
		public string GetChildElementsInnerText(string xpdlChildElementName)
		{
			// Returns null when the child is missing, which callers can tell apart from an empty
			// text.
			if (HasChildElement(xpdlChildElementName))
			{
				return GetChildElement(xpdlChildElementName).InnerText;
			}
			return null;
		}
	
		public void SetChildElementsInnerText(string xpdlChildElementName, string innerText)
		{
			if (!HasChildElement(xpdlChildElementName))
			{
				// A missing child is appended after all existing children rather than placed by
				// ChildNameOrder, unlike MakeOrGet.
				AppendChild(new XPDLElement(xpdlChildElementName, XpdlDocument, false), innerText);
			}
			else
			{
				GetChildElement(xpdlChildElementName).InnerText = innerText;
			}
		}
	
		public XPDLElement SelectSingleElement(string xPath)
		{
			XmlNode xmlNode = SelectSingleNode(xPath, XpdlDocument.XpdlNamespaceManager);
			return (xmlNode is XPDLElement) ? (XPDLElement)xmlNode : null;
		}
	
		protected XPDLElement MakeOrGet(string xpdlElementName)
		{
			if (HasChildElement(xpdlElementName))
			{
				return GetChildElement(xpdlElementName);
			}
	
			// New children come from the factory with loading false and are placed by
			// InsertChildOrdered.
			return InsertChildOrdered(CreateElement(xpdlElementName, XpdlDocument, false));
		}

		public void GetImplementationElements(string externalId, out List<XPDLActivity> implementationActivities, 
				out List<XPDLTransition> implementationTransitions)
		{
			// The /../.. step selects the grandparent of each matching ExtendedAttribute, which is
			// the element owning the ExtendedAttributes container. Only XPDLActivity and
			// XPDLTransition results are kept.
			string xPathImplementationElements = "descendant::" +
					XmlNameUtil.Instance.Name("ExtendedAttribute", "xpdl") +
					"[@Name='pm.implementationId' and @Value='" + externalId + "']/../..";
			implementationActivities = new List<XPDLActivity>();
			implementationTransitions = new List<XPDLTransition>();
			foreach (XmlNode implementationElement in SelectNodes(
					xPathImplementationElements, XpdlDocument.XpdlNamespaceManager))
			{
				if (implementationElement is XPDLActivity)
				{
					implementationActivities.Add((XPDLActivity)implementationElement);
				}
				else if (implementationElement is XPDLTransition)
				{
					implementationTransitions.Add((XPDLTransition)implementationElement);
				}
			}
	
			if (implementationActivities.Count == 0)
			{
				return;
			}

			// Trace Activities	
			List<XPDLActivity> sortedActivities = new List<XPDLActivity>();
			XPDLActivity act = null;
			foreach (XPDLActivity xpdlAct in implementationActivities)
			{
				if (xpdlAct.Id == externalId)
				{
					act = xpdlAct;
					break;
				}
			}
			// If no activity's own Id equals externalId, both lists are emptied, so transitions
			// are returned only when that anchor activity exists.
			if (act == null)
			{
				implementationActivities.Clear();
				implementationTransitions.Clear();
				return;
			}
			
			// Rebuilds the activity list as a chain around the anchor, walking GetNextActivity
			// forward and then GetPrevActivity backward while the neighbours belong to the found
			// set. Activities not linked into that chain are dropped. Example: found {A anchor, B,
			// C, D} with A→B→C and D unlinked gives [A, B, C]. The transition list keeps its
			// document order.
			sortedActivities.Add(act);
			XPDLActivity tmpAct = act.GetNextActivity();
			// The check against sortedActivities stops the walk when links loop back to an
			// activity already taken.
			while ((tmpAct != null) && implementationActivities.Contains(tmpAct) && !sortedActivities.Contains(tmpAct))
			{
				sortedActivities.Add(tmpAct);
				tmpAct = tmpAct.GetNextActivity();				
			}
			// The backward walk restarts from the anchor and prepends, so predecessors end up
			// before it in order.
			tmpAct = act.GetPrevActivity();
			while ((tmpAct != null) && implementationActivities.Contains(tmpAct) && !sortedActivities.Contains(tmpAct))
			{
				sortedActivities.Insert(0, tmpAct);
				tmpAct = tmpAct.GetPrevActivity();				
			}
			implementationActivities = sortedActivities;
		}

		public static XPDLElement CreateElement(string localName, XPDLDocument xpdlDocument)
		{
			// Defaults loading to true.
			return CreateElement(localName, xpdlDocument, true);
		}

		public static XPDLElement CreateElement(string localName, XPDLDocument xpdlDocument, bool loading)
		{
			// Matching is exact and case-sensitive, and any unlisted name yields a plain
			// XPDLElement.
			if (localName.Equals("Activities"))
			{
				return new XPDLActivities(xpdlDocument, loading);
			}
			else if (localName.Equals("Activity"))
			{
				return new XPDLActivity(xpdlDocument, loading);
			}
			else if (localName.Equals("ActivitySet"))
			{
				return new XPDLActivitySet(xpdlDocument, loading);
			}
			else if (localName.Equals("ActivitySets"))
			{
				return new XPDLActivitySets(xpdlDocument, loading);
			}
			else if (localName.Equals("Application"))
			{
				return new XPDLApplication(xpdlDocument, loading);
			}
			else if (localName.Equals("Applications"))
			{
				return new XPDLApplications(xpdlDocument, loading);
			}
			else if (localName.Equals("BasicType"))
			{
				return new XPDLBasicType(xpdlDocument, loading);
			}
			else if (localName.Equals("BlockActivity"))
			{
				return new XPDLBlockActivity(xpdlDocument, loading);
			}
			else if (localName.Equals("Condition"))
			{
				return new XPDLCondition(xpdlDocument, loading);
			}
			else if (localName.Equals("DataField"))
			{
				return new XPDLDataField(xpdlDocument, loading);
			}
			else if (localName.Equals("DataFields"))
			{
				return new XPDLDataFields(xpdlDocument, loading);
			}
			else if (localName.Equals("DataType"))
			{
				return new XPDLDataType(xpdlDocument, loading);
			}
			else if (localName.Equals("Deadline"))
			{
				return new XPDLDeadline(xpdlDocument, loading);
			}
			else if (localName.Equals("ExtendedAttribute"))
			{
				return new XPDLExtendedAttribute(xpdlDocument, loading);
			}
			else if (localName.Equals("ExtendedAttributes"))
			{
				return new XPDLExtendedAttributes(xpdlDocument, loading);
			}
			else if (localName.Equals("Implementation"))
			{
				return new XPDLImplementation(xpdlDocument, loading);
			}
			else if (localName.Equals("Join"))
			{
				return new XPDLJoin(xpdlDocument, loading);
			}
			else if (localName.Equals("Package"))
			{
				return new XPDLPackage(xpdlDocument, loading);
			}
			else if (localName.Equals("PackageHeader"))
			{
				return new XPDLPackageHeader(xpdlDocument, loading);
			}
			else if (localName.Equals("Participant"))
			{
				return new XPDLParticipant(xpdlDocument, loading);
			}
			else if (localName.Equals("Participants"))
			{
				return new XPDLParticipants(xpdlDocument, loading);
			}
			else if (localName.Equals("ParticipantType"))
			{
				return new XPDLParticipantType(xpdlDocument, loading);
			}
			else if (localName.Equals("ProcessHeader"))
			{
				return new XPDLProcessHeader(xpdlDocument, loading);
			}
			else if (localName.Equals("RedefinableHeader"))
			{
				return new XPDLRedefinableHeader(xpdlDocument, loading);
			}
			else if (localName.Equals("Split"))
			{
				return new XPDLSplit(xpdlDocument, loading);
			}
			else if (localName.Equals("SubFlow"))
			{
				return new XPDLSubFlow(xpdlDocument, loading);
			}
			else if (localName.Equals("Tool"))
			{
				return new XPDLTool(xpdlDocument, loading);
			}
			else if (localName.Equals("Transition"))
			{
				return new XPDLTransition(xpdlDocument, loading);
			}
			else if (localName.Equals("TransitionRef"))
			{
				return new XPDLTransitionRef(xpdlDocument, loading);
			}
			else if (localName.Equals("TransitionRefs"))
			{
				return new XPDLTransitionRefs(xpdlDocument, loading);
			}
			else if (localName.Equals("TransitionRestriction"))
			{
				return new XPDLTransitionRestriction(xpdlDocument, loading);
			}
			else if (localName.Equals("TransitionRestrictions"))
			{
				return new XPDLTransitionRestrictions(xpdlDocument, loading);
			}
			else if (localName.Equals("Transitions"))
			{
				return new XPDLTransitions(xpdlDocument, loading);
			}
			else if (localName.Equals("WorkflowProcess"))
			{
				return new XPDLWorkflowProcess(xpdlDocument, loading);
			}
			else if (localName.Equals("WorkflowProcesses"))
			{
				return new XPDLWorkflowProcesses(xpdlDocument, loading);
			}
			else
			{
				return new XPDLElement(localName, xpdlDocument, loading);	
			}
		}
	}
}
