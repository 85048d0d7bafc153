/*
 * Builds the context menu for a system-defined attribute row: hyperlink-type attributes get extra
 * hyperlink entries, and the text and hyperlink handlers open an EditTextForm on the grid's
 * document. Changes are written back to the attribute only when the dialog returns OK, and the row
 * is then reloaded. Each dialog is bracketed by ExternalDialogOpened and ExternalDialogClosed on
 * the grid, with the closing call in a finally block so it still runs if the dialog throws.
 */
using System;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Controllers
{
	public class SystemDefinedAttributeContextMenu : AttributeContextMenu
	{
		/// <summary>
		/// Attribute this menu acts on, set once in the constructor and read and written by both
		/// handlers.
		/// </summary>
		private SystemDefinedAttribute systemDefinedAttribute;

		public SystemDefinedAttributeContextMenu(AttributeRow attributeRow, SystemDefinedAttribute systemDefinedAttribute) : base(attributeRow)
		{
			this.systemDefinedAttribute = systemDefinedAttribute;
		}

		/// <summary>
		/// Only Hyperlink-type attributes get extra items; every other type adds nothing here.
		/// </summary>
		protected override void AddSpecificMenuItems()
		{
			if (this.systemDefinedAttribute.AttrType == SystemDefinedAttribute.AttributeType.Hyperlink)
			{
				AddHyperlinkItems(this.systemDefinedAttribute.GetHyperlinksCollection(), this.MenuItems);
			}
		}

		protected override void EditString(object sender, EventArgs e)
		{
			EditTextForm editTextForm = new EditTextForm(this.AttributeRow.Grid.VisibleVisioDocument);
			editTextForm.SetData(this.systemDefinedAttribute.AttributeHolder, this.systemDefinedAttribute);
			this.AttributeRow.Grid.ExternalDialogOpened();
			try
			{
				if (editTextForm.ShowDialog() == DialogResult.OK)
				{
					// A cancelled dialog leaves ANValue untouched; on OK the text replaces it and
					// only the row's value is reloaded.
					this.systemDefinedAttribute.ANValue = editTextForm.AttributeText;
					this.AttributeRow.ReloadValue();
				}
			}
			finally
			{
				this.AttributeRow.Grid.ExternalDialogClosed();
			}
			editTextForm.Dispose();
		}

		protected override void ManipulateHyperlinks(object sender, EventArgs e)
		{
			// Guard so the hyperlink dialog never opens for a non-hyperlink attribute.
			if (this.systemDefinedAttribute.AttrType != SystemDefinedAttribute.AttributeType.Hyperlink)
			{
				return;
			}
			EditTextForm editTextForm = new EditTextForm(AttributeRow.Grid.VisibleVisioDocument);
			// The current hyperlink collection is handed in, so the dialog starts from the
			// existing links.
			editTextForm.SetData(systemDefinedAttribute.AttributeHolder, systemDefinedAttribute.Name, null, null, systemDefinedAttribute.GetHyperlinksCollection(), true, false, systemDefinedAttribute.ValType);
			AttributeRow.Grid.ExternalDialogOpened();
			try
			{
				if (editTextForm.ShowDialog() == DialogResult.OK)
				{
					// The dialog's list replaces the hyperlinks, and the whole row is reloaded
					// rather than just its value.
					systemDefinedAttribute.SetHyperlinks(editTextForm.HyperLinks);
					AttributeRow.Reload();
				}
			}
			finally
			{
				AttributeRow.Grid.ExternalDialogClosed();
			}
			editTextForm.Dispose();
		}
	}
}
