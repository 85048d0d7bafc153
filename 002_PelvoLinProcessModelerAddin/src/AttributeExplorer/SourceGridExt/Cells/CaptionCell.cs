namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells
{
    using System;
    using System.Windows.Forms;
    using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Controllers;
    using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows;
    using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.VisualElements;
    using PelvoLin.ProcessModeler.Core.Util;
    using SourceGrid.Cells.Controllers;
    using SourceGrid.Cells.Editors;

    /// <summary>
    /// Cell for caption with node controller, controlled rename, lazy edit support and
    /// double click toggle node
    /// </summary>
    public class CaptionCell : NodeCell
    {
        #region Ctor

        /// <summary>
        /// Create an instance of CaptionCell
        /// </summary>
        /// <param name="attributeRow">Owner attribute row</param>
        public CaptionCell(AttributeRow attributeRow) : base(attributeRow)
        {
            this.LoadCaption();

            // The editor and the rename hooks are added only for renamable attributes. For any
            // other row Editor stays null, and EditCaption then does nothing.
            if (attributeRow.AttributeNode.ANCanRename)
            {
                this.Editor = Factory.Create(typeof(string));
                CustomEvents cec = new CustomEvents();
                cec.ValueChanged += this.CaptionChanged;
                cec.KeyPress += this.StartValueEdit;
                // With Focus mode the editor does not open on a single click, so the lazy edit
                // timer decides when editing starts.
                this.Editor.EditableMode = SourceGrid.EditableMode.Focus;
                this.AddController(cec);
            }

            // Create add node with parent controller and model
            this.NodeModel.Visible = this.AttributeRow.AttributeNode.ANCanAddNodes;
            // The add button stays in the model even when hidden; ReloadNode updates its
            // visibility when the attribute changes.
            this.NodeModel.Image = Icons.Add;
            this.NodeModel.Dock = ButtonDock.Right;
            this.NodeModel.Size = new System.Drawing.Size(15, 15);
            this.NodeModel.Border = attributeRow.Grid.ViewModel.ButtonBorderColor;
            this.NodeController.ButtonClick += this.AddChild;

            // A double-click on the caption toggles the row only when the node glyph is not on the
            // caption. Otherwise the node controller already toggles on double-click, and the row
            // would toggle twice.
            if (!attributeRow.IsNodeOnCaption)
            {
                this.NodeController.CellDoubleClick += this.ToggleNode;
            }
        }

        #endregion

        #region Core Methods

        /// <summary>
        /// Load caption
        /// </summary>
        private void LoadCaption()
        {
            this.Value = this.AttributeRow.DisplayName;
        }

        /// <summary>
        /// Called then need reload node when attribute value is changed
        /// </summary>
        public void ReloadNode()
        {
            this.LoadCaption();

            // Check if can adding child nodes
            this.NodeModel.Visible = this.AttributeRow.AttributeNode.ANCanAddNodes;
        }

        /// <summary>
        /// Call from external lazy edit controll for start edit cell
        /// </summary>
        public void EditCaption()
        {
            // Is editable?
            if (this.Editor != null && !this.Editor.IsEditing)
            {
                // The IsEditing check keeps a lazy edit that fires again from restarting an edit
                // that is already open.
                this.GetCellContext().StartEdit();
            }
        }

        #endregion

        #region Editing Value

        /// <summary>
        /// Call for controll changed editor value and rename attribute
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        protected void CaptionChanged(object sender, EventArgs eventArgs)
        {
            // Check can rename
            if (this.AttributeRow.AttributeNode.ANCanRename && this.Value is string &&
                (string)this.Value != this.AttributeRow.DisplayName)
            {
                // Call rename and check duplicate name
                if (!this.AttributeRow.AttributeNode.ANRename((string)this.Value))
                {
                    // The grid is told that a modal dialog is open, and told again when it closes,
                    // so that it can handle the focus loss the message box causes. The two calls
                    // must stay paired.
                    this.AttributeRow.Grid.ExternalDialogOpened();
                    MessageBox.Show(CoreResourceHelper.Instance.GetStringValue(
                        "pm.attribute.exception.name.exist"), CoreResourceHelper.Instance.GetStringValue(
                        "pm.attribute.exception.name.exist.title"), MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);
                    this.AttributeRow.Grid.ExternalDialogClosed();

                    // Restore old caption, duplicated name
                    this.LoadCaption();
                }
            }
        }

        #endregion

        #region Node Controller

        /// <summary>
        /// Call for pressed button for add child, open context menu for selecting precast/userdefined
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void AddChild(object sender, EventArgs eventArgs)
        {
            // Calss for make context menu for user selection
            AttributeContextMenu.Make(this.AttributeRow).AddChildNode();
        }

        /// <summary>
        /// Toggle node (expand/collapse) on double clicked cell
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void ToggleNode(object sender, EventArgs eventArgs)
        {
            this.AttributeRow.Toggle();
        }

        #endregion

        #region Lazy Edit

        /// <summary>
        /// Called then entered key fro start value editor, called from node of parent row when
        /// is row in lazy edit (https://msdn.microsoft.com/en-us/library/hh920409.aspx)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void StartValueEdit(object sender, KeyPressEventArgs eventArgs)
        {
            // A typed key starts the value edit of the row and passes the key on as its first
            // character.
            this.AttributeRow.StartValueEdit(eventArgs.KeyChar);
        }

        /// <summary>
        /// Called then need start lazy edit
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void LazyEdit(object sender, EventArgs eventArgs)
        {
            this.EditCaption();
        }

        #endregion
    }
}
