/*
 * Builds the context menu for a user-defined section and applies its actions to all attributes in
 * the section at once. Remove-all, cut and copy walk the section's ANNodes. Paste clones every
 * clipboard entry into the row's node after stripping plain RTF, reporting each duplicate
 * separately.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Controllers
{
	/// <summary>
	/// Context-menu for user defined sections.
	/// </summary>
	public class UserDefinedSectionContextMenu : UserDefinedContextMenu
	{
		/// <summary>
		/// The section whose child nodes every action iterates.
		/// </summary>
		private UserDefinedSection userDefinedSection;

		public UserDefinedSectionContextMenu(AttributeRow attributeRow, UserDefinedSection userDefinedSection) : base(attributeRow)
		{
			this.userDefinedSection = userDefinedSection;
		}

		protected override void AddSpecificMenuItems()
		{
			MenuItems.Add(CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.contextmenu.remove"),
				new EventHandler(RemoveAll)).Enabled = userDefinedSection.ANCanRemove;
			// Cut follows whether child nodes may be removed, copy needs at least one child, and
			// paste needs add permission plus a non-empty clipboard.
			AddCutCopyPasteMenuItems(userDefinedSection.ANCanRemoveNodes,
				userDefinedSection.ANNodes != null && userDefinedSection.ANNodes.Count > 0,
				userDefinedSection.ANCanAddNodes && VisioDocument.UDAClipboard != null && VisioDocument.UDAClipboard.Count > 0);
		}

		private void RemoveAll(object sender, EventArgs e)
		{
			// Only Yes removes anything; No and Cancel both leave the section unchanged.
			if (MessageBox.Show(
				CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.question.removeall"),
				CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.question.removeall.title"),
				MessageBoxButtons.YesNoCancel,
				MessageBoxIcon.Question) == DialogResult.Yes)
			{
				foreach (AttributeNode an in userDefinedSection.ANNodes)
				{
					userDefinedSection.ANRemoveNode(an);
				}
				AttributeRow.Reload();
			}
		}

		protected override void Cut(object sender, EventArgs e)
		{
			// Every child is added as a cut item, replacing the previous clipboard contents, and
			// then the row is reloaded.
			ArrayList udaClipbord = new ArrayList();
			foreach (UserDefinedAttribute uda in userDefinedSection.ANNodes)
			{
				udaClipbord.Add(new UDAClipboardItem(uda, true, AttributeRow.Grid.VisibleVisioDocument));
			}
			VisioDocument.UDAClipboard = udaClipbord;

			AttributeRow.Reload();
		}

		/// <summary>
		/// Builds the same list flagged as not cut and does not reload the row.
		/// </summary>
		protected override void Copy(object sender, EventArgs e)
		{
			ArrayList udaClipbord = new ArrayList();
			foreach (UserDefinedAttribute uda in userDefinedSection.ANNodes)
			{
				udaClipbord.Add(new UDAClipboardItem(uda, false, AttributeRow.Grid.VisibleVisioDocument));
			}
			VisioDocument.UDAClipboard = udaClipbord;
		}

		protected override void Paste(object sender, EventArgs e)
		{
			if (VisioDocument.UDAClipboard == null)
			{
				return;
			}

			foreach (UDAClipboardItem udaClipbaordItem in VisioDocument.UDAClipboard)
			{
				UserDefinedAttribute uda = udaClipbaordItem.Uda.Clone();
				// Plain RTF is removed from the clone with respect to the section's BpmnObject
				// before adding, a step the single-attribute paste does not take.
				AttributeRow.Grid.VisibleVisioDocument.ReferencedRTFHelper.RemovePlainRTFFromUda(userDefinedSection.BpmnObject, uda);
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
	}
}
