/*
 * Base row for attributes that carry a value. It creates a read-only or editable value cell based
 * on the node's ANReadOnly flag, keeps that cell in valueCell, and routes reload, edit start and
 * edit end requests to it. Child rows sit one level below this row's node: a HyperlinkRow for a
 * Hyperlink node, a ChildAttributeRow for anything else. Edit operations act only on an editable
 * ValueCell, so on read-only rows they do nothing and Editor is null.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;
using System.ComponentModel;
using SourceGrid;
using SourceGrid.Cells.Virtual;
using SourceGrid.Cells.Editors;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows
{
    public abstract class ValueAttributeRow : AttributeRow
    {
        #region fields

        /// <summary>
        /// Reference to ValueCell
        /// </summary>
        private AttributeCell valueCell;

        #endregion

        #region constructors

        /// <summary>
        /// The grid is taken from parentRow, so parentRow must not be null.
        /// </summary>
        protected ValueAttributeRow(int position, AttributeNode attributeNode, IAttributeSection attributeSection, int level, AttributeRow parentRow)
            : base(parentRow.Grid, position, attributeNode, attributeSection, level, parentRow) { }

        #endregion

        protected override SourceGrid.Cells.Cell CreateValueCell()
        {
            // The chosen cell is kept in valueCell because every later reload and edit call works
            // on it.
            if(AttributeNode.ANReadOnly)
                valueCell = new ValueCellReadOnly(this);
            else
                valueCell = new ValueCell(this);
            return valueCell;
        }

        protected override AttributeRow CreateChildRow(int position, AttributeNode childAttributeNode)
        {
            // Example: a row whose node is at level 2 creates children at level 3.
            if (childAttributeNode is Hyperlink)
                return new HyperlinkRow(position, (Hyperlink)childAttributeNode, NodeCell.NodeModel.Level + 1, this);
            else
                return new ChildAttributeRow(position, childAttributeNode, NodeCell.NodeModel.Level + 1, this);
        }

        #region methods

        public override void ReloadValue()
        {
            ReloadValue(false);
        }

        public override void StartValueEdit(char keyChar)
        {
            if (valueCell is ValueCell)
            {
                // Starts editing only when no edit is running and the editor accepts any key, then
                // forwards the typed character so that the first keystroke becomes input.
                if (!valueCell.GetCellContext().IsEditing() && valueCell.Editor != null &&
                   (valueCell.Editor.EditableMode & EditableMode.AnyKey) == EditableMode.AnyKey)
                {
                    ((ValueCell)valueCell).StartEdit();
                    valueCell.Editor.SendCharToEditor(keyChar);
                }
            }
        }

        public void RefreshParentValue()
        {
            // Only a parent that is itself a value row is reloaded; section or other parents are
            // left alone.
            if (ParentRow is ValueAttributeRow)
            {
                ParentRow.ReloadValue();
            }
        }

        public void ReloadValue(bool recursive)
        {
            // Does nothing until the value cell has been created. Recursion goes only into
            // ValueAttributeRow children, so the subtree below any other kind of child is not
            // reloaded.
            if (valueCell != null)
            {
                if (valueCell != null)
                    valueCell.ReloadValue();

                if (recursive)
                {
                    foreach (AttributeRow op in ChildRows)
                    {
                        if (op is ValueAttributeRow)
                            ((ValueAttributeRow)op).ReloadValue(recursive);
                    }
                }
            }
        }

        public void StartEdit()
        {
            if (valueCell is ValueCell)
            {
                // Calling StartEdit while an edit is already running does nothing.
                if (!valueCell.GetCellContext().IsEditing())
                {
                    ((ValueCell)valueCell).StartEdit();
                }
            }
        }

        public void EndEdit()
        {
            if (valueCell is ValueCell)
            {
                // Calling EndEdit when no edit is running does nothing.
                if (valueCell.GetCellContext().IsEditing())
                {
                    ((ValueCell)valueCell).EndEdit();
                }
            }
        }

        public override EditorBase Editor
        {
            get
            {
                if (valueCell is ValueCell)
                    return valueCell.Editor;
                else
                    return null;
            }
        }
        #endregion
    }
}
