/*
 * Builds the right-click menu for one user-defined attribute row in the attribute explorer and
 * carries out its actions. AddSpecificMenuItems adds the type choices, move up and down, cut, copy
 * and paste through the base-class helper, and a license-gated hyperlink submenu. Each handler
 * changes the held attribute and then reloads the row, or the parent row when sibling order
 * changes. Cut and copy replace the static VisioDocument.UDAClipboard with a single item, and
 * paste clones each clipboard entry into this row's node. The hyperlink editor wraps its modal
 * dialog in the grid's external-dialog open and close calls.
 */
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Models;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;
using System;
using System.Collections;
using System.Windows.Forms;
using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.BPMNSpecification;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Controllers
{
	/// <summary>
	/// Context-menu for UserDefinedAttributes.
	/// </summary>
	public class UserDefinedAttributeContextMenu : UserDefinedContextMenu
	{
		/// <summary>
		/// The attribute this menu acts on; every handler reads or changes it directly.
		/// </summary>
		private UserDefinedAttribute userDefinedAttribute;

		public UserDefinedAttributeContextMenu(AttributeRow attributeRow, UserDefinedAttribute userDefinedAttribute)
			: base(attributeRow)
		{
			this.userDefinedAttribute = userDefinedAttribute;
		}

		protected override void AddSpecificMenuItems()
		{
			// UDA-Type
			MenuItem typeMi = MenuItems.Add(
				CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.contextmenu.type"));
			// A read-only attribute still shows its current type checked, but the whole submenu is
			// disabled, so no type change can be picked.
			typeMi.Enabled = !userDefinedAttribute.ANReadOnly;

			typeMi.MenuItems.Add(CoreResourceHelper.Instance.GetStringValue("pm.attribute.type.string"),
				new EventHandler(ChangeTypeToString)).Checked = (userDefinedAttribute.Type == "String");
			// Integer and Float share one Number entry, so either type shows it checked; choosing
			// it always converts to Integer.
			typeMi.MenuItems.Add(CoreResourceHelper.Instance.GetStringValue("pm.attribute.type.number"),
				new EventHandler(ChangeTypeToNumber)).Checked = (userDefinedAttribute.Type == "Integer" || userDefinedAttribute.Type == "Float");
			typeMi.MenuItems.Add(CoreResourceHelper.Instance.GetStringValue("pm.attribute.type.boolean"),
				new EventHandler(ChangeTypeToBoolean)).Checked = (userDefinedAttribute.Type == "Boolean");
			typeMi.MenuItems.Add(CoreResourceHelper.Instance.GetStringValue("pm.attribute.type.datetime"),
				new EventHandler(ChangeTypeToDateTime)).Checked = (userDefinedAttribute.Type == "DateTime");

			AddSeparator();
			MenuItems.Add(CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.contextmenu.up"),
				new EventHandler(MoveUp)).Enabled = userDefinedAttribute.CanMoveUp;
			MenuItems.Add(CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.contextmenu.down"),
				new EventHandler(MoveDown)).Enabled = userDefinedAttribute.CanMoveDown;
			// Cut follows ANCanRemove and copy is always offered. Paste needs both permission to
			// add nodes and a non-empty clipboard; the null check short-circuits before Count is
			// read.
			AddCutCopyPasteMenuItems(userDefinedAttribute.ANCanRemove,
				true,
				userDefinedAttribute.ANCanAddNodes && VisioDocument.UDAClipboard != null && VisioDocument.UDAClipboard.Count > 0);

			// hyperlinks not in free version
			if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
			{
				AddSeparator();
				// insert hyperlink (and other actions)
				MenuItem miHl = MenuItems.Add(CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.contextmenu.hyperlinks"));
				// Editing is disabled for read-only attributes, while the existing hyperlinks are
				// still listed in the same submenu by AddHyperlinkItems.
				miHl.MenuItems.Add(CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.contextmenu.hyperlinks.manipulate"),
					new EventHandler(ManipulateHyperlinks)).Enabled = !userDefinedAttribute.ANReadOnly;

				// add specific menu-items for hyperlinks
				AddHyperlinkItems(userDefinedAttribute.GetHyperlinksCollection(), miHl.MenuItems);
			}
		}

		/// <summary>
		/// Switching to String discards any format; the stored value is not reset here.
		/// </summary>
		private void ChangeTypeToString(object sender, EventArgs e)
		{
			userDefinedAttribute.ChangeType("String");
			userDefinedAttribute.Format = null;
			AttributeRow.Reload();
		}

		/// <summary>
		/// Unlike the other conversions, Format is kept, so a number format set earlier survives
		/// the change to Integer.
		/// </summary>
		private void ChangeTypeToNumber(object sender, EventArgs e)
		{
			userDefinedAttribute.ChangeType("Integer");
			AttributeRow.Reload();
		}

		private void ChangeTypeToBoolean(object sender, EventArgs e)
		{
			userDefinedAttribute.ChangeType("Boolean");
			userDefinedAttribute.Format = null;
			AttributeRow.Reload();
		}

		private void ChangeTypeToDateTime(object sender, EventArgs e)
		{
			// DateTime also resets the value to null, so the attribute is empty after conversion.
			userDefinedAttribute.ChangeType("DateTime");
			userDefinedAttribute.Format = null;
			userDefinedAttribute.ChangeValue(null);
			AttributeRow.Reload();
		}

		/// <summary>
		/// The parent row is reloaded because the attribute's position among its siblings changed;
		/// nothing is reloaded when MoveUp reports false.
		/// </summary>
		private void MoveUp(object sender, EventArgs e)
		{
			if (userDefinedAttribute.MoveUp())
			{
				AttributeRow.ReloadParent();
			}
		}

		private void MoveDown(object sender, EventArgs e)
		{
			if (userDefinedAttribute.MoveDown())
			{
				AttributeRow.ReloadParent();
			}
		}

		/// <summary>
		/// The single clipboard item is flagged as cut (true) and records the visible document. The
		/// row is deleted right after, so a later paste recreates the attribute from a clone.
		/// </summary>
		protected override void Cut(object sender, EventArgs e)
		{
			ArrayList udaClipbord = new ArrayList();
			udaClipbord.Add(new UDAClipboardItem(userDefinedAttribute, true, AttributeRow.Grid.VisibleVisioDocument));
			VisioDocument.UDAClipboard = udaClipbord;

			AttributeRow.Delete();
		}

		/// <summary>
		/// Same as Cut, but flagged false and the row stays, so pasting it never triggers
		/// ReplaceReferences.
		/// </summary>
		protected override void Copy(object sender, EventArgs e)
		{
			ArrayList udaClipbord = new ArrayList();
			udaClipbord.Add(new UDAClipboardItem(userDefinedAttribute, false, AttributeRow.Grid.VisibleVisioDocument));
			VisioDocument.UDAClipboard = udaClipbord;
		}

		/// <summary>
		/// Each entry is cloned before it is added, which leaves the clipboard unchanged for
		/// further pastes. When ANAddNode refuses the clone, a duplicate-name message is shown for
		/// that entry and the loop continues with the next one.
		/// </summary>
		protected override void Paste(object sender, EventArgs e)
		{
			if (VisioDocument.UDAClipboard == null)
			{
				return;
			}

			// With several entries, Reload runs after each successful add, not once at the end.
			foreach (UDAClipboardItem udaClipbaordItem in VisioDocument.UDAClipboard)
			{
				UserDefinedAttribute uda = udaClipbaordItem.Uda.Clone();
				if (AttributeRow.AttributeNode.ANAddNode(uda))
				{
					// cutting?
					ReplaceReferences(udaClipbaordItem, uda);
					
					AttributeRow.Reload();
				}
				else
				{
					ShowDuplicateAttributeException(udaClipbaordItem.Uda.Name);
				}
			}
		}

		/// <summary>
		/// Opens the text editor on this attribute and, on OK, writes the edited value, description
		/// and hyperlinks back before reloading the row.
		/// </summary>
		protected override void ManipulateHyperlinks(object sender, EventArgs e)
		{
			EditTextForm attributeEditor = new EditTextForm(AttributeRow.Grid.VisibleVisioDocument);
			attributeEditor.SetData(userDefinedAttribute.AttributeHolder, userDefinedAttribute, true);

			// Opened is called before the try and Closed in finally, so the grid learns the dialog
			// closed even if applying the edits throws.
			AttributeRow.Grid.ExternalDialogOpened();
			try
			{
				if (attributeEditor.ShowDialog() == DialogResult.OK)
				{
					if (attributeEditor.UDA != null)
					{
						// Numeric edits take the type, the value and, if present, a cloned format
						// from the editor's UDA; any other type takes the editor's AttributeText
						// as its value.
						if (attributeEditor.UDA.Type == "Float"
							|| attributeEditor.UDA.Type == "Integer")
						{
							userDefinedAttribute.ChangeType(attributeEditor.UDA.Type);
							userDefinedAttribute.ChangeValue(attributeEditor.UDA.Value);
							if (attributeEditor.UDA.Format != null)
							{
								userDefinedAttribute.Format = attributeEditor.UDA.Format.Clone();
							}
						}
						else
						{
							userDefinedAttribute.ChangeValue(attributeEditor.AttributeText);
						}
					}
					// Description is overwritten only when the editor returns one, while
					// hyperlinks are replaced unconditionally after OK.
					if (attributeEditor.AttributeDescription != null)
					{
						userDefinedAttribute.Description = attributeEditor.AttributeDescription;
					}
					userDefinedAttribute.SetHyperlinks(attributeEditor.HyperLinks);

					AttributeRow.Reload();
				}
			}
			finally
			{
				AttributeRow.Grid.ExternalDialogClosed();
			}
			attributeEditor.Dispose();
		}
	}
}
