using System;

using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells {

    /// <summary>
    /// Value cell.
    /// </summary>
    public class ValueCellReadOnly : AttributeCell {
        
        #region Constructors

        /// <summary>
        /// Create cell including formatting.
        /// </summary>
        /// <param name="valueAttributeRow">Attribute model.</param>
        public ValueCellReadOnly(ValueAttributeRow valueAttributeRow) : base(valueAttributeRow) {
            // Set formatted value.
            Value = valueAttributeRow.AttributeNode.ANValue;
        }
        #endregion

        #region Event handling

        /// <summary>
        /// Reload value in case of model change.
        /// </summary>
        override public void ReloadValue() {
            // This is a reference comparison on object, so equal boxed values still trigger a
            // reassignment.
            if (Value != AttributeRow.AttributeNode.ANValue) {
                Value = AttributeRow.AttributeNode.ANValue;
            }
        }

        #endregion

    }
}
