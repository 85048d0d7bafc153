/*
 * Prepares and attaches the event handlers of a visible Process Modeler document. The constructor
 * creates a delegate for each Visio application event, for the command bar update and for the
 * element model's implementation change, and keeps each one in a field so the same instance can be
 * detached later. Only VisioIsIdle is attached there. AddEvents attaches all the others and hands
 * the element model's EventProvider to the helper objects, two of them only when their feature is
 * licensed. The eventsAdded flag keeps a second call from attaching anything twice. MouseUp
 * replaces Visio's right-click menu with the add-in's own.
 */
using System;
using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer;
using PelvoLin.ProcessModeler.Addin.Menu;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using Office = Microsoft.Office.Core;

namespace PelvoLin.ProcessModeler.Addin
{
	/// <summary>
	/// The making of a visible Process Modeler document and the attaching of its handlers to the
	/// events of Visio and of its element model (RemoveEvents detaches them again).
	/// </summary>
	public partial class VisibleVisioDocument
	{
		/// <summary>
		/// A document of the visible Visio application. The handlers are made here; only the idle
		/// handler is attached at once, and it attaches the others (AddEvents) when Visio is idle
		/// for the first time, after the document has been created or loaded.
		/// </summary>
		private VisibleVisioDocument(Microsoft.Office.Interop.Visio.Application application, Document document)
			: base(document)
		{
			this.application = application;
			// Kept because OnUpdate is attached to this CommandBars object in AddEvents.
			this.commandBars = application.CommandBars;
			this.customMenuRegistry = new CustomMenuRegistry();
			this.shapeButtonForm = new ShapeButtonForm(this);
			// The license is read once, when the document is made.
			this.currentLicense = LicenseManager.GetInstance().GetLicense();

			shapeAddedEventHandler = new EApplication_ShapeAddedEventHandler(ShapeAdded);
			beforeShapeDeleteEventHandler = new EApplication_BeforeShapeDeleteEventHandler(BeforeShapeDelete);
			shapeParentChangedEventHandler = new EApplication_ShapeParentChangedEventHandler(ShapeParentChanged);
			pageAddedEventHandler = new EApplication_PageAddedEventHandler(PageAdded);
			beforePageDeleteEventHandler = new EApplication_BeforePageDeleteEventHandler(BeforePageDelete);
			pageChangedEventHandler = new EApplication_PageChangedEventHandler(PageChanged);
			windowTurnedToPageEventHandler = new EApplication_WindowTurnedToPageEventHandler(WindowTurnedToPage);
			beforeWindowClosedEventHandler = new EApplication_BeforeWindowClosedEventHandler(BeforeWindowClosed);
			windowOpenedEventHandler = new EApplication_WindowOpenedEventHandler(WindowOpened);
			cellChangedEventHandler = new EApplication_CellChangedEventHandler(CellChanged);
			selectionChangedEventHandler = new EApplication_SelectionChangedEventHandler(SelectionChanged);
			shapeExitedTextEditEventHandler = new EApplication_ShapeExitedTextEditEventHandler(ShapeExitedTextEdit);
			beforeShapeTextEditEventHandler = new EApplication_BeforeShapeTextEditEventHandler(BeforeShapeTextEdit);
			textChangedEventHandler = new EApplication_TextChangedEventHandler(TextChanged);
			beforeDocumentSaveEventHandler = new EApplication_BeforeDocumentSaveEventHandler(BeforeDocumentSave);
			beforeDocumentSaveAsEventHandler = new EApplication_BeforeDocumentSaveAsEventHandler(BeforeDocumentSaveAs);
			beforeDocumentCloseHandler = new EApplication_BeforeDocumentCloseEventHandler(BeforeDocumentClose);
			documentChangedEventHandler = new EApplication_DocumentChangedEventHandler(DocumentChanged);
			documentSavedAsEventHandler = new EApplication_DocumentSavedAsEventHandler(DocumentSavedAs);
			documentSavedEventHandler = new EApplication_DocumentSavedEventHandler(DocumentSaved);
			mouseMoveEventHandler = new EApplication_MouseMoveEventHandler(MouseMove);
			mouseUpEventHandler = new EApplication_MouseUpEventHandler(MouseUp);
			appDeactivatedEventHandler = new EApplication_AppDeactivatedEventHandler(AppDeactivated);
			viewChangedEventHandler = new EApplication_ViewChangedEventHandler(ViewChanged);
			beforeModalEventHandler = new EApplication_BeforeModalEventHandler(BeforeModal);
			enterScopeEventHandler = new EApplication_EnterScopeEventHandler(EnterScope);
			exitScopeEventHandler = new EApplication_ExitScopeEventHandler(ExitScope);
			onUpdateCommandBarsEventHandler = new Office._CommandBarsEvents_OnUpdateEventHandler(OnUpdateCommandBars);
			diagramImplementationChangedEventHandler = new DiagramImplementationChangedEventHandler(OnDiagramImplementationChanged);

			visioIsIdleEventHandler = new EApplication_VisioIsIdleEventHandler(VisioIsIdle);
			// The only handler attached by the constructor; the rest wait for AddEvents.
			application.VisioIsIdle += visioIsIdleEventHandler;
		}

		/// <summary>
		/// Attaches the handlers to Visio's events and to the events of the element model; does
		/// nothing while they are attached.
		/// </summary>
		public void AddEvents()
		{
			// Makes repeated calls harmless, for example when Visio is idle again after the first
			// time.
			if (eventsAdded)
			{
				return;
			}
			// If any attach throws, the error is logged and eventsAdded stays false. A later call
			// then starts again from the first attach.
			try
			{
				application.ShapeAdded += shapeAddedEventHandler;
				application.BeforeShapeDelete += beforeShapeDeleteEventHandler;
				application.ShapeParentChanged += shapeParentChangedEventHandler;

				application.PageAdded += pageAddedEventHandler;
				application.BeforePageDelete += beforePageDeleteEventHandler;
				application.PageChanged += pageChangedEventHandler;
				application.WindowTurnedToPage += windowTurnedToPageEventHandler;

				application.BeforeWindowClosed += beforeWindowClosedEventHandler;
				application.WindowOpened += windowOpenedEventHandler;

				application.CellChanged += cellChangedEventHandler;
				application.SelectionChanged += selectionChangedEventHandler;
				application.ShapeExitedTextEdit += shapeExitedTextEditEventHandler;
				application.BeforeShapeTextEdit += beforeShapeTextEditEventHandler;
				application.TextChanged += textChangedEventHandler;

				application.BeforeDocumentSave += beforeDocumentSaveEventHandler;
				application.BeforeDocumentSaveAs += beforeDocumentSaveAsEventHandler;
				application.BeforeDocumentClose += beforeDocumentCloseHandler;
				application.DocumentChanged += documentChangedEventHandler;
				application.DocumentSavedAs += documentSavedAsEventHandler;
				application.DocumentSaved += documentSavedEventHandler;

				application.MouseMove += mouseMoveEventHandler;
				application.MouseUp += mouseUpEventHandler;
				application.AppDeactivated += appDeactivatedEventHandler;
				application.ViewChanged += viewChangedEventHandler;
				application.BeforeModal += beforeModalEventHandler;
				application.EnterScope += enterScopeEventHandler;
				application.ExitScope += exitScopeEventHandler;

				commandBars.OnUpdate += onUpdateCommandBarsEventHandler;

				// All element model events come through one EventProvider, and each helper
				// attaches its own handlers to it.
				EventProvider eventProvider = ElementModel.EventProvider;
				eventProvider.DiagramImplementationChanged += diagramImplementationChangedEventHandler;
				ShapeUpdater.AddEvents(eventProvider);
				ObjectModelUpdater.AddEvents(eventProvider);
				ElementFinder.AddEvents(eventProvider);
				ProcessExplorer.AddEvents(eventProvider);
				DiagramImplementations.AddEvents(eventProvider);
				Validator.AddEvents(eventProvider);
				// The license is checked only at the moment of attaching. A feature that becomes
				// executable later is not attached by another call, because eventsAdded is already
				// true.
				if (LicenseManager.GetInstance().IsExecutable(Feature.AttributeExplorer))
				{
					AttributeExplorer.AddEvents(eventProvider);
				}
				VisioSimulator.AddEvents(eventProvider);
				ElementNumberingHelper.AddEvents(eventProvider);
				if (LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock))
				{
					SimpleTitleBlock.AddEvents(eventProvider);
				}

				// Set only after every attach above has succeeded.
				eventsAdded = true;
			}
			catch (Exception exc)
			{
				PMLogger.Instance.ErrorLog(GetType(), exc.Message);
				PMLogger.Instance.DebugLog(exc);
			}
		}

		private EApplication_MouseUpEventHandler mouseUpEventHandler;

		/// <summary>
		/// A right click on the drawing opens the add-in's shortcut menu in place of Visio's own:
		/// the full screen menu in full screen mode, else the menu of the selected shapes (the page
		/// menu when nothing is selected).
		/// </summary>
		private void MouseUp(int button, int keyButtonState, double x, double y, ref bool cancelDefault)
		{
			// Application events arrive for every open document, so the handler acts only for a
			// right click while this instance is the active document.
			if (button != (int)VisKeyButtonFlags.visMouseRight || ActiveDocumentInstance != this)
			{
				return;
			}
			// One of the two menu flags is set before CreateContextMenu, depending on whether the
			// window is in full screen mode.
			if (IsFullScreen)
			{
				VisioMenu.Instance.FullscreenContextMenuEnabled = true;
			}
			else
			{
				VisioMenu.Instance.DrawObjSelContextMenuEnabled = true;
			}
			VisioMenu.Instance.CreateContextMenu();
			// Setting cancelDefault keeps Visio from showing its own shortcut menu.
			cancelDefault = true;
		}
	}
}
