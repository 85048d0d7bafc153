/*
 * Stores a hyperlink that belongs to an attribute: a numeric category, an address, a description
 * and change stamps, each behind a virtual get/set property. The owning attribute is reached
 * through the abstract LnAttribute, which a subclass backs with its own field.
 */
using System;
using PelvoLin.ProcessModeler.Database.Transport;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Database.Queries
{
	/// <summary>
	/// Summary description for HyperlinkData.
	/// </summary>
	public abstract class HyperlinkData : CommonMembers
	{
		/// <summary>
		/// generated unique id  
		/// </summary>
		protected int id_hyperlink;
		/// <summary>
		/// Plain int with no range check here; THyperlink's default constructor sets it to 0.
		/// </summary>
		protected int category;
		protected string address;
		protected string description;
		/// <summary>
		/// last_change  
		/// </summary>
		protected DateTime modified_on;
		/// <summary>
		/// last_change  
		/// </summary>
		protected string modified_by;

		/// <summary>
		/// super object  
		/// </summary>
		public abstract AttributeData LnAttribute
		{
			get;
			set;
		}

		public virtual int HyperlinkId
		{
			get
			{
				return id_hyperlink;
			}
			set
			{
				id_hyperlink = value;
			}
		}

		public virtual int Category
		{
			get
			{
				return category;
			}
			set
			{
				category = value;
			}
		}

		/// <summary>
		/// The setter accepts any string, null included; only THyperlink's constructors give
		/// address and description a starting value.
		/// </summary>
		public virtual string Address
		{
			get
			{
				return address;
			}
			set
			{
				address = value;
			}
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

		public override DateTime ModifiedOn
		{
			get
			{
				return modified_on;
			}
			set
			{
				modified_on = value;
			}
		}

		public override string ModifiedBy
		{
			get
			{
				return modified_by;
			}
			set
			{
				modified_by = value;
			}
		}
	}
}
