using SourceGrid;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells
{
    /// <summary>
    /// Node cell for headlines
    /// </summary>
    public class SectionCell : PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.NodeCell
    {
        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="attributeRow"></param>
        public SectionCell(PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows.AttributeRow attributeRow)
            : base(attributeRow)
        {

        }

        #endregion
    }
}
