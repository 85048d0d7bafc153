/*
 * Embeds a find-element form in a Visio anchored add-on window on the visible document's window,
 * and keeps the form's list in step with the element model. SetVisible(true) creates the form when
 * none exists, adds the anchor window sized from preferences, reparents the form into it,
 * subscribes to the model's event provider once and fills the list. SetVisible(false) and Close
 * unsubscribe, close the form and close the Visio window. Showing and hiding both do nothing
 * unless the license allows the ElementFinder feature. windowId links the form to its Visio
 * window, and IsVisible counts the finder as shown only while the form exists and Visio still
 * resolves that ID. The model event callbacks forward changes to the form only while it is
 * visible.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Addin.Preference;

using Microsoft.Office.Interop.Visio;
using Visio = Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Core.License;

namespace PelvoLin.ProcessModeler.Addin.Util
{
    public class ElementFinder
    {
        /// <summary>
        /// Reparents the form into the Visio window, whose handle is passed as the 32-bit value
        /// Visio reports.
        /// </summary>
        [DllImport("user32.dll")]
        static extern int SetParent(IntPtr hwndChild, int hwndNewParent);

        [DllImport("user32.dll")]
        static extern bool MoveWindow(IntPtr hWnd, int X, int Y,
                              int nWidth, int nHeight, bool bRepaint);

        /// <summary>
        /// Style index and flags for SetWindowLong: replacing the whole style with WS_CHILD |
        /// WS_VISIBLE turns the form into a visible child window with no caption or border.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const long WS_CHILD = 0x40000000;
        private const long WS_VISIBLE = 0x10000000;

        [DllImport("user32.dll")]
        protected static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32")]
        public static extern int FindWindow(string lpClassName, string lpWindowName);

        private VisibleVisioDocument visibleVisioDocument;
        private FindElementForm findElementForm;
        /// <summary>
        /// ID of the Visio anchor window, or -1 when there is none; IsVisible resets it to -1 when
        /// Visio no longer knows the window, and EqualsWindowId lets callers match Visio window
        /// events against it.
        /// </summary>
        public int windowId = -1;
        /// <summary>
        /// Kept in fields so that RemoveEvents detaches the same delegates that AddEvents attached.
        /// </summary>
        private ShapeEventHandler shapeAddedEventHandler;
        private ShapeEventHandler shapeRemovedEventHandler;
        private ShapeEventHandler shapeRenamedEventHandler;
        private SystemDefinedAttributeEventHandler systemDefinedAttributeEventHandler;
        /// <summary>
        /// Stops a second subscription, which would deliver every model event to the form twice.
        /// </summary>
        private bool eventHandlersAdded = false;

        public ElementFinder(VisibleVisioDocument visibleVisioDocument)
        {
            this.visibleVisioDocument = visibleVisioDocument;
        }

        /// <summary>
        /// Builds the form and handlers only when no form exists; once hiding or WindowClose has
        /// set the form to null, the next show builds fresh ones.
        /// </summary>
        private void InitForm()
        {
            if (findElementForm == null)
            {
                findElementForm = new FindElementForm(true, false, false, visibleVisioDocument);
                shapeAddedEventHandler = new ShapeEventHandler(this.ShapeAdded);
                shapeRemovedEventHandler = new ShapeEventHandler(this.ShapeRemoved);
                shapeRenamedEventHandler = new ShapeEventHandler(this.ShapeRenamed);
                systemDefinedAttributeEventHandler = new SystemDefinedAttributeEventHandler(SystemDefinedAttributeEvent);
            }
        }

        public bool EqualsWindowId(int windowId)
        {
            return this.windowId == windowId;
        }

        /// <summary>
        /// Matches the closing Visio window to the form by caption, then drops the form, so
        /// IsVisible returns false afterwards.
        /// </summary>
        public void WindowClose(Visio.Window window)
        {
            if (findElementForm != null && window.Caption == findElementForm.Text)
            {
                findElementForm.Close();
                findElementForm = null;
            }
        }
        public void Close()
        {
            SetVisible(false);
        }

        /// <summary>
        /// The ID lookup is used only for its exception: if Visio cannot resolve windowId, for
        /// example after the user closed the anchor window or while it is still -1, the catch logs
        /// it, resets the ID and reports not visible.
        /// </summary>
        public bool IsVisible()
        {
            try
            {
                if (findElementForm == null)
                {
                    return false;
                }
                visibleVisioDocument.Window.Windows.get_ItemFromID(windowId);
                return true;
            }
            catch (System.Exception ex)
            {
                PMLogger.Instance.ErrorLog(GetType(), ex.Message);
                PMLogger.Instance.DebugLog(ex);
                windowId = -1;
                return false;
            }
        }
        public void SetVisible(bool visibility)
        {
            // The license check wraps the hide branch too, so without the feature Close leaves
            // everything as it is.
            if (LicenseManager.GetInstance().IsExecutable(Feature.ElementFinder))
            {
                try
                {
                    if (visibility)
                    {
                        // An already visible finder is left alone, so repeated calls never add a
                        // second anchor window.
                        if (!IsVisible())
                        {
                            InitForm();
                            int topOffset = GetTopOffset();

                            int width = Preferences.Instance.GetInt(Preferences.EntryId.ElementFinderWidth);
                            int height = Preferences.Instance.GetInt(Preferences.EntryId.ElementFinderHeight);

                            // Adds an anchor window docked at the top and merged with other anchor
                            // windows, placed at x 0 and y topOffset.
                            Visio.Window window = visibleVisioDocument.Window.Windows.Add(findElementForm.Text,
                                Visio.tagVisWindowStates.visWSVisible |
                                Visio.tagVisWindowStates.visWSAnchorTop |
                                Visio.tagVisWindowStates.visWSAnchorMerged,
                                Visio.tagVisWinTypes.visAnchorBarAddon,
                                0, topOffset, width, height, null, null, null);

                            // Stored so that IsVisible and the hide branch can find this window
                            // again by ID.
                            windowId = window.ID;
                            int handle = window.WindowHandle32;
                            IntPtr hwnd = findElementForm.Handle;

                            try
                            {
                                Common.Util.WinuserHelper.SetWindowLong(hwnd, GWL_STYLE, WS_CHILD | WS_VISIBLE);
                                SetParent(hwnd, handle);
                                // Resizing one pixel short and then to full size forces a real
                                // size change, so the form lays itself out; with a width of 250
                                // and a height of 400 it first gets 249 by 399, then 250 by 400.
                                MoveWindow(hwnd, 0, 0, width - 1, height - 1, true);//for resized
                                MoveWindow(hwnd, 0, 0, width, height, true);//set WindowSize
                            }
                            catch (Exception e) when (DockedForm.IsMissingUser32(e))
                            {
                                // When DockedForm reports user32 as missing, DockedForm embeds the
                                // form in the same Visio window handle instead.
                                DockedForm.Embed(findElementForm, handle);
                            }
                            if (!eventHandlersAdded)
                            {
                                AddEvents(visibleVisioDocument.ElementModel.EventProvider);
                                eventHandlersAdded = true;
                            }
                            // Fills the list only after the form is embedded and subscribed.
                            findElementForm.UpdateList();
                        }
                    }
                    else
                    {
                        // Unsubscribing has its own try, so a failure there is logged and the form
                        // and window are still closed.
                        try
                        {
                            if (eventHandlersAdded)
                            {
                                RemoveEvents(visibleVisioDocument.ElementModel.EventProvider);
                                eventHandlersAdded = false;
                            }
                        }
                        catch (System.Exception ex)
                        {
                            PMLogger.Instance.ErrorLog(GetType(), ex.Message);
                            PMLogger.Instance.DebugLog(ex);
                        }
                        try
                        {
                            if (findElementForm != null)
                            {
                                findElementForm.Close();
                            }
                            // The form is cleared before the Visio window lookup, so a failed
                            // lookup does not leave a stale form; that failure is swallowed
                            // without logging.
                            findElementForm = null;
                            visibleVisioDocument.Window.Windows.get_ItemFromID(windowId).Close();
                        }
                        catch
                        {
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Any other failure while showing or hiding is logged and shown to the user.
                    PMLogger.Instance.ErrorLog(GetType(), ex.Message);
                    PMLogger.Instance.DebugLog(ex);
                    Core.Util.ExceptionUtil.Instance.ShowException(ex);
                }
            }
        }
        /// <summary>
        /// Returns the system 3D border height, plus 16 when the Visio window shows rulers; a
        /// border height of 2 with rulers on gives 18.
        /// </summary>
        private int GetTopOffset()
        {
            int topOffset = System.Windows.Forms.SystemInformation.Border3DSize.Height;

            if (visibleVisioDocument.Window.ShowRulers != 0)
            {
                topOffset += 16;
            }
            return topOffset;
        }

        /// <summary>
        /// One shared handler receives all three system-defined attribute events;
        /// SystemDefinedAttributeEvent filters them.
        /// </summary>
        public void AddEvents(EventProvider eventProvider)
        {
            eventProvider.ShapeAdded += shapeAddedEventHandler;
            eventProvider.ShapeRemoved += shapeRemovedEventHandler;
            eventProvider.ShapeRenamed += shapeRenamedEventHandler;
            eventProvider.SystemDefinedAttributeAdded += systemDefinedAttributeEventHandler;
            eventProvider.SystemDefinedAttributeRemoved += systemDefinedAttributeEventHandler;
            eventProvider.SystemDefinedAttributeValueChanged += systemDefinedAttributeEventHandler;
        }
        public void RemoveEvents(EventProvider eventProvider)
        {
            eventProvider.ShapeAdded -= shapeAddedEventHandler;
            eventProvider.ShapeRemoved -= shapeRemovedEventHandler;
            eventProvider.ShapeRenamed -= shapeRenamedEventHandler;
            eventProvider.SystemDefinedAttributeAdded -= systemDefinedAttributeEventHandler;
            eventProvider.SystemDefinedAttributeRemoved -= systemDefinedAttributeEventHandler;
            eventProvider.SystemDefinedAttributeValueChanged -= systemDefinedAttributeEventHandler;
        }


        /// <summary>
        /// Each shape callback checks IsVisible first, which also resets windowId if the anchor
        /// window has gone, and shows any error to the user.
        /// </summary>
        private void ShapeAdded(PMShape pmShape)
        {
            try
            {
                if (IsVisible())
                {
                    findElementForm.ShapeAdded(pmShape);
                }
            }
            catch (System.Exception ex)
            {
                PMLogger.Instance.ErrorLog(GetType(), ex.Message);
                PMLogger.Instance.DebugLog(ex);
                Core.Util.ExceptionUtil.Instance.ShowException(ex);
            }
        }
        private void ShapeRemoved(PMShape pmShape)
        {
            try
            {
                if (IsVisible())
                {
                    findElementForm.ShapeRemoved(pmShape);
                }
            }
            catch (System.Exception ex)
            {
                PMLogger.Instance.ErrorLog(GetType(), ex.Message);
                PMLogger.Instance.DebugLog(ex);
                Core.Util.ExceptionUtil.Instance.ShowException(ex);
            }
        }
        private void ShapeRenamed(PMShape pmShape)
        {
            try
            {
                if (IsVisible())
                {
                    findElementForm.ShapeRenamed(pmShape);
                }
            }
            catch (System.Exception ex)
            {
                PMLogger.Instance.ErrorLog(GetType(), ex.Message);
                PMLogger.Instance.DebugLog(ex);
                Core.Util.ExceptionUtil.Instance.ShowException(ex);
            }
        }
        /// <summary>
        /// Only system-number attributes held by a BPMNElement reach the form; every other
        /// attribute change is ignored.
        /// </summary>
        private void SystemDefinedAttributeEvent(SystemDefinedAttribute systemDefinedAttribute)
        {
            try
            {
                if (IsVisible() && systemDefinedAttribute.AttrType == SystemDefinedAttribute.AttributeType.SystemNumber &&
                    systemDefinedAttribute.AttributeHolder is BPMNElement)
                {
                    findElementForm.SystemNumberChanged((BPMNElement)systemDefinedAttribute.AttributeHolder);
                }
            }
            catch (System.Exception ex)
            {
                PMLogger.Instance.ErrorLog(GetType(), ex.Message);
                PMLogger.Instance.DebugLog(ex);
                Core.Util.ExceptionUtil.Instance.ShowException(ex);
            }
        }
    }
}
