/*
 * Keeps the diagram's collection of Implementation objects together with a WSDL suite, and turns
 * them into an Implementations XML document and back, optionally Base64 encoded. Loading checks
 * the root's version attribute, fills the WSDL suite, clears the collection and rebuilds it from
 * every Implementation element. An XPDL import instead adds one XPDLImplementation for each split
 * document. Saving does the reverse: it writes the WSDL suite element and then each
 * implementation's element under a versioned root. After AddEvents subscribes it to an
 * EventProvider, diagram edits are forwarded to the implementations' GUID registries and XPDL
 * documents until RemoveEvents detaches it.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Interchange.XPDL;
using PelvoLin.ProcessModeler.Interchange.WSDL;

namespace PelvoLin.ProcessModeler.Interchange
{
	/// <summary>
	/// The DiagramImplementations object opens an xml document containing Implementation elements.
	/// </summary>
	public class DiagramImplementations : ImplementationCollection
	{
		/// <summary>
		/// The delegates are built once in the constructor, so AddEvents and RemoveEvents attach
		/// and detach the same handler objects.
		/// </summary>
		private ShapeEventHandler shapeRemovedEventHandler;
		private ShapeEventHandler shapeMovedEventHandler;
		private BpmnAttributeEventHandler bpmnAttributeChanged;
		private BpmnAttributeValueEventHandler bpmnAttributeValueRemoved;
		private SystemDefinedAttributeEventHandler systemDefinedAttributeBeforeRemove;
		private SystemDefinedAttributeEventHandler systemDefinedAttributeBeforeValueChange;
		
		/// <summary>
		/// Starts as an empty suite, so saving works even when nothing was loaded; loading replaces
		/// its contents only when the input holds exactly one WSDLSuite element.
		/// </summary>
		private WSDLSuite wsdlSuite = new WSDLSuite();
	
		public DiagramImplementations() : base() 
		{
			shapeRemovedEventHandler = new ShapeEventHandler(ShapeRemoved);
			shapeMovedEventHandler = new ShapeEventHandler(ShapeMoved);
			bpmnAttributeChanged = new BpmnAttributeEventHandler(BpmnAttributeChanged);
			bpmnAttributeValueRemoved  = new BpmnAttributeValueEventHandler(BpmnAttributeValueRemoved);
			systemDefinedAttributeBeforeRemove  = new SystemDefinedAttributeEventHandler(SystemDefinedAttributeBeforeRemove);
			systemDefinedAttributeBeforeValueChange = new SystemDefinedAttributeEventHandler(SystemDefinedAttributeBeforeValueChange);
		}

		/// <summary>
		/// Returns null only for null input. An empty string yields an empty instance because
		/// InitializeFromXml skips empty text, while malformed XML or a wrong version throws.
		/// </summary>
		public static DiagramImplementations MakeFromXml(string xmlImplementations)
		{
			if (xmlImplementations != null)
			{
				DiagramImplementations diagramImplementations = new DiagramImplementations();
				diagramImplementations.InitializeFromXml(xmlImplementations);
				return diagramImplementations;
			}
			return null;
		}

		public WSDLSuite WsdlSuite
		{
			get 
			{ 
				return wsdlSuite; 
			}
			set
			{
				wsdlSuite = value;
			}
		}

		/// <summary>
		/// Serializes CreateDocument's result in memory; GetXmlBase64Encoded builds on this, and
		/// InitializeFromXmlBase64Encoded reads that form back.
		/// </summary>
		public byte[] GetXmlByteArray() 
		{
			XmlDocument XmlDoc = CreateDocument();
			MemoryStream outStream = new MemoryStream(); 
			XmlDoc.Save(outStream);
			byte[] array = outStream.ToArray(); 
			outStream.Close(); 
			return array;
		}

		/// <summary>
		/// Builds a fresh document on every call from the current suite and collection. The root
		/// carries version 2.2.740, which is the only version InitializeFromXmlElement accepts, so
		/// the output can be loaded again.
		/// </summary>
		public XmlDocument CreateDocument()
		{
			XmlDocument xmlDocument = new XmlDocument();		

			// Declaration
			XmlProcessingInstruction declaration = 
				xmlDocument.CreateProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
			
			xmlDocument.AppendChild(declaration);

			// Implementations Root Element
			XmlElement implementationsElement = xmlDocument.CreateElement("Implementations");
			implementationsElement.SetAttribute(
				"version", "2.2.740");
			
			// WSDL Suite
			XmlDocument wsdlSuiteDocument = wsdlSuite.CreateDocument();
			// The suite's element belongs to a separate document, so it is imported with its whole
			// subtree (deep = true) before it is appended here.
			implementationsElement.AppendChild(xmlDocument.ImportNode((XmlElement)wsdlSuiteDocument.DocumentElement, true));

			// Implementations
			IEnumerator implementationsEnumerator = Implementations.GetEnumerator();
			while(implementationsEnumerator.MoveNext()) 
			{
				Implementation implementation = (Implementation) implementationsEnumerator.Current;
				implementationsElement.AppendChild(implementation.CreateXmlElement(xmlDocument));
			}
			
			// RemoveAll clears the document's existing children, leaving the Implementations
			// element as its single child and document element.
			xmlDocument.RemoveAll();
			xmlDocument.AppendChild(implementationsElement);			
			return xmlDocument;
		}

		public string GetXmlBase64Encoded()
		{
			byte[] array = GetXmlByteArray();
			return Convert.ToBase64String(array);
		}

		public void InitializeFromXml(string xmlImplementations) 
		{
			// Only initialize if input string has some contents
			if (xmlImplementations != null && xmlImplementations.Length > 0) 
			{
				XmlDocument xmlDocument = new XmlDocument();		
				xmlDocument.LoadXml(xmlImplementations);			
				InitializeFromXmlElement(xmlDocument.DocumentElement);
			}
		}

		/// <summary>
		/// Unlike InitializeFromXml, this does not clear the collection; each document returned by
		/// Split is appended as a new XPDLImplementation in Import state.
		/// </summary>
		public void InitializeFromImportXml(string xmlImport)
		{
			if (xmlImport != null && xmlImport.Length > 0) 
			{
				XPDLDocument xpdlDocument = new XPDLDocument();
				xpdlDocument.LoadXml(xmlImport);

				foreach (XPDLDocument document in xpdlDocument.Split())
				{
					AddImplementation(new XPDLImplementation(ImplementationState.Import, document));
				}
				
			}
		}

		/// <summary>
		/// The version must start with 2.2, and the text after its last dot must parse to 740. For
		/// example, 2.2.740 passes, 2.2.739 fails the comparison, 2.2 yields 2 and fails, and 2.2.x
		/// fails parsing. A missing attribute comes back as an empty string and fails the first
		/// test. Every failure is logged and thrown as an ArgumentException with the same localized
		/// message.
		/// </summary>
		private void InitializeFromXmlElement(XmlElement xmlElement)
		{
			string version = xmlElement.GetAttribute("version");
			if (version == null || version == "" || !version.StartsWith("2.2"))
			{
				ArgumentException argumentException = new ArgumentException(CoreResourceHelper.Instance.GetStringValue(
					"pm.back.sync.documents.input.version.unknown"));
				PMLogger.Instance.ErrorLog(argumentException.Message);
				throw argumentException;
			}
			int minorVersion;
			try 
			{
				// A parse failure is caught below and rethrown as the same ArgumentException, so
				// callers see one exception type for every version problem.
				minorVersion = Convert.ToInt32(version.Substring(version.LastIndexOf(".") + 1));
			}
			catch (Exception e) 
			{				
				PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);
				ArgumentException argumentException = new ArgumentException(CoreResourceHelper.Instance.GetStringValue(
					"pm.back.sync.documents.input.version.unknown"));
				PMLogger.Instance.ErrorLog(argumentException.Message);
				throw argumentException;
			}
			if (minorVersion != 740)
			{
				ArgumentException argumentException = new ArgumentException(CoreResourceHelper.Instance.GetStringValue(
					"pm.back.sync.documents.input.version.unknown"));
				PMLogger.Instance.ErrorLog(argumentException.Message);
				throw argumentException;
			}

			// Init Wsdl Suite
			XmlNodeList wsdlSuiteNodes = xmlElement.GetElementsByTagName("WSDLSuite");
			if(wsdlSuiteNodes.Count == 1 && wsdlSuiteNodes[0] is XmlElement)
			{
				wsdlSuite.InitializeFromXmlElement((XmlElement) wsdlSuiteNodes[0]);
			}
			
			// Init Implementations
			DeleteImplementations();
			XmlNodeList implementationNodes = xmlElement.GetElementsByTagName("Implementation");
			for (int i = 0; i < implementationNodes.Count; i++)
			{
				Implementation implementation = Implementation.Make((XmlElement)implementationNodes[i]);
				if (implementation != null) 
				{
					AddImplementation(implementation);
				}
			}
		}

		/// <summary>
		/// Decodes Base64 and then UTF-8 before parsing; invalid Base64 makes
		/// Convert.FromBase64String throw a FormatException before any state changes.
		/// </summary>
		public void InitializeFromXmlBase64Encoded(string base64EncodedImplementations)
		{
			Encoding encoding = new UTF8Encoding();
			InitializeFromXml(encoding.GetString(Convert.FromBase64String(base64EncodedImplementations)));
		}

		public void InitializeFromImportXmlBase64Encoded(string base64EncodedImport)
		{
			Encoding encoding = new UTF8Encoding();
			InitializeFromImportXml(encoding.GetString(Convert.FromBase64String(base64EncodedImport)));
		}	

		/// <summary>
		/// The implementation joins the collection only when ImportTo reports success for the given
		/// diagram; otherwise nothing changes and false is returned.
		/// </summary>
		public bool ImportImplementation(Implementation implementation, BPMNDiagram bpmnDiagram)
		{
			if (implementation.ImportTo(bpmnDiagram))
			{
				AddImplementation(implementation);
				return true;
			}
			return false;
		}
		#region Events
		/// <summary>
		/// Calling this twice for one provider subscribes each handler twice, and each RemoveEvents
		/// call removes one subscription.
		/// </summary>
		public void AddEvents(EventProvider eventProvider)
		{
			eventProvider.ShapeRemoved += shapeRemovedEventHandler;
			eventProvider.ShapeMoved += shapeMovedEventHandler;
			eventProvider.BpmnAttributeChanged += bpmnAttributeChanged;
			eventProvider.BpmnAttributeValueRemoved += bpmnAttributeValueRemoved;
			eventProvider.SystemDefinedAttributeBeforeRemove += systemDefinedAttributeBeforeRemove;
			eventProvider.SystemDefinedAttributeBeforeValueChange += systemDefinedAttributeBeforeValueChange;
		}

		public void RemoveEvents(EventProvider eventProvider)
		{
			eventProvider.ShapeRemoved -= shapeRemovedEventHandler;
			eventProvider.ShapeMoved -= shapeMovedEventHandler;
			eventProvider.BpmnAttributeChanged -= bpmnAttributeChanged;
			eventProvider.BpmnAttributeValueRemoved -= bpmnAttributeValueRemoved;
			eventProvider.SystemDefinedAttributeBeforeRemove -= systemDefinedAttributeBeforeRemove;
			eventProvider.SystemDefinedAttributeBeforeValueChange -= systemDefinedAttributeBeforeValueChange;
		}
		#endregion

		#region Event Handling
		/// <summary>
		/// Acts only when the element has no shapes left. A pool deletes the implementation keyed
		/// by its process's external id, and a subprocess deletes the one keyed by its own. Then
		/// every implementation drops the element's GUIDs, and each loaded XPDL document removes
		/// its entries. Exceptions are logged and shown rather than rethrown to the event provider.
		/// </summary>
		private void ShapeRemoved(PMShape pmShape)
		{
			try 
			{
				if (pmShape.Element.PMShapes.Count == 0)
				{
					// Remove the respective implementation
					if (pmShape.Element is BPMNPool)
					{
						DeleteImplementation(((BPMNPool)pmShape.Element).GetProcess().GetExternalId());
					}
					if (pmShape.Element is BPMNSubProcess)
					{
						DeleteImplementation(pmShape.Element.GetExternalId());
					}

					// Remove GUID's 
					foreach (Implementation implementation in Implementations)
					{
						implementation.ImplementationGuidRegistry.RemoveGuids(pmShape.Element);
						
						if (implementation is XPDLImplementation && ((XPDLImplementation)implementation).XpdlDocument != null)
						{
							((XPDLImplementation)implementation).XpdlDocument.RemoveAll(pmShape.Element);
						}
					}	
				}
			}
			catch (Exception ex)
			{
				PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
				PMLogger.Instance.DebugLog(ex);
				ExceptionUtil.Instance.ShowException(ex);
			}
		}

		/// <summary>
		/// Each XPDLImplementation with a loaded XPDL document resets the stored position for the
		/// moved shape's element; implementations without a document are skipped.
		/// </summary>
		private void ShapeMoved(PMShape pmShape)
		{
			try 
			{
				foreach (Implementation implementation in Implementations)
				{				
					if (implementation is XPDLImplementation && ((XPDLImplementation)implementation).XpdlDocument != null)
					{
						((XPDLImplementation)implementation).XpdlDocument.ResetCarnotPosition(pmShape.Element);
					}
				}
			}
			catch (Exception ex)
			{
				PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
				PMLogger.Instance.DebugLog(ex);
				ExceptionUtil.Instance.ShowException(ex);
			}
		}

		/// <summary>
		/// Forwards the change to every loaded XPDL document; errors are logged and shown, not
		/// rethrown.
		/// </summary>
		private void BpmnAttributeChanged(BPMNAttribute bpmnAttribute)
		{
			try 
			{
				foreach (Implementation implementation in Implementations)
				{				
					if (implementation is XPDLImplementation && ((XPDLImplementation)implementation).XpdlDocument != null)
					{
						((XPDLImplementation)implementation).XpdlDocument.BpmnAttributeChanged(bpmnAttribute);
					}
				}
			}
			catch (Exception ex)
			{
				PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
				PMLogger.Instance.DebugLog(ex);
				ExceptionUtil.Instance.ShowException(ex);
			}
		}

		/// <summary>
		/// First forwards the removal and its value index to every loaded XPDL document. Then, if
		/// the attribute is TaskRef on a task with a repository task reference, or SubProcessRef on
		/// a subprocess with a repository process reference, the referenced element's GUIDs are
		/// removed from every implementation's registry.
		/// </summary>
		private void BpmnAttributeValueRemoved(BPMNAttribute bpmnAttribute, int index)
		{
			try 
			{
				// Update XPDL File
				foreach (Implementation implementation in Implementations)
				{				
					if (implementation is XPDLImplementation && ((XPDLImplementation)implementation).XpdlDocument != null)
					{
						((XPDLImplementation)implementation).XpdlDocument.BpmnAttributeValueRemoved(bpmnAttribute, index);
					}
				}

				// Remove GUID for task ref
				BPMNElement bpmnElementRef = null;
				if (bpmnAttribute.Name == "TaskRef" && 
					bpmnAttribute.OwnerBPMNObject is BPMNTask && 
					((BPMNTask)bpmnAttribute.OwnerBPMNObject).HasRepositoryTaskRef()) 
				{
					bpmnElementRef = ((BPMNTask)bpmnAttribute.OwnerBPMNObject).GetTaskRef();
				}

				if (bpmnAttribute.Name == "SubProcessRef" && 
					bpmnAttribute.OwnerBPMNObject is BPMNSubProcess && 
					((BPMNSubProcess)bpmnAttribute.OwnerBPMNObject).HasRepositoryProcessRef()) 
				{
					bpmnElementRef = ((BPMNSubProcess)bpmnAttribute.OwnerBPMNObject).GetSubProcessRef();
				}
				
				if (bpmnElementRef != null)
				{
					foreach (Implementation implementation in Implementations)
					{
						implementation.ImplementationGuidRegistry.RemoveGuids(bpmnElementRef);
					}
				}
			}
			catch (Exception ex)
			{
				PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
				PMLogger.Instance.DebugLog(ex);
				ExceptionUtil.Instance.ShowException(ex);
			}
		}

		private void SystemDefinedAttributeBeforeRemove(SystemDefinedAttribute systemDefineAttribute)
		{
			if(systemDefineAttribute.AttributeHolder is BPMNTask &&
				systemDefineAttribute.AttrType == SystemDefinedAttribute.AttributeType.IS_RPC)
			{
			}
		}

		private void SystemDefinedAttributeBeforeValueChange(SystemDefinedAttribute systemDefineAttribute)
		{	
			if(systemDefineAttribute.AttributeHolder is BPMNElement)
			{
			}
		}
		#endregion
	}
}
