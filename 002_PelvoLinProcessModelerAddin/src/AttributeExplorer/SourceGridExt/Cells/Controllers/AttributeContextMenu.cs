/*
 * Builds the right-click menu for a row in the attribute grid. Make picks a menu subclass from the
 * runtime type of the row's attribute node. CreateMenuItems then fills the menu in a fixed order:
 * general items, the subclass's specific items, and the user-view toggle. General items appear
 * only when the node allows adding, removing, renaming or editing. The handlers act on the stored
 * row, its parent row and its section, and opening the menu notifies the grid that an external
 * dialog is open.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Editors;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;
using ResourceHelper = PelvoLin.ProcessModeler.Common.Localization.ResourceHelper;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Controllers {

	public class AttributeContextMenu : ContextMenu {

		private AttributeRow attributeRow;
		
		/// <summary>
		/// The type tests run in order and the first match wins. A node of any other type gets a
		/// plain menu with only the general and user-view items. Items are built after
		/// construction, so each subclass's fields are already set when its AddSpecificMenuItems
		/// runs.
		/// </summary>
		public static AttributeContextMenu Make(AttributeRow attributeRow) {
			AttributeContextMenu contextMenu;
			if (attributeRow.AttributeNode is BPMNAttribute) {
				contextMenu = new BPMNAttributeContextMenu(attributeRow, (BPMNAttribute) attributeRow.AttributeNode);
			} else if (attributeRow.AttributeNode is BPMNElement) {
				contextMenu = new BPMNElementContextMenu(attributeRow, (BPMNElement) attributeRow.AttributeNode);
			} else if (attributeRow.AttributeNode is SystemDefinedAttribute) {
				contextMenu = new SystemDefinedAttributeContextMenu(attributeRow, (SystemDefinedAttribute) attributeRow.AttributeNode);
			} else if (attributeRow.AttributeNode is UserDefinedAttribute) {
				contextMenu = new UserDefinedAttributeContextMenu(attributeRow, (UserDefinedAttribute) attributeRow.AttributeNode);
			} else if (attributeRow.AttributeNode is UserDefinedSection) {
				contextMenu = new UserDefinedSectionContextMenu(attributeRow, (UserDefinedSection) attributeRow.AttributeNode);
			} else {
				contextMenu = new AttributeContextMenu(attributeRow);
			}
			contextMenu.CreateMenuItems();
			return contextMenu;
		}


		public AttributeContextMenu(AttributeRow attributeRow) {
			this.attributeRow = attributeRow;
		}

		protected override void OnPopup(EventArgs e) {
			base.OnPopup(e);
			this.attributeRow.Grid.ExternalDialogOpened();
		}
			

		public void CreateMenuItems() {
			AddGeneralAttributeNodeMenuItems();
			AddSpecificMenuItems();
			AddUserViewMenuItems();
		}

		protected AttributeRow AttributeRow {
			get { return this.attributeRow; }
		}

		protected void AddGeneralAttributeNodeMenuItems() {
			if (attributeRow.AttributeNode.ANCanAddNodes) {
				MenuItems.Add(((ResourceHelper) CoreResourceHelper.Instance).GetStringValue("pm.attributeexplorer.contextmenu.add"), 
					new EventHandler(AddChildNode));
			}
			if (attributeRow.AttributeNode.ANCanRemove) {
				MenuItems.Add(
					((ResourceHelper) CoreResourceHelper.Instance).GetStringValue("pm.attributeexplorer.contextmenu.remove"), 
					new EventHandler(RemoveNode));
			}
			if (attributeRow.AttributeNode.ANCanRename) {
				MenuItems.Add(
					((ResourceHelper) CoreResourceHelper.Instance).GetStringValue("pm.attributeexplorer.contextmenu.rename"), 
					new EventHandler(RenameNode));
			}

			// A writable plain string with no fixed value list gets the EditString item, which
			// does nothing unless a subclass overrides it. Otherwise a row whose editor is an
			// AttributeEditor gets the generic Edit item. Both items share one label.
			if ((attributeRow.AttributeNode.ANType == typeof(string)) && (attributeRow.AttributeNode.ANAllowedValues == null) && (!attributeRow.AttributeNode.ANReadOnly)) {
				if (MenuItems.Count > 0) {
					AddSeparator();
				}
				MenuItems.Add(((ResourceHelper) CoreResourceHelper.Instance).GetStringValue("pm.attributeexplorer.contextmenu.edit"), new EventHandler(EditString));
			} else if (attributeRow.Editor is AttributeEditor) {
				if (MenuItems.Count > 0) {
					AddSeparator();
				}
				MenuItems.Add(((ResourceHelper) CoreResourceHelper.Instance).GetStringValue("pm.attributeexplorer.contextmenu.edit"), new EventHandler(Edit));
			}
		}

		protected virtual void AddSpecificMenuItems() {}

		/// <summary>
		/// Hyperlink items are added only when the convenience feature is licensed. A separator
		/// goes first only if there is at least one hyperlink and the target collection already
		/// holds items.
		/// </summary>
		protected void AddHyperlinkItems(ICollection hyperlinks, System.Windows.Forms.Menu.MenuItemCollection menuItemCollection) {
			if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience)) {
				if (hyperlinks.Count > 0) {
					AddSeparator(menuItemCollection);
				}
				foreach (Hyperlink hyperlink in hyperlinks) {
					menuItemCollection.Add(new HyperlinkMenuItem(this.AttributeRow.Grid, hyperlink));
				}
			}
		}

		protected virtual void ManipulateHyperlinks(object sender, System.EventArgs e) {}

		protected void AddUserViewMenuItems() {
			// The check mark shows whether the section currently includes the node in its user
			// view.
			if (attributeRow.AttributeNode.ANUserView && LicenseManager.GetInstance().IsExecutable(Feature.User)) {
				AddSeparator();
				MenuItem alwaysShowItem = MenuItems.Add(((ResourceHelper) CoreResourceHelper.Instance).GetStringValue("pm.attributeexplorer.contextmenu.always.show"), new EventHandler(AlwaysShow));
				alwaysShowItem.Checked = attributeRow.AttributeSection.IsInUserView(attributeRow.AttributeNode);
			}
		}

		/// <summary>
		/// Both overloads skip the separator on an empty collection, so a separator added through
		/// them never leads the menu.
		/// </summary>
		protected void AddSeparator() {
			if (MenuItems.Count > 0) {
				MenuItems.Add(new MenuItem("-"));
			}
		}
		protected static void AddSeparator(System.Windows.Forms.Menu.MenuItemCollection menuItemCollection) {
			if (menuItemCollection.Count > 0) {
				menuItemCollection.Add(new MenuItem("-"));
			}
		}


		
		#region context-menu action-handlers
		/// <summary>
		/// This is a public hook with no event arguments; the private handler below forwards to it,
		/// so subclasses override this one.
		/// </summary>
		public virtual void AddChildNode() {}

		private void AddChildNode(object sender, EventArgs e) {
			AddChildNode();
		}

		private void RemoveNode(object sender, EventArgs e) {
			// Only Yes proceeds; No and Cancel both keep the node. The parent row's node performs
			// the removal. The parent reloads and is selected only if it reports success, and a
			// row without a parent is left as it is.
			if (MessageBox.Show(
				((ResourceHelper) CoreResourceHelper.Instance).GetStringValue("pm.attributeexplorer.question.remove"),
				((ResourceHelper) CoreResourceHelper.Instance).GetStringValue("pm.attributeexplorer.question.remove.title"),
				MessageBoxButtons.YesNoCancel,
				MessageBoxIcon.Question) == DialogResult.Yes) {
				if (this.attributeRow.ParentRow != null && this.attributeRow.ParentRow.AttributeNode.ANRemoveNode(this.attributeRow.AttributeNode)) {
					this.attributeRow.ParentRow.Reload();
					this.attributeRow.ParentRow.Select();
				}
			}
		}
		private void RenameNode(object sender, EventArgs e) {
			this.attributeRow.EditCaption();
		}

		protected void Edit(object sender, EventArgs e) {
			if (this.attributeRow.Editor is AttributeEditor) {
				((AttributeEditor) this.attributeRow.Editor).StartEdit();
			}
		}

		protected virtual void EditString(object sender, EventArgs e) {}
		
		/// <summary>
		/// The license is checked again at click time. The node's user-view membership flips: a
		/// shown node is dropped and a hidden one is added. The parent row then reloads so the
		/// change appears.
		/// </summary>
		private void AlwaysShow(object sender, EventArgs e) {
			if (LicenseManager.GetInstance().IsExecutable(Feature.User)) {
				attributeRow.AttributeSection.SetUserView(attributeRow.AttributeNode, !attributeRow.AttributeSection.IsInUserView(attributeRow.AttributeNode));
				attributeRow.ReloadParent();
			}
		}
		#endregion
	}
}
