/*
 * Builds a BPMNDiagram from XML text in fixed passes. ReadDiagram creates each element from its
 * type and sets its BPMN attributes, then reads user- and system-defined attributes, adds every
 * element to the model, sets relations between elements by id, and last resolves the attribute
 * values that name elements. ReadGraphics then adds pages and shapes, ties each shape to its
 * element by id, and joins edges to their end shapes in a second loop. The version field is shared
 * state that every read overwrites. Most failures inside one attribute, relation or user- or
 * system-defined attribute are caught and logged, so one bad entry does not stop the read.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Xml;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Core.Input
{
	/// <summary>
	/// Reads a diagram from the simple XML that SimpleXmlOutput writes (elements with their
	/// ids, BPMN attributes, relations, user- and system-defined attributes), and its pages and
	/// shapes from the graphics XML when there is one. An attribute that the model refuses (an
	/// unknown name, a value that is not allowed) is logged and left out.
	/// </summary>
	public class SimpleXmlInput
	{
		/// <summary>
		/// Attribute names read as links between elements. ReadBpmnAttributes skips them on
		/// elements unless marked empty, and ReadRelations sets them through SetRelation once all
		/// elements are in the model; each name here has a case there.
		/// </summary>
		private static readonly string[] RelationNames = { "SourceRef", "TargetRef", "GraphicalElements", "Process", "ParentPool", "ParentLane", "Pool", "AttachedTo", "CompensatedActivity", "TaskRef", "SubProcessRef", "ProcessRef" };

		/// <summary>
		/// Shared by every read through this instance: ReadVersion overwrites it, so after two
		/// reads it holds the second document's version.
		/// </summary>
		private string version = string.Empty;

		/// <summary>
		/// The format version of the last XML read; empty when it had none.
		/// </summary>
		public string Version
		{
			get { return version; }
		}

		/// <summary>
		/// The diagram of the simple XML text, without graphics.
		/// </summary>
		public BPMNDiagram GetBPMNDiagram(string xml)
		{
			return GetBPMNDiagram(xml, null);
		}

		/// <summary>
		/// The diagram of the simple XML text with the pages and shapes of the graphics XML text
		/// (none when it is null or empty).
		/// </summary>
		public BPMNDiagram GetBPMNDiagram(string xml, string visioXml)
		{
			// Load gives null only for null or blank text; text that is not well-formed XML makes
			// LoadXml throw instead of reaching this check.
			XmlElement root = Load(xml);
			if (root == null)
			{
				throw new ArgumentException(CoreResourceHelper.Instance.GetStringValue("pm.simplexml.input.error.title"));
			}
			BPMNDiagram diagram = ReadDiagram(root);
			// Graphics are read after the diagram because each shape finds its element through the
			// model by id.
			XmlElement visio = Load(visioXml);
			if (visio != null)
			{
				ReadGraphics(diagram, visio);
			}
			return diagram;
		}

		/// <summary>
		/// The element of the given id in the simple XML document, made with its BPMN, user- and
		/// system-defined attributes (its relations are not made); null if there is none.
		/// </summary>
		public BPMNElement GetBPMNElementWithAttributesById(XmlDocument xmlDocument, string id)
		{
			// A null document, or one without a root, yields null instead of throwing.
			XmlElement root = xmlDocument == null ? null : xmlDocument.DocumentElement;
			if (root == null)
			{
				return null;
			}
			// The version is updated even when no element with the id is found.
			ReadVersion(root);
			// A missing bpmn section gives an empty list from Children, so the method returns
			// null; the first element whose Id matches is used.
			foreach (XmlElement elementNode in Children(root["bpmn"], "element"))
			{
				if (IdOf(elementNode) != id)
				{
					continue;
				}
				// An unknown type ends the search with null rather than trying later nodes with
				// the same id.
				BPMNElement element = BPMNElementFactory.GetInstance().CreateElementType(elementNode.GetAttribute("type"));
				if (element == null)
				{
					return null;
				}
				// Null references means that values naming other elements are dropped, since no
				// model exists here to resolve them.
				ReadBpmnAttributes(element, elementNode, null);
				// RefNode gives null when the section or the element-ref is missing, and Children
				// of null is empty, so no attributes are added then.
				ReadUserDefinedAttributes(element, RefNode(root["user"], id));
				ReadSystemDefinedAttributes(element, RefNode(root["system"], id));
				return element;
			}
			return null;
		}

		private static XmlElement Load(string xml)
		{
			// Whitespace-only text counts as no XML.
			if (xml == null || xml.Trim().Length == 0)
			{
				return null;
			}
			XmlDocument document = new XmlDocument();
			// With no resolver, DTDs and external entities named in the text are not fetched.
			document.XmlResolver = null;
			// Strips leading U+FEFF characters, so text that kept its byte order mark as a
			// character still parses.
			document.LoadXml(xml.TrimStart('\uFEFF'));
			return document.DocumentElement;
		}

		private void ReadVersion(XmlElement root)
		{
			// GetAttribute returns an empty string when the attribute is missing.
			version = root.GetAttribute("version");
		}

		#region Diagram

		private BPMNDiagram ReadDiagram(XmlElement root)
		{
			ReadVersion(root);
			// Enum.IsDefined with a string matches exact, case-sensitive names only, so a
			// differently cased or numeric edition falls back to Standard.
			DiagramEdition edition = DiagramEdition.Standard;
			string editionText = root.GetAttribute("edition");
			if (editionText.Length > 0 && Enum.IsDefined(typeof(DiagramEdition), editionText))
			{
				edition = (DiagramEdition) Enum.Parse(typeof(DiagramEdition), editionText);
			}
			BPMNDiagram diagram = BPMNElementFactory.GetInstance().CreateDiagram(edition);
			XmlElement bpmn = root["bpmn"];
			// Without a bpmn section the diagram stays empty, and even its own user- and
			// system-defined attributes are not read.
			if (bpmn == null)
			{
				return diagram;
			}
			// Maps each element-type BPMNAttribute to the ids its values name, in document order;
			// filled while reading attributes and emptied into the model by ResolveReferences.
			Hashtable references = new Hashtable();
			ReadBpmnAttributes(diagram, bpmn, references);

			// The elements first, with their own attributes, then the model, then the relations,
			// so that every relation finds the element it names.
			ArrayList elements = new ArrayList();
			Hashtable nodes = new Hashtable();
			foreach (XmlElement elementNode in Children(bpmn, "element"))
			{
				BPMNElement element = BPMNElementFactory.GetInstance().CreateElementType(elementNode.GetAttribute("type"));
				// An unknown type is logged and skipped, so relations, references and shapes that
				// name its id later find nothing.
				if (element == null)
				{
					PMLogger.Instance.ErrorLog(GetType(), "Unknown element type " + elementNode.GetAttribute("type"));
					continue;
				}
				ReadBpmnAttributes(element, elementNode, references);
				elements.Add(element);
				// Keeps each element's node for the relation pass, which runs after every element
				// exists.
				nodes[element] = elementNode;
			}
			XmlElement user = root["user"];
			XmlElement system = root["system"];
			ReadUserDefinedAttributes(diagram, user);
			ReadSystemDefinedAttributes(diagram, system);
			foreach (BPMNElement element in elements)
			{
				ReadUserDefinedAttributes(element, RefNode(user, element.GetId()));
				ReadSystemDefinedAttributes(element, RefNode(system, element.GetId()));
			}
			foreach (BPMNElement element in elements)
			{
				// Every element is added before any relation is set, so a relation may name an
				// element that appears later in the document.
				diagram.ElementModel.AddElement(element);
			}
			foreach (BPMNElement element in elements)
			{
				ReadRelations(diagram, element, (XmlElement) nodes[element]);
			}
			// Resolved last, when every element is in the model and every relation is set.
			ResolveReferences(diagram, references);
			return diagram;
		}

		private static string IdOf(XmlElement elementNode)
		{
			foreach (XmlElement attribute in Children(elementNode, "attribute"))
			{
				if (attribute.GetAttribute("name") == "Id")
				{
					return attribute.GetAttribute("value");
				}
			}
			return string.Empty;
		}

		private static XmlElement RefNode(XmlElement section, string id)
		{
			// Returns the first element-ref with the id; a null section gives null.
			foreach (XmlElement reference in Children(section, "element-ref"))
			{
				if (reference.GetAttribute("ref-id") == id)
				{
					return reference;
				}
			}
			return null;
		}

		private static ArrayList Children(XmlElement parent, string name)
		{
			ArrayList children = new ArrayList();
			if (parent != null)
			{
				// Only direct children with an exactly matching name are taken, not deeper
				// descendants.
				foreach (XmlNode node in parent.ChildNodes)
				{
					if (node is XmlElement && node.Name == name)
					{
						children.Add(node);
					}
				}
			}
			return children;
		}

		private static bool IsRelation(string name)
		{
			return Array.IndexOf(RelationNames, name) >= 0;
		}

		#endregion

		#region BPMN attributes

		// Sets the BPMN attributes of the object from the "attribute" children of the node; the
		// values that name elements are kept in references until the elements exist (references
		// null: such values are left out).
		private void ReadBpmnAttributes(BPMNObject bpmnObject, XmlElement node, Hashtable references)
		{
			// Each attribute loses its existing values once, at its first node, so several nodes
			// of one name add several values instead of replacing each other.
			ArrayList cleared = new ArrayList();
			foreach (XmlElement attributeNode in Children(node, "attribute"))
			{
				string name = attributeNode.GetAttribute("name");
				// On elements a relation name is read only when marked empty, which clears its
				// values below and adds nothing; on the diagram every name is read here.
				if (bpmnObject is BPMNElement && IsRelation(name) && attributeNode.GetAttribute("empty") != Boolean.TrueString)
				{
					continue;
				}
				BPMNAttribute attribute = bpmnObject.GetAttributeByName(name);
				// A name the object does not have is passed over without a log entry.
				if (attribute == null)
				{
					continue;
				}
				try
				{
					if (!cleared.Contains(attribute))
					{
						attribute.ClearAttributeValues(false);
						cleared.Add(attribute);
					}
					// Boolean.TrueString is "True" and the comparison is case-sensitive, so "true"
					// does not mark a value as empty.
					if (attributeNode.GetAttribute("empty") == Boolean.TrueString)
					{
						continue;
					}
					string type = attributeNode.GetAttribute("type");
					// Child attribute nodes make a supporting type even when the attribute's type
					// is not one; the node's type picks the kind, else the attribute's
					// TypeRefName, and the recursion keeps deferring element values.
					if (attribute.Type == PelvoLin.ProcessModeler.BPMNSpecification.BPMNType.SupportingType || Children(attributeNode, "attribute").Count > 0)
					{
						BPMNSupportingType value = BPMNElementFactory.GetInstance().CreateSupporingType(type.Length > 0 ? type : attribute.TypeRefName);
						ReadBpmnAttributes(value, attributeNode, references);
						attribute.AddAttributeValue(value);
					}
					else if (attribute.Type == PelvoLin.ProcessModeler.BPMNSpecification.BPMNType.ElementType)
					{
						// Element values are stored as ids and added by ResolveReferences; with
						// null references they are dropped.
						if (references != null)
						{
							ArrayList pending = (ArrayList) references[attribute];
							if (pending == null)
							{
								pending = new ArrayList();
								references[attribute] = pending;
							}
							pending.Add(attributeNode.GetAttribute("value"));
						}
					}
					else
					{
						attribute.AddAttributeValue(new BPMNBasicType(type.Length > 0 ? type : attribute.TypeRefName, attributeNode.GetAttribute("value")));
					}
				}
				catch (System.Exception ex)
				{
					PMLogger.Instance.ErrorLog(GetType(), "Attribute " + name + ": " + ex.Message);
				}
			}
		}

		// The values of BPMN attributes that name elements, once the elements exist.
		private void ResolveReferences(BPMNDiagram diagram, Hashtable references)
		{
			// Hashtable order is not defined, so attributes resolve in no set order, though the
			// ids of one attribute keep document order.
			foreach (DictionaryEntry entry in references)
			{
				BPMNAttribute attribute = (BPMNAttribute) entry.Key;
				foreach (string id in (ArrayList) entry.Value)
				{
					// An id with no element is skipped without a log entry.
					BPMNElement element = diagram.ElementModel.GetElementById(id);
					if (element == null)
					{
						continue;
					}
					try
					{
						attribute.AddAttributeValue(element);
					}
					catch (System.Exception ex)
					{
						PMLogger.Instance.ErrorLog(GetType(), "Attribute " + attribute.Name + ": " + ex.Message);
					}
				}
			}
		}

		#endregion

		#region Relations

		private void ReadRelations(BPMNDiagram diagram, BPMNElement element, XmlElement node)
		{
			foreach (XmlElement attributeNode in Children(node, "attribute"))
			{
				string name = attributeNode.GetAttribute("name");
				// The link id of an event is taken before the relation check, since it is not one
				// of RelationNames.
				if (name == PelvoLin.ProcessModeler.Core.Output.SimpleXmlOutput.LinkIdName && element is BPMNEvent)
				{
					((BPMNEvent) element).SetLinkID(attributeNode.GetAttribute("value"));
					continue;
				}
				// Relations marked empty were already cleared while the BPMN attributes were read.
				if (!IsRelation(name) || attributeNode.GetAttribute("empty") == Boolean.TrueString)
				{
					continue;
				}
				BPMNElement other = diagram.ElementModel.GetElementById(attributeNode.GetAttribute("value"));
				if (other == null)
				{
					continue;
				}
				try
				{
					// SetRelation casts the elements, so a relation on the wrong kind of element
					// throws; the catch logs it and reading goes on.
					SetRelation(element, name, other);
				}
				catch (System.Exception ex)
				{
					PMLogger.Instance.ErrorLog(GetType(), "Relation " + name + ": " + ex.Message);
				}
			}
		}

		private static void SetRelation(BPMNElement element, string name, BPMNElement other)
		{
			// A name without a case does nothing; every name in RelationNames has one.
			switch (name)
			{
				case "SourceRef":
					((BPMNConnectingObject) element).SetSource(other);
					break;
				case "TargetRef":
					((BPMNConnectingObject) element).SetTarget(other);
					break;
				case "GraphicalElements":
					// Anything that is not a process is cast as a sub-process, so other owners
					// throw and are logged by ReadRelations.
					if (element is BPMNProcess)
					{
						((BPMNProcess) element).AddGraphicalElement(other);
					}
					else
					{
						((BPMNSubProcess) element).AddGraphicalElement(other);
					}
					break;
				case "Process":
					((BPMNPool) element).SetProcess((BPMNProcess) other);
					break;
				case "ParentPool":
					((BPMNLane) element).SetParentPool((BPMNPool) other);
					break;
				case "ParentLane":
					((BPMNLane) element).SetParentLane((BPMNLane) other);
					break;
				case "Pool":
					((BPMNFlowObject) element).SetPool((BPMNPool) other);
					break;
				case "AttachedTo":
					((BPMNIntermediateEvent) element).SetTarget((BPMNActivity) other);
					break;
				case "CompensatedActivity":
					((BPMNIntermediateEvent) element).SetActivity(other);
					break;
				case "TaskRef":
					((BPMNTask) element).SetTaskRef((BPMNTask) other);
					break;
				case "SubProcessRef":
					((BPMNSubProcess) element).SetSubProcessRef((BPMNSubProcess) other);
					break;
				case "ProcessRef":
					((BPMNSubProcess) element).SetProcessRef((BPMNProcess) other);
					break;
			}
		}

		#endregion

		#region User- and system-defined attributes

		private void ReadUserDefinedAttributes(BPMNObject holder, XmlElement section)
		{
			// Only top-level attribute nodes are read here; nested ones are read by
			// MakeUserDefinedAttribute.
			foreach (XmlElement node in Children(section, "attribute"))
			{
				UserDefinedAttribute attribute = MakeUserDefinedAttribute(node);
				if (attribute != null)
				{
					holder.AddUserDefinedAttribute(attribute);
				}
			}
		}

		private UserDefinedAttribute MakeUserDefinedAttribute(XmlElement node)
		{
			try
			{
				string type = node.GetAttribute("type");
				string value = node.GetAttribute("value");
				// An empty value becomes null and a missing type "String"; the description is null
				// only when the attribute is absent, so an empty one stays an empty string.
				UserDefinedAttribute attribute = new UserDefinedAttribute(node.GetAttribute("name"), value.Length == 0 ? null : value,
					type.Length == 0 ? "String" : type, null, node.HasAttribute("description") ? node.GetAttribute("description") : null);
				attribute.Format = ReadFormat(node, attribute);
				attribute.SetHyperlinks(ReadHyperlinks(node));
				// A child that fails is logged and left out while its parent is kept.
				foreach (XmlElement childNode in Children(node, "attribute"))
				{
					UserDefinedAttribute child = MakeUserDefinedAttribute(childNode);
					if (child != null)
					{
						attribute.AddChild(child);
					}
				}
				return attribute;
			}
			catch (System.Exception ex)
			{
				PMLogger.Instance.ErrorLog(GetType(), "User-defined attribute " + node.GetAttribute("name") + ": " + ex.Message);
				return null;
			}
		}

		private void ReadSystemDefinedAttributes(BPMNObject holder, XmlElement section)
		{
			foreach (XmlElement node in Children(section, "attribute"))
			{
				SystemDefinedAttribute attribute = MakeSystemDefinedAttribute(node);
				if (attribute != null)
				{
					holder.AddSystemDefinedAttribute(attribute);
				}
			}
		}

		private SystemDefinedAttribute MakeSystemDefinedAttribute(XmlElement node)
		{
			try
			{
				// The type comes from the name; whatever this throws is caught below, which logs
				// and drops the attribute.
				SystemDefinedAttribute attribute = new SystemDefinedAttribute(SystemDefinedAttribute.NameToType(node.GetAttribute("name"), false));
				string value = node.GetAttribute("value");
				// Empty text is set only on String attributes; other types keep their default
				// value.
				if (value.Length > 0 || attribute.ValType == "String")
				{
					attribute.Value = value;
				}
				attribute.Format = ReadFormat(node, attribute);
				attribute.SetHyperlinks(ReadHyperlinks(node));
				foreach (XmlElement childNode in Children(node, "attribute"))
				{
					SystemDefinedAttribute child = MakeSystemDefinedAttribute(childNode);
					if (child != null)
					{
						attribute.AddChild(child);
					}
				}
				return attribute;
			}
			catch (System.Exception ex)
			{
				PMLogger.Instance.ErrorLog(GetType(), "System-defined attribute " + node.GetAttribute("name") + ": " + ex.Message);
				return null;
			}
		}

		private static AttributeFormat ReadFormat(XmlElement node, object owner)
		{
			// Without a format attribute the attribute gets no format at all.
			if (!node.HasAttribute("format"))
			{
				return null;
			}
			// Parsing ignores case; an unknown format name throws, and the caller's catch drops
			// the whole attribute.
			AttributeFormat format = new AttributeFormat(owner, (AttributeFormat.FormatType) Enum.Parse(typeof(AttributeFormat.FormatType), node.GetAttribute("format"), true));
			int places;
			// Invariant culture: a missing or non-numeric value keeps the format's default places.
			if (int.TryParse(node.GetAttribute("decimal-places"), NumberStyles.Integer, CultureInfo.InvariantCulture, out places))
			{
				format.DecimalPlaces = places;
			}
			if (node.HasAttribute("custom-format"))
			{
				format.CustomFormat = node.GetAttribute("custom-format");
			}
			// Only the exact text "True" marks a KPI.
			format.IsKPI = node.GetAttribute("kpi") == Boolean.TrueString;
			double number;
			// Float style without thousands allows "1.5" and "1e2" but rejects "1,5", which leaves
			// the critical value unset.
			if (double.TryParse(node.GetAttribute("critical-value"), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				format.CriticalValue = number;
			}
			if (double.TryParse(node.GetAttribute("standard-deviation"), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				format.StandardDeviationInPercent = number;
			}
			if (node.HasAttribute("formula"))
			{
				format.Formula = node.GetAttribute("formula");
			}
			return format;
		}

		private static ArrayList ReadHyperlinks(XmlElement node)
		{
			ArrayList hyperlinks = new ArrayList();
			foreach (XmlElement link in Children(node, "hyperlink"))
			{
				// A missing address or description becomes an empty string.
				hyperlinks.Add(new Hyperlink(link.GetAttribute("address"), link.GetAttribute("desc")));
			}
			return hyperlinks;
		}

		#endregion

		#region Graphics

		// The pages and shapes of the graphics XML, each shape given to the element of its id.
		private void ReadGraphics(BPMNDiagram diagram, XmlElement visio)
		{
			PMDrawing drawing = diagram.PMDrawing;
			// The template version is changed only when given, otherwise the drawing's own value
			// stays.
			if (visio.HasAttribute("templateVersion"))
			{
				drawing.TemplateVersion = visio.GetAttribute("templateVersion");
			}
			// Edge ends are joined after all pages are read, because an edge may name a shape that
			// comes later or on another page.
			Hashtable shapesById = new Hashtable();
			Hashtable edges = new Hashtable();
			foreach (XmlElement pageNode in Children(visio, "page"))
			{
				PMPage page = new PMPage();
				page.PageId = pageNode.HasAttribute("id") ? pageNode.GetAttribute("id") : null;
				page.Name = pageNode.GetAttribute("name");
				page.LogicalId = pageNode.HasAttribute("logicalId") ? pageNode.GetAttribute("logicalId") : null;
				// Number gives 0 for missing text, and the cast truncates: "12.7" becomes 12.
				page.PhysicalId = (int) Number(pageNode, "physicalId");
				page.PositionX = (int) Number(pageNode, "x");
				page.PositionY = (int) Number(pageNode, "y");
				page.Size = new SizeF(Number(pageNode, "width"), Number(pageNode, "height"));
				drawing.AddPMPage(page);
				foreach (XmlElement shapeNode in Children(pageNode, "shape"))
				{
					int shapeType = (int) Number(shapeNode, "type");
					// A shape type that MakePmShape does not know is skipped, so edges naming its
					// id get a null end.
					PMShape shape = PMShape.MakePmShape(shapeType);
					if (shape == null)
					{
						continue;
					}
					shape.ShapeType = shapeType;
					shape.ShapeId = shapeNode.HasAttribute("id") ? shapeNode.GetAttribute("id") : null;
					if (shape is PMShape1D)
					{
						((PMShape1D) shape).Start = new PointF(Number(shapeNode, "x1"), Number(shapeNode, "y1"));
						((PMShape1D) shape).End = new PointF(Number(shapeNode, "x2"), Number(shapeNode, "y2"));
						edges[shape] = shapeNode;
					}
					else if (shape is PMShape2D)
					{
						((PMShape2D) shape).Location = new PointF(Number(shapeNode, "x"), Number(shapeNode, "y"));
						((PMShape2D) shape).Size = new SizeF(Number(shapeNode, "width"), Number(shapeNode, "height"));
						if (shape is PMShapeSwimlane)
						{
							((PMShapeSwimlane) shape).HorizontalDescription = shapeNode.GetAttribute("horizontal") == Boolean.TrueString;
							((PMShapeSwimlane) shape).HeightOfDescription = Number(shapeNode, "descriptionHeight");
						}
					}
					page.AddPMShape(shape);
					// A shape whose element id is unknown still stays on its page, tied to no
					// element.
					BPMNElement element = diagram.ElementModel.GetElementById(shapeNode.GetAttribute("element"));
					if (element != null)
					{
						element.AddPMShape(shape);
					}
					if (shape.ShapeId != null)
					{
						// With duplicate shape ids the later shape wins.
						shapesById[shape.ShapeId] = shape;
					}
				}
			}
			foreach (DictionaryEntry entry in edges)
			{
				PMShape1D edge = (PMShape1D) entry.Key;
				XmlElement shapeNode = (XmlElement) entry.Value;
				// Hashtable lookups give null for unknown or missing ids, leaving that edge end
				// null.
				edge.Source = (PMShape) shapesById[shapeNode.GetAttribute("source")];
				edge.Target = (PMShape) shapesById[shapeNode.GetAttribute("target")];
			}
		}

		private static float Number(XmlElement node, string name)
		{
			float value;
			// Missing or unparsable text gives 0: "abc" gives 0, "1e2" gives 100.
			if (float.TryParse(node.GetAttribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				return value;
			}
			return 0;
		}

		#endregion
	}
}
