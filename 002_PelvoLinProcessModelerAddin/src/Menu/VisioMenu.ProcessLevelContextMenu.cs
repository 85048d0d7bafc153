/*
 * Fills the Visio context menu for the active page's process level, keyed on the page's PageSheet.
 * Entries are added in order: a go-to-collapsed entry when a sub-process shape matches the
 * PageSheet, an add-sheet entry, the common section, then custom entries if any are registered;
 * the active document is notified afterwards.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Interchange;
using PelvoLin.ProcessModeler.OfficeInterface;
using PelvoLin.ProcessModeler.Common;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Util;
using ResourceHelper = PelvoLin.ProcessModeler.Core.Util.CoreResourceHelper;

namespace PelvoLin.ProcessModeler.Addin.Menu
{
    /// <summary>
    /// Defines the MenuData (Commands und Menues) for the MenuBar in Visio.
    /// </summary>
	public partial class VisioMenu
	{
        #region Builtin
		
        private void AddContextForProcessLevel()
		{
			Microsoft.Office.Interop.Visio.Shape pageSheetOfActivePage = VisioApplication.Instance.ActivePage.PageSheet;

			// Without a PageSheet, no entries are added and no notification is raised.
			if (pageSheetOfActivePage == null)
			{
				return;
			}

			Microsoft.Office.Interop.Visio.Shape collapsedShape = VisibleVisioDocument.ActiveDocumentInstance.VisioDocumentHelper.GetSubProcessShapeByPageSheet(pageSheetOfActivePage);
			
			// The go-to-collapsed entry appears only when the lookup finds a sub-process shape for
			// this PageSheet.
			if (collapsedShape != null)
			{ 
				AddCommandBarButton(1010, ResourceHelper.Instance.GetStringValue("pm.menuentry.go.to.collapsed"));
			}
			AddCommandBarButton(1001, ResourceHelper.Instance.GetStringValue("pm.menuentry.add.sheet"), 2646, false);
			
			AddCommonContextMenuSection(true, false, true, null, null);

			if (VisibleVisioDocument.ActiveDocumentInstance.CustomMenuRegistry.HasCustomMenues)
			{
				AddCustomCommandBarButtons(new ArrayList());
			}

			// Raised after every entry is added, with the PageSheet as sender.
			VisibleVisioDocument.ActiveDocumentInstance.OnAfterContextMenuOfShapeChanged(pageSheetOfActivePage, EventArgs.Empty);
		}

        #endregion
	}
}
