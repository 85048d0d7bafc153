using System;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Controllers
{
	/// <summary>
	/// Baseclass for context-menus of UserDefinedAttributes and UserDefinedSections.
	/// </summary>
	public abstract class UserDefinedContextMenu : AttributeContextMenu
	{
		public UserDefinedContextMenu(AttributeRow attributeRow) : base(attributeRow)
		{
		}

		/// <summary>
		/// Adds a new child-UserDefinedAttribute. The dialog for creating the
		/// UserDefinedAttribute returns the selected type (string, datetime,
		/// number oder boolean) and the name.
		/// </summary>
		public override void AddChildNode()
		{
			// The name starts empty so the first pass shows no duplicate-name error; the type
			// defaults to String.
			String udaName = String.Empty;
			String udaType = "String";

			// Paired with ExternalDialogClosed in the finally block so the grid is told the dialog
			// ended even on cancel or exception.
			AttributeRow.Grid.ExternalDialogOpened();
			try
			{
				AttributeNode an;
				do
				{
					// A non-empty name here means the previous attempt was rejected by
					// AddChildNode, so the user is told before the dialog reopens.
					if (udaName != String.Empty)
					{
						// Attribute-Namen Exception
						MessageBox.Show(
							CoreResourceHelper.Instance.GetStringValue("pm.attribute.exception.name.exist"),
							CoreResourceHelper.Instance.GetStringValue("pm.attribute.exception.name.exist.title"),
							MessageBoxButtons.OK, MessageBoxIcon.Error);

					}

					// The dialog is seeded with the last entered name and type so a rejected entry
					// can be corrected rather than retyped.
					AddUserDefinedAttributeForm addAttrFrm = new AddUserDefinedAttributeForm(udaName, udaType);
					if (addAttrFrm.ShowDialog(AttributeRow.Grid) == DialogResult.OK)
					{
						udaName = addAttrFrm.UdaName;
						udaType = addAttrFrm.UdaType;
					}
					else
					{
						// Cancelling leaves without adding anything; the finally block still runs.
						return;
					}

					// The loop repeats until AddChildNode accepts the attribute, so each rejection
					// reopens the dialog.
					an = new UserDefinedAttribute(udaName, null, udaType, null, null);
				} while (!AttributeRow.AddChildNode(an));
			}
			finally
			{
				AttributeRow.Grid.ExternalDialogClosed();
			}
		}

		/// <summary>
		/// Subclasses need to implement the corresponding methods for pasting, cutting
		/// and copying UDAs.
		/// </summary>
		protected abstract void Cut(object sender, EventArgs e);

		protected abstract void Copy(object sender, EventArgs e);

		protected abstract void Paste(object sender, EventArgs e);

		/// <summary>
		/// Adds the ContextMenuItems for cutting, copying and pasting of UserDefinedAttributes.
		/// </summary>
		/// <param name="cutEnabled">True, if UDAs can be cut.</param>
		/// <param name="copyEnabled">True, if UDAs can be copied.</param>
		/// <param name="pasteEnabled">True, if UDAs can be pasted.</param>
		protected void AddCutCopyPasteMenuItems(bool cutEnabled, bool copyEnabled, bool pasteEnabled)
		{
			AddSeparator();
			// Each item's Enabled flag comes from the caller; the handlers are still wired when
			// disabled.
			MenuItems.Add(CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.contextmenu.cut"), new EventHandler(Cut)).Enabled = cutEnabled;
			MenuItems.Add(CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.contextmenu.copy"), new EventHandler(Copy)).Enabled = copyEnabled;
			MenuItems.Add(CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.contextmenu.paste"), new EventHandler(Paste)).Enabled = pasteEnabled;
		}

		/// <summary>
		/// Shows a message box click for UDA with specified name.
		/// </summary>
		/// <param name="duplicateAttributeName">Name of uda with duplicate name.</param>
		protected static void ShowDuplicateAttributeException(string duplicateAttributeName)
		{
			String message = CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.error.duplicateattribute");
			// Every "{0}" in the resource text is replaced with the name in single quotes, e.g.
			// "Cost" becomes "'Cost'".
			message = message.Replace("{0}", "'" + duplicateAttributeName + "'");
			MessageBox.Show(message,
				CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.error.duplicateattribute.title"),
				MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Replaces references to pasted parent uda in UDA clipboard item.
		/// </summary>
		/// <param name="udaClipbaordItem">UDA clipboard item where location of parent uda is stored.</param>
		/// <param name="newUda">Destinations of parent uda.</param>
		protected static void ReplaceReferences(UDAClipboardItem udaClipbaordItem, UserDefinedAttribute newUda)
		{
			// replace references if old and new path are within the same destination
			if (udaClipbaordItem.Cut && udaClipbaordItem.Uda.AttributeHolder is BPMNElement && newUda.AttributeHolder is BPMNElement
				&& (object)udaClipbaordItem.Uda.AttributeHolder.ElementModel == (object)newUda.AttributeHolder.ElementModel)
			{
				// References are rewritten only for a cut whose source and destination holders are
				// BPMN elements in the same element model; copies and cross-model pastes keep
				// their references.
				BPMNElement oldElement = (BPMNElement)udaClipbaordItem.Uda.AttributeHolder;
				String oldPath = udaClipbaordItem.FullQualifiedName;
				BPMNElement newElement = (BPMNElement)newUda.AttributeHolder;
				String newPath = newUda.FullQualifiedName;

				// Every element of the model is visited because any of its attributes may refer to
				// the moved attribute.
				foreach (BPMNElement be in newUda.AttributeHolder.ElementModel.Elements)
				{
					foreach (UserDefinedAttribute uda in be.GetUserDefinedAttributesCollection())
					{
						uda.ReplaceReference(oldElement, oldPath, newElement, newPath, true);
					}
				}
			}
		}
	}
}
