/*
 * Base editor for an attribute value cell, built as a text box with a button. The button opens a
 * dialog chosen by the runtime type of the row's attribute node, and subclasses supply the dialogs
 * by overriding the Edit overloads. A dialog edit runs StartExternalEdit, then
 * SetExternalyEditedValue on success, then EndExternalEdit, and the grid is told when the dialog
 * opens and closes. The readOnlyTextBox flag starts as true. It decides whether the text box
 * accepts typing, which inputs start editing, how values are displayed and where GetEditedValue
 * takes its result from.
 */
using System;
using SourceGrid;
using SourceGrid.Cells.Editors;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Addin.RiskControl;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Editors
{
    public abstract class AttributeEditor : TextBoxButton
    {
        #region fields

        /// <summary>
        /// Reference to parent attributeRow
        /// </summary>
        private ValueAttributeRow valueAttributeRow;

        /// <summary>
        /// Holds the value set by an external dialog. Must be checked in GetEditedValue first
        /// </summary>
        public object externalyEditedValue;

        #endregion

        #region constructors

        /// <summary>
        /// Edits values as strings unless a subclass passes another type.
        /// </summary>
        public AttributeEditor(ValueAttributeRow valueAttributeRow)
            : this(typeof(string), valueAttributeRow) { }

        public AttributeEditor(Type p_Type, ValueAttributeRow valueAttributeRow)
            : base(p_Type)
        {
            this.valueAttributeRow = valueAttributeRow;

            // The edit mode is set from the default read-only flag before the dialog and mouse
            // handlers are attached.
            UpdateEditMode();
            Control.DialogOpen += new EventHandler(Control_DialogOpen);
            Control.TextBox.MouseMove += new MouseEventHandler(Control_MouseMove);
        }

        #endregion

        protected void UpdateEditMode()
        {
            // Clicks always start editing; AnyKey is added only when the text box is writable, so
            // typing does nothing on a read-only editor. Example: if IsReadOnlyTextBox returns
            // false, the mode becomes SingleClick | DoubleClick | AnyKey.
            this.EditableMode = EditableMode.DoubleClick | EditableMode.SingleClick;

            if (!readOnlyTextBox)
            {
                this.EditableMode = this.EditableMode | EditableMode.DoubleClick | EditableMode.AnyKey;
            }
        }

        #region properties

        protected ValueAttributeRow ValueAttributeRow
        {
            get { return valueAttributeRow; }
        }

        private bool readOnlyTextBox = true;
        public bool ReadOnlyTextBox
        {
            get { return readOnlyTextBox; }
        }
        #endregion

        #region methods

        /// <summary>
        /// Starts editing on the owning row first, then simulates a click on the editor's button.
        /// </summary>
        public void StartEdit()
        {
            valueAttributeRow.StartEdit();
            Control.Button.PerformClick();

        }

        /// <summary>
        /// Preserves Value before calling external edit (GetEditedValue returns the correct value again)
        /// </summary>
        protected virtual void StartExternalEdit()
        {
            // Saves the current value so that GetEditedValue returns it, not the node's value,
            // when the dialog is cancelled and nothing else is stored.
            externalyEditedValue = Control.Value;
            valueAttributeRow.Grid.ExternalDialogOpened();
        }

        /// <summary>
        /// Cleans up after external edit
        /// </summary>
        protected virtual void EndExternalEdit(bool reloadNode)
        {
            // The grid is told the dialog closed before the row's edit ends; the node is reloaded
            // afterwards only when requested.
            valueAttributeRow.Grid.ExternalDialogClosed();
            valueAttributeRow.EndEdit();
            if (reloadNode)
            {
                valueAttributeRow.Reload();
            }
        }

        /// <summary>
        /// Chooses the Edit overload by the node's runtime type, and the first check that matches
        /// wins. Nodes of any other type open no dialog.
        /// </summary>
        private void Control_DialogOpen(object sender, EventArgs e)
        {
            //open the specialized dialogs
            if (valueAttributeRow.AttributeNode is BPMNAttribute)
                Edit((BPMNAttribute)valueAttributeRow.AttributeNode);
            else if (valueAttributeRow.AttributeNode is SystemDefinedAttribute)
                Edit((SystemDefinedAttribute)valueAttributeRow.AttributeNode);
            else if (valueAttributeRow.AttributeNode is UserDefinedAttribute)
                Edit((UserDefinedAttribute)valueAttributeRow.AttributeNode);
            else if (valueAttributeRow.AttributeNode is RiskControlAttributeNode)
                Edit((RiskControlAttributeNode)valueAttributeRow.AttributeNode);
        }

        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            // Mouse movement over the text box is passed on so the grid can run its close
            // mechanism.
            valueAttributeRow.Grid.ActivateCloseMechanismOnMouseMove();
        }

        /// <summary>
        /// Each Edit overload does nothing by default; subclasses override only the attribute kinds
        /// they handle.
        /// </summary>
        protected virtual void Edit(BPMNAttribute bpmnAttribute)
        {

        }

        protected virtual void Edit(SystemDefinedAttribute systemDefinedAttribute)
        {

        }

        protected virtual void Edit(UserDefinedAttribute userDefinedAttribute)
        {

        }

        protected virtual void Edit(RiskControlAttributeNode riskControlAttributeNode)
        {

        }

        protected override void OnStartingEdit(SourceGrid.CellContext cellContext, Control editorControl)
        {
            base.OnStartingEdit(cellContext, editorControl);

            DevAge.Windows.Forms.DevAgeTextBoxButton editor = (DevAge.Windows.Forms.DevAgeTextBoxButton)editorControl;

            // A read-only editor disables its text box, which leaves only the button usable.
            editor.TextBox.Enabled = !readOnlyTextBox;

            if (!readOnlyTextBox)
            {
                // A writable text box starts with the caret at position 0 and no selection.
                editor.TextBox.SelectionStart = 0;
                editor.TextBox.SelectionLength = 0;
            }
        }

        public override void SetEditValue(object editValue)
        {
            // Read-only editors show the value as a display string, while writable ones hold the
            // raw value with all of its text selected.
            if (readOnlyTextBox)
            {
                //convert value to string -> readonly textbox
                base.Control.Value = ValueToDisplayString(editValue);
            }
            else
            {
                //"convert" value to object -> normal textbox
                base.Control.Value = editValue;
                base.Control.TextBox.SelectAll();
            }
        }

        public override object GetEditedValue()
        {
            object result;
            // Three sources are tried in order: a value left by a dialog, then the node's ANValue
            // for read-only editors, then the text box. The field is cleared on every call.
            // Example: after a dialog returns v, the first call gives v and the next call on a
            // read-only editor gives ANValue.
            if (readOnlyTextBox && externalyEditedValue != null)
            {
                //something happened meanwhile
                result = externalyEditedValue;
            }
            else if (readOnlyTextBox)
            {
                result = valueAttributeRow.AttributeNode.ANValue;
            }
            else
            {
                result = Control.Value;
            }
            externalyEditedValue = null;
            return result;
        }

        protected void UpdateReadOnlyTextBox(object value)
        {
            // Recomputes the read-only flag for the new value and refreshes the edit mode to
            // match.
            readOnlyTextBox = IsReadOnlyTextBox(value);
            UpdateEditMode();
        }

        protected virtual bool IsReadOnlyTextBox(object value)
        {
            // Base rule: every value is shown read-only; subclasses may allow typing for some
            // values.
            return true;
        }

        protected void SetExternalyEditedValue(object value)
        {
            // The flag is updated first, because it decides whether the value is held for
            // GetEditedValue or written straight into the text box.
            UpdateReadOnlyTextBox(value);
            if (readOnlyTextBox)
            {
                externalyEditedValue = value;
            }
            else
            {
                Control.Value = value;
            }
        }
        #endregion
    }
}
