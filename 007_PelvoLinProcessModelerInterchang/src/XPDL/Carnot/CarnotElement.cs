/*
 * Wraps XML elements under the "carnot" prefix, giving each one Id and Name attributes and a
 * numeric Oid taken from the owning XPDLDocument. It also offers XPath lookups of direct children
 * by local name, Id, Oid or Name. Every lookup resolves the prefix through the document's
 * XpdlNamespaceManager and returns only nodes that are CarnotElement instances; any other match
 * becomes null. The static CreateElement factory turns a local name into a specialised subclass,
 * or a plain CarnotElement otherwise. MakeOrGet calls it with loading false, so children made on
 * demand get a fresh Oid, while elements built with loading true get none.
 */
using System;
using System.Xml;

using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Carnot
{
	public class CarnotElement: XmlElementWrapper
	{
		/// <summary>
		/// When isLoading is true no Oid is assigned. When it is false the element takes the next
		/// number from the document through CreateObjectId.
		/// </summary>
		public CarnotElement(string carnotElementName, XPDLDocument document, bool isLoading) : 
				base("carnot", carnotElementName, "http://www.carnot.ag/xpdl/3.1", document)
		{
			if (!isLoading)
			{
				CreateObjectId();
			}
		}
	
		/// <summary>
		/// Name is set before Id, then an Oid is always assigned. A null or empty id or name leaves
		/// that attribute absent rather than writing an empty value.
		/// </summary>
		public CarnotElement(string id, string name, string carnotElementName, XPDLDocument document) : 
				base("carnot", carnotElementName, "http://www.carnot.ag/xpdl/3.1", document)
		{
			SetName(name);	
			SetId(id);	
			CreateObjectId();	
		}

		public void DecrementIndexedId()
		{
			// The result of the inherited DecrementIndexedId goes through SetId, so if that result
			// encodes to null or empty, the old Id attribute stays unchanged.
			SetId(DecrementIndexedId(Id));
		}
	
		protected void SetId(string id)
		{
			// The id is first passed through EncodeNmToken. Only a non-empty result is written, so
			// an empty outcome never clears an existing Id.
			id = XmlNameUtil.Instance.EncodeNmToken(id);
			if (id != null && id.Length > 0)
			{
				SetAttribute("Id", id);
			}
		}
	
		protected void SetName(string name)
		{
			if (name != null && name.Length > 0)
			{
				SetAttribute("Name", name);
			}
		}
	
		protected void SetIdAndName(string id, string name)
		{
			SetId(id);
			SetName(name);
		}
	
		protected void CreateObjectId()
		{
			// Each call asks the owning XPDLDocument for a new number and overwrites any Oid
			// already present.
			SetAttribute("Oid", XpdlDocument.GetNextUniqueCarnotObjectId().ToString());
		}	
	
		public string Id
		{
			get 
			{
				// Returns null, not an empty string, when the attribute is missing, so callers can
				// tell "no Id" from an empty one.
				if (HasAttribute("Id"))
				{
					return GetAttribute("Id");
				}
				return null;
			}
		}
	
		public string Oid
		{
			get 
			{
				if (HasAttribute("Oid"))
				{
					return GetAttribute("Oid");
				}
				return null;
			}
		}
	
		/// <summary>
		/// Returns -1 when Oid is missing. It also returns -1 when Convert.ToInt32 fails, for
		/// example on "12a" or "3000000000"; in that case the exception message and details are
		/// logged first.
		/// </summary>
		public int GetOid()
		{
			try
			{
				if (HasAttribute("Oid"))
				{
					return Convert.ToInt32(GetAttribute("Oid"));
				}
			}
			catch(Exception e)
			{
				PMLogger.Instance.ErrorLog(GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);
			}
			return -1;
		}
	
		public void SetAttribute(string attributeName, bool boolValue)
		{
			// Writes lowercase "true"/"false" instead of bool.ToString's "True"/"False".
			SetAttribute(attributeName, (boolValue) ? "true" : "false");
		}
	
		public void SetAttribute(string attributeName, int intValue)
		{
			SetAttribute(attributeName, intValue.ToString());
		}
	
		public string GetCarnotAttributeValue(string carnotAttributeName)
		{
			// Uses the descendant axis, so the first carnot:Attribute with that Name anywhere in
			// the subtree, in document order, is used. Null comes back when there is no such
			// element or it has no Value attribute.
			string xPath = "descendant::" + 
					XmlNameUtil.Instance.Name("Attribute", "carnot") +
					"[@Name='" + carnotAttributeName + "']";
	
			XmlElement xmlElement = (XmlElement)SelectSingleNode(xPath, XpdlDocument.XpdlNamespaceManager);
			if (xmlElement != null && xmlElement.HasAttribute("Value"))
			{
				return xmlElement.GetAttribute("Value");
			}
			return null;
		}
	
		public bool HasChildElement(string carnotElementName)
		{
			return (GetChildElement(carnotElementName) != null);
		}
	
		public CarnotElement GetChildElement(string carnotElementName)
		{
			XmlNode xmlNode = SelectSingleNode("child::" + 
					XmlNameUtil.Instance.Name(carnotElementName, "carnot"), XpdlDocument.XpdlNamespaceManager);
			// A matching node that is not a CarnotElement maps to null, so HasChildElement reports
			// false for it.
			return (xmlNode is CarnotElement) ? (CarnotElement)xmlNode : null;
		}
	
		public XmlNodeList GetChildElements(string carnotElementName)
		{
			return SelectNodes("child::" + 
					XmlNameUtil.Instance.Name(carnotElementName, "carnot"), XpdlDocument.XpdlNamespaceManager);
		}
	
		public CarnotElement RemoveChildElement(string carnotElementName)
		{
			// Only the first child with that name is removed; the detached element is returned, or
			// null if none existed.
			CarnotElement childCarnotElement = GetChildElement(carnotElementName);
			if (childCarnotElement != null)
			{
				RemoveChild(childCarnotElement);
			}
			return childCarnotElement;
		}
	
		public bool HasChildElementWithId(string carnotElementName, string id)
		{
			return (GetChildElementById(carnotElementName, id) != null);
		}
	
		public CarnotElement GetChildElementById(string carnotElementName, string id)
		{
			// The id is placed literally inside single quotes in the predicate.
			return SelectSingleElement("child::" + 
					XmlNameUtil.Instance.Name(carnotElementName, "carnot") +
					"[@Id='" + id + "']");
		}

		public CarnotElement GetChildElementByOid(string carnotElementName, string oid)
		{
			return SelectSingleElement("child::" + 
					XmlNameUtil.Instance.Name(carnotElementName, "carnot") +
					"[@Oid='" + oid + "']");
		}
	
		public CarnotElement GetChildElementByName(string carnotElementName, string name)
		{
			return SelectSingleElement("child::" + 
					XmlNameUtil.Instance.Name(carnotElementName, "carnot") +
					"[@Name='" + name + "']");
		}
	
		public CarnotElement SelectSingleElement(string xPath)
		{
			XmlNode xmlNode = SelectSingleNode(xPath, XpdlDocument.XpdlNamespaceManager);
			return (xmlNode is CarnotElement) ? (CarnotElement)xmlNode : null;
		}
	
		public CarnotElement MakeOrGet(string carnotElementName)
		{
			// Reuses the first existing child of that name. Otherwise a new one is built with
			// loading false, so it receives an Oid, and is appended after all existing children.
			if (HasChildElement(carnotElementName))
			{
				return GetChildElement(carnotElementName);
			}
	
			return (CarnotElement)AppendChild(CreateElement(carnotElementName, XpdlDocument, false));
		}

		public static CarnotElement CreateElement(string localName, XPDLDocument xpdlDocument)
		{
			// Defaults loading to true, so elements made through this overload get no Oid.
			return CreateElement(localName, xpdlDocument, true);
		}

		public static CarnotElement CreateElement(string localName, XPDLDocument xpdlDocument, bool loading)
		{
			// Matching is exact and case-sensitive through string.Equals. Any other name,
			// including a different casing, falls through to a plain CarnotElement.
			if (localName.Equals("Activity"))
			{
				return new CarnotActivity(xpdlDocument, loading);
			}
			else if (localName.Equals("Application"))
			{
				return new CarnotApplication(xpdlDocument, loading);
			}
			else if (localName.Equals("Attribute"))
			{
				return new CarnotAttribute(xpdlDocument, loading);
			}
			else if (localName.Equals("Attributes"))
			{
				return new CarnotAttributes(xpdlDocument, loading);
			}
			else if (localName.Equals("Connection"))
			{
				return new CarnotConnection(xpdlDocument, loading);
			}
			else if (localName.Equals("Connections"))
			{
				return new CarnotConnections(xpdlDocument, loading);
			}
			else if (localName.Equals("Diagram"))
			{
				return new CarnotDiagram(xpdlDocument, loading);
			}
			else if (localName.Equals("Diagrams"))
			{
				return new CarnotDiagrams(xpdlDocument, loading);
			}
			else if (localName.Equals("EventAction"))
			{
				return new CarnotEventAction(xpdlDocument, loading);
			}
			else if (localName.Equals("EventActions"))
			{
				return new CarnotEventActions(xpdlDocument, loading);
			}
			else if (localName.Equals("EventHandler"))
			{
				return new CarnotEventHandler(xpdlDocument, loading);
			}
			else if (localName.Equals("EventHandlers"))
			{
				return new CarnotEventHandlers(xpdlDocument, loading);
			}
			else if (localName.Equals("Package"))
			{
				return new CarnotPackage(xpdlDocument, loading);
			}
			else if (localName.Equals("Role"))
			{
				return new CarnotRole(xpdlDocument, loading);
			}
			else if (localName.Equals("Transition"))
			{
				return new CarnotTransition(xpdlDocument, loading);
			}
			else if (localName.Equals("ConditionalPerformer"))
			{
				return new CarnotConditionalPerformer(xpdlDocument, loading);
			}
			else if (localName.Equals("Symbol"))
			{
				return new CarnotSymbol(xpdlDocument, loading);
			}
			else if (localName.Equals("Symbols"))
			{
				return new CarnotSymbols(xpdlDocument, loading);
			}
			else if (localName.Equals("Trigger"))
			{
				return new CarnotTrigger(xpdlDocument, loading);
			}
			else if (localName.Equals("Triggers"))
			{
				return new CarnotTriggers(xpdlDocument, loading);
			}
			else if (localName.Equals("WorkflowProcess"))
			{
				return new CarnotWorkflowProcess(xpdlDocument, loading);
			}
			else
			{
				return new CarnotElement(localName, xpdlDocument, loading);	
			}
		}
	}
}
