using System;
using System.Collections;
using Microsoft.Office.Interop.Visio;
using Visio = Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using static PelvoLin.ProcessModeler.Core.ObjectModel.SystemDefinedAttribute;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin
{
	/// <summary>
	/// A representation of a Process Modeler document, either visible or invisible.
	/// </summary>
	public abstract class VisioDocument
	{
		/// <summary>
		/// A list of Process Modeler documents loaded in navigation area.
		/// </summary>
		protected static ArrayList visioDocuments = new ArrayList();

		/// <summary>
		/// A clipboard for UDAs.
		/// </summary>
		public static ArrayList UDAClipboard = null; 

		/// <summary>
		/// visioDocuments is shared by visible and invisible documents. Every constructed instance
		/// is added to it, and Make and GetInstance search it. UDAClipboard is likewise shared by
		/// all documents and stays null until set.
		/// </summary>
		private BPMNDiagram diagram;
		private PelvoLin.ProcessModeler.Addin.Preference.UserTemplate userTemplate;

		/// <summary>
		/// Starts as an empty instance, so DiagramImplementations is not null before anything is
		/// loaded.
		/// </summary>
		private PelvoLin.ProcessModeler.Interchange.DiagramImplementations diagramImplementations = new PelvoLin.ProcessModeler.Interchange.DiagramImplementations();

		private bool hasInitiallyExportedImplementations = false;
		private bool pageAddedManually = false;

		private Microsoft.Office.Interop.Visio.Document document;

		// The plugins
		private ShapeUpdater shapeUpdater;
		/// <summary>
		/// Each helper below is created on first access through its property and then reused by
		/// this document. Every one except the RTF buffer receives this document.
		/// </summary>
		private VisioDocumentHelper visioDocumentHelper;
		private ObjectModelUpdater objectModelUpdater;
		private PelvoLin.ProcessModeler.Addin.Util.ShapeIcon.ShapeIconHelper shapeIconHelper;
		private PelvoLin.ProcessModeler.Addin.SheetHandling.SimpleTitleBlock simpleTitleBlock;
		private PelvoLin.ProcessModeler.Addin.Migration.PMShapeMigrator pmShapeMigrator;
		private PelvoLin.ProcessModeler.Addin.AttributeExplorer.ReferencedRTFHelper referencedRTFHelper;
		private PelvoLin.ProcessModeler.Addin.ElementNumbering.ElementNumberingHelper elementNumberingHelper;
		private PelvoLin.ProcessModeler.Addin.Documentation.DocumentationHelper documentationHelper;
		private PelvoLin.ProcessModeler.Addin.Reporting.ReportingHelper reportingHelper;
		private PelvoLin.ProcessModeler.Addin.AttributeExplorer.RelatedDocumentHelper relatedDocumentHelper;
		private PelvoLin.ProcessModeler.Addin.Documentation.Doclets doclets;
		private PelvoLin.ProcessModeler.Addin.Util.RTFBuffer rtfBuffer;
		private PelvoLin.ProcessModeler.Addin.Simulation.Scenario.ScenarioHelper scenarioHelper;
		private PelvoLin.ProcessModeler.Addin.Util.BPMNMarker.BPMNMarkerHelper bpmnMarkerHelper;
		private PelvoLin.ProcessModeler.Addin.RiskControl.RiskControlHelper riskControlHelper;
		private PelvoLin.ProcessModeler.Addin.Validation.ViolationIconHelper violationIconHelper;

		/// <summary>
		/// Determines whether this document is opened as a copy.
		/// </summary>
		public abstract bool IsOpenedAsCopy
		{
			get;
		}

		/// <summary>
		/// Constructs a new Process Modeler document based on a given Visio document.
		/// </summary>
		/// <param name="document">The Visio document to base this document on.
		/// </param>
		protected VisioDocument(Visio.Document document)
		{	
			// Any failure is logged and shown, not rethrown, so a partly initialised instance can
			// still be returned. A failure before the last step also leaves it unregistered in
			// visioDocuments.
			try
			{
				this.document = document;
				PMLogger.Instance.DevelopLog(this.GetType(), "Loading document: " + document.Path + document.Name);
				// A default generic diagram with the preferred implementation keeps Diagram
				// non-null until a subclass loads or replaces it.
				this.diagram = BPMNElementFactory.GetInstance().CreateDiagram(DiagramEdition.Generic);
				this.diagram.UpdateImplementation().Value =
					PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetString(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.DefaultDiagramImplementation);
				userTemplate = new PelvoLin.ProcessModeler.Addin.Preference.UserTemplate(this);
				userTemplate.LoadUDAsFromTemplate();

				// Registration happens in the base constructor, before a subclass constructor body
				// runs. The instance is therefore already listed while InvisibleVisioDocument is
				// still loading its diagram.
				VisioDocument.visioDocuments.Add(this);
			}
			catch (System.Exception ex)
			{
				PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
				PMLogger.Instance.DebugLog(ex);
				ExceptionUtil.Instance.ShowException(ex);
			}
		}

		/// <summary>
		/// Gets the underlying Visio document.
		/// </summary>
		public Visio.Document Document
		{
			get
			{
				return this.document;
			}
		}

		/// <summary>
		/// Gets the active Visio window.
		/// </summary>
		public Visio.Window Window
		{
			get
			{
				// This is the application's active window, which may show another document.
				// ParentWindow finds this document's own window.
				return Application.ActiveWindow;
			}
		}
		
		/// <summary>
		/// Gets the Visio window that owns this document.
		/// </summary>
		public Visio.Window ParentWindow
		{
			get
			{
				foreach (Visio.Window window in Application.Windows)
				{
					// Returns the first window showing this document, or null when no window shows
					// it.
					if (window.Document == document)
					{
						return window;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the Visio application.
		/// </summary>
		public Visio.IVApplication Application
		{
			get
			{
				return document.Application;
			}
		}

		/// <summary>
		/// Gets the currently active page.
		/// </summary>
		public Visio.IVPage ActivePage
		{
			get
			{
				// Taken from the active window, so it may be a page of another document.
				return (Visio.IVPage)Window.Page;
			}
		}

		/// <summary>
		/// Gets or sets the BPMN diagram.
		/// </summary>
		public BPMNDiagram Diagram
		{
			get
			{
				return diagram;
			}
			set
			{
				diagram = value;
			}
		}

		/// <summary>
		/// Gets the BPMN drawing.
		/// </summary>
		public PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawing PMDrawing
		{
			get
			{
				// Diagram can be null, for example after LoadBPMNDiagram runs on a document
				// without Process Modeler data.
				if (diagram == null)
				{
					return null;
				}
				return diagram.PMDrawing;
			}
		}

		/// <summary>
		/// Gets the BPMN element model.
		/// </summary>
		public BPMNElementModel ElementModel
		{
			get
			{
				if (diagram == null)
				{
					return null;
				}
				return diagram.ElementModel;
			}
		}

		/// <summary>
		/// Gets the user template.
		/// </summary>
		public PelvoLin.ProcessModeler.Addin.Preference.UserTemplate UserTemplate
		{
			get
			{
				return userTemplate;
			}
			set
			{
				userTemplate = value;
			}
		}

		/// <summary>
		/// Gets or sets the diagram implementations.
		/// </summary>
		public PelvoLin.ProcessModeler.Interchange.DiagramImplementations DiagramImplementations
		{
			get
			{
				return diagramImplementations;
			}
			set
			{
				diagramImplementations = value;
			}
		}

		/// <summary>
		/// Determines whether implementations should be locked.
		/// </summary>
		public bool ExportImplementationLocked
		{
			get
			{
				// ExportLockLevel 2 locks exported implementations, and level 1 lets the user
				// export them manually. Any other level makes both properties false. Both also
				// require the initial export flag and an implementation in the Export state, so at
				// most one of them is true.
				return 
					(Addin.Preference.Preferences.Instance.GetInt(Preference.Preferences.EntryId.ExportLockLevel) == 2) &&
					hasInitiallyExportedImplementations &&
					DiagramImplementations.HasImplementation(PelvoLin.ProcessModeler.Interchange.ImplementationState.Export);
			}
		}

		/// <summary>
		/// Determines whether implementations can be exported manually.
		/// </summary>
		public bool ExportImplementationUserDefined
		{
			get
			{
				return
					(Addin.Preference.Preferences.Instance.GetInt(Preference.Preferences.EntryId.ExportLockLevel) == 1) &&
					hasInitiallyExportedImplementations &&
					DiagramImplementations.HasImplementation(PelvoLin.ProcessModeler.Interchange.ImplementationState.Export);
			}
		}

		/// <summary>
		/// Gets a list of all loaded Visio documents.
		/// </summary>
		public static ICollection AllOpenVisioDocuments
		{
			get
			{
				// Returns the live list itself. Constructing a document while a caller enumerates
				// it makes the enumeration throw.
				return visioDocuments;
			}
		}

		/// <summary>
		/// Gets whether the this document has initially exported implementations.
		/// </summary>
		protected bool HasInitiallyExportedImplementations
		{
			get
			{
				return hasInitiallyExportedImplementations;
			}
			set
			{
				hasInitiallyExportedImplementations = value;
			}
		}

		/// <summary>
		/// Gets or sets whether a page has been added manually.
		/// </summary>
		public bool PageAddedManually
		{
			get
			{
				return pageAddedManually;
			}
			set
			{
				pageAddedManually = value;
			}
		}
	
		/// <summary>
		/// Gets the shape updater.
		/// </summary>
		public ShapeUpdater ShapeUpdater
		{
			get
			{
				if (shapeUpdater == null)
				{
					shapeUpdater = new ShapeUpdater(this);
				}
				return shapeUpdater;
			}
		}

		/// <summary>
		/// Gets the Visio document helper.
		/// </summary>
		public VisioDocumentHelper VisioDocumentHelper
		{
			get
			{
				if (visioDocumentHelper == null)
				{
					visioDocumentHelper = new VisioDocumentHelper(this);
				}
				return visioDocumentHelper;
			}
		}

		/// <summary>
		/// Gets the object model updater.
		/// </summary>
		public ObjectModelUpdater ObjectModelUpdater
		{
			get
			{
				if (objectModelUpdater == null)
				{
					objectModelUpdater = new ObjectModelUpdater(this);
				}
				return objectModelUpdater;
			}
		}

		/// <summary>
		/// Gets the shape icon helper.
		/// </summary>
		public PelvoLin.ProcessModeler.Addin.Util.ShapeIcon.ShapeIconHelper ShapeIconHelper
		{
			get
			{
				if (shapeIconHelper == null)
				{
					shapeIconHelper = new PelvoLin.ProcessModeler.Addin.Util.ShapeIcon.ShapeIconHelper(this);
				}
				return shapeIconHelper;
			}
		}

		/// <summary>
		/// Gets the simple title block.
		/// </summary>
		public PelvoLin.ProcessModeler.Addin.SheetHandling.SimpleTitleBlock SimpleTitleBlock
		{
			get
			{
				if (simpleTitleBlock == null)
				{
					simpleTitleBlock = new PelvoLin.ProcessModeler.Addin.SheetHandling.SimpleTitleBlock(this);
				}
				return simpleTitleBlock;
			}
		}
		
		/// <summary>
		/// Gets the shape migrator.
		/// </summary>
		public PelvoLin.ProcessModeler.Addin.Migration.PMShapeMigrator PMShapeMigrator
		{
			get
			{
				if (pmShapeMigrator == null)
				{
					pmShapeMigrator = new PelvoLin.ProcessModeler.Addin.Migration.PMShapeMigrator(this);
				}
				return pmShapeMigrator;
			}
		}

		/// <summary>
		/// Gets the referenced RTF helper.
		/// </summary>
		public PelvoLin.ProcessModeler.Addin.AttributeExplorer.ReferencedRTFHelper ReferencedRTFHelper
		{
			get
			{
				if (referencedRTFHelper == null)
				{
					referencedRTFHelper = new PelvoLin.ProcessModeler.Addin.AttributeExplorer.ReferencedRTFHelper(this);
				}
				return referencedRTFHelper;
			}
		}

		/// <summary>
		/// Gets the doclets.
		/// </summary>
		public PelvoLin.ProcessModeler.Addin.Documentation.Doclets Doclets
		{
			get
			{
				if (doclets == null)
				{
					doclets = new PelvoLin.ProcessModeler.Addin.Documentation.Doclets(this);
				}
				return doclets;
			}
		}

		/// <summary>
		/// Gets the element numbering helper.
		/// </summary>
		public PelvoLin.ProcessModeler.Addin.ElementNumbering.ElementNumberingHelper ElementNumberingHelper
		{
			get
			{
				if (elementNumberingHelper == null)
				{
					elementNumberingHelper = new PelvoLin.ProcessModeler.Addin.ElementNumbering.ElementNumberingHelper(this);
				}
				return elementNumberingHelper;
			}
		}

		/// <summary>
		/// Gets the documentation helper.
		/// </summary>
		public PelvoLin.ProcessModeler.Addin.Documentation.DocumentationHelper DocumentationHelper
		{
			get
			{
				if (documentationHelper == null)
				{
					documentationHelper = new PelvoLin.ProcessModeler.Addin.Documentation.DocumentationHelper(this);
				}
				return documentationHelper;
			}
		}

		/// <summary>
		/// Gets the reporting helper.
		/// </summary>
		public PelvoLin.ProcessModeler.Addin.Reporting.ReportingHelper ReportingHelper
		{
			get
			{
				if (reportingHelper == null)
				{
					reportingHelper = new PelvoLin.ProcessModeler.Addin.Reporting.ReportingHelper(this);
				}
				return reportingHelper;
			}
		}

		/// <summary>
		/// Gets the related document helper.
		/// </summary>
		public PelvoLin.ProcessModeler.Addin.AttributeExplorer.RelatedDocumentHelper RelatedDocumentHelper
		{
			get
			{
				if (relatedDocumentHelper == null)
				{
					relatedDocumentHelper = new PelvoLin.ProcessModeler.Addin.AttributeExplorer.RelatedDocumentHelper(this);
				}
				return relatedDocumentHelper;
			}
		}

		/// <summary>
		/// Gets the RTF buffer.
		/// </summary>
		public PelvoLin.ProcessModeler.Addin.Util.RTFBuffer RTFBuffer
		{
			get
			{
				if (rtfBuffer == null)
				{
					// Unlike the other helpers, this one is created without a reference to the
					// document.
					rtfBuffer = new PelvoLin.ProcessModeler.Addin.Util.RTFBuffer();
				}
				return rtfBuffer;
			}
		}

		/// <summary>
		/// Gets the scenario helper.
		/// </summary>
		public PelvoLin.ProcessModeler.Addin.Simulation.Scenario.ScenarioHelper ScenarioHelper
		{
			get
			{
				if (scenarioHelper == null)
				{
					scenarioHelper = new PelvoLin.ProcessModeler.Addin.Simulation.Scenario.ScenarioHelper(this);
				}
				return scenarioHelper;
			}
		}

		/// <summary>
		/// Gets the BPMN marker helper.
		/// </summary>
		public PelvoLin.ProcessModeler.Addin.Util.BPMNMarker.BPMNMarkerHelper BPMNMarkerHelper
		{
			get
			{
				if (bpmnMarkerHelper == null)
				{
					bpmnMarkerHelper = new PelvoLin.ProcessModeler.Addin.Util.BPMNMarker.BPMNMarkerHelper(this);
				}
				return bpmnMarkerHelper;
			}
		}

		/// <summary>
		/// Gets the risk control helper.
		/// </summary>
		public PelvoLin.ProcessModeler.Addin.RiskControl.RiskControlHelper RiskControlHelper
		{
			get
			{
				if (riskControlHelper == null)
				{
					riskControlHelper = new PelvoLin.ProcessModeler.Addin.RiskControl.RiskControlHelper(this);
				}
				return riskControlHelper;
			}
		}
	 
		/// <summary>
		/// Gets the violation icon helper.
		/// </summary>
		public PelvoLin.ProcessModeler.Addin.Validation.ViolationIconHelper ViolationIconHelper
		{
			get
			{
				if (this.violationIconHelper == null)
				{
					this.violationIconHelper = new PelvoLin.ProcessModeler.Addin.Validation.ViolationIconHelper(this);
				}
				return violationIconHelper;
			}
		}
	}
}
