/*
 * Date and time editor that opens DateTimeForm from the cell's button. It handles BPMN attributes
 * whose type reference is "Date" and user-defined attributes of type "DateTime"; other attributes
 * get no dialog. Each dialog runs between StartExternalEdit and EndExternalEdit(false), and only
 * an OK result passes the chosen value on.
 */
using System;
using SourceGrid.Cells.Editors;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Editors
{
    public class DateTimeEditor : AttributeEditor
    {
        public DateTimeEditor(ValueAttributeRow valueAttributeRow) : base(valueAttributeRow) { }

        private static DateTimeForm CreateForm()
        {
            DateTimeForm form = new DateTimeForm();
            form.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            // The form's top edge is placed at the cursor's Y position and its right edge at the
            // cursor's X position. Example: cursor (800, 300) with a form 250 wide gives Left 550
            // and Top 300.
            System.Drawing.Point mousePos = System.Windows.Forms.Control.MousePosition;
            form.Top = mousePos.Y;
            form.Left = mousePos.X - form.Width;
            return form;
        }

        protected override void Edit(BPMNAttribute bpmnAttribute)
        {
            if (bpmnAttribute.TypeRefName == "Date")
            {
                DateTimeForm form = CreateForm();
                form.SetDateAndOrTime(bpmnAttribute.GetDateAttributeValueAsString());
                StartExternalEdit();
                try
                {
                    // The finally block ends the external edit even if the dialog throws; false
                    // means the node is not reloaded.
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        SetExternalyEditedValue(form.GetDateAndOrTime());
                    }
                }
                finally
                {
                    EndExternalEdit(false);
                }
            }
        }

        protected override void Edit(UserDefinedAttribute userDefinedAttribute)
        {
            if (userDefinedAttribute.Type == "DateTime")
            {
                DateTimeForm form = CreateForm();
                // The attribute's text is passed with its format string, which is empty when there
                // is no format or its type is None. An attribute with empty text opens the form
                // with an empty string.
                if (userDefinedAttribute.ToString() != string.Empty)
                {
                    form.SetDateAndOrTime(
                        userDefinedAttribute.ToString(),
                        userDefinedAttribute.Format == null || userDefinedAttribute.Format.Type == PelvoLin.ProcessModeler.Core.ObjectModel.AttributeFormat.FormatType.None ?
                                               "" : userDefinedAttribute.Format.ToString());
                }
                else
                {
                    form.SetDateAndOrTime("");
                }
                StartExternalEdit();
                try
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        // On OK, the chosen format is applied to the attribute before the value is
                        // handed over.
                        userDefinedAttribute.ChangeFormat(form.GetFormat());
                        SetExternalyEditedValue(form.GetDateAndOrTime());
                    }
                }
                finally
                {
                    EndExternalEdit(false);
                }
            }
        }
    }
}
