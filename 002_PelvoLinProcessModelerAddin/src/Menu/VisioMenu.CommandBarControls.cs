/*
 * Builds and maintains the Office command bar buttons and popups of a Visio add-in, keeps their
 * pressed and enabled states in step with the active document's tool windows and navigation
 * history, and routes their clicks to handlers. Controls are looked up by their Tag string before
 * any is created, so repeated calls reuse existing controls instead of adding duplicates. The
 * Update helpers detach the shared click handler from the previously stored button and attach it
 * to the current one, so a field passed through twice is not subscribed twice. The fields
 * applicationCommandBars, menuBar, repositoryToolbar and processToolbar are shared state that the
 * Find methods refresh or read. Menu_Click turns the clicked control's Tag into an integer and
 * dispatches by numeric range, and repository clicks are then switched on the exact tag value.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Interop.Visio;
using Office = Microsoft.Office.Core;
using vis = Microsoft.Office.Interop.Visio;

using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Addin.Repository;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Addin.Menu
{
	/// <summary>
	/// This class handle the built-in and the own menu and toolbar item.
	/// </summary>
	public partial class VisioMenu
	{
		/// <summary>
		/// Creates or updates the repository toolbar menu and adds event listener for click event.
		/// </summary>
		public void CreateRepositoryToolbar(MainMenuAccessPermission accessPermission)
		{
			// Any exception is logged with its message and stack and not rethrown, so a failing
			// COM call can leave the toolbar partly built.
			try
			{
				// The command bars collection is re-read from the running Visio instance on each
				// call, since earlier references may belong to a previous state of the UI.
				applicationCommandBars = ((IVApplication) VisioApplication.Instance).CommandBars;

				// The toolbar is found by its localized name, so calling this method again reuses
				// the existing toolbar instead of adding a second one.
				Office.CommandBar foundRepositoryToolbar = FindRepositoryToolBar();
				// When no toolbar exists, one is added at the top with the menu-bar flag false and
				// the temporary flag true, so Office discards it when the application closes.
				if (foundRepositoryToolbar != null)
					this.repositoryToolbar = foundRepositoryToolbar;
				else
					this.repositoryToolbar =
						applicationCommandBars.Add(
							CoreResourceHelper.Instance.GetStringValue("pm.toolbar.repository"),
							Office.MsoBarPosition.msoBarTop,
							false, true);

				// make the toolbar invisible if repository support was disabled
				if (!Configuration.UseRepository)
				{
					// The toolbar is found or created before this check, so disabling the
					// repository removes any existing one; a failing Delete is ignored, and the
					// early return keeps any buttons from being added.
					try { repositoryToolbar.Delete(); }	catch { }
					return;
				}
                
				// UseRepository is true at this point because of the return above, so the toolbar
				// is shown.
				repositoryToolbar.Visible = Configuration.UseRepository;
					
				// Each button is keyed by a RepositoryMenuItemTagValue converted to a string, its
				// enabled state comes from the matching RepositoryFunction permission, and the
				// last argument is the FaceId applied to it.
				UpdateToolbarButton(
					ref commandBarButtonToolbarRepositoryExplorer,
					repositoryToolbar, 
					CoreResourceHelper.Instance.GetStringValue("pmr.menuentry.repository.explorer"),
					true, accessPermission.HasPermission(RepositoryFunction.Explore),
					((int) RepositoryMenuItemTagValue.RepositoryExplorer).ToString(),
					false,
					3897);

				// The Open button starts a new group, but BeginGroup is only set when the button
				// is newly created, not when an existing one is found by tag.
				UpdateToolbarButton(
					ref commandBarButtonToolbarRepositoryOpen,
					repositoryToolbar, 
					CoreResourceHelper.Instance.GetStringValue("pmr.menuentry.file.repository.open"),
					true, accessPermission.HasPermission(RepositoryFunction.Open),
					((int) RepositoryMenuItemTagValue.Open).ToString(),
					true,
					2109);

				UpdateToolbarButton(
					ref commandBarButtonToolbarRepositorySave,
					repositoryToolbar, 
					CoreResourceHelper.Instance.GetStringValue("pmr.menuentry.file.repository.save"),
					true, accessPermission.HasPermission(RepositoryFunction.Save),
					((int) RepositoryMenuItemTagValue.Save).ToString(),
					false,
					2116);

				// The transaction progress button is always created disabled here;
				// UpdateRepositoryMonitor later enables it and swaps its face.
				UpdateToolbarButton(
					ref commandBarButtonToolbarTransactionProgress,
					repositoryToolbar, 
					CoreResourceHelper.Instance.GetStringValue("pmr.menuentry.file.repository.transactionprogress"),
					true, false,
					((int) RepositoryMenuItemTagValue.FileTransactionProgress).ToString(),
					false,
					2107);
			}
			catch(Exception e)
			{
				// The message is logged first and then the full exception, so both the short text
				// and the stack appear in the log.
				PMLogger.Instance.ErrorLog(e.Message);
				PMLogger.Instance.ErrorLog(e);
			}
		}


		/// <summary>
		/// Create or update the menu of repository tranaction monitor
		/// </summary>
		/// <param name="enabled">Enable or Disable</param>
		/// <param name="switcher">true: Enable, false: Disable</param>
		public void UpdateRepositoryMonitor(bool enabled, bool switcher)
		{
			// Errors are logged and swallowed, so a failing button update never reaches the
			// caller.
			try
			{
				// Nothing is updated when the application instance is an InvisibleAppClass.
				if(VisioApplication.Instance is InvisibleAppClass)
					return;

				// Without a Repository license neither the toolbar button nor the menu entry is
				// touched.
				if(!LicenseManager.GetInstance().IsExecutable(Feature.Repository))
					return;
                    
				// The switcher flag picks FaceId 2108 when true and 2107 when false; because
				// UpdateToolbarButton assigns FaceId even to existing buttons, the icon changes on
				// every call.
				UpdateToolbarButton(
					ref  commandBarButtonToolbarTransactionProgress,
					repositoryToolbar, 
					CoreResourceHelper.Instance.GetStringValue("pmr.menuentry.file.repository.transactionprogress"),
					true, enabled,
					((int) RepositoryMenuItemTagValue.FileTransactionProgress).ToString(),
					false,
					switcher ? 2108 : 2107);
            
				// The visibility argument repeats the license check, which is true here because of
				// the return above; commandBarPopupView is only used as the parent if no menu
				// button with this tag exists yet.
				UpdateCommandBarButton(
					ref  commandBarButtonProcessOP,
					commandBarPopupView, 
					CoreResourceHelper.Instance.GetStringValue("pm.menuentry.view.transaction.progress"),
					LicenseManager.GetInstance().IsExecutable(Feature.Repository), enabled,
					((int) ProcessMenuItemTagValue.ShowTransactionProgress).ToString(),
					false,
					switcher ? 2108 : 2107);
			}
			catch(Exception e)
			{
				PMLogger.Instance.ErrorLog(e.Message);
				PMLogger.Instance.ErrorLog(e);
			}
		}


		/// <summary>Changes the button-state of the command bar identified by the given tag</summary>
		/// <param name="tag">The tag of the toolbars, menus and menu-Buttons to be updated</param>
		/// <param name="buttonState">The new MsoButtonState of the button to be updated</param>
		private void UpdateCommandBarButtonState (string tag, Office.MsoButtonState buttonState)
		{
			// FindCommandBarButton searches only the active menu bar; a null result means no such
			// menu entry exists and the state is left unchanged.
			try
			{
				Office.CommandBarButton commandBarButton = FindCommandBarButton(tag);
				if (commandBarButton != null)
					commandBarButton.State = buttonState;
			}
			catch(Exception e)
			{
				// Failures are logged at error level with the message and at debug level with the
				// full exception, then ignored.
				PMLogger.Instance.ErrorLog(GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);
			}
		}

		/// <summary>Changes the button-state of the command bar identified by the given tag</summary>
		/// <param name="tag">The tag of the toolbars, menus and menu-Buttons to be updated</param>
		/// <param name="buttonState">The new MsoButtonState of the button to be updated</param>
		private void UpdateToolbarButtonState (string tag, Office.MsoButtonState buttonState)
		{
			// FindToolbarButton tries the process toolbar first and the repository toolbar second,
			// so a tag present on both is only updated on the process toolbar.
			try
			{
				Office.CommandBarButton toolbarButton = FindToolbarButton(tag);
				if (toolbarButton != null)
					toolbarButton.State = buttonState;
			}
			catch (Exception e)
			{
				PMLogger.Instance.ErrorLog(GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);
			}
		}

		/// <summary>
		/// Update the press/release status of menu or toolbar button.
		/// </summary>
		public void UpdatePressButtons()
		{
			// Without an active document there are no tool windows to mirror, so the buttons keep
			// their current states.
			if (VisibleVisioDocument.ActiveDocumentInstance == null)
				return;

			// attribute window
			if (VisibleVisioDocument.ActiveDocumentInstance.AttributeExplorer.IsVisible())
			{
				// Each tool window has a menu tag and a separate toolbar tag; both get
				// msoButtonDown while the window is visible and msoButtonUp otherwise, so the two
				// controls never disagree.
				UpdateCommandBarButtonState(((int) ProcessMenuItemTagValue.AttributeExplorer).ToString(), Office.MsoButtonState.msoButtonDown);
				UpdateToolbarButtonState(((int) ProcessMenuItemTagValue.ToolbarAttributeExplorer).ToString(), Office.MsoButtonState.msoButtonDown);
			}
			else
			{
				UpdateCommandBarButtonState(((int) ProcessMenuItemTagValue.AttributeExplorer).ToString(), Office.MsoButtonState.msoButtonUp);
				UpdateToolbarButtonState(((int) ProcessMenuItemTagValue.ToolbarAttributeExplorer).ToString(), Office.MsoButtonState.msoButtonUp);
			}

			// element finder window
			if (VisibleVisioDocument.ActiveDocumentInstance.ElementFinder.IsVisible())
			{
				UpdateCommandBarButtonState(((int) ProcessMenuItemTagValue.ElementFinder).ToString(), Office.MsoButtonState.msoButtonDown);
				UpdateToolbarButtonState(((int) ProcessMenuItemTagValue.ToolbarElementFinder).ToString(), Office.MsoButtonState.msoButtonDown);
			}
			else
			{
				UpdateCommandBarButtonState(((int) ProcessMenuItemTagValue.ElementFinder).ToString(), Office.MsoButtonState.msoButtonUp);
				UpdateToolbarButtonState(((int) ProcessMenuItemTagValue.ToolbarElementFinder).ToString(), Office.MsoButtonState.msoButtonUp);
			}

			// Visio simulator window
			if (VisibleVisioDocument.ActiveDocumentInstance.VisioSimulator.IsVisible())
			{
				UpdateCommandBarButtonState(((int) ProcessMenuItemTagValue.VisioSimulator).ToString(), Office.MsoButtonState.msoButtonDown);
				UpdateToolbarButtonState(((int) ProcessMenuItemTagValue.ToolbarVisioSimulator).ToString(), Office.MsoButtonState.msoButtonDown);
			}
			else
			{
				UpdateCommandBarButtonState(((int) ProcessMenuItemTagValue.VisioSimulator).ToString(), Office.MsoButtonState.msoButtonUp);
				UpdateToolbarButtonState(((int) ProcessMenuItemTagValue.ToolbarVisioSimulator).ToString(), Office.MsoButtonState.msoButtonUp);
			}

			// violation window
			if (VisibleVisioDocument.ActiveDocumentInstance.Validator.ViolationList.IsVisible())
			{
				UpdateCommandBarButtonState(((int) ProcessMenuItemTagValue.ViolationList).ToString(), Office.MsoButtonState.msoButtonDown);
				UpdateToolbarButtonState(((int) ProcessMenuItemTagValue.ToolbarViolationList).ToString(), Office.MsoButtonState.msoButtonDown);
			}
			else
			{
				UpdateCommandBarButtonState(((int) ProcessMenuItemTagValue.ViolationList).ToString(), Office.MsoButtonState.msoButtonUp);
				UpdateToolbarButtonState(((int) ProcessMenuItemTagValue.ToolbarViolationList).ToString(), Office.MsoButtonState.msoButtonUp);
			}

			// process explorer
			if (VisibleVisioDocument.ActiveDocumentInstance.ProcessExplorer.IsVisible())
			{
				UpdateCommandBarButtonState(((int) ProcessMenuItemTagValue.ProcessExplorer).ToString(), Office.MsoButtonState.msoButtonDown);
				UpdateToolbarButtonState(((int) ProcessMenuItemTagValue.ToolbarProcessExplorer).ToString(), Office.MsoButtonState.msoButtonDown);
			}
			else
			{
				UpdateCommandBarButtonState(((int) ProcessMenuItemTagValue.ProcessExplorer).ToString(), Office.MsoButtonState.msoButtonUp);
				UpdateToolbarButtonState(((int) ProcessMenuItemTagValue.ToolbarProcessExplorer).ToString(), Office.MsoButtonState.msoButtonUp);
			}

			// transaction progress of repository
			if(Repository.Transaction.TransactionProgress.Instance.IsVisible())
				UpdateCommandBarButtonState(((int) ProcessMenuItemTagValue.ShowTransactionProgress).ToString(), Office.MsoButtonState.msoButtonDown);
			else
				UpdateCommandBarButtonState(((int) ProcessMenuItemTagValue.ShowTransactionProgress).ToString(), Office.MsoButtonState.msoButtonUp);


			// element number
			if (LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
			{
				// When ElementNumbering is not licensed the menu state is left as it was rather
				// than forced up.
				if (VisibleVisioDocument.ActiveDocumentInstance.ElementNumberingHelper.IsVisible)
					UpdateCommandBarButtonState(((int) ProcessMenuItemTagValue.ElementNumberingHelper).ToString(), Office.MsoButtonState.msoButtonDown);
				else
					UpdateCommandBarButtonState(((int) ProcessMenuItemTagValue.ElementNumberingHelper).ToString(), Office.MsoButtonState.msoButtonUp);
			}

			// Violation icon
			if (LicenseManager.GetInstance().IsExecutable(Feature.Validator))
			{
				// The violation icon menu state is only synchronized when the Validator feature is
				// licensed.
				if (VisibleVisioDocument.ActiveDocumentInstance.ViolationIconHelper.IsVisible)
					UpdateCommandBarButtonState(((int) ProcessMenuItemTagValue.ViolationIconHelper).ToString(), Office.MsoButtonState.msoButtonDown);
				else
					UpdateCommandBarButtonState(((int) ProcessMenuItemTagValue.ViolationIconHelper).ToString(), Office.MsoButtonState.msoButtonUp);
			}

			// MoveContainerWithChild
			if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
			{
				// This reflects the document's MoveContainerWithChilds flag rather than a window,
				// and only the toolbar button shows it.
				if (VisibleVisioDocument.ActiveDocumentInstance.MoveContainerWithChilds)
					UpdateToolbarButtonState(((int) ProcessMenuItemTagValue.ToolbarMoveContainerWithChild).ToString(), Office.MsoButtonState.msoButtonDown);
				else
					UpdateToolbarButtonState(((int) ProcessMenuItemTagValue.ToolbarMoveContainerWithChild).ToString(), Office.MsoButtonState.msoButtonUp);
			}
		}

		/// <summary>
		/// Update the press/release status of menu or toolbar button by closed window.
		/// </summary>
		/// <param name="window"></param>
		public void UpdatePressButtonsByWindowClosed(vis.Window window)
		{
			// A closed window releases its buttons by passing msoButtonUp to the shared overload.
			UpdatePressButtons(window, Office.MsoButtonState.msoButtonUp);
		}

		/// <summary>
		/// Update the press/release status of menu or toolbar button by opened window.
		/// </summary>
		/// <param name="window"></param>
		public void UpdatePressButtonsByWindowOpened(vis.Window window)
		{
			// An opened window presses its buttons by passing msoButtonDown to the shared
			// overload.
			UpdatePressButtons(window, Office.MsoButtonState.msoButtonDown);
		}

		/// <summary>
		/// Compares the ID of the given window with each tool window of the active document and
		/// updates only the menu and toolbar pair whose window matches.
		/// </summary>
		private void UpdatePressButtons(vis.Window window, Office.MsoButtonState buttonState)
		{
			if (VisibleVisioDocument.ActiveDocumentInstance == null)
				return;
            
			// EqualsWindowId matches on window.ID, so an unrelated window leaves these pairs
			// unchanged.
			if (VisibleVisioDocument.ActiveDocumentInstance.AttributeExplorer.EqualsWindowId(window.ID))
			{
				UpdateCommandBarButtonState(((int) ProcessMenuItemTagValue.AttributeExplorer).ToString(), buttonState);
				UpdateToolbarButtonState(((int) ProcessMenuItemTagValue.ToolbarAttributeExplorer).ToString(), buttonState);
			}

			if (VisibleVisioDocument.ActiveDocumentInstance.ElementFinder.EqualsWindowId(window.ID))
			{
				UpdateCommandBarButtonState(((int) ProcessMenuItemTagValue.ElementFinder).ToString(), buttonState);
				UpdateToolbarButtonState(((int) ProcessMenuItemTagValue.ToolbarElementFinder).ToString(), buttonState);
			}

			if (VisibleVisioDocument.ActiveDocumentInstance.Validator.ViolationList.EqualsWindowId(window.ID))
			{
				UpdateCommandBarButtonState(((int) ProcessMenuItemTagValue.ViolationList).ToString(), buttonState);
				UpdateToolbarButtonState(((int) ProcessMenuItemTagValue.ToolbarViolationList).ToString(), buttonState);
			}

			if (VisibleVisioDocument.ActiveDocumentInstance.ProcessExplorer.EqualsWindowId(window.ID))
			{
				UpdateCommandBarButtonState(((int) ProcessMenuItemTagValue.ProcessExplorer).ToString(), buttonState);
				UpdateToolbarButtonState(((int) ProcessMenuItemTagValue.ToolbarProcessExplorer).ToString(), buttonState);
			}
            
			// transaction progress of repository
			UpdateCommandBarButtonState(((int) ProcessMenuItemTagValue.ShowTransactionProgress).ToString(), buttonState);

			// Unlike the checks around it, the transaction progress update just before this is not
			// tied to a window ID, so that menu entry takes the given state for any window that
			// opens or closes.
			if (VisibleVisioDocument.ActiveDocumentInstance.VisioSimulator.EqualsWindowId(window.ID))
			{
				UpdateCommandBarButtonState(((int) ProcessMenuItemTagValue.VisioSimulator).ToString(), buttonState);
				UpdateToolbarButtonState(((int) ProcessMenuItemTagValue.ToolbarVisioSimulator).ToString(), buttonState);
			}
		}
		
		/// <summary>
		/// Update the previous/next menus
		/// </summary>
		public void UpdateNavigationHistoryMenus()
		{
			// Both the Navigation license and an active document are required before the
			// document's history is handed to the overload.
			if (!LicenseManager.GetInstance().IsExecutable(Feature.Navigation))
				return;

			if (VisibleVisioDocument.ActiveDocumentInstance == null)
				return;

			UpdateNavigationHistoryMenus( VisibleVisioDocument.ActiveDocumentInstance.NavigationHistory );
		}
	
		/// <summary>
		/// Update the previous/next menus with specific navigation history
		/// </summary>
		/// <param name="history"></param>
		public void UpdateNavigationHistoryMenus( NavigationHistory history )
		{
			// The public overload repeats the license and document checks, since it can be called
			// directly with any history.
			if (!LicenseManager.GetInstance().IsExecutable(Feature.Navigation))
				return;
			
			if (VisibleVisioDocument.ActiveDocumentInstance == null)
				return;

			// A null history leaves the Back and Forward buttons in their current state.
			if ( history == null )
				return;

			// The Back menu and toolbar buttons are enabled exactly when the history has a
			// previous entry; each is set in its own try so a failing COM object on one still lets
			// the other update, and errors are dropped silently.
			if (history.HasPrevious())
			{
				try
				{
					if (commandBarButtonProcessGoBack != null)
						commandBarButtonProcessGoBack.Enabled = true;
				}
				catch {}

				try
				{
					if (commandBarButtonToolbarGoBack != null)
						commandBarButtonToolbarGoBack.Enabled = true;
				}
				catch {}
			}
			else
			{
				try
				{
					if (commandBarButtonProcessGoBack != null)
						commandBarButtonProcessGoBack.Enabled = false;
				}
				catch {}

				try
				{
					if (commandBarButtonToolbarGoBack != null)
						commandBarButtonToolbarGoBack.Enabled = false;
				}
				catch {}
			}

			// The Forward buttons follow the same rule using HasNext, with the same per-control
			// error isolation.
			if (history.HasNext())
			{
				try
				{
					if (commandBarButtonProcessGoForward != null)
						commandBarButtonProcessGoForward.Enabled = true;
				}
				catch {}

				try
				{
					if (commandBarButtonToolbarGoForward != null)
						commandBarButtonToolbarGoForward.Enabled = true;
				}
				catch {}
			}
			else
			{
				try
				{
					if (commandBarButtonProcessGoForward != null)
						commandBarButtonProcessGoForward.Enabled = false;
				}
				catch {}

				try
				{
					if (commandBarButtonToolbarGoForward != null)
						commandBarButtonToolbarGoForward.Enabled = false;
				}
				catch {}
			}
		}
		
		/// <summary>
		/// Finds a menu button by tag on the active menu bar or creates it under the given popup,
		/// writes it back through the ref parameter, sets Enabled and reattaches the click handler;
		/// caption, BeginGroup and FaceId only take effect when the button is created.
		/// </summary>
		private void UpdateCommandBarButton(ref Office.CommandBarButton button, Office.CommandBarPopup parent, string caption, bool visible, bool enabled, string tag, bool beginGroup, int faceID)
		{
			// remove previously button-command if it exists
			try
			{
				// The handler is removed from the previously stored button before the field is
				// replaced, so the old control no longer raises clicks into this class.
				if (button != null)
					button.Click -= this.commandBarClickEventHandler;
			}
			catch (Exception e)
			{
				PMLogger.Instance.ErrorLog(GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);
			}
			
			// find existing button
			Office.CommandBarButton foundButton = FindCommandBarButton(tag);
			// FindCommandBarButton has no try of its own, so its exceptions propagate out of this
			// method to the caller.
			if ( foundButton != null )
			{
				button = foundButton;
				// Only Visible is refreshed on a found button; its caption and group setting stay
				// as they were.
				button.Visible = visible;
			}
			else
				button = CreateCommandBarButton(parent, caption, visible, tag, beginGroup, faceID);
			
			// set additional attributes
			button.Enabled = enabled;

			// add current button-command
			button.Click += this.commandBarClickEventHandler;
		}
		
		private Office.CommandBarButton CreateCommandBarButton(Office.CommandBarPopup parent, string caption, bool visible, string tag, bool beginGroup, int faceID)
		{
			// Controls.Add with a missing Id, Parameter and Before appends a new custom button at
			// the end, and the temporary flag true means Office discards it on close.
			Office.CommandBarButton button = (Office.CommandBarButton) parent.Controls.Add(Office.MsoControlType.msoControlButton, Missing.Value, Missing.Value, Missing.Value, true);
			
			// A FaceId of zero or less leaves the button with its default face.
			if (faceID > 0)
				button.FaceId = faceID;
			
			button.Caption	= caption;
			button.Visible	= visible;
			button.Tag		= tag;
			button.BeginGroup = beginGroup;

			return button;
		}

		/// <summary>
		/// The toolbar variant differs from UpdateCommandBarButton: it searches both add-in
		/// toolbars, does not refresh Visible on found buttons, and always assigns FaceId, which is
		/// how the icon can be switched later.
		/// </summary>
		private void UpdateToolbarButton(ref Office.CommandBarButton button, Office.CommandBar parent, string caption, bool visible, bool enabled, string tag, bool beginGroup, int faceID)
		{
			// remove previously button-command if it exists
			try
			{
				if (button != null)
					button.Click -= this.commandBarClickEventHandler;
			}
			catch (Exception e)
			{
				PMLogger.Instance.ErrorLog(GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);
			}			
			
			// find existing button
			Office.CommandBarButton foundButton = FindToolbarButton(tag);
			if ( foundButton != null )
				button = foundButton;
			else
				button = CreateToolbarButton(parent, caption, visible, tag, beginGroup, faceID);
			
			// set additional attributes
			button.Enabled = enabled;
			// Setting FaceId even on an existing button lets UpdateRepositoryMonitor swap between
			// 2107 and 2108.
			button.FaceId = faceID;

			// add current button-command
			button.Click += this.commandBarClickEventHandler;
		}
        
		/// <summary>
		/// Creates a temporary button at the end of the given toolbar and sets its face, caption,
		/// visibility, tag and grouping in one place.
		/// </summary>
		private Office.CommandBarButton CreateToolbarButton(Office.CommandBar parent, string caption, bool visible, string tag, bool beginGroup, int faceID)
		{
			Office.CommandBarButton button = (Office.CommandBarButton) parent.Controls.Add(Office.MsoControlType.msoControlButton, Missing.Value, Missing.Value, Missing.Value, true);
			
			if (faceID > 0)
				button.FaceId = faceID;
			
			button.Caption	= caption;
			button.Visible	= visible;
			button.Tag		= tag;
			button.BeginGroup = beginGroup;

			return button;
		}

		/// <summary>
		/// Reuses a popup found by tag anywhere on the active menu bar, refreshing only its
		/// visibility, or creates one at the requested position; the result is both stored through
		/// the ref parameter and returned.
		/// </summary>
		private Office.CommandBarPopup UpdateCommandBarPopup(ref Office.CommandBarPopup popup, Office.CommandBarPopup parent, string caption, bool visible, bool enabled, string tag, bool beginGroup, int position)
		{
			Office.CommandBarPopup foundPopup = FindCommandBarPopup(tag);
			if( foundPopup != null )
			{
				popup = foundPopup;
				popup.Visible = visible;
			}
			else
				popup = CreateCommandBarPopup(parent, caption, visible, enabled, tag, beginGroup, position);
			
			return popup;
		}
		
		private Office.CommandBarPopup CreateCommandBarPopup(Office.CommandBarPopup parent, string caption, bool visible, bool enabled, string tag, bool beginGroup, int position)
		{
			// A negative position becomes Missing.Value so the popup is appended; a position of
			// zero or more is passed as the Before index.
			object pos = Missing.Value;
			if (position >= 0)
				pos = position;

			Office.CommandBarPopup popup = (Office.CommandBarPopup) parent.Controls.Add(Office.MsoControlType.msoControlPopup, Missing.Value, Missing.Value, pos, true);
			
			popup.Caption	= caption;
			popup.Visible	= visible;
			popup.Enabled	= enabled;
			popup.Tag		= tag;
			popup.BeginGroup = beginGroup;
			
			return popup;
		}

		/// <summary>
		/// Same as the popup-parent overload, but adds the popup directly to a top-level command
		/// bar.
		/// </summary>
		private Office.CommandBarPopup CreateCommandBarPopup(Office.CommandBar parent, string caption, bool visible, bool enabled, string tag, bool beginGroup, int position)
		{
			object pos = Missing.Value;
			if (position >= 0)
				pos = position;

			Office.CommandBarPopup popup = (Office.CommandBarPopup) parent.Controls.Add(Office.MsoControlType.msoControlPopup, Missing.Value, Missing.Value, pos, true);
			
			popup.Caption	= caption;
			popup.Visible	= visible;
			popup.Enabled	= enabled;
			popup.Tag		= tag;
			popup.BeginGroup = beginGroup;
			
			return popup;
		}
		
		/// <summary>
		/// Re-reads the command bars and the active menu bar on every call, then lets FindControl
		/// search recursively through nested popups for a button with the tag; the result is null
		/// when nothing matches or when there is no active menu bar.
		/// </summary>
		private Office.CommandBarButton FindCommandBarButton(string tag)
		{
			Office.CommandBarButton matchingButton = null;
            
			applicationCommandBars = ((IVApplication) VisioApplication.Instance).CommandBars;
			menuBar = applicationCommandBars.ActiveMenuBar;

			if ( menuBar != null )
				matchingButton =
					(Office.CommandBarButton) menuBar.FindControl(
						Office.MsoControlType.msoControlButton,
						Missing.Value, tag, Missing.Value, true);

			return matchingButton;
		}

		/// <summary>
		/// Works like FindCommandBarButton for popups, but catches and logs any failure of
		/// FindControl or the cast, returning null in that case.
		/// </summary>
		private Office.CommandBarPopup FindCommandBarPopup(string tag)
		{
			Office.CommandBarPopup matchingPopup = null;
            
			applicationCommandBars = ((IVApplication) VisioApplication.Instance).CommandBars;
			menuBar = applicationCommandBars.ActiveMenuBar;
			if ( menuBar != null )
			{
				try
				{
					matchingPopup = 
						(Office.CommandBarPopup) menuBar.FindControl(
							Office.MsoControlType.msoControlPopup,
							Missing.Value, tag, Missing.Value, true);
				}
				catch(Exception e)
				{
					PMLogger.Instance.ErrorLog(GetType(), e.Message);
					PMLogger.Instance.DebugLog(e);
				}
			}

			return matchingPopup;
		}

		/// <summary>
		/// Office command bar collections are indexed from 1, so the loop runs from 1 up to and
		/// including Count; the first bar whose name equals the localized process toolbar name is
		/// returned, or null if none does.
		/// </summary>
		private Office.CommandBar FindProcessToolBar()
		{
			applicationCommandBars = ((IVApplication) VisioApplication.Instance).CommandBars;
            
			for (int i = 1; i <= applicationCommandBars.Count; i++)
			{
				Office.CommandBar commandBar = applicationCommandBars[i];
				if (commandBar.Name == CoreResourceHelper.Instance.GetStringValue("pm.toolbar.processmodeler"))
				{
					return commandBar;
				}
			}
			return null;
		}

		/// <summary>
		/// Uses the same name scan as FindProcessToolBar with the localized repository toolbar
		/// name; CreateRepositoryToolbar depends on it to avoid adding a duplicate toolbar.
		/// </summary>
		private Office.CommandBar FindRepositoryToolBar()
		{
			applicationCommandBars = ((IVApplication) VisioApplication.Instance).CommandBars;
            
			for (int i = 1; i <= applicationCommandBars.Count; i++)
			{
				Office.CommandBar commandBar = applicationCommandBars[i];
				if (commandBar.Name == CoreResourceHelper.Instance.GetStringValue("pm.toolbar.repository"))
					return commandBar;
			}
			return null;
		}

		/// <summary>
		/// Searches the process toolbar first and falls back to the repository toolbar; a null
		/// toolbar is skipped, and failures from either search are swallowed, leaving the result
		/// null.
		/// </summary>
		private Office.CommandBarButton FindToolbarButton(string tag)
		{
			Office.CommandBarButton matchingButton = null;

			if( processToolbar != null )
			{
				try
				{
					matchingButton =
						(Office.CommandBarButton) processToolbar.FindControl(
							Office.MsoControlType.msoControlButton,
							Missing.Value, tag, Missing.Value, true);
				}
				catch { }
			}

			if( matchingButton == null &&
				repositoryToolbar != null )
			{
				try
				{
					matchingButton =
						(Office.CommandBarButton) repositoryToolbar.FindControl(
							Office.MsoControlType.msoControlButton,
							Missing.Value, tag, Missing.Value, true);
				}
				catch { }
			}

			return matchingButton;
		}

		/// <summary>
		/// Click handler shared by every button this class creates; it routes by the numeric range
		/// of the button's Tag.
		/// </summary>
		private void Menu_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
		{
			// Convert.ToInt32 turns a null tag into 0, which lands in the shape range, while a
			// non-numeric tag throws a FormatException out of this handler.
			int buttonID = Convert.ToInt32(Ctrl.Tag);
			
			// Ranges are checked in the order 2000s, 3000s, 4000s, 1000s, then 0 to 999; for
			// example a tag of "3005" goes to the repository handler, and a negative tag or one of
			// 5000 or more is ignored.
			if (buttonID >= 2000 && buttonID <= 2999)
			{
				// ProcessModeler-Menu wurde gedrückt
				ProcessMenuOrToolbar_Click(Ctrl);
			}
			else if (buttonID >= 3000 && buttonID <= 3999)
			{
				// Repository-Menu wurde gedrückt
				RepositoryMenuOrToolbar_Click(Ctrl);
			}
			else if( buttonID >= 4000 && buttonID <= 4999 )
			{
				// BPMN specification menu is clicked
				BPMNMenu_Click(Ctrl);
			}
			else if (buttonID >= 1000 && buttonID <= 1999)
			{
				// Page-Menü wurde gedrückt
				PageOrShapeMenu_Click(buttonID);
			}
			else if (buttonID >= 0 && buttonID <= 999)
			{
				// Shape-Menü wurde gedrückt
				PageOrShapeMenu_Click(buttonID);
			}
		}

		/// <summary>
		/// Repository actions only run when the Repository feature is licensed; the tag is parsed
		/// again and matched exactly, and unknown values fall through to the empty default.
		/// </summary>
		private void RepositoryMenuOrToolbar_Click(Office.CommandBarButton Ctrl)
		{
			if (!LicenseManager.GetInstance().IsExecutable(Feature.Repository))
				return;
            
			int itemId = Convert.ToInt32(Ctrl.Tag);
            
			switch(itemId)
			{
				// Menu and toolbar variants such as MenuOpen and Open share one action, so the two
				// controls behave the same.
				case (int) RepositoryMenuItemTagValue.OptionsMenu:
					RepositoryMenu_Options();
					break;
				case (int) RepositoryMenuItemTagValue.MenuRepositoryExplorer:
					RepositoryMenu_Explorer(false);
					break;
				case (int) RepositoryMenuItemTagValue.RepositoryExplorer:
					RepositoryMenu_Explorer(false);
					break;
				case (int) RepositoryMenuItemTagValue.RepositoryExplorerAsNew:
					RepositoryMenu_Explorer(true);
					break;
				case (int) RepositoryMenuItemTagValue.MenuOpen:
					RepositoryMenu_Open();
					break;
				case (int) RepositoryMenuItemTagValue.Open:
					RepositoryMenu_Open();
					break;
				case (int) RepositoryMenuItemTagValue.MenuSave:
					RepositoryMenu_Save();
					break;
				case (int) RepositoryMenuItemTagValue.Save:
					RepositoryMenu_Save();
					break;
				case (int) RepositoryMenuItemTagValue.Info:
					RepositoryMenu_Info();
					break;
				case (int) RepositoryMenuItemTagValue.References:
					RepositoryMenu_References();
					break;
				case (int) RepositoryMenuItemTagValue.Revert:
					RepositoryMenu_Revert();
					break;
				case (int) RepositoryMenuItemTagValue.Delete:
					RepositoryMenu_Delete();
					break;
				case (int) RepositoryMenuItemTagValue.HelpTopicRepository:
					VisioDocumentHelper.ShowHelpTopic(13000);
					break;
				case (int) RepositoryMenuItemTagValue.FileTransactionProgress:
					RepositoryMenu_TransactionProgress();
					break;
				// The plain import and export tags pass RiskControlData.Type.Risk, and the
				// versioned tags pass RiskControlData.Type.Control.
				case (int) RepositoryMenuItemTagValue.ImportRiskControl:
					RepositoryMenu_ImportRiskControl(RiskControlData.Type.Risk);
					break;
				case (int) RepositoryMenuItemTagValue.ImportVersionedRiskControl:
					RepositoryMenu_ImportRiskControl(RiskControlData.Type.Control);
					break;
				case (int) RepositoryMenuItemTagValue.ExportRiskControl:
					RepositoryMenu_ExportRiskControl(RiskControlData.Type.Risk);
					break;
				case (int) RepositoryMenuItemTagValue.ExportVersionedRiskControl:
					RepositoryMenu_ExportRiskControl(RiskControlData.Type.Control);
					break;
				default:
					break;
			}
		}
        
		/// <summary>
		/// Shows the repository options modally and only then rebuilds the repository menu and
		/// toolbar, so a changed UseRepository setting is applied right away.
		/// </summary>
		private void RepositoryMenu_Options()
		{
			Repository.Preference.OptionsForm frm = new Repository.Preference.OptionsForm();
			frm.ShowDialog();

			CreateRepositoryMainMenuAndToolbar();

			// The new UseRepository value is also pushed into an open simulation form, if the
			// active document has one.
			if (VisibleVisioDocument.ActiveDocumentInstance != null &&
				VisibleVisioDocument.ActiveDocumentInstance.VisioSimulator.SimulationForm != null)
				VisibleVisioDocument.ActiveDocumentInstance.VisioSimulator.SimulationForm.EnableRepository = Configuration.UseRepository;
		}
        
		/// <summary>
		/// With createNew the factory makes a fresh explorer; otherwise it returns its existing
		/// one, and either form is then shown and brought to the front.
		/// </summary>
		private void RepositoryMenu_Explorer(bool createNew)
		{
			Repository.Explorer.RepositoryExplorerForm frm;
			if(createNew)
				frm = Repository.Explorer.RepositoryExplorerFactory.Instance.CreateNew();
			else
				frm = Repository.Explorer.RepositoryExplorerFactory.Instance.GetExisting();
                
			frm.Show();
			frm.BringToFront();
		}
        
		/// <summary>
		/// The open dialog only selects a document because OpenSelectedDocumentImmediately is
		/// false; the document is opened here only on OK with a non-null selection.
		/// </summary>
		private void RepositoryMenu_Open()
		{
			Repository.Filehandling.OpenForm	frm = new Repository.Filehandling.OpenForm();
			frm.OpenSelectedDocumentImmediately = false;
			if (frm.ShowDialog() == DialogResult.OK)
			{
				if (frm.FolderDocumentData != null)
				{
					Repository.Code.Document doc = new Repository.Code.Document();
					// The second argument is the inverse of OpenForUpdate, and CreateCopy is
					// passed through from the dialog.
					doc.OpenDocument(frm.FolderDocumentData.DocumentData, !frm.OpenForUpdate, frm.CreateCopy);
				}
			}
		}
	}
}
