using System;
using Microsoft.Office.Interop.Visio;
using Visio = Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Addin.Migration;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin
{
	/// <summary>
	/// The invisible document. These documents have no visual controls, but
	/// contain the full object model and are accessible to other addIns.
	/// </summary>
	public class InvisibleVisioDocument : VisioDocument
	{
		/// <summary>
		/// The base constructor already registers this instance in visioDocuments. When loadDiagram
		/// is false, Diagram stays the empty generic diagram and DiagramImplementations stays the
		/// empty instance the base creates.
		/// </summary>
		private InvisibleVisioDocument(Document document, bool loadDiagram) : base(document)
		{
			if (loadDiagram)
			{
				LoadBPMNDiagram();
				LoadDiagramImplementations();
			}
		}

		/// <summary>
		/// Returns the document for a Visio document, creating it if none exists yet. Loads the document as well if requested.
		/// </summary>
		/// <param name="document"> The Visio document to be wrapped.
		/// </param>
		/// <param name="loadDiagram"> Should we load the diagram.
		/// </param>
		/// <returns> The existing or a newly created document.
		/// </returns>
		public static InvisibleVisioDocument Make(Document document, bool loadDiagram)
		{
			// First, see if the requested Visio document is already created:
			foreach (VisioDocument vDoc in visioDocuments)
			{
				// Only invisible wrappers match. A visible wrapper of the same Visio document is
				// never returned here, so a second, invisible one gets created. Documents are
				// compared by reference.
				if (vDoc is InvisibleVisioDocument && vDoc.Document == document)
				{
					return (InvisibleVisioDocument)vDoc;
				}
			}

			// loadDiagram only matters for a new instance. An existing one is returned as it is,
			// without reloading.
			return new InvisibleVisioDocument(document, loadDiagram);
		}

		/// <summary> Overload that always loads the diagram.
		/// </summary>
		/// <param name="document">The Visio document to be wrapped.
		/// </param>
		public static InvisibleVisioDocument Make(Document document)
		{
			return Make(document, true);
		}

		public static InvisibleVisioDocument Make(Document document, BPMNDiagram bpmnDiagram, PelvoLin.ProcessModeler.Interchange.DiagramImplementations diagramImplementations)
		{
			// If an invisible wrapper already exists, its diagram and implementations are replaced
			// by the ones given.
			InvisibleVisioDocument newDoc = Make(document, false);
			newDoc.Diagram = bpmnDiagram;
			newDoc.DiagramImplementations = diagramImplementations;

			return newDoc;
		}

		/// <summary>
		/// Returns the document instance for a certain Visio document.
		/// </summary>
		/// <param name="document"> the Visio Document.
		/// </param>
		/// <returns> The InvisibleVisioDocument or null if there is no
		/// ProcessModelerDocument for the give Visio document.
		/// </returns>
		public static InvisibleVisioDocument GetInstance(Document document)
		{
			foreach (VisioDocument vDoc in visioDocuments)
			{
				if (vDoc is InvisibleVisioDocument && vDoc.Document == document)
				{
					return (InvisibleVisioDocument)vDoc;
				}
			}
			return null;
		}

		/// <summary>
		/// Loads the bpmn diagram in the document and all contained pages.
		/// </summary>
		public void LoadBPMNDiagram()
		{
			// Cleared first, so a non Process Modeler document, or a failure before decoding
			// finishes, leaves Diagram null. A failure while pages are loaded leaves the decoded
			// diagram holding only the pages and shapes handled so far.
			Diagram = null;
			if (VisioConnect.IsPMDocument(Document))
			{
				// seems to be a document with Process Modeler data
				// => load it in memory
				try
				{
					PelvoLin.ProcessModeler.Core.Input.SimpleXmlInput simpleXmlInput = new PelvoLin.ProcessModeler.Core.Input.SimpleXmlInput();
					// get document diagram:
					Visio.Shape mainPage = PelvoLin.ProcessModeler.Addin.VisioDocumentHelper.GetMainPage(Document);
					if (mainPage != null)
					{
						string encoded = PelvoLin.ProcessModeler.Addin.VisioDocumentHelper.GetStringCustomProperty(mainPage, "Prop.data");
						// On the main page, Prop.data holds Base64 of UTF-8 XML. A missing or
						// malformed value throws and ends in the catch below.
						encoded = new System.Text.UTF8Encoding().GetString(Convert.FromBase64String(encoded));
						Diagram = simpleXmlInput.GetBPMNDiagram(encoded);
						if (Diagram != null)
						{
							// load all pages
							foreach (Visio.Page aPage in Document.Pages)
							{
								// Every Visio page is added, including pages without Process
								// Modeler shapes.
								PMPage tempPage = ObjectModelUpdater.AddPage(aPage, Diagram, true);

								foreach (Visio.Shape aShape in aPage.Shapes)
								{
									// Ignore undistinguishable shapes
									if (aShape != null)
									{
										string pmVersion = PelvoLin.ProcessModeler.Addin.VisioDocumentHelper.GetStringCustomProperty(aShape, "Prop.pmVersion");
										if (pmVersion != null && pmVersion != string.Empty)
										{
											// On a shape, Prop.data holds the id of its element in
											// the diagram's element model, not encoded data.
											string pmDataID = PelvoLin.ProcessModeler.Addin.VisioDocumentHelper.GetStringCustomProperty(aShape, "Prop.data");
											if (pmDataID != null && pmDataID != "")
											{
												BPMNElement aXMLMarkup = Diagram.ElementModel.GetElementById(pmDataID);
												// Shapes whose id has no matching element are
												// skipped.
												if (aXMLMarkup != null)
												{
													PMShape tempShape = ObjectModelUpdater.AddShape(aShape, aXMLMarkup, Diagram, true);

													// Update the Collapsed/Expanded state
													ObjectModelUpdater.UpdateIsCollapsedIsExpanded(aShape, aXMLMarkup, true);

													ObjectModelUpdater.UpdateGeometryOf1dShape(tempShape);
												}
											}
										}
									}
								}
								// Runs once per page, after all its shapes have been added.
								ObjectModelUpdater.UpdateTitleBlock(tempPage);
							}
						}
					}
				}
				catch (Exception ex)
				{
					// Errors are logged and shown but not rethrown, so construction still
					// completes.
					PMLogger.Instance.ErrorLog(GetType(), ex.Message);
					PMLogger.Instance.DebugLog(ex);
					ExceptionUtil.Instance.ShowException(ex);
				}
			}
		}

		private void LoadDiagramImplementations()
		{
			// Replaces any implementations set before. Non Process Modeler documents keep this
			// empty instance.
			DiagramImplementations = new PelvoLin.ProcessModeler.Interchange.DiagramImplementations();

			if (VisioConnect.IsPMDocument(Document))
			{
				// seems to be a document with Process Modeler data
				// => load it in memory
				try
				{
					// get document diagram:
					Visio.Shape mainPage = PelvoLin.ProcessModeler.Addin.VisioDocumentHelper.GetMainPage(Document);
					if (mainPage != null)
					{
						string encoded = PelvoLin.ProcessModeler.Addin.VisioDocumentHelper.GetStringCustomProperty(mainPage, "Prop.implementation");
						// The current property takes precedence. The older xpdl and wsdl
						// properties are read only when it is empty, and either or both of them
						// may apply.
						if (encoded != null && encoded != string.Empty)
						{
							DiagramImplementations.InitializeFromXmlBase64Encoded(encoded);
						}
						else
						{
							//	Obsolete ++++++++++++++++
							encoded = PelvoLin.ProcessModeler.Addin.VisioDocumentHelper.GetStringCustomProperty(mainPage, "Prop.xpdl");
							if (encoded != null && encoded != string.Empty)
							{
								DiagramImplementations.InitializeFromImportXmlBase64Encoded(encoded);
							}
							encoded = PelvoLin.ProcessModeler.Addin.VisioDocumentHelper.GetStringCustomProperty(mainPage, "Prop.wsdl");
							if (encoded != null && encoded != string.Empty)
							{
								DiagramImplementations.WsdlSuite.InitializeFromXmlBase64Encoded(encoded);
							}
							//	Obsolete ------------------
						}
					}
				}
				catch (Exception ex)
				{
					PMLogger.Instance.ErrorLog(GetType(), ex.Message);
					PMLogger.Instance.DebugLog(ex);
					ExceptionUtil.Instance.ShowException(ex);
				}
			}
		}

		/// <summary>
		/// Determines whether this document is opened as a copy.
		/// </summary>
		public override bool IsOpenedAsCopy
		{
			get
			{
				return false;
			}
		}
	}
}
