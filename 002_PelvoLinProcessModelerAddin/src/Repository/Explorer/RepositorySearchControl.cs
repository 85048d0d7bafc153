/*
 * Runs repository document searches and tracks the selected match. Search reads the name box and
 * the options, calls Document.DocumentSearch for the chosen folder and its subfolders, and fills
 * the list with one row per DocumentData, kept in the row's Tag. Every change of selection passes
 * through SetSelection, which sets folderDocumentData and raises DocumentSelectionChanged.
 * OpenSelectedDocument reads that field, checks the Open permission and opens through Document.
 * The Disable properties lock and clear their check boxes; OnLoad applies the repository default
 * for open-for-update unless it is locked.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Addin.Repository.Code;

namespace PelvoLin.ProcessModeler.Addin.Repository.Explorer
{
	/// <summary>
	/// Searches the repository for documents by name and lists the matches. The selected match is
	/// given as FolderDocumentData; a double-click (or OpenSelectedDocument) opens it, or only
	/// reports it (DocumentOpened) when OpenSelectedDocumentImmediately is false and the caller
	/// opens it itself.
	/// </summary>
	public class RepositorySearchControl : UserControl
	{
		/// <summary>
		/// Raised with the selected DocumentData, or with null when the selection is cleared,
		/// including by Reset and Search.
		/// </summary>
		public event DocumentSelectionChangedEventHandler DocumentSelectionChanged;
		/// <summary>
		/// Raised after the document is opened, or, when immediate opening is off, as the signal
		/// for the caller to open it.
		/// </summary>
		public event DocumentOpenedEventHandler DocumentOpened;

		private readonly Label labelName;
		private readonly TextBox textBoxName;
		private readonly Button buttonSearch;
		private readonly CheckBox checkBoxIncludeHistory;
		private readonly CheckBox checkBoxBpdOnly;
		private readonly ListView listViewResults;
		private readonly Label labelResult;
		private readonly CheckBox checkBoxOpenForUpdate;
		private readonly CheckBox checkBoxCreateCopy;

		/// <summary>
		/// These flags remember the locked state, so OnLoad and the create-copy handler do not
		/// check or enable the boxes again.
		/// </summary>
		private bool disableBpdOnly;
		private bool disableOpenForUpdate;
		/// <summary>
		/// With the default true, a double-click opens the document directly.
		/// </summary>
		private bool openSelectedDocumentImmediately = true;
		/// <summary>
		/// Null means every document type, as GetSearchedDocumentTypes shows.
		/// </summary>
		private ArrayList documentTypes;
		private string filenameFilter = string.Empty;
		/// <summary>
		/// int.MaxValue means the whole repository; Search replaces it with the root folder's id.
		/// </summary>
		private int searchFolderId = int.MaxValue;
		private FolderDocumentData folderDocumentData;

		public RepositorySearchControl()
		{
			Size = new Size(476, 280);
			labelName = new Label();
			labelName.Text = CoreResourceHelper.Instance.GetStringValue("pmr.search.name");
			labelName.Location = new Point(4, 8);
			labelName.Size = new Size(80, 16);

			textBoxName = new TextBox();
			textBoxName.Location = new Point(88, 4);
			textBoxName.Size = new Size(300, 20);
			textBoxName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			// Enter in the name box starts a search.
			textBoxName.KeyDown += new KeyEventHandler(textBoxName_KeyDown);

			buttonSearch = new Button();
			buttonSearch.Text = CoreResourceHelper.Instance.GetStringValue("pmr.search");
			buttonSearch.Location = new Point(396, 3);
			buttonSearch.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			buttonSearch.Click += new EventHandler(buttonSearch_Click);

			checkBoxIncludeHistory = new CheckBox();
			checkBoxIncludeHistory.Text = CoreResourceHelper.Instance.GetStringValue("pmr.search.include.history");
			checkBoxIncludeHistory.Location = new Point(88, 28);
			checkBoxIncludeHistory.Size = new Size(180, 20);

			checkBoxBpdOnly = new CheckBox();
			checkBoxBpdOnly.Text = CoreResourceHelper.Instance.GetStringValue("pmr.search.bpd.only");
			checkBoxBpdOnly.Location = new Point(272, 28);
			checkBoxBpdOnly.Size = new Size(180, 20);
			// The search starts restricted to process documents; DisableBpdOnly clears and locks
			// this.
			checkBoxBpdOnly.Checked = true;

			listViewResults = new ListView();
			listViewResults.Location = new Point(4, 52);
			listViewResults.Size = new Size(468, 180);
			listViewResults.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			listViewResults.View = View.Details;
			listViewResults.FullRowSelect = true;
			listViewResults.HideSelection = false;
			listViewResults.MultiSelect = false;
			// Row images are indices into this shared image list.
			listViewResults.SmallImageList = RepositoryImageList.Instance.ImageList;
			listViewResults.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pmr.search.column.name"), 140, HorizontalAlignment.Left);
			listViewResults.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pmr.search.column.revision"), 60, HorizontalAlignment.Left);
			listViewResults.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pmr.search.column.type"), 90, HorizontalAlignment.Left);
			listViewResults.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pmr.search.column.folder"), 120, HorizontalAlignment.Left);
			listViewResults.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pmr.search.column.filename"), 120, HorizontalAlignment.Left);
			listViewResults.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pmr.search.column.modified"), 120, HorizontalAlignment.Left);
			listViewResults.SelectedIndexChanged += new EventHandler(listViewResults_SelectedIndexChanged);
			listViewResults.DoubleClick += new EventHandler(listViewResults_DoubleClick);

			labelResult = new Label();
			labelResult.Location = new Point(4, 236);
			labelResult.Size = new Size(468, 16);
			labelResult.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

			checkBoxOpenForUpdate = new CheckBox();
			checkBoxOpenForUpdate.Text = CoreResourceHelper.Instance.GetStringValue("pmr.search.open.for.update");
			checkBoxOpenForUpdate.Location = new Point(4, 256);
			checkBoxOpenForUpdate.Size = new Size(200, 20);
			checkBoxOpenForUpdate.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;

			checkBoxCreateCopy = new CheckBox();
			checkBoxCreateCopy.Text = CoreResourceHelper.Instance.GetStringValue("pmr.search.create.copy");
			checkBoxCreateCopy.Location = new Point(208, 256);
			checkBoxCreateCopy.Size = new Size(200, 20);
			checkBoxCreateCopy.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			checkBoxCreateCopy.CheckedChanged += new EventHandler(checkBoxCreateCopy_CheckedChanged);

			Controls.Add(labelName);
			Controls.Add(textBoxName);
			Controls.Add(buttonSearch);
			Controls.Add(checkBoxIncludeHistory);
			Controls.Add(checkBoxBpdOnly);
			Controls.Add(listViewResults);
			Controls.Add(labelResult);
			Controls.Add(checkBoxOpenForUpdate);
			Controls.Add(checkBoxCreateCopy);
		}

		#region Properties

		/// <summary>
		/// True: the search is not restricted to process documents and the user cannot restrict it.
		/// </summary>
		public bool DisableBpdOnly
		{
			get { return disableBpdOnly; }
			set
			{
				disableBpdOnly = value;
				checkBoxBpdOnly.Enabled = !value;
				// Clearing the box while locking it means a disabled box cannot keep the
				// restriction on.
				if (value)
					checkBoxBpdOnly.Checked = false;
			}
		}

		/// <summary>
		/// True: the found document is never opened for update (nor as a copy).
		/// </summary>
		public bool DisableOpenForUpdate
		{
			get { return disableOpenForUpdate; }
			set
			{
				disableOpenForUpdate = value;
				checkBoxOpenForUpdate.Enabled = !value;
				checkBoxCreateCopy.Enabled = !value;
				// Both are cleared, so a locked control never opens for update or as a copy.
				if (value)
				{
					checkBoxOpenForUpdate.Checked = false;
					checkBoxCreateCopy.Checked = false;
				}
			}
		}

		/// <summary>
		/// The document type codes searched for; null: every type.
		/// </summary>
		public ArrayList DocumentTypes
		{
			get { return documentTypes; }
			set { documentTypes = value; }
		}

		/// <summary>
		/// A file name pattern (* and ? as wildcards) that the found documents' file names match.
		/// </summary>
		public string FilenameFilter
		{
			get { return filenameFilter; }
			// Null is stored as an empty string, which is passed to the search unchanged.
			set { filenameFilter = (value == null) ? string.Empty : value; }
		}

		/// <summary>
		/// The folder searched with its subfolders; int.MaxValue: the whole repository.
		/// </summary>
		public int SearchFolderId
		{
			get { return searchFolderId; }
			set { searchFolderId = value; }
		}

		public bool OpenSelectedDocumentImmediately
		{
			get { return openSelectedDocumentImmediately; }
			set { openSelectedDocumentImmediately = value; }
		}

		/// <summary>
		/// The selected document in the folder it was found in; null while nothing is selected.
		/// </summary>
		public FolderDocumentData FolderDocumentData
		{
			get { return folderDocumentData; }
			set { folderDocumentData = value; }
		}

		public bool OpenForUpdate
		{
			get { return checkBoxOpenForUpdate.Checked; }
			set { checkBoxOpenForUpdate.Checked = value; }
		}

		public bool CreateCopy
		{
			get { return checkBoxCreateCopy.Checked; }
			set { checkBoxCreateCopy.Checked = value; }
		}

		#endregion

		protected override void OnLoad(EventArgs e)
		{
			// Applied on load rather than in the constructor, so a DisableOpenForUpdate set after
			// construction still wins.
			base.OnLoad(e);
			// The repository preference decides whether documents open for update by default.
			if (!disableOpenForUpdate && !DesignMode)
				checkBoxOpenForUpdate.Checked = Configuration.OpenForUpdate;
		}

		/// <summary>
		/// Clears the search text, the results and the selection.
		/// </summary>
		public void Reset()
		{
			textBoxName.Text = string.Empty;
			listViewResults.Items.Clear();
			labelResult.Text = string.Empty;
			// Raises DocumentSelectionChanged with null.
			SetSelection(null);
		}

		/// <summary>
		/// Searches the repository with the entered name and lists the matches. Without wildcards
		/// the name matches anywhere in a document's name; an empty name matches every document.
		/// </summary>
		public void Search()
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				listViewResults.Items.Clear();
				// The selection is cleared first, so a failed search leaves nothing selected.
				SetSelection(null);

				string name = textBoxName.Text.Trim();
				// A name without wildcards is wrapped: "order" becomes "*order*", "ord*" stays as
				// it is, and an empty name becomes "**".
				if (name.IndexOf('*') < 0 && name.IndexOf('?') < 0)
					name = "*" + name + "*";

				Folder folder = new Folder();
				int folderId = searchFolderId;
				// The whole-repository value is replaced by the root folder's id; without a root
				// folder, int.MaxValue is passed on.
				if (folderId == int.MaxValue)
				{
					FolderData rootFolderData = folder.GetRootFolderData();
					if (rootFolderData != null)
						folderId = rootFolderData.FolderId;
				}

				// This control fills in only the name pattern, file name filter, history flag,
				// folder, document types and the folder id list with subfolders; the other
				// criteria are passed empty, null or DateTime.MaxValue.
				DocumentData[] documentDatas = new Document().DocumentSearch(
					name, string.Empty, string.Empty, filenameFilter, string.Empty,
					DateTime.MaxValue, DateTime.MaxValue, null, null,
					checkBoxIncludeHistory.Checked, folderId, true, GetSearchedDocumentTypes(),
					folder.GetFolderIdsForSearch(folderId, true));

				// One table is passed by reference to every GetFolderFullName call in this search.
				Hashtable folderNames = new Hashtable();
				listViewResults.BeginUpdate();
				foreach (DocumentData documentData in documentDatas)
				{
					// A match without folder is one of no folder (the trash).
					if (documentData.FolderId <= 0)
						documentData.FolderId = int.MaxValue;
					// The image reflects the document's data and its checked-out state.
					ListViewItem item = new ListViewItem(documentData.Name,
						RepositoryImageList.Instance.GetDocumentImageIndex(documentData, false, false, documentData.CheckedOut));
					item.SubItems.Add(documentData.RevisionAsString);
					item.SubItems.Add(RepositoryImageList.Instance.GetDocumentTypeAsString(documentData));
					item.SubItems.Add(folder.GetFolderFullName(documentData.FolderId, ref folderNames));
					item.SubItems.Add(documentData.Filename);
					// A modification time of DateTime.MaxValue is shown as empty.
					item.SubItems.Add(documentData.ModifiedOn == DateTime.MaxValue ? string.Empty : documentData.ModifiedOn.ToString());
					// The selection handler casts this Tag back to DocumentData.
					item.Tag = documentData;
					listViewResults.Items.Add(item);
				}
				listViewResults.EndUpdate();

				// No results gives the none-found text, and a count at or above the maximum gives
				// the limit text: with a maximum of 100, exactly 100 results show the limit text
				// instead of the count.
				if (documentDatas.Length == 0)
					labelResult.Text = CoreResourceHelper.Instance.GetStringValue("pmr.error.noSearchResults");
				else if (documentDatas.Length >= Configuration.MaximumSearchResults)
					labelResult.Text = string.Format(CoreResourceHelper.Instance.GetStringValue("pmr.error.maximumSearchResults"), Configuration.MaximumSearchResults);
				else
					labelResult.Text = string.Format(CoreResourceHelper.Instance.GetStringValue("pmr.search.result.count"), documentDatas.Length);

				// Selecting the first row raises SelectedIndexChanged, which sets
				// folderDocumentData through SetSelection.
				if (listViewResults.Items.Count > 0)
					listViewResults.Items[0].Selected = true;
			}
			catch (Exception exception)
			{
				// Errors are logged and shown, not passed on to the caller.
				PMLogger.Instance.ErrorLog(GetType(), exception.Message);
				PMLogger.Instance.DebugLog(exception);
				ExceptionUtil.Instance.ShowException(exception);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Opens the selected document (read-only unless OpenForUpdate, as a new copy with
		/// CreateCopy) when OpenSelectedDocumentImmediately is set; then raises DocumentOpened.
		/// </summary>
		/// <param name="showMessage">True: the user is told when nothing is selected.</param>
		public void OpenSelectedDocument(bool showMessage)
		{
			// With no selection nothing opens and DocumentOpened is not raised.
			if (folderDocumentData == null || folderDocumentData.DocumentData == null)
			{
				if (showMessage)
					MessageBox.Show(this, CoreResourceHelper.Instance.GetStringValue("pmr.search.no.selection"),
						CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			// When this is false there is no permission check and no open; only the event is
			// raised.
			if (openSelectedDocumentImmediately)
			{
				DocumentData documentData = folderDocumentData.DocumentData;
				// On a denied Open, the method returns without raising DocumentOpened; the denial
				// message appears only when showMessage is true.
				if (!new DocumentAccessPermission(documentData).HasPermission(RepositoryFunction.Open))
				{
					if (showMessage)
						RepositoryAccessPermission.NoPermissionMessage(RepositoryFunction.Open, documentData);
					return;
				}
				// The second argument is read-only, so it is the opposite of OpenForUpdate.
				new Document().OpenDocument(documentData, !OpenForUpdate, CreateCopy);
			}
			if (DocumentOpened != null)
				DocumentOpened();
		}

		private ArrayList GetSearchedDocumentTypes()
		{
			// With the process-only box checked, the result keeps only those process types that
			// are also in the allowed types, in GetBpdDocumentTypes' order: allowed {A, B} and
			// process {B, C} give {B}.
			ArrayList types = (documentTypes != null) ? documentTypes : Document.GetAllDocumentTypes();
			if (!checkBoxBpdOnly.Checked)
				return types;
			ArrayList bpdTypes = new ArrayList();
			foreach (object type in Document.GetBpdDocumentTypes())
			{
				if (types.Contains(type))
					bpdTypes.Add(type);
			}
			return bpdTypes;
		}

		private void SetSelection(DocumentData documentData)
		{
			// A null document clears the kept selection.
			folderDocumentData = (documentData != null) ? documentData.FolderDocumentData : null;
			if (DocumentSelectionChanged != null)
				DocumentSelectionChanged(documentData);
		}

		private void buttonSearch_Click(object sender, EventArgs e)
		{
			Search();
		}

		private void textBoxName_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				e.Handled = true;
				// SuppressKeyPress keeps the Enter key from being processed further by the text
				// box.
				e.SuppressKeyPress = true;
				Search();
			}
		}

		private void listViewResults_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Only a single selected row counts; a deselection gives null.
			SetSelection(listViewResults.SelectedItems.Count == 1 ? (DocumentData)listViewResults.SelectedItems[0].Tag : null);
		}

		private void listViewResults_DoubleClick(object sender, EventArgs e)
		{
			// A double-click opens with messages, so the user learns of a denied permission.
			if (listViewResults.SelectedItems.Count == 1)
				OpenSelectedDocument(true);
		}

		private void checkBoxCreateCopy_CheckedChanged(object sender, EventArgs e)
		{
			// A copy is a new document: opening it for update has no meaning.
			if (checkBoxCreateCopy.Checked)
				checkBoxOpenForUpdate.Checked = false;
			// Open-for-update is enabled again only when no copy is requested and it is not
			// locked.
			checkBoxOpenForUpdate.Enabled = !checkBoxCreateCopy.Checked && !disableOpenForUpdate;
		}
	}
}
