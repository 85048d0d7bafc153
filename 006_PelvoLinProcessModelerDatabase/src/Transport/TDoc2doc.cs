/*
 * Transport record for a link between two document revisions. It holds the source and destination
 * guid and revision, an integer link type, a record id, and the ModifiedOn and ModifiedBy
 * overrides of CommonMembers. All of these are kept in the record's own fields. TableName
 * qualifies the "doc2doc" table with the schema of the active connection configuration.
 */
using System;

using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Database.Transport
{
	[Serializable]
	public class TDoc2doc : CommonMembers
	{
		private int id_doc2doc;
		private string from_guid;
		private string from_revision;
		private string to_guid;
		private string to_revision;
		private int type;
		private DateTime modified_on;
		private string modified_by;

		/// <summary>
		///  Default constructor.
		///  Creates a new TDoc2doc instance with default parameters.
		/// </summary>
		public TDoc2doc()
		{
			// Id 0, empty strings and DateTime.MinValue give a fresh record defined values. No
			// string field is null unless a caller passes null later.
			id_doc2doc = 0;

			from_guid = string.Empty;
			from_revision = string.Empty;
			to_guid = string.Empty;
			to_revision = string.Empty;
			type = 0;
			modified_on = DateTime.MinValue;
			modified_by = string.Empty;
		}

		/// <summary>
		/// Reduces amount of parameters for new Doc2doc. 
		/// </summary>
		/// <param name="from_guid">Guid of source document.</param>
		/// <param name="from_revision">Revision of source document.</param>
		/// <param name="to_guid">Guid of destination document.</param>
		/// <param name="to_revision">Revision of destination document.</param>
		/// <param name="type">Type of link.</param>
		public TDoc2doc(string from_guid, string from_revision, string to_guid, string to_revision, int type) : this()
		{
			// Chaining to this() first applies the defaults, so id and the modification fields
			// keep them and only the link fields are overwritten. A null argument is stored as
			// null.
			this.from_guid = from_guid;
			this.from_revision = from_revision;
			this.to_guid = to_guid;
			this.to_revision = to_revision;
			this.type = type;
		}

		public virtual int Doc2DocId
		{
			get { return id_doc2doc; }
			set { id_doc2doc = value; }
		}
		public virtual string FromGuid
		{
			get { return from_guid; }
			set { from_guid = value; }
		}

		public virtual string FromRevision
		{
			get { return from_revision; }
			set { from_revision = value; }
		}

		public virtual string ToGuid
		{
			get { return to_guid; }
			set { to_guid = value; }
		}

		public virtual string ToRevision
		{
			get { return to_revision; }
			set { to_revision = value; }
		}

		public virtual int Type
		{
			get { return type; }
			set { type = value; }
		}
		
		/// <summary>
		/// Backed by this record's own field rather than by state in CommonMembers, and MinValue
		/// until set.
		/// </summary>
		public override DateTime ModifiedOn
		{
			get { return modified_on; }
			set { modified_on = value; }
		}
		public override string ModifiedBy
		{
			get { return modified_by; }
			set { modified_by = value; }
		}

		private static readonly string tableName = "doc2doc";
		public static string TableName
		{
			get
			{
				// Built on every call from a new ConnectionConfigurations, so with schema "pm" it
				// returns "pm.doc2doc".
				return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "." + tableName;
			}
		}
	}
}
