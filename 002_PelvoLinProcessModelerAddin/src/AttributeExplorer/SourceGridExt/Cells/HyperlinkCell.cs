/*
 * Grid cell for a hyperlink row that acts as a clickable link. The constructor adds a hand cursor,
 * a tooltip controller and a button controller whose Executed event calls LinkClick. LinkClick
 * asks the row's grid to open the hyperlink.
 */
using System;

using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Views;

using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Editors;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Models;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.VisualElements;



namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells
{
    public class HyperlinkCell : CaptionCell
    {

        public HyperlinkCell(HyperlinkRow hyperlinkRow)
            : base(hyperlinkRow)
        {
            AddController(SourceGrid.Cells.Controllers.MouseCursor.Hand);
            AddController(new SourceGrid.Cells.Controllers.ToolTipText());
            SourceGrid.Cells.Controllers.Button link = new SourceGrid.Cells.Controllers.Button();
            link.Executed += LinkClick;
            Controller.AddController(link);
            // Spans every column but the first; with three columns it spans two.
            this.ColumnSpan = AttributeRow.ColumnCount - 1;
        }

        protected void LinkClick(object sender, EventArgs eventArgs)
        {
            // Nodes of other types are ignored, so the click does nothing.
            if (AttributeRow.AttributeNode is Hyperlink)
            {
                AttributeRow.Grid.OpenHyperlink((Hyperlink)AttributeRow.AttributeNode);
            }
        }

    }
}
