/*
 * Edits numeric-style attribute cells through an EditTextForm and copies the confirmed result back
 * into the attribute and the cell. System-defined attributes are handled only for Integer, Date,
 * Time or Float types; user-defined attributes of any type are handled. Both paths need a non-null
 * document, otherwise the call does nothing. StartExternalEdit and EndExternalEdit bracket the
 * dialog. The system-defined path always ends with false, while the user-defined path passes true
 * only when the OK branch completed.
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Editors
{
	public class NumberEditor : AttributeEditor
	{
		private VisibleVisioDocument visibleVisioDocument;

		public NumberEditor(VisibleVisioDocument visibleVisioDocument, ValueAttributeRow valueAttributeRow) : base(valueAttributeRow)
		{
			this.visibleVisioDocument = visibleVisioDocument;
		}

		protected override void Edit(SystemDefinedAttribute systemDefinedAttribute)
		{
			// For example, a Hyperlink-type attribute fails this test and no dialog is shown.
			if (visibleVisioDocument != null && ((systemDefinedAttribute.AttrType == SystemDefinedAttribute.AttributeType.Integer || (systemDefinedAttribute.AttrType == SystemDefinedAttribute.AttributeType.Date || systemDefinedAttribute.AttrType == SystemDefinedAttribute.AttributeType.Time) || systemDefinedAttribute.AttrType == SystemDefinedAttribute.AttributeType.Float)))
			{
				EditTextForm editTextForm = new EditTextForm(visibleVisioDocument);
				editTextForm.SetData(systemDefinedAttribute.AttributeHolder, systemDefinedAttribute);
				this.StartExternalEdit();
				try
				{
					if (editTextForm.ShowDialog() == DialogResult.OK)
					{
						// OK with a null SDA writes nothing back.
						if (editTextForm.SDA != null)
						{
							// The format is replaced only when the form supplies one; otherwise
							// the existing format stays.
							if (editTextForm.SDA.Format != null)
							{
								systemDefinedAttribute.Format = editTextForm.SDA.Format.Clone();
							}
							systemDefinedAttribute.Value = editTextForm.SDA.Value;
							// Date and Time values also refresh the parent row's value.
							if (systemDefinedAttribute.AttrType == SystemDefinedAttribute.AttributeType.Date || systemDefinedAttribute.AttrType == SystemDefinedAttribute.AttributeType.Time)
							{
								ValueAttributeRow.RefreshParentValue();
							}
							base.SetExternalyEditedValue(editTextForm.SDA.ToString());
						}
					}
				}
				finally
				{
					this.EndExternalEdit(false);
				}
				editTextForm.Dispose();
			}
		}

		protected override void Edit(UserDefinedAttribute userDefinedAttribute)
		{
			if (this.visibleVisioDocument != null)
			{
				EditTextForm editTextForm = new EditTextForm(this.visibleVisioDocument);
				editTextForm.SetData(userDefinedAttribute.AttributeHolder, userDefinedAttribute);
                // Stays false on Cancel or if any step throws, so EndExternalEdit receives true
                // only after the OK branch finishes.
                bool success = false;

				this.StartExternalEdit();
				try
				{
					if (editTextForm.ShowDialog() == DialogResult.OK)
					{
						if (editTextForm.UDA != null)
						{
							// The type is changed before the value, so a Float or Integer value is
							// set under the new type. Any other type keeps its type and takes the
							// raw AttributeText.
							if (editTextForm.UDA.Type == "Float" || editTextForm.UDA.Type == "Integer")
							{
								userDefinedAttribute.ChangeType(editTextForm.UDA.Type);
								userDefinedAttribute.ChangeValue(editTextForm.UDA.Value);
								if (editTextForm.UDA.Format != null)
								{
									userDefinedAttribute.Format = editTextForm.UDA.Format.Clone();
								}
							}
							else
							{
								userDefinedAttribute.ChangeValue(editTextForm.AttributeText);
							}
						}
						// Description and hyperlinks are applied on OK even when UDA is null;
						// the cell text is only set from UDA when it is present.
						userDefinedAttribute.Description = editTextForm.AttributeDescription;
						userDefinedAttribute.SetHyperlinks(editTextForm.HyperLinks);
						if (editTextForm.UDA != null)
						{
							this.SetExternalyEditedValue(editTextForm.UDA.ToString());
						}
                        success = true;
					}
				}
				finally
				{
					this.EndExternalEdit(success);
				}
				editTextForm.Dispose();
			}
		}
	}
}
