/*
 * Holds a reference to a document either as a file path or as a repository name, GUID and
 * revision, and converts it to and from one string. Every setter and Init call Reset first, so at
 * most one kind is held at a time, and the string form is parsed back by Init. A repository
 * reference can be exported to a temporary file for use as an ordinary file.
 */
using System;

namespace PelvoLin.ProcessModeler.Addin.Util
{
	/// <summary>
	/// Enthält eine Referenz auf ein Dokument. Das Dokument kann direkt im Dateisystem liegen, oder aber aus einer Datenbank stammen. In beiden Fällen wird ein eindeutiger String zurückgeliefert, mit dem jeweils verwiesen wird.
	/// </summary>
	public class FileReference
	{
		/// <summary>
		/// A repository string looks like &lt;Repository;name;guid;revision&gt;, the revision
		/// written with its string conversion.
		/// </summary>
		private const string REPOSITORY_REFERENCE_PREFIX = "<Repository;";
		private const char REPOSITORY_REFERENCE_SEPARATOR = ';';
		private const string REPOSITORY_REFERENCE_POSTFIX = ">";

		private string repositoryRefName;
		private string repositoryRefGuid;
		private Database.ObjectData.Revision repositoryRefRevision;
		private string fileSystemRef = String.Empty;

		public FileReference()
		{
		}

		/// <summary>
		/// ctor the FileReference
		/// </summary>
		/// <param name="fileReference">File Reference String (e.g. result of FileReferenceString)</param>
		public FileReference(string fileReference)
		{
			this.Init(fileReference);
		}

		/// <summary>
		/// Copy Constructor.
		/// </summary>
		/// <param name="other">Other Instance</param>
		public FileReference(FileReference other)
		{
			this.Copy(other);
		}

		public virtual object Clone()
		{
			return new FileReference(this);
		}

		public void Copy(FileReference other)
		{
			this.Reset();
			if (other != null)
			{
				this.fileSystemRef = other.fileSystemRef;
				this.repositoryRefName = other.repositoryRefName;
				this.repositoryRefGuid = other.repositoryRefGuid;
				// The revision is cloned so the copy does not share it; a null other leaves the
				// reference empty.
				this.repositoryRefRevision = other.repositoryRefRevision == null ? null : (Database.ObjectData.Revision)other.repositoryRefRevision.Clone();
			}
		}

		public string FileSystemRef
		{
			get
			{
				return this.fileSystemRef;
			}
		}

		public string RepositoryRefName
		{
			get
			{
				return this.repositoryRefName;
			}
		}

		public string RepositoryRefGuid
		{
			get
			{
				return this.repositoryRefGuid;
			}
		}

		public Database.ObjectData.Revision RepositoryRefRevision
		{
			get
			{
				return this.repositoryRefRevision;
			}
		}
	
		public bool IsRepositoryReference
		{
			get
			{
				// All three parts must be set; a partly set repository reference counts as none.
				return this.repositoryRefName != null && this.repositoryRefGuid != null && this.repositoryRefRevision != null;
			}
		}

		public bool IsEmpty
		{
			get
			{
				// A partly set repository reference with no path is therefore empty too.
				return !this.IsRepositoryReference && !(this.fileSystemRef != String.Empty);
			}
		}

		public void SetReference(string filePath)
		{
			this.Reset();
			// A null path leaves the reference empty.
			if (filePath != null)
				this.fileSystemRef = filePath;
		}

		public void SetReference(string repositoryRefName, string repositoryGuid, Database.ObjectData.Revision repositoryRevision)
		{
			this.Reset();
			this.repositoryRefName = repositoryRefName;
			this.repositoryRefGuid = repositoryGuid;
			this.repositoryRefRevision = repositoryRevision;
		}

		public string FileReferenceString
		{
			get
			{
				// When all three repository parts are set, the path is not used.
				if (this.IsRepositoryReference)
				{
					return FileReference.REPOSITORY_REFERENCE_PREFIX + this.repositoryRefName + FileReference.REPOSITORY_REFERENCE_SEPARATOR + this.repositoryRefGuid + FileReference.REPOSITORY_REFERENCE_SEPARATOR + this.repositoryRefRevision + FileReference.REPOSITORY_REFERENCE_POSTFIX;
				}
				return this.fileSystemRef;
			}
			set
			{
				this.Init(value);
			}
		}

		private void Init(string fileReference)
		{
			this.Reset();
			if ((fileReference != null) &&
				(fileReference.StartsWith(FileReference.REPOSITORY_REFERENCE_PREFIX)) &&
				(fileReference.EndsWith(FileReference.REPOSITORY_REFERENCE_POSTFIX)))
			{
				// Replace drops the prefix and every > wherever they occur, not only at the ends.
				string internalRef = fileReference.Replace(FileReference.REPOSITORY_REFERENCE_PREFIX, "");
				internalRef = internalRef.Replace(FileReference.REPOSITORY_REFERENCE_POSTFIX, "");
				string[] splittedRef = internalRef.Split(FileReference.REPOSITORY_REFERENCE_SEPARATOR);
				// For example <Repository;A;B;7> leaves A;B;7, three parts; any other count, as
				// from a semicolon inside the name, leaves the reference empty instead of turning
				// it into a path.
				if (splittedRef.Length == 3)
				{
					this.SetReference(splittedRef[0], splittedRef[1], new Database.ObjectData.Revision(splittedRef[2]));
				}
			}
			else
			{
				// Any other string, including one with the prefix but no closing >, is kept as a
				// path.
				this.SetReference(fileReference);
			}
		}

		public void Reset()
		{
			this.fileSystemRef = String.Empty;
			this.repositoryRefGuid = null;
			this.repositoryRefName = null;
			this.repositoryRefRevision = null;
		}

		/// <summary>
		/// Returns a reference to a 'temporary' copy of this filereference.
		/// Works only for RepositoryReferences! FileSystemReferences return null.
		/// </summary>
		/// <returns></returns>
		public string GetTemporaryRepositoryFile()
		{
			if (this.IsRepositoryReference)
			{
				Database.ObjectData.DocumentData doc = new Repository.Code.Document().GetDocumentDataByGuidAndRevision(this.repositoryRefGuid, this.repositoryRefRevision);
				if (doc != null)
				{
					// The temporary file is built from the stored document's file name.
					string tempFile = Common.Util.FileManagement.GetTemporaryFile(doc.Filename, true);
					if (new Repository.Util.RepositoryExport().Export(tempFile, doc))
					{
						return tempFile;
					}
				}
			}
			// Null for path references, unknown documents and failed exports alike.
			return null;
		}
	}
}
