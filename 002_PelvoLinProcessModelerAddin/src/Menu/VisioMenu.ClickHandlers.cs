/*
 * Handles the clicks on the repository, risk/control, BPMN, process menu and toolbar entries of
 * the Visio add-in. Most handlers first check a license feature or the state of the active
 * repository document, then open a modal form or toggle a panel on the active visible document.
 * The repository actions that change data, revert and delete, run inside a DBAccess global
 * operation: it is rolled back in the catch block and closed in finally. The two click dispatchers
 * read the numeric Tag of the clicked CommandBarButton and switch on ID constants. A menu ID and a
 * toolbar ID that share a case run the same action. State comes from the static
 * ActiveDocumentInstance properties of RepositoryDocument and VisibleVisioDocument rather than
 * from parameters.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing.Imaging;

using Visio=Microsoft.Office.Interop.Visio;
using Office=Microsoft.Office.Core;

using PelvoLin.ProcessModeler.Addin.Preference;


using PelvoLin.ProcessModeler.Addin.SheetHandling;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Core.License;

using PelvoLin.ProcessModeler.Addin.Repository;
using PelvoLin.ProcessModeler.Addin.Repository.Filehandling;
using PelvoLin.ProcessModeler.Addin.Repository.Util;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Addin.Repository.Transaction;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Addin.RiskControl;
using PelvoLin.ProcessModeler.Core.Util;


namespace PelvoLin.ProcessModeler.Addin.Menu


{
	public partial class VisioMenu
	{
        /// <summary>
        /// Called when "Save" is selected
        /// </summary>
        private void RepositoryMenu_Save()
        {

            // Errors during saving are only written to the log (message first, then details).
            // Unlike Info or References, they are not shown to the user.
            try
            {
                // When the visible document has a user-defined export implementation, the user
                // must confirm before saving, and No cancels the save. Without a visible document
                // this question is skipped and the save continues.
                if (VisibleVisioDocument.ActiveDocumentInstance != null &&
                    VisibleVisioDocument.ActiveDocumentInstance.ExportImplementationUserDefined)
                {
                    if (MessageBox.Show(
                        CoreResourceHelper.Instance.GetStringValue("pmr.question.export.unlock"),
                        CoreResourceHelper.Instance.GetStringValue("pm.export"),
                        MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                    {
                        return;
                    }
                }

                // A save is refused while the repository document is inside a transaction. The
                // user gets an informational box and SaveForm is never opened.
                if (RepositoryDocument.ActiveDocumentInstance.IsCurrentlyInATransaction())
                {
                    MessageBox.Show(
                        CoreResourceHelper.Instance.GetStringValue("pmr.error.is.in.transaction"),
                        CoreResourceHelper.Instance.GetStringValue("pm.error"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk);
                    return;
                }

                // If the document record is still set but no longer exists in the repository, the
                // folder link to it is cleared and the user is told. The method does not return
                // here, so the save dialog still opens afterwards.
                if (RepositoryDocument.ActiveDocumentInstance.DocumentData != null &&
                   RepositoryDocument.ActiveDocumentInstance.DocumentData.Exists() == false)
                {
                    RepositoryDocument.ActiveDocumentInstance.FolderDocumentData.DocumentData = null;
                    MessageBox.Show(
                        CoreResourceHelper.Instance.GetStringValue("pmr.error.document.lost"), CoreResourceHelper.Instance.GetStringValue("pmr.repository"));
                    RepositoryDocument.ActiveDocumentInstance.FolderDocumentData.DocumentData = null;
                }


           
                // SaveForm receives both the repository and the visible document and does the
                // saving itself. Its dialog result is not checked here.
                SaveForm saveForm = new SaveForm(RepositoryDocument.ActiveDocumentInstance, VisibleVisioDocument.ActiveDocumentInstance);
                saveForm.ShowDialog();
            }
            catch (Exception e)
            {
                PMLogger.Instance.ErrorLog(GetType(), e.Message);
                PMLogger.Instance.DebugLog(e);
            }
        }

        /// <summary>
        /// Called when "Transaction-Progress" is selected
        /// </summary>
        private void RepositoryMenu_TransactionProgress()
        {

            try
            {
                // Flips the transaction progress window between shown and hidden. The process
                // menu's transaction case does the same, but only after a Repository license
                // check.
                if (TransactionProgress.Instance.IsVisible())
                {
                    TransactionProgress.Instance.SetVisible(false);
                }
                else
                {
                    TransactionProgress.Instance.SetVisible(true);
                }
            }
            catch (Exception e)
            {
                PMLogger.Instance.ErrorLog(GetType(), e.Message);
                PMLogger.Instance.DebugLog(e);
            }

        }

        /// <summary>
        /// Called when "File Info" is selected
        /// </summary>
        private void RepositoryMenu_Info()
        {

            try
            {
                // If the active repository document is gone, the handler returns without opening
                // the info form.
                if(RepositoryDocument.ActiveDocumentInstance.IsDocumentStillExisting() == false)
                {
                    return;
                }

                FileInfoForm fileInfoForm = new FileInfoForm(RepositoryDocument.ActiveDocumentInstance.DocumentData, true);
                
                // The grants edited in the form are copied back to the folder-document data only
                // when the user confirms with OK. Cancel keeps the current grants.
                if(fileInfoForm.ShowDialog() == DialogResult.OK) {
                    RepositoryDocument.ActiveDocumentInstance.FolderDocumentData.Grants = fileInfoForm.Grants;
                }

            }
            catch (Exception e )
            {
                // Besides logging, the exception is also shown to the user through ExceptionUtil.
                PMLogger.Instance.ErrorLog(GetType(), e.Message);
                PMLogger.Instance.DebugLog(e);
                ExceptionUtil.Instance.ShowException(e);
            }
           
        }

        /// <summary>
        /// Called when "References" is selected
        /// </summary>
        private void RepositoryMenu_References()
        {

            try
            {
                // The references form is built from the active visible document. The value is
                // passed on as it is, without a null check.
                ReferencesForm referencesForm = new ReferencesForm(VisibleVisioDocument.ActiveDocumentInstance);
                referencesForm.ShowDialog();
            }
            catch (Exception e)
            {
                PMLogger.Instance.ErrorLog(GetType(), e.Message);
                PMLogger.Instance.DebugLog(e);
                ExceptionUtil.Instance.ShowException(e);
            }
        }

        /// <summary>
        /// Called when "Revert to Database" is selected
        /// </summary>
        private void RepositoryMenu_Revert()
        {
            // The existence and transaction checks run outside the try block, so exceptions from
            // them are not handled by this method.
            if(RepositoryDocument.ActiveDocumentInstance.IsDocumentStillExisting() == false)
            {
                return;
            }

            if (RepositoryDocument.ActiveDocumentInstance.IsCurrentlyInATransaction())
            {
                MessageBox.Show(
                    CoreResourceHelper.Instance.GetStringValue("pmr.error.is.in.transaction"),
                    CoreResourceHelper.Instance.GetStringValue("pm.error"),
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Asterisk);
                return;
            }

            // The revert only proceeds on OK. Cancel, or closing the box, leaves the document as
            // it is.
            DialogResult result = MessageBox.Show(
                CoreResourceHelper.Instance.GetStringValue("pmr.confirm.revertDocument"), 
                CoreResourceHelper.Instance.GetStringValue("pmr.repository"), 
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Exclamation
                );

            if (result == DialogResult.OK)
            {
                try
                {
                    // Starts a global database operation. CloseGlobalOperation in finally ends it
                    // whether the revert succeeds or fails, and RollbackActiveGlobalOperation is
                    // called only on an exception.
                    DBAccess.Instance.BeginGlobalOperation();

                    Document document = new Document();

                    // The document record and the Visio document are read before the document is
                    // closed. This way the revert and the reopen below work on the same record
                    // after the Visio window is gone.
                    DocumentData documentData = RepositoryDocument.ActiveDocumentInstance.DocumentData;
                    Visio.Document visioDocument = RepositoryDocument.ActiveDocumentInstance.Document;

                    // Before Close, the document is unregistered: through the visible document's
                    // BeforeDocumentClose when a visible document exists, otherwise by removing it
                    // from RepositoryDocument directly.
                    if (VisibleVisioDocument.ActiveDocumentInstance != null)
                    {
                        VisibleVisioDocument.ActiveDocumentInstance.BeforeDocumentClose(visioDocument);
                    }
                    else
                    {
                        RepositoryDocument.Remove(visioDocument);
                    }
                    visioDocument.Close();
                                       
                    // The repository content is reverted first, and the reverted document is then
                    // opened again in Visio from the same DocumentData.
                    document.RevertDocument(documentData);
                    document.OpenVisioDocument(documentData, true);
                }

                catch (Exception e)
                {
                    // If the failure happens after Close, the Visio document stays closed while
                    // the database work is rolled back.
                    PMLogger.Instance.ErrorLog(GetType(), e.Message);
                    PMLogger.Instance.DebugLog(e);
                    DBAccess.Instance.RollbackActiveGlobalOperation();
                    ExceptionUtil.Instance.ShowException(e);
                }
                finally
                {
                    DBAccess.Instance.CloseGlobalOperation();
                }
            }
        }


        /// <summary>
        /// Removes the active document from its repository folder and closes it in Visio. It has
        /// the same existence and transaction preconditions as revert, but asks for no
        /// confirmation.
        /// </summary>
        private void RepositoryMenu_Delete()
        {
            if (RepositoryDocument.ActiveDocumentInstance.IsDocumentStillExisting() == false)
            {
                return;
            }

            if (RepositoryDocument.ActiveDocumentInstance.IsCurrentlyInATransaction())
            {
                MessageBox.Show(
                    CoreResourceHelper.Instance.GetStringValue("pmr.error.is.in.transaction"),
                    CoreResourceHelper.Instance.GetStringValue("pm.error"),
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Asterisk);
                return;
            }

            try
            {
                DBAccess.Instance.BeginGlobalOperation();
                
                Folder folder = new Folder();
                // Only the relation between the folder and the document is deleted. It is
                // identified by the folder's FolderId and the document record's DocumentId.
                folder.DeleteFolderDocumentRelation(RepositoryDocument.ActiveDocumentInstance.FolderDocumentData.FolderId, RepositoryDocument.ActiveDocumentInstance.FolderDocumentData.DocumentData.DocumentId);

                // Closes the document with the same unregister-then-close order as revert, so the
                // document is not left registered after its window is gone.
                Visio.Document visioDocument = RepositoryDocument.ActiveDocumentInstance.Document;
                if (VisibleVisioDocument.ActiveDocumentInstance != null)
                {
                    VisibleVisioDocument.ActiveDocumentInstance.BeforeDocumentClose(visioDocument);
                }
                else
                {
                    RepositoryDocument.Remove(visioDocument);
                }
                visioDocument.Close();

            }
            catch (Exception e)
            {
                PMLogger.Instance.ErrorLog(GetType(), e.Message);
                PMLogger.Instance.DebugLog(e);
                // On failure the relation deletion is rolled back, and CloseGlobalOperation in
                // finally still ends the global operation.
                DBAccess.Instance.RollbackActiveGlobalOperation();
                ExceptionUtil.Instance.ShowException(e);
            }
            finally
            {
                DBAccess.Instance.CloseGlobalOperation();
            }
        }


        #region Risk/Control (Import & Export)

        /// <summary>
        /// Called when "ImportRiskControl" is selected
        /// </summary>
        private void RepositoryMenu_ImportRiskControl(RiskControlData.Type riskControlType)
        {
            try
            {

                // Without the RiskControl license feature, nothing happens and no message is
                // shown.
                if (LicenseManager.GetInstance().IsExecutable(Feature.RiskControl))
                {
                    Repository.Code.RiskControl.RiskControl riskControl = new Repository.Code.RiskControl.RiskControl(riskControlType);
                    // The backup question is asked only when there is already at least one
                    // risk/control attribute entry. With zero entries the import starts directly.
                    if (riskControl.GetRiskControlAttributeData().Count > 0)
                    {
                        // Picks the resource keys for the chosen type. For Risk, the caption uses
                        // "pm.riskcontrol.risk" and the message uses "pm.riskcontrol.risks". Any
                        // other type uses the control keys.
                        string suffix = riskControlType == RiskControlData.Type.Risk ? "pm.riskcontrol.risk" : "pm.riskcontrol.control";
                        string suffix2 = riskControlType == RiskControlData.Type.Risk ? "pm.riskcontrol.risks" : "pm.riskcontrol.controls";

                        DialogResult result = MessageBox.Show(
                            String.Format(CoreResourceHelper.Instance.GetStringValue("pm.riskcontrol.import.backup"),
                                    CoreResourceHelper.Instance.GetStringValue(suffix2)),
                            String.Format(CoreResourceHelper.Instance.GetStringValue("pm.riskcontrol.import.caption"),
                                    CoreResourceHelper.Instance.GetStringValue(suffix)),
                            MessageBoxButtons.YesNoCancel,
                            MessageBoxIcon.Question
                            );
                        // Cancel aborts the whole import. Yes exports the current data first and
                        // then imports. No imports without exporting.
                        if (result == DialogResult.Cancel) { return; }

                        // Export assigned risk/control data
                        if (result == DialogResult.Yes) { new RiskControlExport(riskControlType).ExportRiskControlData(); }
                    }

                    // Import ...
                    new RiskControlImport(riskControlType).ImportRiskControlData();

                }
            }
            catch (Exception e)
            {
                // Only the message is logged here, without the DebugLog detail call used by the
                // repository handlers, and the exception is shown to the user.
                PMLogger.Instance.ErrorLog(GetType(), e.Message);
                ExceptionUtil.Instance.ShowException(e);
            }

        }

        /// <summary>
        /// Called when "Export Risk or Controls" is selected
        /// </summary>
        private void RepositoryMenu_ExportRiskControl(RiskControlData.Type riskControlType)
        {
            try
            {
                // Export runs only with the RiskControl license feature and otherwise does nothing
                // silently.
                if (LicenseManager.GetInstance().IsExecutable(Feature.RiskControl))
                {
                    new RiskControlExport(riskControlType).ExportRiskControlData();
                }
            }
            catch (Exception e)
            {
                PMLogger.Instance.ErrorLog(GetType(), e.Message);
                ExceptionUtil.Instance.ShowException(e);
            }

        }

        #endregion

        #region BPMN Handling

        /// <summary>
        /// Called when an entry in the BPMN menu is selected
        /// </summary>
        /// <param name="Ctrl">The commandbar button for the selected menu entry</param>
        private void BPMNMenu_Click(Office.CommandBarButton Ctrl)
        {
            // The button's Tag holds the menu ID as text. A non-numeric Tag makes Convert.ToInt32
            // throw, and since there is no try block here, the exception leaves this handler.
            int entryId = Convert.ToInt32(Ctrl.Tag);

            switch (entryId)
            {

                case ID_MENU_BPMN_CONVERT:
                    // Conversion needs the DiagramConversion license, no visible process-modeler
                    // document, and an active Visio document. That active document is then
                    // converted.
                    if (!LicenseManager.GetInstance().IsExecutable(Feature.DiagramConversion) || (VisibleVisioDocument.ActiveDocumentInstance != null) || (VisioApplication.Instance.ActiveDocument == null))
                    {
                        return;
                    }
                    DiagramConversion.DiagramConverter diagramConversionOpenDrawing;
                    diagramConversionOpenDrawing = new DiagramConversion.DiagramConverter();
                    diagramConversionOpenDrawing.ConvertDrawing(VisioApplication.Instance.ActiveDocument);
                    break;

                case ID_MENU_BPMN_IMPORT:

                    // The import license is checked through LicenseHelper rather than by asking
                    // LicenseManager for a feature.
                    if (!LicenseHelper.Instance.IsDiagramImportExecutable())
                    {
                        return;
                    }

                    Import.ImportForm importForm = new Import.ImportForm(Import.ImportHelper.ImportType.Diagram, null);
                    // Import is called only after the user confirms the form with OK.
                    if (importForm.ShowDialog() == DialogResult.OK)
                    {
                        importForm.Import();
                    }
                    break;

            }
        }

        #endregion


        /// <summary>
        /// Called when an entry in the process menu or the process modeler toolbar is selected
        /// </summary>
        /// <param name="Ctrl">The commandbar button for the selected menu entry</param>
        private void ProcessMenuOrToolbar_Click(Office.CommandBarButton Ctrl)
        {

            // Same Tag-to-ID parsing as the BPMN handler. Apart from the Preferences case, no
            // exception handling surrounds the switch.
            int entryId = Convert.ToInt32(Ctrl.Tag);

            switch(entryId)
            {
                case ID_MENU_PROCESS_NEWDIAGRAM:
                case ID_TOOLBUTTON_NEW_DIAGRAM:
                    // New diagram needs no license check and uses the visible document without a
                    // null check.
                    VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.CreateNewProcessLevel();
                    break;

                case ID_MENU_PROCESS_IMPORT:

                    // check license
                    if (!LicenseHelper.Instance.IsProcessImportExecutable()) {
                        return;
                    }

                    VisibleVisioDocument.ActiveDocumentInstance.ResetNavigationHistory(); // to prevent runtime errors

                    // Import runs through the visible document's helper after its navigation
                    // history has been cleared.
                    VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.Import();
                    break;

                case ID_MENU_PROCESS_EXPORT:

                    // check license
                    if (!LicenseHelper.Instance.IsExportExecutable(true)) {
                        return;
                    }

                    VisibleVisioDocument.ActiveDocumentInstance.ResetNavigationHistory(); // to prevent runtime errors

                    VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.ExportDiagram();
                    break;

                case ID_MENU_PROCESS_UNIQUECOPY:

                    // Unique copy is the one case in this switch that checks for a missing visible
                    // document before using it.
                    if (VisibleVisioDocument.ActiveDocumentInstance == null)
                    {
                        return;
                    }
                    UniqueCopyHelper.Instance.CreateUniqueCopyOf(VisibleVisioDocument.ActiveDocumentInstance);
                    break;
                   
                case ID_MENU_PROCESS_EXPLORER:
                case ID_TOOLBUTTON_PROCESSEXPLORER:
                    // The Process Explorer entries toggle the object held in AttributeExplorer. A
                    // visible explorer is closed, and a hidden one is brought back through
                    // Refresh(true) rather than through SetVisible.
                    if (!LicenseManager.GetInstance().IsExecutable(Feature.AttributeExplorer))
                    {
                        return;
                    }

                    // Attribute Explorer was renamed by Process Explorer
                    if (VisibleVisioDocument.ActiveDocumentInstance.AttributeExplorer.IsVisible())
                    {
                        VisibleVisioDocument.ActiveDocumentInstance.AttributeExplorer.Close();
                    }
                    else
                    {
                        VisibleVisioDocument.ActiveDocumentInstance.AttributeExplorer.Refresh(true);
                    }
                
                    break;
                case ID_MENU_PROCESS_PE:
                case ID_TOOLBUTTON_PROCESSELEMENTS:
                    // The process elements entries are gated by Feature.PE and toggle the panel
                    // held in the ProcessExplorer property.
                    if (!LicenseManager.GetInstance().IsExecutable(Feature.PE))
                    {
                        return;
                    }

                    if (VisibleVisioDocument.ActiveDocumentInstance.ProcessExplorer.IsVisible())
                    {
                        VisibleVisioDocument.ActiveDocumentInstance.ProcessExplorer.SetVisible(false);
                    }
                    else
                    {
                        VisibleVisioDocument.ActiveDocumentInstance.ProcessExplorer.SetVisible(true);
                    }
                    break;

                case ID_MENU_PROCESS_TRANSACTION:
                case ID_TOOLBUTTON_TRANSACTION:
                 
                    // This toggles the same transaction progress window as
                    // RepositoryMenu_TransactionProgress, but requires the Repository license
                    // feature.
                    if (!LicenseManager.GetInstance().IsExecutable(Feature.Repository))
                    {
                        return;
                    }
                    if (TransactionProgress.Instance.IsVisible())
                    {
                        TransactionProgress.Instance.SetVisible(false);
                    }
                    else
                    {
                        TransactionProgress.Instance.SetVisible(true);
                    }
                    break;
                   
                case ID_MENU_PROCESS_VALIDATION:
                case ID_TOOLBUTTON_VALIDATION:
                    if (!LicenseManager.GetInstance().IsExecutable(Feature.Validator))
                    {
                        return;
                    }

                    // The first argument is the negated visibility of the violation list, so each
                    // click hides a shown list or shows a hidden one. Element marking follows the
                    // MarkElements preference.
                    VisibleVisioDocument.ActiveDocumentInstance.Validator.UpdateValidation(
                        !VisibleVisioDocument.ActiveDocumentInstance.Validator.ViolationList.IsVisible(),
                        Preferences.Instance.GetBool(Preferences.EntryId.MarkElements),
                        true);

                    break;

                   

                case ID_MENU_PROCESS_LAYOUT:

                    // Automatic layout is gated by the Convenience license feature.
                    if (!LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
                    {
                        return;
                    }

                    VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.Layout();
                    break;

                case ID_MENU_PROCESS_ATTRIBUTES:

                    if (!LicenseManager.GetInstance().IsExecutable(Feature.User))
                    {
                        return;
                    }

                    // Propagates attributes to all shapes of the visible document, gated by the
                    // User license feature.
                    VisibleVisioDocument.ActiveDocumentInstance.ShapeUpdater.PropagateAttributesForAllShapes(true, false);
                    break;

                case ID_MENU_PROCESS_RUNVALIDATION:
                case ID_TOOLBUTTON_VALIDATE:

                    if (!LicenseManager.GetInstance().IsExecutable(Feature.Validator))
                    {
                        return;
                    }

                    VisibleVisioDocument.ActiveDocumentInstance.Validator.ManualValidateAll(); 
                    break;

                case ID_MENU_PROCESS_NUMBERING:

                    if (!LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
                    {
                        return;
                    }

                    // Flips the numbering display and then refreshes the pressed state of the menu
                    // buttons, so the menu reflects the new value.
                    VisibleVisioDocument.ActiveDocumentInstance.ElementNumberingHelper.IsVisible = !VisibleVisioDocument.ActiveDocumentInstance.ElementNumberingHelper.IsVisible;
                    UpdatePressButtons();
                    break;

                case ID_MENU_PROCESS_SHOW_VIOLATION_ICONS:

                     if (!LicenseManager.GetInstance().IsExecutable(Feature.Validator))
                    {
                        return;
                    }

                    // Toggles the violation icons under the Validator license and refreshes the
                    // pressed buttons, as for numbering.
                    VisibleVisioDocument.ActiveDocumentInstance.ViolationIconHelper.IsVisible = 
                        !VisibleVisioDocument.ActiveDocumentInstance.ViolationIconHelper.IsVisible;

                    UpdatePressButtons();
                    break;

                case ID_MENU_PROCESS_PROCESSDOCUMENTATION:

                    if (!LicenseManager.GetInstance().IsExecutable(Feature.ProcessDoc))
                    {
                        return;
                    }

                    VisibleVisioDocument.ActiveDocumentInstance.DocumentationHelper.CreateDocumentationForDiagram();
                    break;

                case ID_MENU_PROCESS_REPORT:

                    // The report is created without any license check in this handler.
                    VisibleVisioDocument.ActiveDocumentInstance.ReportingHelper.CreateReportForDiagram();
                    break;

                case ID_MENU_PROCESS_NUMBERINGOPTIONS:

                    if (!LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
                    {
                        return;
                    }

                    // open numbering in diagram mode
                    VisibleVisioDocument.ActiveDocumentInstance.ElementNumberingHelper.ShowNumberingDialog(ElementNumbering.ElementNumberingHelper.NumberingLevel.Diagram);
                    break;

                case ID_MENU_PROCESS_PREV_ELEMENT:
                case ID_TOOLBUTTON_PREV_ELEMENT:

                    // Previous and next selection navigation have no license check and use the
                    // visible document's navigation history.
                    VisibleVisioDocument.ActiveDocumentInstance.NavigationHistory.ShowPreviousSelection();
                    break;

                case ID_MENU_PROCESS_NEXT_ELEMENT:
                case ID_TOOLBUTTON_NEXT_ELEMENT:

                    VisibleVisioDocument.ActiveDocumentInstance.NavigationHistory.ShowNextSelection();
                    break;

                case ID_MENU_PROCESS_ELEMENT_FINDER:
                case ID_TOOLBUTTON_ELEMENT_FINDER:

                    // The element finder panel is toggled under the ElementFinder license feature.
                    if (!LicenseManager.GetInstance().IsExecutable(Feature.ElementFinder))
                    {
                        return;
                    }

                    if (VisibleVisioDocument.ActiveDocumentInstance.ElementFinder.IsVisible())
                    {
                        VisibleVisioDocument.ActiveDocumentInstance.ElementFinder.SetVisible(false);
                    }
                    else
                    {
                        VisibleVisioDocument.ActiveDocumentInstance.ElementFinder.SetVisible(true);
                    }
                    break;

                case ID_MENU_PROCESS_SIMULATION:
                case ID_TOOLBUTTON_SIMULATION:

                    if (!LicenseManager.GetInstance().IsExecutable(Feature.Simulation))
                    {
                        return;
                    }

                    // The simulator panel is toggled between shown and hidden under the Simulation
                    // license feature.
                    if (VisibleVisioDocument.ActiveDocumentInstance.VisioSimulator.IsVisible())
                    {
                        VisibleVisioDocument.ActiveDocumentInstance.VisioSimulator.SetVisible(false);
                    }
                    else
                    {
                        VisibleVisioDocument.ActiveDocumentInstance.VisioSimulator.SetVisible(true);
                    }

                     break;

                case ID_MENU_PROCESS_LOG_FILE:

                    // The log file path from the preferences is passed to Process.Start, so the
                    // file opens with the program associated with it.
                    Process.Start(PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetLogFilePath());

                    break;


                case ID_MENU_PROCESS_PREFERENCES:
                    // This is the only case in the switch with its own exception handling. Errors
                    // are logged and not shown.
                    try
                    {        
                        PreferencesForm preferencesForm = new PreferencesForm(VisibleVisioDocument.ActiveDocumentInstance);
                        preferencesForm.ShowDialog();
                        // The form is disposed explicitly because a form shown with ShowDialog is
                        // not disposed when it closes.
                        preferencesForm.Dispose();

                    }
                    catch (Exception fsException)
                    {
                        PMLogger.Instance.Log(fsException);

                    }

                    break;

                        
                case ID_MENU_PROCESS_LICENSE:

                    License.LicenseForm licenseForm = new License.LicenseForm(false, VisibleVisioDocument.ActiveDocumentInstance);
                    licenseForm.ShowDialog();
                    break;

                case ID_MENU_PROCESS_HELP:
                case ID_TOOLBUTTON_HELP:
                    VisioDocumentHelper.ShowHelpTopic(100);
                    break;

                case ID_MENU_PROCESS_ABOUT:
                    PelvoLin.ProcessModeler.Addin.Util.AboutForm aboutForm = new PelvoLin.ProcessModeler.Addin.Util.AboutForm(VisibleVisioDocument.ActiveDocumentInstance);
                    aboutForm.ShowDialog();
                    break;

          

                case ID_MENU_PROCESS_BPELEXPORT:

                    // Each interchange export (BPEL, XPDL, XLANGS) has its own license feature and
                    // opens a modal form for the visible document.
                    if (!LicenseManager.GetInstance().IsExecutable(Feature.BPELExport))
                    {
                        return;
                    }

                    // The BPEL form is created with null as its first argument and the visible
                    // document as its second.
                    PelvoLin.ProcessModeler.Addin.Interchange.BPEL.BPELForm bPELForm = new PelvoLin.ProcessModeler.Addin.Interchange.BPEL.BPELForm(null, VisibleVisioDocument.ActiveDocumentInstance);
                    bPELForm.ShowDialog();
                    break;

                case ID_MENU_PROCESS_XPDLEXPORT:

                    if (!LicenseManager.GetInstance().IsExecutable(Feature.XPDLExport))
                    {
                        return;
                    }

                    PelvoLin.ProcessModeler.Addin.Interchange.XPDL.XPDLForm xPDLForm = new PelvoLin.ProcessModeler.Addin.Interchange.XPDL.XPDLForm(VisibleVisioDocument.ActiveDocumentInstance);
                    xPDLForm.ShowDialog();
                    break;

                case ID_MENU_PROCESS_XLANGSEXPORT:

                    if (!LicenseManager.GetInstance().IsExecutable(Feature.XLANGSExport))
                    {
                        return;
                    }

                    PelvoLin.ProcessModeler.Addin.Interchange.XLANGS.XLANGSForm xLANGSForm = new PelvoLin.ProcessModeler.Addin.Interchange.XLANGS.XLANGSForm(VisibleVisioDocument.ActiveDocumentInstance);
                    xLANGSForm.ShowDialog();
                    break;

                case ID_MENU_TITLEBLOCK:

                    if (!LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock))
                    {
                        return;
                    }

                    // The title block dialog comes from a single shared TitleBlockForm instance,
                    // opened for the visible document.
                    TitleBlockForm.Instance.ShowDialogForDiagram(VisibleVisioDocument.ActiveDocumentInstance);
                    break;

                case ID_MENU_PROCESS_HYPERLINKS:

                     if (!LicenseManager.GetInstance().IsExecutable(Feature.Hyperlinks))
                    {
                        return;
                    }

                    // Shows the hyperlinks of the visible document's Diagram, under the Hyperlinks
                    // license feature.
                    VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.ShowHyperlinks(VisibleVisioDocument.ActiveDocumentInstance.Diagram);
                    break;

                case ID_MENU_MOVECONTAINERWITHCHILDS:

                     // Moving containers together with their children is a flag stored on the
                     // visible document instance, gated by the Convenience license feature.
                     if (!LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
                    {
                        return;
                    }

                    // toggle flag
                    VisibleVisioDocument.ActiveDocumentInstance.MoveContainerWithChilds = 
                        !VisibleVisioDocument.ActiveDocumentInstance.MoveContainerWithChilds;
                        
                    // update menu
                    UpdatePressButtons();
                                       
                   break;
  

                case ID_MENU_PROCESS_DIAGRAMCONVERSION:

                    // Unlike the BPMN convert entry, this calls ConvertDrawing with no argument
                    // and does not require the absence of a visible document.
                    if (!LicenseManager.GetInstance().IsExecutable(Feature.DiagramConversion))
                    {
                        return;
                    }

                    DiagramConversion.DiagramConverter diagramConversion;
                    diagramConversion = new DiagramConversion.DiagramConverter();
                    diagramConversion.ConvertDrawing();
                   break;

                case ID_MENU_PROCESS_PLANNING:

                    // A new PlanningHelper is created for each click and builds the planning for
                    // the visible document's diagram.
                    if (!LicenseManager.GetInstance().IsExecutable(Feature.Planning))
                    {
                        return;
                    }

                    PelvoLin.ProcessModeler.Addin.Planning.PlanningHelper planningHelper;
                    planningHelper = new PelvoLin.ProcessModeler.Addin.Planning.PlanningHelper(VisibleVisioDocument.ActiveDocumentInstance);
                    planningHelper.CreatePlanningForDiagram();
                    break;

                case ID_MENU_PROCESS_TEMPLATES:

                     // The performer definition form for scenarios is gated by the Simulation
                     // license, not by a separate feature.
                     if (!LicenseManager.GetInstance().IsExecutable(Feature.Simulation))
                    {
                        return;
                    }

                    VisibleVisioDocument.ActiveDocumentInstance.ScenarioHelper.ShowPerformerDefinitionForm();
                    break;

                case ID_MENU_PROCESS_SIM_ENGINE:
                  
                    // check license
                    if (LicenseManager.GetInstance().IsExecutable(Feature.SimulationProcessEngine))
                    {
                        PelvoLin.ProcessModeler.Addin.Simulation.SimulationDiagramForm simForm = new PelvoLin.ProcessModeler.Addin.Simulation.SimulationDiagramForm(VisibleVisioDocument.ActiveDocumentInstance);
                        simForm.ShowDialog();
                    }
                    break;

            }

        }   

        private void CommandBars_OnUpdate() 
        {
     
        }

	}
}
