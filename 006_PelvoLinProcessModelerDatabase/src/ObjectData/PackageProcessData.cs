using System;

namespace PelvoLin.ProcessModeler.Database.ObjectData
{
	/// <summary>
	/// Summary description for PackageProcessData.
	/// </summary>
	public abstract class PackageProcessData : CommonMembers
	{
		#region Ctors
		public PackageProcessData()
		{
		}

		/// <summary>
		/// Only this overload sets the package document; the field is readonly, so the
		/// parameterless constructor always leaves it null.
		/// </summary>
		public PackageProcessData(DocumentData packageDocumentData)
		{
			this.packageDocumentData = packageDocumentData;
		}
		#endregion

		#region Private members
		private int documentPackageProcessId;
		private readonly DocumentData packageDocumentData;
		private string processDocumentGuid;
		private string processDocumentRevisionString;
		private string processGuid;

		private DateTime modifiedOn;
		private string modifiedBy;
		#endregion

		#region Public properties

		public abstract DocumentData LnDocument { get; set; }

		public virtual int DocumentPackageProcessId
		{
			get { return documentPackageProcessId; }
			set { documentPackageProcessId = value; }
		}

		/// <summary>
		/// Has no setter, so a mapped subclass cannot assign the package document through this
		/// property.
		/// </summary>
		public virtual DocumentData PackageDocumentData
		{
			get
			{
				if (packageDocumentData == null)
				{
					return null;
				}
				else
				{
					return packageDocumentData;
				}
			}
		}

		public virtual string ProcessDocumentGuid
		{
			get { return processDocumentGuid; }
			set { processDocumentGuid = value; }
		}

		/// <summary>
		/// Builds a new Revision from the stored string on every read, so two reads never give the
		/// same instance.
		/// </summary>
		public virtual Revision ProcessDocumentRevision
		{
			get { 
				return new Revision(processDocumentRevisionString); 
			}
		}

		public virtual string ProcessDocumentRevisionString
		{
			get
			{
				return processDocumentRevisionString;
			}
			set
			{
				processDocumentRevisionString = value;
			}
		}

		public virtual string ProcessGuid
		{
			get { return processGuid; }
			set { processGuid = value; }
		}

		public override DateTime ModifiedOn
		{
			get
			{
				return this.modifiedOn;
			}
			set
			{
				this.modifiedOn = value;
			}
		}

		public override string ModifiedBy
		{
			get
			{
				return this.modifiedBy;
			}
			set
			{
				this.modifiedBy = value;
			}
		}

		#endregion

		#region Overrides
		/// <summary>
		/// Equality uses the process guid, document guid and revision only; null guids compare
		/// as equal only to null guids.
		/// </summary>
		public override bool Equals(object obj)
		{
			return (obj is PackageProcessData)
				&& (string.Equals(ProcessGuid, ((PackageProcessData)obj).ProcessGuid))
				&& (string.Equals(ProcessDocumentGuid, ((PackageProcessData)obj).ProcessDocumentGuid))
				&& (ProcessDocumentRevision.Equals(((PackageProcessData)obj).ProcessDocumentRevision));
		}

		/// <summary>
		/// Hash uses the process guid and document guid, so instances that are equal here
		/// hash alike in hashed collections.
		/// </summary>
		public override int GetHashCode()
		{
			return (ProcessGuid == null ? 0 : ProcessGuid.GetHashCode())
				^ (ProcessDocumentGuid == null ? 0 : ProcessDocumentGuid.GetHashCode());
		}
		#endregion

		/// <summary>
		/// Factory method for creating an empty process data.
		/// </summary>
		/// <returns></returns>
		public static PackageProcessData CreateEmptyProcessData()
		{
			// The empty instance is the repository transport type, not a restore one.
			return new Transport.TDocumentPackageProcess();
		}
	}
}
