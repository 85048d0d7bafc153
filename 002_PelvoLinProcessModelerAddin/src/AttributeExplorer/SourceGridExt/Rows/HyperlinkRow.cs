/*
 * A grid row for a Hyperlink attribute node that always shows the node in its caption cell and
 * never creates child rows. The caption is a HyperlinkCell whose tooltip shows the link's URI. The
 * tooltip is set in the constructor and again on every ReloadValue before the base reload runs.
 */
using SourceGrid.Cells;

using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows
{
    public class HyperlinkRow : AttributeRow
    {
        private Hyperlink hyperlink;

        /// <summary>
        /// The grid, attribute section and parent come from parentRow, so parentRow must not be
        /// null.
        /// </summary>
        public HyperlinkRow(int position, Hyperlink hyperlink, int level, AttributeRow parentRow) 
            : base(parentRow.Grid, position, hyperlink, parentRow.AttributeSection, level, parentRow)
        {
            this.hyperlink = hyperlink;
            // The type check skips the tooltip if the caption cell is some other kind of cell.
            if (CaptionCell is HyperlinkCell)
                CaptionCell.ToolTipText = hyperlink.URI;
        }

        //
        //  Factory methods
        //

        protected override Cell CreateCaptionCell()
        {            
            return new HyperlinkCell(this);
        }

        protected override AttributeRow CreateChildRow(int position, AttributeNode childAttributeNode)
        {            
            // Hyperlinks have no children, so null is returned for every child node.
            return null;
        }

        public override void ReloadValue()
        {
            if (CaptionCell is HyperlinkCell)
                CaptionCell.ToolTipText = hyperlink.URI;

            base.ReloadValue();
        }

        //  Hyperlink need to always occupy the caption cell.
        public override bool IsNodeOnCaption
        {
            get { return true; }
        }

        public Hyperlink Hyperlink
        {
            get { return hyperlink; }
        }
    }
}
