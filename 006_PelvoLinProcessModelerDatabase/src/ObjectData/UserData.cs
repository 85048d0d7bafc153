/*
 * Holds a user account row: id, login, stored password hash, description, privilege code and
 * change stamps, with group memberships read on demand through DBAccess. SetPassword and
 * IsValidPassword both run plain text through PasswordHashFromPassword and work against
 * passwordHash, while the Password setter and the constructor store a given string as the hash
 * after trimming it.
 */
using System;
using System.Collections;
using PelvoLin.ProcessModeler.Database.Transport;
using PelvoLin.ProcessModeler.Core.Util;
using System.Text;

namespace PelvoLin.ProcessModeler.Database.ObjectData
{
	/// <summary>
	/// Summary description for UserData.
	/// </summary>
	public abstract class UserData : CommonMembers
	{
		/// <summary>
		/// Pmuser User  
		/// </summary>
		protected int userId = 0;
		protected string login = String.Empty;
		protected string passwordHash = String.Empty;
		protected string description = String.Empty;
		/// <summary>
		/// R - Read only; RW - Read/Write; A - Admin; L - Super Manager
		/// </summary>
		protected string privilege = "RW";
		protected DateTime modifiedOn = DateTime.MinValue;
		protected string modifiedBy = String.Empty;

		public UserData()
		{}

		/// <summary>
		/// The hash argument is trimmed and null becomes empty; every other argument is stored
		/// unchanged, null included.
		/// </summary>
		public UserData( int userId, string login, string passwordHash, string description, string privilege, DateTime modifiedOn, string modifiedBy )
		{
			this.userId       = userId;
			this.login        = login;
			this.passwordHash = passwordHash == null ? String.Empty : passwordHash.Trim();
			this.description  = description;
			this.privilege    = privilege;
			this.modifiedOn   = modifiedOn;
			this.modifiedBy   = modifiedBy;
		}

		public virtual int UserId
		{
			get
			{
				return userId;
			}
			set
			{
				userId = value;
			}
		}

		public virtual string Login
		{
			get
			{
				return login;
			}
			set
			{
				login = value;
			}
		}

		public virtual string PasswordHash
		{
			get
			{
				return passwordHash == null ? String.Empty : passwordHash;
			}
		}

		public virtual void SetPassword( string password )
		{
			passwordHash = PasswordHashFromPassword(password);
		}

		public virtual string Password
		{
			get
			{
				// Unlike PasswordHash, this returns the stored hash trimmed, and a null hash stays
				// null.
				return passwordHash == null ? passwordHash : passwordHash.Trim();
			}
			set
			{
				// Stores the given string itself as the hash, without hashing it; null becomes
				// empty.
				passwordHash = value == null ? String.Empty : value.Trim();
			}
		}

		public virtual bool HasPassword()
		{
			// An empty hash, which is what an empty or null password produces, counts as no
			// password.
			return passwordHash == null ? false : passwordHash.Length > 0;
		}

		public virtual bool IsValidPassword( string password )
		{
			// Hashes the candidate and compares. For a user with no password, IsValidPassword("")
			// gives "" against "" and returns true.
			return IsValidPasswordHash( PasswordHashFromPassword(password) );
		}
		
		public virtual bool IsValidPasswordHash( string hash )
		{
			// Exact, case-sensitive ordinal comparison of the stored hash with the given string.
			return passwordHash.Equals(hash);
		}
		
		public virtual string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}

		public virtual string Privilege
		{
			get
			{
				return privilege;
			}
			set
			{
				privilege = value;
			}
		}

		public override DateTime ModifiedOn
		{
			get
			{
				return modifiedOn;
			}
			set
			{
				modifiedOn = value;
			}
		}

		public override string ModifiedBy
		{
			get
			{
				return modifiedBy;
			}
			set
			{
				modifiedBy = value;
			}
		}
	
		/// <summary>
		/// internal list of LazyPmgroupPmuserList  
		/// </summary>
		protected abstract IList LazyPmgroupPmuserList
		{
			get;
			set;
		}

		/// <summary>
		/// special loaded list of PmGroupPmUsers  
		/// </summary>
		public IList PmGroupPmUsers
		{
			get
			{
				// Each read hands this object and its lazy list to DBAccess.Instance.Initialize
				// and returns what that call gives back.
				return DBAccess.Instance.Initialize( this, LazyPmgroupPmuserList);
			}
		}
		
		
		public override string  ToString() 
		{
			return login;
		}

		/// <summary>
		/// Null and empty passwords map to the empty string; any other password is encoded as
		/// UTF-16 little-endian bytes and passed to ChecksumHelper.GetSHA1CheckSum.
		/// </summary>
		public static string PasswordHashFromPassword( string password )
		{
			if ( password == null || password.Length == 0 )
			{
				return String.Empty;
			}

			return ChecksumHelper.GetSHA1CheckSum(System.Text.Encoding.Unicode.GetBytes(password));
		}
	}
}
