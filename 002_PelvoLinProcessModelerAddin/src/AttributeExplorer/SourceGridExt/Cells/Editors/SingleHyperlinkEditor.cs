/*
 * Lets the user edit a hyperlink attribute value in a dialog. Edit splits the stored value into a
 * name and a link to fill a LinkBrowserForm. It wraps the dialog in StartExternalEdit and
 * EndExternalEdit. On OK it joins the new name and link back into the value, marks the node
 * read-only and shows the display value in the cell.
 */
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Addin.RiskControl;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Editors
{
    public class SingleHyperlinkEditor : AttributeEditor
    {
        public SingleHyperlinkEditor(Rows.ValueAttributeRow valueAttributeRow) : base(valueAttributeRow)
        {
        }


        protected override void Edit(RiskControlAttributeNode riskControlAttributeNode)
        {
            LinkBrowserForm linkBrowserForm = new LinkBrowserForm(AttributeFormatHyperlink.GetNameFromValue(riskControlAttributeNode.RiskControlValueData.Val), AttributeFormatHyperlink.GetLinkFromValue(riskControlAttributeNode.RiskControlValueData.Val));
            bool couldEdit = false;

            this.StartExternalEdit();

            try
            {
                // Cancelling leaves the value and the node unchanged, and couldEdit stays false.
                if (linkBrowserForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    riskControlAttributeNode.RiskControlValueData.Val = AttributeFormatHyperlink.GetValueFromNameAndLink(linkBrowserForm.LinkName, linkBrowserForm.LinkFileReference);
                    riskControlAttributeNode.SetReadOnly(true);
                    this.SetExternalyEditedValue(riskControlAttributeNode.RiskControlValueData.DisplayVal);
                    couldEdit = true;
                }
            }
            finally
            {
                // This runs in finally so the external edit is closed even if the dialog or value
                // conversion throws.
                this.EndExternalEdit(couldEdit);
            }
        }
          
    }
}
