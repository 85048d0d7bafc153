using System.IO;
using System.Xml;

using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.Validation.Violations;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS
{
	/// <summary>
	/// Represents an implementation of a BPMN model based on XLANG/s.
	/// </summary>
	public class XLANGSImplementation : Implementation
	{
		/// <summary>
		/// Designer data in an orchestration file sits between free text before this tag and free
		/// text after the closing MetaModel tag.
		/// </summary>
		private const string XmlStartTag = "<?xml";
		private const string MetaModelStartTag = "<om:MetaModel";
		private const string MetaModelEndTag = "</om:MetaModel>";

		private XLANGSDocument xlangsDocument;
		/// <summary>
		/// Defaults apply until an import or a file read supplies other text, and come back when
		/// the content is deleted.
		/// </summary>
		private string preXmlData = DefaultPreXmlData;
		private string postXmlData = DefaultPostXmlData;

		/// <summary>
		/// Constructs a new instance of XLANGSImplementation on import.
		/// </summary>
		/// <param name="implementationElement">The root element of this implementation instance.</param>
		public XLANGSImplementation(XmlElement implementationElement) : base(ImplementationTechnologie.XLANGS, implementationElement)
		{
			// This constructor is only called by BPMNFile when implementation information exists for a process.
			if ((implementationElement.FirstChild != null) && implementationElement.FirstChild.LocalName.Equals("MetaModel"))
			{
				// The MetaModel element is imported as a deep copy, so later edits to the XLANG/s
				// document leave the BPMN file element untouched.
				xlangsDocument = new XLANGSDocument();
				xlangsDocument.AppendChild(xlangsDocument.ImportNode(implementationElement.FirstChild, true));
				// Missing attributes keep the defaults, so an older BPMN file without them still
				// writes a valid wrapper.
				if (implementationElement.HasAttribute("preXmlData"))
				{
					preXmlData = implementationElement.GetAttribute("preXmlData");
				}
				if (implementationElement.HasAttribute("postXmlData"))
				{
					postXmlData = implementationElement.GetAttribute("postXmlData");
				}
			}
		}

		/// <summary>
		/// Constructs a new instance of XLANGSImplementation.
		/// </summary>
		/// <param name="state"></param>
		/// <param name="xlangsDocument"></param>
		/// <param name="preXmlData"></param>
		/// <param name="postXmlData"></param>
		public XLANGSImplementation(ImplementationState state, XLANGSDocument xlangsDocument, string preXmlData, string postXmlData) : base(ImplementationTechnologie.XLANGS, state, "1.3", xlangsDocument.XlangsMetaModel.ServiceDeclaration.OidAttr)
		{
			this.xlangsDocument = xlangsDocument;
			this.preXmlData = preXmlData;
			this.postXmlData = postXmlData;
		}

		/// <summary>
		/// Constructs a new instance of XLANGSImplementation in export mode.
		/// </summary>
		/// <param name="state"></param>
		/// <param name="processId"></param>
		public XLANGSImplementation(ImplementationState state, string processId) : base(ImplementationTechnologie.XLANGS, state, "1.3", processId)
		{
		}

		/// <summary>
		/// A copy constructor.
		/// </summary>
		/// <param name="other">The instance to copy from.</param>
		public XLANGSImplementation(XLANGSImplementation other) : base(other)
		{
			// The document is cloned so that edits to the copy do not reach the original; a null
			// document stays null.
			this.xlangsDocument = (other.xlangsDocument != null) ? (XLANGSDocument) other.xlangsDocument.Clone() : null;
			this.preXmlData = other.preXmlData;
			this.postXmlData = other.postXmlData;
		}
		
		/// <summary>
		/// Clone implementation.
		/// </summary>
		/// <returns></returns>
		public override Implementation Clone()
		{
			return new XLANGSImplementation(this);
		}

		/// <summary>
		/// Returns the displaytext of the implementation.
		/// </summary>
		public override string Name
		{
			get
			{
				// A document loaded without a MetaModel root falls back to the localized unnamed
				// text.
				if ((xlangsDocument != null) && (xlangsDocument.XlangsMetaModel != null))
				{
					 return xlangsDocument.XlangsMetaModel.ServiceDeclaration.NameProperty;
				}
				else
				{
					return CoreResourceHelper.Instance.GetStringValue("pm.element.displaytext.unnamed");
				}
			}
		}

		/// <summary>
		/// Returns the content of the implementation.
		/// </summary>
		protected override XmlElement ImplementationContent
		{
			get
			{
				return (xlangsDocument != null) ? xlangsDocument.DocumentElement : null;
			}
		}

		/// <summary>
		/// Deletes the content of the implementation.
		/// </summary>
		protected override void DeleteContent()
		{
			xlangsDocument = null;
			preXmlData = DefaultPreXmlData;
			postXmlData = DefaultPostXmlData;
		}

		/// <summary>
		/// Undates the BPMN file contrribution of this instance.
		/// </summary>
		/// <param name="implementationElement">The implementation element(s) of the BPMN XML file.</param>
		protected override void UpdateXmlElement(XmlElement implementationElement)
		{
			// Only the wrapper text is written here; the XML content itself is supplied through
			// ImplementationContent.
			implementationElement.SetAttribute("preXmlData", this.preXmlData);
			implementationElement.SetAttribute("postXmlData", this.postXmlData);
		}

		/// <summary>
		/// The <see cref="XLANGSDocument"/>.
		/// </summary>
		public XLANGSDocument XlangsDocument
		{
			get
			{
				return this.xlangsDocument;
			}
		}

		/// <summary>
		/// The pre xml data.
		/// </summary>
		public string PreXmlData
		{
			get
			{
				return preXmlData;
			}
		}

		/// <summary>
		/// The post xml data.
		/// </summary>
		public string PostXmlData
		{
			get
			{
				return postXmlData;
			}
		}
		
		/// <summary>
		/// Indicates whether there has been a change of the implementation.
		/// </summary>
		/// <param name="implementation">The old implementation to check.</param>
		/// <returns>True if implementations differ.</returns>
		public override bool ImplementationChanged(Implementation implementation)
		{
			// Any other implementation type, including null, counts as a change.
			if (!(implementation is XLANGSImplementation))
			{
				return true;
			}

			XLANGSDocument otherDocument = ((XLANGSImplementation) implementation).xlangsDocument;
			// Two empty implementations are equal; exactly one empty one is a change.
			if ((this.xlangsDocument == null) && (otherDocument == null))
			{
				return false;
			}

			if ((this.xlangsDocument == null) || (otherDocument == null))
			{
				return true;
			}

			return this.xlangsDocument.ImplementationChanged(otherDocument);
		}

		/// <summary>
		/// Checks materialization rules with XLANGS specific semantic.
		/// </summary>
		/// <param name="bpmnDiagram"></param>
		/// <returns>A list of violations. This list is empty when no violation occur.</returns>
		public override System.Collections.ArrayList CheckImportRules(BPMNDiagram bpmnDiagram)
		{
			System.Collections.ArrayList rv = new System.Collections.ArrayList();

			if (xlangsDocument != null)
			{
				// Unassignable elements are reported first, followed by the document's own rule
				// violations.
				foreach (XLANGSImplementationElement unassignableImplementationElement in GetUnassignableImplementationElements(bpmnDiagram))
				{
					rv.Add(new XLANGSImportRuleViolation(unassignableImplementationElement, XLANGSImportRuleType.UnassignableElement));
				}
				rv.AddRange(xlangsDocument.CheckImportRules(bpmnDiagram));
			}

			return rv;
		}
		
		/// <summary>
		/// Check of a BPMNProcess with XLANGS specific semantic.
		/// </summary>
		/// <param name="bpmnProcess"></param>
		public override void Validate(BPMNProcess bpmnProcess)
		{
			if (xlangsDocument != null)
			{
				// Any direct element that is still assignable marks the process as violating
				// TE000482.
				if (GetAssignableImplementationElements(GetDirectImplementationElements(bpmnProcess.ElementModel.Diagram)).Count > 0)
				{
					bpmnProcess.AddViolation(TViolationCode.TE000482);
				}
			}
		}

		/// <summary>
		/// Imports the implementation of a BPMN diagram.
		/// </summary>
		/// <param name="bpmnDiagram"></param>
		/// <returns>True if something has been soted in the model.</returns>
		public override bool ImportTo(BPMNDiagram bpmnDiagram)
		{
			if (xlangsDocument != null)
			{
				return xlangsDocument.ImportTo(bpmnDiagram);
			}
			return false;
		}

		/// <summary>
		/// Returns al direct elements of this implementation.
		/// </summary>
		/// <param name="bpmnDiagram"></param>
		/// <returns>Direct elements of this implementation.</returns>
		public override System.Collections.Hashtable GetDirectImplementationElements(BPMNDiagram bpmnDiagram)
		{
			System.Collections.Hashtable rv = new System.Collections.Hashtable();
			if (xlangsDocument != null)
			{
				foreach (BPMNElement bpmnElement in bpmnDiagram.ElementModel.Elements)
				{
					// Diagram elements are matched to implementation elements by their external
					// id, which equals the XLANG/s oid.
					XLANGSElement xlangsElement = xlangsDocument.GetElementByOid(bpmnElement.GetExternalId());
					if (xlangsElement != null)
					{
						XLANGSImplementationElement xlangsImplementationElement = new XLANGSImplementationElement(bpmnElement, xlangsElement);
						if (xlangsImplementationElement.IsDirectImplementationElement)
						{
							// Hashtable.Add throws if two diagram elements share an external id.
							rv.Add(bpmnElement.GetExternalId(), xlangsImplementationElement);
						}
					}
				}
			}
			return rv;
		}

		/// <summary>
		/// Returns all elements of this implementation that can't be assigned to a BPMN element.
		/// </summary>
		/// <param name="bpmnDiagram"></param>
		/// <returns>List of XLANGSImplementationElement instances.</returns>
		public override System.Collections.ArrayList GetUnassignableImplementationElements(BPMNDiagram bpmnDiagram)
		{
			System.Collections.ArrayList rv = new System.Collections.ArrayList();
			if ((xlangsDocument != null) && (xlangsDocument.XlangsMetaModel != null) && (xlangsDocument.XlangsMetaModel.ServiceBody != null))
			{
				System.Collections.Hashtable elementRegistry = new System.Collections.Hashtable();
				foreach (BPMNElement bpmnElement in bpmnDiagram.ElementModel.Elements)
				{
					// The indexer overwrites, so with duplicate external ids the last element
					// wins.
					elementRegistry[bpmnElement.GetExternalId()] = bpmnElement;
				}

				System.Collections.Hashtable assignableElements = GetAssignableImplementationElements(GetDirectImplementationElements(bpmnDiagram));

				GetUnassignableElements(xlangsDocument.XlangsMetaModel.ServiceBody.ChildNodes, elementRegistry, assignableElements, ref rv);
			}

			return rv;
		}

		/// <summary>
		/// Returns the unassignable elements recursively from the given <see cref="XmlNodeList"/>.
		/// </summary>
		/// <param name="xmlNodeList"></param>
		/// <param name="elementRegistry"></param>
		/// <param name="assignableElements"></param>
		/// <param name="unassignableImplementationElements"></param>
		private void GetUnassignableElements(XmlNodeList xmlNodeList, System.Collections.Hashtable elementRegistry, System.Collections.Hashtable assignableElements, ref System.Collections.ArrayList unassignableImplementationElements)
		{
			foreach (XmlNode xmlNode in xmlNodeList)
			{
				if (xmlNode is XLANGSElement)
				{
					XLANGSElement xlangsElement = (XLANGSElement) xmlNode;
					BPMNElement bpmnElement = null;
					bool isRepositoryLinkElement = false;
					// An element that maps onto a task or subprocess referencing a repository item
					// is treated as linked and is not descended into.
					if (elementRegistry.Contains(xlangsElement.OidAttr))
					{
						bpmnElement = (BPMNElement) elementRegistry[xlangsElement.OidAttr];
						isRepositoryLinkElement =
							((bpmnElement is BPMNTask) && (((BPMNTask) bpmnElement).HasRepositoryTaskRef()))
							||
							((bpmnElement is BPMNSubProcess) && (((BPMNSubProcess) bpmnElement).HasRepositoryProcessRef()));
					}
					// An element is reported only when no diagram element, no assignable element
					// and no registered implementation guid accounts for it.
					if ((bpmnElement == null) && !assignableElements.Contains(xlangsElement.OidAttr) && !ImplementationGuidRegistry.ContainsGuid(xlangsElement.OidAttr))
					{
						unassignableImplementationElements.Add(new XLANGSImplementationElement(null, xlangsElement));
					}
					// Recursion continues below matched non-Task elements that are not repository
					// links, or below elements whose oid is a registered derived guid; children of
					// everything else are not checked.
					if (((bpmnElement != null) && (xlangsElement.TypeAttr != "Task") && !(isRepositoryLinkElement)) || ImplementationGuidRegistry.ContainsDerivedGuid(xlangsElement.OidAttr))
					{
						GetUnassignableElements(xmlNode.ChildNodes, elementRegistry, assignableElements, ref unassignableImplementationElements);
					}
				}
			}
		}

		/// <summary>
		/// Checks whether a BPMN element is implemented.
		/// </summary>
		/// <param name="bpmnElement"></param>
		/// <returns></returns>
		public override bool IsImplemented(BPMNElement bpmnElement)
		{
			return (xlangsDocument != null) && (xlangsDocument.GetElementByOid(bpmnElement.GetExternalId()) != null);
		}

		/// <summary>
		/// Gets the default pre-xml data string.
		/// </summary>
		public static string DefaultPreXmlData
		{
			get
			{
				// The default wrapper puts the designer data inside a preprocessor block that
				// stops compilation if __DESIGNER_DATA is ever defined.
				return "#if __DESIGNER_DATA" + System.Environment.NewLine + "#error Do not define __DESIGNER_DATA." + System.Environment.NewLine;
			}
		}

		/// <summary>
		/// Gets the default post-xml data string.
		/// </summary>
		public static string DefaultPostXmlData
		{
			get
			{
				return System.Environment.NewLine + "#endif // __DESIGNER_DATA";
			}
		}

		/// <summary>
		/// Splits an orchestration file into the text before the metamodel, the metamodel XML and
		/// the text after it.
		/// </summary>
		public static XLANGSImplementation MakeXlangsImplementation(string filename)
		{
				string preMetaModel = string.Empty;
				string metaModel = string.Empty;
				string postMetaModel = string.Empty;
				StreamReader sr = null;
				string line;
				try
				{
					sr = File.OpenText(filename);

					// The lines before the first line beginning with "<?xml" or "<om:MetaModel"
					// are kept verbatim, each with its newline.
					while (((line = sr.ReadLine()) != null) && (!line.StartsWith(XmlStartTag)) && (!line.StartsWith(MetaModelStartTag)))
					{
						preMetaModel += line + System.Environment.NewLine;
					}
					if (line != null)
					{
						// Metamodel lines are joined without separators, so any line break inside
						// an XML text value is lost.
						metaModel += line;
						// The block ends at the first line ending with "</om:MetaModel>"; trailing
						// whitespace after the tag hides it and everything else is then read into
						// the metamodel.
						while (((line = sr.ReadLine()) != null) && (!line.EndsWith(MetaModelEndTag)))
						{
							metaModel += line;
						}
						if (line != null)
						{
							metaModel += line;
							while ((line = sr.ReadLine()) != null)
							{
								// The newline goes before each line, matching DefaultPostXmlData,
								// which starts with a newline.
								postMetaModel += System.Environment.NewLine + line;
							}
						}
					}
				}
				finally
				{
					if (sr != null)
					{
						sr.Close();
					}
				}

				XLANGSDocument xlangsDocument = new XLANGSDocument();
				// If no start tag is found the metamodel stays empty and LoadXml throws an
				// XmlException.
				xlangsDocument.LoadXml(metaModel);
				return new XLANGSImplementation(ImplementationState.Import, xlangsDocument, preMetaModel, postMetaModel);
		}

	}
}
