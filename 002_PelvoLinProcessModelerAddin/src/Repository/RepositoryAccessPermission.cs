/*
 * Decides which repository actions the current user may perform, and shows the related error and
 * confirmation dialogs. Constructing a RepositoryAccessPermission probes the configured connection
 * and raises a connection level step by step: server reachable, version accepted, user accepted,
 * license accepted. The level is cached in static fields keyed by the connection id, so later
 * instances reuse it unless a refresh is requested or the connection changes.
 * FolderAccessPermission narrows the user's permission by the folder's group grant.
 * DocumentAccessPermission narrows it further by document grants, check-out state, location and a
 * licensed feature. Each HasPermission maps a RepositoryFunction to the flags that function needs.
 */
using System;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Collections;

using PelvoLin.ProcessModeler.Common.BackgroundProgress;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Core.Exception;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Addin.Repository.Util;
using PelvoLin.ProcessModeler.Addin.Repository.Code;

namespace PelvoLin.ProcessModeler.Addin.Repository {
	public class RepositoryAccessPermission {

		/// <summary>
		/// The values are ordered, and UpdateConnectionLevel climbs them in this order. The stored
		/// level is the last check passed, and ServerUnavailable is the default for a fresh
		/// instance.
		/// </summary>
		public enum ConnectionLevel {
			ServerUnavailable, ServerAvailable, ValidVersion, ValidUser, ValidLicense
		}


		/// <summary>
		/// Null when creating Access threw; UpdateConnectionLevel then treats the server as
		/// unavailable.
		/// </summary>
		private Access access;
		private ConnectionLevel connectionLevel;
		/// <summary>
		/// Starts as None, so a skipped or failed check leaves the instance without rights.
		/// </summary>
		private Permission userPermission = Permission.None();
		/// <summary>
		/// Stays int.MaxValue until the current user's data is loaded; FolderAccessPermission
		/// passes it to the folder grant lookup.
		/// </summary>
		private int currentUserId = int.MaxValue;

		/// <summary>
		/// Id of the connection last probed with a usable Access, or null after a failed Access or
		/// ResetCurrentConnectionId. Shared by all instances.
		/// </summary>
		private static string currentConnectionId;
		/// <summary>
		/// Level reached by the last full probe, copied into instances that skip probing.
		/// </summary>
		private static ConnectionLevel lastCheckedConnectionLevel;
		/// <summary>
		/// Set only when a probe reaches ValidLicense; it is never cleared here.
		/// </summary>
		private static string repositoryId = null;

		/// <summary>
		/// Guards against nested probing. An instance constructed while a check runs skips Init
		/// entirely and keeps its defaults: level ServerUnavailable and permission None.
		/// </summary>
		private static bool checkInProgress = false;


		public RepositoryAccessPermission() {
			Init(false);
		}

		/// <summary>
		/// Passing true refreshes server availability and forces a full probe, which may show error
		/// dialogs.
		/// </summary>
		public RepositoryAccessPermission(bool refreshServerAvailability) {
			Init(refreshServerAvailability);
		}

		/// <summary>
		/// The checks run in priority order. A user who passed every check except the license is
		/// reported as unlicensed; any lower level is reported as an error.
		/// </summary>
		public string GetConnectionStateAsString() {
			if (Configuration.UseRepository == false && ConnectionConfigurations.IsAdmin == false) {
				return CoreResourceHelper.Instance.GetStringValue("pmr.connection.state.offline");
			} else if (RepositoryAccess) {
				return CoreResourceHelper.Instance.GetStringValue("pmr.connection.state.connected");
			} else if (connectionLevel == ConnectionLevel.ValidUser) {
				return CoreResourceHelper.Instance.GetStringValue("pmr.connection.state.unlicensed");
			} else {
				return CoreResourceHelper.Instance.GetStringValue("pmr.connection.state.error");
			}
		}

		/// <summary>
		/// Returns at once without a connection configuration, leaving the instance at its
		/// defaults.
		/// </summary>
		private void Init(bool refreshServerAvailability) {

			if (DBAccess.Instance.ConnectionConfiguration == null)
				return;

			if (!checkInProgress) {
				checkInProgress = true;
				try {

					ConnectionConfigurations connectionConfigurations = new ConnectionConfigurations();

					// Admin connections are probed even when UseRepository is off.
					bool useRepository = ConnectionConfigurations.IsAdmin || Configuration.UseRepository;
					bool hasConnections = !connectionConfigurations.IsEmpty;

					if (useRepository && hasConnections) {

						try {
							if (refreshServerAvailability) {
								// The wait cursor is reset in the catch below as well, so a
								// failing refresh does not leave it showing.
								Cursor.Current = Cursors.WaitCursor;
								DBAccess.RefreshServerAvailability();
								Cursor.Current = Cursors.Default;
							}
							access = new Access();
						} catch (Exception ex) {
							PMLogger.Instance.ErrorLog(GetType(), ex.Message);
							PMLogger.Instance.DebugLog(ex);
							Cursor.Current = Cursors.Default;
							access = null;
						}

						// A probe runs when forced, when Access could not be built, or when the
						// connection id differs from the cached one. Example: the first instance
						// for connection A probes and stores A; the next instance on A without
						// refresh copies the cached level without showing dialogs. A probe that
						// fails at the version or license step still stores the id, so that failed
						// level is reused until a refresh or reset.
						if (refreshServerAvailability || access == null || currentConnectionId != DBAccess.Instance.ConnectionConfiguration.Id) {
							UpdateConnectionLevel(access);
							lastCheckedConnectionLevel = connectionLevel;
							currentConnectionId = (access == null) ? null : DBAccess.Instance.ConnectionConfiguration.Id;
						} else {
							connectionLevel = lastCheckedConnectionLevel;
						}

						// Permissions load only at ValidLicense. Admins get everything without a
						// user lookup.
						if (RepositoryAccess) {
							if (ConnectionConfigurations.IsAdmin) {
								userPermission = Permission.All();
							} else {
								UserData currentUserData = new User().GetCurrentUserData();
								if (currentUserData != null) {
									Hashtable groupList = new Group().GetGroupDatasOfUsers(currentUserData.UserId);
									bool seeTrash = false;
									// Trash is visible if any of the user's groups has exactly R,
									// RW or RWD; the comparison is case-sensitive. Other values,
									// or no groups at all, leave it false.
									foreach (GroupData groupData in groupList.Values) {
										if (groupData.Privilege.Equals("R") || groupData.Privilege.Equals("RW") || groupData.Privilege.Equals("RWD")) {
											seeTrash = true;
											break;
										}
									}
									// If no user data is returned, the user id stays int.MaxValue
									// and the permission stays None.
									currentUserId = currentUserData.UserId;
									userPermission = new Permission(currentUserData.Privilege);
									userPermission.SeeTrash = seeTrash;
								}
							}
						}
					}
				} catch (Exception ex) {
					PMLogger.Instance.ErrorLog(GetType(), ex.Message);
					PMLogger.Instance.DebugLog(ex);
				}
				checkInProgress = false;
			}
		}

		/// <summary>
		/// Each failed step shows a dialog and returns false, leaving connectionLevel at the last
		/// step passed. Init reads connectionLevel rather than the return value.
		/// </summary>
		private bool UpdateConnectionLevel(Access access) {

			try {

				// The server check comes before any change to the level, so an unreachable server
				// keeps whatever level the instance already had.
				if (access == null || access.GetServerAvailability() != DBAccess.ServerAvailabilityStatus.Available) {
					MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pmr.error.serverNotAvailable"), CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

				connectionLevel = ConnectionLevel.ServerAvailable;

				// check version
				string versionMessage = access.CheckRepositoryVersion();
				// An empty string means the version is accepted; any other text is the error to
				// display.
				if (!versionMessage.Equals(string.Empty)) {
					MessageBox.Show(versionMessage, CoreResourceHelper.Instance.GetStringValue("pmr.version.error.title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

				connectionLevel = ConnectionLevel.ValidVersion;

				// check access
				if (!ConnectionConfigurations.IsAdmin) {

					UserData currentUser = new User().GetCurrentUserData();
					ConnectionConfig connection = DBAccess.Instance.ConnectionConfiguration;

					// currentConnectionId is still the id from the previous probe, because Init
					// updates it only after this method returns.
					string userMessage = access.CheckRepositoryUser(currentUser, connection.PmUserPassword, currentConnectionId, connection);
					if (!userMessage.Equals(string.Empty)) {
						MessageBox.Show(userMessage, CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;
					}

				} else {
					if (!DBAccess.Instance.IsDbAdmin()) {
						// {0} in the resource text is replaced by the connection's login.
						MessageBox.Show(CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.no.admin.rights").Replace("{0}", DBAccess.Instance.ConnectionConfiguration.UserLogin), CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;
					}
				}

				connectionLevel = ConnectionLevel.ValidUser;

				// check license
				string licenseMessage = access.CheckRepositoryLicense();
				if (!licenseMessage.Equals(string.Empty)) {
					MessageBox.Show(licenseMessage, CoreResourceHelper.Instance.GetStringValue("repository.error.license.dialog.title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

				connectionLevel = ConnectionLevel.ValidLicense;

				// get repository ID
				repositoryId = access.GetRepositoryId(ConnectionConfigurations.IsAdmin);

				// patch Repository if not patched
				RepositoryPatcher.Instance.Patch();



			} catch (Exception ex) {
				// Only RepositoryException messages reach the user; other failures are logged
				// only. The level stays at the step reached.
				PMLogger.Instance.ErrorLog(GetType(), ex.Message);
				PMLogger.Instance.DebugLog(ex);
				PMLogger.Instance.InfoLog(CoreResourceHelper.Instance.GetStringValue("pmr.repository"));
				if (ex is RepositoryException)
					MessageBox.Show(ex.Message, CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			return true;
		}

		public string GetServerVersion() {
			// Falls back to the "unknown" resource text only when no DBAccess instance exists.
			if (DBAccess.Instance != null)
				return DBAccess.Instance.GetServerVersion();
			return CoreResourceHelper.Instance.GetStringValue("pmr.version.unknown.short");
		}

		public static String RepositoryId {
			get {
				return repositoryId;
			}
		}

		protected bool RepositoryAccess {
			get {
				return connectionLevel == ConnectionLevel.ValidLicense;
			}
		}

		/// <summary>
		/// ChangeLicense is also allowed at ValidUser, so a user who failed only the license check
		/// can reach it.
		/// </summary>
		public virtual bool HasPermission(RepositoryFunction repositoryFunction) {
			switch (repositoryFunction) {
				case RepositoryFunction.ChangeLicense:
					return connectionLevel == ConnectionLevel.ValidUser || connectionLevel == ConnectionLevel.ValidLicense;
				default:
					return RepositoryAccess;
			}
		}

		protected virtual Permission UserPermission {
			get {
				return userPermission;
			}
		}

		protected int CurrentUserId {
			get {
				return currentUserId;
			}
		}

		/// <summary>
		/// Forces the next constructed instance to probe again, even without a refresh.
		/// </summary>
		public static void ResetCurrentConnectionId() {
			currentConnectionId = null;
		}

		public static void FolderAccessDeniedMessage(object item) {
			RepositoryAccessPermission.FolderAccessDeniedMessage(null, item);
		}

		/// <summary>
		/// If the resource text is missing, nothing is shown. item must be non-null, because {0} is
		/// replaced with its ToString().
		/// </summary>
		public static void FolderAccessDeniedMessage(IWin32Window windowOwner, object item) {
			string message = CoreResourceHelper.Instance.GetStringValue("pmr.error.folder.access.denied");
			if (message != null) {
				message = message.Replace("{0}", item.ToString());
				System.Windows.Forms.MessageBox.Show(windowOwner, message, CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public static void DocumentAccessDeniedMessage(object item) {
			RepositoryAccessPermission.DocumentAccessDeniedMessage(null, item);
		}

		public static void DocumentAccessDeniedMessage(IWin32Window windowOwner, object item) {
			string message = CoreResourceHelper.Instance.GetStringValue("pmr.error.document.access.denied");
			if (message != null) {
				message = message.Replace("{0}", item.ToString());
				System.Windows.Forms.MessageBox.Show(windowOwner, message, CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public static void NoPermissionMessage(RepositoryFunction repositoryFunction, ArrayList items) {
			RepositoryAccessPermission.NoPermissionMessage(null, repositoryFunction, items);
		}

		/// <summary>
		/// Each item becomes a line starting with CRLF; for example, items A and B give
		/// "\r\nA\r\nB". An empty list gives an empty string. The text is then passed on as the
		/// item.
		/// </summary>
		public static void NoPermissionMessage(IWin32Window windowOwner, RepositoryFunction repositoryFunction, ArrayList items) {
			string selectedItemsListAsString = "";
			foreach (object selectedItem in items) {
				selectedItemsListAsString += "\r\n" + selectedItem.ToString();
			}
			RepositoryAccessPermission.NoPermissionMessage(windowOwner, repositoryFunction, selectedItemsListAsString);
		}

		public static void NoPermissionMessage(RepositoryFunction repositoryFunction, object item) {
			RepositoryAccessPermission.NoPermissionMessage(null, repositoryFunction, item);
		}

		/// <summary>
		/// A null message, for a function with no mapped wording, shows nothing. Progress forms
		/// display the message themselves; a null owner gives an unowned MessageBox.
		/// </summary>
		public static void NoPermissionMessage(IWin32Window windowOwner, RepositoryFunction repositoryFunction, object item) {
			string message = GetNoPermissionMessage(repositoryFunction, item);
			if (message != null) {
				if ((windowOwner != null) && (windowOwner is AdvancedProgessForm)) {
					((AdvancedProgessForm)windowOwner).ShowMessage(message, CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				} else {
					System.Windows.Forms.MessageBox.Show(windowOwner, message, CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}


		/// <summary>
		/// {0} becomes the read, write or delete wording and {1} the item. Functions not listed
		/// return null.
		/// </summary>
		public static string GetNoPermissionMessage(RepositoryFunction repositoryFunction, object item) {
			string functionString = null;
			string message = CoreResourceHelper.Instance.GetStringValue("pmr.error.no.permission");

			switch (repositoryFunction) {
				case RepositoryFunction.Copy:
				case RepositoryFunction.Open:
				case RepositoryFunction.CopyToFileSystem:
					functionString = CoreResourceHelper.Instance.GetStringValue("pmr.error.permission.read");
					break;
				case RepositoryFunction.ChangeProperties:
				case RepositoryFunction.Save:
				case RepositoryFunction.Paste:
				case RepositoryFunction.CreateUniqueCopy:
				case RepositoryFunction.PasteUniqueCopy:
				case RepositoryFunction.CloseRevision:
				case RepositoryFunction.OpenRevision:
				case RepositoryFunction.UpdateToHeadRevision:
					functionString = CoreResourceHelper.Instance.GetStringValue("pmr.error.permission.write");
					break;
				case RepositoryFunction.Cut:
				case RepositoryFunction.Delete:
				case RepositoryFunction.ChangeGrants:
					functionString = CoreResourceHelper.Instance.GetStringValue("pmr.error.permission.delete");
					break;
			}

			if (functionString != null && message != null) {
				message = message.Replace("{0}", functionString);
				message = message.Replace("{1}", item.ToString());
				return message;
			}
			return null;
		}

		public static bool ConfirmDeleteFolder() {
			return ConfirmDeleteFolder(null);
		}

		/// <summary>
		/// True only when the user chooses OK, whether asked through the progress form or a plain
		/// MessageBox.
		/// </summary>
		public static bool ConfirmDeleteFolder(AdvancedProgessForm windowOwner) {
			if (windowOwner != null) {
				return windowOwner.ShowMessage(CoreResourceHelper.Instance.GetStringValue("pmr.confirm.deleteFolder"), CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK;
			}
			return MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pmr.confirm.deleteFolder"), CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK;
		}

		public static bool ConfirmRevertDocument() {
			return MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pmr.confirm.revertDocument"), CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK;
		}

	}

	/// <summary>
	/// The base constructor runs Init first, so UserPermission and CurrentUserId are ready when the
	/// FolderId setter runs.
	/// </summary>
	public class FolderAccessPermission : RepositoryAccessPermission {

		private int folderId;
		private Permission folderPermission = Permission.None();

		public FolderAccessPermission(int folderId) {
			FolderId = folderId;
		}

		public int FolderId {
			get {
				return folderId;
			}
			set {
				// Recomputes only on change. Because folderId defaults to 0, setting 0 on a new
				// instance keeps folderPermission at None.
				if (folderId != value) {
					folderId = value;
					if (ConnectionConfigurations.IsAdmin) {
						folderPermission = Permission.All();
					} else if (folderId == int.MaxValue) {
						folderPermission = new Permission(UserPermission);
					} else {
						folderPermission = Permission.Lesser(UserPermission, new Folder().GetFolderGroupPermission(folderId, CurrentUserId));
					}
				}
			}
		}

		protected Permission FolderPermission {
			get {
				return folderPermission;
			}
		}

		/// <summary>
		/// Every case needs RepositoryAccess. Actions that add to, copy from or change folder
		/// content are refused for int.MaxValue. Unlisted functions, including ChangeLicense,
		/// return false here, unlike the base class.
		/// </summary>
		public override bool HasPermission(RepositoryFunction repositoryFunction) {

			switch (repositoryFunction) {
				case RepositoryFunction.Search: return (RepositoryAccess && folderPermission.Read);
				case RepositoryFunction.Open: return (RepositoryAccess && folderPermission.Read);
				case RepositoryFunction.New: return (RepositoryAccess && folderPermission.Write && !(folderId == int.MaxValue));
				case RepositoryFunction.Cut: return (RepositoryAccess && folderPermission.Delete);
				case RepositoryFunction.Copy: return (RepositoryAccess && folderPermission.Read && !(folderId == int.MaxValue));
				case RepositoryFunction.CopyToFileSystem: return (RepositoryAccess && folderPermission.Read && !(folderId == int.MaxValue));
				case RepositoryFunction.Paste: return (RepositoryAccess && folderPermission.Write && !(folderId == int.MaxValue));
				case RepositoryFunction.PasteUniqueCopy: return (RepositoryAccess && folderPermission.Write && !(folderId == int.MaxValue));
				case RepositoryFunction.Save: return (RepositoryAccess && folderPermission.Write && !(folderId == int.MaxValue));
				case RepositoryFunction.Delete: return (RepositoryAccess && folderPermission.Delete && !(folderId == int.MaxValue));
				case RepositoryFunction.Properties: return (RepositoryAccess);
				case RepositoryFunction.ChangeProperties: return (RepositoryAccess && folderPermission.Write);
				case RepositoryFunction.ChangeGrants: return (RepositoryAccess && folderPermission.Delete && !(folderId == int.MaxValue));
				// Admins see the trash whatever the folder grants.
				case RepositoryFunction.CanSeeTrash: return (RepositoryAccess && (folderPermission.SeeTrash || ConnectionConfigurations.IsAdmin));
				default: return false;
			}
		}

	}

	/// <summary>
	/// The document permission is derived from the folder permission, so FolderId must be set
	/// before Init runs.
	/// </summary>
	public class DocumentAccessPermission : FolderAccessPermission {

		private DocumentData documentData;
		private Permission documentPermission = Permission.None();

		/// <summary>
		/// base(0) leaves the folder permission at None until FolderId is set here. A null
		/// documentData leaves all permissions at None, and HasPermission then refuses everything.
		/// </summary>
		public DocumentAccessPermission(DocumentData documentData)
			: base(0) {
			if (documentData != null) {
				if (documentData.Location != DocumentLocation.Repository) {
					// A document outside the current table (a restore or history copy) takes its folder from the first folder link
					// of LnDocument, and its grants are read through LnDocument as well.
					if (documentData.LnDocument.FolderDocuments.Count > 0) {
						// The first link is cast to FolderDocumentData.
						FolderId = ((FolderDocumentData)documentData.LnDocument.FolderDocuments[0]).FolderId;
					} else {
						FolderId = int.MaxValue; // the document is edited outside the repository, for example added to change requests, by users without repository access
					}
					// The field, and every later check in HasPermission, then uses LnDocument
					// rather than the passed document.
					Init(documentData.LnDocument);
				} else {
					// A FolderId of zero or less becomes int.MaxValue; for example, 0 becomes
					// int.MaxValue, so the user's own permission is used.
					FolderId = (documentData.FolderId > 0) ? documentData.FolderId : int.MaxValue;
					Init(documentData);
				}
			}
		}

		/// <summary>
		/// folderId is used as given, with no mapping to int.MaxValue. Passing 0 leaves the folder
		/// permission at None, because the setter sees no change.
		/// </summary>
		public DocumentAccessPermission(DocumentData documentData, int folderId)
			: base(folderId) {
			Init(documentData);
		}

		private void Init(DocumentData documentData) {
			this.documentData = documentData;
			if (documentData != null) {
				// The folder permission is combined through Permission.Lesser with the document's
				// grants in that folder.
				documentPermission = Permission.Lesser(FolderPermission, new Permission(new Folder().GetFolderDocumentGrants(FolderId, documentData.DocumentId)));
				// The document's own Write and Delete are cleared when another user has it checked
				// out (admins exempt), and also for any restore or history copy. Read stays,
				// so such documents can still be opened and copied but not saved or deleted.
				if ((!ConnectionConfigurations.IsAdmin && documentData.CheckedOutByAnotherUser) || documentData.Location != DocumentLocation.Repository) {
					documentPermission.Write = false;
					documentPermission.Delete = false;
				}
				// Type 2000 without the licensed Package feature loses every right, Read included.
				if (documentData.Type == 2000 && LicenseManager.GetInstance().IsExecutable(Feature.Package) == false) {
					documentPermission = Permission.None();
				}
			}
		}

		/// <summary>
		/// A null document refuses every function.
		/// </summary>
		public override bool HasPermission(RepositoryFunction repositoryFunction) {
			if (documentData == null)
				return false;

			switch (repositoryFunction) {

				case RepositoryFunction.Open: return (RepositoryAccess && documentPermission.Read && !(FolderId == int.MaxValue));
				// Revert needs Write and a check-out by the current user; admins may revert
				// anyone's check-out.
				case RepositoryFunction.Revert: return (RepositoryAccess && documentPermission.Write && ((documentData.CheckedOutByCurrentUser) || (ConnectionConfigurations.IsAdmin && documentData.CheckedOut)) && !(FolderId == int.MaxValue));
				case RepositoryFunction.Cut: return (RepositoryAccess && documentPermission.Delete);
				case RepositoryFunction.Copy: return (RepositoryAccess && documentPermission.Read && !(FolderId == int.MaxValue));
				case RepositoryFunction.CopyToFileSystem: return (RepositoryAccess && documentPermission.Read && FolderId != int.MaxValue && documentData.Type != 2000);
				case RepositoryFunction.Save: return (RepositoryAccess && documentPermission.Write && !(FolderId == int.MaxValue));
				// Admins may delete even without the Delete grant or a folder, but they still need
				// RepositoryAccess.
				case RepositoryFunction.Delete: return (RepositoryAccess && ((documentPermission.Delete && FolderId != int.MaxValue) || ConnectionConfigurations.IsAdmin));
				// Export and Import apply only to type 2000 and are refused to admins. Import also
				// requires the current document, which the write rule already implies.
				case RepositoryFunction.Export: return (RepositoryAccess && documentPermission.Read && documentData.Type == 2000 && FolderId != int.MaxValue && !ConnectionConfigurations.IsAdmin);
				case RepositoryFunction.Import: return (RepositoryAccess && documentPermission.Write && documentData.Type == 2000 && documentData.Location == DocumentLocation.Repository && FolderId != int.MaxValue && !ConnectionConfigurations.IsAdmin);
				case RepositoryFunction.History: return (RepositoryAccess && documentPermission.Read && !(FolderId == int.MaxValue));
				case RepositoryFunction.Properties: return (RepositoryAccess);
				case RepositoryFunction.ChangeProperties: return (RepositoryAccess && documentPermission.Write && !(FolderId == int.MaxValue));
				// Goes through FolderAccessPermission.HasPermission, so the folder's Delete grant
				// is also required.
				case RepositoryFunction.ChangeGrants: return (base.HasPermission(repositoryFunction) && (documentPermission.Delete || ConnectionConfigurations.IsAdmin) && !(FolderId == int.MaxValue));
				// A revision can be opened only when nobody has the document checked out.
				case RepositoryFunction.OpenRevision: return (RepositoryAccess && documentPermission.Write && !documentData.CheckedOut && !(FolderId == int.MaxValue));
				// Closing needs a check-out by the current user, unless the caller is an admin.
				case RepositoryFunction.CloseRevision: return (RepositoryAccess && documentPermission.Write && ((documentData.CheckedOutByCurrentUser) || (ConnectionConfigurations.IsAdmin)) && !(FolderId == int.MaxValue));
				// Branching checks the folder's Write, not the document's, since the branch is
				// created in the folder. It is allowed when the document is not checked out, or
				// when it is a restore or history copy.
				case RepositoryFunction.NewBranch: return (RepositoryAccess && documentPermission.Read && FolderPermission.Write && (!documentData.CheckedOut || documentData.Location != DocumentLocation.Repository) && !(FolderId == int.MaxValue));
				// Only a history copy can become the head revision.
				case RepositoryFunction.UseAsHeadRevision: return (RepositoryAccess && documentPermission.Read && FolderPermission.Write && documentData.Location == DocumentLocation.History && !(FolderId == int.MaxValue));
				case RepositoryFunction.CreateUniqueCopy: return (RepositoryAccess && documentPermission.Read && FolderPermission.Write && !(FolderId == int.MaxValue));
				// Unlike References, this does not check FolderId, so documents outside folders
				// qualify.
				case RepositoryFunction.Referencing: return (RepositoryAccess && documentPermission.Read && documentData.Type != 2000);
				case RepositoryFunction.References: return (RepositoryAccess && documentPermission.Read && !(FolderId == int.MaxValue) && Document.IsBpdDocumentType(documentData.Type));
				// Updating to head needs the document not to be checked out.
				case RepositoryFunction.UpdateToHeadRevision: return (RepositoryAccess && documentPermission.Write && !documentData.CheckedOut && !(FolderId == int.MaxValue));

				// Functions handled only by the folder class, such as Search, New, Paste and
				// CanSeeTrash, are refused for documents.
				default: return false;
			}
		}

	}

}
