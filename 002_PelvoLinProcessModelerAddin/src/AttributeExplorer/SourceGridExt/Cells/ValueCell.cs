using System;
using System.Windows.Forms;

using DevAge.ComponentModel.Validator;
using DevAge.Windows.Forms;

using SourceGrid;
using SourceGrid.Cells.Editors;
using SourceGrid.Cells.Controllers;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Simulation.Scenario;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Addin.RiskControl;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Editors;

using ComboBox = SourceGrid.Cells.Editors.ComboBox;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells
{
	public class ValueCell : AttributeCell
	{
        private CustomEvents valueEvents = new CustomEvents();

        public ValueCell(ValueAttributeRow valueAttributeRow) : base(valueAttributeRow)
        {
            Value = valueAttributeRow.AttributeNode.ANValue;

            MakeEditor(valueAttributeRow);

            valueEvents.ValueChanged += new EventHandler(ValueChanged);
            AddController(valueEvents);
        }

        public void StartEdit()
        {
            GetCellContext().StartEdit();
        }

        public void EndEdit()
        {
            GetCellContext().EndEdit(false);
        }


        public override void ReloadValue()
        {
            // EditorType repeats the branch order of MakeEditor, so an attribute whose type or
            // allowed values changed gets a fresh editor while an unchanged one keeps its current
            // editor.
            if (this.Editor.GetType() != EditorType(this.AttributeRow.AttributeNode))
            {
                //We need to create a new editor
                MakeEditor((ValueAttributeRow)AttributeRow);
            }

            // Assigning only on a difference avoids raising ValueChanged, and with it a write back
            // to the model, when the node still holds the shown value.
            if (this.Value != AttributeRow.AttributeNode.ANValue)
            {
                this.Value = AttributeRow.AttributeNode.ANValue;
            }
        }

        /// <summary>
        /// This method sets up the appropriate editor control for each attribute type.
        /// </summary>
        /// <param name="valueAttributeRow"></param>
        private void MakeEditor(ValueAttributeRow valueAttributeRow)
        {
            // Allowed values take precedence over every type check, so a date or number attribute
            // with a fixed list still gets a list editor.
            if (valueAttributeRow.AttributeNode.ANAllowedValues != null)
            {
                ComboBox cb = new ComboBox(valueAttributeRow.AttributeNode.ANType, valueAttributeRow.AttributeNode.ANAllowedValues, true);
                // DropDownList forbids free text, so only entries from the allowed values can be
                // chosen.
                cb.Control.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                // The drop-down handlers tell the grid an external popup is open, so it does not
                // treat the open list as focus leaving the grid.
                cb.Control.DropDown += new EventHandler(ComboDroppedDown);
                cb.Control.DropDownClosed += new EventHandler(ComboDroppeDownClosed);
                cb.Control.SelectedIndexChanged += new System.EventHandler(ComboSelectedIndexChanged);
                cb.Control.FormattingEnabled = true;    //Format the list values into their strings
                
                //The localized allowedvalues are set here into the DisplayStringList of the mapping class of the editor
                ValueMapping editorMapping = new ValueMapping();
                // DisplayStringList and ValueList pair by index: the localized text at position i
                // is shown for the allowed value at position i, so both lists need the same length
                // and order.
                editorMapping.DisplayStringList = valueAttributeRow.AttributeNode.ANLocalizedAllowedValues;
                editorMapping.ValueList = valueAttributeRow.AttributeNode.ANAllowedValues;
                editorMapping.BindValidator(cb);              
                
                this.Editor = cb;
                this.Editor.EditableMode |= EditableMode.SingleClick;
            }
            else if (valueAttributeRow.AttributeNode.ANType == typeof(PelvoLin.ProcessModeler.Core.Util.PMDateTime))
            {
                this.Editor = new DateTimeEditor(valueAttributeRow);
            }
            else if (valueAttributeRow.AttributeNode.ANType == typeof(PelvoLin.ProcessModeler.Core.Util.Hyperlink))
            {
                // Risk-control nodes get the single-link editor; every other hyperlink attribute
                // gets the editor tied to the visible drawing document.
                if (valueAttributeRow.AttributeNode is RiskControlAttributeNode)
                    this.Editor = new SingleHyperlinkEditor(valueAttributeRow);
                else this.Editor = new HyperlinkEditor(valueAttributeRow.Grid.VisibleVisioDocument, valueAttributeRow);
            }
            else if (valueAttributeRow.AttributeNode.ANType == typeof(PelvoLin.ProcessModeler.Core.Simulation.Scenario.PerformerAssignment))
            {
                this.Editor = new ResourcesEditor(valueAttributeRow.Grid.ScenarioHelper, valueAttributeRow);
            }
            else if (valueAttributeRow.AttributeNode.ANType == typeof(Number))
            {
                this.Editor = new NumberEditor(valueAttributeRow.Grid.VisibleVisioDocument, valueAttributeRow);
            }
            else if (valueAttributeRow.AttributeNode.ANType == typeof(StringDoc))
            {
                this.Editor = new DocumentationEditor(valueAttributeRow.Grid.VisibleVisioDocument, valueAttributeRow);
            }
            else
            {
                // The generic editor takes its range and null rule from the node, so the bounds
                // are checked by the editor and not here.
                this.Editor = Factory.Create(valueAttributeRow.AttributeNode.ANType);
                this.Editor.MinimumValue = valueAttributeRow.AttributeNode.ANMinimumValue;
                this.Editor.MaximumValue = valueAttributeRow.AttributeNode.ANMaximumValue;

                this.Editor.EditableMode |= EditableMode.SingleClick;

                this.Editor.AllowNull = valueAttributeRow.AttributeNode.ANAllowNull;

                //Use the DevAgeComboBox, which has the same functionality, except provides a "DroppedDown" event.
                if (valueAttributeRow.AttributeNode.ANType == typeof(bool) && (this.Editor is ComboBox))
                {
                    ((ComboBox)this.Editor).Control.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                    ((ComboBox)this.Editor).Control.DropDown += new EventHandler(ComboDroppedDown);
                    ((ComboBox)this.Editor).Control.DropDownClosed += new EventHandler(ComboDroppeDownClosed);
                    ((ComboBox)this.Editor).Control.SelectedIndexChanged += new System.EventHandler(ComboSelectedIndexChanged);
                }
            }
        }

        /// <summary>
        /// We need to see declare the same logic as in the MakeEditor method, but instead of creating
        /// a new instance of the control, just return the type of control.
        /// We need this to distinguish, in our ReloadValue method, if the control should remain as is,
        /// or if we have to clear it and create a new control editor of the desired type.
        /// This method is primarily here to define what SHOULD be the type of the editor.
        /// </summary>
        /// <param name="attributeNode"></param>
        /// <returns></returns>
        private static Type EditorType(AttributeNode attributeNode)
        {
            // Keep this branch order identical to MakeEditor, or ReloadValue will rebuild the
            // editor on every reload or never rebuild it.
            if (attributeNode.ANAllowedValues != null)
            {
                return typeof(ComboBox);

            }
            else if (attributeNode.ANType == typeof(PMDateTime))
            {
                return typeof(DateTimeEditor);
            }
            else if (attributeNode.ANType == typeof(Hyperlink))
            {
                if (attributeNode is RiskControlAttributeNode)
                    return typeof(SingleHyperlinkEditor);
                return typeof(HyperlinkEditor);
            }
            else if (attributeNode.ANType == typeof(PerformerAssignment))
            {
                return typeof(ResourcesEditor);
            }
            else if (attributeNode.ANType == typeof(Number))
            {
                return typeof(NumberEditor);
            }
            else if (attributeNode.ANType == typeof(StringDoc))
            {
                return typeof(DocumentationEditor);
            }
            else
            {
                // The factory creates a throwaway editor here just to read its type.
                return Factory.Create(attributeNode.ANType).GetType();
            }
        }

        /// <summary>
        /// Read-only nodes are never written. Equal values are skipped so no needless model update
        /// happens.
        /// </summary>
        protected void ValueChanged(object sender, EventArgs eventArgs)
        {
            //Only fire an event to change the value in the underlying object if it has indeed changed.

            if (this.AttributeRow.AttributeNode.ANReadOnly == false &&
                 this.AttributeRow.AttributeNode.ANValue != this.Value)
            {
                this.AttributeRow.AttributeNode.ANValue = this.Value;

                //Reload the parent only when the conditional field has been changed.
                if (this.AttributeRow.AttributeNode.ANIsConditional)
                    AttributeRow.ReloadParent();

            }
        }

        protected void ComboDroppedDown(object sender, EventArgs eventArgs)
        {
            AttributeRow.Grid.ExternalDialogOpened();
        }

        protected void ComboDroppeDownClosed(object sender, EventArgs eventArgs)
        {
            // Only the combo close is reported here; the meaning of the two flags lies with the
            // grid.
            AttributeRow.Grid.ExternalDialogClosed(false, true);
        }

        protected void ComboSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            if (sender is DevAgeComboBox)
            {
                // Index -1 or a null value means nothing was picked, and an equal value is no
                // change, so neither one asks for confirmation or applies an edit.
                if (((DevAgeComboBox)sender).SelectedIndex != -1 && ((DevAgeComboBox)sender).Value != null
                     && !((DevAgeComboBox)sender).Value.Equals(Value))
                {
                    bool cancelChange = false;

                    //Confirm switching the currency of a currency attribute
                    if(AttributeRow.AttributeNode is SystemDefinedAttribute)
                    {
                        SystemDefinedAttribute sysDefAttr = (SystemDefinedAttribute)AttributeRow.AttributeNode;
                        if (sysDefAttr.AttrType == SystemDefinedAttribute.AttributeType.Currency)
                           if( System.Windows.Forms.MessageBox.Show(Core.Util.CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.attributeexplorer.confirm.currency.change"),
                                                                 Core.Util.CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.attributeexplorer.confirm.currency.change.title"),
                                                                 MessageBoxButtons.OKCancel,
                                                                 MessageBoxIcon.Exclamation) == DialogResult.Cancel)
                            cancelChange = true;
                    }

                    // On Cancel the control is set back to the cell's stored value, so nothing
                    // reaches the model. On OK, ApplyEdit commits the pick, which raises
                    // ValueChanged and writes the model.
                    if (cancelChange) //Revert back to the old value
                        ((DevAgeComboBox)sender).Value = Value; //Should reset to "InEdit==false"
                    else
                        this.Editor.ApplyEdit();
                }
            }
        }
    }
}
