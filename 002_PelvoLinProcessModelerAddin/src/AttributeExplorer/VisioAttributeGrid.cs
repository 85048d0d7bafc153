using System;
using System.Collections;
using System.Drawing.Design;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Localization;

using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.License;

using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer {
    /// <summary>
    /// Visio Bpmn grid
    /// </summary>
    public class VisioAttributeGrid  {
        #region Attributes

        /// <summary>
        /// Visio containing a docked grid form.
        /// </summary>
        private VisibleVisioDocument visibleVisioDocument;
        /// <summary>
        /// Grid Form.
        /// </summary>
        private AttributeGridForm attributeGridForm;
        /// <summary>
        /// Internal id.
        /// </summary>
        private int windowId = -1;
        /// <summary>
        /// Visio BPMN Grid.
        /// </summary>
        private Microsoft.Office.Interop.Visio.Window visAttributeGrid;

        /// <summary>
        /// Held as fields so that the same delegate instances can be removed in RemoveEvents.
        /// </summary>
        private CollectionEventHandler attributesChangedEventHandler;
        private SystemDefinedAttributeEventHandler systemDefinedAttributeChangedEventHandler;
        /// <summary>
        /// Guards against subscribing twice, which would make every change reload twice.
        /// </summary>
        private bool eventHandlersAdded;

        #endregion

        #region Constructors

        /// <summary>
        /// Ctr.
        /// </summary>
        /// <param name="visibleVisioDocument">Visio containing a docked grid form.</param>
        public VisioAttributeGrid(VisibleVisioDocument visibleVisioDocument) {
            this.visibleVisioDocument = visibleVisioDocument;
        }

        #endregion


        #region private members
        /// <summary>
        /// Grid Form lazy loading.
        /// </summary>
        private AttributeGridForm AttributeGridForm {
            get {
                // Always creates the form if missing, so the null checks on this property never
                // see null.
                InitForm();
                return attributeGridForm;
            }
        }
        /// <summary>
        /// Create the grid form and its event handlers if necessary.
        /// </summary>
        private void InitForm() {
            if (attributeGridForm == null) {
                attributeGridForm = new AttributeGridForm(visibleVisioDocument);

                attributesChangedEventHandler = new CollectionEventHandler(this.BpmnAttributesChanged);

                systemDefinedAttributeChangedEventHandler = new SystemDefinedAttributeEventHandler(this.SystemDefinedAttributeChanged);
            }
        }
        #endregion


        #region public members

        /// <summary>
        /// Is the grid in the visio-window with the right id?
        /// </summary>
        /// <param name="windowId">Window id.</param>
        /// <returns>True if window is visible.</returns>
        public bool EqualsWindowId(int windowId) {
            return this.windowId == windowId;
        }

        /// <summary>
        /// Is the grid currently visible?
        /// </summary>
        /// <returns>True if window is visible.</returns>
        public bool IsVisible() {
            try {
                // Every entry point checks the licence, so an unlicensed feature never shows a
                // window or subscribes to events.
                if (!LicenseManager.GetInstance().IsExecutable(Feature.AttributeExplorer)) { return false; }

                // Create Form if necessary
                if (AttributeGridForm == null) {
                    return false;
                }

                // Get window.
                visAttributeGrid = visibleVisioDocument.Window.Windows.get_ItemFromID(windowId);

                // Window exists so it's visible.
                return true;
            } catch {
                // There was a error, because the window is not available, so it's not visible.
                windowId = -1;
                return false;
            }
        }

        public void Refresh() {
            Refresh(false);
        }

        public void Refresh(bool showIfNotVisible) {
            Refresh(showIfNotVisible, false);
        }

        /// <summary>
        /// Refresh.
        /// </summary>
        /// <param name="showIfNotVisible">Show window if it is not visible.</param>
        /// <param name="forceUpdate">Grid is forced to update.</param>
        public void Refresh(bool showIfNotVisible, bool forceUpdate) {
            try {
                if (!LicenseManager.GetInstance().IsExecutable(Feature.AttributeExplorer)) { return; }

                // If the window is not visible and showIfNotVisible is false, do nothing.
                if (!showIfNotVisible && !IsVisible()) {
                    return;
                }

                // Refresh the form.
                AttributeGridForm.Refresh(showIfNotVisible, forceUpdate);

                // Show window if shall be shown.
                SetVisible(true);                
            } catch (Exception e) {
                PMLogger.Instance.ErrorLog(e);
            }
        }

        /// <summary>
        /// Window close event handler.
        /// </summary>
        /// <param name="window">Window.</param>
        public void WindowClose(Microsoft.Office.Interop.Visio.Window window) {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.AttributeExplorer)) { return; }

            // Close form adequately, because code of form is reusable.
            if (AttributeGridForm != null) {
                // Only the window whose caption is the explorer title is handled; other windows
                // closing are ignored.
                if (window.Caption == CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer")) {
                    // Handlers are detached before the form is dropped so that events do not
                    // reload a closed form.
                    RemoveEvents(visibleVisioDocument.ElementModel.EventProvider);
                    AttributeGridForm.Close();
                    attributeGridForm = null;
                }
            }
        }
        /// <summary>
        /// Hide the grid.
        /// </summary>
        public void Close() {
            SetVisible(false);
        }

        #endregion


        #region private members

        /// <summary>
        /// Show / hide the bpmn grid.
        /// </summary>
        /// <param name="visibility">True to show, false to hide.</param>
        private void SetVisible(bool visibility) {

            try {
                if (!LicenseManager.GetInstance().IsExecutable(Feature.AttributeExplorer)) { return; }

                if (visibility) {
                    // Don't show it twice.
                    if (!IsVisible()) {
                        // Ensures that the event handler delegates exist before AddEvents uses
                        // them.
                        InitForm();

                        // Draw Visio window.
                        visAttributeGrid = visibleVisioDocument.Window.Windows.Add(CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer"), Microsoft.Office.Interop.Visio.tagVisWindowStates.visWSVisible | Microsoft.Office.Interop.Visio.tagVisWindowStates.visWSDockedRight, Microsoft.Office.Interop.Visio.tagVisWinTypes.visAnchorBarAddon, 0, 0, 250, 400);

                        // Kept so that IsVisible and EqualsWindowId can find this window later.
                        windowId = visAttributeGrid.ID;

                        int winid = visAttributeGrid.WindowHandle32;

                        // Reading Handle forces the form's native window to be created before it
                        // is reparented.
                        IntPtr dockedForm = AttributeGridForm.Handle;

                        try {
                            // Make .NET Form visible.
                            WinuserHelper.Instance.MakeChildWindowVisible(dockedForm);

                            // Set parent of .NET Form to Visio Window.
                            WinuserHelper.SetParent(dockedForm, winid);

                            // Set window position.
                            WinuserHelper.MoveWindow(dockedForm, 0, 0, 100, 100, true);
                            // Resizing to a different size first, then to the final size, makes sure a
                            // resize takes place even if the form already has the final size.
                            WinuserHelper.MoveWindow(dockedForm, 0, 0, 250, 400, true);
                        } catch (Exception e) when (PelvoLin.ProcessModeler.Addin.Util.DockedForm.IsMissingUser32(e)) {
                            PelvoLin.ProcessModeler.Addin.Util.DockedForm.Embed(AttributeGridForm, winid);
                        }

                        AddEvents(visibleVisioDocument.ElementModel.EventProvider);
                    }
                } else {
                    // Each cleanup step is separate so that a failure in one does not stop the
                    // window from closing.
                    try {
                        RemoveEvents(visibleVisioDocument.ElementModel.EventProvider);
                    } catch {
                    }

                    try {
                        // The property getter creates a form just to close it when none exists.
                        if (AttributeGridForm != null) {
                            AttributeGridForm.Close();
                        }
                        attributeGridForm = null;

                        if (visAttributeGrid != null) {
                            visAttributeGrid.Close();
                        }
                    } catch {
                    }
                }
            } catch (Exception e) {
                ExceptionUtil.Instance.ShowException(e);
            }
        }

        public void AddEvents(EventProvider eventProvider) {
            if (eventHandlersAdded) { return; }

            eventProvider.BpmnAttributesChanged += attributesChangedEventHandler;

            eventProvider.SystemDefinedAttributeAdded += systemDefinedAttributeChangedEventHandler;
            eventProvider.SystemDefinedAttributeValueChanged += systemDefinedAttributeChangedEventHandler;
            eventProvider.SystemDefinedAttributeRemoved += systemDefinedAttributeChangedEventHandler;

            eventHandlersAdded = true;
        }
        
        public void RemoveEvents(EventProvider eventProvider) {
            if (!eventHandlersAdded) { return; }

            eventProvider.BpmnAttributesChanged -= attributesChangedEventHandler;

            eventProvider.SystemDefinedAttributeAdded -= systemDefinedAttributeChangedEventHandler;
            eventProvider.SystemDefinedAttributeValueChanged -= systemDefinedAttributeChangedEventHandler;
            eventProvider.SystemDefinedAttributeRemoved -= systemDefinedAttributeChangedEventHandler;

            eventHandlersAdded = false;
        }

        private void BpmnAttributesChanged(ICollection collection) {
            Reload();
        }

        public void SystemDefinedAttributeChanged(SystemDefinedAttribute sda) {
            Reload();
        }

        private void Reload() {
            // Skipped while hidden; showing the window refreshes the grid anyway.
            if (!IsVisible()) { return; }

            AttributeGridForm.Reload();
        }
        #endregion
    }
}
