/*
 * Decides how each cell of the attribute grid is drawn. The constructor builds one view object per
 * cell role and styles it once. GetView then picks among these views by the runtime type of the
 * cell's row first and the cell's own type second. The same view instance is returned for every
 * matching cell, so changing a property on one view restyles all cells that use it. The grid
 * passed to the constructor is used only to derive bold and underlined fonts from its font at that
 * moment.
 */
using System;
using System.Drawing;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Views;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.VisualElements;
using DevAge.Drawing.VisualElements;
using DevAge.Drawing;
using System.Windows.Forms;
using Button = PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Views.Button;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
    public class GridViewModel
    {
        #region views

        /// <summary>Node section</summary>
        private Node sectionSectionView = new Node();
        /// <summary>Node header</summary>
        private Button sectionCaptionView = new Button();
        /// <summary>Dynamic Attribute Header</summary>
        private Node attributeSectionView = new Node();
        /// <summary>"Root" Attribute Header</summary>
        private Button attributeCaptionView = new Button();
        /// <summary>Attribute "Child" Header</summary>
        private Node childCaptionAttributeView = new Node();
        /// <summary>Value Cell</summary>
        private SourceGrid.Cells.Views.Cell attributeValueView = new SourceGrid.Cells.Views.Cell();
        /// <summary>Read Only Attribute Cell</summary>
        private SourceGrid.Cells.Views.Cell attributeValueReadOnlyView = new SourceGrid.Cells.Views.Cell();
        /// <summary>Attribute Hyperlink Header</summary>
        private Node linkCaptionView = new Node();
        /// <summary>UserView Section</summary>
        private Button userViewButtonView = new Button();

        private Color buttonBorderColor = Color.DarkGray;

        #endregion

        /// <summary>
        /// Default Colors
        /// </summary>
        public static Color SectionColor = Color.LightGray;
        /// <summary>
        /// SectionColor and CaptionColor are static and are read only while a GridViewModel is
        /// being constructed. Changing them affects view models created afterwards, not ones that
        /// already exist.
        /// </summary>
        public static Color CaptionColor = Color.FromArgb(240, 240, 240);

        /// <summary>
        /// Views are styled once here and never rebuilt, so any styling change has to happen in
        /// this constructor or on the returned views.
        /// </summary>
        public GridViewModel(SourceGrid.Grid grid)
        {
            this.sectionSectionView.BackColor = SectionColor;
            // Fill and 1-pixel border use the same section color, so the border does not stand out
            // from the fill.
            this.sectionSectionView.Border = new DevAge.Drawing.RectangleBorder(new BorderLine(SectionColor, 1));

            // Section captions get a gradient from the section gray to white at 45 degrees, with
            // bold text in the grid's font.
            this.sectionCaptionView.Background = new BackgroundLinearGradient(SectionColor, Color.White, 45);
            this.sectionCaptionView.ForeColor = Color.FromArgb(102, 102, 102);
            this.sectionCaptionView.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleLeft;
            this.sectionCaptionView.Font = new Font(grid.Font, System.Drawing.FontStyle.Bold);
            // The caption button's current border is cloned and only its left line is replaced
            // with a 1-pixel section-colored line. The other three edges stay as the Button view
            // had them, and the edited clone is assigned back.
            DevAge.Drawing.RectangleBorder sectionCaptionBorder = (DevAge.Drawing.RectangleBorder)((ICloneable)this.sectionCaptionView.Border).Clone();
            sectionCaptionBorder.Left = new BorderLine(SectionColor, 1);
            this.sectionCaptionView.Border = sectionCaptionBorder;

            this.attributeSectionView.BackColor = SectionColor;
            this.attributeSectionView.Border = new DevAge.Drawing.RectangleBorder(new BorderLine(SectionColor, 1));
            // Attribute section cells share the section gray background but draw their image area
            // on white.
            this.attributeSectionView.ImageBackColor = Color.White;
            this.attributeCaptionView.ImageAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
            this.attributeCaptionView.BackColor = CaptionColor;
            this.childCaptionAttributeView.BackColor = CaptionColor;

            // Read-only value cells differ from editable value cells only by their gray text.
            this.attributeValueReadOnlyView.ForeColor = Color.Gray;

            this.linkCaptionView.BackColor = CaptionColor;
            // Link captions look like hyperlinks: the grid font underlined, gray text, and a
            // NodeLinkElement as the node element.
            this.linkCaptionView.Font = new Font(grid.Font, System.Drawing.FontStyle.Underline);
            this.linkCaptionView.ForeColor = Color.FromArgb(102, 102, 102);
            this.linkCaptionView.ElementNode = new NodeLinkElement();

            this.userViewButtonView.Padding = new DevAge.Drawing.Padding(1);
            this.userViewButtonView.BackColor = CaptionColor;
        }

        /// <summary>
        /// Maps a cell to its view by row type, then cell type. For example, a CaptionCell in a
        /// ChildAttributeRow gets childCaptionAttributeView, while a SectionCell in that same row
        /// gets attributeSectionView.
        /// </summary>
        public SourceGrid.Cells.Views.IView GetView(AttributeCell attributeCell)
        {
            // Every row type except SectionRow draws its SectionCell with attributeSectionView.
            if (attributeCell.AttributeRow is SourceGridExt.Rows.SectionRow)
            {
                // In section rows, any cell that is not a SectionCell is drawn as the section
                // caption button.
                if (attributeCell is SectionCell)
                    return sectionSectionView;
                else
                    return sectionCaptionView;
            }
            else if (attributeCell.AttributeRow is SourceGridExt.Rows.UserViewRow)
            {
                if (attributeCell is SectionCell)
                    return attributeSectionView;
                else
                    return userViewButtonView;
            }
            else if (attributeCell.AttributeRow is SourceGridExt.Rows.RootAttributeRow)
            {
                // Root rows map only these four cell types; any other cell type falls through to
                // the default at the end.
                if (attributeCell is SectionCell)
                    return attributeSectionView;
                else if (attributeCell is CaptionCell)
                    return attributeCaptionView;
                else if (attributeCell is ValueCell)
                    return attributeValueView;
                else if (attributeCell is ValueCellReadOnly)
                    return attributeValueReadOnlyView;
            }
            else if (attributeCell.AttributeRow is SourceGridExt.Rows.ChildAttributeRow)
            {
                if (attributeCell is SectionCell)
                    return attributeSectionView;
                else if (attributeCell is CaptionCell)
                    return childCaptionAttributeView;
                else if (attributeCell is ValueCell)
                    return attributeValueView;
                else if (attributeCell is ValueCellReadOnly)
                    return attributeValueReadOnlyView;
            }
            else if (attributeCell.AttributeRow is SourceGridExt.Rows.HyperlinkRow)
            {
                // In hyperlink rows, every non-section cell uses the link caption view.
                if (attributeCell is SectionCell)
                    return attributeSectionView;
                else
                    return linkCaptionView;
            }

            // A row or cell that matches no branch gets a newly created default view on every
            // call, not a shared one.
            return new SourceGrid.Cells.Views.Cell();
        }

        /// <summary>
        /// Plain get/set over buttonBorderColor, which defaults to dark gray; setting it does not
        /// restyle views the constructor has already built.
        /// </summary>
        public Color ButtonBorderColor
        {
            get { return buttonBorderColor; }
            set { buttonBorderColor = value; }
        }
    }
}
