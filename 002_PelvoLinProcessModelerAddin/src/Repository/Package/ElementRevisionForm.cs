/*
 * Lets the user pick one stored revision of a document, optionally only those revisions that still
 * contain a given element. Each Init overload ends in Fill, which needs the document guid: the
 * element reference and the plain overload first load the document data by id, while a
 * related-document reference already has it and passes no element guid, so nothing is filtered.
 * Fill clears and rebuilds both the list rows and the revisions cache, tagging each row with its
 * DocumentData. SelectedDocumentRevision reads that tag, and CheckRevision searches the cache, so
 * both reflect only the last Fill.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Addin.Repository.Util;

namespace PelvoLin.ProcessModeler.Addin.Repository.Package
{
	/// <summary>
	/// Lists the stored revisions of a document (for an element: those revisions of its document
	/// that contain the element) and lets the user choose one.
	/// </summary>
	public class ElementRevisionForm : Form
	{
		private readonly Label labelName;
		private readonly ListView listViewRevisions;
		private readonly Button buttonOK;
		private readonly Button buttonCancel;
		/// <summary>
		/// Holds the same DocumentData objects as the row tags, in list order; it stays empty until
		/// an Init finds its document.
		/// </summary>
		private readonly ArrayList revisions = new ArrayList();

		public ElementRevisionForm()
		{
			Text = CoreResourceHelper.Instance.GetStringValue("pmr.revision.choose");
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			ClientSize = new Size(420, 300);

			labelName = new Label();
			labelName.Location = new Point(8, 8);
			labelName.Size = new Size(404, 16);
			labelName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

			listViewRevisions = new ListView();
			listViewRevisions.Location = new Point(8, 28);
			listViewRevisions.Size = new Size(404, 230);
			listViewRevisions.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			listViewRevisions.View = View.Details;
			listViewRevisions.FullRowSelect = true;
			listViewRevisions.HideSelection = false;
			// Single selection keeps at most one selected row, which SelectedDocumentRevision and
			// the OK rule rely on.
			listViewRevisions.MultiSelect = false;
			listViewRevisions.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pmr.search.column.revision"), 70, HorizontalAlignment.Left);
			listViewRevisions.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pmr.search.column.name"), 150, HorizontalAlignment.Left);
			listViewRevisions.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pmr.search.column.modified"), 120, HorizontalAlignment.Left);
			listViewRevisions.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pmr.revision.modified.by"), 60, HorizontalAlignment.Left);
			listViewRevisions.SelectedIndexChanged += new EventHandler(listViewRevisions_SelectedIndexChanged);
			listViewRevisions.DoubleClick += new EventHandler(listViewRevisions_DoubleClick);

			buttonOK = new Button();
			buttonOK.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.ok");
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Location = new Point(256, 268);
			buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			// Disabled at start because no row is selected yet; the SelectedIndexChanged handler
			// enables it.
			buttonOK.Enabled = false;

			buttonCancel = new Button();
			buttonCancel.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.cancel");
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new Point(337, 268);
			buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			Controls.Add(labelName);
			Controls.Add(listViewRevisions);
			Controls.Add(buttonOK);
			Controls.Add(buttonCancel);
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
		}

		/// <summary>
		/// The revisions of the element's document that contain the element.
		/// </summary>
		public void Init(RepositoryElementReference reference)
		{
			// If the document data or its LnDocument is missing, nothing is filled: the list stays
			// as it was and OK stays disabled.
			if (reference.DocumentData != null && reference.DocumentData.LnDocument != null)
				Init(reference.RefersTo, reference.ElementGuid, reference.DocumentData.LnDocument.DocumentId);
		}

		/// <summary>
		/// The revisions of the related document.
		/// </summary>
		public void Init(RepositoryRelDocReference reference)
		{
			// A null element guid makes Fill list every revision without checking elements.
			if (reference.DocumentData != null)
				Fill(reference.RefersTo, reference.DocumentData.Guid, null);
		}

		/// <summary>
		/// The revisions of the document (documentId: its current entry) that contain the element.
		/// </summary>
		public void Init(string name, string elementGuid, int documentId)
		{
			// The id is resolved only to get the document guid that all revisions share; if
			// loading returns null, nothing is filled.
			DocumentData documentData = DocumentData.LoadFromDB(documentId);
			if (documentData != null)
				Fill(name, documentData.Guid, elementGuid);
		}

		/// <summary>
		/// The chosen revision (the document data of that revision); null if none is chosen.
		/// </summary>
		public DocumentData SelectedDocumentRevision
		{
			get
			{
				if (listViewRevisions.SelectedItems.Count != 1)
					return null;
				// The tag is the DocumentData that Fill stored on the row.
				return (DocumentData)listViewRevisions.SelectedItems[0].Tag;
			}
		}

		/// <summary>
		/// True if the revision is one of the listed ones; otherwise the user is told so when
		/// showMessage is set.
		/// </summary>
		public bool CheckRevision(Revision revision, bool showMessage)
		{
			// Comparison uses Revision.Equals; with an empty cache no revision matches, so the
			// result is false.
			foreach (DocumentData documentData in revisions)
			{
				if (documentData.Revision.Equals(revision))
					return true;
			}
			if (showMessage)
				MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pmr.revision.not.available").Replace("{0}", revision.DisplayRevision),
					CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return false;
		}

		private void Fill(string name, string documentGuid, string elementGuid)
		{
			labelName.Text = name;
			// Both are cleared together so the cache and the rows stay in step when Fill runs
			// again.
			revisions.Clear();
			listViewRevisions.Items.Clear();
			try
			{
				foreach (DocumentData documentData in new Document().GetDocumentRevisions(documentGuid))
				{
					// The containment check runs only when an element guid is given.
					if (elementGuid != null && !ContainsElement(documentData, elementGuid))
						continue;
					revisions.Add(documentData);
					ListViewItem item = new ListViewItem(documentData.RevisionAsString);
					item.SubItems.Add(documentData.Name);
					// DateTime.MaxValue is treated as no modification date and shown as an empty
					// cell.
					item.SubItems.Add(documentData.ModifiedOn == DateTime.MaxValue ? string.Empty : documentData.ModifiedOn.ToString());
					item.SubItems.Add(documentData.ModifiedBy);
					item.Tag = documentData;
					listViewRevisions.Items.Add(item);
				}
			}
			catch (Exception exception)
			{
				// Rows added before the failure remain listed and cached.
				PMLogger.Instance.Log(exception);
				ExceptionUtil.Instance.ShowException(exception);
			}
		}

		/// <summary>
		/// Linear scan with ordinal, case-sensitive string equality on the element guids.
		/// </summary>
		private static bool ContainsElement(DocumentData documentData, string elementGuid)
		{
			foreach (ElementData elementData in documentData.Elements)
			{
				if (elementData.Guid == elementGuid)
					return true;
			}
			return false;
		}

		private void listViewRevisions_SelectedIndexChanged(object sender, EventArgs e)
		{
			// OK is enabled for exactly one selected row and disabled when the selection is
			// cleared.
			buttonOK.Enabled = listViewRevisions.SelectedItems.Count == 1;
		}

		private void listViewRevisions_DoubleClick(object sender, EventArgs e)
		{
			if (listViewRevisions.SelectedItems.Count == 1)
			{
				// DialogResult is set before Close so ShowDialog returns OK, the same as pressing
				// the button.
				DialogResult = DialogResult.OK;
				Close();
			}
		}
	}
}
