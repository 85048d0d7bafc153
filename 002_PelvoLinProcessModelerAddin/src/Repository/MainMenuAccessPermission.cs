/*
 * Decides which repository main-menu functions are enabled by combining the inherited repository
 * access and user permission with the state of the current document. The constructor builds a
 * Permission from UserPermission and narrows its write right by read-only flags. It also records
 * whether a document is active, opened and checked out. HasPermission then tests each function
 * against these flags.
 */
using PelvoLin.ProcessModeler.Database;

namespace PelvoLin.ProcessModeler.Addin.Repository
{
	public class MainMenuAccessPermission : RepositoryAccessPermission
	{
		private bool isBpd;
		private bool documentActive;
		private bool documentOpened;
		private bool documentCheckedOut;
		private bool documentCheckedOutByCurrentUser;
        private Permission mainMenuPermission;

		public MainMenuAccessPermission(RepositoryDocument repositoryDocument, bool readOnly, bool isBpd)
		{
			this.isBpd = isBpd;
			// A null document leaves every document flag false, so Save, Revert, Release, Delete,
			// Properties and the BPD-only functions report false.
			this.documentActive = (repositoryDocument != null);
			this.documentOpened = false;
			this.documentCheckedOut = false;
			this.documentCheckedOutByCurrentUser = false;
            mainMenuPermission = new Permission(UserPermission);
            if (repositoryDocument != null) {
                // Runs before the document's ReadOnly is read on the next line, and receives the
                // write right before it is narrowed.
                repositoryDocument.DetermineAccessMode(mainMenuPermission.Write);
                // Write survives only if the user may write, the document is not read-only and the
                // caller passed readOnly false; for example, user write true with readOnly true
                // gives false.
                mainMenuPermission.Write = mainMenuPermission.Write && (!repositoryDocument.ReadOnly && !readOnly);
                this.documentOpened = (repositoryDocument.DocumentData != null);
                this.documentCheckedOut = repositoryDocument.DocumentCheckedOut;
                this.documentCheckedOutByCurrentUser = repositoryDocument.DocumentCheckedOutByCurrentUser;
            }
        }
		

		protected bool Read
		{
            get { return mainMenuPermission.Read; }
        }

		protected bool Write
		{
            get { return mainMenuPermission.Write; }
		}

		protected bool Delete
		{
            get { return mainMenuPermission.Delete; }
		}

        public override bool HasPermission(RepositoryFunction repositoryFunction) {
			switch (repositoryFunction) {
				case RepositoryFunction.Explore:
					return (this.RepositoryAccess && this.Read);

				case RepositoryFunction.Open:
					return (this.RepositoryAccess && this.Read);

                case RepositoryFunction.Save:
                    return (this.RepositoryAccess && this.Write && this.documentActive);

                case RepositoryFunction.Revert:
                    // Revert needs a checkout by the current user, while Release below needs an
                    // administrator and accepts any checkout.
                    return (this.RepositoryAccess && this.Write && this.documentOpened && this.documentCheckedOutByCurrentUser);

                case RepositoryFunction.Release:
                    return (this.RepositoryAccess && Database.Configuration.ConnectionConfigurations.IsAdmin && this.Write && this.documentOpened && this.documentCheckedOut);

				case RepositoryFunction.Delete:
					return (this.RepositoryAccess && this.Delete && this.documentOpened);

				case RepositoryFunction.Properties:
					return (this.RepositoryAccess && this.Read && this.documentOpened);

				case RepositoryFunction.References:
					return (this.RepositoryAccess && this.Read && this.documentActive && this.isBpd);

				case RepositoryFunction.Options:
					// Options is enabled even without repository access.
					return true;

				case RepositoryFunction.ImportRiskControl:
					// Risk-control import and export use the unnarrowed user permission, so
					// read-only documents do not affect them.
					return (this.RepositoryAccess && this.UserPermission.Write);

				case RepositoryFunction.ExportRiskControl:
					return (this.RepositoryAccess && this.UserPermission.Read);

                case RepositoryFunction.ExportWorkDescription:
				case RepositoryFunction.ExportRcm:
					return (this.RepositoryAccess && this.Read && this.documentActive && this.isBpd);

				case RepositoryFunction.AssigneRiskControl:
					return (this.RepositoryAccess && this.Write && this.documentActive && this.isBpd);

				// Any function not listed is denied.
				default:
					return false;
			}
		}
    }
}
