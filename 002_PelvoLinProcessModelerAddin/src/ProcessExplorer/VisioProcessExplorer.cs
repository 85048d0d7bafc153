/*
 * Shows the process explorer form as a docked add-on window inside the Visio document window and
 * keeps it in step with model changes. SetVisible(true) first checks the license feature and then
 * creates the form and its handler delegates once through InitForm. It then asks Visio for an
 * anchor-bar window, re-parents the form's native window into it and subscribes the handlers to
 * the element model's event provider. SetVisible(false), Close and WindowClose undo this. Each
 * handler forwards an event to the form only while IsVisible still finds the Visio window by its
 * stored ID, and it logs and shows any exception instead of letting it propagate.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Visio = Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Addin.ProcessExplorer;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Common;
using PelvoLin.ProcessModeler.Core.License;

namespace PelvoLin.ProcessModeler.Addin.ProcessExplorer
{
	public class VisioProcessExplorer
	{
		/// <summary>
		/// Window style index and style bits for the SetWindowLong call that turns the form into a
		/// child window of the Visio window.
		/// </summary>
		private const int GWL_STYLE = -16;	// From winuser.h
		private const long WS_CHILD = 0x40000000L;	// From winUser.h
		private const long WS_VISIBLE = 0x10000000L;	// From winUser.h

		private VisibleVisioDocument visibleVisioDocument;
		private ProcessExplorerForm processExplorerForm;
		/// <summary>
		/// The delegates are kept in fields so that RemoveEvents unsubscribes the same instances
		/// that AddEvents subscribed; only InitForm fills them.
		/// </summary>
		private ShapeEventHandler shapeAddedEventHandler;
		private ShapeEventHandler shapeRemovedEventHandler;
		private ShapeEventHandler shapeMovedEventHandler;
		private ShapeEventHandler shapeRenamedEventHandler;
		private PageEventHandler pageAddedEventHandler;
		private PageEventHandler pageRemovedEventHandler;
		private PageEventHandler pageChangedEventHandler;
		private PageShapeEventHandler processLevelAttachedEventHandler;
		private PageShapeEventHandler processLevelDetachedEventHandler;
		private DocumentEventHandler documentChanged;
		/// <summary>
		/// True while the handlers are subscribed; it guards against subscribing twice and against
		/// removing handlers that were never added.
		/// </summary>
		private bool eventHandlersAdded;
		/// <summary>
		/// ID of the Visio window that hosts the form, or -1 when there is none; IsVisible looks
		/// the window up by this ID and resets it to -1 when the lookup fails.
		/// </summary>
		private int windowId = -1;


		[DllImport("user32.dll")]
		private static extern int SetParent( IntPtr hwndChild, int hwndNewParent ); 

		[DllImport ( "user32.dll" )]
		private static extern bool MoveWindow ( IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint );

		[DllImport("user32.dll")]
		protected static extern int GetWindowLong( IntPtr hWnd, int nIndex ); 

		[DllImport("user32")]
		public extern static int FindWindow(string lpClassName,string lpWindowName); 

		[DllImport("User32")]
		public extern static int GetClientRect(IntPtr hWnd, ref RECT lpRect); 

		/// <summary>
		/// The field order matches the Win32 RECT layout that GetClientRect fills.
		/// </summary>
		public struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;

		}

		
		public VisioProcessExplorer(VisibleVisioDocument visibleVisioDocument)
		{
			this.visibleVisioDocument = visibleVisioDocument; 
		}

		/// <summary>
		/// Creates the form and all handler delegates together, and only when no form exists, so
		/// after a close the next show gets a fresh form and fresh delegates.
		/// </summary>
		private void InitForm()
		{
			if (processExplorerForm == null)
			{
				processExplorerForm = new ProcessExplorerForm(visibleVisioDocument);

				shapeAddedEventHandler = new ShapeEventHandler(ShapeAdded);
				shapeRemovedEventHandler = new ShapeEventHandler(ShapeRemoved);
				shapeMovedEventHandler = new ShapeEventHandler(ShapeMoved);
				shapeRenamedEventHandler = new ShapeEventHandler(ShapeRenamed);
				pageAddedEventHandler = new PageEventHandler(PageAdded);
				pageRemovedEventHandler = new PageEventHandler(PageRemoved);
				pageChangedEventHandler = new PageEventHandler(PageChanged);
				processLevelAttachedEventHandler = new PageShapeEventHandler(ProcessLevelAttached);
				processLevelDetachedEventHandler = new PageShapeEventHandler(ProcessLevelDetached);
				documentChanged = new DocumentEventHandler(DocumentChanged);
			}
		}

		public bool EqualsWindowId(int windowId)
		{
			return (this.windowId == windowId);
		}

		/// <summary>
		/// The closing window is recognised as the explorer by its caption matching the form's
		/// text, which SetVisible used as the caption. Only the form is closed and released here;
		/// the Visio window is not closed by this method.
		/// </summary>
		public void WindowClose(Visio.Window window)
		{
			if (processExplorerForm != null && ((Visio.IVWindow)window).Caption == processExplorerForm.Text)
			{
				if (eventHandlersAdded)
				{
					RemoveEvents(visibleVisioDocument.ElementModel.EventProvider);
					eventHandlersAdded = false;
				}
				processExplorerForm.Close();
				processExplorerForm = null;
			}
		}

		public void Close()
		{
			SetVisible(false);
		}

		/// <summary>
		/// Reports true only when the form exists and Visio still has a window with windowId.
		/// </summary>
		public bool IsVisible()
		{
			try
			{
				if (processExplorerForm == null)
				{
					return false;
				}
				((Visio.IVWindows)((Visio.IVWindow)visibleVisioDocument.Window).Windows).get_ItemFromID(windowId);
				return true;
			}
			catch (Exception e)
			{
				PMLogger.Instance.ErrorLog(GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);
				windowId = -1;
				return false;
			}
		}

		/// <summary>
		/// Does nothing when the license manager does not allow this class's feature. Showing is
		/// skipped when the explorer is already visible. Hiding unsubscribes the handlers, closes
		/// the form and closes the Visio window by windowId, ignoring errors from the last two
		/// steps.
		/// </summary>
		public void SetVisible(bool visibility)
		{
			if (!LicenseManager.GetInstance().IsExecutable(GetFeature())) return;

			try
			{
				if (visibility)
				{
					if (!IsVisible())
					{
						InitForm();
						// The window starts at left 0, with its top below the border and rulers;
						// its width and height come from the saved preferences.
						int topOffset = GetTopOffset();
						int winWidth = Preferences.Instance.GetInt(Preferences.EntryId.ProcessExplorerWidth);
						int winHeight = Preferences.Instance.GetInt(Preferences.EntryId.ProcessExplorerHeight);

						// The window is added as an anchor-bar add-on with the form's text as its
						// caption, which is how WindowClose later recognises it.
						Visio.Window window = ((Visio.IVWindows)((Visio.IVWindow)visibleVisioDocument.Window).Windows).Add(processExplorerForm.Text,
							  (Visio.tagVisWindowStates)134218272,
							  Visio.tagVisWinTypes.visAnchorBarAddon,
							  0,
							  topOffset,
							  winWidth,
							  winHeight,
							  null,
							  null,
							  null);

						// The ID is stored for IsVisible and for closing the window on hide, and
						// the handle becomes the new parent of the form.
						windowId = ((Visio.IVWindow)window).ID;
						Int32 hWndParent = ((Visio.IVWindow)window).WindowHandle32; // Get Window Handle

						// Get Process Explorer window handle
						IntPtr hWndChild = processExplorerForm.Handle;
						try
						{
							// The style is set to child and visible before re-parenting, so the
							// form is embedded in the Visio window instead of staying a separate
							// top-level window.
							Common.Util.WinuserHelper.SetWindowLong(hWndChild, GWL_STYLE, (WS_CHILD | WS_VISIBLE)); // Make ToolWindow child of Visio Window
										
							// Attach our ToolWindow/TaskPane to Visio Window
							SetParent(hWndChild, hWndParent );
							// Sizing to one pixel smaller and then to the full size makes the
							// second call a real size change, so the form lays out to the window
							// even if it already had that size.
							MoveWindow(hWndChild, 0, 0, winWidth - 1, winHeight - 1, true);
							MoveWindow(hWndChild, 0, 0, winWidth, winHeight, true);
						}
						catch (Exception e) when (PelvoLin.ProcessModeler.Addin.Util.DockedForm.IsMissingUser32(e))
						{
							// When the exception is recognised as user32 being unavailable,
							// DockedForm.Embed attaches the form to the parent handle instead.
							PelvoLin.ProcessModeler.Addin.Util.DockedForm.Embed(processExplorerForm, hWndParent);
						}


						// Handlers are subscribed only after the window exists and windowId is
						// set, so their IsVisible checks can succeed; Reload then fills the form
						// from the current model.
						if (!eventHandlersAdded)
						{
							AddEvents(visibleVisioDocument.ElementModel.EventProvider);
							eventHandlersAdded = true;
						}
						processExplorerForm.Reload();
					}
				}
				else
				{
					// Unsubscribing is attempted first and a failure there is only logged, so
					// closing the form and the window still goes ahead.
					try
					{
						if (eventHandlersAdded)
						{
							RemoveEvents(visibleVisioDocument.ElementModel.EventProvider);
							eventHandlersAdded = false;
						}
					}
					catch (Exception e) // Exception can be if an error occured before events were added
					{
						PMLogger.Instance.ErrorLog(GetType(), e.Message);
						PMLogger.Instance.DebugLog(e);
					}
					try
					{
						if (processExplorerForm != null)
							processExplorerForm.Close();
						// Clearing the form makes InitForm build a new one on the next show.
						// windowId is left as it is, but IsVisible returns false on the null form
						// before it uses the ID.
						processExplorerForm = null;

						((Visio.IVWindow)((Visio.IVWindows)((Visio.IVWindow)visibleVisioDocument.Window).Windows).get_ItemFromID(windowId)).Close();
					}
					catch
                    {
                    }
				}
			}
			catch (Exception e)
			{
				// Any other failure while showing or hiding is logged and shown to the user.
				PMLogger.Instance.ErrorLog(GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);
				ExceptionUtil.Instance.ShowException(e);
			}
		}

		/// <summary>
		/// Lets the form save its state before the document is saved; nothing happens while the
		/// explorer is closed.
		/// </summary>
		public void BeforeDocumentSave()
		{
			if (processExplorerForm != null)
				processExplorerForm.Save();
		}

		/// <summary>
		/// Example: with a 3D border height of 2, the offset is 2 without rulers and 18 with them.
		/// </summary>
		private int GetTopOffset()
		{
			int topOffset = SystemInformation.Border3DSize.Height;

			if (((Visio.IVWindow)visibleVisioDocument.Window).ShowRulers != 0)
			{
				topOffset += 16;
			}

			return topOffset;
		}

		public Feature GetFeature()
		{
			return Feature.PE;
		}

		/// <summary>
		/// Must follow InitForm, because the handler fields subscribed here are set there.
		/// SetVisible uses eventHandlersAdded to pair each call with RemoveEvents.
		/// </summary>
		public void AddEvents(EventProvider eventProvider)
		{
			eventProvider.ShapeAdded += shapeAddedEventHandler;
			eventProvider.ShapeRemoved += shapeRemovedEventHandler;
			eventProvider.ShapeMoved += shapeMovedEventHandler;
			eventProvider.ShapeRenamed += shapeRenamedEventHandler;
			eventProvider.PageAdded += pageAddedEventHandler;
			eventProvider.PageChanged += pageChangedEventHandler;
			eventProvider.PageRemoved += pageRemovedEventHandler;
			eventProvider.ProcessLevelAttached += processLevelAttachedEventHandler;
			eventProvider.ProcessLevelDetached += processLevelDetachedEventHandler;
			eventProvider.DocumentChanged +=documentChanged;
		}
		
		public void RemoveEvents(EventProvider eventProvider)
		{
			eventProvider.ShapeAdded -= shapeAddedEventHandler;
			eventProvider.ShapeRemoved -= shapeRemovedEventHandler;
			eventProvider.ShapeMoved -= shapeMovedEventHandler;
			eventProvider.ShapeRenamed -= shapeRenamedEventHandler;
			eventProvider.PageAdded -= pageAddedEventHandler;
			eventProvider.PageChanged -= pageChangedEventHandler;
			eventProvider.PageRemoved -= pageRemovedEventHandler;
			eventProvider.ProcessLevelAttached -= processLevelAttachedEventHandler;
			eventProvider.ProcessLevelDetached -= processLevelDetachedEventHandler;
			eventProvider.DocumentChanged -= documentChanged;
		}

		
		// Called when shape is added
		private void ShapeAdded(PMShape pmShape)
		{
            // Every handler below follows the same pattern: events are ignored while the explorer
            // is hidden, and any exception is logged and shown rather than passed back to the
            // event provider.
            try
			{
				if(IsVisible())
					processExplorerForm.ShapeAdded(pmShape);
			}
			catch (Exception e)
			{
				PMLogger.Instance.ErrorLog(GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);
				ExceptionUtil.Instance.ShowException(e);
			}
		}

		private void ShapeRemoved(PMShape pmShape)
		{
			try
			{
				if(IsVisible())
					processExplorerForm.ShapeRemoved(pmShape);
			}
			catch (Exception e)
			{
				PMLogger.Instance.ErrorLog(GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);
				ExceptionUtil.Instance.ShowException(e);
			}
		}

		private void ShapeMoved(PMShape pmShape)
		{
			try
			{
				if(IsVisible())
					processExplorerForm.ShapeMoved(pmShape);
			}
			catch (Exception e)
			{
				PMLogger.Instance.ErrorLog(GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);
				ExceptionUtil.Instance.ShowException(e);
			}
		}

		private void ShapeRenamed(PMShape pmShape)
		{
			try
			{
				if(IsVisible())
					processExplorerForm.ShapeRenamed(pmShape);
			}
			catch (Exception e)
			{
				PMLogger.Instance.ErrorLog(GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);
				ExceptionUtil.Instance.ShowException(e);
			}
		}

		// Called whenever a visio page is added
		private void PageAdded(PMPage pmPage)
		{
			try
			{
				if(IsVisible())
					processExplorerForm.PageAdded(pmPage);
			}
			catch (Exception e)
			{
				PMLogger.Instance.ErrorLog(GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);
				ExceptionUtil.Instance.ShowException(e);
			}
		}


		// Called whenever a visio page is changed for too many reasons to list here
		private void PageChanged(PMPage pmPage)
		{
			try
			{
				if(IsVisible())
					processExplorerForm.PageChanged(pmPage);
			}
			catch (Exception e)
			{
				PMLogger.Instance.ErrorLog(GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);
				ExceptionUtil.Instance.ShowException(e);
			}
		}

		// Called whenever a visio page is removed
		private void PageRemoved(PMPage pmPage)
		{
			try
			{
				if(IsVisible())
					processExplorerForm.PageRemoved(pmPage);
			}
			catch (Exception e)
			{
				PMLogger.Instance.ErrorLog(GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);
				ExceptionUtil.Instance.ShowException(e);
			}
		}

		private void ProcessLevelAttached(PMPage pmPage, PMShape pmShape)
		{
			try
			{
				// The shape's element is cast to BPMNSubProcess; a shape holding another element
				// type throws here and ends up in the catch.
				if(IsVisible())

					processExplorerForm.ProcessLevelAttached(pmPage, (BPMNSubProcess)pmShape.Element);
			}
			catch (Exception e)
			{
				PMLogger.Instance.ErrorLog(GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);
				ExceptionUtil.Instance.ShowException(e);
			}
		}

		private void ProcessLevelDetached(PMPage pmPage, PMShape pmShape)
		{
			try
			{
				if(IsVisible())
					processExplorerForm.ProcessLevelDetached(pmPage, (BPMNSubProcess)pmShape.Element);
			}
			catch (Exception e)
			{
				PMLogger.Instance.ErrorLog(GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);
				ExceptionUtil.Instance.ShowException(e);
			}
		}

		private void DocumentChanged()
		{
			try
			{
				// Forwards the parameterless document change notification in the same way as the
				// other handlers.
				if(IsVisible())
					processExplorerForm.DocumentChanged();
			}
			catch (Exception e)
			{
				PMLogger.Instance.ErrorLog(GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);
				ExceptionUtil.Instance.ShowException(e);
			}
		}
	}
}
