using System.Collections;
using PelvoLin.ProcessModeler.Database.Transport;

namespace PelvoLin.ProcessModeler.Database.ObjectData
{
  /// <summary>
  /// Superclass for user and group.
  /// </summary>
  public abstract class GroupData : CommonMembers
  {
      /// <summary>
      /// Zero means no id has been assigned yet.
      /// </summary>
      protected int id = 0; //private id use setter and getter

      protected string name = string.Empty;

      protected string description = string.Empty;

      protected PelvoLin.ProcessModeler.Database.Transport.TPmgroup parent;
      /// <summary>
      /// Privileges are stored in lower case for normal groups; the default is read-write.
      /// </summary>
      protected string privilege = "rw";

      /// <summary>
      /// This flag is set to true if the group is being removed from the 
      /// trash.
      /// This flag exists because when exiting or removing a group from 
      /// the trash, the hibernate/NHibernate data access routine will
      /// update the object in the database and database updates to
      /// the related folder_pmgroup objects are not prohibited.
      /// So it is not possible to remove the folder_pmgroup objects
      /// and then updating the parent TPmGroup Object.
      /// What it does is to simply ignore any folder dependend 
      /// permission. So no changes are made to the database.
      /// </summary>
      protected bool unusedFolderGroup = false;

      protected System.DateTime modifiedOn = System.DateTime.MinValue;
      protected string modifiedBy = string.Empty;

      private IList lazyFolderPmgroupList = null;
      private IList lazyPmgroupPmuserList = null;

      /// <summary>
      /// default ctor for group data
      /// </summary>
      protected GroupData()
      {
      }

      /// <summary>
      /// local group id
      /// </summary>
      public virtual int GroupId
      {
          get { return id; }
          set { id = value; }
      }

      public virtual int ParentId
      {
          get 
          {
              if (parent == null)
              {
                  // A group without a parent reports int.MaxValue as its parent id.
                  return int.MaxValue;
              }
              
              return parent.GroupId; 
          }
      }


      public virtual TPmgroup LnParent
      {
          get { return parent; }
          set { parent = value; }
      }

      /// <summary>
      /// Name of the group
      /// </summary>
      public virtual string Name
      {
          get { return name; }
          set { name = value; }
      }

      /// <summary>
      /// Description of the group
      /// </summary>
      public virtual string Description
      {
          get { return description; }
          set { description = value; }
      }

      /// <summary>
      /// The privileges - use "r","rw" or "rwd", 
      /// upper case privileges are only valid in links to folders, they
      /// are completely ignored in groups
      /// </summary>
      public virtual string Privilege
      {
          get
          {
              // Always returned in upper case, whatever case is stored.
              return privilege.ToUpper();
          }
          set
          {
              // Normal groups store lower case. Groups in the trash keep the given case, because
              // the case itself is what marks them as unused folder groups.
              if (!unusedFolderGroup)
              {
                  privilege = value.ToLower();
              }
              else
              {
                  privilege = value;
              }
          }
      }

      /// <summary>
      /// Returns the "actual" privilege. This is usually the value retrieved 
      /// by Privilege, unless it is a root folder group. In this case 
      /// the underlaying database value is returned.
      /// </summary>
      protected string GroupPrivilege
      {
          get 
          { 
              return privilege; 
          }
          set 
          {
              // Any value other than exactly "r", "rw" or "rwd" marks the group as an unused
              // folder group. For example, "RW" sets the flag and "rw" clears it.
              unusedFolderGroup = !IsLowerCase(value);
              privilege = value; 
          }
      }

      /// <summary>
      /// Returns true if all characters of the privileges are lower case
      /// </summary>
      /// <param name="permissions"></param>
      /// <returns></returns>
      private static bool IsLowerCase(string permissions)
      {
          //only lower case characters are allowed, no other combiniation
          if (permissions.Equals("r") ||
              permissions.Equals("rw") ||
              permissions.Equals("rwd"))
          {
              return true;
          }

          return false;
      }

      #region To be overwritten in derived classes
      /// <summary>
      /// When the group is being restored from the trash, the
      /// privileges need to be restored. For folder groups, the 
      /// value in the database has to be overriden, because this 
      /// relies on (lower/upper) folder relation privileges.
      /// To prevent the hibernate frameword from updating the database
      /// with the item being restored the memory modified value needs to be
      /// modified AFTER the folder links have been removed. So
      /// now the actual update has to be done by the function here.
      /// Derived groups have to override this function to perform
      /// special handling in case the group needs to be displayd
      /// as in the trash. Note: when removing a group folder relationship
      /// the group, will be a deleted group folder, so the ToTrash
      /// and RestoreFromTrash function must be called before or after
      /// the core database functions are called by the derived class to 
      /// preset this flag.
      /// </summary>
      public virtual void RemoveFromTrash()
      {
          // Lower case plus a cleared flag marks the group as a normal group again.
          privilege = privilege.ToLower();
          unusedFolderGroup = false;
      }

      /// <summary>
      /// When the group is being added to the trash, the
      /// privileges need to be restored. For folder groups, the 
      /// value in the database has to be overriden, because this 
      /// relies on (lower/upper) folder relation privileges.
      /// To prevent the hibernate frameword from updating the database
      /// with the item being restored the memory modified value needs to be
      /// modified AFTER the folder links have been removed. So
      /// now the actual update has to be done by the function here.
      /// Derived groups have to override this function to perform
      /// special handling in case the group needs to be displayd
      /// as in the trash. Note: when removing a group folder relationship
      /// the group, will be a deleted group folder, so the ToTrash
      /// and RestoreFromTrash function must be called before or after
      /// the core database functions are called by the derived class to 
      /// preset this flag.
      /// </summary>
      public virtual void AddToTrash()
      {
          // Upper case plus a set flag makes Privilege keep later values as given, so no
          // lower-case change is written while the group is in the trash.
          privilege = privilege.ToUpper();
          unusedFolderGroup = true;
      }
      #endregion

      /// <summary>
      /// Returns the folder-pmgroup-relation associated with this group
      /// </summary>
      public IList FolderGroups
      {
        get
        {
          // Loaded lazily through DBAccess on every access.
          return DBAccess.Instance.Initialize(this, lazyFolderPmgroupList);
        }
      }

      /// <summary>
      /// Returns the pmgroup-pmuser-relation associated with this group
      /// </summary>
      public IList GroupUsers
      {
        get
        {
          return DBAccess.Instance.Initialize(this, lazyPmgroupPmuserList);
        }
      }

        //////////////////////////////////////////////////////////////////////////
        // IGenericTransport Implementation
        //////////////////////////////////////////////////////////////////////////

        protected virtual IList LazyFolderPmgroupList
        {
            get { return lazyFolderPmgroupList; }
            set { lazyFolderPmgroupList = value; }
        }

        protected virtual IList LazyPmgroupPmuserList
        {
            get { return lazyPmgroupPmuserList; }
            set { lazyPmgroupPmuserList = value; }
        }


        public override System.DateTime ModifiedOn
        {
            get { return modifiedOn; }
            set { modifiedOn = value; }
        }

        public override string ModifiedBy
        {
            get { return modifiedBy; }
            set { modifiedBy = value; }
        }

        /// <summary>
        /// Returns the element name for easy print out.
        /// </summary>
        /// <returns>element name</returns>
        public override string ToString()
        {
            return name;
        }

      /// <summary>
      /// Returns true if this group is a deleted folder group, 
      /// which is only used in trash. In this case the privileges
      /// in this database object do not contain the actual
      /// relation privileges but we still need the owner privileges. 
      /// So here we need to remenber if we delete
      /// this object in memoery in order no to commit any changes
      /// to the database (which would set the group to read
      /// privileges and set up permissions on the post folder item
      /// which is undesirable.
      /// </summary>
      public virtual bool IsUnsedFolderGroup
      {
          get { return this.unusedFolderGroup; }
      }


        /// <summary>
        /// Returns the name and the privileges as a string.
        /// </summary>
        public virtual string NameAndPrivilege
        {
            get
            {
                // Example: a group named "Admins" with privilege "rw" gives "Admins (RW)".
                return name + " (" + privilege.ToUpper() + ")";
            }
        }
    }
}
