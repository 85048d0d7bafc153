/*
 * Base type for a persistent folder tree. It holds the id, parent, name, grants and modification
 * data. Child folders, documents and groups are exposed through lazy lists that are passed to
 * DBAccess.Initialize on each access. Id int.MaxValue is the trash: GetFolder builds it in memory
 * instead of loading it, and FullName returns the localized trash text for it. Concrete instances
 * are always created as TFolder.
 */
using System;
using System.Collections;

using PelvoLin.ProcessModeler.Core.Util;

using PelvoLin.ProcessModeler.Database.Transport;

namespace PelvoLin.ProcessModeler.Database.ObjectData
{
	public abstract class FolderData : CommonMembers
	{
		/// <summary>
		/// All three backing lists start empty, so the lazy properties never return null on a newly
		/// built folder.
		/// </summary>
		public FolderData()
		{
			lazyFolderList = new ArrayList();
			lazyFolderDocumentList = new ArrayList();
			lazyFolderPmgroupList = new ArrayList();
		}

		private int folderId;

		private System.Collections.IList lazyFolderList;
		
		private System.Collections.IList lazyFolderDocumentList;
		
		private System.Collections.IList lazyFolderPmgroupList;
		
		private FolderData parent;
		
		private string name;
		
		private string modifiedBy;
		
		/// <summary>
		/// New folders default to "RWD". Clone and CreateFolderDataFromExisting copy the current
		/// value.
		/// </summary>
		private string grants = "RWD";
		
		private DateTime modifiedOn = DateTime.MinValue;


		public virtual int FolderId
		{
			get { return folderId; }
			set { folderId = value; }
		}
		
		public virtual int ParentId
		{
			// A folder without a parent reports int.MaxValue as its parent id.
			get {
				if( parent == null )
					return int.MaxValue;
				else
					return parent.FolderId;
			}
		}
		
		public virtual FolderData LnParent
		{
			get { return parent; }
			set { parent = value; }
		}
		
		public virtual string Name
		{
			get { return name; }
			set { name = value; }
		}
		
		public virtual string Grants
		{
			get { return grants; }
			set { grants = value; }
		}


		public override DateTime ModifiedOn
		{
			get { return modifiedOn; }
			set { modifiedOn = value; }
		}

		public override string ModifiedBy
		{
			get { return modifiedBy; }
			set { modifiedBy = value; }
		}


		public string FullName
		{
			get
			{
				if( folderId == int.MaxValue )
					return CoreResourceHelper.Instance.GetStringValue( "pmr.trash" );
				else
					return CreateFullName( this, string.Empty );
			}
		}
		
		/// <summary>
		/// Recurses through the parent's FullName and then appends this folder's name. Example: for
		/// root "Root" and child "Sub", the child builds "Root\\" + "Sub" = "Root\\Sub". The root
		/// gives just "Root", because outer backslashes are trimmed.
		/// </summary>
		private string CreateFullName( FolderData folder, string fullName )
		{
			if( folder.LnParent != null )
				fullName = LnParent.FullName + "\\" + fullName;
			return (fullName + name).Trim( "\\".ToCharArray() );
		}


		/// <summary>
		/// Copies only the name and grants. The id, parent, modification data and lists are not
		/// copied, so the result is a new TFolder.
		/// </summary>
		public virtual FolderData Clone()
		{
			FolderData folder = new TFolder();
			folder.Name = Name;
			folder.Grants = Grants;
			return folder;
		}
		
		

		public IList Folders
		{
			get { 
				// Each read hands this folder and its backing list to DBAccess.Initialize and
				// returns that call's result.
				return DBAccess.Instance.Initialize( this, LazyFolderList );
			}
		}
		
		public IList FolderDocuments
		{
			get {
				return DBAccess.Instance.Initialize( this, LazyFolderDocumentList );
			}
		}

		public IList FolderGroups
		{
			get {
				return DBAccess.Instance.Initialize( this, LazyFolderPmgroupList );
			}
		}


		protected virtual IList LazyFolderList
		{
			get { return lazyFolderList; }
			set { lazyFolderList = value; }
		}
		
		protected virtual IList LazyFolderDocumentList
		{
			get { return lazyFolderDocumentList; }
			set { lazyFolderDocumentList = value; }
		}

		protected virtual IList LazyFolderPmgroupList
		{
			get { return lazyFolderPmgroupList; }
			set { lazyFolderPmgroupList = value; }
		}


		public static FolderData GetFolder( int id )
		{
			// The trash is never loaded from the database. A new TFolder with id int.MaxValue is
			// built on each call.
			if( id == int.MaxValue )
				return new PelvoLin.ProcessModeler.Database.Transport.TFolder( id );
			else
			return (FolderData) DBAccess.Instance.Get( typeof(PelvoLin.ProcessModeler.Database.Transport.TFolder), id );
		}

		public void RefreshFolderData()
		{
			DBAccess.Instance.Refresh( this );
		}

		public void Delete()
		{
			DBAccess.Instance.Delete( this );
		}

		/// <summary>
		/// The copy leaves FolderId at its default of 0 and shares only the name, grants and parent
		/// id with the existing folder.
		/// </summary>
		public static FolderData CreateFolderDataFromExisting( FolderData existing )
		{
			FolderData folderInfo = new PelvoLin.ProcessModeler.Database.Transport.TFolder();
			// The parent, if any, is a stub holding only its id, so the copy can be saved under the same
			// parent without loading it.
			if( existing.LnParent != null )
				folderInfo.LnParent = new PelvoLin.ProcessModeler.Database.Transport.TFolder( existing.ParentId );
			folderInfo.Grants = existing.Grants;
			folderInfo.Name = existing.Name;
			return folderInfo;
		}

		public class FolderDataFullnameComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				// Folders are ordered by String.Compare on FullName. A pair containing anything
				// other than FolderData compares as equal.
				if( x is FolderData && y is FolderData )
					return (String.Compare(((FolderData) x).FullName, ((FolderData) y).FullName));
				return (0);
			}
		}
	}
}
