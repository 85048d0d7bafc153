/*
 * Builds the add-in's right-click menus in Visio. On each request it fills either the
 * drawing-selection command bar or the fullscreen command bar with buttons and submenus, shows it
 * at the mouse position, then detaches click handlers and resets the bar. While a submenu is open,
 * its controls collection is the first entry of contextMenuCommandBarControls and new buttons are
 * appended there. Otherwise they are inserted into the top-level bar at contextMenuEntryPosition,
 * which advances after each top-level insert. Each button stores its menu id in Tag and is kept in
 * commandBarButtons so that PageOrShapeMenu_Click can route the id and the handler can later be
 * removed.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;

using Office = Microsoft.Office.Core;
using Visio = Microsoft.Office.Interop.Visio;

using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.License;
using System.Drawing;
using Microsoft.Office.Interop.Visio;
using System.Reflection;

namespace PelvoLin.ProcessModeler.Addin.Menu
{
	public partial class VisioMenu
	{
		/// <summary>
		/// Adds an edit entry for shape type id 20 (menu id 47) or 21 (menu id 48); any other type
		/// id adds nothing. If the RiskControl feature is not licensed, no entry is added.
		/// </summary>
		private void AddContextForRiskControlShape(Visio.Shape shape)
		{
			if (!LicenseManager.GetInstance().IsExecutable(PelvoLin.ProcessModeler.Core.License.Feature.RiskControl))
			{
				return;
			}
			Office.CommandBarButton cmdButton = null;
			if (VisioDocumentHelper.GetShapeTypeId(shape) == 20)
			{
				cmdButton = AddCommandBarButton(47, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.risk.edit"), 1117, false);
			}
			else if (VisioDocumentHelper.GetShapeTypeId(shape) == 21)
			{
				cmdButton = AddCommandBarButton(48, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.control.edit"), 1190, false);
			}
			// AddCommandBarButton returns null when there is no target bar to add to, so the
			// permission check runs only for a real button; a failed check leaves the entry
			// visible but disabled.
			if (cmdButton != null)
			{
                if (!VisibleVisioDocument.ActiveDocumentInstance.RiskControlHelper.CheckRiskControlAssignPermission())
                {
					cmdButton.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Offers the "go to collapsed" entry (menu id 1010) only when the active page's sheet maps
		/// to a subprocess shape. On other pages the fullscreen bar is left unchanged.
		/// </summary>
		private void AddContextForFullscreen()
		{       
			Visio.Shape page = VisioApplication.Instance.ActivePage.PageSheet;
			if (page == null)
			{
				return;
			}
			Visio.Shape subProcess = VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetSubProcessShapeByPageSheet(page);
			if (subProcess != null)
			{
                // Command bar controls are 1-based. The new button is inserted at
                // contextMenuEntryPosition, which CreateContextMenu resets to 1 after each
                // showing. It therefore lands before the existing first control, and marking that
                // control BeginGroup draws a separator between the new entry and the native
                // entries.
                if (VisioApplication.FullscreenContextMenuCommandBar.Controls.Count > 0)
                {
                    Office.CommandBarControl control = VisioApplication.FullscreenContextMenuCommandBar.Controls[1];
                    if (control is Office.CommandBarButton)
                    {
                        ((Office.CommandBarButton)control).BeginGroup = true;
                    }
                }
                AddCommandBarButton(1010, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.go.to.collapsed"));
			}

		}

		/// <summary>
		/// Builds one submenu of common actions whose caption depends on scope: sheet when
		/// processLevel, element for a single selection, group otherwise. Process-level entries use
		/// ids in the 1000 range and shape entries use ids below 999, so PageOrShapeMenu_Click
		/// sends them to the page sheet or to the selected shape. For example, numbering is 1011 at
		/// process level and 26 on shapes.
		/// </summary>
		private void AddCommonContextMenuSection(bool processLevel, bool singleSelect, bool beginGroup, BPMNElement element, ArrayList selectedShapes)
		{
			if (processLevel)
			{
				OpenCommandBarPopup(CoreResourceHelper.Instance.GetStringValue("pm.menupopup.sheet"), beginGroup);
			}
			else if (singleSelect)
			{
				OpenCommandBarPopup(CoreResourceHelper.Instance.GetStringValue("pm.menupopup.element"), beginGroup);
			}
			else
			{
				OpenCommandBarPopup(CoreResourceHelper.Instance.GetStringValue("pm.menupopup.group"), beginGroup);
			}

			if (processLevel && LicenseManager.GetInstance().IsExecutable(Feature.TitleBlock))
			{
				AddCommandBarButton(1014, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.titleblock"), true);
			}
			if (LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
			{
				AddCommandBarButton(processLevel ? 1011 : 26, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.numbering"), 4207, false);
			}
			if (LicenseManager.GetInstance().IsExecutable(Feature.Hyperlinks))
			{
				if (singleSelect)
				{
					AddCommandBarButton(34, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.hyperlinks"), 4885, false);
				}
			}
			if (!processLevel && LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
			{
				// Stays true only if every selected shape is a Visio group. An empty selection
				// list also leaves it true.
				bool onlyBlackBoxPools = true;
                foreach (Visio.Shape shape in selectedShapes)
				{
					if (shape.Type != (short)VisShapeTypes.visTypeGroup)
					{
						onlyBlackBoxPools = false;
						break;
					}
				}
				if (onlyBlackBoxPools)
				{
					AddCommandBarButton(44, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.icon"), 931, false);
				}
			}
			if (LicenseManager.GetInstance().IsExecutable(Feature.Simulation))
			{
				if (singleSelect)
				{
					// The simulation entry is limited to pools, activities, intermediate events,
					// sequence flows whose condition type is an expression, and OR or XOR-data
					// gateways.
					if (element is BPMNPool || element is BPMNActivity || element is BPMNIntermediateEvent ||
						(element is BPMNSequenceFlow && (element as BPMNSequenceFlow).IsConditionTypeExpression()) ||
						(element is BPMNGateway && ((element as BPMNGateway).IsORGateway() || (element as BPMNGateway).IsXORDataGateway())))
						{
						AddCommandBarButton(46, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.simulation"), 7004, false);
					}
					if (element is BPMNFlowObject && (element as BPMNFlowObject).CanHaveKPIs ||
						element is BPMNLane)
					{
						AddCommandBarButton(45, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.resource"), 2115, false);
					}
				}
				else
				{
					// With several shapes or at process level, the resource entry is added without
					// checking element types.
					AddCommandBarButton(processLevel ? 1016 : 45, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.resource"), 2115, false);
				}

			}
			if (LicenseManager.GetInstance().IsExecutable(Feature.ProcessDoc))
			{
				AddCommandBarButton(processLevel ? 1012 : 27, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.processdoc"), 6990, true);
			}
			if (LicenseManager.GetInstance().IsExecutable(Feature.Reporting))
			{
				AddCommandBarButton(processLevel ? 1013 : 28, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.reporting"), 6991, false);
			}

			if (processLevel || singleSelect)
			{
				if (LicenseManager.GetInstance().IsExecutable(Feature.Planning))
				{
                    Office.CommandBarButton planningButton = AddCommandBarButton(processLevel ? 1015 : 42, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.planning"), 269, false);
					// On a single selection, planning is shown for every element but enabled only
					// for pools.
					if (singleSelect && planningButton != null)
					{
						if (!(element is BPMNPool))
						{
							planningButton.Enabled = false;
						}
					}
				}
			}
			if (LicenseManager.GetInstance().IsExecutable(Feature.Validator))
			{
				AddCommandBarButton(processLevel ? 1007 : 2, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.validation"), 5690, true);
			}
			if (LicenseHelper.Instance.IsExportExecutable(false))
			{
				AddCommandBarButton(processLevel ? 1004 : 1, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.export"), 271, true);
			}
			// Help is added under every license, so this submenu always has at least one control
			// when a popup was opened.
			AddCommandBarButton(processLevel ? 1009 : 3, CoreResourceHelper.Instance.GetStringValue("pm.menuentry.help"), 984, true);
			// Must pair with the OpenCommandBarPopup above; otherwise later buttons would keep
			// going into this submenu.
			CloseCommandBarPopup();
		}

		/// <summary>
		/// Exactly one mode is served per call. The drawing-selection flag is checked first and
		/// returns, so the fullscreen menu is built only when that flag is off.
		/// </summary>
		public void CreateContextMenu()
		{
			if (DrawObjSelContextMenuEnabled)
			{

				try
				{
					// The cursor position is read before the menu is built and is used for
					// ShowPopup.
					Point clickPoint = Control.MousePosition;
					if (VisioApplication.DrawObjSelContextMenuCommandBar != null)
					{
						// An empty selection, even counting non-BPMN shapes, yields the
						// process-level menu; otherwise the shape menu is built.
						if (VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetSelectedShapesIncludingNonBpmnShapes(true).Count == 0)
						{
							AddContextForProcessLevel();
						}
						else
						{
							AddContextForShape();
						}
						// Clearing the open-submenu list and resetting the position after building
						// makes the next build start at the top of the bar.
						contextMenuCommandBarControls.Clear();
						contextMenuEntryPosition = 1;
						VisioApplication.DrawObjSelContextMenuCommandBar.Enabled = true;
						VisioApplication.DrawObjSelContextMenuCommandBar.ShowPopup(clickPoint.X, clickPoint.Y);
						RemoveEventHandlersFromCommandButtons();
					}
				}
				catch (Exception exception)
				{
					PMLogger.Instance.ErrorLog(GetType(), exception.Message);
					PMLogger.Instance.DebugLog(exception);
					ExceptionUtil.Instance.ShowException(exception);
				}
				// The flag is cleared even after an exception, so the next request is not treated
				// as a drawing-selection request.
				DrawObjSelContextMenuEnabled = false;
				return;
			}
			if (FullscreenContextMenuEnabled)
			{
				try
				{
					Point clickPoint = Control.MousePosition;
					if (VisioApplication.FullscreenContextMenuCommandBar != null)
					{
						AddContextForFullscreen();
						contextMenuCommandBarControls.Clear();
						contextMenuEntryPosition = 1;
						VisioApplication.FullscreenContextMenuCommandBar.Enabled = true;
						VisioApplication.FullscreenContextMenuCommandBar.ShowPopup(clickPoint.X, clickPoint.Y);
						// Unlike RemoveEventHandlersFromCommandButtons, this loop detaches from
						// every button without checking the 99999 tag. It also resets the
						// fullscreen bar rather than the drawing bar.
						foreach (Office.CommandBarButton commandBarButton in commandBarButtons)
						{
							try
							{
								commandBarButton.Click -= commandBarClickEventHandler;
							}
							catch (Exception exception)
							{
								PMLogger.Instance.ErrorLog(GetType(), exception.Message);
								PMLogger.Instance.DebugLog(exception);
							}
						}
						commandBarButtons = new ArrayList();
						VisioApplication.FullscreenContextMenuCommandBar.Reset();
					}
				}
				catch (Exception exception)
				{
					PMLogger.Instance.ErrorLog(GetType(), exception.Message);
					PMLogger.Instance.DebugLog(exception);
					ExceptionUtil.Instance.ShowException(exception);
				}
				FullscreenContextMenuEnabled = false;
			}
		}

		/// <summary>
		/// Adds a plain button with no icon to whatever target AddCommandBarButton selects.
		/// </summary>
		public void AddMenuEntryToShape(Office.Shape shape, int menuId, string menuText)
		{
            AddCommandBarButton(menuId, menuText);
		}

		private void OpenCommandBarPopup(string caption)
		{
			OpenCommandBarPopup(caption, false);
		}

		/// <summary>
		/// Appends the popup to the open submenu, or inserts it into the drawing bar at
		/// contextMenuEntryPosition. Unlike button insertion, this path does not check the mode
		/// flags. The popup's own Controls are added to the list so that following buttons go
		/// inside it. If neither target exists, nothing is opened.
		/// </summary>
		private void OpenCommandBarPopup(string caption, bool beginGroup)
		{
            Office.CommandBarControls cbcs = null;
			object index = System.Reflection.Missing.Value;
			if (contextMenuCommandBarControls.Count > 0)
			{
                cbcs = (Office.CommandBarControls)contextMenuCommandBarControls[0];
			}
			else if (VisioApplication.DrawObjSelContextMenuCommandBar != null)
			{
				cbcs = VisioApplication.DrawObjSelContextMenuCommandBar.Controls;
				index = contextMenuEntryPosition;
				contextMenuEntryPosition++;
			}
			if (cbcs != null)
			{
				Office.CommandBarPopup popup = (Office.CommandBarPopup)cbcs.Add(Office.MsoControlType.msoControlPopup, System.Reflection.Missing.Value,
					System.Reflection.Missing.Value, index, true);
				popup.Caption = caption;
				popup.BeginGroup = beginGroup;
				contextMenuCommandBarControls.Add(popup.Controls);
			}
		}

		/// <summary>
		/// Closes the submenu by removing the first list entry. An empty submenu is disabled
		/// through the parent popup of its controls collection, so it appears greyed out instead of
		/// opening to nothing.
		/// </summary>
		private void CloseCommandBarPopup()
		{
			if (contextMenuCommandBarControls.Count > 0)
			{
				if (((Office.CommandBarControls)contextMenuCommandBarControls[0]).Count == 0)
				{
					((Office.CommandBarControls)contextMenuCommandBarControls[0]).Parent.Enabled = false;
				}
				contextMenuCommandBarControls.RemoveAt(0);
			}
		}

		private Office.CommandBarButton AddCommandBarOrSelectedCommandBarButton(int menuId, string caption, bool selected)
		{
			if (selected)
			{
				return AddSelectedCommandBarButton(menuId, caption);
			}
			else
			{
				return AddCommandBarButton(menuId, caption);
			}
		}

		private Office.CommandBarButton AddSelectedCommandBarButton(int menuId, string caption)
		{
			// A "selected" button is drawn with face 990 and in the pressed state.
			return AddCommandBarButton(menuId, caption, 990, false, true);
		}

		private Office.CommandBarButton AddCommandBarButton(int menuId, string caption)
		{
			return AddCommandBarButton(menuId, caption, 0, false, false);
		}

		private Office.CommandBarButton AddCommandBarButton(int menuId, string caption, bool beginGroup)
		{
			return AddCommandBarButton(menuId, caption, 0, beginGroup, false);
		}
        
        private Office.CommandBarButton AddCommandBarButton(int menuId, string caption, int faceId, bool beginGroup)
		{
			return AddCommandBarButton(menuId, caption, faceId, beginGroup, false);
		}
		
        /// <summary>
        /// The target is chosen in order: the open submenu, then the drawing bar if that mode is
        /// on, then the fullscreen bar. Returns null when none applies.
        /// </summary>
        private Office.CommandBarButton AddCommandBarButton(int menuId, string caption, int faceId, bool beginGroup, bool pressed)
		{
            Office.CommandBarControls cbcs = null;
			object index = System.Reflection.Missing.Value;
			if (contextMenuCommandBarControls.Count > 0)
			{
                cbcs = (Office.CommandBarControls)contextMenuCommandBarControls[0];
			}
			else if (DrawObjSelContextMenuEnabled && VisioApplication.DrawObjSelContextMenuCommandBar != null)
			{
				cbcs = VisioApplication.DrawObjSelContextMenuCommandBar.Controls;
				index = contextMenuEntryPosition;
				contextMenuEntryPosition++;
			}
			else if (FullscreenContextMenuEnabled && VisioApplication.FullscreenContextMenuCommandBar != null)
			{
				cbcs = VisioApplication.FullscreenContextMenuCommandBar.Controls;
				index = contextMenuEntryPosition;
				contextMenuEntryPosition++;
			}
			if (cbcs != null)
			{
                // The fourth argument is Before: Missing appends at the end of the submenu, while
                // a position inserts before that 1-based control. The final true makes the control
                // temporary.
                Office.CommandBarButton cb = (Office.CommandBarButton)cbcs.Add(Office.MsoControlType.msoControlButton, System.Reflection.Missing.Value,
					System.Reflection.Missing.Value, index, true);
				cb.Caption = caption;
				cb.FaceId = faceId;
				cb.BeginGroup = beginGroup;
				cb.State = (pressed) ? Office.MsoButtonState.msoButtonDown : Office.MsoButtonState.msoButtonUp;
				// The click handler reads the menu id back from Tag.
				cb.Tag = menuId.ToString();
				cb.Click += commandBarClickEventHandler;
				commandBarButtons.Add(cb);
				return cb;
			}
			return null;
		}

		/// <summary>
		/// Only the first custom entry starts a group, so one separator precedes the whole custom
		/// block.
		/// </summary>
		private void AddCustomCommandBarButtons(System.Collections.ArrayList selectedElements)
		{
			bool beginGroup = true;
			ICollection customMenues = VisibleVisioDocument.ActiveDocumentInstance.CustomMenuRegistry.GetActiveCustomMenues(selectedElements);
			foreach (CustomMenu customMenu in customMenues)
			{
				AddCustomCommandBarButton(customMenu, beginGroup);
				beginGroup = false;
			}
		}

		/// <summary>
		/// Custom entries are added only in drawing-selection mode and return null otherwise. They
		/// run their OnAction instead of the shared click handler. The 99999 tag marks them so that
		/// RemoveEventHandlersFromCommandButtons skips detaching a handler they never got.
		/// </summary>
		private Office.CommandBarButton AddCustomCommandBarButton(CustomMenu customMenu, bool beginGroup)
		{
            Office.CommandBarButton cb = null;
			if (DrawObjSelContextMenuEnabled && VisioApplication.DrawObjSelContextMenuCommandBar != null)
			{
                Office.CommandBarControls cbcs = VisioApplication.DrawObjSelContextMenuCommandBar.Controls;
				object index = contextMenuEntryPosition;
				contextMenuEntryPosition++;
                cb = (Office.CommandBarButton)cbcs.Add(Office.MsoControlType.msoControlButton, System.Reflection.Missing.Value,
					System.Reflection.Missing.Value, index, true);
				cb.Caption = customMenu.Caption;
				cb.FaceId = customMenu.FaceId;
				cb.OnAction = customMenu.OnAction;
				cb.BeginGroup = beginGroup;
				cb.State = Office.MsoButtonState.msoButtonUp;
				cb.Tag = (99999).ToString();
				commandBarButtons.Add(cb);
			}
			return cb;
		}

		private void PageOrShapeMenu_Click(int id)
		{
			// Handlers are detached and the drawing bar is reset before the action runs.
			RemoveEventHandlersFromCommandButtons();

			// Ids 1 to 998 act on the first selected shape, and ids 1001 to 1998 act on the active
			// page sheet. Other ids, such as 999, 1000 or 99999, do nothing here.
			if (id > 0 && id < 999)
			{
				ArrayList selectedShapes = VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetSelectedShapes(true);
				if (selectedShapes.Count > 0)
				{
					BPMNElement element = null;
					try
					{
						// visGetOrMakeGUID assigns a GUID to the shape if it has none. A failed
						// lookup is swallowed and leaves element null.
						element = VisibleVisioDocument.ActiveDocumentInstance.ElementModel.GetElementByShapeId(((Visio.Shape)selectedShapes[0]).UniqueID[((short)VisUniqueIDArgs.visGetOrMakeGUID)]);
					}
					catch { }
					if (element != null)
					{
						CalledFromShape(id, ((Visio.Shape)selectedShapes[0]).UniqueID[((short)VisUniqueIDArgs.visGetOrMakeGUID)],
							(Visio.Shape)selectedShapes[0], element);
					}
					else
					{
						// A shape without a model element is still passed on, but with a null id.
						CalledFromShape(id, null, (Visio.Shape)selectedShapes[0], element);
					}
				}
				else
				{
					CalledFromShape(id, null, null, null);
				}
			}
			else if (id > 1000 && id < 1999)
			{
                CalledFromShape(id, VisioApplication.Instance.ActivePage.PageSheet.UniqueID[((short)VisUniqueIDArgs.visGetOrMakeGUID)], VisioApplication.Instance.ActivePage.PageSheet, null);
			}
		}

		private void RemoveEventHandlersFromCommandButtons()
		{
			foreach (Office.CommandBarButton commandBarButton in commandBarButtons)
			{
				try
				{
					// Custom buttons tagged 99999 were never given the handler, so they are
					// skipped.
					if (commandBarButton.Tag != (99999).ToString())
					{
						commandBarButton.Click -= commandBarClickEventHandler;
					}
				}
				catch (Exception exception)
				{
					PMLogger.Instance.ErrorLog(GetType(), exception.Message);
					PMLogger.Instance.DebugLog(exception);
				}
			}
			// Replacing the list drops all references to the old buttons. Resetting the drawing
			// bar clears the temporary entries before the next menu is built.
			commandBarButtons = new ArrayList();
			VisioApplication.DrawObjSelContextMenuCommandBar.Reset();
		}
	}
}
