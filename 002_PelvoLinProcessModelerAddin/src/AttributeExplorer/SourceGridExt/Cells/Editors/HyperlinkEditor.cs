/*
 * Lets a user edit a hyperlink-typed attribute in a modal dialog. When the dialog is accepted, it
 * writes the chosen hyperlinks back to the attribute and hands the attribute's string form to the
 * grid as an externally edited value. The dialog is bracketed by start and end edit calls, so the
 * row learns whether anything changed.
 */
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Validation;
using SourceGrid.Cells.Editors;
using SourceGrid.Cells.Controllers;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Editors
{
	public class HyperlinkEditor : AttributeEditor
	{
		private VisibleVisioDocument visibleVisioDocument;

		public HyperlinkEditor(VisibleVisioDocument visibleVisioDocument, ValueAttributeRow valueAttributeRow): base(valueAttributeRow) 
		{
			this.visibleVisioDocument = visibleVisioDocument;
		}

		protected override void Edit(SystemDefinedAttribute systemDefinedAttribute)
		{
			// Nothing happens without a document, or for any attribute type other than hyperlink.
			if (visibleVisioDocument != null && systemDefinedAttribute.AttrType == SystemDefinedAttribute.AttributeType.HYPERLINK)
			{
				EditTextForm editTextForm = new EditTextForm(visibleVisioDocument);
				editTextForm.SetData(systemDefinedAttribute.AttributeHolder, systemDefinedAttribute.LocalizedName, 
					null, null, systemDefinedAttribute.GetHyperlinksCollection(), true, false, 
					systemDefinedAttribute.ValType );

				bool valueWasEdited = false;

				this.StartExternalEdit();

				try
				{
					if (editTextForm.ShowDialog() == DialogResult.OK)
					{
						systemDefinedAttribute.SetHyperlinks(editTextForm.HyperLinks);
						SetExternalyEditedValue(systemDefinedAttribute.ToString());
						valueWasEdited = true;
					}
				}
				finally
				{
					// This runs even if the dialog or the write-back throws, and it reports false
					// unless the new value was stored.
					this.EndExternalEdit(valueWasEdited);
				}
				editTextForm.Dispose();
			}
		}
	}
}
