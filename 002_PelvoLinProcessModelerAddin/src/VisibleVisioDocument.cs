/*
 * Connects one Visio drawing to the BPMN element model and keeps the two in step. Instances live
 * in the shared visioDocuments list, matched to Visio Document objects by reference. Visio raises
 * its events for the whole application, so each handler first checks that the event belongs to
 * this document. When a document is created or opened, the diagram stored Base64-encoded on the
 * main page sheet is decoded into Diagram, its shapes are loaded into the element model, and the
 * stored properties are removed. Later shape, cell, page, window, text, save and scope events
 * update the model, the side panels and the title blocks. BeforeDocumentClose tears all of this
 * down.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.Cryptography;
using System.Drawing;
using System.Text;
using Microsoft.Office.Interop.Visio;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.OfficeInterface;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Core.Input;
using PelvoLin.ProcessModeler.Core.Output;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Addin.Menu;
using PelvoLin.ProcessModeler.Addin.Simulation;
using PelvoLin.ProcessModeler.Addin.ProcessExplorer;
using PelvoLin.ProcessModeler.Addin.Interchange;
using PelvoLin.ProcessModeler.Addin.Validation;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Addin.Repository;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Addin.License;
using Office=Microsoft.Office.Core;
using PelvoLin.ProcessModeler.Addin.Repository.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Addin
{
	public partial class VisibleVisioDocument : VisioDocument, ILicenseChangedHandler
	{
		/// <summary>
		/// Custom-property cell names. On the main page sheet Prop.data holds the Base64 diagram
		/// XML. On a shape it holds the element id, which ShapeAdded and ShapeParentChanged use to
		/// find that shape's element again.
		/// </summary>
		private const string ShapePropData = "Prop.data";
		private const string ShapePropPmVersion = "Prop.pmVersion";
		private const string ShapePropLogicalId = "Prop.logicalId";
		private const string ShapePropId = "Prop.id";
		private const string ShapePropPhysicalId = "Prop.physicalId";
		/// <summary>
		/// ShapeAdded writes OPENTEXTWIN() into this cell on every shape that ends up with an
		/// element.
		/// </summary>
		private const string ShapePropEventDblClk = "EventDblClick";

		/// <summary>
		/// Passed to Shape.UniqueID on every lookup, so Visio returns the shape's GUID and creates
		/// one if the shape has none. That GUID is the key into ElementModel and PMDrawing.
		/// </summary>
		private const short UniqueIDAccess = (short)VisUniqueIDArgs.visGetOrMakeGUID;

		/// <summary>
		/// Type ids read from a shape through GetShapeTypeId or GetShapeTypeByShape. ShapeAdded
		/// switches on the BPMN ids to choose the element to create. Risk, control, title block and
		/// number shapes take their own paths. ShapeIDBPMNPage is the value written into every page
		/// sheet's Prop.id.
		/// </summary>
		private const int ShapeIDBPMNStartEvent = 1;
		private const int ShapeIDBPMNIntermediateEvent = 2;
		private const int ShapeIDBPMNEndEvent = 3;
		private const int ShapeIDBPMNTask = 4;
		private const int ShapeIDBPMNSubprocess = 5;
		private const int ShapeIDBPMNExpandedSubprocess = 6;
		private const int ShapeIDBPMNExclusiveGateway = 7;
		private const int ShapeIDBPMNSequenceFlow = 8;
		private const int ShapeIDBPMNMessageFlow = 9;
		private const int ShapeIDBPMNTextAnnotation = 10;
		private const int ShapeIDBPMNAssociation = 11;
		private const int ShapeIDBPMNDataObject = 12;
		private const int ShapeIDBPMNGroup = 13;
		private const int ShapeIDBPMNPool = 14;
		private const int ShapeIDBPMNLane = 15;
		private const int ShapeIDRisk = 20;
		private const int ShapeIDControl = 21;
		private const int ShapeIDBPMNPage = 101;
		private const int ShapeIDTitleBlock = 202;
		private const int ShapeIDNumber = 203;

		/// <summary>
		/// Window.SubType values. WindowOpened and BeforeWindowClosed act only on windows of these
		/// two subtypes.
		/// </summary>
		private const int WindowTypeDrawing = 10;
		private const int WindowTypeDockedShapeWindow = 128;

		/// <summary>
		/// Scope ids matched in EnterScope and ExitScope. The undo, redo and paste ids set the
		/// flags that ShapeAdded reads. The three import ids suspend validator events for the whole
		/// import.
		/// </summary>
		private const int UndoBeginScopeKey = 1017;
		private const int RedoBeginScopeKey = 1018;
		private const int PasteBeginScopeKey = 1022;
		private const int ExcelImportScopeKey = 1023;
		private const int PageBeginScopeKey = 1079;
		private const int MainframeExcelImportScopeKey = 1187;
		private const int Edit2DPointDoneKey = 1246;
		private const int FullScreenScopeKey = 1492;
		private const int VisioMLImportScopeKey = 1692;
		/// <summary>
		/// Selection flags that ExitScope passes to Window.Select when it reselects the last added
		/// 2D shape.
		/// </summary>
		private const short SelectModeSkipSuper = 258;

		/// <summary>
		/// CalledFromShape runs DefaultShapeCommand through Application.DoCmd only for this menu
		/// id.
		/// </summary>
		private const int ShapeMenuIdDefaultCommand = 10;
		private const short DefaultShapeCommand = 1214;

		/// <summary>
		/// The snap flag that DocumentCreated, DocumentOpenedAsCopy and the pre-PM5 branch of
		/// DocumentOpened OR into Document.SnapSettings when it is missing.
		/// </summary>
		private const VisSnapSettings RequiredSnapSetting = (VisSnapSettings)512;

		// every document has its own used controls
		private VisioAttributeGrid visAttributeExplorer;
		/// <summary>
		/// Each panel and helper below is created lazily by the property of the same name and is
		/// bound to this instance. Only the navigation history is dropped again, by
		/// ResetNavigationHistory.
		/// </summary>
		private VisioValidator visValidator;
		private VisioProcessExplorer visProcessExplorer;
		private NavigationHistory navigationHistory;
		private ElementFinder elementFinder;
		private VisioSimulator visioSimulator;
		private readonly CustomMenuRegistry customMenuRegistry;

		#region event methods

		/// <summary>
		/// Reuses the entry in visioDocuments whose Document is doc, compared by reference. A new
		/// instance is constructed only when no entry matches, so repeated calls for one Document
		/// return the same object once it is registered.
		/// </summary>
		public new static VisibleVisioDocument Make(Microsoft.Office.Interop.Visio.Application application, Document doc)
		{
			foreach (VisioDocument visDoc in visioDocuments)
			{
				if (visDoc is VisibleVisioDocument && visDoc.Document == doc)
				{
					return (VisibleVisioDocument) visDoc;
				}
			}

			return new VisibleVisioDocument(application, doc);
		}

		/// <summary>
		/// Looks up the instance for Visio's active document without adding events. Any exception
		/// is logged and turned into null. TextChanged and MouseMove treat null as a reason to do
		/// nothing.
		/// </summary>
		public static VisibleVisioDocument ActiveDocumentInstance
		{
			get
			{
				try
				{
					// Passing false means a lookup from this property never subscribes handlers as
					// a side effect.
					return GetInstance(VisioApplication.Instance.ActiveDocument, false);
				}
				catch (Exception exc)
				{
					PMLogger.Instance.ErrorLog(typeof (VisioDocument), exc.Message);
					PMLogger.Instance.DebugLog(exc);
				}
				return null;
			}
		}

		/// <summary>
		/// Linear search by Document reference; returns null when no instance matches. With
		/// ensureEventsAdded set, AddEvents runs on the match before it is returned, so callers can
		/// be sure its handlers are in place.
		/// </summary>
		public static VisibleVisioDocument GetInstance(Document document, bool ensureEventsAdded)
		{
			foreach (VisioDocument visDoc in visioDocuments)
			{
				if (visDoc is VisibleVisioDocument && visDoc.Document == document)
				{
					if (ensureEventsAdded)
					{
						((VisibleVisioDocument) visDoc).AddEvents();
					}
					return (VisibleVisioDocument) visDoc;
				}
			}
			return null;
		}

		/// <summary>
		/// Created on first access. ResetNavigationHistory sets the field to null, so the next
		/// access starts an empty history; the save handlers do this before every save.
		/// </summary>
		public NavigationHistory NavigationHistory
		{
			get
			{
				if (navigationHistory == null)
				{
					navigationHistory = new NavigationHistory(this);
				}

				return navigationHistory;
			}
		}

		public void ResetNavigationHistory()
		{
			navigationHistory = null;
		}

		/// <summary>
		/// Created on first access and kept for the life of the instance. DocumentOpened,
		/// SelectionChanged and the license and save handlers refresh it.
		/// </summary>
		public VisioAttributeGrid AttributeExplorer
		{
			get
			{
				if (visAttributeExplorer == null)
				{
					visAttributeExplorer = new VisioAttributeGrid(this);
				}

				return visAttributeExplorer;
			}
		}

		/// <summary>
		/// Created on first access. Besides validation it owns the violation list, which
		/// BeforeWindowClosed detaches or closes.
		/// </summary>
		public VisioValidator Validator
		{
			get
			{
				if (visValidator == null)
				{
					visValidator = new VisioValidator(this);
				}

				return visValidator;
			}
		}

		/// <summary>
		/// Created on first access. DocumentOpened sets its visibility and BeforeDocumentSave
		/// notifies it.
		/// </summary>
		public VisioProcessExplorer ProcessExplorer
		{
			get
			{
				if (visProcessExplorer == null)
				{
					visProcessExplorer = new VisioProcessExplorer(this);
				}

				return visProcessExplorer;
			}
		}

		/// <summary>
		/// Created on first access. Visibility comes from the ShowElementFinder preference.
		/// </summary>
		public ElementFinder ElementFinder
		{
			get
			{
				if (elementFinder == null)
				{
					elementFinder = new ElementFinder(this);
				}

				return elementFinder;
			}
		}

		/// <summary>
		/// Created on first access. It is stopped and closed in BeforeDocumentClose, and its layers
		/// are hidden before saves and shown again after them.
		/// </summary>
		public VisioSimulator VisioSimulator
		{
			get
			{
				if (visioSimulator == null)
				{
					visioSimulator = new VisioSimulator(this);
				}
				return visioSimulator;
			}
		}

		public bool MoveContainerWithChilds
		{
			get { return moveContainerWithChilds; }
			set { moveContainerWithChilds = value; }
		}

		/// <summary>
		/// Set only by DocumentOpenedAsCopy and never cleared in this code.
		/// </summary>
		public override bool IsOpenedAsCopy
		{
			get { return isOpenedAsCopy; }
		}

		/// <summary>
		/// Path of the last local save or of the loaded file. DocumentOpenedAsCopy empties it, and
		/// DocumentSavedAs compares it with the new path.
		/// </summary>
		protected string ActualDocumentFullname
		{
			get { return actualDocumentFullname; }
		}

		public CustomMenuRegistry CustomMenuRegistry
		{
			get { return customMenuRegistry; }
		}

		/// <summary>
		/// License in force at the last LicenseChanged rebuild. It is compared with the current
		/// license to decide whether a rebuild is needed.
		/// </summary>
		protected PelvoLin.ProcessModeler.Core.License.License CurrentLicense
		{
			get { return currentLicense; }
			set { currentLicense = value; }
		}

		/// <summary>
		/// The delegates are kept in fields because a Visio event can only be unsubscribed with the
		/// delegate that was added. RemoveEvents and the Disable and Enable methods depend on that.
		/// </summary>
		private Microsoft.Office.Interop.Visio.EApplication_BeforeShapeTextEditEventHandler beforeShapeTextEditEventHandler;
		private Microsoft.Office.Interop.Visio.EApplication_ShapeAddedEventHandler shapeAddedEventHandler;
		private Microsoft.Office.Interop.Visio.EApplication_ShapeParentChangedEventHandler shapeParentChangedEventHandler;
		private Microsoft.Office.Interop.Visio.EApplication_BeforeShapeDeleteEventHandler beforeShapeDeleteEventHandler;
		private Microsoft.Office.Interop.Visio.EApplication_PageAddedEventHandler pageAddedEventHandler;
		private Microsoft.Office.Interop.Visio.EApplication_BeforePageDeleteEventHandler beforePageDeleteEventHandler;
		private Microsoft.Office.Interop.Visio.EApplication_CellChangedEventHandler cellChangedEventHandler;
		private Microsoft.Office.Interop.Visio.EApplication_SelectionChangedEventHandler selectionChangedEventHandler;
		private Microsoft.Office.Interop.Visio.EApplication_ShapeExitedTextEditEventHandler shapeExitedTextEditEventHandler;
		private Microsoft.Office.Interop.Visio.EApplication_BeforeDocumentSaveEventHandler beforeDocumentSaveEventHandler;
		private Microsoft.Office.Interop.Visio.EApplication_BeforeDocumentSaveAsEventHandler beforeDocumentSaveAsEventHandler;
		private Microsoft.Office.Interop.Visio.EApplication_BeforeDocumentCloseEventHandler beforeDocumentCloseHandler;
		private Microsoft.Office.Interop.Visio.EApplication_PageChangedEventHandler pageChangedEventHandler;
		private Microsoft.Office.Interop.Visio.EApplication_WindowTurnedToPageEventHandler windowTurnedToPageEventHandler;
		private Microsoft.Office.Interop.Visio.EApplication_BeforeWindowClosedEventHandler beforeWindowClosedEventHandler;
		private Microsoft.Office.Interop.Visio.EApplication_WindowOpenedEventHandler windowOpenedEventHandler;
		private Microsoft.Office.Interop.Visio.EApplication_TextChangedEventHandler textChangedEventHandler;
		private Microsoft.Office.Interop.Visio.EApplication_DocumentChangedEventHandler documentChangedEventHandler;
		private readonly EApplication_VisioIsIdleEventHandler visioIsIdleEventHandler;
		private Microsoft.Office.Interop.Visio.EApplication_DocumentSavedAsEventHandler documentSavedAsEventHandler;
		private Microsoft.Office.Interop.Visio.EApplication_DocumentSavedEventHandler documentSavedEventHandler;
		private Microsoft.Office.Interop.Visio.EApplication_MouseMoveEventHandler mouseMoveEventHandler;
		private Microsoft.Office.Interop.Visio.EApplication_AppDeactivatedEventHandler appDeactivatedEventHandler;
		private Microsoft.Office.Interop.Visio.EApplication_ViewChangedEventHandler viewChangedEventHandler;
		private Microsoft.Office.Interop.Visio.EApplication_BeforeModalEventHandler beforeModalEventHandler;
		private Microsoft.Office.Interop.Visio.EApplication_EnterScopeEventHandler enterScopeEventHandler;
		private Microsoft.Office.Interop.Visio.EApplication_ExitScopeEventHandler exitScopeEventHandler;
		private readonly Office.CommandBars commandBars;
		private Office._CommandBarsEvents_OnUpdateEventHandler onUpdateCommandBarsEventHandler;
		private DiagramImplementationChangedEventHandler diagramImplementationChangedEventHandler;

		public event AfterContextMenuOfShapeChangedEventHandler AfterContextMenuOfShapeChanged;
		public event CalledFromShapeMenuEventHandler CalledFromShapeMenu;

		/// <summary>
		/// True between AddEvents and RemoveEvents. Every Disable and Enable method does nothing
		/// while it is false.
		/// </summary>
		private bool eventsAdded = false;
		/// <summary>
		/// Tracks whether the SelectionChanged handler is currently detached. It is guarded by the
		/// lock object below, so repeated or concurrent Disable and Enable calls add or remove the
		/// handler at most once.
		/// </summary>
		private bool selectionChangedDisabled = false;
		private readonly object selectionChangedDisabledLocker = new Object();
		/// <summary>
		/// One-shot skip counters. Each DisableXForOneTime call adds 1, and the matching handler
		/// drops one event per unit. Two calls therefore skip the next two events.
		/// </summary>
		private int textChangeDisabled = 0;
		private int shapeAddedDisabled = 0;
		private int documentSavedDisabled = 0;

		/// <summary>
		/// Identity and pin position, in millimeters, of the shape last passed to MoveShape.
		/// CellChanged uses them to ignore a repeated notification for the same position.
		/// </summary>
		private string lastMovedShapeId = null;
		private double lastMovedPinX = 0;
		private double lastMovedPinY = 0;
		/// <summary>
		/// Set by PageAdded when a page is added inside the page scope, where renaming is deferred.
		/// VisioIsIdle does the rename and clears the flag.
		/// </summary>
		private bool renamePageWhenIdle;

		private bool moveContainerWithChilds = false;
		private bool isOpenedAsCopy = false;

		private string actualDocumentFullname = string.Empty;

		private readonly Microsoft.Office.Interop.Visio.Application application;

		private PelvoLin.ProcessModeler.Core.License.License currentLicense;

		/// <summary>
		/// Floating button form. It is shown by MouseMove and hidden on moves, deletes, view
		/// changes, modal dialogs and app deactivation.
		/// </summary>
		private readonly ShapeButtonForm shapeButtonForm;

		/// <summary>
		/// If last added 2D-Shape is added mark2DShape holds the reference of that shape until exit of undo scope
		/// </summary>
		private Microsoft.Office.Interop.Visio.Shape lastAdded2DShape;

		/// <summary>
		/// True while Visio is inside the paste, undo, redo or full-screen scope. EnterScope and
		/// ExitScope maintain them, and ShapeAdded reads the paste and undo flags.
		/// </summary>
		private bool isInScopePaste = false;
		private bool isInScopeUndo;
		private bool isInScopeRedo;
		private bool isFullScreen;

		/// <summary>
		/// Page the window last turned to. LastSelectedPage falls back to the first page while this
		/// is null.
		/// </summary>
		private Microsoft.Office.Interop.Visio.IVPage lastSelectedPage = null;

		public void LicenseChanged()
		{
			// Rebuilds only if the license has changed since the last rebuild.
			LicenseChanged(false);
		}

		/// <summary>
		/// Reloads the user template, refreshes the attribute explorer and recreates the menus,
		/// either when forced or when the current license differs from CurrentLicense.
		/// CurrentLicense is stored last, so if a step throws, the stored value stays old and the
		/// next call tries the rebuild again.
		/// </summary>
		public void LicenseChanged(bool force)
		{
			try
			{
				if (force || CurrentLicense != LicenseManager.GetInstance().GetLicense())
				{
					UserTemplate = new UserTemplate(this);
					UserTemplate.LoadUDAsFromTemplate();
					if (LicenseManager.GetInstance().IsExecutable(Feature.AttributeExplorer))
					{
						AttributeExplorer.Refresh(false, true);
					}
					VisioMenu.Instance.RemoveMainMenusAndToolbars();
					VisioMenu.Instance.CreateMainMenusAndToolbars();
					CurrentLicense = LicenseManager.GetInstance().GetLicense();
				}
			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
				ExceptionUtil.Instance.ShowException(exc);
			}
		}

		public void LicenseContinue(bool force)
		{
		}

		/// <summary>
		/// Runs for a document newly created from a template. If the main page sheet holds diagram
		/// data, the new document is handled as a copy of an existing diagram. Otherwise the
		/// template's fresh diagram is set up with defaults, licensed features and the view
		/// settings.
		/// </summary>
		public void DocumentCreated()
		{
			try
			{
				AddinLicenseHelper.Instance.CheckLicense(this, FunctionGraceCounters.Function.OpenDocument);
				SimpleXmlInput xmlInput = new SimpleXmlInput();
				Microsoft.Office.Interop.Visio.Shape mainPage = VisioDocumentHelper.GetMainPage();
				string templateVersion = VisioDocumentHelper.GetStringCustomProperty(mainPage, "Prop.templateVersion");
				string data = VisioDocumentHelper.GetStringCustomProperty(mainPage, ShapePropData);
				PMLogger.Instance.DevelopLog("Size of data @ document loaded: " + data.Length);
				// If the stored data decodes into a diagram, the document is a copy. A failed
				// edition check shows a message and closes the document. Any decoding exception is
				// swallowed here and control falls through to the checks below.
				try
				{
					data = new UTF8Encoding().GetString(Convert.FromBase64String(data));
					Diagram = xmlInput.GetBPMNDiagram(data);
					if (!Diagram.DecodeAndCheckEdition(templateVersion))
					{
						MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.license.invalid.diagram.edition"), CoreResourceHelper.Instance.GetStringValue("pm.license.invalid.diagram.edition.title"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
						BeforeDocumentClose(Document);
						Document.Close();
						return;
					}
					DocumentOpenedAsCopy();
					return;
				}
				catch
				{
				}

				// Second test for a copy: the data is longer than six characters and the main page
				// carries a non-empty logical id.
				if (data.Length > 6 && IsDocumentOpenedAsCopy())
				{
					DocumentOpenedAsCopy();
					return;
				}

				// Fresh-diagram path. The page gets a new logical id, PMDrawing takes the
				// template's versions, and the template properties are removed from the main page
				// before it is tagged as a page.
				VisioApplication.ResetContexMenuCommandBars();
				RiskControlHelper.CloseRiskControlStencilByLicense();
				VisioDocumentHelper.CreateNewLogicalId(ActivePage.PageSheet);
				string diagramName = CoreResourceHelper.Instance.GetStringValue("pm.interaction.diagramname.default");
				PMDrawing.PmVersion = VisioDocumentHelper.GetStringCustomProperty(mainPage, ShapePropPmVersion);
				PMDrawing.TemplateVersion = templateVersion;
				ShapeUpdater.RemoveCustomProperty(mainPage, ShapePropData);
				ShapeUpdater.RemoveCustomProperty(mainPage, ShapePropPmVersion);
				ShapeUpdater.RemoveCustomProperty(mainPage, "Prop.templateVersion");
				ShapeUpdater.UpdateIntCustomProperty(mainPage, ShapePropId, ShapeIDBPMNPage);

				// Default diagram attributes are set. The first page is named after the diagram
				// with a " (1)" suffix, so a default name "D" gives the page "D (1)".
				BPMNAttribute attribute = Diagram.GetAttributeByName("Name");
				attribute.SetStringAttributeValue(diagramName);
				ActivePage.Name = diagramName + " (1)";
				attribute = Diagram.GetAttributeByName("CreationDate");
				attribute.SetBasicTypeAttributeValue(DateTime.Now);
				attribute = Diagram.GetAttributeByName("ModificationDate");
				attribute.SetBasicTypeAttributeValue(DateTime.Now);
				attribute = Diagram.GetAttributeByName("Version");
				attribute.SetBasicTypeAttributeValue("1.0");
				attribute = Diagram.GetAttributeByName("Author");
				attribute.SetBasicTypeAttributeValue(VisioDocumentHelper.GetLoggedInUser());

				// The page is registered in the object model before the title block layer and
				// title block are added for it.
				ObjectModelUpdater.AddPage(ActivePage);

				if (LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock))
				{
					ActivePage.Layers.Add(CoreResourceHelper.Instance.GetStringValue("pm.titleblock.simple.layer"));
				}
				if (LicenseManager.GetInstance().IsExecutable(Feature.User))
				{
					UserTemplate.AddUserDefinedAttributesToDiagram(Diagram);
				}
				// Simulation settings, and then scenarios, load only when the Simulation feature
				// is licensed.
				if (LicenseManager.GetInstance().IsExecutable(Feature.Simulation))
				{
					VisioSimulator.LoadDefaultSimulationSetting();
				}
				if (LicenseManager.GetInstance().IsExecutable(Feature.Simulation))
				{
					ScenarioHelper.LoadDefaultSimulationScenarios();
				}

				// Panel visibility follows the user's preferences. The element finder is shown
				// only when its feature is licensed.
				Validator.ViolationList.SetVisible(Preferences.Instance.GetBool(Preferences.EntryId.ShowToDoList));
				if (LicenseManager.GetInstance().IsExecutable(Feature.ElementFinder))
				{
					ElementFinder.SetVisible(Preferences.Instance.GetBool(Preferences.EntryId.ShowElementFinder));
				}
				ProcessExplorer.SetVisible(Preferences.Instance.GetBool(Preferences.EntryId.ShowProcessExplorer));
				AddinWinuserHelper.Instance.AddMsgHook();

				if (LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock))
				{
					SimpleTitleBlock.UpdateTitleBlockForPage(ActivePage, true);
				}

				VisioDocumentHelper.UpdateDynamicConnectorInDocumentStencil(this);
				VisioDocumentHelper.EnablePageShapeSplit(Document);
				// The AND tests for the required snap bit. The OR adds it and leaves every other
				// snap bit as it was.
				if ((Document.SnapSettings & RequiredSnapSetting) != RequiredSnapSetting)
				{
					Document.SnapSettings = Document.SnapSettings | RequiredSnapSetting;
				}
				if (!Document.GlueEnabled)
				{
					Document.GlueEnabled = true;
				}
				VisioDocumentHelper.EnableAutoConnect(Document);
				Document.DynamicGridEnabled = true;
				VisioApplication.Instance.ActiveWindow.ShowGrid = 0;
				// Themes are created and applied only on Visio 2007 or later.
				if (VisioApplication.IsVisio2007OrHigher())
				{
					ThemeHelper.Instance.CreateAndApplyThemes(Document);
				}

				if (LicenseManager.GetInstance().IsExecutable(Feature.AttributeExplorer))
				{
					AttributeExplorer.Refresh(Preferences.Instance.GetBool(Preferences.EntryId.ShowAttributExplorer));
				}
			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
				ExceptionUtil.Instance.ShowException(exc);
			}
		}

		/// <summary>
		/// True when the main page has a non-empty logical id. Any exception while reading the
		/// property counts as false.
		/// </summary>
		private bool IsDocumentOpenedAsCopy()
		{
			string logicalId = null;
			try
			{
				logicalId = VisioDocumentHelper.GetStringCustomProperty(VisioDocumentHelper.GetMainPage(Document), ShapePropLogicalId);
			}
			catch
			{
			}
			return logicalId != null && logicalId != "";
		}

		/// <summary>
		/// Runs the full DocumentOpened load first. It then stamps new dates and the current user
		/// as author, and gives every element a new unique ID so the copy does not share ids with
		/// its source.
		/// </summary>
		private void DocumentOpenedAsCopy()
		{
			isOpenedAsCopy = true;
			DocumentOpened();
			Diagram.GetAttributeByName("CreationDate").SetBasicTypeAttributeValue(DateTime.Now);
			Diagram.GetAttributeByName("ModificationDate").SetBasicTypeAttributeValue(DateTime.Now);
			Diagram.GetAttributeByName("Author").SetBasicTypeAttributeValue(VisioDocumentHelper.GetLoggedInUser());

			// Attribute explorer events are detached while the IDs are regenerated. The explorer
			// then refreshes once instead of reacting to every single change.
			DisableAttributeExplorerEvents();
			UniqueCopyHelper.Instance.CreateUniqueIDsForAllElements(this);
			EnableAttributeExplorerEvents();
			AttributeExplorer.Refresh(false, true);
			// An empty path makes DocumentSavedAs skip the unique-copy prompt on the first Save
			// As, because that prompt needs a known earlier path.
			actualDocumentFullname = string.Empty;

			if (LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock))
			{
				SimpleTitleBlock.UpdateTitleBlockForPage(ActivePage, true);
			}

			VisioDocumentHelper.UpdateDynamicConnectorInDocumentStencil(this);
			if ((Document.SnapSettings & RequiredSnapSetting) != RequiredSnapSetting)
			{
				Document.SnapSettings = Document.SnapSettings | RequiredSnapSetting;
			}
			VisioDocumentHelper.EnableAutoConnect(Document);
			Document.DynamicGridEnabled = true;
			VisioApplication.Instance.ActiveWindow.ShowGrid = 0;
			if (VisioApplication.IsVisio2007OrHigher())
			{
				ThemeHelper.Instance.ApplyThemes(Document);
			}
		}

		/// <summary>
		/// Loads silently when the parent window is hidden, when the application window is
		/// minimized, or when the application is invisible. A silent load shows no dialogs and
		/// drains loaders without a progress form.
		/// </summary>
		public void DocumentOpened()
		{
			bool silent = !ParentWindow.Visible || WinuserHelper.Instance.IsMinimizeWindow(application.WindowHandle32) || !application.Visible;
			DocumentOpened(silent);
		}

		/// <summary>
		/// Null or empty means no migration. Any other value migrates unless it is exactly
		/// "5.0.1200", so "5.0" or "4.5" both return true.
		/// </summary>
		private static bool MigrationNeeded(string inputVersion)
		{
			if (inputVersion == null || inputVersion.Equals(string.Empty))
			{
				return false;
			}
			return inputVersion != "5.0.1200";
		}

		/// <summary>
		/// Loads the stored diagram into the model. The license check, parsing, edition and
		/// migration checks, implementations and shape loading come first. Simulation, metadata,
		/// cleanup, validation, RTF conversion, migrations and view settings follow.
		/// </summary>
		public void DocumentOpened(bool silent)
		{
			try
			{
				VisioApplication.ResetContexMenuCommandBars();
				AddinLicenseHelper.Instance.CheckLicense(this, FunctionGraceCounters.Function.OpenDocument);
				RiskControlHelper.CloseRiskControlStencilByLicense();

				// Folder data waiting under this file path in VisioConnect is moved to the
				// RepositoryDocument and removed from VisioConnect. This happens only when a
				// RepositoryDocument is registered for the document.
				FolderDocumentData folderDocumentData = VisioConnect.GetRepositoryDocument(Document.FullName);
				if (folderDocumentData != null && RepositoryDocument.Get(Document) != null)
				{
					RepositoryDocument.Get(Document).FolderDocumentData = folderDocumentData;
					VisioConnect.RemoveRepositoryDocument(Document.FullName);
				}

				// The bare new-diagram template document, identified by its resource name plus
				// ".vst" and an empty Template, is not loaded at all.
				if (Document.Name.Equals(CoreResourceHelper.Instance.GetStringValue("pm.setup.visio.newdiagram") + ".vst") && Document.Template.Equals(""))
				{
					return;
				}

				SimpleXmlInput xmlInput = new SimpleXmlInput();
				Microsoft.Office.Interop.Visio.Shape mainPage = VisioDocumentHelper.GetMainPage();
				string templateVersion = VisioDocumentHelper.GetStringCustomProperty(mainPage, "Prop.templateVersion");
				string data = VisioDocumentHelper.GetStringCustomProperty(mainPage, ShapePropData);
				PMLogger.Instance.DevelopLog("Size of data @ document loaded: " + data.Length);
				// If parsing fails, the error is logged, a message is shown unless silent, and a
				// new Standard-edition diagram replaces the stored one so loading can go on.
				try
				{
					data = new UTF8Encoding().GetString(Convert.FromBase64String(data));
					Diagram = xmlInput.GetBPMNDiagram(data);
					Diagram.GetInvisiblePool().UpdateKPIs();
					Diagram.GetInvisiblePool().AddExternalId();
				}
				catch (Exception exc)
				{
					PMLogger.Instance.ErrorLog(GetType(), exc.Message);
					PMLogger.Instance.DebugLog(exc);
					PMLogger.Instance.InfoLog(CoreResourceHelper.Instance.GetStringValue("pm.simplexml.input.error.createnew.title"));
					if (!silent)
					{
						MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.simplexml.input.error.createnew.title"), CoreResourceHelper.Instance.GetStringValue("pm.simplexml.input.error.title"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
					Diagram = BPMNElementFactory.GetInstance().CreateDiagram(DiagramEdition.Standard);
					Diagram.EncodeEdition();
				}

				// A diagram whose edition does not match the template version is closed after a
				// message. BeforeDocumentClose runs first so the instance is removed from the
				// registry before Visio closes the document.
				if (!Diagram.DecodeAndCheckEdition(templateVersion))
				{
					MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.license.invalid.diagram.edition"), CoreResourceHelper.Instance.GetStringValue("pm.license.invalid.diagram.edition.title"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					BeforeDocumentClose(Document);
					Document.Close();
					return;
				}

				// The short-circuit means the migration prompt appears only when not silent and
				// the version needs migration. Choosing Cancel closes the document, and a silent
				// load never closes for migration.
				if (!silent && MigrationNeeded(xmlInput.Version) && MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.simplexml.input.askformigration").Replace("{0}", xmlInput.Version), CoreResourceHelper.Instance.GetStringValue("pm.simplexml.input.askformigration.title"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
				{
					BeforeDocumentClose(Document);
					Document.Close();
					return;
				}

				// Prop.implementation wins when it is present. Only without it are the separate
				// xpdl and wsdl properties read. Errors here are reported but do not stop the
				// load.
				try
				{
					string implementation = VisioDocumentHelper.GetStringCustomProperty(mainPage, "Prop.implementation");
					if (implementation != null && implementation.Length > 0)
					{
						DiagramImplementations.InitializeFromXmlBase64Encoded(implementation);
					}
					else
					{
						string xpdl = VisioDocumentHelper.GetStringCustomProperty(mainPage, "Prop.xpdl");
						if (xpdl != null && xpdl != string.Empty)
						{
							DiagramImplementations.InitializeFromImportXmlBase64Encoded(xpdl);
						}
						string wsdl = VisioDocumentHelper.GetStringCustomProperty(mainPage, "Prop.wsdl");
						if (wsdl != null && wsdl != string.Empty)
						{
							DiagramImplementations.WsdlSuite.InitializeFromXmlBase64Encoded(wsdl);
						}
					}
					// Records whether any implementation was in the export state at load time.
					HasInitiallyExportedImplementations = DiagramImplementations.HasImplementation(PelvoLin.ProcessModeler.Interchange.ImplementationState.Export);
					if (!silent && ExportImplementationLocked)
					{
						MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pmr.warning.export.lock"), CoreResourceHelper.Instance.GetStringValue("pm.export"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
				}
				catch (Exception exc)
				{
					PMLogger.Instance.Log(exc);
					PMLogger.Instance.InfoLog(CoreResourceHelper.Instance.GetStringValue("pm.back.sync.documents.input.error.title"));
					if (!silent)
					{
						MessageBox.Show(exc.Message, CoreResourceHelper.Instance.GetStringValue("pm.back.sync.documents.input.error.title"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
				}

				// For each page, the page is registered and then its shapes are queued. Connectors
				// (1D shapes) are collected and queued after all other shapes of that page, so
				// within a page they load last.
				StepDocumentLoader documentLoader = new StepDocumentLoader(this, data);
				foreach (Page page in Document.Pages)
				{
					ObjectModelUpdater.AddPage(page, true);
					ArrayList connectors = new ArrayList();
					foreach (Microsoft.Office.Interop.Visio.Shape shape in page.Shapes)
					{
						if (VisioDocumentHelper.Is1dShape(shape))
						{
							connectors.Add(shape);
						}
						else
						{
							documentLoader.AddShapeToLoad(shape);
						}
					}
					foreach (Microsoft.Office.Interop.Visio.Shape connector in connectors)
					{
						documentLoader.AddShapeToLoad(connector);
					}
					if (LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock))
					{
						ShapeUpdater.UpdateTitleBlockForPage(page);
					}
				}

				// The first page is selected; Visio page collections are 1-based.
				VisioDocumentHelper.SelectPage(Document.Pages[1], true);

				// Silent mode drains the loader by calling Next until it returns false. Otherwise
				// a progress dialog runs it. On Cancel the load stops here, before the stored
				// properties are copied and removed further down.
				if (silent)
				{
					while (documentLoader.Next())
					{
					}
				}
				else
				{
					ProgressForm progressForm = ProgressHelper.ShowProgress(documentLoader, true, false, CoreResourceHelper.Instance.GetStringValue("pm.documentload.progress.form.caption"));
					if (progressForm.ShowDialog() == DialogResult.Cancel)
					{
						MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.exception.loadingdocument.canceled"), CoreResourceHelper.Instance.GetStringValue("pm.exception.loadingdocument.canceled.title"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return;
					}
				}

				// Repository documents get the repository revision as a system-defined attribute.
				// Title blocks are then updated and the pending VisioConnect entry is removed.
				if (folderDocumentData != null && folderDocumentData.DocumentData != null && RepositoryDocument.Get(Document) != null)
				{
					Diagram.SetSDARevision(folderDocumentData.DocumentData.Revision.DisplayRevision);
					if (LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock))
					{
						SimpleTitleBlock.UpdateTitleBlockForAllPages();
					}
					VisioConnect.RemoveRepositoryDocument(Document.FullName);
				}

				// Stored simulation settings are loaded if present. LoadDefaultSimulationSetting
				// sits in finally, so it runs after them whether they load or fail.
				if (LicenseManager.GetInstance().IsExecutable(Feature.Simulation))
				{
					ScenarioHelper.LoadSimulationScenarios();
					VisioSimulator.ClearSimulationLayers();
					try
					{
						string simulationSettings = VisioDocumentHelper.GetStringCustomProperty(mainPage, "Prop.simulationSettings");
						if (simulationSettings != null && simulationSettings.Length > 0)
						{
							VisioSimulator.LoadSimulationSettings(simulationSettings);
						}
					}
					catch (Exception exc)
					{
						PMLogger.Instance.ErrorLog(GetType(), exc.Message);
						PMLogger.Instance.DebugLog(exc);
						PMLogger.Instance.InfoLog(CoreResourceHelper.Instance.GetStringValue("pm.simulation.settings.input.error.title"));
						if (!silent)
						{
							MessageBox.Show(exc.Message, CoreResourceHelper.Instance.GetStringValue("pm.simulation.settings.input.error.title"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
						}
					}
					finally
					{
						VisioSimulator.LoadDefaultSimulationSetting();
					}
					VisioSimulator.UpdateLayerVisibility();
				}

				// Metadata is copied into PMDrawing before the properties that hold it are removed
				// below.
				PMDrawing.Reports = VisioDocumentHelper.GetStringCustomProperty(mainPage, "Prop.reports");
				PMDrawing.PmVersion = VisioDocumentHelper.GetStringCustomProperty(mainPage, ShapePropPmVersion);
				PMDrawing.PmDetailVersion = VisioDocumentHelper.GetStringCustomProperty(mainPage, "Prop.pmDetailVersion");
				PMDrawing.TemplateVersion = templateVersion;

				// Each stored property read during the load is removed from the main page sheet
				// once its content is in the model. The sheet is then tagged with the page type
				// id.
				ShapeUpdater.RemoveCustomProperty(mainPage, ShapePropData);
				ShapeUpdater.RemoveCustomProperty(mainPage, "Prop.wsdl");
				ShapeUpdater.RemoveCustomProperty(mainPage, "Prop.xpdl");
				ShapeUpdater.RemoveCustomProperty(mainPage, "Prop.implementation");
				ShapeUpdater.RemoveCustomProperty(mainPage, "Prop.simulationSettings");
				ShapeUpdater.RemoveCustomProperty(mainPage, "Prop.reports");
				ShapeUpdater.RemoveCustomProperty(mainPage, ShapePropPmVersion);
				ShapeUpdater.RemoveCustomProperty(mainPage, "Prop.pmDetailVersion");
				ShapeUpdater.RemoveCustomProperty(mainPage, "Prop.templateVersion");
				ShapeUpdater.RemoveCustomProperty(mainPage, "Prop.simulationScenarios");
				ShapeUpdater.UpdateIntCustomProperty(mainPage, ShapePropId, ShapeIDBPMNPage);

				if (Preferences.Instance.GetBool(Preferences.EntryId.CreateHyperlinkForLinkEvents))
				{
					ShapeUpdater.UpdateHyperlinkForAllLinkEvents();
				}

				// Elements without a shape are dropped and connections rebuilt before attributes
				// are recomputed, so the later steps work on the cleaned model.
				ElementModel.RemoveAllElementsWithNoGraphicalShape();
				ElementModel.UpdateConnections();
				ObjectModelUpdater.UpdateAttributesForWholeDiagram(silent);
				VisioMenu.RemoveOldContextMenuEntries();

				// The WSDL loader dialog appears only when not silent, with the BPEL export
				// feature licensed, and with at least one WSDL document loaded.
				if (!silent && LicenseManager.GetInstance().IsExecutable(Feature.BPELExport) && DiagramImplementations.WsdlSuite.WsdlDocuments.Count > 0)
				{
					Interchange.BPEL.WSDLLoaderForm wsdlLoaderForm = new Interchange.BPEL.WSDLLoaderForm();
					wsdlLoaderForm.Init(DiagramImplementations.WsdlSuite.WsdlDocuments, Document.Path);
					wsdlLoaderForm.ShowDialog();
				}

				Validator.UpdateValidation(Preferences.Instance.GetBool(Preferences.EntryId.ShowToDoList), true, !silent);
				ElementFinder.SetVisible(Preferences.Instance.GetBool(Preferences.EntryId.ShowElementFinder) && !silent);
				ProcessExplorer.SetVisible(Preferences.Instance.GetBool(Preferences.EntryId.ShowProcessExplorer) && !silent);

				// Works like the shape loader: nothing runs if no attribute needs conversion, a
				// silent load drains it, and an interactive load uses a cancelable progress form.
				StepRTFConverter rtfConverter = new StepRTFConverter(ReferencedRTFHelper);
				ArrayList attributesToConvert = ReferencedRTFHelper.GetAttributesToConvert();
				if (attributesToConvert.Count > 0)
				{
					foreach (object attribute in attributesToConvert)
					{
						rtfConverter.AddAttributeForConversion(attribute);
					}
					if (silent)
					{
						while (rtfConverter.Next())
						{
						}
					}
					else
					{
						ProgressForm progressForm = ProgressHelper.ShowProgress(rtfConverter, true, false, CoreResourceHelper.Instance.GetStringValue("pm.documentrtfcompress.progress.form.caption"));
						if (progressForm.ShowDialog() == DialogResult.Cancel)
						{
							MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.exception.loadingdocument.canceled"), CoreResourceHelper.Instance.GetStringValue("pm.exception.loadingdocument.canceled.title"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
							return;
						}
					}
				}

				ReferencedRTFHelper.UpdateDiagramRTFReferenceOnLoad(Diagram);
				ElementNumberingHelper.UpdateLayers();
				AddinWinuserHelper.Instance.AddMsgHook();
				RelatedDocumentHelper.LoadRelatedDocumentsInformation(silent);
				ShapeIconHelper.UpdateTaskTypeShapeIcon(PMDrawing, false, silent);

				// Every shape of every master in the document stencil is migrated as well.
				foreach (Master master in Document.Masters)
				{
					foreach (Microsoft.Office.Interop.Visio.Shape masterShape in master.Shapes)
					{
						PMShapeMigrator.MigrateShape(masterShape);
					}
				}

				try
				{
					// Adds shape protection to the existing protection bits. Any failure is
					// ignored.
					Document.set_Protection(string.Empty, Document.get_Protection(string.Empty) | VisProtection.visProtectShapes);
				}
				catch
				{
				}

				actualDocumentFullname = Document.FullName;
				VisioDocumentHelper.UpdateDynamicConnectorInDocumentStencil(this);
				VisioDocumentHelper.EnablePageShapeSplit(Document);
				if (!Document.GlueEnabled)
				{
					Document.GlueEnabled = true;
				}
				if (VisioApplication.IsVisio2007OrHigher())
				{
					ThemeHelper.Instance.CreateThemes(Document);
				}

				// Documents older than PM5 get extra migration: catch/throw types for intermediate
				// events, then title blocks, snap, auto-connect, grid and themes.
				if (!VisioDocumentHelper.IsPM5OrHigherDocument(PMDrawing))
				{
					foreach (PMPage pmPage in PMDrawing.PMPages)
					{
						foreach (PMShape pmShape in pmPage.PMShapes)
						{
							if (pmShape.Element is BPMNIntermediateEvent)
							{
								BPMNMarkerHelper.UpdateCatchThrowTypeForIntermediateEvent((BPMNIntermediateEvent)pmShape.Element);
							}
						}
					}
					if (LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock))
					{
						SimpleTitleBlock.UpdateTitleBlockForAllPages(this, true, true);
					}
					if ((Document.SnapSettings & RequiredSnapSetting) != RequiredSnapSetting)
					{
						Document.SnapSettings = Document.SnapSettings | RequiredSnapSetting;
					}
					VisioDocumentHelper.EnableAutoConnect(Document);
					Document.DynamicGridEnabled = true;
					VisioApplication.Instance.ActiveWindow.ShowGrid = 0;
					if (VisioApplication.IsVisio2007OrHigher())
					{
						ThemeHelper.Instance.ApplyThemes(Document);
					}
				}

				if (silent)
				{
					// After a silent load the document is marked as saved, so the changes made
					// while loading do not count as unsaved edits.
					Document.Saved = true;
				}
				AttributeExplorer.Refresh(Preferences.Instance.GetBool(Preferences.EntryId.ShowAttributExplorer));
			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
				if (!silent)
				{
					ExceptionUtil.Instance.ShowException(exc);
				}
			}
		}

		public void DocumentChanged(Document doc)
		{
			// Visio raises this for every document, so only changes to this one are passed to the
			// element model.
			if (Document != doc)
			{
				return;
			}
			ElementModel.EventProvider.OnDocumentChanged();
		}

		public void CalledFromMainMenu(int id)
		{
		}

		/// <summary>
		/// Only ShapeMenuIdDefaultCommand does anything. Failures are logged and not shown.
		/// </summary>
		public void CalledFromShape(int menuId, string shapeId)
		{
			try
			{
				if (menuId == ShapeMenuIdDefaultCommand)
				{
					application.DoCmd(DefaultShapeCommand);
				}
			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
			}
		}

		/// <summary>
		/// Tears down this instance: the simulator, the attribute explorer, the repository entry,
		/// the registry entry, the event handlers and the message hook. Each step has its own try
		/// so that one failure does not skip the others. After it runs, GetInstance and Make no
		/// longer find this instance.
		/// </summary>
		public void BeforeDocumentClose(Document doc)
		{
			try
			{
				// If comparing the document throws, the method leaves without tearing anything
				// down.
				if (Document != doc)
				{
					return;
				}
			}
			catch
			{
				return;
			}

			try
			{
				VisioSimulator.Simulator.Stop();
				VisioSimulator.Close();
			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
			}

			if (LicenseManager.GetInstance().IsExecutable(Feature.AttributeExplorer))
			{
				AttributeExplorer.Close();
			}

			try
			{
				RepositoryDocument.Remove(doc);
			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
			}

			try
			{
				visioDocuments.Remove(this);
			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
			}

			try
			{
				RemoveEvents();
			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
			}

			try
			{
				AddinWinuserHelper.Instance.RemoveMsgHook();
			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
			}
		}

		/// <summary>
		/// Unsubscribes every application handler and element-model listener, each in its own try
		/// so a failure does not stop the rest. Clearing eventsAdded at the end turns the Disable
		/// and Enable methods into no-ops until events are added again.
		/// </summary>
		private void RemoveEvents()
		{

			try { application.ShapeAdded -= shapeAddedEventHandler; }
			catch {/* Nothing to do */}
			try { application.BeforeShapeDelete -= beforeShapeDeleteEventHandler; }
			catch {/* Nothing to do */}
			try { application.ShapeParentChanged -= shapeParentChangedEventHandler; }
			catch {/* Nothing to do */}

			try { application.PageAdded -= pageAddedEventHandler; }
			catch {/* Nothing to do */}
			try { application.BeforePageDelete -= beforePageDeleteEventHandler; }
			catch {/* Nothing to do */}
			try { application.PageChanged -= pageChangedEventHandler; }
			catch {/* Nothing to do */}
			try { application.WindowTurnedToPage -= windowTurnedToPageEventHandler; }
			catch {/* Nothing to do */}

			try { application.BeforeWindowClosed -= beforeWindowClosedEventHandler; }
			catch {/* Nothing to do */}
			try { application.WindowOpened -= windowOpenedEventHandler; }
			catch {/* Nothing to do */}

			try { application.CellChanged -= cellChangedEventHandler; }
			catch {/* Nothing to do */}

			try { application.SelectionChanged -= selectionChangedEventHandler; }
			catch {/* Nothing to do */}

			try { application.ShapeExitedTextEdit -= shapeExitedTextEditEventHandler; }
			catch {/* Nothing to do */}

			try { application.BeforeShapeTextEdit -= beforeShapeTextEditEventHandler; }
			catch {/* Nothing to do */}
			
			try { application.TextChanged -= textChangedEventHandler; }
			catch {/* Nothing to do */}

			try { application.BeforeDocumentSave -= beforeDocumentSaveEventHandler; }
			catch {/* Nothing to do */}
			try { application.BeforeDocumentSaveAs -= beforeDocumentSaveAsEventHandler; }
			catch {/* Nothing to do */}
			try { application.BeforeDocumentClose -= beforeDocumentCloseHandler; }
			catch {/* Nothing to do */}

			try { application.DocumentChanged -= documentChangedEventHandler; }
			catch {/* Nothing to do */}
			try { application.DocumentSavedAs -= documentSavedAsEventHandler; }
			catch {/* Nothing to do */}
			try { application.DocumentSaved -= documentSavedEventHandler; }
			catch {/* Nothing to do */}

			try { application.MouseMove -= mouseMoveEventHandler; }
			catch {/* Nothing to do */}
			try { application.MouseUp -= mouseUpEventHandler; }
			catch {/* Nothing to do */}
			try { application.AppDeactivated -= appDeactivatedEventHandler; }
			catch {/* Nothing to do */}
			try { application.ViewChanged -= viewChangedEventHandler; }
			catch {/* Nothing to do */}
			try { application.BeforeModal -= beforeModalEventHandler; }
			catch {/* Nothing to do */}

			try { application.EnterScope -= enterScopeEventHandler; }
			catch {/* Nothing to do */}
			try { application.ExitScope -= exitScopeEventHandler; }
			catch {/* Nothing to do */}
			
			// The command-bar handler is removed only if one was assigned.
			if (onUpdateCommandBarsEventHandler != null)
			{
				try { commandBars.OnUpdate -= onUpdateCommandBarsEventHandler; }
				catch {/* Nothing to do */}
			}
			// The listeners on the element model's event provider are detached after the Visio
			// events.
			try { ElementModel.EventProvider.DiagramImplementationChanged -= diagramImplementationChangedEventHandler; }
			catch {/* Nothing to do */}
			
			try { ShapeUpdater.RemoveEvents(ElementModel.EventProvider); }
			catch {/* Nothing to do */}
			try { ObjectModelUpdater.RemoveEvents(ElementModel.EventProvider); }
			catch {/* Nothing to do */}
			try { AttributeUpdater.Instance.RemoveEvents(ElementModel.EventProvider); }
			catch {/* Nothing to do */}

			try { ElementFinder.RemoveEvents(ElementModel.EventProvider); }
			catch {/* Nothing to do */}
			try { ProcessExplorer.RemoveEvents(ElementModel.EventProvider); }
			catch {/* Nothing to do */}
			try { DiagramImplementations.RemoveEvents(ElementModel.EventProvider); }
			catch {/* Nothing to do */}
			try { Validator.RemoveEvents(ElementModel.EventProvider); }
			catch {/* Nothing to do */}
			try
			{
				if (LicenseManager.GetInstance().IsExecutable(Feature.AttributeExplorer))
				{
					AttributeExplorer.RemoveEvents(ElementModel.EventProvider);
				}
			}
			catch {/* Nothing to do */}
			try { Validator.RemoveEvents(ElementModel.EventProvider); }
			catch {/* Nothing to do */}

			try { VisioSimulator.RemoveEvents(ElementModel.EventProvider); }
			catch {/* Nothing to do */}

			try { ElementNumberingHelper.RemoveEvents(ElementModel.EventProvider); }
			catch {/* Nothing to do */}

			try //Next/Previous Title Block featue is available.
			{
				if (LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock))
				{
					SimpleTitleBlock.RemoveEvents(ElementModel.EventProvider);
				}
			}
			catch {/* Nothing to do */}

			// Set even if some removals above threw.
			eventsAdded = false;
		}

		#region application events

		/// <summary>
		/// ShapeAdded event
		/// </summary>
		/// <param name="shape">new shape</param>
		public void ShapeAdded(Microsoft.Office.Interop.Visio.Shape shape)
		{
			// A single added shape is not a group member, so element numbering runs for it.
			ShapeAdded(shape, false);
		}

		/// <summary>
		/// ShapeAdded event
		/// </summary>
		/// <param name="shape">new shape</param>
		/// <param name="groupPaste">is group paste</param>
		public void ShapeAdded(Microsoft.Office.Interop.Visio.Shape shape, bool groupPaste)
		{
			// Turns a newly added shape into a model element. Undo reuses the existing element.
			// Paste clones the element named by the shape's Prop.data, or takes a deleted one.
			// Otherwise a new element is created from the shape type. With groupPaste true,
			// numbering is skipped.
			try
			{
				try
				{
					// The event fires for shapes of every open document; other documents' shapes
					// are ignored, as is any shape whose document cannot be read.
					if (Document != shape.Document)
					{
						return;
					}
				}
				catch
				{
					return;
				}

				// Uses up one skip requested through DisableShapeAddedEventHandlerForOneTime and
				// ignores this shape.
				if (shapeAddedDisabled > 0)
				{
					shapeAddedDisabled--;
					return;
				}
				
				PMShapeMigrator.MigrateShape(shape);

				// A shape that is not at pmVersion "5.0" gets no element itself. If it has
				// subshapes and non-empty Prop.data, each child goes through ShapeAdded as a group
				// member. A group without data gets a new GUID in Prop.data instead.
				string pmVersion = VisioDocumentHelper.GetStringCustomProperty(shape, ShapePropPmVersion);
				if (pmVersion != "5.0")
				{
					if (shape.Shapes.Count > 0)
					{
						string data = VisioDocumentHelper.GetStringCustomProperty(shape, ShapePropData);
						if (data != null && data != "")
						{
							foreach (Microsoft.Office.Interop.Visio.Shape childShape in shape.Shapes)
							{
								ShapeAdded(childShape, true);
							}
							return;
						}
						ShapeUpdater.UpdateCustomProperty(shape, ShapePropData, Guid.NewGuid().ToString());
					}
					return;
				}

				// Risk and control shapes are handled entirely by RiskControlHelper.
				int shapeTypeId = VisioDocumentHelper.GetShapeTypeId(shape);
				if (shapeTypeId == ShapeIDRisk || shapeTypeId == ShapeIDControl)
				{
					RiskControlHelper.ShapeAdded(shape);
					return;
				}

				// A title block is attached to its page and processing continues. The switch below
				// has no case for it, so unless its Prop.data matches an element, it ends at the
				// null check.
				if (shapeTypeId == ShapeIDTitleBlock)
				{
					PMPage page = PMDrawing.GetPMPageByShapeId(shape.ContainingPage.PageSheet.UniqueID[UniqueIDAccess]);
					if (page != null)
					{
						page.TitleblockShape = shape;
					}
				}

				// Remembered so ExitScope can select it when the 2D point edit scope ends.
				if (!VisioDocumentHelper.Is1dShape(shape))
				{
					lastAdded2DShape = shape;
				}

				// Removes one specific character from the shape text and trims leading and
				// trailing CR and LF before the text is used as a display name.
				ShapeUpdater.SetShapeText(shape, shape.Text.Replace(Convert.ToChar(65532).ToString(), "").Trim("\n\r".ToCharArray()));
				BPMNElement pasteElement = null;
				BPMNElement cutElement = null;
				// Prop.data names the element the shape was copied or cut from. If the element
				// exists in any open document, undo reuses it and paste clones it. If it does not
				// exist, undo or paste looks for it among deleted elements.
				string logicalSheetId = VisioDocumentHelper.GetStringCustomProperty(shape, ShapePropData);
				if (logicalSheetId != null && logicalSheetId != "")
				{
					cutElement = GetElementFromAllDocuments(logicalSheetId);
					if (cutElement != null)
					{
						if (isInScopeUndo)
						{
							pasteElement = cutElement;
						}
						else if (isInScopePaste)
						{
							// A pasted clone keeps only the identifier, extended and
							// organisational identifier, author, creation date and resource
							// system-defined attributes. It gets a new external id and loses any
							// link ID. ClearPMShapes drops the clone's shape links so it is tied
							// only to this shape.
							pasteElement = GetClonedElementFromAllDocuments(cutElement);
							if (pasteElement != null)
							{
								ShapeUpdater.RemoveCustomProperty(shape, ShapePropLogicalId);
								SystemDefinedAttribute identifierSDA = pasteElement.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Identifier);
								SystemDefinedAttribute extendedIdentifierSDA = pasteElement.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.ExtendedIdentifier);
								SystemDefinedAttribute organisatorialIdentifierSDA = pasteElement.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.OrganisatorialIdentifier);
								SystemDefinedAttribute authorSDA = pasteElement.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Author);
								SystemDefinedAttribute creationDateSDA = pasteElement.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.CreationDate);
								SystemDefinedAttribute resourceSDA = pasteElement.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Resource);
								pasteElement.ClearSystemDefinedAttributes();
								if (identifierSDA != null)
								{
									pasteElement.AddSystemDefinedAttribute(identifierSDA);
								}
								if (extendedIdentifierSDA != null)
								{
									pasteElement.AddSystemDefinedAttribute(extendedIdentifierSDA);
								}
								if (organisatorialIdentifierSDA != null)
								{
									pasteElement.AddSystemDefinedAttribute(organisatorialIdentifierSDA);
								}
								if (authorSDA != null)
								{
									pasteElement.AddSystemDefinedAttribute(authorSDA);
								}
								if (creationDateSDA != null)
								{
									pasteElement.AddSystemDefinedAttribute(creationDateSDA);
								}
								if (resourceSDA != null)
								{
									pasteElement.AddSystemDefinedAttribute(resourceSDA);
								}
								pasteElement.AddExternalId();
								if (pasteElement is BPMNActivity)
								{
									((BPMNActivity)pasteElement).AddResourceSDA();
								}
								if (pasteElement is BPMNIntermediateEvent && ((BPMNIntermediateEvent)pasteElement).GetLinkID() != null && ((BPMNIntermediateEvent)pasteElement).GetLinkID() != String.Empty)
								{
									((BPMNIntermediateEvent)pasteElement).RemoveLinkID();
								}
								pasteElement.ClearPMShapes();
							}
						}
					}
					else if (isInScopePaste || isInScopeUndo)
					{
						pasteElement = GetDeletedElementFromAllDocuments(logicalSheetId);
					}
				}

				// A reused or cloned subprocess drops its graphical elements and takes its
				// expanded or collapsed state from the new shape's type. A collapsed one also
				// takes the shape's logical id when one is present.
				if (pasteElement is BPMNSubProcess)
				{
					((BPMNSubProcess)pasteElement).ClearGraphicalElements();
					int shapeTypeByShape = VisioDocumentHelper.GetShapeTypeByShape(shape);
					if (shapeTypeByShape == ShapeIDBPMNExpandedSubprocess)
					{
						BPMNSubProcess element = (BPMNSubProcess)pasteElement;
						element.IsExpanded = true;
					}
					else if (shapeTypeByShape == ShapeIDBPMNSubprocess)
					{
						BPMNSubProcess element = (BPMNSubProcess)pasteElement;
						element.IsCollapsed = true;
						string logSheetId = VisioDocumentHelper.GetStringCustomProperty(shape, ShapePropLogicalId);
						if (logSheetId != null)
						{
							element.LogicalSheetId = logSheetId;
						}
					}
				}
				else if (pasteElement is BPMNDataObject || pasteElement is BPMNGroup || pasteElement is BPMNTextAnnotation || pasteElement is BPMNLane || pasteElement is BPMNPool)
				{
					if (pasteElement.IsRepositoryIdentical)
					{
						SystemDefinedAttribute repositoryIDSDA = pasteElement.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.RepositoryIdentifier);
						pasteElement.RemoveSystemDefinedAttribute(repositoryIDSDA);
					}
				}

				// Nothing was reused, so a new element is built for the shape type. Type ids
				// without a case leave it null, and the method ends at the null check.
				if (pasteElement == null)
				{
					switch (shapeTypeId)
					{
						case ShapeIDBPMNStartEvent:
							pasteElement = BPMNElementFactory.GetInstance().CreateStartEvent();
							break;
						case ShapeIDBPMNEndEvent:
							pasteElement = BPMNElementFactory.GetInstance().CreateEndEvent();
							break;
						case ShapeIDBPMNIntermediateEvent:
							pasteElement = BPMNElementFactory.GetInstance().CreateIntermediateEvent();
							break;
						case ShapeIDBPMNTask:
							pasteElement = BPMNElementFactory.GetInstance().CreateTask();
							break;
						case ShapeIDBPMNExpandedSubprocess:
							pasteElement = BPMNElementFactory.GetInstance().CreateSubProcess();
							((BPMNSubProcess)pasteElement).IsExpanded = true;
							break;
						case ShapeIDBPMNSubprocess:
							pasteElement = BPMNElementFactory.GetInstance().CreateSubProcess();
							((BPMNSubProcess)pasteElement).IsCollapsed = true;
							break;
						case ShapeIDBPMNExclusiveGateway:
							pasteElement = BPMNElementFactory.GetInstance().CreateExclusiveGateway();
							// New exclusive gateways show the marker according to the
							// XORDataMarkerVisible preference.
							pasteElement.GetAttributeByName("MarkerVisible").SetBasicTypeAttributeValue(Preferences.Instance.GetBool(Preferences.EntryId.XORDataMarkerVisible));
							break;
						case ShapeIDBPMNPool:
							pasteElement = BPMNElementFactory.GetInstance().CreatePool();
							// Each new pool gets its own new process.
							BPMNProcess process = BPMNElementFactory.GetInstance().CreateProcess();
							((BPMNPool)pasteElement).SetProcess(process);
							break;
						case ShapeIDBPMNLane:
							pasteElement = BPMNElementFactory.GetInstance().CreateLane();
							break;
						case ShapeIDBPMNDataObject:
							pasteElement = BPMNElementFactory.GetInstance().CreateDataObject();
							break;
						case ShapeIDBPMNTextAnnotation:
							pasteElement = BPMNElementFactory.GetInstance().CreateTextAnnotation();
							break;
						case ShapeIDBPMNGroup:
							pasteElement = BPMNElementFactory.GetInstance().CreateGroup();
							break;
						case ShapeIDBPMNSequenceFlow:
							pasteElement = BPMNElementFactory.GetInstance().CreateSequenceFlow();
							break;
						case ShapeIDBPMNMessageFlow:
							pasteElement = BPMNElementFactory.GetInstance().CreateMessageFlow();
							break;
						case ShapeIDBPMNAssociation:
							pasteElement = BPMNElementFactory.GetInstance().CreateAssociation();
							break;
					}

					// A newly created element gets user-defined attributes (when licensed), KPIs,
					// an external id and, for activities, a resource attribute. Its display name
					// comes from the shape text when that text is not empty.
					if (pasteElement != null)
					{
						if (LicenseManager.GetInstance().IsExecutable(Feature.User))
						{
							UserTemplate.AddUserDefinedAttributesToElement(pasteElement);
						}
						pasteElement.UpdateKPIs();
						pasteElement.AddExternalId();
						if (pasteElement is BPMNActivity)
						{
							((BPMNActivity)pasteElement).AddResourceSDA();
						}

						if (shape.Text != null && shape.Text.Equals(string.Empty) == false)
						{
							pasteElement.GetDisplayAttribute().SetStringAttributeValue(shape.Text);
						}
					}
				}

				if (pasteElement == null)
				{
					return;
				}

				ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, ShapePropEventDblClk, "OPENTEXTWIN()");

				// Links shape and element in the object model, then rewrites the shape text and
				// violation icon from the element.
				ObjectModelUpdater.AddShape(shape, pasteElement, true);
				ShapeUpdater.UpdateShapeText(shape);
				ViolationIconHelper.UpdateViolationShapeIcon(shape);

				// Group members are numbered by no one here. Only single shapes get their number
				// shapes updated.
				if (!groupPaste)
				{
					ElementNumberingHelper.UpdateNumberShapes(pasteElement, true);
				}

				if (pasteElement is BPMNSubProcess)
				{
					ShapeUpdater.UpdateHyperlinkForSubProcess(shape);
				}

				// Referenced RTF content follows the element only on paste, and only when a source
				// element was found.
				if (isInScopePaste && cutElement != null)
				{
					ReferencedRTFHelper.CopyRTFContent(cutElement, pasteElement);
				}

				// An expanded subprocess is sent to the back, behind the other shapes on the page.
				if (shapeTypeId == ShapeIDBPMNExpandedSubprocess)
				{
					shape.SendToBack();
				}
			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
				ExceptionUtil.Instance.ShowException(exc);
			}
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
			Justification = "The logic has to work this way.")]
		private void CellChanged(Microsoft.Office.Interop.Visio.Cell cell)
		{
			// Routes changes of specific cells on model shapes to the object model. Pin changes
			// move the element, and page size changes update the page. Swimlane geometry changes
			// update the lane description, and arrow changes update the flow.
			try
			{
				try
				{
					if (cell.Document != Document)
					{
						return;
					}
				}
				catch
				{
					return;
				}
				
				Microsoft.Office.Interop.Visio.Shape shape = cell.Shape;
				// Cells of shapes without a PMShape are ignored.
				PMShape pmShape = ObjectModelUpdater.GetShape(shape);
				if (pmShape == null)
				{
					return;
				}

				// pool is moved relative to other shape
				// shape moved to shape (swimlane changes as well) or swimlane is changed for 1d shape
				if (cell.Name == "PinX" || cell.Name == "PinY")
				{
					// A move that changes both PinX and PinY raises two cell events. The first
					// stores the shape's id and its position, for example 40 and 25 mm, and calls
					// MoveShape. The second finds the same id at 40 and 25 and returns, so
					// MoveShape runs once per position.
					if (shape.UniqueID[UniqueIDAccess].Equals(lastMovedShapeId) &&
						shape.Cells["PinX"].get_Result(VisUnitCodes.visMillimeters) == lastMovedPinX &&
						shape.Cells["PinY"].get_Result(VisUnitCodes.visMillimeters) == lastMovedPinY)
					{
						return;
					}
					lastMovedShapeId = shape.UniqueID[UniqueIDAccess];
					lastMovedPinX = shape.Cells["PinX"].get_Result(VisUnitCodes.visMillimeters);
					lastMovedPinY = shape.Cells["PinY"].get_Result(VisUnitCodes.visMillimeters);
					ObjectModelUpdater.MoveShape(shape);
					// The floating button form is hidden as soon as a shape moves.
					shapeButtonForm.Hide();
				}
				else if (cell.Name == "PageWidth" || cell.Name == "PageHeight")
				{
					// A page size change updates the page in the object model.
					ObjectModelUpdater.UpdatePage(cell.Shape.ContainingPage);
				}
				else if (pmShape is PMShapeSwimlane && cell.Name == "Geometry2.X1")
				{
					// For a swimlane, a change of this geometry cell updates the lane's
					// description.
					ObjectModelUpdater.ChangeDescriptionOfSwimlane(shape);
				}
				else if (cell.Name == "BeginArrow" || cell.Name == "EndArrow")
				{
					// Begincap or endcap has changed. Maybe the flow becomes a new edition....
					ObjectModelUpdater.ChangeBeginOrEndArrow(shape);
				}
			}
			catch (Exception exc) 
			{
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
				ExceptionUtil.Instance.ShowException(exc);
			}
		}

		/// <summary>
		/// Prepares this document for saving: shapes are written, panels and simulation layers are
		/// cleared, and RTF references and the Visio version are stored.
		/// </summary>
		public void BeforeDocumentSave(Document doc)
		{
			try
			{
				try
				{
					if (Document != doc)
					{
						return;
					}
				}
				catch
				{
					return;
				}
				
				// Shapes are updated first, then the process explorer is notified, simulation
				// layers hidden, navigation reset and references stored. DocumentSaved and
				// DocumentSavedAs show the simulation layers again.
				ShapeUpdater.UpdateBeforeSave(doc);
				ProcessExplorer.BeforeDocumentSave();
				VisioSimulator.HideLayers();
				ResetNavigationHistory();
				ReferencedRTFHelper.StoreDocumentReferences();
				VisioDocumentHelper.SetVisioVersionOfDocument(doc);
			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
				ExceptionUtil.Instance.ShowException(exc);
			}
		}

		private void BeforeDocumentSaveAs(Document doc)
		{
			try
			{
				try
				{
					if (Document != doc)
					{
						return;
					}
				}
				catch
				{
					return;
				}

				// The related-document temp file is prepared only when a repository document is
				// registered for this document and it has folder data.
				FolderDocumentData folderDocumentData = RepositoryDocument.Get(Document) != null ? RepositoryDocument.Get(Document).FolderDocumentData : null;
				if (folderDocumentData != null)
				{
					RelatedDocumentHelper.LoadRelatedDocumentsToTemporaryFile(Diagram);
				}

				// From here the steps match BeforeDocumentSave.
				ShapeUpdater.UpdateBeforeSave(doc);
				ProcessExplorer.BeforeDocumentSave();
				VisioSimulator.HideLayers();
				ResetNavigationHistory();
				
				ReferencedRTFHelper.StoreDocumentReferences();
				VisioDocumentHelper.SetVisioVersionOfDocument(doc);
			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
				ExceptionUtil.Instance.ShowException(exc);
			}
		}

		/// <summary>
		/// Runs after a plain save. Related documents are saved locally and the path is recorded,
		/// unless the file lies under the temp folder. The repository write-back runs in both
		/// cases.
		/// </summary>
		private void DocumentSaved(Document doc)
		{
			try
			{
				try
				{
					if (Document != doc)
					{
						return;
					}
				}
				catch
				{
					return;
				}

				// Uses up one skip requested by DocumentSavedAs around its own extra Save, so that
				// save does not repeat the related-document and repository work.
				if (documentSavedDisabled > 0)
				{
					documentSavedDisabled--;
					return;
				}

				// Files under the temp path skip the related-document save and keep the previous
				// actualDocumentFullname.
				if (doc.FullName.StartsWith(Path.GetTempPath()) == false)
				{
					// Simply Process was locally saved, so update all related document also local
					RelatedDocumentHelper.SaveRelatedDocumentsToLocal();
					actualDocumentFullname = doc.FullName;
				}
				VisioSimulator.UpdateLayerVisibility();
				RepositoryHelper.SaveBackToRepository(doc);
			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
			}
		}

		/// <summary>
		/// Runs after Save As. The user may be asked to turn the file into a unique copy. Related
		/// documents and the path are updated for non-temp files, and a repository document is
		/// reset.
		/// </summary>
		private void DocumentSavedAs(Document doc)
		{
			try
			{
				try
				{
					if (Document != doc)
					{
						return;
					}
				}
				catch
				{
					return;
				}
				
				if (doc.FullName.StartsWith(Path.GetTempPath()) == false)
				{
					// Simply Process was locally saved, so update all related document also local
					if (Preferences.Instance.GetBool(Preferences.EntryId.AlwaysAskToSaveUniqueCopy) && actualDocumentFullname != string.Empty && actualDocumentFullname != doc.FullName)
					{
						DialogResult result = MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.interaction.savediagramasuniquecopy"), CoreResourceHelper.Instance.GetStringValue("pm.interaction.savediagramasuniquecopy.title"), MessageBoxButtons.YesNo,MessageBoxIcon.Question);
						if (result == DialogResult.Yes)
						{
							UniqueCopyHelper.Instance.CreateUniqueIDsForAllElements(this);
							DisableDocumentSavedEventHandlerForOneTime();
							doc.Save();
						}
					}

					RelatedDocumentHelper.SaveRelatedDocumentsToLocal();
					actualDocumentFullname = doc.FullName;
				}

				VisioSimulator.UpdateLayerVisibility();

				// A registered repository document is reset after Save As and the attribute
				// explorer is refreshed.
				if (RepositoryDocument.Get(Document) != null)
				{
					RepositoryDocument.Get(Document).Reset();
					AttributeExplorer.Refresh();
				}
			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
			}
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Highly application specific.")]
		public void SelectionChanged(Window window)
		{
			// The attribute explorer is refreshed for every selection change. A non-empty
			// selection is recorded in the navigation history along with the current view
			// rectangle and zoom. Then the violation list selection is reloaded.
			try
			{
				try
				{
					if (Document != window.Document)
					{
						return;
					}
				}
				catch
				{
					return;
				}
				

				AttributeExplorer.Refresh();
	            ArrayList shapes = VisioDocumentHelper.GetSelectedShapes();
	            if (shapes.Count > 0)
	            {
	                double left, top, width, height;
	                Window.GetViewRect(out left, out top, out width, out height);
	                NavigationHistory.AddNewSelection(shapes, left, top, width, height, Window.Zoom);
	            }
	            Validator.ReloadViolationListSelected();
			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
				ExceptionUtil.Instance.ShowException(exc);
			}
		}

		private void BeforeShapeDelete(Microsoft.Office.Interop.Visio.Shape shape)
		{
			try
			{
				// The button form is hidden before the document check, so deletes in any document
				// hide it.
				this.shapeButtonForm.Hide();
				try
				{
					if (Document != shape.Document)
					{
						return;
					}
				}
				catch
				{
					return;
				}

				// A risk or control inside a host (a member of its group) is no model element: only
				// the risk and control bookkeeping runs for it, and the model element of the host is
				// left alone. Other group members, such as elements in a group the user made, go on
				// to the removal of their elements.
				if (shape.Parent != null && shape.Parent is Microsoft.Office.Interop.Visio.Shape)
				{
					int shapeTypeId = VisioDocumentHelper.GetShapeTypeId(shape);
					if (shapeTypeId == ShapeIDRisk)
					{
						RiskControlHelper.RiskShapeRemoved(shape);
						return;
					}
					else if (shapeTypeId == ShapeIDControl)
					{
						RiskControlHelper.ControlShapeRemoved(shape);
						return;
					}
				}

				// The element's number shape is removed when numbering is licensed.
				if (LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
				{
					ElementNumberingHelper.RemoveNumberShape(shape);
				}

				// A shape without an element only clears its page's title block reference, if it
				// is a title block, and then returns.
				BPMNElement element = ElementModel.GetElementByShapeId(shape.UniqueID[UniqueIDAccess]);
				if (element == null)
				{
					int shapeTypeId = VisioDocumentHelper.GetShapeTypeId(shape);
					if (shapeTypeId == ShapeIDTitleBlock)
					{
						PMPage page = PMDrawing.GetPMPageByShapeId(shape.ContainingPage.PageSheet.UniqueID[UniqueIDAccess]);
						if (page != null)
						{
							page.TitleblockShape = null;
						}
					}
				}

				if (element == null)
				{
					return;
				}

				// The shape leaves the navigation history before the object model removes it with
				// its element.
				NavigationHistory.RemoveShape(shape);
				ObjectModelUpdater.RemoveShape(shape);
			}
			catch (Exception exc) 
			{
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
				ExceptionUtil.Instance.ShowException(exc);
			}
		}

		/// <summary>
		/// Should be invoked, if a shape changes, as the shape is moved to another parent
		/// </summary>
		/// <param name="shape">the changed shape</param>
		private void ShapeParentChanged(Microsoft.Office.Interop.Visio.Shape shape)
		{
			// Not filtered by document. When the parent is not an Office.Shape and Prop.data names
			// a known element, the element's shape and number shapes are updated and the move is
			// recorded as with a pin change.
			try
			{
				if (!(shape.Parent is Office.Shape))
				{
					string id = VisioDocumentHelper.GetStringCustomProperty(shape, ShapePropData);
					if (id != null && id != "")
					{
						BPMNElement element = ElementModel.GetElementById(id);
						if (element != null)
						{
							ShapeUpdater.UpdateShape(element);
							ElementNumberingHelper.UpdateNumberShapes(element, true);
							ObjectModelUpdater.MoveShape(shape);
						}
					}
				}
			}
            catch (Exception exc)
            {
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
			}
		}

		/// <summary>
		/// Every shape on the page goes through BeforeShapeDelete before the page leaves the object
		/// model, so elements and number shapes are cleaned up first.
		/// </summary>
		private void BeforePageDelete(Microsoft.Office.Interop.Visio.IVPage aPage)
		{
			try
			{
				try
				{
					if (Document != aPage.Document)
					{
						return;
					}
				}
				catch
				{
					return;
				}

				foreach (Microsoft.Office.Interop.Visio.Shape childShape in aPage.Shapes)
				{
					BeforeShapeDelete(childShape);
				}
							
				ObjectModelUpdater.RemovePage(aPage);
			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
				ExceptionUtil.Instance.ShowException(exc);
			}
		}

		/// <summary>
		/// Tags a new page as a page and adds the title block layer. Unless the page was added
		/// manually, it gets a physical id derived from the last selected page, is registered and
		/// named "old name (id)", and gets a title block.
		/// </summary>
		private void PageAdded(Microsoft.Office.Interop.Visio.IVPage newPage)
		{
			try
			{
				try
				{
					if (Document != newPage.Document)
					{
						return;
					}
				}
				catch
				{
					return;
				}

				ShapeUpdater.UpdateIntCustomProperty(newPage.PageSheet, ShapePropId, ShapeIDBPMNPage);

				try //Next/Previous Title Block featue is available.
				{
					if (LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock))
					{
						newPage.Layers.Add(CoreResourceHelper.Instance.GetStringValue("pm.titleblock.simple.layer"));
					}
				}
				catch (Exception exc) 
				{
					PMLogger.Instance.ErrorLog(GetType(), exc.Message);
					PMLogger.Instance.DebugLog(exc);
				}


				// PageAddedManually ends handling here, after the tag and the layer.
				if (PageAddedManually)
				{
					return;
				}

				// The name is built from the last selected page's name and the new physical id: a
				// page named "Order" and id 3 give "Order (3)".
				int nextPhysicalId = VisioDocumentHelper.CreateNewPhysicalId(LastSelectedPage.PageSheet, newPage.PageSheet);
				ObjectModelUpdater.AddPage(newPage);

				string oldPageName = VisioDocumentHelper.GetNameFromPage(LastSelectedPage.PageSheet);
				// Inside the page scope the rename is deferred to VisioIsIdle. The attempt below
				// still runs, and any failure is ignored.
				if (Window.Application.CurrentScope == PageBeginScopeKey)
				{
					// the pageName should be renamed when the document is in idle mode. you can't rename it jet
					renamePageWhenIdle = true;
				}

				try //to set the new page name
				{
					newPage.Name = oldPageName + " (" + nextPhysicalId + ")";
				}
				catch
				{ 
				}

				if (LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock))
				{
					SimpleTitleBlock.UpdateTitleBlockForPage(newPage, true);
				}
				ObjectModelUpdater.UpdatePage(newPage);
			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
				ExceptionUtil.Instance.ShowException(exc);
			}
		}

		private void PageChanged(Microsoft.Office.Interop.Visio.IVPage page)
		{
			try
			{
				try
				{
					if (Document != page.Document)
					{
						return;
					}
				}
				catch
				{
					return;
				}
				
				// Title block first, then the page data in the object model.
				if (LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock))
				{
					SimpleTitleBlock.UpdateTitleBlockForPage(page);
				}
				ObjectModelUpdater.UpdatePage(page);
			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
				ExceptionUtil.Instance.ShowException(exc);
			}
		}

		private void WindowTurnedToPage(Window window)
		{
			try
			{
				try
				{
					if (Document != window.Document)
					{
						return;
					}
				}
				catch
				{
					return;
				}

				// The page the window turned to becomes LastSelectedPage, used by PageAdded, and
				// the violation list reloads for the sheet.
				lastSelectedPage = window.Application.ActivePage;

				Validator.ReloadViolationListSheet();
			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
				ExceptionUtil.Instance.ShowException(exc);
			}
		}

		private void WindowOpened(Window window)
		{
			try
			{
				try
				{
					if (Document != window.Document)
					{
						return;
					}
				}
				catch
				{
					return;
				}
				// Only drawing windows update the menu's pressed-button state.
				if (window.SubType == WindowTypeDrawing)
				{
					VisioMenu.Instance.UpdatePressButtonsByWindowOpened(window);
				}
			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
				ExceptionUtil.Instance.ShowException(exc);
			}
		}

		private void BeforeWindowClosed(Window window)
		{
			try
			{
				try
				{
					if (Document != window.Document)
					{
						return;
					}
				}
				catch
				{
					return;
				}

				// Closing a drawing window detaches each panel from that window. Closing a docked
				// shape window closes the panels themselves.
				if (window.SubType == WindowTypeDrawing)
				{
					VisioMenu.Instance.UpdatePressButtonsByWindowClosed(window);
					AttributeExplorer.WindowClose(window);
					ElementFinder.WindowClose(window);
					ProcessExplorer.WindowClose(window);
					VisioSimulator.WindowClose(window);
					Validator.ViolationList.WindowClose(window);
				}
				else if (window.SubType == WindowTypeDockedShapeWindow)
				{
					AttributeExplorer.Close();
					ElementFinder.Close();
					ProcessExplorer.Close();
					VisioSimulator.Close();
					Validator.ViolationList.Close();
				}
			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
				ExceptionUtil.Instance.ShowException(exc);
			}
		}

		/// <summary>
		/// Before the user edits a model shape's text, the text is reset to the element's display
		/// attribute, so the edit starts from the model value.
		/// </summary>
		private void BeforeShapeTextEdit(Microsoft.Office.Interop.Visio.Shape shape)
		{
			try
			{
				try
				{
					if (Document != shape.Document)
					{
						return;
					}
				}
				catch
				{
					return;
				}

				BPMNElement element = ElementModel.GetElementByShapeId(shape.UniqueID[UniqueIDAccess]);
				if (element != null && element.GetDisplayAttribute() != null)
				{
					try 
					{
						string displayName = element.GetDisplayAttribute().GetStringAttributeValue();
						if (shape.Text != displayName)
						{
							shape.Text = displayName;
						}
					}
					catch (Exception exc)
					{
						PMLogger.Instance.ErrorLog(GetType(), exc.Message);
						PMLogger.Instance.DebugLog(exc);
					}
				}
			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
				ExceptionUtil.Instance.ShowException(exc);
			}
		}

		private void ShapeExitedTextEdit(Microsoft.Office.Interop.Visio.Shape shape)
		{
			try
			{
				if (Document != shape.Document)
				{
					return;
				}
			}
			catch
			{
				
			}
		}

		/// <summary>
		/// Writes edited shape text back into the model. Element shapes update their display text
		/// and raise a rename. Number shapes update the element's identifier attribute, or delete
		/// themselves when the parent element has none.
		/// </summary>
		public void TextChanged(Microsoft.Office.Interop.Visio.Shape shape)
		{
			try
			{
				try
				{
					if (Document != shape.Document)
					{
						return;
					}
				}
				catch
				{
					return;
				}
				
				// Handling stops when no active instance can be found.
				if (ActiveDocumentInstance == null) // because of visio events...
				{
					return;
				}

				// Uses up one skip requested through DisableTextChangedEventHandlerForOneTime.
				if (textChangeDisabled > 0)
				{
					textChangeDisabled--;
					return;
				}

				BPMNElement element = ElementModel.GetElementByShapeId(shape.UniqueID[UniqueIDAccess]);
				if (element != null)
				{
					// Removes one control character and every CR, then turns LF and two other
					// separator characters into CRLF. "A\r\nB" loses its CR to become "A\nB", and
					// then "A\r\nB" again, so every line break ends as CRLF.
					string text = shape.Text;
					text = text.Replace(Convert.ToChar(30).ToString(), string.Empty); //dangerous
					text = text.Replace("\r", string.Empty);
					text = text.Replace("\n", "\r\n");
					text = text.Replace("\x0E", "\r\n");
					text = text.Replace("\x2028", "\r\n");

					element.UpdateDisplayText(text);
					PMShape pmShape = PMDrawing.GetPMShapeByShapeId(shape.UniqueID[UniqueIDAccess]);
					if (pmShape != null)
					{
						ElementModel.EventProvider.OnShapeRenamed(pmShape);
					}
				}
				else if (VisioDocumentHelper.GetShapeTypeByShape(shape) == ShapeIDNumber)
				{
					// update sda of number
					if (LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
					{
						string text = shape.Text;
						// The number shape's parent is cast to a shape, and its element is found
						// by the parent's GUID.
						Microsoft.Office.Interop.Visio.Shape parent = (Microsoft.Office.Interop.Visio.Shape)shape.Parent;
						if (parent != null)
						{
							element = ElementModel.GetElementByShapeId(parent.UniqueID[UniqueIDAccess]);
							if (element != null)
							{
								SystemDefinedAttribute systemDefinedAttribute = element.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Identifier);
								if (systemDefinedAttribute != null)
								{
									// The edited number text becomes the identifier attribute
									// value.
									systemDefinedAttribute.Value = text;
								}
								else 
								{
									shape.Delete();
								}
							}
						}
					}
				}
			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
				ExceptionUtil.Instance.ShowException(exc);
			}
		}

		private static void OnUpdateCommandBars()
		{
		}

		/// <summary>
		/// Any implementation change rebuilds the main menus and toolbars.
		/// </summary>
		private static void OnDiagramImplementationChanged(SystemDefinedAttribute.Implementation implementation)
		{
			VisioMenu.Instance.CreateMainMenusAndToolbars();
		}

		/// <summary>
		/// If visio is in idle mode, the AddEvents() methd is invoked
		/// </summary>
		/// <param name="app">the Visio application instance</param>
		private void VisioIsIdle(Microsoft.Office.Interop.Visio.IVApplication app)
		{
			try
			{
				// AddEvents is called on every idle notification.
				AddEvents();

				// A deferred rename applies only when the document has exactly one page. That page
				// gets physical id 1 and the name "diagram name (1)". The flag is cleared whatever
				// the page count.
				if (renamePageWhenIdle)
				{
					if (Document.Pages.Count == 1)
					{
						Microsoft.Office.Interop.Visio.Shape pageSheet = ActivePage.PageSheet;
						int nextPhysicalID = 1;
						ShapeUpdater.UpdateIntCustomProperty(pageSheet, ShapePropPhysicalId, nextPhysicalID);
						BPMNAttribute nameAttribute = Diagram.GetAttributeByName("Name");
						pageSheet.ContainingPage.Name = nameAttribute.GetStringAttributeValue() + " (" + nextPhysicalID + ")";
						ObjectModelUpdater.UpdatePage(pageSheet.ContainingPage);
					}
					renamePageWhenIdle = false;
				}
			}
			catch (Exception exc)
			{
				PMLogger.Instance.Log(exc);
			}
		}

		/// <summary>
		/// mouse move event
		/// </summary>
		/// <param name="button">which mouse button was pressed</param>
		/// <param name="keyButtonState">the key states</param>
		/// <param name="x">the x coordiante</param>
		/// <param name="y">the y coordiante</param>
		/// <param name="cancelDefault">cancel the system default event</param>
		private static void MouseMove(int button, int keyButtonState, double x, double y, ref bool cancelDefault)
		{
			// Static, so it works through the active instance. It returns when there is none or
			// when Visio is not the active application.
			if (ActiveDocumentInstance == null || ActiveDocumentInstance.Application.Active == 0)
			{
				return;
			}

			// The button form is shown at the cursor only when no mouse button and no key state is
			// set. Any button or key hides it.
			if (button == 0 && keyButtonState == 0)
			{
				ActiveDocumentInstance.ShapeButtonForm.Show(x, y);
			}
			else
			{
				ActiveDocumentInstance.ShapeButtonForm.Hide();
			}
		}

		/// <summary>
		/// Deactivating the application, changing the view or opening a modal dialog each hide the
		/// button form.
		/// </summary>
		private void AppDeactivated(Microsoft.Office.Interop.Visio.Application visioApp)
		{
			shapeButtonForm.Hide();
		}

		private void ViewChanged(Microsoft.Office.Interop.Visio.Window visioWindow)
		{
			shapeButtonForm.Hide();
		}

		private void BeforeModal(Microsoft.Office.Interop.Visio.Application visioApp)
		{
			shapeButtonForm.Hide();
		}
		
		public ShapeButtonForm ShapeButtonForm
		{
			get
			{
				return shapeButtonForm;
			}
		}


		private void EnterScope(Microsoft.Office.Interop.Visio.Application app, int scopeId, string description)
		{
			// Undo, redo and paste set their flags. The import scopes detach validator events
			// until ExitScope. Each entry into the full-screen scope flips isFullScreen.
			if (scopeId == UndoBeginScopeKey)
			{
				isInScopeUndo = true;
				return;
			}
			if (scopeId == RedoBeginScopeKey)
			{
				isInScopeRedo = true;
				return;
			}
			if (scopeId == PasteBeginScopeKey)
			{
				isInScopePaste = true;
				return;
			}
			if (scopeId == MainframeExcelImportScopeKey || scopeId == ExcelImportScopeKey || scopeId == VisioMLImportScopeKey)
			{
				Validator.RemoveEvents(ElementModel.EventProvider);
				return;
			}
			if (scopeId == FullScreenScopeKey)
			{
				if (isFullScreen)
				{
					isFullScreen = false;
				}
				else
				{
					isFullScreen = true;
				}
			}
		}

		/// <summary>
		/// Clears the undo, redo and paste flags. After a 2D point edit it selects the last added
		/// 2D shape and forgets it. After an import it reattaches validator events and validates
		/// everything once.
		/// </summary>
		private void ExitScope(Microsoft.Office.Interop.Visio.Application app, int scopeId, string description, bool errOrCanceled)
		{
			if (scopeId == UndoBeginScopeKey)
			{
				isInScopeUndo = false;
				return;
			}
			if (scopeId == RedoBeginScopeKey)
			{
				isInScopeRedo = false;
				return;
			}
			// Selected with SelectModeSkipSuper; lastAdded2DShape is cleared so the selection
			// happens once.
			if (scopeId == Edit2DPointDoneKey && lastAdded2DShape != null)
			{
				Window.Select(lastAdded2DShape, SelectModeSkipSuper);
				lastAdded2DShape = null;
				return;
			}
			if (scopeId == PasteBeginScopeKey)
			{
				isInScopePaste = false;
				return;
			}
			if (scopeId == MainframeExcelImportScopeKey || scopeId == ExcelImportScopeKey || scopeId == VisioMLImportScopeKey)
			{
				// The handlers are attached again before the single full validation, which marks
				// elements according to the MarkElements preference.
				Validator.AddEvents(ElementModel.EventProvider);
				Validator.AutoValidateAll(Preferences.Instance.GetBool(Preferences.EntryId.MarkElements), false);
			}
		}

		#endregion

		#region disable enable some events methods

		/// <summary>
		/// The lock and the flag make repeated Disable calls detach the handler only once, and
		/// repeated Enable calls attach it only once.
		/// </summary>
		public void DisableSelectionChangedEventHandler()
		{
			lock (selectionChangedDisabledLocker)
			{
				if (eventsAdded && !selectionChangedDisabled)
				{
					application.SelectionChanged -= selectionChangedEventHandler;
					selectionChangedDisabled = true;
				}
			}
		}

		public void EnableSelectionChangedEventHandler()
		{
			lock (selectionChangedDisabledLocker)
			{
				if (eventsAdded && selectionChangedDisabled)
				{
					application.SelectionChanged += selectionChangedEventHandler;
					selectionChangedDisabled = false;
				}
			}
		}

		/// <summary>
		/// These pairs keep no flag. Every Disable must be matched by exactly one Enable, because
		/// each Enable adds the handler again.
		/// </summary>
		public void DisableCellChangedEventHandler()
		{
			if (eventsAdded)
			{
				application.CellChanged -= cellChangedEventHandler;
			}
		}

		public void EnableCellChangedEventHandler()
		{
			if (eventsAdded)
			{
				application.CellChanged += cellChangedEventHandler;
			}
		}

		public void DisableBeforeShapeDeleteEventHandler()
		{
			if (eventsAdded)
			{
				application.BeforeShapeDelete -= beforeShapeDeleteEventHandler;
			}
		}

		public void EnableBeforeShapeDeleteEventHandler()
		{
			if (eventsAdded)
			{
				application.BeforeShapeDelete += beforeShapeDeleteEventHandler;
			}
		}

		public void DisableWindowTurnedToPageEventHandler()
		{
			if (eventsAdded)
			{
				application.WindowTurnedToPage -= windowTurnedToPageEventHandler;
			}
		}

		public void EnableWindowTurnedToPageEventHandler()
		{
			if (eventsAdded)
			{
				application.WindowTurnedToPage += windowTurnedToPageEventHandler;
			}
		}

		/// <summary>
		/// ShapeAdded is detached here. Its Enable counterpart follows below.
		/// </summary>
		public void DisableShapeAddedEventHandler()
		{
			if (eventsAdded)
			{
				application.ShapeAdded -= shapeAddedEventHandler;
			}
		}

		public void DisableBeforeDocumentSaveEventHandler()
		{
			if (eventsAdded)
			{
				application.BeforeDocumentSave -= beforeDocumentSaveEventHandler;
			}
		}

		public void EnableShapeAddedEventHandler()
		{
			if (eventsAdded)
			{
				application.ShapeAdded += shapeAddedEventHandler;
			}
		}

		/// <summary>
		/// The one-shot counters grow only while events are attached, so a request made earlier is
		/// not counted.
		/// </summary>
		public void DisableTextChangedEventHandlerForOneTime()
		{
			if (eventsAdded)
			{
				textChangeDisabled++;
			}
		}

		public void DisableShapeAddedEventHandlerForOneTime()
		{
			if (eventsAdded)
			{
				shapeAddedDisabled++;
			}
		}

		public void DisableDocumentSavedEventHandlerForOneTime()
		{
			if (eventsAdded)
			{
				documentSavedDisabled++;
			}
		}

		/// <summary>
		/// Detaching and reattaching happen only while the AttributeExplorer feature is licensed.
		/// DocumentOpenedAsCopy wraps the ID regeneration in this pair.
		/// </summary>
		public void DisableAttributeExplorerEvents()
		{
			if (LicenseManager.GetInstance().IsExecutable(Feature.AttributeExplorer))
			{
				AttributeExplorer.RemoveEvents(ElementModel.EventProvider);
			}
		}

		public void EnableAttributeExplorerEvents()
		{
			if (LicenseManager.GetInstance().IsExecutable(Feature.AttributeExplorer))
			{
				AttributeExplorer.AddEvents(ElementModel.EventProvider);
			}
		}

		/// <summary>
		/// Switches the validator's automatic validation off; EnableAutoValidation turns it back
		/// on.
		/// </summary>
		public void DisableAutoValidation()
		{
			Validator.EnableAutoValidation = false;
		}

		public void EnableAutoValidation()
		{
			Validator.EnableAutoValidation = true;
		}
		#endregion

		/// <summary>
		/// Creates a clone of the given element
		/// </summary>
		/// <param name="sourceElement">the element to copy</param>
		/// <returns>the element, a clone of the sourceElement</returns>
		public BPMNElement GetClonedElementFromAllDocuments(BPMNElement sourceElement)
		{
			// Despite the name, no lookup takes place; the element is cloned directly.
			return VisioDocumentHelper.CloneBPMNElement(sourceElement);
		}

		/// <summary>
		/// Search for an element with the given id in all active visio documents
		/// </summary>
		/// <param name="id">the element's id</param>
		/// <returns>the found element or null</returns>
		public static BPMNElement GetElementFromAllDocuments(string id)
		{
			// The first registered document whose model knows the id wins, so the search order
			// follows the visioDocuments list.
			foreach (VisioDocument visDoc in visioDocuments)
			{
				if (visDoc.ElementModel.GetElementById(id) != null)
				{
					return visDoc.ElementModel.GetElementById(id);
				}
			}
			return null;
		}

		/// <summary>
		/// Search for an element with the given id in all active visio documents
		/// </summary>
		/// <param name="id">the element's id</param>
		/// <returns>the found element or null</returns>
		public static BPMNElement GetDeletedElementFromAllDocuments(string id)
		{
			// Same search as above, but through each model's deleted elements.
			foreach (VisioDocument visDoc in visioDocuments)
			{
				BPMNElement element = visDoc.ElementModel.GetDeletedElementById(id);
				if (element != null)
				{
					return element;
				}
			}
			return null;
		}

		/// <summary>
		/// Raised only when a subscriber exists.
		/// </summary>
		public void OnAfterContextMenuOfShapeChanged(Microsoft.Office.Interop.Visio.Shape shape, EventArgs e)
		{
			if (AfterContextMenuOfShapeChanged != null)
			{
				AfterContextMenuOfShapeChanged(shape, e);
			}
		}

		public void OnCalledFromShapeMenu(Microsoft.Office.Interop.Visio.Shape shape, int menuId, EventArgs e)
		{
			if (CalledFromShapeMenu != null)
			{
				CalledFromShapeMenu(shape, menuId, e);
			}
		}

		/// <summary>
		/// Scales pixels by view width over window width. With a view 200 wide, a window 1000 wide
		/// and 50 pixels, the result is 200 × 50 / 1000 = 10.
		/// </summary>
		public double PixelToVisioNumber(int pixel)
		{
			SizeF viewSize = GetViewSize();
			Size windowSize = GetWindowSize();
			return (viewSize.Width*pixel)/windowSize.Width;
		}

		/// <summary>
		/// The active window's visible drawing area, converted to float.
		/// </summary>
		public RectangleF GetViewRect()
		{
			double left;
			double top;
			double width;
			double height;
			application.ActiveWindow.GetViewRect(out left, out top, out width, out height);
			return new RectangleF((float) left, (float) top, (float) width, (float) height);
		}

		public SizeF GetViewSize()
		{
			double left;
			double top;
			double width;
			double height;
			application.ActiveWindow.GetViewRect(out left, out top, out width, out height);
			return new SizeF((float) width, (float) height);
		}

		/// <summary>
		/// Screen rectangle of the drawing area. The position comes from the native window
		/// rectangle plus the 3D border. With rulers shown, 16 is added to X and Y and taken off
		/// width and height. With scroll bars shown, their sizes are taken off width and height.
		/// </summary>
		public Rectangle GetWindowRect()
		{
			int left;
			int top;
			int right;
			int bottom;
			application.ActiveWindow.GetWindowRect(out left, out top, out right, out bottom);
			// The third and fourth values from GetWindowRect become the width and height. X and Y
			// are replaced just below.
			Rectangle rect = new Rectangle(left, top, right, bottom);
			Point point = WinuserHelper.Instance.GetWindowRect(application.ActiveWindow.WindowHandle32).Location;
			rect.X = point.X;
			rect.Y = point.Y;
			rect.X += SystemInformation.Border3DSize.Width;
			rect.Y += SystemInformation.Border3DSize.Height;
			if (application.ActiveWindow.ShowRulers != 0)
			{
				rect.X += 16;
				rect.Y += 16;
				rect.Width -= 16;
				rect.Height -= 16;
			}
			if (application.ActiveWindow.ShowScrollBars != 0)
			{
				rect.Width -= SystemInformation.VerticalScrollBarWidth;
				rect.Height -= SystemInformation.HorizontalScrollBarHeight;
			}
			return rect;
		}

		/// <summary>
		/// Uses the third and fourth values of GetWindowRect as the size; PixelToVisioNumber
		/// divides by its width.
		/// </summary>
		public Size GetWindowSize()
		{
			int left;
			int top;
			int right;
			int bottom;
			application.ActiveWindow.GetWindowRect(out left, out top, out right, out bottom);
			return new Size(right, bottom);
		}

		public bool IsInScopeUndo
		{
			get { return isInScopeUndo; }
		}

		public bool IsInScopeRedo
		{
			get { return isInScopeRedo; }
		}

		public bool IsFullScreen
		{
			get { return isFullScreen; }
		}

		/// <summary>
		/// Falls back to the first page (index 1, Visio collections are 1-based) until the window
		/// has turned to a page.
		/// </summary>
		public Microsoft.Office.Interop.Visio.IVPage LastSelectedPage
		{
			get
			{
				if (lastSelectedPage!=null)
				{
					return lastSelectedPage;
				}
				else
				{
					return Document.Pages[1];
				}
			}
		}
	}
	#endregion
}
