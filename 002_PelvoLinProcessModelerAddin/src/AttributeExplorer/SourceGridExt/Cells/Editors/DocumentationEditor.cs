/*
 * Shows documentation attribute values in a grid cell and edits them in an external text dialog.
 * The constructor sets the read-only text box state from the row's starting value. The two Edit
 * overloads open an EditTextForm for a standard attribute or a user-defined one, and write the
 * dialog's result back through SetExternalyEditedValue between StartExternalEdit and
 * EndExternalEdit. ValueToDisplayString and IsReadOnlyTextBox use the same two tests: a referenced
 * RTF string or a related-document string gets a localized label in place of its raw text and
 * cannot be typed over.
 */
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Editors
{
    public class DocumentationEditor : AttributeEditor
    {

        /// <summary>
        /// Can be null; then both Edit overloads do nothing and the referenced RTF test is skipped.
        /// </summary>
        private VisibleVisioDocument visibleVisioDocument;


        public DocumentationEditor(VisibleVisioDocument visibleVisioDocument, ValueAttributeRow valueAttributeRow)
            : base(valueAttributeRow)
        {
            this.visibleVisioDocument = visibleVisioDocument;

            // Applies the read-only rule to the value the row holds before any edit.
            UpdateReadOnlyTextBox(valueAttributeRow.AttributeNode.ANValue);
        }



        protected override void Edit(BPMNAttribute bpmnAttribute)
        {
            if (visibleVisioDocument != null)
            {
                EditTextForm editTextForm = new EditTextForm(visibleVisioDocument);

                // In read-only mode the box shows a label, not the value, so the stored attribute
                // value is used instead; otherwise the typed text is used, or empty when the
                // control holds null.
                string inputText = ReadOnlyTextBox ?
                    bpmnAttribute.GetValueOrDefaultValue().ToString() : Control.Value == null ? string.Empty : Control.Value.ToString();

                editTextForm.SetData(bpmnAttribute.OwnerBPMNObject,
                    bpmnAttribute.LocalizedName, inputText, null, null, false,
                    true, bpmnAttribute.TypeRefName);

                StartExternalEdit();
                try
                {

                    if (editTextForm.ShowDialog() == DialogResult.OK)
                    {
                        SetExternalyEditedValue(editTextForm.AttributeText);
                    }
                    else
                    {
                        // On cancel the starting text is written back, so the cell keeps its
                        // earlier value.
                        SetExternalyEditedValue(inputText);
                    }
                }
                finally
                {
                    // Runs in finally so the external edit ends even if the dialog throws; false
                    // keeps the editor open.
                    EndExternalEdit(false);
                }
                editTextForm.Dispose();

            }
        }

        protected override void Edit(UserDefinedAttribute userDefinedAttribute)
        {
             if (visibleVisioDocument != null)
            {
                EditTextForm editTextForm = new EditTextForm(visibleVisioDocument);
                string inputText = ReadOnlyTextBox ?
                                          userDefinedAttribute.Value.ToString() :
                                          Control.Value == null ? string.Empty : Control.Value.ToString();

                editTextForm.SetData(userDefinedAttribute.AttributeHolder, userDefinedAttribute);

                bool doCloseEditor = false;
                StartExternalEdit();
                try
                {

                    // Only OK also copies the description and hyperlinks and asks EndExternalEdit
                    // to close the editor.
                    if (editTextForm.ShowDialog() == DialogResult.OK)
                    {
                        SetExternalyEditedValue(editTextForm.AttributeText);
                        userDefinedAttribute.Description = editTextForm.AttributeDescription;
                        userDefinedAttribute.SetHyperlinks(editTextForm.HyperLinks);
                                                
                        doCloseEditor = true;
                      
                    }
                    else
                    {
                        SetExternalyEditedValue(inputText);
                    }
                }
                finally
                {
                    EndExternalEdit(doCloseEditor);
                }
                editTextForm.Dispose();
            }
        }

        public override string ValueToDisplayString(object p_Value)
        {
            if (p_Value is string)
            {
                // The RTF test needs the document; the related-document test does not, so it still
                // applies when the document is null.
                if (visibleVisioDocument != null && visibleVisioDocument.ReferencedRTFHelper.IsReferencedRTF((string)p_Value))
                {
                    return CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.rtfdocument");
                }
                else if (BPMNObject.IsRelatedDocument((string)p_Value))
                {
                    return CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.relateddocument");
                }
            }
            return base.ValueToDisplayString(p_Value);
        }

        protected override bool IsReadOnlyTextBox(object value)
        {
            bool isReadOnlyTextBox = false;
            // Non-string values, null included, are never read-only; these checks must match
            // ValueToDisplayString.
            if (value is string)
            {
                if (visibleVisioDocument != null && visibleVisioDocument.ReferencedRTFHelper.IsReferencedRTF((string)value))
                {
                    isReadOnlyTextBox = true;
                }
                else if (BPMNObject.IsRelatedDocument((string)value))
                {
                    isReadOnlyTextBox = true;
                }
            }
            return isReadOnlyTextBox;
        }
    }
}
