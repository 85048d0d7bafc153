/*
 * Builds the XML side of a BPEL export as a tree of XmlElement subclasses, all in the
 * business-process namespace and owned by a BPELDocument. Each element keeps an optional name
 * attribute and a pm id attribute that ties it back to a BPMN element, and can copy KPI values
 * from that element into extra attributes. Child lookup works either by plain scans of ChildNodes
 * or by XPath through the document's namespace manager. CreateElement maps a local name to its
 * typed subclass, while MakeOrGet and InsertChildOrdered add children at the position the
 * subclass's ChildNameOrder requires.
 */
using System;
using System.Xml;
using System.Text.RegularExpressions;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

using PelvoLin.ProcessModeler.Core.FlowAnalyser;

using PelvoLin.ProcessModeler.Interchange.BPEL.Core;

using PelvoLin.ProcessModeler.Interchange.BPEL.Core.BasicActivity;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.StructureActivity;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.GeneralActivity;


namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core
{
	public class BPELElement : XmlElement
	{
		public BPELElement (string elementLocalName, BPELDocument document, bool isLoading)
			: base (string.Empty, elementLocalName, "http://schemas.xmlsoap.org/ws/2003/03/business-process/", document)
		{
		}

		public BPELElement (string elementLocalName, string pmId, BPELDocument document)
			: base (string.Empty, elementLocalName, "http://schemas.xmlsoap.org/ws/2003/03/business-process/", document)
		{
			this.PmId = pmId;
		}

		public BPELElement (string elementLocalName, string pmId, string name, BPELDocument document)
			: base (string.Empty, elementLocalName, "http://schemas.xmlsoap.org/ws/2003/03/business-process/", document)
		{
			this.SetNameAndId (name, pmId);
		}

		public BPELDocument BpelDocument
		{
			// The cast holds because every constructor passes a BPELDocument as owner, so any
			// element made here belongs to one.
			get { return (BPELDocument) this.OwnerDocument; }
		}
        
		public BPELProcess BpelProcess
		{
			get { return BpelDocument.BpelProcess; }
		}

		public string NameAttr
		{
			// Unlike GetAttribute below, which gives an empty string, this returns null when the
			// attribute is absent.
			get { return HasAttribute ("name") ? GetAttribute ("name") : null; }
			set
			{
				// Setting null or an empty string removes the attribute instead of writing an
				// empty one.
				if (value != null && value != string.Empty) SetAttribute ("name", value);
				else if (HasAttribute ("name")) RemoveAttribute ("name");
			}
		}

		public void SetNameAndId (BPMNElement bpmnElement)
		{
			if (bpmnElement != null)
			{
				this.SetName (bpmnElement);
				this.SetId (bpmnElement);
			}
		}

		public void SetName (BPMNElement bpmnElement)
		{
			// The name is looked up in the process registry by the BPMN element's external id, not
			// read from the BPMN element itself.
			if (bpmnElement != null) this.NameAttr = BpelProcess.FaProcess.Registry.GetNameByExternalId (bpmnElement.GetExternalId (), true);
		}

		public void SetId (BPMNElement bpmnElement)
		{
			if (bpmnElement != null) this.PmId = bpmnElement.GetExternalId ();
		}

		public void SetNameAndId (string name, string externalId)
		{
			this.NameAttr = name;
			this.PmId = externalId;
		}

		public void ReplacePmIds (string baseGuid, bool recursive)
		{
			// Only elements that already carry a non-empty pm id get a new id derived from
			// baseGuid; elements without one stay without one.
			if (this.PmId != null && this.PmId != string.Empty) this.PmId = BpelDocument.GetDerivedGuid (baseGuid);

			if (recursive) ReplaceChildPmIds (baseGuid, recursive);
		}

		public void ReplaceChildPmIds (string baseGuid, bool recursive)
		{
			// Non-BPELElement children are skipped, and so are all nodes below them, even when
			// recursive is true.
			foreach (XmlNode node in this.ChildNodes) if (node is BPELElement) ((BPELElement) node).ReplacePmIds (baseGuid, recursive);
		}

		public void SetKPIs (BPMNElement bpmnElement)
		{
			// Nothing is written unless the document has KPI export turned on.
			if (bpmnElement != null && BpelDocument.ExportKpIs)
			{
				this.SetKPIs (bpmnElement.GetSystemDefinedAttributeByType (PelvoLin.ProcessModeler.Core.ObjectModel.SystemDefinedAttribute.AttributeType.OPERATION_COST));
				this.SetKPIs (bpmnElement.GetSystemDefinedAttributeByType (PelvoLin.ProcessModeler.Core.ObjectModel.SystemDefinedAttribute.AttributeType.UNIT_COST));
				this.SetKPIs (bpmnElement.GetSystemDefinedAttributeByType (PelvoLin.ProcessModeler.Core.ObjectModel.SystemDefinedAttribute.AttributeType.QUEUE_TIME));
				this.SetKPIs (bpmnElement.GetSystemDefinedAttributeByType (PelvoLin.ProcessModeler.Core.ObjectModel.SystemDefinedAttribute.AttributeType.PROCESSING_TIME));

				// After the four fixed system attributes, every user-defined attribute is offered
				// as well; each one is kept only if its format is flagged as KPI.
				foreach (UserDefinedAttribute userDefinedAttribute in bpmnElement.GetUserDefinedAttributesCollection ()) SetKPIs (userDefinedAttribute);
			}
		}

		private void SetKPIs (SystemDefinedAttribute systemDefinedAttribute)
		{
			if (systemDefinedAttribute != null && systemDefinedAttribute.Format != null && systemDefinedAttribute.Format.IsKPI)
				SetKPI (systemDefinedAttribute.FullQualifiedName, systemDefinedAttribute.ToString ());
		}

		private void SetKPIs (UserDefinedAttribute userDefinedAttribute)
		{
			if (userDefinedAttribute != null && userDefinedAttribute.Format != null && userDefinedAttribute.Format.IsKPI)
				SetKPI (userDefinedAttribute.FullQualifiedName, userDefinedAttribute.ToString ());
		}

		private void SetKPI (string name, string val)
		{
			// Empty or null values are dropped, so no empty KPI attribute is written.
			if (val != null && val != string.Empty)
			{
				// EncodeName turns characters that are not allowed in XML names into _xHHHH_
				// escapes; the regex then reduces any escape made only of decimal digits to one
				// underscore, so "Unit Cost" becomes "Unit_x0020_Cost" and then "Unit_Cost".
				this.SetAttribute (new Regex("_x[0-9][0-9][0-9][0-9]_").Replace(XmlConvert.EncodeName (name), "_"), 
					"http://www.modeler-vendor.example/schemas/bpel/pm/", val);

			}
		}

		public override XmlNode AppendChild (XmlNode newChild)
		{
			// A null child is ignored and null returned, which lets callers hand over a factory
			// result that may be null without checking it first.
			if (newChild != null) return base.AppendChild (newChild);
			else return null;
		}

		public override XmlNode PrependChild (XmlNode newChild)
		{
			if (newChild != null) return base.PrependChild (newChild);
			else return null;
		}

		public bool HasChildWithName (string name)
		{
			// A child without a name attribute reads as an empty string here, so searching for an
			// empty name matches the first unnamed element child.
			foreach (XmlNode node in this.ChildNodes)
				if (node is XmlElement && ((XmlElement) node).GetAttribute ("name").Equals (name)) return true;
			return false;
		}

		public bool HasChildWithName (string elementName, string name)
		{
			foreach (XmlNode node in this.ChildNodes)
				if (node is XmlElement && node.Name.Equals (elementName) && ((XmlElement) node).GetAttribute ("name").Equals (name)) return true;
			return false;
		}

		public XmlElement GetChildByName (string name)
		{
			foreach (XmlNode node in this.ChildNodes)
				if (node is XmlElement && ((XmlElement) node).GetAttribute ("name").Equals (name)) return (XmlElement) node;
			return null;
		}

		public XmlElement GetChildByName (string elementName, string name)
		{
			// The element name is compared with node.Name, which includes any prefix.
			foreach (XmlNode node in this.ChildNodes)
				if (node.Name.Equals (elementName) && ((XmlElement) node).GetAttribute ("name").Equals (name)) return (XmlElement) node;
			return null;
		}

		protected virtual string[] ChildNameOrder
		{
			// The base class gives no order, so InsertChildOrdered always appends for it.
			get { return new string[] {}; }
		}

		/// <summary>
		/// Inserts the new child before the first existing child whose name comes later in
		/// ChildNameOrder. With the order {partnerLinks, variables, sequence}, adding variables
		/// sets the flag at variables and then inserts before an existing sequence; if there is
		/// none, the loop ends and the element is appended.
		/// </summary>
		protected BPELElement InsertChildOrdered (BPELElement newBpelElement)
		{
			if (newBpelElement != null)
			{
				bool encounteredNewTypeElementInOrder = false;
				foreach (string child in ChildNameOrder)
				{
					// Names before the new element's own entry are passed over, because only the
					// flag decides whether an existing child counts as later.
					if (!encounteredNewTypeElementInOrder && child.Equals (newBpelElement.Name))
						encounteredNewTypeElementInOrder = true;
					else if (encounteredNewTypeElementInOrder && HasChildElement (child))
						return (BPELElement) this.InsertBefore (newBpelElement, GetChildElement (child));
				}
				return (BPELElement) AppendChild (newBpelElement);
			}
			return null;
		}

		public bool HasChildElement (string bpelChildElementName)
		{
			return GetChildElement (bpelChildElementName) != null;
		}

		public BPELElement GetChildElement (string xpdlChildElementName)
		{
			// The name is qualified with the bpws prefix, so only a direct child in the BPEL
			// namespace is found, and the first match is taken.
			return SelectSingleElement ("child::" + XmlNameUtil.Instance.Name (xpdlChildElementName, "bpws"));
		}

		public BPELElement SelectSingleElement (string xPath)
		{
			// The `as` cast turns a match that is not a BPELElement into null.
			return this.SelectSingleNode (xPath, this.BpelDocument.BpelNamespaceManager) as BPELElement;
		}

		public BPELElement GetElementByPmId (string id)
		{
			// The leading // searches the whole document, not only below this element, and the
			// first match in document order is returned.
			XmlNodeList nodes = this.SelectNodes ("//*[@" + XmlNameUtil.Instance.Name ("id", "pm") + "='" + id + "']", this.BpelDocument.BpelNamespaceManager);
			if (nodes.Count > 0) return (BPELElement) nodes[0];
			return null;
		}

		public BPELElement GetElementByPmId (string bpelElementName, string id)
		{
			XmlNodeList nodes = this.SelectNodes ("//" + XmlNameUtil.Instance.Name (bpelElementName, "bpws") +
				"[@" + XmlNameUtil.Instance.Name ("id", "pm") + "='" + id + "']", this.BpelDocument.BpelNamespaceManager);
			if (nodes.Count > 0) return (BPELElement) nodes[0];
			return null;
		}

		private static string XPathLiteral (string value)
		{
			// Picks a quoting that the XPath string can hold: single quotes, then double quotes,
			// and for a value with both it builds a concat. For a'b"c the result is
			// concat('a',"'",'b"c'); null becomes ''.
			if (value == null || value.IndexOf ('\'') < 0) return "'" + value + "'";
			if (value.IndexOf ('"') < 0) return "\"" + value + "\"";
			return "concat('" + value.Replace ("'", "',\"'\",'") + "')";
		}

		public BPELElement GetElementByName (string bpelElementName, string name)
		{
			XmlNodeList nodes = this.SelectNodes ("//" + XmlNameUtil.Instance.Name (bpelElementName, "bpws") +
				"[@name=" + XPathLiteral (name) + "]", this.BpelDocument.BpelNamespaceManager);
			if (nodes.Count > 0) return (BPELElement) nodes[0];
			return null;
		}

		protected BPELElement MakeOrGet (string bpelElementName)
		{
			// Returns the existing child of that name, or creates one in the creation state
			// (isLoading false) and places it by ChildNameOrder.
			return HasChildElement (bpelElementName) ? GetChildElement (bpelElementName) :
				InsertChildOrdered (CreateElement (bpelElementName, BpelDocument, false));
		}

		protected BPELElement MakeOrGet (string bpelElementName, string pmId)
		{
			return HasChildElement (bpelElementName) ? GetChildElement (bpelElementName) :
				InsertChildOrdered (CreateElement (bpelElementName, BpelDocument, false));
		}

		public BPELActivity GetActivity ()
		{
			// Returns the first child that is an activity; any later activities are ignored.
			foreach (XmlNode node in this.ChildNodes) if (node is BPELActivity) return (BPELActivity) node;
			return null;
		}

		#region Attribute Access

		public void SetBoolAttribute (string attributeName, bool boolValue)
		{
			// Booleans are stored as the words yes and no.
			SetAttribute (attributeName, boolValue ? "yes" : "no");
		}

		public bool GetBoolAttribute (string attributeName)
		{
			// Anything other than exactly "yes", an absent attribute included, reads as false.
			return "yes".Equals (this.GetAttribute (attributeName));
		}

		public override string GetAttribute (string attributeName)
		{
			// Gives an empty string for an absent attribute, so callers can call Equals on the
			// result without a null check.
			return HasAttribute (attributeName) ? base.GetAttribute (attributeName) : string.Empty;
		}

		public override string GetAttribute (string localName, string namespaceURI)
		{
			return HasAttribute (localName, namespaceURI) ? base.GetAttribute (localName, namespaceURI) : string.Empty;
		}

		public string PmId
		{
			get { return this.GetAttribute ("id", "http://www.modeler-vendor.example/schemas/bpel/pm/"); }
			set
			{
				// As with NameAttr, null or empty removes the attribute.
				if (value != null && value != string.Empty) SetAttribute ("id", "http://www.modeler-vendor.example/schemas/bpel/pm/", value);
				else if (HasAttribute ("id", "http://www.modeler-vendor.example/schemas/bpel/pm/")) RemoveAttribute ("id", "http://www.modeler-vendor.example/schemas/bpel/pm/");
			}
		}

		#endregion

		#region Element Creation

		public static BPELElement CreateElement (string localName, BPELDocument bpelDocument)
		{
			// The one-argument overload assumes the element is being loaded from an existing
			// document.
			return CreateElement (localName, bpelDocument, true);
		}

		public static BPELElement CreateElement (string localName, BPELDocument bpelDocument, bool isLoading)
		{
			// Each known BPEL local name gets its own subclass, including nested types such as
			// copy, from, to, case and catch; any other name falls through to a plain BPELElement,
			// so reading an unknown element still yields a usable node.
			if (localName.Equals ("process")) return new BPELProcess (bpelDocument, isLoading);
			else if (localName.Equals ("receive")) return new BPELReceive (bpelDocument, isLoading);
			else if (localName.Equals ("reply")) return new BPELReply (bpelDocument, isLoading);
			else if (localName.Equals ("invoke")) return new BPELInvoke (bpelDocument, isLoading);
			else if (localName.Equals ("assign")) return new BPELAssign (bpelDocument, isLoading);
			else if (localName.Equals ("throw")) return new BPELThrow (bpelDocument, isLoading);
			else if (localName.Equals ("terminate")) return new BPELTerminate (bpelDocument, isLoading);
			else if (localName.Equals ("wait")) return new BPELWait (bpelDocument, isLoading);
			else if (localName.Equals ("empty")) return new BPELEmpty (bpelDocument, isLoading);
			// structure activities
			else if (localName.Equals ("sequence")) return new BPELSequence (bpelDocument, isLoading);
			else if (localName.Equals ("switch")) return new BPELSwitch (bpelDocument, isLoading);
			else if (localName.Equals ("while")) return new BPELWhile (bpelDocument, isLoading);
			else if (localName.Equals ("pick")) return new BPELPick (bpelDocument, isLoading);
			else if (localName.Equals ("flow")) return new BPELFlow (bpelDocument, isLoading);
			else if (localName.Equals ("scope")) return new BPELScope (bpelDocument, isLoading);
			else if (localName.Equals ("compensate")) return new BPELCompensate (bpelDocument, isLoading);
			else if (localName.Equals ("copy")) return new BPELAssign.Copy (bpelDocument, isLoading);
			else if (localName.Equals ("from")) return new BPELAssign.Copy.From (bpelDocument, isLoading);
			else if (localName.Equals ("to")) return new BPELAssign.Copy.To (bpelDocument, isLoading);
			else if (localName.Equals ("case")) return new BPELSwitch.BPELCase (bpelDocument, isLoading);
			else if (localName.Equals ("otherwise")) return new BPELSwitch.BPELOtherwise (bpelDocument, isLoading);
			else if (localName.Equals ("onMessage")) return new BPELOnMessage (bpelDocument, isLoading);
			else if (localName.Equals ("onAlarm")) return new BPELOnAlarm (bpelDocument, isLoading);
			else if (localName.Equals ("partnerLinks")) return new BPELPartnerLinks (bpelDocument, isLoading);
			else if (localName.Equals ("partnerLink")) return new BPELPartnerLink (bpelDocument, isLoading);
			else if (localName.Equals ("variables")) return new BPELVariables (bpelDocument, isLoading);
			else if (localName.Equals ("variable")) return new BPELVariable (bpelDocument, isLoading);
			else if (localName.Equals ("faultHandlers")) return new BPELFaultHandlers (bpelDocument, isLoading);
			else if (localName.Equals ("catch")) return new BPELFaultHandlers.BPELCatch (bpelDocument, isLoading);
			else if (localName.Equals ("catchAll")) return new BPELFaultHandlers.BPELCatchAll (bpelDocument, isLoading);
			else if (localName.Equals ("eventHandlers")) return new BPELEventHandlers (bpelDocument, isLoading);
			else if (localName.Equals ("compensationHandler")) return new BPELCompensationHandler (bpelDocument, isLoading);
			else return new BPELElement (localName, bpelDocument, isLoading);
		}

		#endregion
	}
}
