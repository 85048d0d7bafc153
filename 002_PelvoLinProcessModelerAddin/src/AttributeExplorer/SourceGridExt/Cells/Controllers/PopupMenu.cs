using System;
using System.Windows.Forms;
using SourceGrid.Cells.Views;
using SourceGrid.Cells.Controllers;
using SourceGrid;
using Ms = System.Windows.Forms;
using System.Drawing;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows;
using PelvoLin.ProcessModeler.Addin.DocumentationWizard;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Controllers
{
    /// <summary>
    /// Popup menu controller to manage grid cell popup menus
    /// </summary>
    public class PopupMenu : ControllerBase
    {
        /// <summary>
        /// Shared instance, so one controller can be attached to many cells.
        /// </summary>
        public static PopupMenu Default = new PopupMenu();

        public override void OnMouseUp(CellContext sender, Ms.MouseEventArgs e)
        {
            base.OnMouseUp(sender, e);

            //ignore if not the right mouse button
            if (e.Button != Ms.MouseButtons.Right)
                return;

            // Only attribute cells have a row to build a menu from.
            if (!(sender.Cell is AttributeCell))
                return;

            AttributeRow row = ((AttributeCell)sender.Cell).AttributeRow;

            //need to change sel before creating menu
            //because source grid selection priority is on mouse up of ok button
            row.Grid.Selection.Focus(sender.Position, true);

            // Built from the row after focus has moved, so the menu matches the newly selected
            // row.
            AttributeContextMenu conMenu = AttributeContextMenu.Make(row);

            //show only if we have any menu items
            if (conMenu.MenuItems.Count > 0)
                conMenu.Show(sender.Grid, new Point(e.X, e.Y));

        }
    }

    /// <summary>
    /// Event driven HyperlinkMenuItem class so that we can separate the menu building and dialog box
    /// </summary>
    public class HyperlinkMenuItem : MenuItem
    {
        private AttributeGrid grid;
        private Hyperlink hyperlink;

        /// <summary>
        /// The menu text is the hyperlink's URI, and hyperlink must not be null.
        /// </summary>
        public HyperlinkMenuItem(AttributeGrid grid, Hyperlink hyperlink)
            : base(hyperlink.URI.ToString())
        {
            this.grid = grid;
            this.hyperlink = hyperlink;
        }

        /// <summary>
        /// Opens the hyperlink through the grid.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Opening is left to the grid, so this item only carries the link.
            grid.OpenHyperlink(hyperlink);
        }
    }
}
