/*
 * Builds the add-in's process menu inside the host application's active menu bar, plus a matching
 * process toolbar. The top-level popup and the toolbar are reused if they already exist.
 * CreateProcessMenu finds or creates the top popup, then walks a fixed tree of sub-popups and
 * buttons. Each entry carries a numeric tag string and flags taken from license checks or from the
 * active document's state. CreateProcessToolbar reuses or adds a bar and fills it with buttons
 * tagged in a separate 2100 range. Both methods keep the created controls in shared class fields
 * passed by ref, and catch and log failures instead of rethrowing them.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.Localization;
using o = Microsoft.Office.Core;

namespace PelvoLin.ProcessModeler.Addin.Menu
{
    /// <summary> 
    /// Class to create application Menu  
    /// </summary>
    
    public partial class VisioMenu
    {
        #region "Methods"
        /// <summary>
        /// Method to create the ProcessMenu
        /// </summary>
        private void CreateProcessMenu()
        {
            // Everything below runs inside one handler. A failure at any entry stops the remaining
            // entries, keeps those already processed, and is only logged.
            try
            {
                // The command bars are fetched again on every call and kept in a shared field. The
                // cast through the interop application interface exposes them as Office command
                // bars.
                applicationCommandBars = (o.CommandBars)((Microsoft.Office.Interop.Visio.IVApplication)VisioApplication.Instance).CommandBars;

                // The active menu bar is the parent for the top-level popup and is also kept in a
                // shared field for the fallback lookup below.
                menuBar = applicationCommandBars.ActiveMenuBar;

                // Returning here skips every entry below and shows no error message.
                if (menuBar == null)
                    return;

                // The lookup uses tag 2000, the same tag the popup receives when it is created. On
                // a repeat call the existing popup is therefore reused and no second top-level
                // menu is added.
                o.CommandBarPopup commandBarPopup = FindCommandBarPopup(2000.ToString());
                int position;

                // Only a missing popup goes through creation. The nested attempts below end either
                // with a usable popup in commandBarPopupProcess or with an early return.
                if (commandBarPopup == null)
                {
                    try
                    {
                        try
                        {
                            position = 8;
                            if (VisioApplication.IsVisio2007OrHigher())
                                position = 9;

                            // If the menu bar holds fewer controls than the chosen index, for
                            // example 7 controls against index 8, the method returns quietly
                            // without trying the fallback or showing a message.
                            if (menuBar.Controls.Count < position)
                                return;
                            
                            // The active-document test passed here is applied again as Visible
                            // after the if/else below. New and reused popups therefore end up with
                            // the same visibility.
                            commandBarPopupProcess = CreateCommandBarPopup(
                                menuBar,
                                CoreResourceHelper.Instance.GetStringValue("pm.menuentry.processmodeler"),
                                (VisibleVisioDocument.ActiveDocumentInstance != null),
                                true,
                                2000.ToString(),
                                false,
                                position    //8 For Visio 2000/2003//9 For visio 2007 higher
                            );
                        }
                        catch (Exception exception)
                        {
                            // A failed insert on the menu bar is logged and not rethrown, and the
                            // code then tries a second placement.
                            PMLogger.Instance.ErrorLog(GetType(), exception.Message);

                            // The fallback looks up a popup control with id 30002 on the menu bar.
                            // Any exception from this lookup, the cast or the next call falls
                            // through to the outer handler.
                            o.CommandBarPopup commandBarPopupTools = (o.CommandBarPopup)menuBar.FindControl(
                                o.MsoControlType.msoControlPopup,
                                30002,
                                Missing.Value,
                                Missing.Value,
                                Missing.Value
                            );

                            // In this placement the popup is nested under that control at position
                            // 4. The flag after the tag is true here, while the first attempt
                            // passes false.
                            commandBarPopupProcess = CreateCommandBarPopup(commandBarPopupTools, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.processmodeler"), (VisibleVisioDocument.ActiveDocumentInstance != null), true, 2000.ToString(), true, 4);
                        }
                    }
                    catch (Exception exception)
                    {
                        // This handler covers a failure of the fallback as well as anything thrown
                        // while logging the first error.
                        PMLogger.Instance.ErrorLog(GetType(), exception.Message);
                        // Nulling the field lets the check below treat both failed placements the
                        // same way.
                        commandBarPopupProcess = null;
                    }
                    if (commandBarPopupProcess == null)
                    {
                        // The flag is cleared before the dialog opens. Across repeated calls the
                        // user sees this error at most once, and later failures return silently.
                        if (showErrorMessage)
                        {
                            showErrorMessage = false;
                            MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.exception.cannotadd.processmenu"), CoreResourceHelper.Instance.GetStringValue("pm.error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                        // Without a process popup none of the sub-menus has a parent, so the
                        // method stops here.
                        return;
                    }
                }
                else
                    commandBarPopupProcess = commandBarPopup;

                // Enabled and visibility are reapplied on both new and reused popups. With no
                // active document the whole menu stays in place but hidden.
                commandBarPopupProcess.Enabled = true;
                commandBarPopupProcess.Visible = (VisibleVisioDocument.ActiveDocumentInstance != null);

                // Each UpdateCommandBarButton call receives its field by ref, so the helper can
                // assign the control into the shared field. The field is then available to any
                // other member of this partial class.
                UpdateCommandBarButton(
                    ref commandBarButtonProcessAddPL, 
                    commandBarPopupProcess,
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.add.logicalsheet"),
                    true, 
                    true, 
                    2001.ToString(), 
                    false, 
                    1589
                );

                //ViewMenu

                UpdateCommandBarPopup(
                    ref commandBarPopupView, 
                    commandBarPopupProcess,
                    CoreResourceHelper.Instance.GetStringValue("pm.menupopup.view"),
                    true,
                    true,
                    2050.ToString(),
                    true,
                    -1
                );

                //ViewMenu Entries

                UpdateCommandBarButton(
                    ref commandBarButtonProcessAE, 
                    commandBarPopupView, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.view.attribute.explorer"),
                    LicenseManager.GetInstance().IsExecutable(Feature.AttributeExplorer),
                    true,
                    2005.ToString(),
                    false,
                    6200
                );

                // The View popup field is filled by the UpdateCommandBarPopup call just above.
                // That call must run before these buttons, because they use commandBarPopupView as
                // their parent.
                UpdateCommandBarButton(
                    ref commandBarButtonProcessElementFinder, 
                    commandBarPopupView, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.view.element.finder"),
                    LicenseManager.GetInstance().IsExecutable(Feature.ElementFinder),
                    true,
                    2022.ToString(),
                    false,
                    4099
                );

                UpdateCommandBarButton(
                    ref commandBarButtonProcessPE, 
                    commandBarPopupView, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.view.process.explorer"),
                    LicenseManager.GetInstance().IsExecutable(Feature.PE),
                    true,
                    2006.ToString(),
                    false,
                    6134
                );

                // Unlike its neighbours, the transaction progress entry passes false as its second
                // flag. Its first flag follows the Repository license rather than a feature of its
                // own.
                UpdateCommandBarButton(
                    ref commandBarButtonProcessOP, 
                    commandBarPopupView, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.view.transaction.progress"),
                    LicenseManager.GetInstance().IsExecutable(Feature.Repository),
                    false,
                    2038.ToString(),
                    false,
                    2107
                );

                // The to-do list and the violation icons entry both depend on the Validator
                // license, as do validation in the diagram popup and the toolbar's to-do and
                // validate buttons.
                UpdateCommandBarButton(
                    ref commandBarButtonProcessTodoList, 
                    commandBarPopupView, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.view.todo.list"),
                    LicenseManager.GetInstance().IsExecutable(Feature.Validator),
                    true,
                    2007.ToString(),
                    false,
                    1100
                );

                // The Simulation license also drives the resources and simulation settings entries
                // below and the toolbar's simulation button.
                UpdateCommandBarButton(
                    ref commandBarButtonProcessSimulation,
                    commandBarPopupView,
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.view.simulation"),
                    LicenseManager.GetInstance().IsExecutable(Feature.Simulation),
                    true,
                    2027.ToString(),
                    false,
                    7004
                );

                // The log view entry has its own Logging license check and tag 2030.
                UpdateCommandBarButton(
                    ref commandBarButtonProcessLogging,
                    commandBarPopupView,
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.view.log"),
                    LicenseManager.GetInstance().IsExecutable(Feature.Logging),
                    true,
                    2030.ToString(),
                    false,
                    6348
                );

                // This entry is gated by ElementNumbering and shares image id 4207 with the
                // numbering entry of the diagram popup.
                UpdateCommandBarButton(
                    ref commandBarButtonProcessNumbers, 
                    commandBarPopupView, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.view.numbers"),
                    LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering),
                    true,
                    2019.ToString(),
                    true,   //It's begin of group
                    4207
                );

                UpdateCommandBarButton(
                    ref commandBarButtonProcessViolationIcons, 
                    commandBarPopupView, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.view.violationicons"),
                    LicenseManager.GetInstance().IsExecutable(Feature.Validator),
                    true,
                    2035.ToString(),
                    false,
                    4356
                );

                //ProcessMenu

                UpdateCommandBarPopup(
                    ref commandBarPopupDiagram, 
                    commandBarPopupProcess, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menupopup.diagram"),
                    true,
                    true,
                    2051.ToString(),
                    false,  //this is false because the group is already begin in previous entry
                    -1
                );

                //ProcessMenu Entries

                UpdateCommandBarButton(
                    ref commandBarButtonProcessTitleBlock, 
                    commandBarPopupDiagram, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.titleblock"),
                    LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock),
                    true,
                    2023.ToString(),
                    false,
                    -1
                );

                // The diagram popup, updated just above into commandBarPopupDiagram, hangs
                // directly under the process popup. These entries use it as their parent, so its
                // update has to come first.
                UpdateCommandBarButton(
                    ref commandBarButtonProcessNumbering, 
                    commandBarPopupDiagram, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.numbering"),
                    LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering),
                    true, 
                    2018.ToString(), 
                    false,
                    4207
                );

                UpdateCommandBarButton(
                    ref commandBarButtonProcessHyperlinks, 
                    commandBarPopupDiagram, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.hyperlinks"),
                    LicenseManager.GetInstance().IsExecutable(Feature.Hyperlinks),
                    true,
                    2024.ToString(),
                    false,
                    1576
                );

                // Resources is gated by the Simulation license rather than a feature of its own.
                UpdateCommandBarButton(
                    ref commandBarButtonProcessResources,
                    commandBarPopupDiagram,
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.resources"),
                    LicenseManager.GetInstance().IsExecutable(Feature.Simulation),
                    true,
                    2032.ToString(),
                    false,
                    2115
                );

                // The simulation settings entry is handled only when the process-engine license is
                // present. Otherwise the call is skipped and its field keeps whatever it held
                // before.
                if (LicenseManager.GetInstance().IsExecutable(Feature.SimulationProcessEngine))
                {
                    // Inside that guard the Simulation license still supplies the first flag, so
                    // both licenses are consulted for this entry.
                    UpdateCommandBarButton(
                        ref commandBarButtonProcessSimulationSettings,
                        commandBarPopupDiagram,
                        CoreResourceHelper.Instance.GetStringValue("pm.menuentry.simulationsettings"),
                        LicenseManager.GetInstance().IsExecutable(Feature.Simulation),
                        true,
                        2036.ToString(),
                        false,
                        7004
                    );
                }

                // ProcessDoc opens the group that also holds reporting and planning.
                UpdateCommandBarButton(
                    ref commandBarButtonProcessDocument, 
                    commandBarPopupDiagram, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.processdoc"),
                    LicenseManager.GetInstance().IsExecutable(Feature.ProcessDoc),
                    true,
                    2020.ToString(),
                    true,       //It's begin of group
                    6990
                );

                UpdateCommandBarButton(
                    ref commandBarButtonProcessReporting, 
                    commandBarPopupDiagram,
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.reporting"),
                    LicenseManager.GetInstance().IsExecutable(Feature.Reporting),
                    true,
                    2021.ToString(),
                    false,
                    6991
                );

                // Planning has its own license check and tag 2029.
                UpdateCommandBarButton(
                    ref commandBarButtonProcessPlanning,
                    commandBarPopupDiagram,
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.planning"),
                    LicenseManager.GetInstance().IsExecutable(Feature.Planning),
                    true,
                    2029.ToString(),
                    false,
                    269
                );

                // Validation opens the group that also holds propagate and layout.
                UpdateCommandBarButton(
                    ref commandBarButtonProcessValidate, 
                    commandBarPopupDiagram, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.validation"),
                    LicenseManager.GetInstance().IsExecutable(Feature.Validator),
                    true,
                    2008.ToString(),
                    true,       //It's begin of group
                    5795
                );

                // Propagate is gated by the User feature, and layout below by Convenience.
                UpdateCommandBarButton(
                    ref commandBarButtonProcessPropagate, 
                    commandBarPopupDiagram, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.propagate"),
                    LicenseManager.GetInstance().IsExecutable(Feature.User),
                    true,
                    2015.ToString(),
                    false,
                    -1
                );

                UpdateCommandBarButton(
                    ref commandBarButtonProcessLayout, 
                    commandBarPopupDiagram, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.layout"),
                    LicenseManager.GetInstance().IsExecutable(Feature.Convenience),
                    true,
                    2034.ToString(),
                    false,
                    457
                );

                // Create unique copy opens the last group of the diagram popup, together with
                // export and import.
                UpdateCommandBarButton(
                    ref commandBarButtonConvertCreateCopy, 
                    commandBarPopupDiagram, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.createuniquecopy"),
                    LicenseManager.GetInstance().IsExecutable(Feature.Convenience),
                    true,
                    2031.ToString(),   
                    true,       //It's begin of group
                    19
                );

                // Export and import consult the license helper instead of the license manager, and
                // export passes true to its check.
                UpdateCommandBarButton(
                    ref commandBarButtonProcessExport, 
                    commandBarPopupDiagram, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.export"),
                    LicenseHelper.Instance.IsExportExecutable(true),
                    true,
                    2004.ToString(),
                    false,
                    271
                );

                // The Implementation popup that follows is itself gated by the helper's
                // implementation-export check. Its three entries use it as their parent.
                UpdateCommandBarButton(
                    ref commandBarButtonProcessImport, 
                    commandBarPopupDiagram, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.import"),
                    LicenseHelper.Instance.IsProcessImportExecutable(),
                    true,
                    2003.ToString(),
                    false,
                    270
                );

                //Implementation
                UpdateCommandBarPopup(
                    ref commandBarPopupImplementation, 
                    commandBarPopupProcess, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menupopup.implementation"),
                    LicenseHelper.Instance.IsImplementationExportExecutable(),
                    true,
                    2052.ToString(),
                    false,
                    -1
                );

                //ImplementationMenu Entries

                UpdateCommandBarButton(
                    ref commandBarButtonProcessImplementationBPEL, 
                    commandBarPopupImplementation, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.bpel"),
                    LicenseManager.GetInstance().IsExecutable(Feature.BPELExport),
                    (VisibleVisioDocument.ActiveDocumentInstance != null) && VisibleVisioDocument.ActiveDocumentInstance.Diagram.UpdateImplementation().IsBPEL,
                    2017.ToString(),
                    false,
                    3727
                );

                // Each implementation entry asks the active diagram for its implementation. The
                // null test comes first, so && stops before the diagram is reached when no
                // document is active. For XPDL the implementation is requested twice, once for
                // each version check.
                UpdateCommandBarButton(
                    ref commandBarButtonProcessImplementationXPDL, 
                    commandBarPopupImplementation, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.xpdl"),
                    LicenseManager.GetInstance().IsExecutable(Feature.XPDLImport),
                    (VisibleVisioDocument.ActiveDocumentInstance != null) && (VisibleVisioDocument.ActiveDocumentInstance.Diagram.UpdateImplementation().IsXPDL10 || VisibleVisioDocument.ActiveDocumentInstance.Diagram.UpdateImplementation().IsXPDL20),
                    2025.ToString(),
                    false,
                    -1
                );

                // XLANGS follows the same pattern with its own export license and tag 2026.
                UpdateCommandBarButton(
                    ref commandBarButtonProcessImplementationXLANGS, 
                    commandBarPopupImplementation, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.xlangs"),
                    LicenseManager.GetInstance().IsExecutable(Feature.XLANGSExport),
                    (VisibleVisioDocument.ActiveDocumentInstance != null) && VisibleVisioDocument.ActiveDocumentInstance.Diagram.UpdateImplementation().IsXLANGS,
                    2026.ToString(),
                    false,
                    -1
                );

                // The Go popup and its two entries are handled only with the Navigation license;
                // without it this call leaves them untouched. The toolbar's back and forward
                // buttons are still updated, with that license passed as a flag.
                if (LicenseManager.GetInstance().IsExecutable(Feature.Navigation))
                {

                    //GoMenu

                    UpdateCommandBarPopup(
                        ref commandBarPopupGo, 
                        commandBarPopupProcess, 
                        CoreResourceHelper.Instance.GetStringValue("pm.menupopup.go"),
                        true,
                        true,
                        2053.ToString(),
                        false,
                        -1
                    );

                    //GoMenu Entries

                    UpdateCommandBarButton(
                        ref commandBarButtonProcessGoBack, 
                        commandBarPopupGo, 
                        CoreResourceHelper.Instance.GetStringValue("pm.menuentry.go.back"),
                        true,
                        true,
                        2010.ToString(),
                        false,
                        1017
                    );

                    UpdateCommandBarButton(
                        ref commandBarButtonProcessGoForward, 
                        commandBarPopupGo, 
                        CoreResourceHelper.Instance.GetStringValue("pm.menuentry.go.forward"), 
                        true,
                        true,
                        2009.ToString(),
                        false,
                        1018
                    );
                }

                // Options sits directly under the process popup rather than in a sub-popup, and
                // opens a group of its own ahead of the Info popup.
                UpdateCommandBarButton(
                    ref commandBarButtonProcessOptions, 
                    commandBarPopupProcess, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.options"),
                    true,
                    true,
                    2011.ToString(),
                    true,   //It's begin of group
                    488
                );

                //InfoMenu

                UpdateCommandBarPopup(
                    ref commandBarPopupInfo, 
                    commandBarPopupProcess, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menupopup.info"),
                    true,
                    true,
                    2054.ToString(),
                    false,
                    -1
                );

                //InfoMenu Entries

                UpdateCommandBarButton(
                    ref commandBarButtonProcessLicense, 
                    commandBarPopupInfo, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.info.license"),
                    true,
                    true,
                    2012.ToString(),
                    false,
                    505
                );

                // The Info popup updated above holds license, help and about. All three pass true
                // for both flags, so they depend on neither a license nor the active document.
                UpdateCommandBarButton(
                    ref commandBarButtonProcessHelp,
                    commandBarPopupInfo, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.info.help"),
                    true,
                    true,
                    2013.ToString(),
                    false,
                    984
                );

                // About has tag 2002 and passes -1 as its last argument, as do the other entries
                // without a listed image id.
                UpdateCommandBarButton(
                    ref commandBarButtonProcessAbout, 
                    commandBarPopupInfo, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.info.about"),
                    true,
                    true,
                    2002.ToString(),
                    false,
                    -1
                );
            }
            catch (Exception exception)
            {
                // The message is logged first, then the full exception through a second overload.
                PMLogger.Instance.ErrorLog(exception.Message);
                PMLogger.Instance.ErrorLog(exception);
            }
        }

        /// <summary>
        /// Method to create the Toolbar
        /// </summary>
        public void CreateProcessToolbar()
        {
            // As with the menu, one handler covers the whole build, so an error halfway leaves the
            // earlier buttons in place.
            try
            {
                // The command bars are read again here, so this method does not depend on
                // CreateProcessMenu having run first.
                applicationCommandBars = (o.CommandBars)((Microsoft.Office.Interop.Visio.IVApplication)VisioApplication.Instance).CommandBars;

                // An existing toolbar is reused, so repeated calls fill the same bar instead of
                // adding another one with the same caption.
                o.CommandBar xperToolbar = FindProcessToolBar();

                if (xperToolbar != null)
                {
                    processToolbar = xperToolbar;
                }
                else
                {
                    // A new bar is added at the top with the Office Add flags MenuBar false and
                    // Temporary true. It is an ordinary toolbar that is not kept after the host
                    // closes.
                    processToolbar = applicationCommandBars.Add(
                        CoreResourceHelper.Instance.GetStringValue("pm.toolbar.processmodeler"), 
                        o.MsoBarPosition.msoBarTop, 
                        false, 
                        true
                    );
                }

                try
                {
                    // Setting visibility is the first access to the bar. If it throws, the bar is
                    // treated as unusable.
                    processToolbar.Visible = (VisibleVisioDocument.ActiveDocumentInstance != null);
                }
                catch (Exception exception)
                {
                    PMLogger.Instance.ErrorLog(GetType(), exception.Message);
                    // The full exception goes to the debug log, while the error log above gets
                    // only its message.
                    PMLogger.Instance.DebugLog(exception);
                    
                    // The field is cleared so other code sees no toolbar instead of one that
                    // failed, and no buttons are added.
                    processToolbar = null;

                    return;
                }

                //Toolbar entries
                UpdateToolbarButton(
                    ref commandBarButtonToolbarAddPL, 
                    processToolbar, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.add.logicalsheet"),
                    true,
                    true,
                    2100.ToString(),
                    false,
                    1589
                );

                // Most toolbar buttons are added only when their feature is licensed. An
                // unlicensed feature leaves its button field untouched instead of passing a false
                // flag as the menu does.
                if (LicenseManager.GetInstance().IsExecutable(Feature.AttributeExplorer))
                {
                    // The attribute explorer button starts a new group after the add-logical-sheet
                    // button.
                    UpdateToolbarButton(
                        ref commandBarButtonToolbarAE,
                        processToolbar,
                        CoreResourceHelper.Instance.GetStringValue("pm.menuentry.view.attribute.explorer"),
                        true,
                        true,
                        2101.ToString(),
                        true,
                        6200
                    );
                }

                // Toolbar tags come from the 2100 range, so each button carries a different tag
                // from its menu counterpart, here 2102 against 2022.
                if (LicenseManager.GetInstance().IsExecutable(Feature.ElementFinder))
                {
                    UpdateToolbarButton(
                        ref commandBarButtonToolbarElementFinder, 
                        processToolbar, 
                        CoreResourceHelper.Instance.GetStringValue("pm.menuentry.view.element.finder"),
                        true,
                        true,
                        2102.ToString(),
                        false,
                        4099
                    );
                }

                if (LicenseManager.GetInstance().IsExecutable(Feature.PE))
                {
                    UpdateToolbarButton(
                        ref commandBarButtonToolbarPE, 
                        processToolbar, 
                        CoreResourceHelper.Instance.GetStringValue("pm.menuentry.view.process.explorer"),
                        true,
                        true,
                        2103.ToString(),
                        false,
                        6134
                    );
                }

                // The to-do list and validate buttons both need the Validator license.
                if (LicenseManager.GetInstance().IsExecutable(Feature.Validator))
                {
                    UpdateToolbarButton(
                        ref commandBarButtonToolbarTodoList, 
                        processToolbar, 
                        CoreResourceHelper.Instance.GetStringValue("pm.menuentry.view.todo.list"),
                        true,
                        true,
                        2104.ToString(),
                        false,
                        1100
                    );
                }

                if (LicenseManager.GetInstance().IsExecutable(Feature.Simulation))
                {
                    UpdateToolbarButton(
                        ref commandBarButtonToolbarSimulation,
                        processToolbar,
                        CoreResourceHelper.Instance.GetStringValue("pm.menuentry.view.simulation"),
                        true,
                        true,
                        2111.ToString(),
                        false,
                        7004
                    );
                }

                // Moving a container with its children has no entry in the menu built above. On
                // the toolbar it starts a group and is gated by the Convenience license.
                if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
                {
                    UpdateToolbarButton(
                        ref commandBarButtonToolbarMoveContainerWithChilds, 
                        processToolbar, 
                        CoreResourceHelper.Instance.GetStringValue("pm.menuentry.movecontainerwithchilds"),
                        true,
                        true,
                        2110.ToString(),
                        true,
                        3990
                    );
                }

                if (LicenseManager.GetInstance().IsExecutable(Feature.Validator))
                {
                    UpdateToolbarButton(
                        ref commandBarButtonToolbarValidate, 
                        processToolbar, 
                        CoreResourceHelper.Instance.GetStringValue("pm.menuentry.validation"),
                        true,
                        true,
                        2106.ToString(),   
                        true,       //It's begin of group
                        5795
                    );
                }

                // Back and forward are always passed to the helper, with the Navigation license as
                // their first flag. In the menu, by contrast, the whole Go popup is skipped
                // without that license.
                UpdateToolbarButton(
                    ref commandBarButtonToolbarGoBack, 
                    processToolbar, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.go.back"),
                    LicenseManager.GetInstance().IsExecutable(Feature.Navigation),
                    true,
                    2107.ToString(),
                    true,
                    1017
                );

                UpdateToolbarButton(
                    ref commandBarButtonToolbarGoForward, 
                    processToolbar, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.go.forward"),
                    LicenseManager.GetInstance().IsExecutable(Feature.Navigation),
                    true,
                    2108.ToString(),
                    false,
                    1018
                );

                // Help ends the toolbar in a group of its own and reuses image id 984 from the
                // Info menu entry.
                UpdateToolbarButton(
                    ref commandBarButtonToolbarHelp, 
                    processToolbar, 
                    CoreResourceHelper.Instance.GetStringValue("pm.menuentry.info.help"),
                    true,
                    true,
                    2109.ToString(),
                    true,
                    984
                );
            }
            catch (Exception exception)
            {
                // Toolbar failures are only logged; no message box is shown, unlike the menu's
                // placement failure.
                PMLogger.Instance.ErrorLog(exception.Message);
                PMLogger.Instance.ErrorLog(exception);
            }
        }

        #endregion
    }
}
