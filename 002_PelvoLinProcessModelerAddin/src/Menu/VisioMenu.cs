/*
 * Builds and refreshes the ProcessModeler entries in Visio's classic command bars. These are a
 * BPMN popup and a Repository popup placed inside the popup control with ID 30002 on the active
 * menu bar, plus the process menu and the toolbars. CreateMainMenusAndToolbars is the entry point:
 * it runs only while Visio is visible, calls the builders in a fixed order, and then refreshes
 * pressed-button and navigation-history state. Each builder re-reads the application's CommandBars
 * and ActiveMenuBar into shared fields, reuses a popup it can find by its key string or creates
 * one, and passes every button by reference to UpdateCommandBarButton so the field keeps the
 * control. Enabled states come from license checks and from a MainMenuAccessPermission built from
 * the active documents. RemoveMainMenusAndToolbars resets the menu bar and the 30002 popup.
 */
using System;
using Office = Microsoft.Office.Core;
using System.Collections;
using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Common;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Addin.Repository;

namespace PelvoLin.ProcessModeler.Addin.Menu
{
	/// <summary>
	/// Erzeugt die Haputmenüs im Visio und updated diese.
	/// </summary>
	public partial class VisioMenu
	{
		// Positionierung der Hauptmenüeinträge
		private const int BpmnMenuPosition = 4;
		/// <summary>
		/// Positions are handed to CreateCommandBarPopup only when the popup is not found, so a
		/// popup that already exists keeps whatever place it has. BPMN gets 4 and Repository 5.
		/// </summary>
		private const int RepositoryMenuPosition = 5;

		// deklaration der Office Objektvariable
		private Office.CommandBars applicationCommandBars;
		/// <summary>
		/// Both fields are overwritten at the start of every create and remove method from
		/// VisioApplication.Instance, so they hold the bars that were current at the last call, not
		/// the ones from construction.
		/// </summary>
		private Office.CommandBar menuBar;

		private Office.CommandBar processToolbar;
        private Office.CommandBar repositoryToolbar;

        /// <summary>
        /// Holds the Repository popup, whether FindCommandBarPopup returned an existing one or
        /// CreateRepositoryMenu made a new one. The button fields below are set through ref
        /// arguments with this popup as their parent.
        /// </summary>
        private Office.CommandBarPopup commandBarPopupRepository;
        private Office.CommandBarButton commandBarButtonRepositoryExplorer;
        private Office.CommandBarButton commandBarButtonRepositoryNewExplorer;
        private Office.CommandBarButton commandBarButtonRepositoryOptions;
        private Office.CommandBarButton commandBarButtonRepositoryOpen;
        private Office.CommandBarButton commandBarButtonRepositorySaveTo;
        private Office.CommandBarButton commandBarButtonRepositoryInfo;
        private Office.CommandBarButton commandBarButtonRepositoryReferences;
        private Office.CommandBarButton commandBarButtonRepositoryRevert;
        private Office.CommandBarButton commandBarButtonRepositoryDelete;
        private Office.CommandBarButton commandBarButtonRepositoryHelp;

        private Office.CommandBarPopup commandBarPopupProcess;
        private Office.CommandBarPopup commandBarPopupView;
        private Office.CommandBarPopup commandBarPopupDiagram;
        private Office.CommandBarPopup commandBarPopupImplementation;
        private Office.CommandBarPopup commandBarPopupGo;
        private Office.CommandBarPopup commandBarPopupInfo;

        private Office.CommandBarButton commandBarButtonProcessAddPL;
        private Office.CommandBarButton commandBarButtonProcessAE;
        private Office.CommandBarButton commandBarButtonProcessElementFinder;
        private Office.CommandBarButton commandBarButtonProcessPE;
        private Office.CommandBarButton commandBarButtonProcessOP;
        private Office.CommandBarButton commandBarButtonProcessTodoList;
        private Office.CommandBarButton commandBarButtonProcessNumbers;
        private Office.CommandBarButton commandBarButtonProcessViolationIcons;
        private Office.CommandBarButton commandBarButtonProcessTitleBlock;
        private Office.CommandBarButton commandBarButtonProcessValidate;
        private Office.CommandBarButton commandBarButtonProcessNumbering;
        private Office.CommandBarButton commandBarButtonProcessDocument;
        private Office.CommandBarButton commandBarButtonProcessReporting;
        private Office.CommandBarButton commandBarButtonProcessHyperlinks;
        private Office.CommandBarButton commandBarButtonProcessPropagate;
        private Office.CommandBarButton commandBarButtonProcessLayout;
        private Office.CommandBarButton commandBarButtonProcessExport;
        private Office.CommandBarButton commandBarButtonProcessImport;
        private Office.CommandBarButton commandBarButtonProcessImplementationBPEL;
        private Office.CommandBarButton commandBarButtonProcessImplementationXPDL;
        private Office.CommandBarButton commandBarButtonProcessImplementationXLANGS;
        private Office.CommandBarButton commandBarButtonProcessGoBack;
        private Office.CommandBarButton commandBarButtonProcessGoForward;
        private Office.CommandBarButton commandBarButtonProcessOptions;
        private Office.CommandBarButton commandBarButtonProcessLicense;
        private Office.CommandBarButton commandBarButtonProcessHelp;
        private Office.CommandBarButton commandBarButtonProcessAbout;

        private Office.CommandBarButton commandBarButtonProcessSimulation;
        private Office.CommandBarButton commandBarButtonProcessLogging;
        private Office.CommandBarButton commandBarButtonProcessPlanning;
        private Office.CommandBarButton commandBarButtonProcessResources;
        private Office.CommandBarButton commandBarButtonProcessSimulationSettings;
        private Office.CommandBarButton commandBarButtonConvertCreateCopy;

        /// <summary>
        /// Set in CreateBPMNMenu by the same find-or-create pattern as the Repository popup, using
        /// key "4000".
        /// </summary>
        private Office.CommandBarPopup commandBarPopupBPMN;
        private Office.CommandBarButton commandBarButtonBPMNConvert;
        private Office.CommandBarButton commandBarButtonBPMNImport;
        
        /// <summary>
        /// The risk and control popup sits inside the Repository popup. The import and export
        /// popups below sit inside it, and each of those holds a risk button and a control button.
        /// </summary>
        private Office.CommandBarPopup commandBarPopupSOX;
        private Office.CommandBarPopup commandBarPopupSOXImport;
        private Office.CommandBarPopup commandBarPopupSOXExport;
        private Office.CommandBarButton commandBarButtonSOXImportRisk;
        private Office.CommandBarButton commandBarButtonSOXImportControl;
        private Office.CommandBarButton commandBarButtonSOXExportRisk;
        private Office.CommandBarButton commandBarButtonSOXExportControl;

        private Office.CommandBarButton commandBarButtonToolbarAddPL;
        private Office.CommandBarButton commandBarButtonToolbarAE;
        private Office.CommandBarButton commandBarButtonToolbarElementFinder;
        private Office.CommandBarButton commandBarButtonToolbarPE;
        private Office.CommandBarButton commandBarButtonToolbarTodoList;
        private Office.CommandBarButton commandBarButtonToolbarMoveContainerWithChilds;
        private Office.CommandBarButton commandBarButtonToolbarValidate;
        private Office.CommandBarButton commandBarButtonToolbarGoBack;
        private Office.CommandBarButton commandBarButtonToolbarGoForward;
        private Office.CommandBarButton commandBarButtonToolbarHelp;
        private Office.CommandBarButton commandBarButtonToolbarSimulation;
        private Office.CommandBarButton commandBarButtonToolbarRepositoryExplorer;
        private Office.CommandBarButton commandBarButtonToolbarRepositoryOpen;
        private Office.CommandBarButton commandBarButtonToolbarRepositorySave;

        /// <summary>
        /// One delegate instance serves every button. It is created once in the constructor, so
        /// each builder that wires a button hands over the same object.
        /// </summary>
        private Office._CommandBarButtonEvents_ClickEventHandler commandBarClickEventHandler;

        // Object of Context-CommandBars
        private Office._CommandBarsEvents_OnUpdateEventHandler onUpdateEventHandler;

        /// <summary>
        /// Both lists are created with the instance, so code that adds to them never meets null,
        /// even before any menu has been built.
        /// </summary>
        private ArrayList contextMenuCommandBarControls = new ArrayList();
        private ArrayList commandBarButtons = new ArrayList();

        public bool DrawObjSelContextMenuEnabled;
        public bool FullscreenContextMenuEnabled;

        private Office.CommandBarButton commandBarButtonToolbarTransactionProgress;

        /// <summary>
        /// Starts at 1, so the first context menu entry is placed at the first position.
        /// </summary>
        private int contextMenuEntryPosition = 1;
        
        /// <summary>
        /// The constructor is private, so instances can only be obtained from inside the class. Every
        /// button of the menus, toolbars and shape menus is given the one click handler made here.
        /// </summary>
        private VisioMenu()
        {
            // The delegate type follows the Office CommandBarButton Click signature, so Menu_Click
            // receives the clicked button and a by-ref cancel flag.
            commandBarClickEventHandler = new Office._CommandBarButtonEvents_ClickEventHandler(Menu_Click);
        }

        /// <summary>
        /// Builds everything for a visible Visio session. With the application hidden it returns at
        /// once, so no BPMN, repository or process entries exist in that session.
        /// </summary>
        public void CreateMainMenusAndToolbars()
        {
            // Read once; a hidden application has no menus to attach to.
            bool isVisible = VisioApplication.Instance.Visible;
            if (!isVisible)
                return;

            // BPMN hinzugef.
            CreateBPMNMenu();
            
            // BPMN is built before repository and process, so each builder in this sequence adds
            // its entries in the order its position constants expect.
            CreateRepositoryMainMenuAndToolbar();
            CreateProcessMainMenuAndToolbar();
            // Both updates run after all builders, so they act on controls that were just created
            // or found rather than on empty fields.
            UpdatePressButtons();
            UpdateNavigationHistoryMenus();
        }

        /// <summary>
        /// The menu is built before the toolbar; the two calls share no data here beyond the
        /// instance fields.
        /// </summary>
        public void CreateProcessMainMenuAndToolbar()
        {
            // Builds the process menu.
            CreateProcessMenu();
            // Builds the process toolbar.
            CreateProcessToolbar();
        }

        public void CreateRepositoryMainMenuAndToolbar()
        {
            // Takes whatever documents are active at this moment; either instance may be absent,
            // and the overload below handles a missing Visio document.
            VisibleVisioDocument visioDocument = VisibleVisioDocument.ActiveDocumentInstance;
            this.CreateRepositoryMainMenuAndToolbar(visioDocument, RepositoryDocument.ActiveDocumentInstance);
        }

        /// <summary>
        /// Lets a caller pass specific documents, so the repository entries can be rebuilt for a
        /// document switch without relying on the active-document lookups.
        /// </summary>
        public void CreateRepositoryMainMenuAndToolbar(VisibleVisioDocument visioDocument, RepositoryDocument repositoryDocument)
        {
            if (VisioApplication.Instance is InvisibleAppClass)
                return; // In the case Visio is started next time and the last time we stared Visio invisible

            // Ermittlung der Berechtigungen fuer das Ausfuehren der Funktionen im Visio Hauptmenue
            bool isExportLocked = false;
            // With no Visio document, export is treated as not locked, and the permission object
            // is told separately that no document exists.
            if (visioDocument != null)
                isExportLocked = visioDocument.ExportImplementationLocked;
            // The third argument is true only when a Visio document was passed; together with the
            // lock flag and the repository document it decides each RepositoryFunction result.
            MainMenuAccessPermission accessPermission = new MainMenuAccessPermission(repositoryDocument, isExportLocked, visioDocument != null);
            
            // The menu and the toolbar get the same permission object, so an entry and its toolbar
            // button agree on being enabled.
            CreateRepositoryMenu(accessPermission);

            // Builds the repository toolbar with that same permission object.
            CreateRepositoryToolbar(accessPermission);
        }

        public void RemoveMainMenusAndToolbars()
        {
            // Every failure here is swallowed by the empty catch, so removal never raises to the
            // caller even if Visio's command bars are gone.
            try
            {
                // get the applications CommandBars collection
                // alle Var.. von der Ebene eines PM Dialogs.
                applicationCommandBars = (Office.CommandBars)VisioApplication.Instance.CommandBars;

                // get the MenuBar
                menuBar = applicationCommandBars.ActiveMenuBar;

                // unsetzen des ProcessModeler Menüs
                if (menuBar != null)
                {
                    // CommandBar.Reset puts a built-in bar back to its default controls, dropping
                    // custom controls added to the bar itself.
                    menuBar.Reset();
                    // The ProcessModeler popups are children of the 30002 popup, not of the bar,
                    // so that popup is reset as well. If FindControl finds nothing, the call on
                    // the null result throws and the catch below absorbs it.
                    Office.CommandBarPopup cbrMenuBar_prtList = (Office.CommandBarPopup)menuBar.FindControl(Office.MsoControlType.msoControlPopup, 30002, Type.Missing, Type.Missing, Type.Missing);
                    // Resets the 30002 popup.
                    cbrMenuBar_prtList.Reset();
                }
            }
            catch {}
        }

        /// <summary>
        /// Builds or refreshes the Repository popup and all its entries. Each entry's enabled flag
        /// is asked of the permission object, so running this again after the documents change
        /// recomputes every state.
        /// </summary>
        private void CreateRepositoryMenu(MainMenuAccessPermission accessPermission)
        {
            // Any exception is logged and ends the method, so entries after the failing one stay
            // as they were.
            try
            {
                // alle Var.. von der Ebene eines PM Dialogs.
                this.applicationCommandBars = (Office.CommandBars)VisioApplication.Instance.CommandBars;

                // get the MenuBar
                this.menuBar = this.applicationCommandBars.ActiveMenuBar;
                // Without an active menu bar nothing can be placed, so the method leaves every
                // field unchanged.
                if (this.menuBar == null)
                    return;

                // The Repository popup is a child of this popup, so it must be found first.
                Office.CommandBarPopup visioToollList = (Office.CommandBarPopup)
                    this.menuBar.FindControl(
                        Office.MsoControlType.msoControlPopup,
                        30002,
                        Type.Missing,
                        Type.Missing,
                        Type.Missing);
                // If this popup is missing, the repository entries are not built at all.
                if (visioToollList == null)
                    return;

                // Add the 'Repository' Popup to the Menu bar
                Office.CommandBarPopup repositoryMenu = FindCommandBarPopup(3000.ToString());
                // Reusing the found popup keeps repeated calls from adding a second Repository
                // popup; only a missing one is created at RepositoryMenuPosition.
                if (repositoryMenu != null)
                    this.commandBarPopupRepository = repositoryMenu;
                else
                    commandBarPopupRepository = CreateCommandBarPopup(visioToollList,
                                                                CoreResourceHelper.Instance.GetStringValue("pmr.menuentry.repository"),
                                                                LicenseManager.GetInstance().IsExecutable(Feature.Repository),
                                                                true,
                                                                3000.ToString(),
                                                                false,
                                                                RepositoryMenuPosition);

                // Enabled is forced on, while visibility tracks the Repository license on every
                // call, including for a popup that was reused. A license change is shown on the
                // next rebuild.
                this.commandBarPopupRepository.Enabled = true;
                // Sets visibility from the Repository license.
                this.commandBarPopupRepository.Visible = LicenseManager.GetInstance().IsExecutable(Feature.Repository);
                // Add CommandBarButton to the repository Popup
                UpdateCommandBarButton(ref this.commandBarButtonRepositoryExplorer,
                                                    this.commandBarPopupRepository,
                                                    CoreResourceHelper.Instance.GetStringValue("pmr.menuentry.repository.explorer"),
                                                    true,
                                                    accessPermission.HasPermission(RepositoryFunction.Explore),
                                                    3003.ToString(),
                                                    false,
                                                    3897 /*DrawTimeReport*/);
                // Shares the Explore permission with the entry above, so both explorer entries are
                // enabled or disabled together.
                UpdateCommandBarButton(ref this.commandBarButtonRepositoryNewExplorer,
                                                    this.commandBarPopupRepository,
                                                    CoreResourceHelper.Instance.GetStringValue("pmr.menuentry.repository.newexplorer"),
                                                    true,
                                                    accessPermission.HasPermission(RepositoryFunction.Explore),
                                                    3004.ToString(),
                                                    false,
                                                    -1);
                // Open and Save each depend on their own RepositoryFunction, so one can be allowed
                // while the other is not.
                UpdateCommandBarButton(ref this.commandBarButtonRepositoryOpen,
                                                    this.commandBarPopupRepository,
                                                    CoreResourceHelper.Instance.GetStringValue("pmr.menuentry.file.repository.open"),
                                                    true,
                                                    accessPermission.HasPermission(RepositoryFunction.Open),
                                                    3101.ToString(),
                                                    true,
                                                    2109 /* VSD OpenFile */);
                // Adds the Save entry, gated by the Save permission.
                UpdateCommandBarButton(ref this.commandBarButtonRepositorySaveTo,
                                                    this.commandBarPopupRepository,
                                                    CoreResourceHelper.Instance.GetStringValue("pmr.menuentry.file.repository.save"),
                                                    true,
                                                    accessPermission.HasPermission(RepositoryFunction.Save),
                                                    3102.ToString(),
                                                    false,
                                                    2116 /* VSD FileSaveAs */);
                // The Info entry depends on the Properties permission rather than on a function
                // named after it.
                UpdateCommandBarButton(ref this.commandBarButtonRepositoryInfo,
                                                    this.commandBarPopupRepository,
                                                    CoreResourceHelper.Instance.GetStringValue("pmr.menuentry.file.repository.info"),
                                                    true,
                                                    accessPermission.HasPermission(RepositoryFunction.Properties),
                                                    3103.ToString(),
                                                    false,
                                                    1951 /* VSD DocInfoDocument */);
                // Adds the References entry, gated by the References permission.
                UpdateCommandBarButton(ref this.commandBarButtonRepositoryReferences,
                                                    this.commandBarPopupRepository,
                                                    CoreResourceHelper.Instance.GetStringValue("pmr.menuentry.file.repository.references"),
                                                    true,
                                                    accessPermission.HasPermission(RepositoryFunction.References),
                                                    3104.ToString(),
                                                    false,
                                                    -1);
                // Adds the Revert entry, gated by the Revert permission.
                UpdateCommandBarButton(ref this.commandBarButtonRepositoryRevert,
                                                    this.commandBarPopupRepository,
                                                    CoreResourceHelper.Instance.GetStringValue("pmr.menuentry.file.repository.revert"),
                                                    true,
                                                    accessPermission.HasPermission(RepositoryFunction.Revert),
                                                    3105.ToString(),
                                                    false,
                                                    128 /* Visio Edit Undo */);
                // Delete is the last plain entry before the risk and control popup. That popup is
                // keyed by a resource string instead of a number, and its third argument comes
                // from the RiskControl license.
                UpdateCommandBarButton(ref this.commandBarButtonRepositoryDelete,
                                                    this.commandBarPopupRepository,
                                                    CoreResourceHelper.Instance.GetStringValue("pmr.menuentry.file.repository.delete"),
                                                    true,
                                                    accessPermission.HasPermission(RepositoryFunction.Delete),
                                                    3201.ToString(),
                                                    false,
                                                    478 /* delete */);
                // Add CommandBarPopup 'Risk and Controls' to the repository Popup
                UpdateCommandBarPopup(ref this.commandBarPopupSOX,
                                                    this.commandBarPopupRepository,
                                                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.sox"),
                                                    LicenseManager.GetInstance().IsExecutable(Feature.RiskControl),
                                                    true,
                                                    "pm.menuentry.sox",
                                                    true,
                                                    -1);
                // Add CommandBarPopup 'Import Risk and Controls' to the 'Risk and Controls' Popup
                UpdateCommandBarPopup(ref this.commandBarPopupSOXImport,
                                                    this.commandBarPopupSOX,
                                                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.sox.import"),
                                                    true,
                                                    true,
                                                    3501.ToString(),
                                                    false,
                                                    -1);
                // These two buttons go into the import popup nested in the risk and control popup,
                // and both depend on the same ImportRiskControl permission.
                UpdateCommandBarButton(ref this.commandBarButtonSOXImportRisk,
                                                    this.commandBarPopupSOXImport,
                                                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.sox.import.risk"),
                                                    true,
                                                    accessPermission.HasPermission(RepositoryFunction.ImportRiskControl),
                                                    3502.ToString(),
                                                    false,
                                                    1117);
                // Uses the same permission as the risk import button above.
                UpdateCommandBarButton(ref this.commandBarButtonSOXImportControl,
                                                    this.commandBarPopupSOXImport,
                                                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.sox.import.control"),
                                                    true,
                                                    accessPermission.HasPermission(RepositoryFunction.ImportRiskControl),
                                                    3503.ToString(),
                                                    false,
                                                    1190);
                // Add CommandBarPopup 'Export Risk and Controls' to the 'Risk and Controls' Popup
                UpdateCommandBarPopup(ref this.commandBarPopupSOXExport,
                                                    this.commandBarPopupSOX,
                                                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.sox.export"),
                                                    true,
                                                    true,
                                                    3511.ToString(),
                                                    false,
                                                    -1);
                // The export buttons reuse the icon numbers of the import buttons and depend on
                // ExportRiskControl instead.
                UpdateCommandBarButton(ref this.commandBarButtonSOXExportRisk,
                                                    this.commandBarPopupSOXExport,
                                                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.sox.export.risk"),
                                                    true,
                                                    accessPermission.HasPermission(RepositoryFunction.ExportRiskControl),
                                                    3512.ToString(),
                                                    false,
                                                    1117);
                // Uses the same permission as the risk export button above.
                UpdateCommandBarButton(ref this.commandBarButtonSOXExportControl,
                                                    this.commandBarPopupSOXExport,
                                                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.sox.export.control"),
                                                    true,
                                                    accessPermission.HasPermission(RepositoryFunction.ExportRiskControl),
                                                    3513.ToString(),
                                                    false,
                                                    1190);
                // Options, added after the risk and control popup, closes the list together with
                // Help; both pass true as the seventh argument, as Open does.
                UpdateCommandBarButton(ref this.commandBarButtonRepositoryOptions,
                                                    this.commandBarPopupRepository,
                                                    CoreResourceHelper.Instance.GetStringValue("pmr.menuentry.repository.preferences"),
                                                    true,
                                                    accessPermission.HasPermission(RepositoryFunction.Options),
                                                    3001.ToString(),
                                                    true,
                                                    6457 /*BeginOptionSelectionDialog*/);
                // Help is always enabled; it is the only Repository entry here with no license or
                // permission check.
                UpdateCommandBarButton(ref this.commandBarButtonRepositoryHelp,
                                                    this.commandBarPopupRepository,
                                                    CoreResourceHelper.Instance.GetStringValue("pmr.menuentry.repository.help"),
                                                    true,
                                                    true,
                                                    3005.ToString(),
                                                    true,
                                                    984 /*HelpAbout*/);
            }
            catch (Exception ex)
            {
                // The message and then the full exception are both logged, so the log shows a
                // short line followed by the detail.
                PMLogger.Instance.ErrorLog(ex.Message);
                // Logs the full exception.
                PMLogger.Instance.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Builds or refreshes the BPMN popup inside the 30002 popup, reusing one found under key
        /// "4000" or creating it at BpmnMenuPosition.
        /// </summary>
        private void CreateBPMNMenu()
        {
            // Same pattern as the repository builder: a failure is logged and the remaining
            // entries are skipped.
            try
            {
                // alle Var.. von der Ebene eines PM Dialogs.
                this.applicationCommandBars = (Office.CommandBars)VisioApplication.Instance.CommandBars;

                // get the MenuBar
                this.menuBar = this.applicationCommandBars.ActiveMenuBar;
                // Without an active menu bar the BPMN popup is neither found nor created.
                if (this.menuBar == null)
                    return;

                // Parent for the BPMN popup, looked up the same way as in CreateRepositoryMenu.
                Office.CommandBarPopup visioToollList = (Office.CommandBarPopup)
                    this.menuBar.FindControl(
                        Office.MsoControlType.msoControlPopup,
                        30002,
                        Type.Missing,
                        Type.Missing,
                        Type.Missing);
                // If this popup is missing, the method returns before creating anything.
                if (visioToollList == null)
                    return;

                // Add the 'BPMN' Popup to the Menu bar
                Office.CommandBarPopup bpmnMenu = FindCommandBarPopup(4000.ToString());
                // A found popup is reused, so repeated calls never add a second BPMN popup.
                if (bpmnMenu != null)
                    this.commandBarPopupBPMN = bpmnMenu;
                else
                    commandBarPopupBPMN = CreateCommandBarPopup(visioToollList,
                                                                CoreResourceHelper.Instance.GetStringValue("pm.menuentry.bpmn"),
                                                                true,
                                                                true,
                                                                4000.ToString(),
                                                                true,
                                                                BpmnMenuPosition);

                // Unlike the Repository popup, BPMN is forced both enabled and visible on every
                // call, whatever the license state; only its buttons are gated.
                this.commandBarPopupBPMN.Enabled = true;
                // Convert is enabled only when the DiagramConversion license holds, at least one
                // document is open, and there is no VisibleVisioDocument active instance. For
                // example, one open document with no active VisibleVisioDocument enables it, while
                // zero open documents disables it. Import depends only on LicenseHelper's diagram
                // import check.
                this.commandBarPopupBPMN.Visible = true;

                // Add CommandBarButton 'Convert Diagram' to the BPMN Popup
                UpdateCommandBarButton(ref this.commandBarButtonBPMNConvert,
                                                    this.commandBarPopupBPMN,
									                CoreResourceHelper.Instance.GetStringValue("pm.menuentry.bpmn.convert"),
                                                    true,
                                                    (LicenseManager.GetInstance().IsExecutable(Feature.DiagramConversion)
                                                     && ((VisioApplication.Instance.Documents.Count != 0)
                                                     && (VisibleVisioDocument.ActiveDocumentInstance == null))),
                                                    4001.ToString(),
                                                    false,
                                                    526 /*PageOrientationMenu*/);
                // Add CommandBarButton 'Import BPMN' to the BPMN Popup
                UpdateCommandBarButton(ref this.commandBarButtonBPMNImport,
                                                    this.commandBarPopupBPMN,
                                                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.bpmn.import"),
                                                    true,
                                                    LicenseHelper.Instance.IsDiagramImportExecutable(),
                                                    4002.ToString(),
                                                    false,
                                                    270 /*PremiumDynamiteComponents*/);
            }
            catch (Exception ex)
            {
                // The message and then the full exception are both logged, the same as in
                // CreateRepositoryMenu.
                PMLogger.Instance.ErrorLog(ex.Message);
                // Logs the full exception.
                PMLogger.Instance.ErrorLog(ex);
            }
        }
	}
}
