/*
 * Shows the outcome of a package import as a read-only list and lets the user accept or reject it
 * through the dialog result. Init turns each entry of a table that maps implementations to import
 * actions into one row: name, technology, external process id and a localized action text. The
 * form does not change the import itself; the caller decides what to do from DialogResult, which
 * the OK and Cancel buttons set directly. Calling Init again replaces the rows.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Interchange;

namespace PelvoLin.ProcessModeler.Addin.Repository.Package
{
	/// <summary>
	/// The summary of a package import before it is kept: each imported implementation with its
	/// process and what the import does with it (new, updated, state updated, unchanged). OK keeps
	/// the import, Cancel drops it.
	/// </summary>
	public class PackageImportForm : Form
	{
		private readonly Label labelInfo;
		private readonly ListView listViewImplementations;
		private readonly Button buttonOK;
		private readonly Button buttonCancel;

		public PackageImportForm()
		{
			Text = CoreResourceHelper.Instance.GetStringValue("pm.import");
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			ClientSize = new Size(480, 320);

			labelInfo = new Label();
			labelInfo.Text = CoreResourceHelper.Instance.GetStringValue("pmr.import.summary.info");
			labelInfo.Location = new Point(8, 8);
			labelInfo.Size = new Size(464, 30);
			labelInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

			listViewImplementations = new ListView();
			listViewImplementations.Location = new Point(8, 42);
			listViewImplementations.Size = new Size(464, 236);
			listViewImplementations.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			listViewImplementations.View = View.Details;
			listViewImplementations.FullRowSelect = true;
			// The column order must match the order in which Init adds the sub-items.
			listViewImplementations.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pmr.import.summary.implementation"), 160, HorizontalAlignment.Left);
			listViewImplementations.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pmr.import.summary.technology"), 80, HorizontalAlignment.Left);
			listViewImplementations.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pmr.import.summary.process"), 100, HorizontalAlignment.Left);
			listViewImplementations.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pmr.import.summary.action"), 120, HorizontalAlignment.Left);

			buttonOK = new Button();
			buttonOK.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.ok");
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Location = new Point(316, 288);
			buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			buttonCancel = new Button();
			buttonCancel.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.cancel");
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new Point(397, 288);
			buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			Controls.Add(labelInfo);
			Controls.Add(listViewImplementations);
			Controls.Add(buttonOK);
			Controls.Add(buttonCancel);
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
		}

		/// <summary>
		/// Lists the result of PackageImport.ImportToDocuments: implementation to import action.
		/// </summary>
		public void Init(Hashtable importActions)
		{
			// Clearing first makes a repeated Init replace the rows instead of appending.
			listViewImplementations.Items.Clear();
			// Rows follow Hashtable enumeration order, which is unspecified and need not match the
			// import order.
			foreach (DictionaryEntry entry in importActions)
			{
				// Keys must be Implementation and values ImportAction; any other entry throws
				// InvalidCastException in the cast.
				Implementation implementation = (Implementation)entry.Key;
				PackageImport.ImportAction action = (PackageImport.ImportAction)entry.Value;
				ListViewItem item = new ListViewItem(implementation.Name);
				item.SubItems.Add(implementation.Technologie.ToString());
				item.SubItems.Add(implementation.ExternalProcessId);
				// The resource key comes from the lowercased enum name, e.g. an action named
				// Unchanged looks up "pmr.import.action.unchanged".
				item.SubItems.Add(CoreResourceHelper.Instance.GetStringValue("pmr.import.action." + action.ToString().ToLowerInvariant()));
				// The tag keeps the implementation so a selected row can be traced back to it.
				item.Tag = implementation;
				listViewImplementations.Items.Add(item);
			}
		}
	}
}
