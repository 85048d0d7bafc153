using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Core.Output
{
	/// <summary>
	/// Writes a diagram as simple XML: a "diagram" element (with the format version and the
	/// diagram's edition) holding
	/// - "bpmn": the diagram's BPMN attributes and one "element" (with its type) per element with
	///   its BPMN attributes and its relations to other elements (attributes whose value is the
	///   other element's id: Source, Target, GraphicalElements, Process, ParentPool, ParentLane,
	///   Pool, AttachedTo, CompensatedActivity, TaskRef, SubProcessRef, ProcessRef) and the link id
	/// of link events (LinkID),
	/// - "user" and "system": the user- and system-defined attributes of the diagram, and of each
	///   element in an "element-ref" with its id,
	/// each attribute an "attribute" element (name, type, value, format) with its hyperlinks and
	/// child attributes nested. The graphics (pages and shapes) are written apart ("visio").
	/// </summary>
	public class SimpleXmlOutput
	{
		/// <summary>
		/// The version of the format this class writes.
		/// </summary>
		public const string Version = "5.0.1200";

		/// <summary>
		/// The name under which the link id of a link event is written.
		/// </summary>
		internal const string LinkIdName = "LinkID";

		/// <summary>
		/// The diagram as a "diagram" element that is not part of its document (so that paths
		/// such as "/bpmn/element" start at it). withAttributes writes the user- and
		/// system-defined attributes; withLocalizedNames adds the localized names of the types
		/// and attributes for readers of the XML.
		/// </summary>
		public XmlNode GetXmlDiagramNode(BPMNDiagram diagram, bool withAttributes, bool withLocalizedNames)
		{
			return MakeDiagramElement(new XmlDocument(), diagram, ((BPMNObject) diagram).ElementModel.Elements, withAttributes, withLocalizedNames);
		}

		/// <summary>
		/// The simple XML of the diagram as Base64 of its UTF-8 text.
		/// </summary>
		public string GetXmlDiagramBase64Encoded(BPMNDiagram diagram, bool withAttributes, bool withLocalizedNames)
		{
			XmlDocument document = new XmlDocument();
			document.AppendChild(MakeDiagramElement(document, diagram, ((BPMNObject) diagram).ElementModel.Elements, withAttributes, withLocalizedNames));
			return Convert.ToBase64String(ToBytes(document, new UTF8Encoding(false)));
		}

		/// <summary>
		/// The graphics of the diagram: its pages with their shapes, as a "visio" element that is
		/// not part of its document.
		/// </summary>
		public XmlNode GetXmlVisioNode(BPMNDiagram diagram)
		{
			ArrayList shapes = new ArrayList();
			foreach (PMPage page in diagram.PMDrawing.PMPages)
			{
				shapes.AddRange(page.PMShapes);
			}
			return MakeVisioElement(new XmlDocument(), diagram.PMDrawing, shapes);
		}

		/// <summary>
		/// Saves the whole diagram to the file in the encoding. stripped leaves out the user- and
		/// system-defined attributes; withVisio also saves the graphics to the file of the same
		/// name with "-visio" before the extension.
		/// </summary>
		public void SaveXmlDiagramAs(BPMNDiagram diagram, string fileName, Encoding encoding, bool stripped, bool withLocalizedNames, bool withVisio)
		{
			ArrayList shapes = new ArrayList();
			foreach (PMPage page in diagram.PMDrawing.PMPages)
			{
				shapes.AddRange(page.PMShapes);
			}
			Save(diagram, ((BPMNObject) diagram).ElementModel.Elements, shapes, fileName, encoding, stripped, withLocalizedNames, withVisio);
		}

		/// <summary>
		/// Saves the given elements of the diagram (and, withVisio, the given shapes) as
		/// SaveXmlDiagramAs saves a whole diagram; relations to elements left out are not written.
		/// </summary>
		public void SaveXmlElementsAs(BPMNDiagram diagram, ICollection elements, ICollection shapes, string fileName, Encoding encoding, bool stripped, bool withLocalizedNames, bool withVisio)
		{
			Save(diagram, elements, shapes, fileName, encoding, stripped, withLocalizedNames, withVisio);
		}

		/// <summary>
		/// The name of the graphics file that goes with a simple XML file: "-visio" before the
		/// extension.
		/// </summary>
		public static string VisioFileName(string fileName)
		{
			int dot = fileName.LastIndexOf('.');
			int slash = Math.Max(fileName.LastIndexOf('/'), fileName.LastIndexOf('\\'));
			if (dot <= slash)
			{
				return fileName + "-visio";
			}
			return fileName.Insert(dot, "-visio");
		}

		private void Save(BPMNDiagram diagram, ICollection elements, ICollection shapes, string fileName, Encoding encoding, bool stripped, bool withLocalizedNames, bool withVisio)
		{
			if (encoding == null)
			{
				encoding = new UTF8Encoding(false);
			}
			XmlDocument document = new XmlDocument();
			document.AppendChild(document.CreateXmlDeclaration("1.0", encoding.WebName, null));
			document.AppendChild(MakeDiagramElement(document, diagram, elements, !stripped, withLocalizedNames));
			File.WriteAllBytes(fileName, ToBytes(document, encoding));
			if (withVisio)
			{
				XmlDocument visioDocument = new XmlDocument();
				visioDocument.AppendChild(visioDocument.CreateXmlDeclaration("1.0", encoding.WebName, null));
				visioDocument.AppendChild(MakeVisioElement(visioDocument, diagram.PMDrawing, shapes));
				File.WriteAllBytes(VisioFileName(fileName), ToBytes(visioDocument, encoding));
			}
		}

		private static byte[] ToBytes(XmlDocument document, Encoding encoding)
		{
			MemoryStream stream = new MemoryStream();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = encoding;
			settings.Indent = true;
			using (XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				document.Save(writer);
			}
			return stream.ToArray();
		}

		#region Diagram

		private XmlElement MakeDiagramElement(XmlDocument document, BPMNDiagram diagram, ICollection elements, bool withAttributes, bool withLocalizedNames)
		{
			ArrayList written = new ArrayList(elements);
			XmlElement root = document.CreateElement("diagram");
			root.SetAttribute("version", Version);
			root.SetAttribute("edition", diagram.Edition.ToString());

			XmlElement bpmn = document.CreateElement("bpmn");
			root.AppendChild(bpmn);
			WriteBpmnAttributes(bpmn, diagram, null, withLocalizedNames);
			foreach (BPMNElement element in written)
			{
				XmlElement elementNode = document.CreateElement("element");
				elementNode.SetAttribute("type", element.Name);
				if (withLocalizedNames)
				{
					elementNode.SetAttribute("localized-type", element.LocalizedName);
				}
				Hashtable relations = Relations(element, written);
				WriteBpmnAttributes(elementNode, element, relations, withLocalizedNames);
				if (element is BPMNEvent && ((BPMNEvent) element).GetLinkID() != null)
				{
					XmlElement linkNode = document.CreateElement("attribute");
					linkNode.SetAttribute("name", LinkIdName);
					linkNode.SetAttribute("type", "String");
					linkNode.SetAttribute("value", ((BPMNEvent) element).GetLinkID());
					elementNode.AppendChild(linkNode);
				}
				foreach (DictionaryEntry relation in relations)
				{
					foreach (BPMNElement other in (ArrayList) relation.Value)
					{
						XmlElement relationNode = document.CreateElement("attribute");
						relationNode.SetAttribute("name", (string) relation.Key);
						relationNode.SetAttribute("type", other.Name);
						relationNode.SetAttribute("value", other.GetId());
						elementNode.AppendChild(relationNode);
					}
				}
				bpmn.AppendChild(elementNode);
			}

			if (withAttributes)
			{
				XmlElement user = document.CreateElement("user");
				root.AppendChild(user);
				XmlElement system = document.CreateElement("system");
				root.AppendChild(system);
				WriteUserDefinedAttributes(user, diagram.GetUserDefinedAttributesCollection());
				WriteSystemDefinedAttributes(system, diagram.GetSystemDefinedAttributesCollection());
				foreach (BPMNElement element in written)
				{
					if (element.GetUserDefinedAttributesCollection().Count > 0)
					{
						XmlElement reference = document.CreateElement("element-ref");
						reference.SetAttribute("ref-id", element.GetId());
						WriteUserDefinedAttributes(reference, element.GetUserDefinedAttributesCollection());
						user.AppendChild(reference);
					}
					if (element.GetSystemDefinedAttributesCollection().Count > 0)
					{
						XmlElement reference = document.CreateElement("element-ref");
						reference.SetAttribute("ref-id", element.GetId());
						WriteSystemDefinedAttributes(reference, element.GetSystemDefinedAttributesCollection());
						system.AppendChild(reference);
					}
				}
			}
			return root;
		}

		/// <summary>
		/// The elements an element refers to by the model's relations, by relation name; only
		/// those among the written elements.
		/// </summary>
		internal static Hashtable Relations(BPMNElement element, IList written)
		{
			Hashtable relations = new Hashtable();
			if (element is BPMNConnectingObject)
			{
				AddRelation(relations, "SourceRef", ((BPMNConnectingObject) element).GetSource(), written);
				AddRelation(relations, "TargetRef", ((BPMNConnectingObject) element).GetTarget(), written);
			}
			if (element is IBPMNGraphicalElementsCollection)
			{
				ArrayList children = element is BPMNProcess ? ((BPMNProcess) element).GetGraphicalElements() : ((BPMNSubProcess) element).GetGraphicalElements();
				foreach (BPMNElement child in children)
				{
					AddRelation(relations, "GraphicalElements", child, written);
				}
			}
			if (element is BPMNPool)
			{
				AddRelation(relations, "Process", ((BPMNPool) element).GetProcess(), written);
			}
			if (element is BPMNLane)
			{
				if (((BPMNLane) element).GetParentLane() != null)
				{
					AddRelation(relations, "ParentLane", ((BPMNLane) element).GetParentLane(), written);
				}
				else
				{
					AddRelation(relations, "ParentPool", ((BPMNLane) element).GetParentPool(), written);
				}
			}
			if (element is BPMNFlowObject)
			{
				AddRelation(relations, "Pool", ((BPMNFlowObject) element).GetPool(), written);
			}
			if (element is BPMNIntermediateEvent)
			{
				AddRelation(relations, "AttachedTo", ((BPMNIntermediateEvent) element).GetTarget(), written);
				AddRelation(relations, "CompensatedActivity", ((BPMNIntermediateEvent) element).GetActivity(), written);
			}
			if (element is BPMNTask)
			{
				AddRelation(relations, "TaskRef", ((BPMNTask) element).GetTaskRef(), written);
			}
			if (element is BPMNSubProcess)
			{
				AddRelation(relations, "SubProcessRef", ((BPMNSubProcess) element).GetSubProcessRef(), written);
				AddRelation(relations, "ProcessRef", ((BPMNSubProcess) element).GetProcessRef(), written);
			}
			return relations;
		}

		private static void AddRelation(Hashtable relations, string name, BPMNElement other, IList written)
		{
			if (other == null || !written.Contains(other))
			{
				return;
			}
			ArrayList others = (ArrayList) relations[name];
			if (others == null)
			{
				others = new ArrayList();
				relations[name] = others;
			}
			others.Add(other);
		}

		// Each BPMN attribute as one "attribute" per value; an attribute without values as one
		// with empty="True". Attributes that a relation of the same name stands for are left to
		// the relation.
		private void WriteBpmnAttributes(XmlElement parent, BPMNObject bpmnObject, Hashtable relations, bool withLocalizedNames)
		{
			XmlDocument document = parent.OwnerDocument;
			foreach (BPMNAttribute attribute in bpmnObject.GetAttributesCollection())
			{
				if (relations != null && relations.Contains(attribute.Name))
				{
					continue;
				}
				ArrayList values = attribute.GetAttributeValuesCollection();
				if (values.Count == 0)
				{
					XmlElement empty = document.CreateElement("attribute");
					empty.SetAttribute("name", attribute.Name);
					empty.SetAttribute("type", attribute.TypeRefName);
					empty.SetAttribute("empty", Boolean.TrueString);
					parent.AppendChild(empty);
					continue;
				}
				foreach (IBPMNAttributeValue value in values)
				{
					XmlElement node = document.CreateElement("attribute");
					node.SetAttribute("name", attribute.Name);
					if (withLocalizedNames)
					{
						node.SetAttribute("localized-name", attribute.LocalizedName);
					}
					if (value is BPMNBasicType)
					{
						node.SetAttribute("type", ((BPMNBasicType) value).TypeName);
						node.SetAttribute("value", value.ToString());
					}
					else if (value is BPMNElement)
					{
						node.SetAttribute("type", ((BPMNElement) value).Name);
						node.SetAttribute("value", ((BPMNElement) value).GetId());
					}
					else if (value is BPMNObject)
					{
						node.SetAttribute("type", ((BPMNObject) value).Name);
						WriteBpmnAttributes(node, (BPMNObject) value, null, withLocalizedNames);
					}
					else
					{
						node.SetAttribute("type", attribute.TypeRefName);
						node.SetAttribute("value", Convert.ToString(value, CultureInfo.InvariantCulture));
					}
					parent.AppendChild(node);
				}
			}
		}

		private void WriteUserDefinedAttributes(XmlElement parent, ICollection attributes)
		{
			foreach (UserDefinedAttribute attribute in attributes)
			{
				XmlElement node = parent.OwnerDocument.CreateElement("attribute");
				node.SetAttribute("name", attribute.Name);
				node.SetAttribute("type", attribute.Type);
				node.SetAttribute("value", ValueText(attribute.Value));
				if (attribute.Description != null)
				{
					node.SetAttribute("description", attribute.Description);
				}
				WriteFormat(node, attribute.Format);
				WriteHyperlinks(node, attribute.GetHyperlinksCollection());
				WriteUserDefinedAttributes(node, attribute.GetChildsCollection());
				parent.AppendChild(node);
			}
		}

		private void WriteSystemDefinedAttributes(XmlElement parent, ICollection attributes)
		{
			foreach (SystemDefinedAttribute attribute in attributes)
			{
				XmlElement node = parent.OwnerDocument.CreateElement("attribute");
				node.SetAttribute("name", attribute.Name);
				node.SetAttribute("type", attribute.ValType);
				node.SetAttribute("value", ValueText(attribute.Value));
				WriteFormat(node, attribute.Format);
				WriteHyperlinks(node, attribute.GetHyperlinksCollection());
				WriteSystemDefinedAttributes(node, attribute.GetChildsCollection());
				parent.AppendChild(node);
			}
		}

		private static string ValueText(object value)
		{
			if (value == null)
			{
				return string.Empty;
			}
			if (value is DateTime)
			{
				return ((DateTime) value).ToString("s", CultureInfo.InvariantCulture);
			}
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		private static void WriteFormat(XmlElement node, AttributeFormat format)
		{
			if (format == null)
			{
				return;
			}
			node.SetAttribute("format", format.Type.ToString());
			node.SetAttribute("decimal-places", format.DecimalPlaces.ToString(CultureInfo.InvariantCulture));
			if (format.CustomFormat != null)
			{
				node.SetAttribute("custom-format", format.CustomFormat);
			}
			if (format.IsKPI)
			{
				node.SetAttribute("kpi", Boolean.TrueString);
			}
			if (format.CriticalValue != 0)
			{
				node.SetAttribute("critical-value", format.CriticalValue.ToString("R", CultureInfo.InvariantCulture));
			}
			if (format.StandardDeviationInPercent != 0)
			{
				node.SetAttribute("standard-deviation", format.StandardDeviationInPercent.ToString("R", CultureInfo.InvariantCulture));
			}
			if (format.Formula != null)
			{
				node.SetAttribute("formula", format.Formula.ToString());
			}
		}

		private static void WriteHyperlinks(XmlElement node, ICollection hyperlinks)
		{
			if (hyperlinks == null)
			{
				return;
			}
			foreach (Hyperlink hyperlink in hyperlinks)
			{
				XmlElement link = node.OwnerDocument.CreateElement("hyperlink");
				link.SetAttribute("address", hyperlink.URI == null ? string.Empty : hyperlink.URI);
				link.SetAttribute("desc", hyperlink.Description == null ? string.Empty : hyperlink.Description);
				node.AppendChild(link);
			}
		}

		#endregion

		#region Graphics

		private static XmlElement MakeVisioElement(XmlDocument document, PMDrawing drawing, ICollection shapes)
		{
			ArrayList written = new ArrayList(shapes);
			XmlElement root = document.CreateElement("visio");
			root.SetAttribute("version", Version);
			if (drawing.TemplateVersion != null)
			{
				root.SetAttribute("templateVersion", drawing.TemplateVersion);
			}
			foreach (PMPage page in drawing.PMPages)
			{
				XmlElement pageNode = document.CreateElement("page");
				SetIfNotNull(pageNode, "id", page.PageId);
				SetIfNotNull(pageNode, "name", page.Name);
				SetIfNotNull(pageNode, "logicalId", page.LogicalId);
				pageNode.SetAttribute("physicalId", page.PhysicalId.ToString(CultureInfo.InvariantCulture));
				pageNode.SetAttribute("x", page.PositionX.ToString(CultureInfo.InvariantCulture));
				pageNode.SetAttribute("y", page.PositionY.ToString(CultureInfo.InvariantCulture));
				pageNode.SetAttribute("width", Number(page.Size.Width));
				pageNode.SetAttribute("height", Number(page.Size.Height));
				foreach (PMShape shape in page.PMShapes)
				{
					if (!written.Contains(shape))
					{
						continue;
					}
					XmlElement shapeNode = document.CreateElement("shape");
					shapeNode.SetAttribute("type", shape.ShapeType.ToString(CultureInfo.InvariantCulture));
					SetIfNotNull(shapeNode, "id", shape.ShapeId);
					if (shape.Element != null)
					{
						shapeNode.SetAttribute("element", shape.Element.GetId());
					}
					if (shape is PMShape1D)
					{
						PMShape1D edge = (PMShape1D) shape;
						shapeNode.SetAttribute("x1", Number(edge.Start.X));
						shapeNode.SetAttribute("y1", Number(edge.Start.Y));
						shapeNode.SetAttribute("x2", Number(edge.End.X));
						shapeNode.SetAttribute("y2", Number(edge.End.Y));
						if (edge.Source != null && written.Contains(edge.Source))
						{
							SetIfNotNull(shapeNode, "source", edge.Source.ShapeId);
						}
						if (edge.Target != null && written.Contains(edge.Target))
						{
							SetIfNotNull(shapeNode, "target", edge.Target.ShapeId);
						}
					}
					else if (shape is PMShape2D)
					{
						PMShape2D box = (PMShape2D) shape;
						shapeNode.SetAttribute("x", Number(box.Location.X));
						shapeNode.SetAttribute("y", Number(box.Location.Y));
						shapeNode.SetAttribute("width", Number(box.Size.Width));
						shapeNode.SetAttribute("height", Number(box.Size.Height));
						if (shape is PMShapeSwimlane)
						{
							shapeNode.SetAttribute("horizontal", ((PMShapeSwimlane) shape).HorizontalDescription.ToString());
							shapeNode.SetAttribute("descriptionHeight", Number(((PMShapeSwimlane) shape).HeightOfDescription));
						}
					}
					pageNode.AppendChild(shapeNode);
				}
				root.AppendChild(pageNode);
			}
			return root;
		}

		private static void SetIfNotNull(XmlElement node, string name, string value)
		{
			if (value != null)
			{
				node.SetAttribute(name, value);
			}
		}

		private static string Number(float value)
		{
			return value.ToString("R", CultureInfo.InvariantCulture);
		}

		#endregion
	}
}
